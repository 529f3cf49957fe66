using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Wizards.Calibrations.DBW {
    partial class DBWDisplayControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public string Raw1Name {
            get {
                return raw1Name.Text;
            }
            set {
                SetLabelTextInvoke(raw1Name, value);
            }
        }

        public string Raw1Val {
            get {
                return raw1ValText.Text;
            }
            set {
                SetLabelTextInvoke(raw1ValText, value);
            }
        }

        public string Raw1MinVal {
            get {
                return raw1Min.Text;
            }
            set {
                SetLabelTextInvoke(raw1Min, value);
            }
        }

        public string Raw1MaxVal {
            get {
                return raw1Max.Text;
            }
            set {
                SetLabelTextInvoke(raw1Max, value);
            }
        }

        public string Val1Name {
            get {
                return val1Name.Text;
            }
            set {
                SetLabelTextInvoke(val1Name, value);
            }
        }

        public string Val1Val {
            get {
                return val1ValText.Text;
            }
            set {
                SetLabelTextInvoke(val1ValText, value);
            }
        }

        public string Val1MinVal {
            get {
                return val1Min.Text;
            }
            set {
                SetLabelTextInvoke(val1Min, value);
            }
        }

        public string Val1MaxVal {
            get {
                return val1Max.Text;
            }
            set {
                SetLabelTextInvoke(val1Max, value);
            }
        }

        public string Raw2Name {
            get {
                return raw2Name.Text;
            }
            set {
                SetLabelTextInvoke(raw2Name, value);
            }
        }

        public string Raw2Val {
            get {
                return raw2ValText.Text;
            }
            set {
                SetLabelTextInvoke(raw2ValText, value);
            }
        }

        public string Raw2MinVal {
            get {
                return raw2Min.Text;
            }
            set {
                SetLabelTextInvoke(raw2Min, value);
            }
        }

        public string Raw2MaxVal {
            get {
                return raw2Max.Text;
            }
            set {
                SetLabelTextInvoke(raw2Max, value);
            }
        }

        public string Val2Name {
            get {
                return val2Name.Text;
            }
            set {
                SetLabelTextInvoke(val2Name, value);
            }
        }

        public string Val2Val {
            get {
                return val2ValText.Text;
            }
            set {
                SetLabelTextInvoke(val2ValText, value);
            }
        }

        public string Val2MinVal {
            get {
                return val2Min.Text;
            }
            set {
                SetLabelTextInvoke(val2Min, value);
            }
        }

        public string Val2MaxVal {
            get {
                return val2Max.Text;
            }
            set {
                SetLabelTextInvoke(val2Max, value);
            }
        }

        public int Raw1Progress {
            get {
                return raw1PB.Value;
            }
            set {
                SetProgressBarValInvoke(raw1PB, value);
            }
        }

        public int Raw1ProgressMin {
            get {
                return raw1PB.Minimum;
            }
            set {
                SetProgressBarMinValInvoke(raw1PB, value);
            }
        }

        public int Raw1ProgressMax {
            get {
                return raw1PB.Maximum;
            }
            set {
                SetProgressBarMaxValInvoke(raw1PB, value);
            }
        }

        public int Val1Progress {
            get {
                return val1PB.Value;
            }
            set {
                SetProgressBarValInvoke(val1PB, value);
            }
        }

        public int Val1ProgressMin {
            get {
                return val1PB.Minimum;
            }
            set {
                SetProgressBarMinValInvoke(val1PB, value);
            }
        }

        public int Val1ProgressMax {
            get {
                return val1PB.Maximum;
            }
            set {
                SetProgressBarMaxValInvoke(val1PB, value);
            }
        }

        public int Raw2Progress {
            get {
                return raw2PB.Value;
            }
            set {
                SetProgressBarValInvoke(raw2PB, value);
            }
        }

        public int Raw2ProgressMin {
            get {
                return raw2PB.Minimum;
            }
            set {
                SetProgressBarMinValInvoke(raw2PB, value);
            }
        }

        public int Raw2ProgressMax {
            get {
                return raw2PB.Maximum;
            }
            set {
                SetProgressBarMaxValInvoke(raw2PB, value);
            }
        }

        public int Val2Progress {
            get {
                return val2PB.Value;
            }
            set {
                SetProgressBarValInvoke(val2PB, value);
            }
        }

        public int Val2ProgressMin {
            get {
                return val2PB.Minimum;
            }
            set {
                SetProgressBarMinValInvoke(val2PB, value);
            }
        }

        public int Val2ProgressMax {
            get {
                return val2PB.Maximum;
            }
            set {
                SetProgressBarMaxValInvoke(val2PB, value);
            }
        }

        public bool DBWDutyNameLabelVisible {
            get {
                return DBWDutyName.Visible;
            }
            set {
                DBWDutyName.Visible = value;
            }
        }

        public bool DBWDutyNameValueVisible {
            get {
                return DBWDutyVal.Visible;
            }
            set {
                DBWDutyVal.Visible = value;
            }
        }

        public string DBWDutyValueText {
            get {
                return DBWDutyVal.Text;
            }
            set {
                SetLabelTextInvoke(DBWDutyVal, value);
            }
        }

        public bool DBWConsoleTextVisible {
            get {
                return consoleTxtBox.Visible;
            }
            set {
                SetDBWConsoleTextVisible(value);
            }
        }

        public void SetDBWConsoleText(string text) {

            if (consoleTxtBox.InvokeRequired)
            {
                consoleTxtBox.BeginInvoke((MethodInvoker)delegate ()
                {
                    consoleTxtBox.Text = text;
                    consoleTxtBox.Refresh();
                });

            }
            else
            {
                consoleTxtBox.Text = text;
                consoleTxtBox.Refresh();
            }
        }

        public void AppendDBWConsoleText(string appText, bool newLine)
        {
            if (consoleTxtBox.InvokeRequired)
            {
                consoleTxtBox.BeginInvoke((MethodInvoker)delegate ()
                {
                    consoleTxtBox.AppendText(appText);

                    if(newLine)
                        consoleTxtBox.AppendText(Environment.NewLine);
                });

            }
            else
            {
                consoleTxtBox.AppendText(appText);

                if(newLine)
                    consoleTxtBox.AppendText(Environment.NewLine);
            }
        }

        public void SetDBWConsoleTextVisible(bool visible) {
            if (consoleTxtBox.InvokeRequired) {
                consoleTxtBox.BeginInvoke((MethodInvoker)delegate () {
                    consoleTxtBox.Visible = visible;
                });

            } else {
                consoleTxtBox.Visible = visible;
            }
        }

        #region Invower functionality

        private void SetLabelTextInvoke(Label label, string text) {
            if (label.InvokeRequired) {
                label.BeginInvoke((MethodInvoker)delegate () {
                    label.Text = text;
                });

            } else {
                label.Text = text;
            }

        }


        private void SetProgressBarValInvoke(ProgressBar pb, int val) {
            if (pb.InvokeRequired) {
                pb.BeginInvoke((MethodInvoker)delegate () {
                    pb.Value = val;
                });

            } else {
                pb.Value = val;
            }

        }

        private void SetProgressBarMinValInvoke(ProgressBar pb, int minVal) {
            if (pb.InvokeRequired) {
                pb.BeginInvoke((MethodInvoker)delegate () {
                    pb.Minimum = minVal;
                });

            } else {
                pb.Minimum = minVal;
            }

        }

        private void SetProgressBarMaxValInvoke(ProgressBar pb, int maxVal) {
            if (pb.InvokeRequired) {
                pb.BeginInvoke((MethodInvoker)delegate () {
                    pb.Maximum = maxVal;
                });

            } else {
                pb.Maximum = maxVal;
            }

        }
        #endregion

        private void InitializeComponent()
        {
            this.raw1PB = new System.Windows.Forms.ProgressBar();
            this.val1PB = new System.Windows.Forms.ProgressBar();
            this.raw1Min = new System.Windows.Forms.Label();
            this.raw1Max = new System.Windows.Forms.Label();
            this.val1Max = new System.Windows.Forms.Label();
            this.val1Min = new System.Windows.Forms.Label();
            this.raw1Name = new System.Windows.Forms.Label();
            this.val1Name = new System.Windows.Forms.Label();
            this.raw1ValText = new System.Windows.Forms.Label();
            this.val1ValText = new System.Windows.Forms.Label();
            this.val2ValText = new System.Windows.Forms.Label();
            this.raw2ValText = new System.Windows.Forms.Label();
            this.val2Name = new System.Windows.Forms.Label();
            this.raw2Name = new System.Windows.Forms.Label();
            this.val2Max = new System.Windows.Forms.Label();
            this.val2Min = new System.Windows.Forms.Label();
            this.raw2Max = new System.Windows.Forms.Label();
            this.raw2Min = new System.Windows.Forms.Label();
            this.val2PB = new System.Windows.Forms.ProgressBar();
            this.raw2PB = new System.Windows.Forms.ProgressBar();
            this.DBWDutyName = new System.Windows.Forms.Label();
            this.DBWDutyVal = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.consoleTxtBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // raw1PB
            // 
            this.raw1PB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.raw1PB.Location = new System.Drawing.Point(322, 2);
            this.raw1PB.Name = "raw1PB";
            this.raw1PB.Size = new System.Drawing.Size(251, 23);
            this.raw1PB.TabIndex = 0;
            // 
            // val1PB
            // 
            this.val1PB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.val1PB.Location = new System.Drawing.Point(322, 50);
            this.val1PB.Name = "val1PB";
            this.val1PB.Size = new System.Drawing.Size(251, 23);
            this.val1PB.TabIndex = 1;
            // 
            // raw1Min
            // 
            this.raw1Min.AutoSize = true;
            this.raw1Min.Location = new System.Drawing.Point(319, 28);
            this.raw1Min.Name = "raw1Min";
            this.raw1Min.Size = new System.Drawing.Size(42, 13);
            this.raw1Min.TabIndex = 2;
            this.raw1Min.Text = "Min Val";
            // 
            // raw1Max
            // 
            this.raw1Max.AutoSize = true;
            this.raw1Max.Location = new System.Drawing.Point(543, 28);
            this.raw1Max.Name = "raw1Max";
            this.raw1Max.Size = new System.Drawing.Size(45, 13);
            this.raw1Max.TabIndex = 3;
            this.raw1Max.Text = "Max Val";
            this.raw1Max.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // val1Max
            // 
            this.val1Max.AutoSize = true;
            this.val1Max.Location = new System.Drawing.Point(543, 76);
            this.val1Max.Name = "val1Max";
            this.val1Max.Size = new System.Drawing.Size(45, 13);
            this.val1Max.TabIndex = 5;
            this.val1Max.Text = "Max Val";
            this.val1Max.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // val1Min
            // 
            this.val1Min.AutoSize = true;
            this.val1Min.Location = new System.Drawing.Point(319, 76);
            this.val1Min.Name = "val1Min";
            this.val1Min.Size = new System.Drawing.Size(42, 13);
            this.val1Min.TabIndex = 4;
            this.val1Min.Text = "Min Val";
            // 
            // raw1Name
            // 
            this.raw1Name.AutoSize = true;
            this.raw1Name.Location = new System.Drawing.Point(4, 12);
            this.raw1Name.Name = "raw1Name";
            this.raw1Name.Size = new System.Drawing.Size(119, 13);
            this.raw1Name.TabIndex = 6;
            this.raw1Name.Text = "Pedal Pos Req 1 (Volts)";
            // 
            // val1Name
            // 
            this.val1Name.AutoSize = true;
            this.val1Name.Location = new System.Drawing.Point(4, 60);
            this.val1Name.Name = "val1Name";
            this.val1Name.Size = new System.Drawing.Size(104, 13);
            this.val1Name.TabIndex = 7;
            this.val1Name.Text = "Pedal Pos Req 1 (%)";
            // 
            // raw1ValText
            // 
            this.raw1ValText.AutoSize = true;
            this.raw1ValText.Location = new System.Drawing.Point(180, 12);
            this.raw1ValText.Name = "raw1ValText";
            this.raw1ValText.Size = new System.Drawing.Size(13, 13);
            this.raw1ValText.TabIndex = 8;
            this.raw1ValText.Text = "0";
            // 
            // val1ValText
            // 
            this.val1ValText.AutoSize = true;
            this.val1ValText.Location = new System.Drawing.Point(180, 60);
            this.val1ValText.Name = "val1ValText";
            this.val1ValText.Size = new System.Drawing.Size(13, 13);
            this.val1ValText.TabIndex = 9;
            this.val1ValText.Text = "0";
            // 
            // val2ValText
            // 
            this.val2ValText.AutoSize = true;
            this.val2ValText.Location = new System.Drawing.Point(180, 160);
            this.val2ValText.Name = "val2ValText";
            this.val2ValText.Size = new System.Drawing.Size(13, 13);
            this.val2ValText.TabIndex = 19;
            this.val2ValText.Text = "0";
            // 
            // raw2ValText
            // 
            this.raw2ValText.AutoSize = true;
            this.raw2ValText.Location = new System.Drawing.Point(180, 112);
            this.raw2ValText.Name = "raw2ValText";
            this.raw2ValText.Size = new System.Drawing.Size(13, 13);
            this.raw2ValText.TabIndex = 18;
            this.raw2ValText.Text = "0";
            // 
            // val2Name
            // 
            this.val2Name.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.val2Name.AutoSize = true;
            this.val2Name.Location = new System.Drawing.Point(4, 160);
            this.val2Name.Name = "val2Name";
            this.val2Name.Size = new System.Drawing.Size(104, 13);
            this.val2Name.TabIndex = 17;
            this.val2Name.Text = "Pedal Pos Req 2 (%)";
            // 
            // raw2Name
            // 
            this.raw2Name.AutoSize = true;
            this.raw2Name.Location = new System.Drawing.Point(4, 112);
            this.raw2Name.Name = "raw2Name";
            this.raw2Name.Size = new System.Drawing.Size(119, 13);
            this.raw2Name.TabIndex = 16;
            this.raw2Name.Text = "Pedal Pos Req 2 (Volts)";
            // 
            // val2Max
            // 
            this.val2Max.AutoSize = true;
            this.val2Max.Location = new System.Drawing.Point(543, 176);
            this.val2Max.Name = "val2Max";
            this.val2Max.Size = new System.Drawing.Size(45, 13);
            this.val2Max.TabIndex = 15;
            this.val2Max.Text = "Max Val";
            this.val2Max.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // val2Min
            // 
            this.val2Min.AutoSize = true;
            this.val2Min.Location = new System.Drawing.Point(319, 176);
            this.val2Min.Name = "val2Min";
            this.val2Min.Size = new System.Drawing.Size(42, 13);
            this.val2Min.TabIndex = 14;
            this.val2Min.Text = "Min Val";
            // 
            // raw2Max
            // 
            this.raw2Max.AutoSize = true;
            this.raw2Max.Location = new System.Drawing.Point(543, 128);
            this.raw2Max.Name = "raw2Max";
            this.raw2Max.Size = new System.Drawing.Size(45, 13);
            this.raw2Max.TabIndex = 13;
            this.raw2Max.Text = "Max Val";
            this.raw2Max.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // raw2Min
            // 
            this.raw2Min.AutoSize = true;
            this.raw2Min.Location = new System.Drawing.Point(319, 128);
            this.raw2Min.Name = "raw2Min";
            this.raw2Min.Size = new System.Drawing.Size(42, 13);
            this.raw2Min.TabIndex = 12;
            this.raw2Min.Text = "Min Val";
            // 
            // val2PB
            // 
            this.val2PB.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.val2PB.Location = new System.Drawing.Point(322, 150);
            this.val2PB.Name = "val2PB";
            this.val2PB.Size = new System.Drawing.Size(251, 23);
            this.val2PB.TabIndex = 11;
            // 
            // raw2PB
            // 
            this.raw2PB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.raw2PB.Location = new System.Drawing.Point(322, 102);
            this.raw2PB.Name = "raw2PB";
            this.raw2PB.Size = new System.Drawing.Size(251, 23);
            this.raw2PB.TabIndex = 10;
            // 
            // DBWDutyName
            // 
            this.DBWDutyName.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.DBWDutyName.AutoSize = true;
            this.DBWDutyName.Location = new System.Drawing.Point(4, 222);
            this.DBWDutyName.Name = "DBWDutyName";
            this.DBWDutyName.Size = new System.Drawing.Size(108, 13);
            this.DBWDutyName.TabIndex = 20;
            this.DBWDutyName.Text = "DBW PWM Duty (%):";
            // 
            // DBWDutyVal
            // 
            this.DBWDutyVal.AutoSize = true;
            this.DBWDutyVal.Location = new System.Drawing.Point(180, 222);
            this.DBWDutyVal.Name = "DBWDutyVal";
            this.DBWDutyVal.Size = new System.Drawing.Size(13, 13);
            this.DBWDutyVal.TabIndex = 21;
            this.DBWDutyVal.Text = "0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(4, 200);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Status:";
            // 
            // consoleTxtBox
            // 
            this.consoleTxtBox.Location = new System.Drawing.Point(7, 252);
            this.consoleTxtBox.Multiline = true;
            this.consoleTxtBox.Name = "consoleTxtBox";
            this.consoleTxtBox.ReadOnly = true;
            this.consoleTxtBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.consoleTxtBox.Size = new System.Drawing.Size(566, 206);
            this.consoleTxtBox.TabIndex = 22;
            // 
            // DBWDisplayControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.consoleTxtBox);
            this.Controls.Add(this.DBWDutyVal);
            this.Controls.Add(this.DBWDutyName);
            this.Controls.Add(this.val2ValText);
            this.Controls.Add(this.raw2ValText);
            this.Controls.Add(this.val2Name);
            this.Controls.Add(this.raw2Name);
            this.Controls.Add(this.val2Max);
            this.Controls.Add(this.val2Min);
            this.Controls.Add(this.raw2Max);
            this.Controls.Add(this.raw2Min);
            this.Controls.Add(this.val2PB);
            this.Controls.Add(this.raw2PB);
            this.Controls.Add(this.val1ValText);
            this.Controls.Add(this.raw1ValText);
            this.Controls.Add(this.val1Name);
            this.Controls.Add(this.raw1Name);
            this.Controls.Add(this.val1Max);
            this.Controls.Add(this.val1Min);
            this.Controls.Add(this.raw1Max);
            this.Controls.Add(this.raw1Min);
            this.Controls.Add(this.val1PB);
            this.Controls.Add(this.raw1PB);
            this.Name = "DBWDisplayControl";
            this.Size = new System.Drawing.Size(600, 476);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ProgressBar raw1PB;
        private System.Windows.Forms.ProgressBar val1PB;
        private System.Windows.Forms.Label raw1Min;
        private System.Windows.Forms.Label raw1Max;
        private System.Windows.Forms.Label val1Max;
        private System.Windows.Forms.Label val1Min;
        private System.Windows.Forms.Label raw1Name;
        private System.Windows.Forms.Label val1Name;
        private System.Windows.Forms.Label raw1ValText;
        private System.Windows.Forms.Label val1ValText;
        private System.Windows.Forms.Label val2ValText;
        private System.Windows.Forms.Label raw2ValText;
        private System.Windows.Forms.Label val2Name;
        private System.Windows.Forms.Label raw2Name;
        private System.Windows.Forms.Label val2Max;
        private System.Windows.Forms.Label val2Min;
        private System.Windows.Forms.Label raw2Max;
        private System.Windows.Forms.Label raw2Min;
        private System.Windows.Forms.ProgressBar val2PB;
        private System.Windows.Forms.ProgressBar raw2PB;
        private System.Windows.Forms.Label DBWDutyName;
        private System.Windows.Forms.Label DBWDutyVal;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox consoleTxtBox;
    }
}
