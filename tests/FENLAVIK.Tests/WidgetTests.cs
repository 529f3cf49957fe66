using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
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
                long shown = System.DateTime.Now.Ticks;

                string Shown() => (string)typeof(DigitalReadoutControl).GetField("value", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Ui.Find<DigitalReadoutControl>(dro));
                string first = Ui.Get(Shown);
                Ui.Until(() => Shown() != first && float.TryParse(Shown(), out float rpm) && rpm >= 0 && rpm <= 9000, "the readout to show new RPM values");
                Ui.Until(() => plot.Model.Series.OfType<LineSeries>().Any(s => s.ItemsSource is DataLinkModelValue[] points && points.Where(p => p.Ticks > shown).Select(p => p.Value).Distinct().Count() >= 3), "the histogram to plot the RPM values");

                // Each channel's value runs up the plot's height: a larger value is drawn higher on screen.
                var series = Ui.Get(() => { plot.Refresh(); return plot.Model.Series.OfType<LineSeries>().First(); });
                Assert.True(Ui.Get(() => series.Transform(new DataPoint(0, 6000)).Y < series.Transform(new DataPoint(0, 1000)).Y), "a larger value is drawn lower");
            }
        }
    }
}
