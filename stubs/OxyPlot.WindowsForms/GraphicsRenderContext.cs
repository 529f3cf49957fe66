// Stand-in for the OxyPlot.WindowsForms package (not served by NuGet here): an OxyPlot render context
// that draws with GDI+ on a System.Drawing.Graphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace OxyPlot.WindowsForms
{
    internal sealed class GraphicsRenderContext : RenderContextBase, IDisposable
    {
        private const string DefaultFontFamily = "Segoe UI";

        private readonly Graphics graphics;
        private readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();
        private readonly StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic)
        {
            FormatFlags = StringFormatFlags.MeasureTrailingSpaces,
        };

        public GraphicsRenderContext(Graphics graphics)
        {
            this.graphics = graphics;
            RendersToScreen = true;
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray,
            LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2 || !stroke.IsVisible() || thickness <= 0)
            {
                return;
            }
            SetSmoothing(aliased);
            using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
            {
                graphics.DrawLines(pen, ToPoints(points));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness,
            double[] dashArray, LineJoin lineJoin, bool aliased)
        {
            if (points.Count < 2)
            {
                return;
            }
            SetSmoothing(aliased);
            PointF[] corners = ToPoints(points);
            if (fill.IsVisible())
            {
                using (var brush = new SolidBrush(ToColor(fill)))
                {
                    graphics.FillPolygon(brush, corners);
                }
            }
            if (stroke.IsVisible() && thickness > 0)
            {
                using (Pen pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                {
                    graphics.DrawPolygon(pen, corners);
                }
            }
        }

        public override void DrawRectangle(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            SetSmoothing(true);
            var area = new RectangleF((float)rect.Left, (float)rect.Top, (float)rect.Width, (float)rect.Height);
            if (fill.IsVisible())
            {
                using (var brush = new SolidBrush(ToColor(fill)))
                {
                    graphics.FillRectangle(brush, area);
                }
            }
            if (stroke.IsVisible() && thickness > 0)
            {
                using (Pen pen = CreatePen(stroke, thickness, null, LineJoin.Miter))
                {
                    graphics.DrawRectangle(pen, area.X, area.Y, area.Width, area.Height);
                }
            }
        }

        public override void DrawEllipse(OxyRect rect, OxyColor fill, OxyColor stroke, double thickness)
        {
            SetSmoothing(false);
            var area = new RectangleF((float)rect.Left, (float)rect.Top, (float)rect.Width, (float)rect.Height);
            if (fill.IsVisible())
            {
                using (var brush = new SolidBrush(ToColor(fill)))
                {
                    graphics.FillEllipse(brush, area);
                }
            }
            if (stroke.IsVisible() && thickness > 0)
            {
                using (Pen pen = CreatePen(stroke, thickness, null, LineJoin.Miter))
                {
                    graphics.DrawEllipse(pen, area);
                }
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize,
            double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || !fill.IsVisible())
            {
                return;
            }
            Font font = GetFont(fontFamily, fontSize, fontWeight);
            SizeF size = graphics.MeasureString(text, font, PointF.Empty, stringFormat);
            if (maxSize.HasValue)
            {
                size.Width = Math.Min(size.Width, (float)maxSize.Value.Width);
                size.Height = Math.Min(size.Height, (float)maxSize.Value.Height);
            }
            // The text is placed relative to p by its alignment, then turned about p.
            float dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
            float dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;
            GraphicsState state = graphics.Save();
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            graphics.TranslateTransform((float)p.X, (float)p.Y);
            if (Math.Abs(rotate) > double.Epsilon)
            {
                graphics.RotateTransform((float)rotate);
            }
            using (var brush = new SolidBrush(ToColor(fill)))
            {
                graphics.DrawString(text, font, brush, new RectangleF(dx, dy, size.Width + 1, size.Height + 1), stringFormat);
            }
            graphics.Restore(state);
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }
            SizeF size = graphics.MeasureString(text, GetFont(fontFamily, fontSize, fontWeight), PointF.Empty, stringFormat);
            return new OxySize(size.Width, size.Height);
        }

        public override bool SetClip(OxyRect rect)
        {
            graphics.SetClip(new RectangleF((float)rect.Left, (float)rect.Top, (float)rect.Width, (float)rect.Height));
            return true;
        }

        public override void ResetClip()
        {
            graphics.ResetClip();
        }

        public void Dispose()
        {
            foreach (Font font in fonts.Values)
            {
                font.Dispose();
            }
            fonts.Clear();
            stringFormat.Dispose();
        }

        private Font GetFont(string fontFamily, double fontSize, double fontWeight)
        {
            string family = string.IsNullOrEmpty(fontFamily) ? DefaultFontFamily : fontFamily;
            FontStyle style = fontWeight >= FontWeights.Bold ? FontStyle.Bold : FontStyle.Regular;
            float size = (float)Math.Max(fontSize, 1);
            string key = family + "|" + size + "|" + style;
            if (!fonts.TryGetValue(key, out Font font))
            {
                // OxyPlot sizes are device-independent pixels, so the font is sized in pixels.
                font = new Font(family, size, style, GraphicsUnit.Pixel);
                fonts[key] = font;
            }
            return font;
        }

        private void SetSmoothing(bool aliased)
        {
            graphics.SmoothingMode = aliased ? SmoothingMode.None : SmoothingMode.AntiAlias;
        }

        private static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(ToColor(stroke), (float)thickness);
            if (dashArray != null && dashArray.Length > 0 && dashArray.All(d => d > 0))
            {
                pen.DashPattern = dashArray.Select(d => (float)d).ToArray();
            }
            pen.LineJoin = lineJoin == LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round
                : lineJoin == LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel
                : System.Drawing.Drawing2D.LineJoin.Miter;
            return pen;
        }

        private static PointF[] ToPoints(IList<ScreenPoint> points)
        {
            var result = new PointF[points.Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = new PointF((float)points[i].X, (float)points[i].Y);
            }
            return result;
        }

        private static Color ToColor(OxyColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
