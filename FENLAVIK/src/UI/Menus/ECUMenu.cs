/*
 * Builds the ECU drop-down of the main menu and sends each entry to the application model, its
 * protocol service or a dialog. The constructor creates the items, ties most of them to
 * configurable keyboard shortcuts and adds them in display order. Each time the menu opens, the
 * Popup handler reads the connection state and shows, hides, enables or disables items to match.
 * Most click handlers check that the device data or the operation is available, then open a form
 * or wizard, send a command, or emit a global event. The single Tuning Assistant window is shared
 * state that lives across clicks.
 */
using FENLAVIK.UI.Controllers.Main.PortScan;
using FENLAVIK.UI.Forms.Tools;
using FENLAVIK.UI.Forms.Tools.CustomCan;
using FENLAVIK.UI.Wizards.Calibrations.DBW;
using FENLAVIK.UI.Wizards.Calibrations.Tps;
using System;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Main.PortScan;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.Comms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Forms.Tools.TuningAssistant;
using FENLAVIK.Events;
using System.Xml.Serialization;
using FENLAVIK.Util.Events;
using FENLAVIK.Util;
using FENLAVIK.Util.Generic;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Menus {
    using Util = FENLAVIK.Models.Data.Util;
    public class ECUMenu : FENLAVIKMenu {

        /// <summary>
        /// Holds the one Tuning Assistant window so later clicks can focus it instead of opening a
        /// second one; it is null until the first click.
        /// </summary>
        private TuningAssistantView tuningAssistantView;

        /// <summary>
        /// The items are kept as properties, not only added to the menu, because the Popup handler
        /// and the click handlers change their Visible, Enabled and Checked state later.
        /// </summary>
        private MenuItem Connect { get; set; }
        private MenuItem Disconnect { get; set; }
        private MenuItem AutoDetect { get; set; }
        private MenuItem FWUpdateItem { get; set; }
        private MenuItem TpsCalibrationWizardItem { get; set; }
        private MenuItem DBWCalibrationWizardItem { get; set; }
        private MenuItem TriggerLogger { get; set; }
        private MenuItem CanInputMessagesItem { get; set; }
        private MenuItem CanOutputMessagesItem { get; set; }
        private MenuItem AutotuneConfig { get; set; }
        private MenuItem AutotuneEnable { get; set; }
        private MenuItem TuningAssistant { get; set; }
        private MenuItem FactoryResetItem { get; set; }
        private MenuItem RaceUnlockItem { get; set; }
        private MenuItem PWProtectionItem { get; set; }
        
        public ECUMenu(IApplicationModel applicationModel,
                       Form parentForm) : base(applicationModel, parentForm, Strings.MainMenuECU) {

            Connect = new MenuItem(Strings.MainMenuConnect, ConnectToECUClick);
            // Ties the item to its shortcut entry in the keyboard shortcuts model; the controller
            // is not stored in a field. The CAN message items and Tuning Assistant get no such
            // controller, so they have no configurable shortcut.
            new MenuItemShortcutController(Connect, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_CONNECT);

            Disconnect = new MenuItem(Strings.MainMenuDisconnect, DisconnectFromECUClick);
            new MenuItemShortcutController(Disconnect, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_DISCONNECT);

            AutoDetect = new MenuItem(Strings.MainMenuAutoDetect, AutoDetectECUClick);
            new MenuItemShortcutController(AutoDetect, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_AUTO_DETECT);
            
            FWUpdateItem = new MenuItem(Strings.MainMenuECUFirmwareUpdate, StartFWUpdateClick);
            new MenuItemShortcutController(FWUpdateItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_FIRMWARE_ENABLE);

            TpsCalibrationWizardItem = new MenuItem(Strings.MainMenuTpsCalibrationWizard, ShowTpsCalibrationWizard);
            new MenuItemShortcutController(TpsCalibrationWizardItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_THROTTLE_CALIBRATION_CONFIGURE);

            DBWCalibrationWizardItem = new MenuItem(Strings.MainMenuDBWCalibrationWizard, ShowDBWCalibrationWizard);
            new MenuItemShortcutController(DBWCalibrationWizardItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_DBW_CALIBRATION_CONFIGURE);

            CanInputMessagesItem = new MenuItem(Strings.MainMenuCanInputMessages, ShowCanInputMessages);
            CanOutputMessagesItem = new MenuItem(Strings.MainMenuCanOutputMessages, ShowCanOutputMessages);

            TriggerLogger = new MenuItem(Strings.MainMenuTriggerLogger, TriggerloggingClick);
            new MenuItemShortcutController(TriggerLogger, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_TRIGGER_LOGGING_ENABLE);

            AutotuneConfig = new MenuItem(Strings.MainMenuAutotuneConfig, AutotuneCfgClick);
            new MenuItemShortcutController(AutotuneConfig, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_AUTOTUNE_CONFIGURE);
            
            AutotuneEnable = new MenuItem(Strings.MainMenuAutotuneEnable, EnableAutotuneClick);
            new MenuItemShortcutController(AutotuneEnable, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_AUTOTUNE_ENABLE);
            
            TuningAssistant = new MenuItem("Tuning Assistant...", TuningAssistantClick);

            FactoryResetItem = new MenuItem(Strings.MainMenuFactoryReset, FactoryResetClick);
            new MenuItemShortcutController(FactoryResetItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_FACTORY_RESET);

            PWProtectionItem = new MenuItem(Strings.MainMenuPWProtection, PWProtectionClick);
            new MenuItemShortcutController(PWProtectionItem, applicationModel.SettingsModel.KeyboardShortcutsModel, KeyboardShortcutsIds.MENU_ECU_PW_PROTECTION);

            // The order of these calls is the order on screen; each "-" entry is drawn as a
            // separator line by WinForms, which splits the menu into five groups.
            MenuItem.MenuItems.Add(Connect);
            MenuItem.MenuItems.Add(Disconnect);
            MenuItem.MenuItems.Add(AutoDetect);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(TpsCalibrationWizardItem);
            MenuItem.MenuItems.Add(DBWCalibrationWizardItem);
            MenuItem.MenuItems.Add(CanInputMessagesItem);
            MenuItem.MenuItems.Add(CanOutputMessagesItem);
            MenuItem.MenuItems.Add(TriggerLogger);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(AutotuneConfig);
            MenuItem.MenuItems.Add(AutotuneEnable);
            MenuItem.MenuItems.Add(TuningAssistant);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(FactoryResetItem);
            MenuItem.MenuItems.Add(PWProtectionItem);
            MenuItem.MenuItems.Add("-");
            MenuItem.MenuItems.Add(FWUpdateItem);

            // Item state is worked out on each Popup, so it always reflects the connection at the
            // moment the menu opens, not at construction.
            MenuItem.Popup += MenuItem_Popup;
        }

        private void MenuItem_Popup(object sender, EventArgs e) {

            // DeviceCommsStatus counts as connected unless it is the enum's zero value,
            // OFFLINE_MODE or UNKNOWN; any other value shows Disconnect and hides Connect.
            bool isDeviceConnected = ApplicationModel.DeviceStatus.DeviceCommsStatus != default(DeviceCommsStatus)
                                     && ApplicationModel.DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.OFFLINE_MODE
                                     && ApplicationModel.DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.UNKNOWN;

            Connect.Visible = !isDeviceConnected;
            Disconnect.Visible = isDeviceConnected;
        
            // These three items use ProtocolService.IsConnected rather than the comms status
            // above, so Connect visibility and their Enabled state can disagree while the two
            // sources differ.
            FWUpdateItem.Enabled = ApplicationModel.ProtocolService.IsConnected();
            FactoryResetItem.Enabled = ApplicationModel.ProtocolService.IsConnected();
            PWProtectionItem.Enabled = ApplicationModel.ProtocolService.IsConnected();

            // The calibration wizards need both a loaded DeviceDataModel and a live connection.
            // Items not set here, such as the CAN, trigger logger and autotune entries, are never
            // disabled by this handler.
            if (ApplicationModel.DeviceDataModel != null && ApplicationModel.ProtocolService.IsConnected()) {
                TpsCalibrationWizardItem.Enabled = true;
                DBWCalibrationWizardItem.Enabled = true;
            } else {
                TpsCalibrationWizardItem.Enabled = false;
                DBWCalibrationWizardItem.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the modal CAN input editor only when the application model allows the CustomCan
        /// operation; otherwise the model's own message is shown and nothing opens.
        /// </summary>
        private void ShowCanInputMessages(object sender, EventArgs e) {
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.CustomCan);
            if (!operationResult.IsSuccessful) {
                Util.ShowMessage(operationResult.Message, "Error");
                return;
            }

            // The using block disposes the form once ShowDialog returns, so every click builds a
            // new form owned by the parent window.
            using (CustomCanInputForm can = new CustomCanInputForm(ApplicationModel))
                can.ShowDialog(ParentForm);
        }

        /// <summary>
        /// Same gate and modal pattern as the input editor, for CAN output messages; both use the
        /// same CustomCan operation check.
        /// </summary>
        private void ShowCanOutputMessages(object sender, EventArgs e) {
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.CustomCan);
            if (!operationResult.IsSuccessful) {
                Util.ShowMessage(operationResult.Message, "Error");
                return;
            }

            using (CustomCanOutputForm can = new CustomCanOutputForm(ApplicationModel))
                can.ShowDialog(ParentForm);
        }

        /// <summary>
        /// Toggles autotune: a stopped model is started and a started one is stopped.
        /// </summary>
        private void EnableAutotuneClick(object sender, EventArgs e) {
            if (!ApplicationModel.AutotuneModel.Started) {
                ApplicationModel.AutotuneModel.Start();
            }
            else {
                ApplicationModel.AutotuneModel.Stop();
            }

            ((MenuItem)sender).Checked = ApplicationModel.AutotuneModel.Started;
        }

        /// <summary>
        /// Opens a modeless form with no owner and no single-instance guard, so every click adds
        /// another window; the same pattern is used by the race unlock, password protection and
        /// autotune config handlers.
        /// </summary>
        private void FactoryResetClick(object sender, EventArgs e) {
            var form = new FactoryResetForm(ApplicationModel);
            form.Show();
        }

        private void RaceUnlockClick(object sender, EventArgs e) {
            var form = new RaceUnlockForm(ApplicationModel);
            form.Show();
        }

        private void PWProtectionClick(object sender, EventArgs e) {
            var form = new PWProtectionForm(ApplicationModel);
            form.Show();
        }

        private void AutotuneCfgClick(object sender, EventArgs e) {
            var form = new AutotuneView(ApplicationModel);
            form.Show();
        }

        private void TuningAssistantClick(object sender, EventArgs e) {
            // A new window is made only on the first click or after the user closed the old one
            // (closing disposes it); otherwise the open window is focused.
            if (tuningAssistantView == null || tuningAssistantView.IsDisposed) {
                tuningAssistantView = new TuningAssistantView(ApplicationModel);
                // Passing ParentForm as owner keeps the window above the main form and closes it
                // with that form.
                tuningAssistantView.Show(ParentForm);
            }
            else {
                tuningAssistantView.Focus();
            }
        }

        /// <summary>
        /// Each click emits a request for one more trigger logger widget; nothing here checks for
        /// an existing one.
        /// </summary>
        private void TriggerloggingClick(object sender, EventArgs e) {

            // The widget is placed at the origin with a fixed 600 by 300 size; where it finally
            // appears depends on whoever handles AddWidget.
            var wdgt = new TriggerLoggerWidget {
                X = 0,
                Y = 0,
                Width = 600,
                Height = 300
            };

            // The menu is passed as the event sender, and the widget travels as the event payload
            // through the global emitter.
            EventEmitter.Global.Emit(ApplicationGlobal.AddWidget, this, wdgt);
        }

        private void ShowTpsCalibrationWizard(object sender, EventArgs e) {
            // DeviceDataModel is checked first because every lookup below dereferences it.
            if (ApplicationModel.DeviceDataModel == null) {
                Util.ShowErrorMessage("ECU is not available", "Error");
                return;
            }

            // The wizard needs the raw TPS reading, the scaled TPS value and the TPS_HRT table;
            // each missing one stops the wizard with its own error message.
            var tpsRawSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPS_RAW);
            var tpsValueSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPS);
            var tpsHrtTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.TPS_HRT);

            if (tpsRawSrc == null) {
                Util.ShowErrorMessage("TPS RAW data link not available", "Error");
                return;
            }

            if (tpsValueSrc == null) {
                Util.ShowErrorMessage("TPS data link not available", "Error");
                return;
            }

            if (tpsHrtTbl == null) {
                Util.ShowErrorMessage("TPS HRT table not available", "Error");
                return;
            }

            var wz = new TpsCalibrationWizard(ApplicationModel, tpsRawSrc, tpsValueSrc, tpsHrtTbl);
            // Shown modally with no owner, so the menu waits until the wizard closes.
            wz.ShowDialog();
        }

        private void ShowDBWCalibrationWizard(object sender, EventArgs e) {
            // DeviceDataModel must be present before the sixteen lookups below.
            if (ApplicationModel.DeviceDataModel == null) {
                Util.ShowErrorMessage("ECU is not available", "Error");
                return;
            }

            // Looks up four raw and four scaled pedal and throttle position sources, four HRT
            // tables, two compensation tables and two DBW output channels. None of these is
            // null-checked here, unlike the TPS path, so any missing entry reaches the wizard as
            // null.
            var pps1RawSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS1_RAW);
            var pps2RawSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS2_RAW);
            var tpps1RawSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS1_RAW);
            var tpps2RawSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS2_RAW);

            var pps1ValSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS1_VAL);
            var pps2ValSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS2_VAL);
            var tpps1ValSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS1_VAL);
            var tpps2ValSrc = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS2_VAL);

            var pps1HrtTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.PPS1_HRT);
            var pps2HrtTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.PPS2_HRT);
            var tpps1HrtTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.TPPS1_HRT);
            var tpps2HrtTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.TPPS2_HRT);

            var dbwFrictionCompTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.DBW_FRICTION_COMP_TBL);
            var dbwSpringCompTbl = ApplicationModel.DeviceDataModel.GetTableModelForSource(TableKey.DBW_SPRING_COMP_TBL);

            var dbwPwmChannel = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DBW_PWM);
            var dbwBattVMultChannel = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DBW_BATT_V_MULT);

            // The DBWAutoCalib permission check runs after the lookups; if it fails, the model's
            // message is shown and the looked-up items go unused.
            var operationResult = ApplicationModel.CanPerformOperation(AppOperation.DBWAutoCalib);
            if (!operationResult.IsSuccessful) {
                Util.ShowMessage(operationResult.Message, "Error");
                return;
            }

            // The argument order must match the wizard's constructor: raw sources, scaled sources,
            // the PWM and battery voltage channels, then HRT tables and the friction and spring
            // compensation tables.
            var wz = new DBWCalibrationWizard(ApplicationModel,
                                              pps1RawSrc,
                                              pps2RawSrc,
                                              tpps1RawSrc,
                                              tpps2RawSrc,
                                              pps1ValSrc,
                                              pps2ValSrc,
                                              tpps1ValSrc,
                                              tpps2ValSrc,
                                              dbwPwmChannel,
                                              dbwBattVMultChannel,
                                              pps1HrtTbl,
                                              pps2HrtTbl,
                                              tpps1HrtTbl,
                                              tpps2HrtTbl,
                                              dbwFrictionCompTbl,
                                              dbwSpringCompTbl
                );
            wz.ShowDialog();
        }

        /// <summary>
        /// Public handlers that pass straight to the protocol service; the Popup handler decides
        /// which of Connect and Disconnect is visible.
        /// </summary>
        public void ConnectToECUClick(object sender, EventArgs e) {
            ApplicationModel.ProtocolService.Connect();
        }

        public void DisconnectFromECUClick(object sender, EventArgs e) {
            ApplicationModel.ProtocolService.Disconnect();
        }

        public void AutoDetectECUClick(object sender, EventArgs e) {
            // Gives a new PortScanForm and the shared PortScanModel to a new controller. This
            // method neither shows the form nor keeps the controller, so any display must come
            // from the controller itself.
            new PortScanController(new PortScanForm(), ApplicationModel.PortScanModel);
        }

        private void StartFWUpdateClick(object sender, EventArgs e) {
            Form view;
            // Picks the manual update form for the device type named by IsNodizSTM, and the
            // regular form for every other device. DeviceDataModel is checked here because the
            // popup handler only disables this item when the protocol service reports no
            // connection.
            if (ApplicationModel.DeviceDataModel == null) {
                Util.ShowErrorMessage("ECU is not available", "Error");
                return;
            }
            if (ApplicationModel.DeviceDataModel.VersionInformation.IsNodizSTM()) {
                view = new ManualFirmwareUpdateForm(ApplicationModel);
            } else {
                view = new FirmwareUpdateForm(ApplicationModel);
            }
            
            // The chosen form is shown modeless with no owner and no guard, so repeated clicks can
            // open several update windows.
            view.Show();
        }
    }
}
