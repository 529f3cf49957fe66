using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Forms.Help;
using FENLAVIK.Xml.Model.Help;
using Xunit;

namespace FENLAVIK.Tests
{
    public class ReleaseNotesTests
    {
        [Fact]
        public void ReleaseNotesWindowShowsTheEmbeddedSoftwareAndFirmwareNotes()
        {
            using (var form = new ReleaseNotesForm())
            {
                var rows = form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>()
                    .Select(tab => tab.Controls.OfType<DataGridView>().Single().Rows[0].Cells).ToArray();

                Assert.Equal(new[] { "1.0.0", "1.0" }, rows.Select(cells => (string)cells[0].Value));
                Assert.All(rows, cells => Assert.Equal("2024-01-01", cells[1].Value));
                Assert.All(rows, cells => Assert.Equal("First release.", ((ReleaseNote[])cells[2].Value).Single().Text));
            }
        }
    }
}
