/*
 * Turns a byte stream from a device into message frames, and sends requests that may wait for a
 * matching reply. Open starts three threads. BufferLoop copies raw bytes from the device into
 * SerialBuffer. ReadLoop keeps decoding frames from that buffer with a two-step state machine, in
 * which DoReading fetches a field's bytes and DoProcessing checks them. EventLoop raises the Sent,
 * Received and Timeout events from a queue. WriteMessage holds _readLock while it writes and reads
 * its own reply, taking _writeLock before _readLock, while _controlLock serialises Open, Close and
 * the timeout setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using FENLAVIK.Comms.Devices.Model;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Factory;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.Log;

namespace FENLAVIK.Comms.Devices.Model
{
    public class DeviceModel : IDeviceModel
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];

        protected static readonly string NO_BYTES_AVAILABLE = "No bytes available";

        /// <summary>
        /// A frame starts with these two bytes, followed by a 2-byte little-endian content length,
        /// then type, class and command bytes, the content, and a 2-byte little-endian CRC.
        /// </summary>
        protected const byte SYNC_CH_0 = 0x4D; //ASCII "M"
        protected const byte SYNC_CH_1 = 0x45; //ASCII "E"

        protected static readonly MessageFactory MessageFactory = new MessageFactory();
        /// <summary>
        /// Tells WriteMessage whether a request waits for a reply.
        /// </summary>
        protected static readonly MessageResponseInfoVisitor ResponseInfo = new MessageResponseInfoVisitor();

        public IDevice Device { get; private set; }

        /// <summary>
        /// Follows the device, so the loops stop once Close has closed it.
        /// </summary>
        public bool IsOpen { get { return Device.IsOpen; } }

        public event EventHandler<IMessageFrame> MessageReceived;
        public event EventHandler<IMessageFrame> MessageSent;
        public event EventHandler Timeout;

        /// <summary>
        /// _controlLock serialises Open, Close and the timeout setters; _readLock owns the decoder
        /// and is held by whoever is reading frames; _writeLock lets only one WriteMessage at a
        /// time run a request-reply exchange.
        /// </summary>
        private object _controlLock = new object();
        private object _readLock = new object();
        private object _writeLock = new object();

        private object _serialBufferLock = new object();
        /// <summary>
        /// Holds bytes read by BufferLoop and not yet taken by Read; it is filled and drained only
        /// under _serialBufferLock, whose pulse wakes a Read that is waiting for data.
        /// </summary>
        private List<byte> SerialBuffer = new List<byte>();

        private object _eventBufferLock = new object();
        /// <summary>
        /// Events waiting for EventLoop, kept in the order they were added so handlers see them in
        /// that order.
        /// </summary>
        private Queue<DeviceModel.MessageEvent> EventBuffer = new Queue<DeviceModel.MessageEvent>();

        /// <summary>
        /// Each field has a READ step, done in DoReading, that gathers bytes into decodeBuffer, and
        /// a PROCESS step, done in DoProcessing, that checks them and picks the next state.
        /// </summary>
        private enum DecodingSate
        {
            READ_FRAME_START_CH0,
            PROCESS_FRAME_START_CH0,
            READ_FRAME_START_CH1,
            PROCESS_FRAME_START_CH1,
            READ_SIZE,
            PROCESS_SIZE,
            READ_TYPE,
            PROCESS_TYPE,
            READ_CLASS,
            PROCESS_CLASS,
            READ_COMMAND,
            PROCESS_COMMAND,
            READ_CONTENT,
            PROCESS_CONTENT,
            READ_CRC,
            PROCESS_CRC
        }
        /// <summary>
        /// decodeBuffer holds the current field's bytes and survives a timeout, so a later call
        /// resumes that field; frameBytesBuffer collects type, class, command and content for the
        /// factory; decodeBufferLength is the content length taken from the size field.
        /// </summary>
        private DecodingSate decodingState;
        private List<byte> decodeBuffer = new List<byte>();
        private List<byte> frameBytesBuffer = new List<byte>();
        private ushort decodeBufferLength;

        /// <summary>
        /// Queued item pairing an event kind with its frame; a Timeout event carries a null frame.
        /// </summary>
        private class MessageEvent
        {
            public enum EventType
            {
                Sent,
                Received,
                Timeout
            }

            public EventType Type { get; private set; }
            public IMessageFrame MessageFrame { get; private set; }

            public MessageEvent(EventType type, IMessageFrame messageFrame)
            {
                Type = type;
                MessageFrame = messageFrame;
            }
        }


        /// <summary>
        /// The read timeout must stay above readTimeoutForIdleMs; SetReadTimeout enforces this.
        /// </summary>
        private int readTimeoutMs = 500;
        private int writeTimeoutMs = 500;
        private const int readTimeoutForIdleMs = 100;

        /// <summary>
        /// Set by Close under Mono, where a read still waiting when the port closes goes on with
        /// the port's descriptor number, which the next file opened may already hold.
        /// </summary>
        private volatile bool stopping;

        /// <summary>
        /// Started by Open and joined by Close.
        /// </summary>
        private Thread bufferThread;
        private Thread readThread;
        private Thread eventThread;

        /// <summary>
        /// Pushes the default 500 ms timeouts to the device at construction, before any Open.
        /// </summary>
        public DeviceModel(IDevice device)
        {
            Device = device;
            Device.SetReadTimeout(readTimeoutMs);
            Device.SetWriteTimeout(writeTimeoutMs);
        }

        /// <summary>
        /// Producer side of SerialBuffer: each device read of up to 512 bytes is appended and a
        /// waiting Read is woken. Read timeouts are expected while the line is quiet and are
        /// ignored; other errors are logged, and the loop goes on until the device is closed or
        /// stopping is set.
        /// </summary>
        private void BufferLoop()
        {
            DeviceModel.Logger.LogInfo("DeviceModel:BufferLoop: Start.");
            byte[] buffer = new byte[512];
            int count;
            do
            {
                try
                {
                    count = Device.Read(buffer, 0, 512);

                    lock (_serialBufferLock)
                    {
                        SerialBuffer.AddRange(buffer.Take(count));
                        Monitor.Pulse(_serialBufferLock);
                    }
                }
                catch (TimeoutException)
                {
                    // Do nothing
                }
                catch (Exception e)
                {
                    Logger.LogError(string.Format("{0}:{1}:Failed to read from device [DecodingState = {2}]. Exception: {3} ", typeof(DeviceModel).Name, MethodInfo.GetCurrentMethod().Name,
                       decodingState, e.ToString()));
                }
            } while (Device.IsOpen && !stopping);

            // Dropped on exit so bytes from this session aren't decoded after the next Open.
            lock (_serialBufferLock)
            {
                SerialBuffer.Clear();
            }
            DeviceModel.Logger.LogInfo("DeviceModel:BufferLoop: Stop.");
        }

        /// <summary>
        /// Each decoded frame is already queued as a Received event inside ReadMessageInternal, so
        /// the return value isn't needed here.
        /// </summary>
        private void ReadLoop()
        {
            DeviceModel.Logger.LogInfo("DeviceModel:ReadLoop: Start.");
            do
            {
                try
                {
                    ReadMessage();
                }
                catch (TimeoutException)
                {
                    // Nothing came: _readLock is left free a while, since this loop would otherwise
                    // take it again at once and a WriteMessage waiting for it could wait for good.
                    Thread.Sleep(readTimeoutForIdleMs);
                }
                catch (Exception e)
                {
                    Logger.LogError(string.Format("{0}:{1}:Failed to read from device [DecodingState = {2}]. Exception: {3} ", typeof(DeviceModel).Name, MethodInfo.GetCurrentMethod().Name,
                       decodingState, e.ToString()));
                }

            } while (Device.IsOpen && !stopping);
            DeviceModel.Logger.LogInfo("DeviceModel:ReadLoop: Stop.");
        }

        /// <summary>
        /// Consumer of EventBuffer: it drains the whole queue on each wakeup and stops once the
        /// device is closed and the queue is empty.
        /// </summary>
        private void EventLoop()
        {
            DeviceModel.Logger.LogInfo("DeviceModel:EventLoop: Start.");
            do
            {
                lock (_eventBufferLock)
                {
                    while(EventBuffer.Count > 0)
                    {
                        DeviceModel.MessageEvent node = EventBuffer.Dequeue();
                        // Handlers run on this thread, in queue order, with _eventBufferLock let
                        // go, so a handler that sends a reply doesn't wait on a reader that waits
                        // in AddEvent.
                        Monitor.Exit(_eventBufferLock);

                        if (node.Type == DeviceModel.MessageEvent.EventType.Sent)
                        {
                            EventsExtension.InvokeSafe(this, MessageSent, this, node.MessageFrame);
                        }
                        else if (node.Type == DeviceModel.MessageEvent.EventType.Received)
                        {
                            EventsExtension.InvokeSafe(this, MessageReceived, this, node.MessageFrame);
                        }
                        else if(node.Type == DeviceModel.MessageEvent.EventType.Timeout)
                        {
                            EventsExtension.InvokeSafe(this, Timeout, this, EventArgs.Empty);
                        }
                        Monitor.Enter(_eventBufferLock);
                    }

                    // Waits without a timeout, so only AddEvent or Close wakes it to recheck
                    // IsOpen. A closed device isn't waited on, since Close may have pulsed while
                    // a handler ran with the lock let go.
                    if (Device.IsOpen)
                        Monitor.Wait(_eventBufferLock);
                }
            } while (Device.IsOpen);
            DeviceModel.Logger.LogInfo("DeviceModel:EventLoop: Stop.");
        }

        /// <summary>
        /// Called from ReadMessageInternal and WriteMessage; the pulse wakes EventLoop.
        /// </summary>
        private void AddEvent(DeviceModel.MessageEvent.EventType type, IMessageFrame frame)
        {
            lock (_eventBufferLock)
            {
                EventBuffer.Enqueue(new DeviceModel.MessageEvent(type, frame));
                Monitor.Pulse(_eventBufferLock);
            }
        }

        /// <summary>
        /// Returns the one byte taken, or throws TimeoutException as Read does.
        /// </summary>
        private int ReadByte(int timeout = 0)
        {
            byte[] ret = new byte[1];
            Read(ret, 0, 1, timeout);
            return ret[0];
        }

        /// <summary>
        /// Takes up to count bytes from SerialBuffer and returns how many were taken. A timeout of
        /// 0 never waits, so an empty buffer throws at once. Otherwise it waits once, up to timeout
        /// ms, for BufferLoop's pulse and throws if the buffer is still empty. It doesn't wait for
        /// all count bytes, so callers loop.
        /// </summary>
        private int Read(byte[] array, int offset, int count, int timeout = 0)
        {
            IEnumerable<byte> res;
            lock (_serialBufferLock)
            {
                if (SerialBuffer.Count == 0)
                {
                    if (timeout == 0)
                    {
                        throw new TimeoutException(NO_BYTES_AVAILABLE);
                    }

                    Monitor.Wait(_serialBufferLock, timeout);
                    if (SerialBuffer.Count == 0)
                    {
                        throw new TimeoutException(NO_BYTES_AVAILABLE);
                    }
                }
                res = SerialBuffer.RemoveRange(count);
            }

            res.ToArray().CopyTo(array, offset);

            return res.Count();
        }

        /// <summary>
        /// Performs the READ step of the current state and returns a copy of decodeBuffer. A
        /// PROCESS state has no case here, so the buffer comes back as it is, which lets
        /// DoProcessing recheck a byte kept from an earlier step. A TimeoutException leaves both
        /// state and buffer unchanged.
        /// </summary>
        protected virtual byte[] DoReading(int timeout)
        {
            switch (decodingState)
            {
                case DecodingSate.READ_FRAME_START_CH0:
                    // A new frame starts, so bytes of any abandoned frame are dropped.
                    decodeBuffer.Clear();
                    frameBytesBuffer.Clear();
                    decodeBuffer.Add((byte)ReadByte(timeout));
                    decodingState = DecodingSate.PROCESS_FRAME_START_CH0;
                    break;
                case DecodingSate.READ_FRAME_START_CH1:
                    decodeBuffer.Add((byte)ReadByte(timeout));
                    decodingState = DecodingSate.PROCESS_FRAME_START_CH1;
                    break;
                case DecodingSate.READ_SIZE:
                    // Counts what is already in decodeBuffer, so after a timeout between the two
                    // size bytes only the missing one is read.
                    while (decodeBuffer.Count < 2)
                    {
                        decodeBuffer.Add((byte)ReadByte(timeout));
                    }
                    decodingState = DecodingSate.PROCESS_SIZE;
                    break;
                case DecodingSate.READ_TYPE:
                    decodeBuffer.Add((byte)ReadByte(timeout));
                    decodingState = DecodingSate.PROCESS_TYPE;
                    break;
                case DecodingSate.READ_CLASS:
                    decodeBuffer.Add((byte)ReadByte(timeout));
                    decodingState = DecodingSate.PROCESS_CLASS;
                    break;
                case DecodingSate.READ_COMMAND:
                    decodeBuffer.Add((byte)ReadByte(timeout));
                    decodingState = DecodingSate.PROCESS_COMMAND;
                    break;
                case DecodingSate.READ_CONTENT:
                    if (decodeBufferLength > 0)
                    {
                        // Example: with a size of 10 and 4 bytes read before a timeout, 6 are left
                        // to read on the next call. A size of 0 reads nothing and still moves on
                        // to the CRC.
                        int contentRemainingBytes = decodeBufferLength - decodeBuffer.Count;
                        while (contentRemainingBytes > 0)
                        {
                            var contentBuffer = new byte[contentRemainingBytes];
                            int readBytes = Read(contentBuffer, 0, contentRemainingBytes, timeout);
                            decodeBuffer.AddRange(contentBuffer.Take(readBytes));
                            contentRemainingBytes = decodeBufferLength - decodeBuffer.Count;
                        }
                    }

                    decodingState = DecodingSate.PROCESS_CONTENT;
                    break;
                case DecodingSate.READ_CRC:
                    while (decodeBuffer.Count < 2)
                    {
                        decodeBuffer.Add((byte)ReadByte(timeout));
                    }
                    decodingState = DecodingSate.PROCESS_CRC;
                    break;
            }

            return decodeBuffer.ToArray();
        }

        /// <summary>
        /// Performs the PROCESS step for the current state. It returns a frame only after the CRC
        /// step, when the factory built one and its CRC matched; every other call returns null,
        /// which keeps ReadMessageInternal looping.
        /// </summary>
        protected virtual MessageFrame DoProcessing(byte[] input)
        {
            MessageFrame decodedMessage = null;
            switch (decodingState)
            {
                case DecodingSate.PROCESS_FRAME_START_CH0:
                    if (input[0] == SYNC_CH_0)
                    {
                        decodeBuffer.Clear();
                        decodingState = DecodingSate.READ_FRAME_START_CH1;
                    }
                    else
                    {
                        decodeBuffer.Clear();
                        decodingState = DecodingSate.READ_FRAME_START_CH0;
                    }
                    break;
                case DecodingSate.PROCESS_FRAME_START_CH1:
                    if (input[0] == SYNC_CH_1)
                    {
                        decodeBuffer.Clear();
                        frameBytesBuffer.Clear();
                        decodingState = DecodingSate.READ_SIZE;
                    }
                    else
                    {
                        // A byte other than 'E' isn't thrown away: it stays in decodeBuffer, and
                        // the next DoReading returns it unchanged to be checked as an 'M'. So the
                        // input M, M, E still syncs on the second M.
                        decodingState = DecodingSate.PROCESS_FRAME_START_CH0;
                    }
                    break;
                case DecodingSate.PROCESS_SIZE:
                    // Little-endian: bytes 0x0A 0x00 give 10, and 0x00 0x01 give 256.
                    decodeBufferLength = (ushort)((input[0] | (input[1] << 8)));
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_TYPE;
                    break;
                case DecodingSate.PROCESS_TYPE:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CLASS;
                    break;
                case DecodingSate.PROCESS_CLASS:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_COMMAND;
                    break;
                case DecodingSate.PROCESS_COMMAND:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CONTENT;
                    break;
                case DecodingSate.PROCESS_CONTENT:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CRC;
                    break;
                case DecodingSate.PROCESS_CRC:
                    // The factory gets only type, class, command and content, without the sync,
                    // size or CRC bytes. The state returns to frame start before the CRC check, so
                    // a bad frame is simply dropped.
                    decodedMessage = MessageFactory.createMessage(frameBytesBuffer.ToArray(), 0);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_FRAME_START_CH0;
                    Logger.LogInfo(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name + ":Decoded Message [" + decodedMessage?.ToString() + "]");

                    if (decodedMessage != null)
                    {
                        // On a mismatch the frame is logged and dropped, and reading goes on with
                        // the next frame.
                        ushort receivedCrc = (ushort)(input[0] | (input[1] << 8));
                        ushort computedCrc = decodedMessage.ComputeCrc();
                        if (receivedCrc != computedCrc)
                        {
                            Logger.LogError(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name + ":Failed CRC for message [" + decodedMessage.ToString() + "] " + 
                                string.Format("([MessageType={0}] [MessageClass={1}] [MessageCommandId={2}]). Received {3} expected {4}.",
                                (byte)decodedMessage.Type, (byte)decodedMessage.Class, decodedMessage.Command, receivedCrc, computedCrc));
                            decodedMessage = null;
                        }
                    }
                    break;
                default:
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_FRAME_START_CH0;
                    break;
            }

            return decodedMessage;
        }

        /// <summary>
        /// Loops over DoReading and DoProcessing under _readLock until one frame is decoded. With a
        /// timeout equal to readTimeoutForIdleMs, a timeout is absorbed: at frame start the timeout
        /// becomes readTimeoutMs minus it (500 − 100 = 400 by default), and mid-frame it waits and
        /// retries. ReadMessage and WriteMessage pass readTimeoutMs, which starts at 500 and stays
        /// above 100. For them a timeout queues a Timeout event and is rethrown, with the decoder
        /// state kept.
        /// </summary>
        protected virtual IMessageFrame ReadMessageInternal(int timeout = 100)
        {
            MessageFrame decodedMessage = null;

            try
            {
                // Monitor allows reentry, which is needed because WriteMessage calls this while
                // already holding _readLock.
                Monitor.Enter(_readLock);
                do
                {
                    try
                    {
                        decodedMessage = DoProcessing(DoReading(timeout));
                    }
                    catch (TimeoutException)
                    {
                        if(timeout == readTimeoutForIdleMs)
                        {
                            if (decodingState == DecodingSate.READ_FRAME_START_CH0)
                            {
                                timeout = readTimeoutMs - readTimeoutForIdleMs;
                            }
                            else
                            {
                                // Reading message but timeout, idle wait until external timeout
                                Monitor.Wait(_readLock, readTimeoutForIdleMs);
                            }
                        }
                        else
                        {
                            Logger.LogError(string.Format("{0}:{1}:Timeout read during state [{2}] ", typeof(DeviceModel).Name, MethodInfo.GetCurrentMethod().Name, decodingState));
                            AddEvent(DeviceModel.MessageEvent.EventType.Timeout, null);
                            throw;
                        }
                    }
                } while (decodedMessage == null);
            }
            finally
            {
                // Queued before _readLock is let go, so for frames read by WriteMessage the
                // Received event follows the request's Sent event.
                if(decodedMessage != null)
                {
                    AddEvent(DeviceModel.MessageEvent.EventType.Received, decodedMessage);
                }

                Monitor.Exit(_readLock);
            }
            return decodedMessage;
        }

        public virtual IMessageFrame ReadMessage()
        {
            return ReadMessageInternal(readTimeoutMs);
        }

        /// <summary>
        /// Writes the request and, if it expects a reply, reads up to three frames until one has
        /// the request's class and command; frames that don't match are still raised as Received
        /// events. Holding _readLock keeps ReadLoop off the decoder, so ReadLoop can't take the
        /// reply. Returns null for requests without a reply, and throws TimeoutException when no
        /// match comes within three frames or a read times out.
        /// </summary>
        public virtual IMessageFrame WriteMessage(IMessageFrame request)
        {
            IMessageFrame response = null;

            lock (_writeLock)
            {
                lock (_readLock)
                {
                    Device.Write(request.ToArray());
                    AddEvent(DeviceModel.MessageEvent.EventType.Sent, request);
                    if (ResponseInfo.GetResponseInfo(request).HasResponse)
                    {
                        int readCount = 0;
                        do
                        {
                            response = ReadMessageInternal(readTimeoutMs);
                            readCount++;
                        }
                        while (readCount < 3 && (response.Class != request.Class || response.Command != request.Command));

                        if (response.Class != request.Class ||
                            response.Command != request.Command)
                        {
                            throw new TimeoutException("Failed to receive response message.");
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Resends once after a TimeoutException; a second failure, or any other exception, reaches
        /// the caller.
        /// </summary>
        public virtual IMessageFrame WriteMessageForced(IMessageFrame request)
        {
            IMessageFrame response = null;
            try
            {
                response = WriteMessage(request);
            }
            catch (TimeoutException)
            {
                Logger.LogError(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name + ":Timeout waiting for response. Force message, resending!");
                response = WriteMessage(request);
            }

            return response;
        }

        /// <summary>
        /// Resets the decoder under _readLock, so a frame left half read before an earlier Close
        /// isn't resumed, then starts the three threads. If Device.Open throws, no threads are
        /// started.
        /// </summary>
        public virtual void Open()
        {
            lock (_controlLock)
            {
                Device.Open();
                lock (_readLock)
                {
                    decodingState = DecodingSate.READ_FRAME_START_CH0;
                    decodeBuffer.Clear();
                    frameBytesBuffer.Clear();
                }

                eventThread = new Thread(EventLoop);
                eventThread.Start();

                bufferThread = new Thread(BufferLoop);
                bufferThread.Start();

                readThread = new Thread(ReadLoop);
                readThread.Start();
            }
        }

        /// <summary>
        /// Retries Open once after 200 ms, and a second failure propagates. Calling Open while
        /// holding _controlLock works because Monitor locks allow reentry.
        /// </summary>
        public virtual void OpenForced()
        {
            int WAIT_TIME = 200;
            lock (_controlLock)
            {
                try
                {
                    Open();
                }
                catch (Exception)
                {
                    Logger.LogError(MethodBase.GetCurrentMethod().DeclaringType.Name + ":" + MethodBase.GetCurrentMethod().Name + ":Error trying to open device. " +
                        string.Format("Waiting for {0} milliseconds and trying to open again!", WAIT_TIME));
                    Thread.Sleep(WAIT_TIME);
                    Open();
                }
            }
        }

        /// <summary>
        /// Closes the device, which ends the BufferLoop and ReadLoop loops, and waits for both
        /// threads. It then pulses EventLoop, which may be waiting with no timeout, and waits for
        /// it to drain its queue and stop.
        /// </summary>
        public virtual void Close()
        {
            lock (_controlLock)
            {
                // Under Mono the readers stop before the device closes.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    stopping = true;
                    readThread?.Join();
                    bufferThread?.Join();
                    // Cleared after the joins so the loops started by the next Open aren't stopped
                    // at once.
                    stopping = false;
                }
                Device.Close();
                readThread?.Join();
                bufferThread?.Join();
                lock (_eventBufferLock)
                {
                    Monitor.Pulse(_eventBufferLock);
                }
                eventThread?.Join();
            }
        }

        /// <summary>
        /// Must exceed readTimeoutForIdleMs so the reduced timeout in ReadMessageInternal stays
        /// positive and callers passing readTimeoutMs take the rethrowing path on timeout. The
        /// value is given to the device as well.
        /// </summary>
        public virtual void SetReadTimeout(int timeout)
        {
            lock (_controlLock)
            {
                if (timeout > readTimeoutForIdleMs)
                {
                    readTimeoutMs = timeout;
                    Device.SetReadTimeout(timeout);
                }
                else
                {
                    throw new ArgumentOutOfRangeException(string.Format("Timeout must be greater than {0}", readTimeoutForIdleMs));
                }
            }
        }

        /// <summary>
        /// Any positive value is accepted, and 0 or less throws.
        /// </summary>
        public virtual void SetWriteTimeout(int timeout)
        {
            lock (_controlLock)
            {
                if (timeout > 0)
                {
                    writeTimeoutMs = timeout;
                    Device.SetWriteTimeout(timeout);
                }
                else
                {
                    throw new ArgumentOutOfRangeException(string.Format("Timeout must be greater than {0}", 0));
                }
            }
        }
    }
}
