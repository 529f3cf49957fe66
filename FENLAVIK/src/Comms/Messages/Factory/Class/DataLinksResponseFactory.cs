/*
 * Handles data-links response frames by returning null for every input, so no message object is
 * produced for this class.
 */
using FENLAVIK.Comms.Messages.Enumerations.Commands;


namespace FENLAVIK.Comms.Messages.Factory.Class {
    class DataLinksResponseFactory : IMessageFactory {

        #region IMessageFactory

        public MessageFrame createMessage(byte[] bytes, int index) {

            return null;
        }

        #endregion
    }
}
