using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.UI.Controllers.Basemaps;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Controllers.Settings;
using FENLAVIK.UI.Forms.Basemaps;
using FENLAVIK.UI.Forms.Settings;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.UI.Wizards;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Menus
{
    /// <summary>
    /// File menu: load and save a calibration file, its notes, base maps, settings and exit.
    /// </summary>
    public class FileMenu : FENLAVIKMenu
    {
        /// <summary>
        /// The filter holds one description/pattern pair, and the extension comes from
        /// DeviceDataModel, so a change there changes which files the load and save dialogs list.
        /// </summary>
        private static readonly string CalibrationFilter = "ME Calibration File | *." + DeviceDataModel.CALIBRATION_FILE_EXTENSION;

        private MenuItem LoadCalibration { get; set; }
        private MenuItem SaveCalibration { get; set; }
        private MenuItem CalibrationNotes { get; set; }
        private MenuItem LoadBasemap { get; set; }
        private MenuItem SettingsItem { get; set; }
        private MenuItem Exit { get; set; }

        public FileMenu(IApplicationModel applicationModel, Form parentForm) : base(applicationModel, parentForm, Strings.MainMenuFile)
        {
            LoadCalibration = new MenuItem(Strings.MainMenuLoadCalibration, LoadCalibrationClick);
            // The controller is not stored; it links the item to its shortcut id in the keyboard
            // shortcuts model.
            new MenuItemShortcutController(LoadCalibration, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_FILE_CALIBRATION_LOAD);

            SaveCalibration = new MenuItem(Strings.MainMenuSaveCalibration, SaveCalibrationClick);
            new MenuItemShortcutController(SaveCalibration, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_FILE_CALIBRATION_SAVE);

            CalibrationNotes = new MenuItem(Strings.MainMenuCalibrationNotes, CalibrationNotesClick);
            new MenuItemShortcutController(CalibrationNotes, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_FILE_CALIBRATION_NOTES);

            LoadBasemap = new MenuItem(Strings.MainMenuLoadBasemap, LoadBasemapClick);
            new MenuItemShortcutController(LoadBasemap, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_FILE_BASEMAP_LOAD);

            SettingsItem = new MenuItem(Strings.MainMenuSettings, SettingsClick);
            new MenuItemShortcutController(SettingsItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_FILE_SETTINGS);

            // Exit has no shortcut binding; closing the parent form leaves any confirmation to
            // that form's own closing handlers.
            Exit = new MenuItem(Strings.MainMenuExit, (sender, e) => ParentForm.Close());

            MenuItem.MenuItems.Add(LoadCalibration);
            MenuItem.MenuItems.Add(SaveCalibration);
            MenuItem.MenuItems.Add(CalibrationNotes);
            // A "-" entry is a separator line between groups.
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(LoadBasemap);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(SettingsItem);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(Exit);
        }

        /// <summary>
        /// Hands the file to the application model, which runs the load calibration wizard.
        /// </summary>
        private void LoadCalibrationClick(object sender, EventArgs e)
        {
            string path = MessageBoxDialog.OpenFileDialog(CalibrationFilter, 1);
            // A null path means no file was chosen, and nothing is loaded.
            if (path != null)
            {
                ApplicationModel.LoadCalibration(new FileSource(path));
            }
        }

        /// <summary>
        /// Offers the file the calibration came from, or a backup name when it came from the ECU.
        /// </summary>
        private void SaveCalibrationClick(object sender, EventArgs e)
        {
            // Checked before the dialog, so the user is never asked for a path when saving is not
            // allowed.
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.SaveCalibration);
            if (!operationResult.IsSuccessful)
            {
                MessageBoxDialog.ShowError(operationResult.Message, Strings.Error);
                return;
            }

            DeviceDataModel deviceDataModel = ApplicationModel.DeviceDataModel;
            // The parent form must implement IApplicationView, or this cast throws when Save is
            // clicked.
            string path = ((IApplicationView)ParentForm).GetSavePath(deviceDataModel.GetCalibrationFileName(), CalibrationFilter);
            // A null path means the dialog was left without a choice; only a failed write reports
            // an error.
            if (path != null && !deviceDataModel.SaveToFile(path))
            {
                MessageBoxDialog.ShowError("The calibration could not be saved to " + path + ".", Strings.Error);
            }
        }

        /// <summary>
        /// The notes are written back to the calibration when the window closes.
        /// </summary>
        private void CalibrationNotesClick(object sender, EventArgs e)
        {
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.EditCalibrationNotes);
            if (!operationResult.IsSuccessful)
            {
                MessageBoxDialog.ShowError(operationResult.Message, Strings.Error);
                return;
            }

            // Each click opens another non-modal window, so several notes windows can be open at
            // once.
            new EditNotes(ApplicationModel.DeviceDataModel.Notes).Show(ParentForm);
        }

        private void LoadBasemapClick(object sender, EventArgs e)
        {
            // The controller is wired before the dialog is shown, and the form is disposed once
            // the modal dialog closes.
            using (LoadBasemapForm form = new LoadBasemapForm())
            {
                new LoadBasemapController(form, ApplicationModel);
                form.ShowDialog(ParentForm);
            }
        }

        private void SettingsClick(object sender, EventArgs e)
        {
            using (SettingsForm form = new SettingsForm())
            {
                new SettingsController(form, ApplicationModel.SettingsModel, ApplicationModel);
                form.ShowDialog(ParentForm);
            }
        }
    }
}
