using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using EcuSim;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.Tests
{
    /// <summary>
    /// The ECU stand-in (stubs/EcuSim) on an in-process line, and the program's ApplicationModel
    /// connected to it as the program connects to a serial port: the same frames, channel read loop,
    /// protocol service and handlers, with a byte pipe where the serial port would be.
    /// </summary>
    public sealed class EcuLink : IDisposable
    {
        public static readonly string SampleDef = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.medef");

        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        // The program sends and loads on pool threads and the channel's reads block one each; the
        // links and windows of earlier tests in the process would otherwise starve the pool.
        static EcuLink() => ThreadPool.SetMinThreads(64, 64);

        internal Ecu Ecu { get; }
        /// <summary>The stand-in's own model, which its tables and drivers live in and take the program's writes.</summary>
        public DeviceDataModel EcuModel { get; }
        public ApplicationModel Model { get; }

        /// <param name="model">The program's model to connect, e.g. a main window's; a new one by default.</param>
        /// <param name="known">Whether the program knows the unit's DEF beforehand.</param>
        public EcuLink(string def = null, ApplicationModel model = null, bool known = true)
        {
            def = def ?? SampleDef;
            var toEcu = new Pipe();
            var toProgram = new Pipe();
            EcuModel = new DeviceDataModel(null, new FileSource(def));
            Ecu = new Ecu(EcuModel, "SIM-TEST", true);
            var ecuThread = new Thread(() => Ecu.Run(new Line(toEcu, toProgram), stop.Token)) { IsBackground = true };
            ecuThread.Start();

            Model = model ?? new ApplicationModel();
            if (known)
                Model.DEFFileManager.AddDeviceDataModel(new FileSource(def));
            var loaded = new ManualResetEventSlim();
            Model.ProtocolService.DataModelLoadEnded += (s, e) => loaded.Set();
            Model.ProtocolService.ConnectTo(new PipeChannel(toProgram, toEcu));
            if (!loaded.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the program did not load the stand-in's data model");
            SpinWait.SpinUntil(() => Model.DeviceStatus == DeviceStatus.CONNECTED, 10000);
        }

        /// <summary>Makes the unit's own state hold a link's value (a throttle held open, an engine speed).</summary>
        public void Hold(ushort link, float value) =>
            Ecu.stateValues[link] = value;

        public void Dispose()
        {
            Model.ProtocolService.Offline();
            stop.Cancel();
        }

        /// <summary>Bytes written on one side, read on the other; a read waits at most 200 ms.</summary>
        private class Pipe
        {
            private readonly BlockingCollection<byte> bytes = new BlockingCollection<byte>();

            public void Write(byte[] buffer, int offset, int count)
            {
                for (int i = 0; i < count; i++) bytes.Add(buffer[offset + i]);
            }

            public int Read(byte[] buffer, int offset, int count, CancellationToken token)
            {
                if (!bytes.TryTake(out buffer[offset], 200, token)) throw new TimeoutException();
                int read = 1;
                while (read < count && bytes.TryTake(out buffer[offset + read])) read++;
                return read;
            }
        }

        /// <summary>The stand-in's end, as a serial port's stream.</summary>
        private class Line : UnitEnd
        {
            private readonly Pipe input, output;
            public Line(Pipe input, Pipe output) { this.input = input; this.output = output; }
            public override int Read(byte[] buffer, int offset, int count) => input.Read(buffer, offset, count, CancellationToken.None);
            public override void Write(byte[] buffer, int offset, int count) => output.Write(buffer, offset, count);
        }

        /// <summary>The stand-in's end of a line: read and written, never sought.</summary>
        internal abstract class UnitEnd : Stream
        {
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }

        /// <summary>The program's end: opens, asks GetECUInfo and is connected by the first frame, as SerialPortDeviceChannel.</summary>
        private class PipeChannel : AbstractDeviceChannel
        {
            private readonly Pipe input, output;

            public PipeChannel(Pipe input, Pipe output)
            {
                this.input = input;
                this.output = output;
                DeviceId = "pipe";
                DeviceStatus = DeviceStatus.UNKNOWN;
            }

            public override async Task<byte> ReadByteAsync(CancellationToken token)
            {
                var one = new byte[1];
                await ReadAsync(one, 0, 1, token).ConfigureAwait(false);
                return one[0];
            }

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token) => Task.Run(() =>
            {
                int read = 0;
                while (read < count)
                {
                    token.ThrowIfCancellationRequested();
                    try { read += input.Read(buffer, offset + read, count - read, token); }
                    catch (TimeoutException) { }
                }
                return count;
            });

            public override void Write(byte[] buffer, int offset, int count, CancellationToken token) => output.Write(buffer, offset, count);

            public override void Open() => OnDeviceChannelStatusChanged(DeviceStatus.OPENED);

            public override void Close() => OnDeviceChannelStatusChanged(DeviceStatus.CLOSED);

            public override void Initialize(CancellationTokenSource tokenSource)
            {
                var wrapper = SendMessage(new GetECUInfoRequest());
                wrapper.AwaitResponse(5000);
                if (wrapper.Response == null)
                    tokenSource.Cancel();
            }

            protected override void OnMessageFrameReceived(ushort crc, FENLAVIK.Comms.Messages.MessageFrame frame)
            {
                OnDeviceChannelStatusChanged(DeviceStatus.CONNECTED);
                base.OnMessageFrameReceived(crc, frame);
            }
        }
    }
}
