/*
 * Tracks one sent request until a matching response arrives, a wait times out or its token source
 * is cancelled. The constructor works out the expected response, and a request with none starts
 * out processed, so every Await method returns at once. Incoming frames are offered to
 * CheckMessageFrame, and the first one that counts as a response settles the wrapper. Waiters
 * block with Monitor.Wait on the instance, so all state changes happen under lock(this). A
 * missing, mismatched or unsuccessful response cancels the token source.
 */
using FENLAVIK.Comms.Messages;
using System.Threading;

namespace FENLAVIK.Comms.Channels
{
    public class MessageFrameWrapper
    {
        private const int TIMESLICE_MILLISECONDS = 100;
        private const int TIMEOUT_MILLISECONDS = 3000;
        private const int WRITE_TIMEOUT_MILLISECONDS = 2000;

        public MessageFrame Request { get; private set; } = null;

        private MessageFrame response = null;
        public MessageFrame Response
        {
            get => response;
            // Pulses waiters first. A null response, or a MessageResponse whose status is not
            // successful, then cancels the token source, which also triggers every other
            // registration on that token.
            private set
            {
                lock (this)
                {
                    response = value;
                    Monitor.PulseAll(this);
                }

                if (response != null && (!(response is MessageResponse messageResponse) || messageResponse.Status.IsSuccessful()))
                {
                    return;
                }
                
                // Cancel runs the constructor's callback synchronously, and that callback locks
                // this again. It works inside CheckMessageFrame's lock only because Monitor locks
                // are reentrant.
                CancellationTokenSource.Cancel();
            }
        }

        public ResponseInfo ExpectedResponse { get; private set; }

        /// <summary>
        /// Once true it never returns to false, and true ends every wait.
        /// </summary>
        private bool processed;

        public CancellationTokenSource CancellationTokenSource { get; private set; } = null;

        /// <summary>
        /// TimeSlice and Timeout are used only by AwaitResponse(CancellationToken). The other waits
        /// use the constants.
        /// </summary>
        protected int TimeSlice { get; set; } = TIMESLICE_MILLISECONDS;
        protected int Timeout { get; set; } = TIMEOUT_MILLISECONDS; 

        private readonly MessageResponseToRequest MessageResponseToRequest = new MessageResponseToRequest();
        private readonly MessageResponseInfoVisitor MessageExpectedResponse = new MessageResponseInfoVisitor();
        private readonly MessageFrameAsEntity MessageFrameAsEntity = new MessageFrameAsEntity();

        public MessageFrameWrapper(MessageFrame request, CancellationTokenSource cancellationTokenSource)
        {
            CancellationTokenSource = cancellationTokenSource;
            Request = request;
            ExpectedResponse = MessageExpectedResponse.GetResponseInfo(Request);
            if (!ExpectedResponse.HasResponse)
            {
                processed = true;
            }

            // If the source is already cancelled, Register runs this callback immediately, so the
            // wrapper starts out processed.
            CancellationTokenSource.Token.Register(delegate
            {
                processed = true;
                WakeAll();
            });
        }

        /// <summary>
        /// Returns true when the wrapper is settled. A frame that is not a response to a request
        /// returns false and leaves the wrapper waiting. After settlement, every later frame
        /// returns true without being examined.
        /// </summary>
        public bool CheckMessageFrame(MessageFrame message)
        {
            lock (this)
            {
                if (processed)
                {
                    return processed;
                }

                if (!MessageResponseToRequest.IsMessageResponseToRequest(message))
                {
                    return processed;
                }

                processed = true;
                // Any response frame that fails this match still settles the wrapper, with a null
                // Response, which cancels the source.
                if (ExpectedResponse.Type == message.Type 
                    && ExpectedResponse.Class == message.Class 
                    && ExpectedResponse.Command == message.Command)
                {
                    if (ExpectedResponse.HasId)
                    {
                        // A frame that converts to no entity gets id -1. For example, expecting id
                        // 5 and receiving id 7 gives a null Response.
                        var id = MessageFrameAsEntity.ToEntity(message)?.Id ?? -1;
                        if (ExpectedResponse.Id == id)
                        {
                            Response = message;
                        }
                        else
                        {
                            Response = null;
                        }
                    }
                    else
                    {
                        Response = message;
                    }
                }
                else
                {
                    Response = null;
                }
            }

            return processed;
        }

        public void WakeAll()
        {
            lock(this)
            {
                Monitor.PulseAll(this);
            }
        }

        public MessageFrame AwaitSend()
        {
            // Wait for Write completed event 2 seconds...
            lock (this)
            {
                if (ExpectedResponse.HasResponse && !processed)
                {
                    // A single wait of up to 2000 ms. It can also end early on any pulse, such as
                    // WakeAll, so a null result means either a timeout or a wake without a
                    // response.
                    Monitor.Wait(this, WRITE_TIMEOUT_MILLISECONDS);
                }
            }
            return response;
        }

        public MessageFrame AwaitResponse()
        {
            // Wait for Response completed event 3 seconds...
            lock (this)
            {
                if (ExpectedResponse.HasResponse && !processed)
                {
                    Monitor.Wait(this, TIMEOUT_MILLISECONDS);
                }
            }
            return response;
        }

        /// <summary>
        /// Waits in TimeSlice steps up to Timeout, which by default is at most 30 waits of 100 ms,
        /// and checks the token after each step. The budget drops by a full slice even when a pulse
        /// ends a wait early.
        /// </summary>
        public MessageFrame AwaitResponse(CancellationToken token)
        {
            int remainingTime = Timeout;
            lock (this)
            {
                while (ExpectedResponse.HasResponse && !processed && remainingTime > 0)
                {
                    Monitor.Wait(this, TimeSlice);
                    // Throws OperationCanceledException out of the lock. The lock statement
                    // releases the monitor on the way out.
                    token.ThrowIfCancellationRequested();
                    remainingTime -= TimeSlice;
                }
            }
            return response;
        }

        /// <summary>
        /// The time is in milliseconds and goes straight to Monitor.Wait, where -1 waits without
        /// limit.
        /// </summary>
        public MessageFrame AwaitResponse(int time)
        {
            // Wait for Response completed event...
            lock (this)
            {
                if (ExpectedResponse.HasResponse && !processed)
                {
                    Monitor.Wait(this, time);
                }
            }
            return response;
        }

    }
}
