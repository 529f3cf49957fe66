/*
 * Edits the custom CAN transmit configuration held by a CustomCanEditSession: a fixed array of
 * message slots, each with its own array of signals, changed in place as the user works. The list
 * shows one wrapper per enabled slot, sorted by CAN ID, plus read-only rows for reserved OEM
 * stream IDs. The selected row drives the bit grid, the variable pane and the message pane.
 * Dragging across free grid cells creates a signal, and DBC files can be imported into free slots
 * or exported. Reserved IDs arrive through a global event, a 500 ms timer polls device status, and
 * Save + Close calls SaveAndStore.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Events;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Forms.Logging.LogReview;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Themes;
using FENLAVIK.Util.Events;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// CAN Output wizard: edits up to 12 custom TX message slots.
    /// </summary>
    internal sealed class CustomCanOutputForm : Form
    {
        /// <summary>
        /// Shown in the offset, multiplier and fixed-value boxes when no variable is selected; it
        /// does not parse as a float, so it can never be stored as a value.
        /// </summary>
        private const string EmptyFieldText = "-";

        /// <summary>
        /// Wraps one enabled config slot for the list box. Every RefreshMessageList makes new
        /// wrappers, so code that must find the same message again compares the Message reference,
        /// not the wrapper.
        /// </summary>
        private sealed class TxSlotItem
        {
            /// <summary>
            /// Position of the message in the session's TxMessages array, kept apart from the list
            /// position because the list is sorted by CAN ID; it also picks this slot's bit in the
            /// configuration-error value read while drawing.
            /// </summary>
            public int SlotIndex;
            public CustomCanTxMessage Message;
            /// <summary>
            /// Result of CustomCanValidator.ValidateTx; false draws a ✗ before the ID. It is
            /// recomputed for all items on refresh and for the selected one by
            /// RefreshSelectedValidity.
            /// </summary>
            public bool Valid = true;

            /// <summary>
            /// Used for the list text and the delete prompt: the ID as formatted by CanIdParser,
            /// with a 0x prefix.
            /// </summary>
            public override string ToString() => $"0x{CanIdParser.Format(Message.CanId)}";
        }

        /// <summary>
        /// Owns the configuration being edited, the data-link lookups, the link values polled for
        /// status and the save; every edit in this form writes into its Config objects directly.
        /// </summary>
        private readonly CustomCanEditSession _session;

        // Menu.
        private readonly MenuStrip _menuStrip;

        // CAN message area (bit grid) + actual CAN settings.
        private readonly PictureBox _canMessageArea;
        private readonly GroupBox _grpVariableSettings;
        private readonly GroupBox _grpMessageSettings;
        private readonly Label _lblCanMessageId;
        private readonly Button _btnChangeCanId;
        private readonly CheckBox _chkExtended;
        private readonly ComboBox _cmbSendMode;
        private readonly Label _lblSendFreq;
        private readonly NumericUpDown _numSendFreq;
        private readonly Label _lblBroadcastTrigger;
        private readonly Button _btnChangeBroadcastTrigger;
        private readonly Label _lblMessageSettingsHint;

        // Messages list.
        private readonly ListBox _lstMessages;
        private readonly Button _btnAddMessage;
        private readonly Button _btnDeleteMessage;
        private readonly Button _btnFinish;
        private readonly Button _btnCancel;

        // Variable settings.
        private ComboBox _cmbEndian;
        private ComboBox _cmbSigned;
        private TextBox _txtOffset;
        private TextBox _txtMultiplier;
        private Label _lblFixedValue;
        private TextBox _txtDefaultValue;
        private Label _lblAsHex;
        private Label _lblHexDefault;
        private Label _lblVariableDataSource;
        private Button _btnSetDataSourceForVariable;
        private Button _btnDeleteVariable;
        /// <summary>
        /// Set while BindSignalPane loads the editors, so the change events it triggers do not
        /// write half-loaded values back into the signal.
        /// </summary>
        private bool _updatingSignal;
        /// <summary>
        /// Single non-modal test frame window; it is given a delegate that returns the currently
        /// selected message, or null, rather than a fixed message.
        /// </summary>
        private TxTestFrameForm _testFrameForm;

        // Message settings.
        private bool _updatingSettings;

        // Status.
        private readonly Timer _statusTimer;
        private readonly ToolStripLabel _statusLabel;
        private readonly ToolStripLabel _countersLabel;

        // Interactive drag state in the CAN map.
        private bool _isDragging;
        /// <summary>
        /// Becomes true once the pointer moves more than 4 pixels from the press point; a release
        /// without it creates no variable.
        /// </summary>
        private bool _dragMoved;
        private Point _dragStartPoint;
        private int _dragStartBit;
        private int _dragCurrentBit;
        /// <summary>
        /// Index into the selected message's Signals array, or -1 for none; it is an array
        /// position, so it is only meaningful for the message that is selected and is reset
        /// whenever the list selection changes.
        /// </summary>
        private int _selectedSignalIndex = -1;
        private readonly ContextMenuStrip _signalContextMenu;

        /// <summary>
        /// Reserved IDs for quick lookups when checking a typed or imported ID and when validating;
        /// rebuilt together with _reservedList on each reply.
        /// </summary>
        private readonly HashSet<uint> _reservedIds = new HashSet<uint>();
        /// <summary>
        /// Full reserved entries in reply order, kept for their StreamTransmits and SecondaryStream
        /// fields, which decide which read-only rows the list shows.
        /// </summary>
        private readonly List<ReservedCanId> _reservedList = new List<ReservedCanId>();
        /// <summary>
        /// Last configuration-error value seen by StatusTimer_Tick; starting at -1 makes the first
        /// tick repaint the list for any non-negative reading.
        /// </summary>
        private int _lastCfgErr = -1;

        /// <summary>
        /// Builds every control in code at 96-DPI coordinates that AutoScaleMode.Dpi scales, wires
        /// the handlers, then asks the session for reserved IDs, starts the status timer and binds
        /// the empty panes. BuildVariableSettings must create the editor fields before
        /// ApplyModernTheme styles them.
        /// </summary>
        public CustomCanOutputForm(IApplicationModel applicationModel)
        {
            _session = new CustomCanEditSession(applicationModel);

            Text = "CAN Output Messages Wizard";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            LogReviewFormIcons.Apply(this);
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScaleDimensions = new SizeF(96f, 96f);
            ClientSize = new Size(1134, 514);
            // The designed size becomes the lower bound, so shrinking the window cannot clip the
            // fixed-position controls.
            MinimumSize = Size;

            _menuStrip = new MenuStrip();
            var exportMenu = new ToolStripMenuItem("&Export DBC File");
            exportMenu.Click += ExportDbc_Click;
            var importMenu = new ToolStripMenuItem("&Import DBC File");
            importMenu.Click += ImportDbc_Click;
            var testFrameMenu = new ToolStripMenuItem("&Test Frame…");
            testFrameMenu.Click += (_, __) => ShowTestFrame();
            _menuStrip.Items.Add(importMenu);
            _menuStrip.Items.Add(exportMenu);
            _menuStrip.Items.Add(testFrameMenu);
            // The status and counters labels sit at the right end of the menu strip and are
            // rewritten by StatusTimer_Tick.
            _statusLabel = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
            _countersLabel = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
            _menuStrip.Items.Add(_statusLabel);
            _menuStrip.Items.Add(_countersLabel);
            MainMenuStrip = _menuStrip;

            _canMessageArea = new PictureBox
            {
                Location = new Point(12, 33),
                Size = new Size(505, 474),
                BackColor = Color.Silver,
                BorderStyle = BorderStyle.Fixed3D,
                TabStop = false
            };
            _canMessageArea.Paint += PicCANMessageArea_Paint;
            _canMessageArea.MouseDown += PicCANMessageArea_MouseDown;
            _canMessageArea.MouseMove += PicCANMessageArea_MouseMove;
            _canMessageArea.MouseUp += PicCANMessageArea_MouseUp;

            // Its one item deletes the variable under a right-click; PicCANMessageArea_MouseDown
            // selects that variable before showing the menu.
            _signalContextMenu = new ContextMenuStrip();
            _signalContextMenu.Items.Add("Delete Variable", null, SignalContextDelete_Click);

            // SIGNAL PARAMETERS (actual CAN settings)
            _grpVariableSettings = new GroupBox
            {
                Text = "CAN Variable Settings for: Select a Variable",
                Location = new Point(523, 33),
                Size = new Size(339, 377),
                ForeColor = Color.Black,
                Enabled = false
            };
            // Creates the editors inside _grpVariableSettings; ApplyModernTheme and BindSignalPane
            // both touch those fields, so this must run first.
            BuildVariableSettings();

            // Hidden at first; UpdateSettingsGroup makes it visible for every selection state,
            // including none.
            _grpMessageSettings = new GroupBox
            {
                Text = "Message Settings",
                Location = new Point(868, 33),
                Size = new Size(258, 231),
                ForeColor = Color.Black,
                Visible = false
            };
            _lblMessageSettingsHint = new Label
            {
                Text = "Managed by the OEM CAN stream.",
                Location = new Point(8, 168),
                Size = new Size(244, 57),
                Visible = false
            };
            _grpMessageSettings.Controls.Add(_lblMessageSettingsHint);
            var lblIdCap = new Label { Text = "MSG ID: 0x", Location = new Point(15, 46), Size = new Size(63, 15) };
            _lblCanMessageId = new Label { Text = "000", Location = new Point(78, 46), Size = new Size(46, 15), Font = new Font("Segoe UI", 9f, FontStyle.Bold) };
            _btnChangeCanId = new Button { Text = "Change", Location = new Point(126, 42), Size = new Size(75, 23) };
            _btnChangeCanId.Click += BtnChangeCANID_Click;
            // Display only: AutoCheck is off and the box is disabled; it mirrors the message's
            // Extended flag, which is set from the ID whenever the ID changes.
            _chkExtended = new CheckBox { Text = "Extended ID", Location = new Point(18, 72), Size = new Size(88, 19), AutoCheck = false, Enabled = false };
            var lblSendMode = new Label { Text = "Send Mode:", Location = new Point(8, 100), Size = new Size(70, 15) };
            _cmbSendMode = new ComboBox { Location = new Point(84, 97), Size = new Size(149, 23), DropDownStyle = ComboBoxStyle.DropDownList };
            // The items are the enum values themselves, so SelectedItem can be set from a
            // message's Mode and cast straight back to CustomCanTxMode.
            _cmbSendMode.Items.AddRange(new object[] { CustomCanTxMode.Periodic, CustomCanTxMode.EventDrivenPeriodic, CustomCanTxMode.EventDrivenOneShot });
            _cmbSendMode.SelectedIndexChanged += CmbSendMode_SelectedIndexChanged;
            _lblSendFreq = new Label { Text = "Send Freq.:", Location = new Point(15, 128), Size = new Size(65, 15) };
            // The same 1 to 1000 range is used to clamp the stored FreqHz in UpdateSettingsGroup.
            _numSendFreq = new NumericUpDown { Location = new Point(86, 126), Size = new Size(56, 23), Minimum = 1, Maximum = 1000, Value = 10 };
            _numSendFreq.ValueChanged += NumSendFreq_ValueChanged;
            _lblBroadcastTrigger = new Label { Text = "No Trigger Set", Location = new Point(8, 171), Size = new Size(244, 21), BorderStyle = BorderStyle.Fixed3D, TextAlign = ContentAlignment.MiddleLeft };
            _btnChangeBroadcastTrigger = new Button { Text = "Set Broadcast Trigger", Location = new Point(8, 196), Size = new Size(244, 29) };
            _btnChangeBroadcastTrigger.Click += BtnChangeBroadcastTrigger_Click;
            _grpMessageSettings.Controls.Add(lblIdCap);
            _grpMessageSettings.Controls.Add(_lblCanMessageId);
            _grpMessageSettings.Controls.Add(_btnChangeCanId);
            _grpMessageSettings.Controls.Add(_chkExtended);
            _grpMessageSettings.Controls.Add(lblSendMode);
            _grpMessageSettings.Controls.Add(_cmbSendMode);
            _grpMessageSettings.Controls.Add(_lblSendFreq);
            _grpMessageSettings.Controls.Add(_numSendFreq);
            _grpMessageSettings.Controls.Add(_lblBroadcastTrigger);
            _grpMessageSettings.Controls.Add(_btnChangeBroadcastTrigger);

            // CAN MESSAGES AVAILABLE
            _lstMessages = new ListBox
            {
                Location = new Point(867, 270),
                Size = new Size(258, 154),
                DrawMode = DrawMode.OwnerDrawFixed,
            };
            // Row height is measured once: the larger of a DPI-scaled floor and the font height
            // plus DPI-scaled padding. At 96 DPI the floor is 24 pixels and the padding 8, so a
            // font about 16 pixels high gives 24-pixel rows; at 144 DPI they become 36 and 12.
            using (var measureGraphics = _lstMessages.CreateGraphics())
            {
                int horizontalPadding = Math.Max(4, (int)Math.Round(8f * VisualDesignerTheme.Dpi(this) / 96f));
                int minRowHeight = Math.Max(18, (int)Math.Round(24f * VisualDesignerTheme.Dpi(this) / 96f));
                _lstMessages.ItemHeight = Math.Max(minRowHeight, (int)Math.Ceiling(_lstMessages.Font.GetHeight(measureGraphics) + horizontalPadding));
            }
            _lstMessages.DrawItem += LstboxMessages_DrawItem;
            _lstMessages.SelectedIndexChanged += LstboxMessages_SelectedIndexChanged;
            // A click below the last row clears the selection, which shows the empty grid and
            // disabled panes.
            _lstMessages.MouseDown += (_, e) => { if (_lstMessages.IndexFromPoint(e.Location) == -1) _lstMessages.SelectedIndex = -1; };

            _btnAddMessage = new Button { Text = "Add Message", Location = new Point(868, 430), Size = new Size(119, 35) };
            _btnAddMessage.Click += BtnAddMessage_Click;
            _btnDeleteMessage = new Button { Text = "Delete Message", Location = new Point(994, 430), Size = new Size(131, 35) };
            _btnDeleteMessage.Click += BtnDeleteMessage_Click;

            // Finish and Cancel get no location here; the Load handler places them in a row at the
            // bottom right.
            _btnFinish = new Button
            {
                Text = "Save + Close",
                Size = new Size(131, 36),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            _btnFinish.Click += BtnFinish_Click;
            _btnCancel = new Button
            {
                Text = "Cancel",
                Size = new Size(119, 36),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right
            };
            _btnCancel.Click += BtnCancel_Click;

            Controls.Add(_canMessageArea);
            Controls.Add(_grpVariableSettings);
            Controls.Add(_grpMessageSettings);
            Controls.Add(_lstMessages);
            Controls.Add(_btnAddMessage);
            Controls.Add(_btnDeleteMessage);
            Controls.Add(_btnFinish);
            Controls.Add(_btnCancel);
            Controls.Add(_menuStrip);

            // Runs on Load, once auto-scaling has set CurrentAutoScaleDimensions, and passes it
            // with the designed dimensions to WizardLayoutHelper.
            Load += (_, __) =>
                WizardLayoutHelper.PlaceRightRow(
                    this,
                    CurrentAutoScaleDimensions,
                    AutoScaleDimensions,
                    9,
                    7,
                    6,
                    _btnFinish,
                    _btnCancel);

            // OnReservedIdsReceived can be called on whichever thread raises the event, so it
            // passes its work to the UI thread once a handle exists.
            EventEmitter.Global.On(ApplicationGlobal.CustomCanReservedIds, OnReservedIdsReceived);
            FormClosed += (_, __) =>
            {
                // Removes the same handler method registered above, so a later reserved-ID reply
                // does not reach a closed form. The timer field is assigned further down; this
                // lambda reads it only at close time, when it is set.
                EventEmitter.Global.Remove(ApplicationGlobal.CustomCanReservedIds, OnReservedIdsReceived);
                _statusTimer.Stop();
                _statusTimer.Dispose();
            };
            // The reserved-ID request goes out only after the event handler is registered, so that
            // a quick reply is not missed.
            // The handle is made first, so a reply that comes while the window is still being built
            // is marshalled to this thread and not applied on the reply's own.
            CreateHandle();
            _session.RequestReservedIds();

            // Ticks every 500 ms; each tick only reads session values and repaints, and the timer
            // is stopped and disposed in FormClosed.
            _statusTimer = new Timer { Interval = 500 };
            _statusTimer.Tick += StatusTimer_Tick;
            _statusTimer.Start();

            ApplyModernTheme();
            // Binding runs before the list is filled, with nothing selected, so both panes start
            // in their empty state.
            BindSignalPane();
            RefreshMessageList();

            // WasReset is read once here; the notice only informs the user and changes nothing in
            // the config.
            if (_session.WasReset)
            {
                MessageBox.Show(this,
                                "No valid custom CAN configuration was found on the ECU — starting fresh.",
                                "Custom CAN", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Styles every control, including the editor fields made by BuildVariableSettings, so it
        /// must run after that method.
        /// </summary>
        private void ApplyModernTheme()
        {
            BackColor = VisualDesignerTheme.ShellBack;
            ForeColor = VisualDesignerTheme.Fore;
            VisualDesignerTheme.ApplyToToolStrip(_menuStrip);
            VisualDesignerTheme.ApplyToToolStrip(_signalContextMenu);
            VisualDesignerTheme.ApplyToListBox(_lstMessages);

            VisualDesignerTheme.ApplyToSettingsGroup(_grpVariableSettings);
            VisualDesignerTheme.ApplyToSettingsGroup(_grpMessageSettings);
            VisualDesignerTheme.ApplyToComboBox(_cmbEndian);
            VisualDesignerTheme.ApplyToComboBox(_cmbSigned);
            VisualDesignerTheme.ApplyToComboBox(_cmbSendMode);
            VisualDesignerTheme.ApplyToTextBox(_txtOffset);
            VisualDesignerTheme.ApplyToTextBox(_txtMultiplier);
            VisualDesignerTheme.ApplyToTextBox(_txtDefaultValue);
            _numSendFreq.BackColor = VisualDesignerTheme.RowBack;
            _numSendFreq.ForeColor = VisualDesignerTheme.Fore;
            _numSendFreq.BorderStyle = BorderStyle.FixedSingle;

            // The read-only source and trigger labels get the same row colors and single border as
            // the input boxes, so they look like fields.
            _lblVariableDataSource.BackColor = VisualDesignerTheme.RowBack;
            _lblVariableDataSource.ForeColor = VisualDesignerTheme.Fore;
            _lblVariableDataSource.BorderStyle = BorderStyle.FixedSingle;
            _lblBroadcastTrigger.BackColor = VisualDesignerTheme.RowBack;
            _lblBroadcastTrigger.ForeColor = VisualDesignerTheme.Fore;
            _lblBroadcastTrigger.BorderStyle = BorderStyle.FixedSingle;

            _lblCanMessageId.ForeColor = VisualDesignerTheme.Fore;
            _lblHexDefault.ForeColor = VisualDesignerTheme.MutedFore;
            _canMessageArea.BackColor = VisualDesignerTheme.ShellBack;
            _canMessageArea.BorderStyle = BorderStyle.FixedSingle;

            VisualDesignerTheme.ApplyToButton(_btnSetDataSourceForVariable);
            VisualDesignerTheme.ApplyToButton(_btnDeleteVariable, destructive: true);
            VisualDesignerTheme.ApplyToButton(_btnChangeBroadcastTrigger);
            VisualDesignerTheme.ApplyToButton(_btnChangeCanId);
            VisualDesignerTheme.ApplyToButton(_btnAddMessage);
            VisualDesignerTheme.ApplyToButton(_btnDeleteMessage, destructive: true);
            VisualDesignerTheme.ApplyToButton(_btnFinish, primary: true);
            VisualDesignerTheme.ApplyToButton(_btnCancel);
            VisualDesignerTheme.ApplyDisabledTextFix(this);
        }

        /// <summary>
        /// Creates the variable editors and adds them to _grpVariableSettings. Endian index 0 is
        /// little and 1 is big; signed index 0 is signed and 1 is unsigned, and BindSignalPane and
        /// SignalField_Changed depend on these positions. All three number boxes share
        /// FloatOnly_KeyPress and SignalField_Changed.
        /// </summary>
        private void BuildVariableSettings()
        {
            _btnDeleteVariable = new Button { Text = "Delete", Location = new Point(259, 18), Size = new Size(70, 24) };
            // Shares its handler with the grid's context menu, so both delete the variable at
            // _selectedSignalIndex after a prompt.
            _btnDeleteVariable.Click += SignalContextDelete_Click;
            var lblEndian = new Label { Text = "Endianness:", Location = new Point(16, 56), Size = new Size(75, 15) };
            _cmbEndian = new ComboBox { Location = new Point(97, 52), Size = new Size(105, 23), DropDownStyle = ComboBoxStyle.DropDownList };
            _cmbEndian.Items.AddRange(new object[] { "Little Endian", "Big Endian" });
            _cmbEndian.SelectedIndexChanged += SignalField_Changed;
            var lblSigned = new Label { Text = "Signed:", Location = new Point(29, 85), Size = new Size(46, 15) };
            _cmbSigned = new ComboBox { Location = new Point(81, 81), Size = new Size(121, 23), DropDownStyle = ComboBoxStyle.DropDownList };
            _cmbSigned.Items.AddRange(new object[] { "Signed", "Unsigned" });
            _cmbSigned.SelectedIndexChanged += SignalField_Changed;
            var lblOffset = new Label { Text = "Offset:", Location = new Point(36, 125), Size = new Size(42, 15) };
            _txtOffset = new TextBox { Location = new Point(81, 122), Size = new Size(58, 23) };
            _txtOffset.KeyPress += FloatOnly_KeyPress;
            _txtOffset.TextChanged += SignalField_Changed;
            var lblMultiplier = new Label { Text = "Multiplier:", Location = new Point(149, 125), Size = new Size(61, 15) };
            _txtMultiplier = new TextBox { Location = new Point(216, 122), Size = new Size(61, 23) };
            _txtMultiplier.KeyPress += FloatOnly_KeyPress;
            _txtMultiplier.TextChanged += SignalField_Changed;
            _lblFixedValue = new Label { Text = "Fixed Value:", Location = new Point(10, 164), Size = new Size(70, 15) };
            _txtDefaultValue = new TextBox { Location = new Point(85, 161), Size = new Size(54, 23) };
            _txtDefaultValue.KeyPress += FloatOnly_KeyPress;
            _txtDefaultValue.TextChanged += SignalField_Changed;
            _lblAsHex = new Label { Text = "As Hex:", Location = new Point(145, 164), Size = new Size(46, 15), Font = new Font("Segoe UI", 9f, FontStyle.Italic) };
            _lblHexDefault = new Label { Location = new Point(197, 164), Size = new Size(136, 15), Font = new Font("Segoe UI", 9f, FontStyle.Italic) };
            _lblVariableDataSource = new Label { Text = "No Data Source Set", Location = new Point(6, 199), Size = new Size(263, 23), BorderStyle = BorderStyle.Fixed3D, TextAlign = ContentAlignment.MiddleCenter };
            _btnSetDataSourceForVariable = new Button { Text = "SET", Location = new Point(275, 198), Size = new Size(52, 24) };
            _btnSetDataSourceForVariable.Click += BtnSetDataSource_Click;
            // The help text states the same quantization rule that UpdateHexReadout applies to the
            // fixed value.
            var lblInfo = new Label
            {
                Location = new Point(6, 236),
                Size = new Size(327, 126),
                Font = new Font("Segoe UI", 9f, FontStyle.Italic),
                BackColor = VisualDesignerTheme.PanelHeaderBack,
                Text = "If no datasource is set, then the \"Fixed Value\" will be transmitted for this variable.\r\n\r\nNote: values are quantized before transmit: raw = round((value - offset) / multiplier), clamped to the range of the variable's bit length and signedness. The 'As Hex' readout shows the exact raw pattern that will be broadcast."
            };

            _grpVariableSettings.Controls.Add(lblEndian);
            _grpVariableSettings.Controls.Add(_cmbEndian);
            _grpVariableSettings.Controls.Add(lblSigned);
            _grpVariableSettings.Controls.Add(_cmbSigned);
            _grpVariableSettings.Controls.Add(lblOffset);
            _grpVariableSettings.Controls.Add(_txtOffset);
            _grpVariableSettings.Controls.Add(lblMultiplier);
            _grpVariableSettings.Controls.Add(_txtMultiplier);
            _grpVariableSettings.Controls.Add(_lblFixedValue);
            _grpVariableSettings.Controls.Add(_txtDefaultValue);
            _grpVariableSettings.Controls.Add(_lblAsHex);
            _grpVariableSettings.Controls.Add(_lblHexDefault);
            _grpVariableSettings.Controls.Add(_lblVariableDataSource);
            _grpVariableSettings.Controls.Add(_btnSetDataSourceForVariable);
            _grpVariableSettings.Controls.Add(_btnDeleteVariable);
            _grpVariableSettings.Controls.Add(lblInfo);
        }

        /// <summary>
        /// Filters typed characters: control keys (backspace, clipboard shortcuts) and digits pass,
        /// a '.' only when none is present, and a '-' only with the caret at position 0 and none
        /// present. In "12" with the caret at 0, '-' is accepted; a second '.' in "1.5" is refused.
        /// Pasted text is not filtered here; SignalField_Changed stores only text that parses.
        /// </summary>
        private static void FloatOnly_KeyPress(object sender, KeyPressEventArgs e)
        {
            char ch = e.KeyChar;
            if (char.IsControl(ch) || char.IsDigit(ch)) return;
            var tb = (TextBox)sender;
            if (ch == '.' && !tb.Text.Contains(".")) return;
            if (ch == '-' && tb.SelectionStart == 0 && !tb.Text.Contains("-")) return;
            e.Handled = true;
        }

        // ================================================================
        // Per-message view model accessors
        // ================================================================

        private CustomCanTxSignal CurrentSignal =>
            (SelectedItem != null && _selectedSignalIndex >= 0)
                ? SelectedItem.Message.Signals[_selectedSignalIndex]
                : null;

        // ================================================================
        // Variable ("signal") pane
        // ================================================================

        private void BindSignalPane()
        {
            // The flag silences SignalField_Changed for every control set below; the finally block
            // clears it even if a step throws.
            _updatingSignal = true;
            try
            {
                // With no variable, the group stays enabled but every editor is disabled and shows
                // blanks; a reserved OEM row gets its own captions.
                var sig = CurrentSignal;
                if (sig == null)
                {
                    bool reservedStream = _lstMessages.SelectedItem is CustomCanEditSession.ReservedStreamRow;
                    _grpVariableSettings.Text = reservedStream ? "Variable Settings: OEM stream message" : "Variable Settings: No Variable Selected";
                    _grpVariableSettings.Enabled = true;
                    SetVariableEditorsEnabled(false);
                    _cmbEndian.SelectedIndex = -1;
                    _cmbSigned.SelectedIndex = -1;
                    _txtOffset.Text = EmptyFieldText;
                    _txtMultiplier.Text = EmptyFieldText;
                    _txtDefaultValue.Text = EmptyFieldText;
                    _lblHexDefault.Text = string.Empty;
                    _lblVariableDataSource.Text = reservedStream ? "Managed by the ECU - not editable here" : "Select a variable in the message map";
                    _btnSetDataSourceForVariable.Text = "SET";
                    // The fixed-value row is shown again because UpdateSourceDisplay hides it for
                    // bound variables and may have done so for the previous selection.
                    _lblFixedValue.Visible = true;
                    _txtDefaultValue.Visible = true;
                    _lblAsHex.Visible = true;
                    _lblHexDefault.Visible = true;
                    return;
                }
                _grpVariableSettings.Text = $"Variable: {SignalLabel(sig)}";
                _grpVariableSettings.Enabled = true;
                // Every editor is enabled first and the signed box is then disabled again for
                // 1-bit variables, so this order matters.
                SetVariableEditorsEnabled(true);
                _cmbEndian.SelectedIndex = sig.BigEndian ? 1 : 0;
                bool isBool = sig.BitLength == 1;
                _cmbSigned.Enabled = !isBool;
                // A 1-bit variable is forced unsigned in the model too, so the displayed choice
                // and the stored flag agree.
                if (isBool) sig.Signed = false;
                _cmbSigned.SelectedIndex = sig.Signed ? 0 : 1;
                // Invariant culture matches the parsing in SignalField_Changed, so the text
                // round-trips in any user locale.
                _txtOffset.Text = sig.Offset.ToString(CultureInfo.InvariantCulture);
                _txtMultiplier.Text = sig.Mult.ToString(CultureInfo.InvariantCulture);
                _txtDefaultValue.Text = sig.ConstValue.ToString(CultureInfo.InvariantCulture);
                // UpdateHexReadout reads _txtDefaultValue, so it must come after that text is set.
                UpdateSourceDisplay();
                UpdateHexReadout();
            }
            finally { _updatingSignal = false; }
        }

        /// <summary>
        /// Turns the variable editors on or off together; BindSignalPane overrides _cmbSigned
        /// afterwards for 1-bit variables.
        /// </summary>
        private void SetVariableEditorsEnabled(bool enabled)
        {
            _cmbEndian.Enabled = enabled;
            _cmbSigned.Enabled = enabled;
            _txtOffset.Enabled = enabled;
            _txtMultiplier.Enabled = enabled;
            _txtDefaultValue.Enabled = enabled;
            _btnSetDataSourceForVariable.Enabled = enabled;
            _btnDeleteVariable.Enabled = enabled;
        }

        /// <summary>
        /// Keeps at most one test frame window: it creates one owned by this form if none exists or
        /// the last was disposed, otherwise it focuses the existing one.
        /// </summary>
        private void ShowTestFrame()
        {
            if (_testFrameForm == null || _testFrameForm.IsDisposed)
            {
                _testFrameForm = new TxTestFrameForm(_session, () => SelectedItem?.Message);
                _testFrameForm.Show(this);
            }
            else
            {
                _testFrameForm.Focus();
            }
        }

        /// <summary>
        /// Writes the whole variable pane back into the selected signal on any editor change, not
        /// just the changed field. Each number only replaces its stored value when its text parses,
        /// so an unfinished entry such as "-" keeps the previous value. The hex readout, the list's
        /// validity mark and the grid are then refreshed.
        /// </summary>
        private void SignalField_Changed(object sender, EventArgs e)
        {
            if (_updatingSignal) return;
            var sig = CurrentSignal;
            if (sig == null) return;
            sig.BigEndian = _cmbEndian.SelectedIndex == 1;
            // Signed needs index 0 and more than one bit, matching the 1-bit rule in
            // BindSignalPane.
            sig.Signed = _cmbSigned.SelectedIndex == 0 && sig.BitLength != 1;
            if (float.TryParse(_txtOffset.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float off)) sig.Offset = off;
            if (float.TryParse(_txtMultiplier.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float mul)) sig.Mult = mul;
            if (float.TryParse(_txtDefaultValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float def)) sig.ConstValue = def;
            UpdateHexReadout();
            RefreshSelectedValidity();
            _canMessageArea.Invalidate();
        }

        /// <summary>Shows round((defaultValue - offset) / multiplier) as "0x" + hex.</summary>
        private void UpdateHexReadout()
        {
            // Bit lengths outside 1..64 cannot form a mask, so they show Invalid before any
            // arithmetic.
            var sig = CurrentSignal;
            if (sig == null) return;
            int bits = sig.BitLength;
            if (bits < 1 || bits > 64)
            {
                _lblHexDefault.Text = "Invalid";
                _lblHexDefault.ForeColor = VisualDesignerTheme.Danger;
                return;
            }
            // Raw limits follow from bit length and signedness: 8 bits unsigned gives 0..255, 8
            // bits signed gives -128..127.
            double min = sig.Signed ? -Math.Pow(2, bits - 1) : 0;
            double max = sig.Signed ? Math.Pow(2, bits - 1) - 1 : Math.Pow(2, bits) - 1;
            // A zero, NaN or infinite multiplier, or fixed-value text that does not parse, leaves
            // no defined raw value, so only the range is shown. The value is parsed from the text
            // box rather than taken from ConstValue, so unparsable text shows Invalid even though
            // ConstValue keeps its last good value.
            if (sig.Mult == 0 || float.IsNaN(sig.Mult) || float.IsInfinity(sig.Mult)
                || !float.TryParse(_txtDefaultValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
            {
                _lblHexDefault.Text = $"Invalid ({min}, {max})";
                _lblHexDefault.ForeColor = VisualDesignerTheme.Danger;
                return;
            }
            // Example: value 25.5, offset 0.5, multiplier 0.1 gives round(25 / 0.1) = 250, which
            // fits 8 bits unsigned and shows 0xFA. Math.Round uses banker's rounding here, so a
            // result of 2.5 becomes 2.
            double quantized = Math.Round((value - sig.Offset) / sig.Mult);
            if (quantized < min || quantized > max)
            {
                _lblHexDefault.Text = $"Out of Range ({min}, {max})";
                _lblHexDefault.ForeColor = VisualDesignerTheme.Danger;
                return;
            }
            // The mask keeps only the variable's bits, so negative values show as two's
            // complement: -1 in 8 signed bits becomes 0xFF rather than a 64-bit pattern. A 64-bit
            // shift would wrap to a shift of 0 in C#, hence the separate full mask.
            ulong mask = bits >= 64 ? ulong.MaxValue : (1UL << bits) - 1UL;
            ulong raw = (ulong)(long)quantized & mask;
            _lblHexDefault.Text = "0x" + raw.ToString("X");
            _lblHexDefault.ForeColor = VisualDesignerTheme.MutedFore;
        }

        /// <summary>
        /// Shows either the bound data link or the fixed value: a nonzero SrcLinkId means bound,
        /// hides the fixed-value row and turns the button into CLR; zero shows the row and SET. A
        /// link ID the device model cannot resolve is shown by number.
        /// </summary>
        private void UpdateSourceDisplay()
        {
            var sig = CurrentSignal;
            if (sig == null) return;
            bool bound = sig.SrcLinkId != 0;
            _lblFixedValue.Visible = !bound;
            _txtDefaultValue.Visible = !bound;
            _lblAsHex.Visible = !bound;
            _lblHexDefault.Visible = !bound;
            if (bound)
            {
                var link = _session.ApplicationModel.DeviceDataModel?.GetDataLink(sig.SrcLinkId);
                _lblVariableDataSource.Text = link != null ? link.Name : $"Unknown Source (ID {sig.SrcLinkId})";
                _btnSetDataSourceForVariable.Text = "CLR";
            }
            else
            {
                _lblVariableDataSource.Text = "No Data Source Set";
                _btnSetDataSourceForVariable.Text = "SET";
            }
        }

        /// <summary>
        /// One button either clears a bound source or picks one. Clearing sets SrcLinkId to 0, so
        /// the fixed value applies; picking opens DataLinkPickerForm and stores the chosen link's
        /// Id only on OK with a selection. Either way the caption, the list's validity mark and the
        /// grid label are refreshed, since SignalLabel depends on the source.
        /// </summary>
        private void BtnSetDataSource_Click(object sender, EventArgs e)
        {
            var sig = CurrentSignal;
            if (sig == null) return;
            if (sig.SrcLinkId != 0)
            {
                sig.SrcLinkId = 0;
                UpdateSourceDisplay();
                _lblVariableDataSource.Text = "No Source, Fixed Val: " + _txtDefaultValue.Text;
            }
            else
            {
                using (var dialog = new DataLinkPickerForm(_session.ApplicationModel, "Select Data Source"))
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedLink != null)
                    {
                        sig.SrcLinkId = dialog.SelectedLink.Id;
                        UpdateSourceDisplay();
                    }
                }
            }
            _grpVariableSettings.Text = $"Variable: {SignalLabel(sig)}";
            RefreshSelectedValidity();
            _canMessageArea.Invalidate();
        }

        // ================================================================
        // Messages list
        // ================================================================

        private TxSlotItem SelectedItem => _lstMessages.SelectedItem as TxSlotItem;
        /// <summary>
        /// Only custom message rows; OfType skips the reserved OEM rows. Duplicate-ID checks,
        /// NextFreeId and export use this, so they see the list as last rebuilt, not the config
        /// array.
        /// </summary>
        private IEnumerable<TxSlotItem> Items => _lstMessages.Items.OfType<TxSlotItem>();

        /// <summary>Rebuilds the list from the enabled slots; re-selects <paramref name="reselect"/> if given.</summary>
        private void RefreshMessageList(CustomCanTxMessage reselect = null)
        {
            // Collects enabled slots in array order, then sorts by CAN ID, each wrapper keeping
            // its array position in SlotIndex. With slot 0 at 0x200 and slot 3 at 0x100, the list
            // shows 0x100 (slot 3) first.
            var items = new List<TxSlotItem>();
            for (int slot = 0; slot < _session.Config.TxMessages.Length; slot++)
            {
                var msg = _session.Config.TxMessages[slot];
                if (msg.Enabled) items.Add(new TxSlotItem { SlotIndex = slot, Message = msg });
            }
            items = items.OrderBy(it => it.Message.CanId).ToList();

            // Validity uses the current reserved set, so a reserved-ID reply that arrives later
            // re-runs this through OnReservedIdsReceived.
            foreach (var it in items)
                it.Valid = CustomCanValidator.ValidateTx(it.Message, _session.ResolveLink, _reservedIds).IsValid;

            // BeginUpdate and EndUpdate hold back repainting while every row is replaced.
            _lstMessages.BeginUpdate();
            _lstMessages.Items.Clear();
            foreach (var it in items) _lstMessages.Items.Add(it);
            // Reserved rows the stream transmits are appended after all custom rows, sorted by ID;
            // they are a different type, so SelectedItem is null when one is chosen.
            foreach (var reserved in _reservedList.Where(r => r.StreamTransmits).OrderBy(r => r.MessageId))
                _lstMessages.Items.Add(new CustomCanEditSession.ReservedStreamRow { Id = reserved.MessageId, Secondary = reserved.SecondaryStream });
            _lstMessages.EndUpdate();

            // Clearing the items drops the selection, so the previous message is found again by
            // reference rather than by wrapper or index; with no reselect target nothing ends up
            // selected.
            if (reselect != null)
                for (int i = 0; i < _lstMessages.Items.Count; i++)
                    if (_lstMessages.Items[i] is TxSlotItem it && it.Message == reselect)
                    {
                        _lstMessages.SelectedIndex = i;
                        break;
                    }

            // The message pane and grid are refreshed for whatever selection is now in place.
            UpdateSettingsGroup();
            _canMessageArea.Invalidate();
        }

        /// <summary>
        /// Owner-draws each row: alternating backgrounds, the accent color when selected, and text
        /// inset by a DPI-scaled padding. Reserved rows use the disabled color; custom rows get a
        /// red ✗ before the ID when they fail validation or their slot bit is set in the
        /// configuration-error value.
        /// </summary>
        private void LstboxMessages_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Skips calls with no valid row index, which the list box raises for example when it
            // is empty.
            if (e.Index < 0 || e.Index >= _lstMessages.Items.Count) return;
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            var background = selected
                ? VisualDesignerTheme.AccentSelected
                : (e.Index % 2 == 0 ? VisualDesignerTheme.RowBack : VisualDesignerTheme.RowBackAlt);
            using (var brush = new SolidBrush(background))
                e.Graphics.FillRectangle(brush, e.Bounds);

            // Same padding formula as the row height in the constructor, so the text inset matches
            // the extra height.
            int horizontalPadding = Math.Max(4, (int)Math.Round(8f * VisualDesignerTheme.Dpi(this) / 96f));
            var textRect = new Rectangle(
                e.Bounds.X + horizontalPadding,
                e.Bounds.Y,
                Math.Max(0, e.Bounds.Width - horizontalPadding * 2),
                e.Bounds.Height);
            // Reserved rows draw their own text and focus frame and return before the error check,
            // which applies only to slots.
            if (_lstMessages.Items[e.Index] is CustomCanEditSession.ReservedStreamRow reserved)
            {
                TextRenderer.DrawText(e.Graphics, reserved.ToString(), Font, textRect,
                    VisualDesignerTheme.DisabledFore,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                    ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, background);
                return;
            }

            var ti = (TxSlotItem)_lstMessages.Items[e.Index];
            // The error value is read at draw time; each slot owns bit 12 plus its SlotIndex, so
            // slot 0 checks bit 12 (0x1000) and slot 11 checks bit 23 (0x800000).
            int cfgErr = (int)_session.ReadLink(CustomCanEditSession.LinkCfgErr);
            if (!ti.Valid || (cfgErr & (1 << (12 + ti.SlotIndex))) != 0)
            {
                TextRenderer.DrawText(e.Graphics, "✗", Font, textRect, VisualDesignerTheme.Danger,
                    TextFormatFlags.VerticalCenter);
                // The ID text is moved right by the width of "✗ " so the mark and the ID do not
                // overlap.
                int xWidth = TextRenderer.MeasureText(e.Graphics, "✗ ", Font).Width;
                textRect = new Rectangle(textRect.Left + xWidth, textRect.Top, textRect.Width - xWidth, textRect.Height);
            }

            TextRenderer.DrawText(e.Graphics, ti.ToString(), Font, textRect,
                selected ? VisualDesignerTheme.Fore : VisualDesignerTheme.MutedFore,
                TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
                ControlPaint.DrawFocusRectangle(e.Graphics, e.Bounds, VisualDesignerTheme.Fore, background);
        }

        // ================================================================
        // Reserved-id reply
        // ================================================================

        private void OnReservedIdsReceived(object sender, object data)
        {
            // Ignores any payload that is not a reserved-ID list. The update runs on the UI thread
            // through BeginInvoke once the handle exists; before that, it runs on the caller's
            // thread.
            if (!(data is IReadOnlyList<ReservedCanId> list)) return;
            Action handler = () =>
            {
                // Both collections are replaced as a whole, so an empty list clears every
                // reservation.
                _reservedIds.Clear();
                _reservedList.Clear();
                foreach (var r in list)
                {
                    _reservedIds.Add(r.MessageId);
                    _reservedList.Add(r);
                }
                // Passing the selected message as the reselect target keeps the user's place
                // across the rebuild.
                RefreshMessageList(SelectedItem?.Message);
            };
            if (IsHandleCreated) BeginInvoke(handler);
            else handler.Invoke();
        }

        // ================================================================
        // Status footer
        // ================================================================

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // A status that starts with "Bitrate" is shown in orange; the RX and TX counters are
            // formatted without decimals.
            var status = _session.DescribeStatus();
            _statusLabel.Text = "Status: " + status;
            _statusLabel.ForeColor = status.StartsWith("Bitrate") ? Color.Orange : VisualDesignerTheme.Fore;
            _countersLabel.Text = $"RXd: {_session.ReadLink(CustomCanEditSession.LinkRxCount):0}  " + $"TXd: {_session.ReadLink(CustomCanEditSession.LinkTxCount):0}";

            int cfgErr = (int)_session.ReadLink(CustomCanEditSession.LinkCfgErr);
            // The list is repainted only when the error value changes, since the ✗ marks are read
            // from it while drawing.
            if (cfgErr != _lastCfgErr)
            {
                _lastCfgErr = cfgErr;
                _lstMessages.Invalidate();
            }
        }

        // ================================================================
        // Message selection + settings pane
        // ================================================================

        private void LstboxMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any list change clears the variable selection first, because _selectedSignalIndex
            // belonged to the old message.
            _selectedSignalIndex = -1;
            var msg = SelectedItem?.Message;
            if (msg != null)
            {
                // Select the enabled signal with the lowest start bit.
                int best = int.MaxValue;
                // Strict less-than keeps the lower index on a tie. Enabled signals at start bit 16
                // (index 0) and 8 (index 3) select index 3; a message with no enabled signals
                // leaves -1.
                for (int i = 0; i < msg.Signals.Length; i++)
                    if (msg.Signals[i].Enabled && msg.Signals[i].StartBit < best) { best = msg.Signals[i].StartBit; _selectedSignalIndex = i; }
            }
            BindSignalPane();
            UpdateSettingsGroup();
            _canMessageArea.Invalidate();
        }

        /// <summary>
        /// Loads the message pane from the selection under _updatingSettings, so setting the
        /// send-mode and frequency controls does not fire their handlers back into the message.
        /// </summary>
        private void UpdateSettingsGroup()
        {
            _updatingSettings = true;
            try
            {
                var ti = SelectedItem;
                if (ti == null)
                {
                    // Without a custom message the group is shown but disabled; a reserved row
                    // shows its ID, its extended state and the OEM hint with the frequency hidden,
                    // while no selection shows 000.
                    bool reservedStream = _lstMessages.SelectedItem is CustomCanEditSession.ReservedStreamRow;
                    var reserved = _lstMessages.SelectedItem as CustomCanEditSession.ReservedStreamRow;
                    _lblCanMessageId.Text = reserved != null ? CanIdParser.Format(reserved.Id) : "000";
                    _chkExtended.Checked = reserved != null && CanIdParser.IsExtended(reserved.Id);
                    _cmbSendMode.SelectedIndex = -1;
                    _lblMessageSettingsHint.Visible = reservedStream;
                    _lblSendFreq.Visible = !reservedStream;
                    _numSendFreq.Visible = !reservedStream;
                    _lblBroadcastTrigger.Visible = false;
                    _btnChangeBroadcastTrigger.Visible = false;
                    _grpMessageSettings.Enabled = false;
                    _grpMessageSettings.Visible = true;
                    return;
                }
                _lblMessageSettingsHint.Visible = false;
                _lblCanMessageId.Text = CanIdParser.Format(ti.Message.CanId);
                _chkExtended.Checked = ti.Message.Extended;
                _cmbSendMode.SelectedItem = ti.Message.Mode;
                // FreqHz is clamped to 1..1000 and stored back before it is assigned, because
                // NumericUpDown.Value throws for values outside Minimum and Maximum. A stored 0
                // becomes 1 and 5000 becomes 1000.
                ti.Message.FreqHz = (ushort)Math.Min(Math.Max(ti.Message.FreqHz, (int)_numSendFreq.Minimum), (int)_numSendFreq.Maximum);
                _numSendFreq.Value = ti.Message.FreqHz;
                UpdateTriggerLabel();
                // With the mode now set, this shows or hides the trigger and frequency rows for
                // it.
                SetupSendTypeDisplays();
                _grpMessageSettings.Enabled = true;
                _grpMessageSettings.Visible = true;
            }
            finally { _updatingSettings = false; }
        }

        /// <summary>
        /// Periodic shows only the frequency, EventDrivenPeriodic shows frequency and trigger, and
        /// EventDrivenOneShot shows only the trigger. With nothing selected the Periodic rule
        /// applies.
        /// </summary>
        private void SetupSendTypeDisplays()
        {
            int mode = (byte)(SelectedItem?.Message.Mode ?? CustomCanTxMode.Periodic);
            bool trigger = mode != (int)CustomCanTxMode.Periodic;
            bool freq = mode != (int)CustomCanTxMode.EventDrivenOneShot;
            _lblBroadcastTrigger.Visible = trigger;
            _btnChangeBroadcastTrigger.Visible = trigger;
            _lblSendFreq.Visible = freq;
            _numSendFreq.Visible = freq;
        }

        /// <summary>
        /// A zero TriggerLinkId means no trigger and the button offers to set one; otherwise the
        /// label shows the link's name, or its number if the device model cannot resolve it, and
        /// the button clears it.
        /// </summary>
        private void UpdateTriggerLabel()
        {
            var msg = SelectedItem?.Message;
            if (msg == null) return;
            if (msg.TriggerLinkId == 0)
            {
                _lblBroadcastTrigger.Text = "No Trigger Set";
                _btnChangeBroadcastTrigger.Text = "Set Broadcast Trigger";
            }
            else
            {
                var link = _session.ApplicationModel.DeviceDataModel?.GetDataLink(msg.TriggerLinkId);
                _lblBroadcastTrigger.Text = link != null ? link.Name : $"Unknown Source (ID {msg.TriggerLinkId})";
                _btnChangeBroadcastTrigger.Text = "Clear";
            }
        }

        /// <summary>
        /// A slot is free when its message is not enabled; the first in array order is used, and
        /// null means every slot is taken.
        /// </summary>
        private CustomCanTxMessage FindFreeSlot()
            => _session.Config.TxMessages.FirstOrDefault(m => !m.Enabled);

        /// <summary>
        /// Frees a slot by putting a new default message at the same array index, found by
        /// reference. Wrappers still pointing at the old object are stale until RefreshMessageList
        /// rebuilds them.
        /// </summary>
        private void ResetSlot(CustomCanTxMessage msg)
        {
            int slot = Array.IndexOf(_session.Config.TxMessages, msg);
            _session.Config.TxMessages[slot] = new CustomCanTxMessage();
        }

        /// <summary>
        /// Smallest ID from 1 upward that no listed custom message uses: for IDs 1, 2 and 4 it
        /// returns 3. It only fills the default text of the add prompt.
        /// </summary>
        private uint NextFreeId()
        {
            var used = new HashSet<uint>(Items.Select(it => it.Message.CanId));
            uint id = 1;
            while (used.Contains(id)) id++;
            return id;
        }

        /// <summary>
        /// Returns false without a message on an empty answer, since InputBox returns an empty
        /// string when cancelled. Otherwise it parses the ID and refuses reserved IDs, warning the
        /// user in both cases. Duplicates among custom messages are left for the callers to check.
        /// </summary>
        private bool TryParseCanIdWithMessage(string input, out uint canId)
        {
            canId = 0;
            if (string.IsNullOrWhiteSpace(input)) return false;
            if (!CanIdParser.TryParse(input, out canId))
            {
                MessageBox.Show(this, "Invalid CAN ID. Please enter a valid hex value (0 to 1FFFFFFF).",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            if (_reservedIds.Contains(canId))
            {
                MessageBox.Show(this,
                                $"0x{canId:X3} is used by the selected OEM CAN stream.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a message by enabling the first free slot in place and setting its ID and Extended
        /// flag. The user is told when no slot is free, cancelling the prompt does nothing, and a
        /// duplicate ID is refused. The new message is selected after the rebuild.
        /// </summary>
        private void BtnAddMessage_Click(object sender, EventArgs e)
        {
            var slot = FindFreeSlot();
            if (slot == null)
            {
                MessageBox.Show(this, "All 12 message slots are in use.",
                                "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string input = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                "Add New CAN Message", NextFreeId().ToString("X"));
            if (!TryParseCanIdWithMessage(input, out uint id)) return;
            // Duplicates are checked against listed custom messages only; reserved IDs were
            // refused inside TryParseCanIdWithMessage.
            if (Items.Any(it => it.Message.CanId == id))
            {
                MessageBox.Show(this, "CAN ID is already in use. Please enter a different ID.");
                return;
            }
            slot.Enabled = true;
            slot.CanId = id;
            slot.Extended = CanIdParser.IsExtended(id);
            RefreshMessageList(slot);
        }

        /// <summary>
        /// Deletes the selected custom message after confirmation; reserved rows and no selection
        /// only get an explanation. The slot is reset and the list rebuilt, then the same index is
        /// selected, or the last row if the list got shorter: deleting index 2 of three rows
        /// selects index 1.
        /// </summary>
        private void BtnDeleteMessage_Click(object sender, EventArgs e)
        {
            var ti = SelectedItem;
            if (ti == null)
            {
                bool reservedStream = _lstMessages.SelectedItem is CustomCanEditSession.ReservedStreamRow;
                MessageBox.Show(this,
                                reservedStream
                                    ? "This message belongs to the selected OEM CAN stream and cannot be deleted here."
                                    : "Please select a message to delete.",
                                reservedStream ? "OEM Stream Message" : "No Selection",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (MessageBox.Show(this, $"Are you sure you want to delete message {ti}?", "Delete Message",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            // The index is taken before the rebuild clears the selection.
            int idx = _lstMessages.SelectedIndex;
            ResetSlot(ti.Message);
            RefreshMessageList();
            if (_lstMessages.Items.Count > 0) _lstMessages.SelectedIndex = Math.Min(idx, _lstMessages.Items.Count - 1);
        }

        /// <summary>
        /// Changes the selected message's ID in place. Entering the same ID returns before the
        /// duplicate check, which would otherwise find the message itself. Extended is recomputed
        /// from the new ID and the message is reselected after re-sorting.
        /// </summary>
        private void BtnChangeCANID_Click(object sender, EventArgs e)
        {
            var ti = SelectedItem;
            if (ti == null) return;
            string input = Microsoft.VisualBasic.Interaction.InputBox(
                "Enter new CAN ID (hex). Standard up to 7FF, extended up to 1FFFFFFF. '0x' prefix optional.",
                "Change CAN ID", ti.Message.CanId.ToString("X"));
            if (!TryParseCanIdWithMessage(input, out uint id)) return;
            if (id == ti.Message.CanId) return;
            if (Items.Any(it => it.Message.CanId == id))
            {
                MessageBox.Show(this, "CAN ID is already in use. Please enter a different ID.");
                return;
            }
            ti.Message.CanId = id;
            ti.Message.Extended = CanIdParser.IsExtended(id);
            RefreshMessageList(ti.Message);
        }

        /// <summary>
        /// The guard skips changes made by UpdateSettingsGroup and the cleared state, where nothing
        /// is selected in the combo box.
        /// </summary>
        private void CmbSendMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_updatingSettings || SelectedItem == null || _cmbSendMode.SelectedItem == null) return;
            SelectedItem.Message.Mode = (CustomCanTxMode)_cmbSendMode.SelectedItem;
            SetupSendTypeDisplays();
        }

        /// <summary>
        /// Only user changes are stored; UpdateSettingsGroup's own assignment is skipped by the
        /// flag.
        /// </summary>
        private void NumSendFreq_ValueChanged(object sender, EventArgs e)
        {
            if (_updatingSettings || SelectedItem == null) return;
            SelectedItem.Message.FreqHz = (ushort)_numSendFreq.Value;
        }

        /// <summary>
        /// Clears an existing trigger, or opens the picker and stores the chosen link's Id on OK
        /// with a selection; cancelling the picker leaves the message unchanged.
        /// </summary>
        private void BtnChangeBroadcastTrigger_Click(object sender, EventArgs e)
        {
            var msg = SelectedItem?.Message;
            if (msg == null) return;
            if (msg.TriggerLinkId != 0)
            {
                msg.TriggerLinkId = 0;
                _lblBroadcastTrigger.Text = "Trigger Not Set";
                _btnChangeBroadcastTrigger.Text = "Set Broadcast Trigger";
                return;
            }
            using (var dialog = new DataLinkPickerForm(_session.ApplicationModel, "Select Broadcast Trigger"))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK && dialog.SelectedLink != null)
                {
                    msg.TriggerLinkId = dialog.SelectedLink.Id;
                    UpdateTriggerLabel();
                }
            }
        }

        // ================================================================
        // CAN message area — bit grid
        // ================================================================

        private void PicCANMessageArea_Paint(object sender, PaintEventArgs e)
        {
            // Three states: a reserved row draws the reserved notice, no selection draws the empty
            // notice, told whether the list has rows, and a custom message draws the grid, its
            // signals and any drag preview.
            var ti = SelectedItem;
            if (ti == null)
            {
                if (_lstMessages.SelectedItem is CustomCanEditSession.ReservedStreamRow)
                {
                    CanBitGridRenderer.DrawReservedState(
                        e.Graphics,
                        _canMessageArea.ClientRectangle,
                        Font);
                    return;
                }

                CanBitGridRenderer.DrawEmptyState(e.Graphics,
                                                  _canMessageArea.ClientRectangle,
                                                  Font,
                                                  _lstMessages.Items.Count > 0);
                return;
            }
            var msg = ti.Message;

            // The grid is drawn first so signals, the empty prompt and the preview paint on top of
            // it.
            CanBitGridRenderer.DrawMessageGrid(e.Graphics, _canMessageArea.Size, Font, null, null, false, 0, 0, false);
            var signals = new List<CanBitGridRenderer.SignalRender>();
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                var sig = msg.Signals[i];
                if (!sig.Enabled) continue;
                // ColorIndex is the signal's array index, so a signal keeps its color when others
                // are added or removed.
                signals.Add(new CanBitGridRenderer.SignalRender
                {
                    StartBit = sig.StartBit,
                    BitLength = sig.BitLength,
                    BigEndian = sig.BigEndian,
                    Label = SignalLabel(sig),
                    ColorIndex = i,
                    Selected = i == _selectedSignalIndex
                });
            }
            CanBitGridRenderer.DrawSignals(e.Graphics, _canMessageArea.Size, Font, signals);
            // The prompt is hidden while dragging so it does not cover the preview.
            if (signals.Count == 0 && !_isDragging)
                DrawEmptyVariablePrompt(e.Graphics);

            // The preview uses the same little-endian span and overlap test as MouseUp, so what it
            // marks as fitting matches what a release would accept.
            if (_isDragging)
            {
                bool previewFits;
                IEnumerable<int> preview;
                if (CanBitGridRenderer.TryComputeSpan(
                        _dragStartBit,
                        _dragCurrentBit,
                        bigEndian: false,
                        out int previewStart,
                        out int previewLength))
                {
                    var previewCells = new List<int>(
                        CanBitGridRenderer.EnumerateSpan(previewStart, previewLength, false));
                    var occupied = OccupiedCells(msg);
                    previewFits = !previewCells.Any(occupied.Contains);
                    preview = previewCells;
                }
                else
                {
                    // When no span can be computed, only the two end cells are marked, and as not
                    // fitting.
                    preview = new[] { _dragStartBit, _dragCurrentBit };
                    previewFits = false;
                }
                CanBitGridRenderer.DrawDragPreview(
                    e.Graphics,
                    _canMessageArea.Size,
                    preview,
                    previewFits);
            }
        }

        /// <summary>
        /// Draws a boxed hint centered on cells 1 to 8 of a 9 by 9 division of the picture box. For
        /// a 505 by 474 area at 96 DPI the cells are 56 by 52, the area starts at (56, 52), and the
        /// box is min(424, 280) = 280 wide and 48 high.
        /// </summary>
        private void DrawEmptyVariablePrompt(Graphics graphics)
        {
            int cellWidth = _canMessageArea.Width / 9;
            int cellHeight = _canMessageArea.Height / 9;
            int width = Math.Min(8 * cellWidth - 24, Math.Max(220, (int)Math.Round(280f * VisualDesignerTheme.Dpi(this) / 96f)));
            int height = Math.Max(44, (int)Math.Round(48f * VisualDesignerTheme.Dpi(this) / 96f));
            var gridBounds = new Rectangle(cellWidth, cellHeight, 8 * cellWidth, 8 * cellHeight);
            var placeholderBounds = new Rectangle(
                gridBounds.Left + (gridBounds.Width - width) / 2,
                gridBounds.Top + (gridBounds.Height - height) / 2,
                width,
                height);

            using (var background = new SolidBrush(VisualDesignerTheme.PanelBack))
            using (var border = new Pen(VisualDesignerTheme.PanelBorder))
            {
                graphics.FillRectangle(background, placeholderBounds);
                graphics.DrawRectangle(border, placeholderBounds);
            }
            TextRenderer.DrawText(
                graphics,
                "No variables. Drag across bits to add one.",
                Font,
                placeholderBounds,
                VisualDesignerTheme.Fore,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// Label for captions and the grid: "Const" for a signal with no source, otherwise the link
        /// name, or "Ch" and the ID when the device model cannot resolve it.
        /// </summary>
        private string SignalLabel(CustomCanTxSignal sig)
        {
            if (sig.SrcLinkId == 0) return "Const";
            var link = _session.ApplicationModel.DeviceDataModel?.GetDataLink(sig.SrcLinkId);
            return link != null ? link.Name : $"Ch {sig.SrcLinkId}";
        }

        /// <summary>
        /// Union of the cells of every enabled signal, optionally skipping one index; with the
        /// default -1 none is skipped. Drawing, hit testing and this set all use EnumerateSpan, so
        /// they agree on which cells a signal covers.
        /// </summary>
        private HashSet<int> OccupiedCells(CustomCanTxMessage msg, int excludeSignalIndex = -1)
        {
            var set = new HashSet<int>();
            for (int i = 0; i < msg.Signals.Length; i++)
            {
                if (i == excludeSignalIndex || !msg.Signals[i].Enabled) continue;
                foreach (int cell in CanBitGridRenderer.EnumerateSpan(
                    msg.Signals[i].StartBit,
                    msg.Signals[i].BitLength,
                    msg.Signals[i].BigEndian))
                {
                    set.Add(cell);
                }
            }
            return set;
        }

        /// <summary>
        /// First enabled signal, in array order, whose cells include the bit, or -1 if none does.
        /// </summary>
        private int SignalIndexAtBit(CustomCanTxMessage msg, int bit)
        {
            for (int i = 0; i < msg.Signals.Length; i++)
                if (msg.Signals[i].Enabled
                    && CanBitGridRenderer.EnumerateSpan(
                        msg.Signals[i].StartBit,
                        msg.Signals[i].BitLength,
                        msg.Signals[i].BigEndian).Contains(bit))
                    return i;
            return -1;
        }

        /// <summary>
        /// A press outside the grid clears the variable selection. A right-click on a signal
        /// selects it and opens the delete menu, and right-clicks elsewhere do nothing. A
        /// left-click on a signal selects it; a left-click on a free cell starts a drag there.
        /// </summary>
        private void PicCANMessageArea_MouseDown(object sender, MouseEventArgs e)
        {
            var ti = SelectedItem;
            if (ti == null) return; // no message selected in the list
            var msg = ti.Message;

            int bit = CanBitGridRenderer.BitFromPoint(e.Location, _canMessageArea.Size);
            if (bit < 0) { _selectedSignalIndex = -1; BindSignalPane(); _canMessageArea.Invalidate(); return; }
            int sigIndex = SignalIndexAtBit(msg, bit);

            if (e.Button == MouseButtons.Right)
            {
                if (sigIndex >= 0)
                {
                    _selectedSignalIndex = sigIndex;
                    BindSignalPane();
                    _canMessageArea.Invalidate();
                    _signalContextMenu.Show(_canMessageArea, e.Location);
                }
                return;
            }
            if (e.Button != MouseButtons.Left) return;

            if (sigIndex >= 0)
            {
                _selectedSignalIndex = sigIndex;
                BindSignalPane();
                _canMessageArea.Invalidate();
                return;
            }

            _selectedSignalIndex = -1;
            _isDragging = true;
            _dragMoved = false;
            _dragStartPoint = e.Location;
            _dragStartBit = bit;
            _dragCurrentBit = bit;
            _canMessageArea.Invalidate();
        }

        /// <summary>
        /// Tracks the cell under the pointer and repaints only when it changes; positions outside
        /// the grid keep the last valid cell, so the span never ends off the grid.
        /// </summary>
        private void PicCANMessageArea_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isDragging) return;
            if (Math.Abs(e.X - _dragStartPoint.X) > 4 || Math.Abs(e.Y - _dragStartPoint.Y) > 4)
                _dragMoved = true;
            int bit = CanBitGridRenderer.BitFromPoint(e.Location, _canMessageArea.Size);
            if (bit >= 0 && bit != _dragCurrentBit)
            {
                _dragCurrentBit = bit;
                _canMessageArea.Invalidate();
            }
        }

        /// <summary>
        /// Ends a left-button drag and creates a little-endian variable when the pointer moved past
        /// 4 pixels, a span can be computed, no cell overlaps an existing signal and a free signal
        /// entry exists. Every failure just repaints to remove the preview; only a full signal
        /// array is reported.
        /// </summary>
        private void PicCANMessageArea_MouseUp(object sender, MouseEventArgs e)
        {
            if (!_isDragging || e.Button != MouseButtons.Left) return;
            _isDragging = false;
            var ti = SelectedItem;
            // A release without movement counts as a click, not a drag, and creates nothing.
            if (ti == null || !_dragMoved) { _canMessageArea.Invalidate(); return; }
            var msg = ti.Message;

            if (!CanBitGridRenderer.TryComputeSpan(
                    _dragStartBit,
                    _dragCurrentBit,
                    bigEndian: false,
                    out int startBit,
                    out int bitLength))
            {
                _canMessageArea.Invalidate();
                return;
            }
            // Same span and overlap check as the drag preview in PicCANMessageArea_Paint.
            var newCells = new List<int>(CanBitGridRenderer.EnumerateSpan(startBit, bitLength, false));
            var occupied = OccupiedCells(msg);
            if (newCells.Any(occupied.Contains))
            {
                _canMessageArea.Invalidate();
                return;
            }
            // The first entry that is not enabled receives the new signal.
            int free = -1;
            for (int i = 0; i < msg.Signals.Length; i++)
                if (!msg.Signals[i].Enabled) { free = i; break; }
            if (free < 0)
            {
                MessageBox.Show(this, "All 8 signals are in use for this message.", "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _canMessageArea.Invalidate();
                return;
            }

            // Only Enabled, StartBit and BitLength are set; every other field keeps the
            // CustomCanTxSignal defaults.
            msg.Signals[free] = new CustomCanTxSignal
            {
                Enabled = true,
                StartBit = (byte)startBit,
                BitLength = (byte)bitLength,
            };
            // The new signal is selected and bound at once so it can be edited, and validity is
            // rechecked because the message's signals changed.
            _selectedSignalIndex = free;
            BindSignalPane();
            RefreshSelectedValidity();
            _canMessageArea.Invalidate();
        }

        /// <summary>
        /// Deletes the selected variable after confirmation by replacing its array entry with a new
        /// default signal, then clears the selection so the pane shows its empty state.
        /// </summary>
        private void SignalContextDelete_Click(object sender, EventArgs e)
        {
            var ti = SelectedItem;
            if (ti == null || _selectedSignalIndex < 0) return;
            if (MessageBox.Show(this, $"Delete variable '{SignalLabel(ti.Message.Signals[_selectedSignalIndex])}'?",
                                "Delete CAN Variable", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;
            ti.Message.Signals[_selectedSignalIndex] = new CustomCanTxSignal();
            _selectedSignalIndex = -1;
            BindSignalPane();
            RefreshSelectedValidity();
            _canMessageArea.Invalidate();
        }

        /// <summary>
        /// Revalidates only the selected message after an edit and repaints the list so its ✗ mark
        /// follows; other rows keep the result of the last full rebuild.
        /// </summary>
        private void RefreshSelectedValidity()
        {
            var ti = SelectedItem;
            if (ti == null) return;
            ti.Valid = CustomCanValidator.ValidateTx(ti.Message, _session.ResolveLink, _reservedIds).IsValid;
            _lstMessages.Invalidate();
        }

        // ================================================================
        // DBC import / export
        // ================================================================

        private void ImportDbc_Click(object sender, EventArgs e)
        {
            // Imports chosen DBC messages into free slots. A message is skipped with a note if its
            // ID is reserved or any of its signals is multiplexed, and an existing message with
            // the same ID is replaced only if the user agrees. Imported messages are periodic with
            // no trigger; the summary lists at most 15 notes.
            string path;
            using (var dialog = new OpenFileDialog
            {
                Filter = "DBC files (*.dbc)|*.dbc|All files (*.*)|*.*",
                RestoreDirectory = true
            })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                path = dialog.FileName;
            }

            DbcParserLib.Dbc dbc;
            // Parse errors are shown to the user and end the import.
            try { dbc = DbcParserLib.Parser.ParseFromPath(path); }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Could not parse the DBC file:\n" + ex.Message, "Import Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // A file with no messages is reported instead of opening an empty selection dialog.
            if (!dbc.Messages.Any())
            {
                MessageBox.Show(this, "No messages were found in the DBC file.", "Import Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            List<KeyValuePair<DbcParserLib.Model.Message, List<DbcParserLib.Model.Signal>>> selection;
            using (var dialog = new DbcImportDialog(dbc.Messages))
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                selection = dialog.GetSelection();
            }
            // An empty selection ends quietly with nothing changed.
            if (selection.Count == 0) return;

            int imported = 0, skipped = 0;
            var dropped = new List<string>();
            foreach (var pair in selection)
            {
                var dbcMsg = pair.Key;
                var dbcSignals = pair.Value;
                // DBC files mark extended IDs with the top bit, so the ID is masked to 29 bits:
                // 0x98FF1234 becomes 0x18FF1234.
                uint canId = dbcMsg.ID & 0x1FFFFFFF;

                if (_reservedIds.Contains(canId))
                {
                    skipped++;
                    dropped.Add($"0x{canId:X3}: used by the selected OEM CAN stream");
                    continue;
                }
                // A single multiplexed signal rejects the whole message.
                if (dbcSignals.Any(s => !string.IsNullOrEmpty(s.Multiplexing)))
                {
                    skipped++;
                    dropped.Add($"0x{canId:X3}: multiplexed messages are not supported on transmit");
                    continue;
                }
                var existing = Items.Where(it => it.Message.CanId == canId).ToList();
                if (existing.Count > 0)
                {
                    if (MessageBox.Show(this,
                                        $"A message with ID 0x{canId:X3} already exists. Replace it?",
                                        "CAN ID Conflict", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        skipped++;
                        continue;
                    }
                    // Every message with that ID is freed, and the list is rebuilt so Items
                    // matches the config again.
                    foreach (var it in existing) ResetSlot(it.Message);
                    RefreshMessageList();
                }
                // When no slot is free, the message is dropped with a note and counted as skipped.
                var slot = FindFreeSlot();
                if (slot == null)
                {
                    skipped++;
                    dropped.Add($"0x{canId:X3}: no free message slots");
                    continue;
                }

                slot.Enabled = true;
                slot.CanId = canId;
                // Extended when the DBC says so or when CanIdParser judges the masked ID extended.
                slot.Extended = dbcMsg.IsExtID || CanIdParser.IsExtended(canId);
                slot.Mode = CustomCanTxMode.Periodic;
                slot.FreqHz = FrequencyFromDbc(dbcMsg);
                slot.TriggerLinkId = 0;
                FillSlotSignals(slot, dbcSignals, dbcMsg.Name, dropped);
                imported++;
            }

            // A single rebuild after the loop shows all imported slots, sorted.
            RefreshMessageList();

            string summary = $"DBC import complete:\n✅ {imported} message slots added\n⏭ {skipped} skipped";
            if (dropped.Count > 0)
            {
                // Notes past the first 15 are counted, not listed.
                summary += "\n\nNotes:\n" + string.Join("\n", dropped.Take(15));
                if (dropped.Count > 15) summary += $"\n… and {dropped.Count - 15} more";
            }
            MessageBox.Show(this, summary, "Import Summary", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Exports only the listed custom messages; reserved rows are not included. Link IDs become
        /// names through the device model, with null when the link or the model is missing.
        /// </summary>
        private void ExportDbc_Click(object sender, EventArgs e)
        {
            var messages = Items.Select(it => it.Message).ToList();
            if (messages.Count == 0)
            {
                MessageBox.Show(this, "There are no messages to export.", "Export DBC",
                                MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (var dialog = new SaveFileDialog
            {
                Filter = "DBC files (*.dbc)|*.dbc|All files (*.*)|*.*",
                RestoreDirectory = true,
                FileName = "custom-can-outputs.dbc"
            })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                // Write failures are reported to the user and leave the form open.
                try { File.WriteAllText(dialog.FileName, DbcExporter.ExportTx(messages,
                                               id => _session.ApplicationModel.DeviceDataModel?.GetDataLink(id)?.Name)); }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Could not write the DBC file:\n" + ex.Message, "Export Error",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Converts GenMsgCycleTime in milliseconds to Hz, rounded and clamped to 1..1000: 100 ms
        /// gives 10, 3 ms gives 333, and 2000 ms gives round(0.5) = 0 under banker's rounding, then
        /// 1. A missing or non-positive value, or any exception, gives 10.
        /// </summary>
        private static ushort FrequencyFromDbc(DbcParserLib.Model.Message dbcMsg)
        {
            try
            {
                if (dbcMsg.CustomProperties != null
                    && dbcMsg.CustomProperties.TryGetValue("GenMsgCycleTime", out var prop)
                    && prop?.IntegerCustomProperty != null)
                {
                    int ms = prop.IntegerCustomProperty.Value;
                    if (ms > 0) return (ushort)Math.Max(1, Math.Min(1000, (int)Math.Round(1000.0 / ms)));
                }
            }
            catch { /* defaults */ }
            return 10;
        }

        /// <summary>
        /// Copies DBC signals into the slot's signal array from index 0, in DBC order. A signal is
        /// noted and skipped when the array is full, when it starts past bit 63 or its length is
        /// outside 1..64, or when it is a float; skipped signals use up no entry. Each imported
        /// signal has no source and a fixed value of 0.
        /// </summary>
        private void FillSlotSignals(CustomCanTxMessage slot,
                                     List<DbcParserLib.Model.Signal> dbcSignals,
                                     string messageName,
                                     List<string> dropped)
        {
            int cursor = 0;
            foreach (var s in dbcSignals)
            {
                if (cursor >= slot.Signals.Length)
                {
                    dropped.Add($"{messageName}.{s.Name}: more than 8 signals in one message");
                    continue;
                }
                if (s.StartBit > 63 || s.Length < 1 || s.Length > 64)
                {
                    dropped.Add($"{messageName}.{s.Name}: does not fit an 8-byte frame");
                    continue;
                }
                if (s.ValueType == DbcParserLib.Model.DbcValueType.IEEEFloat
                    || s.ValueType == DbcParserLib.Model.DbcValueType.IEEEDouble)
                {
                    dropped.Add($"{messageName}.{s.Name}: float signals are not supported on transmit");
                    continue;
                }
                // In DBC byte order 0 means Motorola, so it maps to BigEndian, and the DBC factor
                // becomes the multiplier.
                slot.Signals[cursor++] = new CustomCanTxSignal
                {
                    Enabled = true,
                    BigEndian = s.ByteOrder == 0,
                    Signed = s.ValueType == DbcParserLib.Model.DbcValueType.Signed,
                    StartBit = (byte)s.StartBit,
                    BitLength = (byte)s.Length,
                    Mult = (float)s.Factor,
                    Offset = (float)s.Offset,
                    SrcLinkId = 0,
                    ConstValue = 0f
                };
            }
        }

        /// <summary>
        /// SaveAndStore runs before the form closes, and the OK result is set for the caller.
        /// </summary>
        private void BtnFinish_Click(object sender, EventArgs e)
        {
            _session.SaveAndStore();
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closes without calling SaveAndStore; edits already made on the session's config objects
        /// are not undone here.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
