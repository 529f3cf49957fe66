/*
 * Event data that pairs a device status with a text message; the constructor sets both, and they
 * are read-only from outside.
 */
using System;

namespace FENLAVIK.Comms {
    public class CommsStatusEventArgs : EventArgs {
        public string Message { get; protected set; }
        public DeviceStatus Status { get; protected set; }

        public CommsStatusEventArgs(DeviceStatus status, string message) {
            this.Message = message;
            this.Status = status;
        }
    }
}
