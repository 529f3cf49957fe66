/*
 * Wraps a System.IO.Ports.SerialPort that is set up once for a named port. It offers open and
 * close, blocking and async reads and writes over the port's BaseStream, and setters for baud rate
 * and timeouts. Each I/O method logs any exception through the shared Core logger and then
 * rethrows it, so callers still see the original failure. The port must be open before reading or
 * writing, and the baud rate can only change while it is closed.
 */
using FENLAVIK.Comms.Channels;

using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

using FENLAVIK.Util.Log;

namespace FENLAVIK.Comms.Devices.Serial
{
    public class SerialDevice : ISerialDevice
    {
        /// <summary>
        /// Static, so one logger serves every SerialDevice, and protected, so subclasses log
        /// through it too.
        /// </summary>
        protected static ILogger Logger = LogRepository.Instance["Core"];
        private SerialPort SerialPort { set; get; }
        private SerialPortBuilder Builder { set; get; }

        public String Name { get { return Builder.GetPortName(); } }

        public Boolean IsOpen { get { return SerialPort.IsOpen; } }

        /// <summary>
        /// Both timeouts start at 3000 ms and the baud rate at the builder's fast constant. The
        /// SerialPort object is created once here and reused across Open and Close cycles, so later
        /// setter calls change this same object.
        /// </summary>
        public SerialDevice(String portName)
        {
            Builder = new SerialPortBuilder();
            Builder.SetPortName(portName);
            Builder.SetReadTimeout(3000);
            Builder.SetWriteTimeout(3000);
            Builder.SetBaudRate(SerialPortBuilder.FAST_BAUD_RATE);
            SerialPort = Builder.GetSerialPort();
        }

        /// <summary>
        /// Delegates to Close, so any exception that Close rethrows also comes out of Dispose.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            try
            {
                Logger.LogInfo("SerialDevice:Close:Closing serial port [" + SerialPort.PortName + "].");
                SerialPort.Close();
                Logger.LogInfo("SerialDevice:Close:Closed serial port [" + SerialPort.PortName + "].");
            }
            catch (Exception ex)
            {
                Logger.LogError("SerialDevice:Close:Error closing serial port [" + SerialPort.PortName + "]. Exception: " + ex);
                throw;
            }
        }

        /// <summary>
        /// SerialPort.Open throws InvalidOperationException when the port is already open, so that
        /// case is logged and ignored and the buffers are left untouched. Any other open error is
        /// logged and rethrown.
        /// </summary>
        public void Open()
        {
            try
            {
                Logger.LogInfo("SerialDevice:Open:Opening serial port [" + SerialPort.PortName + "].");
                SerialPort.Open();
                // Discarding both buffers right after opening drops stale bytes, so the first read
                // sees only new traffic.
                SerialPort.DiscardInBuffer();
                SerialPort.DiscardOutBuffer();
                Logger.LogInfo("SerialDevice:Open:Opened serial port [" + SerialPort.PortName + "].");
            }
            catch (InvalidOperationException)
            {
                Logger.LogInfo("SerialDevice:Open:Serial port already open [" + SerialPort.PortName + "]. Nothing to do.");
            }
            catch (Exception ex)
            {
                Logger.LogInfo("SerialDevice:Open:Error opening serial port [" + SerialPort.PortName + "]. Exception: " + ex);
                throw;
            }
        }

        /// <summary>
        /// Goes through Read, so the Mono wait and the logging apply. The byte comes back as
        /// 0..255, and the count that Read returns is not checked.
        /// </summary>
        public Int32 ReadByte()
        {
            var buf = new Byte[1];
            Read(buf, 0, 1);
            return buf[0];
        }

