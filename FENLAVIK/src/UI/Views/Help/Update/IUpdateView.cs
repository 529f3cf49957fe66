using FENLAVIK.Xml.Model.Net.Update;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Help.Update
{
    /// <summary>
    /// View for the update process.
    /// </summary>
    public interface IUpdateView
    {
        /// <summary>
        /// Sets the availbale updates and their informational content on the update form.
        /// </summary>
        /// <param name="updates">The availble updates found on the update server.</param>
        void SetUpdates(Updates updates);


        /// <summary>
        /// Sets the progress of the current update progress.
        /// </summary>
        /// <param name="progress">Progress in terms of bytes downloaded.</param>
        /// <param name="total">Total size to be downloaded in bytes.</param>
        void SetProgress(long progress, long total);


        /// <summary>
        /// Displays or hides the beta versions on the forms list of selectable
        /// updates.
        /// </summary>
        /// <param name="show">Boolean indicating if beta versions should be displayed.</param>
        void ShowBetaVersions(bool show);

        /// <summary>
        /// Displays an error message box to the user.
        /// </summary>
        /// <param name="title">The titel of the error message box.</param>
        /// <param name="message">The message of the error message box.</param>
        void ShowErrorDialog(string title, string message);

        /// <summary>
        /// Shows a message box to the user.
        /// </summary>
        /// <param name="title">The titel of the error message box.</param>
        /// <param name="message">The message of the error message box.</param>
        DialogResult ShowDialog(string title, string message);

        /// <summary>
        /// Closes the update form.
        /// </summary>
        void CloseForm();
    }
}
