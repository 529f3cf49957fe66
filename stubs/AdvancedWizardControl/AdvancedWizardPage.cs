// Stand-in for the AdvancedWizardControl library (not served by NuGet here): a wizard page, a panel that
// paints its own header band (title, subtitle, image) above the controls placed on it.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using AdvancedWizardControl.Wizard;

namespace AdvancedWizardControl.WizardPages
{
    public class AdvancedWizardPage : Panel
    {
        private const int HeaderHeight = 64;
        private const int TextMargin = 10;

        private bool header = true;
        private Color headerBackgroundColor = Color.White;
        private Font headerFont = new Font("Tahoma", 10F, FontStyle.Bold);
        private Image headerImage;
        private bool headerImageVisible = true;
        private string headerTitle = string.Empty;
        private string subTitle = string.Empty;
        private Font subTitleFont = new Font("Tahoma", 8F);

        public AdvancedWizardPage()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public bool Header { get => header; set { header = value; PerformLayout(); Invalidate(); } }

        public Color HeaderBackgroundColor { get => headerBackgroundColor; set { headerBackgroundColor = value; Invalidate(); } }

        public Font HeaderFont { get => headerFont; set { headerFont = value; Invalidate(); } }

        public Image HeaderImage { get => headerImage; set { headerImage = value; Invalidate(); } }

        public bool HeaderImageVisible { get => headerImageVisible; set { headerImageVisible = value; Invalidate(); } }

        public string HeaderTitle { get => headerTitle; set { headerTitle = value ?? string.Empty; Invalidate(); } }

        public string SubTitle { get => subTitle; set { subTitle = value ?? string.Empty; Invalidate(); } }

        public Font SubTitleFont { get => subTitleFont; set { subTitleFont = value; Invalidate(); } }

        /// <summary>Index of the page that Back returns to; the wizard records it on each forward move.</summary>
        public int PreviousPage { get; set; }

        /// <summary>Docked children fill the area below the header band.</summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle area = base.DisplayRectangle;
                if (header)
                {
                    area.Y += HeaderHeight;
                    area.Height = Math.Max(0, area.Height - HeaderHeight);
                }
                return area;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!header)
            {
                return;
            }
            Graphics g = e.Graphics;
            var band = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
            using (var background = new SolidBrush(headerBackgroundColor))
            {
                g.FillRectangle(background, band);
            }
            g.DrawLine(SystemPens.ControlDark, 0, band.Bottom - 1, band.Right, band.Bottom - 1);

            int textRight = band.Right - TextMargin;
            if (headerImageVisible && headerImage != null)
            {
                // The image sits at the right, scaled down (never up) to the band's height.
                int side = HeaderHeight - 2 * 8;
                float scale = Math.Min(1f, Math.Min((float)side / headerImage.Width, (float)side / headerImage.Height));
                var size = new Size((int)(headerImage.Width * scale), (int)(headerImage.Height * scale));
                var place = new Rectangle(band.Right - TextMargin - size.Width, (HeaderHeight - size.Height) / 2, size.Width, size.Height);
                g.DrawImage(headerImage, place);
                textRight = place.Left - TextMargin;
            }

            int titleHeight = headerFont.Height;
            var titleArea = new Rectangle(TextMargin, 10, Math.Max(0, textRight - TextMargin), titleHeight);
            var subTitleArea = new Rectangle(2 * TextMargin, titleArea.Bottom + 4, Math.Max(0, textRight - 2 * TextMargin),
                HeaderHeight - titleArea.Bottom - 8);
            TextRenderer.DrawText(g, headerTitle, headerFont, titleArea, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            TextRenderer.DrawText(g, subTitle, subTitleFont, subTitleArea, ForeColor,
                TextFormatFlags.Left | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>The wizard's pages in order; adding or removing one updates the wizard.</summary>
    public class WizardPageCollection : Collection<AdvancedWizardPage>
    {
        private readonly AdvancedWizard owner;

        internal WizardPageCollection(AdvancedWizard owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, AdvancedWizardPage item)
        {
            base.InsertItem(index, item);
            owner.OnPageAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            AdvancedWizardPage item = this[index];
            base.RemoveItem(index);
            owner.OnPageRemoved(item, index);
        }

        protected override void SetItem(int index, AdvancedWizardPage item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
            {
                RemoveItem(Count - 1);
            }
        }
    }
}
