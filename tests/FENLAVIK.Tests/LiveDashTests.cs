using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Main.LiveDash;
using FENLAVIK.UI.Model.Main.LiveDash;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    public class LiveDashTests
    {
        [Fact]
        public void CardsEditedInTheEditorAreSavedForTheUnitsDefAndReadBack()
        {
            string file = Defaults.LIVE_DASH_CARDS_FILE_PATH;
            string before = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                using (var link = new EcuLink())
                {
                    using (var editor = new LiveDashEditorForm(new LiveDashPanelModel(link.Model)))
                    {
                        var links = UserInput.All(editor).OfType<ComboBox>().Single();
                        links.SelectedItem = links.Items.Cast<DataLinkModel>().Single(l => l.Id == 20);
                        UserInput.Click(editor, "Add card");
                        var cards = UserInput.All(editor).OfType<ListBox>().Single();
                        cards.SelectedIndex = cards.Items.Count - 1;
                        UserInput.Click(editor, "Large card");
                        UserInput.Click(editor, "Move up");
                    }

                    var saved = new LiveDashPanelModel(link.Model).Channels;
                    Assert.Equal(saved.Count - 2, saved.ToList().FindIndex(c => c.BackingDataLinkId == 20));
                    Assert.True(saved[saved.Count - 2].Prominent);
                }
            }
            finally
            {
                if (before == null) File.Delete(file); else File.WriteAllText(file, before);
            }
        }
    }
}
