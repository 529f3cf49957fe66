/*
 * Opens the main window as the program starts it and gives it a layout read from a resource, saved
 * to a temp file. It then checks the menus, the tabs the layout adds, the first tab shown and
 * keyboard tab switching, and closes the window. Every read or action on controls goes through Ui,
 * so it runs on the tests' UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Views.Main;
using Xunit;

namespace FENLAVIK.Tests
{
    public class MainWindowTests
    {
        /// <summary>The tab the main window shows: the one tab control in its tree.</summary>
        private static string Shown(Form form) => Ui.All(form).OfType<ApplicationTab>().SingleOrDefault()?.TabToolStripItem.Text;

        [Fact]
        public void MainWindowBuildsItsMenusShowsTheFirstLayoutTabSwitchesTabsByKeyAndCloses()
        {
            var form = MainWindow.Open();
            Assert.Equal(new[] { "File", "Edit", "ECU", "View", "Logging", "Help" }, Ui.Get(() => form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray()));

            // A GUID file name keeps each run's save target apart from every other.
            MainWindow.Model(form).WidgetLayout = new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"),
                new FileSource(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".melayout")));
            Ui.Until(() => MainWindow.Tabs(form).Contains("Tables"), "the layout's tabs");
            Ui.Until(() => Shown(form) == "Main", "the first tab shown");

            MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each pair is a key press and the tab it must show afterwards; order matters, since
            // Ctrl+PageUp and Ctrl+PageDown move from the tab the step before left shown.
            foreach (var (keys, tab) in new[] { (Keys.Alt | Keys.D2, "Tables"), (Keys.Control | Keys.PageUp, "Main"), (Keys.Control | Keys.PageDown, "Tables") })
            {
                // OnKeyDown is protected on Control, so it is invoked by reflection on the form,
                // where a key press would arrive.
                Ui.Do(() => onKeyDown.Invoke(form, new object[] { new KeyEventArgs(keys) }));
                Ui.Until(() => Shown(form) == tab, keys + " showing " + tab);
            }

            MainWindow.Close(form);
        }
    }
}
