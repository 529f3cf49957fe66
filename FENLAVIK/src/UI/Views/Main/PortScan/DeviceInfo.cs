/*
 * Holds what a port scan reports for one device, its port, model, product and version strings,
 * stored as given without checks.
 */
namespace FENLAVIK.UI.Views.Main.PortScan
{
    public class DeviceInfo
    {
        public string Port { get; private set; }
        public string Model { get; private set; }
        public string Product { get; private set; }
        public string Version { get; private set; }

        public DeviceInfo(string port, string model, string product, string version)
        {
            Port = port;
            Model = model;
            Product = product;
            Version = version;
        }
    }
}
