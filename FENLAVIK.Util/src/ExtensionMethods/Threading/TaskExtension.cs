/*
 * Adds a timeout or a cancellation point to awaiting a task, without stopping the task itself.
 * WithTimeout races the task against Task.Delay. The two WithCancellation forms block a
 * thread-pool thread in Wait(token) and log any failure to the "Core" logger. They keep that
 * failure in a captured local and rethrow it once the Run task has finished.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;

namespace FENLAVIK.ExtensionMethods.Threading
{
    public static class TaskExtension
    {
        private static FENLAVIK.Util.Log.ILogger Logger = FENLAVIK.Util.Log.LogRepository.Instance["Core"];

        public static async Task<TResult> WithTimeout<TResult>(this Task<TResult> task, TimeSpan timeout)
        {
            Task winner = await Task.WhenAny(task, Task.Delay(timeout));
            // When the delay wins, the task keeps running, and its result or fault is never
            // observed here.
            if (winner != task)
                throw new TimeoutException();

            return await task; // Unwrap result/re-throw
        }

        public static async Task<TResult> WithCancellation<TResult>(this Task<TResult> task, CancellationToken cancelToken)
        {
            Exception exception = null;
            TResult result = await Task.Run<TResult>(() => {
                    try
                    {
                        // Wait throws OperationCanceledException when the token fires. A fault or
                        // cancellation of the task itself comes out of Wait as AggregateException
                        // instead, which lands in the general catch and is rethrown as is, not
                        // unwrapped.
                        task.Wait(cancelToken);
                        return task.Result;
                    }
                    catch (OperationCanceledException e)
                    {
                        Logger.LogError("{0}:{1}:Task wait canceled.", "TaskExtension", "WithCancellation");
                        exception = e;
                        return default(TResult);
                    }
                    catch (Exception e)
                    {
                        Logger.LogError("{0}:{1}:Exception: {2}", "TaskExtension", "WithCancellation", e.ToString());
                        exception = e;
                        return default(TResult);
                    }
                }
            );            
            // The lambda returns a default placeholder and the stored exception is thrown out
            // here, so the caller sees the failure rather than default(TResult).
            if (exception != null)
                throw exception;
            return result;
        }

        public static async Task WithCancellation(this Task task, CancellationToken cancelToken)
        {
            Exception exception = null;
            await Task.Run(() =>
            {
                try
                { 
                    task.Wait(cancelToken);
                }
                catch (OperationCanceledException e)
                {
                    Logger.LogError("{0}:{1}:Task wait canceled.", "TaskExtension", "WithCancellation");
                    exception = e;
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception: {2}", "TaskExtension", "WithCancellation", e.ToString());
                    exception = e;
                }
            }
            );
            if (exception != null)
                throw exception;            
        }        
    }
}
