/*
 * A WinForms widget that shows a one-dimensional table model as an editable grid on the left of a
 * split container and as a graph on the right. When a TableModel is attached, OnDataModelChanged
 * subscribes to its Input0 and Output array events and queues UI_UpdateTableModel through
 * TaskDispatcher, which rebuilds the menus, rebinds the unit providers and hands the table to grid
 * and graph. Model value changes are gathered into two shared hash sets under a lock and drained
 * on the UI side by invalidating just those cells. Keyboard, double-click, paste, graph drag and
 * interpolation edits convert display values back to stored values through the unit providers
 * before writing and calling DataModel.Save. Grid row 0 is the header, so grid row r maps to array
 * index r - 1, and column 0 is Input0 while column 1 is Output.
 */
using FENLAVIK.Comms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.IO;
using FENLAVIK.Lib;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Forms.Presets;
using FENLAVIK.UI.Forms.Wizards;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using FENLAVIK.UI.Providers;
using FENLAVIK.UI.Providers.Tables;
using FENLAVIK.UI.Views.Presets;
using FENLAVIK.UI.Views.Widgets.Table;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /// <summary>
    /// Preset saving and library import are not done here; the control raises SaveAsPreset and
    /// ImportFromLibrary and leaves the work to whoever handles them.
    /// </summary>
    public class Table1dControl : DataModelWidgetControl<TableModel>, ITable1DControl 
    {
        #region Property Bindings
        /// <summary>
        /// The setter marshals onto the UI thread with Invoke when called from another thread and
        /// returns, so the assignment runs exactly once; the getter reads the container directly.
        /// </summary>
        public int SplitterDistance
        {
            get { return splitContainer.SplitterDistance; }
            set {
                if (InvokeRequired)
                {
                    Invoke((MethodInvoker)(() => { splitContainer.SplitterDistance = value; }));
                    return;
                }
                splitContainer.SplitterDistance = value;
            }
        }

        /// <summary>
        /// Forwarded from the inner split container so an owner can persist the splitter position.
        /// </summary>
        public event EventHandler<SplitterEventArgs> SplitterMoved;
        public event EventHandler SaveAsPreset;
        public event EventHandler ImportFromLibrary;

        #endregion
        #region Private Variables

        /// <summary>
        /// Backing fields for the two unit providers; assign them through the properties below so
        /// the PropertyChanged handler is moved along with the instance.
        /// </summary>
        IDataProvider outputMeasurementUnitDataProvider;
        IDataProvider inputMeasurementUnitDataProvider;
        /// <summary>
        /// No code here assigns these two, so both stay 0, which matches the header row and the
        /// Input0 column that the rest of the class uses.
        /// </summary>
        int HorizontalHeaderRow;
        int VerticalHeaderColumn;
        #endregion
        #region Private Properties
        DataModelEntityRequestCreator RequestCreator { get; set; }
        /// <summary>
        /// Replacing the provider disposes the old one and unhooks its handler before the new one
        /// is stored and hooked; assigning null, as the Disposed handler does, just releases the
        /// current one.
        /// </summary>
        IDataProvider OutputMeasurementUnitDataProvider
        {
            get { return outputMeasurementUnitDataProvider; }
            set
            {
                if (outputMeasurementUnitDataProvider != null)
                {
                    outputMeasurementUnitDataProvider.Dispose();
                    outputMeasurementUnitDataProvider.PropertyChanged -= MeasurementUnitDataProvider_PropertyChanged;
                }
                outputMeasurementUnitDataProvider = value;
                if (outputMeasurementUnitDataProvider != null)
                {
                    outputMeasurementUnitDataProvider.PropertyChanged += MeasurementUnitDataProvider_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Same swap rule as the output provider: the old instance is disposed and unhooked, the
        /// new one hooked if not null.
        /// </summary>
        IDataProvider InputMeasurementUnitDataProvider
        {
            get { return inputMeasurementUnitDataProvider; }
            set
            {
                if (inputMeasurementUnitDataProvider != null)
                {
                    InputMeasurementUnitDataProvider.Dispose();
                    inputMeasurementUnitDataProvider.PropertyChanged -= MeasurementUnitDataProvider_PropertyChanged;
                }
                inputMeasurementUnitDataProvider = value;
                if (inputMeasurementUnitDataProvider != null)
                {
                    inputMeasurementUnitDataProvider.PropertyChanged += MeasurementUnitDataProvider_PropertyChanged;
                }
            }
        }

        #endregion
        #region Private Event Handlers

        /// <summary>
        /// Only a "MeasurementUnit" change from a DataProvider triggers work, and that work is
        /// queued through TaskDispatcher so the grid and graph refresh away from the raising
        /// thread.
        /// </summary>
        private void MeasurementUnitDataProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is DataProvider)
            {
                if (e.PropertyName.Equals("MeasurementUnit"))
                {
                    TaskDispatcher.ScheduleAction(UI_MeasurementUnitDataProviderPropertyChanged);
                }
            }
        }

        /// <summary>
        /// Queues the heavy rebind of menus, providers, grid and graph instead of doing it inside
        /// the model-changed callback.
        /// </summary>
        private void UpdateTableModel(TableModel table)
        {
            TaskDispatcher.ScheduleAction<TableModel>(UI_UpdateTableModel, table);
        }

        /// <summary>
        /// Pending (column, grid row) pairs waiting to be repainted; rows are array index + 1
        /// because row 0 is the header. Producers and the UI drain step both lock the set itself,
        /// and Tuple equality makes repeated changes to one cell collapse into one entry.
        /// </summary>
        HashSet<Tuple<int, int>> outputChanges = new HashSet<Tuple<int, int>>();
        HashSet<Tuple<int, int>> input0Changes = new HashSet<Tuple<int, int>>();
        #endregion
        #region Constructors

        /// <summary>
        /// InitializeComponent must run first because every later step touches the designer
        /// controls; the input provider starts as a plain DataProvider and is replaced with a
        /// link-bound one once UI_UpdateTableModel sees a table.
        /// </summary>
        public Table1dControl(IApplicationModel applicationModel, Table1DWidget widget)
            : base(applicationModel)
        {
            InitializeComponent();
            PixelLayoutScaling.Apply(this, nameof(Table1dControl), true);
            ShouldGrabFocus = true;
            // Binds the change notifier to the table id named by the layout widget, which is how
            // this control learns which TableModel to show.
            DataModelChangeNotifier.DataId = widget.Table;
            InitializeContextMenu();
            InitializeEventHandlers();

            // Assigning through the properties, not the fields, subscribes
            // MeasurementUnitDataProvider_PropertyChanged to both providers.
            this.InputMeasurementUnitDataProvider = new DataProvider();
            this.OutputMeasurementUnitDataProvider = new DataLinkOutputDataProvider(DataModel.OutputDataLink);

            SuspendLayout();
            splitContainer.BackColor = Color.Black;
            splitContainer.SplitterMoved += SplitContainer_SplitterMoved;

            graph1.ApplicationModel = this.ApplicationModel;
            // The graph initially shares the same input provider instance; UI_UpdateTableModel
            // later points it at the replacement.
            graph1.MeasurementUnitDataProvider = this.InputMeasurementUnitDataProvider;
            graph1.BackColor = Theme.OneDGraphBackColor;

            Disposed += Table1dControl_Disposed;
            ResumeLayout();
        }

        /// <summary>
        /// Re-raises the splitter event with this control as sender via InvokeSafe.
        /// </summary>
        private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            this.InvokeSafe(
                SplitterMoved,
                this,
                e);
        }

        /// <summary>
        /// Setting both providers to null goes through the property setters, so each is disposed
        /// and its handler removed before the change notifier is disposed.
        /// </summary>
        private void Table1dControl_Disposed(object sender, EventArgs e)
        {
            splitContainer.SplitterMoved -= SplitContainer_SplitterMoved;
            InputMeasurementUnitDataProvider = null;
            OutputMeasurementUnitDataProvider = null;
            DataModelChangeNotifier.Dispose();
        }

        /// <summary>
        /// Runs with the outgoing table, so its array events stop feeding this control before the
        /// base class switches models.
        /// </summary>
        protected override void OnDataModelChanging(TableModel table)
        {
            if (table != null)
            {
                table.Input0.ArrayValuesChanged -= Input0_ArrayValuesChanged;
                table.Output.ArrayValuesChanged -= Output_ArrayValuesChanged;

            }
            base.OnDataModelChanging(table);
        }

        /// <summary>
        /// Hooks the incoming table's array events, then queues the UI rebind; a null model is
        /// still queued, but UI_UpdateTableModel ignores it.
        /// </summary>
        protected override void OnDataModelChanged(TableModel model)
        {
            if (model != null)
            {
                model.Input0.ArrayValuesChanged += Input0_ArrayValuesChanged;
                model.Output.ArrayValuesChanged += Output_ArrayValuesChanged;
            }
            UpdateTableModel(model);
            base.OnDataModelChanged(model);
        }

        /// <summary>
        /// Each changed Output index is stored as column 1 and row index + 1, e.g. index 4 becomes
        /// (1, 5). The set itself is passed to the UI action, so one drain may pick up entries from
        /// several events and later queued actions may find it already empty.
        /// </summary>
        private void Output_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            lock (outputChanges)
            {
                foreach (var s in e.Values)
                {
                    outputChanges.Add(new Tuple<int, int>(1, s.Index + 1));
                }
            }
            TaskDispatcher.ScheduleAction(UI_OutputArrayValuesChanged, outputChanges);
        }

        /// <summary>
        /// Same batching as the Output handler but tagged with column 0, e.g. Input0 index 0
        /// becomes (0, 1).
        /// </summary>
        private void Input0_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            lock (input0Changes)
            {
                foreach (var s in e.Values)
                {
                    input0Changes.Add(new Tuple<int, int>(0, s.Index + 1));
                }
            }
            TaskDispatcher.ScheduleAction(UI_Input0ArrayValuesChanged, input0Changes);
        }

        /// <summary>
        /// Sizes the left panel to the grid's preferred width plus 5 px, plus the scroll bar width
        /// when the content is at least as tall as the grid. Example: preferred width 100 without a
        /// scroll bar gives 105; in a 441 px container with Panel2MinSize 25 the cap is 416, so 105
        /// is used. Max is applied last, so Panel1MinSize wins when the container is too narrow for
        /// both minimums.
        /// </summary>
        private void AdjustSplitterDistance()
        {
            int tableWidth = 5;
            if (tableGridSurface.ContentHeight >= tableGridSurface.Height)
            {
                tableWidth += SystemInformation.VerticalScrollBarWidth;
            }

            var res = tableGridSurface.PreferredGridWidth + tableWidth;
            splitContainer.SplitterDistance = Math.Max(splitContainer.Panel1MinSize, Math.Min(res, this.splitContainer.Width - this.splitContainer.Panel2MinSize));
        }

        /// <summary>
        /// Hooks grid clicks, selection and keys plus graph drags; each path ends in a DataModel
        /// write and Save.
        /// </summary>
        private void InitializeEventHandlers()
        {
            tableGridSurface.CellDoubleClick += TableGridSurface_CellDoubleClick;
            tableGridSurface.SelectionChanged += DataGridView_SelectionChanged;
            tableGridSurface.KeyDown += DataGridView_KeyDown;
            tableGridSurface.KeyUp += DataGridView_KeyUp;
            graph1.DataChanged += graph2D_DataChanged;
        }

        /// <summary>
        /// Kept as properties so the selection handler can toggle their visibility and park the
        /// selected row list in Tag for the click handlers.
        /// </summary>
        private MenuItem InterpolateInput0 { get; set; }
        private MenuItem InterpolateOutputByInput0 { get; set; }
        private MenuItem Separator { get; set; }

        /// <summary>
        /// Adds the save-as-preset entry to both the context menu and the widget menu, each with
        /// its own MenuItem instance, only once a table is loaded.
        /// </summary>
        private void InitializeCustomContextMenuItems()
        {
            if (DataModel != null)//means is loaded
            {
                this.ContextMenu.MenuItems.Add(new MenuItem("-"));
                this.ContextMenu.MenuItems.Add(new MenuItem(Strings.SaveAsBuiltInLibraryPreset, new EventHandler(CM_SaveAsPreset)));

                widgetMenu.AddMenuItem(new MenuItem(Strings.SaveAsBuiltInLibraryPreset, new EventHandler(CM_SaveAsPreset)));
            }
        }

        /// <summary>
        /// does the whole context menu
        /// </summary>
        private void InitializeContextMenuItems()
        {
            // Both interpolation items start hidden and are shown by
            // DataGridView_SelectionChanged; their labels use the current table's Input0Name,
            // which is why the menu is rebuilt whenever the table changes. The decimals submenu
            // reads DataModel's id and reruns the unit refresh lazily, so it follows later model
            // changes.
            if (DataModel != null)//means this is loaded
            {
                InterpolateInput0 = new MenuItem(Strings.Interpolate + " " + DataModel.Input0Name, new EventHandler(CM_InterpolateInput0));
                InterpolateInput0.Shortcut = Shortcut.CtrlShiftW;
                InterpolateInput0.Visible = false;

                InterpolateOutputByInput0 = new MenuItem(Strings.InterpolateOutput, new EventHandler(CM_InterpolateOutputByInput0));
                InterpolateOutputByInput0.Shortcut = Shortcut.CtrlW;
                InterpolateOutputByInput0.Visible = false;

                Separator = new MenuItem("-");

                this.ContextMenu.MenuItems.Add(InterpolateInput0);
                this.ContextMenu.MenuItems.Add(InterpolateOutputByInput0);
                this.ContextMenu.MenuItems.Add(Separator);
                this.ContextMenu.MenuItems.Add(new MenuItem(Strings.ImportFromCalibration, new EventHandler(ContextMenu_ImportFromCalibration)));
                this.ContextMenu.MenuItems.Add(new MenuItem(Strings.ImportFromBuiltInLibrary, new EventHandler(CM_ImportFromBuiltInLibrary)));
                this.ContextMenu.MenuItems.Add(new MenuItem("-"));
                this.ContextMenu.MenuItems.Add(TableDisplayDecimalsPreference.CreateMenu(
                    () => DataModel?.Id,
                    () => UI_MeasurementUnitDataProviderPropertyChanged()));

                widgetMenu.AddMenuItem(new MenuItem(Strings.ImportFromCalibration, new EventHandler(ContextMenu_ImportFromCalibration)));
                widgetMenu.AddMenuItem(new MenuItem(Strings.ImportFromBuiltInLibrary, new EventHandler(CM_ImportFromBuiltInLibrary)));
                widgetMenu.AddMenuItem(TableDisplayDecimalsPreference.CreateMenu(
                    () => DataModel?.Id,
                    () => UI_MeasurementUnitDataProviderPropertyChanged()));
            }
        }

        /// <summary>
        /// Disposes the previous context menu and clears the widget menu first, so the rebuild on
        /// every table change does not pile up duplicate entries; the interpolation and import
        /// items come before the preset item.
        /// </summary>
        private void InitializeContextMenu()
        {
            if (this.ContextMenu != null)
            {
                this.ContextMenu.Dispose();
            }
            this.ContextMenu = new ContextMenu();

            widgetMenu.ClearMenuItems();

            InitializeContextMenuItems();
            InitializeCustomContextMenuItems();
        }

        /// <summary>
        /// Produces the text shown for a grid cell: row 0 gives the formatted name plus bracketed
        /// unit, other rows give the provider's label for the array value at row - 1. Columns other
        /// than 0 and 1 yield an empty string. Used for copying and for prefilling the edit box.
        /// </summary>
        private string GetDataGridViewCellValue(int rowIndex, int columnIndex)
        {
            string cellValue = "";
            if (columnIndex == 0)//XAxis
            {
                if (rowIndex == 0)
                {
                    cellValue = FuelRatioDisplayService.FormatLabelText(DataModel?.Input0Name) + FuelRatioDisplayService.UnitNameWithBrackets(DataModel?.Input0DataLink, InputMeasurementUnitDataProvider.MeasurementUnit.Name());
                }
                else
                {
                    cellValue = InputMeasurementUnitDataProvider.GetLabel(DataModel.Input0[rowIndex - 1]);
                }
            }
            else if (columnIndex == 1)//DataTable
            {
                if (rowIndex == 0)
                {
                    cellValue = FuelRatioDisplayService.FormatLabelText(DataModel?.OutputName) + FuelRatioDisplayService.UnitNameWithBrackets(DataModel?.OutputDataLink, OutputMeasurementUnitDataProvider.MeasurementUnit.Name());
                }
                else
                {
                    cellValue = OutputMeasurementUnitDataProvider.GetLabel(DataModel.Output[rowIndex - 1]);
                }
            }

            return cellValue;
        }

        /// <summary>
        /// Any column other than 0 is read as Output; rowIndex must be a data row (1 or more)
        /// because it is shifted down by one.
        /// </summary>
        private float GetDisplayValue(int rowIndex, int columnIndex)
        {
            if (columnIndex != 0)
            {
                return OutputMeasurementUnitDataProvider.GetDisplayValue(DataModel.Output[rowIndex - 1]);
            }
            else
            {
                return InputMeasurementUnitDataProvider.GetDisplayValue(DataModel.Input0[rowIndex - 1]);
            }
        }

        /// <summary>
        /// Converts a display value back to the stored value through the matching unit provider;
        /// row 0 returns the column's name and unknown columns return null. Callers unbox the
        /// result to float, which needs a data row in column 0 or 1.
        /// </summary>
        private object GetTableValueFromDataGridViewCellValue(int rowIndex, int columnIndex, object label)
        {
            object o = null;
            if (rowIndex == 0)
            {
                switch (columnIndex)
                {
                    default:
                        return o;
                    case 0:
                        return DataModel.Input0Name;
                    case 1:
                        return DataModel.OutputName;
                }
            }

            switch (columnIndex)
            {
                default:
                    return o;
                case 0:
                    o = InputMeasurementUnitDataProvider.GetValue(label);
                    break;
                case 1:
                    o = OutputMeasurementUnitDataProvider.GetValue(label);
                    break;
            }
            return o;

        }

        /// <summary>
        /// The graph reports an array index in Item1 and a display value in Item2; index + 1 is the
        /// grid row, and the current cell follows the dragged point before the grid repaints.
        /// </summary>
        private void graph2D_DataChanged(object sender, Tuple<int, float> e)
        {
            DataModel.Output[e.Item1] = (float)GetTableValueFromDataGridViewCellValue(e.Item1 + 1, 1, e.Item2);
            DataModel.Save();
            tableGridSurface.SetCurrentCell(e.Item1 + 1, 1);
            tableGridSurface.RefreshTable();
        }


        private void SelectColumn(int index)
        {
            tableGridSurface.SelectColumn(index);
        }


        /// <summary>
        /// Double-clicking a header cell selects its whole column; double-clicking a data cell asks
        /// for a display value, converts it and writes it to that one array slot. Cancelling or
        /// entering unparsable text leaves the model untouched and unsaved.
        /// </summary>
        private void TableGridSurface_CellDoubleClick(object sender, Table1DCellEventArgs e)
        {
            if (e.Cell.Row == 0)
            {
                SelectColumn(e.Cell.Col);
            }
            else if (e.Cell.Row > 0)
            {
                var value = 0f;
                var c = e.Cell;
                tableGridSurface.SetCurrentCell(c.Row, c.Col);
                var res = new InputBoxBuilder()
                    .SetTitle("Please enter new value for selected cells")
                    .SetText("Set value")
                    .ShowDialog();
                if (res.DialogResult == DialogResult.OK)
                {
                    if (Single.TryParse(res.Result, out value))
                    {
                        if (c.Col == 0)
                        {
                            DataModel.Input0[c.Row - 1] = (float)GetTableValueFromDataGridViewCellValue(c.Row, c.Col, value);
                        }
                        else
                        {
                            DataModel.Output[c.Row - 1] = (float)GetTableValueFromDataGridViewCellValue(c.Row, c.Col, value);
                        }
                        DataModel.Save();
                        tableGridSurface.RefreshTable();
                    }
                }
            }
        }

        /// <summary>
        /// Needs more than two indexes, then compares their sum with the sum of every integer from
        /// min to max. Example: {3, 4, 5} sums to 12 and 5*6/2 - 3*2/2 = 15 - 3 = 12, so it is
        /// contiguous; {3, 5, 6} sums to 14 against 21 - 3 = 18, so it is not. Two cells always
        /// return false, so interpolation needs at least three.
        /// </summary>
        private bool IsContinuousRegion(List<int> indexes)
        {
            bool isContinuous = false;
            if (indexes.Count > 2)
            {
                int sum = 0;
                int min = indexes[0];
                int max = indexes[0];
                foreach (int i in indexes)
                {
                    if (i < min) { min = i; }
                    if (max < i) { max = i; }
                    sum += i;
                }

                if (sum == ((max * (max + 1)) / 2) - ((min * (min - 1)) / 2))
                {
                    isContinuous = true;
                }
            }
            return isContinuous;
        }

        /// <summary>
        /// Splits the selected data cells into Input0 rows and Output rows, skipping the header
        /// row; an interpolation item is shown only for a contiguous run of its column, and the row
        /// list rides in its Tag for the click handler.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            var hasOutputSelection = false;
            var hasInput0Selection = false;
            var inputIndexes = new List<int>();
            var outputIndexes = new List<int>();
            foreach (var c in tableGridSurface.SelectedCells)
            {
                if ((c.Col == VerticalHeaderColumn) && (c.Row != HorizontalHeaderRow))
                {
                    inputIndexes.Add(c.Row);
                }
                else if ((c.Col != VerticalHeaderColumn) && (c.Row != HorizontalHeaderRow))
                {
                    outputIndexes.Add(c.Row);
                }
            }

            hasInput0Selection = IsContinuousRegion(inputIndexes);
            hasOutputSelection = IsContinuousRegion(outputIndexes);

            InterpolateInput0.Visible = hasInput0Selection;
            InterpolateInput0.Tag = inputIndexes;
            InterpolateOutputByInput0.Visible = hasOutputSelection;
            InterpolateOutputByInput0.Tag = outputIndexes;

            Separator.Visible = InterpolateInput0.Visible | InterpolateOutputByInput0.Visible;
        }

        /// <summary>
        /// Ctrl+C and Ctrl+V return straight after copying or pasting; Q/W/A/S step the value; + or
        /// period opens a formula box; Backspace or Return opens a value box. Any other key is
        /// marked unhandled and nothing is edited.
        /// </summary>
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            Logger.LogVerbose("{0}:{1}: [Ctrl = {2}] [Alt = {3}] [Shift = {4}] [KeyValue = {5}]",
                        nameof(Table1dControl), nameof(DataGridView_KeyDown), e.Control, e.Alt, e.Shift, e.KeyValue);
            // Set only by the dialog-driven edits; it triggers the synthetic KeyUp at the end so
            // those edits are saved, while step keys are saved by the real KeyUp.
            var hasSelectionChanged = false;
            if (tableGridSurface.SelectedCells.Count == 0)
            {
                return;
            }

            StringMaths formula = null;
            float v = 0;
            bool IsPerformingOperation = false;
            ControlMessageBoxResult<string> res;

            switch (e.KeyCode)
            {
                case Keys.C:
                    if (e.Control)
                    {
                        CopySelectedCellsToClipboard();
                        e.Handled = true;
                    }
                    return;
                case Keys.V:
                    if (e.Control)
                    {
                        PasteClipboardToSelectedCells();
                        e.Handled = true;
                    }
                    return;
                case Keys.Q: //Q = minus 1 step
                // Steps are in display units from DataModel.IncrementValue. Example: with
                // IncrementValue 0.5 and a displayed 10, W gives 10.5 and S gives 10.05.
                case Keys.W: //W = plus 1 step
                case Keys.A: //A = minus 0.1 step
                case Keys.S: //S = plus 0.1 step
                    e.Handled = true;
                    IsPerformingOperation = true;
                    break;
                case Keys.Oemplus://typical +,
                case Keys.OemPeriod://next to right shift key. > period on US, full stop on UK keyboards.
                    e.Handled = true;

                    res = new InputBoxBuilder()
                                .SetTitle("Please enter formula for selected cells")
                                .SetText("Input math operation (see examples):\n\r"
                                    + "+20 - Adds 20\n\r"
                                    + "-10 - Subtracts 10 from cells\n\r"
                                    + "*1.6  - Multiplies selected cells by 1.6\n\r"
                                    + "/3 - Divide by 3.\n"
                                    + "+10% - Adds 10%\n\r"
                                    + "-15% - Removes 15% from all selected cells\n\r"
                                    + "=35 - Replaces selected values with 35\n\r"
                                ).ShowDialog();

                    if (res.DialogResult == DialogResult.OK)
                    {
                        formula = new StringMaths( res.Result );

                        // An invalid formula leaves IsPerformingOperation false, so no cell is
                        // changed.
                        if( formula.Valid)
                        {
                        IsPerformingOperation = true;
                            hasSelectionChanged = true;
                        }
                    }
                    break;

                case Keys.Back:
                case Keys.Return:
                    e.Handled = true;

                    string cellValue = "";
                    // The box is prefilled with the current text only when exactly one cell is
                    // selected; with several cells it starts empty.
                    if (tableGridSurface.SelectedCells.Count == 1)
                    {
                        Table1DCellCoord t0 = tableGridSurface.SelectedCells[0];
                        cellValue = GetDataGridViewCellValue(t0.Row, t0.Col);
                    }

                    res = new InputBoxBuilder()
                        .SetTitle("Please enter new value for selected cells")
                        .SetText("Set value")
                        .SetInput(cellValue)
                        .ShowDialog();

                    if (res.DialogResult == DialogResult.OK)
                    {
                        if (Single.TryParse(res.Result, out v))
                        {
                            IsPerformingOperation = true;
                            hasSelectionChanged = true;
                        }
                    }
                    break;

                default:
                    e.Handled = false;
                    break;
            }

            if (!IsPerformingOperation)
            {
                return;
            }

            // Each selected data cell is read in display units, changed by the chosen key,
            // converted back and written to array index row - 1; header cells are skipped. A
            // failure on one cell is logged and the rest are still processed.
            foreach (Table1DCellCoord selectedDataGridViewCell in tableGridSurface.SelectedCells.ToArray())
            {
                try
                {
                    if (selectedDataGridViewCell.Row == 0)
                    {
                        continue;
                    }

                    var displayValue = GetDisplayValue(selectedDataGridViewCell.Row, selectedDataGridViewCell.Col);

                    switch (e.KeyCode)
                    {
                        default:
                            break;
                        case Keys.Q:
                            displayValue -= DataModel.IncrementValue;
                            break;
                        case Keys.W:
                            displayValue += DataModel.IncrementValue;
                            break;
                        case Keys.A:
                            displayValue -= (DataModel.IncrementValue / 10);
                            break;
                        case Keys.S:
                            displayValue += (DataModel.IncrementValue / 10);
                            break;
                        case Keys.Oemplus:
                        case Keys.OemPeriod:
                            displayValue = formula.ApplyOp(displayValue);
                            break;

                        case Keys.Back:
                        case Keys.Return:
                            displayValue = v;
                            break;
                    }

                    // Going through the unit provider keeps the stored value in model units even
                    // though the arithmetic above was done on what the user sees.
                    float r = (float)GetTableValueFromDataGridViewCellValue(selectedDataGridViewCell.Row, selectedDataGridViewCell.Col, displayValue);
                    if (selectedDataGridViewCell.Col == 0)
                    {
                        DataModel.Input0[selectedDataGridViewCell.Row - 1] = r;
                    }
                    else
                    {
                        DataModel.Output[selectedDataGridViewCell.Row - 1] = r;

                    }
                }
                catch (Exception exception1)
                {
                    Logger.LogInfo("{0}:{1}: Problem getting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                        nameof(Table1dControl), nameof(DataGridView_KeyDown), selectedDataGridViewCell.Row, selectedDataGridViewCell.Col, Environment.NewLine, exception1.StackTrace.ToString());
                }
            }

            // Reuses the KeyUp save path so formula and typed-value edits are saved right after
            // the dialog closes.
            if (hasSelectionChanged)
            {
                var ke = new KeyEventArgs(Keys.Return);
                this.DataGridView_KeyUp(this, ke);
            }
        }

        /// <summary>
        /// Saves only when the model reports itself dirty, so plain navigation keys do not trigger
        /// a save.
        /// </summary>
        private void DataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.DataModel.Dirty)
            {
                this.DataModel.Save();
            }
            Logger.LogVerbose("{0}:{1}: [Ctrl = {2}] [Alt = {3}] [Shift = {4}] [KeyValue = {5}]",
                        nameof(Table1dControl), nameof(DataGridView_KeyUp), e.Control, e.Alt, e.Shift, e.KeyValue);
        }

        /// <summary>
        /// A single clipboard value is written into every selected cell. A larger block is anchored
        /// at the smallest selected row and smallest selected column, taken separately; e.g. a 2x1
        /// block with the selection starting at row 3, column 1 fills rows 3 and 4 of column 1.
        /// Save runs in finally, so partly pasted data is saved even if an exception escapes.
        /// </summary>
        private void PasteClipboardToSelectedCells()
        {
            var cellData = ClipboardTableBlock.TryReadFromClipboard();
            if (cellData == null)
            {
                return;
            }

            var selectedCells = tableGridSurface.SelectedCells;
            if (selectedCells.Count == 0)
            {
                return;
            }

            try
            {
                if (ClipboardTableBlock.IsSingleValue(cellData))
                {
                    foreach (var cell in selectedCells)
                    {
                        PasteValueIntoCell(cell.Row, cell.Col, cellData[0][0]);
                    }

                    return;
                }

                var minRow = selectedCells.Min(cell => cell.Row);
                var minColumn = selectedCells.Min(cell => cell.Col);

                for (var row = 0; row < cellData.Length; row++)
                {
                    for (var col = 0; col < cellData[row].Length; col++)
                    {
                        PasteValueIntoCell(minRow + row, minColumn + col, cellData[row][col]);
                    }
                }
            }
            finally
            {
                DataModel.Save();
            }
        }

        /// <summary>
        /// Targets outside the grid or on the header row (row 0) are dropped, so a block hanging
        /// past the last row is cut off. Unparsable text is skipped and the parsed number is
        /// treated as a display value and converted.
        /// </summary>
        private void PasteValueIntoCell(int row, int col, string text)
        {
            if (row < 1
                || row >= tableGridSurface.RowCount
                || col < 0
                || col >= tableGridSurface.ColumnCount)
            {
                return;
            }

            if (!float.TryParse(text, out var value))
            {
                return;
            }

            try
            {
                var dataValue = (float)GetTableValueFromDataGridViewCellValue(row, col, value);
                if (col == 0)
                {
                    DataModel.Input0[row - 1] = dataValue;
                }
                else
                {
                    DataModel.Output[row - 1] = dataValue;
                }
            }
            catch (Exception exception)
            {
                Logger.LogInfo("{0}:{1}: Problem setting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                    nameof(Table1dControl), nameof(PasteValueIntoCell), row, col, Environment.NewLine, exception.ToString());
            }
        }

        /// <summary>
        /// Header cells are left out, and cells are sorted by row then column; a tab separates
        /// cells in one row and a newline starts each new row. Example: both columns of rows 2 and
        /// 3 give "in2&lt;TAB&gt;out2", newline, "in3&lt;TAB&gt;out3". A cell whose text fails is
        /// logged and left empty.
        /// </summary>
        private void CopySelectedCellsToClipboard()
        {
            var selectedCells = tableGridSurface.SelectedCells
                .Where(cell => cell.Row > 0)
                .OrderBy(cell => cell.Row)
                .ThenBy(cell => cell.Col)
                .ToArray();
            if (selectedCells.Length == 0)
            {
                return;
            }

            var sb = new StringBuilder();
            int lastRow = selectedCells[0].Row;
            foreach (var cell in selectedCells)
            {
                if (sb.Length > 0)
                {
                    sb.Append(cell.Row != lastRow ? Environment.NewLine : "\t");
                }

                lastRow = cell.Row;

                try
                {
                    sb.Append(GetDataGridViewCellValue(cell.Row, cell.Col));
                }
                catch (Exception exception)
                {
                    Logger.LogInfo("{0}:{1}: Problem getting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                        nameof(Table1dControl), nameof(CopySelectedCellsToClipboard), cell.Row, cell.Col, Environment.NewLine, exception.ToString());
                }
            }

            try
            {
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception exception3)
            {
                Logger.LogInfo("{0}:{1}: Problem setting clipboard text. Exception: {2}{3}",
                    nameof(Table1dControl), nameof(CopySelectedCellsToClipboard), Environment.NewLine, exception3.ToString());
            }
        }

        
        /// <summary>
        /// Loads a .mecal calibration, analyses it against the application's device model and this
        /// table, and shows a review form; only if that form returns OK are the chosen candidates
        /// applied to the application's device model and this table saved. Load or apply errors are
        /// logged, not shown.
        /// </summary>
        private void ContextMenu_ImportFromCalibration(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Calibration files (*.mecal)|*.mecal|All files (*.*)|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.RestoreDirectory = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    var importedModel = this.ApplicationModel.DEFFileManager
                            .LoadCalibrationDataModel(new FileSource(openFileDialog.FileName)).DeviceDataModel;
                    if (importedModel != null && this.DataModel != null)
                    {
                        var svc = new CalibrationImportReviewService();
                        var analysis = svc.Analyse(this.ApplicationModel.DeviceDataModel, importedModel, this.DataModel);

                        using (var reviewDialog = new CalibrationImportReviewForm(analysis,
                            this.ApplicationModel.DeviceDataModel, importedModel,
                            System.IO.Path.GetFileName(openFileDialog.FileName)))
                        {
                            if (reviewDialog.ShowDialog(this) == DialogResult.OK)
                            {
                                svc.ApplySelected(this.ApplicationModel.DeviceDataModel, importedModel, analysis.Candidates);
                                this.DataModel.Save();
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogError("{0}:{1}: Problem importing. Exception: {2}{3}",
                        nameof(Table1dControl), nameof(ContextMenu_ImportFromCalibration), Environment.NewLine, exception.ToString());
                }
            }
        }

        /// <summary>
        /// Sorts the grid rows stored in Tag and converts the first and last to array indexes; e.g.
        /// rows 2 to 6 give Input0 indexes 1 to 5 for linear interpolation. The hidden-item check
        /// keeps the shortcut from acting on a stale selection.
        /// </summary>
        private void CM_InterpolateInput0(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi != null && mi.Visible && mi.Tag != null)
            {
                var l = mi.Tag as List<int>;
                if (l != null)
                {
                    l.Sort();
                    DataModel.LinearInterpolateInput0(l.First() - 1, l.Last() - 1);
                    DataModel.Save();
                }
            }
        }

        /// <summary>
        /// Forwarded as an event; handling is left to the subscriber.
        /// </summary>
        private void CM_SaveAsPreset(object sender, EventArgs e)
        {
            this.InvokeSafe(SaveAsPreset, this, EventArgs.Empty);
        }

        private void CM_ImportFromBuiltInLibrary(object sender, EventArgs e)
        {
            this.InvokeSafe(ImportFromLibrary, this, EventArgs.Empty);
        }

        /// <summary>
        /// Same row-to-index conversion as the Input0 item, but passed to InterpolateRow with 0 as
        /// its first argument, acting on the Output values.
        /// </summary>
        private void CM_InterpolateOutputByInput0(object sender, EventArgs e)
        {
            var mi = sender as MenuItem;
            if ((mi != null) && mi.Visible && (mi.Tag != null))
            {
                var l = mi.Tag as List<int>;
                if (l != null)
                {
                    l.Sort();
                    DataModel.InterpolateRow(0, l.First() - 1, l.Last() - 1);
                    DataModel.Save();
                }
            }
        }

        /// <summary>
        /// Can run from a queued action after the control is closing, so disposal is checked first.
        /// Format and titles change only when a table is loaded, but the grid, splitter width and
        /// graph are refreshed either way, since label width or decimals may have changed.
        /// </summary>
        private void UI_MeasurementUnitDataProviderPropertyChanged()
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            if (this.DataModel != null)
            {
                (OutputMeasurementUnitDataProvider as DataProvider).Format =
                TableValueFormatHelper.OutputFormat(DataModel);

                label.Text = GetTableName(DataModel);
                graph1.XTitle = FuelRatioDisplayService.FormatDataLinkName(DataModel.Input0DataLink);
                graph1.YTitle = FuelRatioDisplayService.FormatDataLinkName(DataModel.OutputDataLink);
            }

            this.tableGridSurface.RefreshTable();
            this.AdjustSplitterDistance();
            this.graph1.RefreshTableData();
        }

        /// <summary>
        /// Builds "Name [input link -&gt; output link]" using the formatted data link names.
        /// </summary>
        private string GetTableName(TableModel table)
        {
            return $"{table.Name + " [" + FuelRatioDisplayService.FormatDataLinkName(table.Input0DataLink) + " -> " + FuelRatioDisplayService.FormatDataLinkName(table.OutputDataLink)}]";
        }

        /// <summary>
        /// Menus are rebuilt first because their labels depend on the new table. The providers are
        /// given to the grid before its TableModel so the first refresh formats with the new units;
        /// current cell (1, 1) is the first Output value. The graph receives the same provider
        /// instances so both views format alike.
        /// </summary>
        private void UI_UpdateTableModel(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            var table = data as TableModel;
            if (table != null)
            {
                this.InitializeContextMenu();
                InputMeasurementUnitDataProvider.Dispose();
                InputMeasurementUnitDataProvider = new DataLinkInputDataProvider(table.Input0DataLink);
                (OutputMeasurementUnitDataProvider as DataProvider).Format =
                    TableValueFormatHelper.OutputFormat(table);

                label.Text = GetTableName(table);
                tableGridSurface.InputMeasurementUnitDataProvider = InputMeasurementUnitDataProvider;
                tableGridSurface.OutputMeasurementUnitDataProvider = OutputMeasurementUnitDataProvider;
                tableGridSurface.TableModel = table;
                tableGridSurface.RefreshTable();
                tableGridSurface.SetCurrentCell(1, 1);
                AdjustSplitterDistance();

                graph1.MeasurementUnitDataProvider = InputMeasurementUnitDataProvider;
                graph1.OutputMeasurementUnitDataProvider = OutputMeasurementUnitDataProvider;
                graph1.TableModel = table;
            }
        }

        /// <summary>
        /// Drains under the same lock the producer uses, then clears the set so the next batch
        /// starts empty. Entries are stored as (column, row), so InvalidateCell receives Item2 as
        /// the row and Item1 as the column.
        /// </summary>
        private void UI_OutputArrayValuesChanged(object data)
        {
            if (Disposing || IsDisposed)
            {
                return;
            }

            if (data != null)
            {
                var changes = data as HashSet<Tuple<int, int>>;
                if (changes != null)
                {
                    lock (changes)
                    {
                        foreach (var c in changes)
                        {
                            tableGridSurface.InvalidateCell(c.Item2, c.Item1);
                        }
                        changes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Same drain as the Output handler for Input0 entries, which all carry column 0.
        /// </summary>
        private void UI_Input0ArrayValuesChanged(object data)
        {
            if (Disposing || IsDisposed)
            {
                return;
            }

            if (data != null)
            {
                var changes = data as HashSet<Tuple<int, int>>;
                if (changes != null)
                {
                    lock (changes)
                    {
                        foreach (var c in changes)
                        {
                            tableGridSurface.InvalidateCell(c.Item2, c.Item1);
                        }
                        changes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Assigns without marshalling, so it must be called on the UI thread.
        /// </summary>
        private void UI_SetSplitterDistance(int value)
        {
            splitContainer.SplitterDistance = value;
        }

        #endregion
        #region Implementation of IBasicControl

        /// <summary>
        /// Focus goes to the grid so keyboard editing works at once.
        /// </summary>
        public override bool FocusControl()
        {
            return tableGridSurface.Focus();
        }

        #endregion
        #region Implementation of ITable1DControl

        /// <summary>
        /// The presets form is created and shown, owned by this control, inside InvokeIfRequired;
        /// the lambda stores it in res, which is then returned as the view.
        /// </summary>
        public IPresetsView ShowPresetsView()
        {
            IPresetsView res = null;
            this.InvokeIfRequired(() =>
            {
                var presetsForm = new PresetsForm();
                presetsForm.Show(this);
                res = presetsForm;
            });

            return res;
        }

        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Designer-created child controls; markError, mainContainer and widgetMenu come from the
        /// base class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Table1DGridSurface tableGridSurface;
        private System.Windows.Forms.Label label;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Graph graph1;

        /// <summary>
        /// Disposes designer components, then lets the base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts the label docked at the top and the split container filling the rest, grid in
        /// Panel1 and graph in Panel2. Each SetChildIndex(..., 0) moves a control to the front,
        /// leaving widgetMenu frontmost and the label furthest back; WinForms docks back controls
        /// first, so the label takes the top strip before the split container fills the remaining
        /// space.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableGridSurface = new Table1DGridSurface();
            this.label = new System.Windows.Forms.Label();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.graph1 = new Graph();
            ((System.ComponentModel.ISupportInitialize)(this.markError)).BeginInit();
            this.mainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainContainer
            // 
            this.mainContainer.Controls.Add(this.splitContainer);
            this.mainContainer.Controls.Add(this.label);
            this.mainContainer.Size = new System.Drawing.Size(441, 303);
            this.mainContainer.Controls.SetChildIndex(this.label, 0);
            this.mainContainer.Controls.SetChildIndex(this.splitContainer, 0);
            this.mainContainer.Controls.SetChildIndex(this.widgetMenu, 0);
            // 
            // widgetMenu
            // 
            this.widgetMenu.Location = new System.Drawing.Point(335, 0);
            // 
            // tableGridSurface
            // 
            this.tableGridSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableGridSurface.InputMeasurementUnitDataProvider = null;
            this.tableGridSurface.Location = new System.Drawing.Point(0, 0);
            this.tableGridSurface.Name = "tableGridSurface";
            this.tableGridSurface.OutputMeasurementUnitDataProvider = null;
            this.tableGridSurface.Size = new System.Drawing.Size(106, 280);
            this.tableGridSurface.TabIndex = 2;
            this.tableGridSurface.TableModel = null;
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Top;
            this.label.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(441, 23);
            this.label.TabIndex = 8;
            this.label.Text = "label";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // splitContainer
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 23);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.tableGridSurface);
            this.splitContainer.Panel2.Controls.Add(this.graph1);
            this.splitContainer.Size = new System.Drawing.Size(441, 280);
            this.splitContainer.SplitterDistance = 106;
            this.splitContainer.TabIndex = 9;
            // 
            // graph1
            // 
            this.graph1.ApplicationModel = null;
            this.graph1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.graph1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graph1.Location = new System.Drawing.Point(0, 0);
            this.graph1.Margin = new System.Windows.Forms.Padding(0);
            this.graph1.MeasurementUnitDataProvider = null;
            this.graph1.Name = "graph1";
            this.graph1.Size = new System.Drawing.Size(331, 280);
            this.graph1.TabIndex = 0;
            this.graph1.TableModel = null;
            this.graph1.XTitle = "XTitle";
            this.graph1.YTitle = "YTitle";
            // 
            // Table1dControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Table1dControl";
            this.Size = new System.Drawing.Size(449, 311);
            ((System.ComponentModel.ISupportInitialize)(this.markError)).EndInit();
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
