using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Channels;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// Follows the protocol service's selected channel. At start the last used port, when it is
    /// still present, becomes the selection, so the first Connect goes to it.
    /// </summary>
    public class ConnectionInfoModel : IConnectionInfoModel
    {
        private IDeviceChannel deviceChannel;

        public event EventHandler DeviceChannelChanged;

        public IApplicationModel ApplicationModel { get; private set; }

        public IDeviceChannel DeviceChannel
        {
            get => deviceChannel;
            // The service ignores null and raises SelectedDeviceChannelChanged, which updates the
            // field and this model's event.
            set => ApplicationModel.ProtocolService.SetSelectedDevice(value);
        }

        public ConnectionInfoModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            ApplicationModel.ProtocolService.SelectedDeviceChannelChanged += ProtocolService_SelectedDeviceChannelChanged;

            IDeviceChannel lastUsed = ApplicationModel.ProtocolService.GetDefault();
            if (lastUsed != null)
            {
                ApplicationModel.ProtocolService.SetSelectedDevice(lastUsed);
            }
        }

        /// <summary>
        /// The serial ports present now; the offline channel is never listed.
        /// </summary>
        public IEnumerable<IDeviceChannel> GetDevices()
        {
            return ApplicationModel.ProtocolService.GetDevices();
        }

        /// <summary>
        /// Connects to the selected channel unless already connected, open or retrying.
        /// </summary>
        public void Connect()
        {
            ApplicationModel.ProtocolService.Connect();
        }

        private void ProtocolService_SelectedDeviceChannelChanged(object sender, IDeviceChannel e)
        {
            deviceChannel = e;
            DeviceChannelChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
