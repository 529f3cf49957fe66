namespace FENLAVIK.UI.Wizards.Calibrations.DBW
{
    partial class DBWCalibrationWizard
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DBWCalibrationWizard));
            this.advancedWizard = new AdvancedWizardControl.Wizard.AdvancedWizard();
            this.advancedWizardPage1 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.advancedWizardPage3 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.advancedWizardPage2 = new AdvancedWizardControl.WizardPages.AdvancedWizardPage();
            this.dbwDisplayControl1 = new FENLAVIK.UI.Wizards.Calibrations.DBW.DBWDisplayControl();
            this.advancedWizard.SuspendLayout();
            this.advancedWizardPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // advancedWizard
            // 
            this.advancedWizard.BackButtonEnabled = false;
            this.advancedWizard.BackButtonText = "< Back";
            this.advancedWizard.ButtonLayout = AdvancedWizardControl.Enums.ButtonLayoutKind.Default;
            this.advancedWizard.ButtonsVisible = true;
            this.advancedWizard.CancelButton = true;
            this.advancedWizard.CancelButtonText = "&Cancel";
            this.advancedWizard.Controls.Add(this.advancedWizardPage1);
            this.advancedWizard.Controls.Add(this.advancedWizardPage3);
            this.advancedWizard.Controls.Add(this.advancedWizardPage2);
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
            this.advancedWizard.Size = new System.Drawing.Size(619, 635);
            this.advancedWizard.TabIndex = 1;
            this.advancedWizard.TouchScreen = false;
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage1);
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage2);
            this.advancedWizard.WizardPages.Add(this.advancedWizardPage3);
            // 
            // advancedWizardPage1
            // 
            this.advancedWizardPage1.Controls.Add(this.dbwDisplayControl1);
            this.advancedWizardPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage1.Header = true;
            this.advancedWizardPage1.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage1.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage1.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage1.HeaderImage")));
            this.advancedWizardPage1.HeaderImageVisible = true;
            this.advancedWizardPage1.HeaderTitle = "DBW Wizard - Foot off the pedal. Press Next.";
            this.advancedWizardPage1.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage1.Name = "advancedWizardPage1";
            this.advancedWizardPage1.PreviousPage = 0;
            this.advancedWizardPage1.Size = new System.Drawing.Size(619, 635);
            this.advancedWizardPage1.SubTitle = "";
            this.advancedWizardPage1.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage1.TabIndex = 1;
            // 
            // advancedWizardPage3
            // 
            this.advancedWizardPage3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage3.Header = true;
            this.advancedWizardPage3.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage3.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage3.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage3.HeaderImage")));
            this.advancedWizardPage3.HeaderImageVisible = true;
            this.advancedWizardPage3.HeaderTitle = "DBW Wizard - Auto calibration. Wait.";
            this.advancedWizardPage3.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage3.Name = "advancedWizardPage3";
            this.advancedWizardPage3.PreviousPage = 0;
            this.advancedWizardPage3.Size = new System.Drawing.Size(619, 635);
            this.advancedWizardPage3.SubTitle = "Auto-calibrating the electronic throttle parameters. Please wait.";
            this.advancedWizardPage3.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage3.TabIndex = 3;
            // 
            // advancedWizardPage2
            // 
            this.advancedWizardPage2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedWizardPage2.Header = true;
            this.advancedWizardPage2.HeaderBackgroundColor = System.Drawing.Color.White;
            this.advancedWizardPage2.HeaderFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.advancedWizardPage2.HeaderImage = ((System.Drawing.Image)(resources.GetObject("advancedWizardPage2.HeaderImage")));
            this.advancedWizardPage2.HeaderImageVisible = true;
            this.advancedWizardPage2.HeaderTitle = "DBW Wizard - Pedal fully pressed.  Press Next";
            this.advancedWizardPage2.Location = new System.Drawing.Point(0, 0);
            this.advancedWizardPage2.Name = "advancedWizardPage2";
            this.advancedWizardPage2.PreviousPage = 0;
            this.advancedWizardPage2.Size = new System.Drawing.Size(619, 635);
            this.advancedWizardPage2.SubTitle = "";
            this.advancedWizardPage2.SubTitleFont = new System.Drawing.Font("Tahoma", 8F);
            this.advancedWizardPage2.TabIndex = 2;
            // 
            // dbwDisplayControl1
            // 
            this.dbwDisplayControl1.DBWConsoleTextVisible = true;
            this.dbwDisplayControl1.DBWDutyNameLabelVisible = true;
            this.dbwDisplayControl1.DBWDutyNameValueVisible = true;
            this.dbwDisplayControl1.DBWDutyValueText = "0";
            this.dbwDisplayControl1.Location = new System.Drawing.Point(3, 103);
            this.dbwDisplayControl1.Name = "dbwDisplayControl1";
            this.dbwDisplayControl1.Raw1MaxVal = "Max Val";
            this.dbwDisplayControl1.Raw1MinVal = "Min Val";
            this.dbwDisplayControl1.Raw1Name = "Pedal Pos Req 1 (Volts)";
            this.dbwDisplayControl1.Raw1Progress = 0;
            this.dbwDisplayControl1.Raw1ProgressMax = 100;
            this.dbwDisplayControl1.Raw1ProgressMin = 0;
            this.dbwDisplayControl1.Raw1Val = "0";
            this.dbwDisplayControl1.Raw2MaxVal = "Max Val";
            this.dbwDisplayControl1.Raw2MinVal = "Min Val";
            this.dbwDisplayControl1.Raw2Name = "Pedal Pos Req 2 (Volts)";
            this.dbwDisplayControl1.Raw2Progress = 0;
            this.dbwDisplayControl1.Raw2ProgressMax = 100;
            this.dbwDisplayControl1.Raw2ProgressMin = 0;
            this.dbwDisplayControl1.Raw2Val = "0";
            this.dbwDisplayControl1.Size = new System.Drawing.Size(600, 484);
            this.dbwDisplayControl1.TabIndex = 1;
            this.dbwDisplayControl1.Val1MaxVal = "Max Val";
            this.dbwDisplayControl1.Val1MinVal = "Min Val";
            this.dbwDisplayControl1.Val1Name = "Pedal Pos Req 1 (%)";
            this.dbwDisplayControl1.Val1Progress = 0;
            this.dbwDisplayControl1.Val1ProgressMax = 100;
            this.dbwDisplayControl1.Val1ProgressMin = 0;
            this.dbwDisplayControl1.Val1Val = "0";
            this.dbwDisplayControl1.Val2MaxVal = "Max Val";
            this.dbwDisplayControl1.Val2MinVal = "Min Val";
            this.dbwDisplayControl1.Val2Name = "Pedal Pos Req 2 (%)";
            this.dbwDisplayControl1.Val2Progress = 0;
            this.dbwDisplayControl1.Val2ProgressMax = 100;
            this.dbwDisplayControl1.Val2ProgressMin = 0;
            this.dbwDisplayControl1.Val2Val = "0";
            // 
            // DBWCalibrationWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(619, 635);
            this.Controls.Add(this.advancedWizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DBWCalibrationWizard";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DBW Calibration Wizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DBWCalibrationWizard_FormClosing);
            this.advancedWizard.ResumeLayout(false);
            this.advancedWizardPage1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private AdvancedWizardControl.Wizard.AdvancedWizard advancedWizard;
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage1;
        private DBWDisplayControl dbwDisplayControl1;
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage3;
        private AdvancedWizardControl.WizardPages.AdvancedWizardPage advancedWizardPage2;
    }
}
