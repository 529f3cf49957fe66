using FENLAVIK.UI.Forms.Common;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Driver.DriverParam
{
    partial class DriverParamControl
    {
        private IContainer components;
        private SingleLineLabel sectionNameLabel;
        private SingleLineLabel nameLabel;
        private PictureBox pictureBox;
        private ToolTip toolTip;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel panel1;
        protected Panel contentPanel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            sectionNameLabel = new SingleLineLabel();
            pictureBox = new PictureBox();
            toolTip = new ToolTip(components);
            tableLayoutPanel1 = new TableLayoutPanel();
            panel1 = new TableLayoutPanel();
            contentPanel = new Panel();
            nameLabel = new SingleLineLabel();
            ((ISupportInitialize)pictureBox).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // sectionNameLabel
            // 
            sectionNameLabel.Dock = DockStyle.Fill;
            sectionNameLabel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            sectionNameLabel.Location = new Point(0, 0);
            sectionNameLabel.Margin = new Padding(0);
            sectionNameLabel.Name = "sectionNameLabel";
            sectionNameLabel.Size = new Size(444, 20);
            sectionNameLabel.TabIndex = 1;
            sectionNameLabel.Text = "Section Name";
            sectionNameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pictureBox
            // 
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.Image = Properties.Resources.driverWidgetHelpInactive;
            pictureBox.Location = new Point(412, 0);
            pictureBox.Margin = new Padding(0);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new Size(20, 28);
            pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            pictureBox.TabIndex = 2;
            pictureBox.TabStop = false;
            // 
            // toolTip
            // 
            toolTip.Active = false;
            toolTip.AutomaticDelay = 0;
            toolTip.IsBalloon = true;
            toolTip.ShowAlways = true;
            toolTip.UseAnimation = false;
            toolTip.UseFading = false;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Controls.Add(panel1, 0, 1);
            tableLayoutPanel1.Controls.Add(sectionNameLabel, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 28f));
            tableLayoutPanel1.Size = new Size(444, 48);
            tableLayoutPanel1.TabIndex = 3;
            // 
            // panel1
            // 
            panel1.ColumnCount = 4;
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 152f));
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 260f));
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20f));
            panel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            panel1.Controls.Add(pictureBox, 2, 0);
            panel1.Controls.Add(nameLabel, 0, 0);
            panel1.Controls.Add(contentPanel, 1, 0);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 20);
            panel1.Margin = new Padding(0);
            panel1.Name = "panel1";
            panel1.RowCount = 1;
            panel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            panel1.Size = new Size(444, 28);
            panel1.TabIndex = 4;
            // 
            // contentPanel
            // 
            contentPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            contentPanel.Dock = DockStyle.Fill;
            contentPanel.Location = new Point(156, 3);
            contentPanel.Margin = new Padding(4, 3, 4, 3);
            contentPanel.Name = "contentPanel";
            contentPanel.Size = new Size(252, 22);
            contentPanel.TabIndex = 1;
            // 
            // nameLabel
            // 
            nameLabel.AutoEllipsis = true;
            nameLabel.Dock = DockStyle.Fill;
            nameLabel.Location = new Point(0, 0);
            nameLabel.Margin = new Padding(0);
            nameLabel.Name = "nameLabel";
            nameLabel.Padding = new Padding(8, 0, 6, 0);
            nameLabel.Size = new Size(152, 28);
            nameLabel.TabIndex = 0;
            nameLabel.Text = "Name";
            nameLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // DriverParamControl
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Controls.Add(tableLayoutPanel1);
            Margin = new Padding(0);
            Name = "DriverParamControl";
            Size = new Size(444, 48);
            ((ISupportInitialize)pictureBox).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
