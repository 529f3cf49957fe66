using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Component.Wizards;
using FENLAVIK.UI.Model.Main;
using PropertyValueChangedEventArgs = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Wizards
{
    /// <summary>
    /// Applies a trim table to a whole table of the same size, cell by cell: Multiply scales each
    /// cell by the trim value, Add adds it. A trim table whose function is PercentTrim holds
    /// percentages, so Multiply uses 1 + value / 100 for it. The table the wizard was opened from
    /// is the default target; the wizard closes when another calibration is loaded.
    /// </summary>
    public class TableTrimWizard : Form
    {
        private readonly IApplicationModel applicationModel;
        private readonly ComboBox trimComboBox;
        private readonly ComboBox targetComboBox;
        private readonly RadioButton multiplyRadioButton;
        private readonly RadioButton addRadioButton;

        public TableTrimWizard(IApplicationModel applicationModel, Operations operation, TableModel table,
            List<TableModel> trimTables, List<TableModel> targetTables)
        {
            this.applicationModel = applicationModel;

            Text = "Apply trim to entire table";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(420, 190);

            var trimLabel = new Label { Text = "Trim table:", Location = new Point(12, 18), Size = new Size(80, 15) };
            trimComboBox = CreateTableComboBox(trimTables, 14);
            var targetLabel = new Label { Text = "Apply to:", Location = new Point(12, 52), Size = new Size(80, 15) };
            targetComboBox = CreateTableComboBox(targetTables, 48);

            multiplyRadioButton = new RadioButton { Text = "Multiply", Location = new Point(98, 84), Size = new Size(90, 20) };
            addRadioButton = new RadioButton { Text = "Add", Location = new Point(194, 84), Size = new Size(90, 20) };
            multiplyRadioButton.Checked = operation != Operations.Table_ApplyTrim_Add;
            addRadioButton.Checked = operation == Operations.Table_ApplyTrim_Add;

            var hintLabel = new Label
            {
                Text = "Both tables must have the same size. The target is saved to the device.",
                Location = new Point(12, 114),
                Size = new Size(396, 30),
                ForeColor = SystemColors.GrayText
            };

            var applyButton = new Button { Text = "Apply", Location = new Point(252, 150), Size = new Size(75, 28) };
            applyButton.Click += ApplyButton_Click;
            var cancelButton = new Button { Text = "Cancel", Location = new Point(333, 150), Size = new Size(75, 28) };
            cancelButton.Click += (s, e) => Close();

            Controls.AddRange(new Control[] { trimLabel, trimComboBox, targetLabel, targetComboBox, multiplyRadioButton, addRadioButton, hintLabel, applyButton, cancelButton });
            AcceptButton = applyButton;
            CancelButton = cancelButton;

            // The target defaults to this table and the trim to the first other percent-trim
            // table, else the first other table.
            targetComboBox.SelectedItem = targetTables?.Contains(table) == true ? table : targetTables?.FirstOrDefault();
            List<TableModel> others = (trimTables ?? new List<TableModel>()).Where(trim => trim != table).ToList();
            trimComboBox.SelectedItem = others.FirstOrDefault(trim => trim.Function == TableFunction.PercentTrim) ?? others.FirstOrDefault();

            if (this.applicationModel != null)
            {
                this.applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            }
            FormClosed += TableTrimWizard_FormClosed;
        }

        private static ComboBox CreateTableComboBox(List<TableModel> tables, int y)
        {
            var comboBox = new ComboBox
            {
                Location = new Point(98, y),
                Size = new Size(310, 23),
                DropDownStyle = ComboBoxStyle.DropDownList,
                DisplayMember = nameof(TableModel.Name)
            };
            foreach (TableModel table in (tables ?? new List<TableModel>()).OrderBy(table => table.Name, StringComparer.InvariantCultureIgnoreCase))
            {
                comboBox.Items.Add(table);
            }
            return comboBox;
        }

        /// <summary>
        /// The tables belong to the loaded calibration, so a new one makes them stale.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)) && IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)Close);
            }
        }

        private void TableTrimWizard_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (applicationModel != null)
            {
                applicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
            }
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            var trim = trimComboBox.SelectedItem as TableModel;
            var target = targetComboBox.SelectedItem as TableModel;
            if (trim == null || target == null)
            {
                MessageBox.Show(this, "Choose a trim table and a table to apply it to.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (trim == target)
            {
                MessageBox.Show(this, "A table cannot be trimmed by itself.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (trim.Rows != target.Rows || trim.Cols != target.Cols || trim.Output.Length != target.Output.Length)
            {
                MessageBox.Show(this, "The trim table and the target table differ in size.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            bool multiply = multiplyRadioButton.Checked;
            bool percent = trim.Function == TableFunction.PercentTrim;
            float[] trimValues = trim.Output.ToArray();
            float[] values = target.Output.ToArray();
            for (int i = 0; i < values.Length; i++)
            {
                if (multiply)
                {
                    values[i] *= percent ? 1f + trimValues[i] / 100f : trimValues[i];
                }
                else
                {
                    values[i] += trimValues[i];
                }
            }

            // One change event for the whole table, then the changed cells are sent.
            target.Output.CopyFrom(values);
            target.Save();
            Close();
        }
    }
}
