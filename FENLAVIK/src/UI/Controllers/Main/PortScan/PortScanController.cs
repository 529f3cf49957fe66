/*
 * Runs a port-scan dialog that probes each serial port the scanner reports and lists the ones
 * where a device answers. The constructor wires the view and scanner events, starts the scanner
 * and then shows the dialog. Each available port is tried at the default baud rate and, failing
 * that, at the slow rate. Removed ports drop their entries. When the view is disposed, the scanner
 * is stopped, the handlers are detached and the last selected port, possibly null, is handed to
 * the model.
 */
using System.Collections.Generic;

using FENLAVIK.UI.Model.Main.PortScan;
using FENLAVIK.UI.Views.Main.PortScan;
using FENLAVIK.Comms.Model.Devices;
using FENLAVIK.Comms.Devices.Serial;
using FENLAVIK.Comms.Devices.Controller;
using FENLAVIK.Comms.Devices.Model;
using System;
using FENLAVIK.Util.Log;
using DeviceInfo = FENLAVIK.UI.Views.Main.PortScan.DeviceInfo;

namespace FENLAVIK.UI.Controllers.Main.PortScan
{
    public class PortScanController
    {
        private static readonly ILogger Logger = LogRepository.Instance["Core"];

        private string selectedPort;
        private IPortScanView View { get; set; }
        private IPortScanModel Model { get; set; }

        /// <summary>
        /// Mirrors the entries added to the view, so that a removed port can be matched to the
        /// entries that must be taken out of it.
        /// </summary>
        private List<DeviceInfo> Devices = new List<DeviceInfo>();

        public PortScanController(IPortScanView view, IPortScanModel model)
        {
            View = view;
            Model = model;

            // Clears the checking indicator before any probe runs; each probe sets it to its own
            // port and resets it to null when done.
            View.CheckingPort(null);
            View.PortSelected += OnViewPortSelected;
            View.Disposed += OnViewDisposed;

            Model.PortScanner.PortAvailable += OnPortAvailable;
            Model.PortScanner.PortRemoved += OnPortRemoved;
            // Started only after both scanner handlers are attached, so port events raised once
            // scanning runs reach both handlers.
            Model.PortScanner.Start();

            View.ShowDialog();
        }

        private void OnPortRemoved(object sender, PortScannerEventArgs args)
        {

            string port = args.Port;
            // Matches are gathered first and removed in a second loop, because removing from
            // Devices while a foreach enumerates it would throw. Every entry on the port is
            // removed, including duplicates for that port.
            List<DeviceInfo> removeList = new List<DeviceInfo>();
            foreach (DeviceInfo device in Devices)
            {
                if (device.Port.Equals(port))
                {
                    removeList.Add(device);
                }
            }
            foreach (DeviceInfo device in removeList)
            {
                Devices.Remove(device);
                View.RemoveDevice(device);
            }

        }

        private void OnPortAvailable(object sender, PortScannerEventArgs args)
        {
            string port = args.Port;

            bool found = false;
            try
            {
                View.CheckingPort(port);

                SerialDevice serialDevice = new SerialDevice(port);

                DeviceController deviceController = new DeviceController(new DeviceModel(serialDevice));
                Comms.Devices.Controller.DeviceInfo info = deviceController.Connect();
                // Disconnects before the retry so that the second controller can open the port.
                // It comes before the device is listed too, so that a Connect chosen at once finds the port free.
                deviceController.Disconnect();
                if (info != null)
                {
                    found = true;
                    DeviceInfo device = new DeviceInfo(port, info.ModelName, info.ProductName, info.Version);                        
                    View.AddDevice(device);
                    Devices.Add(device);
                }

                // The retry reuses the same serial device with its baud rate lowered to the slow
                // rate, under a fresh controller.
                if (!found)
                {
                    serialDevice.SetBaudRate(Comms.Channels.SerialPortBuilder.SLOW_BAUD_RATE);
                    var retryDeviceController = new DeviceController(new DeviceModel(serialDevice));
                    info = retryDeviceController.Connect();
                    retryDeviceController.Disconnect();
                    if (info != null)
                    {
                        found = true;
                        DeviceInfo device = new DeviceInfo(port, info.ModelName, info.ProductName, info.Version);                        
                        View.AddDevice(device);
                        Devices.Add(device);
                    }
                }
            }
            finally
            {
                // Runs even if a Connect throws, so the checking indicator is cleared after every
                // probe. A port where no device was found, including one whose probe threw, gets
                // its event marked cancelled.
                View.CheckingPort(null);
                if (!found)
                {
                    args.Cancel = true;
                }
            }
            
        }

        private void OnViewPortSelected(object sender, DeviceInfo port)
        {
            // A null selection leaves selectedPort null, and that null is what SelectPort later
            // receives.
            selectedPort = port?.Port;
        }

        private void OnViewDisposed(object sender, System.EventArgs e)
        {
  
            Model.PortScanner.Stop();

            View.Disposed -= OnViewDisposed;
            View.PortSelected -= OnViewPortSelected;
            Model.PortScanner.PortAvailable -= OnPortAvailable;
            Model.PortScanner.PortRemoved -= OnPortRemoved;

            // The selection is reported only after the scanner is stopped and all four handlers
            // are detached.
            Model.SelectPort(selectedPort);
        }
    }
}
