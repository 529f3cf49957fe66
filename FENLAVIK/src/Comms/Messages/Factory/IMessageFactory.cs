/*
 * Builds a concrete MessageFrame from a byte array, starting at the given index.
 */
namespace FENLAVIK.Comms.Messages.Factory
{
	public interface IMessageFactory
	{
		MessageFrame createMessage(byte[] bytes, int index);
	}
}
