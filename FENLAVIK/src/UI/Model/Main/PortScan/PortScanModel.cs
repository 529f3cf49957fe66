/*
 * Owns a port scanner and connects the protocol service to the device channel whose id matches a
 * chosen port, then announces the choice through PortSelected.
 */
using System;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Model.Devices;
using FENLAVIK.UI.Model.Main.PortScan;
using FENLAVIK.ExtensionMethods.Generic;

namespace FENLAVIK.UI.Model.Main.PortScan
{
    public class PortScanModel : IPortScanModel
    {
        public event EventHandler<string> PortSelected;
        public IPortScanner PortScanner { get; private set; }
        private IApplicationModel ApplicationModel { get; set; }

        public PortScanModel(IApplicationModel applicationModel)
        {
            this.ApplicationModel = applicationModel;

            PortScanner = new PortScanner();
        }

        /// <summary>
        /// A null port or one with no matching device does nothing and raises no event; only the
        /// first matching channel is connected.
        /// </summary>
        public void SelectPort(string port)
        {
            if(port != null)
            {
                foreach (IDeviceChannel dev in this.ApplicationModel.ProtocolService.GetDevices())
                {
                    if (dev.DeviceId.Equals(port))
                    {
                        this.ApplicationModel.ProtocolService.ConnectTo(dev);

                        this.InvokeSafe(PortSelected, this, port);

                        return;
                    }
                }
            }

        }
    }
}
