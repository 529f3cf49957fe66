using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.TuningAssistant;
using FENLAVIK.UI.Providers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Tools.TuningAssistant
{
    /// <summary>
    /// Suggests VE table changes from a CSV log: each log row's measured AFR or lambda over the
    /// target gives the correction of the cells around its RPM and load. The heatmap shows the
    /// suggestions; the brush limits and scales which of them Apply writes to the table.
    /// </summary>
    public class TuningAssistantView : Form
    {
        private readonly IApplicationModel applicationModel;
        private readonly TuningAssistantHeatmap heatmap = new TuningAssistantHeatmap { Dock = DockStyle.Fill };

        private readonly Label fileLabel = NewLabel("No log loaded");
        private readonly Button columnsButton = NewButton("Columns...");
        private readonly ComboBox tableComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
        private readonly ComboBox modeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 70 };
        private readonly NumericUpDown targetNumeric = new NumericUpDown { DecimalPlaces = 3, Minimum = 0.1m, Maximum = 100m, Increment = 0.01m, Width = 70 };
        private readonly NumericUpDown minHitsNumeric = new NumericUpDown { DecimalPlaces = 1, Minimum = 0.5m, Maximum = 1000m, Value = 5m, Width = 60 };
        private readonly RadioButton selectRadio = new RadioButton { Text = "Select", AutoSize = true, Checked = true };
        private readonly RadioButton brushRadio = new RadioButton { Text = "Brush", AutoSize = true };
        private readonly TrackBar brushSizeTrackBar = new TrackBar { Minimum = 1, Maximum = 16, Value = 4, TickFrequency = 1, Width = 200 };
        private readonly TrackBar intensityTrackBar = new TrackBar { Minimum = 5, Maximum = 100, Value = 100, TickFrequency = 5, Width = 200 };
        private readonly Label detailsLabel = NewLabel("Select a cell to see its suggestion.");
        private readonly Label statusLabel = NewLabel(string.Empty);
        private readonly Button applyButton = NewButton("Apply suggestions");

        private TuningAssistantCsvLog csvLog;
        private int rpmColumn = -1;
        private int loadColumn = -1;
        private int measurementColumn = -1;

        private TuningMeasurementMode MeasurementMode => modeComboBox.SelectedIndex == 1 ? TuningMeasurementMode.Lambda : TuningMeasurementMode.ActualAfr;

        private TableModel SelectedTable => (tableComboBox.SelectedItem as TableItem)?.Table;

        public TuningAssistantView(IApplicationModel applicationModel)
        {
            this.applicationModel = applicationModel;

            Text = "Tuning Assistant";
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(1040, 660);
            MinimumSize = new Size(760, 480);
            BackColor = Theme.Canvas;
            ForeColor = Theme.TextPrimary;
            Font = Theme.UiFont(8.5f, FontStyle.Regular);

            modeComboBox.Items.AddRange(new object[] { "AFR", "Lambda" });
            modeComboBox.SelectedIndex = FuelRatioDisplayService.IsLambdaMode ? 1 : 0;
            SetDefaultTarget();
            FillTables();

            var openButton = NewButton("Open log...");
            openButton.Click += (sender, e) => OpenLog();
            columnsButton.Enabled = false;
            columnsButton.Click += (sender, e) => { if (MapColumns()) { Analyse(); } };
            tableComboBox.SelectedIndexChanged += (sender, e) => Analyse();
            modeComboBox.SelectedIndexChanged += (sender, e) => { SetDefaultTarget(); Analyse(); };
            targetNumeric.ValueChanged += (sender, e) => Analyse();
            minHitsNumeric.ValueChanged += (sender, e) => Analyse();

            var toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(6), BackColor = Theme.Surface, WrapContents = true };
            toolbar.Controls.AddRange(new Control[] {
                openButton, columnsButton, fileLabel,
                NewLabel("VE table"), tableComboBox,
                NewLabel("Measured"), modeComboBox,
                NewLabel("Target"), targetNumeric,
                NewLabel("Min. hits"), minHitsNumeric });

            selectRadio.CheckedChanged += (sender, e) => heatmap.PaintMode = brushRadio.Checked ? TuningAssistantPaintMode.Brush : TuningAssistantPaintMode.Select;
            brushSizeTrackBar.ValueChanged += (sender, e) => heatmap.BrushSizeCells = brushSizeTrackBar.Value / 2d;
            intensityTrackBar.ValueChanged += (sender, e) => heatmap.BrushIntensity = intensityTrackBar.Value / 100d;
            heatmap.BrushSizeCells = brushSizeTrackBar.Value / 2d;
            heatmap.BrushIntensity = intensityTrackBar.Value / 100d;
            heatmap.SuggestionSelected += (sender, suggestion) => ShowDetails(suggestion);
            heatmap.PaintMaskChanged += (sender, e) => UpdateApplyButton();

            var clearPaintButton = NewButton("Clear paint");
            clearPaintButton.Click += (sender, e) => heatmap.ClearPaintMask();
            applyButton.Enabled = false;
            applyButton.Click += (sender, e) => ApplySuggestions();

            var side = new FlowLayoutPanel { Dock = DockStyle.Right, Width = 230, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(8), BackColor = Theme.Surface };
            detailsLabel.AutoSize = false;
            detailsLabel.Size = new Size(210, 120);
            statusLabel.AutoSize = false;
            statusLabel.Size = new Size(210, 80);
            side.Controls.AddRange(new Control[] {
                detailsLabel,
                NewLabel("Paint the cells to apply; with no paint every eligible cell is applied."),
                selectRadio, brushRadio,
                NewLabel("Brush size"), brushSizeTrackBar,
                NewLabel("Brush intensity"), intensityTrackBar,
                clearPaintButton, applyButton, statusLabel });
            foreach (Control control in side.Controls)
            {
                if (control is Label label && label != detailsLabel && label != statusLabel)
                {
                    label.MaximumSize = new Size(210, 0);
                }
            }

            Controls.Add(heatmap);
            Controls.Add(side);
            Controls.Add(toolbar);

            applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            FormClosed += (sender, e) => applicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
        }

        private void ApplicationModel_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(IApplicationModel.DeviceDataModel)))
            {
                this.InvokeIfRequired(() =>
                {
                    FillTables();
                    Analyse();
                });
            }
        }

        /// <summary>
        /// Offers the two-axis tables of the data model, the fuelling tables first.
        /// </summary>
        private void FillTables()
        {
            TableModel previous = SelectedTable;
            tableComboBox.Items.Clear();
            DeviceDataModel deviceDataModel = applicationModel.DeviceDataModel;
            if (deviceDataModel == null)
            {
                return;
            }

            List<TableModel> tables = deviceDataModel.AllTables.Values
                .Where(table => table.Rows > 1 && table.Cols > 1)
                .OrderBy(table => TableModel.TABLE_FUELING_TABLE_IDS.Contains(table.Id) ? 0 : 1)
                .ThenBy(table => table.Name)
                .ToList();
            tableComboBox.Items.AddRange(tables.Select(table => (object)new TableItem(table)).ToArray());
            int index = tables.FindIndex(table => previous != null && table.Id == previous.Id);
            if (tableComboBox.Items.Count > 0)
            {
                tableComboBox.SelectedIndex = Math.Max(0, index);
            }
        }

        private void SetDefaultTarget()
        {
            targetNumeric.Value = MeasurementMode == TuningMeasurementMode.Lambda
                ? 1.000m
                : (decimal)Math.Round(FuelRatioDisplayService.StoichAfr, 3);
        }

        private void OpenLog()
        {
            using (var dialog = new OpenFileDialog { Filter = "CSV logs (*.csv)|*.csv|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                try
                {
                    csvLog = TuningAssistantCsvLog.Load(dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "The log could not be read: " + ex.Message, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            fileLabel.Text = System.IO.Path.GetFileName(csvLog.FilePath);
            columnsButton.Enabled = true;
            AutoMatchColumns();
            MapColumns();
            Analyse();
        }

        /// <summary>
        /// Guesses the columns from their names; a lambda column also switches the measured unit.
        /// </summary>
        private void AutoMatchColumns()
        {
            IReadOnlyList<string> headers = csvLog.Headers;
            rpmColumn = FindColumn(headers, name => name.Contains("rpm"));
            loadColumn = FindColumn(headers, name => name == "map" || name.StartsWith("map ") || name.StartsWith("map(") || name.StartsWith("map["));
            if (loadColumn < 0)
            {
                loadColumn = FindColumn(headers, name => name.Contains("load") || name.Contains("map"));
            }

            int lambdaColumn = FindColumn(headers, name => name.Contains("lambda") && !IsTargetOrError(name));
            int afrColumn = FindColumn(headers, name => name.Contains("afr") && !IsTargetOrError(name));
            if (lambdaColumn >= 0 && (afrColumn < 0 || MeasurementMode == TuningMeasurementMode.Lambda))
            {
                measurementColumn = lambdaColumn;
                modeComboBox.SelectedIndex = 1;
            }
            else if (afrColumn >= 0)
            {
                measurementColumn = afrColumn;
                modeComboBox.SelectedIndex = 0;
            }
            else
            {
                measurementColumn = -1;
            }
        }

        private static bool IsTargetOrError(string name)
        {
            return name.Contains("target") || name.Contains("err") || name.Contains("tgt");
        }

        private static int FindColumn(IReadOnlyList<string> headers, Func<string, bool> match)
        {
            for (int i = 0; i < headers.Count; i++)
            {
                if (match(headers[i].ToLowerInvariant()))
                {
                    return i;
                }
            }
            return -1;
        }

        private bool MapColumns()
        {
            if (csvLog == null)
            {
                return false;
            }

            using (var form = new TuningAssistantCsvColumnMappingForm(csvLog, rpmColumn, loadColumn, measurementColumn))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                rpmColumn = form.RpmColumnIndex;
                loadColumn = form.LoadColumnIndex;
                measurementColumn = form.MeasurementColumnIndex;
                return true;
            }
        }

        private void Analyse()
        {
            TableModel table = SelectedTable;
            if (csvLog == null || table == null
                || !csvLog.IsValidColumn(rpmColumn) || !csvLog.IsValidColumn(loadColumn) || !csvLog.IsValidColumn(measurementColumn))
            {
                heatmap.Result = null;
                statusLabel.Text = csvLog == null ? "Open a CSV log to start."
                    : table == null ? "No VE table: load a calibration or connect to the ECU."
                    : "Map the RPM, load and measured columns.";
                UpdateApplyButton();
                return;
            }

            TuningAnalysisResult result = TuningAnalysisResult.Analyse(csvLog, rpmColumn, loadColumn, measurementColumn,
                table, (double)targetNumeric.Value, (double)minHitsNumeric.Value);
            heatmap.Result = result;
            detailsLabel.Text = "Select a cell to see its suggestion.";
            statusLabel.Text = string.Format(CultureInfo.CurrentCulture, "{0} log rows used, {1} outside the table or unreadable.", result.RowsUsed, result.RowsSkipped);
            UpdateApplyButton();
        }

        private void ShowDetails(TuningSuggestion suggestion)
        {
            TableModel table = heatmap.Result?.VeTable;
            int row = heatmap.SelectedRow;
            int col = heatmap.SelectedCol;
            if (table == null || row < 0 || col < 0)
            {
                return;
            }

            float current = table.Output[row * table.Cols + col];
            string text = string.Format(CultureInfo.CurrentCulture, "{0} {1:0.##}, {2} {3:0.##}\nCurrent value {4:0.###}\n",
                table.Input0Name ?? "RPM", table.Input0[col], table.Input1Name ?? "Load", table.Input1[row], current);
            if (suggestion == null)
            {
                text += "No log rows near this cell.";
            }
            else
            {
                text += string.Format(CultureInfo.CurrentCulture, "Change {0:+0.0;-0.0;0.0}% to {1:0.###}\nHits {2:0.0}, confidence {3:P0}\n{4}",
                    suggestion.PercentChange, current * (1d + suggestion.PercentChange / 100d), suggestion.WeightedHitCount, suggestion.Confidence,
                    suggestion.Eligible ? "Will be applied."
                        : suggestion.WeightedHitCount < (double)minHitsNumeric.Value ? "Not applied: too few hits." : "Not applied: inside the deadband.");
            }
            detailsLabel.Text = text;
        }

        private void UpdateApplyButton()
        {
            applyButton.Enabled = CellsToApply().Any();
        }

        /// <summary>
        /// The eligible cells with the share of their change to apply: the paint weight when
        /// anything is painted, otherwise all of it.
        /// </summary>
        private IEnumerable<Tuple<int, int, TuningSuggestion, double>> CellsToApply()
        {
            TuningAnalysisResult result = heatmap.Result;
            if (result?.VeTable == null)
            {
                yield break;
            }

            int rows = result.VeTable.Rows;
            int cols = result.VeTable.Cols;
            TuningAssistantPaintMask mask = heatmap.PaintMask;
            bool usePaint = mask != null && mask.IsCompatible(rows, cols) && mask.HasPaint;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    TuningSuggestion suggestion = result.GetSuggestion(row, col);
                    double weight = usePaint ? mask.GetWeight(row, col) : 1d;
                    if (suggestion != null && suggestion.Eligible && weight > TuningAssistantPaintMask.PaintedThreshold)
                    {
                        yield return Tuple.Create(row, col, suggestion, weight);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the changes to the table in one go and sends them to the ECU. The log then no
        /// longer matches the table, so the result is cleared.
        /// </summary>
        private void ApplySuggestions()
        {
            TableModel table = heatmap.Result?.VeTable;
            var cells = CellsToApply().ToList();
            if (table == null || cells.Count == 0)
            {
                return;
            }

            if (MessageBox.Show(this, string.Format("Apply {0} suggested changes to {1}?", cells.Count, table.Name), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            float[] values = table.Output.ToArray();
            float min = table.OutputDataLink?.MinValue ?? float.MinValue;
            float max = table.OutputDataLink?.MaxValue ?? float.MaxValue;
            bool limited = max > min;
            int changed = 0;
            foreach (var cell in cells)
            {
                int index = cell.Item1 * table.Cols + cell.Item2;
                double newValue = values[index] * (1d + cell.Item3.PercentChange / 100d * cell.Item4);
                if (limited)
                {
                    newValue = Math.Max(min, Math.Min(max, newValue));
                }
                if ((float)newValue != values[index])
                {
                    values[index] = (float)newValue;
                    changed++;
                }
            }

            table.Output.CopyFrom(values);
            table.Save();

            heatmap.Result = null;
            detailsLabel.Text = string.Empty;
            statusLabel.Text = string.Format(CultureInfo.CurrentCulture, "Changed {0} cells of {1}. Record a new log to check them.", changed, table.Name);
            UpdateApplyButton();
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text, AutoSize = true, ForeColor = Theme.TextSecondary, Margin = new Padding(4, 8, 4, 4) };
        }

        private static Button NewButton(string text)
        {
            var button = new Button { Text = text, AutoSize = true };
            ThemeApplicator.ApplyButton(button);
            return button;
        }

        /// <summary>
        /// A table offered in the combo box, shown by name.
        /// </summary>
        private class TableItem
        {
            public TableModel Table { get; }

            public TableItem(TableModel table)
            {
                Table = table;
            }

            public override string ToString()
            {
                return string.IsNullOrEmpty(Table.Name) ? "Id " + Table.Id : Table.Name;
            }
        }
    }
}
