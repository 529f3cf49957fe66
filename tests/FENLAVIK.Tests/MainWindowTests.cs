using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.UI.Model.Layout;
using Xunit;

namespace FENLAVIK.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void MainWindowBuildsItsMenusAndTheLayoutTabsAndCloses()
        {
            var form = MainWindow.Open();
            Assert.Equal(new[] { "File", "Edit", "ECU", "View", "Logging", "Help" }, Ui.Get(() => form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray()));

            Ui.Do(() => form.LoadLayout(new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"),
                new FileSource(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".melayout")))));
            Ui.Until(() => MainWindow.Tabs(form).Contains("Tables"), "the layout's tabs");
            Assert.Contains("Main", Ui.Get(() => MainWindow.Tabs(form)));

            MainWindow.Close(form);
            Assert.True(Ui.Get(() => form.IsDisposed));
        }
    }
}
