/*
 * Edits a caller-owned list of trace groups in place: groups are created, renamed and deleted, and
 * filled with channels picked from the loaded sessions. Each channel in a group carries its own
 * colour and an auto or manual scale range. The left list shows groups, the middle list every
 * channel of every non-null session, and the right list the channels of the selected group.
 * Selecting a group refills the right list, and selecting there loads the scale controls. Every
 * edit writes straight into the passed-in objects, so Finish only sets DialogResult.OK, and
 * closing the form any other way keeps the changes made. The updatingUi flag stops control events
 * from writing back values that the code itself is setting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Model.LogReview;
using Microsoft.VisualBasic;

namespace FENLAVIK.UI.Forms.Logging.LogReview
{
    public class LogReviewTraceGroupManagerForm : Form
    {
        /// <summary>
        /// Ten colours handed to new channels in this order, skipping any already used in the same
        /// group.
        /// </summary>
        private static readonly Color[] Palette =
        {
            Color.FromArgb(52, 152, 219),
            Color.FromArgb(231, 76, 60),
            Color.FromArgb(46, 204, 113),
            Color.FromArgb(155, 89, 182),
            Color.FromArgb(241, 196, 15),
            Color.FromArgb(26, 188, 156),
            Color.FromArgb(230, 126, 34),
            Color.FromArgb(149, 165, 166),
            Color.FromArgb(192, 57, 43),
            Color.FromArgb(22, 160, 133)
        };

        /// <summary>
        /// Mutated directly; a null argument is replaced by a private empty list, so edits then
        /// stay inside this form.
        /// </summary>
        private readonly IList<LogReviewTraceGroup> groups;
        private readonly IList<LogReviewSession> sessions;
        private readonly ListBox groupsList = new ListBox();
        private readonly ListBox availableChannelsList = new ListBox();
        private readonly ListBox groupChannelsList = new ListBox();
        private readonly Label statusLabel = new Label();
        private readonly CheckBox autoScaleCheckBox = new CheckBox();
        private readonly NumericUpDown minInput = new NumericUpDown();
        private readonly NumericUpDown maxInput = new NumericUpDown();
        private readonly ColorDialog colorDialog = new ColorDialog();
        /// <summary>
        /// True while the form fills the channel list or the scale controls, so the CheckedChanged
        /// and ValueChanged handlers don't copy those programmatic values into the selected
        /// channel.
        /// </summary>
        private bool updatingUi;

        public LogReviewTraceGroupManagerForm(
            IList<LogReviewTraceGroup> groups,
            IList<LogReviewSession> sessions)
        {
            this.groups = groups ?? new List<LogReviewTraceGroup>();
            this.sessions = sessions ?? new List<LogReviewSession>();

            Text = "Trace Group Management";
            LogReviewFormIcons.Apply(this);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(820, 460);
            MinimizeBox = false;
            MaximizeBox = false;

            // Order matters: controls must exist before the lists are filled, and
            // UpdateChannelLists relies on RefreshGroups having already selected the first group.
            BuildUi();
            RefreshGroups();
            RefreshAvailableChannels();
            UpdateChannelLists();
        }

        private void BuildUi()
        {
            Label groupsLabel = new Label
            {
                Text = "Trace Groups",
                Location = new Point(12, 10),
                AutoSize = true
            };

            groupsList.Location = new Point(12, 32);
            groupsList.Size = new Size(190, 330);
            // Items are the group objects themselves, and each row shows the group's Name
            // property.
            groupsList.DisplayMember = "Name";
            groupsList.SelectedIndexChanged += delegate { UpdateChannelLists(); };
            // The handler ignores the click position and renames whichever group is currently
            // selected.
            groupsList.MouseDoubleClick += RenameSelectedGroup;

            Button deleteGroupButton = new Button
            {
                Text = "Delete Group",
                Location = new Point(12, 370),
                Size = new Size(92, 36)
            };
            deleteGroupButton.Click += DeleteGroup;

            Button newGroupButton = new Button
            {
                Text = "New Group",
                Location = new Point(110, 370),
                Size = new Size(92, 36)
            };
            newGroupButton.Click += NewGroup;

            Label availableLabel = new Label
            {
                Text = "Available Channels",
                Location = new Point(220, 10),
                AutoSize = true
            };

            availableChannelsList.Location = new Point(220, 32);
            availableChannelsList.Size = new Size(240, 330);

            Button addButton = new Button
            {
                Text = ">>>",
                Location = new Point(470, 105),
                Size = new Size(58, 72)
            };
            addButton.Click += AddChannelToGroup;

            Button removeButton = new Button
            {
                Text = "<<<",
                Location = new Point(470, 185),
                Size = new Size(58, 72)
            };
            removeButton.Click += RemoveChannelFromGroup;

            Label groupChannelsLabel = new Label
            {
                Text = "Channels In Group",
                Location = new Point(540, 10),
                AutoSize = true
            };

            groupChannelsList.Location = new Point(540, 32);
            groupChannelsList.Size = new Size(265, 250);
            // Owner drawing lets each row show a colour dot before the channel text.
            groupChannelsList.DrawMode = DrawMode.OwnerDrawFixed;
            groupChannelsList.ItemHeight = 18;
            groupChannelsList.DrawItem += GroupChannelsList_DrawItem;
            groupChannelsList.SelectedIndexChanged += delegate { LoadSelectedChannelScale(); };

            autoScaleCheckBox.Text = "Auto scale";
            autoScaleCheckBox.Location = new Point(540, 292);
            autoScaleCheckBox.AutoSize = true;
            autoScaleCheckBox.CheckedChanged += AutoScaleCheckBox_CheckedChanged;

            Label minLabel = new Label
            {
                Text = "Min",
                Location = new Point(540, 322),
                AutoSize = true
            };

            minInput.DecimalPlaces = 2;
            minInput.Minimum = -1000000;
            minInput.Maximum = 1000000;
            minInput.Location = new Point(578, 318);
            minInput.Size = new Size(90, 23);
            minInput.ValueChanged += MinInput_ValueChanged;

            Label maxLabel = new Label
            {
                Text = "Max",
                Location = new Point(540, 350),
                AutoSize = true
            };

            maxInput.DecimalPlaces = 2;
            maxInput.Minimum = -1000000;
            maxInput.Maximum = 1000000;
            maxInput.Location = new Point(578, 346);
            maxInput.Size = new Size(90, 23);
            maxInput.ValueChanged += MaxInput_ValueChanged;

            Button colorButton = new Button
            {
                Text = "Colour...",
                Location = new Point(690, 318),
                Size = new Size(115, 36)
            };
            colorButton.Click += ChangeChannelColor;

            Button finishButton = new Button
            {
                Text = "Finish",
                Location = new Point(720, 410),
                Size = new Size(85, 36)
            };
            finishButton.Click += delegate
            {
                DialogResult = DialogResult.OK;
                Close();
            };

            statusLabel.Location = new Point(220, 380);
            statusLabel.Size = new Size(480, 48);

            Controls.Add(groupsLabel);
            Controls.Add(groupsList);
            Controls.Add(deleteGroupButton);
            Controls.Add(newGroupButton);
            Controls.Add(availableLabel);
            Controls.Add(availableChannelsList);
            Controls.Add(addButton);
            Controls.Add(removeButton);
            Controls.Add(groupChannelsLabel);
            Controls.Add(groupChannelsList);
            Controls.Add(autoScaleCheckBox);
            Controls.Add(minLabel);
            Controls.Add(minInput);
            Controls.Add(maxLabel);
            Controls.Add(maxInput);
            Controls.Add(colorButton);
            Controls.Add(statusLabel);
            Controls.Add(finishButton);
        }

        private void RefreshGroups()
        {
            // Clearing drops the selection, so after every rebuild the first group is selected
            // whenever any exist; callers that want another group reselect it afterwards.
            groupsList.Items.Clear();
            foreach (LogReviewTraceGroup group in groups)
            {
                groupsList.Items.Add(group);
            }

            if (groupsList.Items.Count > 0 && groupsList.SelectedIndex < 0)
            {
                groupsList.SelectedIndex = 0;
            }
        }

        private void RefreshAvailableChannels()
        {
            availableChannelsList.Items.Clear();
            foreach (LogReviewSession session in sessions)
            {
                if (session == null)
                {
                    continue;
                }

                for (int i = 0; i < session.Channels.Count; i++)
                {
                    // With more than one session loaded, each entry's text also carries its
                    // session's display name, so same-named channels from different sessions can
                    // be told apart.
                    availableChannelsList.Items.Add(new AvailableChannelItem(session, i, sessions.Count > 1));
                }
            }
        }

        private void UpdateChannelLists()
        {
            // Selection changes during the rebuild are ignored by LoadSelectedChannelScale, which
            // then runs once at the end; with no row selected after the refill, it disables the
            // scale controls.
            updatingUi = true;
            groupChannelsList.Items.Clear();
            LogReviewTraceGroup group = SelectedGroup();
            if (group != null)
            {
                foreach (LogReviewTraceChannel channel in group.Channels)
                {
                    groupChannelsList.Items.Add(channel);
                }
            }
            updatingUi = false;
            LoadSelectedChannelScale();
        }

        private void NewGroup(object sender, EventArgs e)
        {
            // The name is the current count plus one: with three groups, the new one is "Group 4".
            string name = "Group " + (groups.Count + 1);
            LogReviewTraceGroup group = new LogReviewTraceGroup { Name = name };
            groups.Add(group);
            RefreshGroups();
            // RefreshGroups has just selected the first group, so the new group is selected
            // explicitly.
            groupsList.SelectedItem = group;
            statusLabel.Text = "Created " + name + ".";
        }

        private void DeleteGroup(object sender, EventArgs e)
        {
            LogReviewTraceGroup group = SelectedGroup();
            if (group == null)
            {
                statusLabel.Text = "Select a group to delete.";
                return;
            }

            // The index is captured before removal so that the group now in that position, or the
            // new last group, is selected: deleting index 2 of 3 groups gives Min(2, 1) = 1.
            int selectedIndex = groupsList.SelectedIndex;
            groups.Remove(group);
            RefreshGroups();
            if (groupsList.Items.Count > 0)
            {
                groupsList.SelectedIndex = Math.Min(selectedIndex, groupsList.Items.Count - 1);
            }
            // Called explicitly because re-setting an index that is already selected, or having no
            // groups left, raises no selection change that would refresh the right-hand list.
            UpdateChannelLists();
            statusLabel.Text = "Deleted " + group.Name + ".";
        }

        private void RenameSelectedGroup(object sender, MouseEventArgs e)
        {
            LogReviewTraceGroup group = SelectedGroup();
            if (group == null)
            {
                return;
            }

            // InputBox returns an empty string on cancel, so a cancelled or blank entry leaves the
            // name unchanged.
            string name = Interaction.InputBox("Rename group:", "Rename Group", group.Name);
            if (!string.IsNullOrWhiteSpace(name))
            {
                group.Name = name;
                // Rebuilding the list makes the new name show; the group is then reselected
                // because the rebuild selects the first group.
                RefreshGroups();
                groupsList.SelectedItem = group;
            }
        }

        private void AddChannelToGroup(object sender, EventArgs e)
        {
            LogReviewTraceGroup group = SelectedGroup();
            AvailableChannelItem available = availableChannelsList.SelectedItem as AvailableChannelItem;
            if (group == null || available == null)
            {
                statusLabel.Text = "Select a group and a channel.";
                return;
            }

            // A duplicate is matched on session id plus channel index, so the same channel can
            // still be placed in several different groups.
            if (group.Channels.Any(channel =>
                channel.SessionId == available.Session.Id &&
                channel.ChannelIndex == available.ChannelIndex))
            {
                statusLabel.Text = "That channel is already in this group.";
                return;
            }

            // A new channel starts in auto scale with the source channel's range. If max is at or
            // below min, the range becomes min to min+1: a source with min 5 and max 5 gets 5 to
            // 6.
            LogReviewChannel source = available.Session.Channels[available.ChannelIndex];
            LogReviewTraceChannel channel = new LogReviewTraceChannel
            {
                SessionId = available.Session.Id,
                SessionName = available.Session.DisplayName,
                ChannelIndex = available.ChannelIndex,
                ChannelName = source.Name,
                DisplayName = available.DisplayText,
                UnitName = source.Unit,
                ScaleMode = LogReviewTraceScaleMode.Auto,
                MinValue = source.MinValue,
                MaxValue = source.MaxValue <= source.MinValue ? source.MinValue + 1 : source.MaxValue,
                Color = NextColor(group)
            };
            group.Channels.Add(channel);
            UpdateChannelLists();
            statusLabel.Text = "Added " + source.DisplayName + " to " + group.Name + ".";
        }

        private void RemoveChannelFromGroup(object sender, EventArgs e)
        {
            LogReviewTraceGroup group = SelectedGroup();
            LogReviewTraceChannel selected = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            if (group == null || selected == null)
            {
                statusLabel.Text = "Select a channel to remove.";
                return;
            }

            // The channels list is rebuilt afterwards, so the removed row disappears and the scale
            // controls reload with no selection.
            group.Channels.Remove(selected);
            UpdateChannelLists();
            statusLabel.Text = "Removed " + selected + ".";
        }

        private void LoadSelectedChannelScale()
        {
            if (updatingUi)
            {
                return;
            }

            updatingUi = true;
            LogReviewTraceChannel channel = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            // The && short-circuits, so a null channel is never dereferenced; min and max are
            // editable only for a selected channel in manual mode.
            bool enabled = channel != null;
            autoScaleCheckBox.Enabled = enabled;
            minInput.Enabled = enabled && channel.ScaleMode == LogReviewTraceScaleMode.Manual;
            maxInput.Enabled = enabled && channel.ScaleMode == LogReviewTraceScaleMode.Manual;

            if (enabled)
            {
                autoScaleCheckBox.Checked = channel.ScaleMode == LogReviewTraceScaleMode.Auto;
                // Out-of-range channel values are clamped first, because NumericUpDown.Value
                // throws for values outside Minimum to Maximum.
                minInput.Value = ClampDecimal(channel.MinValue);
                maxInput.Value = ClampDecimal(channel.MaxValue);
            }
            else
            {
                // With no channel selected, the disabled controls show the defaults of auto, 0 and
                // 100.
                autoScaleCheckBox.Checked = true;
                minInput.Value = 0;
                maxInput.Value = 100;
            }
            updatingUi = false;
        }

        private void AutoScaleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingUi)
            {
                return;
            }

            LogReviewTraceChannel channel = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            if (channel == null)
            {
                return;
            }

            channel.ScaleMode = autoScaleCheckBox.Checked
                ? LogReviewTraceScaleMode.Auto
                : LogReviewTraceScaleMode.Manual;
            // Switching to manual keeps the stored min and max; only the inputs' enabled state
            // changes here.
            minInput.Enabled = channel.ScaleMode == LogReviewTraceScaleMode.Manual;
            maxInput.Enabled = channel.ScaleMode == LogReviewTraceScaleMode.Manual;
            statusLabel.Text = channel + " set to " + channel.ScaleMode + " scale.";
        }

        private void MinInput_ValueChanged(object sender, EventArgs e)
        {
            if (updatingUi)
            {
                return;
            }

            LogReviewTraceChannel channel = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            if (channel != null)
            {
                // Each input writes only its own bound, so min and max are stored independently of
                // each other.
                channel.MinValue = (double)minInput.Value;
            }
        }

        private void MaxInput_ValueChanged(object sender, EventArgs e)
        {
            if (updatingUi)
            {
                return;
            }

            LogReviewTraceChannel channel = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            if (channel != null)
            {
                channel.MaxValue = (double)maxInput.Value;
            }
        }

        private void ChangeChannelColor(object sender, EventArgs e)
        {
            LogReviewTraceChannel channel = groupChannelsList.SelectedItem as LogReviewTraceChannel;
            if (channel == null)
            {
                statusLabel.Text = "Select a channel to colour.";
                return;
            }

            // The dialog opens on the channel's current colour, and cancelling leaves that colour
            // unchanged.
            colorDialog.Color = channel.Color;
            if (colorDialog.ShowDialog(this) == DialogResult.OK)
            {
                channel.Color = colorDialog.Color;
                // Invalidate repaints the owner-drawn rows so the new dot colour shows at once.
                groupChannelsList.Invalidate();
            }
        }

        private void GroupChannelsList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The background is painted before the bounds check, so an index outside the list
            // still gets a cleared row.
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= groupChannelsList.Items.Count)
            {
                return;
            }

            LogReviewTraceChannel channel = groupChannelsList.Items[e.Index] as LogReviewTraceChannel;
            // A 10-pixel dot sits 5 px from the left and 4 px down, centred in the 18-pixel row;
            // the text starts at 22 px to clear it.
            Rectangle swatch = new Rectangle(e.Bounds.Left + 5, e.Bounds.Top + 4, 10, 10);
            using (Brush brush = new SolidBrush(channel == null ? Color.DimGray : channel.Color))
            using (Pen pen = new Pen(Color.Black))
            {
                e.Graphics.FillEllipse(brush, swatch);
                e.Graphics.DrawEllipse(pen, swatch);
            }

            string text = channel == null ? string.Empty : channel.ToString();
            // Selected rows use the highlight text colour so the text stays readable on the
            // highlight background painted by DrawBackground.
            Color textColor = (e.State & DrawItemState.Selected) == DrawItemState.Selected
                ? SystemColors.HighlightText
                : SystemColors.ControlText;
            TextRenderer.DrawText(
                e.Graphics,
                text,
                e.Font,
                new Rectangle(e.Bounds.Left + 22, e.Bounds.Top, e.Bounds.Width - 22, e.Bounds.Height),
                textColor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        private LogReviewTraceGroup SelectedGroup()
        {
            return groupsList.SelectedItem as LogReviewTraceGroup;
        }

        private Color NextColor(LogReviewTraceGroup group)
        {
            // Colours already used in the group are compared as ARGB integers, using each
            // channel's ColorArgb.
            List<int> used = group.Channels.Select(channel => channel.ColorArgb).ToList();
            foreach (Color color in Palette)
            {
                if (!used.Contains(color.ToArgb()))
                {
                    return color;
                }
            }
            // Once all ten colours are taken, colours cycle by channel count: an eleventh channel,
            // added at count 10, gets the first colour again.
            return Palette[group.Channels.Count % Palette.Length];
        }

        /// <summary>
        /// Only minInput's bounds are read, which serve both inputs because both are set to the
        /// same ±1,000,000 range.
        /// </summary>
        private decimal ClampDecimal(double value)
        {
            if (value < (double)minInput.Minimum)
            {
                return minInput.Minimum;
            }
            if (value > (double)minInput.Maximum)
            {
                return minInput.Maximum;
            }
            return (decimal)value;
        }

        /// <summary>
        /// One row of the middle list, holding a session and a channel index so AddChannelToGroup
        /// can read the source channel back.
        /// </summary>
        private class AvailableChannelItem
        {
            private readonly bool showSession;

            public LogReviewSession Session { get; private set; }
            public int ChannelIndex { get; private set; }
            public string DisplayText
            {
                get
                {
                    // The text is rebuilt on every read from the session's current channel list,
                    // indexed by ChannelIndex.
                    LogReviewChannel channel = Session.Channels[ChannelIndex];
                    return showSession
                        ? channel.DisplayName + " [" + Session.DisplayName + "]"
                        : channel.DisplayName;
                }
            }

            public AvailableChannelItem(LogReviewSession session, int channelIndex, bool showSession)
            {
                Session = session;
                ChannelIndex = channelIndex;
                this.showSession = showSession;
            }

            public override string ToString()
            {
                return DisplayText;
            }
        }
    }
}
