namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// Visits requests and responses alike; each frame's Accept calls the Visit of its own side.
    /// </summary>
    public interface IMessageVisitor<out T> : IMessageRequestVisitor<T>, IMessageResponseVisitor<T>
    {
    }

    public interface IMessageVisitor : IMessageVisitor<object>
    {
    }

    public interface IMessageRequestVisitor : IMessageRequestVisitor<object>
    {
    }

    public interface IMessageResponseVisitor : IMessageResponseVisitor<object>
    {
    }
}
