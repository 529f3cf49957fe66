/*
 * Renders one driver parameter as a row: an optional section header above a line with the
 * parameter name, a content panel that derived classes can reach, and a help icon with a balloon
 * tooltip. Every public setter runs its work through InvokeIfRequired, so callers on any thread
 * can use it. The readOnly flag, the remembered row color and the control's Enabled state all meet
 * in ApplyEnabledStyle, which decides the final colors and whether the content panel accepts
 * input. SetSectionName adds or removes the header row and changes Height by the header height to
 * match.
 */
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Driver.DriverParam
{
    public partial class DriverParamControl : UserControl, IDriverParamControl, IDriverComponent
    {
        /// <summary>
        /// Matches the designer's 20 px absolute header row; SetSectionName adds or subtracts
        /// exactly this from Height.
        /// </summary>
        private const int SectionHeaderHeight = 20;
        /// <summary>
        /// Matches the designer's 28 px setting row and sets the minimum height, so the control
        /// keeps one full row even when the header is removed.
        /// </summary>
        private const int SettingRowHeight = 28;

        /// <summary>
        /// Separate from the designer's help tooltip; it shows the full name text on click, since
        /// nameLabel uses AutoEllipsis and may cut it off.
        /// </summary>
        protected ToolTip textToolTip = new ToolTip();
        public IExtendedMessageBoxDialog MessageBoxDialog { get; set; }
        /// <summary>
        /// Remembered so that ApplyEnabledStyle keeps the content panel disabled when a read-only
        /// row is enabled again.
        /// </summary>
        private bool readOnly;
        /// <summary>
        /// Last color given to ApplyGridRowStyle; an enabled row is painted with it again after
        /// being disabled.
        /// </summary>
        private Color rowBackColor = Theme.SettingsGridRow;
        /// <summary>
        /// Starts true because the designer lays out the header row; it stops the header from being
        /// removed or added twice.
        /// </summary>
        private bool sectionNameVisible = true;

        public DriverParamControl()
        {
            InitializeComponent();
            MessageBoxDialog = new ControlMessageBoxDialog(this);

            BackColor = Theme.Surface;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.5f, FontStyle.Regular);
            tableLayoutPanel1.BackColor = Theme.Surface;
            panel1.BackColor = Theme.Surface;
            contentPanel.BackColor = Theme.Surface;
            sectionNameLabel.BackColor = Theme.SurfaceHeader;
            sectionNameLabel.ForeColor = Theme.TextSecondary;
            sectionNameLabel.Font = Theme.UiBoldFont(8f);
            sectionNameLabel.Padding = new Padding(8, 0, 0, 0);
            nameLabel.BackColor = Theme.Surface;
            nameLabel.ForeColor = Theme.TextSecondary;
            nameLabel.Font = Theme.UiFont(8.25f, FontStyle.Regular);
            MinimumSize = new Size(0, SettingRowHeight);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Cursor = Cursors.Hand;

            textToolTip.Popup += new PopupEventHandler(TextToolTip_Popup);

            textToolTip.InitialDelay = 0;
            textToolTip.ReshowDelay = 0;
            textToolTip.UseAnimation = false;
            textToolTip.UseFading = false;

            pictureBox.Click += PictureBox_Click;
            pictureBox.MouseEnter += PictureBox_MouseEnter;
            pictureBox.MouseLeave += PictureBox_MouseLeave;
            nameLabel.Click += NameLabel_Click;

            Disposed += DriverParamControl_Disposed;
        }

        private void DriverParamControl_Disposed(object sender, EventArgs e)
        {
            textToolTip.Dispose();
            toolTip.Dispose();
            pictureBox.Image = null;
            pictureBox.Click -= PictureBox_Click;
            pictureBox.MouseEnter -= PictureBox_MouseEnter;
            pictureBox.MouseLeave -= PictureBox_MouseLeave;
            nameLabel.Click -= NameLabel_Click;
        }

        private void PictureBox_Click(object sender, EventArgs e)
        {
            // Turning the tooltip off and on again with zero delay re-arms it, so a click on the
            // icon can show the help text again.
            toolTip.Active = false;
            toolTip.InitialDelay = 0;
            toolTip.Active = true;
        }

        private void PictureBox_MouseLeave(object sender, EventArgs e)
        {
            // Restores the inactive icon and turns the help tooltip off, so help shows only while
            // the pointer is over the icon.
            pictureBox.Image = Properties.Resources.driverWidgetHelpInactive;
            toolTip.Active = false;
        }

        private void PictureBox_MouseEnter(object sender, EventArgs e)
        {
            pictureBox.Image = Properties.Resources.driverWidgetHelp;
            toolTip.InitialDelay = 0;
            toolTip.Active = true;
        }

        private void NameLabel_Click(object sender, EventArgs e)
        {
            // Shown at the label's top-left corner for 2000 ms.
            textToolTip.Show(nameLabel.Text, nameLabel, 0, 0, 2000);
        }

        private void TextToolTip_Popup(object sender, PopupEventArgs e)
        {
            // Only widens the popup, never narrows it. For example, a 152 px label with a 90 px
            // tooltip gives a 152 px tooltip, while a 200 px tooltip keeps its width.
            if (e.ToolTipSize.Width < nameLabel.Width)
            {
                e.ToolTipSize = new Size(nameLabel.Width, e.ToolTipSize.Height);
            }
        }

        /// <summary>
        /// ApplyEnabledStyle sets the name color itself, so a later SetEnabled or ApplyGridRowStyle
        /// call replaces the muted color set here.
        /// </summary>
        public void SetReadOnly(bool readOnly)
        {
            this.InvokeIfRequired(() =>
            {
                this.readOnly = readOnly;
                contentPanel.Enabled = !readOnly;
                nameLabel.ForeColor = readOnly ? Theme.TextMuted : Theme.TextSecondary;
            });
        }

        public void SetVisibility(bool visibility)
        {
            this.InvokeIfRequired(() => Visible = visibility);
        }

        public void SetEnabled(bool enabled)
        {
            this.InvokeIfRequired(() =>
            {
                Enabled = enabled;
                ApplyEnabledStyle(enabled);
            });
        }

        /// <summary>
        /// Null or empty text removes the header row and shrinks Height, for example from 48 to 28.
        /// Non-empty text restores the header, growing Height from 28 to 48. Calls that do not
        /// change visibility leave Height alone.
        /// </summary>
        public void SetSectionName(string sectionName)
        {
            this.InvokeIfRequired(() =>
            {
                if (string.IsNullOrEmpty(sectionName))
                {
                    if (sectionNameVisible)
                    {
                        tableLayoutPanel1.RowCount = 1;
                        tableLayoutPanel1.Controls.Remove(sectionNameLabel);
                        tableLayoutPanel1.SetRow(panel1, 0);
                        Height -= SectionHeaderHeight;
                        sectionNameVisible = false;
                    }
                    return;
                }

                if (!sectionNameVisible)
                {
                    Height += SectionHeaderHeight;
                    tableLayoutPanel1.RowCount = 2;
                    // The label was taken out of Controls when the header was hidden, so it has to
                    // be added back before its row can be set.
                    if (!tableLayoutPanel1.Controls.Contains(sectionNameLabel))
                    {
                        tableLayoutPanel1.Controls.Add(sectionNameLabel, 0, 0);
                    }
                    tableLayoutPanel1.SetRow(sectionNameLabel, 0);
                    tableLayoutPanel1.SetRow(panel1, 1);
                    sectionNameVisible = true;
                }

                sectionNameLabel.Text = sectionName;
                sectionNameLabel.BackColor = Theme.SettingsGridSection;
                sectionNameLabel.ForeColor = Theme.TextSecondary;
            });
        }

        public void SetName(string name)
        {
            this.InvokeIfRequired(() => nameLabel.Text = name);
        }

        public void SetToolTip(string text)
        {
            this.InvokeIfRequired(() =>
            {
                // Whitespace-only text counts as no help; the icon is hidden, but the earlier
                // tooltip text stays registered on pictureBox.
                if (string.IsNullOrWhiteSpace(text))
                {
                    pictureBox.Visible = false;
                    return;
                }

                pictureBox.Visible = true;
                toolTip.SetToolTip(pictureBox, text);
            });
        }

        public void ApplyGridRowStyle(Color backColor)
        {
            this.InvokeIfRequired(() =>
            {
                rowBackColor = backColor;
                BackColor = backColor;
                tableLayoutPanel1.BackColor = backColor;
                panel1.BackColor = backColor;
                contentPanel.BackColor = backColor;
                nameLabel.BackColor = backColor;
                pictureBox.BackColor = backColor;
                // The header keeps the section color whatever row color is passed in.
                sectionNameLabel.BackColor = Theme.SettingsGridSection;
                sectionNameLabel.ForeColor = Theme.TextSecondary;
                // Applied last, so a disabled row goes back to Surface instead of keeping the new
                // row color.
                ApplyEnabledStyle(Enabled);
            });
        }

        private void ApplyEnabledStyle(bool enabled)
        {
            Color textColor = enabled ? Theme.TextSecondary : Theme.SettingsGridDisabled;
            nameLabel.ForeColor = textColor;
            // The editor accepts input only when the row is enabled and not read-only.
            contentPanel.Enabled = enabled && !readOnly;
            pictureBox.Enabled = enabled;

            if (!enabled)
            {
                BackColor = Theme.Surface;
                tableLayoutPanel1.BackColor = Theme.Surface;
                panel1.BackColor = Theme.Surface;
                contentPanel.BackColor = Theme.Surface;
                nameLabel.BackColor = Theme.Surface;
                pictureBox.BackColor = Theme.Surface;
                return;
            }

            BackColor = rowBackColor;
            tableLayoutPanel1.BackColor = rowBackColor;
            panel1.BackColor = rowBackColor;
            contentPanel.BackColor = rowBackColor;
            nameLabel.BackColor = rowBackColor;
            pictureBox.BackColor = rowBackColor;
        }
    }
}
