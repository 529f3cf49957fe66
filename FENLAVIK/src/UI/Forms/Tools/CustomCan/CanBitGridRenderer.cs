using FENLAVIK.Models.Data.CustomCan;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Bit/byte grid geometry and the colourful drawing of message signals.
    /// 8x8 cells: each row is one byte, columns run from bit 7 (left) to bit 0 (right).
    /// </summary>
    internal static class CanBitGridRenderer
    {
        /// <summary>
        /// Grid is 8 byte rows by 8 bit columns; all layout math adds one extra row and column for
        /// the headers, so cell size is control size divided by 9.
        /// </summary>
        public const int Rows = 8;
        public const int Cols = 8;
        /// <summary>
        /// Signals pick a colour by ColorIndex modulo this length, so indices wrap after five.
        /// </summary>
        public static readonly Color[] VariableColors =
        {
            Color.FromArgb(255, 138, 53), Color.FromArgb(255, 125, 255), Color.FromArgb(255, 204, 0),
            Color.FromArgb(192, 255, 0), Color.FromArgb(0, 255, 255)
        };
        public static readonly Color Background = Color.FromArgb(20, 20, 30);
        public static readonly Color GridColor = Color.FromArgb(50, 80, 100);
        public static readonly Color TextColor = Color.FromArgb(173, 216, 230);
        /// <summary>
        /// Alpha 128 keeps the cell numbers readable under the drag preview.
        /// </summary>
        public static readonly Color DragHighlight = Color.FromArgb(128, 0, 191, 255);
        private static readonly Color HeaderChrome = Color.FromArgb(127, 102, 0);

        /// <summary>
        /// Plain value type passed in by the caller; only the fields read here affect drawing.
        /// </summary>
        public struct SignalRender
        {
            public int StartBit;
            public int BitLength;
            public bool BigEndian;
            public string Label;
            public int ColorIndex;
            public bool Selected;
        }

        /// <summary>Bit number of a grid cell: row r holds bits r*8 .. r*8+7, col 0 = bit 7.</summary>
        public static int GetBitNumber(int row, int col) { return row * 8 + (7 - col); }

        /// <summary>
        /// Ordered sequence of bit positions covered by a signal span starting at
        /// <paramref name="startBit"/> with <paramref name="bitLen"/> bits.
        /// Big-endian goes downward within a byte and jumps to the next byte's top bit,
        /// little-endian goes upward (step +1).
        /// </summary>
        public static IEnumerable<int> EnumerateSpan(int startBit, int bitLen, bool bigEndian)
        {
            // An invalid span yields nothing, so callers see zero cells rather than a partial
            // span.
            if (!CanBits.SpanValid(startBit, bitLen, bigEndian)) yield break;
            int pos = startBit;
            for (int i = 0; i < bitLen; i++)
            {
                yield return pos;
                // Big-endian at bit 0 of a byte jumps +15 to bit 7 of the next byte, e.g. 8 -> 23;
                // otherwise it steps down one, e.g. 23 -> 22.
                pos = bigEndian
                    ? ((pos & 7) == 0 ? pos + 15 : pos - 1)
                    : pos + 1;
            }
        }

        /// <summary>Maps a client point to a bit number, or -1 when outside the data area.</summary>
        public static int BitFromPoint(Point p, Size controlSize)
        {
            // Integer division; a control narrower than 9 pixels gives zero-width cells, caught
            // below.
            int cellW = controlSize.Width / (Cols + 1);
            int cellH = controlSize.Height / (Rows + 1);
            if (cellW == 0 || cellH == 0) return -1;
            // Subtracting one skips the header column and row, so clicks on headers map to -1.
            int col = p.X / cellW - 1;
            int row = p.Y / cellH - 1;
            if (col < 0 || col >= Cols || row < 0 || row >= Rows) return -1;
            return GetBitNumber(row, col);
        }

        /// <summary>
        /// Start + length for an endpoint pair of bit numbers, following the selected byte order.
        /// Used for click-drag placement. The walk is attempted from A and, failing that, from B.
        /// </summary>
        public static bool TryComputeSpan(int a, int b, bool bigEndian, out int startBit, out int bitLen)
        {
            // Trying A first keeps the pressed cell as the start when both directions could work;
            // only one normally reaches the other end.
            if (TryWalk(a, b, bigEndian, out bitLen)) { startBit = a; return true; }
            if (TryWalk(b, a, bigEndian, out bitLen)) { startBit = b; return true; }
            startBit = 0; bitLen = 0;
            return false;
        }

        private static bool TryWalk(int from, int to, bool bigEndian, out int bitLen)
        {
            bitLen = 0;
            int pos = from;
            // At most 64 steps, since a span can never cover more than the 64 data bits.
            for (int len = 1; len <= 64; len++)
            {
                // Leaving 0..63 means the target is unreachable in this byte order from this end.
                if (pos < 0 || pos > 63) return false;
                // Length counts both endpoints, so from == to gives length 1.
                if (pos == to) { bitLen = len; return true; }
                pos = bigEndian
                    ? ((pos & 7) == 0 ? pos + 15 : pos - 1)
                    : pos + 1;
            }
            return false;
        }

        public static void DrawSignals(Graphics g, Size controlSize, Font font, IList<SignalRender> signals)
        {
            int cellW = controlSize.Width / (Cols + 1);
            int cellH = controlSize.Height / (Rows + 1);

            for (int i = 0; i < signals.Count; ++i)
            {
                var sig = signals[i];
                Color drawColor = VariableColors[sig.ColorIndex % VariableColors.Length];
                // Selection tints the signal instead of drawing another outline pair.
                var color = sig.Selected ? Color.FromArgb(192, drawColor) : drawColor;

                var spanCells = new List<int>(EnumerateSpan(sig.StartBit, sig.BitLength, sig.BigEndian));
                // Invalid spans draw nothing, and the code below indexes spanCells[0], so this
                // check must come first.
                if (spanCells.Count == 0) continue;

                // Group cell columns per byte row for the label placement.
                var rowCols = new Dictionary<int, List<int>>();
                foreach (int pos in spanCells)
                {
                    int r = pos / 8;
                    int c = 7 - (pos % 8);
                    int left = (c + 1) * cellW;
                    int top = (r + 1) * cellH;

                    // Selected signals get an extra half-opaque fill under the gradient;
                    // unselected cells stay dark.
                    if (sig.Selected)
                    {
                        using (var brush = new SolidBrush(Color.FromArgb(128, drawColor)))
                            g.FillRectangle(brush, left, top, cellW, cellH);
                    }

                    // Vertical sheen, then the color bar on the row's bottom edge.
                    var rect = new Rectangle(left, top, cellW, cellH);
                    using (var gradBrush = new LinearGradientBrush(rect, Color.FromArgb(0, color), Color.FromArgb(50, color), LinearGradientMode.Vertical))
                        g.FillRectangle(gradBrush, rect);
                    using (var bar = new SolidBrush(color))
                        g.FillRectangle(bar, left, top + cellH - 8, cellW, 8);

                    List<int> cols;
                    if (!rowCols.TryGetValue(r, out cols)) rowCols[r] = cols = new List<int>();
                    cols.Add(c);
                }

                using (var brush = new SolidBrush(color))
                {
                    // Wedges on the first cell (right corner) and the last cell (left corner) of the span.
                    DrawWedge(g, brush, spanCells[0], cellW, cellH, true);
                    // A one-bit span gets only the start wedge, so both wedges never overlap on
                    // one cell.
                    if (spanCells.Count > 1)
                        DrawWedge(g, brush, spanCells[spanCells.Count - 1], cellW, cellH, false);

                    if (!string.IsNullOrEmpty(sig.Label))
                    {
                        // Ties keep the first row seen, which is the row where the span starts.
                        int labelRow = -1, labelCount = 0;
                        foreach (var kv in rowCols)
                            if (kv.Value.Count > labelCount) { labelRow = kv.Key; labelCount = kv.Value.Count; }

                        int minC = int.MaxValue, maxC = int.MinValue;
                        // rowCols always has an entry here because spanCells was non-empty.
                        foreach (int c in rowCols[labelRow]) { minC = Math.Min(minC, c); maxC = Math.Max(maxC, c); }

                        using (var textBrush = new SolidBrush(TextColor))
                        using (var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                            g.DrawString(sig.Label, font, textBrush,
                                new RectangleF((minC + 1) * cellW, (labelRow + 1) * cellH + 5, (maxC - minC + 1) * cellW, cellH),
                                fmt);
                    }
                }
            }
        }

        /// <summary>Single wedge filling its cell edge (top corner mirrored for a right corner).</summary>
        private static void DrawWedge(Graphics g, Brush brush, int bitPos, int cellW, int cellH, bool rightCorner)
        {
            int row = bitPos / 8;
            // Column is 7 minus bit-in-byte, plus one for the header column; e.g. bit 13 -> column
            // 2 -> left = 3*cellW.
            int left = (7 - (bitPos % 8) + 1) * cellW;
            int top = (row + 1) * cellH;
            // The wedges have fixed 20-pixel legs, so on cells narrower than 20 they spill into
            // the next cell.
            Point[] pts = rightCorner
                ? new[] { new Point(left + cellW, top + cellH / 2), new Point(left + cellW, top + cellH), new Point(left + cellW - 20, top + cellH) }
                : new[] { new Point(left, top + cellH / 2), new Point(left, top + cellH), new Point(left + 20, top + cellH) };
            g.FillPolygon(brush, pts);
        }

        /// <summary>Tinted drag preview covering only the populated cells of a span.</summary>
        public static void DrawDragPreview(Graphics g, Size controlSize, IEnumerable<int> cells, bool valid)
        {
            int cellW = controlSize.Width / (Cols + 1);
            int cellH = controlSize.Height / (Rows + 1);
            // Invalid drags show in translucent red instead of the blue highlight.
            using (var brush = new SolidBrush(valid ? DragHighlight : Color.FromArgb(128, 255, 64, 64)))
                foreach (int pos in cells)
                    g.FillRectangle(brush, (7 - (pos % 8) + 1) * cellW, (pos / 8 + 1) * cellH, cellW, cellH);
        }

        /// <summary>Notice shown instead of the grid when the selected message is not configurable in FENLAVIK.</summary>
        public static void DrawReservedState(Graphics g, Rectangle bounds, Font font)
        {
            g.Clear(Background);
            using (var text = new SolidBrush(TextColor))
            using (var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                string msg = "This message belongs to the selected OEM CAN stream.\n" +
                             "Its contents are managed by the ECU and cannot be viewed or edited.";
                g.DrawString(msg, font, text, bounds, fmt);
            }
        }

        /// <summary>Empty-state notice shown instead of the grid when no message is selectable.</summary>
        public static void DrawEmptyState(Graphics g, Rectangle bounds, Font font, bool anyMessages)
        {
            g.Clear(Background);
            string msg = anyMessages ? "Select a message to begin editing" : "Please add Message";
            using (var text = new SolidBrush(TextColor))
            using (var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(msg, font, text, bounds, fmt);
        }

        /// <summary>
        /// Bit/byte grid chrome: corner header cell, byte rows 0..7 on the left,
        /// bit headers 7..0, cell labels and the optional translucent
        /// dark-grey mux band highlighting the multiplexer bits.
        /// </summary>
        public static void DrawMessageGrid(Graphics g, Size controlSize, Font font,
            string headerLine1, string headerLine2,
            bool muxEnabled, int muxStart, int muxLen, bool bigEndian)
        {
            int cellW = controlSize.Width / (Cols + 1);
            int cellH = controlSize.Height / (Rows + 1);

            g.Clear(Background);
            // The header cell is drawn only when line2 is given; line1 alone is ignored.
            if (headerLine2 != null)
                DrawHeaderCell(g, font, cellW, cellH, headerLine1, headerLine2);

            // Byte rows (leftmost column): "Byte 0".."Byte 7", row c holds byte c.
            for (int c = 0; c < Rows; c++)
                DrawHighlightBoxHorizontal(g, font, 0, (c + 1) * cellH + 5, cellW, cellH, "Byte " + c);

            // Bit headers (top row): 7..0
            for (int c = 0; c < Cols; c++)
                DrawHighlightBoxVertical(g, font, (c + 1) * cellW + 5, 0, cellW, cellH, "bit " + (Cols - 1 - c));

            using (var pen = new Pen(GridColor, 2f))
            {
                // Loops run to Cols and Rows inclusive so the closing right and bottom borders are
                // drawn too.
                for (int c = 0; c <= Cols; c++)
                    g.DrawLine(pen, (c + 1) * cellW, cellH, (c + 1) * cellW, (Rows + 1) * cellH);
                for (int r = 0; r <= Rows; r++)
                    g.DrawLine(pen, cellW, (r + 1) * cellH, (Cols + 1) * cellW, (r + 1) * cellH);
            }

            // Bit cell labels (bit 0..63).
            using (var text = new SolidBrush(TextColor))
                for (int r = 0; r < Rows; r++)
                    for (int c = 0; c < Cols; c++)
                        g.DrawString(GetBitNumber(r, c).ToString(), font, text,
                            (c + 1) * cellW + 5, (r + 1) * cellH + 5);

            // The mux band is drawn after the cell numbers, so its wash dims them.
            if (muxEnabled)
                DrawMuxBand(g, font, cellW, cellH, muxStart, muxLen, bigEndian);
        }

        private static void DrawHeaderCell(Graphics g, Font font, int cellW, int cellH, string line1, string line2)
        {
            using (var band = new SolidBrush(Color.FromArgb(80, Background)))
                g.FillRectangle(band, 0, 0, cellW, cellH);

            // The hint is restored afterwards so later text on the same Graphics keeps the
            // caller's setting.
            var old = g.TextRenderingHint;
            g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            using (var headerFont = new Font(font.FontFamily, 12f, FontStyle.Bold))
            using (var text = new SolidBrush(TextColor))
            using (var fmt = new StringFormat { Alignment = StringAlignment.Center })
            {
                // Line1 sits just above the cell's vertical midpoint and line2 just below it.
                float lineH = cellH / 2f;
                if (line1 != null)
                    g.DrawString(line1, headerFont, text,
                        new RectangleF(0f, lineH - headerFont.Height, cellW, headerFont.Height + 2), fmt);
                g.DrawString(line2, headerFont, text,
                    new RectangleF(0f, lineH + 2, cellW, headerFont.Height + 2), fmt);
            }
            g.TextRenderingHint = old;
        }

        private static void DrawHighlightBoxHorizontal(Graphics g, Font font, int x, int y, int width, int height, string text)
        {
            // The bar is 15 pixels shorter than the cell, leaving a gap between stacked row
            // headers.
            var bar = new Rectangle(x, y + 3, width, height - 15);
            if (bar.Width > 0 && bar.Height > 0)
                using (var chrome = new LinearGradientBrush(bar, Color.Transparent, HeaderChrome, LinearGradientMode.Horizontal))
                    g.FillRectangle(chrome, bar);
            using (var edge = new SolidBrush(Color.Yellow))
                g.FillRectangle(edge, x + width - 7, y + 3, 7, height - 15);
            using (var textBrush = new SolidBrush(TextColor))
                g.DrawString(text, font, textBrush, x + 10, y + height / 2f - 14);
        }

        private static void DrawHighlightBoxVertical(Graphics g, Font font, int x, int y, int width, int height, string text)
        {
            var bar = new Rectangle(x + 3, y, width - 15, height);
            using (var chrome = new LinearGradientBrush(bar, Color.Transparent, HeaderChrome, LinearGradientMode.Vertical))
                g.FillRectangle(chrome, bar);
            using (var edge = new SolidBrush(Color.Yellow))
                g.FillRectangle(edge, x + 3, y + height - 7, width - 15, 7);
            using (var textBrush = new SolidBrush(TextColor))
                g.DrawString(text, font, textBrush, x + 10, y + height / 2f);
        }

        /// <summary>
        /// Translucent dark-grey wash over the whole mux span.
        /// </summary>
        private static void DrawMuxBand(Graphics g, Font font, int cellW, int cellH, int muxStart, int muxLen, bool bigEndian)
        {
            var rowCols = new Dictionary<int, List<int>>();
            using (var band = new SolidBrush(Color.FromArgb(100, Color.DarkGray)))
                foreach (int pos in EnumerateSpan(muxStart, muxLen, bigEndian))
                {
                    int r = pos / 8, c = 7 - (pos % 8);
                    g.FillRectangle(band, (c + 1) * cellW, (r + 1) * cellH, cellW, cellH);
                    List<int> cols;
                    if (!rowCols.TryGetValue(r, out cols)) rowCols[r] = cols = new List<int>();
                    cols.Add(c);
                }
            // An invalid mux span fills nothing and draws no label.
            if (rowCols.Count == 0) return;

            // Label on the row with most mux cells (boundary-crossing splits keep the
            // larger half) centred along that row.
            int labelRow = -1, labelCount = 0;
            foreach (var kv in rowCols)
                if (kv.Value.Count > labelCount) { labelRow = kv.Key; labelCount = kv.Value.Count; }
            int minC = int.MaxValue, maxC = int.MinValue;
            foreach (int c in rowCols[labelRow]) { minC = Math.Min(minC, c); maxC = Math.Max(maxC, c); }
            using (var text = new SolidBrush(TextColor))
            using (var fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString("FRAME ID", font, text,
                    new RectangleF((minC + 1) * cellW, (labelRow + 1) * cellH + 5, (maxC - minC + 1) * cellW, cellH), fmt);
        }
    }
}
