/*
 * Builds a WinForms control that shows two throttle readings, one above the other, each with a
 * caption, a value label, a progress bar and min/max labels under the bar. The top row is
 * captioned "Throttle (Volts)" and the bottom row "Throttle %". Each ITpsDisplay property reads or
 * writes one child control. A setter called off the UI thread posts its write with BeginInvoke
 * instead of touching the control directly. The constructor must run InitializeComponent before
 * any property is used, because every child field is null until then.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Wizards.Calibrations.Tps {
    public class TpsDisplayControl : UserControl, ITpsDisplay {
        private IContainer components;
        private TableLayoutPanel mainTableLayoutPanel1;
        private TableLayoutPanel throttleTableLayoutPanel;
        private TableLayoutPanel tableLayoutPanel2;
        private ProgressBar tpsProgressBar;
        private Label tpsMinLabel;
        private Label tpsMaxLabel;
        private TableLayoutPanel tableLayoutPanel4;
        private Label tpsLabel;
        private Label tpsValueLabel;
        private TableLayoutPanel tpsTableLayoutPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private ProgressBar tpsRawProgressBar;
        private Label tpsRawMinLabel;
        private Label tpsRawMaxLabel;
        private TableLayoutPanel tableLayoutPanel3;
        private Label tpsRawLabel;
        private Label tpsRawValueLabel;

        /// <summary>
        /// When this is set from another thread, BeginInvoke returns before the text changes. A get
        /// right after that set can still return the old text.
        /// </summary>
        public string TpsRawLabel {
            get => tpsRawLabel.Text;
            set {
                if (tpsRawLabel.InvokeRequired) {
                    tpsRawLabel.BeginInvoke((MethodInvoker)(() => tpsRawLabel.Text = value));
                    return;
                }
                tpsRawLabel.Text = value;
            }
        }

        public string TpsRawValueLabel {
            get => tpsRawValueLabel.Text;
            set {
                if (tpsRawValueLabel.InvokeRequired) {
                    tpsRawValueLabel.BeginInvoke((MethodInvoker)(() => tpsRawValueLabel.Text = value));
                    return;
                }
                tpsRawValueLabel.Text = value;
            }
        }

        public string TpsRawMinLabel {
            get => tpsRawMinLabel.Text;
            set {
                if (tpsRawMinLabel.InvokeRequired) {
                    tpsRawMinLabel.BeginInvoke((MethodInvoker)(() => tpsRawMinLabel.Text = value));
                    return;
                }
                tpsRawMinLabel.Text = value;
            }
        }

        public string TpsRawMaxLabel {
            get => tpsRawMaxLabel.Text;
            set {
                if (tpsRawMaxLabel.InvokeRequired) {
                    tpsRawMaxLabel.BeginInvoke((MethodInvoker)(() => tpsRawMaxLabel.Text = value));
                    return;
                }
                tpsRawMaxLabel.Text = value;
            }
        }

        /// <summary>
        /// ProgressBar rejects a Value outside Minimum..Maximum, so set both bounds before
        /// TpsRawProgress. Writes posted from one thread run on the UI thread in the order they
        /// were posted, so that order still holds when the writes are marshalled.
        /// </summary>
        public int TpsRawProgressMin {
            get => tpsRawProgressBar.Minimum;
            set {
                if (tpsRawProgressBar.InvokeRequired) {
                    tpsRawProgressBar.BeginInvoke((MethodInvoker)(() => tpsRawProgressBar.Minimum = value));
                    return;
                }
                tpsRawProgressBar.Minimum = value;
            }
        }

        public int TpsRawProgressMax {
            get => tpsRawProgressBar.Maximum;
            set {
                if (tpsRawProgressBar.InvokeRequired) {
                    tpsRawProgressBar.BeginInvoke((MethodInvoker)(() => tpsRawProgressBar.Maximum = value));
                    return;
                }
                tpsRawProgressBar.Maximum = value;
            }
        }

        /// <summary>
        /// On the direct path an out-of-range value throws to the caller. For example, with bounds
        /// 0..500, a value of 600 throws. On the posted path the same error is raised on the UI
        /// thread instead.
        /// </summary>
        public int TpsRawProgress {
            get => tpsRawProgressBar.Value;
            set {
                if (tpsRawProgressBar.InvokeRequired) {
                    tpsRawProgressBar.BeginInvoke((MethodInvoker)(() => tpsRawProgressBar.Value = value));
                    return;
                }
                tpsRawProgressBar.Value = value;
            }
        }

        public string TpsLabel {
            get => tpsLabel.Text;
            set {
                if (tpsLabel.InvokeRequired) {
                    tpsLabel.BeginInvoke((MethodInvoker)(() => tpsLabel.Text = value));
                    return;
                }
                tpsLabel.Text = value;
            }
        }

        public string TpsValueLabel {
            get => tpsValueLabel.Text;
            set {
                if (tpsValueLabel.InvokeRequired) {
                    tpsValueLabel.BeginInvoke((MethodInvoker)(() => tpsValueLabel.Text = value));
                    return;
                }
                tpsValueLabel.Text = value;
            }
        }

        public string TpsMinLabel {
            get => tpsMinLabel.Text;
            set {
                if (tpsMinLabel.InvokeRequired) {
                    tpsMinLabel.BeginInvoke((MethodInvoker)(() => tpsMinLabel.Text = value));
                    return;
                }
                tpsMinLabel.Text = value;
            }
        }

        public string TpsMaxLabel {
            get => tpsMaxLabel.Text;
            set {
                if (tpsMaxLabel.InvokeRequired) {
                    tpsMaxLabel.BeginInvoke((MethodInvoker)(() => tpsMaxLabel.Text = value));
                    return;
                }
                tpsMaxLabel.Text = value;
            }
        }

        /// <summary>
        /// Same ordering rule as the raw bar: set TpsProgressMin and TpsProgressMax before
        /// TpsProgress.
        /// </summary>
        public int TpsProgressMin {
            get => tpsProgressBar.Minimum;
            set {
                if (tpsProgressBar.InvokeRequired) {
                    tpsProgressBar.BeginInvoke((MethodInvoker)(() => tpsProgressBar.Minimum = value));
                    return;
                }
                tpsProgressBar.Minimum = value;
            }
        }

        public int TpsProgressMax {
            get => tpsProgressBar.Maximum;
            set {
                if (tpsProgressBar.InvokeRequired) {
                    tpsProgressBar.BeginInvoke((MethodInvoker)(() => tpsProgressBar.Maximum = value));
                    return;
                }
                tpsProgressBar.Maximum = value;
            }
        }

        public int TpsProgress {
            get => tpsProgressBar.Value;
            set {
                if (tpsProgressBar.InvokeRequired) {
                    tpsProgressBar.BeginInvoke((MethodInvoker)(() => tpsProgressBar.Value = value));
                    return;
                }
                tpsProgressBar.Value = value;
            }
        }

        /// <summary>
        /// Every property dereferences a child control, so none of them can be used before this
        /// call returns.
        /// </summary>
        public TpsDisplayControl() {
            InitializeComponent();
        }

        /// <summary>
        /// base.Dispose also releases the child controls added to Controls in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on each panel while children are added and sized, then resumed at
        /// the end, so positions are worked out once. The main panel splits its height 50/50: the
        /// volts row goes in row 0 and the percent row in row 1. Each row gives 25% of its width to
        /// the caption and value and 75% to the bar panel, so 600 pixels become 150 and 450. The
        /// bar spans both columns of the top 70% of its panel, and the min and max labels share the
        /// bottom 30%.
        /// </summary>
        private void InitializeComponent() {
            mainTableLayoutPanel1 = new TableLayoutPanel();
            throttleTableLayoutPanel = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tpsProgressBar = new ProgressBar();
            tpsMinLabel = new Label();
            tpsMaxLabel = new Label();
            tableLayoutPanel4 = new TableLayoutPanel();
            tpsLabel = new Label();
            tpsValueLabel = new Label();
            tpsTableLayoutPanel = new TableLayoutPanel();
            tableLayoutPanel1 = new TableLayoutPanel();
            tpsRawProgressBar = new ProgressBar();
            tpsRawMinLabel = new Label();
            tpsRawMaxLabel = new Label();
            tableLayoutPanel3 = new TableLayoutPanel();
            tpsRawLabel = new Label();
            tpsRawValueLabel = new Label();
            mainTableLayoutPanel1.SuspendLayout();
            throttleTableLayoutPanel.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tpsTableLayoutPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            SuspendLayout();
            // 
            // mainTableLayoutPanel1
            // 
            mainTableLayoutPanel1.ColumnCount = 1;
            mainTableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            mainTableLayoutPanel1.Controls.Add(throttleTableLayoutPanel, 0, 1);
            mainTableLayoutPanel1.Controls.Add(tpsTableLayoutPanel, 0, 0);
            mainTableLayoutPanel1.Dock = DockStyle.Fill;
            mainTableLayoutPanel1.Location = new Point(0, 0);
            mainTableLayoutPanel1.Name = "mainTableLayoutPanel1";
            mainTableLayoutPanel1.RowCount = 2;
            mainTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            mainTableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            mainTableLayoutPanel1.Size = new Size(600, 100);
            mainTableLayoutPanel1.TabIndex = 2;
            // 
            // throttleTableLayoutPanel
            // 
            throttleTableLayoutPanel.ColumnCount = 2;
            throttleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            throttleTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            throttleTableLayoutPanel.Controls.Add(tableLayoutPanel2, 1, 0);
            throttleTableLayoutPanel.Controls.Add(tableLayoutPanel4, 0, 0);
            throttleTableLayoutPanel.Dock = DockStyle.Fill;
            throttleTableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            throttleTableLayoutPanel.Location = new Point(0, 50);
            throttleTableLayoutPanel.Margin = new Padding(0);
            throttleTableLayoutPanel.Name = "throttleTableLayoutPanel";
            throttleTableLayoutPanel.RowCount = 1;
            throttleTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            throttleTableLayoutPanel.Size = new Size(600, 50);
            throttleTableLayoutPanel.TabIndex = 2;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 2;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel2.Controls.Add(tpsProgressBar, 0, 0);
            tableLayoutPanel2.Controls.Add(tpsMinLabel, 0, 1);
            tableLayoutPanel2.Controls.Add(tpsMaxLabel, 1, 1);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(153, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 70F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
            tableLayoutPanel2.Size = new Size(444, 44);
            tableLayoutPanel2.TabIndex = 2;
            // 
            // tpsProgressBar
            // 
            tableLayoutPanel2.SetColumnSpan(tpsProgressBar, 2);
            tpsProgressBar.Dock = DockStyle.Fill;
            tpsProgressBar.Location = new Point(3, 3);
            tpsProgressBar.Name = "tpsProgressBar";
            tpsProgressBar.Size = new Size(438, 24);
            tpsProgressBar.Step = 1;
            tpsProgressBar.Style = ProgressBarStyle.Continuous;
            tpsProgressBar.TabIndex = 2;
            // 
            // tpsMinLabel
            // 
            tpsMinLabel.AutoSize = true;
            tpsMinLabel.Dock = DockStyle.Fill;
            tpsMinLabel.Location = new Point(0, 30);
            tpsMinLabel.Margin = new Padding(0);
            tpsMinLabel.Name = "tpsMinLabel";
            tpsMinLabel.Size = new Size(222, 14);
            tpsMinLabel.TabIndex = 3;
            tpsMinLabel.Text = "MinVal";
            tpsMinLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tpsMaxLabel
            // 
            tpsMaxLabel.AutoSize = true;
            tpsMaxLabel.Dock = DockStyle.Fill;
            tpsMaxLabel.Location = new Point(222, 30);
            tpsMaxLabel.Margin = new Padding(0);
            tpsMaxLabel.Name = "tpsMaxLabel";
            tpsMaxLabel.Size = new Size(222, 14);
            tpsMaxLabel.TabIndex = 4;
            tpsMaxLabel.Text = "MaxVal";
            tpsMaxLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 2;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel4.Controls.Add(tpsLabel, 0, 0);
            tableLayoutPanel4.Controls.Add(tpsValueLabel, 1, 0);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(0, 0);
            tableLayoutPanel4.Margin = new Padding(0);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 1;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel4.Size = new Size(150, 50);
            tableLayoutPanel4.TabIndex = 3;
            // 
            // tpsLabel
            // 
            tpsLabel.AutoSize = true;
            tpsLabel.Dock = DockStyle.Fill;
            tpsLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tpsLabel.Location = new Point(0, 0);
            tpsLabel.Margin = new Padding(0);
            tpsLabel.Name = "tpsLabel";
            tpsLabel.Size = new Size(75, 50);
            tpsLabel.TabIndex = 1;
            tpsLabel.Text = "Throttle %";
            tpsLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tpsValueLabel
            // 
            tpsValueLabel.AutoSize = true;
            tpsValueLabel.Dock = DockStyle.Fill;
            tpsValueLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tpsValueLabel.Location = new Point(78, 0);
            tpsValueLabel.Name = "tpsValueLabel";
            tpsValueLabel.Size = new Size(69, 50);
            tpsValueLabel.TabIndex = 2;
            tpsValueLabel.Text = "0";
            tpsValueLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tpsTableLayoutPanel
            // 
            tpsTableLayoutPanel.ColumnCount = 2;
            tpsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tpsTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            tpsTableLayoutPanel.Controls.Add(tableLayoutPanel1, 1, 0);
            tpsTableLayoutPanel.Controls.Add(tableLayoutPanel3, 0, 0);
            tpsTableLayoutPanel.Dock = DockStyle.Fill;
            tpsTableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
            tpsTableLayoutPanel.Location = new Point(0, 0);
            tpsTableLayoutPanel.Margin = new Padding(0);
            tpsTableLayoutPanel.Name = "tpsTableLayoutPanel";
            tpsTableLayoutPanel.RowCount = 1;
            tpsTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tpsTableLayoutPanel.Size = new Size(600, 50);
            tpsTableLayoutPanel.TabIndex = 1;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(tpsRawProgressBar, 0, 0);
            tableLayoutPanel1.Controls.Add(tpsRawMinLabel, 0, 1);
            tableLayoutPanel1.Controls.Add(tpsRawMaxLabel, 1, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(153, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 70F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 30F));
            tableLayoutPanel1.Size = new Size(444, 44);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // tpsRawProgressBar
            // 
            tableLayoutPanel1.SetColumnSpan(tpsRawProgressBar, 2);
            tpsRawProgressBar.Dock = DockStyle.Fill;
            tpsRawProgressBar.Location = new Point(3, 3);
            tpsRawProgressBar.Name = "tpsRawProgressBar";
            tpsRawProgressBar.Size = new Size(438, 24);
            tpsRawProgressBar.Step = 1;
            tpsRawProgressBar.Style = ProgressBarStyle.Continuous;
            tpsRawProgressBar.TabIndex = 2;
            // 
            // tpsRawMinLabel
            // 
            tpsRawMinLabel.AutoSize = true;
            tpsRawMinLabel.Dock = DockStyle.Fill;
            tpsRawMinLabel.Location = new Point(0, 30);
            tpsRawMinLabel.Margin = new Padding(0);
            tpsRawMinLabel.Name = "tpsRawMinLabel";
            tpsRawMinLabel.Size = new Size(222, 14);
            tpsRawMinLabel.TabIndex = 3;
            tpsRawMinLabel.Text = "MinVal";
            tpsRawMinLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tpsRawMaxLabel
            // 
            tpsRawMaxLabel.AutoSize = true;
            tpsRawMaxLabel.Dock = DockStyle.Fill;
            tpsRawMaxLabel.Location = new Point(222, 30);
            tpsRawMaxLabel.Margin = new Padding(0);
            tpsRawMaxLabel.Name = "tpsRawMaxLabel";
            tpsRawMaxLabel.Size = new Size(222, 14);
            tpsRawMaxLabel.TabIndex = 4;
            tpsRawMaxLabel.Text = "MaxVal";
            tpsRawMaxLabel.TextAlign = ContentAlignment.MiddleRight;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel3.ColumnCount = 2;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.Controls.Add(tpsRawLabel, 0, 0);
            tableLayoutPanel3.Controls.Add(tpsRawValueLabel, 1, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(0, 0);
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 1;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel3.Size = new Size(150, 50);
            tableLayoutPanel3.TabIndex = 2;
            // 
            // tpsRawLabel
            // 
            tpsRawLabel.AutoSize = true;
            tpsRawLabel.Dock = DockStyle.Fill;
            tpsRawLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tpsRawLabel.Location = new Point(0, 0);
            tpsRawLabel.Margin = new Padding(0);
            tpsRawLabel.Name = "tpsRawLabel";
            tpsRawLabel.Size = new Size(75, 50);
            tpsRawLabel.TabIndex = 1;
            tpsRawLabel.Text = "Throttle (Volts)";
            tpsRawLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tpsRawValueLabel
            // 
            tpsRawValueLabel.AutoSize = true;
            tpsRawValueLabel.Dock = DockStyle.Fill;
            tpsRawValueLabel.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tpsRawValueLabel.Location = new Point(78, 0);
            tpsRawValueLabel.Name = "tpsRawValueLabel";
            tpsRawValueLabel.Size = new Size(69, 50);
            tpsRawValueLabel.TabIndex = 2;
            tpsRawValueLabel.Text = "0";
            tpsRawValueLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TpsDisplayControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(mainTableLayoutPanel1);
            Margin = new Padding(0);
            Name = "TpsDisplayControl";
            Size = new Size(600, 100);
            mainTableLayoutPanel1.ResumeLayout(false);
            throttleTableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tpsTableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            ResumeLayout(false);
        }
    }
}
