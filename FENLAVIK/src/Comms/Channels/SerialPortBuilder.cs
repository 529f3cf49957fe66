/*
 * Holds serial port settings, starting from the defaults assigned in the constructor, and creates
 * a configured SerialPort on request. The setters store values without checking them, so a value
 * SerialPort rejects only throws when GetSerialPort assigns it. The received-data handler and its
 * byte threshold are applied only when a handler has been set.
 */
using System.IO.Ports;

namespace FENLAVIK.Comms.Channels
{
    class SerialPortBuilder : ISerialPortBuilder
    {
        /// <summary>
        /// SerialPortDeviceChannel starts at the fast rate and toggles between these two rates when
        /// the device does not answer.
        /// </summary>
        public const int SLOW_BAUD_RATE = 115200;
        public const int FAST_BAUD_RATE = 230400;

        public const int DEFAULT_READ_TIMEOUT_MS = -1; //-1 is infinite, 0 disables blocking
        public const int DEFAULT_WRITE_TIMEOUT_MS = -1; //-1 is infinite, 0 disables blocking
        public const int DEFAULT_BAUD_RATE = SLOW_BAUD_RATE;
        public const int DEFAULT_READ_BUFFER_SIZE = 10000;
        public const int DEFAULT_WRITE_BUFFER_SIZE = 10000;
        public const int DEFAULT_DATA_BITS = 8;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const int DEFAULT_RECEIVED_BYTES_THRESHOLD = 1;

        /// <summary>
        /// An instance field with no initializer, so it is still null when the constructor copies
        /// it. Assigning it later does not change a builder that already exists.
        /// </summary>
        public SerialDataReceivedEventHandler DEFAULT_DATA_RECEIVED_HANDLER;

        private string PortName { get; set; }

        private int BaudRate { get; set; }

        private Parity Parity { get; set; }

        private int DataBits { get; set; }

        private StopBits StopBits { get; set; }

        private Handshake Handshake { get; set; }

        private int ReadBufferSize { get; set; }

        private int WriteBufferSize { get; set; }

        private int ReadTimeout { get; set; }

        private int WriteTimeout { get; set; }

        private int ReceivedBytesThreshold { get; set; }

        private SerialDataReceivedEventHandler SerialDataReceivedEventHandler { get; set; }

        public SerialPortBuilder()
        {
            // An empty or null name makes GetSerialPort use the parameterless SerialPort
            // constructor and its default port name.
            PortName = "";
            ReadTimeout = DEFAULT_READ_TIMEOUT_MS;
            WriteTimeout = DEFAULT_WRITE_TIMEOUT_MS;
            BaudRate = DEFAULT_BAUD_RATE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            ReadBufferSize = DEFAULT_READ_BUFFER_SIZE;
            WriteBufferSize = DEFAULT_WRITE_BUFFER_SIZE;
            ReceivedBytesThreshold = DEFAULT_RECEIVED_BYTES_THRESHOLD;
            SerialDataReceivedEventHandler = DEFAULT_DATA_RECEIVED_HANDLER;
        }

        public ISerialPortBuilder SetPortName(string portName)
        {
            PortName = portName;
            return this;
        }

        public ISerialPortBuilder SetBaudRate(int baudRate)
        {
            BaudRate = baudRate;
            return this;
        }

        public ISerialPortBuilder SetParity(Parity parity)
        {
            Parity = parity;
            return this;
        }

        public ISerialPortBuilder SetDataBits(int dataBits)
        {
            DataBits = dataBits;
            return this;
        }

        public ISerialPortBuilder SetStopBits(StopBits stopBits)
        {
            StopBits = stopBits;
            return this;
        }

        public ISerialPortBuilder SetHandshake(Handshake handshake)
        {
            Handshake = handshake;
            return this;
        }

        public ISerialPortBuilder SetReadBufferSize(int readBufferSize)
        {
            ReadBufferSize = readBufferSize;
            return this;
        }

        public ISerialPortBuilder SetWriteBufferSize(int writeBufferSize)
        {
            WriteBufferSize = writeBufferSize;
            return this;
        }

        public ISerialPortBuilder SetWriteTimeout(int writeTimeout)
        {
            WriteTimeout = writeTimeout;
            return this;
        }

        public ISerialPortBuilder SetReadTimeout(int readTimeout)
        {
            ReadTimeout = readTimeout;
            return this;
        }

        public ISerialPortBuilder SetSerialDataReceived(SerialDataReceivedEventHandler handler)
        {
            SerialDataReceivedEventHandler = handler;
            return this;
        }

        public ISerialPortBuilder SetReceivedBytesThreshold(int receivedBytesThreshold)
        {
            ReceivedBytesThreshold = receivedBytesThreshold;
            return this;
        }

        public int GetBaudRate()
        {
            return BaudRate;
        }

        public string GetPortName()
        {
            return PortName;
        }

        /// <summary>
        /// Each call builds a new, unopened port from the current settings. Opening it and
        /// disposing of it are left to the caller.
        /// </summary>
        public SerialPort GetSerialPort()
        {
            SerialPort serialPort;
            if (string.IsNullOrEmpty(PortName))
            {
                serialPort = new SerialPort();
            }
            else
            {
                serialPort = new SerialPort(PortName);
            }

            // SerialPort checks these values as they are assigned, so a bad baud rate, data bit
            // count or buffer size throws here rather than in its setter.
            serialPort.ReadTimeout = ReadTimeout;
            serialPort.WriteTimeout = WriteTimeout;
            serialPort.BaudRate = BaudRate;
            serialPort.Parity = Parity;
            serialPort.StopBits = StopBits;
            serialPort.DataBits = DataBits;
            serialPort.Handshake = Handshake;
            serialPort.ReadBufferSize = ReadBufferSize;
            serialPort.WriteBufferSize = WriteBufferSize;

            // ReceivedBytesThreshold is the number of bytes that must be waiting before
            // DataReceived fires. The default of 1 raises it for each arrival of data.
            if (SerialDataReceivedEventHandler != null)
            {
                serialPort.ReceivedBytesThreshold = ReceivedBytesThreshold;
                serialPort.DataReceived += SerialDataReceivedEventHandler;
            }

            return serialPort;
        }
    }
}
