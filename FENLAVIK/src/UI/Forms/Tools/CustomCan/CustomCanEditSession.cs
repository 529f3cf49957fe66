/*
 * Wraps one driver model from the loaded device data model for the Custom CAN editor. The
 * constructor finds the driver with id 8253 and decodes its private data into Config once, and
 * SaveAndStore writes Config back the other way, so edits to Config reach the driver only through
 * SaveAndStore. Link readings go through the device data model by id. RequestReservedIds either
 * works out the reserved IDs locally and emits them as a global event, or sends a request frame to
 * the device.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Util.Events;
using FENLAVIK.UI.Model.Main;
using System;

namespace FENLAVIK.UI.Forms.Tools.CustomCan
{
    /// <summary>
    /// Binds the Custom CAN editor to the Custom CAN driver and the data links it exposes
    /// (message states, status, RX/TX counters, configuration error).
    /// </summary>
    internal sealed class CustomCanEditSession
    {
        /// <summary>
        /// Data link ids read through ReadLink and checked with ResolveLink; LinkStatus is the one
        /// DescribeStatus turns into text.
        /// </summary>
        public const ushort LinkMsgStates = 2331;
        public const ushort LinkStatus = 2332;
        public const ushort LinkRxCount = 2333;
        public const ushort LinkTxCount = 2334;
        public const ushort LinkCfgErr = 2335;

        public IApplicationModel ApplicationModel { get; }
        public DriverModel Driver { get; }
        public CustomCanConfig Config { get; }
        public bool WasReset { get; }

        public CustomCanEditSession(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            // If DeviceDataModel is null the null-conditional gives a null driver, so a missing
            // model and a missing driver both end in the InvalidOperationException below.
            var driver = applicationModel.DeviceDataModel?.GetDriverModel(8253);
            if (driver == null) throw new InvalidOperationException("Custom CAN driver not present in the loaded model.");
            Driver = driver;
            Config = CustomCanConfig.Decode(Driver.GetPrivateData());
            WasReset = Config.WasReset;
        }

        public void SaveAndStore()
        {
            // Config is encoded back into the driver's private data before Store, so the store
            // works on the current edits.
            Driver.SetPrivateData(Config.Encode());
            Driver.Store();
        }

        public bool ResolveLink(ushort linkId)
        {
            return ApplicationModel.DeviceDataModel?.GetDataLink(linkId) != null;
        }

        public void RequestReservedIds()
        {
            // Offline, the reserved IDs come from the CAN settings driver in the local model and
            // are emitted at once; online, only a request frame is sent here.
            if (ApplicationModel.DeviceStatus.DeviceCommsStatus.Equals(DeviceCommsStatus.OFFLINE_MODE))
            {
                var result = OemStreamReservedIds.GetForCanSettings(
                    ApplicationModel.DeviceDataModel?.GetDriverModel(DriverModel.DRV_CAN_SETTINGS_ID));
                EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.CustomCanReservedIds, this, result);
            }
            else
            {
                ApplicationModel.ProtocolService.SendMessageFrame(new GetCanReservedIdsRequest());
            }
        }

        public float ReadLink(ushort linkId)
        {
            var model = ApplicationModel.DeviceDataModel?.GetDataLink(linkId);
            // A missing link reads as 0f, which DescribeStatus shows as "Off".
            return model == null ? 0f : model.Value;
        }

        public string DescribeStatus()
        {
            // The cast drops the fraction, so a reading of 1.7 gives 1 and shows "Active"; any
            // value other than 1 or 2 shows "Off".
            switch ((int)ReadLink(LinkStatus))
            {
                case 1: return "Active";
                case 2: return "Bitrate change pending — power-cycle the ECU to apply";
                default: return "Off";
            }
        }

        /// <summary>Reserved OEM-stream ID row for the filter table.</summary>
        internal sealed class ReservedStreamRow
        {
            public uint Id;
            public bool Secondary;
            public override string ToString()
            {
                // For Id 0x1A with Secondary set this gives "0x01A — OEM secondary stream"; X3
                // pads to three hex digits, and longer ids print in full.
                return string.Format("0x{0:X3} — OEM {1}stream", Id, Secondary ? "secondary " : "");
            }
        }
    }
}
