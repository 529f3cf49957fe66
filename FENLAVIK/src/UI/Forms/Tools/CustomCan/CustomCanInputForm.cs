/*
 * Edits the custom CAN receive configuration held by a CustomCanEditSession, in one dialog. The
 * message list is rebuilt from the enabled entries of session.Config.RxMessages and sorted by CAN
 * id and multiplex frame. Reserved OEM stream rows are added after those entries; they are for
 * display and cannot be edited. Selecting a message drives the settings group and the bit grid,
 * where a left-drag over free bits creates a signal and a click binds that signal to the property
 * grid through an adapter. A 500 ms timer polls link values from the session for the status text,
 * counters, arm badges and error marks, while DBC import and export convert between files and the
 * same slot array. All edits change the session's objects in place; only Save + Close calls
 * SaveAndStore.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DbcParserLib;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Events;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Forms.Logging.LogReview;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Themes;
using FENLAVIK.Util.Events;
using Microsoft.VisualBasic;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Editor for the custom CAN receive messages: message list, bit grid, signal properties and DBC import/export.
    /// </summary>
    internal sealed class CustomCanInputForm : Form
    {
        /// <summary>
        /// The single source of the edited data: every add, delete, ID change and signal edit
        /// changes session.Config.RxMessages or its signal arrays directly, and the timer reads
        /// live link values through this same object.
        /// </summary>
        private readonly CustomCanEditSession session;

        private readonly MenuStrip menuStrip;
        private readonly PictureBox picCANMessageArea;
        private readonly PropertyGrid propertyGrid1;
        private readonly GroupBox grpMsgSettings;
        private readonly Label lblCANMessageID;
        private readonly Button btnChangeCANID;
        private readonly CheckBox chkLittleEnd;
        private readonly CheckBox chkExtended;
        private readonly ListBox lstboxMessages;
        private readonly Button btnAddMessage, btnCreateMPMessage, btnAddFrame, btnDeleteMessage, btnFinish, btnCancel;
        /// <summary>
        /// Set while UpdateSettingsGroup writes the checkboxes from the selected message, so
        /// ChkLittleEnd_CheckedChanged can tell a programmatic update from a user click and does
        /// not rewrite the family's endianness.
        /// </summary>
        private bool updatingSettings;

        public CustomCanInputForm(IApplicationModel applicationModel)
        {
            // Created first because the constructor later calls RequestReservedIds,
            // RefreshMessageList (which reads session.Config) and WasReset on it.
            session = new CustomCanEditSession(applicationModel);

            Text = "CAN Inputs Manager";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            LogReviewFormIcons.Apply(this);
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            ClientSize = new Size(1002, 512);
            // Size already reflects the ClientSize set above, so the window cannot shrink below
            // the fixed layout that the absolutely positioned controls below rely on.
            MinimumSize = Size;
            KeyPreview = true;

            menuStrip = new MenuStrip();
            ToolStripMenuItem miImport = new ToolStripMenuItem("&Import DBC File"); miImport.Click += ImportDbc_Click;
            ToolStripMenuItem miExport = new ToolStripMenuItem("&Export DBC File"); miExport.Click += ExportDbc_Click;
            ToolStripMenuItem miTestFrame = new ToolStripMenuItem("&Test Frame…");
            miTestFrame.Click += (s, e) => ShowTestFrame();
            menuStrip.Items.Add(miImport);
            menuStrip.Items.Add(miExport);
            menuStrip.Items.Add(miTestFrame);
            // Both labels are right-aligned items on the menu strip; StatusTimer_Tick rewrites
            // their text every tick, so they start empty.
            statusLabel = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
            countersLabel = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
            menuStrip.Items.Add(statusLabel);
            menuStrip.Items.Add(countersLabel);
            MainMenuStrip = menuStrip;

            picCANMessageArea = new PictureBox
            {
                Location = new Point(12, 31),
                Size = new Size(505, 474),
                BackColor = Color.Silver,
                BorderStyle = BorderStyle.Fixed3D,
                TabStop = false,
            };
            picCANMessageArea.Paint += PicCANMessageArea_Paint;
            picCANMessageArea.MouseDown += PicCANMessageArea_MouseDown;
            picCANMessageArea.MouseMove += PicCANMessageArea_MouseMove;
            picCANMessageArea.MouseUp += PicCANMessageArea_MouseUp;

            // Shown only by a right-click on an existing signal; its one item deletes whatever
            // selectedSignalIndex points at when it is clicked.
            signalContextMenu = new ContextMenuStrip();
            signalContextMenu.Items.Add("Delete Variable", null, SignalContextDelete_Click);

            propertyGrid1 = new PropertyGrid { Location = new Point(523, 31), Size = new Size(205, 432) };

            grpMsgSettings = new GroupBox
            {
                Text = "Message Settings",
                Location = new Point(735, 31),
                Size = new Size(258, 74),
                ForeColor = Color.Black,
                Enabled = false,
            };
            Label lblIdTitle = new Label { Text = "CAN ID: 0x", Location = new Point(15, 19), Size = new Size(64, 15) };
            lblCANMessageID = new Label { Text = "000", Location = new Point(78, 19), Size = new Size(80, 15), Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            btnChangeCANID = new Button { Text = "Change", Location = new Point(177, 15), Size = new Size(75, 23) };
            btnChangeCANID.Click += BtnChangeCANID_Click;
            chkLittleEnd = new CheckBox { Text = "Little Endian", Location = new Point(15, 44), Size = new Size(91, 19) };
            chkLittleEnd.CheckedChanged += ChkLittleEnd_CheckedChanged;
            // AutoCheck is off and the box is disabled, so it only displays the flag; Extended is
            // always derived from the ID through CanIdParser.IsExtended when a message is added or
            // its ID changes.
            chkExtended = new CheckBox { Text = "Extended ID", Location = new Point(163, 44), Size = new Size(89, 19), AutoCheck = false, Enabled = false };
            grpMsgSettings.Controls.Add(lblIdTitle);
            grpMsgSettings.Controls.Add(lblCANMessageID);
            grpMsgSettings.Controls.Add(btnChangeCANID);
            grpMsgSettings.Controls.Add(chkLittleEnd);
            grpMsgSettings.Controls.Add(chkExtended);

            // Owner-draw fixed mode makes every row use the single ItemHeight computed below and
            // hands all painting to LstboxMessages_DrawItem.
            lstboxMessages = new ListBox
            {
                Location = new Point(735, 138),
                Size = new Size(258, 229),
                DrawMode = DrawMode.OwnerDrawFixed,
            };
            using (Graphics g = lstboxMessages.CreateGraphics())
            {
                // Padding and minimum height scale with DPI and have floors. At 96 DPI padding is
                // 8 and the minimum row is 24; at 144 DPI they are 12 and 36. The row height is
                // the larger of the minimum and the font height plus padding, rounded up, so a
                // 16.0 px font at 96 DPI gives max(24, 24) = 24.
                int itemPaddingY = Math.Max(4, (int)Math.Round(8f * VisualDesignerTheme.Dpi(this) / 96f));
                int minRowHeight = Math.Max(18, (int)Math.Round(24f * VisualDesignerTheme.Dpi(this) / 96f));
                lstboxMessages.ItemHeight = Math.Max(
                    minRowHeight,
                    (int)Math.Ceiling(lstboxMessages.Font.GetHeight(g) + itemPaddingY));
            }
            lstboxMessages.DrawItem += LstboxMessages_DrawItem;
            lstboxMessages.SelectedIndexChanged += LstboxMessages_SelectedIndexChanged;
            // IndexFromPoint returns -1 below the last row; setting SelectedIndex to -1 raises
            // SelectedIndexChanged, which clears the signal pane, disables the settings group and
            // repaints the grid as empty.
            lstboxMessages.MouseDown += (s, e) =>
            {
                // empty area of the list = deselect
                if (lstboxMessages.IndexFromPoint(e.Location) == -1)
                {
                    lstboxMessages.SelectedIndex = -1;
                }
            };

            btnAddMessage = new Button { Text = "Add Message", Location = new Point(735, 376), Size = new Size(78, 46) };
            btnAddMessage.Click += BtnAddMessage_Click;
            btnCreateMPMessage = new Button { Text = "Add Multiplex Message", Location = new Point(819, 376), Size = new Size(102, 46) };
            btnCreateMPMessage.Click += BtnCreateMPMessage_Click;
            btnAddFrame = new Button { Text = "Add Frame", Location = new Point(927, 376), Size = new Size(65, 46) };
            btnAddFrame.Click += BtnAddFrame_Click;
            btnDeleteMessage = new Button { Text = "Delete Message / Frame", Location = new Point(735, 428), Size = new Size(257, 35) };
            btnDeleteMessage.Click += BtnDeleteMessage_Click;

            // No Location is set for the two bottom buttons; the Load handler positions them, and
            // the bottom-right anchor keeps them in the corner when the window is resized.
            btnFinish = new Button
            {
                Text = "Save + Close",
                Size = new Size(131, 36),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            btnFinish.Click += BtnFinish_Click;
            btnCancel = new Button
            {
                Text = "Cancel",
                Size = new Size(119, 36),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
            };
            btnCancel.Click += BtnCancel_Click;

            Controls.Add(picCANMessageArea);
            Controls.Add(propertyGrid1);
            Controls.Add(grpMsgSettings);
            Controls.Add(lstboxMessages);
            Controls.Add(btnAddMessage);
            Controls.Add(btnCreateMPMessage);
            Controls.Add(btnAddFrame);
            Controls.Add(btnDeleteMessage);
            Controls.Add(btnFinish);
            Controls.Add(btnCancel);
            Controls.Add(menuStrip);

            Load += (s, e) =>
            {
                // Runs on Load, when the form's current auto-scale dimensions are known, and
                // passes both them and the 96 DPI design dimensions so the helper can place Finish
                // and Cancel as a right-aligned row with the given spacing values.
                WizardLayoutHelper.PlaceRightRow(
                    this,
                    CurrentAutoScaleDimensions,
                    AutoScaleDimensions,
                    12,
                    7,
                    6,
                    btnFinish,
                    btnCancel);
            };

            EventEmitter.Global.On(ApplicationGlobal.CustomCanReservedIds, OnReservedIdsReceived);
            // EventEmitter.Global is process-wide, so the handler is removed on close; the timer
            // is stopped and disposed here as well, so neither a late reply nor a tick runs
            // against the closed form.
            FormClosed += (s, e) =>
            {
                EventEmitter.Global.Remove(ApplicationGlobal.CustomCanReservedIds, OnReservedIdsReceived);
                statusTimer.Stop();
                statusTimer.Dispose();
            };

            // The reserved-ID request is sent after the handler is registered, so a reply cannot
            // arrive before the form is listening.
            // The handle is made first, so a reply that comes while the window is still being built
            // is marshalled to this thread and not applied on the reply's own.
            CreateHandle();
            session.RequestReservedIds();

            // A Windows Forms timer raises Tick on the UI thread, so StatusTimer_Tick can change
            // labels and invalidate the list without marshalling. The field is readonly and is
            // assigned here in the constructor.
            statusTimer = new Timer { Interval = 500 };
            statusTimer.Tick += StatusTimer_Tick;
            statusTimer.Start();

            ApplyModernTheme();

            // At this point the reserved-ID reply may not have arrived, so reserved rows can be
            // missing; OnReservedIdsReceived rebuilds the list when they come in.
            RefreshMessageList();
            // The session decides whether the configuration was reset; the notice is shown only
            // after the list has been built, so the empty editor is visible behind it.
            if (session.WasReset)
            {
                MessageBox.Show(this, "No valid custom CAN configuration was found on the ECU — starting fresh.",
                    "Custom CAN", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>Applies the dark theme to the custom CAN editor.</summary>
        private void ApplyModernTheme()
        {
            BackColor = VisualDesignerTheme.ShellBack;
            ForeColor = VisualDesignerTheme.Fore;

            VisualDesignerTheme.ApplyToToolStrip(menuStrip);
            VisualDesignerTheme.ApplyToToolStrip(signalContextMenu);
            VisualDesignerTheme.ApplyToListBox(lstboxMessages);
            VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);
            // The grid is themed now and again whenever its handle is created, so the colours also
            // cover the grid's state once its window exists.
            propertyGrid1.HandleCreated += (s, e) => VisualDesignerTheme.ApplyToPropertyGrid(propertyGrid1);
            VisualDesignerTheme.ApplyToSettingsGroup(grpMsgSettings);

            lblCANMessageID.ForeColor = VisualDesignerTheme.Fore;
            picCANMessageArea.BackColor = VisualDesignerTheme.ShellBack;
            picCANMessageArea.BorderStyle = BorderStyle.FixedSingle;

            VisualDesignerTheme.ApplyToButton(btnChangeCANID, false, false);
            VisualDesignerTheme.ApplyToButton(btnAddMessage, false, false);
            VisualDesignerTheme.ApplyToButton(btnCreateMPMessage, false, false);
            VisualDesignerTheme.ApplyToButton(btnAddFrame, false, false);
            VisualDesignerTheme.ApplyToButton(btnDeleteMessage, false, true);
            VisualDesignerTheme.ApplyToButton(btnFinish, true, false);
            VisualDesignerTheme.ApplyToButton(btnCancel, false, false);

            VisualDesignerTheme.ApplyDisabledTextFix(this);
        }

        /// <summary>One listbox entry — an enabled message, optionally a mux frame of its family.</summary>
        private sealed class RxSlotItem
        {
            /// <summary>
            /// SlotIndex is also the bit position used when decoding device link values: two bits
            /// per slot in LinkMsgStates for the arm badge and one bit per slot in LinkCfgErr for
            /// the error mark.
            /// </summary>
            public int SlotIndex;                   // index into session.Config.RxMessages
            public CustomCanRxMessage Message;
            /// <summary>
            /// Recomputed by RefreshValidity on every list rebuild and by RefreshSelectedValidity
            /// after signal edits; false draws the ✗ mark in front of the row.
            /// </summary>
            public bool Valid = true;

            /// <summary>
            /// Plain messages show only the formatted id; a multiplexed entry with MuxMatch 0 gets
            /// the suffix " Frame 0", and one with MuxMatch 3 gets ":Frame 3". This text is used
            /// both in the list and in the delete prompt.
            /// </summary>
            public override string ToString()
            {
                if (!Message.MuxEnabled) return "0x" + CanIdParser.Format(Message.CanId);
                return Message.MuxMatch == 0
                    ? ("0x" + CanIdParser.Format(Message.CanId) + " Frame 0")
                    : ("0x" + CanIdParser.Format(Message.CanId) + ":Frame " + Message.MuxMatch);
            }

            /// <summary>
            /// MuxMatch 0 marks a family's base: only the base can receive new frames, change the
            /// ID or endianness for the family, or delete the whole family, and it is drawn bold.
            /// </summary>
            public bool IsMuxBase { get { return Message.MuxEnabled && Message.MuxMatch == 0; } }
        }

        /// <summary>
        /// Returns null both when nothing is selected and when a reserved stream row is selected,
        /// because the as-cast fails; every handler treats both cases as "no editable message".
        /// </summary>
        private RxSlotItem SelectedItem { get { return lstboxMessages.SelectedItem as RxSlotItem; } }

        /// <summary>
        /// Only real config entries: reserved rows are filtered out, so duplicate-ID checks,
        /// NextFreeId, family lookups and export never see OEM stream IDs through this property.
        /// </summary>
        private IEnumerable<RxSlotItem> Items { get { return lstboxMessages.Items.OfType<RxSlotItem>(); } }

        /// <summary>Rebuilds the message list from the edit-session's config.</summary>
        private void RefreshMessageList(CustomCanRxMessage reselect = null)
        {
            // New RxSlotItem wrappers are built on each rebuild, so items from before the rebuild
            // are not reused; only the message objects they point to carry over.
            List<RxSlotItem> items = new List<RxSlotItem>();
            for (int i = 0; i < session.Config.RxMessages.Length; i++)
            {
                CustomCanRxMessage m = session.Config.RxMessages[i];
                if (!m.Enabled)
                {
                    continue;
                }
                items.Add(new RxSlotItem { SlotIndex = i, Message = m });
            }
            // sort by CAN id, then mux frame value, so bases & frames group together
            items = items
                .OrderBy(it => it.Message.CanId)
                .ThenBy(it => it.Message.MuxEnabled ? it.Message.MuxMatch : 0u)
                .ToList();
            // Validity is computed before the items are added, so the first paint already shows
            // the correct ✗ marks.
            RefreshValidity(items);

            lstboxMessages.BeginUpdate();
            lstboxMessages.Items.Clear();
            foreach (RxSlotItem it in items) lstboxMessages.Items.Add(it);
            // Reserved rows are appended only for streams that receive, ordered by MessageId and
            // always below all slot rows; they are a different type, which is why SelectedItem and
            // Items skip them.
            foreach (ReservedCanId reserved in reservedList.Where(r => r.StreamReceives).OrderBy(r => r.MessageId))
                lstboxMessages.Items.Add(
                    new CustomCanEditSession.ReservedStreamRow { Id = reserved.MessageId, Secondary = reserved.SecondaryStream });
            lstboxMessages.EndUpdate();

            // The rebuilt items are matched to reselect by reference, which works because the
            // message objects stay in the config array; with no reselect, or after a slot was
            // replaced by ResetSlot, no row is reselected.
            if (reselect != null)
            {
                for (int i = 0; i < lstboxMessages.Items.Count; i++)
                {
                    RxSlotItem it = lstboxMessages.Items[i] as RxSlotItem;
                    if (it != null && ReferenceEquals(it.Message, reselect))
                    {
                        lstboxMessages.SelectedIndex = i;
                        break;
                    }
                }
            }

            // Both calls run after every rebuild because the selection may have moved or cleared,
            // and the settings group and grid read SelectedItem directly.
            UpdateSettingsGroup();
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Runs the shared validator on each slot, resolving linked channel ids through the session
        /// and checking against the current reservedIds; only the IsValid flag is kept for drawing.
        /// </summary>
        private void RefreshValidity(List<RxSlotItem> items)
        {
            foreach (RxSlotItem it in items)
            {
                it.Valid = CustomCanValidator
                    .ValidateRx(it.Message, id => session.ResolveLink(id), reservedIds)
                    .IsValid;
            }
        }

        /// <summary>Owner-draw: greys out reserved stream rows, shows the arm badge and marks invalid slots.</summary>
        private void LstboxMessages_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can be raised with index -1 (for example on an empty focused list), and the
            // bounds check also covers a rebuild in progress.
            if (e.Index < 0 || e.Index >= lstboxMessages.Items.Count) return;
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            // Unselected rows alternate background by index parity: even indexes use RowBack and
            // odd ones RowBackAlt.
            Color back = selected
                ? VisualDesignerTheme.AccentSelected
                : (e.Index % 2 == 0 ? VisualDesignerTheme.RowBack : VisualDesignerTheme.RowBackAlt);
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
            // Same DPI formula as the row-height padding in the constructor, so text is inset by
            // the amount the row was made taller.
            int itemPadding = Math.Max(4, (int)Math.Round(8f * VisualDesignerTheme.Dpi(this) / 96f));
            Rectangle textBounds = new Rectangle(
                e.Bounds.X + itemPadding,
                e.Bounds.Y,
                Math.Max(0, e.Bounds.Width - (itemPadding * 2)),
                e.Bounds.Height);
            // Reserved rows get only greyed text and the focus rectangle; they have no slot index,
            // so no badge or error mark applies.
            if (lstboxMessages.Items[e.Index] is CustomCanEditSession.ReservedStreamRow reserved)
            {
                TextRenderer.DrawText(e.Graphics, reserved.ToString(), Font, textBounds,
                    VisualDesignerTheme.DisabledFore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                {
                    ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, back);
                }
                return;
            }

            RxSlotItem item = (RxSlotItem)lstboxMessages.Items[e.Index];
            // A bold copy is created only for a mux base; the check at the end disposes it, and
            // the form's own Font is never disposed.
            Font itemFont = item.IsMuxBase
                ? new Font(Font, FontStyle.Bold)
                : Font;

            // arm badge, two bits per slot
            int arm = (int)((long)session.ReadLink(CustomCanEditSession.LinkMsgStates) >> (2 * item.SlotIndex)) & 3;
            string badge = arm == 2 ? "◐ " : (arm == 1 ? "● " : "○ ");
            // LinkCfgErr holds one bit per slot: with err = 4 (binary 100), only slot 2 is
            // flagged. Either that bit or a failed local validation draws the ✗, and the text box
            // is moved right by the measured width of "✗ ".
            int err = (int)session.ReadLink(CustomCanEditSession.LinkCfgErr);
            if (!item.Valid || (err & (1 << item.SlotIndex)) != 0)
            {
                TextRenderer.DrawText(
                    e.Graphics,
                    "✗",
                    itemFont,
                    textBounds,
                    VisualDesignerTheme.Danger,
                    TextFormatFlags.VerticalCenter);
                int badgeWidth = TextRenderer.MeasureText(e.Graphics, "✗ ", itemFont).Width;
                textBounds = new Rectangle(
                    textBounds.Left + badgeWidth,
                    textBounds.Top,
                    textBounds.Width - badgeWidth,
                    textBounds.Height);
            }

            // The badge and the RxSlotItem text are drawn as one string; unselected rows use the
            // muted colour, and the ellipsis flag trims long names to the row width.
            TextRenderer.DrawText(
                e.Graphics,
                badge + item,
                itemFont,
                textBounds,
                selected ? VisualDesignerTheme.Fore : VisualDesignerTheme.MutedFore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);

            if (!ReferenceEquals(itemFont, Font))
            {
                itemFont.Dispose();
            }

            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, back);
            }
        }

        // ------------------------------------------------------------------ streams

        private readonly Timer statusTimer;
        private readonly ToolStripLabel statusLabel, countersLabel;

        /// <summary>
        /// Payloads that are not an IReadOnlyList&lt;ReservedCanId&gt; are ignored. The apply step
        /// clears and refills both reserved collections together, then rebuilds the list and keeps
        /// the current message selected by reference, so the new reserved IDs reach the validity
        /// marks and the reserved rows.
        /// </summary>
        private void OnReservedIdsReceived(object sender, object data)
        {
            IReadOnlyList<ReservedCanId> ids = data as IReadOnlyList<ReservedCanId>;
            if (ids == null) return;
            Action apply = () =>
            {
                reservedIds.Clear();
                reservedList.Clear();
                foreach (ReservedCanId r in ids)
                {
                    reservedIds.Add(r.MessageId);
                    reservedList.Add(r);
                }
                RefreshMessageList(SelectedItem?.Message);
            };
            // The constructor creates the handle before sending the request, so replies normally
            // go through BeginInvoke onto the UI thread; the direct call covers the case where no
            // handle exists.
            if (IsHandleCreated) BeginInvoke(apply);
            else apply();
        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // Each tick reads the session's current status; a status starting with "Bitrate" is
            // shown in orange, and any other status in the normal text colour.
            string status = session.DescribeStatus();
            statusLabel.Text = "Status: " + status;
            statusLabel.ForeColor = status.StartsWith("Bitrate") ? Color.Orange : VisualDesignerTheme.Fore;
            // The "0" format rounds the counters to whole numbers, for example 1234.6 is shown as
            // 1235.
            string counters = $"RXd: {session.ReadLink(CustomCanEditSession.LinkRxCount):0}  "
                            + $"TXd: {session.ReadLink(CustomCanEditSession.LinkTxCount):0}";
            // live preview of the linked channel for the selected signal
            CustomCanRxSignal live = SelectedItem != null && selectedSignalIndex >= 0
                ? SelectedItem.Message.Signals[selectedSignalIndex] : null;
            if (live != null && live.DstLinkId != 0)
            {
                DataLinkModel link = session.ApplicationModel.DeviceDataModel?.GetDataLink(live.DstLinkId);
                if (link != null)
                    counters += $"  |  {link.Name}: {link.Value:0.###}";
            }
            countersLabel.Text = counters;

            // re-colour items if a message finished or errored since the last tick
            int err = (int)session.ReadLink(CustomCanEditSession.LinkCfgErr);
            long states = (long)session.ReadLink(CustomCanEditSession.LinkMsgStates);
            if (err != lastCfgErr || states != lastMsgStates)
            {
                lastCfgErr = err;
                lastMsgStates = states;
                lstboxMessages.Invalidate();
            }
        }

        /// <summary>
        /// The values seen on the last tick; they are compared only in StatusTimer_Tick.
        /// </summary>
        private int lastCfgErr = -1;
        private long lastMsgStates = -1;

        // ------------------------------------------------------------------ event handlers

        private void LstboxMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is cleared before BindSignalPane so that an index from the previous
            // message is never bound to the new message's signal array.
            selectedSignalIndex = -1;
            BindSignalPane();
            UpdateSettingsGroup();
            picCANMessageArea.Invalidate();
        }

        private void UpdateSettingsGroup()
        {
            // The flag is reset in finally, so the early return for "no selection" still lets
            // later checkbox clicks through.
            updatingSettings = true;
            try
            {
                RxSlotItem item = SelectedItem;
                if (item == null)
                {
                    grpMsgSettings.Enabled = false;
                    lblCANMessageID.Text = "000";
                    chkLittleEnd.Checked = false;
                    chkExtended.Checked = false;
                    return;
                }
                lblCANMessageID.Text = CanIdParser.Format(item.Message.CanId);
                chkLittleEnd.Checked = !item.Message.BigEndian;
                chkExtended.Checked = item.Message.Extended;
                // A plain message or a family base may change ID and endianness; frames only show
                // the inherited values, because BtnChangeCANID_Click and
                // ChkLittleEnd_CheckedChanged apply changes to the whole family through FamilyOf.
                bool base_ = !item.Message.MuxEnabled || item.IsMuxBase; // frames inherit the base's ID and endianness
                grpMsgSettings.Enabled = true;
                btnChangeCANID.Enabled = base_;
                chkLittleEnd.Enabled = base_;
            }
            finally { updatingSettings = false; }
        }

        /// <summary>
        /// Returns the first disabled message object in the config array, or null when every entry
        /// is enabled; callers enable and fill that same object in place.
        /// </summary>
        private CustomCanRxMessage FindFreeSlot()
        {
            return session.Config.RxMessages.FirstOrDefault(m => !m.Enabled);
        }

        /// <summary>
        /// The entry is replaced by a new default instance rather than cleared field by field, so a
        /// wrapper that still points at the old object no longer refers to the config. msg must be
        /// an element of the array.
        /// </summary>
        private void ResetSlot(CustomCanRxMessage msg)
        {
            int idx = Array.IndexOf(session.Config.RxMessages, msg);
            session.Config.RxMessages[idx] = new CustomCanRxMessage();
        }

        /// <summary>Smallest CAN id from 1 up not already used by a message.</summary>
        private uint NextFreeId()
        {
            HashSet<uint> used = new HashSet<uint>(Items.Select(it => it.Message.CanId));
            uint id = 1;
            while (used.Contains(id)) id++;
            return id;
        }

        /// <summary>
        /// The default ID is shown as uppercase hex without a prefix (42 becomes "2A"); a cancelled
        /// InputBox returns an empty string, which the caller treats as "do nothing".
        /// </summary>
        private static string AskCanId(uint defaultId, string title)
        {
            return Interaction.InputBox(
                "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                title, defaultId.ToString("X"));
        }

        /// <summary>
        /// Three outcomes: blank input returns false silently, as a cancel; text that does not
        /// parse shows a warning; a parsed ID in reservedIds shows a warning and returns false. The
        /// X3 format pads to three digits, so 0x5 appears as 005.
        /// </summary>
        private bool TryParseCanIdWithMessage(string input, out uint canId)
        {
            canId = 0;
            if (string.IsNullOrWhiteSpace(input))
            {
                return false;
            }
            if (!CanIdParser.TryParse(input, out canId))
            {
                MessageBox.Show(this, "Invalid CAN ID. Please enter a valid hex value (0 to 1FFFFFFF).",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (reservedIds.Contains(canId))
            {
                MessageBox.Show(this, $"0x{canId:X3} is used by the selected OEM CAN stream.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        private void BtnAddMessage_Click(object sender, EventArgs e)
        {
            CustomCanRxMessage slot = FindFreeSlot();
            if (slot == null)
            {
                MessageBox.Show(this, "All 12 message slots are in use.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The free-slot check comes before the prompt, so the user is not asked for an ID that
            // could not be stored anyway.
            if (!TryParseCanIdWithMessage(AskCanId(NextFreeId(), "Add New CAN Message"), out uint id))
            {
                return;
            }
            // Any listed message with this ID blocks the add, including a multiplexed family;
            // frames are added to a family only through Add Frame.
            if (Items.Any(it => it.Message.CanId == id))
            {
                MessageBox.Show(this, $"A message with ID 0x{id:X3} already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            slot.Enabled = true;
            slot.CanId = id;
            slot.Extended = CanIdParser.IsExtended(id);
            // A new plain message always starts as little endian; the user can change it with the
            // Little Endian checkbox afterwards.
            slot.BigEndian = false;   // default little endian
            RefreshMessageList(slot);
        }

        private void BtnCreateMPMessage_Click(object sender, EventArgs e)
        {
            CustomCanRxMessage slot = FindFreeSlot();
            if (slot == null)
            {
                MessageBox.Show(this, "All 12 message slots are in use.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!TryParseCanIdWithMessage(Interaction.InputBox(
                    "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                    "New Multiplex Base Message", "100"), out uint id))
            {
                return;
            }
            // An existing base with the same ID turns this into an offer to add a frame: the base
            // is selected and BtnAddFrame_Click runs, which checks for a free slot again and asks
            // for the frame number.
            RxSlotItem existingBase = Items.FirstOrDefault(it => it.Message.CanId == id && it.IsMuxBase);
            if (existingBase != null)
            {
                if (MessageBox.Show(this,
                        "A multiplexed message with that ID already exists. Would you like to add a new sub-frame to it?",
                        "Add New CAN Message", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    lstboxMessages.SelectedItem = existingBase;
                    BtnAddFrame_Click(sender, e);
                }
                return;
            }
            // A plain message or another family member with the same ID still blocks a new base.
            if (Items.Any(it => it.Message.CanId == id))
            {
                MessageBox.Show(this, $"A message with ID 0x{id:X3} already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string startBit = Interaction.InputBox("Enter the Frame-ID bit start (0–63):",
                "Multiplex Frame ID Start", "0");
            if (string.IsNullOrWhiteSpace(startBit))
            {
                return;
            }
            // byte.TryParse already rejects negative numbers and values above 255; the extra check
            // limits the field's start to the 64 bit positions of an 8-byte frame.
            if (!byte.TryParse(startBit.Trim(), out byte frameIdBitStart) || frameIdBitStart > 63)
            {
                MessageBox.Show(this, "Invalid bit start. Please enter a value from 0 to 63.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            string bitLength = Interaction.InputBox("Enter the Frame-ID bit length (1–32):",
                "Multiplex Frame ID Length", "8");
            if (string.IsNullOrWhiteSpace(bitLength))
            {
                return;
            }
            // The multiplexer length is limited to 1–32 bits, the same range the DBC import checks
            // for multiplexors.
            if (!byte.TryParse(bitLength.Trim(), out byte frameIdBitLength) || frameIdBitLength < 1 || frameIdBitLength > 32)
            {
                MessageBox.Show(this, "Invalid bit length. Please enter a value from 1 to 32.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The slot is changed only after every prompt has succeeded, so cancelling any of them
            // leaves the slot disabled. The base always has MuxMatch 0.
            slot.Enabled = true;
            slot.CanId = id;
            slot.Extended = CanIdParser.IsExtended(id);
            slot.MuxEnabled = true;
            slot.MuxStartBit = frameIdBitStart;
            slot.MuxBitLength = frameIdBitLength;
            slot.MuxMatch = 0;
            RefreshMessageList(slot);
        }

        private void BtnAddFrame_Click(object sender, EventArgs e)
        {
            RxSlotItem baseItem = SelectedItem;
            if (baseItem == null || !baseItem.IsMuxBase)
            {
                MessageBox.Show(this, "Please select the Base (Frame ID = 0) of a multiplexed message before adding a frame.",
                    "Invalid Selection", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            CustomCanRxMessage slot = FindFreeSlot();
            if (slot == null)
            {
                MessageBox.Show(this, "All 12 message slots are in use.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The family includes the base, with MuxMatch 0. The suggestion is the smallest unused
            // value from 1 upwards: with frames {0, 1, 2, 4} it is 3, and the loop stops at 256 at
            // the latest.
            List<RxSlotItem> family = Items.Where(it => it.Message.CanId == baseItem.Message.CanId && it.Message.MuxEnabled).ToList();
            uint nextFrame = 1;
            while (family.Any(it => it.Message.MuxMatch == nextFrame) && nextFrame <= 255)
            {
                nextFrame++;
            }
            string newId = Interaction.InputBox("Enter new Frame ID (integer > 0):",
                "Add Multiplex Frame", nextFrame.ToString());
            if (string.IsNullOrWhiteSpace(newId))
            {
                return;
            }
            // Any positive uint is accepted, not only the suggestion; 0 is refused because that
            // value marks the base.
            if (!uint.TryParse(newId.Trim(), out uint frameId) || frameId == 0)
            {
                MessageBox.Show(this, "Invalid Frame ID. Please enter an integer greater than 0.", "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Each frame value may appear only once per family; together with the base rule this
            // keeps MuxMatch unique within a CAN ID.
            if (family.Any(it => it.Message.MuxMatch == frameId))
            {
                MessageBox.Show(this, $"Frame {frameId} already exists for CAN 0x{baseItem.Message.CanId:X3}.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The new frame copies ID, extended flag, endianness and multiplexer geometry from the
            // base, so every member of a family decodes the same frame-ID field.
            CustomCanRxMessage baseMsg = baseItem.Message;   // families share geometry & endianness
            slot.Enabled = true;
            slot.CanId = baseMsg.CanId;
            slot.Extended = baseMsg.Extended;   // the 29-bit extended ID lives in the base; frames inherit it
            slot.BigEndian = baseMsg.BigEndian;
            slot.MuxEnabled = true;
            slot.MuxStartBit = baseMsg.MuxStartBit;
            slot.MuxBitLength = baseMsg.MuxBitLength;
            slot.MuxMatch = frameId;
            RefreshMessageList(slot);
        }

        private void BtnDeleteMessage_Click(object sender, EventArgs e)
        {
            RxSlotItem item = SelectedItem;
            if (item == null)
            {
                MessageBox.Show(this, "Please select a message to delete.", "No Selection", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Three cases: a plain message or a single frame frees one slot, while a base deletes
            // its whole family, because frames cannot exist without the base that edits their
            // shared settings.
            if (!item.Message.MuxEnabled)
            {
                if (MessageBox.Show(this, $"Delete message {item}?", "Confirm Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                ResetSlot(item.Message);
            }
            else if (!item.IsMuxBase)
            {
                if (MessageBox.Show(this, $"Delete frame {item.Message.MuxMatch} of CAN 0x{item.Message.CanId:X3}?",
                        "Delete MP Frame", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                ResetSlot(item.Message);
            }
            else
            {
                List<RxSlotItem> family = Items.Where(it => it.Message.CanId == item.Message.CanId && it.Message.MuxEnabled)
                    .OrderBy(it => it.Message.MuxMatch).ToList();
                // The prompt lists the family in frame order, for example "[Base], Frame 1, Frame
                // 3".
                string all = string.Join(", ", family.Select(it => it.Message.MuxMatch == 0 ? "[Base]" : $"Frame {it.Message.MuxMatch}"));
                if (MessageBox.Show(this, "This will delete the Base (Frame 0) AND all its frames:\n" + all + "\n\nProceed?",
                        "Delete Entire MP Message", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }
                foreach (RxSlotItem fam in family)
                {
                    ResetSlot(fam.Message);
                }
            }
            // Called without reselect: the deleted objects were replaced in the array, so there is
            // nothing left to reselect and the list comes back with no selection.
            RefreshMessageList();
        }

        private void BtnChangeCANID_Click(object sender, EventArgs e)
        {
            RxSlotItem item = SelectedItem;
            if (item == null) return;
            if (!TryParseCanIdWithMessage(AskCanId(item.Message.CanId, "Change CAN ID"), out uint id))
            {
                return;
            }
            // This check must come before the collision test, because the message's own ID would
            // otherwise count as a duplicate of itself.
            if (id == item.Message.CanId) return;
            if (Items.Any(it => it.Message.CanId == id))
            {
                MessageBox.Show(this, $"A message with ID 0x{id:X3} already exists.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // FamilyOf returns a list built before the loop, so changing CanId inside the loop
            // cannot change which members are found.
            foreach (CustomCanRxMessage m in FamilyOf(item))   // ID change propagates to the whole MP family
            {
                m.CanId = id;
                m.Extended = CanIdParser.IsExtended(id);
            }
            RefreshMessageList(item.Message);
        }

        private void ChkLittleEnd_CheckedChanged(object sender, EventArgs e)
        {
            if (updatingSettings || SelectedItem == null) return;
            foreach (CustomCanRxMessage m in FamilyOf(SelectedItem))
            {
                // Checked means little endian, so BigEndian is the inverse; the value is written
                // to every family member so frames keep matching their base.
                m.BigEndian = !chkLittleEnd.Checked;
            }
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// Returns a single-element array for a plain message; for a multiplexed message it returns
        /// every listed entry with the same ID and MuxEnabled. ToList captures the set now, which
        /// BtnChangeCANID_Click depends on while it changes CanId on each member.
        /// </summary>
        private IEnumerable<CustomCanRxMessage> FamilyOf(RxSlotItem item)
        {
            if (!item.Message.MuxEnabled)
            {
                return new[] { item.Message };
            }
            return Items.Where(it => it.Message.CanId == item.Message.CanId && it.Message.MuxEnabled)
                        .Select(it => it.Message).ToList();
        }

        // ------------------------------------------------------------------ bit grid

        /// <summary>Draws the selected message's bit grid, its signals and the drag preview.</summary>
        private void PicCANMessageArea_Paint(object sender, PaintEventArgs e)
        {
            // Reserved rows and an empty selection both reach this branch, because SelectedItem is
            // null for both; the raw SelectedItem decides which placeholder is drawn.
            RxSlotItem item = SelectedItem;
            if (item == null)
            {
                // No message is being edited; a reserved OEM row gets an explanatory canvas.
                if (lstboxMessages.SelectedItem is CustomCanEditSession.ReservedStreamRow)
                    CanBitGridRenderer.DrawReservedState(e.Graphics, picCANMessageArea.ClientRectangle, Font);
                else
                    CanBitGridRenderer.DrawEmptyState(e.Graphics, picCANMessageArea.ClientRectangle, Font,
                        lstboxMessages.Items.Count > 0);
                return;
            }
            CustomCanRxMessage msg = item.Message;
            // The header shows the ID padded to four hex digits (0x7E0 becomes "0x07E0"), and the
            // multiplexer geometry is drawn with the grid so the protected field is visible.
            CanBitGridRenderer.DrawMessageGrid(e.Graphics, picCANMessageArea.Size, Font,
                "CAN", "0x" + msg.CanId.ToString("X4"),
                msg.MuxEnabled, msg.MuxStartBit, msg.MuxBitLength, msg.BigEndian);

            List<CanBitGridRenderer.SignalRender> signals = new List<CanBitGridRenderer.SignalRender>();
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                CustomCanRxSignal sig = msg.Signals[i];
                if (!sig.Enabled)
                {
                    continue;
                }
                // ColorIndex is the signal's array index rather than its position among enabled
                // signals, so a signal keeps its colour when earlier signals are deleted.
                signals.Add(new CanBitGridRenderer.SignalRender
                {
                    StartBit = sig.StartBit, BitLength = sig.BitLength, BigEndian = msg.BigEndian,
                    Label = SignalLabel(sig), ColorIndex = i, Selected = i == selectedSignalIndex,
                });
            }
            CanBitGridRenderer.DrawSignals(e.Graphics, picCANMessageArea.Size, Font, signals);

            if (isDragging)
            {
                // same grow rule as valid releases, so the preview shows exactly what release will create
                IEnumerable<int> preview;
                bool pvValid;
                // A span that cannot be computed is previewed as just the two end bits in the
                // invalid style; a computed span is invalid if any of its cells overlaps another
                // signal or the multiplexer field.
                if (CanBitGridRenderer.TryComputeSpan(dragStartBit, dragCurrentBit, msg.BigEndian,
                        out int pStart, out int pLen))
                {
                    List<int> cand = new List<int>(CanBitGridRenderer.EnumerateSpan(pStart, pLen, msg.BigEndian));
                    HashSet<int> occ = OccupiedCells(msg);
                    pvValid = !cand.Any(occ.Contains);
                    preview = cand;
                }
                else { preview = new[] { dragStartBit, dragCurrentBit }; pvValid = false; }
                CanBitGridRenderer.DrawDragPreview(e.Graphics, picCANMessageArea.Size, preview, pvValid);
            }
        }

        /// <summary>
        /// DstLinkId 0 means no channel is bound; an ID with no matching link, or no device model,
        /// shows as "Ch" and the number.
        /// </summary>
        private string SignalLabel(CustomCanRxSignal sig)
        {
            if (sig.DstLinkId == 0) return "(no channel)";
            DataLinkModel link = session.ApplicationModel.DeviceDataModel?.GetDataLink(sig.DstLinkId);
            return link == null ? $"Ch {sig.DstLinkId}" : link.Name;
        }

        // ------------------------------------------------------------------ selection / creation

        private bool isDragging;
        /// <summary>
        /// dragMoved becomes true once the pointer leaves a 4-pixel box around dragStartPoint;
        /// dragStartBit and dragCurrentBit are grid bit indexes from BitFromPoint, not pixels.
        /// </summary>
        private bool dragMoved;
        private Point dragStartPoint;
        private int dragStartBit;
        private int dragCurrentBit;

        /// <summary>
        /// Union of the cells of every enabled signal and, for multiplexed messages, the frame-ID
        /// field; excludeSignalIndex lets one signal be left out of the set.
        /// </summary>
        private HashSet<int> OccupiedCells(CustomCanRxMessage msg, int excludeSignalIndex = -1)
        {
            HashSet<int> occ = new HashSet<int>();
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                if (i == excludeSignalIndex || !msg.Signals[i].Enabled) continue;
                foreach (int b in CanBitGridRenderer.EnumerateSpan(msg.Signals[i].StartBit, msg.Signals[i].BitLength, msg.BigEndian))
                    occ.Add(b);
            }
            if (msg.MuxEnabled)
                foreach (int b in CanBitGridRenderer.EnumerateSpan(msg.MuxStartBit, msg.MuxBitLength, msg.BigEndian))
                    occ.Add(b);
            return occ;
        }

        /// <summary>
        /// Returns the index of the first enabled signal whose span contains the bit, or -1 when
        /// the bit is free.
        /// </summary>
        private int SignalIndexAtBit(CustomCanRxMessage msg, int bit)
        {
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                CustomCanRxSignal sig = msg.Signals[i];
                if (sig.Enabled
                    && CanBitGridRenderer.EnumerateSpan(sig.StartBit, sig.BitLength, msg.BigEndian).Contains(bit))
                    return i;
            }
            return -1;
        }

        /// <summary>Click = select a signal; left-drag on empty bits = create one.</summary>
        private void PicCANMessageArea_MouseDown(object sender, MouseEventArgs e)
        {
            RxSlotItem item = SelectedItem;
            if (item == null)
            {
                return; // no message selected — nothing to edit (placeholder canvas is read-only)
            }
            CustomCanRxMessage msg = item.Message;
            // A negative bit means the click missed the grid; that clears the signal selection and
            // unbinds the property grid.
            int bit = CanBitGridRenderer.BitFromPoint(e.Location, picCANMessageArea.Size);
            if (bit < 0)
            {
                selectedSignalIndex = -1;
                BindSignalPane();
                picCANMessageArea.Invalidate();
                return;
            }
            int hitIndex = SignalIndexAtBit(msg, bit);

            // A right-click only selects a signal and opens the delete menu; on a free bit it does
            // nothing and never starts a drag.
            if (e.Button == MouseButtons.Right)
            {
                if (hitIndex >= 0)
                {
                    selectedSignalIndex = hitIndex;
                    BindSignalPane();
                    picCANMessageArea.Invalidate();
                    signalContextMenu.Show(picCANMessageArea, e.Location);
                }
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            // A left-click on a signal selects it for the property grid without starting a drag,
            // so existing signals cannot be resized by dragging.
            if (hitIndex >= 0)
            {
                selectedSignalIndex = hitIndex;
                BindSignalPane();
                picCANMessageArea.Invalidate();
                return;
            }
            // empty cell: the multiplexer field is protected
            if (msg.MuxEnabled && CanBitGridRenderer.EnumerateSpan(msg.MuxStartBit, msg.MuxBitLength, msg.BigEndian).Contains(bit))
            {
                MessageBox.Show(this, "This bit range is reserved for the multiplex Frame ID and cannot be edited.",
                    "Protected Range", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A drag starts only on a free bit outside the multiplexer field; the start and
            // current bits begin equal, so a click without movement previews a single cell.
            selectedSignalIndex = -1;
            isDragging = true;
            dragMoved = false;
            dragStartPoint = e.Location;
            dragStartBit = bit;
            dragCurrentBit = bit;
            picCANMessageArea.Invalidate();
        }

        private void PicCANMessageArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging)
            {
                return;
            }
            // Movement beyond 4 pixels on either axis marks a real drag; MouseUp creates nothing
            // for a plain click.
            if (Math.Abs(e.X - dragStartPoint.X) > 4 || Math.Abs(e.Y - dragStartPoint.Y) > 4)
            {
                dragMoved = true;
            }
            int bit = CanBitGridRenderer.BitFromPoint(e.Location, picCANMessageArea.Size);
            // Positions outside the grid are ignored, so dragCurrentBit keeps the last valid bit,
            // and the grid repaints only when the bit under the pointer changes.
            if (bit >= 0 && bit != dragCurrentBit)
            {
                dragCurrentBit = bit;
                picCANMessageArea.Invalidate();
            }
        }

        private void PicCANMessageArea_MouseUp(object sender, MouseEventArgs e)
        {
            if (!isDragging || e.Button != MouseButtons.Left)
            {
                return;
            }
            // The drag is ended before any other check, so every early return below also ends it.
            isDragging = false;
            RxSlotItem item = SelectedItem;
            if (item == null || !dragMoved)
            {
                picCANMessageArea.Invalidate();
                return;
            }
            CustomCanRxMessage msg = item.Message;
            if (!CanBitGridRenderer.TryComputeSpan(dragStartBit, dragCurrentBit, msg.BigEndian, out int startBit, out int length))
            {
                picCANMessageArea.Invalidate();
                return;
            }
            // a span overlapping an existing signal or the mux field creates nothing
            List<int> cand = new List<int>(CanBitGridRenderer.EnumerateSpan(startBit, length, msg.BigEndian));
            HashSet<int> occ = OccupiedCells(msg);
            if (cand.Any(occ.Contains))
            {
                picCANMessageArea.Invalidate();
                return;
            }
            // The new signal goes into the first disabled entry of the message's signal array.
            int freeIndex = -1;
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                if (!msg.Signals[i].Enabled)
                {
                    freeIndex = i;
                    break;
                }
            }
            if (freeIndex < 0)
            {
                MessageBox.Show(this, "All 8 signals are in use for this message.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                picCANMessageArea.Invalidate();
                return;
            }
            // Only position and length are set; the other properties keep their defaults until the
            // user edits them in the property grid, including the unbound channel.
            msg.Signals[freeIndex] = new CustomCanRxSignal
            {
                Enabled = true,
                StartBit = (byte)startBit,
                BitLength = (byte)length,
            };
            // The new signal is selected and bound right away so its properties can be filled in,
            // and the list's validity mark is updated because the message changed.
            selectedSignalIndex = freeIndex;
            BindSignalPane();
            RefreshSelectedValidity();
            picCANMessageArea.Invalidate();
        }

        private readonly ContextMenuStrip signalContextMenu;

        private void SignalContextDelete_Click(object sender, EventArgs e)
        {
            RxSlotItem item = SelectedItem;
            if (item == null || selectedSignalIndex < 0)
            {
                return;
            }
            // The entry is replaced with a default signal, so its cells become free; selection is
            // cleared before rebinding so the grid does not show the removed signal.
            item.Message.Signals[selectedSignalIndex] = new CustomCanRxSignal();
            selectedSignalIndex = -1;
            BindSignalPane();
            RefreshSelectedValidity();
            picCANMessageArea.Invalidate();
        }

        /// <summary>
        /// reservedIds serves the set lookups in ID entry, import and the validator; reservedList
        /// keeps the full records for the reserved list rows. OnReservedIdsReceived refills both
        /// together.
        /// </summary>
        private readonly HashSet<uint> reservedIds = new HashSet<uint>();
        private readonly List<ReservedCanId> reservedList = new List<ReservedCanId>();

        private void RefreshSelectedValidity()
        {
            RxSlotItem item = SelectedItem;
            if (item != null)
            {
                // Only the selected message is revalidated, since signal edits change only that
                // message; Invalidate repaints the list so its ✗ mark updates.
                item.Valid = CustomCanValidator.ValidateRx(item.Message, id => session.ResolveLink(id), reservedIds).IsValid;
                lstboxMessages.Invalidate();
            }
        }

        // ------------------------------------------------------------------ property pane

        private RxSignalPropertyAdapter signalAdapter;
        /// <summary>
        /// -1 means no signal is selected; any other value is an index into the selected message's
        /// Signals array.
        /// </summary>
        private int selectedSignalIndex = -1;
        private RxTestFrameForm testFrameForm;

        /// <summary>
        /// The previous adapter's Changed handler is removed before a new one is made, so edits
        /// through a stale adapter no longer trigger refreshes. The adapter is built around the
        /// signal object, so it is rebuilt whenever that object is replaced.
        /// </summary>
        private void BindSignalPane()
        {
            if (signalAdapter != null)
            {
                signalAdapter.Changed -= SignalAdapter_Changed;
                signalAdapter = null;
            }
            RxSlotItem item = SelectedItem;
            if (item != null && selectedSignalIndex >= 0)
            {
                signalAdapter = new RxSignalPropertyAdapter(item.Message.Signals[selectedSignalIndex], session.ApplicationModel);
                signalAdapter.Changed += SignalAdapter_Changed;
            }
            propertyGrid1.SelectedObject = signalAdapter;
        }

        private void ShowTestFrame()
        {
            // At most one test window exists at a time; the selection callback is read each time
            // it is needed, so the test form follows the editor's current message instead of a
            // snapshot.
            if (testFrameForm == null || testFrameForm.IsDisposed)
            {
                testFrameForm = new RxTestFrameForm(session, () => SelectedItem?.Message);
                testFrameForm.Show(this);   // modeless, side by side with the edit form
            }
            else
            {
                testFrameForm.Focus();
            }
        }

        private void SignalAdapter_Changed(object sender, EventArgs e)
        {
            // Adapter edits can change validity, signal layout and derived properties, so the list
            // mark, the grid and the property grid are all refreshed.
            RefreshSelectedValidity();
            picCANMessageArea.Invalidate();
            propertyGrid1.Refresh();
        }

        // ------------------------------------------------------------------ DBC bridge

        /// <summary>Imports a .dbc file as receive messages. Ids used by an OEM stream are skipped;
        /// ids already in use are replaced only after confirmation.</summary>
        private void ImportDbc_Click(object sender, EventArgs e)
        {
            string path;
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "DBC files (*.dbc)|*.dbc|All files (*.*)|*.*";
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                path = dlg.FileName;
            }
            Dbc dbc;
            try
            {
                // Parser errors are reported and end the import before the slot array is touched.
                dbc = Parser.ParseFromPath(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not parse the DBC file:\n" + ex.Message,
                    "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (!dbc.Messages.Any())
            {
                MessageBox.Show(this, "No messages were found in the DBC file.",
                    "Import Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            List<KeyValuePair<DbcParserLib.Model.Message, List<DbcParserLib.Model.Signal>>> picks;
            using (DbcImportDialog pick = new DbcImportDialog(dbc.Messages))
            {
                if (pick.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Each pick pairs a DBC message with the signals chosen for it in the dialog; only
                // those signals are imported.
                picks = pick.GetSelection();
            }
            if (picks.Count == 0)
            {
                return;
            }

            int imported = 0;
            int skipped = 0;
            List<string> dropped = new List<string>();

            foreach (KeyValuePair<DbcParserLib.Model.Message, List<DbcParserLib.Model.Signal>> pick in picks)
            {
                DbcParserLib.Model.Message dbcMsg = pick.Key;
                List<DbcParserLib.Model.Signal> dbcSignals = pick.Value;
                // Example: 0x98FF1234 & 0x1FFFFFFF gives 0x18FF1234, the 29-bit ID that is checked
                // and stored.
                uint canId = dbcMsg.ID & 0x1FFFFFFFu; // strip DBC extended-frame flag

                if (reservedIds.Contains(canId))
                {
                    // ids owned by the selected OEM stream are never imported
                    skipped++;
                    dropped.Add($"0x{canId:X3}: used by the selected OEM CAN stream");
                    continue;
                }

                // Every listed entry with the ID collides, so replacing a multiplexed ID resets
                // the whole family; the list is rebuilt right away so later picks' collision
                // checks see the freed slots.
                List<RxSlotItem> collisions = Items.Where(it => it.Message.CanId == canId).ToList();
                if (collisions.Count > 0)
                {
                    if (MessageBox.Show(this, $"A message with ID 0x{canId:X3} already exists. Replace it?",
                            "CAN ID Conflict", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        skipped++;
                        continue;
                    }
                    foreach (RxSlotItem victim in collisions)
                    {
                        ResetSlot(victim.Message);    // free the slot
                    }
                    RefreshMessageList();
                }

                // The multiplexor is the signal marked exactly "M". The sample is the first other
                // signal, or the multiplexor if it is the only one; the sample's ByteOrder fixes
                // the message's order, and a message with no signals gets littleEndian false.
                DbcParserLib.Model.Signal mux = dbcSignals.FirstOrDefault(
                    s => string.Equals(s.Multiplexing, "M", StringComparison.Ordinal));
                DbcParserLib.Model.Signal sample = dbcSignals.FirstOrDefault(s => !ReferenceEquals(s, mux)) ?? mux;
                bool littleEndian = sample != null && sample.ByteOrder == 0;
                List<DbcParserLib.Model.Signal> plain = new List<DbcParserLib.Model.Signal>();
                // A sorted map makes the frame slots be created in ascending frame value.
                SortedDictionary<uint, List<DbcParserLib.Model.Signal>> frames =
                    new SortedDictionary<uint, List<DbcParserLib.Model.Signal>>();
                foreach (DbcParserLib.Model.Signal sig in dbcSignals)
                {
                    if (ReferenceEquals(sig, mux))
                    {
                        continue;
                    }
                    // A signal whose ByteOrder differs from the sample's is dropped with a note,
                    // because the message has one endianness for all its signals.
                    if ((sig.ByteOrder == 0) != littleEndian)
                    {
                        dropped.Add($"{dbcMsg.Name}.{sig.Name}: mixed endianness in one message is not supported");
                        continue;
                    }
                    string multiplexing = sig.Multiplexing;
                    uint frameId;
                    // "m12" becomes frame 12; a marker whose remainder is not a number, such as a
                    // bare "m", makes the signal a plain one.
                    if (!string.IsNullOrEmpty(multiplexing)
                        && multiplexing.StartsWith("m", StringComparison.OrdinalIgnoreCase)
                        && uint.TryParse(multiplexing.Substring(1), out frameId))
                    {
                        List<DbcParserLib.Model.Signal> list;
                        if (!frames.TryGetValue(frameId, out list))
                        {
                            frames[frameId] = list = new List<DbcParserLib.Model.Signal>();
                        }
                        list.Add(sig);
                    }
                    else
                    {
                        plain.Add(sig);
                    }
                }

                // Without a multiplexor the pick becomes one plain slot; a full slot array counts
                // it as skipped with a note.
                if (mux == null)
                {
                    CustomCanRxMessage slot = FindFreeSlot();
                    if (slot == null)
                    {
                        skipped++;
                        dropped.Add($"0x{canId:X3}: no free message slots");
                        continue;
                    }
                    slot.Enabled = true;
                    slot.CanId = canId;
                    slot.Extended = dbcMsg.IsExtID || CanIdParser.IsExtended(canId);
                    // Slots get BigEndian equal to littleEndian, so a sample with ByteOrder 0
                    // produces a big-endian slot.
                    slot.BigEndian = littleEndian;
                    FillSlotSignals(slot, plain, dbcMsg.Name, dropped);
                    imported++;
                }
                else
                {
                    // The same limits as the manual dialog: start 0–63 and length 1–32; a
                    // multiplexor outside them skips the whole message.
                    if (mux.StartBit > 63 || mux.Length < 1 || mux.Length > 32)
                    {
                        skipped++;
                        dropped.Add($"0x{canId:X3}: multiplexor does not fit (start {mux.StartBit}, length {mux.Length})");
                        continue;
                    }
                    // A multiplexor with no branch signals still produces one slot, a base with
                    // frame 0 that holds only the plain signals.
                    if (frames.Count == 0)
                    {
                        frames[0] = new List<DbcParserLib.Model.Signal>();   // a declared mux with no branch signals
                    }
                    // Each frame value takes its own slot; a frame that finds no free slot is
                    // noted but not counted as skipped, while imported counts slots rather than
                    // DBC messages.
                    foreach (KeyValuePair<uint, List<DbcParserLib.Model.Signal>> fam in frames)
                    {
                        CustomCanRxMessage slot = FindFreeSlot();
                        if (slot == null)
                        {
                            dropped.Add($"0x{canId:X3} frame {fam.Key}: no free message slots");
                            continue;
                        }
                        slot.Enabled = true;
                        slot.CanId = canId;
                        slot.Extended = dbcMsg.IsExtID || CanIdParser.IsExtended(canId);
                        slot.BigEndian = littleEndian;
                        slot.MuxEnabled = true;
                        slot.MuxStartBit = (byte)mux.StartBit;
                        slot.MuxBitLength = (byte)mux.Length;
                        slot.MuxMatch = fam.Key;
                        List<DbcParserLib.Model.Signal> all = new List<DbcParserLib.Model.Signal>(fam.Value);
                        all.AddRange(plain);   // DBC non-multiplexed signals sit in every frame
                        FillSlotSignals(slot, all, dbcMsg.Name, dropped);
                        imported++;
                    }
                }
            }

            RefreshMessageList();
            // The counts are slots added and picks skipped; only the first 15 notes are listed,
            // followed by how many remain.
            string summary = $"DBC import complete:\n✅ {imported} message slots added\n⏭ {skipped} skipped";
            if (dropped.Count > 0)
            {
                summary += "\n\nNotes:\n" + string.Join("\n", dropped.Take(15));
                if (dropped.Count > 15)
                    summary += $"\n… and {dropped.Count - 15} more";
            }
            MessageBox.Show(this, summary, "Import Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>Copies DBC signals into a slot's 8 signal slots.</summary>
        private void FillSlotSignals(CustomCanRxMessage slot, List<DbcParserLib.Model.Signal> dbcSignals,
                                     string messageName, List<string> dropped)
        {
            // Signals are written from index 0 upward; filled moves forward only for signals that
            // are actually stored, so a rejected signal does not leave a gap.
            int filled = 0;
            foreach (DbcParserLib.Model.Signal sig in dbcSignals)
            {
                if (filled >= slot.Signals.Length)
                {
                    dropped.Add($"{messageName}.{sig.Name}: more than 8 signals in one message");
                    continue;
                }
                // Range checks against an 8-byte frame: start 0–63 and length 1–64.
                if (sig.StartBit > 63 || sig.Length < 1
                    || sig.Length > 64)
                {
                    dropped.Add($"{messageName}.{sig.Name}: does not fit an 8-byte frame");
                    continue;
                }
                // Only Unsigned/Signed/Float32 are supported; 64-bit floats are dropped.
                CustomCanSignalFormat format = CustomCanSignalFormat.Unsigned;
                // Doubles are rejected before the float check; any value type other than float,
                // double or signed is imported as Unsigned.
                if (sig.ValueType == DbcParserLib.Model.DbcValueType.IEEEDouble)
                {
                    dropped.Add($"{messageName}.{sig.Name}: 64-bit float signals are not supported");
                    continue;
                }
                if (sig.ValueType == DbcParserLib.Model.DbcValueType.IEEEFloat)
                {
                    if (sig.Length != 32)
                    {
                        dropped.Add($"{messageName}.{sig.Name}: float signals must be 32 bits");
                        continue;
                    }
                    format = CustomCanSignalFormat.Float32;
                }
                else if (sig.ValueType == DbcParserLib.Model.DbcValueType.Signed)
                    format = CustomCanSignalFormat.Signed;
                // Factor and offset are narrowed from double to float for Mult and Offset.
                slot.Signals[filled++] = new CustomCanRxSignal
                {
                    Enabled = true,
                    StartBit = (byte)sig.StartBit,
                    BitLength = (byte)sig.Length,
                    Format = format,
                    Mult = (float)sig.Factor,
                    Offset = (float)sig.Offset,
                    DstLinkId = 0,   // channels are bound after import in the grid
                };
            }
        }

        /// <summary>Exports all receive messages as a .dbc file.</summary>
        private void ExportDbc_Click(object sender, EventArgs e)
        {
            // Only config entries are exported, in list order (by ID, then frame); reserved stream
            // rows never are.
            List<CustomCanRxMessage> exportable = Items.Select(it => it.Message).ToList();
            if (exportable.Count == 0)
            {
                MessageBox.Show(this, "There are no messages to export.", "Export DBC",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "DBC files (*.dbc)|*.dbc|All files (*.*)|*.*";
                dlg.RestoreDirectory = true;
                dlg.FileName = "custom-can-inputs.dbc";
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // The channel-name callback returns null when there is no device model or no
                    // matching link; write errors are shown rather than passed on.
                    System.IO.File.WriteAllText(dlg.FileName, DbcExporter.ExportRx(
                        exportable,
                        id => session.ApplicationModel.DeviceDataModel?.GetDataLink(id)?.Name));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Could not write the DBC file:\n" + ex.Message,
                        "Export Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        // ------------------------------------------------------------------ save/cancel

        private void BtnFinish_Click(object sender, EventArgs e)
        {
            // Only this path calls SaveAndStore; Cancel just closes with DialogResult.Cancel.
            session.SaveAndStore();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
