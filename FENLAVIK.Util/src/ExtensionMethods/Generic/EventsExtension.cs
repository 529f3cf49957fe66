/*
 * Calls every handler of an event one at a time. An exception from any handler is logged to the
 * "Core" logger and swallowed, so the remaining handlers still run. One overload takes any
 * Delegate and uses DynamicInvoke, while the other calls a typed EventHandler<T> directly. A null
 * delegate returns at once, and the extended object is never used.
 */
using System;

namespace FENLAVIK.ExtensionMethods.Generic
{
    public static class EventsExtension
    {
        private static FENLAVIK.Util.Log.ILogger Logger = FENLAVIK.Util.Log.LogRepository.Instance["Core"];

        public static void InvokeSafe(this object obj, Delegate ev, object sender, EventArgs data)
        {
			if (ev == null)
				return;
			
            foreach(Delegate d in ev.GetInvocationList()) {
                try {
                    d?.DynamicInvoke(sender, data);
                }
                catch (Exception ex) {
                    // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
                    // that wrapper is what gets logged.
                    Logger.LogError("EventsExtension:InvokeSafe:" + ex.ToString());
                }
            }
        }

        public static void InvokeSafe<T>(this object obj, EventHandler<T> ev, object sender, T data)
        {
			if (ev == null)
				return;

            foreach (EventHandler<T> d in ev.GetInvocationList())
            {
                try {
                    if (d != null)
                        d(sender, data);
                }
                catch (Exception ex) {
                    Logger.LogError("EventsExtension:InvokeSafe<T>:" + ex.ToString());
                }
            }
        }
    }
}
