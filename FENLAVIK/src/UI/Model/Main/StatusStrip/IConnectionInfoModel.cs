using System;
using System.Collections.Generic;
using FENLAVIK.Comms.Channels;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// The port picker and connection label of the status strip.
    /// </summary>
    public interface IConnectionInfoModel
    {
        IApplicationModel ApplicationModel { get; }

        /// <summary>
        /// The selected channel; setting it reconnects only when a channel is already open or
        /// retrying.
        /// </summary>
        IDeviceChannel DeviceChannel { get; set; }

        event EventHandler DeviceChannelChanged;

        IEnumerable<IDeviceChannel> GetDevices();

        void Connect();
    }
}
