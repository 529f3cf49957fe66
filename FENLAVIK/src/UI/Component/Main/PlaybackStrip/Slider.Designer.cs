namespace FENLAVIK.UI.Component.Main.PlaybackStrip
{
    partial class Slider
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
            this.components = new System.ComponentModel.Container();
            this.label = new System.Windows.Forms.Label();
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.playButton = new System.Windows.Forms.Button();
            this.leftButton = new System.Windows.Forms.Button();
            this.doubleLeftButton = new System.Windows.Forms.Button();
            this.rightButton = new System.Windows.Forms.Button();
            this.doubleRightButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Left;
            this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label.Location = new System.Drawing.Point(240, 0);
            this.label.Margin = new System.Windows.Forms.Padding(0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(150, 48);
            this.label.TabIndex = 0;
            this.label.Text = "-00:00:000";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // trackBar
            // 
            this.trackBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trackBar.LargeChange = 10;
            this.trackBar.Location = new System.Drawing.Point(390, 0);
            this.trackBar.Margin = new System.Windows.Forms.Padding(0);
            this.trackBar.Maximum = 1200;
            this.trackBar.Name = "trackBar";
            this.trackBar.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.trackBar.Size = new System.Drawing.Size(410, 48);
            this.trackBar.TabIndex = 2;
            // 
            // playButton
            // 
            this.playButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.playButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.playButton.Location = new System.Drawing.Point(96, 0);
            this.playButton.Name = "playButton";
            this.playButton.Size = new System.Drawing.Size(48, 48);
            this.playButton.TabIndex = 3;
            this.playButton.UseVisualStyleBackColor = true;
            // 
            // leftButton
            // 
            this.leftButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.leftButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftButton.Location = new System.Drawing.Point(48, 0);
            this.leftButton.Name = "leftButton";
            this.leftButton.Size = new System.Drawing.Size(48, 48);
            this.leftButton.TabIndex = 4;
            this.leftButton.UseVisualStyleBackColor = true;
            // 
            // doubleLeftButton
            // 
            this.doubleLeftButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.doubleLeftButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.doubleLeftButton.Location = new System.Drawing.Point(0, 0);
            this.doubleLeftButton.Name = "doubleLeftButton";
            this.doubleLeftButton.Size = new System.Drawing.Size(48, 48);
            this.doubleLeftButton.TabIndex = 5;
            this.doubleLeftButton.UseVisualStyleBackColor = true;
            // 
            // rightButton
            // 
            this.rightButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.rightButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.rightButton.Location = new System.Drawing.Point(144, 0);
            this.rightButton.Name = "rightButton";
            this.rightButton.Size = new System.Drawing.Size(48, 48);
            this.rightButton.TabIndex = 6;
            this.rightButton.UseVisualStyleBackColor = true;
            // 
            // doubleRightButton
            // 
            this.doubleRightButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.doubleRightButton.Location = new System.Drawing.Point(192, 0);
            this.doubleRightButton.Name = "doubleRightButton";
            this.doubleRightButton.Size = new System.Drawing.Size(48, 48);
            this.doubleRightButton.TabIndex = 7;
            this.doubleRightButton.UseVisualStyleBackColor = true;
            // 
            // Slider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.trackBar);
            this.Controls.Add(this.label);
            this.Controls.Add(this.doubleRightButton);
            this.Controls.Add(this.rightButton);
            this.Controls.Add(this.playButton);
            this.Controls.Add(this.leftButton);
            this.Controls.Add(this.doubleLeftButton);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "Slider";
            this.Size = new System.Drawing.Size(800, 48);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.Button doubleLeftButton;
        public System.Windows.Forms.Button leftButton;
        public System.Windows.Forms.Button playButton;
        public System.Windows.Forms.Button rightButton;
        public System.Windows.Forms.Button doubleRightButton;
        public System.Windows.Forms.Label label;
        public System.Windows.Forms.TrackBar trackBar;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
