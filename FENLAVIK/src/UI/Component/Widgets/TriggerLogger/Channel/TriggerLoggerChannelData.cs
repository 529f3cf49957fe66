/*
 * Builds a trigger logger channel whose plot is a square-signal component, created in code after
 * InitializeComponent and placed in column 1, row 0 of tableLayoutPanel1. SignalView returns that
 * same component, so callers draw into the control the table shows.
 */
using FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel.Components.Plot;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    /// <summary>
    /// A Trigger Logger channel for trigger data sources
    /// </summary>
    public partial class TriggerLoggerChannelData : TriggerLoggerChannel, ITriggerLoggerChannelView
    {
        #region ITriggerLoggerChannel implementations
        /// <summary>
        /// Gets the visual component that visualizes this channel
        /// </summary>
        public virtual ISignalView SignalView {
            get
            {
                // The field is set in the constructor before the instance is returned, so this
                // yields the component placed in the table.
                return squareSignalComponent1;
            }
        }

        #endregion

        /// <summary>
        /// Creates a trigger logger channel to visualize data channels
        /// </summary>
        public TriggerLoggerChannelData()
        {
            InitializeComponent();
            squareSignalComponent1 = new SquareSignalComponent();
            // The cell chosen here decides placement, since docked children of a table are laid
            // out by the table rather than by Location.
            tableLayoutPanel1.Controls.Add(squareSignalComponent1, 1, 0);
            //
            // squareSignalComponent1
            //
            this.squareSignalComponent1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.squareSignalComponent1.Location = new System.Drawing.Point(80, 0);
            this.squareSignalComponent1.Margin = new System.Windows.Forms.Padding(0);
            this.squareSignalComponent1.Name = "squareSignalComponent1";
            // The component starts with no controller attached.
            this.squareSignalComponent1.Controller = null;
            this.squareSignalComponent1.Size = new System.Drawing.Size(320, 80);
            this.squareSignalComponent1.TabIndex = 2;
        }
    }
}
