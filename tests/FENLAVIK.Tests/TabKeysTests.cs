using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI;
using FENLAVIK.UI.Controllers;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    public class TabKeysTests
    {
        private static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>The tab the main window shows: the one tab control in its tree.</summary>
        private static string Shown(Form form) => All(form).OfType<ApplicationTab>().SingleOrDefault()?.TabToolStripItem.Text;

        [Fact]
        public void FirstTabIsShownAfterALayoutLoadsAndTheTabKeysSwitchTabs()
        {
            // The program keeps its UI dispatchers in statics, bound to the first UI thread of the
            // process; a domain of its own gives this main window its own, whichever window
            // another test opened before.
            AppDomain domain = AppDomain.CreateDomain(nameof(TabKeysTests), null, AppDomain.CurrentDomain.SetupInformation);
            domain.DoCallBack(ShowTabsAndPressTheTabKeys);
            Assert.Null(domain.GetData("failure"));
            Assert.Equal(new[] { "Main", "Tables", "Main", "Tables" }, (string[])domain.GetData("shown"));
        }

        private static void ShowTabsAndPressTheTabKeys()
        {
            // As Program.Main: the start reads the layouts folder.
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH);
            var shown = new List<string>();
            var thread = new Thread(() =>
            {
                try
                {
                    var form = new MainForm(new ProcessCommunicationChannel(), null);
                    var controller = (ApplicationController)typeof(MainForm).GetProperty("ApplicationController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    MethodInfo onKeyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                    Action<Keys> press = keys => onKeyDown.Invoke(form, new object[] { new KeyEventArgs(keys) });
                    bool layoutSet = false;
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        // Dialogs the start opens (port scan, layout choice) are dismissed as a user would.
                        var dialogs = Application.OpenForms.Cast<Form>().Where(f => f != form).ToList();
                        dialogs.ForEach(d => d.Close());
                        if (dialogs.Count > 0 || !form.Visible)
                            return;
                        if (!layoutSet)
                        {
                            layoutSet = true;
                            controller.ApplicationModel.WidgetLayout = new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"),
                                new FileSource(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".melayout")));
                            return;
                        }
                        // The layout loads through a posted call; its tabs are there once it ran.
                        if (!All(form).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Any(i => i.Text == "Tables"))
                            return;
                        timer.Stop();
                        shown.Add(Shown(form));
                        press(Keys.Alt | Keys.D2);
                        shown.Add(Shown(form));
                        press(Keys.Control | Keys.PageUp);
                        shown.Add(Shown(form));
                        press(Keys.Control | Keys.PageDown);
                        shown.Add(Shown(form));
                        form.Close();
                    };
                    timer.Start();
                    Application.Run(form);
                }
                catch (Exception ex)
                {
                    AppDomain.CurrentDomain.SetData("failure", ex.ToString());
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(90)))
                AppDomain.CurrentDomain.SetData("failure", "the main window did not close");
            AppDomain.CurrentDomain.SetData("shown", shown.ToArray());
        }
    }
}
