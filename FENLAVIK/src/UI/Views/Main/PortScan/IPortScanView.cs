/*
 * Port scan dialog. The presenter sets, adds or removes found devices and shows which port is
 * being checked, and the view reports the chosen device.
 */
using System;

namespace FENLAVIK.UI.Views.Main.PortScan
{
    public interface IPortScanView
    {
        event EventHandler Disposed;
        event EventHandler<DeviceInfo> PortSelected;

        void SetDevices(DeviceInfo[] items);
        void AddDevice(DeviceInfo items);
        void RemoveDevice(DeviceInfo items);
        void CheckingPort(string port);
        void ShowDialog();

        void CloseForm();
    }
}
