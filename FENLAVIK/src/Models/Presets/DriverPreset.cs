/*
 * Driver preset that holds only Preset's name, description and compatible ids.
 */
namespace FENLAVIK.Models.Presets
{
    public class DriverPreset : Preset, IDriverPreset
    {
        public DriverPreset(string name, string description, ushort[] compatibleIds) : base(name, description, compatibleIds) { }
    }
}
