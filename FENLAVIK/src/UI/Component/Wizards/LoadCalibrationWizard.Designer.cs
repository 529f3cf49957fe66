namespace FENLAVIK.UI.Component.Wizards
{
    partial class LoadCalibrationWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadCalibrationWizard));
            this.quickSelectionComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.LoadCalibButton = new System.Windows.Forms.Button();
            this.ViewNotesButton = new System.Windows.Forms.Button();
            this.quickSelectionOptionTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.TreeViewControl = new global::FENLAVIK.UI.Component.TreeView.TreeViewControl();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // quickSelectionComboBox
            // 
            this.quickSelectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.quickSelectionComboBox.FormattingEnabled = true;
            this.quickSelectionComboBox.Location = new System.Drawing.Point(100, 17);
            this.quickSelectionComboBox.Name = "quickSelectionComboBox";
            this.quickSelectionComboBox.Size = new System.Drawing.Size(200, 21);
            this.quickSelectionComboBox.TabIndex = 2;
            this.quickSelectionComboBox.SelectionChangeCommitted += new System.EventHandler(this.quickSelectionComboBox_SelectionChangeCommitted);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 20);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "QuickSelection:";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FENLAVIK.Properties.Resources.driverWidgetHelpInactive;
            this.pictureBox1.Location = new System.Drawing.Point(320, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(30, 30);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // LoadCalibButton
            // 
            this.LoadCalibButton.Location = new System.Drawing.Point(39, 565);
            this.LoadCalibButton.Name = "LoadCalibButton";
            this.LoadCalibButton.Size = new System.Drawing.Size(119, 23);
            this.LoadCalibButton.TabIndex = 0;
            this.LoadCalibButton.Text = "Load Calibration";
            this.LoadCalibButton.UseVisualStyleBackColor = true;
            this.LoadCalibButton.Click += new System.EventHandler(this.LoadCalibButton_Click);
            // 
            // ViewNotesButton
            // 
            this.ViewNotesButton.Location = new System.Drawing.Point(231, 565);
            this.ViewNotesButton.Name = "ViewNotesButton";
            this.ViewNotesButton.Size = new System.Drawing.Size(119, 23);
            this.ViewNotesButton.TabIndex = 3;
            this.ViewNotesButton.Text = "View Notes";
            this.ViewNotesButton.UseVisualStyleBackColor = true;
            this.ViewNotesButton.Click += new System.EventHandler(this.ViewNotesButton_Click);
            // 
            // quickSelectionOptionTooltip
            // 
            this.quickSelectionOptionTooltip.AutomaticDelay = 0;
            this.quickSelectionOptionTooltip.UseAnimation = false;
            this.quickSelectionOptionTooltip.UseFading = false;
            // 
            // TreeViewControl
            // 
            this.TreeViewControl.CheckBoxes = true;
            this.TreeViewControl.Location = new System.Drawing.Point(12, 48);
            this.TreeViewControl.Name = "TreeViewControl";
            this.TreeViewControl.SearchTextVisible = true;
            this.TreeViewControl.Size = new System.Drawing.Size(373, 505);
            this.TreeViewControl.TabIndex = 5;
            // 
            // LoadCalibrationWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 600);
            this.Controls.Add(this.TreeViewControl);
            this.Controls.Add(this.ViewNotesButton);
            this.Controls.Add(this.LoadCalibButton);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.quickSelectionComboBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(413, 638);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(413, 638);
            this.Name = "LoadCalibrationWizard";
            this.Text = "Load Calibration Wizard";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox quickSelectionComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button LoadCalibButton;
        private System.Windows.Forms.Button ViewNotesButton;
        private global::FENLAVIK.UI.Component.TreeView.TreeViewControl TreeViewControl;
        private System.Windows.Forms.ToolTip quickSelectionOptionTooltip;
    }
}
