/*
 * Collection of table and driver presets together with the source they came from. Null arrays
 * become empty, while source is stored as given.
 */
using FENLAVIK.IO;

namespace FENLAVIK.Models.Presets
{
    /// <summary>
    /// Provider of the data model
    /// </summary>
    public class Presets : IPresets
    {
        public ISource Source { get; private set; }
        public ITablePreset[] Tables { get; private set; }
        public IDriverPreset[] Drivers { get; private set; }

        public Presets(
            ISource source,
            ITablePreset[] tables,
            IDriverPreset[] drivers)
        {
            Source = source;
            Tables = tables ?? new ITablePreset[0];
            Drivers = drivers ?? new IDriverPreset[0];
        }
    }
}
