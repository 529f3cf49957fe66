using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Main.StatusStrip;

namespace FENLAVIK.UI.Component.Main.StatusStrip
{
    /// <summary>
    /// Fixed-size label of the status strip. Its setters may be called from any thread; they run
    /// on the UI thread.
    /// </summary>
    public class LabelControl : Label, ILabelControlView
    {
        private readonly ToolTip toolTip = new ToolTip();

        public Color InitialBackColor { get; private set; }
        public Color InitialForeColor { get; private set; }

        public LabelControl()
        {
            AutoSize = false;
            TextAlign = ContentAlignment.MiddleCenter;
            ImageAlign = ContentAlignment.MiddleCenter;
            Margin = new Padding(1, 0, 1, 0);
            Padding = new Padding(4, 0, 4, 0);
            Height = 24;
            BackColor = Theme.StatusStripItemsBack;
            ForeColor = Theme.TextPrimary;
            InitialBackColor = BackColor;
            InitialForeColor = ForeColor;
        }

        public void AdjustWidthToImageSize()
        {
            this.InvokeIfRequired(() => { if (Image != null) Width = Image.Width + Padding.Horizontal; });
        }

        public void AdjustWidthToTextSize()
        {
            this.InvokeIfRequired(() => Width = TextRenderer.MeasureText(Text, Font).Width + Padding.Horizontal);
        }

        public void SetToolTip(string tooltip)
        {
            this.InvokeIfRequired(() => toolTip.SetToolTip(this, tooltip));
        }

        public void SetText(string text)
        {
            this.InvokeIfRequired(() => Text = text);
        }

        public void SetImage(Bitmap image)
        {
            this.InvokeIfRequired(() => Image = image);
        }

        public void SetSize(Size size)
        {
            this.InvokeIfRequired(() => Size = size);
        }

        public void SetSize(int width, int height)
        {
            SetSize(new Size(width, height));
        }

        public void SetWidth(int width)
        {
            this.InvokeIfRequired(() => Width = width);
        }

        public void SetHeight(int height)
        {
            this.InvokeIfRequired(() => Height = height);
        }

        public void SetForeColor(Color color)
        {
            this.InvokeIfRequired(() => ForeColor = color);
        }

        public void SetBackColor(Color color)
        {
            this.InvokeIfRequired(() => BackColor = color);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
