/*
 * Abstract base for the per-class command enumerations; it only passes each byte code and name on
 * to Enumeration.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public abstract class MessageCommand : Enumeration
    {
        protected MessageCommand(byte value, string name) : base(value, name) { }
    }
}
