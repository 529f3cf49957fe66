/*
 * Drives the live dash editor as a user would, against a link to the unit. A fresh panel model is
 * then built on the same link model to check that the edits were stored and read back. The cards
 * file at LIVE_DASH_CARDS_FILE_PATH is shared with the machine, so the finally block restores its
 * earlier text, or deletes the file if there was none.
 */
using System;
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
                // The link is disposed only after the second panel model has read the cards back.
                using (var link = new EcuLink())
                {
                    Ui.Do(() =>
                    {
                        using (var editor = new LiveDashEditorForm(new LiveDashPanelModel(link.Model)))
                        {
                            void Click(string text) => Ui.Call(Ui.Find<Button>(editor, b => b.Text == text), "OnClick", EventArgs.Empty);
                            var links = Ui.Find<ComboBox>(editor);
                            links.SelectedItem = links.Items.Cast<DataLinkModel>().Single(l => l.Id == 20);
                            Click("Add card");
                            var cards = Ui.Find<ListBox>(editor);
                            // The test takes a new card to be appended last, so the last index
                            // selects it before it is made large and moved.
                            cards.SelectedIndex = cards.Items.Count - 1;
                            Click("Large card");
                            Click("Move up");
                        }
                    });

                    var saved = new LiveDashPanelModel(link.Model).Channels;
                    // After Move up, the card added last sits one place above the end; with five
                    // cards it is expected at index 3.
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
