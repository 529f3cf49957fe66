namespace FENLAVIK.UI.Forms.Help.Resources
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using FENLAVIK.UI.Views.Help.Resources;
    using FENLAVIK.Xml.Model.Net.Resources;

    public partial class DEFDownloaderForm : Form, IDEFDownloaderView, IDownloadProgressView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        private DEFDownloaderControl defDownloaderControl;

        /// <inheritdoc />
        public DEFDownloaderForm()
        {
            this.InitializeComponent();
        }

        /// <inheritdoc />
        event System.EventHandler IDEFDownloaderView.Load
        {
            add => this.Load += value;
            remove => this.Load -= value;
        }

        /// <inheritdoc />
        public void SetECUInfo(DEFInfo info) => ((IDEFDownloaderView)this.defDownloaderControl).SetECUInfo(info);

        /// <inheritdoc />
        public void CloseForm() => ((IDEFDownloaderView)this.defDownloaderControl).CloseForm();

        /// <inheritdoc />
        public void ShowDownloadPage() => ((IDEFDownloaderView)this.defDownloaderControl).ShowDownloadPage();

        /// <inheritdoc />
        public void ShowSuccessMessage(string info) => ((IDEFDownloaderView)this.defDownloaderControl).ShowSuccessMessage(info);

        /// <inheritdoc />
        public void ShowErrorPage(string error) => ((IDEFDownloaderView)this.defDownloaderControl).ShowErrorPage(error);

        /// <inheritdoc />
        public void ReportFileProgress(int progress, int total) => ((IDownloadProgressView)this.defDownloaderControl).ReportFileProgress(progress, total);

        /// <inheritdoc />
        public void ShowWaitingPage() => ((IDEFDownloaderView)this.defDownloaderControl).ShowWaitingPage();

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DEFDownloaderForm));
            this.defDownloaderControl = new FENLAVIK.UI.Forms.Help.Resources.DEFDownloaderControl();
            this.SuspendLayout();
            // 
            // defDownloaderControl
            // 
            this.defDownloaderControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.defDownloaderControl.Location = new System.Drawing.Point(0, 0);
            this.defDownloaderControl.Name = "defDownloaderControl";
            this.defDownloaderControl.Size = new System.Drawing.Size(414, 292);
            this.defDownloaderControl.TabIndex = 0;
            // 
            // DEFDownloaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(414, 292);
            this.Controls.Add(this.defDownloaderControl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(430, 330);
            this.MinimumSize = new System.Drawing.Size(430, 330);
            this.Name = "DEFDownloaderForm";
            this.Text = "Updating DEF";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
