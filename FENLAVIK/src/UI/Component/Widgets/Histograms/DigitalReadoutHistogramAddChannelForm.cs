/*
 * Builds a dialog with one row for each entry of the widget's DataLinks: a colour swatch, a
 * drop-down of the device's data links sorted by name, and minimum and maximum text boxes. The
 * three box lists are filled in the same order as DataLinks, so index i in each of them belongs to
 * DataLinks[i], and OkButton_Click relies on that pairing when it writes back. Cancel closes
 * through its DialogResult and changes nothing. OK first parses every limit and only then assigns
 * Id, Minimum and Maximum on the existing DataLink objects.
 */
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Resources;
using FENLAVIK.UI.Component.Widgets.Component;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DataLink = FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel.DataLink;

namespace FENLAVIK.UI.Component.Widgets.Histograms
{
    /// <summary>
    /// Picks the data link shown on each channel slot of a histogram widget, with optional axis
    /// limits. OK writes the choices into the widget's data links; the channel models follow them.
    /// </summary>
    public class DigitalReadoutHistogramAddChannelForm : Form
    {
        /// <summary>
        /// Read to build the rows and changed in place when OK succeeds.
        /// </summary>
        private readonly HistogramWidget widget;
        /// <summary>
        /// Parallel lists indexed like widget.DataLinks; row i's controls sit at index i in each of
        /// them.
        /// </summary>
        private readonly List<ComboBox> dataLinkBoxes = new List<ComboBox>();
        private readonly List<TextBox> minimumBoxes = new List<TextBox>();
        private readonly List<TextBox> maximumBoxes = new List<TextBox>();

