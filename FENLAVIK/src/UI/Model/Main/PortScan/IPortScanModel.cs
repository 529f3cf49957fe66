using FENLAVIK.Comms.Model.Devices;
using System;

namespace FENLAVIK.UI.Model.Main.PortScan
{
    /// <summary>
    /// Scans for serial ports and connects to the one the user selects.
    /// </summary>
    public interface IPortScanModel
    {
        event EventHandler<string> PortSelected;

        IPortScanner PortScanner { get; }

        void SelectPort(string port);
    }
}
