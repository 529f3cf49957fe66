/*
 * Marks anything that has a settable 16-bit unsigned id, from 0 to 65535.
 */
namespace FENLAVIK.Comms.Messages
{
	public interface IEntity
	{
		ushort Id { get; set; }
	}
}
