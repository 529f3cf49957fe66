using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using EcuSim;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Devices.Controller;
using FENLAVIK.Comms.Devices.Model;
using FENLAVIK.Comms.Devices.Serial;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.UI.Component.Main.PortScan;
using FENLAVIK.UI.Controllers.Main.PortScan;
using FENLAVIK.UI.Model.Main;
using Xunit;

namespace FENLAVIK.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectedProgramLoadsTheUnitsModelAndReceivesLiveValues()
        {
            using (var link = new EcuLink())
            {
                Assert.Same(DeviceStatus.CONNECTED, link.Model.DeviceStatus);
                Assert.NotNull(link.Model.DeviceDataModel.GetTableModel(4352));
                var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                float first = rpm.Value;
                Assert.True(SpinWait.SpinUntil(() => rpm.Value != first, 5000));
            }
        }

        /// <summary>
        /// ECU › Auto-detect: the scan finds the stand-in on a serial port (a pty named as a USB
        /// adapter; test.sh preloads the pty shim, see stubs/EcuSim/ptyshim.c), lists it, and
        /// Connect connects the program to that port.
        /// </summary>
        [Fact]
        public void AutoDetectListsTheUnitOnItsPortAndConnectsToIt()
        {
            const string port = "/dev/ttyUSB-FENLAVIK-test";
            int master = LinkedPty(port);
            // Held open, so the unit's end stays up while the scan opens and closes the port.
            int held = open(port, O_RDWR | O_NOCTTY);
            var stop = new CancellationTokenSource();
            var ecu = new Ecu(new DeviceDataModel(null, new FileSource(EcuLink.SampleDef)), "SIM-TEST", true);
            new Thread(() => ecu.Run(new PtyEnd(master), stop.Token)) { IsBackground = true }.Start();
            var model = new ApplicationModel();
            model.DEFFileManager.AddDeviceDataModel(new FileSource(EcuLink.SampleDef));
            // A silent port, scanned before the unit's while collections run (each one a signal to
            // a reader waiting on the port): the scan goes past it.
            const string silent = "/dev/ttyUSB-FENLAVIK-silent";
            int quiet = LinkedPty(silent);
            var collections = new System.Threading.Timer(state => GC.Collect(), null, 0, 100);
            try
            {
                Ui.Post(() => new PortScanController(new PortScanForm(), model.PortScanModel));
                Ui.Until(() => Application.OpenForms.OfType<PortScanForm>().Any(f => Ui.Find<ListView>(f).Items.Count > 0), "a device in the list", 60000);
                string row = Ui.Get(() => string.Join(" ", Ui.Find<ListView>(Application.OpenForms.OfType<PortScanForm>().First()).Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
                Assert.Equal(port + " SIM ECU SIM-1 88", row);
                Ui.Answer("Connect");
                Assert.True(SpinWait.SpinUntil(() => model.DeviceStatus == DeviceStatus.CONNECTED && model.DeviceDataModel?.GetTableModel(4352) != null, 30000), "connected");
                // MAP, since the stand-in's engine stalls now and then.
                var map = model.DeviceDataModel.GetDataLink(6);
                float first = map.Value;
                Assert.True(SpinWait.SpinUntil(() => map.Value != first, 5000), "live values");
            }
            finally
            {
                // The unit's end is left open: its threads may still write to it, and a closed
                // descriptor can be reused by another file.
                model.ProtocolService.Offline();
                stop.Cancel();
                close(held);
                File.Delete(port);
                collections.Dispose();
                Ui.Do(() => Application.OpenForms.OfType<PortScanForm>().ToList().ForEach(f => f.Close())); // a failed scan leaves its window open
                close(quiet);
                File.Delete(silent);
            }
        }

        /// <summary>
        /// Auto-detect's probe of a port whose unit sends a frame with no content and a type the
        /// program doesn't know before each answer: the probe reads past it to the unit's info.
        /// </summary>
        [Fact]
        public void AutoDetectProbeReadsPastAShortFrameOfAnUnknownType()
        {
            const string port = "/dev/ttyUSB-FENLAVIK-noisy";
            int master = LinkedPty(port);
            int held = open(port, O_RDWR | O_NOCTTY);
            var stop = new CancellationTokenSource();
            var ecu = new Ecu(new DeviceDataModel(null, new FileSource(EcuLink.SampleDef)), "SIM-TEST", true);
            new Thread(() => ecu.Run(new NoisyEnd(master), stop.Token)) { IsBackground = true }.Start();
            var probe = new DeviceController(new DeviceModel(new SerialDevice(port)));
            try
            {
                Assert.Equal("SIM ECU", probe.Connect()?.ProductName);
            }
            finally
            {
                probe.Disconnect();
                stop.Cancel();
                close(held);
                File.Delete(port);
            }
        }

        /// <summary>Opens a pty and links its serial end as the given port; returns the unit's end.</summary>
        private static int LinkedPty(string port)
        {
            int master = posix_openpt(O_RDWR | O_NOCTTY);
            Assert.Equal(0, grantpt(master) | unlockpt(master));
            File.Delete(port);
            Assert.Equal(0, symlink(Marshal.PtrToStringAnsi(ptsname(master)), port));
            return master;
        }

        /// <summary>The stand-in's end of the pty, read and written unbuffered, so its reply and report threads can share it.</summary>
        private class PtyEnd : EcuLink.UnitEnd
        {
            private readonly int fd;
            public PtyEnd(int fd) { this.fd = fd; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                var bytes = new byte[count];
                int got;
                // A signal (the runtime's own) interrupts the wait; it is taken up again.
                while ((got = read(fd, bytes, (IntPtr)count).ToInt32()) < 0 && Marshal.GetLastWin32Error() == EINTR) { }
                if (got <= 0) throw new IOException("the port's other end went away");
                Array.Copy(bytes, 0, buffer, offset, got);
                return got;
            }
            public override void Write(byte[] buffer, int offset, int count)
            {
                for (int written = 0, n; written < count; written += n)
                    if ((n = write(fd, buffer.Skip(offset + written).Take(count - written).ToArray(), (IntPtr)(count - written)).ToInt32()) <= 0) throw new IOException("write failed");
            }
        }

        /// <summary>Puts a frame (sync, no content, type 0x7F, class, command, CRC) before each of the unit's writes.</summary>
        private class NoisyEnd : PtyEnd
        {
            public NoisyEnd(int fd) : base(fd) { }
            public override void Write(byte[] buffer, int offset, int count)
            {
                base.Write(new byte[] { (byte)'M', (byte)'E', 0, 0, 0x7F, 0, 0, 0, 0 }, 0, 9);
                base.Write(buffer, offset, count);
            }
        }

        private const int O_RDWR = 2, O_NOCTTY = 0x100, EINTR = 4;
        [DllImport("libc")] private static extern int posix_openpt(int flags);
        [DllImport("libc")] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc")] private static extern int grantpt(int fd);
        [DllImport("libc")] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc")] private static extern int symlink(string target, string path);
    }
}
