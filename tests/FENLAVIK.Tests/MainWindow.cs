using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI;
using FENLAVIK.UI.Controllers;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Config;

namespace FENLAVIK.Tests
{
    /// <summary>The main window started as Program.Main starts it, on the tests' UI thread.</summary>
    internal static class MainWindow
    {
        /// <param name="atStart">What the user does once the port scan is cancelled, e.g. answer the update prompt.</param>
        public static MainForm Open(Action atStart = null)
        {
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH); // as Program.Main
            MainForm form = null;
            bool shown = false;
            Ui.Post(() => { form = new MainForm(new ProcessCommunicationChannel(), null); form.Show(); shown = true; });
            // The start opens the port scan (no default port), then the layout choice if enabled;
            // a user cancels both.
            Ui.Answer("Cancel");
            atStart?.Invoke();
            if (Properties.Settings.Default.ResolutionWarningCheck)
                Ui.Answer("Cancel");
            Ui.Until(() => shown, "the main window");
            return form;
        }

        /// <summary>The ApplicationModel the window's ApplicationController holds.</summary>
        public static ApplicationModel Model(MainForm form) => (ApplicationModel)((ApplicationController)typeof(MainForm)
            .GetProperty("ApplicationController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).ApplicationModel;

        public static string[] Tabs(MainForm form) =>
            Ui.All(form).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Select(i => i.Text).ToArray();

        /// <summary>
        /// Closes the window; MainForm disposes the UI dispatcher as the program ends, so the
        /// registry is given a new one for the tests that follow in this process. The faults tab,
        /// outside the window's controls unless chosen, is disposed as the program's end would:
        /// else its model's status changes, raised as the runner unloads the tests, wait on the UI
        /// thread that the unload has stopped.
        /// </summary>
        public static void Close(MainForm form, params string[] answers)
        {
            Ui.Post(form.Close);
            foreach (string answer in answers)
                Ui.Answer(answer);
            Ui.Until(() => form.IsDisposed, "the window to close");
            Ui.Do(() =>
            {
                ((Control)typeof(MainForm).GetProperty("FaultsTab", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Dispose();
                typeof(TaskDispatcherRegistry).GetProperty("UIHighSpeedDispatcher", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(TaskDispatcherRegistry.INSTANCE, null);
                TaskDispatcherRegistry.INSTANCE.Init(System.Threading.SynchronizationContext.Current);
            });
        }
    }
}
