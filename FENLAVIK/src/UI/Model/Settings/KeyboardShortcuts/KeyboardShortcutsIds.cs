/*
 * Supplies the fixed string ids that name each bindable keyboard-shortcut action, plus one regular
 * expression for numbered tab jumps. Every id is a static read-only property returning a constant
 * dotted string, so callers can compare or store ids without creating an instance. The ids follow
 * an Area.Group.Action pattern, with menu commands under Menu and in-layout navigation under
 * Layout. The regex covers the open-ended family Layout.Tab.Jump.<n>, which no single property can
 * list.
 */
namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts
{
    /// <summary>
    /// There is no instance state; every member is static, so the class only groups id constants.
    /// </summary>
    public class KeyboardShortcutsIds
    {
        /// <summary>
        /// Each getter returns the same literal on every call, and C# string literals are interned,
        /// so repeated reads give one shared string and plain string equality matches an id.
        /// </summary>
        public static string MENU_FILE_SETTINGS
        {
            get
            {
                return "Menu.File.Settings";
            }
        }

        /// <summary>
        /// The calibration ids share the Menu.File.Calibration prefix, while the basemap load id
        /// sits beside them under Menu.File.Basemap.
        /// </summary>
        public static string MENU_FILE_CALIBRATION_SAVE
        {
            get
            {
                return "Menu.File.Calibration.Save";
            }
        }

        public static string MENU_FILE_CALIBRATION_LOAD
        {
            get
            {
                return "Menu.File.Calibration.Load";
            }
        }

        public static string MENU_FILE_BASEMAP_LOAD
        {
            get
            {
                return "Menu.File.Basemap.Load";
            }
        }

        public static string MENU_FILE_CALIBRATION_NOTES
        {
            get
            {
                return "Menu.File.Calibration.Notes";
            }
        }

        /// <summary>
        /// Undo and redo are the only ids under Menu.Edit.
        /// </summary>
        public static string MENU_EDIT_UNDO
        {
            get
            {
                return "Menu.Edit.Undo";
            }
        }

        public static string MENU_EDIT_REDO
        {
            get
            {
                return "Menu.Edit.Redo";
            }
        }

        /// <summary>
        /// From here through the PW protection entry, every value begins with Menu.Ecu. Several
        /// sub-groups end in .Enable or .Configure, which keeps an enable id and a configure id
        /// distinct within one sub-group.
        /// </summary>
        public static string MENU_ECU_CONNECT
        {
            get
            {
                return "Menu.Ecu.Connect";
            }
        }

        public static string MENU_ECU_DISCONNECT
        {
            get
            {
                return "Menu.Ecu.Disconnect";
            }
        }

        public static string MENU_ECU_AUTO_DETECT
        {
            get
            {
                return "Menu.Ecu.AutoDetect";
            }
        }

        public static string MENU_ECU_AUTOTUNE_ENABLE
        {
            get
            {
                return "Menu.Ecu.Autotune.Enable";
            }
        }

        public static string MENU_ECU_AUTOTUNE_CONFIGURE
        {
            get
            {
                return "Menu.Ecu.Autotune.Configure";
            }
        }

        public static string MENU_ECU_THROTTLE_CALIBRATION_CONFIGURE
        {
            get
            {
                return "Menu.Ecu.ThrottleCalibration.Configure";
            }
        }

        /// <summary>
        /// The value spells the sub-group as DBWCalibration, while the property name splits it as
        /// DBW_CALIBRATION; any comparison sees only the string value.
        /// </summary>
        public static string MENU_ECU_DBW_CALIBRATION_CONFIGURE
        {
            get
            {
                return "Menu.Ecu.DBWCalibration.Configure";
            }
        }

        public static string MENU_ECU_TRIGGER_LOGGING_ENABLE
        {
            get
            {
                return "Menu.Ecu.TriggerLogging.Enable";
            }
        }

        public static string MENU_ECU_FIRMWARE_ENABLE
        {
            get
            {
                return "Menu.Ecu.Firmware.Enable";
            }
        }

        public static string MENU_ECU_FACTORY_RESET
        {
            get
            {
                return "Menu.Ecu.FactoryReset";
            }
        }

        public static string MENU_ECU_RACE_UNLOCK
        {
            get
            {
                return "Menu.Ecu.RaceUnlock";
            }
        }

        public static string MENU_ECU_PW_PROTECTION
        {
            get
            {
                return "Menu.Ecu.PWProtection";
            }
        }

        /// <summary>
        /// Every Help id is three segments deep, with no further sub-group.
        /// </summary>
        public static string MENU_HELP_CONTENTS
        {
            get
            {
                return "Menu.Help.Contents";
            }
        }

        public static string MENU_HELP_DEF_UPDATES
        {
            get
            {
                return "Menu.Help.DefUpdates";
            }
        }

        public static string MENU_HELP_CALIBRATIONS_UPDATES
        {
            get
            {
                return "Menu.Help.CalibrationsUpdates";
            }
        }

        public static string MENU_HELP_UPDATES
        {
            get
            {
                return "Menu.Help.Updates";
            }
        }

        public static string MENU_HELP_RELEASE_NOTES
        {
            get
            {
                return "Menu.Help.ReleaseNotes";
            }
        }

        public static string MENU_HELP_ABOUT
        {
            get
            {
                return "Menu.Help.About";
            }
        }

        public static string MENU_LAYOUT_MANAGER
        {
            get
            {
                return "Menu.Layout.Manager";
            }
        }

        /// <summary>
        /// PC logging ids use the Pc sub-group. The playback ids below fold the action into one
        /// segment, such as PlaybackPlayPause, instead of adding another dotted level.
        /// </summary>
        public static string MENU_LOGGING_PC_ENABLE
        {
            get
            {
                return "Menu.Logging.Pc.Enable";
            }
        }

        public static string MENU_LOGGING_PC_CONFIGURE
        {
            get
            {
                return "Menu.Logging.Pc.Configure";
            }
        }

        public static string MENU_LOGGING_PC_ADD_MARKER
        {
            get
            {
                return "Menu.Logging.Pc.AddMarker";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_LOAD
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackLoad";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_PLAY_PAUSE
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackPlayPause";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_SMALL_FORWARD
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackSmallForward";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_BIG_FORWARD
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackBigForward";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_SMALL_BACKWARD
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackSmallBackward";
            }
        }

        public static string MENU_LOGGING_PC_PLAYBACK_BIG_BACKWARD
        {
            get
            {
                return "Menu.Logging.Pc.PlaybackBigBackward";
            }
        }

        /// <summary>
        /// The value writes OnBoard with a capital B, unlike the MENU_LOGGING_ONBOARD_ prefix of
        /// the property names.
        /// </summary>
        public static string MENU_LOGGING_ONBOARD_SETTIME
        {
            get
            {
                return "Menu.Logging.OnBoard.SetTime";
            }
        }

        public static string MENU_LOGGING_ONBOARD_CONFIGURE
        {
            get
            {
                return "Menu.Logging.OnBoard.Configure";
            }
        }

        public static string MENU_LOGGING_COMMS_LOG
        {
            get
            {
                return "Menu.Logging.Comms.Log";
            }
        }

        public static string LAYOUT_TAB_JUMP_NEXT
        {
            get
            {
                return "Layout.Tab.Jump.Next";
            }
        }

        public static string LAYOUT_TAB_JUMP_PREVIOUS
        {
            get
            {
                return "Layout.Tab.Jump.Previous";
            }
        }

        /// <summary>
        /// The last segment keeps an underscore, making this the only value here that contains one.
        /// </summary>
        public static string LAYOUT_WIDGET_JUMP_IGN_FUEL
        {
            get
            {
                return "Layout.Widget.Jump.Ign_Fuel";
            }
        }

        public static string LAYOUT_WIDGET_JUMP_NEXT
        {
            get
            {
                return "Layout.Widget.Jump.Next";
            }
        }

        public static string LAYOUT_WIDGET_JUMP_PREVIOUS
        {
            get
            {
                return "Layout.Widget.Jump.Previous";
            }
        }

        /// <summary>
        /// Unlike the members above, this is a writable field rather than a getter, and it holds a
        /// pattern rather than an id. The dots are escaped, so Layout.Tab.Jump.3 matches with 3 in
        /// group 1. Layout.Tab.Jump.Next does not match, because (\d+) needs digits. With no
        /// anchors, a match can also sit inside a longer string.
        /// </summary>
        public static string LAYOUT_TAB_JUMP_TO_NUMBER_REGEX = @"Layout\.Tab\.Jump\.(\d+)";
    }
}
