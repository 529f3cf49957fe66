/*
 * Model-level result codes. Values 0 to 4 share their numbers with RspStatus, and None is 255.
 */
namespace FENLAVIK.Models.Events
{
    public enum OperationStatus
    {
        Success = 0,
        Failure = 1,
        InvalidParam = 2,
        UnsupportedRequest = 3,
        InsufficientMemory = 4,
        None = 255
    }
}
