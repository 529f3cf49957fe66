using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Forms.MessageBoxes;
using Xunit;

namespace FENLAVIK.Tests
{
    public class PlaybackTests
    {
        [Fact]
        public void LoadedLogReplacesTheLiveValuesSeeksFromItsEndAndTheLivePromptReturnsToTheUnit()
        {
            // A PC log as the program writes it: seconds, then one column per link by name.
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // Row i holds RPM 1000 + 100·i and MAP 50 + i, so the last row (i = 9) is 1900 and 59.
            File.WriteAllLines(log, new[] { "Time;RPM;MAP" }.Concat(Enumerable.Range(0, 10).Select(i => i + ";" + (1000 + 100 * i) + ";" + (50 + i))));
            var form = MainWindow.Open();
            // The link connects the window's own model, so the live prompt is raised through the
            // real main window.
            using (var link = new EcuLink(model: MainWindow.Model(form)))
            {
                var playback = link.Model.PlaybackStripModel;
                var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                var map = link.Model.DeviceDataModel.GetDataLink(6);

                // Right after loading, the link shows the log's last row: 1900 for RPM.
                Assert.True(playback.Load(log));
                // The unit's reports go on arriving and do not replace what the log shows.
                var reports = new CountdownEvent(3);
                // Counts three frames; after those, the value must still be the log's 1900.
                link.Model.ProtocolService.MessageFrameReceived += (s, frame) => { if (!reports.IsSet) reports.Signal(); };
                Assert.True(reports.Wait(5000));
                Assert.Equal(1900f, rpm.Value);
                // Nine rows lie before the last, so stepping back 9 reaches row 0; stepping back
                // 10 would go past the first row.
                Assert.True(playback.CanSeekFromTail(9));
                Assert.False(playback.CanSeekFromTail(10));

                // Three back from row 9 is row 6: 1000 + 600 = 1600 and 50 + 6 = 56.
                playback.SeekFromTail(3);
                Assert.Equal(new[] { 1600f, 56f }, new[] { rpm.Value, map.Value });
                playback.SeekFromTail(1);
                Assert.Equal(new[] { 1800f, 58f }, new[] { rpm.Value, map.Value });
                Assert.False(playback.LiveStatus);

                // 5 s after the log took over, the prompt offers live mode; its buttons and check box lie within it.
                ControlMessageBox prompt = null;
                // Each poll runs on the UI thread and waits up to 10 s, to cover the 5 s delay.
                Ui.Until(() => (prompt = Application.OpenForms.OfType<ControlMessageBox>().FirstOrDefault(f => f.Text == "Live Mode")) != null, "the live prompt", 10000);
                Ui.Until(() => prompt.Visible, "the live prompt shown");
                // Maps each visible button and check box into the prompt's client area and gathers
                // the text of any that falls outside it.
                var outside = Ui.Get(() => Ui.All(prompt).Where(c => c.Visible && (c is Button || c is CheckBox))
                    .Where(c => !prompt.ClientRectangle.Contains(prompt.RectangleToClient(c.Parent.RectangleToScreen(c.Bounds)))).Select(c => c.Text).ToArray());
                Assert.Empty(outside);
                // Read before answering, since the click closes the prompt.
                bool onUiThread = Ui.Get(() => !prompt.InvokeRequired);
                Ui.Answer("Yes");
                Assert.True(onUiThread, "the prompt is made on the UI thread, where a second X pump cannot race it");
                Ui.Until(() => playback.LiveStatus, "live mode");
                // Once the log gives way to live mode, the unit's values replace 1800.
                Assert.True(SpinWait.SpinUntil(() => rpm.Value != 1800f, 5000), "the unit's values again");
            }
            MainWindow.Close(form);
            File.Delete(log);
        }

        [Fact]
        public void LogSavedWhileConnectedOnACommaDecimalMachinePlaysBackItsValues()
        {
            // The log is written as the unit's reports arrive and read back in the culture the user runs.
            var culture = CultureInfo.CurrentCulture;
            var threads = CultureInfo.DefaultThreadCurrentCulture;
            // Also sets the default for new threads, so pool threads that write or read the log
            // use the comma decimal separator of de-DE.
            CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            string folder = Path.Combine(Path.GetTempPath(), "fenlavik-log-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var link = new EcuLink())
                {
                    var playback = link.Model.PlaybackStripModel;
                    var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                    // A fractional value, so a separator mix-up between writing and reading would
                    // show.
                    link.Hold(1, 88.5f);
                    Assert.True(SpinWait.SpinUntil(() => rpm.Value == 88.5f, 5000), "the held engine speed");

                    playback.Save(folder);
                    var reports = new CountdownEvent(5);
                    link.Model.ProtocolService.MessageFrameReceived += (s, frame) => { if (!reports.IsSet) reports.Signal(); };
                    Assert.True(reports.Wait(5000));
                    // Called once five frames have arrived; the 3000 held afterwards must not
                    // appear in the log.
                    playback.Save(null);
                    link.Hold(1, 3000f);
                    Assert.True(SpinWait.SpinUntil(() => rpm.Value == 3000f, 5000), "the unit's new engine speed");

                    // The folder must hold exactly one log file, and loading it shows the 88.5
                    // recorded earlier rather than the live 3000.
                    Assert.True(playback.Load(Directory.GetFiles(folder).Single()));
                    Assert.Equal(88.5f, rpm.Value);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentCulture = threads;
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
