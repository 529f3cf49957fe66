using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
            using (var form = new DateAndTimeForm(link.Model))
            {
                form.Controls.OfType<DateTimePicker>().Single().Value = new DateTime(2031, 7, 14, 9, 45, 30);
                // The Set button's click as a user's (the form is not shown, so no message loop is needed).
                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form.Controls.OfType<Button>().Single(b => b.Text == "Set"), new object[] { EventArgs.Empty });

                Assert.True(SpinWait.SpinUntil(() => form.Controls.OfType<Label>().Any(l => l.Text.StartsWith("2031-07-14 09:45:")), 10000));
            }
        }
    }
}
