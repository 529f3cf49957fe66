/*
 * Paints one readout as a name strip at the top and, below it, the value drawn over an optional
 * rolling trace. All display state lives in fields set by the Set methods; each of them runs on
 * the UI thread through InvokeIfRequired and invalidates, so OnPaint redraws from the fields
 * alone. The context menu items only raise events, and the owner can then call GetUserInput to ask
 * for a number. A left press that moves past the system drag size starts a drag, and dropping on
 * another readout hands both controls to DragDropDigitalReadoutControl.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Widgets.MultiDro;
using FENLAVIK.UI.Views.Widgets.MultiDro;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.MultiDro
{
    /// <summary>
    /// One readout of a multi digital readout: the channel name, the formatted value and, when
    /// enabled, the rolling trace of recent samples, all painted by the control itself. A readout
    /// dragged onto another one of the same tile asks the tile to swap them.
    /// </summary>
    public class DigitalReadoutControl : UserControl, IDigitalReadoutControl
    {
        /// <summary>
        /// Point size of the name font; the height of the name strip follows from it.
        /// </summary>
        private const float NameFontSize = 8.25f;

        private string channelName = string.Empty;
        private string value = string.Empty;
        private bool warning;
        /// <summary>
        /// The fore colour starts as the offline colour until SetForeColor is called.
        /// </summary>
        private Color backColor = Theme.DigitalReadOutBackColor;
        private Color foreColor = Theme.DigitalReadOutForeOfflineColor;
        private bool rollingTraceVisible;
        /// <summary>
        /// Never null, because SetRollingTraceHistory replaces null with an empty array, so
        /// PaintRollingTrace can read Count directly.
        /// </summary>
        private IReadOnlyList<DigitalReadoutHistorySample> rollingTrace = new DigitalReadoutHistorySample[0];
        /// <summary>
        /// Client point where a qualifying left press began, or null when no drag may start;
        /// cleared on mouse up and when the drag begins.
        /// </summary>
        private Point? dragStart;

        public event EventHandler ChangeMinWarning;
        public event EventHandler ChangeMaxWarning;
        public event EventHandler ChangeDecimalPlaces;

        /// <summary>
        /// Called with the dragged readout and the readout it was dropped on; the tile answers
        /// whether it took the drop.
        /// </summary>
        public Func<DigitalReadoutControl, DigitalReadoutControl, bool> DragDropDigitalReadoutControl { get; set; }

        public DigitalReadoutControl()
        {
            // UserPaint with double buffering draws everything in OnPaint through an off-screen
            // buffer, so frequent value updates do not flicker. ResizeRedraw repaints on resize
            // because the layout and font size depend on the client size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Dock = DockStyle.Fill;
            Margin = new Padding(1);
            // Without AllowDrop, OnDragOver and OnDragDrop are never called.
            AllowDrop = true;

            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Items.Add("Lower warning limit...", null, (sender, e) => this.InvokeSafe(ChangeMinWarning, this, EventArgs.Empty));
            ContextMenuStrip.Items.Add("Upper warning limit...", null, (sender, e) => this.InvokeSafe(ChangeMaxWarning, this, EventArgs.Empty));
            ContextMenuStrip.Items.Add("Decimal places...", null, (sender, e) => this.InvokeSafe(ChangeDecimalPlaces, this, EventArgs.Empty));
            Disposed += (sender, e) =>
            {
                // The readout can be disposed from one of its own menu items (remove, rebuild), so
                // the menu is disposed once that click has finished.
                ContextMenuStrip menu = ContextMenuStrip;
                // BeginInvoke needs a window handle; a menu that was never shown has none and is
                // disposed at once.
                if (menu.IsHandleCreated)
                    menu.BeginInvoke(new Action(menu.Dispose));
                else
                    menu.Dispose();
            };
        }

        public void SetBackColor(Color val)
        {
            this.InvokeIfRequired(() =>
            {
                backColor = val;
                Invalidate();
            });
        }

        public void SetForeColor(Color val)
        {
            this.InvokeIfRequired(() =>
            {
                foreColor = val;
                Invalidate();
            });
        }

        /// <summary>
        /// An empty answer means no value (null). False when cancelled or when the text is not a
        /// number.
        /// </summary>
        public bool GetUserInput(string text, float? current, out float? value)
        {
            value = null;
            // The dialog is built and shown on the UI thread with the channel name as its title,
            // prefilled with the current value in the current culture, or left empty when there is
            // none.
            ControlMessageBoxResult<string> result = this.InvokeIfRequired(() => new InputBoxBuilder()
                .SetTitle(channelName)
                .SetText(text)
                .SetInput(current.HasValue ? current.Value.ToString(CultureInfo.CurrentCulture) : string.Empty)
                .ShowDialog());

            if (result.DialogResult != DialogResult.OK)
            {
                return false;
            }

            // Trimmed, so an answer of only spaces counts as empty and returns true with a null
            // value.
            string input = (result.Result ?? string.Empty).Trim();
            if (input.Length == 0)
            {
                return true;
            }

            float parsed;
            if (!float.TryParse(input, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
            {
                return false;
            }
            value = parsed;
            return true;
        }

        public void SetValue(string value, bool warning)
        {
            this.InvokeIfRequired(() =>
            {
                this.value = value ?? string.Empty;
                this.warning = warning;
                Invalidate();
            });
        }

        public void SetName(string name)
        {
            this.InvokeIfRequired(() =>
            {
                channelName = name ?? string.Empty;
                Invalidate();
            });
        }

        public void SetRollingTraceVisible(bool visible)
        {
            this.InvokeIfRequired(() =>
            {
                rollingTraceVisible = visible;
                Invalidate();
            });
        }

        public void SetRollingTraceHistory(IReadOnlyList<DigitalReadoutHistorySample> samples)
        {
            this.InvokeIfRequired(() =>
            {
                // A hidden trace is not painted, so no repaint is needed; a later
                // SetRollingTraceVisible(true) repaints with these latest samples.
                rollingTrace = samples ?? new DigitalReadoutHistorySample[0];
                if (rollingTraceVisible)
                {
                    Invalidate();
                }
            });
        }

        public void SetVisible(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                Visible = visibility;
            });
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle bounds = ClientRectangle;
            // A warning replaces both the back colour and the text colour with the theme's error
            // colours.
            g.Clear(warning ? Theme.DigitalReadoutBackColorError : backColor);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Color textColor = warning ? Theme.DigitalReadOutForeErrorColor : foreColor;

            int nameHeight;
            using (Font nameFont = Theme.UiFont(NameFontSize))
            {
                // The value area starts below this strip. Example: a 100 x 60 control with a 13 px
                // font gives nameHeight 17 and value bounds (2, 17, 96, 41).
                nameHeight = nameFont.Height + 4;
                Rectangle nameBounds = new Rectangle(bounds.X + 4, bounds.Y + 2, bounds.Width - 8, nameHeight);
                TextRenderer.DrawText(g, channelName, nameFont, nameBounds, Theme.TextSecondary,
                    TextFormatFlags.Left | TextFormatFlags.Top | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }

            Rectangle valueBounds = new Rectangle(bounds.X + 2, bounds.Y + nameHeight, bounds.Width - 4, bounds.Height - nameHeight - 2);
            if (valueBounds.Width <= 0 || valueBounds.Height <= 0)
            {
                return;
            }

            // The trace is painted first so that the value text lies on top of it.
            if (rollingTraceVisible)
            {
                PaintRollingTrace(g, valueBounds);
            }

            PaintValue(g, valueBounds, textColor);
        }

        /// <summary>
        /// The largest telemetry font that fits the area, measured from its height and then
        /// narrowed to the text width.
        /// </summary>
        private void PaintValue(Graphics g, Rectangle area, Color textColor)
        {
            if (value.Length == 0)
            {
                return;
            }

            // Half the area height converted from pixels to points (pixels * 72 / dpi), never
            // below 6 pt: 40 px at 96 dpi gives 40 * 0.5 * 72 / 96 = 15 pt.
            float size = Math.Max(6f, area.Height * 0.5f * 72f / g.DpiY);
            using (Font probe = Theme.TelemetryFont(size))
            {
                SizeF measured = g.MeasureString(value, probe);
                if (measured.Width > area.Width && measured.Width > 0)
                {
                    // Scaled down in proportion to the overflow, with a 5% margin: 15 pt text
                    // measuring 200 px in a 100 px area becomes 15 * 100 / 200 * 0.95 = 7.125 pt.
                    size = Math.Max(6f, size * area.Width / measured.Width * 0.95f);
                }
            }

            using (Font font = Theme.TelemetryFont(size))
            using (Brush brush = new SolidBrush(textColor))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, Trimming = StringTrimming.None, FormatFlags = StringFormatFlags.NoWrap })
            {
                g.DrawString(value, font, brush, area, format);
            }
        }

        /// <summary>
        /// Time runs left to right over the span of the samples; the vertical range is that of the
        /// samples, with the centre line in the middle.
        /// </summary>
        private void PaintRollingTrace(Graphics g, Rectangle area)
        {
            // The centre line is drawn even when there are too few samples for a trace.
            using (Pen centerPen = new Pen(Theme.DigitalReadoutTraceCenterLine))
            {
                int centerY = area.Top + area.Height / 2;
                g.DrawLine(centerPen, area.Left, centerY, area.Right, centerY);
            }

            if (rollingTrace.Count < 2)
            {
                return;
            }

            // The first and last samples fix the time span; a zero or negative span leaves only
            // the centre line.
            DateTime first = rollingTrace[0].TimestampUtc;
            double span = (rollingTrace[rollingTrace.Count - 1].TimestampUtc - first).TotalSeconds;
            float minimum = rollingTrace.Min(sample => sample.Value);
            float maximum = rollingTrace.Max(sample => sample.Value);
            if (span <= 0)
            {
                return;
            }
            // A flat series gets a range of 2 around its value, so that the division below never
            // uses zero and the line sits mid-height: 5 gives 4..6.
            if (maximum - minimum < float.Epsilon)
            {
                minimum -= 1f;
                maximum += 1f;
            }

            // X is the sample's fraction of the span across Width - 1; Y is flipped because screen
            // y grows downward, so the minimum lands on Bottom - 1. In an area from Left 0 that is
            // 101 px wide, a sample halfway through the span lands at x 50.
            PointF[] line = rollingTrace.Select(sample => new PointF(
                area.Left + (float)((sample.TimestampUtc - first).TotalSeconds / span) * (area.Width - 1),
                area.Bottom - 1 - (sample.Value - minimum) / (maximum - minimum) * (area.Height - 1))).ToArray();

            // Two extra points drop from the last and first samples to the bottom edge, which
            // closes the polygon under the line.
            PointF[] fill = new PointF[line.Length + 2];
            line.CopyTo(fill, 0);
            fill[line.Length] = new PointF(line[line.Length - 1].X, area.Bottom);
            fill[line.Length + 1] = new PointF(line[0].X, area.Bottom);

            using (Brush fillBrush = new SolidBrush(warning ? Theme.DigitalReadoutTraceWarningFill : Theme.DigitalReadoutTraceFill))
            using (Pen linePen = new Pen(warning ? Theme.DigitalReadoutTraceWarningLine : Theme.DigitalReadoutTraceLine, 1.5f))
            {
                g.FillPolygon(fillBrush, fill);
                g.DrawLines(linePen, line);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A press on the tile's move or resize edges belongs to the tile.
            BasicControl tile = FindTile();
            // Only left presses can start a drag; with no BasicControl ancestor, every left press
            // qualifies.
            dragStart = e.Button == MouseButtons.Left && (tile == null || !tile.IsTelemetryChromePoint(this, e.Location))
                ? e.Location
                : (Point?)null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart.HasValue && (e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                Size dragSize = SystemInformation.DragSize;
                // Cleared before DoDragDrop, which does not return until the drop ends, so the
                // same press cannot start a second drag.
                if (Math.Abs(e.X - dragStart.Value.X) > dragSize.Width || Math.Abs(e.Y - dragStart.Value.Y) > dragSize.Height)
                {
                    dragStart = null;
                    DoDragDrop(this, DragDropEffects.Move);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragStart = null;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            DigitalReadoutControl source = e.Data.GetData(typeof(DigitalReadoutControl)) as DigitalReadoutControl;
            // Only another readout is accepted; dragging over itself shows the no-drop cursor.
            e.Effect = source != null && source != this ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            DigitalReadoutControl source = e.Data.GetData(typeof(DigitalReadoutControl)) as DigitalReadoutControl;
            if (source != null && source != this && DragDropDigitalReadoutControl != null)
            {
                // The tile's answer is not used here.
                DragDropDigitalReadoutControl(source, this);
            }
        }

        private BasicControl FindTile()
        {
            // Walks up the parents to the nearest BasicControl and returns null when there is
            // none.
            Control parent = Parent;
            while (parent != null && !(parent is BasicControl))
            {
                parent = parent.Parent;
            }
            return parent as BasicControl;
        }
    }
}
