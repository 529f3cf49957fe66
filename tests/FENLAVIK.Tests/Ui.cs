using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Dispatcher;
using Xunit;

namespace FENLAVIK.Tests
{
    /// <summary>
    /// The program's UI thread for the tests: one STA thread running a message loop, with the UI
    /// dispatchers MainForm sets up bound to it, as Program.Main runs the program. Tests drive
    /// controls on it and wait on their own thread, so replies from the unit can reach the UI.
    /// </summary>
    internal static class Ui
    {
        private static Exception posted;
        private static readonly SynchronizationContext context = Start();

        private static SynchronizationContext Start()
        {
            SynchronizationContext started = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                started = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(started);
                TaskDispatcherRegistry.INSTANCE.Init(started);
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            // The windows the tests left open are closed before the test domain unloads, not finalized after it.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => started.Send(state =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Dispose();
                Application.ExitThread();
            }, null);
            return started;
        }

        /// <summary>Runs on the UI thread and returns its result.</summary>
        public static T Get<T>(Func<T> function)
        {
            T result = default(T);
            Exception failure = null;
            context.Send(state => { try { result = function(); } catch (Exception e) { failure = e; } }, null);
            failure = failure ?? Interlocked.Exchange(ref posted, null);
            if (failure != null) throw new InvalidOperationException("on the UI thread", failure);
            return result;
        }

        public static void Do(Action action) => Get(() => { action(); return 0; });

        /// <summary>Starts an action that opens a modal dialog; the test answers the dialog with Answer.</summary>
        public static void Post(Action action) => context.Post(state => { try { action(); } catch (Exception e) { posted = e; } }, null);

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public static void Until(Func<bool> condition, string what, int milliseconds = 30000) =>
            Assert.True(SpinWait.SpinUntil(() => Get(condition), milliseconds), "timed out waiting for " + what + "; open: " + string.Join(", ", Get(() => Application.OpenForms.Cast<Form>().Select(f => f.Text).ToArray())));

        public static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            All(root).OfType<T>().FirstOrDefault(c => match == null || match(c));

        /// <summary>
        /// Calls a method by name: a control's On... method raises its input event (a key, a
        /// double click) as the framework does; others are the methods of the program's internal
        /// grid surfaces, which select cells as the mouse does.
        /// </summary>
        public static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

        /// <summary>A shown window, e.g. the parent of the program's menus.</summary>
        public static Form Window() => Get(() =>
        {
            var window = new Form { Width = 1200, Height = 700 };
            window.Show();
            return window;
        });

        /// <summary>A control placed in a shown window, as a tab shows a widget.</summary>
        public static T Show<T>(Func<T> create) where T : Control => Get(() =>
        {
            var control = create();
            Window().Controls.Add(control);
            return control;
        });

        /// <summary>Types a path into a file dialog's File name box.</summary>
        public static void FileName(Form dialog, string path) =>
            All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;

        private static readonly HashSet<Form> answered = new HashSet<Form>();

        /// <summary>
        /// Waits for an open dialog with this button that was not answered yet, reads it, fills it
        /// and clicks the button as a user would. The click is posted, since it may open the next
        /// dialog.
        /// </summary>
        public static string Answer(string button, Action<Form> fill = null)
        {
            Form dialog = null;
            Until(() => (dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !answered.Contains(f) && Find<Button>(f, b => b.Text.Replace("&", "") == button) != null)) != null,
                "a dialog with " + button);
            string text = Get(() =>
            {
                answered.Add(dialog);
                fill?.Invoke(dialog);
                return dialog.Text + ": " + string.Join(" ", All(dialog).Where(c => c is Label || c is TextBox).Select(c => c.Text));
            });
            Post(() => Find<Button>(dialog, b => b.Text.Replace("&", "") == button).PerformClick());
            return text;
        }
    }
}
