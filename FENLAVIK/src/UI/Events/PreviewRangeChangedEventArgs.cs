namespace FENLAVIK.UI.Events
{
    /// <summary>
    /// Event arguments used when axis is changing but is not yet applied.
    /// </summary>
    public class PreviewRangeChangedEventArgs : RangeChangedEventArgs
    {
        /// <summary>
        /// Creates new instance of this type.
        /// </summary>
        public PreviewRangeChangedEventArgs(double leftLimitChange, double rightLimitChange, double range, object axis, double previewMinValue, double previewMaxValue, bool cancel)
            : base(leftLimitChange, rightLimitChange, range, axis)
        {
            PreviewMinValue = previewMinValue;
            PreviewMaxValue = previewMaxValue;
            Cancel = cancel;
        }

        /// <summary>
        /// Creates new instance of this type.
        /// </summary>
        public PreviewRangeChangedEventArgs(RangeChangedEventArgs args) : base(args.LeftLimitChange, args.RightLimitChange, args.Range, args.Axis) { }

        /// <summary>
        /// Writable by handlers, unlike the other values. The constructor that takes
        /// RangeChangedEventArgs leaves Cancel false and both preview values at 0.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Specifies the minimum value which the axis is about to have.
        /// </summary>
        public double PreviewMinValue { get; protected set; }

        /// <summary>
        /// Specifies the maximum value which the axis is about to have.
        /// </summary>
        public double PreviewMaxValue { get; protected set; }
    }
}