        public Int32 Read(Byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        public Int32 Read(Byte[] buffer, Int32 offset, Int32 count)
        {
            try
            {
                // May return fewer bytes than requested. The result is the number actually read. A
                // read with no data within ReadTimeout throws TimeoutException.
                // Mono starts its wait again with the whole timeout after each signal, and every
                // collection sends one, so there the bytes are waited for here.
                var waited = System.Diagnostics.Stopwatch.StartNew();
                // Type.GetType("Mono.Runtime") is non-null only on Mono, so on other runtimes this
                // loop is skipped. Example: with ReadTimeout 3000 and no data, the loop sleeps in
                // 10 ms steps and throws after about 3000 ms. A negative timeout never expires, so
                // the loop waits until bytes arrive.
                while (Type.GetType("Mono.Runtime") != null && SerialPort.BytesToRead == 0)
                {
                    if (SerialPort.ReadTimeout >= 0 && waited.ElapsedMilliseconds >= SerialPort.ReadTimeout) throw new TimeoutException();
                    Thread.Sleep(10);
                }
                return SerialPort.BaseStream.Read(buffer, offset, count);
            }
            catch (TimeoutException)
            {
                Logger.LogError("SerialDevice:Read:Timeout.");
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError("SerialDevice:Read:Exception:" + ex);
                throw;
            }
        }

        public async Task<Int32> ReadByteAsync(System.Threading.CancellationToken cancellationToken)
        {
            var _oneByteBuffer = new Byte[1];
            await ReadAsync(_oneByteBuffer, 0, 1, cancellationToken);
            return _oneByteBuffer[0];
        }

        public async Task<Int32> ReadAsync(Byte[] buffer, CancellationToken cancellationToken)
        {
            return await ReadAsync(buffer, 0, buffer.Length, cancellationToken);
        }

        /// <summary>
        /// Unlike Read, this has no Mono wait loop, so timeout and cancellation behaviour comes
        /// from BaseStream.ReadAsync alone.
        /// </summary>
        public async Task<Int32> ReadAsync(Byte[] buffer, Int32 offset, Int32 count, CancellationToken cancellationToken)
        {
            try
            {
                return await SerialPort.BaseStream.ReadAsync(buffer, offset, count, cancellationToken);
            }
            catch (TimeoutException)
            {
                Logger.LogError("SerialDevice:ReadAsync:Timeout.");
                throw;
            }
            catch (Exception ex)
            {
                Logger.LogError("SerialDevice:ReadAsync:Exception:" + ex);
                throw;
            }
        }

        public void Write(Byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public void Write(Byte[] buffer, Int32 offset, Int32 count)
        {
            try
            {
                // A write that does not finish within WriteTimeout throws TimeoutException, which
                // is logged and rethrown like any other error.
                SerialPort.BaseStream.Write(buffer, offset, count);
            }
            catch (Exception ex)
            {
                Logger.LogError("SerialDevice:Write:Exception:" + ex);
                throw;
            }
        }

        public async Task WriteAsync(Byte[] bytes, System.Threading.CancellationToken cancellationToken)
        {
            await WriteAsync(bytes, 0, bytes.Length, cancellationToken);
        }

        public async Task WriteAsync(Byte[] buffer, Int32 offset, Int32 count, CancellationToken cancellationToken)
        {
            try
            {
                await SerialPort.BaseStream.WriteAsync(buffer, offset, count, cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.LogError("SerialDevice:WriteAsync:Exception:" + ex);
                throw;
            }
        }

        /// <summary>
        /// Must be called before Open. On an open port it throws, and the rate stays unchanged.
        /// </summary>
        public void SetBaudRate(int baudRate)
        {
            if (SerialPort.IsOpen)
            {
                throw new InvalidOperationException("Port already open");
            }
            SerialPort.BaudRate = baudRate;
        }

        /// <summary>
        /// Unlike the baud rate, the timeouts are set without checking whether the port is open.
        /// </summary>
        public void SetReadTimeout(int timeout)
        {
            SerialPort.ReadTimeout = timeout;
        }

        public void SetWriteTimeout(int timeout)
        {
            SerialPort.WriteTimeout = timeout;
        }

    }

}
