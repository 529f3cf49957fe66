namespace FENLAVIK.UI.Forms.Logging
{
    partial class OnBoardDataLoggingForm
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
            this.TabControl = new System.Windows.Forms.TabControl();
            this.Configure = new System.Windows.Forms.TabPage();
            this.StartButton = new System.Windows.Forms.Button();
            this.StopButton = new System.Windows.Forms.Button();
            this.ChannelTreeView = new System.Windows.Forms.TreeView();
            this.SwitchActiveState = new System.Windows.Forms.ComboBox();
            this.quickSelectChannels = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.FrequencyInput = new System.Windows.Forms.NumericUpDown();
            this.SetButton = new System.Windows.Forms.Button();
            this.GetButton = new System.Windows.Forms.Button();
            this.TimeLeft = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.Status = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Manage = new System.Windows.Forms.TabPage();
            this.Status2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.DownloadButton = new System.Windows.Forms.Button();
            this.DownloadProgressText = new System.Windows.Forms.TextBox();
            this.EraseButton = new System.Windows.Forms.Button();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.DonwloadButton = new System.Windows.Forms.Button();
            this.LogList = new System.Windows.Forms.ListBox();
            this.FormatButton = new System.Windows.Forms.Button();
            this.TabControl.SuspendLayout();
            this.Configure.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FrequencyInput)).BeginInit();
            this.Manage.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.Configure);
            this.TabControl.Controls.Add(this.Manage);
            this.TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl.Location = new System.Drawing.Point(0, 0);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(555, 304);
            this.TabControl.TabIndex = 0;
            this.TabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_IndexChanged);
            // 
            // Configure
            // 
            this.Configure.Controls.Add(this.StartButton);
            this.Configure.Controls.Add(this.StopButton);
            this.Configure.Controls.Add(this.ChannelTreeView);
            this.Configure.Controls.Add(this.SwitchActiveState);
            this.Configure.Controls.Add(this.quickSelectChannels);
            this.Configure.Controls.Add(this.label10);
            this.Configure.Controls.Add(this.label9);
            this.Configure.Controls.Add(this.label8);
            this.Configure.Controls.Add(this.FrequencyInput);
            this.Configure.Controls.Add(this.SetButton);
            this.Configure.Controls.Add(this.GetButton);
            this.Configure.Controls.Add(this.TimeLeft);
            this.Configure.Controls.Add(this.label5);
            this.Configure.Controls.Add(this.Status);
            this.Configure.Controls.Add(this.label3);
            this.Configure.Controls.Add(this.label2);
            this.Configure.Controls.Add(this.label1);
            this.Configure.Location = new System.Drawing.Point(4, 22);
            this.Configure.Name = "Configure";
            this.Configure.Padding = new System.Windows.Forms.Padding(3);
            this.Configure.Size = new System.Drawing.Size(547, 278);
            this.Configure.TabIndex = 0;
            this.Configure.Text = "Configure";
            this.Configure.UseVisualStyleBackColor = true;
            // 
            // StartButton
            // 
            this.StartButton.Location = new System.Drawing.Point(448, 245);
            this.StartButton.Name = "StartButton";
            this.StartButton.Size = new System.Drawing.Size(91, 23);
            this.StartButton.TabIndex = 19;
            this.StartButton.Text = "Start Logging";
            this.StartButton.UseVisualStyleBackColor = true;
            this.StartButton.Click += new System.EventHandler(this.StartButton_Click);
            // 
            // StopButton
            // 
            this.StopButton.Location = new System.Drawing.Point(309, 245);
            this.StopButton.Name = "StopButton";
            this.StopButton.Size = new System.Drawing.Size(91, 23);
            this.StopButton.TabIndex = 18;
            this.StopButton.Text = "Stop Logging";
            this.StopButton.UseVisualStyleBackColor = true;
            this.StopButton.Click += new System.EventHandler(this.StopButton_Click);
            // 
            // ChannelTreeView
            // 
            this.ChannelTreeView.CheckBoxes = true;
            this.ChannelTreeView.Location = new System.Drawing.Point(309, 43);
            this.ChannelTreeView.Name = "ChannelTreeView";
            this.ChannelTreeView.Size = new System.Drawing.Size(230, 175);
            this.ChannelTreeView.TabIndex = 17;
            this.ChannelTreeView.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.TreeView_AfterCheck);
            // 
            // SwitchActiveState
            // 
            this.SwitchActiveState.FormattingEnabled = true;
            this.SwitchActiveState.Location = new System.Drawing.Point(118, 197);
            this.SwitchActiveState.Name = "SwitchActiveState";
            this.SwitchActiveState.Size = new System.Drawing.Size(121, 21);
            this.SwitchActiveState.TabIndex = 16;
            // 
            // quickSelectChannels
            // 
            this.quickSelectChannels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.quickSelectChannels.FormattingEnabled = true;
            this.quickSelectChannels.Location = new System.Drawing.Point(394, 16);
            this.quickSelectChannels.Name = "quickSelectChannels";
            this.quickSelectChannels.Size = new System.Drawing.Size(147, 21);
            this.quickSelectChannels.TabIndex = 15;
            this.quickSelectChannels.SelectionChangeCommitted += new System.EventHandler(this.quickSelectChannels_SelectionChangeCommitted);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(306, 19);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(71, 13);
            this.label10.TabIndex = 14;
            this.label10.Text = "Quick Select:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(63, 19);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(104, 13);
            this.label9.TabIndex = 13;
            this.label9.Text = "Real-Time Status";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(63, 122);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(114, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Config. Parameters";
            // 
            // FrequencyInput
            // 
            this.FrequencyInput.Location = new System.Drawing.Point(120, 161);
            this.FrequencyInput.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.FrequencyInput.Name = "FrequencyInput";
            this.FrequencyInput.Size = new System.Drawing.Size(120, 20);
            this.FrequencyInput.TabIndex = 10;
            // 
            // SetButton
            // 
            this.SetButton.Location = new System.Drawing.Point(165, 245);
            this.SetButton.Name = "SetButton";
            this.SetButton.Size = new System.Drawing.Size(75, 23);
            this.SetButton.TabIndex = 9;
            this.SetButton.Text = "Set Cfg.";
            this.SetButton.UseVisualStyleBackColor = true;
            this.SetButton.Click += new System.EventHandler(this.SetButton_Click);
            // 
            // GetButton
            // 
            this.GetButton.Location = new System.Drawing.Point(28, 245);
            this.GetButton.Name = "GetButton";
            this.GetButton.Size = new System.Drawing.Size(75, 23);
            this.GetButton.TabIndex = 8;
            this.GetButton.Text = "Get Cfg.";
            this.GetButton.UseVisualStyleBackColor = true;
            this.GetButton.Click += new System.EventHandler(this.GetButton_Click);
            // 
            // TimeLeft
            // 
            this.TimeLeft.AutoSize = true;
            this.TimeLeft.Location = new System.Drawing.Point(117, 65);
            this.TimeLeft.Name = "TimeLeft";
            this.TimeLeft.Size = new System.Drawing.Size(28, 13);
            this.TimeLeft.TabIndex = 5;
            this.TimeLeft.Text = "0:00";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(53, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(54, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Time Left:";
            // 
            // Status
            // 
            this.Status.AutoSize = true;
            this.Status.Location = new System.Drawing.Point(117, 43);
            this.Status.Name = "Status";
            this.Status.Size = new System.Drawing.Size(41, 13);
            this.Status.TabIndex = 3;
            this.Status.Text = "Not Init";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(63, 43);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Status:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 200);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Switch Active State:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(30, 163);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Frequency (Hz):";
            // 
            // Manage
            // 
            this.Manage.Controls.Add(this.FormatButton);
            this.Manage.Controls.Add(this.Status2);
            this.Manage.Controls.Add(this.label6);
            this.Manage.Controls.Add(this.DownloadButton);
            this.Manage.Controls.Add(this.DownloadProgressText);
            this.Manage.Controls.Add(this.EraseButton);
            this.Manage.Controls.Add(this.ProgressBar);
            this.Manage.Controls.Add(this.DonwloadButton);
            this.Manage.Controls.Add(this.LogList);
            this.Manage.Location = new System.Drawing.Point(4, 22);
            this.Manage.Name = "Manage";
            this.Manage.Padding = new System.Windows.Forms.Padding(3);
            this.Manage.Size = new System.Drawing.Size(547, 278);
            this.Manage.TabIndex = 1;
            this.Manage.Text = "Manage Logs";
            this.Manage.UseVisualStyleBackColor = true;
            // 
            // Status2
            // 
            this.Status2.AutoSize = true;
            this.Status2.Location = new System.Drawing.Point(335, 30);
            this.Status2.Name = "Status2";
            this.Status2.Size = new System.Drawing.Size(41, 13);
            this.Status2.TabIndex = 7;
            this.Status2.Text = "Not Init";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(281, 30);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Status:";
            // 
            // DownloadButton
            // 
            this.DownloadButton.Location = new System.Drawing.Point(158, 223);
            this.DownloadButton.Name = "DownloadButton";
            this.DownloadButton.Size = new System.Drawing.Size(90, 32);
            this.DownloadButton.TabIndex = 5;
            this.DownloadButton.Text = "Download";
            this.DownloadButton.UseVisualStyleBackColor = true;
            this.DownloadButton.Click += new System.EventHandler(this.DownloadButton_Click);
            // 
            // DownloadProgressText
            // 
            this.DownloadProgressText.Location = new System.Drawing.Point(284, 62);
            this.DownloadProgressText.Multiline = true;
            this.DownloadProgressText.Name = "DownloadProgressText";
            this.DownloadProgressText.Size = new System.Drawing.Size(255, 141);
            this.DownloadProgressText.TabIndex = 4;
            // 
            // EraseButton
            // 
            this.EraseButton.Location = new System.Drawing.Point(8, 223);
            this.EraseButton.Name = "EraseButton";
            this.EraseButton.Size = new System.Drawing.Size(90, 32);
            this.EraseButton.TabIndex = 3;
            this.EraseButton.Text = "Erase";
            this.EraseButton.UseVisualStyleBackColor = true;
            this.EraseButton.Click += new System.EventHandler(this.EraseButton_Click);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(284, 223);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(255, 32);
            this.ProgressBar.TabIndex = 2;
            // 
            // DonwloadButton
            // 
            this.DonwloadButton.Location = new System.Drawing.Point(85, 535);
            this.DonwloadButton.Name = "DonwloadButton";
            this.DonwloadButton.Size = new System.Drawing.Size(75, 23);
            this.DonwloadButton.TabIndex = 1;
            this.DonwloadButton.Text = "Download";
            this.DonwloadButton.UseVisualStyleBackColor = true;
            this.DonwloadButton.MouseHover += new System.EventHandler(this.DonwloadButton_MouseHover);
            // 
            // LogList
            // 
            this.LogList.FormattingEnabled = true;
            this.LogList.Location = new System.Drawing.Point(7, 30);
            this.LogList.Name = "LogList";
            this.LogList.Size = new System.Drawing.Size(247, 173);
            this.LogList.TabIndex = 0;
            this.LogList.SelectedIndexChanged += new System.EventHandler(this.LogList_SelectedIndexChanged);
            // 
            // FormatButton
            // 
            this.FormatButton.Location = new System.Drawing.Point(438, 20);
            this.FormatButton.Name = "FormatButton";
            this.FormatButton.Size = new System.Drawing.Size(101, 32);
            this.FormatButton.TabIndex = 8;
            this.FormatButton.Text = "Format Memory";
            this.FormatButton.UseVisualStyleBackColor = true;
            this.FormatButton.Click += new System.EventHandler(this.FormatButton_Click);
            // 
            // OnBoardDataLoggingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(555, 304);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DataloggingView";
            this.Text = "Onboard Logging";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataloggingView_FormClosing);
            this.TabControl.ResumeLayout(false);
            this.Configure.ResumeLayout(false);
            this.Configure.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FrequencyInput)).EndInit();
            this.Manage.ResumeLayout(false);
            this.Manage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage Configure;
        private System.Windows.Forms.TabPage Manage;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button SetButton;
        private System.Windows.Forms.Button GetButton;
        private System.Windows.Forms.Label TimeLeft;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label Status;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown FrequencyInput;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button DonwloadButton;
        private System.Windows.Forms.ListBox LogList;
        private System.Windows.Forms.ComboBox quickSelectChannels;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox SwitchActiveState;
        private System.Windows.Forms.TreeView ChannelTreeView;
        private System.Windows.Forms.TextBox DownloadProgressText;
        private System.Windows.Forms.Button EraseButton;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Button DownloadButton;
        private System.Windows.Forms.Button StartButton;
        private System.Windows.Forms.Button StopButton;
        private System.Windows.Forms.Label Status2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button FormatButton;
    }
}
