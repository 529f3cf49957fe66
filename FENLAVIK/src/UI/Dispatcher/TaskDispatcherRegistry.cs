/*
 * Keeps one process-wide pair of dispatchers on the same synchronization context: a fast one
 * ticking every 100 ms and a slow one every 500 ms. Init must run before the getters are used,
 * because they return null until then.
 */
using System;
using System.Threading;

namespace FENLAVIK.UI.Dispatcher
{
    public class TaskDispatcherRegistry
    {
        public static TaskDispatcherRegistry INSTANCE = new TaskDispatcherRegistry();

        private TaskDispatcher UIHighSpeedDispatcher { get; set; }

        private TaskDispatcher UILowSpeedDispatcher { get; set; }

        private TaskDispatcherRegistry()
        {

        }

        public TaskDispatcher GetHighSpeedDispatcher()
        {
            return UIHighSpeedDispatcher;
        }

        public TaskDispatcher GetLowSpeedDispatcher()
        {
            return UILowSpeedDispatcher;
        }

        public void Init(SynchronizationContext context)
        {
            // Once both dispatchers exist, further Init calls do nothing and the first context
            // stays in use.
            if (UIHighSpeedDispatcher == null || UILowSpeedDispatcher == null)
            {
                lock (this)
                {
                    // A null context throws here before either dispatcher is created.
                    UIHighSpeedDispatcher = new TaskDispatcher(context ?? throw new ArgumentNullException("SynchronizationContext is null"), 100);
                    UILowSpeedDispatcher = new TaskDispatcher(context ?? throw new ArgumentNullException("SynchronizationContext is null"), 500);
                }
            }
        }
    }
}
