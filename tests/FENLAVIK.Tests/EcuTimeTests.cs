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
                var form = Ui.Get(() => new DateAndTimeForm(link.Model));
                Ui.Do(() =>
                {
                    Ui.Find<DateTimePicker>(form).Value = new DateTime(2031, 7, 14, 9, 45, 30);
                    Ui.Call(Ui.Find<Button>(form, b => b.Text == "Set"), "OnClick", EventArgs.Empty);
                });

                Ui.Until(() => Ui.Find<Label>(form, l => l.Text.StartsWith("2031-07-14 09:45:")) != null, "the unit's clock in the form", 10000);
                Ui.Do(form.Dispose);
            }
        }
    }
}
