using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Models;
using FENLAVIK.UI.Controllers.Tools;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Tools;
using FENLAVIK.UI.Views.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Tools
{
    /// <summary>
    /// Firmware update from a .mefw file: shows the ECU and the file, the compatibility report and
    /// the progress of the transfer.
    /// </summary>
    public class FirmwareUpdateForm : Form, IFirmwareUpdateView
    {
        private readonly FirmwareUpdateController controller;

        private readonly Label currentLabel = new Label { Location = new Point(12, 28), Size = new Size(200, 64) };
        private readonly Label targetLabel = new Label { Location = new Point(228, 28), Size = new Size(200, 64) };
        private readonly TextBox fileTextBox = new TextBox { Location = new Point(12, 104), Width = 330, ReadOnly = true };
        private readonly Button browseButton = new Button { Text = "Browse...", Location = new Point(353, 102) };
        private readonly Label reportLabel = new Label { Location = new Point(12, 134), Size = new Size(416, 48) };
        private readonly ProgressBar progressBar = new ProgressBar { Location = new Point(12, 188), Width = 416 };
        private readonly Label progressLabel = new Label { Location = new Point(12, 216), Size = new Size(416, 20) };
        private readonly Button startButton = new Button { Text = Strings.Start, Location = new Point(272, 244), Enabled = false };
        private readonly Button closeButton = new Button { Text = "Close", Location = new Point(353, 244) };

        public event EventHandler<string> LoadFile;
        public event EventHandler Start;

        public MessageBoxDialog MessageBoxDialog { get; }

        public FirmwareUpdateForm(IApplicationModel applicationModel)
        {
            Text = Strings.MainMenuECUFirmwareUpdate.TrimEnd('.');
            ClientSize = new Size(440, 280);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            MessageBoxDialog = new MessageBoxDialog(TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher());

            browseButton.Click += BrowseButton_Click;
            startButton.Click += (sender, e) => Start?.Invoke(this, EventArgs.Empty);
            closeButton.Click += (sender, e) => Close();
            CancelButton = closeButton;

            Controls.AddRange(new Control[] {
                new Label { Text = "Connected ECU", Location = new Point(12, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) },
                new Label { Text = "Firmware file", Location = new Point(228, 8), AutoSize = true, Font = new Font(Font, FontStyle.Bold) },
                currentLabel, targetLabel, fileTextBox, browseButton, reportLabel, progressBar, progressLabel, startButton, closeButton });

            controller = new FirmwareUpdateController(this, applicationModel);
        }

        /// <summary>
        /// Opens the update for the given file as a modal dialog.
        /// </summary>
        public static void ShowFirmwareUpdateDialog(IApplicationModel applicationModel, string filename)
        {
            using (var form = new FirmwareUpdateForm(applicationModel))
            {
                form.controller.LoadFirmwareFile(filename);
                form.ShowDialog();
            }
        }

        public DeviceDataInformationModel CurrentModelInformation
        {
            set => this.InvokeIfRequired(() => currentLabel.Text = value == null ? "No device information available" : value + Environment.NewLine + "Firmware: " + value.FWVersion);
        }

        public DeviceDataInformationModel TargetModelInformation
        {
            set => this.InvokeIfRequired(() => targetLabel.Text = value == null ? "No file selected" : value + Environment.NewLine + "Firmware: " + value.FWVersion);
        }

        public FirmwareUpdateCompatibilityReport CompatibilityReport
        {
            set => this.InvokeIfRequired(() =>
            {
                reportLabel.Text = value?.Report ?? string.Empty;
                reportLabel.ForeColor = value == null || value.isSuccessful() ? SystemColors.ControlText : Color.Firebrick;
                startButton.Enabled = value != null
                    && value.Status != FirmwareUpdateCompatibilityReport.CompatibilityStatus.FAIL
                    && value.Status != FirmwareUpdateCompatibilityReport.CompatibilityStatus.FAIL_NO_ECU;
            });
        }

        public string FilePath
        {
            set => this.InvokeIfRequired(() => fileTextBox.Text = value ?? string.Empty);
        }

        public void UpdateProgress(string message, int progress, int total) => this.InvokeIfRequired(() =>
        {
            progressLabel.Text = message;
            progressBar.Maximum = Math.Max(1, total);
            progressBar.Value = Math.Max(0, Math.Min(progressBar.Maximum, progress));
            bool busy = controller != null && controller.InProgress;
            startButton.Enabled = !busy && startButton.Enabled;
            browseButton.Enabled = !busy;
        });

        public bool ContinueOnWarning()
        {
            return MessageBoxDialog.ShowQuestionWithWarning(reportLabel.Text + Environment.NewLine + Environment.NewLine + "Continue with the update?", Text) == DialogResult.Yes;
        }

        public void CloseView() => this.InvokeIfRequired(Close);

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing stops a running transfer, so it is asked for first.
            if (controller.InProgress
                && MessageBoxDialog.ShowQuestionWithStop("The firmware update is running. Stop it and close?", Text) != DialogResult.Yes)
            {
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Firmware files (*.mefw)|*.mefw|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    LoadFile?.Invoke(this, dialog.FileName);
                }
            }
        }
    }
}
