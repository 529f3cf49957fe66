/*
 * Builds widgets through WidgetControlFactory against a live link and checks them as shown
 * controls. A digital readout and a histogram on link 1 must both pick up new values. A driver
 * widget whose driver id the unit lacks must take focus and lose it without an error. A two-link
 * readout switched to horizontal and back to vertical must keep both readouts visible, one per
 * column or row. Each test places its controls in shown windows through Ui and reads them on the
 * UI thread.
 */
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.MultiDro;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using Xunit;

namespace FENLAVIK.Tests
{
    public class WidgetTests
    {
        [Fact]
        public void DigitalReadoutAndHistogramFollowTheLiveLink()
        {
            using (var link = new EcuLink())
            {
                var factory = new WidgetControlFactory(link.Model);
                var dro = Ui.Show(() => Ui.Find<DigitalReadoutControl>(factory.CreateWidget(new DigitalReadoutWidget { DataLinks = { new DataLink { Id = 1 } } }, new Settings())).Parent);
                var histogram = Ui.Show(() => factory.CreateWidget(new HistogramWidget { DataLinks = { new DataLink { Id = 1 } } }, new Settings()));
                var plot = Ui.Get(() => Ui.Find<PlotView>(histogram));
                // Points stamped at or before this moment are ignored below, so only values
                // plotted after the widgets were shown count.
                long shown = System.DateTime.Now.Ticks;

                // Reads the control's private value field, which the wait below treats as the text
                // the readout shows.
                string Shown() => (string)typeof(DigitalReadoutControl).GetField("value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Ui.Find<DigitalReadoutControl>(dro));
                string first = Ui.Get(Shown);
                Ui.Until(() => Shown() != first && float.TryParse(Shown(), out float rpm) && rpm >= 0 && rpm <= 9000, "the readout to show new RPM values");
                // At least three distinct values must appear among those newer points, so a single
                // repeated sample cannot pass.
                Ui.Until(() => plot.Model.Series.OfType<LineSeries>().Any(s => s.ItemsSource is DataLinkModelValue[] points && points.Where(p => p.Ticks > shown).Select(p => p.Value).Distinct().Count() >= 3), "the histogram to plot the RPM values");

                // Each channel's value runs up the plot's height: a larger value is drawn higher on screen.
                var series = Ui.Get(() => { plot.Refresh(); return plot.Model.Series.OfType<LineSeries>().First(); });
                // Refresh lays the plot out so Transform maps to screen coordinates. Screen Y
                // grows downward, so 6000 must get the smaller Y.
                Assert.True(Ui.Get(() => series.Transform(new DataPoint(0, 6000)).Y < series.Transform(new DataPoint(0, 1000)).Y), "a larger value is drawn lower");
            }
        }

        [Fact]
        public void FocusEntersAndLeavesADriverWidgetWhoseDriverTheUnitLacks()
        {
            using (var link = new EcuLink())
            {
                // A layout names a driver this unit's DEF lacks, so the widget has no data model.
                Assert.Null(link.Model.DeviceDataModel.GetDriverModel(9999));
                var control = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new DriverWidget { Driver = new Driver { Id = 9999 } }, new Settings()));
                Ui.Do(() =>
                {
                    // Calls the protected focus handlers directly; any exception on the UI thread
                    // comes back through Ui.Do and fails the test.
                    Ui.Call(control, "OnEnter", System.EventArgs.Empty);
                    Ui.Call(control, "OnLeave", System.EventArgs.Empty);
                });
            }
        }

        /// <summary>A readout's right-click Layout item, as a user picks it.</summary>
        private static void Layout(Control multiDro, string alignment) => Ui.Do(() =>
            ((ToolStripMenuItem)Ui.Find<DigitalReadoutControl>(multiDro).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Layout"))
                .DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == alignment).PerformClick());

        [Fact]
        public void TwoLinkReadoutSwitchedToHorizontalAndBackKeepsOneColumnOrRowPerReadout()
        {
            using (var link = new EcuLink())
            {
                var multiDro = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new DigitalReadoutWidget { DataLinks = { new DataLink { Id = 1 }, new DataLink { Id = 7 } } }, new Settings()));
                var table = Ui.Get(() => Ui.Find<TableLayoutPanel>(multiDro));
                Layout(multiDro, Strings.Horizontal);
                // Horizontal means one column per readout, so two links give two column styles.
                Assert.Equal(2, Ui.Get(() => table.ColumnStyles.Count));
                Assert.Equal(2, Ui.Get(() => table.Controls.OfType<DigitalReadoutControl>().Count(d => d.Visible)));
                Layout(multiDro, Strings.Vertical);

                // The panel is looked up again, so the counts read whatever panel the widget holds
                // after the switch back.
                table = Ui.Get(() => Ui.Find<TableLayoutPanel>(multiDro));
                Assert.Equal(2, Ui.Get(() => table.RowStyles.Count));
                Assert.Equal(2, Ui.Get(() => table.Controls.OfType<DigitalReadoutControl>().Count(d => d.Visible)));
            }
        }
    }
}
