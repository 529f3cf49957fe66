/*
 * Runs the TPS calibration wizard against the unit. The raw throttle link is held at 50000 and
 * then at 10000, with Next clicked after each. After Finish, the unit's TPS table must span 10000
 * to 50000 on its input axis and 100 down to 0 on its output.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Wizards.Calibrations.Tps;
using Xunit;

namespace FENLAVIK.Tests
{
    public class WizardTests
    {
        [Fact]
        public void TpsWizardWritesTheClosedAndOpenThrottleReadingsIntoTheUnitsTpsTable()
        {
            using (var link = new EcuLink())
            {
                var raw = link.Model.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPS_RAW);
                var unitTable = link.EcuModel.GetTableModelForSource(TableKey.TPS_HRT);
                var menu = Ui.Get(() => new ECUMenu(link.Model, Ui.Window()).MenuItem);
                Ui.Post(() => menu.MenuItems.Cast<MenuItem>().First(m => m.Text == Strings.MainMenuTpsCalibrationWizard).PerformClick());
                TpsCalibrationWizard wizard = null;
                Ui.Until(() => (wizard = Application.OpenForms.OfType<TpsCalibrationWizard>().SingleOrDefault()) != null, "the TPS wizard");
                void Click(string button) => Ui.Do(() => Ui.Find<Button>(wizard, b => b.Text.Replace("&", "") == button).PerformClick());

                foreach (float throttle in new[] { 50000f, 10000f })
                {
                    link.Hold(raw.Id, throttle);
                    // Waits until the program sees the held value, so Next captures that reading
                    // and not an older one.
                    Ui.Until(() => raw.Value == throttle, "the reading " + throttle);
                    Click("Next >");
                }
                Click("Finish");

                Assert.True(SpinWait.SpinUntil(() => unitTable.Input0[0] == 10000f, 10000), "the unit's TPS table to take the readings");
                Assert.Equal(new[] { 10000f, 50000f, 100f, 0f }, new[] { unitTable.Input0[0], unitTable.Input0[15], unitTable.Output[0], unitTable.Output[15] });
                // A straight line from 100 at element 0 to 0 at element 15 falls by 100/15 per
                // step, so element 5 holds 100 − 500/15 = 200/3.
                Assert.Equal(200f / 3, unitTable.Output[5], 3);
            }
        }
    }
}
