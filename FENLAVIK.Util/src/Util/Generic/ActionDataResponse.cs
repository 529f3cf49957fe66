/*
 * Pairs a success flag and message with a typed payload. Constructors given no data leave Data as
 * default(T), which is null for reference types and zero for numbers. Constructors given an
 * IActionResponse copy its flag and message.
 */
namespace FENLAVIK.Util.Generic
{
    public class ActionDataResponse<T> : ActionResponse, IActionDataResponse<T>
    {
        public T Data { get; private set; }

        public ActionDataResponse(bool success) : base(success)
        {
            Data = default(T);
        }

        public ActionDataResponse(bool success, T data) : base(success)
        {
            Data = data;
        }

        public ActionDataResponse(bool success, string message, T data) : base(success, message)
        {
            Data = data;
        }

        public ActionDataResponse(IActionResponse response) : base(response)
        {
            Data = default(T);
        }

        public ActionDataResponse(IActionResponse response, T data) : base(response)
        {
            Data = data;
        }
    }
}
