/*
 * Runs PC logging from the Logging menu. The configuration form is filled with two channels, a
 * temp folder and the tab delimiter. A log is then started and stopped around five reports from
 * the unit, and the one file written is checked. A second link opens the configuration form again
 * to see that the delimiter was kept. The preferences file and the temp folder are shared state,
 * so the finally block restores the first and deletes the second.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI;
using FENLAVIK.UI.Forms.Logging.Pc;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Views.Logging.Pc;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    public class PcLoggingChannelTests
    {
        [Fact]
        public void PcLogHoldsTheChannelsAndDelimiterChosenInTheConfigurationWhichIsKept()
        {
            string preferences = Defaults.PC_LOGGING_PREFERENCES_FILE_PATH;
            string before = File.Exists(preferences) ? File.ReadAllText(preferences) : null;
            string folder = Path.Combine(Path.GetTempPath(), "fenlavik-log-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var link = new EcuLink())
                {
                    // The items are listed once and reused, so the same Start item is clicked
                    // twice, to start the log and then to stop it.
                    var menu = Ui.Get(() => new LoggingMenu(link.Model, new Form()).MenuItem.MenuItems.Cast<MenuItem>().ToList());
                    Ui.Do(() =>
                    {
                        menu.Single(item => item.Text == Strings.MainMenuPcLoggingConfigure).PerformClick();
                        var config = Application.OpenForms.OfType<LoggingConfigForm>().Last();
                        var channels = Ui.Find<CheckedListBox>(config);
                        for (int i = 0; i < channels.Items.Count; i++)
                            channels.SetItemChecked(i, new[] { "RPM(1)", "MAP(6)" }.Contains(channels.Items[i].ToString()));
                        Ui.Find<TextBox>(config, box => box.Name == "folderPath").Text = folder;
                        Ui.Find<ComboBox>(config, box => box.Name == "delimitersCB").SelectedItem = Delimiters.Tab;
                        Ui.Find<Button>(config, b => b.Text == "OK").PerformClick();
                    });

                    var start = menu.Single(item => item.Text == Strings.MainMenuStartPcLogging);
                    Ui.Do(start.PerformClick);
                    // Some reports of the unit while the log runs.
                    var reports = new CountdownEvent(5);
                    link.Model.ProtocolService.MessageFrameReceived += (s, frame) => { if (!reports.IsSet) reports.Signal(); };
                    Assert.True(reports.Wait(5000));
                    Ui.Do(start.PerformClick);
                }

                // Single requires that the run wrote exactly one file in the new folder.
                var lines = File.ReadAllLines(Directory.GetFiles(folder).Single());
                Assert.Equal("Time\tMarker\tRPM\tMAP", lines[0]);
                Assert.True(lines.Length >= 3);
                // Column 2 is MAP, after Time and Marker; every data row's value must parse and
                // lie between 0 and 9000.
                Assert.All(lines.Skip(1), line => Assert.InRange(float.Parse(line.Split('\t')[2]), 0, 9000));

                // The saved configuration: a later start's form shows the chosen delimiter again.
                using (var later = new EcuLink())
                    Assert.Equal(Delimiters.Tab, Ui.Get(() =>
                    {
                        // The form opened by this click is found as the last open
                        // LoggingConfigForm and disposed once its delimiter is read.
                        new LoggingMenu(later.Model, new Form()).MenuItem.MenuItems.Cast<MenuItem>().Single(item => item.Text == Strings.MainMenuPcLoggingConfigure).PerformClick();
                        using (var config = Application.OpenForms.OfType<LoggingConfigForm>().Last())
                            return Ui.Find<ComboBox>(config, box => box.Name == "delimitersCB").SelectedItem;
                    }));
            }
            finally
            {
                if (before == null) File.Delete(preferences); else File.WriteAllText(preferences, before);
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
