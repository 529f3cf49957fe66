/*
 * Builds the strip's five step and play buttons, a time label and the trackbar, and gives each
 * button a stretched icon loaded from embedded resources. PlayImage and PauseImage are public so
 * that PlaybackControl can swap the play button's icon. The play button's tooltip is chosen on
 * each hover by checking which of those two bitmaps is currently shown.
 */
using System.Windows.Forms;
using DradaZa;

namespace FENLAVIK.UI.Component.Main.PlaybackStrip
{
    public partial class Slider : UserControl
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so each Slider loads its own bitmaps
        /// from the resource streams. The constructor can then assign them to the buttons.
        /// </summary>
        public readonly System.Drawing.Bitmap DoubleLeftImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_DOUBLE_LEFT_IMG));

        public readonly System.Drawing.Bitmap LeftImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_LEFT_IMG));

        public readonly System.Drawing.Bitmap PlayImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_PLAY_IMG));

        public readonly System.Drawing.Bitmap PauseImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_PAUSE_IMG));

        public readonly System.Drawing.Bitmap RightImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_RIGHT_IMG));

        public readonly System.Drawing.Bitmap DoubleRightImage =
            new System.Drawing.Bitmap(ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.RECORD_DOUBLE_RIGHT_IMG));
        public Slider()
        {
            InitializeComponent();
            // Per-component pixel-layout scaling: geometry (fonts/sizes/paddings/spacing) is
            // multiplied by this component's window-size proportional factor.
            PixelLayoutScaling.Apply(this, "Slider", true);
            doubleLeftButton.BackgroundImage = DoubleLeftImage;
            doubleLeftButton.BackgroundImageLayout = ImageLayout.Stretch;
            leftButton.BackgroundImage = LeftImage;
            leftButton.BackgroundImageLayout = ImageLayout.Stretch;

            playButton.BackgroundImage = PlayImage;
            // The tooltip is set on every hover, not once, because the icon changes while playing.
            this.playButton.MouseEnter += new System.EventHandler(this.PlayButton_MouseEnter);
            playButton.BackgroundImageLayout = ImageLayout.Stretch;
            rightButton.BackgroundImage = RightImage;
            rightButton.BackgroundImageLayout = ImageLayout.Stretch;
            doubleRightButton.BackgroundImage = DoubleRightImage;
            doubleRightButton.BackgroundImageLayout = ImageLayout.Stretch;

            // The labels match the step sizes of the menu entries in PlaybackControl.
            toolTip.SetToolTip(rightButton, "+0.1s");
            toolTip.SetToolTip(doubleRightButton, "+1s");
            toolTip.SetToolTip(leftButton, "-0.1s");
            toolTip.SetToolTip(doubleLeftButton, "-1s");
        }
        private void PlayButton_MouseEnter(object sender, System.EventArgs e)
        {
            // Compares references to the stored bitmap, so this works only while PlaybackControl
            // assigns PlayImage or PauseImage themselves.
            if (this.playButton.BackgroundImage == PlayImage) {
                toolTip.SetToolTip(playButton, "Play");
            } else {
                toolTip.SetToolTip(playButton, "Pause"); 
            }
        }
    }
}
