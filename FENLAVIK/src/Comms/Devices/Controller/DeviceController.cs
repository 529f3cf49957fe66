/*
 * Wraps a device model with two operations. Connect opens the device, retrying once, and asks it
 * for its model name, product name and version. Disconnect closes the device and reports whether
 * that worked.
 */
using FENLAVIK.Comms.Devices.Model;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Util.Log;
using System;
using System.Reflection;

namespace FENLAVIK.Comms.Devices.Controller
{
    /// <summary>
    /// Immutable result of Connect, holding the three strings taken from the info reply.
    /// </summary>
    public class DeviceInfo
    {
        public string ModelName
        {
            get;
            private set;
        }
        public string ProductName
        {
            get;
            private set;
        }
        public string Version
        {
            get;
            private set;
        }

        public DeviceInfo(string modelName, string productName, string version)
        {
            this.ModelName = modelName;
            this.ProductName = productName;
            this.Version = version;
        }
    }

    public class DeviceController
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];
        public IDeviceModel DeviceModel {

            get;
            private set;
        }

        public DeviceController(IDeviceModel deviceModel)
        {
            DeviceModel = deviceModel;
        }

        /// <summary>
        /// Returns null when anything throws, which is logged, and also when the reply isn't a
        /// GetECUInfoResponse; in that second case the device is left open.
        /// </summary>
        public DeviceInfo Connect()
        {
            try
            {
                DeviceModel.OpenForced();
                GetECUInfoResponse response = DeviceModel.WriteMessageForced(new GetECUInfoRequest()) as GetECUInfoResponse;
                if (response != null)
                {
                    return new DeviceInfo(response.modelName, response.productName, response.version);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name + ":" +
                    $"Force open failed." + 
                    $"Exception: {e.ToString()}");
            }
            return null;
        }

        /// <summary>
        /// Any exception from Close is swallowed and becomes false; it is neither logged nor
        /// rethrown.
        /// </summary>
        public bool Disconnect()
        {
            bool disconnect = true;
            try
            {
                DeviceModel.Close();
            }
            catch(Exception)
            {
                disconnect = false;
            }

            return disconnect;
        }
    }
}
