using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Main.PortScan;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Main.PortScan
{
    /// <summary>
    /// Lists the devices the port scan finds. The scan reports from its own thread, so every view
    /// method runs on the UI thread. The chosen device is reported through PortSelected; closing
    /// without Connect reports none.
    /// </summary>
    public class PortScanForm : Form, IPortScanView
    {
        private readonly ListView deviceList = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false, BackColor = Theme.Surface, ForeColor = Theme.TextPrimary };
        private readonly Label statusLabel = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private bool accepted;

        public event EventHandler<DeviceInfo> PortSelected;

        public PortScanForm()
        {
            Text = Strings.MainMenuAutoDetect;
            ClientSize = new Size(460, 240);
            MinimizeBox = false;
            MaximizeBox = false;
            // Opened at start, before the main window shows, so it is centred on the screen.
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Theme.ApplicationBackColour;
            ForeColor = Theme.ForeTextColor;

            deviceList.Columns.Add("Port", 90);
            deviceList.Columns.Add("Product", 120);
            deviceList.Columns.Add("Model", 120);
            deviceList.Columns.Add("Version", 100);
            deviceList.SelectedIndexChanged += (sender, e) => PortSelected?.Invoke(this, SelectedDevice);
            deviceList.DoubleClick += (sender, e) => { if (SelectedDevice != null) Accept(); };

            var connectButton = new Button { Text = "Connect", Dock = DockStyle.Right, Width = 90 };
            var cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Right, Width = 90 };
            connectButton.Click += (sender, e) => Accept();
            cancelButton.Click += (sender, e) => CloseForm();
            var buttonPanel = new Panel { Dock = DockStyle.Bottom, Height = 32, Padding = new Padding(4) };
            buttonPanel.Controls.Add(connectButton);
            buttonPanel.Controls.Add(cancelButton);

            Controls.Add(deviceList);
            Controls.Add(statusLabel);
            Controls.Add(buttonPanel);
            ThemeApplicator.ApplyControlTree(this);
            AcceptButton = connectButton;
            CancelButton = cancelButton;
        }

        private void Accept()
        {
            accepted = true;
            CloseForm();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (!accepted) PortSelected?.Invoke(this, null);
            base.OnFormClosed(e);
        }

        private DeviceInfo SelectedDevice
        {
            get { return deviceList.SelectedItems.Count > 0 ? deviceList.SelectedItems[0].Tag as DeviceInfo : null; }
        }

        public void SetDevices(DeviceInfo[] items)
        {
            this.InvokeIfRequired(() =>
            {
                deviceList.Items.Clear();
                foreach (DeviceInfo item in items) AddDevice(item);
            });
        }

        public void AddDevice(DeviceInfo item)
        {
            this.InvokeIfRequired(() =>
            {
                deviceList.Items.Add(new ListViewItem(new[] { item.Port, item.Product, item.Model, item.Version }) { Tag = item });
                // The first device found is preselected, so Connect works without a click.
                if (deviceList.Items.Count == 1) deviceList.Items[0].Selected = true;
            });
        }

        public void RemoveDevice(DeviceInfo item)
        {
            this.InvokeIfRequired(() =>
            {
                foreach (ListViewItem listItem in deviceList.Items)
                {
                    if (listItem.Tag == item)
                    {
                        listItem.Remove();
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// A null port means no port is being probed at the moment.
        /// </summary>
        public void CheckingPort(string port)
        {
            this.InvokeIfRequired(() => statusLabel.Text = port == null ? "Scanning for devices..." : "Checking " + port + "...");
        }

        /// <summary>
        /// Blocks until the form closes, then disposes it, so Disposed tells the presenter the
        /// dialog is gone.
        /// </summary>
        void IPortScanView.ShowDialog()
        {
            this.InvokeIfRequired(() =>
            {
                ShowDialog();
                Dispose();
            });
        }

        public void CloseForm()
        {
            this.InvokeIfRequired(() => Close());
        }
    }
}
