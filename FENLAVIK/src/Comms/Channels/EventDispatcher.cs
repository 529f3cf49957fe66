/*
 * Queues messages in a blocking queue and delivers each one, on a single long-running background
 * task, to the registered handlers in list order. Start must run before Add accepts anything. It
 * creates the queue and the loop task once, and cancelling its token clears the queue reference,
 * so later Add calls are rejected and the loop ends. The handler list has its own lock, separate
 * from the lock on the instance that guards the queue reference. A handler that throws is logged
 * and does not stop delivery to the handlers after it.
 */
using FENLAVIK.Util.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Comms.Channels
{
    public class EventDispatcher<T>
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Null until Start runs, and set back to null by the cancellation callback. Add treats
        /// null as stopped and logs instead of queueing.
        /// </summary>
        private BlockingCollection<T> Queue { get; set; }

        private List<EventHandler<T>> EventList { get; set; }

        /// <summary>
        /// Captured in Start and passed to both Add and Take, so one cancellation unblocks the
        /// producer and the consumer alike.
        /// </summary>
        private CancellationToken CancellationToken { get; set; }

        public EventDispatcher()
        {
            EventList = new List<EventHandler<T>>();
        }
        public EventDispatcher(List<EventHandler<T>> eventList) : this()
        {
            if (eventList != null)
            {
                EventList.AddRange(eventList);
            }
        }

        /// <summary>
        /// The index must be between 0 and the handler count, or List.Insert throws. Because
        /// handlers run in list order, inserting at 0 makes this handler see each message first.
        /// </summary>
        public void InserEventHandler(int index, EventHandler<T> handler)
        {
            lock (EventList)
            {
                EventList.Insert(index, handler);
            }
        }

        public void AddEventHandler(EventHandler<T> handler)
        {
            lock (EventList)
            {
                EventList.Add(handler);
            }
        }

        public void RemoveEventHandler(EventHandler<T> handler)
        {
            lock (EventList)
            {
                // Removes only the first matching entry, so a handler that was added twice is
                // still invoked once after one removal.
                EventList.Remove(handler);
            }
        }

        /// <summary>
        /// Returns true only when the message went into the queue. A null message returns false
        /// without logging. A dispatcher that is not started, is stopped or is cancelled returns
        /// false after logging the skipped item.
        /// </summary>
        public bool Add(T message)
        {
            var added = false;
            if (message != null)
            {
                // Uses the same lock as Start and the cancellation callback, so Queue cannot be
                // cleared between the null check and the Add.
                lock (this)
                {
                    if (Queue != null)
                    {
                        try
                        {
                            // The queue has no bound, so this call does not wait for space. It
                            // fails only through cancellation, disposal or completion, and those
                            // are the three cases caught below.
                            Queue.Add(message, CancellationToken);
                            added = true;
                        }
                        catch (OperationCanceledException)
                        {
                            Logger.LogError("{0}:{1}:Event dispatcher is stopped. Skipping item: {2}.", LOGGER_TAG, "Add", message);
                        }
                        catch (ObjectDisposedException)
                        {
                            Logger.LogError("{0}:{1}:Event dispatcher is stopped. Skipping item: {2}.", LOGGER_TAG, "Add", message);
                        }
                        catch (InvalidOperationException)
                        {
                            Logger.LogError("{0}:{1}:Event dispatcher is stopped. Skipping item: {2}.", LOGGER_TAG, "Add", message);
                        }
                    }
                    else
                    {
                        Logger.LogError("{0}:{1}:Event dispatcher is stopped. Skipping item: {2}.", LOGGER_TAG, "Add", message);
                    }
                }
            }
            return added;
        }

        public void Start(CancellationToken cancellationToken)
        {
            lock (this)
            {
                // A second Start while the queue exists does nothing and keeps the first token.
                // After cancellation has cleared Queue, Start builds a fresh queue and loop.
                if (Queue == null)
                {
                    Queue = new BlockingCollection<T>(new ConcurrentQueue<T>());
                    CancellationToken = cancellationToken;
                    // Runs on the thread that cancels. Taking the instance lock makes it wait for
                    // any Add already in progress.
                    CancellationToken.Register(delegate {
                        lock (this)
                        {
                            Queue = null;
                        }
                    });

                    // The queue is passed as task state, so the loop keeps its own reference after
                    // the property is set to null. LongRunning suits a loop that blocks on Take
                    // for its whole life.
                    Task task = new Task(DispatchLoop, Queue, TaskCreationOptions.LongRunning);
                    task.Start();
                }
            }
        }

        private void DispatchEvents(T message)
        {
            lock (EventList)
            {
                // The handler lock is held for the whole delivery, so adding or removing a handler
                // from another thread waits until this message is done. The array snapshot keeps
                // the foreach valid if a handler changes the list on this same thread, since the
                // lock is reentrant.
                foreach (EventHandler<T> handler in EventList.ToArray())
                {
                    try
                    {
                        handler.Invoke(this, message);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("{0}:{1}:DispatchLoop event handler generated error:{2}{3}", LOGGER_DISPATCHER, "DispatchLoop", Environment.NewLine, e.ToString());
                    }
                }
            }
        }

        private void DispatchLoop(Object q)
        {
            var internalQueue = q as BlockingCollection<T>;

            try
            {
                Logger.LogInfo("{0}:{1}:DispatchLoop started.", LOGGER_DISPATCHER, "DispatchLoop");
                while (true)
                {
                    try
                    {
                        // Take blocks until a message arrives or the token is cancelled, and each
                        // message is delivered before the next one is taken.
                        DispatchEvents(internalQueue.Take(CancellationToken));
                    }
                    catch (OperationCanceledException)
                    {
                        Logger.LogInfo("{0}:{1}:DispatchLoop task canceled.", LOGGER_DISPATCHER, "DispatchLoop");
                        break;
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:DispatchLoop unexpected exception:{2}{3}", LOGGER_DISPATCHER, "DispatchLoop", Environment.NewLine, e.ToString());
            }
            finally
            {
                try
                {
                    // Disposed once the loop ends for any reason. Messages still queued are
                    // dropped, and Add catches ObjectDisposedException for a late call that
                    // reaches this queue.
                    internalQueue.Dispose();
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:DispatchLoop unexpected exception while disposing queue:{2}{3}", LOGGER_DISPATCHER, "DispatchLoop", Environment.NewLine, e.ToString());
                }
            }

            Logger.LogInfo("{0}:{1}:DispatchLoop task finished.", LOGGER_DISPATCHER, "DispatchLoop");
        }

        private const string LOGGER_TAG = "AbstractDeviceChannel";
        private const string LOGGER_DISPATCHER = "EventDispatcher";
    }
}
