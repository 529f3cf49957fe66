/*
 * Builds the Help drop-down on top of the base menu item, creating each entry with its click
 * handler and, for six of them, a shortcut controller keyed to an id in the keyboard shortcuts
 * model. The handlers open modal resource windows filtered to one category, the user manual, the
 * update dialog, release notes or a modeless about box, or toggle values kept in the application
 * settings. The debug-log entry reuses one lazily created diagnostics logger for the life of the
 * menu and shows its running state as a check mark.
 */
using FENLAVIK.Help.UserManual;
using FENLAVIK.UI.Controllers.Help.Resources;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Forms;
using FENLAVIK.UI.Forms.Help;
using FENLAVIK.UI.Forms.Help.Resources;
using FENLAVIK.UI.Forms.Help.Update;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.Util;
using System;
using System.Windows.Forms;
using FENLAVIK.Diagnostics;

namespace FENLAVIK.UI.Menus
{

    public class HelpMenu : FENLAVIKMenu
    {
        /// <summary>
        /// Created on the first debug-log click and kept afterwards, so a later Stop acts on the
        /// same logger that Start began.
        /// </summary>
        private PerformanceDiagnosticsLogger diagnosticsLogger = null;

        MenuItem HelpContents {  get; set; }
        MenuItem CheckDefUpdates { get; set; }
        MenuItem CheckCalibrationsUpdates { get; set; }
        MenuItem CheckUpdates { get; set; }
        MenuItem ReleaseNotes { get; set; }
        MenuItem EnableDebugLog { get; set; }
        MenuItem About { get; set; }

        public HelpMenu(IApplicationModel applicationModel, Form parentForm) : base(applicationModel, parentForm, Strings.MainMenuHelp)
        {
            HelpContents = new MenuItem(Strings.MainMenuHelpContents, ShowUserManual);
            // The controller is built only for its effect on the item and is not kept in a field.
            new MenuItemShortcutController(HelpContents, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_CONTENTS);
            CheckDefUpdates = new MenuItem(Strings.MainMenuUpdateDefResources, ShowDefsResourcesClick);
            new MenuItemShortcutController(CheckDefUpdates, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_DEF_UPDATES);
            CheckCalibrationsUpdates = new MenuItem(Strings.MainMenuUpdateBasemapResources, ShowCalibrationsResourcesClick);
            new MenuItemShortcutController(CheckCalibrationsUpdates, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_CALIBRATIONS_UPDATES);
            CheckUpdates = new MenuItem(Strings.MainMenuCheckForUpdates, ShowUpdatesClick);
            new MenuItemShortcutController(CheckUpdates, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_UPDATES);
            ReleaseNotes = new MenuItem(Strings.MainMenuReleaseNotes, ShowReleaseNotesClick);
            new MenuItemShortcutController(ReleaseNotes, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_RELEASE_NOTES);
            About = new MenuItem(Strings.MainMenuAbout, ShowAboutBoxClick);
            new MenuItemShortcutController(About, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_HELP_ABOUT);

            // Takes a literal caption and gets no shortcut controller, unlike the other entries.
            EnableDebugLog = new MenuItem("Enable debug log", new EventHandler(EnableDebugLogClick));

            
            MenuItem.MenuItems.Add(HelpContents);
            MenuItem.MenuItems.Add(CheckDefUpdates);
            MenuItem.MenuItems.Add(CheckUpdates);
            MenuItem.MenuItems.Add(ReleaseNotes);
            // A "-" caption makes WinForms draw a separator line instead of a clickable item.
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(EnableDebugLog);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(About);

            MenuItem automaticUpdatesCheckMenuItem = new MenuItem(Strings.MainMenuAutomaticCheckForUpdates, new EventHandler(EnableAutomaticCheckForUpdatesClick));
            // The starting check state comes from the persisted setting.
            automaticUpdatesCheckMenuItem.Checked = FENLAVIK.Properties.Settings.Default.UpdateAutomaticCheck;

            // Re-reads the setting on every Popup, so the check mark follows the stored value even
            // if it changed after construction.
            MenuItem.Popup += new EventHandler((object sender, EventArgs e) => {
                automaticUpdatesCheckMenuItem.Checked = FENLAVIK.Properties.Settings.Default.UpdateAutomaticCheck;
            });
        }
        private void ShowDefsResourcesClick(object sender, EventArgs e)
        {
            ResourcesForm form = new ResourcesForm();

            // The controller binds the form's view to the shared resources model, filtered to the
            // Defs category, and is not kept.
            new ResourcesController(form.ResourcesView, this.ApplicationModel.ResourcesModel, ResourcesController.Category.Defs);

            // ShowDialog blocks until the window closes, and a form shown modally is not disposed
            // on close, so Dispose follows explicitly.
            form.ShowDialog();
            form.Dispose();
        }

        private void ShowCalibrationsResourcesClick(object sender, EventArgs e)
        {
            ResourcesForm form = new ResourcesForm();

            // Same flow as the definitions window, with the Calibrations category instead.
            new ResourcesController(form.ResourcesView, this.ApplicationModel.ResourcesModel, ResourcesController.Category.Calibrations);

            form.ShowDialog();
            form.Dispose();
        }

        private void ShowUserManual(object sender, EventArgs e)
        {
            // A null parent opens the manual without an owner window, at the introduction topic of
            // the manual's URL.
            System.Windows.Forms.Help.ShowHelp(null, UserManual.INSTANCE.ManualUrl, HelpNavigator.Topic, "introduction.htm");
        }


        private void ShowUpdatesClick(object sender, EventArgs e)
        {
            UpdateForm.ShowUpdateDialog();
        }

        private void ShowReleaseNotesClick(object sender, EventArgs e)
        {
            // The using block disposes the modal form once ShowDialog returns.
            using (ReleaseNotesForm aboutBox = new ReleaseNotesForm())
            {
                aboutBox.ShowDialog();
            }
        }

        private void EnableAutomaticCheckForUpdatesClick(object sender, EventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // Flips the stored flag and then reads it back for the check mark, so menu and setting
            // agree; Save keeps the value for the next run.
            FENLAVIK.Properties.Settings.Default.UpdateAutomaticCheck = !FENLAVIK.Properties.Settings.Default.UpdateAutomaticCheck;
            menuItem.Checked = FENLAVIK.Properties.Settings.Default.UpdateAutomaticCheck;
            FENLAVIK.Properties.Settings.Default.Save();
        }

        private void EnableDebugLogClick(object sender, EventArgs e)
        {
            if (diagnosticsLogger == null)
            {
                diagnosticsLogger = new PerformanceDiagnosticsLogger();
            }

            // The first click starts the logger, the next stops it, and so on.
            if (diagnosticsLogger.Running)
            {
                diagnosticsLogger.Stop();
            } 
            else
            {
                diagnosticsLogger.Start();
            }

            // The check mark follows the logger's Running state after the call, not an assumed
            // toggle.
            EnableDebugLog.Checked = diagnosticsLogger.Running;
        }

        private void ShowAboutBoxClick(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox(this.ApplicationModel);
            // Show is modeless, so control returns at once and every click opens another about
            // box.
            aboutBox.Show();
        }

        private void ShowHelpContentsClick(object sender, EventArgs e)
        {
            // Shows the help-contents text in a plain message box captioned Help.
            MessageBox.Show(Strings.HelpContentsText, "Help");
        }
    }
}
