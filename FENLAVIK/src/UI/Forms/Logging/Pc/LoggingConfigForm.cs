/*
 * A dialog where the user picks logging channels, a delimiter, a frequency and an output folder;
 * on OK these are packed into a PcLoggingConfig and raised through ConfigurationChanged. The
 * public Set methods fill the controls, each wrapped in InvokeIfRequired. The channels list and
 * the checked list box share indices: SetChannels fills both in the same order, and ItemCheck
 * copies each check change into the matching channel object. ConfirmButton then reads selection
 * from those objects rather than from the control.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Logging.Pc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Logging.Pc
{
    public partial class LoggingConfigForm : Form, IPcLoggingConfigView
    {
        /// <summary>
        /// Flips on every Select/Deselect All click and ignores manual checks. Starting from false,
        /// the first click checks every box and the second clears them all.
        /// </summary>
        private bool allChecked;
        /// <summary>
        /// Kept in the same order as channelsList items, because ItemCheck indexes into it by item
        /// position.
        /// </summary>
        private List<IPcLoggingChannel> channels = new List<IPcLoggingChannel>();

        public LoggingConfigForm()
        {
            InitializeComponent();
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            if (BrowseForFolder.ShowDialog() == DialogResult.OK)
            {
                folderPath.Text = BrowseForFolder.SelectedPath;
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ConfirmButton_Click(object sender, EventArgs e)
        {
            bool atLeastOne = false;
            // Selection comes from the channel objects, which ItemCheck keeps in step with the
            // boxes.
            for (int ix = 0; ix < channels.Count; ix++)
            {
                if (channels[ix].IsSelected)
                {
                    atLeastOne = true;
                    break;
                }
            }

            if (atLeastOne)
            {
                Delimiters selectedDel = (Delimiters)delimitersCB.SelectedItem;

                // Casting the enum to char uses the member's numeric value as the character code.
                // The frequency is rounded to an int, and the form's own channel list is passed
                // in.
                PcLoggingConfig config = new PcLoggingConfig(PcLoggingConfig.PRODUCT_GENERIC, PcLoggingConfig.MODEL_GENERIC, PcLoggingConfig.VERSION_GENERIC, folderPath.Text, (int)Math.Round(logFrequency.Value), ((char)selectedDel).ToString(), channels);
                
                // Subscribers get the config before the form closes.
                this.InvokeSafe<IPcLoggingConfig>(ConfigurationChanged, this, config);
                
                Close();
            }
            else
            {
                MessageBox.Show("Please select at least 1 channel!", "Error");
            }

        }
        private void selectAll_Click(object sender, EventArgs e)
        {
            for (int ix = 0; ix < channelsList.Items.Count; ix++)
            {
                // SetItemChecked raises ItemCheck, so each channel's IsSelected follows along.
                channelsList.SetItemChecked(ix, !allChecked);
            }
            allChecked = !allChecked;
        }

        #region IConfigView
        public void SetDelimiters(Delimiters[] delimiters)
        {
            this.InvokeIfRequired(new Action(delegate ()
            {
                delimitersCB.BeginUpdate();
                delimitersCB.Items.Clear();
                if (delimiters != null)
                {
                    // Enum values are boxed, so SetDelimiter and ConfirmButton match and unbox
                    // them as Delimiters.
                    delimitersCB.Items.AddRange(delimiters.Cast<object>().ToArray()); 
                }
                delimitersCB.EndUpdate();
            }));
        }

        public void SetDelimiter(Delimiters delimiter)
        {
            this.InvokeIfRequired(new Action(delegate ()
            {
                delimitersCB.SelectedItem = delimiter;
            }));
        }

        public void SetFolder(string folder)
        {
             this.InvokeIfRequired(new Action(delegate()
            {
                this.folderPath.Text = folder;
            }));
        }

        public void SetMaxFrequency(int maxFrequency)
        {
            this.InvokeIfRequired(new Action(delegate ()
            {
                // Lowering Maximum below the current Value makes NumericUpDown pull Value down to
                // it.
                logFrequency.Maximum = maxFrequency;
            }));
        }

        public void SetMinFrequency(int minFrequency)
        {
            this.InvokeIfRequired(new Action(delegate ()
            {
                logFrequency.Minimum = minFrequency;
            }));
        }

        public void SetFrequency(int frequency)
        {
            this.InvokeIfRequired(new Action(delegate
            {
                // A value outside Minimum..Maximum throws ArgumentOutOfRangeException, so set the
                // bounds first.
                logFrequency.Value = frequency;
            }));
        }

        public void SetChannels(List<IPcLoggingChannel> chans)
        {
            this.InvokeIfRequired(new Action(delegate
            {
                channelsList.ClearSelected();
                channelsList.Items.Clear();
                // Both lists are cleared and refilled together so their indices match; null input
                // leaves both empty.
                channels.Clear();

                if (chans != null)
                {
                    channels.AddRange(chans);
                    foreach (IPcLoggingChannel channel in chans)
                    {
                        channelsList.Items.Add(channel.ToString(), channel.IsSelected);
                    }
                }
            }));
        }
        #endregion

        public event EventHandler<IPcLoggingConfig> ConfigurationChanged;

        private void channelsList_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // NewValue is the state about to take effect, and the index maps straight into
            // channels.
            channels[e.Index].IsSelected = e.NewValue == CheckState.Checked;
        }
    }
}
