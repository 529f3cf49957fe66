/*
 * Drives the settings form from the File menu against a link to the unit. It enables an RPM
 * warning, changes the Connect shortcut, checks that a duplicate shortcut is refused and saves. It
 * then checks the saved feedback file, the shortcut on the ECU menu's Connect item and an active
 * RPM warning. The status strip controller is built first, as the main window does, so warnings
 * from live values reach the notification model. The feedback and shortcut files are kept as
 * bytes, then put back or deleted.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Main.StatusStrip;
using FENLAVIK.UI.Controllers.Main.StatusStrip;
using FENLAVIK.UI.Forms.Settings;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Finds the first row whose cell in the given column shows the text; First throws when no
        /// row does.
        /// </summary>
        private static DataGridViewRow Row(DataGridView grid, int column, string text) =>
            grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[column].Value?.ToString() == text);

        /// <summary>Picks an entry of a shortcut's list in the grid, as a user does.</summary>
        private static void Pick(DataGridView grid, DataGridViewRow row, string shortcut)
        {
            // Column 1 holds the shortcut; BeginEdit(true) opens its combo box editor, so the pick
            // runs through the grid's own edit handling, where the duplicate prompt is raised.
            grid.CurrentCell = row.Cells[1];
            grid.BeginEdit(true);
            var box = (ComboBox)grid.EditingControl;
            box.SelectedIndex = box.Items.IndexOf(shortcut);
            grid.EndEdit();
        }

        [Fact]
        public void SavedWarningIsRaisedByTheLiveLinkAChangedShortcutReachesTheMenuAndADuplicateIsRefused()
        {
            // The settings files are the machine's; the test puts them back.
            string[] files = { Defaults.SETTINGS_FEEDBACKS_FILE_PATH, Defaults.SETTINGS_SHORTCUTS_FILE_PATH };
            byte[][] kept = files.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            try
            {
                using (var link = new EcuLink())
                {
                    var notifications = new WarningNotificationModel();
                    Ui.Do(() => new MEStatusStripController(new MEStatusStrip(), new MEStatusStripModel(link.Model), notifications)); // as MainForm
                    var parent = Ui.Window();
                    // The Connect item is built before saving, so the test sees a shortcut change
                    // reach an existing menu item.
                    var connect = Ui.Get(() => new ECUMenu(link.Model, parent).MenuItem.MenuItems.Cast<MenuItem>().First(m => m.Text == Strings.MainMenuConnect));
                    var file = Ui.Get(() => new FileMenu(link.Model, parent).MenuItem);
                    // Posted so the call does not wait on the form; the form is then looked for
                    // among the open forms.
                    Ui.Post(() => file.MenuItems.Cast<MenuItem>().First(m => m.Text == Strings.MainMenuSettings).PerformClick());
                    SettingsForm form = null;
                    Ui.Until(() => (form = Application.OpenForms.OfType<SettingsForm>().SingleOrDefault()) != null, "the settings");

                    Ui.Do(() =>
                    {
                        var warnings = Ui.Find<DataGridView>(form, g => g.Name == "warningsGrid");
                        var rpm = Row(warnings, warnings.Columns["dataIdColumn"].Index, "1");
                        rpm.Cells["enabledColumn"].Value = true;
                        // A maximum of 100 is set low, so live RPM readings above it raise the
                        // warning checked at the end.
                        rpm.Cells["maxWarningColumn"].Value = "100";
                        // Shows the third tab, which holds the shortcuts grid, before that grid is
                        // edited.
                        Ui.Find<TabControl>(form).SelectedIndex = 2;
                    });
                    var shortcuts = Ui.Get(() => Ui.Find<DataGridView>(form, g => g.Name == "shortcutsDataGridView"));
                    var row = Ui.Get(() => Row(shortcuts, 0, "Connect"));
                    // Taking Disconnect's current shortcut makes the pick a duplicate whatever
                    // shortcuts the machine has saved.
                    string other = Ui.Get(() => Row(shortcuts, 0, "Disconnect").Cells[1].Value.ToString());
                    // Posted because the duplicate prompt blocks the pick; Ui.Answer replies No
                    // and returns the prompt's text.
                    Ui.Post(() => Pick(shortcuts, row, other));
                    Assert.StartsWith("Duplicate found", Ui.Answer("No"));
                    Ui.Until(() => (string)row.Cells[1].Value != other, "the duplicate to be refused");
                    // A second pick, with a shortcut the test expects to be free, so that Save
                    // goes through.
                    Ui.Do(() => Pick(shortcuts, row, "Control + Shift + F12"));

                    Ui.Do(() => Ui.Find<Button>(form, b => b.Text == Strings.Save).PerformClick());
                    Ui.Until(() => form.IsDisposed, "the settings to close");
                    Assert.Contains("<DataId>1</DataId>", File.ReadAllText(Defaults.SETTINGS_FEEDBACKS_FILE_PATH));
                    Assert.Equal(Shortcut.CtrlShiftF12, connect.Shortcut);
                    Ui.Until(() => notifications.Notifications.Any(n => n.Active && n.Message.Contains("RPM")), "the RPM warning");
                }
            }
            finally
            {
                // Each file gets back its kept bytes, or is deleted if it did not exist before the
                // test.
                for (int i = 0; i < files.Length; i++)
                {
                    if (kept[i] != null) File.WriteAllBytes(files[i], kept[i]);
                    else File.Delete(files[i]);
                }
            }
        }
    }
}
