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
            if (InvokeRequired(ref control))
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
            return InvokeRequired(ref control) ? (T)control.Invoke(function) : function();
        }

        /// <summary>
        /// Under Mono a control without a handle never requires Invoke, so its text and layout were
        /// measured off the UI thread through Mono's one shared measuring context while the UI thread
        /// painted, which corrupts libgdiplus. .NET asks the nearest parent with a handle, as this
        /// does; a control with none goes through an open window, made on the UI thread.
        /// </summary>
        private static bool InvokeRequired(ref Control control)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                while (!control.IsHandleCreated && control.Parent != null)
                {
                    control = control.Parent;
                }
                if (!control.IsHandleCreated && Application.OpenForms.Count > 0)
                {
                    control = Application.OpenForms[0];
                }
            }
            return control.InvokeRequired;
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
