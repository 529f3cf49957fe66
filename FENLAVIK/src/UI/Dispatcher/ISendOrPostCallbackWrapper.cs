/*
 * A wrapped callback that can be cancelled by calling Cancel.
 */
namespace FENLAVIK.UI.Dispatcher
{
	public interface ISendOrPostCallbackWrapper
	{
		void Cancel();
	}
}
