/*
 * Talks to a device over a serial port built by SerialPortBuilder, which is set to a 350 ms read
 * timeout, a 2000 ms write timeout and a starting rate of 230400 baud. Open creates and opens a
 * fresh port when none is open. On a reconnect after a successful connection, it reuses the baud
 * rate that last carried a received frame. Initialize probes the device with GetECUInfoRequest,
 * and on a first connection with no reply it toggles the baud rate and tries once more. Reads run
 * blocking SerialPort reads inside Task.Run, and writes are serialized on WriteLock. Channels
 * compare equal by DeviceId, which is the port name.
 */
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Sys;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Comms.Channels
{

    public class SerialPortDeviceChannel : AbstractDeviceChannel
    {
        private const string LOGGER_DEVICE_CHANNEL = "SerialPortDeviceChannel";

        /// <summary>
        /// Reset by each successful Open, so a closed port logs one error and later writes only
        /// throw.
        /// </summary>
        private bool closedPortWriteLogged;

        private ISerialPortBuilder Builder { get; set; }

        private SerialPort SerialPort { get; set; }

        /// <summary>
        /// Set by every received frame, together with PreviousBaudRate. Open clears it when
        /// ReconnectCount is 0.
        /// </summary>
        private bool PreviousConnected { get; set; }

        private int PreviousBaudRate { get; set; }

        private object ReadLock { get; set; } = new object();

        private object WriteLock { get; set; } = new object();

        public SerialPortDeviceChannel(string portName)
        {
            DeviceId = portName;
            Builder = new SerialPortBuilder();
            Builder.SetReadTimeout(350);
            Builder.SetWriteTimeout(2000);
            Builder.SetPortName(portName);
            Builder.SetBaudRate(SerialPortBuilder.FAST_BAUD_RATE);
            DeviceStatus = DeviceStatus.UNKNOWN;
        }

        /// <summary>
        /// Toggles the rate: 230400 becomes 115200, and any other rate becomes 230400. The change
        /// applies to the already open port.
        /// </summary>
        private void SwitchBaudRate(SerialPort serialPort)
        {
            if (serialPort.BaudRate == SerialPortBuilder.FAST_BAUD_RATE)
            {
                serialPort.BaudRate = SerialPortBuilder.SLOW_BAUD_RATE;
            } else
            {
                serialPort.BaudRate = SerialPortBuilder.FAST_BAUD_RATE;
            }
        }

        /// <summary>
        /// Requires Open to have created SerialPort first, because the log calls use its name. A
        /// failed probe always ends by cancelling tokenSource and throwing
        /// OperationCanceledException.
        /// </summary>
        public override void Initialize(CancellationTokenSource tokenSource)
        {
            CancellationToken token = tokenSource.Token;
            Logger.LogInfo("{0}:{1}:Device channel opened [{2}]. Requesting data.", LOGGER_DEVICE_CHANNEL, "Initialize", SerialPort.PortName);
            
            var wrapper = SendMessage(new GetECUInfoRequest());
            token.ThrowIfCancellationRequested();
            
            Logger.LogInfo("{0}:{1}:Device channel opened [{2}]. Info Request message sent.", LOGGER_DEVICE_CHANNEL, "Initialize", SerialPort.PortName);
            
            // Waits up to 1000 ms. A null Response afterwards means no reply came, or the reply
            // did not match or was unsuccessful.
            wrapper.AwaitResponse(1000);
            token.ThrowIfCancellationRequested();

            if (!PreviousConnected)
            {
                if (wrapper.Response == null)
                {
                    Logger.LogInfo("{0}:{1}:First GetECUInfo request has no response.", LOGGER_DEVICE_CHANNEL, "Initialize");

                    CurrentFrameToSend?.WakeAll();
                    token.ThrowIfCancellationRequested();

                    Logger.LogInfo("{0}:{1}:Switching BaudRate.", LOGGER_DEVICE_CHANNEL, "Initialize");
                    // For example, a port opened at 230400 that gets no reply moves to 115200 and
                    // retries. If the device answers, OnMessageFrameReceived records 115200 for
                    // later reconnects.
                    SwitchBaudRate(SerialPort);
                    Logger.LogInfo("{0}:{1}:BaudRate switched. Requesting data again.", LOGGER_DEVICE_CHANNEL, "Initialize");

                    wrapper = SendMessage(new GetECUInfoRequest());
                    token.ThrowIfCancellationRequested();

                    wrapper.AwaitResponse(1000);
                    token.ThrowIfCancellationRequested();
                    if (wrapper.Response == null)
                    {
                        CurrentFrameToSend?.WakeAll();
                        token.ThrowIfCancellationRequested();

                        Logger.LogInfo("{0}:{1}:Second GetECUInfo request has no response.", LOGGER_DEVICE_CHANNEL, "Initialize");
                        tokenSource.Cancel();
                        token.ThrowIfCancellationRequested();
                    }
                }
            } else
            {
                // On a reconnect the port was already reopened at the rate that last worked, so no
                // rate switching is tried and one missed reply fails the attempt.
                if (wrapper.Response == null)
                {
                    CurrentFrameToSend?.WakeAll();
                    token.ThrowIfCancellationRequested();

                    Logger.LogInfo("{0}:{1}:GetECUInfo request has no response.", LOGGER_DEVICE_CHANNEL, "Initialize");
                    tokenSource.Cancel();
                    token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <summary>
        /// Errors while closing are logged and not rethrown, and CLOSED is reported whether or not
        /// the close succeeded.
        /// </summary>
        public override void Close()
        {
            try
            {
                MutexWait(nameof(Close));

                Logger.LogInfo("{0}:{1}:Closing serial port [{2}].", LOGGER_DEVICE_CHANNEL, "Close", Builder.GetPortName());
                SerialPort?.Close();
                Logger.LogInfo("{0}:{1}:Closed serial port [{2}].", LOGGER_DEVICE_CHANNEL, "Close", Builder.GetPortName());
            } catch (Exception ex)
            {
                Logger.LogInfo("{0}:{1}:Error closing serial port [{2}]. {3}", LOGGER_DEVICE_CHANNEL, "Close", Builder.GetPortName(), ex.ToString());
            } finally
            {
                MutexRelease(nameof(Close));
                OnDeviceChannelStatusChanged(DeviceStatus.CLOSED);
            }
        }

        public override void Open()
        {
            try
            {
                MutexWait(nameof(Open));
                // A count of 0 means a fresh connection, so the rate remembered from an earlier
                // session is dropped and the builder's fast rate is used.
                if (ReconnectCount == 0)
                {
                    PreviousConnected = false;
                }

                // A port that is already open is left as it is. Only a null or closed port is
                // replaced with a newly built one.
                if (SerialPort?.IsOpen != true)
                {
                    Logger.LogInfo("{0}:{1}:Opening serial port [{2}].", LOGGER_DEVICE_CHANNEL, "Open", Builder.GetPortName());
                    SerialPort = Builder.GetSerialPort();
                    if (PreviousConnected)
                    {
                        SerialPort.BaudRate = PreviousBaudRate;
                    }
                    SerialPort.Open();
                    closedPortWriteLogged = false;
                    OnDeviceChannelStatusChanged(DeviceStatus.OPENED);

                    // Clears any bytes buffered when the port opened, so the first frame is read
                    // from data that arrives after opening.
                    SerialPort.DiscardOutBuffer();
                    SerialPort.DiscardInBuffer();
                }
            }
            finally
            {
                MutexRelease(nameof(Open));
            }
        }

        #region Read
        /// <summary>
        /// Each received frame raises CONNECTED and records the current baud rate before the base
        /// handling runs.
        /// </summary>
        protected override void OnMessageFrameReceived(ushort crc, MessageFrame frame)
        {
            PreviousConnected = true;
            PreviousBaudRate = SerialPort.BaudRate;
            OnDeviceChannelStatusChanged(DeviceStatus.CONNECTED);
            base.OnMessageFrameReceived(crc, frame);
        }

        /// <summary>
        /// Loops until exactly count bytes are in the buffer. For example, with count 10, a read of
        /// 4 bytes is followed by a read of 6 at offset plus 4. A 350 ms read timeout is only a
        /// point to check cancellation, so without cancellation this blocks for as long as the
        /// device stays silent. Any other exception from SerialPort.Read propagates to the caller.
        /// </summary>
        private int Read(
            byte[] buffer,
            int offset,
            int count,
            CancellationToken cancellationToken)
        {
            int bytesRead = 0;
            int hasRead = 0;
            do
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    bytesRead = SerialPort.Read(buffer, offset + hasRead, count - hasRead);
                    cancellationToken.ThrowIfCancellationRequested();
                    if (bytesRead > 0)
                    {
                        hasRead += bytesRead;
                    }
                }
                catch (TimeoutException)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
            } while (hasRead != count);

            cancellationToken.ThrowIfCancellationRequested();
            return count;
        }

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            Exception exception = null;

            // Moves the blocking read off the caller's thread. Any exception, including
            // cancellation, is captured and then rethrown to the awaiting caller.
            int bytesRead = await Task.Run(() =>
            {
                try
                {
                    return Read(buffer, offset, count, cancellationToken);
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return -1;
                }
            });            
            if (exception != null)
            {
                throw exception;
            }

            return bytesRead;
        }

        public override async Task<byte> ReadByteAsync(CancellationToken cancellationToken)
        {
            byte[] _oneByteBuffer = new byte[1];
            await ReadAsync(_oneByteBuffer, 0, 1, cancellationToken);
            return _oneByteBuffer[0];
        }
        #endregion

        #region Write
        /// <summary>
        /// A closed port throws OperationCanceledException on every call but logs only once. The
        /// token is checked before and after SerialPort.Write, which itself can block for up to the
        /// 2000 ms write timeout and then throws TimeoutException. That exception is logged and
        /// rethrown.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            lock (WriteLock)
            {
                if (!SerialPort.IsOpen)
                {
                    if (!closedPortWriteLogged)
                    {
                        closedPortWriteLogged = true;
                        Logger.LogError("{0}:{1}:SerialPort is close write canceled. Further writes will fail silently until the port reopens.", LOGGER_DEVICE_CHANNEL, "Write");
                    }
                    throw new OperationCanceledException("Serial port is closed; write canceled.");
                }

                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    SerialPort.Write(buffer, offset, count);
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", LOGGER_DEVICE_CHANNEL, "Write", Environment.NewLine, e.ToString());
                    throw e;
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates one unopened channel for each port name the system reports, and an empty list
        /// when there are none.
        /// </summary>
        public static List<IDeviceChannel> GetDevices()
        {
            List<IDeviceChannel> devices = new List<IDeviceChannel>();
            string[] portNames = SerialPort.GetPortNames();
            foreach (var name in portNames)
            {
                devices.Add(new SerialPortDeviceChannel(name));
            }
            return devices;
        }

        /// <summary>
        /// Hashing and equality both use DeviceId. Because the interface lets DeviceId be set,
        /// changing it on a channel stored in a hash-based collection breaks lookups.
        /// </summary>
        public override int GetHashCode()
        {
            return DeviceId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            SerialPortDeviceChannel channel = obj as SerialPortDeviceChannel;
            return channel != null && DeviceId.Equals(channel.DeviceId);
        }

    }
}
