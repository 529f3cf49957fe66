/*
 * Fluent interface for configuring a serial port. Each setter stores one value and returns the
 * builder, so calls chain, and GetSerialPort produces a port from the stored values.
 */
using FENLAVIK.Comms.Channels;
using System.IO.Ports;

namespace FENLAVIK.Comms.Channels
{
    interface ISerialPortBuilder
    {
        ISerialPortBuilder SetPortName(string portName);
        ISerialPortBuilder SetBaudRate(int baudRate);
        ISerialPortBuilder SetParity(Parity parity);
        ISerialPortBuilder SetDataBits(int dataBits);
        ISerialPortBuilder SetStopBits(StopBits stopBits);
        ISerialPortBuilder SetHandshake(Handshake handshake);
        ISerialPortBuilder SetReadBufferSize(int readBufferSize);
        ISerialPortBuilder SetWriteBufferSize(int writeBufferSize);
        ISerialPortBuilder SetReadTimeout(int readTimeout);
        ISerialPortBuilder SetWriteTimeout(int writeTimeout);
        ISerialPortBuilder SetSerialDataReceived(SerialDataReceivedEventHandler handler);
        ISerialPortBuilder SetReceivedBytesThreshold(int receivedBytesThreshold);
        
        int GetBaudRate();

        string GetPortName();

        /// <summary>
        /// In SerialPortBuilder each call creates a new port that is not yet open.
        /// </summary>
        SerialPort GetSerialPort();
    }

}
