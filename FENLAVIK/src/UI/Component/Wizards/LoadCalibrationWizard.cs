/*
 * Passive Windows Forms view for choosing and loading a calibration: it exposes the
 * quick-selection combo box, the help tooltip and the checkbox tree view as properties, and turns
 * user actions into the ShowNotes, LoadCalibration and QuickSelectionOptionChanged events for a
 * subscriber to handle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.TreeView;
using FENLAVIK.UI.Views.Wizards.Calibration;

namespace FENLAVIK.UI.Component.Wizards
{
    public partial class LoadCalibrationWizard : Form, ILoadCalibrationView
    {
        public FENLAVIK.UI.Views.MessageBoxes.IMessageBoxDialog MessageBoxDialog { get; private set; }

        #region Constructors.

        public LoadCalibrationWizard()
        {
            InitializeComponent();

            MessageBoxDialog = new ControlMessageBoxDialog(this);

            // Swaps the help icon between its active and inactive images while the pointer is over
            // it; this picture box also carries the quick-selection tooltip.
            pictureBox1.MouseEnter += (sender, e) => pictureBox1.Image = Properties.Resources.driverWidgetHelp;
            pictureBox1.MouseLeave += (sender, e) => pictureBox1.Image = Properties.Resources.driverWidgetHelpInactive;

            BackColor = Theme.ApplicationBackColour;
            ForeColor = Theme.ForeTextColor;

            // Must run after InitializeComponent, because the buttons do not exist before it.
            LoadCalibButton.BackColor = Theme.ApplicationBackColour;
            ViewNotesButton.BackColor = Theme.ApplicationBackColour;
        }

        #endregion Constructors.

        #region Events.

        public event EventHandler ShowNotes;
        public event EventHandler LoadCalibration;
        public event EventHandler QuickSelectionOptionChanged;

        #endregion Events.

        #region ILoadCalibrationView.

        public object QuickSelectionOption
        {
            get => this.InvokeIfRequired(() => quickSelectionComboBox.SelectedItem);
            set => this.InvokeIfRequired(() => quickSelectionComboBox.SelectedItem = value);
        }

        /// <summary>
        /// Write-only. Clearing the items also clears the current selection, so set
        /// QuickSelectionOption after assigning a new list.
        /// </summary>
        public object[] QuickSelectionOptions
        {
            set
            {
                this.InvokeIfRequired(() =>
                {
                    quickSelectionComboBox.Items.Clear();
                    quickSelectionComboBox.Items.AddRange(value);
                });
            }
        }

        public string QuickSelectionOptionTooltip
        {
            // The tooltip text is attached to the help picture box, not to the combo box.
            get => this.InvokeIfRequired(() => quickSelectionOptionTooltip.GetToolTip(pictureBox1));
            set => this.InvokeIfRequired(() => quickSelectionOptionTooltip.SetToolTip(pictureBox1, value));
        }

        public ITreeViewView TreeView => TreeViewControl;

        public void CloseView() => this.InvokeIfRequired(() => Close());

        #endregion ILoadCalibrationView.

        #region Event handlers.

        /// <summary>
        /// SelectionChangeCommitted is raised only by a user choice, so assigning
        /// QuickSelectionOption in code does not raise QuickSelectionOptionChanged. Each handler
        /// passes the form, not the control, as the sender.
        /// </summary>
        private void quickSelectionComboBox_SelectionChangeCommitted(object sender, EventArgs e) => this.InvokeSafe(QuickSelectionOptionChanged, this, e);

        private void LoadCalibButton_Click(object sender, EventArgs e) => this.InvokeSafe(LoadCalibration, this, e);

        private void ViewNotesButton_Click(object sender, EventArgs e) => this.InvokeSafe(ShowNotes, this, e);

        #endregion Event handlers.
    }
}
