/*
 * A table preset that holds input 0, input 1 and output values as float arrays.
 */
namespace FENLAVIK.Models.Presets
{
    public interface ITablePreset : IPreset
    {
        float[] Input0 { get; }

        float[] Input1 { get; }

        float[] Output { get; }
    }
}
