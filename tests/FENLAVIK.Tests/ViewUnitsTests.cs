/*
 * Checks that the pressure unit chosen in the View menu reaches a live readout. With the saved
 * setting at kPa, the readout of link 6 ends in kPa. Clicking PSI switches the suffix, and the
 * next number shown must equal the link's value converted to PSI. Afterwards the user setting is
 * restored and saved, so the choice does not outlive the test.
 */
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Model.Widgets.MultiDro;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;
using LayoutSettings = FENLAVIK.Xml.Model.Layout.V2.General.Settings;
using UserSettings = FENLAVIK.Properties.Settings;

namespace FENLAVIK.Tests
{
    public class ViewUnitsTests
    {
        [Fact]
        public void PressureUnitChosenInTheViewMenuChangesWhatTheReadoutShows()
        {
            MeasurementUnitType before = UserSettings.Default.PressureReadings;
            try
            {
                using (var link = new EcuLink())
                {
                    UserSettings.Default.PressureReadings = MeasurementUnitType.kPa;
                    var widget = new DigitalReadoutWidget { DataLinks = { new DataLink { Id = 6, DecimalPlaces = 2 } } };
                    var readout = new DigitalReadoutModel(link.Model, widget, new LayoutSettings(), 0) { Widget = widget };
                    var map = link.Model.DeviceDataModel.GetDataLink(6);
                    Assert.True(SpinWait.SpinUntil(() => readout.Value.EndsWith(" kPa"), 5000), readout.Value);

                    // The menu is built and clicked on the UI thread; the new Form serves only as
                    // the menu's parent.
                    Ui.Do(() => new ViewMenu(link.Model, new Form()).MenuItem.MenuItems.Cast<MenuItem>().Single(item => item.Text == "Pressure Units")
                        .MenuItems.Cast<MenuItem>().Single(item => item.Text == "PSI").PerformClick());

                    Assert.True(SpinWait.SpinUntil(() => readout.Value.EndsWith(" PSI"), 5000), readout.Value);
                    // Read when the value changes next, the readout is the link's kPa value in PSI.
                    var shown = new ManualResetEventSlim();
                    float kpa = 0, psi = 0;
                    // Only the first change is recorded, and the link's value is read inside the
                    // handler so both numbers belong to the same update.
                    readout.ValueChanged += (s, text) => { if (!shown.IsSet) { kpa = map.Value; psi = float.Parse(text.Split(' ')[0]); shown.Set(); } };
                    Assert.True(shown.Wait(5000));
                    // For example, 100 kPa gives 14.5038 PSI, shown as 14.50, which is within the
                    // 0.01 tolerance.
                    Assert.Equal(kpa * 0.145038, psi, 0.01); // the readout rounds to its 2 places
                }
            }
            finally
            {
                UserSettings.Default.PressureReadings = before;
                UserSettings.Default.Save();
            }
        }
    }
}
