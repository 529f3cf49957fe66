/*
 * A WinForms control that draws a table's tuning suggestions as a heatmap and lets the user select
 * cells or paint a weight mask with a circular brush. Each cell is coloured by its suggested
 * percent change and confidence. Left-button input becomes either a brush stroke (PaintAt, ended
 * by FinishPaintStroke) or a drag selection (SelectCellAt, then SelectCell); other buttons only
 * select. Drawing and mouse mapping both use the rectangle from PlotBounds and the cell sizes from
 * CellWidth and CellHeight, so a pixel always maps to the cell drawn under it. Setting Result
 * drops the selection and the mask. The mask is then created again by ResetPaintMask or by the
 * first brush dab.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.TuningAssistant;

namespace FENLAVIK.UI.Forms.Tools.TuningAssistant
{
    internal class TuningAssistantHeatmap : Control
    {
        /// <summary>
        /// Left and top margins in pixels reserved for the row and column axis labels; PlotBounds
        /// also reserves 8 px on the right and 24 px at the bottom.
        /// </summary>
        private const int HeaderWidth = 58;
        private const int HeaderHeight = 26;
        /// <summary>
        /// Minimum plot width and height in pixels. Below it, DrawGrid shows a resize message
        /// instead of cells.
        /// </summary>
        private const int MinCellSize = 18;

        private TuningAnalysisResult result;
        /// <summary>
        /// True while the left button drags a selection outside brush mode.
        /// </summary>
        private bool isSelecting;
        /// <summary>
        /// True from a brush-mode left press until mouse up or leave.
        /// </summary>
        private bool isPainting;
        /// <summary>
        /// Records whether any dab in the current stroke changed a weight, so FinishPaintStroke
        /// raises PaintMaskChanged at most once per stroke.
        /// </summary>
        private bool strokePaintChanged;
        /// <summary>
        /// True only while the pointer is over the plot and a table is loaded; it gates the brush
        /// preview.
        /// </summary>
        private bool hasHoverPoint;
        /// <summary>
        /// Last pointer position; MouseColPosition and MouseRowPosition read it as the brush
        /// centre.
        /// </summary>
        private Point hoverPoint = Point.Empty;
        /// <summary>
        /// Cell under the pointer at the last hover repaint, with -1 meaning none; it limits hover
        /// repaints to moves across cell boundaries.
        /// </summary>
        private int lastPreviewRow = -1;
        private int lastPreviewCol = -1;

        public event EventHandler<TuningSuggestion> SuggestionSelected;
        public event EventHandler PaintMaskChanged;

        public TuningAnalysisResult Result
        {
            get => result;
            set
            {
                // The old selection indices and mask may not fit the new table, so both are reset;
                // no event is raised here.
                result = value;
                SelectedRow = -1;
                SelectedCol = -1;
                PaintMask = null;
                Invalidate();
            }
        }

        public TuningAssistantPaintMask PaintMask { get; private set; }
        public TuningAssistantPaintMode PaintMode { get; set; }
        public int SelectedRow { get; private set; } = -1;
        public int SelectedCol { get; private set; } = -1;
        /// <summary>
        /// Radius of the brush in table cells; PaintAt uses at least 0.25.
        /// </summary>
        public double BrushSizeCells { get; set; } = 2.0;
        /// <summary>
        /// Clamped to 0.05 to 1 when painting.
        /// </summary>
        public double BrushIntensity { get; set; } = 1.0;

        public TuningAssistantHeatmap()
        {
            // Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
            // repaints everything on resize because cell sizes depend on the client size.
            SetStyle(
                ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer,
                true);

            BackColor = Theme.SurfaceSunken;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8f, FontStyle.Regular);
            TabStop = true;
        }

        /// <summary>
        /// Replaces the mask with an empty one sized to the current table, or null with no table,
        /// then repaints and notifies.
        /// </summary>
        public void ResetPaintMask()
        {
            if (Result?.VeTable == null)
            {
                PaintMask = null;
            }
            else
            {
                PaintMask = new TuningAssistantPaintMask(Result.VeTable.Rows, Result.VeTable.Cols);
            }

            Invalidate();
            PaintMaskChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the same mask object and only clears its weights; the repaint and event happen
        /// even when there is no mask.
        /// </summary>
        public void ClearPaintMask()
        {
            PaintMask?.Clear();
            Invalidate();
            PaintMaskChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SelectCell(int row, int col)
        {
            if (Result == null || Result.VeTable == null)
                return;

            // Clamping makes out-of-range input select the nearest edge cell, e.g. row 20 in a
            // 16-row table selects row 15. The event fires even when the cell did not change, so a
            // drag raises it on every move.
            SelectedRow = Math.Max(0, Math.Min(Result.VeTable.Rows - 1, row));
            SelectedCol = Math.Max(0, Math.Min(Result.VeTable.Cols - 1, col));
            Invalidate();
            SuggestionSelected?.Invoke(this, Result.GetSuggestion(SelectedRow, SelectedCol));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes keyboard focus on click; TabStop is enabled in the constructor.
            Focus();
            if (Result?.VeTable == null)
                return;

            Rectangle plot = PlotBounds();
            if (!plot.Contains(e.Location))
                return;

            if (e.Button == MouseButtons.Left)
            {
                // Selects the cell under the pointer and paints the first dab at once, so a click
                // with no movement still paints.
                if (PaintMode == TuningAssistantPaintMode.Brush)
                {
                    SelectCellAt(e.Location, plot);
                    isPainting = true;
                    strokePaintChanged = false;
                    PaintAt(e.Location);
                }
                else
                {
                    isSelecting = true;
                    SelectCellAt(e.Location, plot);
                }
            }
            else
            {
                // Any non-left button only selects, in brush mode too.
                SelectCellAt(e.Location, plot);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Updated before PaintAt and PreviewCellChanged, which read hoverPoint for the brush
            // centre.
            hoverPoint = e.Location;
            hasHoverPoint = Result?.VeTable != null && PlotBounds().Contains(e.Location);

            if (isPainting)
            {
                PaintAt(e.Location);
            }
            else if (isSelecting)
            {
                SelectCellAt(e.Location);
            }
            else if (PreviewCellChanged())
            {
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any button release ends a drag selection and a brush stroke.
            base.OnMouseUp(e);
            isSelecting = false;
            FinishPaintStroke();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control ends any stroke or drag and hides the brush preview.
            base.OnMouseLeave(e);
            hasHoverPoint = false;
            isSelecting = false;
            FinishPaintStroke();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            // The background is filled on every paint so the empty-state text and resize message
            // draw on a clean surface.
            using (SolidBrush background = new SolidBrush(Theme.SurfaceSunken))
                e.Graphics.FillRectangle(background, ClientRectangle);

            if (Result?.VeTable == null)
            {
                DrawEmpty(e.Graphics, "Analyse a log to see VE suggestions.");
                return;
            }

            DrawGrid(e.Graphics);
        }

        /// <summary>
        /// Draws in layers: header bands, border and labels, then per cell the fill, mask overlay,
        /// grid line, eligibility dot and text. The selection outline and brush preview are drawn
        /// last so nothing covers them.
        /// </summary>
        private void DrawGrid(Graphics g)
        {
            TableModel table = Result.VeTable;
            Rectangle plot = PlotBounds();
            // Cells outside the invalidated region are skipped, which keeps the small dirty
            // rectangles from PaintAt cheap to redraw.
            RectangleF clip = g.ClipBounds;
            if (plot.Width < MinCellSize || plot.Height < MinCellSize)
            {
                DrawEmpty(g, "Resize the assistant to view the heatmap.");
                return;
            }

            float cellWidth = CellWidth(plot);
            float cellHeight = CellHeight(plot);
            using (SolidBrush headerBrush = new SolidBrush(Theme.SurfaceHeader))
            using (Pen gridPen = new Pen(Theme.BorderSubtle))
            using (Pen selectedPen = new Pen(Theme.AccentTelemetry, 2f))
            using (SolidBrush mutedBrush = new SolidBrush(Theme.TextMuted))
            using (SolidBrush textBrush = new SolidBrush(Theme.TextPrimary))
            {
                g.FillRectangle(headerBrush, HeaderWidth, 0, plot.Width, HeaderHeight);
                g.FillRectangle(headerBrush, 0, HeaderHeight, HeaderWidth, plot.Height);
                g.DrawRectangle(gridPen, plot);
                DrawAxisLabels(g, table, plot, cellWidth, cellHeight, textBrush, mutedBrush);

                for (int row = 0; row < table.Rows; row++)
                {
                    for (int col = 0; col < table.Cols; col++)
                    {
                        // Positions are float so cells tile the plot exactly, e.g. a 300 px plot
                        // with 16 columns gives 18.75 px cells.
                        RectangleF cell = new RectangleF(
                            plot.Left + col * cellWidth,
                            plot.Top + row * cellHeight,
                            cellWidth,
                            cellHeight);

                        if (!cell.IntersectsWith(clip))
                            continue;

                        TuningSuggestion suggestion = Result.GetSuggestion(row, col);
                        using (SolidBrush fill = new SolidBrush(CellColor(suggestion)))
                            g.FillRectangle(fill, cell);

                        DrawPaintOverlay(g, cell, row, col);

                        g.DrawRectangle(gridPen, cell.X, cell.Y, cell.Width, cell.Height);
                        if (suggestion != null && suggestion.Eligible)
                        {
                            // A 5 px dot in the top-right corner marks eligible suggestions.
                            RectangleF marker = new RectangleF(cell.Right - 8f, cell.Top + 3f, 5f, 5f);
                            using (SolidBrush markerBrush = new SolidBrush(Theme.StatusOk))
                                g.FillEllipse(markerBrush, marker);
                        }

                        DrawCellText(g, suggestion, cell);
                    }
                }

                if (SelectedRow >= 0 && SelectedCol >= 0)
                {
                    RectangleF selected = new RectangleF(
                        plot.Left + SelectedCol * cellWidth,
                        plot.Top + SelectedRow * cellHeight,
                        cellWidth,
                        cellHeight);
                    // Inset by 1 px so the 2 px pen stays inside the selected cell.
                    g.DrawRectangle(
                        selectedPen,
                        selected.X + 1f,
                        selected.Y + 1f,
                        selected.Width - 2f,
                        selected.Height - 2f);
                }

                DrawBrushPreview(g, plot, cellWidth, cellHeight);
            }
        }

        /// <summary>
        /// Column labels come from Input0 across the top and row labels from Input1 down the left,
        /// thinned by LabelStep so they do not overlap. Input0Name, or "RPM" when null, is centred
        /// in the bottom margin.
        /// </summary>
        private void DrawAxisLabels(Graphics g, TableModel table, Rectangle plot, float cellWidth, float cellHeight, Brush textBrush, Brush mutedBrush)
        {
            using (Font font = Theme.UiFont(7.25f, FontStyle.Regular))
            using (Font axisFont = Theme.UiBoldFont(7.5f))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
            })
            {
                // Each column label gets at least 44 px and each row label at least 30 px.
                int colStep = LabelStep(table.Cols, plot.Width, 44);
                for (int col = 0; col < table.Cols; col += colStep)
                {
                    RectangleF label = new RectangleF(plot.Left + col * cellWidth, 0f, cellWidth, HeaderHeight);
                    g.DrawString(FormatAxis(table.Input0[col]), font, textBrush, label, format);
                }

                int rowStep = LabelStep(table.Rows, plot.Height, 30);
                for (int row = 0; row < table.Rows; row += rowStep)
                {
                    RectangleF label = new RectangleF(0f, plot.Top + row * cellHeight, HeaderWidth - 4f, cellHeight);
                    g.DrawString(FormatAxis(table.Input1[row]), font, textBrush, label, format);
                }

                g.DrawString(table.Input0Name ?? "RPM", axisFont, mutedBrush, new RectangleF(plot.Left, Height - 19f, plot.Width, 16f), format);
            }
        }

        private void DrawCellText(Graphics g, TuningSuggestion suggestion, RectangleF cell)
        {
            // Text is drawn only in cells at least 31×20 px that have weighted hits above 0.01.
            if (suggestion == null || cell.Width < 31f || cell.Height < 20f)
                return;

            // The format gives a signed whole-number percent, e.g. 3.6 becomes "+4%" and -2.2
            // becomes "-2%".
            string label = suggestion.WeightedHitCount > 0.01
                ? suggestion.PercentChange.ToString("+0;-0;0") + "%"
                : string.Empty;
            if (string.IsNullOrEmpty(label))
                return;

            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
            })
            using (SolidBrush textBrush = new SolidBrush(suggestion.Eligible ? Theme.TextPrimary : Theme.TextMuted))
            using (Font font = Theme.UiBoldFont(cell.Width < 46f ? 7.0f : 8.0f))
            {
                g.DrawString(label, font, textBrush, cell, format);
            }
        }

        /// <summary>
        /// Tints a cell by its mask weight and, when the cell is large enough, labels the weight as
        /// a percent in its bottom-left corner.
        /// </summary>
        private void DrawPaintOverlay(Graphics g, RectangleF cell, int row, int col)
        {
            double weight = PaintMask?.GetWeight(row, col) ?? 0d;
            if (weight <= 0.01)
                return;

            // Alpha grows with weight: 42 + 118 × min(1, w), so a weight of 0.5 gives alpha 101
            // and a weight of 1 gives 160.
            using (SolidBrush overlay = new SolidBrush(Color.FromArgb(
                (int)(42 + 118 * Math.Min(1d, weight)),
                95,
                225,
                255)))
            {
                g.FillRectangle(overlay, cell);
            }

            if (cell.Width >= 40f && cell.Height >= 22f)
            {
                // For example, a weight of 0.736 shows "74%".
                string label = Math.Round(weight * 100d).ToString("F0") + "%";
                using (StringFormat format = new StringFormat
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Far,
                })
                using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(225, 210, 248, 255)))
                using (Font font = Theme.UiBoldFont(6.75f))
                {
                    g.DrawString(label, font, textBrush, new RectangleF(cell.Left + 3f, cell.Bottom - 12f, cell.Width - 5f, 11f), format);
                }
            }
        }

        /// <summary>
        /// Shows the brush footprint only in brush mode, while hovering and not mid-stroke.
        /// </summary>
        private void DrawBrushPreview(Graphics g, Rectangle plot, float cellWidth, float cellHeight)
        {
            if (PaintMode != TuningAssistantPaintMode.Brush || isPainting || !hasHoverPoint || Result?.VeTable == null)
                return;

            // The diameter is twice the radius and is scaled by cell width and height separately,
            // so non-square cells give an ellipse matching the cell-unit distance test in PaintAt.
            // For example, radius 2 with 20 px cells draws an 80 px circle.
            double diameterCells = Math.Max(0.25, BrushSizeCells) * 2d;
            double width = Math.Max(4d, diameterCells * cellWidth);
            double height = Math.Max(4d, diameterCells * cellHeight);
            double centerCol = MouseColPosition(plot);
            double centerRow = MouseRowPosition(plot);
            double left = plot.Left + centerCol * cellWidth;
            double top = plot.Top + centerRow * cellHeight;
            RectangleF preview = new RectangleF(
                (float)(left - width / 2d),
                (float)(top - height / 2d),
                (float)width,
                (float)height);

            using (Pen previewPen = new Pen(Color.FromArgb(180, 210, 248, 255), 1.5f))
            using (SolidBrush previewFill = new SolidBrush(Color.FromArgb(MinCellSize, 210, 248, 255)))
            {
                g.FillEllipse(previewFill, preview);
                g.DrawEllipse(previewPen, preview);
            }
        }

        /// <summary>
        /// Applies one brush dab centred on the pointer, raising mask weights in every cell whose
        /// centre lies within the radius, and invalidates only the affected area.
        /// </summary>
        private void PaintAt(Point point)
        {
            if (PaintMode != TuningAssistantPaintMode.Brush || Result?.VeTable == null)
                return;

            hoverPoint = point;
            Rectangle plot = PlotBounds();
            if (!plot.Contains(point))
                return;

            // A mask that is missing or sized for another table is replaced before painting.
            if (PaintMask == null || !PaintMask.IsCompatible(Result.VeTable.Rows, Result.VeTable.Cols))
                PaintMask = new TuningAssistantPaintMask(Result.VeTable.Rows, Result.VeTable.Cols);

            double centerCol = MouseColPosition(plot);
            double centerRow = MouseRowPosition(plot);
            double radiusCells = Math.Max(0.25, BrushSizeCells);
            double intensity = Math.Max(0.05, Math.Min(1d, BrushIntensity));
            // The scan box extends one cell beyond the radius on each side and is clamped to the
            // table.
            int minCol = Math.Max(0, (int)Math.Floor(centerCol - radiusCells - 1d));
            int maxCol = Math.Min(Result.VeTable.Cols - 1, (int)Math.Ceiling(centerCol + radiusCells + 1d));
            int minRow = Math.Max(0, (int)Math.Floor(centerRow - radiusCells - 1d));
            int maxRow = Math.Min(Result.VeTable.Rows - 1, (int)Math.Ceiling(centerRow + radiusCells + 1d));
            bool changed = false;

            for (int row = minRow; row <= maxRow; row++)
            {
                for (int col = minCol; col <= maxCol; col++)
                {
                    // Distance is measured in cell units from the cell centre. For example, a
                    // centre at col 3.2, row 1.7 with radius 2 reaches cell (row 2, col 4) at
                    // distance about 1.53, which gives a falloff of about 0.14.
                    double dx = (col + 0.5d) - centerCol;
                    double dy = (row + 0.5d) - centerRow;
                    double distance = Math.Sqrt(dx * dx + dy * dy);
                    if (distance > radiusCells)
                        continue;

                    double falloff = SmoothFalloff(distance / radiusCells);
                    double contribution = intensity * falloff;
                    double oldWeight = PaintMask.GetWeight(row, col);
                    // Taking the maximum means painting only raises weights, and repeated dabs
                    // never go past the strongest single contribution; only ClearPaintMask or
                    // ResetPaintMask lower them.
                    double newWeight = Math.Max(oldWeight, contribution);
                    newWeight = Math.Max(0d, Math.Min(1d, newWeight));
                    // Changes of 0.001 or less are ignored so tiny differences neither repaint nor
                    // count as a change to the stroke.
                    if (Math.Abs(newWeight - oldWeight) > 0.001)
                    {
                        PaintMask.SetWeight(row, col, newWeight);
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                strokePaintChanged = true;
                // Only the scanned cell block, grown by 2 px for the grid lines, is repainted.
                Rectangle dirty = CellRangeBounds(plot, minRow, maxRow, minCol, maxCol);
                dirty.Inflate(2, 2);
                Invalidate(dirty);
            }
        }

        private void FinishPaintStroke()
        {
            // Both flags are read before being cleared, so the event fires once per stroke and
            // only if the stroke changed a weight.
            bool changed = isPainting && strokePaintChanged;
            isPainting = false;
            strokePaintChanged = false;
            if (changed)
                PaintMaskChanged?.Invoke(this, EventArgs.Empty);
        }

        private void SelectCellAt(Point point)
        {
            SelectCellAt(point, PlotBounds());
        }

        private void SelectCellAt(Point point, Rectangle plot)
        {
            if (Result?.VeTable == null || !plot.Contains(point))
                return;

            // Inside the plot the offset is non-negative, so truncation equals floor; the clamp
            // covers the last pixel row and column.
            int col = Math.Max(0, Math.Min(Result.VeTable.Cols - 1, (int)((point.X - plot.Left) / CellWidth(plot))));
            int row = Math.Max(0, Math.Min(Result.VeTable.Rows - 1, (int)((point.Y - plot.Top) / CellHeight(plot))));
            SelectCell(row, col);
        }

        /// <summary>
        /// Returns true when the pointer enters or leaves the plot or moves into a different cell,
        /// and updates the remembered cell.
        /// </summary>
        private bool PreviewCellChanged()
        {
            if (!hasHoverPoint || Result?.VeTable == null)
            {
                bool changed = lastPreviewRow != -1 || lastPreviewCol != -1;
                lastPreviewRow = -1;
                lastPreviewCol = -1;
                return changed;
            }

            Rectangle plot = PlotBounds();
            int col = Math.Max(0, Math.Min(Result.VeTable.Cols - 1, (int)Math.Floor(MouseColPosition(plot))));
            int row = Math.Max(0, Math.Min(Result.VeTable.Rows - 1, (int)Math.Floor(MouseRowPosition(plot))));
            if (row == lastPreviewRow && col == lastPreviewCol)
                return false;

            lastPreviewRow = row;
            lastPreviewCol = col;
            return true;
        }

        private double MouseColPosition(Rectangle plot)
        {
            // Gives a fractional column in cell units, e.g. 45 px into the plot with 20 px cells
            // is 2.25. The caller must ensure a table is loaded.
            return (hoverPoint.X - plot.Left) / CellWidth(plot);
        }

        private double MouseRowPosition(Rectangle plot)
        {
            return (hoverPoint.Y - plot.Top) / CellHeight(plot);
        }

        /// <summary>
        /// One minus smoothstep: 0 maps to 1, 0.5 to 0.5, and 1 or more to 0, so weight fades
        /// smoothly to the brush edge.
        /// </summary>
        private static double SmoothFalloff(double normalizedDistance)
        {
            double d = Math.Max(0d, Math.Min(1d, normalizedDistance));
            return 1d - (d * d * (3d - 2d * d));
        }

        /// <summary>
        /// Floor and ceiling widen the block to whole pixels so fractional cell edges are
        /// repainted, and the result is kept inside the plot.
        /// </summary>
        private Rectangle CellRangeBounds(Rectangle plot, int minRow, int maxRow, int minCol, int maxCol)
        {
            float cellWidth = CellWidth(plot);
            float cellHeight = CellHeight(plot);
            int left = (int)Math.Floor(plot.Left + minCol * cellWidth);
            int top = (int)Math.Floor(plot.Top + minRow * cellHeight);
            int right = (int)Math.Ceiling(plot.Left + (maxCol + 1) * cellWidth);
            int bottom = (int)Math.Ceiling(plot.Top + (maxRow + 1) * cellHeight);
            return Rectangle.Intersect(plot, Rectangle.FromLTRB(left, top, right, bottom));
        }

        private Color CellColor(TuningSuggestion suggestion)
        {
            // Cells without meaningful hits use the plain surface colour.
            if (suggestion == null || suggestion.WeightedHitCount <= 0.01)
                return Theme.Surface;

            // Intensity saturates at a 10% change, and confidence is floored at 0.18 so
            // low-confidence cells still show some tint. For example, +5% at confidence 0.6 blends
            // 30% of the way toward the positive colour.
            double intensity = Math.Min(1.0, Math.Abs(suggestion.PercentChange) / 10.0);
            double confidence = Math.Max(0.18, suggestion.Confidence);
            Color positive = Color.FromArgb(0, 170, 130);
            Color negative = Color.FromArgb(214, 68, 78);
            Color baseColor = Theme.SurfaceRaised;
            double mix = intensity * confidence;
            return suggestion.PercentChange >= 0d
                ? Blend(baseColor, positive, mix)
                : Blend(baseColor, negative, mix);
        }

        /// <summary>
        /// Per-channel linear interpolation with amount clamped to 0 to 1; the result is fully
        /// opaque and channels are truncated.
        /// </summary>
        private static Color Blend(Color a, Color b, double amount)
        {
            amount = Math.Max(0d, Math.Min(1d, amount));
            return Color.FromArgb(
                (int)(a.R + (b.R - a.R) * amount),
                (int)(a.G + (b.G - a.G) * amount),
                (int)(a.B + (b.B - a.B) * amount));
        }

        /// <summary>
        /// Centres the message in the whole client area, headers included.
        /// </summary>
        private void DrawEmpty(Graphics g, string text)
        {
            using (SolidBrush brush = new SolidBrush(Theme.TextMuted))
            using (StringFormat format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
            })
                g.DrawString(text, Theme.UiFont(9f, FontStyle.Regular), brush, ClientRectangle, format);
        }

        private Rectangle PlotBounds()
        {
            // The Max(1, …) keeps the plot size positive on a very small control.
            return new Rectangle(
                HeaderWidth,
                HeaderHeight,
                Math.Max(1, Width - HeaderWidth - 8),
                Math.Max(1, Height - HeaderHeight - 24));
        }

        private float CellWidth(Rectangle plot)
        {
            // Requires Result.VeTable to be non-null; every caller checks this first. Dividing by
            // at least 1 avoids a zero column count.
            return plot.Width / (float)Math.Max(1, (int)Result.VeTable.Cols);
        }

        private float CellHeight(Rectangle plot)
        {
            return plot.Height / (float)Math.Max(1, (int)Result.VeTable.Rows);
        }

        /// <summary>
        /// Returns how many rows or columns to skip between labels. For example, 16 columns in 300
        /// px with a 44 px minimum fit 6 labels, giving step 3 and labels at columns 0, 3, 6 and so
        /// on.
        /// </summary>
        private static int LabelStep(int count, int pixels, int minPixels)
        {
            if (count <= 1)
                return 1;

            // At least two labels are assumed to fit, so very small plots still label more than
            // the first entry.
            int estimated = Math.Max(2, pixels / minPixels);
            return Math.Max(1, (int)Math.Ceiling(count / (double)estimated));
        }

        private static string FormatAxis(float value)
        {
            // Values of magnitude 100 or more show as whole numbers (2500 becomes "2500"); smaller
            // values keep up to one decimal (1.5 stays "1.5", 40 stays "40").
            if (Math.Abs(value) >= 100f)
                return value.ToString("F0");
            return value.ToString("0.#");
        }
    }
}
