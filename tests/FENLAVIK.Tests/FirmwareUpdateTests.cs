using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FENLAVIK.Models.Firmware;
using FENLAVIK.UI.Controllers.Tools;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Tools;
using FENLAVIK.UI.Views.Tools;
using Xunit;

namespace FENLAVIK.Tests
{
    public class FirmwareUpdateTests
    {
        [Fact]
        public void UpdateTransfersEveryRegionToTheUnit()
        {
            string file = WriteImage(false);
            using (var link = new EcuLink())
            {
                var view = new View();
                var controller = new FirmwareUpdateController(view, link.Model);
                controller.LoadFirmwareFile(file);
                controller.StartFirmwareUpdate();

                Assert.True(SpinWait.SpinUntil(() => view.Progress == "Update completed.", 60000), view.Progress);
                var sent = new FWImageFile(file).FirmwareData.Regions;
                Assert.Equal(sent.Select(r => r.StartAddress), link.Ecu.flash.Select(r => r.StartAddress));
                Assert.Equal(sent.Select(r => r.data), link.Ecu.flash.Select(r => r.data));
            }
            File.Delete(file);
        }

        [Fact]
        public void FailedUpdateLeavesLiveValuesStreaming()
        {
            // A region whose stored checksum does not match its data: the unit reports FailedCRC.
            string file = WriteImage(true);
            using (var link = new EcuLink())
            {
                var view = new View();
                var controller = new FirmwareUpdateController(view, link.Model);
                controller.LoadFirmwareFile(file);
                controller.StartFirmwareUpdate();

                Assert.True(SpinWait.SpinUntil(() => view.Progress == "Update failed.", 60000), view.Progress);
                Assert.Empty(link.Ecu.flash);
                var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                float first = rpm.Value;
                Assert.True(SpinWait.SpinUntil(() => rpm.Value != first, 5000));
            }
            File.Delete(file);
        }

        /// <summary>
        /// A .mefw for the sample unit (FWImageFile's layout) with two regions and firmware 1.1.0.
        /// </summary>
        private static string WriteImage(bool badChecksum)
        {
            var random = new Random(13);
            var regions = new List<byte>();
            foreach (var (address, size) in new[] { (0x08000000u, 1000), (0x08020000u, 700) })
            {
                var data = new byte[size];
                random.NextBytes(data);
                regions.AddRange(new FWImageRegion(address, data, size, address == 0x08020000u).GetBytes());
            }
            if (badChecksum)
            {
                regions[14] ^= 0xFF;
            }

            string file = Path.GetTempFileName();
            byte[] def = File.ReadAllBytes(EcuLink.SampleDef);
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(Encoding.ASCII.GetBytes("MEFW"));
                writer.Write((uint)(8 + def.Length));
                writer.Write(def);
                foreach (string field in new[] { "SIM ECU", "SIM-1", "1.0", "1.1.0" })
                {
                    writer.Write((byte)field.Length);
                    writer.Write(Encoding.ASCII.GetBytes(field));
                }
                writer.Write((ushort)0);
                writer.Write(new byte[8]);
                writer.Write(regions.ToArray());
            }
            return file;
        }

        /// <summary>
        /// The update form's part: keeps the last progress message; message boxes show nothing.
        /// </summary>
        private class View : IFirmwareUpdateView
        {
            public event EventHandler<string> LoadFile;
            public event EventHandler Start;
            public event EventHandler Disposed;

            public string Progress { get; private set; }

            public MessageBoxDialog MessageBoxDialog { get; } = new MessageBoxDialog(new TaskDispatcher(new NoBoxes(), 1000));

            public Models.DeviceDataInformationModel CurrentModelInformation { set { } }
            public Models.DeviceDataInformationModel TargetModelInformation { set { } }
            public FirmwareUpdateCompatibilityReport CompatibilityReport { set { } }
            public string FilePath { set { } }

            public void UpdateProgress(string message, int progress, int total) => Progress = message;
            public bool ContinueOnWarning() => true;
            public void CloseView() { }

            private class NoBoxes : SynchronizationContext
            {
                public override void Send(SendOrPostCallback d, object state) { }
            }
        }
    }
}
