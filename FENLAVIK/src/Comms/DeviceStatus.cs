/*
 * Pairs a communication state value with a display message and provides shared instances for the
 * common device states. Equality, hashing and the == and != operators look only at the state
 * value. Two instances with the same state but different messages therefore count as equal.
 */
namespace FENLAVIK.Comms 
{

    /// <summary>
    /// Device communication status.
    ///  eg: Disconnected, Initializing, Connected, ...
    /// </summary>
    public class DeviceStatus
    {
        #region statics
        /// <summary>
        /// Shared instances that callers compare against; a newly built instance with the same
        /// state still equals these.
        /// </summary>
        public static DeviceStatus CLOSED = new DeviceStatus(DeviceCommsStatus.CLOSED, "Disconnected");
        public static DeviceStatus UNKNOWN = new DeviceStatus(DeviceCommsStatus.UNKNOWN, "Unknown");
        public static DeviceStatus OPENED = new DeviceStatus(DeviceCommsStatus.OPENED, "Port Opened");
        public static DeviceStatus CONNECTED =  new DeviceStatus(DeviceCommsStatus.CONNECTED, "Connected");
        public static DeviceStatus INITIALIZING = new DeviceStatus(DeviceCommsStatus.INITIALIZING, "Initializing");
        public static DeviceStatus OFFLINE = new DeviceStatus(DeviceCommsStatus.OFFLINE_MODE, "Offline");
        public static DeviceStatus WAITING_TO_RECONNECT = new DeviceStatus(DeviceCommsStatus.WAITING_TO_RECONNECT, "Reconnecting");
        #endregion
        /// <summary>
        /// Gets the device status.
        /// </summary>
        /// <value>
        /// The device status.
        /// </value>
        public DeviceCommsStatus DeviceCommsStatus { get; private set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; private set; }

        public DeviceStatus(DeviceCommsStatus status, string message)
        {
            this.DeviceCommsStatus = status;
            this.Message = message;
        }

        public static bool operator == (DeviceStatus obj1, DeviceStatus obj2)
        {
            // ReferenceEquals avoids re-entering this overloaded operator. Two nulls are equal,
            // and a single null is unequal to anything.
            if (ReferenceEquals(obj1, null) || ReferenceEquals(obj2, null))
            {
                return ReferenceEquals(obj1, obj2);
            }
            return obj1.DeviceCommsStatus == obj2.DeviceCommsStatus;
        }

        public static bool operator != (DeviceStatus obj1, DeviceStatus obj2)
        {
            return !(obj1 == obj2);
        }

        /// <summary>
        /// Also matches a boxed DeviceCommsStatus, so status.Equals(DeviceCommsStatus.CONNECTED) is
        /// true when the states agree. The message is never compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            DeviceStatus tmp = obj as DeviceStatus;
            if (!ReferenceEquals(tmp, null))
            {
                return this.DeviceCommsStatus.Equals(tmp.DeviceCommsStatus);
            }
            else if (obj is DeviceCommsStatus)
            {
                DeviceCommsStatus value = (DeviceCommsStatus)obj;
                return this.DeviceCommsStatus.Equals(value);
            }
            return false;
        }
        /// <summary>
        /// Hashes the state alone, matching Equals, so instances with the same state share a hash
        /// key.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DeviceCommsStatus.GetHashCode();
        }
    }
}
