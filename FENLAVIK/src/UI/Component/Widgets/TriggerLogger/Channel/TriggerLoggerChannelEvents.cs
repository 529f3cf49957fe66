/*
 * Shows a trigger-logger channel as an event plot with a one-line colour legend above it. The
 * constructor puts a two-row table into the inherited layout: a 20-pixel legend row at the top and
 * a plot row that fills the rest. It then calls InitializeStates. For each sync state,
 * InitializeStates adds a coloured Y band to the plot and a matching label to the legend.
 */
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.EventSignal;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using OxyPlot;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    public class TriggerLoggerChannelEvents : TriggerLoggerChannel, ITriggerLoggerChannelView
    {
        private System.ComponentModel.IContainer components;

        #region Components
        protected TableLayoutPanel TablePanel { get; set; }
        protected FlowLayoutPanel FlowPanel { get; set; }
        protected EventSignalComponent EventSignalComponent { get; set; }

        /// <summary>
        /// Returns the same EventSignalComponent that the constructor creates. Callers therefore
        /// draw to the plot through this view.
        /// </summary>
        public virtual FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot.ISignalView SignalView { get { return this.EventSignalComponent; } }
        #endregion


        public TriggerLoggerChannelEvents()
        {
            InitializeComponent();

            this.TablePanel = new TableLayoutPanel();
            this.FlowPanel = new FlowLayoutPanel();
            this.FlowPanel.Padding = new Padding(0);
            this.FlowPanel.Margin = new Padding(0);
            this.FlowPanel.FlowDirection = FlowDirection.LeftToRight;
            this.FlowPanel.Dock = DockStyle.Fill;

            // Layout is suspended on both controls so that all the row, column and child changes
            // are applied in one pass when ResumeLayout is called.
            TablePanel.SuspendLayout();
            this.SuspendLayout();

            this.TablePanel.ColumnCount = 1;
            this.TablePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.TablePanel.Dock = DockStyle.Fill;
            this.TablePanel.Margin = new Padding(0);
            this.TablePanel.RowCount = 2;
            // Row 0 holds the legend FlowPanel at a fixed height of 20. Row 1 gives the plot all
            // of the remaining height.
            this.TablePanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.TablePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            this.EventSignalComponent = new EventSignalComponent();
            this.EventSignalComponent.Dock = DockStyle.Fill;
            this.EventSignalComponent.Margin = new Padding(0);

            // Add components...
            tableLayoutPanel1.Controls.Add(this.TablePanel, 1, 0);
            this.TablePanel.Controls.Add(this.FlowPanel, 0, 0);
            this.TablePanel.Controls.Add(this.EventSignalComponent, 0, 1);

            TablePanel.ResumeLayout();
            this.ResumeLayout();

            // This call must come after EventSignalComponent and FlowPanel have been created,
            // because AddYColorRange uses both of them.
            InitializeStates();
        }


        /// <summary>
        /// Adds the band to the plot and then adds a label named after the state, followed by its
        /// byte value in brackets. The label's colour is converted channel by channel from the
        /// OxyColor ARGB values.
        /// </summary>
        private void AddYColorRange(double min, double max, OxyColor color, TriggerLoggerSyncState state)
        {
            this.EventSignalComponent.AddYColorRange(min, max, color);

            var lbl = new Label()
            {
                AutoSize = true,
                Text = state.ToString() + "[" + (byte)state + "]",
                ForeColor = Color.FromArgb(color.A, color.R, color.G, color.B),
                
            };

            this.FlowPanel.Controls.Add(lbl);
        }

        private void InitializeStates()
        {
            // Each band covers plus or minus 0.2 around the integers 0 to 4, so the bands never
            // overlap. The call order sets the left-to-right order of the legend labels.
            AddYColorRange(-0.2, 0.2, OxyColors.Red, TriggerLoggerSyncState.NotSynced);
            AddYColorRange(0.8, 1.2, OxyColors.Yellow, TriggerLoggerSyncState.CrankHalfSynced);
            AddYColorRange(1.8, 2.2, OxyColors.WhiteSmoke, TriggerLoggerSyncState.CrankSynced);
            AddYColorRange(2.8, 3.2, OxyColors.Orange, TriggerLoggerSyncState.CrankAndCamSyncedWaiting);
            AddYColorRange(3.8, 4.2, OxyColors.Green, TriggerLoggerSyncState.FullySyncedReporting);
        }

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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "TriggerLoggerChannelEvents";
            this.ResumeLayout(false);
        }
    }
}
