/*
 * Checks the driver widget against a unit simulated by EcuLink, using DEF files rewritten from the
 * sample into temporary paths. Each test builds the widget for driver 8208, waits until its
 * PropertyGrid holds the driver's parameters, and sets values through the grid's property
 * descriptors, as an edit in the grid would. Values are read back from link.EcuModel, the unit's
 * side, to confirm that an edit reached it, and from link.Model where the program's copy matters.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;

namespace FENLAVIK.Tests
{
    public class DriverTests
    {
        [Fact]
        public void LockedDriverIsUnlockedThenAParameterEditReachesTheUnitAndOneOutOfRangeIsRefused()
        {
            string def = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".medef");
            // Adding Locked after the driver's name makes the grid open disabled.
            File.WriteAllText(def, File.ReadAllText(EcuLink.SampleDef).Replace("<name>Idle control</name>", "<name>Idle control</name><Locked>true</Locked>"));
            using (var link = new EcuLink(def))
            {
                var unitParam = link.EcuModel.GetDriverModel(8208).ConfigParams[0];
                var control = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new DriverWidget { Driver = new Driver { Id = 8208 } }, new Settings()));
                var grid = Ui.Get(() => Ui.Find<PropertyGrid>(control));
                Ui.Until(() => grid.SelectedObject != null, "the driver's parameters");
                Assert.False(Ui.Get(() => grid.Enabled));

                // Post, not Do, because the click opens a confirmation that Answer then takes.
                Ui.Post(() => Ui.Find<Button>(control, b => b.Text == "LOCK").PerformClick());
                Ui.Answer("Yes");
                Ui.Until(() => grid.Enabled, "the unlocked parameters");

                PropertyDescriptor target = Ui.Get(() => TypeDescriptor.GetProperties(grid.SelectedObject).Cast<PropertyDescriptor>().First(p => p.DisplayName.StartsWith("Target idle speed")));
                // Do runs the edit and returns; with 1200 no dialog follows.
                Ui.Do(() => target.SetValue(grid.SelectedObject, "1200"));
                Assert.True(SpinWait.SpinUntil(() => unitParam.Value == 1200f, 10000), "the unit to take 1200 rpm");

                // 3000 is refused with an error dialog, so the edit is posted and the dialog is
                // answered with OK; the program and the unit must both keep 1200.
                Ui.Post(() => target.SetValue(grid.SelectedObject, "3000"));
                Assert.Contains("Error", Ui.Answer("OK"));
                Assert.Equal(1200f, link.Model.DeviceDataModel.GetDriverModel(8208).ConfigParams[0].Value);
                Assert.Equal(1200f, unitParam.Value);
            }
            File.Delete(def);
        }

        [Fact]
        public void ValueAnotherParameterHoldsResetsThatOneToTheDefaultOnTheUnitTooWhenTheUserAgrees()
        {
            string def = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".medef");
            // Turns on duplicate checking for the idle driver with a default of 1000, puts
            // TargetRpm in the Rpm validation group, and raises numberOfConfigs from 2 to 3 for
            // the parameter inserted below.
            string sample = File.ReadAllText(EcuLink.SampleDef)
                .Replace("<name>Idle control</name>", "<name>Idle control</name><ConfigValidation><CheckDuplicates>true</CheckDuplicates><Exceptions /><DefaultValues><DefaultValue Value=\"1000\" /></DefaultValues></ConfigValidation>")
                .Replace("<numberOfConfigs>2</numberOfConfigs>", "<numberOfConfigs>3</numberOfConfigs>")
                .Replace("<name>TargetRpm</name>", "<name>TargetRpm</name><ValidationGroup>Rpm</ValidationGroup>");
            // Position just after the first opening configParams tag: ColdRpm goes in front, so it
            // becomes parameter 0 and TargetRpm moves to 1.
            int first = sample.IndexOf("<configParams>") + "<configParams>".Length;
            File.WriteAllText(def, sample.Insert(first, "<DriverModelParam><name>ColdRpm</name><DisplayName>Cold idle speed (rpm)</DisplayName><ValidationGroup>Rpm</ValidationGroup>" +
                "<type>InputBox</type><readOnly>false</readOnly><value>1100</value><Min>500</Min><Max>2000</Max><CheckRange>true</CheckRange></DriverModelParam>"));
            using (var link = new EcuLink(def))
            {
                var unitParams = link.EcuModel.GetDriverModel(8208).ConfigParams;
                var control = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new DriverWidget { Driver = new Driver { Id = 8208 } }, new Settings()));
                var grid = Ui.Get(() => Ui.Find<PropertyGrid>(control));
                Ui.Until(() => grid.SelectedObject != null, "the driver's parameters");

                PropertyDescriptor target = Ui.Get(() => TypeDescriptor.GetProperties(grid.SelectedObject).Cast<PropertyDescriptor>().First(p => p.DisplayName.StartsWith("Target idle speed")));
                // 1100 equals ColdRpm's value in the same group, so the edit raises a question,
                // which Answer takes with Yes.
                Ui.Post(() => target.SetValue(grid.SelectedObject, "1100"));
                Ui.Answer("Yes"); // the cold idle speed holds 1100 and is reset to the default

                Assert.True(SpinWait.SpinUntil(() => unitParams[1].Value == 1100f, 10000), "the unit to take 1100 rpm");
                // ColdRpm, which held the duplicate, is back at the DEF's default of 1000 on the
                // unit.
                Assert.Equal(1000f, unitParams[0].Value);
            }
            File.Delete(def);
        }
    }
}
