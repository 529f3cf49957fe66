/*
 * Shows a two-input lookup table as an editable grid (tableGridSurface) and as a 3D surface
 * (Graph3D), one at a time, and keeps both in step with a TableModel. The model's Output array is
 * stored row by row, Cols wide, with Input0 across the top header row and Input1 down the first
 * column. Model array events become sets of grid coordinates, which scheduled UI_ methods
 * invalidate and clear under a lock. Keyboard, mouse, clipboard and context-menu actions edit the
 * model through unit-converting data providers and then call Save. A smoothing radius for each
 * table is kept as XML in application settings.
 */
using FENLAVIK.Comms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.IO;
using FENLAVIK.Lib;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Properties;
using FENLAVIK.UI.Actions;
using FENLAVIK.UI.Component.Wizards;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Forms.Presets;
using FENLAVIK.UI.Forms.Wizards;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using FENLAVIK.UI.Providers;
using FENLAVIK.UI.Providers.Tables;
using FENLAVIK.UI.Views.Autotune;
using FENLAVIK.UI.Views.Presets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.Table;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    using Settings = FENLAVIK.Properties.Settings;
    /// <summary>
    /// Grid coordinates throughout treat row 0 and column 0 as headers. A cell (row, col) with both
    /// above zero maps to Output[(row - 1) * Cols + (col - 1)], so with Cols = 16 the cell (2, 3)
    /// is Output[18]. The change handlers map back the other way: column 18 % 16 + 1 = 3 and row 18
    /// / 16 + 1 = 2.
    /// </summary>
    public class Table2dControl : DataModelWidgetControl<TableModel>, IAutotuneView, IDataModelWidget<TableModel>, IBasicControl, ITable2DControl
    {
        /// <summary>
        /// Fraction of the gap to the local 3x3 average that one smoothing pass closes. A cell at
        /// 10 whose neighbourhood averages 14 becomes 10 + (14 - 10) * 0.5 = 12. In the 3D view
        /// this strength is further scaled by the radius falloff.
        /// </summary>
        private const float SmoothRelaxStrength = 0.5f;
        /// <summary>
        /// Radius used when no stored preference matches the current table id.
        /// SetSmoothEditRadiusWithoutSaving still clamps it to the spinner's Minimum and Maximum.
        /// </summary>
        private const int DefaultSmoothEditRadius = 1;
        /// <summary>
        /// Root element name of the XML document kept in Settings.Default.TableSmoothEditRadii. A
        /// stored document with any other root, or one that fails to parse, is treated as empty and
        /// replaced on the next save.
        /// </summary>
        private const string SmoothEditRadiusSettingsRoot = "TableSmoothEditRadii";
        /// <summary>
        /// Name of the child element for each table, which carries a TableId attribute and a Radius
        /// attribute.
        /// </summary>
        private const string SmoothEditRadiusSettingsElement = "Table";

        /// <summary>
        /// True only while SetSmoothEditRadiusWithoutSaving changes the spinner.
        /// SmoothRadiusControl_ValueChanged checks it so a radius just read from settings is not
        /// written straight back.
        /// </summary>
        private bool loadingSmoothEditRadiusPreference;

        /// <summary>
        /// Raised by the menu items added in InitializeCustomContextMenuItems; the control only
        /// forwards the request to whoever subscribes.
        /// </summary>
        public event EventHandler SaveAsPreset;
        /// <summary>
        /// Raised by the "import from built-in library" menu items; the control only forwards the
        /// request.
        /// </summary>
        public event EventHandler ImportFromLibrary;

        /// <summary>
        /// Backing field for the output value provider; assign it only through the property so the
        /// PropertyChanged subscription moves with it.
        /// </summary>
        IDataProvider outputMeasurementUnitDataProvider;
        /// <summary>
        /// The setter disposes and unsubscribes the previous provider before it stores and
        /// subscribes the new one. Assigning null, as the Disposed handler does, releases the old
        /// provider and leaves nothing attached. UI_RefreshTableModelData passes the same instance
        /// to Graph3D and the grid surface, so replacing it here changes the labels and conversions
        /// both views use.
        /// </summary>
        private IDataProvider OutputMeasurementUnitDataProvider
        {
            get
            {
                return this.outputMeasurementUnitDataProvider;
            }
            set
            {
                if (this.outputMeasurementUnitDataProvider != null)
                {
                    this.outputMeasurementUnitDataProvider.Dispose();
                    this.outputMeasurementUnitDataProvider.PropertyChanged -= this.MeasurementUnitDataProvider_PropertyChanged;
                }
                this.outputMeasurementUnitDataProvider = value;
                if (this.outputMeasurementUnitDataProvider != null)
                {
                    this.outputMeasurementUnitDataProvider.PropertyChanged += this.MeasurementUnitDataProvider_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Backing field for the provider that labels and converts the Input0 values in the top
        /// header row.
        /// </summary>
        IDataProvider input0MeasurementUnitDataProvider;
        /// <summary>
        /// Same replace, dispose and resubscribe sequence as OutputMeasurementUnitDataProvider,
        /// applied to the Input0 axis.
        /// </summary>
        private IDataProvider Input0MeasurementUnitDataProvider
        {
            get
            {
                return this.input0MeasurementUnitDataProvider;
            }
            set
            {
                if (this.input0MeasurementUnitDataProvider != null)
                {
                    this.Input0MeasurementUnitDataProvider.Dispose();
                    this.input0MeasurementUnitDataProvider.PropertyChanged -= this.MeasurementUnitDataProvider_PropertyChanged;
                }
                this.input0MeasurementUnitDataProvider = value;
                if (this.input0MeasurementUnitDataProvider != null)
                {
                    this.input0MeasurementUnitDataProvider.PropertyChanged += this.MeasurementUnitDataProvider_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Backing field for the provider that labels and converts the Input1 values in the first
        /// column.
        /// </summary>
        IDataProvider input1MeasurementUnitDataProvider;
        /// <summary>
        /// Same sequence again for the Input1 axis. All three setters attach the one
        /// PropertyChanged handler below, which tells them apart by sender.
        /// </summary>
        private IDataProvider Input1MeasurementUnitDataProvider
        {
            get
            {
                return this.input1MeasurementUnitDataProvider;
            }
            set
            {
                if (this.input1MeasurementUnitDataProvider != null)
                {
                    this.Input1MeasurementUnitDataProvider.Dispose();
                    this.input1MeasurementUnitDataProvider.PropertyChanged -= this.MeasurementUnitDataProvider_PropertyChanged;
                }
                this.input1MeasurementUnitDataProvider = value;
                if (this.input1MeasurementUnitDataProvider != null)
                {
                    this.input1MeasurementUnitDataProvider.PropertyChanged += this.MeasurementUnitDataProvider_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Reacts only to a "MeasurementUnit" change from one of the three current providers.
        /// UI_Refresh is queued through TaskDispatcher rather than run inside the provider's
        /// callback; it reapplies the output format and redraws the label, grid and 3D view. A
        /// replaced provider no longer reaches this handler because its setter unsubscribed it.
        /// </summary>
        private void MeasurementUnitDataProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((sender == this.Input0MeasurementUnitDataProvider && e.PropertyName.Equals("MeasurementUnit")) ||
                (sender == this.Input1MeasurementUnitDataProvider && e.PropertyName.Equals("MeasurementUnit")) ||
                (sender == this.OutputMeasurementUnitDataProvider && e.PropertyName.Equals("MeasurementUnit")))
            {
                TaskDispatcher.ScheduleAction(this.UI_Refresh);
            }
        }

        /// <summary>
        /// row index of the row header containing the values for the input0 axis
        /// </summary>
        private int Input0Row { get; set; }
        /// <summary>
        /// columns index of the column header containing the values for the input1 axis
        /// </summary>
        private int Input1Column { get; set; }

        /// <summary>
        /// Interpolated colors for each value of the table
        /// </summary>
        private ObservableArray<Color> TableColorsCache { get; set; } = new ObservableArray<Color>(0);
        /// <summary>
        /// Grid coordinates, as (column, row), whose background colour changed. A model event
        /// handler fills the set under its own lock and passes the same set object to a scheduled
        /// UI_ method, which invalidates and clears it under that lock. Events that arrive before
        /// the UI work runs merge into one batch, and a repeated cell is stored once.
        /// </summary>
        private HashSet<Tuple<int, int>> colorChanges = new HashSet<Tuple<int, int>>();
        /// <summary>
        /// Pending output cell coordinates; the Output handler and the Tuned handler both add to
        /// this one set.
        /// </summary>
        private HashSet<Tuple<int, int>> outputChanges = new HashSet<Tuple<int, int>>();
        /// <summary>
        /// Pending Input0 header coordinates, stored as (index + 1, 0): the column after the Input1
        /// header column, in row 0.
        /// </summary>
        private HashSet<Tuple<int, int>> input0Changes = new HashSet<Tuple<int, int>>();
        /// <summary>
        /// Pending Input1 header coordinates, stored as (0, index + 1): column 0, in the row below
        /// the Input0 header row.
        /// </summary>
        private HashSet<Tuple<int, int>> input1Changes = new HashSet<Tuple<int, int>>();

        public event EventHandler FollowChanged;
        /// <summary>
        /// Backed directly by the Follow checkbox. The setter uses Invoke to run on the control's
        /// thread when needed and does nothing if the value is unchanged. Otherwise it sets the
        /// checkbox, reapplies follow positioning through UI_UpdateFollow and raises FollowChanged.
        /// </summary>
        public bool Follow
        {
            get
            {
                return this.followCheckBox.Checked;
            }
            set
            {
                void updateProperty()
                {
                    if (this.followCheckBox.Checked != value)
                    {
                        this.followCheckBox.Checked = value;
                        this.UI_UpdateFollow();
                        this.InvokeSafe(this.FollowChanged, this, EventArgs.Empty);
                    }
                }
                if (InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate { updateProperty(); });
                }
                else
                {
                    updateProperty();
                }
            }
        }

        public event EventHandler View3DChanged;
        /// <summary>
        /// Backed by the 3D checkbox, with the same thread handling and unchanged-value check as
        /// Follow. A real change swaps the visible view through UI_UpdateView3D and raises
        /// View3DChanged.
        /// </summary>
        public bool View3D
        {
            get
            {
                return this.view3DCheckBox.Checked;
            }
            set
            {
                void updateProperty()
                {
                    if (this.view3DCheckBox.Checked != value)
                    {
                        this.view3DCheckBox.Checked = value;
                        this.UI_UpdateView3D();
                        this.InvokeSafe(this.View3DChanged, this, EventArgs.Empty);
                    }
                }

                if (InvokeRequired)
                {
                    this.Invoke((MethodInvoker)delegate { updateProperty(); });
                }
                else
                {
                    updateProperty();
                }
            }
        }

        /// <summary>
        /// Both views start hidden; UI_RefreshTableModelData later calls UI_UpdateView3D, which
        /// shows one of them. Ghost trail settings are copied from application settings, and
        /// Settings_PropertyChanged keeps them current until the Disposed handler unsubscribes. In
        /// offline mode the crosshair lines are turned off. Setting DataModelChangeNotifier.DataId
        /// to the widget's table id is how the model for this widget is selected.
        /// </summary>
        public Table2dControl(IApplicationModel applicationModel, Table2DWidget widget) : base(applicationModel)
        {
            this.InitializeComponent();
            PixelLayoutScaling.Apply(this, nameof(Table2dControl), true);

            this.ShouldGrabFocus = true;
            this.InitializeEventHandlers();

            this.SuspendLayout();
            this.tableGridSurface.GhostTrailActive = Settings.Default.TwoDTraceActive;
            this.tableGridSurface.GhostTrailMaxPointsCount = Settings.Default.TwoDTraceLength;
            Settings.Default.PropertyChanged += this.Settings_PropertyChanged;
            this.tableGridSurface.Visible = false;
            this.Graph3D.Visible = false;
            if (this.ApplicationModel.DeviceStatus.DeviceCommsStatus == DeviceCommsStatus.OFFLINE_MODE)
            {
                this.tableGridSurface.VerticalLineActive = false;
                this.tableGridSurface.HorizontalLineActive = false;
            }
            this.ResumeLayout();
            this.DataModelChangeNotifier.DataId = widget.Table;
            this.Disposed += this.Table2dControl_Disposed;
        }

        /// <summary>
        /// Lets the grid paint the cell normally first, then draws the tuned marker on top. Handled
        /// is set so the grid does not paint the cell again over the marker.
        /// </summary>
        private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            e.Paint(e.CellBounds, e.PaintParts);
            this.paintTunedCell(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Draws a small marker in the top-left corner of output cells whose Tuned flag is set: a
        /// 5x5 outline at offset 1 and a 4x4 fill at offset 2. Header cells (row 0 or column 0) are
        /// skipped, and so is every cell while no model is loaded. The Tuned index uses the same
        /// (row - 1) * Cols + (col - 1) mapping as Output.
        /// </summary>
        protected virtual void paintTunedCell(object sender, DataGridViewCellPaintingEventArgs e)
        {
            int row = e.RowIndex;
            int col = e.ColumnIndex;
            if (row > 0 && col > 0 && this.DataModel != null && this.DataModel.Tuned[(row - 1) * this.DataModel.Cols + (col - 1)])
            {
                Rectangle r1 = new Rectangle(e.CellBounds.Location.X + 1, e.CellBounds.Location.Y + 1, 5, 5);
                e.Graphics.DrawRectangle(Theme.TunedOuterColor, r1);

                Rectangle r2 = new Rectangle(e.CellBounds.Location.X + 2, e.CellBounds.Location.Y + 2, 4, 4);
                e.Graphics.FillRectangle(Theme.TunedInnerColor, r2);
            }
        }


        /// <summary>
        /// Queues the full rebuild of providers, menus and views for the current model instead of
        /// running it inline.
        /// </summary>
        private void RefreshTableModelData()
        {
            TaskDispatcher.ScheduleAction(this.UI_RefreshTableModelData);
        }

        /// <summary>
        /// Each output value is mapped to a gradient colour relative to the current minimum and
        /// maximum of the whole table, so one edited cell can change the colour of every other
        /// cell. The cache must have the same length as Output, which OnDataModelChanged ensures.
        /// This runs from model event handlers and from a Task.Run in UI_RefreshTableModelData, not
        /// only on the UI thread.
        /// </summary>
        private void RefreshTableColors()
        {
            // Copy the output array while throwing events off. 
            float min = this.DataModel.Output.Min();
            float max = this.DataModel.Output.Max();
            this.TableColorsCache.EventsEnabled = false;
            for (int i = 0; i < this.DataModel.Output.Length; ++i)
            {
                this.TableColorsCache[i] = ColorGradient.GetColor(this.DataModel.Output[i], min, max);
            }
            this.TableColorsCache.EventsEnabled = true;
        }

        /// <summary>
        /// Detaches every handler from the outgoing table before the base class replaces it, so
        /// edits to that table no longer reach this control.
        /// </summary>
        protected override void OnDataModelChanging(TableModel table)
        {
            if (table != null)
            {
                this.TableColorsCache.ArrayValuesChanged -= this.TableColorsCache_ArrayValuesChanged;

                table.Tuned.ArrayValuesChanged -= this.Tuned_ArrayValuesChanged;
                table.Output.ArrayValuesChanged -= this.Output_ArrayValuesChanged;
                table.Input0.ArrayValuesChanged -= this.Input0_ArrayValuesChanged;
                table.Input1.ArrayValuesChanged -= this.Input1_ArrayValuesChanged;
                table.CurrentPositionChanged -= this.DataModel_CurrentPositionChanged;
            }
            base.OnDataModelChanging(table);
        }

        /// <summary>
        /// Sizes the colour cache to the new table's Output length (or zero for no table) so that
        /// CellFormatting's index (row - 1) * Cols + (col - 1) stays in range. It then queues the
        /// rebuild and subscribes to the new table's Tuned, Output, Input0, Input1 and
        /// current-position events.
        /// </summary>
        protected override void OnDataModelChanged(TableModel table)
        {
            if (table != null)
            {
                this.TableColorsCache = new ObservableArray<Color>(table.Output.Length);;
            }
            else
            {
                this.TableColorsCache = new ObservableArray<Color>(0);
            }
            this.TableColorsCache.ArrayValuesChanged += this.TableColorsCache_ArrayValuesChanged;
            this.RefreshTableModelData();

            if (table != null)
            {
                this.TableColorsCache = new ObservableArray<Color>(table.Output.Length);;
                this.TableColorsCache.ArrayValuesChanged += this.TableColorsCache_ArrayValuesChanged;
                table.Tuned.ArrayValuesChanged += this.Tuned_ArrayValuesChanged;
                table.Output.ArrayValuesChanged += this.Output_ArrayValuesChanged;
                table.Input0.ArrayValuesChanged += this.Input0_ArrayValuesChanged;
                table.Input1.ArrayValuesChanged += this.Input1_ArrayValuesChanged;
                table.CurrentPositionChanged += this.DataModel_CurrentPositionChanged;
            }

            base.OnDataModelChanged(table);
        }

        /// <summary>
        /// The live operating point arrives as fractional X and Y positions; 1 is added to each to
        /// step past the header row and column before the grid cursor is moved. Follow positioning
        /// is queued as a second action.
        /// </summary>
        private void DataModel_CurrentPositionChanged(object sender, EventArgs e)
        {
            if (sender is TableModel table)
            {
                TaskDispatcher.ScheduleAction<Tuple<float, float>>(
                    this.UI_DataModelCurrentPositionChanged,
                    new Tuple<float, float>(table.CurrPositionX + 1, table.CurrPositionY + 1)
                );
                TaskDispatcher.ScheduleAction(this.UI_UpdateFollow);
            }
        }

        /// <summary>
        /// Converts each changed flat index to (column, row) grid coordinates. With Cols = 8, index
        /// 19 becomes column 19 % 8 + 1 = 4 and row 19 / 8 + 1 = 3. The whole pending set is queued
        /// for invalidation.
        /// </summary>
        private void TableColorsCache_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<Color> e)
        {
            lock (this.colorChanges)
            {
                foreach (ArrayValueChange<Color> color in e.Values)
                {
                    this.colorChanges.Add(new Tuple<int, int>(color.Index % this.DataModel.Cols + 1, color.Index / this.DataModel.Cols + 1));
                }
            }
            TaskDispatcher.ScheduleAction<HashSet<Tuple<int, int>>>(this.UI_TableColorsCacheArrayValuesChanged, this.colorChanges);
        }

        /// <summary>
        /// Queues invalidation of the changed output cells. It then recomputes every colour,
        /// because a new minimum or maximum shifts the whole gradient.
        /// </summary>
        private void Output_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            lock (this.outputChanges)
            {
                foreach (ArrayValueChange<float> value in e.Values)
                {
                    this.outputChanges.Add(new Tuple<int, int>(value.Index % this.DataModel.Cols + 1, value.Index / this.DataModel.Cols + 1));
                }
            }
            TaskDispatcher.ScheduleAction<HashSet<Tuple<int, int>>>(this.UI_OutputArrayValuesChanged, this.outputChanges);

            this.RefreshTableColors();
        }

        /// <summary>
        /// Tuned changes only alter the corner marker, but they go through the output change set
        /// and the same UI method so the affected cells are repainted.
        /// </summary>
        private void Tuned_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<bool> e)
        {
            lock (this.outputChanges)
            {
                foreach (ArrayValueChange<bool> values in e.Values)
                {
                    this.outputChanges.Add(new Tuple<int, int>(values.Index % this.DataModel.Cols + 1, values.Index / this.DataModel.Cols + 1));
                }
            }

            TaskDispatcher.ScheduleAction<HashSet<Tuple<int, int>>>(this.UI_OutputArrayValuesChanged, this.outputChanges);

            this.RefreshTableColors();
        }

        /// <summary>
        /// Input0 values are header cells in row 0, so the coordinate is the column after the
        /// Input1 header column.
        /// </summary>
        private void Input0_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            lock (this.input0Changes)
            {
                foreach (ArrayValueChange<float> input0 in e.Values)
                {
                    this.input0Changes.Add(new Tuple<int, int>(input0.Index + 1, 0));
                }
            }
            TaskDispatcher.ScheduleAction<HashSet<Tuple<int, int>>>(this.UI_Input0ArrayValuesChanged, this.input0Changes);
        }

        /// <summary>
        /// Input1 values are header cells in column 0, one row below the Input0 header row.
        /// </summary>
        private void Input1_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<float> e)
        {
            lock (this.input1Changes)
            {
                foreach (ArrayValueChange<float> input1 in e.Values)
                {
                    this.input1Changes.Add(new Tuple<int, int>(0, input1.Index + 1));
                }
            }
            TaskDispatcher.ScheduleAction<HashSet<Tuple<int, int>>>(this.UI_Input1ArrayValuesChanged, this.input1Changes);
        }

        /// <summary>
        /// Undoes every subscription made in the constructor, InitializeEventHandlers and
        /// OnDataModelChanged. The providers are then set to null, which disposes them through the
        /// property setters.
        /// </summary>
        private void Table2dControl_Disposed(object sender, EventArgs e)
        {
            Settings.Default.PropertyChanged -= this.Settings_PropertyChanged;
            this.smoothRadiusControl.ValueChanged -= this.SmoothRadiusControl_ValueChanged;

            if (this.DataModel != null)
            {
                this.TableColorsCache.ArrayValuesChanged -= this.TableColorsCache_ArrayValuesChanged;

                this.DataModel.Tuned.ArrayValuesChanged -= this.Tuned_ArrayValuesChanged;
                this.DataModel.Output.ArrayValuesChanged -= this.Output_ArrayValuesChanged;
                this.DataModel.Input0.ArrayValuesChanged -= this.Input0_ArrayValuesChanged;
                this.DataModel.Input1.ArrayValuesChanged -= this.Input1_ArrayValuesChanged;
                this.DataModel.CurrentPositionChanged -= this.DataModel_CurrentPositionChanged;
            }

            this.Input0MeasurementUnitDataProvider = null;
            this.Input1MeasurementUnitDataProvider = null;
            this.OutputMeasurementUnitDataProvider = null;
        }

        /// <summary>
        /// Applies ghost trail length and on/off changes to the grid surface as soon as they are
        /// made in settings; other settings are ignored.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Settings settings)
            {
                if (e.PropertyName.Equals(nameof(Settings.Default.TwoDTraceLength)))
                {
                    this.tableGridSurface.GhostTrailMaxPointsCount = settings.TwoDTraceLength;
                }
                else if (e.PropertyName.Equals(nameof(Settings.Default.TwoDTraceActive)))
                {
                    this.tableGridSurface.GhostTrailActive = settings.TwoDTraceActive;
                }
            }
        }

        /// <summary>
        /// DataGridView.InvalidateCell takes the column first, then the row. The work runs through
        /// Invoke when called off the control's thread.
        /// </summary>
        private void TableBackColorsCache_TableValuesChanged(object sender, TableValuesChangedEventArgs<Color> e)
        {
            MethodInvoker work = new MethodInvoker(() =>
                {
                    foreach (TableValueChange<Color> valueChange in e.Values)
                    {
                        dataGridView.InvalidateCell(valueChange.Column, valueChange.Row);
                    }
                });

            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)delegate { work.Invoke(); });
            }
            else
            {
                work.Invoke();
            }
        }

        /// <summary>
        /// Retrieves the text of the specified cell.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        private string GetDataGridViewCellValue(int rowIndex, int columnIndex)
        {
            // Corner shows "X". Row 0 shows Input0[col - 1], column 0 shows Input1[row - 1], and
            // any other cell shows its output value. Each value is formatted by its axis provider,
            // so the text is in display units.
            string value = "";
            if (columnIndex == 0 && rowIndex == 0)
            {
                value = "X";
            }
            else if (rowIndex == 0)
            {
                // Input0
                value = this.Input0MeasurementUnitDataProvider.GetLabel(this.DataModel.Input0[columnIndex - 1]);
            }
            else if (columnIndex == 0)
            {
                // Input1
                value = this.Input1MeasurementUnitDataProvider.GetLabel(this.DataModel.Input1[rowIndex - 1]);
            }
            else
            {
                // Output
                value = this.OutputMeasurementUnitDataProvider.GetLabel(this.DataModel.Output[(rowIndex - 1) * DataModel.Cols + (columnIndex - 1)]);
            }
            return value;
        }

        /// <summary>
        /// Retrieves the value of the specified cell.
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <returns></returns>
        private float GetDisplayValue(int rowIndex, int columnIndex)
        {
            // Returns the numeric value in display units, using the same layout as
            // GetDataGridViewCellValue. There is no corner case here: row 0 with column 0 would
            // read Input0[-1], so callers such as the KeyDown loop skip the corner.
            if (rowIndex == 0)
            {
                // Input0
                return this.Input0MeasurementUnitDataProvider.GetDisplayValue(this.DataModel.Input0[columnIndex - 1]);
            }
            else if (columnIndex == 0)
            {
                // Input1
                return this.Input1MeasurementUnitDataProvider.GetDisplayValue(this.DataModel.Input1[rowIndex - 1]);
            }
            else
            {
                // Output
                return this.OutputMeasurementUnitDataProvider.GetDisplayValue(this.DataModel.Output[(rowIndex - 1) * DataModel.Cols + (columnIndex - 1)]);
            }
        }

        /// <summary>
        /// Converts the displayed value to the table value (used in calculation and when written back to the model)
        /// </summary>
        /// <param name="rowIndex"></param>
        /// <param name="columnIndex"></param>
        /// <param name="label"></param>
        /// <returns></returns>
        private object GetTableValueFromDataGridViewCellValue(int rowIndex, int columnIndex, object label)
        {
            // The provider converts a display-unit value back into stored units. The caller
            // unboxes the result as float, so GetValue must return a boxed float.
            object value = null;
            if (rowIndex == 0)
            {
                // Input0
                value = this.Input0MeasurementUnitDataProvider.GetValue(label);
            }
            else if (columnIndex == 0)
            {
                // Input1
                value = this.Input1MeasurementUnitDataProvider.GetValue(label);
            }
            else
            {
                // Output
                value = this.OutputMeasurementUnitDataProvider.GetValue(label);
            }

            return value;
        }

        /// <summary>
        /// Thin wrappers so selection calls go through the grid surface.
        /// </summary>
        private void SelectOutputColumn(int index)
        {
            this.tableGridSurface.SelectOutputColumn(index);
        }

        private void SelectOutputRow(int index)
        {
            this.tableGridSurface.SelectOutputRow(index);
        }

        private void SelectAllOutputCells()
        {
            this.tableGridSurface.SelectAllOutputCells();
        }

        private void ClearSelection()
        {
            this.tableGridSurface.ClearSelection();
        }

        /// <summary>
        /// A single click on the corner cell selects every output cell, leaving the header cells
        /// out.
        /// </summary>
        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == 0 && e.ColumnIndex == 0)
            {
                this.ClearSelection();
                this.SelectAllOutputCells();
            }
        }

        /// <summary>
        /// The corner selects all output cells. Any other cell becomes current and the user is
        /// prompted for a number. Only the clicked cell is written, after parsing with the current
        /// culture. Cancelling or entering unparsable text leaves the table unchanged.
        /// </summary>
        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex == 0 && e.ColumnIndex == 0)
            {
                this.ClearSelection();
                this.SelectAllOutputCells();
            }
            else
            {
                float value = 0.0f;
                DataGridViewCell cell = this.dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                this.dataGridView.CurrentCell = cell;
                ControlMessageBoxResult<string> result = new InputBoxBuilder()
                            .SetTitle("Please enter new value for selected cells")
                            .SetText("Set value")
                            .ShowDialog();

                if (result.DialogResult == DialogResult.OK &&
                    float.TryParse(result.Result, out value))
                {
                    this.SetTableValue(cell.RowIndex, cell.ColumnIndex, value);
                }
            }
        }

        /// <summary>
        /// Same behaviour as DataGridView_CellDoubleClick, for the grid surface that is actually
        /// shown; the cursor is moved to the clicked cell before the prompt opens.
        /// </summary>
        private void TableGridSurface_CellDoubleClick(object sender, Table2DCellEventArgs e)
        {
            if (e.Cell.Row == 0 && e.Cell.Col == 0)
            {
                this.ClearSelection();
                this.SelectAllOutputCells();
            }
            else
            {
                float value = 0.0f;
                this.tableGridSurface.SetCurrentCell(e.Cell.Row, e.Cell.Col);
                ControlMessageBoxResult<string> result = new InputBoxBuilder()
                            .SetTitle("Please enter new value for selected cells")
                            .SetText("Set value")
                            .ShowDialog();

                if (result.DialogResult == DialogResult.OK &&
                    float.TryParse(result.Result, out value))
                {
                    this.SetTableValue(e.Cell.Row, e.Cell.Col, value);
                }
            }
        }

        /// <summary>
        /// Sets the table value for given row and col index in the table model. Normalizes value to be in the 
        /// stored units rather than in the displayed units.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="value"></param>
        private void SetTableValue(int row, int col, float value)
        {
            // Chooses the array from the cell's position: row 0 writes Input0 at col - 1, column 0
            // writes Input1 at row - 1, and other cells write Output at (row - 1) * Cols + (col -
            // 1). Every value is converted from display units to stored units first. Each write
            // fires the array's change event unless the caller has switched events off.
            if (row == 0)
            {
                this.DataModel.Input0[col - 1] = (float)GetTableValueFromDataGridViewCellValue(row, col, value);
            }
            else if (col == 0)
            {
                this.DataModel.Input1[row - 1] = (float)GetTableValueFromDataGridViewCellValue(row, col, value);
            }
            else
            {
                this.DataModel.Output[(row - 1) * DataModel.Cols + (col - 1)] = (float)GetTableValueFromDataGridViewCellValue(row, col, value);
            }
        }

        /// <summary>
        /// Virtual-mode fetch: the grid asks for each cell's text on demand instead of holding a
        /// copy.
        /// </summary>
        private void DataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            e.Value = this.GetDataGridViewCellValue(e.RowIndex, e.ColumnIndex);
        }

        /// <summary>
        /// The corner is never written. Edited text that does not parse as a float is silently
        /// dropped.
        /// </summary>
        private void DataGridView_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex == 0 && e.ColumnIndex == 0)
            {
                return;
            }
            float value;
            if (float.TryParse(Convert.ToString(e.Value), out value))
            {
                this.SetTableValue(e.RowIndex, e.ColumnIndex, value);
            }
        }

        /// <summary>
        /// Wires the grid surface and smoothing radius events; the 3D view and checkbox handlers
        /// are wired in InitializeComponent.
        /// </summary>
        private void InitializeEventHandlers()
        {
            this.tableGridSurface.CellDoubleClick += this.TableGridSurface_CellDoubleClick;
            this.tableGridSurface.CurrentCellChanged += this.DataGridView_CurrentCellChanged;
            this.tableGridSurface.SelectionChanged += this.DataGridView_SelectionChanged;
            this.tableGridSurface.KeyDown += this.DataGridView_KeyDown;
            this.tableGridSurface.KeyUp += this.DataGridView_KeyUp;
            this.smoothRadiusControl.ValueChanged += this.SmoothRadiusControl_ValueChanged;
        }

        /// <summary>
        /// Every selection change rechecks which interpolation items apply.
        /// </summary>
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdateInterpolationMenuState();
        }

        /// <summary>
        /// Hides interpolation menu items which cannot be used with the current selection.
        /// - InterpolateInput0 is available when the selection lies in the same row as the Input0 values (except at the cross section)
        /// - InterpolateInput1 is available when the selection lies in the same column as the Input1 values (except at the cross section)
        /// - InterpolateOutput is available when the selection was made of at least one horizontal continous block and/or 
        ///   at least one vertical continuous block not containing input values.
        /// </summary>
        private void UpdateInterpolationMenuState()
        {
            // input0 and input1 become true when the selection on the matching axis header is one
            // run of adjacent cells. multiOutput means some row of output cells is selected as one
            // run, and multiInput means some column of output cells is.
            bool input0 = false;
            bool input1 = false;
            bool multiInput = false;
            bool multiOutput = false;

            // The menu items exist only after InitializeContextMenuItems has run with a model
            // loaded; until then there is nothing to update.
            if (this.InterpolateInput0 == null || this.InterpolateInput1 == null ||
                this.InterpolateOutput == null || this.InterpolateOutputByInput0 == null || this.InterpolateOutputByInput1 == null)
            {
                return;
            }

            // Each selected cell is sorted into one group: the Input0 header row (by column), the
            // Input1 header column (by row), or the output area. Output cells are recorded twice,
            // grouped by row in one dictionary and by column in the other. The corner cell falls
            // into no group.
            System.Collections.Generic.List<int> maybeInput0Points = new System.Collections.Generic.List<int>(); // colums where a point runs along Input0
            System.Collections.Generic.List<int> maybeInput1Points = new System.Collections.Generic.List<int>(); // rows where a point runs along Input1
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> maybeInterpolateOutputByInput0Points =
                new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> maybeInterpolateOutputByInput1Points =
                new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>>();

            foreach (Table2DCellCoord coord in this.tableGridSurface.SelectedCells)
            {
                if (coord.Row == Input0Row && coord.Col != Input1Column)
                {
                    maybeInput0Points.Add(coord.Col);
                }
                else if (coord.Col == Input1Column && coord.Row != Input0Row)
                {
                    maybeInput1Points.Add(coord.Row);
                }
                else if (coord.Col != Input1Column && coord.Row != Input0Row)
                {
                    System.Collections.Generic.List<int> points;
                    if (!maybeInterpolateOutputByInput0Points.TryGetValue(coord.Row, out points))
                    {
                        points = new System.Collections.Generic.List<int>();
                        maybeInterpolateOutputByInput0Points[coord.Row] = points;
                    }
                    points.Add(coord.Col);
                    if (!maybeInterpolateOutputByInput1Points.TryGetValue(coord.Col, out points))
                    {
                        points = new System.Collections.Generic.List<int>();
                        maybeInterpolateOutputByInput1Points[coord.Col] = points;
                    }
                    points.Add(coord.Row);
                }
            }

            // IsContinuousRegion needs more than two indexes, so axis interpolation needs at least
            // three adjacent header cells: both end points and at least one cell between them.
            input0 = this.IsContinuousRegion(maybeInput0Points);
            input1 = this.IsContinuousRegion(maybeInput1Points);

            // Rows, and then columns, whose selected cells are not one adjacent run are removed.
            // The interpolate commands therefore see only runs they can fill between two end
            // points.
            System.Collections.Generic.List<int> toDelete = new System.Collections.Generic.List<int>();
            foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<int>> kv in maybeInterpolateOutputByInput0Points)
            {
                if (!this.IsContinuousRegion(kv.Value))
                {
                    // delete non-continuous regions
                    toDelete.Add(kv.Key);
                }
            }

            foreach (int key in toDelete)
            {
                maybeInterpolateOutputByInput0Points.Remove(key);
            }
            toDelete.Clear();
            foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<int>> kv in maybeInterpolateOutputByInput1Points)
            {
                if (!this.IsContinuousRegion(kv.Value))
                {
                    // delete non-continuous regions
                    toDelete.Add(kv.Key);
                }
            }

            foreach (int key in toDelete)
            {
                maybeInterpolateOutputByInput1Points.Remove(key);
            }

            // A selection of only two adjacent output cells in every row and column leaves both
            // dictionaries empty, so no output interpolation is offered.
            if (maybeInterpolateOutputByInput0Points.Count > 0)
            {
                multiOutput = true;
            }
            if (maybeInterpolateOutputByInput1Points.Count > 0)
            {
                multiInput = true;
            }

            // The lists and dictionaries are stored in the items' Tag properties and read back by
            // the click handlers. Tag is set even when the item is hidden, which is why those
            // handlers also check Visible.
            this.InterpolateInput0.Visible = input0;
            this.InterpolateInput0.Tag = maybeInput0Points;
            this.InterpolateInput1.Visible = input1;
            this.InterpolateInput1.Tag = maybeInput1Points;
            this.InterpolateOutput.Visible = (multiOutput || multiInput);
            this.InterpolateOutputByInput0.Visible = multiOutput;
            this.InterpolateOutputByInput0.Tag = maybeInterpolateOutputByInput0Points;
            this.InterpolateOutputByInput1.Visible = multiInput;
            this.InterpolateOutputByInput1.Tag = maybeInterpolateOutputByInput1Points;
            this.UpdateAxisInterpolationContextMenuState();
        }

        /// <summary>
        /// Keeps the corner cell out of any selection: whenever it becomes selected it is
        /// deselected at once. Other state changes, and null cells, are ignored.
        /// </summary>
        private void DataGridView_CellStateChanged(object sender, DataGridViewCellStateChangedEventArgs e)
        {
            if (e.Cell == null)
            {
                return;
            }

            if (e.StateChanged != DataGridViewElementStates.Selected)
            {
                return;
            }

            if (e.Cell.RowIndex == 0 && e.Cell.ColumnIndex == 0)
            {
                e.Cell.Selected = false;
            }
        }


        /// <summary>
        /// While Follow is on, any change of the current cell snaps it back to the live operating
        /// point (position + 1 in each axis for the headers). The user cannot move the cursor away
        /// while following.
        /// </summary>
        private void DataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.Follow)
            {
                Table2DCellCoord currentCell = this.tableGridSurface.CurrentCell;
                Table2DCellCoord currentPosition = new Table2DCellCoord(this.DataModel.CurrPositionYInt + 1, this.DataModel.CurrPositionXInt + 1);
                if (!currentCell.Equals(currentPosition))
                {
                    this.tableGridSurface.SetCurrentCell(currentPosition.Row, currentPosition.Col);
                }
            }
        }

        /// <summary>
        /// Header cells get a fixed light background with black text. Output cells take their
        /// colour from the gradient cache, which must already be sized to this table.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex == 0 || e.ColumnIndex == 0)
            {
                e.CellStyle.BackColor = Color.WhiteSmoke;
                e.CellStyle.ForeColor = Color.Black;
            }
            else
            {
                e.CellStyle.BackColor = this.TableColorsCache[(e.RowIndex - 1) * this.DataModel.Cols + (e.ColumnIndex - 1)];
            }
        }

        /// <summary>
        /// Created in InitializeContextMenuItems only when a model is present; they stay null
        /// otherwise, and the state update methods check for that.
        /// </summary>
        private MenuItem ApplyTrims { get; set; }
        private MenuItem ApplyTrimsMultiply { get; set; }
        private MenuItem ApplyTrimsAdd { get; set; }
        private MenuItem ImportFromCalibration { get; set; }
        private MenuItem InterpolateInput0 { get; set; }
        private MenuItem InterpolateInput1 { get; set; }
        private MenuItem InterpolateOutput { get; set; }
        private MenuItem InterpolateOutputByInput0 { get; set; }
        private MenuItem InterpolateOutputByInput1 { get; set; }
        private MenuItem SetAxisInterpolationStart { get; set; }
        private MenuItem SetAxisInterpolationEnd { get; set; }
        private MenuItem InterpolateMarkedAxis { get; set; }
        private MenuItem ClearAxisInterpolationMarks { get; set; }

        // input paste/copy
        private MenuItem CopyFromInput0 { get; set; }
        /// <summary>
        /// Created together with CopyFromInput0 from the current model's axis names;
        /// ContextMenu_Popup toggles the paste items.
        /// </summary>
        private MenuItem CopyFromInput1 { get; set; }
        private MenuItem PasteToInput0 { get; set; }
        private MenuItem PasteToInput1 { get; set; }

        /// <summary>
        /// Adds the preset item to both the right-click menu and the widget menu; it runs after the
        /// standard items so it appears last.
        /// </summary>
        private void InitializeCustomContextMenuItems()
        {
            if (this.DataModel != null)
            {
                this.ContextMenu.MenuItems.Add(new MenuItem("-"));
                this.ContextMenu.MenuItems.Add(new MenuItem(Strings.SaveAsBuiltInLibraryPreset, this.CM_SaveAsPreset));
                this.widgetMenu.AddMenuItem(new MenuItem(Strings.SaveAsBuiltInLibraryPreset, this.CM_SaveAsPreset));
            }
        }

        /// <summary>
        /// Builds every item from scratch, using the current model's axis names in the labels, so
        /// it has to run again whenever the model changes. All interpolation and axis-mark items
        /// start hidden; UpdateInterpolationMenuState and UpdateAxisInterpolationContextMenuState
        /// decide when to show them.
        /// </summary>
        private void InitializeContextMenuItems()
        {
            if (this.DataModel != null)
            {
                this.ApplyTrims = new MenuItem("Apply Trim To Entire Table");
                this.ApplyTrimsMultiply = new MenuItem("Multiply", CM_ApplyTrimsClick);
                this.ApplyTrimsAdd = new MenuItem("Add", CM_ApplyTrimsClick);
                // Ctrl+Shift+W and Ctrl+Shift+S run axis interpolation, and Ctrl+W and Ctrl+S
                // below run output interpolation across or down.
                this.InterpolateInput0 = new MenuItem("Interpolate " + this.DataModel.Input0Name, CM_InterpolateInput0);
                this.InterpolateInput0.Shortcut = Shortcut.CtrlShiftW;
                this.InterpolateInput0.Visible = false;
                this.InterpolateInput1 = new MenuItem("Interpolate " + this.DataModel.Input1Name, CM_InterpolateInput1);
                this.InterpolateInput1.Shortcut = Shortcut.CtrlShiftS;
                this.InterpolateInput1.Visible = false;
                this.InterpolateOutput = new MenuItem("Interpolate Output");
                this.InterpolateOutput.Visible = false;
                this.InterpolateOutputByInput0 = new MenuItem("Horizontally", new EventHandler(CM_InterpolateOutputByInput0));
                this.InterpolateOutputByInput0.Shortcut = Shortcut.CtrlW;
                this.InterpolateOutputByInput0.Visible = false;
                this.InterpolateOutputByInput1 = new MenuItem("Vertically", new EventHandler(CM_InterpolateOutputByInput1));
                this.InterpolateOutputByInput1.Shortcut = Shortcut.CtrlS;
                this.InterpolateOutputByInput1.Visible = false;
                this.InterpolateOutput.MenuItems.Add(this.InterpolateOutputByInput0);
                this.InterpolateOutput.MenuItems.Add(this.InterpolateOutputByInput1);
                this.SetAxisInterpolationStart = new MenuItem("Set interpolation start", new EventHandler(CM_SetAxisInterpolationStart));
                this.SetAxisInterpolationStart.Visible = false;
                this.SetAxisInterpolationEnd = new MenuItem("Set interpolation end", new EventHandler(CM_SetAxisInterpolationEnd));
                this.SetAxisInterpolationEnd.Visible = false;
                this.InterpolateMarkedAxis = new MenuItem("Interpolate marked axis range", new EventHandler(CM_InterpolateMarkedAxis));
                this.InterpolateMarkedAxis.Visible = false;
                this.ClearAxisInterpolationMarks = new MenuItem("Clear axis interpolation marks", new EventHandler(CM_ClearAxisInterpolationMarks));
                this.ClearAxisInterpolationMarks.Visible = false;

                // The Operations value kept in Tag is what CM_ApplyTrimsClick reads back to choose
                // multiply or add.
                this.ApplyTrimsMultiply.Tag = Operations.Table_ApplyTrim_Mult;
                this.ApplyTrimsAdd.Tag = Operations.Table_ApplyTrim_Add;

                this.ApplyTrims.MenuItems.Add(this.ApplyTrimsMultiply);
                this.ApplyTrims.MenuItems.Add(this.ApplyTrimsAdd);

                this.ImportFromCalibration = new MenuItem(Strings.ImportFromCalibration, this.CM_ImportFromCalibration);
                this.ContextMenu.MenuItems.Add(this.ApplyTrims);
                this.ContextMenu.MenuItems.Add(this.InterpolateInput0);
                this.ContextMenu.MenuItems.Add(this.InterpolateInput1);
                this.ContextMenu.MenuItems.Add(this.InterpolateOutput);
                this.ContextMenu.MenuItems.Add(this.SetAxisInterpolationStart);
                this.ContextMenu.MenuItems.Add(this.SetAxisInterpolationEnd);
                this.ContextMenu.MenuItems.Add(this.InterpolateMarkedAxis);
                this.ContextMenu.MenuItems.Add(this.ClearAxisInterpolationMarks);
                this.ContextMenu.MenuItems.Add(new MenuItem("-"));
                this.ContextMenu.MenuItems.Add(this.ImportFromCalibration);
                this.ContextMenu.MenuItems.Add(new MenuItem(Strings.ImportFromBuiltInLibrary, this.CM_ImportFromBuiltInLibrary));
                // Copy and paste items for the axes are always added; paste visibility is decided
                // again at every popup from the clipboard contents.
                this.CopyFromInput0 = this.createCopyInput0ToClipboard();
                this.ContextMenu.MenuItems.Add(this.CopyFromInput0);
                this.CopyFromInput1 = this.createCopyInput1ToClipboard();
                this.ContextMenu.MenuItems.Add(this.CopyFromInput1);
                this.PasteToInput0 = this.createPasteInput0FromClipboard();
                this.ContextMenu.MenuItems.Add(this.PasteToInput0);
                this.PasteToInput1 = this.createPasteInput1FromClipboard();
                this.ContextMenu.MenuItems.Add(this.PasteToInput1);
                this.ContextMenu.MenuItems.Add(new MenuItem("-"));
                // The decimals menu reads the table id lazily and calls UI_Refresh after a change,
                // so new formatting takes effect without a model reload. A separate instance is
                // created for the widget menu.
                this.ContextMenu.MenuItems.Add(TableDisplayDecimalsPreference.CreateMenu(() => this.DataModel?.Id, this.UI_Refresh));
                this.widgetMenu.AddMenuItem(new MenuItem(Strings.ImportFromCalibration, this.CM_ImportFromCalibration));
                this.widgetMenu.AddMenuItem(new MenuItem(Strings.ImportFromBuiltInLibrary, this.CM_ImportFromBuiltInLibrary));
                this.widgetMenu.AddMenuItem(TableDisplayDecimalsPreference.CreateMenu(() => this.DataModel?.Id, this.UI_Refresh));
            }
        }

        /// <summary>
        /// The new menu is assigned before the old one is disposed, so the control never holds a
        /// disposed menu. The widget menu is cleared so items are not duplicated when the model
        /// changes and this runs again.
        /// </summary>
        private void InitializeContextMenu()
        {
            ContextMenu oldContextMenu = this.ContextMenu;
            this.ContextMenu = new ContextMenu();
            oldContextMenu?.Dispose();
            this.widgetMenu.ClearMenuItems();

            this.InitializeContextMenuItems();
            this.InitializeCustomContextMenuItems();

            this.ContextMenu.Popup += this.ContextMenu_Popup;
        }

        /// <summary>
        /// This method is called whenever the context menu pops up. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Popup(object sender, EventArgs e)
        {
            // Interpolation items are recalculated against the current selection and context cell
            // each time the menu opens. The paste items are shown only when the clipboard holds
            // data in the CopyTableInput format.
            this.UpdateInterpolationMenuState();
            // If there is no data in the clipboard, disable the pasting capabilities
            if (!Clipboard.ContainsData(Actions.Actions.CopyTableInput))
            {
                this.PasteToInput0.Visible = false;
                this.PasteToInput1.Visible = false;
            }
            else
            {
                this.PasteToInput0.Visible = true;
                this.PasteToInput1.Visible = true;
            }
        }

        /// <summary>
        /// Start and end marks can be set only when the right-clicked cell is an axis header cell.
        /// "Clear" appears once either mark exists. "Interpolate marked" appears only when both
        /// marks lie on the same axis at least two cells apart, and its text names that axis.
        /// </summary>
        private void UpdateAxisInterpolationContextMenuState()
        {
            if (this.SetAxisInterpolationStart == null ||
                this.SetAxisInterpolationEnd == null ||
                this.InterpolateMarkedAxis == null ||
                this.ClearAxisInterpolationMarks == null)
            {
                return;
            }

            Table2DCellCoord? contextCell = this.tableGridSurface.ContextCell;
            bool contextCellIsAxis = contextCell.HasValue && this.IsAxisCell(contextCell.Value);
            this.SetAxisInterpolationStart.Visible = contextCellIsAxis;
            this.SetAxisInterpolationEnd.Visible = contextCellIsAxis;

            bool hasAxisMarks = this.tableGridSurface.AxisInterpolationStart.HasValue || this.tableGridSurface.AxisInterpolationEnd.HasValue;
            this.ClearAxisInterpolationMarks.Visible = hasAxisMarks;

            bool markedAxisIsInput0 = false;
            System.Collections.Generic.List<int> markedIndexes;
            bool canInterpolateMarkedAxis = this.TryGetMarkedAxisIndexes(out markedAxisIsInput0, out markedIndexes);
            this.InterpolateMarkedAxis.Visible = canInterpolateMarkedAxis;
            this.InterpolateMarkedAxis.Tag = markedIndexes;
            this.InterpolateMarkedAxis.Text = canInterpolateMarkedAxis
                ? "Interpolate marked " + (markedAxisIsInput0 ? this.DataModel.Input0Name : this.DataModel.Input1Name)
                : "Interpolate marked axis range";
        }

        /// <summary>
        /// Returns grid indexes (columns for Input0, rows for Input1) covering every header cell
        /// from one mark to the other, in either order. Marks on different axes, or on non-axis
        /// cells, give false. Marks at columns 5 and 2 give [2, 3, 4, 5] and true; adjacent marks
        /// give two indexes, which IsContinuousRegion rejects.
        /// </summary>
        private bool TryGetMarkedAxisIndexes(out bool input0, out System.Collections.Generic.List<int> indexes)
        {
            input0 = false;
            indexes = null;

            if (!this.tableGridSurface.AxisInterpolationStart.HasValue || !this.tableGridSurface.AxisInterpolationEnd.HasValue)
            {
                return false;
            }

            Table2DCellCoord first = this.tableGridSurface.AxisInterpolationStart.Value;
            Table2DCellCoord second = this.tableGridSurface.AxisInterpolationEnd.Value;

            if (!this.IsAxisCell(first) || !this.IsAxisCell(second))
            {
                return false;
            }

            if (this.IsInput0AxisCell(first) && this.IsInput0AxisCell(second))
            {
                input0 = true;
                indexes = this.BuildContinuousIndexes(first.Col, second.Col);
                return this.IsContinuousRegion(indexes);
            }
            else if (this.IsInput1AxisCell(first) && this.IsInput1AxisCell(second))
            {
                indexes = this.BuildContinuousIndexes(first.Row, second.Row);
                return this.IsContinuousRegion(indexes);
            }

            return false;
        }

        /// <summary>
        /// Inclusive ascending range between two numbers in either order; 4 and 2 give [2, 3, 4].
        /// </summary>
        private System.Collections.Generic.List<int> BuildContinuousIndexes(int first, int second)
        {
            int min = Math.Min(first, second);
            int max = Math.Max(first, second);
            System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>();
            for (int i = min; i <= max; ++i)
            {
                indexes.Add(i);
            }
            return indexes;
        }

        /// <summary>
        /// True for any header cell except the corner where the Input0 row and Input1 column cross.
        /// </summary>
        private bool IsAxisCell(Table2DCellCoord cell)
        {
            return this.IsInput0AxisCell(cell) || this.IsInput1AxisCell(cell);
        }

        private bool IsInput0AxisCell(Table2DCellCoord cell)
        {
            return cell.Row == this.Input0Row && cell.Col != this.Input1Column;
        }

        private bool IsInput1AxisCell(Table2DCellCoord cell)
        {
            return cell.Col == this.Input1Column && cell.Row != this.Input0Row;
        }

        /// <summary>
        /// Tests whether the indexes form a run of consecutive integers. It compares their sum with
        /// the sum of every integer from min to max, which is max(max+1)/2 - min(min-1)/2. For [3,
        /// 4, 5]: 12 == 15 - 3, true. For [3, 5, 6]: 14 vs 21 - 3 = 18, false. The result is false
        /// for two or fewer entries; the test compares sums only, not the number of entries.
        /// </summary>
        private bool IsContinuousRegion(System.Collections.Generic.List<int> indexes)
        {
            bool continuousRegion = false;
            // we check if the sum of the points of the selections corresponds to the sum of numbers of the special numbers lying in between
            if (indexes.Count > 2)
            {
                int calculatedSum = 0;
                int min = indexes.First();
                int max = indexes.Last();
                foreach (int pt in indexes)
                {
                    if (pt < min)
                    {
                        min = pt;
                    }
                    if (pt > max)
                    {
                        max = pt;
                    }
                    calculatedSum += pt;
                }

                // If the sum is equal, we have a region of continuous integers
                if (calculatedSum == (max * (max + 1) / 2) - (min * (min - 1) / 2))
                {
                    continuousRegion = true;
                }
            }
            return continuousRegion;
        }

        /// <summary>
        /// Each dictionary entry is one row or column, together with the grid indexes selected in
        /// it. Indexes are sorted so the first and last are the end points. All three are shifted
        /// down by one from grid coordinates to model indexes: row 3 with columns 2..6 becomes
        /// action(2, 1, 5). The table is saved once after every run is interpolated.
        /// </summary>
        private void CM_InterpolateOutput(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> indexes,
                                          Action<int, int, int> action)
        {
            if (indexes == null || indexes.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<int, System.Collections.Generic.List<int>> kv in indexes)
            {
                System.Collections.Generic.List<int> selected = kv.Value;
                selected.Sort();
                action(kv.Key - 1, selected.First() - 1, selected.Last() - 1);
            }
            this.DataModel.Save();
        }

        /// <summary>
        /// Fewer than three indexes leave no inner cell to fill, so nothing happens. Otherwise the
        /// sorted end points, less one for the header, are passed to the model's linear
        /// interpolation, and the table is saved.
        /// </summary>
        private void CM_InterpolateInput(System.Collections.Generic.List<int> indexes, Action<int, int> action)
        {
            if (indexes == null || indexes.Count < 3)
            {
                return;
            }

            indexes.Sort();
            action(indexes.First() - 1, indexes.Last() - 1);
            this.DataModel.Save();
        }

        /// <summary>
        /// Acts only while the item is visible, because UpdateInterpolationMenuState stores the
        /// list in Tag even when the selection does not qualify.
        /// </summary>
        private void CM_InterpolateInput0(object sender, EventArgs e)
        {
            if (sender is MenuItem item && item.Visible && item.Tag is System.Collections.Generic.List<int> indexes &&
                indexes != null)
            {
                this.CM_InterpolateInput(indexes, this.DataModel.LinearInterpolateInput0);
            }
        }

        /// <summary>
        /// Same as CM_InterpolateInput0, for the Input1 column.
        /// </summary>
        private void CM_InterpolateInput1(object sender, EventArgs e)
        {
            if (sender is MenuItem item && item.Visible && item.Tag is System.Collections.Generic.List<int> indexes &&
                indexes != null)
            {
                this.CM_InterpolateInput(indexes, this.DataModel.LinearInterpolateInput1);
            }
        }

        /// <summary>
        /// The context cell is checked again here because the grid's context cell can change
        /// between opening the menu and clicking the item.
        /// </summary>
        private void CM_SetAxisInterpolationStart(object sender, EventArgs e)
        {
            if (this.tableGridSurface.ContextCell.HasValue && this.IsAxisCell(this.tableGridSurface.ContextCell.Value))
            {
                this.tableGridSurface.SetAxisInterpolationStart(this.tableGridSurface.ContextCell.Value);
                this.UpdateInterpolationMenuState();
            }
        }

        /// <summary>
        /// Counterpart of CM_SetAxisInterpolationStart for the end mark.
        /// </summary>
        private void CM_SetAxisInterpolationEnd(object sender, EventArgs e)
        {
            if (this.tableGridSurface.ContextCell.HasValue && this.IsAxisCell(this.tableGridSurface.ContextCell.Value))
            {
                this.tableGridSurface.SetAxisInterpolationEnd(this.tableGridSurface.ContextCell.Value);
                this.UpdateInterpolationMenuState();
            }
        }

        /// <summary>
        /// Works out the marks again instead of trusting the item's Tag, so an outdated range is
        /// never interpolated.
        /// </summary>
        private void CM_InterpolateMarkedAxis(object sender, EventArgs e)
        {
            bool input0;
            System.Collections.Generic.List<int> indexes;
            if (!this.TryGetMarkedAxisIndexes(out input0, out indexes))
            {
                return;
            }

            this.CM_InterpolateInput(indexes, input0 ? this.DataModel.LinearInterpolateInput0 : this.DataModel.LinearInterpolateInput1);
        }

        /// <summary>
        /// Menu state is refreshed so the clear and interpolate items hide once the marks are gone.
        /// </summary>
        private void CM_ClearAxisInterpolationMarks(object sender, EventArgs e)
        {
            this.tableGridSurface.ClearAxisInterpolationMarks();
            this.UpdateInterpolationMenuState();
        }

        /// <summary>
        /// Horizontal: rows keyed to their selected column runs, interpolated with InterpolateRow.
        /// </summary>
        private void CM_InterpolateOutputByInput0(object sender, EventArgs e)
        {
            if (sender is MenuItem item && item.Visible && item.Tag is System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> indexes && indexes != null)
            {
                this.CM_InterpolateOutput(indexes, this.DataModel.InterpolateRow);
            }
        }

        /// <summary>
        /// Vertical: columns keyed to their selected row runs, interpolated with InterpolateCols.
        /// </summary>
        private void CM_InterpolateOutputByInput1(object sender, EventArgs e)
        {
            if (sender is MenuItem item && item.Visible && item.Tag is System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> indexes && indexes != null)
            {
                this.CM_InterpolateOutput(indexes, this.DataModel.InterpolateCols);
            }
        }

        /// <summary>
        /// Builds "Name [A X B -&gt; C]", where A, B and C are the formatted data link names of
        /// Input0, Input1 and Output. A missing link leaves its slot empty but keeps the
        /// separators. No model gives an empty string.
        /// </summary>
        private string GetTableName()
        {
            if (this.DataModel == null)
            {
                return "";
            }

            string name = this.DataModel.Name;

            name += " [";
            if (this.DataModel.Input0DataLink != null)
            {
                name += FuelRatioDisplayService.FormatDataLinkName(this.DataModel.Input0DataLink);
            }
            name += " X ";
            if (this.DataModel.Input1DataLink != null)
            {
                name += FuelRatioDisplayService.FormatDataLinkName(this.DataModel.Input1DataLink);
            }
            name += " -> ";
            if (this.DataModel.OutputDataLink != null)
            {
                name += FuelRatioDisplayService.FormatDataLinkName(this.DataModel.OutputDataLink);
            }
            name += "]";
            return name;
        }

        /// <summary>
        /// Menu factories that read the axis names from the current model, so they are called only
        /// when a model is present.
        /// </summary>
        private MenuItem createCopyInput0ToClipboard()
        {
            return new MenuItem("Copy " + this.DataModel.Input0Name + " to clipboard", this.CM_CopyInput0ToClipboard);
        }

        private MenuItem createCopyInput1ToClipboard()
        {
            return new MenuItem("Copy " + this.DataModel.Input1Name + " to clipboard", this.CM_CopyInput1ToClipboard);
        }

        private MenuItem createPasteInput0FromClipboard()
        {
            return new MenuItem("Paste to " + this.DataModel.Input0Name + " from clipboard", this.CM_PasteToInput0FromClipboard);
        }

        private MenuItem createPasteInput1FromClipboard()
        {
            return new MenuItem("Paste to " + this.DataModel.Input1Name + " from clipboard", this.CM_PasteToInput1FromClipboard);
        }

        /// <summary>
        /// The copy actions put axis values on the clipboard. ContextMenu_Popup checks for that
        /// clipboard format before it shows the paste items.
        /// </summary>
        private void CM_CopyInput0ToClipboard(object sender, EventArgs e)
        {
            CopyToClipboardTableInputAction action = new CopyToClipboardTableInputAction(this.DataModel, ElementType.INPUT_0);
            action.Do();
        }

        private void CM_CopyInput1ToClipboard(object sender, EventArgs e)
        {
            CopyToClipboardTableInputAction action = new CopyToClipboardTableInputAction(this.DataModel, ElementType.INPUT_1);
            action.Do();
        }

        /// <summary>
        /// Pasting writes the axis values through the action and then saves; copying changes
        /// nothing, so it does not save.
        /// </summary>
        private void CM_PasteToInput0FromClipboard(object sender, EventArgs e)
        {
            CopyFromClipboardTableInputAction copyAction = new CopyFromClipboardTableInputAction(this.DataModel, ElementType.INPUT_0);
            copyAction.Do();
            this.DataModel.Save();
        }

        private void CM_PasteToInput1FromClipboard(object sender, EventArgs e)
        {
            CopyFromClipboardTableInputAction copyAction = new CopyFromClipboardTableInputAction(this.DataModel, ElementType.INPUT_1);
            copyAction.Do();
            this.DataModel.Save();
        }

        #region 3D COMMON

        /// <summary>
        /// Rebuilds the 3D points from the model before repainting, so value changes appear, not
        /// just a redraw of old geometry.
        /// </summary>
        private void Graph3D_Refresh()
        {
            this.Graph3D.UpdatePoints(true);
            this.Graph3D.Invalidate();
        }

        #endregion

        #region 2D VIEW

        /// <summary>
        /// E smooths the selected grid cells regardless of modifier keys. Returning true makes
        /// DataGridView_KeyDown stop before its key switch.
        /// </summary>
        private bool TryApplyDataGridSmoothEdit(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.E)
            {
                return false;
            }

            this.ApplySmoothEditToSelectedDataGridCells();
            e.Handled = true;
            this.tableGridSurface.Invalidate();
            return true;
        }

        /// <summary>
        /// Moves each selected output cell halfway toward the average of its 3x3 neighbourhood.
        /// Header cells are skipped. The averages read a snapshot taken before any change, so a
        /// cell smoothed earlier in the loop does not feed the next cell's average. Output events
        /// are off during the writes, so callers invalidate the grid themselves.
        /// </summary>
        private void ApplySmoothEditToSelectedDataGridCells()
        {
            if (this.DataModel == null || this.tableGridSurface.SelectedCells.Count == 0)
            {
                return;
            }

            float[] output = this.DataModel.Output.ToArray();
            this.DataModel.Output.EventsEnabled = false;
            try
            {
                foreach (Table2DCellCoord cell in this.tableGridSurface.SelectedCells)
                {
                    int x = cell.Col - 1;
                    int y = cell.Row - 1;
                    if (x < 0 || y < 0)
                    {
                        continue;
                    }

                    int index = y * this.DataModel.Cols + x;
                    float localAverage = this.GetLocalAverage(output, x, y);
                    this.DataModel.Output[index] = output[index] + (localAverage - output[index]) * Table2dControl.SmoothRelaxStrength;
                }
            }
            finally
            {
                this.DataModel.Output.EventsEnabled = true;
            }
        }

        /// <summary>
        /// Converts grid coordinates to zero-based output coordinates and reports whether the cell
        /// lies inside the output area. Header cells give -1 and return false.
        /// </summary>
        private bool TryGetOutputCellCoordinates(Table2DCellCoord cell, out int x, out int y)
        {
            x = cell.Col - 1;
            y = cell.Row - 1;
            return x >= 0 && y >= 0 && x < this.DataModel.Cols && y < this.DataModel.Rows;
        }

        /// <summary>
        /// Q and W step by IncrementValue, A and S by a tenth of it. With IncrementValue = 1, A
        /// gives -0.1. Any other key returns false with delta 0.
        /// </summary>
        private bool TryGetDataGridDragDelta(Keys keyCode, out float delta)
        {
            delta = 0.0f;
            switch (keyCode)
            {
                case Keys.Q:
                    delta = -this.DataModel.IncrementValue;
                    return true;
                case Keys.W:
                    delta = this.DataModel.IncrementValue;
                    return true;
                case Keys.A:
                    delta = -(this.DataModel.IncrementValue / 10.0f);
                    return true;
                case Keys.S:
                    delta = this.DataModel.IncrementValue / 10.0f;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Spreads a step to the unselected cells around the selection, weighted by distance
        /// falloff. With radius 1 a step of 1 adds 0.5 to each orthogonal neighbour; a neighbour
        /// touching two selected cells gets 0.5 + 0.5 = 1. Selected cells are skipped because the
        /// caller has already stepped them. Radius 0 turns spreading off.
        /// </summary>
        private void ApplyDataGridSelectedCellDrag(Table2DCellCoord[] selectedCells, Keys keyCode)
        {
            float delta;
            if (this.DataModel == null || this.SmoothEditRadius == 0 || !this.TryGetDataGridDragDelta(keyCode, out delta))
            {
                return;
            }

            // Only output cells act as seeds; header cells in the selection are left out.
            HashSet<int> selectedIndexes = new HashSet<int>();
            List<Tuple<int, int>> seeds = new List<Tuple<int, int>>();
            foreach (Table2DCellCoord cell in selectedCells)
            {
                int x;
                int y;
                if (!this.TryGetOutputCellCoordinates(cell, out x, out y))
                {
                    continue;
                }

                selectedIndexes.Add(y * this.DataModel.Cols + x);
                seeds.Add(new Tuple<int, int>(x, y));
            }

            // Contributions from every seed are summed before any write, so overlapping
            // neighbourhoods add up instead of overwriting each other.
            Dictionary<int, float> neighborDeltas = new Dictionary<int, float>();
            foreach (Tuple<int, int> seed in seeds)
            {
                foreach (Tuple<int, int, float> cell in this.GetSmoothEditCells(seed.Item1, seed.Item2, this.SmoothEditRadius))
                {
                    int index = cell.Item2 * this.DataModel.Cols + cell.Item1;
                    if (selectedIndexes.Contains(index))
                    {
                        continue;
                    }

                    float value = delta * cell.Item3;
                    if (neighborDeltas.ContainsKey(index))
                    {
                        neighborDeltas[index] += value;
                    }
                    else
                    {
                        neighborDeltas[index] = value;
                    }
                }
            }

            // These writes go straight to stored Output values, not through SetTableValue, and
            // happen while the caller still has Output events switched off.
            foreach (KeyValuePair<int, float> entry in neighborDeltas)
            {
                this.DataModel.Output[entry.Key] += entry.Value;
            }
        }

        /// <summary>
        /// Handles the key events for the table widget. This allows the user to type into the cells and input data.
        /// </summary>        
        private void DataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Nothing happens without a selection. E is handled first as smoothing. Ctrl+C and
            // Ctrl+V copy and paste. T toggles and U clears Tuned flags. Q, W, A and S step
            // values, + or . applies a formula, and Backspace or Enter prompts for a value. Edits
            // run with array events off and cells are redrawn afterwards. Saving happens on key
            // release, or through the synthetic Return below for dialog input.
            BasicControl.Logger.LogVerbose("{0}:{1}: [Ctrl = {2}] [Alt = {3}] [Shift = {4}] [KeyValue = {5}]", nameof(Table2dControl),
                nameof(this.DataGridView_KeyDown), e.Control, e.Alt, e.Shift, e.KeyValue);

            bool valueFromMessageBox = false;

            // Make sure we have selected cells
            if (this.tableGridSurface.SelectedCells.Count == 0)
            {
                return;
            }

            // E never reaches the switch below, because this call handles it first.
            if (this.TryApplyDataGridSmoothEdit(e))
            {
                return;
            }

            float value = 0.0f;
            StringMaths maths = null;
            bool valueSet = false;
            switch (e.KeyCode)
            {
                // C and V return straight away; without Ctrl they do nothing and are not marked
                // handled.
                case Keys.C:
                    if (e.Control)
                    {
                        this.CopySelectedCellsToClipboard();
                        e.Handled = true;
                    }
                    return;
                case Keys.V:
                    if (e.Control)
                    {
                        this.PasteClipboardToSelectedCells();
                        e.Handled = true;
                    }
                    return;
                // These keys need no input; the edit loop below computes each cell's new value
                // from its own current value.
                case Keys.A:
                case Keys.E:
                case Keys.Q:
                case Keys.S:
                case Keys.T:
                case Keys.U:
                case Keys.W:
                    e.Handled = true;
                    valueSet = true;
                    break;
                // The formula is parsed by StringMaths. If it is invalid or the dialog is
                // cancelled, valueSet stays false and nothing is edited.
                case Keys.Oemplus:
                case Keys.OemPeriod:
                    e.Handled = true;

                    ControlMessageBoxResult<string> answer = new InputBoxBuilder()
                            .SetTitle("Please enter formula for selected cells")
                            .SetText(
                                "Input math operation (see examples):\n\r+20 - Adds 20\n\r-10 - Subtracts 10 from cells\n\r*1.6  - Multiplies selected cells by 1.6\n\r/3 - Divide by 3.\n+10% - Adds 10%\n\r-15% - Removes 15% from all selected cells\n\r=35 - Replaces selected values with 35\n\r"
                            )
                            .ShowDialog();

                    if (answer.DialogResult == DialogResult.OK)
                    {
                        maths = new StringMaths(answer.Result);
                        if (maths.Valid)
                        {
                            valueSet = true;
                            e.Handled = true;
                            valueFromMessageBox = true;
                        }
                    }

                    break;
                // With exactly one cell selected, its current text fills the prompt; with several
                // cells it starts empty. One parsed value is then written to every selected cell.
                case Keys.Back:
                case Keys.Return:
                    e.Handled = true;

                    // See if they are typing something in or whether we just display the current value
                    string originalValue = "";
                    if (this.tableGridSurface.SelectedCells.Count == 1)
                    {
                        Table2DCellCoord selectedCell = this.tableGridSurface.SelectedCells[0];
                        originalValue = this.GetDataGridViewCellValue(selectedCell.Row, selectedCell.Col);
                    }

                    ControlMessageBoxResult<string> result = new InputBoxBuilder()
                                .SetTitle("Please enter new value for selected cells")
                                .SetText("Set value")
                                .SetInput(originalValue)
                                .ShowDialog();
                    if (result.DialogResult == DialogResult.OK && float.TryParse(result.Result, out value))
                    {
                        // User entered a value .. lets apply it to all selected cells
                        valueSet = true;
                        valueFromMessageBox = true;
                    }
                    break;
                // Other keys are left unhandled so the grid surface can process them.
                default:
                    e.Handled = false;
                    break;
            }

            // Only do this if we have a value to set...
            if (valueSet)
            {
                // The selection is copied to an array first, so later changes to the selection do
                // not affect the loop.
                Table2DCellCoord[] selectedCells = this.tableGridSurface.SelectedCells.ToArray();
                try
                {
                    // T and U touch only Tuned flags of output cells. Each cell has its own
                    // try/catch, so one failure is logged and the rest still change.
                    if (e.KeyCode == Keys.T || e.KeyCode == Keys.U)
                    {
                        this.DataModel.Tuned.EventsEnabled = false;
                        // Loop through all the selected cells ... this is the easiest way to get the cell indexes
                        foreach (Table2DCellCoord selectedCell in selectedCells)
                        {
                            try
                            {
                                if (selectedCell.Row > 0 && selectedCell.Col > 0)
                                {
                                    int index = (selectedCell.Row - 1) * this.DataModel.Cols + (selectedCell.Col - 1);
                                    if (e.KeyCode == Keys.T)
                                    {
                                        this.DataModel.Tuned[index] = !this.DataModel.Tuned[index];
                                    }
                                    else
                                    {
                                        this.DataModel.Tuned[index] = false;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                BasicControl.Logger.LogInfo("{0}:{1}: Problem setting cell tuned value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                                    nameof(Table2dControl), nameof(DataGridView_KeyDown), selectedCell.Row, selectedCell.Col,
                                    Environment.NewLine, ex.ToString());
                            }
                        }
                        this.DataModel.Tuned.EventsEnabled = true;
                    }
                    else
                    {
                        // Value edits run with all three value arrays silent, so grid invalidation
                        // is not queued for each cell; the finally block turns events back on.
                        this.DataModel.Output.EventsEnabled = false;
                        this.DataModel.Input0.EventsEnabled = false;
                        this.DataModel.Input1.EventsEnabled = false;
                        // Loop through all the selected cells ... this is the easiest way to get the cell indexes
                        foreach (Table2DCellCoord selectedCell in selectedCells)
                        {
                            try
                            {
                                // Header cells are included, so Q, W, A, S and dialog values also
                                // change axis values; only the corner is skipped.
                                if (selectedCell.Row == 0 && selectedCell.Col == 0)
                                {
                                    continue;
                                }

                                // Arithmetic happens in display units, and SetTableValue converts
                                // back. With IncrementValue 0.5 and a displayed value of 12, W
                                // gives 12.5 before conversion.
                                float cellValue = this.GetDisplayValue(selectedCell.Row, selectedCell.Col);
                                // Figure out what our key value is and what we want to do with it
                                switch (e.KeyCode)
                                {
                                    case Keys.Q:
                                        cellValue -= this.DataModel.IncrementValue;
                                        break;
                                    case Keys.W:
                                        cellValue += this.DataModel.IncrementValue;
                                        break;
                                    case Keys.A:
                                        cellValue -= (this.DataModel.IncrementValue / 10.0f);
                                        break;
                                    case Keys.S:
                                        cellValue += (this.DataModel.IncrementValue / 10.0f);
                                        break;
                                    case Keys.Oemplus:
                                    case Keys.OemPeriod:
                                        cellValue = maths.ApplyOp(cellValue);
                                        break;
                                    case Keys.Back:
                                    case Keys.Return:
                                        cellValue = value;
                                        break;
                                } // switch ( e.KeyCode )

                                this.SetTableValue(selectedCell.Row, selectedCell.Col, cellValue);
                            }
                            catch (Exception ex)
                            {
                                BasicControl.Logger.LogInfo("{0}:{1}: Problem getting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                                    nameof(Table2dControl), nameof(DataGridView_KeyDown), selectedCell.Row, selectedCell.Col,
                                    Environment.NewLine, ex.ToString());
                            }
                        }
                        // Neighbour spreading follows the direct edits and uses the same key. For
                        // T and U, formulas and typed values it returns early, because
                        // TryGetDataGridDragDelta maps only Q, W, A and S.
                        this.ApplyDataGridSelectedCellDrag(selectedCells, e.KeyCode);
                    }
                }
                finally
                {
                    this.DataModel.Output.EventsEnabled = true;
                    this.DataModel.Input0.EventsEnabled = true;
                    this.DataModel.Input1.EventsEnabled = true;
                }

                // After the events above, so the save below commits the edit as one undo step.
                if (valueFromMessageBox)
                {
                    // At this point actual cell has been updated ... just need to update label
                    KeyEventArgs enterKey = new KeyEventArgs(Keys.Return);
                    // The synthetic release goes through the normal KeyUp path, which saves the
                    // model.
                    this.DataGridView_KeyUp(this, enterKey);
                }
            } // if ( valueSet )

        } // private void DataGridView_KeyDown( Object sender, KeyEventArgs e )

        /// <summary>
        /// Handles when the key is released for the table grid
        /// </summary>        
        private void DataGridView_KeyUp(object sender, KeyEventArgs e)
        {
            BasicControl.Logger.LogVerbose("{0}:{1}: [Ctrl = {2}] [Alt = {3}] [Shift = {4}] [KeyValue = {5}]", nameof(Table2dControl),
                nameof(this.DataGridView_KeyUp), e.Control, e.Alt, e.Shift, e.KeyValue);

            // Saves on every key release, even without a selection, so each step from a held or
            // tapped key is committed when the key is released.
            this.DataModel.Save();
            if (this.tableGridSurface.SelectedCells.Count == 0)
            {
                return;
            }

            // F toggles following only when cells are selected, because of the return above.
            switch (e.KeyCode)
            {
                case Keys.F:
                    this.Follow = !(this.Follow);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// A single clipboard value fills every selected cell. A larger block is laid out from the
        /// top-left corner of the selection's bounding box. With a selection spanning rows 2 to 4
        /// and columns 3 to 5, a 2x2 block fills (2,3), (2,4), (3,3) and (3,4), whether or not
        /// those cells are selected. An empty or unreadable clipboard, or no selection, changes
        /// nothing.
        /// </summary>
        private void PasteClipboardToSelectedCells()
        {
            string[][] block = ClipboardTableBlock.TryReadFromClipboard();
            if (block == null)
            {
                return;
            }

            IReadOnlyList<Table2DCellCoord> cells = this.tableGridSurface.SelectedCells;
            if (cells.Count == 0)
            {
                return;
            }

            try
            {
                this.DataModel.Output.EventsEnabled = false;
                this.DataModel.Input0.EventsEnabled = false;
                this.DataModel.Input1.EventsEnabled = false;

                if (ClipboardTableBlock.IsSingleValue(block))
                {
                    foreach (Table2DCellCoord cell in cells)
                    {
                        this.PasteValueIntoCell(cell.Row, cell.Col, block[0][0]);
                    }
                }
                else
                {
                    // The anchor is the smallest row and smallest column taken separately, so it
                    // can be a cell outside a non-rectangular selection.
                    int anchorRow = cells.Min(cell => cell.Row);
                    int anchorCol = cells.Min(cell => cell.Col);
                    for (int r = 0; r < block.Length; ++r)
                    {
                        for (int c = 0; c < block[r].Length; ++c)
                        {
                            this.PasteValueIntoCell(anchorRow + r, anchorCol + c, block[r][c]);
                        }
                    }
                }
            }
            finally
            {
                this.DataModel.Output.EventsEnabled = true;
                this.DataModel.Input0.EventsEnabled = true;
                this.DataModel.Input1.EventsEnabled = true;
            }

            this.DataModel.Save();
        }

        /// <summary>
        /// Cells outside the grid, the corner, and text that does not parse as a float are skipped
        /// one by one. A pasted block that runs past the table edge is cut off instead of failing.
        /// </summary>
        private void PasteValueIntoCell(int row, int col, string text)
        {
            if (row < 0 || row >= this.tableGridSurface.RowCount || col < 0 || col >= this.tableGridSurface.ColumnCount)
            {
                return;
            }

            // the corner cell is never settable on the model
            if (row == 0 && col == 0)
            {
                return;
            }

            float value;
            if (!float.TryParse(text, out value))
            {
                return;
            }

            try
            {
                this.SetTableValue(row, col, value);
            }
            catch (Exception ex)
            {
                BasicControl.Logger.LogInfo("{0}:{1}: Problem setting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                    nameof(Table2dControl), nameof(PasteValueIntoCell), row, col, Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Copies the selection, without the corner, in row-then-column order. Cells are joined by
        /// tabs within a row and by a line break when the row changes. Gaps in a row are closed up,
        /// so a non-rectangular selection gives rows of different lengths. Values are the formatted
        /// display labels.
        /// </summary>
        private void CopySelectedCellsToClipboard()
        {
            Table2DCellCoord[] cells = this.tableGridSurface.SelectedCells
                .Where(cell => cell.Row > 0 || cell.Col > 0)
                .OrderBy(cell => cell.Row)
                .ThenBy(cell => cell.Col)
                .ToArray();

            if (cells.Length == 0)
            {
                return;
            }

            StringBuilder sb = new StringBuilder();
            int currentRow = cells[0].Row;

            foreach (Table2DCellCoord cell in cells)
            {
                if (sb.Length > 0)
                {
                    // Separators are added before each value after the first text, so the output
                    // has no trailing tab or line break.
                    sb.Append(cell.Row != currentRow ? Environment.NewLine : "\t");
                }
                currentRow = cell.Row;

                try
                {
                    sb.Append(this.GetDataGridViewCellValue(cell.Row, cell.Col));
                }
                catch (Exception ex)
                {
                    BasicControl.Logger.LogInfo("{0}:{1}: Problem getting cell value [RowIndex = {2}][ColumnIndex = {3}]. Exception: {4}{5}",
                        nameof(Table2dControl), nameof(CopySelectedCellsToClipboard), cell.Row, cell.Col,
                        Environment.NewLine, ex.ToString());
                }
            }

            // Clipboard errors, for example when another process holds the clipboard, are logged
            // instead of being passed to the key handler.
            try
            {
                Clipboard.SetText(sb.ToString());
            }
            catch (Exception ex)
            {
                BasicControl.Logger.LogInfo("{0}:{1}: Problem setting clipboard text. Exception: {2}{3}",
                    nameof(Table2dControl), nameof(CopySelectedCellsToClipboard), Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// In 3D the display cursor always tracks the fractional live position, and the selection
        /// cursor jumps to the integer cell only while following. In the grid view only the current
        /// cell moves, using the integer position shifted by one for the headers.
        /// </summary>
        private void UI_UpdateFollow()
        {
            if (this.DataModel == null)
            {
                return;
            }

            if (this.View3D)
            {
                this.Graph3D.Set_Cursor(this.DataModel.CurrPositionX, this.DataModel.CurrPositionY);
                if (this.Follow)
                {
                    this.Graph3D.Set_Current_Cursor(this.DataModel.CurrPositionXInt, this.DataModel.CurrPositionYInt);
                }
                this.Graph3D.Invalidate();
            }
            else
            {
                if (this.Follow)
                {
                    Table2DCellCoord currentCell = this.tableGridSurface.CurrentCell;
                    Table2DCellCoord currentPosition = new Table2DCellCoord(this.DataModel.CurrPositionYInt + 1, this.DataModel.CurrPositionXInt + 1);
                    if (!currentCell.Equals(currentPosition))
                    {
                        this.tableGridSurface.SetCurrentCell(currentPosition.Row, currentPosition.Col);
                    }
                }
            }
        }

        #endregion

        #region 3D VIEW

        /// <summary>
        /// Exactly one view is visible and enabled at a time. The view being shown is refreshed
        /// from the model and given focus, so its key handlers receive input straight away.
        /// </summary>
        private void UI_UpdateView3D()
        {
            if (this.View3D)
            {
                this.tableGridSurface.Visible = false;
                this.tableGridSurface.Enabled = false;
                this.Graph3D.Enabled = true;
                this.Graph3D.Visible = true;
                this.Graph3D_Refresh();
                this.Graph3D.Focus();
            }
            else
            {
                this.tableGridSurface.Enabled = true;
                this.tableGridSurface.Visible = true;
                this.Graph3D.Enabled = false;
                this.Graph3D.Visible = false;
                this.tableGridSurface.RefreshTable();
                this.tableGridSurface.Focus();
            }
        }

        /// <summary>
        /// Resets the mouse cursor when the pointer enters the grid or the 3D view.
        /// </summary>
        private void dataView_MouseEnter(object sender, EventArgs e)
        {
            Control control = sender as Control;
            control.Cursor = System.Windows.Forms.Cursors.Default;
        }

        private void Graph3d_MouseEnter(object sender, EventArgs e)
        {
            Control control = sender as Control;
            control.Cursor = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Drag state for the 3D view: prevGraph holds the last point turned into rotation,
        /// graphMouseDown holds the press point used for the drag threshold, and button holds the
        /// button held since MouseDown.
        /// </summary>
        private int prevGraphX = 0;
        private int prevGraphY = 0;
        private int graphMouseDownX = 0;
        private int graphMouseDownY = 0;
        private bool graphDragMoved = false;
        private MouseButtons button = MouseButtons.None;

        /// <summary>
        /// Motion counts as a drag only after the pointer has moved more than 4 pixels from the
        /// press point in either axis. Until then the view does not rotate, so a small wobble
        /// during a click still selects a vertex on release.
        /// </summary>
        private void Graph3d_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.button == MouseButtons.Left)
            {
                if (Math.Abs(e.X - this.graphMouseDownX) > 4 || Math.Abs(e.Y - this.graphMouseDownY) > 4)
                {
                    this.graphDragMoved = true;
                }
                if (!this.graphDragMoved)
                {
                    return;
                }
                // Left drag rotates around two axes at one unit per 5 pixels, using integer
                // division. Moving 7 pixels right gives 1, and the other 2 pixels are lost because
                // prevGraphX is reset to the full position.
                this.Graph3D.Rotate(-(e.Y - this.prevGraphY) / 5, 0, (e.X - this.prevGraphX) / 5);
                this.Graph3D.Invalidate();
                this.prevGraphX = e.X;
                this.prevGraphY = e.Y;
            }
            else if (this.button == MouseButtons.Right)
            {
                if (Math.Abs(e.X - this.graphMouseDownX) > 4 || Math.Abs(e.Y - this.graphMouseDownY) > 4)
                {
                    this.graphDragMoved = true;
                }
                if (!this.graphDragMoved)
                {
                    return;
                }
                // Right drag turns around one axis at one unit per 10 pixels. With 23 pixels moved
                // the view turns 2 units and prevGraphX advances by 20, keeping 3 pixels for the
                // next move.
                this.Graph3D.Rotate(0, 0, (e.X - this.prevGraphX) / 10);
                this.Graph3D.Invalidate();
                // Only the pixels turned into rotation are consumed, so a slow drag still turns.
                this.prevGraphX += (e.X - this.prevGraphX) / 10 * 10;
            }
        }

        /// <summary>
        /// Records the button and press point and clears the drag flag, so every press starts a new
        /// click-or-drag decision.
        /// </summary>
        private void Graph3d_MouseDown(object sender, MouseEventArgs e)
        {
            this.button = e.Button;
            this.prevGraphX = e.X;
            this.prevGraphY = e.Y;
            this.graphMouseDownX = e.X;
            this.graphMouseDownY = e.Y;
            this.graphDragMoved = false;
        }

        /// <summary>
        /// A left press and release without dragging selects the nearest vertex, passing 28 as the
        /// search distance, and focuses the graph so arrow and edit keys go to it.
        /// </summary>
        private void Graph3d_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.button == MouseButtons.Left && !this.graphDragMoved)
            {
                // Attempt to select a point using the mouse
                this.Graph3D.SelectNearestVertex(e.Location, 28);
                this.Graph3D.Focus();
            }
            this.button = MouseButtons.None;
        }

        /// <summary>
        /// Current spinner value as an integer; the designer sets its Maximum to 8 and its starting
        /// value to 1.
        /// </summary>
        private int SmoothEditRadius
        {
            get
            {
                return Convert.ToInt32(this.smoothRadiusControl.Value);
            }
        }

        /// <summary>
        /// Any user change is saved straight away for the current table, except changes made while
        /// a stored value is being loaded.
        /// </summary>
        private void SmoothRadiusControl_ValueChanged(object sender, EventArgs e)
        {
            if (this.loadingSmoothEditRadiusPreference)
            {
                return;
            }

            this.SaveSmoothEditRadiusPreference();
        }

        /// <summary>
        /// Runs on each model rebuild, so switching tables restores each table's own radius; a
        /// table with no stored entry gets the default of 1.
        /// </summary>
        private void LoadSmoothEditRadiusPreference()
        {
            ushort? tableId = this.GetSmoothEditRadiusPreferenceTableId();
            if (!tableId.HasValue)
            {
                return;
            }

            int radius = Table2dControl.GetSmoothEditRadiusPreference(tableId.Value) ?? Table2dControl.DefaultSmoothEditRadius;
            this.SetSmoothEditRadiusWithoutSaving(radius);
        }

        /// <summary>
        /// Reads the whole stored document, updates or adds this table's entry and writes the
        /// document back, so other tables' entries are kept. If the stored text was blank,
        /// malformed or had another root, only this entry survives.
        /// </summary>
        private void SaveSmoothEditRadiusPreference()
        {
            ushort? tableId = this.GetSmoothEditRadiusPreferenceTableId();
            if (!tableId.HasValue)
            {
                return;
            }

            XElement settings = Table2dControl.LoadSmoothEditRadiusSettings();
            XElement entry = settings.Elements(Table2dControl.SmoothEditRadiusSettingsElement)
                .FirstOrDefault(element => Table2dControl.SmoothEditRadiusPreferenceMatches(element, tableId.Value));
            if (entry == null)
            {
                entry = new XElement(Table2dControl.SmoothEditRadiusSettingsElement);
                settings.Add(entry);
            }

            // Clearing attributes before writing leaves exactly TableId and Radius on the entry.
            entry.RemoveAttributes();
            entry.SetAttributeValue("TableId", tableId.Value);
            entry.SetAttributeValue("Radius", this.SmoothEditRadius);

            // Stored without indentation, as a single-line settings string; Settings.Save persists
            // it at once.
            Settings.Default.TableSmoothEditRadii = settings.ToString(SaveOptions.DisableFormatting);
            Settings.Default.Save();
        }

        /// <summary>
        /// The model id is the key for stored radii; with no model, nothing is loaded or saved.
        /// </summary>
        private ushort? GetSmoothEditRadiusPreferenceTableId()
        {
            return this.DataModel?.Id;
        }

        /// <summary>
        /// Always returns a usable root element: blank text, a parse failure or a wrong root name
        /// each give a new empty root rather than an exception.
        /// </summary>
        private static XElement LoadSmoothEditRadiusSettings()
        {
            string settingsValue = Settings.Default.TableSmoothEditRadii;
            if (string.IsNullOrWhiteSpace(settingsValue))
            {
                return new XElement(Table2dControl.SmoothEditRadiusSettingsRoot);
            }

            try
            {
                XElement settings = XElement.Parse(settingsValue);
                return settings.Name.LocalName == Table2dControl.SmoothEditRadiusSettingsRoot
                    ? settings
                    : new XElement(Table2dControl.SmoothEditRadiusSettingsRoot);
            }
            catch
            {
                return new XElement(Table2dControl.SmoothEditRadiusSettingsRoot);
            }
        }

        /// <summary>
        /// Returns null when no entry matches or when its Radius attribute is missing or not an
        /// integer, so the caller falls back to the default.
        /// </summary>
        private static int? GetSmoothEditRadiusPreference(ushort tableId)
        {
            XElement settings = Table2dControl.LoadSmoothEditRadiusSettings();
            XElement entry = settings.Elements(Table2dControl.SmoothEditRadiusSettingsElement)
                .FirstOrDefault(element => Table2dControl.SmoothEditRadiusPreferenceMatches(element, tableId));
            int radius;
            return entry != null && int.TryParse((string)entry.Attribute("Radius"), out radius) ? (int?)radius : null;
        }

        /// <summary>
        /// Entries with a missing or unparsable TableId never match.
        /// </summary>
        private static bool SmoothEditRadiusPreferenceMatches(XElement element, ushort tableId)
        {
            ushort elementTableId;
            return element != null && ushort.TryParse((string)element.Attribute("TableId"), out elementTableId) && elementTableId == tableId;
        }

        /// <summary>
        /// A stored radius outside the spinner's range is clamped first, because NumericUpDown
        /// throws for out-of-range values. The loading flag is cleared in finally, so an exception
        /// cannot leave saving blocked.
        /// </summary>
        private void SetSmoothEditRadiusWithoutSaving(int radius)
        {
            decimal value = radius;
            if (value < this.smoothRadiusControl.Minimum)
            {
                value = this.smoothRadiusControl.Minimum;
            }
            else if (value > this.smoothRadiusControl.Maximum)
            {
                value = this.smoothRadiusControl.Maximum;
            }

            this.loadingSmoothEditRadiusPreference = true;
            try
            {
                this.smoothRadiusControl.Value = value;
            }
            finally
            {
                this.loadingSmoothEditRadiusPreference = false;
            }
        }

        /// <summary>
        /// Linear falloff from 1 at the centre, reaching 0 just past the radius. With radius 2:
        /// distance 1 gives 1 - 1/3 ≈ 0.67, a diagonal at about 1.41 gives ≈ 0.53, and distance 2
        /// gives ≈ 0.33. Cells farther than the radius get 0. With radius 1 the diagonals (about
        /// 1.41) fall outside, so only the centre and four neighbours are affected.
        /// </summary>
        private float GetSmoothFalloff(int centerX, int centerY, int x, int y, int radius)
        {
            double dist = Math.Sqrt((Math.Pow(x - centerX, 2)) + (Math.Pow(y - centerY, 2)));
            if (dist <= radius)
            {
                return (float)(1.0 - (dist / (radius + 1)));
            }
            return 0.0f;
        }

        /// <summary>
        /// Scans the square around the centre, clipped to the table, and yields (x, y, weight) only
        /// for cells with a positive falloff, so the affected area is a disc. Results are produced
        /// lazily, each time the sequence is enumerated.
        /// </summary>
        private IEnumerable<Tuple<int, int, float>> GetSmoothEditCells(int centerX, int centerY, int radius)
        {
            int minX = Math.Max(0, centerX - radius);
            int maxX = Math.Min(this.DataModel.Cols - 1, centerX + radius);
            int minY = Math.Max(0, centerY - radius);
            int maxY = Math.Min(this.DataModel.Rows - 1, centerY + radius);

            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    float falloff = this.GetSmoothFalloff(centerX, centerY, x, y, radius);
                    if (falloff > 0.0f)
                    {
                        yield return new Tuple<int, int, float>(x, y, falloff);
                    }
                }
            }
        }

        /// <summary>
        /// Adds delta times the falloff to each cell in the radius, centre included at full weight.
        /// With radius 1 and delta 1 the centre rises by 1 and its four neighbours by 0.5. Each
        /// cell is written once, so reading live values here gives the same result as reading a
        /// snapshot.
        /// </summary>
        private void ApplySmoothRaiseLower(int centerX, int centerY, float delta)
        {
            if (this.DataModel == null)
            {
                return;
            }

            this.DataModel.Output.EventsEnabled = false;
            try
            {
                foreach (Tuple<int, int, float> cell in this.GetSmoothEditCells(centerX, centerY, this.SmoothEditRadius))
                {
                    int index = cell.Item2 * this.DataModel.Cols + cell.Item1;
                    this.DataModel.Output[index] = this.DataModel.Output[index] + (delta * cell.Item3);
                }
            }
            finally
            {
                this.DataModel.Output.EventsEnabled = true;
            }
        }

        /// <summary>
        /// Mean of the 3x3 window around (x, y), clipped at the table edges and including the cell
        /// itself. An interior cell averages 9 values, an edge cell 6 and a corner cell 4. The
        /// fallback to the cell's own value applies only if the window is empty.
        /// </summary>
        private float GetLocalAverage(float[] output, int x, int y)
        {
            float total = 0.0f;
            int count = 0;
            int minX = Math.Max(0, x - 1);
            int maxX = Math.Min(this.DataModel.Cols - 1, x + 1);
            int minY = Math.Max(0, y - 1);
            int maxY = Math.Min(this.DataModel.Rows - 1, y + 1);

            for (int yy = minY; yy <= maxY; ++yy)
            {
                for (int xx = minX; xx <= maxX; ++xx)
                {
                    total += output[yy * this.DataModel.Cols + xx];
                    count++;
                }
            }

            return count == 0 ? output[y * this.DataModel.Cols + x] : total / count;
        }

        /// <summary>
        /// 3D counterpart of grid smoothing. Every cell within the radius relaxes toward its local
        /// average, with strength 0.5 times its falloff. At radius 1 the centre closes half the gap
        /// and each orthogonal neighbour a quarter. Averages come from a snapshot taken before any
        /// write, so the order of the cells does not change the result.
        /// </summary>
        private void ApplySmoothEdit(int centerX, int centerY)
        {
            if (this.DataModel == null)
            {
                return;
            }

            float[] output = this.DataModel.Output.ToArray();
            this.DataModel.Output.EventsEnabled = false;
            try
            {
                foreach (Tuple<int, int, float> cell in this.GetSmoothEditCells(centerX, centerY, this.SmoothEditRadius))
                {
                    int index = cell.Item2 * this.DataModel.Cols + cell.Item1;
                    float localAverage = this.GetLocalAverage(output, cell.Item1, cell.Item2);
                    float strength = Table2dControl.SmoothRelaxStrength * cell.Item3;
                    this.DataModel.Output[index] = output[index] + ((localAverage - output[index]) * strength);
                }
            }
            finally
            {
                this.DataModel.Output.EventsEnabled = true;
            }

            this.Graph3D_Refresh();
        }

        /// <summary>
        /// Smooths around the 3D selection cursor instead of a grid selection.
        /// </summary>
        private void ApplySmoothEditAtCursor()
        {
            this.ApplySmoothEdit(this.Graph3D.SelCursorX, this.Graph3D.SelCursorY);
        }

        /// <summary>
        /// Arrows move the 3D selection cursor, clamped to the table; Up increases y. Ctrl with an
        /// arrow rotates the view by 5 instead. Q and W raise or lower with falloff, A and S change
        /// only the cursor cell by a tenth step, F toggles follow, and E smooths. Saving happens on
        /// key release in Graph3d_KeyUp.
        /// </summary>
        private void Graph3d_KeyDown(object sender, KeyEventArgs e)
        {
            int x = this.Graph3D.SelCursorX;
            int y = this.Graph3D.SelCursorY;

            switch (e.KeyCode)
            {
                case Keys.Up:
                    if (e.Modifiers == Keys.Control)
                    {
                        this.Graph3D.Rotate(5.0f, 0, 0);
                    }
                    else
                    {
                        y = y == DataModel.Rows - 1 ? y : y + 1;
                    }
                    e.Handled = true;
                    break;
                case Keys.Down:
                    if (e.Modifiers == Keys.Control)
                    {
                        this.Graph3D.Rotate(-5.0f, 0, 0);
                    }
                    else
                    {
                        y = y == 0 ? 0 : y - 1;
                    }
                    e.Handled = true;
                    break;
                case Keys.Left:
                    if (e.Modifiers == Keys.Control)
                    {
                        this.Graph3D.Rotate(0, 0, -5.0f);
                    }
                    else
                    {
                        x = x == 0 ? 0 : x - 1;
                    }
                    e.Handled = true;
                    break;
                case Keys.Right:
                    if (e.Modifiers == Keys.Control)
                    {
                        this.Graph3D.Rotate(0, 0, 5.0f);
                    }
                    else
                    {
                        x = x == this.DataModel.Cols - 1 ? x : x + 1;
                    }
                    e.Handled = true;
                    break;
                case Keys.Q:
                    this.ApplySmoothRaiseLower(x, y, -this.DataModel.IncrementValue);
                    e.Handled = true;
                    break;
                case Keys.W:
                    this.ApplySmoothRaiseLower(x, y, this.DataModel.IncrementValue);
                    e.Handled = true;
                    break;
                // A and S write with Output events on, so each press notifies the grid, unlike the
                // batched Q, W and E edits.
                case Keys.A:
                    this.DataModel.Output[(y * this.DataModel.Cols) + x] -= (this.DataModel.IncrementValue / 10.0f);
                    e.Handled = true;
                    break;
                case Keys.S:
                    this.DataModel.Output[(y * this.DataModel.Cols) + x] += (this.DataModel.IncrementValue / 10.0f);
                    e.Handled = true;
                    break;
                case Keys.F:
                    this.Follow = !(this.Follow);
                    e.Handled = true;
                    break;
                case Keys.E:
                    this.ApplySmoothEditAtCursor();
                    e.Handled = true;
                    break;
                case Keys.R:
                    // intentionally empty. do not remove. its our form escape character
                    e.Handled = true;
                    break;
            }
            // The cursor is pushed back to the view on every key, handled or not; for unhandled
            // keys x and y are unchanged.
            this.Graph3D.Set_Current_Cursor(x, y);
            //if the button was pressed repaint graph
            if (e.Handled)
            {
                this.Graph3D_Refresh();
            }
        }

        /// <summary>
        /// Saves after Q, W, A, S or E is released and refreshes the view; any exception during
        /// save or refresh is logged instead of being passed to the caller.
        /// </summary>
        private void Graph3d_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                switch (e.KeyCode)
                {
                    case Keys.Q:
                    case Keys.W:
                    case Keys.A:
                    case Keys.S:
                    case Keys.E:
                        //save table
                        this.DataModel.Save();
                        e.Handled = true;
                        break;
                }
                if (e.Handled)
                {
                    this.Graph3D_Refresh();
                }
            }
            catch (Exception ex)
            {
                BasicControl.Logger.LogError("Table2dControl:Graph3d_KeyDown: Exception:" + ex.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Fires when the user ticks the 3D box directly; the View3D setter changes the same
        /// checkbox from code.
        /// </summary>
        private void Active3DViewCB_CheckStateChanged(object sender, EventArgs e)
        {
            this.UI_UpdateView3D();
            this.InvokeSafe(this.View3DChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires when the user ticks Follow directly; it reapplies positioning and notifies
        /// listeners.
        /// </summary>
        private void followCB_CheckedChanged(object sender, EventArgs e)
        {
            this.UI_UpdateFollow();
            this.InvokeSafe(this.FollowChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Smooths in whichever view is visible: around the 3D cursor, or over the selected grid
        /// cells. Focus goes back to that view so its keys keep working after the button click. The
        /// model is saved once afterwards.
        /// </summary>
        private void SmoothButton_Click(object sender, EventArgs e)
        {
            if (this.View3D)
            {
                this.ApplySmoothEditAtCursor();
                this.Graph3D.Focus();
            }
            else
            {
                this.ApplySmoothEditToSelectedDataGridCells();
                this.tableGridSurface.Invalidate();
                this.tableGridSurface.Focus();
            }

            this.DataModel?.Save();
        }

        /// <summary>
        /// Loads a calibration file, asks the review service which values differ from the current
        /// device model, and shows them in a modal review form. The selected candidates are applied
        /// to the device model only when the user confirms with OK, and then this table is saved.
        /// If the import or the current model is null, nothing happens. Any exception is logged and
        /// the import is dropped.
        /// </summary>
        private void CM_ImportFromCalibration(object sender, EventArgs e)
        {
            using (
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = @"Calibration files (*.mecal)|*.mecal|All files (*.*)|*.*",
                    FilterIndex = 0,
                    RestoreDirectory = true
                }
            )
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        DeviceDataModel importDataModel =
                            this.ApplicationModel.DEFFileManager.LoadCalibrationDataModel(new FileSource(openFileDialog.FileName)).DeviceDataModel;
                        if (importDataModel != null)
                        {
                            if (this.DataModel != null)
                            {
                                CalibrationImportReviewService importService = new CalibrationImportReviewService();
                                CalibrationImportAnalysis analysis = importService.Analyse(this.ApplicationModel.DeviceDataModel, importDataModel,
                                    this.DataModel);

                                using (
                                    CalibrationImportReviewForm reviewForm = new CalibrationImportReviewForm(analysis,
                                        this.ApplicationModel.DeviceDataModel, importDataModel, Path.GetFileName(openFileDialog.FileName))
                                )
                                {
                                    if (reviewForm.ShowDialog(this) == DialogResult.OK)
                                    {
                                        importService.ApplySelected(this.ApplicationModel.DeviceDataModel, importDataModel, analysis.Candidates);
                                        this.DataModel.Save();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        BasicControl.Logger.LogError("{0}:{1}: Problem importing. Exception: {2}{3}", nameof(Table2dControl),
                            nameof(this.CM_ImportFromCalibration), Environment.NewLine, exception.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Both trim items share this handler and are told apart by their Tag. Two separate lists
        /// of tables of the same type are passed to the wizard, which is opened without blocking.
        /// </summary>
        private void CM_ApplyTrimsClick(object sender, EventArgs e)
        {
            Operations operation = (Operations)((MenuItem)sender).Tag;
            if (operation == Operations.Table_ApplyTrim_Mult || operation == Operations.Table_ApplyTrim_Add)
            {
                List<TableModel> tableModels = this.ApplicationModel.DeviceDataModel.GetTablesOfType(this.DataModel.Type);
                List<TableModel> tableModels2 = this.ApplicationModel.DeviceDataModel.GetTablesOfType(this.DataModel.Type);

                TableTrimWizard trimWizard = new TableTrimWizard(this.ApplicationModel, operation, this.DataModel,
                    tableModels, tableModels2);
                trimWizard.Show();
            }
        }

        private void CM_SaveAsPreset(object sender, EventArgs e)
        {
            this.InvokeSafe(this.SaveAsPreset, this, EventArgs.Empty);
        }

        private void CM_ImportFromBuiltInLibrary(object sender, EventArgs e)
        {
            this.InvokeSafe(this.ImportFromLibrary, this, EventArgs.Empty);
        }

        /// <summary>
        /// Full rebuild for the current model. New providers are created and shared with Graph3D
        /// and the grid surface. The stored radius is loaded, menus rebuilt, the label set, the
        /// cursor placed on the first output cell, follow and view state applied, and colours
        /// recomputed on a background task. It returns at once if the control is being disposed,
        /// since it can run after disposal has begun.
        /// </summary>
        private void UI_RefreshTableModelData()
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            if (this.DataModel != null)
            {
                // Assigning through the properties disposes the previous providers and moves the
                // MeasurementUnit subscriptions to the new ones.
                this.Input0MeasurementUnitDataProvider = new DataLinkInputDataProvider(this.DataModel.Input0DataLink);
                this.Input1MeasurementUnitDataProvider = new DataLinkInputDataProvider(this.DataModel.Input1DataLink);
                this.OutputMeasurementUnitDataProvider = new DataLinkOutputDataProvider(this.DataModel.OutputDataLink);
                (this.OutputMeasurementUnitDataProvider as DataProvider).Format = TableValueFormatHelper.OutputFormat(this.DataModel);

                // Providers are handed to the 3D view before its Table, and to the grid surface
                // before its TableModel, so each view has its formatters when it receives the
                // table.
                this.Graph3D.Input0MeasurementUnitDataProvider = this.Input0MeasurementUnitDataProvider;
                this.Graph3D.Input1MeasurementUnitDataProvider = this.Input1MeasurementUnitDataProvider;
                this.Graph3D.OutputMeasurementUnitDataProvider = this.OutputMeasurementUnitDataProvider;

                this.Graph3D.Table = this.DataModel;

                this.tableGridSurface.Input0MeasurementUnitDataProvider = this.Input0MeasurementUnitDataProvider;
                this.tableGridSurface.Input1MeasurementUnitDataProvider = this.Input1MeasurementUnitDataProvider;
                this.tableGridSurface.OutputMeasurementUnitDataProvider = this.OutputMeasurementUnitDataProvider;
                this.tableGridSurface.TableModel = this.DataModel;
                // Loading goes through SetSmoothEditRadiusWithoutSaving, so the stored value is
                // not written back immediately.
                this.LoadSmoothEditRadiusPreference();
            }
            // Menus are rebuilt even without a model, so a detached control is left with an empty
            // context menu.
            this.InitializeContextMenu();
            this.label.Text = this.GetTableName();
            if (this.DataModel != null)
            {
                // (1, 1) is the first output cell, just past both headers; follow positioning may
                // move it again straight after.
                this.tableGridSurface.SetCurrentCell(1, 1);
                this.UI_DataModelCurrentPositionChanged(new Tuple<float, float>(this.DataModel.CurrPositionX + 1, this.DataModel.CurrPositionY + 1));
                this.UI_UpdateFollow();
                this.UI_UpdateView3D();
            }
            this.tableGridSurface.RefreshTable();
            // Colours are recomputed off the UI thread; the cache writes raise change events,
            // which queue grid invalidation through TaskDispatcher.
            Task.Run(new Action(() => this.RefreshTableColors()));
        }

        /// <summary>
        /// Lighter refresh used after unit or decimals changes: the output format is reapplied to
        /// the existing provider and both views and the label are redrawn, without rebuilding
        /// providers or menus.
        /// </summary>
        private void UI_Refresh()
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            // The format depends on the model and the decimals preference, so it is read again on
            // each refresh.
            if (this.DataModel != null && this.OutputMeasurementUnitDataProvider != null)
            {
                (this.OutputMeasurementUnitDataProvider as DataProvider).Format = TableValueFormatHelper.OutputFormat(this.DataModel);
            }

            this.label.Text = this.GetTableName();
            this.tableGridSurface.RefreshTable();
            this.Graph3D_Refresh();
            this.Refresh();
        }

        /// <summary>
        /// Drains the colour change set filled by TableColorsCache_ArrayValuesChanged. It
        /// invalidates each (column, row) cell and clears the set while holding the same lock the
        /// producer uses. A run scheduled after the set was already drained finds it empty and does
        /// nothing.
        /// </summary>
        private void UI_TableColorsCacheArrayValuesChanged(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            if (data != null)
            {
                if (data is HashSet<Tuple<int, int>> cachedColorChanges)
                {
                    lock (cachedColorChanges)
                    {
                        // Invalidate the cells.
                        foreach (Tuple<int, int> cachedColorChange in cachedColorChanges)
                        {
                            this.tableGridSurface.InvalidateCell(cachedColorChange.Item1, cachedColorChange.Item2);
                        }
                        cachedColorChanges.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Drains the output change set in the same way. The 3D view is rebuilt only while it is
        /// visible, since the grid is refreshed through invalidation alone.
        /// </summary>
        private void UI_OutputArrayValuesChanged(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }
            if (data != null)
            {
                if (data is HashSet<Tuple<int, int>> outputChanges)
                {
                    lock (outputChanges)
                    {
                        // Invalidate the cells.
                        foreach (Tuple<int, int> outputChange in outputChanges)
                        {
                            this.tableGridSurface.InvalidateCell(outputChange.Item1, outputChange.Item2);
                        }
                        outputChanges.Clear();
                    }

                    // The 3D surface is rebuilt once per batch rather than once per cell.
                    if (this.View3D)
                    {
                        this.Graph3D_Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Drains the Input0 header changes; the 3D view is also rebuilt because axis values set
        /// the surface's spacing along that axis.
        /// </summary>
        private void UI_Input0ArrayValuesChanged(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }

            if (data != null)
            {
                if (data is HashSet<Tuple<int, int>> input0Changes)
                {
                    lock (input0Changes)
                    {
                        // Invalidate the cells.
                        foreach (Tuple<int, int> input0Change in input0Changes)
                        {
                            this.tableGridSurface.InvalidateCell(input0Change.Item1, input0Change.Item2);
                        }
                        input0Changes.Clear();
                    }

                    if (this.View3D)
                    {
                        this.Graph3D_Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Drains the Input1 header changes, as UI_Input0ArrayValuesChanged does for the other
        /// axis.
        /// </summary>
        private void UI_Input1ArrayValuesChanged(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }
            if (data != null)
            {
                if (data is HashSet<Tuple<int, int>> input1Changes)
                {
                    lock (input1Changes)
                    {
                        // Invalidate the cells.
                        foreach (Tuple<int, int> input1Change in input1Changes)
                        {
                            this.tableGridSurface.InvalidateCell(input1Change.Item1, input1Change.Item2);
                        }
                        input1Changes.Clear();
                    }

                    if (this.View3D)
                    {
                        this.Graph3D_Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Receives fractional positions already shifted by one for the headers and moves the
        /// grid's crosshair to them.
        /// </summary>
        private void UI_DataModelCurrentPositionChanged(object data)
        {
            if (this.Disposing || this.IsDisposed)
            {
                return;
            }
            if (data != null)
            {
                if (data is Tuple<float, float> cell)
                {
                    this.tableGridSurface.SetCurrentXY(cell.Item1, cell.Item2);
                }
            }
        }

        #region INotify Event Handlers

        /// <summary>
        /// Maps autotune feedback to a crosshair colour and redraws the lines. A value not listed
        /// keeps the previous colour.
        /// </summary>
        public void UI_AutotuneFeedbackUpdate(CrosshairFeedback feedback)
        {
            // set the line color to reflect whether it need adjustment or not.
            switch (feedback)
            {
                case CrosshairFeedback.Normal:
                    this.tableGridSurface.LineColor = Theme.TWODTableCrosshair;
                    break;
                case CrosshairFeedback.OffCenter:
                    this.tableGridSurface.LineColor = Theme.TWODtableAutotuneCursorOffCenterBackColor;
                    break;
                case CrosshairFeedback.Correct:
                    this.tableGridSurface.LineColor = Theme.TWODtableAutotuneCellCorrectBackColor;
                    break;
                case CrosshairFeedback.TooLean:
                    this.tableGridSurface.LineColor = Theme.TWODtableAutotuneCellTooLeanBackColor;
                    break;
                case CrosshairFeedback.TooRich:
                    this.tableGridSurface.LineColor = Theme.TWODtableAutotuneCellTooRichBackColor;
                    break;
            }
            this.tableGridSurface.RefreshLines();
        }

        /// <summary>
        /// Entry point for the autotune logic; the colour change is queued through TaskDispatcher
        /// instead of touching controls directly.
        /// </summary>
        public void AutotuneFeedbackUpdate(CrosshairFeedback feedback)
        {
            TaskDispatcher.ScheduleAction<CrosshairFeedback>(UI_AutotuneFeedbackUpdate, feedback);
        }

        /// <summary>
        /// x and y are zero-based output coordinates with no header offset. The write raises the
        /// Output change event and the table is saved after every single value.
        /// </summary>
        public void AutotuneValueUpdate(int x, int y, float value)
        {
            // get translation for table
            // Table scalar Indexing scheme
            // 0,1,2,3,4
            // 5,6,7,8,9
            // 10,11,12,13,14
            this.DataModel.Output[(y * this.DataModel.Cols) + x] = value;
            this.DataModel.Save();
        }

        #endregion

        #region IAutotuneView

        /// <summary>
        /// Focuses whichever view is visible, so keyboard edits go to that view.
        /// </summary>
        public override bool FocusControl()
        {
            if (!this.View3D)
            {
                return this.tableGridSurface.Focus();
            }
            else
            {
                return this.Graph3D.Focus();
            }
        }

        /// <summary>
        /// The form is created and shown inside InvokeIfRequired, owned by this control, and
        /// returned to the caller.
        /// </summary>
        public IPresetsView ShowPresetsView()
        {
            IPresetsView res = null;
            this.InvokeIfRequired(() =>
            {
                PresetsForm form = new PresetsForm();
                form.Show(this);
                res = form;
            });
            return res;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Releases designer components, then lets the base class finish. Model and settings
        /// subscriptions are removed separately in the Disposed handler.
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
        /// Container for designer-created components; disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label;
        private Table2DGridSurface tableGridSurface;
        /// <summary>
        /// A hidden grid (Visible is false) that owns the cell painting, formatting and value
        /// handlers above. The shown table is tableGridSurface.
        /// </summary>
        private GhostTrailDataGridView dataGridView;
        private System.Windows.Forms.CheckBox followCheckBox;
        private Graph3D Graph3D;
        private System.Windows.Forms.CheckBox view3DCheckBox;
        private System.Windows.Forms.Button smoothButton;
        private NumericUpDown smoothRadiusControl;

        /// <summary>
        /// tableGridSurface, Graph3D and the hidden dataGridView all fill the same area below the
        /// label; which one the user sees depends on Visible. The header controls are anchored
        /// top-right so they stay in place when the widget is resized.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.label = new System.Windows.Forms.Label();
            this.tableGridSurface = new Table2DGridSurface();
            this.dataGridView = new GhostTrailDataGridView();
            this.followCheckBox = new System.Windows.Forms.CheckBox();
            this.Graph3D = new FENLAVIK.UI.Component.Widgets.Table.Graph3D();
            this.view3DCheckBox = new System.Windows.Forms.CheckBox();
            this.smoothButton = new System.Windows.Forms.Button();
            this.smoothRadiusControl = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.markError)).BeginInit();
            this.mainContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothRadiusControl)).BeginInit();
            this.SuspendLayout();
            // 
            // mainContainer
            // 
            this.mainContainer.Controls.Add(this.smoothRadiusControl);
            this.mainContainer.Controls.Add(this.smoothButton);
            this.mainContainer.Controls.Add(this.view3DCheckBox);
            this.mainContainer.Controls.Add(this.followCheckBox);
            this.mainContainer.Controls.Add(this.Graph3D);
            this.mainContainer.Controls.Add(this.tableGridSurface);
            this.mainContainer.Controls.Add(this.dataGridView);
            this.mainContainer.Controls.Add(this.label);
            this.mainContainer.Size = new System.Drawing.Size(469, 277);
            this.mainContainer.Controls.SetChildIndex(this.label, 0);
            this.mainContainer.Controls.SetChildIndex(this.dataGridView, 0);
            this.mainContainer.Controls.SetChildIndex(this.tableGridSurface, 0);
            this.mainContainer.Controls.SetChildIndex(this.Graph3D, 0);
            this.mainContainer.Controls.SetChildIndex(this.followCheckBox, 0);
            this.mainContainer.Controls.SetChildIndex(this.view3DCheckBox, 0);
            this.mainContainer.Controls.SetChildIndex(this.smoothButton, 0);
            this.mainContainer.Controls.SetChildIndex(this.smoothRadiusControl, 0);
            this.mainContainer.Controls.SetChildIndex(this.widgetMenu, 0);
            // 
            // widgetMenu
            // 
            this.widgetMenu.Location = new System.Drawing.Point(363, 0);
            //
            // bottomEdge
            // 
            this.bottomEdge.Location = new System.Drawing.Point(4, 281);
            this.bottomEdge.Size = new System.Drawing.Size(469, 4);
            // 
            // leftEdge
            // 
            this.leftEdge.Size = new System.Drawing.Size(4, 285);
            // 
            // rightEdge
            // 
            this.rightEdge.Location = new System.Drawing.Point(473, 0);
            this.rightEdge.Size = new System.Drawing.Size(4, 285);
            // 
            // topEdge
            // 
            this.topEdge.Size = new System.Drawing.Size(469, 4);
            // 
            // label
            // 
            this.label.Dock = System.Windows.Forms.DockStyle.Top;
            this.label.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
                ((byte)(0)));
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(469, 24);
            this.label.TabIndex = 4;
            this.label.Text = "label";
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tableGridSurface
            // 
            this.tableGridSurface.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableGridSurface.GhostTrailActive = false;
            this.tableGridSurface.GhostTrailMaxPointsCount = 2;
            this.tableGridSurface.HorizontalLineActive = true;
            this.tableGridSurface.Input0MeasurementUnitDataProvider = null;
            this.tableGridSurface.Input1MeasurementUnitDataProvider = null;
            this.tableGridSurface.Location = new System.Drawing.Point(0, 24);
            this.tableGridSurface.Margin = new System.Windows.Forms.Padding(0);
            this.tableGridSurface.Name = "tableGridSurface";
            this.tableGridSurface.OutputMeasurementUnitDataProvider = null;
            this.tableGridSurface.Size = new System.Drawing.Size(469, 253);
            this.tableGridSurface.TabIndex = 13;
            this.tableGridSurface.TableModel = null;
            this.tableGridSurface.VerticalLineActive = true;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView.ColumnHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Format = "0.##";
            dataGridViewCellStyle2.NullValue = null;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.ActiveCaptionText;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridView.GhostTrailActive = false;
            this.dataGridView.GhostTrailColor = System.Drawing.Color.Yellow;
            this.dataGridView.GhostTrailMaxPointsCount = 0;
            this.dataGridView.HorizontalLineActive = true;
            this.dataGridView.Location = new System.Drawing.Point(0, 24);
            this.dataGridView.Margin = new System.Windows.Forms.Padding(0);
            this.dataGridView.Name = "dataGridView";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView.ShowEditingIcon = false;
            this.dataGridView.Size = new System.Drawing.Size(469, 253);
            this.dataGridView.StandardTab = true;
            this.dataGridView.TabIndex = 1;
            this.dataGridView.VerticalLineActive = true;
            this.dataGridView.Visible = false;
            this.dataGridView.MouseEnter += new System.EventHandler(this.dataView_MouseEnter);
            // 
            // followCheckBox
            //
            this.followCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                                                      | System.Windows.Forms.AnchorStyles.Right)));
            this.followCheckBox.AutoSize = true;
            this.followCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.followCheckBox.ForeColor = System.Drawing.Color.White;
            this.followCheckBox.Location = new System.Drawing.Point(262, 3);
            this.followCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.followCheckBox.Name = "followCheckBox";
            this.followCheckBox.Size = new System.Drawing.Size(77, 17);
            this.followCheckBox.TabIndex = 8;
            this.followCheckBox.Text = "Follow ( F )";
            this.followCheckBox.UseVisualStyleBackColor = false;
            this.followCheckBox.CheckedChanged += new System.EventHandler(this.followCB_CheckedChanged);
            // 
            // Graph3D
            // 
            this.Graph3D.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Graph3D.Input0MeasurementUnitDataProvider = null;
            this.Graph3D.Input1MeasurementUnitDataProvider = null;
            this.Graph3D.Location = new System.Drawing.Point(0, 24);
            this.Graph3D.Name = "Graph3D";
            this.Graph3D.Size = new System.Drawing.Size(469, 253);
            this.Graph3D.TabIndex = 9;
            this.Graph3D.Table = null;
            this.Graph3D.Text = "s";
            this.Graph3D.Wireframe = false;
            this.Graph3D.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Graph3d_KeyDown);
            this.Graph3D.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Graph3d_KeyUp);
            this.Graph3D.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Graph3d_MouseDown);
            this.Graph3D.MouseEnter += new System.EventHandler(this.Graph3d_MouseEnter);
            this.Graph3D.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Graph3d_MouseMove);
            this.Graph3D.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Graph3d_MouseUp);
            // 
            // view3DCheckBox
            //
            this.view3DCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                                                       | System.Windows.Forms.AnchorStyles.Right)));
            this.view3DCheckBox.AutoSize = true;
            this.view3DCheckBox.BackColor = System.Drawing.Color.Transparent;
            this.view3DCheckBox.ForeColor = System.Drawing.Color.White;
            this.view3DCheckBox.Location = new System.Drawing.Point(214, 3);
            this.view3DCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.view3DCheckBox.Name = "view3DCheckBox";
            this.view3DCheckBox.Size = new System.Drawing.Size(40, 17);
            this.view3DCheckBox.TabIndex = 10;
            this.view3DCheckBox.Text = "3D";
            this.view3DCheckBox.UseVisualStyleBackColor = false;
            this.view3DCheckBox.CheckStateChanged += new System.EventHandler(this.Active3DViewCB_CheckStateChanged);
            // 
            // smoothButton
            //
            this.smoothButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                                                      | System.Windows.Forms.AnchorStyles.Right)));
            this.smoothButton.BackColor = System.Drawing.Color.Transparent;
            this.smoothButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.smoothButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.25F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.smoothButton.ForeColor = System.Drawing.Color.White;
            this.smoothButton.Location = new System.Drawing.Point(130, 1);
            this.smoothButton.Margin = new System.Windows.Forms.Padding(0);
            this.smoothButton.Name = "smoothButton";
            this.smoothButton.Size = new System.Drawing.Size(76, 22);
            this.smoothButton.TabIndex = 11;
            this.smoothButton.Text = "Smooth ( E )";
            this.smoothButton.UseVisualStyleBackColor = false;
            this.smoothButton.Click += new System.EventHandler(this.SmoothButton_Click);
            // 
            // smoothRadiusControl
            //
            this.smoothRadiusControl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                                                          | System.Windows.Forms.AnchorStyles.Right)));
            this.smoothRadiusControl.BackColor = System.Drawing.SystemColors.ControlDark;
            this.smoothRadiusControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.smoothRadiusControl.ForeColor = System.Drawing.Color.White;
            this.smoothRadiusControl.Location = new System.Drawing.Point(92, 2);
            this.smoothRadiusControl.Margin = new System.Windows.Forms.Padding(0);
            this.smoothRadiusControl.Maximum = new decimal(new int[] {8, 0, 0, 0});
            this.smoothRadiusControl.Name = "smoothRadiusControl";
            this.smoothRadiusControl.Size = new System.Drawing.Size(34, 20);
            this.smoothRadiusControl.TabIndex = 12;
            this.smoothRadiusControl.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.smoothRadiusControl.Value = new decimal(new int[] {1, 0, 0, 0});
            // 
            // Table2dControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Table2dControl";
            this.Size = new System.Drawing.Size(477, 285);

            ((System.ComponentModel.ISupportInitialize)(this.markError)).EndInit();
            this.mainContainer.ResumeLayout(false);
            this.mainContainer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smoothRadiusControl)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region ITableView Members

        /// <summary>
        /// These explicit IBasicControl members forward to the control's own events and properties,
        /// so callers using the interface see the same values.
        /// </summary>
        event EventHandler IBasicControl.Enter
        {
            add { this.Enter += value; }
            remove { this.Enter -= value; }
        }

        event EventHandler IBasicControl.Leave
        {
            add { this.Leave += value; }
            remove { this.Leave -= value; }
        }

        Size IBasicControl.Size
        {
            get { return this.Size; }
            set { this.Size = value; }
        }

        event EventHandler IBasicControl.SizeChanged
        {
            add { this.SizeChanged += value; }
            remove { this.SizeChanged -= value; }
        }

        Point IBasicControl.Location
        {
            get { return this.Location; }
            set { this.Location = value; }
        }

        event EventHandler IBasicControl.LocationChanged
        {
            add { this.LocationChanged += value; }
            remove { this.LocationChanged -= value; }
        }

        #endregion
    }
}
