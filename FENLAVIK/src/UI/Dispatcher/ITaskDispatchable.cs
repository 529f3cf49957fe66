/*
 * Exposes a read-only TaskDispatcher property.
 */
namespace FENLAVIK.UI.Dispatcher
{
	public interface ITaskDispatchable
	{
		TaskDispatcher TaskDispatcher { get; }


	}
}
