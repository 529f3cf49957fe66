/*
 * Extends IDevice with a single extra operation that sets the serial baud rate.
 */
namespace FENLAVIK.Comms.Devices.Serial
{
	public interface ISerialDevice : IDevice
	{
		void SetBaudRate(int baudRate);
	}
}
