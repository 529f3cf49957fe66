/*
 * Describes an operation's outcome: success flag, message, and a typed result.
 */
namespace FENLAVIK.Util.Generic {
  public interface IActionDataResponse<T> : IActionResponse {
    T Data { get; }
  }

  public interface IActionResponse {
    bool IsSuccessful { get; }
    string Message { get; }
  }
}