        public DigitalReadoutHistogramAddChannelForm(IApplicationModel applicationModel, HistogramWidget widget)
        {
            this.widget = widget;

            Text = DigitalReadoutHistogramResources.MenuItemChannels;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            // With no application model or no device data model this stays empty, and each
            // drop-down offers only "None" plus the slot's current link.
            List<DataLinkModel> dataLinkModels = new List<DataLinkModel>();
            if (applicationModel?.DeviceDataModel != null)
            {
                dataLinkModels.AddRange(applicationModel.DeviceDataModel.AllDataLinks.Values.OrderBy(model => model.Name));
            }

            // Row 0 holds the headers, so slot i goes to row i + 1. Column 2 has no control of its
            // own because the drop-down spans columns 1 and 2.
            var grid = new TableLayoutPanel { ColumnCount = 5, AutoSize = true, Location = new Point(8, 8) };
            grid.Controls.Add(new Label { Text = "Channel", AutoSize = true }, 1, 0);
            grid.Controls.Add(new Label { Text = "Minimum", AutoSize = true }, 3, 0);
            grid.Controls.Add(new Label { Text = "Maximum", AutoSize = true }, 4, 0);

            for (int i = 0; i < widget.DataLinks.Count; i++)
            {
                DataLink dataLink = widget.DataLinks[i];

                // A link without a colour gets a swatch in the system control colour.
                var swatch = new Panel { Size = new Size(14, 14), Anchor = AnchorStyles.None, BackColor = dataLink.Color != null ? dataLink.Color.ToSystemColor() : SystemColors.Control };
                var dataLinkBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
                // Id 0 marks an unused slot.
                dataLinkBox.Items.Add(new ComboBoxItem<ushort>(0, "None"));
                foreach (DataLinkModel model in dataLinkModels)
                {
                    dataLinkBox.Items.Add(new ComboBoxItem<ushort>(model.Id, model.Name));
                }
                // An Id of 0 matches the "None" item; any other Id matches the model with that Id.
                ComboBoxItem<ushort> current = dataLinkBox.Items.Cast<ComboBoxItem<ushort>>().FirstOrDefault(item => item.Value == dataLink.Id);
                if (current == null)
                {
                    // A link that the loaded definition does not know is kept as it is.
                    current = new ComboBoxItem<ushort>(dataLink.Id, "Data link " + dataLink.Id);
                    dataLinkBox.Items.Add(current);
                }
                dataLinkBox.SelectedItem = current;

                // Limits are shown in the current culture, which is the culture TryParseLimit
                // parses with, so an unedited value reads back the same; a null limit gives an
                // empty box.
                var minimumBox = new TextBox { Width = 70, Text = dataLink.Minimum?.ToString(CultureInfo.CurrentCulture) ?? "" };
                var maximumBox = new TextBox { Width = 70, Text = dataLink.Maximum?.ToString(CultureInfo.CurrentCulture) ?? "" };

                grid.Controls.Add(swatch, 0, i + 1);
                grid.Controls.Add(dataLinkBox, 1, i + 1);
                grid.SetColumnSpan(dataLinkBox, 2);
                grid.Controls.Add(minimumBox, 3, i + 1);
                grid.Controls.Add(maximumBox, 4, i + 1);

                dataLinkBoxes.Add(dataLinkBox);
                minimumBoxes.Add(minimumBox);
                maximumBoxes.Add(maximumBox);
            }

            // The dialog is sized to the rows, with the buttons under them on the right.
            Size gridSize = grid.GetPreferredSize(Size.Empty);
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK" };
            // OK has no DialogResult of its own; the handler sets it only after every limit
            // parses, so a bad entry keeps the dialog open.
            okButton.Click += OkButton_Click;
            // Width is the wider of the grid and the two buttons with their 8 px gap, plus 8 px on
            // each side: a 400 px grid with 75 px buttons gives max(400, 158) + 16 = 416. Height
            // adds the button and 8 px above, between and below.
            ClientSize = new Size(Math.Max(gridSize.Width, 2 * cancelButton.Width + 8) + 16, gridSize.Height + cancelButton.Height + 24);
            cancelButton.Location = new Point(ClientSize.Width - 8 - cancelButton.Width, gridSize.Height + 16);
            okButton.Location = new Point(cancelButton.Left - 8 - okButton.Width, cancelButton.Top);

            Controls.Add(grid);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            // Enter runs OkButton_Click, and Esc closes the dialog with DialogResult.Cancel.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            var minimums = new float?[dataLinkBoxes.Count];
            var maximums = new float?[dataLinkBoxes.Count];
            // Every limit is checked before anything is written, so a bad entry changes nothing.
            for (int i = 0; i < dataLinkBoxes.Count; i++)
            {
                // A failed minimum skips parsing the maximum; the first bad box reports the error,
                // gets focus and ends the handler.
                if (!TryParseLimit(minimumBoxes[i], out minimums[i]) || !TryParseLimit(maximumBoxes[i], out maximums[i]))
                {
                    return;
                }
            }

            for (int i = 0; i < dataLinkBoxes.Count; i++)
            {
                DataLink dataLink = widget.DataLinks[i];
                // The DropDownList style lets the user pick only listed items, so the selection
                // stays a ComboBoxItem<ushort>; choosing "None" writes Id 0.
                dataLink.Id = ((ComboBoxItem<ushort>)dataLinkBoxes[i].SelectedItem).Value;
                dataLink.Minimum = minimums[i];
                dataLink.Maximum = maximums[i];
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// An empty box means no limit.
        /// </summary>
        private bool TryParseLimit(TextBox textBox, out float? limit)
        {
            // Set before any return so the out value is assigned on every path and stays null on
            // failure.
            limit = null;
            string text = textBox.Text.Trim();
            if (text.Length == 0)
            {
                return true;
            }

            float value;
            // NumberStyles.Float accepts surrounding whitespace, a sign, a decimal separator and
            // an exponent, but not group separators: "1e3" gives 1000.
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                limit = value;
                return true;
            }

            MessageBox.Show(this, "\"" + text + "\" is not a number.", Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            textBox.Focus();
            return false;
        }
    }
}
