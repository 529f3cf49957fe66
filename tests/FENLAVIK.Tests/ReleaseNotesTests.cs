/*
 * Opens the release notes form, reads the first grid row of every tab and checks the embedded
 * notes. There must be two tabs, one per version, with the same date and a single note text in
 * each. The form is created, read and disposed on the UI thread inside one Ui.Get.
 */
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
            var rows = Ui.Get(() =>
            {
                using (var form = new ReleaseNotesForm())
                    return Ui.Find<TabControl>(form).TabPages.Cast<TabPage>()
                        .Select(tab => Ui.Find<DataGridView>(tab).Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value).ToArray()).ToArray();
            });

            // The tabs come in a fixed order: version 1.0.0 first, then 1.0.
            Assert.Equal(new[] { "1.0.0", "1.0" }, rows.Select(cells => (string)cells[0]));
            Assert.All(rows, cells => Assert.Equal("2024-01-01", cells[1]));
            // The third cell holds the ReleaseNote array itself, not text, so it is cast to read
            // the single note.
            Assert.All(rows, cells => Assert.Equal("First release.", ((ReleaseNote[])cells[2]).Single().Text));
        }
    }
}
