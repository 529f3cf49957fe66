/*
 * Update dialog contract. It lists updates, shows progress as a count out of a total, toggles beta
 * versions, and shows error or choice dialogs before closing.
 */
using FENLAVIK.Models.Update;
using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.Help.Update
{
    public interface IUpdateView
    {
        void SetUpdates(Updates updates);
        void SetProgress(long progress, long total);
        void ShowBetaVersions(bool show);
        void ShowErrorDialog(string title, string message);
        DialogResult ShowDialog(string title, string message);
        void CloseForm();
    }
}
