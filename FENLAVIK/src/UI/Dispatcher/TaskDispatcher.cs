/*
 * Runs callbacks through a given synchronization context from one long-running background loop,
 * which a timer wakes every period milliseconds. Schedule methods queue one-time or recurrent
 * actions. The loop drains the queue under a lock and sends each callback synchronously. Recurrent
 * ones are parked in a side list and queued again after the next wake-up. ExecuteAction overloads
 * skip the queue and send at once, logging failures; the Func versions also rethrow. Dispose stops
 * the loop and the timer and drops pending actions.
 */
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.UI.Dispatcher
{
    public class TaskDispatcher : IDisposable
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];

        private bool disposedValue;
        /// <summary>
        /// Guards RefreshActions and recurrent, and is also the monitor that the timer pulses and
        /// the refresh loop waits on.
        /// </summary>
        private object Lock = new object();

        /// <summary>
        /// Every queued and direct callback is sent through the context given at construction.
        /// </summary>
        private SynchronizationContext SynchronizationContext { get; set; }

        private Task RefreshTask { get; set; }

        private System.Threading.Timer Timer { get; set; }

        /// <summary>
        /// Pending actions in run order; a new wrapper equal to a queued one under Equals replaces
        /// it in place and keeps its position instead of being queued twice.
        /// </summary>
        private List<SendOrPostCallbackWrapper> RefreshActions = new List<SendOrPostCallbackWrapper>();
        /// <summary>
        /// Cleared only by Dispose; both loops in Refresh stop on it.
        /// </summary>
        private bool IsRunning { get; set; } = true;

        /// <summary>
        /// Holds recurrent actions always available for scheduling.
        /// </summary>
        private List<SendOrPostCallbackWrapper> recurrent = new List<SendOrPostCallbackWrapper>();

        /// <summary>
        /// period is the timer interval in milliseconds, and a due time of 0 makes the first tick
        /// fire at once.
        /// </summary>
        public TaskDispatcher(SynchronizationContext synchronizationContext, int period)
        {
            this.SynchronizationContext = synchronizationContext;

            // LongRunning hints the scheduler to give this blocking loop its own thread instead of
            // holding a pool thread.
            RefreshTask = new Task(Refresh, TaskCreationOptions.LongRunning);
            RefreshTask.Start();

            Timer = new System.Threading.Timer(TimerCallback);
            Timer.Change(0, period);
        }

        /// <summary>
        /// Pulse wakes the loop only if it is waiting in Monitor.Wait; a tick that arrives while
        /// callbacks are running is lost, which delays the parked recurrent actions to the
        /// following tick.
        /// </summary>
        protected virtual void TimerCallback(object state)
        {
            lock (Lock)
            {
                Monitor.Pulse(Lock);
            }
        }

        /// <summary>
        /// Cycles between waiting for a tick when the queue is empty and draining the queue one
        /// action at a time until Dispose clears IsRunning.
        /// </summary>
        protected virtual void Refresh()
        {
            do
            {
                lock (Lock)
                {
                    //If there are no refresh actions, just wite not to create overhead in 
                    //the loop that runs the actions.
                    while (RefreshActions.Count == 0 && IsRunning)
                    {
                        // Wait releases Lock until a timer tick or Dispose pulses it, then takes
                        // it back before the loop goes on.
                        Monitor.Wait(Lock);

                        //Refill in the non-one-time actions.
                        if (IsRunning && recurrent.Count != 0)
                        {
                            // Recurrent actions return to the queue only after a wake-up, so each
                            // runs at most once per wake-up.
                            AddRange(recurrent);
                            recurrent.Clear();
                        }
                    }
                }

                // The lock is released before each Send. Send blocks until the callback has run on
                // the context's thread, and a thread that scheduled or removed actions there would
                // otherwise deadlock on Lock.
                while (RefreshActions.Count > 0 && IsRunning)
                {
                    SendOrPostCallbackWrapper action = null;

                    lock (Lock)
                    {
                        // FirstOrDefault gives null if another thread emptied the queue after the
                        // loop condition was checked, which ends this drain.
                        action = RefreshActions.FirstOrDefault();
                        if (action == null)
                        {
                            break;
                        }
                        RefreshActions.Remove(action);

                        // A recurrent action is parked before it runs, so a Remove during or after
                        // its run still keeps it out of the next round.
                        if (action.Recurrent)
                        {
                            recurrent.Add(action);
                        }
                    }

                    try
                    {
                        // Send blocks this loop until the callback finishes, so callbacks from one
                        // dispatcher never overlap and run in queue order.
                        SynchronizationContext.Send(action.Callback, null);
                    }
                    catch (Exception e)
                    {
                        // A failing callback is only logged; the loop carries on with the next
                        // action.
                        Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI callback failed. Exception:" + Environment.NewLine + e.ToString());
                    }
                }
            }
            while (IsRunning);
        }

        /// <summary>
        /// Merges parked recurrent actions back into the queue, replacing equal entries in place.
        /// Refresh calls it while already holding Lock, and the nested lock simply re-enters.
        /// </summary>
        private void AddRange(List<SendOrPostCallbackWrapper> list)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }

            lock (Lock)
            {
                foreach (var el in list)
                {
                    int idx = RefreshActions.IndexOf(el);
                    if (idx >= 0)
                    {
                        RefreshActions[idx] = el;
                    }
                    else
                    {
                        RefreshActions.Add(el);
                    }
                }
            }
        }

        /// <summary>
        /// The closure that runs is wrapped together with the original delegate, and the wrapper
        /// gets this dispatcher so it can later call Remove. No pulse is sent, so when the loop is
        /// idle a new action waits for the next timer tick.
        /// </summary>
        private SendOrPostCallbackWrapper Add(SendOrPostCallback callback, object action, bool recurrent)
        {
            lock (Lock)
            {
                var actionWrapper = new SendOrPostCallbackWrapper(this, callback, action, recurrent);

                int idx = RefreshActions.IndexOf(actionWrapper);
                if (idx >= 0)
                {
                    RefreshActions[idx] = actionWrapper;
                }
                else
                {
                    RefreshActions.Add(actionWrapper);
                }

                return actionWrapper;
            }
        }

        /// <summary>
        /// Removes the wrapper from both the queue and the parked list, so a recurrent action stops
        /// whether it is pending or already ran this round; a callback already being sent still
        /// finishes.
        /// </summary>
        internal void Remove(SendOrPostCallbackWrapper task)
        {
            lock (Lock)
            {
                RefreshActions.Remove(task);
                recurrent.Remove(task);
            }
        }

        /// <summary>
        /// Recurrent overloads pass true, so after each run the action is parked and queued again
        /// on the next wake-up.
        /// </summary>
        public ISendOrPostCallbackWrapper ScheduleRecurrentAction<T1>(Action<T1> action, T1 param1)
        {
            return Add((data) => { action(param1); }, action, true);
        }

        public ISendOrPostCallbackWrapper ScheduleRecurrentAction(Action action)
        {
            return Add((data) => { action(); }, action, true);
        }

        /// <summary>
        /// One-time overloads capture the arguments in a closure now; the callback later runs with
        /// these captured values.
        /// </summary>
        public ISendOrPostCallbackWrapper ScheduleAction<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            return Add((data) => { action(param1, param2, param3, param4); }, action, false);
        }

        public ISendOrPostCallbackWrapper ScheduleAction<T1, T2, T3>(Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            return Add((data) => { action(param1, param2, param3); }, action, false);
        }

        public ISendOrPostCallbackWrapper ScheduleAction<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2)
        {
            return Add((data) => { action(param1, param2); }, action, false);
        }

        public ISendOrPostCallbackWrapper ScheduleAction<T1>(Action<T1> action, T1 param1)
        {
            return Add((data) => { action(param1); }, action, false);
        }

        public ISendOrPostCallbackWrapper ScheduleAction(Action action)
        {
            return Add((data) => { action(); }, action, false);
        }

        /// <summary>
        /// Runs at once through Send and blocks until done, without going through the queue;
        /// exceptions are logged and not passed to the caller.
        /// </summary>
        public void ExecuteAction(Action action)
        {
            try
            {
                SynchronizationContext.Send(q => action(), null);
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI action" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", action, Environment.NewLine, e.ToString()));
            }
        }

        public void ExecuteAction<T>(Action<T> action, T param1)
        {
            try
            {
                SynchronizationContext.Send(q => action(param1), null);
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI action" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", action, Environment.NewLine, e.ToString()));
            }
        }

        public void ExecuteAction<T1, T2>(Action<T1, T2> action, T1 param1, T2 param2)
        {
            try
            {
                SynchronizationContext.Send(q => action(param1, param2), null);
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI action" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", action, Environment.NewLine, e.ToString()));
            }
        }

        public void ExecuteAction<T1, T2, T3>(Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            try
            {
                SynchronizationContext.Send(q => action(param1, param2, param3), null);
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI action" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", action, Environment.NewLine, e.ToString()));
            }
        }

        /// <summary>
        /// result is set inside the callback, and Send returns only after that callback ran, so it
        /// holds the function's value when returned. On failure the exception is logged and thrown
        /// again, since there is no result to give back.
        /// </summary>
        public TResult ExecuteAction<TResult>(Func<TResult> func)
        {
            try
            {
                TResult result = default(TResult);
                SynchronizationContext.Send(q => result = func(), null);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI function" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", func, Environment.NewLine, e.ToString()));
                throw e;
            }
        }

        public TResult ExecuteAction<T1, TResult>(Func<T1, TResult> func, T1 param1)
        {
            try
            {
                TResult result = default(TResult);
                SynchronizationContext.Send(q => result = func(param1), null);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI function" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", func, Environment.NewLine, e.ToString()));
                throw e;
            }
        }

        public TResult ExecuteAction<T1, T2, TResult>(Func<T1, T2, TResult> func, T1 param1, T2 param2)
        {
            try
            {
                TResult result = default(TResult);
                SynchronizationContext.Send(q => result = func(param1, param2), null);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI function" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", func, Environment.NewLine, e.ToString()));
                throw e;
            }
        }

        public TResult ExecuteAction<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> func, T1 param1, T2 param2, T3 param3)
        {
            try
            {
                TResult result = default(TResult);
                SynchronizationContext.Send(q => result = func(param1, param2, param3), null);
                return result;
            }
            catch (Exception e)
            {
                Logger.LogError("TaskDispatcher:ExecuteAction: Executing UI function" +
                    string.Format(" failed [Method = {0}]. Exception:{1}{2}", func, Environment.NewLine, e.ToString()));
                throw e;
            }
        }

        /// <summary>
        /// IsRunning is cleared under Lock before PulseAll, so the woken loop sees it and leaves
        /// both its wait and its outer loop. Clearing RefreshActions drops every pending action,
        /// while a callback already being sent still completes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    lock (Lock)
                    {
                        if (IsRunning)
                        {
                            IsRunning = false;

                            //timer
                            Timer.Dispose();

                            //refresher
                            RefreshActions.Clear();
                            Monitor.PulseAll(Lock);
                        }
                    }
                }

                // Setting this flag makes any later Dispose call do nothing.
                disposedValue = true;
            }
        }

        //Логиката по освобождаване е в Dispose(bool disposing)
        public void Dispose()
        {
            // Не променяйте този код. Поставете код за почистване в горния метод "Dispose(bool disposing)".
            Dispose(true);
        }
    }
}
