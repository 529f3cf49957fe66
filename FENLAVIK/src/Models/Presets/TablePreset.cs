/*
 * Table preset that adds two axis arrays and an output array to Preset. Null arrays become empty,
 * and the arrays are stored as passed, without copying.
 */
namespace FENLAVIK.Models.Presets
{
    public class TablePreset : Preset, ITablePreset
    {
        public float[] Input0 { get; private set; }
        public float[] Input1 { get; private set; }
        public float[] Output { get; private set; }

        public TablePreset(string name, string description, ushort[] compatibleIds, float[] input0, float[] input1, float[] output) : base(name, description, compatibleIds)
        {
            Input0 = input0 ?? new float[0];
            Input1 = input1 ?? new float[0];
            Output = output ?? new float[0];
        }
    }
}
