using FENLAVIK.UI;
using FENLAVIK.Util.Log;
using System.Windows.Forms;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// Message boxes shown to the user from menus, views and controllers.
    /// </summary>
    public static class Util
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        public static DialogResult ShowMessage(string text, string caption)
        {
            return ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult ShowErrorMessage(string text, string caption)
        {
            return ShowMessage(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows and logs an error after which the program cannot go on.
        /// </summary>
        public static void DisplayCriticalError(string message)
        {
            Logger.LogCritical("{0}:{1}:{2}", nameof(Util), nameof(DisplayCriticalError), message);
            MessageBox.Show(Strings.Failure + "\n" + message + "\n" + Strings.GenericErrorLogMessage, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
