namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    partial class V2Histogram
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            chartCtxMenuRightClick = new System.Windows.Forms.ContextMenuStrip(components);
            chartMenuItemAddChannel = new System.Windows.Forms.ToolStripMenuItem();
            chartMenuItemTimeFrame = new System.Windows.Forms.ToolStripMenuItem();
            plotView = new OxyPlot.WindowsForms.PlotView();
            ((System.ComponentModel.ISupportInitialize)markError).BeginInit();
            mainContainer.SuspendLayout();
            chartCtxMenuRightClick.SuspendLayout();
            SuspendLayout();
            // 
            // mainContainer
            // 
            mainContainer.Controls.Add(plotView);
            mainContainer.Size = new System.Drawing.Size(1580, 988);
            mainContainer.Controls.SetChildIndex(plotView, 0);
            mainContainer.Controls.SetChildIndex(widgetMenu, 0);
            // 
            // widgetMenu
            // 
            widgetMenu.Location = new System.Drawing.Point(1425, 0);
            widgetMenu.Margin = new System.Windows.Forms.Padding(24, 23, 24, 23);
            // 
            // bottomEdge
            // 
            bottomEdge.Location = new System.Drawing.Point(8, 996);
            bottomEdge.Size = new System.Drawing.Size(1580, 8);
            // 
            // leftEdge
            // 
            leftEdge.Size = new System.Drawing.Size(8, 1004);
            // 
            // rightEdge
            // 
            rightEdge.Location = new System.Drawing.Point(1588, 0);
            rightEdge.Size = new System.Drawing.Size(8, 1004);
            // 
            // topEdge
            // 
            topEdge.Size = new System.Drawing.Size(1580, 8);
            // 
            // chartCtxMenuRightClick
            // 
            chartCtxMenuRightClick.ImageScalingSize = new System.Drawing.Size(32, 32);
            chartCtxMenuRightClick.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { chartMenuItemAddChannel, chartMenuItemTimeFrame });
            chartCtxMenuRightClick.Name = "chartCtxMenuRightClick";
            chartCtxMenuRightClick.Size = new System.Drawing.Size(227, 80);
            // 
            // chartMenuItemAddChannel
            // 
            chartMenuItemAddChannel.Name = "chartMenuItemAddChannel";
            chartMenuItemAddChannel.Size = new System.Drawing.Size(226, 38);
            chartMenuItemAddChannel.Text = "Add Channel";
            chartMenuItemAddChannel.Click += chartMenuItemAddChannel_Click;
            // 
            // chartMenuItemTimeFrame
            // 
            chartMenuItemTimeFrame.Name = "chartMenuItemTimeFrame";
            chartMenuItemTimeFrame.Size = new System.Drawing.Size(226, 38);
            chartMenuItemTimeFrame.Text = "Timeframe";
            // 
            // plotView
            // 
            plotView.Dock = System.Windows.Forms.DockStyle.Fill;
            plotView.Location = new System.Drawing.Point(0, 0);
            plotView.Margin = new System.Windows.Forms.Padding(0);
            plotView.Name = "plotView";
            plotView.PanCursor = System.Windows.Forms.Cursors.Hand;
            plotView.Size = new System.Drawing.Size(1580, 988);
            plotView.TabIndex = 0;
            plotView.Text = "plotView";
            plotView.ZoomHorizontalCursor = System.Windows.Forms.Cursors.SizeWE;
            plotView.ZoomRectangleCursor = System.Windows.Forms.Cursors.SizeNWSE;
            plotView.ZoomVerticalCursor = System.Windows.Forms.Cursors.SizeNS;
            // 
            // V2Histogram
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ContextMenuStrip = chartCtxMenuRightClick;
            Margin = new System.Windows.Forms.Padding(12);
            MinimumSize = new System.Drawing.Size(200, 185);
            Name = "V2Histogram";
            Size = new System.Drawing.Size(1596, 1004);
            Controls.SetChildIndex(leftEdge, 0);
            Controls.SetChildIndex(rightEdge, 0);
            Controls.SetChildIndex(topEdge, 0);
            Controls.SetChildIndex(bottomEdge, 0);
            Controls.SetChildIndex(mainContainer, 0);
            ((System.ComponentModel.ISupportInitialize)markError).EndInit();
            mainContainer.ResumeLayout(false);
            mainContainer.PerformLayout();
            chartCtxMenuRightClick.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.ContextMenuStrip chartCtxMenuRightClick;
        private System.Windows.Forms.ToolStripMenuItem chartMenuItemAddChannel;
        private System.Windows.Forms.ToolStripMenuItem chartMenuItemTimeFrame;
        protected OxyPlot.WindowsForms.PlotView plotView;
    }
}
