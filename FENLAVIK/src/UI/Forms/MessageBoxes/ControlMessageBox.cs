/*
 * Shows a dialog form with either a caller-supplied control or a text label beside an optional
 * system icon, an optional check box and a chosen set of OK/Yes/No/Cancel buttons. The
 * four-argument constructor builds the designer layout, collapses what is not wanted and wires
 * each button to a handler that sets DialogResult and closes the form. The two content
 * constructors chain to it and then drop their content into the table's second column.
 * ApplyInputDialogTheme is an optional later call that restyles the form and picks its accept and
 * cancel buttons from the stored button set.
 */
#pragma warning disable CA1416

using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.MessageBoxes
{

    public class ControlMessageBox : Form
    {
        #region |  Properties & Fields  |
        /// <summary>
        /// Starts false and flips on every click of the check box; it is not read from
        /// checkBox.Checked, so setting Checked in code leaves it unchanged.
        /// </summary>
        public bool IsCheckBoxSelected { get; set; }
        public CheckBox CheckBox { get => checkBox; set => checkBox = value; }
        public Control Content { get; set; }

        private System.ComponentModel.IContainer components;
        protected Button buttonYes;
        protected Button buttonNo;
        protected Button buttonCancel;
        protected Button buttonOk;
        protected CheckBox checkBox;
        protected TableLayoutPanel tableLayoutPanelContent;
        protected Label labelImage;
        private FlowLayoutPanel flowLayoutPanelButtons;
        /// <summary>
        /// Remembered so ApplyInputDialogTheme can pick the accept and cancel buttons after
        /// construction.
        /// </summary>
        private readonly MessageBoxButtons shownButtons;

        #endregion

        #region | Constructors |
        /// <summary>
        /// The chained constructor has already run InitializeComponent when the null check throws,
        /// so the layout exists even for a rejected call.
        /// </summary>
        public ControlMessageBox(Control content, string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
            : this(title, buttons, icon, showCheckBox)
        {
            if (content == null) throw new ArgumentNullException("Content", "Content control cannot be null.");

            Content = content;
            // Cell (1, 0) is the second column of the first row, beside labelImage at (0, 0); row
            // 1 holds the check box spanning both columns.
            tableLayoutPanelContent.Controls.Add(Content, 1, 0);
        }

        public ControlMessageBox(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
            : this(title, buttons, icon, showCheckBox)
        {
            // AutoSize together with the auto-sized table and form lets long text widen or
            // heighten the dialog instead of clipping it.
            Content = new Label
            {
                Text = text,
                TextAlign = ContentAlignment.MiddleLeft,
                AutoSize = true,
                Dock = DockStyle.Fill,
                Margin = new Padding(5, 5, 5, 5),
                Padding = new Padding(3, 3, 3, 3),
            };
            tableLayoutPanelContent.Controls.Add(Content, 1, 0);
        }

        public ControlMessageBox(string title, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
        {
            // Must come first, since every later line reads or changes controls that
            // InitializeComponent creates.
            InitializeComponent();
            shownButtons = buttons;
            // Mono's auto-sized form ignores its MinimumSize and shrinks below the text and the
            // buttons.
            if (Type.GetType("Mono.Runtime") != null) AutoSize = false;

            this.CheckBox.Click += (sender, e) => { this.IsCheckBoxSelected = !this.IsCheckBoxSelected; };
            this.Text = title;
            // Cancel stays the result unless one of the button handlers overwrites it.
            this.DialogResult = DialogResult.Cancel;

            // GetSystemIcon returns null for MessageBoxIcon.None and for any value it does not
            // map.
            System.Drawing.Icon iconImage = GetSystemIcon(icon);
            if (iconImage != null)
            {
                // Clears the designer's "Icon" placeholder text and sizes the label to the icon so
                // the bitmap is not cropped.
                labelImage.Text = string.Empty;
                labelImage.Width = iconImage.Width;
                labelImage.Height = iconImage.Height;
                labelImage.Image = iconImage.ToBitmap();
                labelImage.ImageAlign = ContentAlignment.MiddleCenter;
            }
            else
            {
                // With no icon the first column, 56 pixels wide by default, shrinks to zero so the
                // content starts at the left edge.
                tableLayoutPanelContent.ColumnStyles[0].Width = 0;
            }

            if (showCheckBox == false)
            {
                checkBox.Visible = false;
                tableLayoutPanelContent.RowStyles[1].Height = 0;
            }

            // The flow panel lays out right to left, so OKCancel shows Cancel rightmost with OK to
            // its left. Any other button set, such as RetryCancel, matches no branch and leaves
            // all four buttons visible.
            if (buttons == MessageBoxButtons.OK)
            {
                buttonYes.Visible = false;
                buttonNo.Visible = false;
                buttonCancel.Visible = false;
            }
            else if (buttons == MessageBoxButtons.OKCancel)
            {
                buttonYes.Visible = false;
                buttonNo.Visible = false;
            }
            else if (buttons == MessageBoxButtons.YesNo)
            {
                buttonOk.Visible = false;
                buttonCancel.Visible = false;
            }
            else if (buttons == MessageBoxButtons.YesNoCancel)
            {
                buttonOk.Visible = false;
            }

            buttonOk.Click += (sender, e) => { OnButtonOk(); };
            buttonYes.Click += (sender, e) => { OnButtonYes(); };
            buttonNo.Click += (sender, e) => { OnButtonNo(); };
            buttonCancel.Click += (sender, e) => { OnButtonCancel(); };
        }

        /// <summary>
        /// Overrides the designer's 380x140 minimum with 436x140 and makes the border fixed, so it
        /// should be called after construction and before showing.
        /// </summary>
        public void ApplyInputDialogTheme()
        {
            this.BackColor = Theme.Surface;
            this.ForeColor = Theme.TextPrimary;
            this.Font = Theme.UiFont(8.75f, FontStyle.Regular);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimumSize = new Size(436, 140);

            tableLayoutPanelContent.BackColor = Theme.Surface;
            tableLayoutPanelContent.Padding = new Padding(0);
            flowLayoutPanelButtons.BackColor = Theme.Surface;
            flowLayoutPanelButtons.Height = 38;
            flowLayoutPanelButtons.Padding = new Padding(8, 3, 8, 6);

            labelImage.BackColor = Theme.Surface;
            checkBox.BackColor = Theme.Surface;
            checkBox.ForeColor = Theme.TextSecondary;
            checkBox.Font = Theme.UiFont(8.5f, FontStyle.Regular);

            // Replaces the designer text "Ok" with "OK".
            buttonOk.Text = "OK";
            StyleInputDialogButton(buttonOk, primary: true);
            StyleInputDialogButton(buttonYes, primary: true);
            StyleInputDialogButton(buttonNo, primary: false);
            StyleInputDialogButton(buttonCancel, primary: false);

            // Visible reads false on every button while the form is hidden, so the buttons the
            // constructor kept are worked out from the button set.
            this.AcceptButton = shownButtons == MessageBoxButtons.YesNo || shownButtons == MessageBoxButtons.YesNoCancel ? buttonYes : buttonOk;
            // OK gets no cancel button, so Escape does not close it; YesNo maps to No; OKCancel,
            // YesNoCancel and any other set map to Cancel.
            this.CancelButton = shownButtons == MessageBoxButtons.OK ? null : (shownButtons == MessageBoxButtons.YesNo ? buttonNo : buttonCancel);
        }

        /// <summary>
        /// Primary buttons take the accent and focus-ring colours, the others surface colours;
        /// UseVisualStyleBackColor is turned off so the chosen BackColor is drawn.
        /// </summary>
        private static void StyleInputDialogButton(Button button, bool primary)
        {
            button.BackColor = primary ? Theme.AccentSelection : Theme.SurfaceHeader;
            button.ForeColor = Theme.TextPrimary;
            button.FlatStyle = FlatStyle.Flat;
            button.Font = primary ? Theme.UiBoldFont(8.25f) : Theme.UiFont(8.25f, FontStyle.Regular);
            button.UseVisualStyleBackColor = false;
            button.FlatAppearance.BorderColor = primary ? Theme.FocusRing : Theme.BorderStrong;
            button.FlatAppearance.BorderSize = 1;
            button.FlatAppearance.MouseOverBackColor = primary ? Theme.AccentTelemetrySoft : Theme.SurfaceRaised;
            button.FlatAppearance.MouseDownBackColor = primary ? Theme.AccentTelemetry : Theme.SurfaceSunken;
        }
        #endregion

        #region | Methods |

        // ---------------------------------------------------------
        #region ••• MessageBox buttons methods

        /// <summary>
        /// [Ok] will return [DialogResult.OK]
        /// </summary>
        public void OnButtonOk()
        {
            // Each button handler sets its own DialogResult first and then closes, so the caller
            // reads the result of the button that was pressed.
            this.DialogResult = DialogResult.OK;
            CloseForm();
        }

        /// <summary>
        /// [Yes] will return [DialogResult.Yes]
        /// </summary>
        public void OnButtonYes()
        {
            this.DialogResult = DialogResult.Yes;
            CloseForm();
        }

        /// <summary>
        /// [No] will return [DialogResult.No]
        /// </summary>
        public void OnButtonNo()
        {
            this.DialogResult = DialogResult.No;
            CloseForm();
        }

        /// <summary>
        /// [Cancel] will return [DialogResult.Cancel]
        /// </summary>
        public void OnButtonCancel()
        {
            this.DialogResult = DialogResult.Cancel;
            CloseForm();
        }

        /// <summary>
        /// Close form
        /// </summary>
        private void CloseForm()
        {
            // Close runs on the form's UI thread through Invoke when the call comes from another
            // thread, so the public OnButton methods can be called off that thread.
            MethodInvoker del = delegate { this.Close(); };

            if (this.InvokeRequired)
                this.Invoke(del);
            else
                del();
        }
        #endregion


        // ---------------------------------------------------------
        #region ••• Useful methods

        /// <summary>
        /// Get icon image from a MessageBoxIcon
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        public static System.Drawing.Icon GetSystemIcon(MessageBoxIcon icon)
        {
            // Several MessageBoxIcon members share values (Information equals Asterisk, Hand and
            // Stop equal Error, Warning equals Exclamation), so the first matching branch decides;
            // Information, for example, returns the Asterisk icon.
            if (icon == MessageBoxIcon.Asterisk) return System.Drawing.SystemIcons.Asterisk;
            else if (icon == MessageBoxIcon.Error) return System.Drawing.SystemIcons.Error;
            else if (icon == MessageBoxIcon.Exclamation) return System.Drawing.SystemIcons.Exclamation;
            else if (icon == MessageBoxIcon.Hand) return System.Drawing.SystemIcons.Hand;
            else if (icon == MessageBoxIcon.Information) return System.Drawing.SystemIcons.Information;
            else if (icon == MessageBoxIcon.None) return null;
            else if (icon == MessageBoxIcon.Question) return System.Drawing.SystemIcons.Question;
            else if (icon == MessageBoxIcon.Stop) return System.Drawing.SystemIcons.Error;
            else if (icon == MessageBoxIcon.Warning) return System.Drawing.SystemIcons.Warning;
            else return null;
        }
        #endregion

        #endregion


        // ---------------------------------------------------------
        #region ••• Events area

        private void ControlMessageBox_Load(object sender, EventArgs e)
        {
            // Moving focus to the content on Load lets a text box take typing at once; with no
            // Content set nothing is selected.
            this.Content?.Select();                 // Focus the main control content
        }
        #endregion



        #region ••• Designer code (auto-generated)
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit dispose, not when called
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlMessageBox));
            buttonYes = new Button();
            buttonNo = new Button();
            buttonCancel = new Button();
            flowLayoutPanelButtons = new FlowLayoutPanel();
            buttonOk = new Button();
            checkBox = new CheckBox();
            labelImage = new Label();
            tableLayoutPanelContent = new TableLayoutPanel();
            flowLayoutPanelButtons.SuspendLayout();
            tableLayoutPanelContent.SuspendLayout();
            SuspendLayout();
            // 
            // buttonYes
            // 
            buttonYes.Anchor = AnchorStyles.None;
            buttonYes.Location = new Point(114, 3);
            buttonYes.Name = "buttonYes";
            buttonYes.Size = new Size(75, 23);
            buttonYes.TabIndex = 4;
            buttonYes.Text = "Yes";
            buttonYes.UseVisualStyleBackColor = true;
            // 
            // buttonNo
            // 
            buttonNo.Anchor = AnchorStyles.None;
            buttonNo.Location = new Point(195, 3);
            buttonNo.Name = "buttonNo";
            buttonNo.Size = new Size(75, 23);
            buttonNo.TabIndex = 5;
            buttonNo.Text = "No";
            buttonNo.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            buttonCancel.Anchor = AnchorStyles.None;
            buttonCancel.Location = new Point(276, 3);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 6;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanelButtons
            // 
            flowLayoutPanelButtons.Controls.Add(buttonCancel);
            flowLayoutPanelButtons.Controls.Add(buttonNo);
            flowLayoutPanelButtons.Controls.Add(buttonYes);
            flowLayoutPanelButtons.Controls.Add(buttonOk);
            flowLayoutPanelButtons.Dock = DockStyle.Bottom;
            flowLayoutPanelButtons.FlowDirection = FlowDirection.RightToLeft;
            flowLayoutPanelButtons.Location = new Point(0, 73);
            flowLayoutPanelButtons.Margin = new Padding(0);
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Padding = new Padding(5, 0, 5, 0);
            flowLayoutPanelButtons.Size = new Size(364, 29);
            flowLayoutPanelButtons.TabIndex = 7;
            // 
            // buttonOk
            // 
            buttonOk.Location = new Point(33, 3);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.TabIndex = 3;
            buttonOk.Text = "Ok";
            buttonOk.UseVisualStyleBackColor = true;
            // 
            // checkBox
            // 
            tableLayoutPanelContent.SetColumnSpan(checkBox, 2);
            checkBox.Location = new Point(3, 50);
            checkBox.Name = "checkBox";
            checkBox.Padding = new Padding(10, 0, 0, 0);
            checkBox.Size = new Size(358, 24);
            checkBox.TabIndex = 8;
            checkBox.Text = "Don't show this again.";
            checkBox.UseVisualStyleBackColor = true;
            // 
            // labelImage
            // 
            labelImage.Location = new Point(12, 12);
            labelImage.Margin = new Padding(12, 12, 12, 3);
            labelImage.Name = "labelImage";
            labelImage.Size = new Size(28, 32);
            labelImage.TabIndex = 0;
            labelImage.Text = "Icon";
            labelImage.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tableLayoutPanelContent
            // 
            tableLayoutPanelContent.AutoSize = true;
            tableLayoutPanelContent.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanelContent.ColumnCount = 2;
            tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 56F));
            tableLayoutPanelContent.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanelContent.Controls.Add(labelImage, 0, 0);
            tableLayoutPanelContent.Controls.Add(checkBox, 0, 1);
            tableLayoutPanelContent.Dock = DockStyle.Fill;
            tableLayoutPanelContent.Location = new Point(0, 0);
            tableLayoutPanelContent.Name = "tableLayoutPanelContent";
            tableLayoutPanelContent.RowCount = 2;
            tableLayoutPanelContent.RowStyles.Add(new RowStyle());
            tableLayoutPanelContent.RowStyles.Add(new RowStyle());
            tableLayoutPanelContent.Size = new Size(364, 73);
            tableLayoutPanelContent.TabIndex = 8;
            // 
            // ControlMessageBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(364, 102);
            Controls.Add(tableLayoutPanelContent);
            Controls.Add(flowLayoutPanelButtons);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(380, 140);
            Name = "ControlMessageBox";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "MessageBox";
            Load += ControlMessageBox_Load;
            flowLayoutPanelButtons.ResumeLayout(false);
            tableLayoutPanelContent.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
        #endregion
    }
}
