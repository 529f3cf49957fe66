/*
 * Builds system response messages. The command byte at index picks one of seven response types,
 * among them ECU info, hash, factory reset, race unlock, password lock get and set, and real-time
 * clock set. The bytes after the command form the payload, and an unknown command gives null.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Sys;

using System.Linq;

namespace FENLAVIK.Comms.Messages.Factory.Class {
    class SysResponseFactory : IMessageFactory {
        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {
            MessageFrame messageFrame = null;
            // The payload starts just after the command byte and goes to the end of the buffer, so
            // it includes any bytes that follow this frame in the same array.
            var myPayload = bytes.Skip(index + 1).ToArray();
            // The cast checks nothing, so bytes without a named value drop through every branch.
            var myCommand = (SysCommand)bytes[index];

            if (SysCommand.GetECUInfo == myCommand) {
                messageFrame = new GetECUInfoResponse(myPayload);
            }
            else if (SysCommand.GetHash == myCommand) {
                messageFrame = new GetHashResponse(myPayload);
            }
            else if (SysCommand.FactoryReset == myCommand) {
                messageFrame = new FactoryResetResponse(myPayload);
            }
            else if (SysCommand.RaceUnlock == myCommand) {
                messageFrame = new RaceUnlockResponse(myPayload);
            }
            else if (SysCommand.PWLockGetState == myCommand) {
                messageFrame = new PWLockGetStateResponse(myPayload);
            }
            else if (SysCommand.PWLockSetState == myCommand) {
                messageFrame = new PWLockSetStateResponse(myPayload);
            }
            else if (SysCommand.SetRTC == myCommand) {
                messageFrame = new SetRTCResponse(myPayload);
            }

            return messageFrame;
        }

        #endregion
    }
}
