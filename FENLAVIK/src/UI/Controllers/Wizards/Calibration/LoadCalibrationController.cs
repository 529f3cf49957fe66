using FENLAVIK.Models.Data;
using FENLAVIK.UI.Controllers.TreeView;
using FENLAVIK.UI.Forms.Wizards;
using FENLAVIK.UI.Model.Wizards;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.UI.Views.Wizards.Calibration;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Wizards.Calibration
{
    /// <summary>
    /// Quick selection options for calibration load wizard.
    /// </summary>
    public class QuickSelectionOption
    {        
        /// <summary>
        /// Custom calibration import path. Differs from another ones not only in selection
        /// but also any change in Tree "selection" should automatically switch to this option.
        /// </summary>
        public static QuickSelectionOption CUSTOM = new QuickSelectionOption("Custom", "User-defined import path");

        /// <summary>
        /// Only board specific.
        /// </summary>
        public static QuickSelectionOption BOARD_SPECIFIC = new QuickSelectionOption("Only board specific settings", "Pre-selects only board-specific values.");
        
        /// <summary>
        /// Only tuning data.
        /// </summary>
        public static QuickSelectionOption TUNING = new QuickSelectionOption("Only tuning data", "Pre-selects only generic tuning data (no board specific data)");        
        
        /// <summary>
        /// Pre-select all calibration data.
        /// </summary>
        public static QuickSelectionOption ALL = new QuickSelectionOption("All", "Pre-selects all entities");
        
        /// <summary>
        /// None calibration data is selected.
        /// </summary>
        public static QuickSelectionOption NONE = new QuickSelectionOption("None", "De-selects all entities");

        /// <summary>
        /// Default options.
        /// </summary>
        public static QuickSelectionOption[] DEFAULT_OPTIONS = new QuickSelectionOption[] { CUSTOM, BOARD_SPECIFIC, TUNING, ALL, NONE };

        /// <summary>
        /// Option name.
        /// </summary>
        public string Name { get; private set; }
        
        /// <summary>
        /// Option tooltip text.
        /// </summary>
        public string ToolTipText { get; private set; }
                
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="name">Option name.</param>
        /// <param name="toolTipText">Option tooltip text.</param>
        public QuickSelectionOption(string name, string toolTipText)
        {
            // Name is both the text shown in the selector, through ToString, and the tooltip
            // source's key; the five shared instances are compared by reference, so a new instance
            // with the same name never matches them.
            this.Name = name;
            this.ToolTipText = toolTipText;
        }
        
        /// <summary>
        /// Shows option name.
        /// </summary>
        /// <returns>Option name.</returns>
        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// Controller for Load calibration wizard. Handles events from Load calibration wizard
    /// and is responsible to update the view (<see cref="ILoadCalibrationView"/>) according to the methods 
    /// invoked on it or its associated model (<see cref="ILoadCalibrationModel"/>).
    /// </summary>
    public class LoadCalibrationController
    {
        /// <summary>
        /// Associated view.
        /// </summary>
        private ILoadCalibrationView View { get; set; }

        /// <summary>
        /// Associated model.
        /// </summary>
        private ILoadCalibrationModel Model { get; set; }

        /// <summary>
        /// Tree view controller.
        /// </summary>
        private TreeViewController TreeViewController { get; set; }

        /// <summary>
        /// Dictionary with <see cref="ITreeNode{T}"/> list,
        /// linked to the category folders of available calibration files.
        /// </summary>
        private Dictionary<string, ITreeNode<string>> CategoryNodes = new Dictionary<string, ITreeNode<string>>();

        /// <summary>
        /// List with the <see cref="ITreeNode{T}"/> nodes of the available calibration files.
        /// Linked to the calibration <see cref="DataModel"/> file contents.
        /// </summary>
        private List<ITreeNode<DataModel>> DataNodes = new List<ITreeNode<DataModel>>();
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="view"><see cref="ILoadCalibrationView"/></param>
        /// <param name="model"><see cref="ILoadCalibrationModel"/></param>
        public LoadCalibrationController(ILoadCalibrationView view, ILoadCalibrationModel model)
        {
            this.View = view;
            this.Model = model;

            // Cleared by any path that must end with the view closed: the user refused to go
            // offline, definitions are missing, or the file is incompatible.
            bool validate = true;

            // initial import option
            var initialOption = QuickSelectionOption.ALL;

            // The branches run in order and only the first match applies, so the data and
            // compatibility checks below are reached only when the unit is connected and its data
            // is fully loaded.
            if (this.Model.DeviceStatus == FENLAVIK.Comms.DeviceStatus.CLOSED)
            {
                DialogResult r = this.View.MessageBoxDialog.ShowQuestionWithWarning("ECU disconnected. Would you like to switch to off-line mode?", "Switch to off-line", false);

                if (r == DialogResult.Yes)
                {
                    initialOption = QuickSelectionOption.ALL;

                    // Switch to off-line data
                    this.Model.SwitchOffline();
                }
                else
                {
                    // Declining to go offline on a closed link leaves nothing to load onto, so the
                    // wizard closes without further prompts.
                    validate = false;
                }
            }
            else if (this.Model.DeviceStatus == FENLAVIK.Comms.DeviceStatus.OFFLINE)
            {
                initialOption = QuickSelectionOption.ALL;
            }
            else if (this.Model.DeviceStatus != FENLAVIK.Comms.DeviceStatus.OFFLINE && !this.Model.ECUDataModelLoaded)
            {
                // Reached when the unit is neither closed nor offline but its data model has not
                // finished loading.
                DialogResult r = this.View.MessageBoxDialog.ShowQuestionWithWarning("ECU data not fully loaded or still trying to connect. Would you like to switch to off-line mode?", "Switch to off-line", false);

                if (r == DialogResult.Yes)
                {
                    initialOption = QuickSelectionOption.ALL;

                    // Switch to off-line data
                    this.Model.SwitchOffline();
                }
                else
                {
                    validate = false;
                }
            }
            else if (this.Model.DataModels == null)
            {
                validate = false;
                // A null DataModels would make LoadView fail while iterating, so it is caught here
                // before any handler is attached.
                this.View.MessageBoxDialog.ShowError(Strings.Failure + "\n" + Strings.DEFMissing + "\n" + Strings.GenericErrorLogMessage, Strings.LoadCalibrationFileTitle);
            }
            else if (!this.Model.CompatibilityReport.Compatible)
            {
                validate = false;

                this.View.MessageBoxDialog.ShowError(Strings.Failure + "\n" + Strings.IncompatibleCalibrationFileError + "\n" + Strings.GenericErrorLogMessage, Strings.LoadCalibrationFileTitle + ErrorCodes.GetFormat(256));
            }

            if (validate)
            {
                string caption = "Send calibration file to ECU";
                string confirmAOP;
                bool allowTransfer = true;

                // The review form appears only when the analysis reports something to review;
                // cancelling it cancels the whole load, and the mismatch prompt below is then
                // skipped.
                if (this.Model.ImportAnalysis != null && this.Model.ImportAnalysis.HasAnythingToReview)
                {
                    using (CalibrationImportReviewForm reviewForm = new CalibrationImportReviewForm(
                        this.Model.ImportAnalysis,
                        this.Model.ImportTargetModel,
                        this.Model.ImportSourceModel,
                        this.Model.CalibrationSourceName))
                    {
                        if (reviewForm.ShowDialog(this.View as System.Windows.Forms.IWin32Window) == DialogResult.OK)
                        {
                            this.Model.ApplyImportReview(this.Model.ImportAnalysis);
                        }
                        else
                        {
                            allowTransfer = false;
                        }
                    }
                }

                // The mismatch warning appears only when the compatibility report lists at least
                // one comparison, and answering No closes the wizard.
                if (allowTransfer && this.Model.CompatibilityReport.ComparisonResults.Count > 0)
                {
                    confirmAOP = Strings.SendingCalibrationFileToECUMismatchWarning;
                    confirmAOP += Environment.NewLine;
                    confirmAOP += Environment.NewLine;
                    confirmAOP += Strings.SendingCalibrationFileToECUInconsistenciesWarning;
                    confirmAOP += Environment.NewLine;
                    confirmAOP += this.Model.CompatibilityReport.ToString();
                    confirmAOP += Environment.NewLine;

                    DialogResult result = this.View.MessageBoxDialog.ShowMessageBox(confirmAOP + Strings.SendingCalibrationFileToECUWarningText, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.No)
                    {
                        allowTransfer = false;
                    }
                }

                if (allowTransfer)
                {
                    // Handlers are attached only on the path that keeps the view open, and
                    // View_Disposed detaches every one of them.
                    this.View.QuickSelectionOptionChanged += View_QuickSelectionOptionChanged;
                    View.Disposed += View_Disposed;
                    View.KeyUp += View_KeyUp;
                    View.ShowNotes += View_ShowNotes;
                    View.LoadCalibration += View_LoadCalibration;
                    this.View.QuickSelectionOptions = QuickSelectionOption.DEFAULT_OPTIONS;
                    // Setting the option may raise QuickSelectionOptionChanged before the tree
                    // exists; that is harmless because CategoryNodes and DataNodes are still
                    // empty, and LoadView applies the selection again once it has filled them.
                    this.View.QuickSelectionOption = initialOption;
                    this.View.QuickSelectionOptionTooltip = initialOption.ToolTipText;
                    // The tree controller must exist before LoadView, which calls its filter.
                    this.TreeViewController = new TreeViewController(this.View.TreeView, this.Model);
                    LoadView();
                }
                else
                {
                    this.View.CloseView();
                }
            }
            else
            {
                this.View.CloseView();
            }
        }

        /// <summary>
        /// Apply selection on <see cref="DataNodes"/> TreeNodes.
        /// </summary>
        private void ApplySelection()
        {
            // The cast yields null for anything that is not a QuickSelectionOption; with null no
            // branch matches, custom stays false and every node is unchecked.
            QuickSelectionOption option = this.View.QuickSelectionOption as QuickSelectionOption;

            // update tooltips
            this.View.QuickSelectionOptionTooltip = option?.ToolTipText;

            bool custom = false;
            bool boardSpecific = false;
            bool tuningValues = false;

            // CUSTOM leaves the checks exactly as the user set them, because the node handlers
            // switch to CUSTOM on every user click.
            if (QuickSelectionOption.CUSTOM.Equals(option))
            {
                custom = true;
            }
            else if (QuickSelectionOption.NONE.Equals(option))
            {
                boardSpecific = false;
                tuningValues = false;
            }
            else if (QuickSelectionOption.ALL.Equals(option))
            {
                boardSpecific = true;
                tuningValues = true;
            }
            else if (QuickSelectionOption.BOARD_SPECIFIC.Equals(option))
            {
                boardSpecific = true;
                tuningValues = false;
            }
            else if (QuickSelectionOption.TUNING.Equals(option))
            {
                boardSpecific = false;
                tuningValues = true;
            }

            if (!custom)
            {
                foreach (ITreeNode<string> node in this.CategoryNodes.Values)
                {
                    // A category is checked only for ALL, because BOARD_SPECIFIC and TUNING each
                    // select only part of the items under it.
                    node.Checked = boardSpecific && tuningValues;
                }

                this.CheckUncheckItems(boardSpecific, tuningValues);
            }
        }

        /// <summary>
        /// Apply selection event in <see cref="ILoadCalibrationView"/>.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void View_QuickSelectionOptionChanged(object sender, EventArgs e)
        {
            this.ApplySelection();
        }

        /// <summary>
        /// Checks or uncheck tree view items based on its attributes.
        /// </summary>
        /// <param name="boardSpecific">Board specific flag.</param>
        /// <param name="tuningValues">Tuning values flag.</param>
        private void CheckUncheckItems(bool boardSpecific, bool tuningValues)
        {
            // Each node is reset first, so an item is checked only when its own flag matches the
            // option. For example, TUNING checks exactly the nodes whose BoardSpecific is false.
            foreach (ITreeNode<DataModel> node in this.DataNodes)
            {
                node.Checked = false;

                if (boardSpecific && node.Data.BoardSpecific)
                    node.Checked = true;

                if (tuningValues && !node.Data.BoardSpecific)
                    node.Checked = true;
            }
        }

        /// <summary>
        /// Check key up event in <see cref="ILoadCalibrationView"/>.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void View_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.View.CloseView();
            }
        }

        /// <summary>
        /// View disposed event in <see cref="ILoadCalibrationView"/>.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void View_Disposed(object sender, EventArgs e)
        {
            this.View.LoadCalibration -= View_LoadCalibration;
            this.View.ShowNotes -= View_ShowNotes;
            this.View.QuickSelectionOptionChanged -= View_QuickSelectionOptionChanged;
            this.View.KeyUp -= View_KeyUp;
            this.View.Disposed -= View_Disposed;
        }
        
        /// <summary>
        /// Fill the tree view with the list of <see cref="DataModel"/> available in the ECU.
        /// </summary>
        private void LoadView()
        {
            // Nodes are rebuilt from scratch so that repeated loads never leave stale or duplicate
            // entries in CategoryNodes or DataNodes.
            this.View.TreeView.BeginUpdate();
            this.View.TreeView.ClearNodes();
            this.CategoryNodes.Clear();
            this.DataNodes.Clear();

            // fill the tree view with data models
            foreach (DataModel dataModel in this.Model.DataModels)
            {
                // Models with ViewInTree false get no node, so RemoveDataModel at load time never
                // touches them.
                if (dataModel.ViewInTree)
                {
                    ITreeNode<string> categoryNode;

                    // Lookup uses Category.Name while the stored key uses Category.ToString();
                    // both are lowercased, so categories differing only by case share one node.
                    if (!this.CategoryNodes.TryGetValue(dataModel.Category.Name.ToLower(), out categoryNode))
                    {
                        categoryNode = this.View.TreeView.AddNode(dataModel.Category.ToString(), dataModel.Category.ToString());
                        this.CategoryNodes[dataModel.Category.ToString().ToLower()] = categoryNode;
                    }

                    ITreeNode<DataModel> node = categoryNode.AddNode(dataModel, dataModel.Name);
                    node.AfterCheck += delegate (object s, TreeViewAction action) {
                        // Programmatic checks from ApplySelection arrive with action Unknown and
                        // are ignored; only user clicks switch the option to CUSTOM, which keeps
                        // the quick option from reverting itself.
                        if (action != TreeViewAction.Unknown)
                        {
                            this.View.QuickSelectionOption = QuickSelectionOption.CUSTOM;
                        }
                    };
                    this.DataNodes.Add(node);
                }
            }

            // expand all categories
            foreach (KeyValuePair<string, ITreeNode<string>> node in this.CategoryNodes)
            {
                node.Value.ExpandAll();
            }

            // filter the tree
            this.TreeViewController.TreeViewView.Filter();

            this.View.TreeView.EndUpdate();
            // Selection is applied after EndUpdate, once every data node is registered.
            this.ApplySelection();
        }

        /// <summary>
        /// Shows calibration notes.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments.</param>
        private void View_ShowNotes(object sender, EventArgs e)
        {
            FENLAVIK.UI.Wizards.EditNotes editNotes = new FENLAVIK.UI.Wizards.EditNotes(this.Model.CalibrationNotes);
            editNotes.Show();
        }

        /// <summary>
        /// Send calibrations to ECU after selection.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments.</param>
        private void View_LoadCalibration(object sender, EventArgs e)
        {
            // check if we want to import AOP (done via importing the calibration file).
            bool importAOP = false;
            bool switchToOfflineMode = false;

            // check the Device status
            if (this.Model.DeviceStatus == FENLAVIK.Comms.DeviceStatus.CONNECTED)
            {
                // ask the user if he wants to update the AOP (will import from the calibration file)?
                DialogResult dialogResult = this.View.MessageBoxDialog.ShowQuestion(Strings.ImportFromCalibrationConfirmationText, Strings.ImportFromCalibrationConfirmationTitle, false);

                if (dialogResult == DialogResult.Yes)
                {
                    importAOP = true;
                }
            }
            else if (this.Model.DeviceStatus == FENLAVIK.Comms.DeviceStatus.OFFLINE)
            {
                importAOP = true;
            }
            else if (this.View.MessageBoxDialog.ShowQuestion(Strings.SwitchToOfflineModeQuestion, Strings.SwitchToOfflineModeTitle, false) == DialogResult.Yes)
            {
                // The unit is neither connected nor offline, so loading proceeds only when the
                // user agrees to go offline; otherwise the wizard stays open.
                switchToOfflineMode = true;
            }

            // A non-short-circuit OR; both operands are plain bools, so the result is the same as
            // with ||.
            if (importAOP | switchToOfflineMode)
            {
                // remove un-selected data models
                foreach (ITreeNode<DataModel> node in this.DataNodes)
                {
                    // Unchecked data models are removed from the model before loading, so only the
                    // checked ones are sent. The removal cannot be undone once the view closes.
                    if (!node.Checked)
                        this.Model.RemoveDataModel(node.Data);
                }
                
                if (importAOP)
                {
                    this.Model.LoadOnDevice();
                }
                else
                {
                    // Switch to off-line data
                    this.Model.SwitchOffline();
                    // The switch must come before the load, so the load targets the offline data.
                    this.Model.LoadOnDevice();
                }
                // close the view
                this.View.CloseView();
            }
        }
    }
}
