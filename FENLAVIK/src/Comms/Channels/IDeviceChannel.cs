/*
 * Describes a device connection: lifecycle calls, raw byte reads and writes that take cancellation
 * tokens, whole-frame reads, and send methods that return MessageFrameWrapper objects the caller
 * can wait on for replies. Events report status changes and every frame sent or received. Each
 * send method has an overload that takes a CancellationTokenSource.
 */
using FENLAVIK.Comms.Messages;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FENLAVIK.Comms.Channels
{
    public interface IDeviceChannel
    {
        event EventHandler<DeviceStatus> DeviceStatusChanged;
        event EventHandler<MessageFrame> MessageFrameSent;
        event EventHandler<MessageFrame> MessageFrameReceived;

        DeviceStatus DeviceStatus { get; }

        string DeviceId { get; set; }
        int SentMessageCount { get; set; }
        int ReceivedMessageCount { get; set; }

        void Connect();

        void Disconnect();

        void Open();

        void Close();

        /// <summary>
        /// In SerialPortDeviceChannel this probes the device and cancels the given source when no
        /// reply comes, so the caller sees an OperationCanceledException.
        /// </summary>
        void Initialize(CancellationTokenSource cancellationTokenSource);

        void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task<byte> ReadByteAsync(CancellationToken cancellationToken);

        /// <summary>
        /// In the implementations shown, the ushort is the CRC computed from the returned frame.
        /// </summary>
        Task<Tuple<ushort, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken);

        void EnableTimeout();

        void DisableTimeout();

        EntityMessageResponse SendEntity(EntityMessageRequest request);
        EntityMessageResponse SendEntity(EntityMessageRequest request, CancellationTokenSource cancellationTokenSource);

        List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests);
        List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests, CancellationTokenSource cancellationTokenSource);


        MessageFrameWrapper SendMessage(MessageFrame message);
        MessageFrameWrapper SendMessage(MessageFrame frame, CancellationTokenSource cancellationTokenSource);
        
        List<MessageFrameWrapper> SendMessages(List<MessageFrame> message);
        List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames, CancellationTokenSource cancellationTokenSource);

    }

}
