using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI;
using FENLAVIK.UI.Model.Layout;
using Xunit;

namespace FENLAVIK.Tests
{
    public class MainWindowTests
    {
        private static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        [Fact]
        public void MainWindowBuildsItsMenusAndTheLayoutTabsAndCloses()
        {
            string[] menus = null;
            string[] tabs = null;
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var form = new MainForm(new ProcessCommunicationChannel(), null);
                    menus = form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text).ToArray();
                    var timer = new System.Windows.Forms.Timer { Interval = 500 };
                    int ticks = 0;
                    timer.Tick += (s, e) =>
                    {
                        ticks++;
                        // Dialogs the start opens (port scan, layout choice) are dismissed as a user would.
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            dialog.Close();
                        if (ticks == 2)
                            form.LoadLayout(new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"),
                                new FileSource(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".melayout"))));
                        if (ticks == 6)
                        {
                            tabs = All(form).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Select(i => i.Text).ToArray();
                            timer.Stop();
                            form.Close();
                        }
                    };
                    timer.Start();
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromSeconds(60)));
            Assert.Null(failure);

            Assert.Equal(new[] { "File", "Edit", "ECU", "View", "Logging", "Help" }, menus);
            Assert.Contains("Main", tabs);
            Assert.Contains("Tables", tabs);
        }
    }
}
