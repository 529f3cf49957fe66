namespace FENLAVIK.UI.Forms.Logging.OnBoard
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.TabControl = new System.Windows.Forms.TabControl();
            this.Configure = new System.Windows.Forms.TabPage();
            this.closeButton1 = new System.Windows.Forms.Button();
            this.configureFeedbackLabel = new System.Windows.Forms.Label();
            this.frequencies = new System.Windows.Forms.ComboBox();
            this.CurrNumEntriesLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.NumSelChansLabel = new System.Windows.Forms.Label();
            this.NumChannelsTextLabel = new System.Windows.Forms.Label();
            this.toggleLoggingButton = new System.Windows.Forms.Button();
            this.switchActiveState = new System.Windows.Forms.ComboBox();
            this.selectionOptions = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.Manage = new System.Windows.Forms.TabPage();
            this.formatButton = new System.Windows.Forms.Button();
            this.closeButton2 = new System.Windows.Forms.Button();
            this.logCountLabel = new System.Windows.Forms.Label();
            this.logCountTextLabel = new System.Windows.Forms.Label();
            this.downloadStatusLabel = new System.Windows.Forms.Label();
            this.logsFeedBackLabel = new System.Windows.Forms.Label();
            this.Status2 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.downloadButton = new System.Windows.Forms.Button();
            this.eraseButton = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.DonwloadButton = new System.Windows.Forms.Button();
            this.logList = new System.Windows.Forms.ListBox();
            this.selectedChannelsTreeView = new FENLAVIK.UI.Forms.Common.CustomTreeView();
            this.TabControl.SuspendLayout();
            this.Configure.SuspendLayout();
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
            this.TabControl.Size = new System.Drawing.Size(587, 336);
            this.TabControl.TabIndex = 0;
            this.TabControl.SelectedIndexChanged += new System.EventHandler(this.TabControl_IndexChanged);
            // 
            // Configure
            // 
            this.Configure.Controls.Add(this.closeButton1);
            this.Configure.Controls.Add(this.configureFeedbackLabel);
            this.Configure.Controls.Add(this.frequencies);
            this.Configure.Controls.Add(this.CurrNumEntriesLabel);
            this.Configure.Controls.Add(this.label5);
            this.Configure.Controls.Add(this.NumSelChansLabel);
            this.Configure.Controls.Add(this.NumChannelsTextLabel);
            this.Configure.Controls.Add(this.toggleLoggingButton);
            this.Configure.Controls.Add(this.selectedChannelsTreeView);
            this.Configure.Controls.Add(this.switchActiveState);
            this.Configure.Controls.Add(this.selectionOptions);
            this.Configure.Controls.Add(this.label10);
            this.Configure.Controls.Add(this.label8);
            this.Configure.Controls.Add(this.statusLabel);
            this.Configure.Controls.Add(this.label3);
            this.Configure.Controls.Add(this.label2);
            this.Configure.Controls.Add(this.label1);
            this.Configure.Location = new System.Drawing.Point(4, 22);
            this.Configure.Name = "Configure";
            this.Configure.Padding = new System.Windows.Forms.Padding(3);
            this.Configure.Size = new System.Drawing.Size(579, 310);
            this.Configure.TabIndex = 0;
            this.Configure.Text = "Configure";
            this.Configure.UseVisualStyleBackColor = true;
            // 
            // closeButton1
            // 
            this.closeButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton1.Location = new System.Drawing.Point(448, 284);
            this.closeButton1.Name = "closeButton1";
            this.closeButton1.Size = new System.Drawing.Size(91, 23);
            this.closeButton1.TabIndex = 26;
            this.closeButton1.Text = "Close";
            this.closeButton1.UseVisualStyleBackColor = true;
            this.closeButton1.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // configureFeedbackLabel
            // 
            this.configureFeedbackLabel.ForeColor = System.Drawing.Color.Red;
            this.configureFeedbackLabel.Location = new System.Drawing.Point(3, 250);
            this.configureFeedbackLabel.Name = "configureFeedbackLabel";
            this.configureFeedbackLabel.Size = new System.Drawing.Size(439, 60);
            this.configureFeedbackLabel.TabIndex = 25;
            // 
            // frequencies
            // 
            this.frequencies.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.frequencies.FormattingEnabled = true;
            this.frequencies.Location = new System.Drawing.Point(119, 134);
            this.frequencies.Name = "frequencies";
            this.frequencies.Size = new System.Drawing.Size(121, 21);
            this.frequencies.TabIndex = 24;
            // 
            // CurrNumEntriesLabel
            // 
            this.CurrNumEntriesLabel.AutoSize = true;
            this.CurrNumEntriesLabel.Location = new System.Drawing.Point(116, 65);
            this.CurrNumEntriesLabel.Name = "CurrNumEntriesLabel";
            this.CurrNumEntriesLabel.Size = new System.Drawing.Size(13, 13);
            this.CurrNumEntriesLabel.TabIndex = 23;
            this.CurrNumEntriesLabel.Text = "0";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 22;
            this.label5.Text = "Entries in curr. log:";
            // 
            // NumSelChansLabel
            // 
            this.NumSelChansLabel.AutoSize = true;
            this.NumSelChansLabel.Location = new System.Drawing.Point(417, 43);
            this.NumSelChansLabel.Name = "NumSelChansLabel";
            this.NumSelChansLabel.Size = new System.Drawing.Size(13, 13);
            this.NumSelChansLabel.TabIndex = 21;
            this.NumSelChansLabel.Text = "0";
            // 
            // NumChannelsTextLabel
            // 
            this.NumChannelsTextLabel.AutoSize = true;
            this.NumChannelsTextLabel.Location = new System.Drawing.Point(306, 43);
            this.NumChannelsTextLabel.Name = "NumChannelsTextLabel";
            this.NumChannelsTextLabel.Size = new System.Drawing.Size(105, 13);
            this.NumChannelsTextLabel.TabIndex = 20;
            this.NumChannelsTextLabel.Text = "Number of channels:";
            // 
            // toggleLoggingButton
            // 
            this.toggleLoggingButton.Location = new System.Drawing.Point(448, 258);
            this.toggleLoggingButton.Name = "toggleLoggingButton";
            this.toggleLoggingButton.Size = new System.Drawing.Size(91, 23);
            this.toggleLoggingButton.TabIndex = 19;
            this.toggleLoggingButton.Text = "Start Logging";
            this.toggleLoggingButton.UseVisualStyleBackColor = true;
            this.toggleLoggingButton.Click += new System.EventHandler(this.ToggleLoggingButton_Click);
            // 
            // switchActiveState
            // 
            this.switchActiveState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.switchActiveState.FormattingEnabled = true;
            this.switchActiveState.Location = new System.Drawing.Point(119, 171);
            this.switchActiveState.Name = "switchActiveState";
            this.switchActiveState.Size = new System.Drawing.Size(121, 21);
            this.switchActiveState.TabIndex = 16;
            // 
            // selectionOptions
            // 
            this.selectionOptions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.selectionOptions.FormattingEnabled = true;
            this.selectionOptions.Location = new System.Drawing.Point(394, 16);
            this.selectionOptions.Name = "selectionOptions";
            this.selectionOptions.Size = new System.Drawing.Size(147, 21);
            this.selectionOptions.TabIndex = 15;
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
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(64, 96);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(114, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Config. Parameters";
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new System.Drawing.Point(116, 24);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(148, 32);
            this.statusLabel.TabIndex = 3;
            this.statusLabel.Text = "Not Init";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(64, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(40, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Status:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 174);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(103, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Switch Active State:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(31, 137);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(82, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Frequency (Hz):";
            // 
            // Manage
            // 
            this.Manage.Controls.Add(this.formatButton);
            this.Manage.Controls.Add(this.closeButton2);
            this.Manage.Controls.Add(this.logCountLabel);
            this.Manage.Controls.Add(this.logCountTextLabel);
            this.Manage.Controls.Add(this.downloadStatusLabel);
            this.Manage.Controls.Add(this.logsFeedBackLabel);
            this.Manage.Controls.Add(this.Status2);
            this.Manage.Controls.Add(this.label6);
            this.Manage.Controls.Add(this.downloadButton);
            this.Manage.Controls.Add(this.eraseButton);
            this.Manage.Controls.Add(this.progressBar);
            this.Manage.Controls.Add(this.DonwloadButton);
            this.Manage.Controls.Add(this.logList);
            this.Manage.Location = new System.Drawing.Point(4, 22);
            this.Manage.Name = "Manage";
            this.Manage.Padding = new System.Windows.Forms.Padding(3);
            this.Manage.Size = new System.Drawing.Size(579, 310);
            this.Manage.TabIndex = 1;
            this.Manage.Text = "Manage Logs";
            this.Manage.UseVisualStyleBackColor = true;
            // 
            // formatButton
            // 
            this.formatButton.Location = new System.Drawing.Point(383, 95);
            this.formatButton.Name = "formatButton";
            this.formatButton.Size = new System.Drawing.Size(188, 32);
            this.formatButton.TabIndex = 31;
            this.formatButton.Text = "Format";
            this.formatButton.UseVisualStyleBackColor = true;
            this.formatButton.Click += new System.EventHandler(this.FormatButton_Click);
            // 
            // closeButton2
            // 
            this.closeButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton2.Location = new System.Drawing.Point(480, 284);
            this.closeButton2.Name = "closeButton2";
            this.closeButton2.Size = new System.Drawing.Size(91, 23);
            this.closeButton2.TabIndex = 30;
            this.closeButton2.Text = "Close";
            this.closeButton2.UseVisualStyleBackColor = true;
            this.closeButton2.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // logCountLabel
            // 
            this.logCountLabel.AutoSize = true;
            this.logCountLabel.Location = new System.Drawing.Point(434, 62);
            this.logCountLabel.Name = "logCountLabel";
            this.logCountLabel.Size = new System.Drawing.Size(13, 13);
            this.logCountLabel.TabIndex = 29;
            this.logCountLabel.Text = "0";
            // 
            // logCountTextLabel
            // 
            this.logCountTextLabel.AutoSize = true;
            this.logCountTextLabel.Location = new System.Drawing.Point(380, 62);
            this.logCountTextLabel.Name = "logCountTextLabel";
            this.logCountTextLabel.Size = new System.Drawing.Size(38, 13);
            this.logCountTextLabel.TabIndex = 28;
            this.logCountTextLabel.Text = "Count:";
            // 
            // downloadStatusLabel
            // 
            this.downloadStatusLabel.ForeColor = System.Drawing.Color.Green;
            this.downloadStatusLabel.Location = new System.Drawing.Point(284, 258);
            this.downloadStatusLabel.Name = "downloadStatusLabel";
            this.downloadStatusLabel.Size = new System.Drawing.Size(255, 23);
            this.downloadStatusLabel.TabIndex = 27;
            // 
            // logsFeedBackLabel
            // 
            this.logsFeedBackLabel.ForeColor = System.Drawing.Color.Red;
            this.logsFeedBackLabel.Location = new System.Drawing.Point(8, 223);
            this.logsFeedBackLabel.Name = "logsFeedBackLabel";
            this.logsFeedBackLabel.Size = new System.Drawing.Size(270, 82);
            this.logsFeedBackLabel.TabIndex = 26;
            // 
            // Status2
            // 
            this.Status2.Location = new System.Drawing.Point(434, 30);
            this.Status2.Name = "Status2";
            this.Status2.Size = new System.Drawing.Size(137, 32);
            this.Status2.TabIndex = 7;
            this.Status2.Text = "Not Init";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(380, 30);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(40, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Status:";
            // 
            // downloadButton
            // 
            this.downloadButton.Location = new System.Drawing.Point(383, 171);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(188, 32);
            this.downloadButton.TabIndex = 5;
            this.downloadButton.Text = "Download";
            this.downloadButton.UseVisualStyleBackColor = true;
            this.downloadButton.Click += new System.EventHandler(this.DownloadButton_Click);
            // 
            // eraseButton
            // 
            this.eraseButton.Location = new System.Drawing.Point(383, 133);
            this.eraseButton.Name = "eraseButton";
            this.eraseButton.Size = new System.Drawing.Size(188, 32);
            this.eraseButton.TabIndex = 3;
            this.eraseButton.Text = "Erase";
            this.eraseButton.UseVisualStyleBackColor = true;
            this.eraseButton.Click += new System.EventHandler(this.EraseButton_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(284, 223);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(287, 32);
            this.progressBar.TabIndex = 2;
            // 
            // DonwloadButton
            // 
            this.DonwloadButton.Location = new System.Drawing.Point(85, 535);
            this.DonwloadButton.Name = "DonwloadButton";
            this.DonwloadButton.Size = new System.Drawing.Size(75, 23);
            this.DonwloadButton.TabIndex = 1;
            this.DonwloadButton.Text = "Download";
            this.DonwloadButton.UseVisualStyleBackColor = true;
            // 
            // logList
            // 
            this.logList.FormattingEnabled = true;
            this.logList.Location = new System.Drawing.Point(7, 30);
            this.logList.Name = "logList";
            this.logList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.logList.Size = new System.Drawing.Size(348, 173);
            this.logList.TabIndex = 0;
            this.logList.SelectedIndexChanged += new System.EventHandler(this.LogList_SelectedIndexChanged);
            // 
            // selectedChannelsTreeView
            // 
            this.selectedChannelsTreeView.CheckBoxes = true;
            this.selectedChannelsTreeView.Location = new System.Drawing.Point(309, 65);
            this.selectedChannelsTreeView.Name = "selectedChannelsTreeView";
            this.selectedChannelsTreeView.Size = new System.Drawing.Size(230, 182);
            this.selectedChannelsTreeView.TabIndex = 17;
            // 
            // OnBoardDataLoggingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(587, 336);
            this.Controls.Add(this.TabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OnBoardDataLoggingForm";
            this.Text = "Onboard Logging";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnBoardDataLoggingForm_KeyDown);
            this.TabControl.ResumeLayout(false);
            this.Configure.ResumeLayout(false);
            this.Configure.PerformLayout();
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
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button DonwloadButton;
        private System.Windows.Forms.ListBox logList;
        private System.Windows.Forms.ComboBox selectionOptions;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ComboBox switchActiveState;
        private FENLAVIK.UI.Forms.Common.CustomTreeView selectedChannelsTreeView;
        private System.Windows.Forms.Button eraseButton;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button downloadButton;
        private System.Windows.Forms.Button toggleLoggingButton;
        private System.Windows.Forms.Label Status2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label NumSelChansLabel;
        private System.Windows.Forms.Label NumChannelsTextLabel;
        private System.Windows.Forms.Label CurrNumEntriesLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox frequencies;
        private System.Windows.Forms.Label configureFeedbackLabel;
        private System.Windows.Forms.Label logsFeedBackLabel;
        private System.Windows.Forms.Label downloadStatusLabel;
        private System.Windows.Forms.Label logCountTextLabel;
        private System.Windows.Forms.Label logCountLabel;
        private System.Windows.Forms.Button closeButton1;
        private System.Windows.Forms.Button closeButton2;
        private System.Windows.Forms.Button formatButton;
    }
}
