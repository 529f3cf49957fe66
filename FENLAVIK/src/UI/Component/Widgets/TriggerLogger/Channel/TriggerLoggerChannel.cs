/*
 * Base control for one row of the trigger logger, laid out as a single-row table whose fixed first
 * column holds the channel name and whose second column takes the remaining width for the signal a
 * subclass places there. ChannelName and ChannelColor read and write the label itself, so the name
 * and colour keep no separate state.
 */
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger.Channel
{
    /// <summary>
    /// Row of the trigger logger: the channel name in an 80 px column (as wide as the logger's
    /// button and scroll bar margins) and the signal, added by the subclass, in column 1.
    /// </summary>
    public abstract class TriggerLoggerChannel : UserControl
    {
        /// <summary>
        /// Protected so a subclass can add its signal at column 1, row 0.
        /// </summary>
        protected TableLayoutPanel tableLayoutPanel1;
        private readonly Label nameLabel;

        public string ChannelName
        {
            get { return nameLabel.Text; }
            set { nameLabel.Text = value; }
        }

        public Color ChannelColor
        {
            get { return nameLabel.ForeColor; }
            set { nameLabel.ForeColor = value; }
        }

        /// <summary>
        /// Only stored here, for use by subclasses and callers.
        /// </summary>
        public ITriggerLoggerChannelController Controller { get; set; }

        protected TriggerLoggerChannel()
        {
            // AutoEllipsis shortens names that do not fit the column.
            nameLabel = new Label
            {
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
                TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = Color.White,
                AutoEllipsis = true,
            };

            tableLayoutPanel1 = new TableLayoutPanel
            {
                ColumnCount = 2,
                RowCount = 1,
                Dock = DockStyle.Fill,
                Margin = new Padding(0),
                Padding = new Padding(0),
            };
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            // The 100 percent column takes all width left after the fixed 80 px.
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(nameLabel, 0, 0);

            Margin = new Padding(0);
            Controls.Add(tableLayoutPanel1);
        }
    }
}
