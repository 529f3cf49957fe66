/*
 * Reports the result of an operation as a success flag and a message, and the interfaces also
 * declare a variant that carries data. All setters are private, so SUCCESS is one shared instance
 * that outside callers cannot alter. When no message is given, Message is an empty string rather
 * than null.
 */
using System;

namespace FENLAVIK.Util.Generic
{
    public interface IActionResponse
    {
        bool IsSuccessful { get; }
        String Message { get; }
    }

    public interface IActionDataResponse<T> : IActionResponse
    {
        T Data { get; }
    }

    public class ActionResponse : IActionResponse
    {
        public static readonly ActionResponse SUCCESS = new ActionResponse(true);

        public bool IsSuccessful { get; private set; }
        public String Message { get; private set; }

        public ActionResponse(bool success)
        {
            IsSuccessful = success;
            Message = String.Empty;
        }

        public ActionResponse(bool success, String message)
        {
            IsSuccessful = success;
            Message = message;
        }

        public ActionResponse(IActionResponse response)
        {
            IsSuccessful = response.IsSuccessful;
            Message = response.Message;
        }
    }
}
