/*
 * A mutable struct holding one CAN message id and three stream flags.
 */
namespace FENLAVIK.Comms.Messages.Drivers
{
	/// <summary>
	/// Because this is a struct, assignment copies it, so changing a copy taken from a list element
	/// leaves the stored value unchanged.
	/// </summary>
	public struct ReservedCanId
	{
		public uint MessageId;
		public bool StreamReceives;
		public bool StreamTransmits;
		public bool SecondaryStream;
	}
}
