using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FENLAVIK.Tests
{
    /// <summary>A user's input on a form the test holds, without showing it (so no message loop is needed).</summary>
    internal static class UserInput
    {
        public static IEnumerable<Control> All(Control control) =>
            control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Clicks the button with this text: raises its Click as a user's click does.</summary>
        public static void Click(Control form, string text) =>
            typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(All(form).OfType<Button>().Single(b => b.Text == text), new object[] { EventArgs.Empty });

        /// <summary>
        /// Answers the next modal dialog the test thread opens: a timer of this thread, which runs
        /// in the dialog's own message loop, hands the dialog to answer once it is shown.
        /// </summary>
        public static void Answer(Action<Form> answer)
        {
            var timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (dialog == null) return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }
    }
}
