using System;

namespace FENLAVIK.UI.Events
{
    /// <summary>
    /// Event arguments for arguments used in <b>RangeChanged</b> event.
    /// </summary>
    public class RangeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Values are stored as given, without checks. An axis running from 2 to 10 has a Range of
        /// 8.
        /// </summary>
        public RangeChangedEventArgs(double leftLimitChange, double rightLimitChange, double range, object axis)
        {
            LeftLimitChange = leftLimitChange;
            RightLimitChange = rightLimitChange;
            Range = range;
            Axis = axis;
        }

        /// <summary>
        /// Specifies how much the left limit of the axis has changed.
        /// </summary>
        public double LeftLimitChange { get; protected set; }

        /// <summary>
        /// Specifies how much the right limit of the axis has changed.
        /// </summary>
        public double RightLimitChange { get; protected set; }

        /// <summary>
        /// Specifies the difference between minimum value and maximum value of the axis.
        /// </summary>
        public double Range { get; protected set; }

        /// <summary>
        /// Specifies the axis for which the range has changed.
        /// </summary>
        public object Axis { get; protected set; }
    }
}
