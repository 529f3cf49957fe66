/*
 * Checks that LayoutHelper.LoadLayoutV2 reads layout XML from a stream into the version 2 model. A
 * version 2 document yields its tab and typed widgets with their values. An older document, which
 * uses attributes and Widget elements typed by attribute, comes back with Version "2.0". The XML
 * is written inline and wrapped by Xml, so no files are touched.
 */
using System.IO;
using System.Linq;
using System.Text;
using FENLAVIK.Xml.Layout;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using Xunit;

namespace FENLAVIK.Tests
{
    public class LayoutTests
    {
        /// <summary>
        /// Encodes the inline XML as UTF-8 bytes in a memory stream, the form LoadLayoutV2 reads.
        /// </summary>
        private static Stream Xml(string text) => new MemoryStream(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void V2LayoutLoadsTabsAndWidgets()
        {
            var layout = LayoutHelper.LoadLayoutV2(Xml(
                "<Layout Version=\"2.0\"><Settings><ValueWarnings/></Settings><Tabs><Tab><Name>Main</Name><Display>true</Display><Widgets>" +
                "<GaugeWidget><X>10</X><Y>20</Y><Width>200</Width><Height>150</Height><DataLink><Id>3</Id></DataLink><MinValue>0</MinValue><MaxValue>8000</MaxValue><Divisions>8</Divisions></GaugeWidget>" +
                "</Widgets></Tab></Tabs></Layout>"));

            var tab = Assert.Single(layout.Tabs);
            Assert.Equal("Main", tab.Name);
            // IsType both checks the widget's runtime class and casts to it, so the gauge's
            // DataLink, MaxValue and Width can be read.
            var gauge = Assert.IsType<GaugeWidget>(tab.Widgets.Single());
            Assert.Equal(3, gauge.DataLink.Id);
            Assert.Equal(8000, gauge.MaxValue);
            Assert.Equal(200, gauge.Width);
        }

        [Fact]
        public void OldLayoutIsConvertedToV2()
        {
            var layout = LayoutHelper.LoadLayoutV2(Xml(
                "<Layout><Tab name=\"Old\" display=\"true\"><Widget type=\"Gauge\"><LocX>5</LocX><LocY>6</LocY><SizeX>100</SizeX><SizeY>90</SizeY><MasterDataId>7</MasterDataId></Widget></Tab></Layout>"));

            Assert.Equal("2.0", layout.Version);
            Assert.Equal("Old", Assert.Single(layout.Tabs).Name);
        }
    }
}
