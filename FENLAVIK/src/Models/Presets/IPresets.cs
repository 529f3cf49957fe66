/*
 * A set of table presets and driver presets, together with an ISource.
 */
using FENLAVIK.IO;

namespace FENLAVIK.Models.Presets
{
    public interface IPresets
    {
        ISource Source { get; }

        ITablePreset[] Tables { get; }

        IDriverPreset[] Drivers { get; }
    }
}
