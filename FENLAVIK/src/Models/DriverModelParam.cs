/*
 * Describes one configurable driver parameter shown as an input box or a combo box, with limits,
 * options and an optional constraint. The constraint makes the parameter editable only while
 * another parameter, found by index in the config array, holds one of the accepted values. Both
 * DeepCopy methods use MemberwiseClone, so the options array and the AcceptedValues array stay
 * shared with the copy.
 */
using System.Xml.Serialization;
using System.Linq;

namespace FENLAVIK.Models
{
    public class DriverModelParam
    {
        public ushort id;
        public string name;
        public string DisplayName;
        public string SectionName;

        public enum ParamType : byte
        {
            InputBox,
            ComboBox
        }
        public ParamType type;

        public struct comboBoxOption
        {
            public ushort id;
            public string name;

            public override string ToString()
            {
                return name;
            }
        }
        public comboBoxOption[] options = null;
        public bool readOnly;
        public bool RequiresReset;
        public string ToolTipText;
        public float value;
        public float min;
        public float max;
        public DriverModelParamViewConstraint ViewConstraint;

        /// <summary>
        /// Example: a DisplayName of "Idle Speed" is shown in preference to name; a null or empty
        /// DisplayName falls back to name.
        /// </summary>
        public string UsedName
        {
            get
            {
                if (!string.IsNullOrEmpty(DisplayName))
                {
                    return DisplayName;
                }
                return name;
            }
        }

        public DriverModelParam()
        {
        }

        public DriverModelParam DeepCopy()
        {
            return (DriverModelParam)this.MemberwiseClone();
        }

        /// <summary>
        /// Names are compared ignoring case. Only this parameter's type is tested: a combo box
        /// needs the other to be a combo box with the same number of options and the same name and
        /// id at each position. Any other type passes on name alone.
        /// </summary>
        public bool IsCompatibleWith(DriverModelParam otherParam)
        {
            if(!this.name.Equals(otherParam.name, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            if(type == ParamType.ComboBox)
            {
                if(otherParam.type != ParamType.ComboBox)
                {
                    return false;
                }

                if(options.Length != otherParam.options.Length)
                {
                    return false;
                }

                for(int i=0; i< options.Length; i++)
                {
                    if(!options[i].name.Equals(otherParam.options[i].name, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        return false;
                    }
                    if(options[i].id != otherParam.options[i].id)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A non-empty constraint overrides readOnly, so a read-only parameter is still editable
        /// while the constrainer's value is accepted. Example: with AcceptedValues {1, 2}, a
        /// constrainer value of 2 gives true and 0 gives false. ParamIndex indexes CfgParams
        /// directly.
        /// </summary>
        public bool IsEditable(DriverModelParam[] CfgParams)
        {
            if (ViewConstraint != null && !ViewConstraint.IsEmpty())
            {
                DriverModelParam ConstrainerParam = CfgParams[ViewConstraint.ParamIndex];
                if (!ViewConstraint.AcceptedValues.Contains(ConstrainerParam.value))
                {
                    return false;
                }
                return true;
            }
            else if (readOnly)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Links a parameter to the index of the parameter that controls it and to the values that
    /// enable it.
    /// </summary>
    public class DriverModelParamViewConstraint
    {
        public int ParamIndex;
        public float[] AcceptedValues;

        public DriverModelParamViewConstraint()
        {

        }

        public DriverModelParamViewConstraint DeepCopy()
        {
            return (DriverModelParamViewConstraint)this.MemberwiseClone();
        }

        /// <summary>
        /// A null or empty AcceptedValues means no constraint, and IsEditable then uses readOnly.
        /// </summary>
        public bool IsEmpty()
        {
            if (AcceptedValues == null || AcceptedValues.Length == 0)
            {
                return true;
            }
            return false;
        }
    }
}
