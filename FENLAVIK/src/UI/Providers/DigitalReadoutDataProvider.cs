/*
 * Builds the label text for a digital readout. A float value first looks for a value text in the
 * model, then falls back to percent formatting chosen by the data type, and otherwise uses the
 * base formatter. Any other object is shown with ToString.
 */
using FENLAVIK.Models;

namespace FENLAVIK.UI.Providers
{
    public class DigitalReadoutDataProvider : DataLinkDataProvider
    {

        public DigitalReadoutDataProvider(DataLinkModel dataLinkModel, string format) : base(dataLinkModel, format)
        {
        }


        public override string GetLabel(string format, object obj)
        {
            string label = "";

            // Only a boxed float matches; a boxed double or int takes the ToString branch.
            if (obj is float value)
            {
                // check for valueTexts
                string text = DataLinkModel.GetTextForValue(value);
                if (text != null)
                {
                    // found a value text corresponding to this unscaled or scaled data value, use it
                    label = text;
                }
                else
                {
                    // no value texts, apply custom formatting if necessary
                    switch (DataLinkModel.DataTypeSet)
                    {
                        case DataLinkModel.DataType.TrimModPercent:
                            // Treated as a multiplier where 1 means no change, and the % format
                            // multiplies by 100. For example, 1.05 gives 0.05 and the label "+5.0
                            // %", while 0.9 gives -0.1 and "-10.0 %".
                            float f = (float)obj - 1;
                            if(f < 0)
                            {
                                label = f.ToString("#0.0# %"); // no '+' needed because we have a '-'
                            }
                            else
                            {
                                label = f.ToString("+#0.0# %");
                            }
                            break;
                        case DataLinkModel.DataType.Percent:
                            // 0.25 is shown as "25.0 %".
                            label = ((float)obj).ToString("#0.0# %");
                            break;
                        default:
                            label = base.GetLabel(format, obj);
                            break;
                    }
                }
            }
            else
            {
                // A null obj yields a null label.
                label = obj?.ToString();
            }

            return label;
        }
    }
}
