/*
 * Checks the unit's message framing. The tests encode a request, read a response back through a
 * channel, dispatch raw bytes to message types, and match replies to requests. BytesChannel feeds
 * a fixed byte sequence to AbstractDeviceChannel's reading code, so framing and checksum handling
 * run without a port. Expected bytes are either written out by hand or produced by a message's own
 * ToArray.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Models.Data.Table;
using Xunit;

namespace FENLAVIK.Tests
{
    public class ProtocolTests
    {
        /// <summary>A channel that reads the bytes it was given, as a serial line would deliver them.</summary>
        private class BytesChannel : AbstractDeviceChannel
        {
            /// <summary>
            /// Bytes in arrival order; Dequeue throws when more bytes are read than were given, so
            /// a read past the frame's end fails the test.
            /// </summary>
            private readonly Queue<byte> input;
            public BytesChannel(IEnumerable<byte> bytes) { input = new Queue<byte>(bytes); }
            public override Task<byte> ReadByteAsync(CancellationToken token) => Task.FromResult(input.Dequeue());
            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token)
            {
                // Fills exactly count bytes and reports all of them read, as if the line had
                // delivered the whole request at once.
                for (int i = 0; i < count; i++) buffer[offset + i] = input.Dequeue();
                return Task.FromResult(count);
            }
            /// <summary>
            /// Writes are dropped, and opening, closing and initializing do nothing; only reading
            /// is exercised.
            /// </summary>
            public override void Write(byte[] buffer, int offset, int count, CancellationToken token) { }
            public override void Open() { }
            public override void Close() { }
            public override void Initialize(CancellationTokenSource source) { }
        }

        /// <summary>
        /// Only the id is set, and it is the only table value the expected frames carry.
        /// </summary>
        private static TableModel Table(ushort id) => new TableModel { Id = id };

        [Fact]
        public void RequestFrameHasSyncLengthHeaderPayloadAndFletcherChecksum()
        {
            byte[] bytes = new GetTableRequest(Table(0x1234)).ToArray();

            // 'M' 'E', payload length 2, REQ, Tables, GetTable, id LE, crc over type..payload
            Assert.Equal(new byte[] { 0x4D, 0x45, 2, 0, 0x00, 1, 1, 0x34, 0x12, 0x48, 0x81 }, bytes);
        }

        [Fact]
        public void ResponseBytesReadByTheChannelBecomeTheMatchingMessageWithItsChecksum()
        {
            byte[] wire = new StoreTableResponse(new byte[] { 0, 7, 0 }).ToArray();
            // An extra 0x4D comes before the frame's own sync bytes, so the reader must still find
            // the frame after a repeated first sync byte.
            var channel = new BytesChannel(new byte[] { 0x4D, 0x4D }.Concat(wire.Skip(1)));

            var read = channel.ReadMessageAsync(CancellationToken.None).Result;

            var frame = Assert.IsType<StoreTableResponse>(read.Item2);
            Assert.Equal((ushort)7, frame.Id);
            Assert.True(frame.Status.IsSuccessful());
            // Item1 is the checksum read off the wire: the frame's last two bytes, little-endian,
            // equal to what the message computes.
            Assert.Equal(frame.ComputeCrc(), read.Item1);
            Assert.Equal(BitConverter.ToUInt16(wire, wire.Length - 2), read.Item1);
        }

        [Fact]
        public void FactoryDispatchesOnTypeClassAndCommand()
        {
            var factory = AbstractDeviceChannel.MessageFactory;
            // [len LE, type, class, command, payload]
            Assert.IsType<SetTableResponse>(factory.createMessage(new byte[] { 3, 0, 0x0F, 1, 0, 0, 5, 0 }, 2));
            // Class 4 with command 0 here and with command 2 in the next line map to different
            // responses, so dispatch uses both bytes.
            Assert.IsType<GetECUInfoResponse>(factory.createMessage(new byte[] { 0, 0, 0x0F, 4, 0 }.Concat(new byte[] { 0 }).Concat(System.Text.Encoding.UTF8.GetBytes("P\0M\0001\0002\0")).ToArray(), 2));
            Assert.IsType<SetRTCResponse>(factory.createMessage(new byte[] { 1, 0, 0x0F, 4, 2, 0 }, 2));
            // A class with no known messages yields null instead of a message or an exception.
            Assert.Null(factory.createMessage(new byte[] { 1, 0, 0x0F, 0x33, 0, 0 }, 2));
        }

        [Fact]
        public void ReplyIsMatchedToItsRequestByClassCommandAndId()
        {
            // Each call builds a fresh wrapper for a StoreTableRequest on table 7.
            // CheckMessageFrame returns true for every frame here. Only a matching frame is stored
            // in Response.
            MessageFrame Match(MessageFrame reply)
            {
                var wrapper = new MessageFrameWrapper(new StoreTableRequest(Table(7)), new CancellationTokenSource());
                Assert.True(wrapper.CheckMessageFrame(reply));
                return wrapper.Response;
            }

            var right = new StoreTableResponse(new byte[] { 0, 7, 0 });
            Assert.Same(right, Match(right));
            // Same class and command, but table 8: Response stays null.
            Assert.Null(Match(new StoreTableResponse(new byte[] { 0, 8, 0 })));
            // Id 7 again, but a SetTable response: Response stays null.
            Assert.Null(Match(new SetTableResponse(new byte[] { 0, 7, 0 })));
        }
    }
}
