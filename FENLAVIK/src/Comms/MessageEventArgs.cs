/*
 * Event data carrying one message frame, which the constructor sets and handlers read but cannot
 * replace.
 */
using System;
using FENLAVIK.Comms.Messages;

namespace FENLAVIK.Comms {
    public class MessageEventArgs : EventArgs {
        public MessageFrame MessageFrame { get; protected set; }

        public MessageEventArgs(MessageFrame messageFrame) {
            this.MessageFrame = messageFrame;
        }
    }
}
