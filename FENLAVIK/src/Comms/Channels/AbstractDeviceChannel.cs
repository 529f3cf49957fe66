/*
 * Runs a framed, message-based link to a device over a byte transport that subclasses supply
 * through the abstract read, write, open, close and initialize members. Connect starts one
 * long-running loop. Each pass opens the link, reads frames until the connection token is
 * cancelled or a read fails, then closes and retries after a delay, up to 15 attempts unless
 * messages keep arriving. Outgoing frames go through a send dispatcher into WriteMessageFrame, and
 * each incoming frame is parsed by ReadMessageAsync, CRC-checked and handed to the receive
 * dispatcher. A one-slot semaphore guards the shared connection token source, the frame being sent
 * and the reconnect state; it is not reentrant, so a method holding it must not call another that
 * takes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Factory;
using FENLAVIK.Util.Log;
namespace FENLAVIK.Comms.Channels
{
    public abstract class AbstractDeviceChannel : IDeviceChannel
    {
        /// <summary>
        /// Two-byte sync marker that starts every incoming frame; ReadMessageAsync discards bytes
        /// until it sees these two in order.
        /// </summary>
        private const byte SYNC_CH_0 = (byte)'M';
        private const byte SYNC_CH_1 = (byte)'E';

        protected static ILogger Logger = LogRepository.Instance["Core"];
        protected static ILogger ReportingLogger = LogRepository.Instance["Reporting"];

        public DeviceStatus DeviceStatus { get; protected set; }
        public virtual int SentMessageCount { get; set; }
        public virtual int ReceivedMessageCount { get; set; }
        public virtual string DeviceId { get; set; }

        /// <summary>
        /// Shared by all channels; ReadMessageAsync turns the header and payload bytes into a typed
        /// frame through it.
        /// </summary>
        public static MessageFactory MessageFactory { get; protected set; } = new MessageFactory();

        /// <summary>
        /// Unlike the public events, which append with AddEventHandler, handlers added here go
        /// through InserEventHandler with position 0, on the same dispatcher whose built-in handler
        /// writes the frame.
        /// </summary>
        protected event EventHandler<MessageFrameWrapper> MessageFrameSend
        {
            add => MessageFrameToSendEventDispatcher.InserEventHandler(0, value);
            remove => MessageFrameToSendEventDispatcher.RemoveEventHandler(value);
        }


        public event EventHandler<MessageFrame> MessageFrameReceived
        {
            add => MessageFrameReceivedEventDispatcher.AddEventHandler(value);
            remove => MessageFrameReceivedEventDispatcher.RemoveEventHandler(value);
        }

        public event EventHandler<MessageFrame> MessageFrameSent
        {
            add => MessageFrameSentEventDispatcher.AddEventHandler(value);
            remove => MessageFrameSentEventDispatcher.RemoveEventHandler(value);
        }

        public event EventHandler<DeviceStatus> DeviceStatusChanged;

        /// <summary>
        /// Frame currently being written. Each received frame is offered to it through
        /// CheckMessageFrame, and it gets WakeAll when a connection attempt ends. It is read and
        /// written under Mutex.
        /// </summary>
        protected MessageFrameWrapper CurrentFrameToSend { get; set; }

        // Event Dispatchers.
        EventDispatcher<MessageFrameWrapper> MessageFrameToSendEventDispatcher { get; set; }
        EventDispatcher<MessageFrame> MessageFrameReceivedEventDispatcher { get; set; }
        EventDispatcher<MessageFrame> MessageFrameSentEventDispatcher { get; set; }

        /// <summary>
        /// Received count seen at the last timer tick; the watchdog compares against it, and it is
        /// kept across reconnects.
        /// </summary>
        private int previousReceivedMessagesCount = 0;

        // Timer to be used for timeouts.
        private Timer ConnectionTimer { get; set; }
        public int TimeoutMs { get; set; } = 3000;

        private Task ConnectLoopTask;
        private CancellationTokenSource ConnectionTokenSource;
        /// <summary>
        /// One-slot semaphore; SemaphoreSlim is not reentrant, so a nested MutexWait on the same
        /// thread would block forever.
        /// </summary>
        protected SemaphoreSlim Mutex = new SemaphoreSlim(1);
        protected bool ReconnectEnabled { get; set; } = true;

        public AbstractDeviceChannel()
        {
            // The timer is created with no due time, so it stays stopped and only ticks between
            // EnableTimeout and DisableTimeout.
            ConnectionTimer = new Timer(TimerCallback);
            MessageFrameToSendEventDispatcher = new EventDispatcher<MessageFrameWrapper>();
            MessageFrameReceivedEventDispatcher = new EventDispatcher<MessageFrame>();
            MessageFrameSentEventDispatcher = new EventDispatcher<MessageFrame>();

            // The built-in handlers are registered here, so the counters and the writer are in
            // place before any subscriber is added through the events.
            MessageFrameToSendEventDispatcher.AddEventHandler(MessageFrameSendCallback);
            MessageFrameReceivedEventDispatcher.AddEventHandler(MessageFrameReceivedCallback);
            MessageFrameSentEventDispatcher.AddEventHandler(MessageFrameSentCallback);
        }

        /// <summary>
        /// Runs on the send dispatcher for each queued wrapper. The mutex is released before
        /// writing, so the blocking write does not hold up the reader or the timer. If the
        /// wrapper's token is already cancelled, nothing is written; this happens, for example,
        /// after an earlier failure in a batch sharing the same source. A failed write cancels the
        /// source, which also skips every later frame that shares it.
        /// </summary>
        private void MessageFrameSendCallback(object sender, MessageFrameWrapper wrapper)
        {
            MutexWait();
            CurrentFrameToSend = wrapper;
            MutexRelease();
            if (!wrapper.CancellationTokenSource.IsCancellationRequested)
            {
                if (WriteMessageFrame(wrapper.Request))
                {
                    wrapper.AwaitSend();
                }
                else
                {
                    wrapper.CancellationTokenSource.Cancel();
                }
            }
        }

        private void MessageFrameReceivedCallback(object sender, MessageFrame frame)
        {
            ReceivedMessageCount++;
        }

        private void MessageFrameSentCallback(object sender, MessageFrame frame)
        {
            SentMessageCount++;
        }

        public virtual void EnableTimeout()
        {
            try
            {
                MutexWait();
                // Periodic: the first check comes after TimeoutMs, then every TimeoutMs. With the
                // default 3000, a link that goes silent is dropped roughly 3 to 6 s after its last
                // message.
                ConnectionTimer.Change(TimeoutMs, TimeoutMs);
            }
            finally
            {
                MutexRelease();
            }
        }

        public virtual void DisableTimeout()
        {
            try
            {
                MutexWait();
                // -1 is Timeout.Infinite for both due time and period, which stops further ticks.
                ConnectionTimer.Change(-1, -1);
            }
            finally
            {
                MutexRelease();
            }
        }

        /// <summary>
        /// Watchdog tick. If no new message arrived since the last tick, it cancels the current
        /// connection, which makes ReadLoopAsync throw and ConnectLoop reconnect. Any traffic
        /// instead resets ReconnectCount, so the 15-attempt limit counts only consecutive silent or
        /// failed attempts.
        /// </summary>
        private void TimerCallback(object state)
        {
            try
            {
                MutexWait();
                if (previousReceivedMessagesCount == ReceivedMessageCount)
                {
                    ConnectionTokenSource?.Cancel();
                }
                else
                {
                    ReconnectCount = 0;
                    previousReceivedMessagesCount = ReceivedMessageCount;
                }
            }
            finally
            {
                MutexRelease();
            }
        }

        /// <summary>
        /// Starts the connection loop only if none is running; calls made while a loop is active do
        /// nothing.
        /// </summary>
        public void Connect()
        {
            try
            {
                MutexWait();
                if (ConnectLoopTask == null)
                {
                    ReconnectEnabled = true;
                    // StartNew with an async delegate returns Task<Task>; Unwrap makes
                    // ConnectLoopTask complete when the loop itself finishes, not when it first
                    // awaits.
                    ConnectLoopTask = Task.Factory.StartNew(ConnectLoop, TaskCreationOptions.LongRunning).Unwrap();

                    // Clears the task once the loop ends so a later Connect can start a new one.
                    ConnectLoopTask.ContinueWith((prev) =>
                    {
                        MutexWait();
                        ConnectLoopTask = null;
                        MutexRelease();
                    });
                }
            }
            finally
            {
                MutexRelease();
            }
        }

        /// <summary>
        /// Stops reconnecting and cancels the current attempt. The loop then closes the transport
        /// and exits once it reads ReconnectEnabled as false; this method does not wait for that.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                MutexWait();
                ReconnectEnabled = false;
                ConnectionTokenSource?.Cancel();
            }
            finally
            {
                MutexRelease();
            }
        }

        protected int ReconnectCount { get; private set; }

        /// <summary>
        /// Each pass creates a fresh token source, waits delay ms, connects and waits until the
        /// read loop ends. The delay is 0 on the first pass, 500 after a cancellation and TimeoutMs
        /// after any other error. Example: three failed opens give attempts 1, 2 and 3 with
        /// TimeoutMs waits between them. The loop exits when the count reaches 15 or after
        /// Disconnect.
        /// </summary>
        private async Task ConnectLoop()
        {
            int count = 0;
            bool reconnect = false;
            int delay = 0;
            do
            {
                await MutexWaitAsync();
                count = ++ReconnectCount;
                ConnectionTokenSource = new CancellationTokenSource();
                MutexRelease();
                try
                {
                    if (delay > 0)
                    {
                        // The wait uses the same token, so Disconnect during it ends the wait at
                        // once.
                        OnDeviceChannelStatusChanged(new DeviceStatus(DeviceCommsStatus.WAITING_TO_RECONNECT, $"Reconnect attempt {count}"));
                        await DelayAsync(delay, ConnectionTokenSource.Token);
                    }
                    // ConnectAsync runs Open and Initialize synchronously before its first await,
                    // so the watchdog starts only after them; an exception from Open still
                    // surfaces through await task.
                    var task = ConnectAsync(ConnectionTokenSource);
                    EnableTimeout();
                    await task;
                }
                catch (OperationCanceledException)
                {
                    Close();
                    delay = 500;
                }
                catch (Exception ex)
                {
                    Logger.LogError("{0}:{1}:Device channel error. {2}", nameof(AbstractDeviceChannel), nameof(ConnectLoop), ex.ToString());
                    Close();
                    delay = TimeoutMs;
                }
                finally
                {
                    // Always stops the watchdog and wakes the frame in flight, so an ended attempt
                    // leaves no timer ticking into the next one.
                    DisableTimeout();
                    await MutexWaitAsync();
                    CurrentFrameToSend?.WakeAll();
                    MutexRelease();
                }

                await MutexWaitAsync();
                reconnect = ReconnectEnabled;
                MutexRelease();
            } while (count < 15 & reconnect);
        }

        /// <summary>
        /// Dispatchers are started with this attempt's token so they stop with it. The read loop
        /// starts before Initialize, so replies to whatever Initialize sends are read. The returned
        /// task completes only when the read loop throws.
        /// </summary>
        private async Task ConnectAsync(CancellationTokenSource tokenSource)
        {
            MessageFrameReceivedEventDispatcher.Start(tokenSource.Token);
            MessageFrameSentEventDispatcher.Start(tokenSource.Token);
            MessageFrameToSendEventDispatcher.Start(tokenSource.Token);
            Open();
            var readTask = ReadLoopAsync(tokenSource.Token);
            Initialize(tokenSource);
            await readTask.ConfigureAwait(false); ;
        }

        /// <summary>
        /// Queues the frame on the sent dispatcher, whose built-in handler increments
        /// SentMessageCount.
        /// </summary>
        protected virtual void OnMessageFrameSent(MessageFrame frame)
        {
            MessageFrameSentEventDispatcher.Add(frame);
        }

        /// <summary>
        /// caller is filled in by the compiler but not used.
        /// </summary>
        protected void MutexWait([CallerMemberName]string caller = null)
        {
            Mutex.Wait();
        }

        protected async Task MutexWaitAsync([CallerMemberName] string caller = null)
        {
            await Mutex.WaitAsync().ConfigureAwait(false);
        }

        protected void MutexRelease([CallerMemberName]string caller = null)
        {
            Mutex.Release();
        }

        /// <summary>
        /// The pending frame sees the message before the CRC is compared. Only frames whose
        /// received CRC matches ComputeCrc reach the receive dispatcher; mismatches are logged and
        /// dropped, and a null frame is ignored.
        /// </summary>
        protected virtual void OnMessageFrameReceived(UInt16 crc, MessageFrame message)
        {
            if (message != null)
            {
                UInt16 computedCrc = message.ComputeCrc();
                MutexWait();
                CurrentFrameToSend?.CheckMessageFrame(message);
                MutexRelease();
                if (crc != computedCrc)
                {
                    Logger.LogError("{0}:{1}:Failed CRC for message [{2}] ([MessageType={3}] [MessageClass={4}] [MessageCommandId={5}]). Received {6} expected {7}.",
                      nameof(AbstractDeviceChannel), nameof(ReadMessageAsync), message, (byte)message.Type, (byte)message.Class, message.Command, crc, computedCrc);
                }
                else
                {
                    MessageFrameReceivedEventDispatcher.Add(message);
                }
            }
        }


        /// <summary>
        /// Each call gets its own token source, so a failure cancels only this frame.
        /// </summary>
        public virtual MessageFrameWrapper SendMessage(MessageFrame frame)
        {
            return SendMessage(frame, new CancellationTokenSource());
        }

        public virtual MessageFrameWrapper SendMessage(MessageFrame frame, CancellationTokenSource cancellationTokenSource)
        {
            MessageFrameWrapper wrapper = new MessageFrameWrapper(frame, cancellationTokenSource);
            // When the dispatcher refuses the wrapper, its source is cancelled and the wrapper is
            // still returned, so callers must check its cancellation rather than test for null.
            if (!MessageFrameToSendEventDispatcher.Add(wrapper))
            {
                wrapper.CancellationTokenSource.Cancel();
                Logger.LogError("{0}:{1}: Message couldn't be added to Q [{2}] ([MessageType={3}] [MessageClass={4}] [MessageCommandId={5}])", nameof(AbstractDeviceChannel),
                  nameof(SendMessage), frame, (byte)frame.Type, (byte)frame.Class, frame.Command);
            }

            return wrapper;
        }

        /// <summary>
        /// All frames share one token source. If one write fails and cancels it,
        /// MessageFrameSendCallback skips the later frames in the list.
        /// </summary>
        public virtual List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames)
        {
            List<MessageFrameWrapper> wrappers = new List<MessageFrameWrapper>();
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            foreach (var frame in frames)
            {
                wrappers.Add(SendMessage(frame, tokenSource));
            }
            return wrappers;
        }

        /// <summary>
        /// Same as above, but with the caller's source, which the caller can cancel to drop frames
        /// not yet written.
        /// </summary>
        public virtual List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames, CancellationTokenSource cancellationTokenSource)
        {
            List<MessageFrameWrapper> wrappers = new List<MessageFrameWrapper>();

            foreach (var frame in frames)
            {
                wrappers.Add(SendMessage(frame, cancellationTokenSource));
            }
            return wrappers;
        }

        public virtual EntityMessageResponse SendEntity(EntityMessageRequest request)
        {
            // Blocks in AwaitResponse. A null request gives null, and so does a response that is
            // not an EntityMessageResponse.
            return request == null ? null : SendMessage(request)?.AwaitResponse() as EntityMessageResponse;
        }

        public virtual EntityMessageResponse SendEntity(EntityMessageRequest request, CancellationTokenSource cancellationTokenSource)
        {
            return request == null ? null : SendMessage(request, cancellationTokenSource)?.AwaitResponse() as EntityMessageResponse;
        }

        public virtual List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests)
        {
            // ToList<MessageFrame> copies the requests into a list of the base type; a null list
            // throws ArgumentNullException.
            return SendMessages(requests.ToList<MessageFrame>());
        }

        public virtual List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests, CancellationTokenSource cancellationTokenSource)
        {
            return SendMessages(requests.ToList<MessageFrame>(), cancellationTokenSource);
        }

        /// <summary>
        /// Writes synchronously on the caller's thread. The token source is read once under the
        /// mutex, and the write uses that copy even if ConnectLoop replaces the source meanwhile.
        /// The source is null before the first ConnectLoop pass, and then false is returned. Any
        /// write error cancels the connection, which ends the read loop and leads to a reconnect.
        /// </summary>
        protected virtual bool WriteMessageFrame(MessageFrame message)
        {
            if (message == null)
            {
                return false;
            }
            MutexWait();
            CancellationTokenSource connectionTokenSource = ConnectionTokenSource;
            MutexRelease();

            if (connectionTokenSource != null)
            {
                try
                {
                    byte[] buffer = message.ToArray();
                    Write(buffer, 0, buffer.Length, connectionTokenSource.Token);
                    OnMessageFrameSent(message);
                    return true;
                }
                catch (OperationCanceledException)
                {
                    connectionTokenSource.Cancel();
                }
                catch (Exception ex)
                {
                    Logger.LogError("{0}:{1}:Error writing message to device [{2}].Exception:{3}", nameof(AbstractDeviceChannel), nameof(WriteMessageFrame), message, ex.ToString());
                    connectionTokenSource.Cancel();
                }
            }
            else
            {
                Logger.LogError("{0}:{1}:Message was not written to device [{2}].", nameof(AbstractDeviceChannel), nameof(WriteMessageFrame), message);
            }

            return false;
        }

        /// <summary>
        /// Raises DeviceStatusChanged only when the new status differs by != from the current one.
        /// Handler exceptions are logged, not rethrown, so a throwing subscriber cannot break
        /// ConnectLoop.
        /// </summary>
        protected void OnDeviceChannelStatusChanged(DeviceStatus status)
        {
            if (DeviceStatus != status)
            {
                DeviceStatus = status;
                try
                {
                    DeviceStatusChanged?.Invoke(this, DeviceStatus);
                }
                catch (Exception ex)
                {
                    Logger.LogError("{0}:{1}:Event generated error:{2}{3}", nameof(AbstractDeviceChannel), nameof(OnDeviceChannelStatusChanged), Environment.NewLine, ex.ToString());
                }
            }
        }

        /// <summary>
        /// Frame layout: 'M' 'E', size LSB, size MSB, type, class, command, size data bytes, CRC
        /// LSB, CRC MSB. The sync marker is not kept, and the byte list passed to the factory
        /// starts at the size field and excludes the CRC.
        /// </summary>
        public virtual async Task<Tuple<UInt16, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken)
        {
            List<byte> bytes = new List<byte>(128);
            bool hasCh0 = false;
            bool hasCh1 = false;
            while (!hasCh0 || !hasCh1)
            {
                if (!hasCh0)
                {
                    int ch0 = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
                    if (ch0 == SYNC_CH_0)
                    {
                        hasCh0 = true;
                    }
                }
                else
                {
                    int ch1 = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
                    if (ch1 == SYNC_CH_1)
                    {
                        hasCh1 = true;
                    }
                    else if (ch1 != SYNC_CH_0)
                    {
                        // A second 'M' keeps the first match, so 'M','M','E' still syncs; any
                        // other byte restarts the search.
                        hasCh0 = false;
                        hasCh1 = false;
                    }
                }
            }

            // Read size.
            int sizeLsb = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            bytes.Add((byte)sizeLsb);
            int sizeMsb = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            bytes.Add((byte)sizeMsb);
            // Little-endian: LSB 0x34 and MSB 0x12 give 0x1234 = 4660. Size counts only the
            // payload, not the header or the CRC.
            UInt16 size = (UInt16)(sizeLsb + (sizeMsb << 8));

            // Read type
            int type = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            bytes.Add((byte)type);

            // Read class
            int mclass = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            bytes.Add((byte)mclass);

            // Read command
            int command = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            bytes.Add((byte)command);

            // Read data.
            if (size > 0)
            {
                byte[] buffer = new byte[size];
                int read = 0;
                // ReadAsync may return fewer bytes than asked, so it is called until size bytes
                // are in. A result of 0 or less means the stream ended and throws, which
                // ConnectLoop handles as an error with a TimeoutMs delay.
                while (read < size)
                {
                    int n = await ReadAsync(buffer, read, size - read, cancellationToken).ConfigureAwait(false);
                    if (n <= 0)
                    {
                        throw new InvalidOperationException("Stream ended while reading message data.");
                    }
                    read += n;
                }
                bytes.AddRange(buffer);
            }

            // Create message.
            MessageFrame frame = MessageFactory.createMessage(bytes.ToArray(), 2);

            // Read crc.
            int crcLsb = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            int crcMsb = await ReadByteAsync(cancellationToken).ConfigureAwait(false);
            UInt16 crc = (UInt16)(crcLsb + (crcMsb << 8));
            return new Tuple<UInt16, MessageFrame>(crc, frame);
        }

        /// <summary>
        /// Runs until an exception: a cancelled token, a read failure or a parse error.
        /// ThrowIfCancellationRequested after each frame ends the loop once the token is cancelled,
        /// even if the transport keeps delivering bytes.
        /// </summary>
        public async Task ReadLoopAsync(CancellationToken token)
        {
            Logger.LogInfo("{0}:{1}:Read loop started.", nameof(AbstractDeviceChannel), nameof(ReadLoopAsync));
            try
            {
                while (true)
                {
                    var result = await ReadMessageAsync(token).ConfigureAwait(false);
                    OnMessageFrameReceived(result.Item1, result.Item2);
                    token.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                Logger.LogInfo("{0}:{1}:Read loop finished.", nameof(AbstractDeviceChannel), nameof(ReadLoopAsync));
            }
        }

        protected async Task DelayAsync(int time, CancellationToken token)
        {
            await Task.Delay(time, token).ConfigureAwait(false);
        }

        protected async Task DelayAsync(int time)
        {
            await Task.Delay(time).ConfigureAwait(false);
        }

        /// <summary>
        /// Transport primitives; ReadMessageAsync and WriteMessageFrame build the framing on top of
        /// these.
        /// </summary>
        public abstract Task<byte> ReadByteAsync(CancellationToken cancellationToken);

        public abstract Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        public abstract void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        public abstract void Open();
        public abstract void Close();
        /// <summary>
        /// Receives this attempt's token source and runs after Open, with the read loop already
        /// started.
        /// </summary>
        public abstract void Initialize(CancellationTokenSource cancellationTokenSource);

        public override string ToString()
        {
            // Returns null until DeviceId is set.
            return DeviceId;
        }
    }
}
