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
            string name = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, name + Defaults.MELAYOUTS_EXTENSION);
            string before = UserSettings.Default.Layout;
            try
            {
                using (var link = new EcuLink())
                using (var manager = new LayoutManager(link.Model))
                {
                    manager.Show(); // the list selects only once it is shown
                    UserInput.Answer(dialog =>
                    {
                        UserInput.All(dialog).OfType<TextBox>().Single().Text = name;
                        UserInput.All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    });
                    UserInput.Click(manager, "New layout...");
                    Assert.True(File.Exists(file));

                    UserInput.All(manager).OfType<ListView>().Single().Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
                    UserInput.Click(manager, "Use layout");
                    Assert.Equal(name, UserSettings.Default.Layout);
                    Assert.Equal(file, link.Model.WidgetLayout.Path);

                    link.Model.WidgetLayout.Layout.Tabs.First().Name = "Renamed";
                    UserInput.Click(manager, "Save current layout");
                    Assert.Equal("Renamed", link.Model.LayoutManagerModel.GetCurrentLayout().Layout.Tabs.First().Name);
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
