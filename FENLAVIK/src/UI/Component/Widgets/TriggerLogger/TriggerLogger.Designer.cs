namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    partial class TriggerLogger
    {
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelParent;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelChannels;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelTop;
        private System.Windows.Forms.Button startStopButton;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelBottom;
        private FENLAVIK.UI.Component.ScrollBar.StyledHScrollBar hScrollBar1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.CheckBox crankCheckBox;
        private System.Windows.Forms.CheckBox camACheckBox;
        private System.Windows.Forms.CheckBox camBCheckBox;
        private System.Windows.Forms.CheckBox camCCheckBox;
        private System.Windows.Forms.CheckBox camDCheckBox;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanelParent = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelChannels = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelTop = new System.Windows.Forms.TableLayoutPanel();
            this.startStopButton = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.crankCheckBox = new System.Windows.Forms.CheckBox();
            this.camACheckBox = new System.Windows.Forms.CheckBox();
            this.camBCheckBox = new System.Windows.Forms.CheckBox();
            this.camCCheckBox = new System.Windows.Forms.CheckBox();
            this.camDCheckBox = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanelBottom = new System.Windows.Forms.TableLayoutPanel();
            this.hScrollBar1 = new FENLAVIK.UI.Component.ScrollBar.StyledHScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.markError)).BeginInit();
            this.mainContainer.SuspendLayout();
            this.tableLayoutPanelParent.SuspendLayout();
            this.tableLayoutPanelTop.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainContainer
            // 
            this.mainContainer.Controls.Add(this.tableLayoutPanelParent);
            this.mainContainer.Size = new System.Drawing.Size(517, 320);
            this.mainContainer.Controls.SetChildIndex(this.tableLayoutPanelParent, 0);
            this.mainContainer.Controls.SetChildIndex(this.widgetMenu, 0);
            // 
            // widgetMenu
            // 
            this.widgetMenu.Location = new System.Drawing.Point(411, 0);
            // 
            // bottomEdge
            // 
            this.bottomEdge.Location = new System.Drawing.Point(4, 324);
            this.bottomEdge.Size = new System.Drawing.Size(517, 4);
            // 
            // leftEdge
            // 
            this.leftEdge.Size = new System.Drawing.Size(4, 328);
            // 
            // rightEdge
            // 
            this.rightEdge.Location = new System.Drawing.Point(521, 0);
            this.rightEdge.Size = new System.Drawing.Size(4, 328);
            // 
            // topEdge
            // 
            this.topEdge.Size = new System.Drawing.Size(517, 4);
            // 
            // tableLayoutPanelParent
            // 
            this.tableLayoutPanelParent.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelParent.ColumnCount = 1;
            this.tableLayoutPanelParent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelParent.Controls.Add(this.tableLayoutPanelChannels, 0, 1);
            this.tableLayoutPanelParent.Controls.Add(this.tableLayoutPanelTop, 0, 0);
            this.tableLayoutPanelParent.Controls.Add(this.tableLayoutPanelBottom, 0, 2);
            this.tableLayoutPanelParent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelParent.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelParent.Name = "tableLayoutPanelParent";
            this.tableLayoutPanelParent.RowCount = 3;
            this.tableLayoutPanelParent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanelParent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelParent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanelParent.Size = new System.Drawing.Size(517, 320);
            this.tableLayoutPanelParent.TabIndex = 0;
            // 
            // tableLayoutPanelChannels
            // 
            this.tableLayoutPanelChannels.ColumnCount = 1;
            this.tableLayoutPanelChannels.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelChannels.Location = new System.Drawing.Point(0, 24);
            this.tableLayoutPanelChannels.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelChannels.Name = "tableLayoutPanelChannels";
            this.tableLayoutPanelChannels.RowCount = 2;
            this.tableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanelChannels.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelChannels.Size = new System.Drawing.Size(517, 280);
            this.tableLayoutPanelChannels.TabIndex = 0;
            // 
            // tableLayoutPanelTop
            // 
            this.tableLayoutPanelTop.ColumnCount = 3;
            this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelTop.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelTop.Controls.Add(this.startStopButton, 0, 0);
            this.tableLayoutPanelTop.Controls.Add(this.flowLayoutPanel1, 2, 0);
            this.tableLayoutPanelTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelTop.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelTop.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelTop.Name = "tableLayoutPanelTop";
            this.tableLayoutPanelTop.RowCount = 1;
            this.tableLayoutPanelTop.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelTop.Size = new System.Drawing.Size(517, 24);
            this.tableLayoutPanelTop.TabIndex = 2;
            // 
            // startStopButton
            // 
            this.startStopButton.BackColor = System.Drawing.Color.SeaGreen;
            this.startStopButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.startStopButton.FlatAppearance.BorderColor = System.Drawing.Color.Green;
            this.startStopButton.FlatAppearance.BorderSize = 2;
            this.startStopButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.SeaGreen;
            this.startStopButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.MediumSeaGreen;
            this.startStopButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startStopButton.ForeColor = System.Drawing.Color.White;
            this.startStopButton.Location = new System.Drawing.Point(0, 0);
            this.startStopButton.Margin = new System.Windows.Forms.Padding(0);
            this.startStopButton.Name = "startStopButton";
            this.startStopButton.Size = new System.Drawing.Size(80, 24);
            this.startStopButton.TabIndex = 0;
            this.startStopButton.Text = "Start";
            this.startStopButton.UseVisualStyleBackColor = false;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.crankCheckBox);
            this.flowLayoutPanel1.Controls.Add(this.camACheckBox);
            this.flowLayoutPanel1.Controls.Add(this.camBCheckBox);
            this.flowLayoutPanel1.Controls.Add(this.camCCheckBox);
            this.flowLayoutPanel1.Controls.Add(this.camDCheckBox);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(80, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(437, 24);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // crankCheckBox
            // 
            this.crankCheckBox.AutoCheck = false;
            this.crankCheckBox.AutoSize = true;
            this.crankCheckBox.ForeColor = System.Drawing.Color.White;
            this.crankCheckBox.Location = new System.Drawing.Point(3, 3);
            this.crankCheckBox.Name = "crankCheckBox";
            this.crankCheckBox.Size = new System.Drawing.Size(54, 17);
            this.crankCheckBox.TabIndex = 0;
            this.crankCheckBox.Text = "Crank";
            this.crankCheckBox.UseVisualStyleBackColor = true;
            this.crankCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // camACheckBox
            // 
            this.camACheckBox.AutoCheck = false;
            this.camACheckBox.AutoSize = true;
            this.camACheckBox.ForeColor = System.Drawing.Color.White;
            this.camACheckBox.Location = new System.Drawing.Point(63, 3);
            this.camACheckBox.Name = "camACheckBox";
            this.camACheckBox.Size = new System.Drawing.Size(54, 17);
            this.camACheckBox.TabIndex = 1;
            this.camACheckBox.Text = "CamA";
            this.camACheckBox.UseVisualStyleBackColor = true;
            this.camACheckBox.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // camBCheckBox
            // 
            this.camBCheckBox.AutoSize = true;
            this.camBCheckBox.ForeColor = System.Drawing.Color.White;
            this.camBCheckBox.Location = new System.Drawing.Point(123, 3);
            this.camBCheckBox.Name = "camBCheckBox";
            this.camBCheckBox.Size = new System.Drawing.Size(54, 17);
            this.camBCheckBox.TabIndex = 2;
            this.camBCheckBox.Text = "CamB";
            this.camBCheckBox.UseVisualStyleBackColor = true;
            this.camBCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // camCCheckBox
            // 
            this.camCCheckBox.AutoSize = true;
            this.camCCheckBox.ForeColor = System.Drawing.Color.White;
            this.camCCheckBox.Location = new System.Drawing.Point(183, 3);
            this.camCCheckBox.Name = "camCCheckBox";
            this.camCCheckBox.Size = new System.Drawing.Size(54, 17);
            this.camCCheckBox.TabIndex = 3;
            this.camCCheckBox.Text = "CamC";
            this.camCCheckBox.UseVisualStyleBackColor = true;
            this.camCCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // camDCheckBox
            // 
            this.camDCheckBox.AutoSize = true;
            this.camDCheckBox.ForeColor = System.Drawing.Color.White;
            this.camDCheckBox.Location = new System.Drawing.Point(243, 3);
            this.camDCheckBox.Name = "camDCheckBox";
            this.camDCheckBox.Size = new System.Drawing.Size(55, 17);
            this.camDCheckBox.TabIndex = 4;
            this.camDCheckBox.Text = "CamD";
            this.camDCheckBox.UseVisualStyleBackColor = true;
            this.camDCheckBox.CheckedChanged += new System.EventHandler(this.OnCheckBoxCheckedChanged);
            // 
            // tableLayoutPanelBottom
            // 
            this.tableLayoutPanelBottom.ColumnCount = 2;
            this.tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanelBottom.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelBottom.Controls.Add(this.hScrollBar1, 1, 0);
            this.tableLayoutPanelBottom.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelBottom.Location = new System.Drawing.Point(0, 304);
            this.tableLayoutPanelBottom.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelBottom.Name = "tableLayoutPanelBottom";
            this.tableLayoutPanelBottom.RowCount = 1;
            this.tableLayoutPanelBottom.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelBottom.Size = new System.Drawing.Size(517, 16);
            this.tableLayoutPanelBottom.TabIndex = 3;
            this.tableLayoutPanelBottom.Text = "CustomScrollBar Enabled";
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hScrollBar1.LargeChange = 10;
            this.hScrollBar1.Location = new System.Drawing.Point(80, 0);
            this.hScrollBar1.Margin = new System.Windows.Forms.Padding(0);
            this.hScrollBar1.Maximum = 100;
            this.hScrollBar1.Minimum = 0;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(437, 16);
            this.hScrollBar1.SmallChange = 1;
            this.hScrollBar1.TabIndex = 0;
            this.hScrollBar1.Value = 0;
            // 
            // TriggerLogger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TriggerLogger";
            this.Size = new System.Drawing.Size(525, 328);
            ((System.ComponentModel.ISupportInitialize)(this.markError)).EndInit();
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            this.tableLayoutPanelParent.ResumeLayout(false);
            this.tableLayoutPanelTop.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
