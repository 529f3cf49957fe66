namespace FENLAVIK.UI.Forms.Logging.Pc
{
    partial class LoggingConfigForm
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
            this.channelsList = new System.Windows.Forms.CheckedListBox();
            this.folderPath = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.BrowseForFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.ConfirmButton = new System.Windows.Forms.Button();
            this.LoggingCancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.logFrequency = new System.Windows.Forms.NumericUpDown();
            this.selectAll = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.delimitersCB = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.logFrequency)).BeginInit();
            this.SuspendLayout();
            // 
            // channelsList
            // 
            this.channelsList.CheckOnClick = true;
            this.channelsList.FormattingEnabled = true;
            this.channelsList.Location = new System.Drawing.Point(12, 42);
            this.channelsList.Name = "channelsList";
            this.channelsList.Size = new System.Drawing.Size(302, 229);
            this.channelsList.TabIndex = 0;
            this.channelsList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.channelsList_ItemCheck);
            // 
            // folderPath
            // 
            this.folderPath.Location = new System.Drawing.Point(68, 347);
            this.folderPath.Name = "folderPath";
            this.folderPath.ReadOnly = true;
            this.folderPath.Size = new System.Drawing.Size(207, 20);
            this.folderPath.TabIndex = 1;
            // 
            // browseButton
            // 
            this.browseButton.Location = new System.Drawing.Point(281, 344);
            this.browseButton.Name = "browseButton";
            this.browseButton.Size = new System.Drawing.Size(33, 23);
            this.browseButton.TabIndex = 2;
            this.browseButton.Text = "...";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ConfirmButton
            // 
            this.ConfirmButton.Location = new System.Drawing.Point(200, 385);
            this.ConfirmButton.Name = "ConfirmButton";
            this.ConfirmButton.Size = new System.Drawing.Size(75, 23);
            this.ConfirmButton.TabIndex = 3;
            this.ConfirmButton.Text = "OK";
            this.ConfirmButton.UseVisualStyleBackColor = true;
            this.ConfirmButton.Click += new System.EventHandler(this.ConfirmButton_Click);
            // 
            // LoggingCancelButton
            // 
            this.LoggingCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.LoggingCancelButton.Location = new System.Drawing.Point(68, 385);
            this.LoggingCancelButton.Name = "LoggingCancelButton";
            this.LoggingCancelButton.Size = new System.Drawing.Size(75, 23);
            this.LoggingCancelButton.TabIndex = 4;
            this.LoggingCancelButton.Text = "Cancel";
            this.LoggingCancelButton.UseVisualStyleBackColor = true;
            this.LoggingCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 350);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Log folder:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 323);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Freq (Hz):";
            // 
            // logFrequency
            // 
            this.logFrequency.Location = new System.Drawing.Point(68, 321);
            this.logFrequency.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.logFrequency.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
            this.logFrequency.Name = "logFrequency";
            this.logFrequency.Size = new System.Drawing.Size(246, 20);
            this.logFrequency.TabIndex = 8;
            this.logFrequency.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // selectAll
            // 
            this.selectAll.Location = new System.Drawing.Point(12, 13);
            this.selectAll.Name = "selectAll";
            this.selectAll.Size = new System.Drawing.Size(107, 23);
            this.selectAll.TabIndex = 9;
            this.selectAll.Text = "Select/Deselect All";
            this.selectAll.UseVisualStyleBackColor = true;
            this.selectAll.Click += new System.EventHandler(this.selectAll_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 299);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Delimiter:";
            // 
            // delimitersCB
            // 
            this.delimitersCB.Cursor = System.Windows.Forms.Cursors.Default;
            this.delimitersCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.delimitersCB.FormattingEnabled = true;
            this.delimitersCB.Location = new System.Drawing.Point(68, 296);
            this.delimitersCB.Name = "delimitersCB";
            this.delimitersCB.Size = new System.Drawing.Size(246, 21);
            this.delimitersCB.TabIndex = 11;
            // 
            // LoggingConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.LoggingCancelButton;
            this.ClientSize = new System.Drawing.Size(326, 420);
            this.Controls.Add(this.delimitersCB);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.selectAll);
            this.Controls.Add(this.logFrequency);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.LoggingCancelButton);
            this.Controls.Add(this.ConfirmButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.folderPath);
            this.Controls.Add(this.channelsList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "LoggingConfigForm";
            this.ShowIcon = false;
            this.Text = "Configure Logging";
            ((System.ComponentModel.ISupportInitialize)(this.logFrequency)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckedListBox channelsList;
        private System.Windows.Forms.TextBox folderPath;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.FolderBrowserDialog BrowseForFolder;
        private System.Windows.Forms.Button ConfirmButton;
        private System.Windows.Forms.Button LoggingCancelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown logFrequency;
        private System.Windows.Forms.Button selectAll;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox delimitersCB;
    }
}
