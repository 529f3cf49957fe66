using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Comms;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Providers;
using PropertyValueChangedEventArgs = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /*
     * Chart of a 1D table: output over Input0, both in display units. Each point can be dragged
     * up or down to a new output value, which is reported through DataChanged. While the device
     * is connected a cursor marks the live Input0 value and reads the output there.
     */
    internal sealed class Graph : Control
    {
        /// <summary>
        /// Raised when a dragged point is dropped: the zero-based table index and the new output
        /// in display units.
        /// </summary>
        public event EventHandler<Tuple<int, float>> DataChanged;

        private const int PlotMarginLeft = 54;
        private const int PlotMarginRight = 14;
        private const int PlotMarginTop = 12;
        private const int PlotMarginBottom = 40;
        private const float MarkerRadius = 3.5f;
        private const float MarkerHitRadius = 8f;
        private const int TargetTickCount = 5;

        private readonly FontCache fonts = new FontCache(Theme.UiFont);
        private TableModel tableModel;
        private DataLinkModel cursorDataLink;
        private int hoverIndex = -1;
        private int dragIndex = -1;
        private float dragValue;
        /// <summary>
        /// Vertical axis fixed when a drag begins, so the axis does not rescale under the pointer.
        /// </summary>
        private float dragYMin;
        private float dragYMax;
        private float dragYStep;

        public IApplicationModel ApplicationModel { get; set; }

        /// <summary>
        /// Converts Input0 values, the horizontal axis.
        /// </summary>
        public IDataProvider MeasurementUnitDataProvider { get; set; }

        /// <summary>
        /// Converts output values, the vertical axis.
        /// </summary>
        public IDataProvider OutputMeasurementUnitDataProvider { get; set; }

        public string XTitle { get; set; }

        public string YTitle { get; set; }

        /// <summary>
        /// The chart follows the table's Input0 and output arrays and its Input0 data link. A new
        /// table also sets both titles from its data links.
        /// </summary>
        public TableModel TableModel
        {
            get { return tableModel; }
            set
            {
                if (tableModel != null)
                {
                    tableModel.Input0.ArrayValuesChanged -= Table_ArrayValuesChanged;
                    tableModel.Output.ArrayValuesChanged -= Table_ArrayValuesChanged;
                }
                tableModel = value;
                if (tableModel != null)
                {
                    tableModel.Input0.ArrayValuesChanged += Table_ArrayValuesChanged;
                    tableModel.Output.ArrayValuesChanged += Table_ArrayValuesChanged;
                    // Every non-null table overwrites both titles, including any set by hand.
                    XTitle = FuelRatioDisplayService.FormatDataLinkName(tableModel.Input0DataLink);
                    YTitle = FuelRatioDisplayService.FormatDataLinkName(tableModel.OutputDataLink);
                }
                // The hover and drag indexes refer to the previous table's points.
                dragIndex = -1;
                hoverIndex = -1;
                // This follows the new table's Input0 link. A null table unhooks the old link.
                HookCursorDataLink();
                Invalidate();
            }
        }

        public Graph()
        {
            // ResizeRedraw is needed because the plot area and tick positions depend on the client
            // size.
            SetStyle(ControlStyles.UserPaint
                     | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.ResizeRedraw, true);
            BackColor = Theme.OneDGraphBackColor;
            ForeColor = Theme.OneDGraphAxisTextColor;
        }

        /// <summary>
        /// Repaints with the current values, units and titles.
        /// </summary>
        public void RefreshTableData()
        {
            HookCursorDataLink();
            Invalidate();
        }

        private void HookCursorDataLink()
        {
            DataLinkModel dataLink = tableModel?.Input0DataLink;
            // An unchanged link returns early, so its handler is never attached twice.
            if (dataLink == cursorDataLink)
            {
                return;
            }

            if (cursorDataLink != null)
            {
                cursorDataLink.PropertyChanged -= CursorDataLink_PropertyChanged;
            }
            cursorDataLink = dataLink;
            if (cursorDataLink != null)
            {
                cursorDataLink.PropertyChanged += CursorDataLink_PropertyChanged;
            }
        }

        /// <summary>
        /// Values may change on any thread, so the repaint is queued on the UI dispatcher, which
        /// merges repeated requests.
        /// </summary>
        private void ScheduleRefresh()
        {
            // Without a dispatcher no repaint is queued.
            TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher()?.ScheduleAction(UI_Refresh);
        }

        private void UI_Refresh()
        {
            // A queued refresh may run after the control is disposed.
            if (!IsDisposed && !Disposing)
            {
                Invalidate();
            }
        }

        private void Table_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            ScheduleRefresh();
        }

        private void CursorDataLink_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Only changes to Value move the cursor.
            if (e.PropertyName.Equals(nameof(DataLinkModel.Value)))
            {
                ScheduleRefresh();
            }
        }

        /// <summary>
        /// The arrays may be longer than Cols, and only the first Cols entries are used. Both
        /// providers are needed to convert the values.
        /// </summary>
        private bool HasData => tableModel != null && tableModel.Cols > 0
            && tableModel.Input0.Length >= tableModel.Cols && tableModel.Output.Length >= tableModel.Cols
            && MeasurementUnitDataProvider != null && OutputMeasurementUnitDataProvider != null;

        /// <summary>
        /// Width and height stay at least one pixel when the control is smaller than the margins.
        /// </summary>
        private Rectangle PlotArea => new Rectangle(PlotMarginLeft, PlotMarginTop,
            Math.Max(1, ClientSize.Width - PlotMarginLeft - PlotMarginRight),
            Math.Max(1, ClientSize.Height - PlotMarginTop - PlotMarginBottom));

        private float[] DisplayInputs()
        {
            return Enumerable.Range(0, tableModel.Cols).Select(i => MeasurementUnitDataProvider.GetDisplayValue(tableModel.Input0[i])).ToArray();
        }

        /// <summary>
        /// The point being dragged shows its dragged value.
        /// </summary>
        private float[] DisplayOutputs()
        {
            float[] outputs = Enumerable.Range(0, tableModel.Cols).Select(i => OutputMeasurementUnitDataProvider.GetDisplayValue(tableModel.Output[i])).ToArray();
            // The bounds check covers a drag index beyond the current Cols.
            if (dragIndex >= 0 && dragIndex < outputs.Length)
            {
                outputs[dragIndex] = dragValue;
            }
            return outputs;
        }

        /// <summary>
        /// Axis limits snapped outward to a tick step; a flat range is widened by one unit each
        /// way. The vertical axis gets a tenth of headroom so the end points are not on the edge.
        /// </summary>
        private static void GetAxisRange(float[] values, bool headroom, out float min, out float max, out float step)
        {
            // Min and Max throw on an empty array. Callers pass Cols values only when HasData
            // holds, which requires Cols > 0.
            min = values.Min();
            max = values.Max();
            // If every value is 14, the range becomes 13..15 with a step of 0.5. This keeps max
            // above min, so Map never divides by zero.
            if (Math.Abs(max - min) < 1e-6f)
            {
                min -= 1f;
                max += 1f;
            }
            else if (headroom)
            {
                // With values 10..20, the pad is 1, giving 9..21. The step is NiceStep(2.4) = 2.5,
                // and snapping outward gives 7.5..22.5.
                float pad = (max - min) * 0.1f;
                min -= pad;
                max += pad;
            }

            step = NiceStep((max - min) / TargetTickCount);
            min = (float)(Math.Floor(min / step) * step);
            max = (float)(Math.Ceiling(max / step) * step);
        }

        /// <summary>
        /// Rounds a raw step to 1, 2, 2.5 or 5 times a power of ten; 0.37 gives 0.5.
        /// </summary>
        private static float NiceStep(float rawStep)
        {
            // Log10 of zero, a negative number or NaN has no usable magnitude, so a step of 1 is
            // used instead.
            if (rawStep <= 0 || float.IsNaN(rawStep) || float.IsInfinity(rawStep))
            {
                return 1f;
            }

            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
            // The fraction lies in [1, 10): 2.4 gives 2.5, and anything above 5 rounds up to the
            // next power of ten.
            double fraction = rawStep / magnitude;
            double nice = fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 2.5 ? 2.5 : fraction <= 5 ? 5 : 10;
            return (float)(nice * magnitude);
        }

        private static float Map(float value, float min, float max, float from, float to)
        {
            return from + (value - min) / (max - min) * (to - from);
        }

        /// <summary>
        /// The vertical range for the values, or the one fixed for the drag in progress.
        /// </summary>
        private void GetOutputRange(float[] ys, out float min, out float max, out float step)
        {
            if (dragIndex >= 0)
            {
                min = dragYMin;
                max = dragYMax;
                step = dragYStep;
                return;
            }
            GetAxisRange(ys, true, out min, out max, out step);
        }

        private PointF[] GetScreenPoints(Rectangle plot, float[] xs, float[] ys, float xMin, float xMax, float yMin, float yMax)
        {
            var points = new PointF[xs.Length];
            for (int i = 0; i < xs.Length; i++)
            {
                points[i] = new PointF(Map(xs[i], xMin, xMax, plot.Left, plot.Right), Map(ys[i], yMin, yMax, plot.Bottom, plot.Top));
            }
            return points;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            using (var backBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(backBrush, ClientRectangle);
            }

            Rectangle plot = PlotArea;
            // The brush rectangle reaches a pixel past the plot at top and bottom, so the
            // gradient's ends fall outside the filled area.
            using (var plotBrush = new LinearGradientBrush(new Rectangle(plot.X, plot.Y - 1, plot.Width, plot.Height + 2), Theme.OneDGraphPlotBackTop, Theme.OneDGraphPlotBackBottom, LinearGradientMode.Vertical))
            {
                g.FillRectangle(plotBrush, plot);
            }

            if (!HasData)
            {
                TextRenderer.DrawText(g, "No table data", fonts.Get(9f, FontStyle.Regular), plot, Theme.TextMuted, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                return;
            }

            float[] xs = DisplayInputs();
            float[] ys = DisplayOutputs();
            GetAxisRange(xs, false, out float xMin, out float xMax, out float xStep);
            GetOutputRange(ys, out float yMin, out float yMax, out float yStep);

            DrawGridAndAxes(g, plot, xMin, xMax, xStep, yMin, yMax, yStep);
            DrawTitles(g, plot);

            PointF[] points = GetScreenPoints(plot, xs, ys, xMin, xMax, yMin, yMax);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The curve and cursor are clipped to the plot. Markers are drawn after the clip is
            // reset, because the horizontal axis has no headroom and the end markers sit on the
            // plot's left and right edges.
            g.SetClip(plot);
            DrawCurve(g, plot, points);
            DrawCursor(g, plot, xMin, xMax);
            g.ResetClip();
            DrawMarkers(g, points);
            g.SmoothingMode = SmoothingMode.None;
        }

        private void DrawGridAndAxes(Graphics g, Rectangle plot, float xMin, float xMax, float xStep, float yMin, float yMax, float yStep)
        {
            Font font = fonts.Get(7.5f, FontStyle.Regular);
            using (var gridPen = new Pen(Theme.OneDGraphGridColor, 1f))
            using (var axisPen = new Pen(Theme.OneDGraphAxisColor, 1f))
            {
                // Half a step of slack keeps the last tick despite float rounding.
                for (float x = xMin; x <= xMax + xStep / 2f; x += xStep)
                {
                    int px = (int)Math.Round(Map(x, xMin, xMax, plot.Left, plot.Right));
                    g.DrawLine(gridPen, px, plot.Top, px, plot.Bottom);
                    TextRenderer.DrawText(g, FormatTick(x, xStep), font, new Rectangle(px - 40, plot.Bottom + 3, 80, 14), Theme.OneDGraphAxisTextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix);
                }

                for (float y = yMin; y <= yMax + yStep / 2f; y += yStep)
                {
                    int py = (int)Math.Round(Map(y, yMin, yMax, plot.Bottom, plot.Top));
                    g.DrawLine(gridPen, plot.Left, py, plot.Right, py);
                    TextRenderer.DrawText(g, FormatTick(y, yStep), font, new Rectangle(0, py - 7, plot.Left - 4, 14), Theme.OneDGraphAxisTextColor, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
                }

                g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
                g.DrawLine(axisPen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            }
        }

        /// <summary>
        /// Shows as many decimals as the tick step needs: a step of 0.25 gives two.
        /// </summary>
        private static string FormatTick(float value, float step)
        {
            int decimals = 0;
            // Decimals stop at four. A step of 2.5 gives one and a step of 5 gives none.
            while (decimals < 4 && Math.Abs(step * Math.Pow(10, decimals) - Math.Round(step * Math.Pow(10, decimals))) > 1e-3)
            {
                decimals++;
            }
            return value.ToString("F" + decimals);
        }

        private void DrawTitles(Graphics g, Rectangle plot)
        {
            Font font = fonts.Get(8f, FontStyle.Bold);
            if (!string.IsNullOrEmpty(XTitle))
            {
                TextRenderer.DrawText(g, XTitle, font, new Rectangle(plot.Left, plot.Bottom + 18, plot.Width, 18), Theme.OneDGraphAxisTextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }

            if (!string.IsNullOrEmpty(YTitle))
            {
                // The vertical title is drawn rotated, reading bottom to top, left of the labels.
                GraphicsState state = g.Save();
                // After the origin moves to x 2 at the plot's vertical centre and rotates by -90
                // degrees, a rectangle from -Height/2 spans the plot's full height.
                g.TranslateTransform(2, plot.Top + plot.Height / 2f);
                g.RotateTransform(-90);
                using (var brush = new SolidBrush(Theme.OneDGraphAxisTextColor))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap })
                {
                    g.DrawString(YTitle, font, brush, new RectangleF(-plot.Height / 2f, 0, plot.Height, 16), format);
                }
                g.Restore(state);
            }
        }

        private void DrawCurve(Graphics g, Rectangle plot, PointF[] points)
        {
            if (points.Length == 0)
            {
                return;
            }

            // The area under the curve fades toward the bottom of the plot.
            using (var fillPath = new GraphicsPath())
            {
                // The fill runs up from the bottom at the first point, along the curve, and back
                // down at the last point. With one point it encloses no area.
                fillPath.AddLine(points[0].X, plot.Bottom, points[0].X, points[0].Y);
                if (points.Length > 1)
                {
                    fillPath.AddLines(points);
                }
                fillPath.AddLine(points[points.Length - 1].X, points[points.Length - 1].Y, points[points.Length - 1].X, plot.Bottom);
                fillPath.CloseFigure();
                using (var fillBrush = new LinearGradientBrush(new Rectangle(plot.X, plot.Y - 1, plot.Width, plot.Height + 2), Theme.OneDGraphFillTop, Theme.OneDGraphFillBottom, LinearGradientMode.Vertical))
                {
                    g.FillPath(fillBrush, fillPath);
                }
            }

            // DrawLines needs at least two points. A single point shows only its marker.
            if (points.Length > 1)
            {
                using (var glowPen = new Pen(Theme.OneDGraphLineGlowColor, 5f) { LineJoin = LineJoin.Round })
                using (var linePen = new Pen(Theme.OneDGraphLineColor, 2f) { LineJoin = LineJoin.Round })
                {
                    // The wide glow is drawn first so the thin line lies on top of it.
                    g.DrawLines(glowPen, points);
                    g.DrawLines(linePen, points);
                }
            }
        }

        private void DrawMarkers(Graphics g, PointF[] points)
        {
            using (var fillBrush = new SolidBrush(Theme.OneDGraphMarkerFillColor))
            using (var selectedBrush = new SolidBrush(Theme.OneDGraphSelectedMarkerFillColor))
            using (var borderPen = new Pen(Theme.OneDGraphMarkerBorderColor, 1.5f))
            {
                for (int i = 0; i < points.Length; i++)
                {
                    // Hover highlighting is suppressed while a drag is active, so only the dragged
                    // point is enlarged.
                    bool selected = i == dragIndex || (dragIndex < 0 && i == hoverIndex);
                    float radius = selected ? MarkerRadius + 1.5f : MarkerRadius;
                    var marker = new RectangleF(points[i].X - radius, points[i].Y - radius, radius * 2, radius * 2);
                    g.FillEllipse(selected ? selectedBrush : fillBrush, marker);
                    g.DrawEllipse(borderPen, marker);
                }
            }
        }

        /// <summary>
        /// The live cursor is shown only while the device is connected, since the Input0 value is
        /// stale otherwise, and only when it lies on the axis. Its label reads the output
        /// interpolated between the two neighbouring points.
        /// </summary>
        private void DrawCursor(Graphics g, Rectangle plot, float xMin, float xMax)
        {
            if (cursorDataLink == null || ApplicationModel?.DeviceStatus?.DeviceCommsStatus != DeviceCommsStatus.CONNECTED)
            {
                return;
            }

            float raw = cursorDataLink.Value;
            // Only the cursor's position uses the display value. Interpolation below works on the
            // raw value, because Input0 and Output are read as stored.
            float x = MeasurementUnitDataProvider.GetDisplayValue(raw);
            if (x < xMin || x > xMax)
            {
                return;
            }

            float px = Map(x, xMin, xMax, plot.Left, plot.Right);
            using (var cursorPen = new Pen(Theme.OneDGraphCursorColor, 1f) { DashStyle = DashStyle.Dash })
            {
                g.DrawLine(cursorPen, px, plot.Top, px, plot.Bottom);
            }

            float? output = InterpolateOutput(raw);
            string text = MeasurementUnitDataProvider.GetLabel(raw)
                + (output.HasValue ? " : " + OutputMeasurementUnitDataProvider.GetLabel(output.Value) : "");
            Font font = fonts.Get(7.5f, FontStyle.Bold);
            Size size = TextRenderer.MeasureText(g, text, font, Size.Empty, TextFormatFlags.NoPrefix);
            // The label sits right of the line, or left of it near the right edge.
            float labelX = px + 4 + size.Width + 6 > plot.Right ? px - 4 - size.Width - 6 : px + 4;
            var label = new Rectangle((int)labelX, plot.Top + 2, size.Width + 6, size.Height + 2);
            using (var labelBrush = new SolidBrush(Theme.OneDGraphCursorLabelBackColor))
            {
                g.FillRectangle(labelBrush, label);
            }
            TextRenderer.DrawText(g, text, font, label, Theme.OneDGraphCursorTextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }

        /// <summary>
        /// Linear interpolation of the stored output at a stored Input0 value; the axis may rise
        /// or fall. Null when the value lies outside the axis.
        /// </summary>
        private float? InterpolateOutput(float input)
        {
            // The axis may rise or fall. The first segment containing the input wins, so a value
            // on a shared point takes the earlier segment.
            for (int i = 1; i < tableModel.Cols; i++)
            {
                float x0 = tableModel.Input0[i - 1];
                float x1 = tableModel.Input0[i];
                if ((input >= x0 && input <= x1) || (input <= x0 && input >= x1))
                {
                    float y0 = tableModel.Output[i - 1];
                    float y1 = tableModel.Output[i];
                    // Two equal Input0 values would divide by zero, so the first output is used
                    // instead.
                    return Math.Abs(x1 - x0) < 1e-9f ? y0 : y0 + (input - x0) / (x1 - x0) * (y1 - y0);
                }
            }
            // With one column no segment exists, and only an exact match on its single input gives
            // a value.
            return tableModel.Cols == 1 && Math.Abs(input - tableModel.Input0[0]) < 1e-9f ? tableModel.Output[0] : (float?)null;
        }

        /// <summary>
        /// The nearest point within the hit radius, or -1.
        /// </summary>
        private int HitTestPoint(Point location)
        {
            if (!HasData)
            {
                return -1;
            }

            Rectangle plot = PlotArea;
            float[] xs = DisplayInputs();
            float[] ys = DisplayOutputs();
            GetAxisRange(xs, false, out float xMin, out float xMax, out _);
            // This matches the range painted while no drag is active, which is the only time hit
            // tests are made.
            GetAxisRange(ys, true, out float yMin, out float yMax, out _);
            PointF[] points = GetScreenPoints(plot, xs, ys, xMin, xMax, yMin, yMax);
            int best = -1;
            // Starting at the hit radius limits hits to points within 8 pixels. Ties go to the
            // later point.
            double bestDistance = MarkerHitRadius;
            for (int i = 0; i < points.Length; i++)
            {
                double distance = Math.Sqrt(Math.Pow(points[i].X - location.X, 2) + Math.Pow(points[i].Y - location.Y, 2));
                if (distance <= bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }
            return best;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            int index = HitTestPoint(e.Location);
            if (index >= 0)
            {
                // The drag range is taken before dragIndex is set, so DisplayOutputs still returns
                // the stored outputs and GetOutputRange has no stale drag fields to read. It then
                // stays fixed until the button is released.
                GetAxisRange(DisplayOutputs(), true, out dragYMin, out dragYMax, out dragYStep);
                dragIndex = index;
                dragValue = OutputMeasurementUnitDataProvider.GetDisplayValue(tableModel.Output[index]);
                // Capture keeps move and up events coming when the pointer leaves the control.
                Capture = true;
                Invalidate();
            }
        }

        /// <summary>
        /// While dragging, the value follows the pointer within the vertical range fixed when the
        /// drag began and snaps to the table's increment.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragIndex >= 0 && HasData)
            {
                Rectangle plot = PlotArea;
                int py = Math.Max(plot.Top, Math.Min(plot.Bottom, e.Y));
                // Pixel rows map from Bottom..Top onto dragYMin..dragYMax, so moving up raises the
                // value. With the plot from 12 to 100 and a range of 0..40, a pointer at y 56
                // gives 20. The clamp above keeps the value inside the fixed range.
                float value = Map(py, plot.Bottom, plot.Top, dragYMin, dragYMax);
                float increment = tableModel.IncrementValue;
                if (increment > 0)
                {
                    // Snaps to the nearest multiple of the increment: with 0.5, a value of 12.3
                    // becomes 12.5. A zero or negative increment leaves the value unsnapped.
                    value = (float)(Math.Round(value / increment) * increment);
                }
                // A repaint happens only when the snapped value changes.
                if (value != dragValue)
                {
                    dragValue = value;
                    Invalidate();
                }
                return;
            }

            int index = HitTestPoint(e.Location);
            // A vertical-resize pointer marks a point that can be dragged.
            Cursor = index >= 0 ? Cursors.SizeNS : Cursors.Default;
            if (index != hoverIndex)
            {
                hoverIndex = index;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragIndex < 0)
            {
                return;
            }

            // The index and value are copied before the drag state is cleared. The repaint and any
            // DataChanged handler then see no drag in progress, and DisplayOutputs stops
            // substituting the dragged value.
            int index = dragIndex;
            float value = dragValue;
            dragIndex = -1;
            Capture = false;
            Invalidate();
            // A click without movement, or a drag back to the stored value, raises nothing.
            if (HasData && value != OutputMeasurementUnitDataProvider.GetDisplayValue(tableModel.Output[index]))
            {
                DataChanged?.Invoke(this, new Tuple<int, float>(index, value));
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoverIndex >= 0)
            {
                hoverIndex = -1;
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the table detaches the array handlers and the cursor link, so those
                // models stop calling into a disposed control.
                TableModel = null;
                fonts.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
