/*
 * A modal dialog for choosing which columns of a loaded CSV log hold RPM, load and measured
 * AFR/lambda values. The constructor takes starting indexes, lays out a labelled picker button per
 * role, and wires each button to open a searchable column popup in a drop-down anchored beneath
 * it. Picking a column writes its index into the matching public property through a setter
 * callback and refreshes all three captions. At most one drop-down is tracked at a time, and it is
 * closed before a new one opens and when the form closes. Cancel does not restore the starting
 * indexes, so picks made before cancelling remain in the properties.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Model.TuningAssistant;

namespace FENLAVIK.UI.Forms.Tools.TuningAssistant
{
    public class TuningAssistantCsvColumnMappingForm : Form
    {
        private readonly TuningAssistantCsvLog csvLog;
        private readonly Button rpmButton;
        private readonly Button loadButton;
        private readonly Button measurementButton;
        private readonly Label statusLabel;
        /// <summary>
        /// The drop-down currently on screen, or null. It is replaced by each ShowColumnPicker call
        /// and cleared by ClosePicker.
        /// </summary>
        private ToolStripDropDown pickerDropDown;

        /// <summary>
        /// Starting values are stored unchecked. An index that IsValidColumn rejects shows
        /// placeholder text instead of a header name.
        /// </summary>
        public int RpmColumnIndex { get; private set; }
        public int LoadColumnIndex { get; private set; }
        public int MeasurementColumnIndex { get; private set; }

        public TuningAssistantCsvColumnMappingForm(
            TuningAssistantCsvLog csvLog,
            int rpmColumnIndex,
            int loadColumnIndex,
            int measurementColumnIndex)
        {
            // csvLog must be non-null, since its FilePath, RowCount and Headers are read during
            // construction.
            this.csvLog = csvLog;
            this.RpmColumnIndex = rpmColumnIndex;
            this.LoadColumnIndex = loadColumnIndex;
            this.MeasurementColumnIndex = measurementColumnIndex;

            this.Text = "Map CSV columns";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ClientSize = new Size(560, 238);
            this.BackColor = Theme.Canvas;
            this.ForeColor = Theme.TextPrimary;
            this.Font = Theme.UiFont(8.5f, FontStyle.Regular);

            TableLayoutPanel root = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 6,
                Padding = new Padding(12),
                BackColor = Theme.Canvas
            };
            // Column 0 is a fixed 128 px label gutter and column 1 takes the rest. Rows are the
            // header, three picker rows, a flexible status row and the button bar. With the 238 px
            // client height and 12 px padding top and bottom, the status row gets 238 - 24 - 42 -
            // 93 - 40 = 39 px.
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 128));
            root.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 42));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 31));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 31));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 31));
            root.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            root.RowStyles.Add(new RowStyle(SizeType.Absolute, 40));
            this.Controls.Add(root);

            Label header = new Label
            {
                Dock = DockStyle.Fill,
                Text = System.IO.Path.GetFileName(csvLog.FilePath),
                ForeColor = Theme.TextPrimary,
                BackColor = Theme.Surface,
                Padding = new Padding(9, 7, 9, 0),
                Font = Theme.UiBoldFont(8.5f)
            };
            root.Controls.Add(header, 0, 0);
            root.SetColumnSpan(header, 2);

            this.rpmButton = this.BuildPickerButton();
            this.loadButton = this.BuildPickerButton();
            this.measurementButton = this.BuildPickerButton();

            this.AddRow(root, "RPM column", this.rpmButton, 1);
            this.AddRow(root, "Load column", this.loadButton, 2);
            this.AddRow(root, "Measured AFR/Lambda", this.measurementButton, 3);

            this.statusLabel = new Label
            {
                Dock = DockStyle.Fill,
                ForeColor = Theme.TextSecondary,
                BackColor = Theme.Canvas,
                TextAlign = ContentAlignment.MiddleLeft,
                Text = string.Format(
                    "{0} rows, {1} columns. Auto-matched where possible; adjust anything that looks wrong.",
                    csvLog.RowCount,
                    csvLog.Headers.Count)
            };
            root.Controls.Add(this.statusLabel, 0, 4);
            root.SetColumnSpan(this.statusLabel, 2);

            FlowLayoutPanel buttons = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                FlowDirection = FlowDirection.RightToLeft,
                WrapContents = false,
                BackColor = Theme.Canvas
            };
            // The flow runs right to left, so the accept button, added first, sits at the right
            // edge with cancel to its left.
            Button cancelButton = this.BuildActionButton("Cancel");
            cancelButton.DialogResult = DialogResult.Cancel;
            Button acceptButton = this.BuildActionButton("Use CSV");
            acceptButton.DialogResult = DialogResult.OK;
            buttons.Controls.Add(acceptButton);
            buttons.Controls.Add(cancelButton);
            root.Controls.Add(buttons, 0, 5);
            root.SetColumnSpan(buttons, 2);

            // Enter triggers the accept button and Esc triggers cancel.
            this.AcceptButton = acceptButton;
            this.CancelButton = cancelButton;

            // Each handler passes a setter lambda, so ShowColumnPicker stays unaware of which
            // property it updates.
            this.rpmButton.Click += (s, e) => this.ShowColumnPicker(
                this.rpmButton,
                index => { this.RpmColumnIndex = index; });
            this.loadButton.Click += (s, e) => this.ShowColumnPicker(
                this.loadButton,
                index => { this.LoadColumnIndex = index; });
            this.measurementButton.Click += (s, e) => this.ShowColumnPicker(
                this.measurementButton,
                index => { this.MeasurementColumnIndex = index; });
            // Closes any drop-down still open when the dialog goes away.
            this.FormClosed += (s, e) => this.ClosePicker();

            // Sets the initial captions from the starting indexes.
            this.UpdateButtonText();
        }

        private void AddRow(TableLayoutPanel root, string labelText, Control control, int row)
        {
            root.Controls.Add(new Label
            {
                Dock = DockStyle.Fill,
                Text = labelText,
                ForeColor = Theme.TextSecondary,
                BackColor = Theme.Canvas,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = Theme.UiBoldFont(7.75f)
            }, 0, row);
            root.Controls.Add(control, 1, row);
        }

        private Button BuildPickerButton()
        {
            return new Button
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleLeft,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.SurfaceInput,
                ForeColor = Theme.TextOnLight,
                Font = Theme.UiFont(8.25f, FontStyle.Regular),
                Margin = new Padding(3),
                Padding = new Padding(7, 0, 20, 0),
                UseVisualStyleBackColor = false,
                FlatAppearance =
                {
                    BorderColor = Theme.BorderSubtle,
                    MouseOverBackColor = Color.FromArgb(205, 216, 224),
                    MouseDownBackColor = Color.FromArgb(188, 205, 216)
                }
            };
        }

        private Button BuildActionButton(string text)
        {
            return new Button
            {
                Text = text,
                Width = 96,
                Height = 28,
                FlatStyle = FlatStyle.Flat,
                BackColor = Theme.SurfaceHeader,
                ForeColor = Theme.TextPrimary,
                Font = Theme.UiBoldFont(8.0f),
                Margin = new Padding(5),
                FlatAppearance =
                {
                    BorderColor = Theme.BorderSubtle,
                    MouseOverBackColor = Theme.AccentTelemetrySoft,
                    MouseDownBackColor = Theme.AccentSelection
                }
            };
        }

        /// <summary>
        /// Opens a popup listing every CSV header under the anchor button. A chosen column's index
        /// goes to the selected callback, after which the captions are refreshed and the drop-down
        /// is closed.
        /// </summary>
        private void ShowColumnPicker(Control anchor, Action<int> selected)
        {
            // Closing first stops a repeated click from leaving an earlier drop-down open.
            this.ClosePicker();
            // Each header is paired with its zero-based position. That index comes back as the
            // item value in ItemSelected.
            var items = this.csvLog.Headers.Select((header, index) => DefPickerItem.FromCsvColumn(header, index));
            DefItemPickerPopup popup = new DefItemPickerPopup(
                items,
                "No CSV columns found",
                false);
            // With AutoSize off and the size copied from the popup, the host matches the popup
            // exactly instead of letting the tool strip resize it.
            ToolStripControlHost host = new ToolStripControlHost(popup)
            {
                AutoSize = false,
                Size = popup.Size,
                Margin = Padding.Empty,
                Padding = Padding.Empty
            };
            this.pickerDropDown = new ToolStripDropDown
            {
                AutoClose = true,
                Padding = Padding.Empty,
                Margin = Padding.Empty
            };
            this.pickerDropDown.Items.Add(host);

            popup.ItemSelected += (sender, item) =>
            {
                // Only an int value counts as a pick. Any other selection closes the drop-down and
                // leaves the indexes and captions unchanged.
                if (item.Value is int index)
                {
                    selected(index);
                    this.UpdateButtonText();
                }

                this.ClosePicker();
            };
            popup.RequestClose += (sender, e) => this.ClosePicker();
            // Offset (0, anchor height) puts the drop-down's top-left corner at the button's
            // bottom-left corner.
            this.pickerDropDown.Show(anchor, new Point(0, anchor.Height));
            // Focus moves to the search box after Show, so the user can type straight away.
            popup.FocusSearch();
        }

        private void ClosePicker()
        {
            // The field is cleared before Close is called, so any later ClosePicker call finds
            // null and does nothing.
            var dropDown = this.pickerDropDown;
            this.pickerDropDown = null;
            dropDown?.Close();
        }

        private void UpdateButtonText()
        {
            this.rpmButton.Text = this.FormatColumn(this.RpmColumnIndex, "Pick RPM column...");
            this.loadButton.Text = this.FormatColumn(this.LoadColumnIndex, "Pick load column...");
            this.measurementButton.Text = this.FormatColumn(
                this.MeasurementColumnIndex,
                "Pick measured AFR/lambda column...");
        }

        /// <summary>
        /// Returns the header name followed by its one-based position, or emptyText when the index
        /// is not a valid column. For example, index 2 shows header 2's name, two spaces, then
        /// "(3)".
        /// </summary>
        private string FormatColumn(int index, string emptyText)
        {
            if (!this.csvLog.IsValidColumn(index))
                return emptyText;
            return string.Format("{0}  ({1})", this.csvLog.Headers[index], index + 1);
        }
    }
}
