/*
 * Publishes named events to handlers registered as delegates that take a sender and a data object.
 * A dictionary maps each event name to a list of handlers. Every call locks the dictionary only
 * long enough to find and lock that list, then releases it, so work on one event's list does not
 * block lookups for others. Emit runs handlers on the caller's thread, EmitAsync runs them in
 * order on one pool task, and EmitAsyncAll starts a task for each handler. The private constructor
 * leaves Global as the only instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Util.Events
{
    public class EventEmitter : IEventEmitter
    {
        //listeners for events
        private Dictionary<string, List<Action<object, object>>> Events { get; set; }

        private static readonly EventEmitter global;
        static EventEmitter()
        {
            global = new EventEmitter();
        }
        public static EventEmitter Global { get => global; }

        private EventEmitter()
        {
            Events = new Dictionary<string, List<Action<object, object>>>();
        }

        //clear up listener for event
        public void Remove(string ev, Action<object, object> action)
        {
            // The flag records whether the dictionary monitor is still held, so finally exits it
            // only once. Exiting a monitor that is not held would throw
            // SynchronizationLockException.
            Monitor.Enter(Events);
            bool eventsLocked = true;
            try
            {
                // An unknown event name is ignored, and a list emptied by its last removal stays
                // in the dictionary.
                if (Events.TryGetValue(ev, out List<Action<object, object>> eventList))
                {
                    lock (eventList)
                    {
                        Monitor.Exit(Events);
                        eventsLocked = false;
                        // Removes only the first equal delegate, so a handler added twice still
                        // runs once more after one Remove.
                        eventList.Remove(action);
                    }
                }
            }
            finally
            {
                if (eventsLocked)
                    Monitor.Exit(Events);
            }
        }

        /// <summary>
        /// Duplicates are not checked: adding the same handler twice makes each emit call it twice.
        /// </summary>
        public void On(string ev, Action<object, object> action)
        {
            Monitor.Enter(Events);
            bool eventsLocked = true;
            try
            {
                if (Events.TryGetValue(ev, out List<Action<object, object>> eventList))
                {
                    lock (eventList)
                    {
                        Monitor.Exit(Events);
                        eventsLocked = false;
                        eventList.Add(action);
                    }
                }
                else
                {
                    // The new list is built and stored while the dictionary lock is still held, so
                    // no other call sees it before it holds the handler.
                    eventList = new List<Action<object, object>>();
                    eventList.Add(action);
                    Events[ev] = eventList;
                }
            }
            finally
            {
                if (eventsLocked)
                    Monitor.Exit(Events);
            }
        }




        // "ev" = event, data = data
        public void Emit(string ev, object sender, object data)
        {
            Monitor.Enter(Events);
            bool eventsLocked = true;
            try
            {
                if (Events.TryGetValue(ev, out List<Action<object, object>> eventList))
                {
                    Action<object, object>[] handlers;
                    lock (eventList)
                    {
                        Monitor.Exit(Events);
                        eventsLocked = false;
                        handlers = eventList.ToArray();
                    }
                    // Handlers run on the caller's thread over a copy of the list taken under the
                    // list lock, so On or Remove calls made meanwhile do not affect this loop.
                    // A handler's exception is written to the console and does not stop the
                    // remaining handlers.
                    foreach (Action<object, object> action in handlers)
                    {
                        try
                        {
                            action(sender, data);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                        }
                    }
                }
            }
            finally
            {
                if (eventsLocked)
                    Monitor.Exit(Events);
            }
        }

        /// <summary>
        /// Returns as soon as the task is queued, usually before any handler has run.
        /// </summary>
        public void EmitAsync(string ev, object sender, object data)
        {
            Monitor.Enter(Events);
            bool eventsLocked = true;
            try
            {
                if (Events.TryGetValue(ev, out List<Action<object, object>> eventList))
                {
                    lock (eventList)
                    {
                        Monitor.Exit(Events);
                        eventsLocked = false;
                        // A copy of the list is taken while the lock is held and read on a pool
                        // thread, so handlers added or removed in the meantime do not affect the
                        // loop; a handler's exception is dropped.
                        Action<object, object>[] handlers = eventList.ToArray();
                        Task.Run(() =>
                        {
                            foreach (Action<object, object> action in handlers)
                            {
                                try
                                {
                                    action(sender, data);
                                }
                                catch
                                {

                                }
                            }
                        });
                    }
                }
            }
            finally
            {
                if (eventsLocked)
                    Monitor.Exit(Events);
            }
        }

        public void EmitAsyncAll(string ev, object sender, object data)
        {
            Monitor.Enter(Events);
            bool eventsLocked = true;
            try
            {
                if (Events.TryGetValue(ev, out List<Action<object, object>> eventList))
                {
                    lock (eventList)
                    {
                        Monitor.Exit(Events);
                        eventsLocked = false;
                        // The live list is enumerated here, but only under its lock and only to
                        // queue tasks; the handlers themselves run on pool threads outside this
                        // lock.
                        foreach (Action<object, object> action in eventList)
                        {
                            // Each iteration captures its own action variable, so every task calls
                            // its own handler. The tasks may run concurrently and in any order,
                            // and a handler's exception is not caught here.
                            Task.Run(() => action(sender, data));
                        }
                    }
                }
            }
            finally
            {
                if (eventsLocked)
                    Monitor.Exit(Events);
            }
        }
    }
}
