/*
 * Shows and edits one driver's settings inside a resizable widget: a property grid bound to an
 * adapter built from the application and driver models, a description pane for the selected grid
 * item, and a row-per-control settings table filled by callers. A caller normally calls
 * SetDriverModel to bind the models, creates rows through the Create*Param methods, passes them to
 * AddParams, and calls ClearParams to tear everything down. Value edits and adapter refresh
 * requests post a rebuild of the adapter, which replaces the grid's selected object and reapplies
 * the lock state. Resizes, row visibility changes and selection changes recompute the table width,
 * the description height and whether the narrow-view warning shows. Public entry points wrap their
 * work in InvokeIfRequired.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Component.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Component.Widgets.Driver.PropertyGrid;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Forms.Tools.CustomCan;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.UI.Views.Widgets.Driver;
using System.Collections.Generic;
using FENLAVIK.Models.Data.Driver;

namespace FENLAVIK.UI.Component.Widgets.Driver
{
    public class DriverControl : BasicControl, IDriverControl, IBasicControl
    {
        /// <summary>
        /// Lower bound, in text lines, on the description text area height used by
        /// AdjustDescriptionLayout.
        /// </summary>
        private const int MinimumDescriptionTextLines = 3;
        /// <summary>
        /// Lower bound, in grid rows, on the space reserved for the property grid before the
        /// description pane may grow.
        /// </summary>
        private const int MinimumPropertyGridRows = 4;

        private DriverPropertyGridAdapter propertyGridAdapter;
        private System.Windows.Forms.PropertyGrid driverPropertyGrid;
        private Panel descriptionPanel;
        private Label descriptionTitleLabel;
        private RichTextBox descriptionTextBox;
        private Panel customCanPanel;
        private IApplicationModel currentApplicationModel;
        private DriverModel currentDriverModel;
        /// <summary>
        /// Remembered so that RebuildPropertyGridAdapter can reapply the lock state to a freshly
        /// bound grid.
        /// </summary>
        private bool locked;

        public event EventHandler ImportFromCalibrationClick;

        public IExtendedMessageBoxDialog MessageBoxDialog { get; set; }

        public DriverControl()
        {
            // Theme settings below override values set in InitializeComponent, such as
            // gridScrollPanel's AutoScroll and warningLabel's font, border, text and docking.
            InitializeComponent();
            PixelLayoutScaling.Apply(this, "DriverControl", true);
            ShouldGrabFocus = true;

            MessageBoxDialog = new ControlMessageBoxDialog(this);
            label.BackColor = Theme.SurfaceHeader;
            label.ForeColor = Theme.TextPrimary;
            label.Font = Theme.UiBoldFont(10.5F);
            label.Padding = new Padding(Theme.ControlPadding, 0, 0, 0);
            gridScrollPanel.BackColor = Theme.Surface;
            gridScrollPanel.AutoScroll = false;
            settingsGrid.BackColor = Theme.Surface;
            // The settings table stays hidden until AddParams adds at least one row.
            settingsGrid.Dock = DockStyle.Bottom;
            settingsGrid.Visible = false;
            warningLabel.BackColor = Theme.StatusInactive;
            warningLabel.ForeColor = Theme.TextSecondary;
            warningLabel.BorderStyle = BorderStyle.None;
            warningLabel.Font = Theme.UiBoldFont(8.25F);
            warningLabel.Dock = DockStyle.Bottom;
            warningLabel.Height = 22;
            warningLabel.Text = "Narrow view: widen this widget to show full setting names.";
            // Bringing the warning to the front makes it dock last among the bottom-docked
            // siblings in mainContainer.
            warningLabel.BringToFront();
            // Each build step adds its panel to gridScrollPanel, so BuildPropertyGrid must run
            // first: the later steps reorder against driverPropertyGrid.
            BuildPropertyGrid();
            BuildDescriptionPanel();
            BuildCustomCanPanel();
            AdjustSettingsGridLayout();

            // The context menu and the widget menu share one handler, so both raise the same
            // ImportFromCalibrationClick event.
            ContextMenu = new ContextMenu();
            ContextMenu.MenuItems.Add(new MenuItem(Strings.ImportFromCalibration, OnImportFromCalibrationClick));
            WidgetMenu.AddMenuItem(new MenuItem(Strings.ImportFromCalibration, OnImportFromCalibrationClick));
        }

        /// <summary>
        /// Creates the themed property grid that fills gridScrollPanel and hooks its value-change
        /// and selection events for rebuilds and description updates.
        /// </summary>
        private void BuildPropertyGrid()
        {
            driverPropertyGrid = new System.Windows.Forms.PropertyGrid();
            driverPropertyGrid.BackColor = Theme.Surface;
            driverPropertyGrid.CategoryForeColor = Theme.AccentTelemetry;
            driverPropertyGrid.CommandsActiveLinkColor = Theme.AccentTelemetry;
            driverPropertyGrid.CommandsBackColor = Theme.SurfaceHeader;
            driverPropertyGrid.CommandsDisabledLinkColor = Theme.TextMuted;
            driverPropertyGrid.CommandsForeColor = Theme.TextSecondary;
            driverPropertyGrid.CommandsLinkColor = Theme.AccentTelemetry;
            typeof(System.Windows.Forms.PropertyGrid).GetProperty("DisabledItemForeColor")?.SetValue(driverPropertyGrid, Theme.TextMuted); // absent from Mono's PropertyGrid
            driverPropertyGrid.Dock = DockStyle.Fill;
            driverPropertyGrid.HelpBackColor = Theme.SurfaceHeader;
            driverPropertyGrid.HelpForeColor = Theme.TextSecondary;
            // The built-in help area is hidden, and BuildDescriptionPanel's pane shows the
            // selected item's description in its place.
            driverPropertyGrid.HelpVisible = false;
            driverPropertyGrid.LineColor = Theme.BorderSubtle;
            driverPropertyGrid.Margin = new Padding(0);
            driverPropertyGrid.Name = "driverPropertyGrid";
            driverPropertyGrid.PropertySort = PropertySort.Categorized;
            driverPropertyGrid.Size = gridScrollPanel.ClientSize;
            driverPropertyGrid.TabIndex = 1;
            driverPropertyGrid.ToolbarVisible = false;
            driverPropertyGrid.ViewBackColor = Theme.SettingsGridRow;
            driverPropertyGrid.ViewForeColor = Theme.TextPrimary;
            driverPropertyGrid.PropertyValueChanged += OnDriverPropertyGridPropertyValueChanged;
            driverPropertyGrid.SelectedGridItemChanged += OnDriverPropertyGridSelectedGridItemChanged;
            gridScrollPanel.Controls.Add(driverPropertyGrid);
        }

        /// <summary>
        /// Builds a bottom-docked pane with a title label over a read-only, vertically scrolling
        /// text box; UpdateDescription fills both and AdjustDescriptionLayout sizes the pane.
        /// </summary>
        private void BuildDescriptionPanel()
        {
            descriptionTitleLabel = new Label();
            descriptionTitleLabel.AutoSize = false;
            descriptionTitleLabel.BackColor = Color.Transparent;
            descriptionTitleLabel.Dock = DockStyle.Top;
            descriptionTitleLabel.Font = Theme.UiBoldFont(8.25F);
            descriptionTitleLabel.ForeColor = Theme.TextPrimary;
            descriptionTitleLabel.Height = descriptionTitleLabel.Font.Height + 4;
            descriptionTitleLabel.TextAlign = ContentAlignment.MiddleLeft;
            descriptionTextBox = new RichTextBox();
            descriptionTextBox.BackColor = Theme.SurfaceHeader;
            descriptionTextBox.BorderStyle = BorderStyle.None;
            descriptionTextBox.Dock = DockStyle.Fill;
            descriptionTextBox.Font = Theme.UiFont(8.25F, FontStyle.Regular);
            descriptionTextBox.ForeColor = Theme.TextSecondary;
            descriptionTextBox.ReadOnly = true;
            descriptionTextBox.ScrollBars = RichTextBoxScrollBars.Vertical;
            descriptionTextBox.TabStop = false;
            descriptionPanel = new Panel();
            descriptionPanel.BackColor = Theme.SurfaceHeader;
            descriptionPanel.Dock = DockStyle.Bottom;
            descriptionPanel.Padding = new Padding(Theme.ControlPadding, 3, Theme.ControlPadding, 3);
            // The Fill text box is added before the Top title, so the title docks first and the
            // text box takes the space left below it.
            descriptionPanel.Controls.Add(descriptionTextBox);
            descriptionPanel.Controls.Add(descriptionTitleLabel);
            gridScrollPanel.Controls.Add(descriptionPanel);
            // Docking follows z-order from back to front: the settings table docks at the bottom
            // first, and the property grid at the front fills whatever space remains.
            settingsGrid.SendToBack();
            driverPropertyGrid.BringToFront();
        }

        /// <summary>
        /// Builds a hidden, bottom-docked strip with two equal-width buttons that open the custom
        /// CAN input and output editors; UpdateCustomCanPanel decides its visibility.
        /// </summary>
        private void BuildCustomCanPanel()
        {
            var btnInput = new Button { Text = "CAN Input Messages…", Dock = DockStyle.Fill };
            btnInput.Click += (s, e) => ShowCustomCanEditor(app => new CustomCanInputForm(app));

            var btnOutput = new Button { Text = "CAN Output Messages…", Dock = DockStyle.Fill };
            btnOutput.Click += (s, e) => ShowCustomCanEditor(app => new CustomCanOutputForm(app));

            var sideBySide = new TableLayoutPanel
            {
                Dock = DockStyle.Fill,
                ColumnCount = 2,
                RowCount = 1
            };
            sideBySide.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            sideBySide.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            sideBySide.Controls.Add(btnInput, 0, 0);
            sideBySide.Controls.Add(btnOutput, 1, 0);

            customCanPanel = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 40,
                BackColor = Theme.Surface,
                Padding = new Padding(Theme.ControlPadding, 4, Theme.ControlPadding, 4),
                Visible = false
            };
            customCanPanel.Controls.Add(sideBySide);

            gridScrollPanel.Controls.Add(customCanPanel);
            settingsGrid.SendToBack();
            driverPropertyGrid.BringToFront();
        }

        /// <summary>
        /// Returns null when no application model is bound, when it has no device data model, or
        /// when GetDriverModel finds no custom CAN driver.
        /// </summary>
        private DriverModel GetCustomCanDriver()
        {
            return currentApplicationModel?.DeviceDataModel?.GetDriverModel(DriverModel.DRV_CUSTOM_CAN_ID);
        }

        /// <summary>
        /// Shows the CAN buttons only while the bound driver is the CAN settings driver and the
        /// device also has a custom CAN driver model.
        /// </summary>
        private void UpdateCustomCanPanel()
        {
            bool visible = currentDriverModel !=null && currentDriverModel.Id == DriverModel.DRV_CAN_SETTINGS_ID && GetCustomCanDriver() != null;
            customCanPanel.Visible = visible;
        }

        /// <summary>
        /// Builds an editor form through the given factory only after the application model allows
        /// the custom CAN operation. With no bound model the response is null and the default
        /// warning text is used.
        /// </summary>
        private void ShowCustomCanEditor(Func<IApplicationModel, Form> factory)
        {
            var response = currentApplicationModel?.CanPerformOperation(AppOperation.CustomCan);
            if (response == null || !response.IsSuccessful)
            {
                MessageBoxDialog.FlexibleBoxShowWarning(response?.Message ?? Strings.OperationRequiresCustomCanFW,
                    "Error");
                return;
            }
            // The form is disposed when the modal dialog closes, and panel visibility is then
            // recomputed from the current device data.
            using (var form = factory(currentApplicationModel))
                form.ShowDialog(FindForm());
            UpdateCustomCanPanel();
        }

        private void OnImportFromCalibrationClick(object sender, EventArgs e)
        {
            this.InvokeSafe(ImportFromCalibrationClick, sender, e);
        }

        /// <summary>
        /// Shows the narrow-view warning only when the settings table is visible, has rows, and has
        /// a positive width below MinimumGridWidth. A non-positive width, as before the control is
        /// sized, keeps it hidden.
        /// </summary>
        private void DisplayWarningIfRequired()
        {
            this.InvokeIfRequired(() =>
                warningLabel.Visible = settingsGrid.Visible &&
                                       settingsGrid.RowCount > 0 &&
                                       GetAvailableGridWidth() > 0 &&
                                       GetAvailableGridWidth() < MinimumGridWidth);
        }

        private void DriverControl_Resize(object sender, EventArgs e)
        {
            AdjustSettingsGridLayout();
            DisplayWarningIfRequired();
        }

        /// <summary>
        /// Attached to each row control by the Create*Param methods, so showing or hiding a row
        /// rechecks the warning.
        /// </summary>
        private void Ctrl_VisibleChanged(object sender, EventArgs e)
        {
            DisplayWarningIfRequired();
        }

        /// <summary>
        /// Returns null when the dialog is cancelled. The result is read from a captured local, so
        /// it depends on InvokeIfRequired running the delegate before it returns.
        /// </summary>
        public string GetCalibrationFile()
        {
            string filePath = null;
            this.InvokeIfRequired(() =>
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Calibration files (*.mecal)|*.mecal|All files (*.*)|*.*";
                openFileDialog.FilterIndex = 0;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() == DialogResult.OK)
                    //Get the path of specified file
                    filePath = openFileDialog.FileName;
            });

            return filePath;
        }

        /// <summary>
        /// Disables both the settings table and the property grid while locked, and swaps the
        /// widget menu's unlock button in or out.
        /// </summary>
        public void SetLocked(bool locked)
        {
            this.InvokeIfRequired(() =>
            {
                this.locked = locked;
                if (locked)
                {
                    widgetMenu.ShowUnlockButton();
                    settingsGrid.Enabled = false;
                    driverPropertyGrid.Enabled = false;
                }
                else
                {
                    widgetMenu.HideUnlockButton();
                    settingsGrid.Enabled = true;
                    driverPropertyGrid.Enabled = true;
                }
            });
        }

        /// <summary>
        /// Unbinds the models and the adapter, then empties and hides the settings table.
        /// </summary>
        public void ClearParams()
        {
            this.InvokeIfRequired(() =>
            {
                DisposePropertyGridAdapter();
                currentApplicationModel = null;
                currentDriverModel = null;

                if (driverPropertyGrid != null)
                    driverPropertyGrid.SelectedObject = null;

                UpdateDescription(null);

                // The children are copied out first because Controls.Clear empties the collection;
                // the copy is then used to detach handlers before removal and to dispose the
                // controls afterwards.
                var subControlList = new Control[settingsGrid.Controls.Count];
                settingsGrid.Controls.CopyTo(subControlList, 0);
                foreach (var ctrl in subControlList)
                    ctrl.VisibleChanged -= Ctrl_VisibleChanged;

                settingsGrid.Controls.Clear();
                settingsGrid.RowStyles.Clear();
                settingsGrid.RowCount = 0;
                settingsGrid.Height = 0;
                settingsGrid.Visible = false;

                AdjustSettingsGridLayout();

                foreach (var ctrl in subControlList)
                    ctrl.Dispose();

                DisplayWarningIfRequired();
            });
        }

        /// <summary>
        /// Rebinds both models, rebuilds the property grid adapter for them, and recomputes CAN
        /// panel visibility.
        /// </summary>
        public void SetDriverModel(IApplicationModel applicationModel, DriverModel dataModel)
        {
            this.InvokeIfRequired(() =>
            {
                currentApplicationModel = applicationModel;
                currentDriverModel = dataModel;
                RebuildPropertyGridAdapter();
                UpdateCustomCanPanel();
            });
        }

        /// <summary>
        /// Appends rows after any existing ones. Row indexes restart at zero for each call, so row
        /// shading alternates per batch. Layout is suspended while rows are added and run once
        /// afterwards.
        /// </summary>
        public void AddParams(List<Control> controls)
        {
            this.InvokeIfRequired(() =>
            {
                settingsGrid.SuspendLayout();
                for (var i = 0; i < controls.Count; i++)
                    AddGridRow(controls[i], i);

                settingsGrid.ResumeLayout(false);
                settingsGrid.PerformLayout();

                // An empty list leaves the table hidden when it held no rows before.
                settingsGrid.Visible = settingsGrid.RowCount > 0;
                AdjustSettingsGridLayout();
                DisplayWarningIfRequired();
            });
        }

        /// <summary>
        /// Example: a 342-pixel client width with 6-pixel padding on each side and a 17-pixel
        /// scroll bar gives 342 − 12 − 17 = 313. The result is zero or negative before the panel
        /// has a usable size.
        /// </summary>
        private int GetAvailableGridWidth()
        {
            return gridScrollPanel.ClientSize.Width -
                   gridScrollPanel.Padding.Horizontal -
                   SystemInformation.VerticalScrollBarWidth;
        }

        /// <summary>
        /// Sets the table width to the available width but never below MinimumGridWidth, so a
        /// narrow widget clips the table and the warning explains why. The method does nothing
        /// while no width is available.
        /// </summary>
        private void AdjustSettingsGridLayout()
        {
            this.InvokeIfRequired(() =>
            {
                var availableWidth = GetAvailableGridWidth();
                if (availableWidth <= 0)
                    return;

                settingsGrid.MinimumSize = new Size(MinimumGridWidth, 0);
                settingsGrid.Width = Math.Max(availableWidth, MinimumGridWidth);
                AdjustDescriptionLayout();
            });
        }

        /// <summary>
        /// Sizes the description pane from the space left under the property grid, while keeping
        /// room for at least three text lines and four grid rows where possible.
        /// </summary>
        private void AdjustDescriptionLayout()
        {
            this.InvokeIfRequired(() =>
            {
                if (descriptionPanel == null)
                    return;

                // The bottom-docked settings table takes its height out of the same panel, so it
                // is subtracted while visible.
                int availableHeight = gridScrollPanel.ClientSize.Height - gridScrollPanel.Padding.Vertical;
                if (settingsGrid.Visible)
                    availableHeight -= settingsGrid.Height;
                if (availableHeight <= 0)
                    return;

                // Example with a 200-pixel available height, a 23-pixel header, 13-pixel fonts and
                // five grid rows: descMinHeight = 23 + 39 = 62, rowHeight = 15, minimum grid
                // height = 60, grid content = 5 × 15 + 4 = 79, so remainingForDesc = 121.
                int descHeaderHeight = descriptionTitleLabel.Height + descriptionPanel.Padding.Vertical;
                int descMinHeight = descHeaderHeight + descriptionTextBox.Font.Height * MinimumDescriptionTextLines;
                int rowHeight = driverPropertyGrid.Font.Height + 2;
                int minimumPropertyGridHeight = MinimumPropertyGridRows * rowHeight;

                int propertyGridHeight = GetPropertyGridContentHeight(rowHeight);
                int remainingForDesc = propertyGridHeight > 0 ? availableHeight - propertyGridHeight : descMinHeight;
                // Continuing the example, 30 pixels of text gives min(53, 121) = 53, which is
                // raised to 62 and stays 62. Text of 300 pixels gives min(323, 121) = 121, then
                // min(121, max(62, 140)) = 121, and the text box scrolls the rest.
                int descHeight = Math.Min(descHeaderHeight + GetDescriptionTextHeight(), remainingForDesc);
                descHeight = Math.Max(descHeight, descMinHeight);
                descHeight = Math.Min(descHeight, Math.Max(descMinHeight, availableHeight - minimumPropertyGridHeight));
                // The final clamp keeps the height between zero and the available height, even
                // when the minimums together exceed the space.
                descHeight = Math.Max(0, Math.Min(descHeight, availableHeight));
                descriptionPanel.Height = descHeight;
            });
        }

        /// <summary>
        /// Measures the word-wrapped text at the pane's inner width minus a scroll bar and adds
        /// half a line of slack. It returns 0 for empty text or when the pane has no width yet.
        /// </summary>
        private int GetDescriptionTextHeight()
        {
            string text = descriptionTextBox.Text;
            if (string.IsNullOrEmpty(text))
                return 0;

            var availableWidth = descriptionPanel.ClientSize.Width -
                                 descriptionPanel.Padding.Horizontal -
                                 SystemInformation.VerticalScrollBarWidth;
            if (availableWidth <= 0)
                return 0;

            Size size = TextRenderer.MeasureText(text, descriptionTextBox.Font,
                new Size(availableWidth, int.MaxValue), TextFormatFlags.WordBreak);
            return size.Height + descriptionTextBox.Font.Height / 2;
        }

        /// <summary>
        /// Climbs from the selected item to the root and counts the visible rows under it, plus 4
        /// pixels. It returns 0 when nothing is selected, and AdjustDescriptionLayout then falls
        /// back to the minimum description height.
        /// </summary>
        private int GetPropertyGridContentHeight(int rowHeight)
        {
            GridItem item = driverPropertyGrid.SelectedGridItem;
            while (item != null && item.Parent != null)
                item = item.Parent;
            if (item == null)
                return 0;
            return CountVisibleGridRows(item) * rowHeight + 4;
        }

        /// <summary>
        /// Each child counts as one row, and expanded children add their own visible rows
        /// recursively. For example, two expanded categories holding three properties each give 2 +
        /// 6 = 8.
        /// </summary>
        private static int CountVisibleGridRows(GridItem item)
        {
            int count = 0;
            foreach (GridItem child in item.GridItems)
            {
                count++;
                if (child.Expandable && child.Expanded)
                    count += CountVisibleGridRows(child);
            }

            return count;
        }

        private void OnDriverPropertyGridSelectedGridItemChanged(object sender,
            SelectedGridItemChangedEventArgs e)
        {
            UpdateDescription(e.NewSelection);
            AdjustDescriptionLayout();
        }

        /// <summary>
        /// A null item, as passed by ClearParams, blanks both the title and the text.
        /// </summary>
        private void UpdateDescription(GridItem item)
        {
            if (descriptionPanel == null)
                return;

            descriptionTitleLabel.Text = item?.Label ?? string.Empty;
            descriptionTextBox.Text = item?.PropertyDescriptor?.Description ?? string.Empty;
        }

        /// <summary>
        /// Even indexes get the primary row colour and odd indexes the alternate one; only the two
        /// known row control types receive it.
        /// </summary>
        private void AddGridRow(Control control, int index)
        {
            control.Margin = new Padding(0);
            control.Dock = DockStyle.Fill;
            control.Width = settingsGrid.Width;

            var rowColor = index % 2 == 0 ? Theme.SettingsGridRow : Theme.SettingsGridAltRow;
            if (control is DriverParamControl paramControl)
                paramControl.ApplyGridRowStyle(rowColor);
            else if (control is DataLinkControl dataLinkControl)
                dataLinkControl.ApplyGridRowStyle(rowColor);

            // The post-increment yields the old count as this control's row index. The row gets an
            // absolute height taken from the larger of the control's current and preferred
            // heights, and the table grows by that amount.
            int row = settingsGrid.RowCount++;
            int rowHeight = Math.Max(control.Height, control.PreferredSize.Height);
            settingsGrid.RowStyles.Add(new RowStyle(SizeType.Absolute, rowHeight));
            settingsGrid.Controls.Add(control, 0, row);
            settingsGrid.Height += rowHeight;
        }

        /// <summary>
        /// Raised by the adapter. The first check skips posting when nothing is bound; the posted
        /// delegate checks again because ClearParams or disposal can run before it does.
        /// </summary>
        private void OnPropertyGridRefreshRequested(object sender, EventArgs e)
        {
            this.InvokeIfRequired(() =>
            {
                if (currentApplicationModel == null ||
                    currentDriverModel == null ||
                    driverPropertyGrid == null ||
                    driverPropertyGrid.IsDisposed)
                    return;

                BeginInvoke(new Action(() =>
                {
                    if (currentApplicationModel == null ||
                        currentDriverModel == null ||
                        driverPropertyGrid == null ||
                        driverPropertyGrid.IsDisposed)
                        return;

                    RebuildPropertyGridAdapter();
                }));
            });
        }

        private void OnDriverPropertyGridPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            SchedulePropertyGridRebuild();
        }

        /// <summary>
        /// Posting with BeginInvoke defers the rebuild until the grid has finished handling its
        /// value-change event, instead of replacing the selected object inside that handler.
        /// </summary>
        private void SchedulePropertyGridRebuild()
        {
            if (currentApplicationModel == null ||
                currentDriverModel == null ||
                driverPropertyGrid == null ||
                driverPropertyGrid.IsDisposed)
                return;

            BeginInvoke(new Action(() =>
            {
                if (currentApplicationModel == null ||
                    currentDriverModel == null ||
                    driverPropertyGrid == null ||
                    driverPropertyGrid.IsDisposed)
                    return;

                RebuildPropertyGridAdapter();
            }));
        }

        /// <summary>
        /// The grid's selected object is cleared before the old adapter is disposed, so the grid
        /// never holds a disposed adapter. With either model missing, the grid is left empty.
        /// </summary>
        private void RebuildPropertyGridAdapter()
        {
            driverPropertyGrid.SelectedObject = null;
            DisposePropertyGridAdapter();

            if (currentApplicationModel == null || currentDriverModel == null)
                return;

            propertyGridAdapter = new DriverPropertyGridAdapter(
                currentApplicationModel,
                currentDriverModel,
                MessageBoxDialog);
            propertyGridAdapter.RefreshRequested += OnPropertyGridRefreshRequested;
            driverPropertyGrid.SelectedObject = propertyGridAdapter;
            // A new adapter brings a freshly populated grid, so the stored lock state is applied
            // again here.
            driverPropertyGrid.Enabled = !locked;
            driverPropertyGrid.Refresh();
            UpdateDescription(driverPropertyGrid.SelectedGridItem);
            AdjustDescriptionLayout();
        }

        /// <summary>
        /// Unsubscribes before disposing, so a late RefreshRequested from the old adapter cannot
        /// trigger another rebuild.
        /// </summary>
        private void DisposePropertyGridAdapter()
        {
            if (propertyGridAdapter != null)
            {
                propertyGridAdapter.RefreshRequested -= OnPropertyGridRefreshRequested;
                propertyGridAdapter.Dispose();
                propertyGridAdapter = null;
            }
        }

        /// <summary>
        /// Each factory subscribes the new control's VisibleChanged to the warning check;
        /// ClearParams removes that subscription before disposing the rows.
        /// </summary>
        public ComboBoxDriverParamControl CreateComboBoxParam()
        {
            ComboBoxDriverParamControl ctrl = null;
            this.InvokeIfRequired(() =>
            {
                ctrl = new ComboBoxDriverParamControl();
                ctrl.VisibleChanged += Ctrl_VisibleChanged;
            });
            return ctrl;
        }

        public InputDriverParamControl CreateInputParam()
        {
            InputDriverParamControl ctrl = null;
            this.InvokeIfRequired(() =>
            {
                ctrl = new InputDriverParamControl();
                ctrl.VisibleChanged += Ctrl_VisibleChanged;
            });
            return ctrl;
        }

        public DataLinkControl CreateDataLinkParam()
        {
            DataLinkControl ctrl = null;
            this.InvokeIfRequired(() =>
            {
                ctrl = new DataLinkControl();
                ctrl.VisibleChanged += Ctrl_VisibleChanged;
            });
            return ctrl;
        }

        public void SetDriverName(string name)
        {
            this.InvokeIfRequired(() => label.Text = name);
        }

        /// <summary>
        /// Disposes the property grid adapter along with the component container before the base
        /// class releases the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposePropertyGridAdapter();
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        #region Designer Variables

        private System.ComponentModel.IContainer components;
        private Label label;
        private Panel gridScrollPanel;
        private TableLayoutPanel settingsGrid;
        private Label warningLabel;

        #endregion Designer Variables

        #region Designer Code

        private void InitializeComponent()
        {
            label = new Label();
            gridScrollPanel = new Panel();
            settingsGrid = new TableLayoutPanel();
            warningLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)markError).BeginInit();
            mainContainer.SuspendLayout();
            gridScrollPanel.SuspendLayout();
            SuspendLayout();
            // 
            // mainContainer
            // 
            mainContainer.Controls.Add(warningLabel);
            mainContainer.Controls.Add(gridScrollPanel);
            mainContainer.Controls.Add(label);
            mainContainer.Size = new Size(342, 342);
            mainContainer.Controls.SetChildIndex(label, 0);
            mainContainer.Controls.SetChildIndex(gridScrollPanel, 0);
            mainContainer.Controls.SetChildIndex(warningLabel, 0);
            mainContainer.Controls.SetChildIndex(widgetMenu, 0);
            widgetMenu.Location = new Point(236, 0);
            // 
            // bottomEdge
            // 
            bottomEdge.Location = new Point(4, 346);
            bottomEdge.Size = new Size(342, 4);
            // 
            // leftEdge
            // 
            leftEdge.Size = new Size(4, 350);
            // 
            // rightEdge
            // 
            rightEdge.Location = new Point(346, 0);
            rightEdge.Size = new Size(4, 350);
            // 
            // topEdge
            // 
            topEdge.Size = new Size(342, 4);
            // 
            // label
            // 
            label.BackColor = Color.Transparent;
            label.Dock = DockStyle.Top;
            label.Font = new Font("Calibri", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label.ForeColor = Color.White;
            label.Location = new Point(0, 0);
            label.Name = "label";
            label.Size = new Size(342, 23);
            label.TabIndex = 5;
            label.Text = "Driver Name";
            label.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // gridScrollPanel
            // 
            gridScrollPanel.AutoScroll = true;
            gridScrollPanel.Controls.Add(settingsGrid);
            gridScrollPanel.Dock = DockStyle.Fill;
            gridScrollPanel.Location = new Point(0, 23);
            gridScrollPanel.Name = "gridScrollPanel";
            gridScrollPanel.Padding = new Padding(6);
            gridScrollPanel.Size = new Size(342, 319);
            gridScrollPanel.TabIndex = 10;
            // 
            // settingsGrid
            //
            settingsGrid.AutoSize = true;
            settingsGrid.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            settingsGrid.ColumnCount = 1;
            settingsGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            settingsGrid.Dock = DockStyle.None;
            settingsGrid.Location = new Point(6, 6);
            settingsGrid.Margin = new Padding(0);
            settingsGrid.Name = "settingsGrid";
            settingsGrid.RowCount = 0;
            settingsGrid.Size = new Size(330, 0);
            settingsGrid.TabIndex = 0;
            //
            // warningLabel
            //
            warningLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            warningLabel.BorderStyle = BorderStyle.FixedSingle;
            warningLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold,
                GraphicsUnit.Point, 0);
            warningLabel.ForeColor = Color.White;
            warningLabel.Location = new Point(0, 155);
            warningLabel.Margin = new Padding(3);
            warningLabel.Name = "warningLabel";
            warningLabel.Padding = new Padding(3);
            warningLabel.Size = new Size(342, 36);
            warningLabel.TabIndex = 0;
            warningLabel.Text = "Warning! Please expand the widget to make room for all the items.";
            warningLabel.TextAlign = ContentAlignment.MiddleCenter;
            warningLabel.Visible = false;
            // 
            // DriverControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "DriverControl";
            Size = new Size(350, 350);
            Resize += DriverControl_Resize;
            ((System.ComponentModel.ISupportInitialize)markError).EndInit();
            mainContainer.ResumeLayout(false);
            mainContainer.PerformLayout();
            gridScrollPanel.ResumeLayout(false);
            gridScrollPanel.PerformLayout();
            ResumeLayout(false);
        }
        #endregion Designer Code

        /// <summary>
        /// Lower bound for the settings table width: the label, value and help column widths from
        /// the theme plus 12 pixels. DisplayWarningIfRequired compares the available width against
        /// it.
        /// </summary>
        private static readonly int MinimumGridWidth =
            Theme.SettingsGridLabelWidth +
            Theme.SettingsGridValueWidth +
            Theme.SettingsGridHelpWidth + 12;
        /// <summary>
        /// The explicit interface members forward to the inherited Control events and properties of
        /// the same names.
        /// </summary>
        event EventHandler IBasicControl.Enter
        {
            add => Enter += value;
            remove => Enter -= value;
        }

        event EventHandler IBasicControl.Leave
        {
            add => Leave += value;
            remove => Leave -= value;
        }

        Size IBasicControl.Size
        {
            get => Size;
            set => Size = value;
        }

        event EventHandler IBasicControl.SizeChanged
        {
            add => SizeChanged += value;
            remove => SizeChanged -= value;
        }

        Point IBasicControl.Location
        {
            get => Location;
            set => Location = value;
        }

        event EventHandler IBasicControl.LocationChanged
        {
            add => LocationChanged += value;
            remove => LocationChanged -= value;
        }
    }
}
