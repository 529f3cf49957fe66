namespace FENLAVIK.UI.Component.Main.PlaybackStrip
{
    partial class PlaybackControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.liveButton = new System.Windows.Forms.Button();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forward01SToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.forward1sToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backward01sToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backward1sToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.slider = new FENLAVIK.UI.Component.Main.PlaybackStrip.Slider();
            this.playPauseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // liveButton
            // 
            this.liveButton.AutoSize = true;
            this.liveButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.liveButton.ForeColor = System.Drawing.Color.Black;
            this.liveButton.Location = new System.Drawing.Point(706, 0);
            this.liveButton.Name = "liveButton";
            this.liveButton.Size = new System.Drawing.Size(94, 48);
            this.liveButton.TabIndex = 4;
            this.liveButton.Text = "Live";
            this.liveButton.UseVisualStyleBackColor = true;
            // 
            // menuStrip
            // 
            this.menuStrip.Dock = System.Windows.Forms.DockStyle.Left;
            this.menuStrip.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(246, 48);
            this.menuStrip.TabIndex = 5;
            this.menuStrip.Text = "menuStrip1";
            // 
            // menuToolStripMenuItem
            // 
            this.menuToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.forward01SToolStripMenuItem,
            this.forward1sToolStripMenuItem,
            this.backward01sToolStripMenuItem,
            this.backward1sToolStripMenuItem,
            this.playPauseToolStripMenuItem});
            this.menuToolStripMenuItem.ForeColor = System.Drawing.SystemColors.MenuText;
            this.menuToolStripMenuItem.Name = "menuToolStripMenuItem";
            this.menuToolStripMenuItem.Size = new System.Drawing.Size(233, 36);
            this.menuToolStripMenuItem.Text = "Menu";
            // 
            // loadToolStripMenuItem
            // 
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.loadToolStripMenuItem.Text = "Load";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.loadToolStripMenuItem_Click);
            // 
            // forward01SToolStripMenuItem
            // 
            this.forward01SToolStripMenuItem.Name = "forward01SToolStripMenuItem";
            this.forward01SToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.forward01SToolStripMenuItem.Text = "Forward 0.1 s";
            // 
            // forward1sToolStripMenuItem
            // 
            this.forward1sToolStripMenuItem.Name = "forward1sToolStripMenuItem";
            this.forward1sToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.forward1sToolStripMenuItem.Text = "Forward 1s";
            // 
            // backward01sToolStripMenuItem
            // 
            this.backward01sToolStripMenuItem.Name = "backward01sToolStripMenuItem";
            this.backward01sToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.backward01sToolStripMenuItem.Text = "Backward 0.1s";
            // 
            // backward1sToolStripMenuItem
            // 
            this.backward1sToolStripMenuItem.Name = "backward1sToolStripMenuItem";
            this.backward1sToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.backward1sToolStripMenuItem.Text = "Backward 1s";
            // 
            // slider
            // 
            this.slider.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.slider.Dock = System.Windows.Forms.DockStyle.Fill;
            this.slider.Location = new System.Drawing.Point(246, 0);
            this.slider.Margin = new System.Windows.Forms.Padding(0);
            this.slider.Name = "slider";
            this.slider.Size = new System.Drawing.Size(460, 48);
            this.slider.TabIndex = 3;
            // 
            // playPauseToolStripMenuItem
            // 
            this.playPauseToolStripMenuItem.Name = "playPauseToolStripMenuItem";
            this.playPauseToolStripMenuItem.Size = new System.Drawing.Size(359, 44);
            this.playPauseToolStripMenuItem.Text = "Play/Pause";
            // 
            // PlaybackControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.slider);
            this.Controls.Add(this.liveButton);
            this.Controls.Add(this.menuStrip);
            this.Name = "PlaybackControl";
            this.Size = new System.Drawing.Size(800, 48);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Slider slider;
        private System.Windows.Forms.Button liveButton;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem forward01SToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem forward1sToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem backward01sToolStripMenuItem;
        public System.Windows.Forms.ToolStripMenuItem backward1sToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem playPauseToolStripMenuItem;
    }
}
