/*
 * Builds the DEF download view in code. An ECU label is docked at the top, and three fill panels
 * share the remaining area, with ShowPage making only one of them visible at a time. Each public
 * method except the constructor wraps its work in InvokeIfRequired, so the controller can call it
 * from worker threads. The waiting page shows first. ShowDownloadPage resets the bar that
 * ReportFileProgress then advances. The run ends with a modal success message or with the error
 * page, whose Close button closes the host form through CloseForm.
 */
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.Xml.Model.Net.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Help.Resources
{
    /// <summary>
    /// Shows the download of a missing DEF file: the ECU it is for, then one of the waiting,
    /// download and error pages. The controller calls it from worker threads.
    /// </summary>
    public class DEFDownloaderControl : UserControl, IDEFDownloaderView, IDownloadProgressView
    {
        private readonly Label ecuInfoLabel;
        private readonly Panel waitingPage;
        private readonly Panel downloadPage;
        private readonly Panel errorPage;
        private readonly Label errorLabel;
        private readonly ProgressBar fileProgressBar;
        private readonly Label fileProgressLabel;

        public DEFDownloaderControl()
        {
            ecuInfoLabel = new Label { Dock = DockStyle.Top, Height = 64, Padding = new Padding(8), TextAlign = ContentAlignment.MiddleLeft };

            waitingPage = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            waitingPage.Controls.Add(new ProgressBar { Dock = DockStyle.Top, Height = 20, Style = ProgressBarStyle.Marquee });
            // Added after the bar, so this label docks first and sits above the bar.
            waitingPage.Controls.Add(new Label { Dock = DockStyle.Top, Height = 32, Text = "Searching the server for the DEF file...", TextAlign = ContentAlignment.MiddleLeft });

            downloadPage = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            fileProgressBar = new ProgressBar { Dock = DockStyle.Top, Height = 20 };
            fileProgressLabel = new Label { Dock = DockStyle.Top, Height = 32, Text = "Downloading the DEF file...", TextAlign = ContentAlignment.MiddleLeft };
            // The label is added after the bar, so it docks above the bar.
            downloadPage.Controls.Add(fileProgressBar);
            downloadPage.Controls.Add(fileProgressLabel);

            errorPage = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
            errorLabel = new Label { Dock = DockStyle.Fill, ForeColor = Color.Firebrick, TextAlign = ContentAlignment.MiddleLeft };
            var closeButton = new Button { Text = "Close", Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            // The offset is taken from the panel's width at construction. The right and bottom
            // anchor then keep the button at that distance as docking resizes the panel.
            closeButton.Location = new Point(buttonPanel.Width - closeButton.Width - 8, 6);
            closeButton.Click += (sender, e) => CloseForm();
            buttonPanel.Controls.Add(closeButton);
            errorPage.Controls.Add(errorLabel);
            errorPage.Controls.Add(buttonPanel);

            // Fill panels go first so the top label docks above them.
            Controls.Add(waitingPage);
            Controls.Add(downloadPage);
            Controls.Add(errorPage);
            Controls.Add(ecuInfoLabel);
            Size = new Size(414, 292);

            // The view starts on the waiting page until the controller moves it on.
            ShowPage(waitingPage);
        }

        public void SetECUInfo(DEFInfo info) => this.InvokeIfRequired(() =>
        {
            // A null info clears the label. Placeholder {3} is the newline, giving three lines:
            // product, model and version.
            ecuInfoLabel.Text = info == null
                ? string.Empty
                : string.Format("Product: {0}{3}Model: {1}{3}Version: {2}", info.ProductName, info.ModelName, info.Version, Environment.NewLine);
        });

        public void CloseForm() => this.InvokeIfRequired(() =>
        {
            // Does nothing when the control is not hosted on a form.
            ParentForm?.Close();
            if (Type.GetType("Mono.Runtime") != null) ParentForm?.Dispose(); // Mono's Close passes over a disabled form, or one behind another modal form
        });

        public void ShowWaitingPage() => this.InvokeIfRequired(() => ShowPage(waitingPage));

        public void ShowDownloadPage() => this.InvokeIfRequired(() =>
        {
            // Starts each download from an empty bar.
            fileProgressBar.Value = 0;
            ShowPage(downloadPage);
        });

        /// <summary>
        /// Modal; the calling thread waits until the message is dismissed.
        /// </summary>
        public void ShowSuccessMessage(string info) => this.InvokeIfRequired(() =>
        {
            // The label also keeps the message, so it stays visible after the box is dismissed.
            fileProgressLabel.Text = info;
            MessageBox.Show(this, info, ParentForm?.Text ?? string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Information);
        });

        public void ShowErrorPage(string error) => this.InvokeIfRequired(() =>
        {
            errorLabel.Text = error;
            ShowPage(errorPage);
        });

        public void ReportFileProgress(int progress, int total) => this.InvokeIfRequired(() =>
        {
            // Maximum is set first so the clamp uses the new limit, and a total of 0 still gives a
            // valid range. For example, progress 150 of 100 shows 100, progress -5 shows 0, and a
            // total of 0 gives a maximum of 1 with value 0.
            fileProgressBar.Maximum = Math.Max(1, total);
            fileProgressBar.Value = Math.Max(0, Math.Min(fileProgressBar.Maximum, progress));
        });

        private void ShowPage(Panel page)
        {
            // Each panel compares itself with the requested page, so only the matching panel is
            // shown.
            waitingPage.Visible = page == waitingPage;
            downloadPage.Visible = page == downloadPage;
            errorPage.Visible = page == errorPage;
        }
    }
}
