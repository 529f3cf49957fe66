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
                var form = new DateAndTimeForm(link.Model);
                form.Controls.OfType<DateTimePicker>().Single().Value = new DateTime(2031, 7, 14, 9, 45, 30);
                UserInput.Click(form, "Set");

                Assert.True(SpinWait.SpinUntil(() => form.Controls.OfType<Label>().Any(l => l.Text.StartsWith("2031-07-14 09:45:")), 10000));
            }
        }
    }
}
