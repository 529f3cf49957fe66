/*
 * A named, described preset that lists the 16-bit ids it is compatible with.
 */
namespace FENLAVIK.Models.Presets
{
    public interface IPreset
    {
        string Name { get; }

        string Description { get; }

        ushort[] CompatibleIds { get; }
    }
}
