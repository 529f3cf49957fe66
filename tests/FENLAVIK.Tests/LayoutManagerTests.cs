/*
 * Creates, selects and saves a layout through the layout manager window on a connected model. It
 * then deletes the layout file and restores and saves the previous Layout setting, so the run
 * leaves the user's settings as it found them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI.Forms.View;
using FENLAVIK.Util.Config;
using Xunit;
using UserSettings = FENLAVIK.Properties.Settings;

namespace FENLAVIK.Tests
{
    public class LayoutManagerTests
    {
        [Fact]
        public void NewLayoutIsMadeUsedAndSavedFromTheLayoutManager()
        {
            // A random suffix keeps the layout's name and file from clashing with an existing
            // layout.
            string name = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, name + Defaults.MELAYOUTS_EXTENSION);
            string before = UserSettings.Default.Layout;
            try
            {
                using (var link = new EcuLink())
                {
                    var manager = Ui.Get(() => new LayoutManager(link.Model));
                    Ui.Do(manager.Show);
                    void Click(string text) => Ui.Find<Button>(manager, b => b.Text == text).PerformClick();
                    Ui.Post(() => Click("New layout..."));
                    // The new-layout dialog is answered by typing the name into its text box and
                    // pressing OK.
                    Ui.Answer("OK", dialog => Ui.Find<TextBox>(dialog).Text = name);
                    Ui.Until(() => File.Exists(file), "the new layout's file");

                    Ui.Do(() =>
                    {
                        Ui.Find<ListView>(manager).Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
                        Click("Use layout");
                    });
                    Assert.Equal(name, UserSettings.Default.Layout);
                    Assert.Equal(file, link.Model.WidgetLayout.Path);

                    // The first tab is renamed in memory only, so the saved layout shows the new
                    // name only if Save current layout wrote it.
                    link.Model.WidgetLayout.Layout.Tabs.First().Name = "Renamed";
                    Ui.Do(() => Click("Save current layout"));
                    Assert.Equal("Renamed", link.Model.LayoutManagerModel.GetCurrentLayout().Layout.Tabs.First().Name);
                    Ui.Do(manager.Dispose);
                }
            }
            finally
            {
                File.Delete(file);
                UserSettings.Default.Layout = before;
                UserSettings.Default.Save();
            }
        }
    }
}
