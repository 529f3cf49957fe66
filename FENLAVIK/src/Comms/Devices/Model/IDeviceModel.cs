/*
 * Message-level device contract: open or close the link, read one IMessageFrame, or write a
 * request frame and get a frame back from the same call, with read and write timeouts.
 */
using FENLAVIK.Comms.Messages;

namespace FENLAVIK.Comms.Devices.Model
{
	public interface IDeviceModel
	{
		bool IsOpen { get; }

		void Open();

		void OpenForced();

		void Close();

		IMessageFrame ReadMessage();

		IMessageFrame WriteMessage(IMessageFrame request);

		IMessageFrame WriteMessageForced(IMessageFrame request);

		void SetReadTimeout(int timeout);

		void SetWriteTimeout(int timeout);
	}
}
