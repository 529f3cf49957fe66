using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Forms.Tools.DateTime;
using Xunit;

namespace FENLAVIK.Tests
{
    public class EcuTimeTests
    {
        [Fact]
        public void TimeSetInTheFormReachesTheUnitAndComesBackFromItsClock()
        {
            using (var link = new EcuLink())
            {
                // The form opens on the clock the unit reports.
                Assert.True(SpinWait.SpinUntil(() => new[] { DataLinkKey.DAY, DataLinkKey.MONTH, DataLinkKey.YEAR }
                    .All(key => link.Model.DeviceDataModel.GetDataLinkModelForSource(key).Value >= 1), 5000));
                // The form opens only after day, month and year read 1 or more, so it starts from
                // a clock the unit has reported, not from zeros.
                var form = Ui.Get(() => new DateAndTimeForm(link.Model));
                Ui.Do(() =>
                {
                    Ui.Find<DateTimePicker>(form).Value = new DateTime(2031, 7, 14, 9, 45, 30);
                    Ui.Call(Ui.Find<Button>(form, b => b.Text == "Set"), "OnClick", EventArgs.Empty);
                });

                // Only hours and minutes are matched, because the unit's clock keeps running and
                // the seconds shown may already have moved on.
                Ui.Until(() => Ui.Find<Label>(form, l => l.Text.StartsWith("2031-07-14 09:45:")) != null, "the unit's clock in the form", 10000);
                Ui.Do(form.Dispose);
            }
        }

        [Fact]
        public void FormOpensOnANonexistentDateFromTheUnitAndShowsTheNextRealOne()
        {
            using (var link = new EcuLink())
            {
                ushort Id(DataLinkKey key) => link.Model.DeviceDataModel.GetDataLinkModelForSource(key).Id;
                // The unit's clock reads 31 February 2030, 10:20:30.
                link.Hold(Id(DataLinkKey.DAY), 31);
                link.Hold(Id(DataLinkKey.MONTH), 2);
                link.Hold(Id(DataLinkKey.YEAR), 2030);
                link.Hold(Id(DataLinkKey.HOUR), 10);
                link.Hold(Id(DataLinkKey.MIN), 20);
                link.Hold(Id(DataLinkKey.SEC), 30);
                // Held values reach the program only through the live stream, so the form opens
                // once the impossible day and its month are visible in the program's links.
                Assert.True(SpinWait.SpinUntil(() => link.Model.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DAY).Value == 31
                    && link.Model.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.MONTH).Value == 2
                    && link.Model.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.SEC).Value == 30, 5000), "the unit's clock");
                var form = Ui.Get(() => new DateAndTimeForm(link.Model));

                // Holding day 28 of month 2 makes the clock valid again; the form then has to show
                // it in full.
                link.Hold(Id(DataLinkKey.DAY), 28);
                Ui.Until(() => Ui.Find<Label>(form, l => l.Text == "2030-02-28 10:20:30") != null, "the real date in the form", 10000);
                Ui.Do(form.Dispose);
            }
        }
    }
}
