using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Models.Firmware;
using FENLAVIK.UI;
using FENLAVIK.UI.Forms.Tools;
using FENLAVIK.UI.Menus;
using Xunit;

namespace FENLAVIK.Tests
{
    public class FirmwareUpdateTests
    {
        /// <summary>ECU > Firmware update, with the file chosen in Browse and Start pressed, as a user does.</summary>
        private static FirmwareUpdateForm Start(EcuLink link, string file)
        {
            var menu = Ui.Get(() => new ECUMenu(link.Model, Ui.Window()).MenuItem);
            Ui.Do(() => menu.MenuItems.Cast<MenuItem>().First(m => m.Text == Strings.MainMenuECUFirmwareUpdate).PerformClick());
            var form = Ui.Get(() => Application.OpenForms.OfType<FirmwareUpdateForm>().Single());
            // This is posted, not done, because Browse opens a file dialog that Ui.Answer then
            // fills with the image path and confirms.
            Ui.Post(() => Ui.Find<Button>(form, b => b.Text == "Browse...").PerformClick());
            Ui.Answer("Open", dialog => Ui.FileName(dialog, file));
            var start = Ui.Get(() => Ui.Find<Button>(form, b => b.Text == Strings.Start));
            // Start becomes enabled once the form has checked the chosen file against the
            // connected unit.
            Ui.Until(() => start.Enabled, "the file checked against the unit");
            Ui.Post(start.PerformClick);
            return form;
        }

        private static void Streams(EcuLink link)
        {
            var rpm = link.Model.DeviceDataModel.GetDataLink(1);
            float first = rpm.Value;
            // A change in the value of the link with id 1 within 5 seconds shows that live values
            // are still arriving.
            Assert.True(SpinWait.SpinUntil(() => rpm.Value != first, 5000), "live values streaming");
        }

        [Fact]
        public void UpdateTransfersEveryRegionToTheUnit()
        {
            string file = WriteImage(false, 1000);
            using (var link = new EcuLink())
            {
                var form = Start(link, file);
                Assert.StartsWith("Firmware update", Ui.Answer("OK"));
                var sent = new FWImageFile(file).FirmwareData.Regions;
                Assert.Equal(sent.Select(r => r.StartAddress), link.Ecu.flash.Select(r => r.StartAddress));
                Assert.Equal(sent.Select(r => r.data), link.Ecu.flash.Select(r => r.data));
                Ui.Do(form.Close);
            }
            File.Delete(file);
        }

        [Fact]
        public void FailedUpdateLeavesLiveValuesStreamingWhileItsBoxIsOpen()
        {
            // A region whose stored checksum does not match its data: the unit reports FailedCRC.
            string file = WriteImage(true, 1000);
            using (var link = new EcuLink())
            {
                var form = Start(link, file);
                // The failure box is a second open form titled Firmware update, told apart from
                // the update form itself.
                Ui.Until(() => Application.OpenForms.Cast<Form>().Any(box => box.Text == "Firmware update" && box != form), "the failure box");
                try
                {
                    Streams(link);
                }
                finally
                {
                    // The box is answered in finally, so it is closed even if the streaming check
                    // fails.
                    Ui.Answer("OK");
                }
                Assert.Empty(link.Ecu.flash);
                Ui.Do(form.Close);
            }
            File.Delete(file);
        }

        [Fact]
        public void ClosingTheFormDuringATransferStopsTheUnitAndLiveValuesStreamAgain()
        {
            // Regions of 400000 bytes make the transfer last long enough for the progress bar to
            // move before the form is closed.
            string file = WriteImage(false, 400000);
            using (var link = new EcuLink())
            {
                var form = Start(link, file);
                var progress = Ui.Get(() => Ui.Find<ProgressBar>(form));
                Ui.Until(() => progress.Value > 0, "the transfer under way");
                Ui.Post(form.Close);
                Ui.Answer("Yes"); // stop it and close
                Ui.Until(() => form.IsDisposed, "the form closed");
                Streams(link);
                Assert.Empty(link.Ecu.flash);
            }
            File.Delete(file);
        }

        /// <summary>
        /// A .mefw for the sample unit (FWImageFile's layout) with two regions of the given size and firmware 1.1.0.
        /// </summary>
        private static string WriteImage(bool badChecksum, int size)
        {
            // A fixed seed gives the same region data on every run.
            var random = new Random(13);
            var regions = new List<byte>();
            foreach (var address in new[] { 0x08000000u, 0x08080000u })
            {
                var data = new byte[size];
                random.NextBytes(data);
                regions.AddRange(new FWImageRegion(address, data, size, address == 0x08080000u).GetBytes());
            }
            if (badChecksum)
            {
                // Inverting byte 14 of the serialized regions, which lies inside the first
                // region's bytes, breaks the match described above.
                regions[14] ^= 0xFF;
            }

            string file = Path.GetTempFileName();
            byte[] def = File.ReadAllBytes(EcuLink.SampleDef);
            using (var writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(Encoding.ASCII.GetBytes("MEFW"));
                // The length word counts the DEF's bytes plus 8.
                writer.Write((uint)(8 + def.Length));
                writer.Write(def);
                // Four ASCII fields follow the DEF, each prefixed by its length in a single byte,
                // so a field must stay under 256 characters.
                foreach (string field in new[] { "SIM ECU", "SIM-1", "88", "1.1.0" })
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
    }
}
