/*
 * Shows the logger's channels as checkboxes with folder, frequency and delimiter choices. Folder
 * and delimiter changes go straight to the DataLogger singleton. Channel checks and frequency are
 * passed on only when OK is pressed, through LoggingController.FinishedConfiguringLogging. OK and
 * Cancel both dispose the form.
 */
namespace FENLAVIK.UI.Forms.Logging
{
	using FENLAVIK.Lib;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
    using static FENLAVIK.Lib.DataLogger;

    public class LoggingConfig : global::System.Windows.Forms.Form
	{
        private List<LogChannel> availableChannels = new List<LogChannel>();
        /// <summary>
        /// Decides what the next select-all click does; it starts false, so the first click checks
        /// every item whatever is already checked.
        /// </summary>
        private bool allChecked = false;
		private IContainer components;
		private CheckedListBox channelsList;
		private TextBox folderPath;
		private Button button1;
		private FolderBrowserDialog BrowseForFolder;
		private Button ConfirmButton;
		private Button LoggingCancelButton;
		private Label label1;
		private Label label2;
		private NumericUpDown logFrequency;
		private Button selectAll;
		private Label label3;
		private ComboBox delimitersCB;

		public LoggingConfig(FENLAVIK.Lib.DataLogger logger)
		{
			InitializeComponent();

			availableChannels = logger.GetLoggingChannels();
			foreach (var channel in availableChannels)
			{
				// Items are added in the same order as availableChannels, so list index i matches
				// availableChannels[i], which ConfirmButton_Click relies on.
				channelsList.Items.Add(channel.dataLink.Name + "(" + channel.dataLink.Id + ")", channel.isChecked);
			}

			if (logger.DestFolderPath != null)
			{
				folderPath.Text = logger.DestFolderPath;
			}

			// The value must lie within the 5–25 range set in InitializeComponent, or
			// NumericUpDown throws.
			logFrequency.Value = logger.Frequency;
			delimitersCB.DataSource = Enum.GetValues(typeof(FENLAVIK.Lib.DataLogger.Delimiters));
			delimitersCB.SelectedItem = DataLogger.GetInstance().Delimiter;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (BrowseForFolder.ShowDialog() == DialogResult.OK)
			{
				folderPath.Text = BrowseForFolder.SelectedPath;
				// The folder is stored on the logger at once, so Cancel does not undo it.
				DataLogger.GetInstance().DestFolderPath = folderPath.Text;
			}
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			this.Dispose();
		}

		private void ConfirmButton_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < availableChannels.Count; i++)
			{
				if (channelsList.GetItemChecked(i) == true)
				{
					availableChannels[i].isChecked = true;
				}
				else
				{
					availableChannels[i].isChecked = false;
				}
			}
			// Banker's rounding turns the decimal into an int, for example 12.5 becomes 12.
			LoggingController.GetInstance().FinishedConfiguringLogging(availableChannels, folderPath.Text, (int)Math.Round(logFrequency.Value, MidpointRounding.ToEven));
			this.Dispose();
		}

		private void selectAll_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < channelsList.Items.Count; i++)
			{
				channelsList.SetItemChecked(i, !allChecked);
			}
			allChecked = !allChecked;

		}

		private void delimitersCB_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The cast works because DataSource holds the Delimiters enum values themselves.
			DataLogger.GetInstance().Delimiter = (Delimiters)delimitersCB.SelectedItem ;
		}

		// dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			channelsList = new CheckedListBox();
			folderPath = new TextBox();
			button1 = new Button();
			BrowseForFolder = new FolderBrowserDialog();
			ConfirmButton = new Button();
			LoggingCancelButton = new Button();
			label1 = new Label();
			label2 = new Label();
			logFrequency = new NumericUpDown();
			selectAll = new Button();
            label3 = new Label();
            delimitersCB = new ComboBox();
			((ISupportInitialize)logFrequency).BeginInit();
            SuspendLayout();
			
            // 
            // channelsList
            // 
            channelsList.CheckOnClick = true;
            channelsList.FormattingEnabled = true;
            channelsList.Location = new System.Drawing.Point(12, 42);
            channelsList.Name = "channelsList";
            channelsList.Size = new System.Drawing.Size(302, 229);
            channelsList.TabIndex = 0;
			
            // 
            // folderPath
            // 
            folderPath.Location = new System.Drawing.Point(68, 347);
            folderPath.Name = "folderPath";
            folderPath.ReadOnly = true;
            folderPath.RightToLeft = RightToLeft.Yes;
            folderPath.Size = new System.Drawing.Size(207, 20);
            folderPath.TabIndex = 1;

            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(281, 344);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(33, 23);
            button1.TabIndex = 2;
            button1.Text = "...";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);

            // 
            // ConfirmButton
            // 
            ConfirmButton.Location = new System.Drawing.Point(200, 385);
            ConfirmButton.Name = "ConfirmButton";
            ConfirmButton.Size = new System.Drawing.Size(75, 23);
            ConfirmButton.TabIndex = 3;
            ConfirmButton.Text = "OK";
            ConfirmButton.UseVisualStyleBackColor = true;
            ConfirmButton.Click += ConfirmButton_Click;

            // 
            // LoggingCancelButton
            // 
            LoggingCancelButton.Location = new System.Drawing.Point(68, 385);
            LoggingCancelButton.Name = "LoggingCancelButton";
            LoggingCancelButton.Size = new System.Drawing.Size(75, 23);
            LoggingCancelButton.TabIndex = 4;
            LoggingCancelButton.Text = "Cancel";
            LoggingCancelButton.UseVisualStyleBackColor = true;
            LoggingCancelButton.Click += CancelButton_Click;

            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(4, 350);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(57, 13);
            label1.TabIndex = 5;
            label1.Text = "Log folder:";
			
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(8, 323);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(53, 13);
            label2.TabIndex = 6;
            label2.Text = "Freq (Hz):";

			// 
			// logFrequency
			// 
			logFrequency.Location = new System.Drawing.Point(68, 321);
            logFrequency.Maximum = 25;
            logFrequency.Minimum = 5;
			logFrequency.Name = "logFrequency";
			logFrequency.Size = new System.Drawing.Size(246, 20);
			logFrequency.TabIndex = 8;
			logFrequency.Value = 10;

            // 
            // selectAll
            // 
            selectAll.Location = new System.Drawing.Point(12, 13);
            selectAll.Name = "selectAll";
            selectAll.Size = new System.Drawing.Size(107, 23);
            selectAll.TabIndex = 9;
            selectAll.Text = "Select/Deselect All";
            selectAll.UseVisualStyleBackColor = true;
            selectAll.Click += new EventHandler(selectAll_Click);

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
            this.delimitersCB.SelectionChangeCommitted += new EventHandler(delimitersCB_SelectionChangeCommitted);

            // 
            // LoggingConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 420);
            this.Controls.Add(this.delimitersCB);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.selectAll);
            this.Controls.Add(logFrequency);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(LoggingCancelButton);
			this.Controls.Add(ConfirmButton);
			this.Controls.Add(button1);
			this.Controls.Add(folderPath);
			this.Controls.Add(channelsList);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "LoggingConfig";
            this.ShowIcon = false;
            this.Text = "Configure Logging";
			((ISupportInitialize)logFrequency).EndInit();
            this.ResumeLayout(false);
			this.PerformLayout();
		}
	}


}
