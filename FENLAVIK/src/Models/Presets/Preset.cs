/*
 * Base for presets. The constructor replaces a null name, description or id array with an empty
 * value, so readers never get null.
 */
namespace FENLAVIK.Models.Presets
{
    public abstract class Preset : IPreset
    {
        public string Name { get; private set; }
        public string Description { get; private set; }
        public ushort[] CompatibleIds { get; private set; }

        public Preset(string name, string description, ushort[] compatibleIds)
        {
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
            CompatibleIds = compatibleIds ?? new ushort[0];
        }
    }
}
