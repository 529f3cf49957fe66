namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// A frame sent to the unit; the counterpart of IMessageResponse.
    /// </summary>
    public interface IMessageRequest : IMessageFrame
    {
    }

    public interface IEntityMessageRequest : IMessageRequest, IEntity
    {
    }

    public interface IEntityMessageResponse : IMessageResponse, IEntity
    {
    }
}
