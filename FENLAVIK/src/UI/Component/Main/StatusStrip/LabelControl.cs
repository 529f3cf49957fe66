using System;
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

        /// <summary>
        /// The label keeps the size set through this view, even where the strip asks for the
        /// preferred size (Mono does).
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            return Size;
        }

        public void AdjustWidthToImageSize()
        {
            Run(() => { if (Image != null) Width = Image.Width + Padding.Horizontal; });
        }

        public void AdjustWidthToTextSize()
        {
            Run(() => Width = TextRenderer.MeasureText(Text, Font).Width + Padding.Horizontal);
        }

        public void SetToolTip(string tooltip)
        {
            Run(() => toolTip.SetToolTip(this, tooltip));
        }

        public void SetText(string text)
        {
            Run(() => Text = text);
        }

        public void SetImage(Bitmap image)
        {
            Run(() => Image = image);
        }

        public void SetSize(Size size)
        {
            Run(() => Size = size);
        }

        public void SetSize(int width, int height)
        {
            SetSize(new Size(width, height));
        }

        public void SetWidth(int width)
        {
            Run(() => Width = width);
        }

        public void SetHeight(int height)
        {
            Run(() => Height = height);
        }

        public void SetForeColor(Color color)
        {
            Run(() => ForeColor = color);
        }

        public void SetBackColor(Color color)
        {
            Run(() => BackColor = color);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs the change on the UI thread. Timers keep reporting while the strip is built and
        /// while it closes; without a window handle the change is made directly, and a change that
        /// meets the handle going away is dropped.
        /// </summary>
        private void Run(Action action)
        {
            if (IsDisposed || Disposing) return;
            try
            {
                if (IsHandleCreated) this.InvokeIfRequired(action);
                else action();
            }
            catch (Exception e) when ((e is ObjectDisposedException || e is InvalidOperationException) && (IsDisposed || Disposing || !IsHandleCreated))
            {
            }
        }
    }
}
