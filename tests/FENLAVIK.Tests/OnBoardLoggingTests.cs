/*
 * Exercises on-board logging against a link to the unit, in two ways. The first goes through the
 * Logging menu's window, which must select the unit's frequency once it arrives. The second goes
 * straight through DataLoggingModel: it configures channels, records, stops, lists, and downloads
 * a log as CSV. Model calls send requests whose answers update the model later. Each step
 * therefore spin-waits on the state it should produce before the next request is sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI;
using FENLAVIK.UI.Forms.Logging.OnBoard;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Model.Logging.OnBoard;
using Xunit;

namespace FENLAVIK.Tests
{
    public class OnBoardLoggingTests
    {
        [Fact]
        public void OnBoardLoggingWindowShowsTheUnitsFrequencyOnceItsFrequenciesArrive()
        {
            using (var link = new EcuLink())
            {
                // The menu is built on the UI thread with a window as owner; only its MenuItem is
                // kept, to find the on-board entry by its text.
                var menu = Ui.Get(() => new LoggingMenu(link.Model, Ui.Window()).MenuItem);
                Ui.Do(() => menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == Strings.MainMenuOnboardLogging).PerformClick());
                var form = Ui.Get(() => Application.OpenForms.OfType<OnBoardDataLoggingForm>().Single());
                var frequencies = Ui.Get(() => Ui.Find<ComboBox>(form, box => box.Name == "frequencies"));
                // The list fills only after the unit answers, so the wait allows 10 seconds before
                // the selected frequency, expected to be 10, is read.
                Ui.Until(() => frequencies.SelectedItem != null, "the unit's frequency selected in its list", 10000);
                Assert.Equal(10, Convert.ToInt32(Ui.Get(() => frequencies.SelectedItem)));
                Ui.Do(form.Close);
            }
        }

        [Fact]
        public void ConfiguredLogIsRecordedListedAndDownloadedAsCsv()
        {
            using (var link = new EcuLink())
            {
                var logging = link.Model.DataLoggingModel;
                var device = link.Model.DeviceDataModel;
                var channels = new List<ushort> { 1, 6, 8 };
                string path = Path.Combine(Path.GetTempPath(), $"OnBoardLog_{Guid.NewGuid():N}.csv");
                try
                {
                    logging.SendGetConfigurationRequest();
                    // The configuration is sent only after the unit has reported support, a
                    // non-zero frequency and an idle state, so no earlier exchange is still
                    // pending.
                    Assert.True(SpinWait.SpinUntil(() => logging.Information.IsSupported && logging.Configuration.Frequency != 0 && logging.IsIdle, 10000));
                    // Sets frequency 25 with three channels; the listed log's NumChannels and the
                    // CSV header are checked against these same channels later.
                    logging.SendConfiguration(25, false, channels);
                    Assert.True(SpinWait.SpinUntil(() => logging.Configuration.Frequency == 25, 10000));

                    logging.SendStartRequest();
                    Assert.True(SpinWait.SpinUntil(() => logging.Status == DataLoggingModel.STATUS_LOGGING, 10000));
                    // Asks for the summary up to 50 times, each wait at most 200 ms, so recording
                    // runs until 20 entries are counted or about 10 seconds pass.
                    for (int i = 0; i < 50 && logging.CurrentLogEntries < 20; i++)
                    {
                        logging.SendGetLogsSummaryRequest();
                        SpinWait.SpinUntil(() => logging.CurrentLogEntries >= 20, 200);
                    }
                    logging.SendStopRequest();
                    // The program reads the logs again once the unit is idle.
                    Assert.True(SpinWait.SpinUntil(() => logging.IsIdle && logging.Logs.Count == 1 && logging.Logs[0].NumEntries >= 20, 10000));
                    // A summary asked while recording may arrive after the stop; one asked now is final.
                    var listed = logging.Logs;
                    logging.SendGetLogsSummaryRequest();
                    // A new Logs list object shows that the summary asked after the stop has been
                    // applied.
                    Assert.True(SpinWait.SpinUntil(() => !ReferenceEquals(logging.Logs, listed), 10000));
                    var log = logging.Logs[0];
                    Assert.Equal(3, log.NumChannels);
                    Assert.True(log.DurationSec > 0);

                    // Each tuple pairs a log id with the path its CSV is written to.
                    logging.DownloadLogs(new List<Tuple<ushort, string>> { Tuple.Create((ushort)log.Id, path) });
                    Assert.True(SpinWait.SpinUntil(() => !logging.IsDownloading && File.Exists(path), 30000));
                    Assert.Empty(logging.Errors);
                    string[] lines = File.ReadAllLines(path);
                    // The CSV uses the current culture's list separator, so the expected header is
                    // joined with it rather than with a fixed comma.
                    string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                    Assert.Equal(string.Join(separator, new[] { "Time" }.Concat(channels.Select(id => device.GetDataLink(id).Name))), lines[0]);
                    // One header line plus one line per logged entry.
                    Assert.Equal((int)log.NumEntries, lines.Length - 1);
                }
                finally
                {
                    // File.Delete does nothing when the download never created the file.
                    File.Delete(path);
                }
            }
        }
    }
}
