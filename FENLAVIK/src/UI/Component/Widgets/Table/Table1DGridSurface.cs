/*
 * Row 0 is the header, and rows 1 to RowCount-1 map to model index row-1, with column 0 showing
 * Input0 labels and column 1 Output values. Mouse, keyboard and public calls all write into
 * selectedCells, currentCell and the two anchors, then raise SelectionChanged or
 * CurrentCellChanged and repaint. Scrolling is a whole-row offset that GetCellRect and HitTest
 * both read, so painting and hit testing agree. Callers set TableModel and the providers, then
 * call RefreshTable to resync the scroll range and the selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Component.ScrollBar;
using FENLAVIK.UI.Providers;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /*
     * Custom 1D-table grid host. Paints the label header and a two-column grid
     * (input measurement unit | output measurement unit) directly with GDI+, owns a right-side
     * styled vertical scrollbar and keyboard/plain mouse selection, and surfaces
     * cell double clicks through an event.
     */
    internal sealed class Table1DGridSurface : Control
    {
        public event EventHandler SelectionChanged;
        public event EventHandler CurrentCellChanged;
        public event EventHandler<Table1DCellEventArgs> CellDoubleClick;

        private const int HeaderHeight = 24;
        private const int RowHeight = 22;
        private const int MinInputColumnWidth = 76;
        private const int MinOutputColumnWidth = 76;

        private readonly StyledVScrollBar verticalScrollBar;
        private readonly HashSet<Table1DCellCoord> selectedCells = new HashSet<Table1DCellCoord>();
        private readonly ToolTip valueToolTip = new ToolTip();
        private readonly FontCache cellFonts = new FontCache(Theme.MonoFont);
        /// <summary>
        /// Set only by a left press that can grow into a drag, or by Shift-click, and cleared on
        /// mouse up and by right or Ctrl clicks.
        /// </summary>
        private Table1DCellCoord? dragAnchor;
        /// <summary>
        /// Starts at the first data row of the output column.
        /// </summary>
        private Table1DCellCoord currentCell = new Table1DCellCoord(1, 1);
        /// <summary>
        /// The fixed corner that Shift+arrow and Shift-click extend from.
        /// </summary>
        private Table1DCellCoord? selectionAnchor;
        private Table1DCellCoord? hoverCell;
        /// <summary>
        /// Records the last cell hit by a mouse press with any button, exposed through ContextCell.
        /// </summary>
        private Table1DCellCoord? contextCell;
        /// <summary>
        /// Caches the text last given to the tooltip, so SetToolTip runs only when the hovered text
        /// changes.
        /// </summary>
        private string lastToolTipText = "";
        /// <summary>
        /// Number of data rows scrolled off the top; 0 shows row 1 directly under the header.
        /// </summary>
        private int scrollRowOffset;

        public TableModel TableModel { get; set; }
        public IDataProvider InputMeasurementUnitDataProvider { get; set; }
        public IDataProvider OutputMeasurementUnitDataProvider { get; set; }

        /// <summary>
        /// One header row plus one row per TableModel.Cols entry, so 10 entries give RowCount 11
        /// and data rows 1 to 10.
        /// </summary>
        public int RowCount => TableModel != null ? TableModel.Cols + 1 : 0;
        public int ColumnCount => 2;
        public int PreferredGridWidth => MinInputColumnWidth + MinOutputColumnWidth + Theme.NavigationScrollbarWidth + Padding.Horizontal;
        /// <summary>
        /// E.g. RowCount 11 gives 24 + 10 * 22 = 244 pixels.
        /// </summary>
        public int ContentHeight => HeaderHeight + Math.Max(0, RowCount - 1) * RowHeight;
        public Table1DCellCoord CurrentCell => currentCell;
        /// <summary>
        /// Returns a new list on each call, in HashSet order rather than row order.
        /// </summary>
        public IReadOnlyList<Table1DCellCoord> SelectedCells => selectedCells.ToList();
        public Table1DCellCoord? ContextCell => contextCell;

        public Table1DGridSurface()
        {
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer makes OnPaint draw
            // everything through a buffer, and Selectable with TabStop lets the control take focus
            // for arrow keys.
            SetStyle(ControlStyles.UserPaint
                     | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.OptimizedDoubleBuffer
                     | ControlStyles.ResizeRedraw
                     | ControlStyles.Selectable, true);
            TabStop = true;
            BackColor = Theme.TwoDGridBackColor;
            ForeColor = Theme.TextPrimary;
            Font = Theme.MonoFont(8.25f, FontStyle.Regular);
            // Starts hidden; SyncScrollBar shows it only when the data rows overflow.
            verticalScrollBar = new StyledVScrollBar
            {
                Visible = false,
                SmallChange = 1,
            };
            verticalScrollBar.ValueChanged += VerticalScrollBar_ValueChanged;
            Controls.Add(verticalScrollBar);
        }

        public void RefreshTable()
        {
            // The range is synced first, so the clamping and EnsureCellVisible inside
            // SetCurrentCell work with the new row count.
            SyncScrollBar();
            if (RowCount > 1)
            {
                // Keeps the current position across model changes, clamped into the new bounds,
                // and resets the selection to that single cell.
                SetCurrentCell(Math.Min(currentCell.Row, RowCount - 1), Math.Min(currentCell.Col, ColumnCount - 1));
            }
            else
            {
                // With no data rows, the selection is emptied without raising SelectionChanged.
                selectedCells.Clear();
                currentCell = new Table1DCellCoord(1, 1);
                SetScrollRowOffset(0);
            }
            Invalidate();
        }

        public void SetCurrentCell(int row, int col)
        {
            if (RowCount <= 1)
            {
                return;
            }

            // Clamping keeps the header row from becoming current; e.g. row 0 becomes 1, and row
            // 99 in an 11-row grid becomes 10.
            row = Math.Max(1, Math.Min(RowCount - 1, row));
            col = Math.Max(0, Math.Min(ColumnCount - 1, col));
            currentCell = new Table1DCellCoord(row, col);
            // Moves the Shift anchor here, so a later Shift+arrow extends from this cell.
            selectionAnchor = currentCell;
            selectedCells.Clear();
            selectedCells.Add(currentCell);
            EnsureCellVisible(currentCell);
            CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            OnSelectionChanged();
        }

        public void SelectColumn(int col)
        {
            if (RowCount <= 1)
            {
                return;
            }

            selectedCells.Clear();
            col = Math.Max(0, Math.Min(ColumnCount - 1, col));
            // Selects every data row of the column but not the header, moves the current cell to
            // the first data row and leaves selectionAnchor unchanged.
            for (int row = 1; row < RowCount; row++)
            {
                selectedCells.Add(new Table1DCellCoord(row, col));
            }

            currentCell = new Table1DCellCoord(1, col);
            EnsureCellVisible(currentCell);
            CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            OnSelectionChanged();
        }

        public void ClearSelection()
        {
            selectedCells.Clear();
            OnSelectionChanged();
        }

        public void InvalidateCell(int row, int col)
        {
            // Only an out-of-range column gives an empty rectangle, and then the whole control is
            // invalidated.
            RectangleF rect = GetCellRect(row, col);
            if (rect.Width > 0 && rect.Height > 0)
            {
                Invalidate(Rectangle.Ceiling(rect));
            }
            else
            {
                Invalidate();
            }
        }

        public string GetCellValue(int row, int col)
        {
            if (TableModel == null)
            {
                return "";
            }

            // Header texts join the model's name with a bracketed unit taken from the data link
            // and the provider.
            if (row == 0 && col == 0)
            {
                return FormatHeader(TableModel.Input0Name, TableModel.Input0DataLink, InputMeasurementUnitDataProvider);
            }

            if (row == 0 && col == 1)
            {
                return FormatHeader(TableModel.OutputName, TableModel.OutputDataLink, OutputMeasurementUnitDataProvider);
            }

            // Data row r reads model index r-1, so row 1 reads Input0[0].
            if (row <= 0 || row >= RowCount)
            {
                return "";
            }

            if (col == 0)
            {
                // A missing provider gives an empty string.
                return InputMeasurementUnitDataProvider?.GetLabel(TableModel.Input0[row - 1]) ?? "";
            }

            if (col == 1)
            {
                return OutputMeasurementUnitDataProvider?.GetLabel(TableModel.Output[row - 1]) ?? "";
            }

            return "";
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Masking with KeyCode strips modifiers, so Shift+arrow is claimed too, and WinForms
            // sends these keys to OnKeyDown instead of moving focus.
            Keys key = keyData & Keys.KeyCode;
            if (key == Keys.Up || key == Keys.Down || key == Keys.Left || key == Keys.Right)
            {
                return true;
            }

            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || RowCount <= 1)
            {
                return;
            }

            int row = currentCell.Row;
            int col = currentCell.Col;
            // Each axis is clamped, and Up stops at row 1; any key other than an arrow returns
            // without marking the event handled.
            switch (e.KeyCode)
            {
                case Keys.Up: row = Math.Max(1, row - 1); break;
                case Keys.Down: row = Math.Min(RowCount - 1, row + 1); break;
                case Keys.Left: col = Math.Max(0, col - 1); break;
                case Keys.Right: col = Math.Min(ColumnCount - 1, col + 1); break;
                default: return;
            }

            // The rectangle grows from the anchor, which is taken from the current cell only if
            // none exists; e.g. with anchor (2,0), pressing Down at (3,0) selects rows 2 to 4 of
            // column 0.
            if (e.Shift)
            {
                if (!selectionAnchor.HasValue)
                {
                    selectionAnchor = currentCell;
                }

                var next = new Table1DCellCoord(row, col);
                SelectRectangle(selectionAnchor.Value, next);
                currentCell = next;
                EnsureCellVisible(currentCell);
                CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                SetCurrentCell(row, col);
            }
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Takes focus so that later arrow keys reach OnKeyDown.
            Focus();
            Table1DCellCoord? hit = HitTest(e.Location);
            if (!hit.HasValue)
            {
                return;
            }

            // Every hit is recorded as the context cell, before the button is checked.
            contextCell = hit.Value;
            if (e.Button == MouseButtons.Right)
            {
                dragAnchor = null;
                // A right click inside the current selection keeps it, so a context menu can act
                // on all of it; otherwise only the clicked data cell is selected. A right click on
                // the header changes only the context cell.
                if (hit.Value.Row > 0 && !selectedCells.Contains(hit.Value))
                {
                    SetCurrentCell(hit.Value.Row, hit.Value.Col);
                }
                return;
            }

            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            bool shift = (ModifierKeys & Keys.Shift) == Keys.Shift;
            bool control = (ModifierKeys & Keys.Control) == Keys.Control;
            // Reads the live modifier state; Shift-click selects from the anchor to the hit and
            // arms a drag from that same anchor.
            if (shift)
            {
                Table1DCellCoord anchor = selectionAnchor ?? currentCell;
                selectionAnchor = anchor;
                dragAnchor = anchor;
                SelectRectangle(anchor, hit.Value);
                return;
            }

            // Ctrl-click toggles a data cell; removing a cell leaves currentCell where it was. A
            // Ctrl-click on the header falls through to the plain-click path.
            if (control && hit.Value.Row > 0)
            {
                dragAnchor = null;
                if (selectedCells.Contains(hit.Value))
                {
                    selectedCells.Remove(hit.Value);
                }
                else
                {
                    selectedCells.Add(hit.Value);
                    currentCell = hit.Value;
                    selectionAnchor = hit.Value;
                    CurrentCellChanged?.Invoke(this, EventArgs.Empty);
                }
                OnSelectionChanged();
                return;
            }

            // A plain click sets both anchors to the hit; a header hit selects the whole column,
            // and any other hit selects the single cell.
            selectionAnchor = hit.Value;
            dragAnchor = hit.Value;
            SelectFromHit(hit.Value);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The hover cell drives the hot header colour, the tooltip and the cell that a double
            // click reports.
            hoverCell = HitTest(e.Location);
            UpdateToolTip();
            // While the left button is held after a plain or Shift press, the selection follows
            // the pointer as a rectangle from the drag anchor.
            if (e.Button == MouseButtons.Left && dragAnchor.HasValue && hoverCell.HasValue)
            {
                SelectRectangle(dragAnchor.Value, hoverCell.Value);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            hoverCell = null;
            valueToolTip.SetToolTip(this, "");
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragAnchor = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!verticalScrollBar.Visible || e.Delta == 0)
            {
                return;
            }

            // Counts whole wheel notches, with at least one, so a small high-resolution delta
            // still scrolls; e.g. a delta of -240 with a notch of 120 gives 2 clicks downward.
            int clicks = Math.Max(1, Math.Abs(e.Delta) / SystemInformation.MouseWheelScrollDelta);
            int linesPerClick = SystemInformation.MouseWheelScrollLines;
            // A negative system setting, which means page scrolling, becomes one visible page of
            // rows; zero disables wheel scrolling. E.g. 3 lines times 2 clicks moves the offset by
            // 6 rows, clamped by SetScrollRowOffset.
            if (linesPerClick < 0)
            {
                linesPerClick = VisibleDataRows;
            }
            if (linesPerClick == 0)
            {
                return;
            }

            int direction = e.Delta > 0 ? -1 : 1;
            SetScrollRowOffset(scrollRowOffset + direction * Math.Max(1, linesPerClick) * clicks);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            // Reports the last hovered cell rather than running a fresh hit test on the click
            // point.
            if (hoverCell.HasValue)
            {
                CellDoubleClick?.Invoke(this, new Table1DCellEventArgs(hoverCell.Value));
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A new height changes how many rows fit, so the range and the clamped offset are
            // recomputed.
            SyncScrollBar();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            using (var backgroundBrush = new SolidBrush(Theme.TwoDGridBackColor))
            {
                e.Graphics.FillRectangle(backgroundBrush, ClientRectangle);
            }

            // The null check comes first so that DrawCells can use TableModel directly.
            if (TableModel == null || RowCount <= 1)
            {
                DrawEmptyState(e.Graphics);
                return;
            }

            // The selection is drawn after the cells so its fill and borders sit on top of
            // backgrounds and text.
            DrawCells(e.Graphics);
            DrawSelection(e.Graphics);
        }

        private static string FormatHeader(string name, FENLAVIK.Models.Data.DataLink.DataLinkModel dataLink, IDataProvider provider)
        {
            return FuelRatioDisplayService.FormatLabelText(name) + FuelRatioDisplayService.UnitNameWithBrackets(dataLink, provider?.MeasurementUnit.Name());
        }

        private void VerticalScrollBar_ValueChanged(object sender, EventArgs e)
        {
            // Clamped into the valid offset range before use.
            scrollRowOffset = Math.Max(0, Math.Min(MaxScrollRowOffset, verticalScrollBar.Value));
            Invalidate();
        }

        /// <summary>
        /// Whole rows that fit under the header, at least 1; e.g. a client height of 200 gives (200
        /// - 24) / 22 = 8.
        /// </summary>
        private int VisibleDataRows => Math.Max(1, (ClientSize.Height - HeaderHeight) / RowHeight);

        /// <summary>
        /// E.g. 10 data rows with 8 visible give a maximum offset of 2.
        /// </summary>
        private int MaxScrollRowOffset => Math.Max(0, Math.Max(0, RowCount - 1) - VisibleDataRows);

        private void SyncScrollBar()
        {
            PositionScrollBar();
            int max = MaxScrollRowOffset;
            // The maximum is the top offset, and the page size is the visible row count; after a
            // resize the current offset is clamped again.
            verticalScrollBar.SetRange(0, max, VisibleDataRows);
            verticalScrollBar.Visible = max > 0;
            SetScrollRowOffset(Math.Min(scrollRowOffset, max));
            verticalScrollBar.BringToFront();
        }

        private void PositionScrollBar()
        {
            int width = Theme.NavigationScrollbarWidth;
            // Runs down the right edge below the header row, leaving the header area clear.
            verticalScrollBar.Bounds = new Rectangle(Math.Max(0, ClientSize.Width - width), HeaderHeight, width, Math.Max(0, ClientSize.Height - HeaderHeight));
        }

        private void SetScrollRowOffset(int value)
        {
            // Repaints only on a real change, but always pushes the offset back to the scrollbar
            // through SetValueSilently.
            int next = Math.Max(0, Math.Min(MaxScrollRowOffset, value));
            if (scrollRowOffset != next)
            {
                scrollRowOffset = next;
                Invalidate();
            }
            verticalScrollBar.SetValueSilently(scrollRowOffset);
        }

        private void DrawEmptyState(Graphics g)
        {
            using (Font font = Theme.UiFont(9f, FontStyle.Regular))
            {
                TextRenderer.DrawText(g, "No table data", font, ClientRectangle, Theme.TextMuted, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
        }

        private void DrawCells(Graphics g)
        {
            // The colour range comes from all output values, not only the visible rows, so a cell
            // keeps its colour while scrolling.
            float[] values = TableModel.Output.ToArray() ?? new float[0];
            bool[] tuned = TableModel.Tuned.ToArray() ?? new bool[0];
            float min = 0f;
            float max = 0f;
            if (values.Length > 0)
            {
                min = values.Min();
                max = values.Max();
            }

            using (var borderPen = new Pen(Theme.TwoDGridCellBorder, 1f))
            {
                for (int col = 0; col < ColumnCount; col++)
                {
                    // The header row is drawn whatever the scroll offset.
                    DrawCell(g, borderPen, 0, col, values, tuned, min, max);
                }

                // Draws one row past the last full row so a partly visible bottom row is filled;
                // e.g. offset 2 with 8 visible rows draws rows 3 to 11, capped at RowCount-1.
                int firstVisibleRow = Math.Max(1, scrollRowOffset + 1);
                int lastVisibleRow = Math.Min(RowCount - 1, scrollRowOffset + VisibleDataRows + 1);
                for (int row = firstVisibleRow; row <= lastVisibleRow; row++)
                {
                    for (int col = 0; col < ColumnCount; col++)
                    {
                        DrawCell(g, borderPen, row, col, values, tuned, min, max);
                    }
                }
            }
        }

        private void DrawCell(Graphics g, Pen borderPen, int row, int col, float[] output, bool[] tuned, float min, float max)
        {
            RectangleF rect = GetCellRect(row, col);
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }

            bool isHeaderRow = row == 0;
            bool isHeaderColumn = col == 0;
            // Only output-column cells backed by an Output entry count as data cells; column 0 is
            // painted as a header column showing input labels.
            bool isDataCell = !isHeaderRow && !isHeaderColumn && row > 0 && row - 1 < output.Length;
            Color cellBackColor;
            string text;
            if (isHeaderRow || isHeaderColumn)
            {
                cellBackColor = GetHeaderBackColor(row, col);
                text = GetCellValue(row, col);
            }
            else if (isDataCell)
            {
                float value = output[row - 1];
                // The background follows the value's position between the minimum and maximum of
                // all outputs.
                cellBackColor = Table2DColorScale.GetColor(value, min, max);
                text = OutputMeasurementUnitDataProvider?.GetLabel(value) ?? "";
            }
            else
            {
                cellBackColor = Theme.Surface;
                text = "";
            }

            using (var backgroundBrush = new SolidBrush(cellBackColor))
            {
                g.FillRectangle(backgroundBrush, rect);
            }
            g.DrawRectangle(borderPen, Rectangle.Round(rect));
            // Header cells use a fixed text colour, while data text switches between dark and
            // light according to the background brightness.
            DrawCellText(g, rect, text, isHeaderRow || isHeaderColumn ? Theme.TwoDGridHeaderTextColor : GetReadableTextColor(cellBackColor), isHeaderRow || isHeaderColumn);
            // The tuned flag at the same model index marks the cell with a corner triangle.
            if (isDataCell && row - 1 < tuned.Length && tuned[row - 1])
            {
                DrawTunedMarker(g, rect);
            }
        }

        private Color GetHeaderBackColor(int row, int col)
        {
            // Used for the header row and for column 0, so both show the hot colour under the
            // pointer.
            return hoverCell.HasValue && hoverCell.Value.Row == row && hoverCell.Value.Col == col ? Theme.TwoDGridHeaderBackColorHot : Theme.TwoDGridHeaderBackColor;
        }

        private void DrawCellText(Graphics g, RectangleF rect, string text, Color color, bool header)
        {
            // Text is skipped in cells under 8 pixels in either dimension.
            if (string.IsNullOrEmpty(text) || rect.Width < 8 || rect.Height < 8)
            {
                return;
            }

            // Narrow cells under 62 pixels drop to 7 points; fonts come from a cache keyed by size
            // and style, and text is right-aligned with an ellipsis when it overflows.
            float size = header ? 7.75f : 8.75f;
            if (rect.Width < 62)
            {
                size = 7f;
            }

            Font font = cellFonts.Get(size, header ? FontStyle.Bold : FontStyle.Regular);
            Rectangle textRect = Rectangle.Round(RectangleF.Inflate(rect, -3f, -1f));
            TextRenderer.DrawText(g, text, font, textRect, color, TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the font cache and tooltip this control creates; the scrollbar is a
                // child control and is disposed through Controls by the base class.
                cellFonts.Dispose();
                valueToolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DrawTunedMarker(Graphics g, RectangleF rect)
        {
            // A right triangle with 8-pixel legs in the cell's top-left corner.
            var points = new[]
            {
                new PointF(rect.Left + 1f, rect.Top + 1f),
                new PointF(rect.Left + 9f, rect.Top + 1f),
                new PointF(rect.Left + 1f, rect.Top + 9f),
            };
            using (var markerBrush = new SolidBrush(Theme.TwoDGridTunedMarker))
            {
                g.FillPolygon(markerBrush, points);
            }
        }

        private void DrawSelection(Graphics g)
        {
            using (var selectedBrush = new SolidBrush(Theme.TwoDGridSelectedFill))
            using (var selectedPen = new Pen(Theme.TwoDGridSelectedBorder, 1.5f))
            using (var focusPen = new Pen(Theme.TwoDGridFocusBorder, 2f))
            {
                // Each selected cell gets a fill plus an inner border inset by 1 pixel.
                foreach (Table1DCellCoord cell in selectedCells)
                {
                    RectangleF rect = GetCellRect(cell.Row, cell.Col);
                    if (rect.Width <= 0 || rect.Height <= 0)
                    {
                        continue;
                    }
                    g.FillRectangle(selectedBrush, rect);
                    g.DrawRectangle(selectedPen, Rectangle.Round(RectangleF.Inflate(rect, -1f, -1f)));
                }

                // The focus border is drawn even when the current cell is not in the selection,
                // for example after a Ctrl-click removes it.
                RectangleF current = GetCellRect(currentCell.Row, currentCell.Col);
                if (current.Width > 0 && current.Height > 0)
                {
                    g.DrawRectangle(focusPen, Rectangle.Round(RectangleF.Inflate(current, -2f, -2f)));
                }
            }
        }

        private RectangleF GetCellRect(int row, int col)
        {
            if (col < 0 || col >= ColumnCount)
            {
                return RectangleF.Empty;
            }

            // The scrollbar width is subtracted only while the scrollbar is visible. Column 0 gets
            // half the remaining width and column 1 the rest, each at least 76 pixels, so narrow
            // controls can paint past the right edge; e.g. a width of 300 with no scrollbar gives
            // 150 and 150.
            int contentWidth = verticalScrollBar.Visible ? Theme.NavigationScrollbarWidth : 0;
            int availableWidth = Math.Max(1, ClientSize.Width - contentWidth);
            int col0Width = Math.Max(MinInputColumnWidth, availableWidth / 2);
            int col1Width = Math.Max(MinOutputColumnWidth, availableWidth - col0Width);
            int x = col == 0 ? 0 : col0Width;
            int width = col == 0 ? col0Width : col1Width;
            // Data rows shift up by the offset, and the header stays at y 0; e.g. with offset 2,
            // row 3 sits at y 24, directly under the header. Rows scrolled off get a y outside the
            // view but keep a positive size.
            int y = row == 0 ? 0 : HeaderHeight + (row - 1 - scrollRowOffset) * RowHeight;
            int height = row == 0 ? HeaderHeight : RowHeight;
            return new RectangleF(x, y, width, height);
        }

        private Table1DCellCoord? HitTest(Point location)
        {
            // Uses the same column widths and offset as GetCellRect, so clicks land on the cells
            // as painted.
            if (TableModel == null || RowCount == 0 || location.X < 0 || location.Y < 0)
            {
                return null;
            }

            int contentWidth = verticalScrollBar.Visible ? Theme.NavigationScrollbarWidth : 0;
            int availableWidth = Math.Max(1, ClientSize.Width - contentWidth);
            int col0Width = Math.Max(MinInputColumnWidth, availableWidth / 2);
            // Points over the visible scrollbar return null.
            if (verticalScrollBar.Visible && location.X >= availableWidth)
            {
                return null;
            }
            int col = location.X < col0Width ? 0 : 1;
            // E.g. Y 70 with offset 2 gives (70 - 24) / 22 = 2, then 2 + 1 + 2 = row 5, which is
            // painted from y 68 to 90.
            int row = location.Y < HeaderHeight ? 0 : (location.Y - HeaderHeight) / RowHeight + 1 + scrollRowOffset;
            if (row < 0 || row >= RowCount || col < 0 || col >= ColumnCount)
            {
                return null;
            }

            return new Table1DCellCoord(row, col);
        }

        private void SelectFromHit(Table1DCellCoord hit)
        {
            if (hit.Row == 0)
            {
                SelectColumn(hit.Col);
            }
            else
            {
                SetCurrentCell(hit.Row, hit.Col);
            }
        }

        private void SelectRectangle(Table1DCellCoord start, Table1DCellCoord end)
        {
            // When both corners are in the header, whole columns are selected and the current cell
            // becomes the first row of the end column, without raising CurrentCellChanged.
            if (start.Row == 0 && end.Row == 0)
            {
                int startCol = Math.Min(start.Col, end.Col);
                int endCol = Math.Max(start.Col, end.Col);
                selectedCells.Clear();
                for (int col = startCol; col <= endCol; col++)
                {
                    for (int row = 1; row < RowCount; row++)
                    {
                        selectedCells.Add(new Table1DCellCoord(row, col));
                    }
                }
                currentCell = new Table1DCellCoord(1, endCol);
                OnSelectionChanged();
                return;
            }

            // Rows are clamped to the data range, so a rectangle from (0,0) to (3,1) selects rows
            // 1 to 3 of both columns.
            int startRow = Math.Max(1, Math.Min(start.Row, end.Row));
            int endRow = Math.Min(RowCount - 1, Math.Max(start.Row, end.Row));
            int fromCol = Math.Min(start.Col, end.Col);
            int toCol = Math.Max(start.Col, end.Col);
            selectedCells.Clear();
            for (int row = startRow; row <= endRow; row++)
            {
                for (int col = fromCol; col <= toCol; col++)
                {
                    selectedCells.Add(new Table1DCellCoord(row, col));
                }
            }
            // The current cell becomes the end corner, clamped to a data row, and is not scrolled
            // into view here.
            currentCell = new Table1DCellCoord(Math.Max(1, Math.Min(RowCount - 1, end.Row)), end.Col);
            CurrentCellChanged?.Invoke(this, EventArgs.Empty);
            OnSelectionChanged();
        }

        private void EnsureCellVisible(Table1DCellCoord cell)
        {
            // Scrolls as little as needed: a row above the view becomes the top row, and a row
            // below it becomes the bottom row; e.g. with 8 visible rows and offset 0, row 10 sets
            // the offset to 2, showing rows 3 to 10.
            if (cell.Row < scrollRowOffset + 1)
            {
                SetScrollRowOffset(cell.Row - 1);
            }
            else if (cell.Row > scrollRowOffset + VisibleDataRows)
            {
                SetScrollRowOffset(cell.Row - VisibleDataRows);
            }
        }

        private void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        private void UpdateToolTip()
        {
            if (!hoverCell.HasValue)
            {
                valueToolTip.SetToolTip(this, "");
                return;
            }

            string text = GetCellValue(hoverCell.Value.Row, hoverCell.Value.Col);
            if (text != lastToolTipText)
            {
                lastToolTipText = text;
                valueToolTip.SetToolTip(this, text);
            }
            // Repaints on every move so the hot header colour follows the pointer.
            Invalidate();
        }

        private Color GetReadableTextColor(Color back)
        {
            // Weighted brightness from 0 to 255, and backgrounds above 52% get dark text; e.g.
            // yellow (255,255,0) gives 225.93, or 0.886, so its text is dark.
            double luma = (0.299 * back.R) + (0.587 * back.G) + (0.114 * back.B);
            return luma / 255d > 0.52 ? Theme.TwoDGridCellTextDark : Theme.TwoDGridCellTextLight;
        }
    }
}
