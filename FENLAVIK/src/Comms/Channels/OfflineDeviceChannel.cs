/*
 * Simulates a device without hardware. Each written frame is passed to EchoResponseBuilder, the
 * sent event is raised, and any built response is queued for ReadMessageAsync, so request and
 * response flows run offline. Byte-level reads and writes, timeouts, Close and Initialize do
 * nothing, and Open only reports OFFLINE.
 */
using FENLAVIK.Comms.Messages;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Comms.Channels
{
    class OfflineDeviceChannel : AbstractDeviceChannel
    {
        private const string LOGGER_OFFLINE_CHANNEL = "OfflineDeviceChannel";

        /// <summary>
        /// Has no bound and links writes to reads. Each response is returned by exactly one
        /// ReadMessageAsync call.
        /// </summary>
        protected readonly BlockingCollection<MessageFrame> responses = new BlockingCollection<MessageFrame>(new ConcurrentQueue<MessageFrame>());
        private readonly EchoResponseBuilder ResponseBuilder = new EchoResponseBuilder();

        public OfflineDeviceChannel()
        {
            DeviceId = "";
            DeviceStatus = DeviceStatus.UNKNOWN;
        }

        protected override bool WriteMessageFrame(MessageFrame message)
        {
            lock (this)
            {
                MessageFrame response = ResponseBuilder.BuildResponse(message);
                // The sent event fires before the response is queued. A request for which the
                // builder returns null leaves nothing to read.
                OnMessageFrameSent(message);
                if (response != null)
                {
                    responses.Add(response);
                }
            }
            return true;
        }

        public override void Close()
        {
        }

        public override void Open()
        {
            OnDeviceChannelStatusChanged(DeviceStatus.OFFLINE);
        }

        public override void Initialize(CancellationTokenSource cancellationTokenSource)
        {
        }

        public override async Task<Tuple<ushort, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken)
        {
            ushort crc = 0;
            MessageFrame frame = null;
            try
            {
                // Take blocks synchronously, so the caller's thread is held here before it gets
                // the task. A cancelled token ends the task as faulted or cancelled, because only
                // InvalidOperationException is caught.
                frame = responses.Take(cancellationToken);
                crc = frame.ComputeCrc();
            }
            catch (InvalidOperationException)
            {
                Logger.LogError("{0}:{1}: Offline Channel is closed.", LOGGER_OFFLINE_CHANNEL, "ReadMessageAsync");
            }
            // After InvalidOperationException the result is a CRC of 0 with a null frame.
            return new Tuple<ushort, MessageFrame>(crc, frame);
        }

        public override async Task<byte> ReadByteAsync(CancellationToken cancellationToken)
        {
            // Always returns 0 and consumes nothing.
            return 0;
        }

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            // Reports count bytes read but leaves the buffer untouched.
            return Task.FromResult(count);
        }

        public override void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
        }

        public override void EnableTimeout()
        {
        }

        public override void DisableTimeout()
        {
        }
    }
}
