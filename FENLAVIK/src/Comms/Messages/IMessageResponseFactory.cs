/*
 * Contract that turns an untyped data object into a response MessageFrame.
 */
namespace FENLAVIK.Comms.Messages
{
    internal interface IMessageResponseFactory
    {
        MessageFrame CreateResponse(object data);
    }
}
