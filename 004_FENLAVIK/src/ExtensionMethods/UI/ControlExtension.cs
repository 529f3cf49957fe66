using System;
using System.Windows.Forms;

namespace FENLAVIK.ExtensionMethods.UI
{
    /// <summary>
    /// Runs code on a control's UI thread.
    /// </summary>
    public static class ControlExtension
    {
        /// <summary>
        /// Runs the action now on this thread, or on the control's thread and waits for it.
        /// </summary>
        public static void InvokeIfRequired(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

        public static T InvokeIfRequired<T>(this Control control, Func<T> function)
        {
            return control.InvokeRequired ? (T)control.Invoke(function) : function();
        }

        /// <summary>
        /// Queues the action on the control's thread and returns at once.
        /// </summary>
        public static void InvokeAsync(this Control control, Action action)
        {
            control.BeginInvoke(action);
        }

        /// <summary>
        /// True when no sibling is drawn above the control.
        /// </summary>
        public static bool IsInFront(this Control control)
        {
            return control.Parent == null || control.Parent.Controls.GetChildIndex(control) == 0;
        }
    }
}
