using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace FENLAVIK.UI.Component.ScrollBar
{
    /// <summary>
    /// Owner-drawn scroll bar painted by a ScrollBarRenderer. Value runs from Minimum to Maximum
    /// and LargeChange is the page size, which sets the thumb length. Bars thinner than
    /// MinArrowThickness have no arrow buttons, only the track and the thumb.
    /// </summary>
    public abstract class StyledScrollBar : Control, IScrollBar
    {
        private const int MinThumbLength = 8;
        private const int MinArrowThickness = 14;
        private const int RepeatDelay = 350;
        private const int RepeatInterval = 60;

        private enum Part
        {
            None,
            DecreaseArrow,
            DecreaseTrack,
            Thumb,
            IncreaseTrack,
            IncreaseArrow
        }

        private readonly ScrollOrientation orientation;
        private readonly IScrollBarRenderer renderer = new ScrollBarRenderer();
        private readonly Timer repeatTimer = new Timer();

        private int minimum;
        private int maximum = 100;
        private int value;
        private int smallChange = 1;
        private int largeChange = 10;

        private Part hotPart;
        private Part pressedPart;
        /// <summary>
        /// Distance from the thumb start to the pointer when a thumb drag began.
        /// </summary>
        private int thumbDragOffset;
        private Point lastMouseLocation;

        public event ScrollEventHandler Scroll;

        public event EventHandler ValueChanged;

        protected StyledScrollBar(ScrollOrientation orientation)
        {
            this.orientation = orientation;
            SetStyle(ControlStyles.UserPaint
                     | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            BackColor = Theme.NavigationScrollbarTrack;
            repeatTimer.Tick += RepeatTimer_Tick;
        }

        /// <summary>
        /// Raising it above Maximum raises Maximum too, as with the WinForms scroll bars.
        /// </summary>
        public int Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
                if (maximum < minimum)
                {
                    maximum = minimum;
                }
                SetValueCore(this.value, true);
            }
        }

        /// <summary>
        /// Lowering it below Minimum lowers Minimum too.
        /// </summary>
        public int Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
                if (minimum > maximum)
                {
                    minimum = maximum;
                }
                SetValueCore(this.value, true);
            }
        }

        /// <summary>
        /// Values outside Minimum..Maximum are clamped. ValueChanged is raised only on a change.
        /// </summary>
        public int Value
        {
            get { return value; }
            set { SetValueCore(value, true); }
        }

        public int SmallChange
        {
            get { return smallChange; }
            set { smallChange = Math.Max(0, value); }
        }

        public int LargeChange
        {
            get { return largeChange; }
            set
            {
                largeChange = Math.Max(0, value);
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the range and the page size in one step; the value is clamped into the new range.
        /// </summary>
        public void SetRange(int minimum, int maximum, int largeChange)
        {
            this.minimum = Math.Min(minimum, maximum);
            this.maximum = maximum;
            this.largeChange = Math.Max(0, largeChange);
            SetValueCore(this.value, true);
            Invalidate();
        }

        /// <summary>
        /// Moves the thumb without raising ValueChanged, for owners that push their own position
        /// into the bar.
        /// </summary>
        public void SetValueSilently(int value)
        {
            SetValueCore(value, false);
        }

        private void SetValueCore(int newValue, bool raise)
        {
            newValue = Math.Max(minimum, Math.Min(maximum, newValue));
            if (newValue == value)
            {
                Invalidate();
                return;
            }

            value = newValue;
            Invalidate();
            if (raise)
            {
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private bool Horizontal => orientation == ScrollOrientation.HorizontalScroll;

        private int Length => Horizontal ? ClientSize.Width : ClientSize.Height;

        private int Thickness => Horizontal ? ClientSize.Height : ClientSize.Width;

        /// <summary>
        /// Square arrow buttons at both ends, or none on a slim bar or one too short for them.
        /// </summary>
        private int ArrowLength => Thickness >= MinArrowThickness && Length > 3 * Thickness ? Thickness : 0;

        private int TrackStart => ArrowLength;

        private int TrackLength => Math.Max(0, Length - 2 * ArrowLength);

        private int ThumbLength
        {
            get
            {
                int range = maximum - minimum;
                if (range <= 0)
                {
                    return TrackLength;
                }

                // The thumb covers the page's share of the whole content: with a range of 0..30
                // and a page of 10 it takes 10 / 40 of the track.
                long length = (long)TrackLength * largeChange / (range + largeChange);
                return (int)Math.Min(TrackLength, Math.Max(MinThumbLength, length));
            }
        }

        private int ThumbStart
        {
            get
            {
                int range = maximum - minimum;
                if (range <= 0)
                {
                    return TrackStart;
                }

                return TrackStart + (int)((long)(TrackLength - ThumbLength) * (value - minimum) / range);
            }
        }

        private Rectangle AlongAxis(int start, int length)
        {
            return Horizontal
                ? new Rectangle(start, 0, length, ClientSize.Height)
                : new Rectangle(0, start, ClientSize.Width, length);
        }

        private Part HitTest(Point location)
        {
            if (!ClientRectangle.Contains(location))
            {
                return Part.None;
            }

            int position = Horizontal ? location.X : location.Y;
            if (position < TrackStart)
            {
                return Part.DecreaseArrow;
            }

            if (position >= TrackStart + TrackLength)
            {
                return Part.IncreaseArrow;
            }

            if (position < ThumbStart)
            {
                return Part.DecreaseTrack;
            }

            return position < ThumbStart + ThumbLength ? Part.Thumb : Part.IncreaseTrack;
        }

        /// <summary>
        /// Scroll is raised before the value changes, and a handler may alter NewValue.
        /// </summary>
        private void UserScroll(ScrollEventType type, int newValue)
        {
            newValue = Math.Max(minimum, Math.Min(maximum, newValue));
            ScrollEventArgs args = new ScrollEventArgs(type, value, newValue, orientation);
            Scroll?.Invoke(this, args);
            Value = args.NewValue;
        }

        /// <summary>
        /// One step of the pressed arrow or track part. A track page stops once the thumb has
        /// reached the pointer.
        /// </summary>
        private void StepPressedPart()
        {
            switch (pressedPart)
            {
                case Part.DecreaseArrow:
                    UserScroll(ScrollEventType.SmallDecrement, value - smallChange);
                    break;
                case Part.IncreaseArrow:
                    UserScroll(ScrollEventType.SmallIncrement, value + smallChange);
                    break;
                case Part.DecreaseTrack:
                    if (HitTest(lastMouseLocation) == Part.DecreaseTrack)
                    {
                        UserScroll(ScrollEventType.LargeDecrement, value - largeChange);
                    }
                    break;
                case Part.IncreaseTrack:
                    if (HitTest(lastMouseLocation) == Part.IncreaseTrack)
                    {
                        UserScroll(ScrollEventType.LargeIncrement, value + largeChange);
                    }
                    break;
            }
        }

        private void RepeatTimer_Tick(object sender, EventArgs e)
        {
            repeatTimer.Interval = RepeatInterval;
            StepPressedPart();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || !Enabled)
            {
                return;
            }

            lastMouseLocation = e.Location;
            pressedPart = HitTest(e.Location);
            if (pressedPart == Part.Thumb)
            {
                thumbDragOffset = (Horizontal ? e.X : e.Y) - ThumbStart;
            }
            else if (pressedPart != Part.None)
            {
                StepPressedPart();
                repeatTimer.Interval = RepeatDelay;
                repeatTimer.Start();
            }
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            lastMouseLocation = e.Location;
            if (pressedPart == Part.Thumb)
            {
                int range = maximum - minimum;
                int travel = TrackLength - ThumbLength;
                if (range > 0 && travel > 0)
                {
                    int thumbStart = (Horizontal ? e.X : e.Y) - thumbDragOffset - TrackStart;
                    // Rounded to the nearest value, so the thumb lands where it was dropped.
                    int newValue = minimum + (int)Math.Round((double)thumbStart * range / travel);
                    UserScroll(ScrollEventType.ThumbTrack, newValue);
                }
                return;
            }

            Part part = HitTest(e.Location);
            if (part != hotPart)
            {
                hotPart = part;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            repeatTimer.Stop();
            if (pressedPart == Part.Thumb)
            {
                UserScroll(ScrollEventType.ThumbPosition, value);
            }
            if (pressedPart != Part.None)
            {
                pressedPart = Part.None;
                UserScroll(ScrollEventType.EndScroll, value);
            }
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hotPart = Part.None;
            Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!Enabled || e.Delta == 0)
            {
                return;
            }

            // One small step per notch, at least one step for high-resolution wheels.
            int notches = Math.Max(1, Math.Abs(e.Delta) / SystemInformation.MouseWheelScrollDelta);
            if (e.Delta > 0)
            {
                UserScroll(ScrollEventType.SmallDecrement, value - notches * smallChange);
            }
            else
            {
                UserScroll(ScrollEventType.SmallIncrement, value + notches * smallChange);
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            repeatTimer.Stop();
            pressedPart = Part.None;
            Invalidate();
        }

        private ScrollBarState GetState(Part part)
        {
            if (!Enabled)
            {
                return ScrollBarState.Disabled;
            }

            if (pressedPart == part)
            {
                return ScrollBarState.Pressed;
            }

            return hotPart == part ? ScrollBarState.Hot : ScrollBarState.Normal;
        }

        /// <summary>
        /// Maps a part state onto the arrow state of the given direction; the enum lists Normal,
        /// Hot, Pressed and Disabled in that order for each direction.
        /// </summary>
        private static ScrollBarArrowButtonState GetArrowState(ScrollBarArrowButtonState normal, ScrollBarState state)
        {
            switch (state)
            {
                case ScrollBarState.Hot: return normal + 1;
                case ScrollBarState.Pressed: return normal + 2;
                case ScrollBarState.Disabled: return normal + 3;
                default: return normal;
            }
        }

        /// <summary>
        /// The renderer's track and thumb shapes do not depend on the direction, so the vertical
        /// bar uses them as well.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            using (SolidBrush backBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(backBrush, ClientRectangle);
            }

            Rectangle track = AlongAxis(TrackStart, TrackLength);
            Rectangle decreaseTrack = AlongAxis(TrackStart, ThumbStart - TrackStart);
            Rectangle increaseTrack = AlongAxis(ThumbStart + ThumbLength, TrackStart + TrackLength - ThumbStart - ThumbLength);
            renderer.DrawHorizontalTrack(g, track, GetState(Part.Thumb));
            renderer.DrawLeftHorizontalTrack(g, decreaseTrack, GetState(Part.DecreaseTrack));
            renderer.DrawRightHorizontalTrack(g, increaseTrack, GetState(Part.IncreaseTrack));

            if (ThumbLength > 0 && Thickness > 2)
            {
                Rectangle thumb = AlongAxis(ThumbStart, ThumbLength);
                renderer.DrawHorizontalThumb(g, thumb, GetState(Part.Thumb));
                // A one-pixel inset keeps the rounded grip inside the track.
                renderer.DrawHorizontalThumbGrip(g, Rectangle.Inflate(thumb, -1, -1), GetState(Part.Thumb));
            }

            if (ArrowLength > 0)
            {
                ScrollBarArrowButtonState decrease = Horizontal ? ScrollBarArrowButtonState.LeftNormal : ScrollBarArrowButtonState.UpNormal;
                ScrollBarArrowButtonState increase = Horizontal ? ScrollBarArrowButtonState.RightNormal : ScrollBarArrowButtonState.DownNormal;
                renderer.DrawArrowButton(g, AlongAxis(0, ArrowLength), GetArrowState(decrease, GetState(Part.DecreaseArrow)));
                renderer.DrawArrowButton(g, AlongAxis(Length - ArrowLength, ArrowLength), GetArrowState(increase, GetState(Part.IncreaseArrow)));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                repeatTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
