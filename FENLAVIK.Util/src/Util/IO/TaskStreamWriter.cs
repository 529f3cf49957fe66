/*
 * Lets any thread queue byte chunks that one background loop writes to a stream in queue order.
 * The string overloads UTF-8 encode their text and call Add(byte[]), which puts the chunk in an
 * unbounded BlockingCollection. ProcessQueue takes the chunks and awaits WriteAsync with the
 * shared token. Stop cancels that token, completes and disposes the queue, then disposes the
 * stream, after which Add returns false.
 */
using FENLAVIK.Util.Log;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Util.IO
{
    public class TaskStreamWriter
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];
     
        private Stream Stream { get; set; }
        private BlockingCollection<byte[]> Queue { get; set; }
        private CancellationTokenSource CancellationTokenSource { get; set; }
        private Task WriterTask { get; set;}

        public TaskStreamWriter(Stream stream)
        {
            Stream = stream;
            Queue = new BlockingCollection<byte[]>();
            CancellationTokenSource = new CancellationTokenSource();
            // Started in the constructor, so the loop is already waiting in Take when the first
            // chunk is added.
            WriterTask = Task.Factory.StartNew(ProcessQueue, TaskCreationOptions.LongRunning);
        }

        public void Stop()
        {
            try
            {
                // A second Stop finds the token already cancelled and does nothing;
                // IsCancellationRequested can still be read after the source is disposed.
                if (!CancellationTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // Cancelling first wakes the loop blocked in Take. Each teardown step has
                        // its own try, so a failure in one does not skip the rest.
                        CancellationTokenSource.Cancel();
                        CancellationTokenSource.Dispose();
                    }
                    catch (Exception e)
                    {
                        Logger.LogInfo("TaskStreamWriter:Stop:Error while canceling token:" + e.ToString());
                    }
                    try
                    {
                        // Once adding is completed, Add gets InvalidOperationException, and after
                        // Dispose it gets ObjectDisposedException; both become false.
                        Queue.CompleteAdding();
                        Queue.Dispose();
                    }
                    catch (Exception e)
                    {
                        Logger.LogInfo("TaskStreamWriter:Stop:Error while canceling queue:" + e.ToString());
                    }
                    try
                    {
                        Stream.Dispose();
                    }
                    catch (Exception e)
                    {
                        Logger.LogInfo("TaskStreamWriter:Stop:Error while closing stream:" + e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogInfo("TaskStreamWriter:Stop:Error while stopping:" + e.ToString());
            }
        }

        public Boolean AddLine(string val)
        {
			// Environment.NewLine is appended before encoding, so "ok" becomes four bytes on
			// Windows and three on Unix.
			return Add(System.Text.Encoding.UTF8.GetBytes(val + Environment.NewLine));
        }

        public Boolean Add(string val)
        {
			return Add(System.Text.Encoding.UTF8.GetBytes(val));
        }
		
		public Boolean Add(byte[] val)
        {
            // True only means the chunk was queued, not that it reached the stream.
            Boolean result = true;
            try
            {
                if (!CancellationTokenSource.IsCancellationRequested)
                {
                    Queue.Add(val);
                }
                else
                {
                    result = false;
                }
            }
            catch (System.ObjectDisposedException)
            {
                result = false;
            }
            catch (System.InvalidOperationException)
            {
                result = false;
            }
            return result;
        }

        private async Task ProcessQueue()
        {
            byte[] val;
            while (true)
            {
                try
                {
                    // Any failure to take, cancellation included, ends the loop for good; nothing
                    // restarts it.
                    val = Queue.Take(CancellationTokenSource.Token);
                }
                catch (System.OperationCanceledException)
                {
                    Logger.LogInfo("TaskStreamWriter:ProcessQueue:ProcessQueue task canceled while waiting.");
                    break;
                }
                catch (System.ObjectDisposedException)
                {
                    break;
                }
                catch (System.InvalidOperationException)
                {
                    break;
                }
                catch (Exception)
                {
                    break;
                }
				try
				{
					// A failed or cancelled write also ends the loop, so chunks added afterwards
					// stay in the queue unwritten.
					await Stream.WriteAsync(val, 0, val.Length, CancellationTokenSource.Token);
				}
				catch (System.OperationCanceledException)
				{
					Logger.LogInfo("TaskStreamWriter:ProcessQueue:ProcessQueue task canceled while writing.");
					break;
				}
				catch (Exception ex)
				{
					Logger.LogError("TaskStreamWriter:ProcessQueue:ProcessQueue task error while writing:" + ex.ToString());
					break;
				}
            }
        }
    }
}
