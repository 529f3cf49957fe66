using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.Generic.ComboBox;
using FENLAVIK.UI.Forms.Common;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;

namespace FENLAVIK.UI.Component.Widgets.Driver
{
    public class DataLinkControl : UserControl, IDataLinkDriverParamControl, IDriverComponent
    {
        private TableLayoutPanel rowLayout;

        public IExtendedMessageBoxDialog MessageBoxDialog { get; set; }

        public FENLAVIK.UI.Views.Generic.ComboBox.ISearchableComboBoxView SearchableComboBox => dataLinkSearchBoxControl;

        public DataLinkControl()
        {
            InitializeComponent();

            MessageBoxDialog = new ControlMessageBoxDialog(this);

            // Initialize the table
            this.BuildGridRowLayout();

            // Shorten the tooltip timing
            textToolTip.Popup += TextToolTip_Popup;
            textToolTip.InitialDelay = 0;
            textToolTip.ReshowDelay = 0;
            textToolTip.UseAnimation = false;
            textToolTip.UseFading = false;

            // Initialize an empty label
            nameLabel.Text = "";

            // Add a tooltip for displaying truncated text
            nameLabel.Click += NameLabel_Click;

            // Register the handler to unsubscribe items to minimize memory leak
            Disposed += DataLinkControl_Disposed;
        }

        private void BuildGridRowLayout()
        {
            SuspendLayout();
            // Remove the existing controls from this control
            this.Controls.Remove(dataLinkSearchBoxControl);
            this.Controls.Remove(nameLabel);

            // Initialize the table
            this.Height = 28;
            this.MinimumSize = new Size(0, 28);
            BackColor = Theme.SettingsGridRow;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.5f);

            rowLayout = new TableLayoutPanel
            {
                ColumnCount = 4,
                RowCount = 1,
                Dock = DockStyle.Fill,
                BackColor = Theme.SettingsGridRow,
                Margin = new Padding(0),
                Padding = new Padding(0),
            };
            rowLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Theme.SettingsGridLabelWidth));
            rowLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Theme.SettingsGridValueWidth));
            rowLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, Theme.SettingsGridHelpWidth));
            rowLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            rowLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            // Style items
            nameLabel.Dock = DockStyle.Fill;
            nameLabel.TextAlign = ContentAlignment.MiddleLeft;
            nameLabel.Padding = new Padding(8, 0, 6, 0);
            nameLabel.ForeColor = Theme.TextSecondary;
            nameLabel.BackColor = Theme.SettingsGridRow;
            nameLabel.Font = Theme.UiFont(8.25f);
            dataLinkSearchBoxControl.Dock = DockStyle.Fill;
            dataLinkSearchBoxControl.Margin = new Padding(4, 3, 4, 3);
            dataLinkSearchBoxControl.DropDownStyle = ComboBoxStyle.DropDownList;
            ThemeApplicator.ApplyInput(dataLinkSearchBoxControl);

            // Add the items to the table
            rowLayout.Controls.Add(nameLabel, 0, 0);
            rowLayout.Controls.Add(dataLinkSearchBoxControl, 1, 0);

            this.Controls.Add(rowLayout);
            ResumeLayout(false);
        }

        private void DataLinkControl_Disposed(object sender, EventArgs e)
        {
            // Unregister the tooltip popup and release all the resources
            textToolTip.Popup -= TextToolTip_Popup;
            textToolTip.Dispose();

            // Unregister the click handler
            nameLabel.Click -= NameLabel_Click;
        }

        private void NameLabel_Click(object sender, EventArgs e)
        {
            textToolTip.Show(nameLabel.Text, nameLabel, 0, 0, 2000);
        }

        private void TextToolTip_Popup(object sender, PopupEventArgs e)
        {
            // If the description is larger than the width of the label, widen it
            if (e.ToolTipSize.Width < nameLabel.Width)
            {
                e.ToolTipSize = new Size(nameLabel.Width, e.ToolTipSize.Height);
            }
        }

        public void SetVisibility(bool visibility)
        {
            this.InvokeIfRequired(() =>
            {
                Visible = visibility;
            });
        }

        public void SetEnabled(bool enabled)
        {
            this.InvokeIfRequired(() =>
            {
                Enabled = enabled;
                // Gray out the labels for disabled rows.
                nameLabel.ForeColor = enabled ? Theme.TextSecondary : Theme.SettingsGridDisabled;
            });
        }

        public void SetName(string name)
        {
            this.InvokeIfRequired(() =>
            {
                nameLabel.Text = name.EndsWith(":") ? name : name + ":";
            });
        }

        /// <summary>
        /// Re-tints the row to the given background colour.
        /// Updates the layout surface as well as the name label.
        /// </summary>
        public void ApplyGridRowStyle(Color backColor)
        {
            this.InvokeIfRequired(() =>
            {
                BackColor = backColor;
                if (rowLayout != null) rowLayout.BackColor = backColor;
                nameLabel.BackColor = backColor;
            });
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.nameLabel = new FENLAVIK.UI.Forms.Common.SingleLineLabel();
            this.dataLinkSearchBoxControl = new FENLAVIK.UI.Component.Generic.ComboBox.SearchableComboBox();
            this.textToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.Location = new System.Drawing.Point(0, 0);
            this.nameLabel.Margin = new System.Windows.Forms.Padding(0);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(120, 21);
            this.nameLabel.TabIndex = 1;
            this.nameLabel.Text = "Name";
            this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dataLinkSearchBoxControl
            // 
            this.dataLinkSearchBoxControl.Location = new System.Drawing.Point(120, 0);
            this.dataLinkSearchBoxControl.Margin = new System.Windows.Forms.Padding(0);
            this.dataLinkSearchBoxControl.Name = "dataLinkSearchBoxControl";
            this.dataLinkSearchBoxControl.Size = new System.Drawing.Size(201, 21);
            this.dataLinkSearchBoxControl.TabIndex = 2;
            // 
            // DataLinkControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataLinkSearchBoxControl);
            this.Controls.Add(this.nameLabel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "DataLinkControl";
            this.Size = new System.Drawing.Size(321, 21);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private FENLAVIK.UI.Forms.Common.SingleLineLabel nameLabel;
        private SearchableComboBox dataLinkSearchBoxControl;
        private ToolTip textToolTip;
    }
}
