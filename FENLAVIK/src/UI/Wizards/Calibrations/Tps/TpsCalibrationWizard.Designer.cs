namespace FENLAVIK.UI.Wizards.Calibrations.Tps
{
    partial class TpsCalibrationWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TpsCalibrationWizard));
            this.advancedWizard = new AdvancedWizardControl.Wizard.AdvancedWizard();
            this.advancedWizardPage1 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.tpsDisplayControl1 = new FENLAVIK.UI.Wizards.Calibrations.Tps.TpsDisplayControl();
            this.advancedWizardPage2 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.tpsDisplayControl2 = new FENLAVIK.UI.Wizards.Calibrations.Tps.TpsDisplayControl();
            this.advancedWizardPage3 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.finalPageLabel = new System.Windows.Forms.Label();
            this.advancedWizard.SuspendLayout();
            this.advancedWizardPage1.SuspendLayout();
            this.advancedWizardPage2.SuspendLayout();
            this.advancedWizardPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // advancedWizard
            // 
            this.advancedWizard.BackButtonEnabled = false;
            this.advancedWizard.BackButtonText = "< Back";
            this.advancedWizard.ButtonLayout = AdvancedWizardControl.Enums.ButtonLayoutKind.Default;
            this.advancedWizard.ButtonsVisible = true;
            this.advancedWizard.CancelButtonText = "&Cancel";
            this.advancedWizard.Controls.Add(this.advancedWizardPage1);
            this.advancedWizard.Controls.Add(this.advancedWizardPage2);
            this.advancedWizard.Controls.Add(this.advancedWizardPage3);
            this.advancedWizard.CurrentPageIsFinishPage = false;
            this.advancedWizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizard.FinishButton = true;
            this.advancedWizard.FinishButtonEnabled = true;
            this.advancedWizard.FinishButtonText = "&Finish";
            this.advancedWizard.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
            this.advancedWizard.HelpButton = true;
            this.advancedWizard.HelpButtonText = "&Help";
            this.advancedWizard.Location = new System.Drawing.Point(0, 0);
            this.advancedWizard.Name = "advancedWizard";
            this.advancedWizard.NextButtonEnabled = true;
            this.advancedWizard.NextButtonText = "Next >";
            this.advancedWizard.ProcessKeys = false;
            this.advancedWizard.Size = new System.Drawing.Size(584, 232);
            this.advancedWizard.TabIndex = 0;
            this.advancedWizard.TouchScreen = false;
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage1);
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage2);
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage3);
            // 
            // advancedWizardPage1
            // 
            this.advancedWizardPage1.Controls.Add(this.tpsDisplayControl1);
            this.advancedWizardPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage1.Header = true;
            this.advancedWizardPage1.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage1.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage1.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage1.HeaderImage")));
            this.advancedWizardPage1.HeaderImageVisible = true;
            this.advancedWizardPage1.HeaderTitle = "Close the throttle";
            this.advancedWizardPage1.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage1.Name = "advancedWizardPage1";
            this.advancedWizardPage1.PreviousPage = 0;
            this.advancedWizardPage1.Size = new System.Drawing.Size(584, 192);
            this.advancedWizardPage1.SubTitle = "Close the throttle and press Next.";
            this.advancedWizardPage1.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage1.TabIndex = 1;
            // 
            // tpsDisplayControl1
            // 
            this.tpsDisplayControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tpsDisplayControl1.Location = new System.Drawing.Point(0, 74);
            this.tpsDisplayControl1.Margin = new System.Windows.Forms.Padding(0);
            this.tpsDisplayControl1.Name = "tpsDisplayControl1";
            this.tpsDisplayControl1.Size = new System.Drawing.Size(584, 100);
            this.tpsDisplayControl1.TabIndex = 1;
            this.tpsDisplayControl1.TpsLabel = "Throttle %";
            this.tpsDisplayControl1.TpsMaxLabel = "MaxVal";
            this.tpsDisplayControl1.TpsMinLabel = "MinVal";
            this.tpsDisplayControl1.TpsProgress = 0;
            this.tpsDisplayControl1.TpsProgressMax = 100;
            this.tpsDisplayControl1.TpsProgressMin = 0;
            this.tpsDisplayControl1.TpsRawLabel = "Throttle (Volts)";
            this.tpsDisplayControl1.TpsRawMaxLabel = "MaxVal";
            this.tpsDisplayControl1.TpsRawMinLabel = "MinVal";
            this.tpsDisplayControl1.TpsRawProgress = 0;
            this.tpsDisplayControl1.TpsRawProgressMax = 100;
            this.tpsDisplayControl1.TpsRawProgressMin = 0;
            this.tpsDisplayControl1.TpsRawValueLabel = "0";
            this.tpsDisplayControl1.TpsValueLabel = "0";
            // 
            // advancedWizardPage2
            // 
            this.advancedWizardPage2.Controls.Add(this.tpsDisplayControl2);
            this.advancedWizardPage2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage2.Header = true;
            this.advancedWizardPage2.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage2.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage2.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage2.HeaderImage")));
            this.advancedWizardPage2.HeaderImageVisible = true;
            this.advancedWizardPage2.HeaderTitle = "Open the throttle fully";
            this.advancedWizardPage2.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage2.Name = "advancedWizardPage2";
            this.advancedWizardPage2.PreviousPage = 0;
            this.advancedWizardPage2.Size = new System.Drawing.Size(584, 192);
            this.advancedWizardPage2.SubTitle = "Open the throttle fully and press Next.";
            this.advancedWizardPage2.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage2.TabIndex = 2;
            // 
            // tpsDisplayControl2
            // 
            this.tpsDisplayControl2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tpsDisplayControl2.Location = new System.Drawing.Point(0, 74);
            this.tpsDisplayControl2.Margin = new System.Windows.Forms.Padding(0);
            this.tpsDisplayControl2.Name = "tpsDisplayControl2";
            this.tpsDisplayControl2.Size = new System.Drawing.Size(584, 100);
            this.tpsDisplayControl2.TabIndex = 2;
            this.tpsDisplayControl2.TpsLabel = "Throttle %";
            this.tpsDisplayControl2.TpsMaxLabel = "MaxVal";
            this.tpsDisplayControl2.TpsMinLabel = "MinVal";
            this.tpsDisplayControl2.TpsProgress = 0;
            this.tpsDisplayControl2.TpsProgressMax = 100;
            this.tpsDisplayControl2.TpsProgressMin = 0;
            this.tpsDisplayControl2.TpsRawLabel = "Throttle (Volts)";
            this.tpsDisplayControl2.TpsRawMaxLabel = "MaxVal";
            this.tpsDisplayControl2.TpsRawMinLabel = "MinVal";
            this.tpsDisplayControl2.TpsRawProgress = 0;
            this.tpsDisplayControl2.TpsRawProgressMax = 100;
            this.tpsDisplayControl2.TpsRawProgressMin = 0;
            this.tpsDisplayControl2.TpsRawValueLabel = "0";
            this.tpsDisplayControl2.TpsValueLabel = "0";
            // 
            // advancedWizardPage3
            // 
            this.advancedWizardPage3.Controls.Add(this.finalPageLabel);
            this.advancedWizardPage3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage3.Header = true;
            this.advancedWizardPage3.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage3.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage3.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage3.HeaderImage")));
            this.advancedWizardPage3.HeaderImageVisible = true;
            this.advancedWizardPage3.HeaderTitle = "Save Calibration";
            this.advancedWizardPage3.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage3.Name = "advancedWizardPage3";
            this.advancedWizardPage3.PreviousPage = 1;
            this.advancedWizardPage3.Size = new System.Drawing.Size(584, 192);
            this.advancedWizardPage3.SubTitle = "Press Finish to calibrate TPS HRT.";
            this.advancedWizardPage3.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage3.TabIndex = 3;
            // 
            // finalPageLabel
            // 
            this.finalPageLabel.AutoSize = true;
            this.finalPageLabel.Location = new System.Drawing.Point(10, 74);
            this.finalPageLabel.Name = "finalPageLabel";
            this.finalPageLabel.Size = new System.Drawing.Size(385, 13);
            this.finalPageLabel.TabIndex = 1;
            this.finalPageLabel.Text = "Ready to calibrate TPS HRT table. Click Finish to calibrate and save the values.";
            // 
            // TpsCalibrationWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(584, 232);
            this.Controls.Add(this.advancedWizard);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(600, 270);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(500, 270);
            this.Name = "TpsCalibrationWizard";
            this.Text = "Throttle Calibration Wizard";
            this.advancedWizard.ResumeLayout(false);
            this.advancedWizardPage1.ResumeLayout(false);
            this.advancedWizardPage2.ResumeLayout(false);
            this.advancedWizardPage3.ResumeLayout(false);
            this.advancedWizardPage3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        // Defines an advanced wizard control for being used on the form.
        private AdvancedWizardControl.Wizard.AdvancedWizard advancedWizard;
        // Defines a wizard page for being used on the advanced wizard control.
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage1;
        // Defines a wizard page for being used on the advanced wizard control.
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage2;
        // Defines a wizard page for being used on the advanced wizard control.
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage3;

        private TpsDisplayControl tpsDisplayControl1;
        private TpsDisplayControl tpsDisplayControl2;
        private System.Windows.Forms.Label finalPageLabel;
    }
}
