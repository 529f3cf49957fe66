namespace FENLAVIK.Models.Presets
{
    /// <summary>
    /// A preset for a driver; the counterpart of ITablePreset.
    /// </summary>
    public interface IDriverPreset : IPreset
    {
    }
}
