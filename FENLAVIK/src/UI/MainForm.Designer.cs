namespace FENLAVIK.UI
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tabMenuStrip = new System.Windows.Forms.MenuStrip();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.meStatusStrip = new FENLAVIK.UI.Component.Main.StatusStrip.MEStatusStrip();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.dataTree = new FENLAVIK.UI.Component.TreeView.DataModelTreeViewControl();
            this.mainPanel = new FENLAVIK.NoScrollToComponentPanel();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.liveDashPanel = new FENLAVIK.UI.Component.Main.LiveDash.LiveDashPanel();
            this.playbackControl = new FENLAVIK.UI.Component.Main.PlaybackStrip.PlaybackControl();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMenuStrip
            // 
            this.tabMenuStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.tabMenuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.tabMenuStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.tabMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.tabMenuStrip.Name = "tabMenuStrip";
            this.tabMenuStrip.Size = new System.Drawing.Size(2568, 4);
            this.tabMenuStrip.TabIndex = 0;
            this.tabMenuStrip.Text = "viewController1";
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.meStatusStrip);
            this.toolStripContainer.BottomToolStripPanel.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.toolStripContainer.ContentPanel.Controls.Add(this.progressBar);
            this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainer);
            this.toolStripContainer.ContentPanel.Controls.Add(this.bottomPanel);
            this.toolStripContainer.ContentPanel.Margin = new System.Windows.Forms.Padding(6);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(2568, 1352);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Margin = new System.Windows.Forms.Padding(0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(2568, 1404);
            this.toolStripContainer.TabIndex = 11;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.tabMenuStrip);
            // 
            // meStatusStrip
            // 
            this.meStatusStrip.AutoSize = false;
            this.meStatusStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.meStatusStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.meStatusStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.meStatusStrip.Location = new System.Drawing.Point(0, 0);
            this.meStatusStrip.Name = "meStatusStrip";
            this.meStatusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.meStatusStrip.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.meStatusStrip.Size = new System.Drawing.Size(2568, 48);
            this.meStatusStrip.SizingGrip = false;
            this.meStatusStrip.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(648, 292);
            this.progressBar.Margin = new System.Windows.Forms.Padding(6);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(400, 192);
            this.progressBar.TabIndex = 0;
            this.progressBar.Visible = false;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(6);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.dataTree);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.mainPanel);
            this.splitContainer.Size = new System.Drawing.Size(2568, 1186);
            this.splitContainer.SplitterDistance = 220;
            this.splitContainer.SplitterWidth = 8;
            this.splitContainer.TabIndex = 10;
            // 
            // dataTree
            // 
            this.dataTree.CheckBoxes = false;
            this.dataTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataTree.Location = new System.Drawing.Point(0, 0);
            this.dataTree.Margin = new System.Windows.Forms.Padding(12);
            this.dataTree.Name = "dataTree";
            this.dataTree.SearchTextVisible = true;
            this.dataTree.Size = new System.Drawing.Size(220, 1186);
            this.dataTree.TabIndex = 0;
            // 
            // mainPanel
            // 
            this.mainPanel.AutoScroll = true;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Margin = new System.Windows.Forms.Padding(6);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(2340, 1186);
            this.mainPanel.TabIndex = 9;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.liveDashPanel);
            this.bottomPanel.Controls.Add(this.playbackControl);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 1186);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(2568, 166);
            this.bottomPanel.TabIndex = 12;
            // 
            // liveDashPanel
            // 
            this.liveDashPanel.BackColor = System.Drawing.Color.FromArgb(20, 23, 27);
            this.liveDashPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.liveDashPanel.ForeColor = System.Drawing.Color.FromArgb(239, 244, 248);
            this.liveDashPanel.Location = new System.Drawing.Point(0, 0);
            this.liveDashPanel.Name = "liveDashPanel";
            this.liveDashPanel.Size = new System.Drawing.Size(2568, 118);
            this.liveDashPanel.TabIndex = 0;
            // 
            // playbackControl
            // 
            this.playbackControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.playbackControl.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.playbackControl.Location = new System.Drawing.Point(0, 118);
            this.playbackControl.Name = "playbackControl";
            this.playbackControl.Size = new System.Drawing.Size(2568, 48);
            this.playbackControl.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.ClientSize = new System.Drawing.Size(2568, 1404);
            this.Controls.Add(this.toolStripContainer);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.tabMenuStrip;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximumSize = new System.Drawing.Size(5974, 4742);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private FENLAVIK.UI.Component.Main.StatusStrip.MEStatusStrip meStatusStrip;
        private System.Windows.Forms.ProgressBar progressBar;
        private NoScrollToComponentPanel mainPanel;
        private System.Windows.Forms.SplitContainer splitContainer;
        private FENLAVIK.UI.Component.TreeView.DataModelTreeViewControl dataTree;
        private System.Windows.Forms.MenuStrip tabMenuStrip;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private FENLAVIK.UI.Component.Main.LiveDash.LiveDashPanel liveDashPanel;
        private FENLAVIK.UI.Component.Main.PlaybackStrip.PlaybackControl playbackControl;
        private System.Windows.Forms.Panel bottomPanel;
    }
}
