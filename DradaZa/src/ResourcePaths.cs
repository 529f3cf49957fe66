/*
 * Holds the relative paths of the resources embedded in the assembly, as strings ready for the
 * ResourceHelper methods that run FormatResourceName on their argument. FormatResourceName turns
 * them into manifest names by turning separators into dots and putting the assembly name in front.
 * Some fields are whole file paths and others are folder prefixes. The image fields are built by
 * appending a file name to one of those prefixes.
 */
namespace DradaZa
{
    /// <summary>
    /// Static field initializers run in textual order, so each folder prefix must stay declared
    /// above the fields built from it. If RECORD_RED_IMG moved above PLAYBACK_STRIP_ICONS_PATH, it
    /// would read the prefix while it is still null and end up as just "RecordRed_96.png".
    /// </summary>
    public static class ResourcePaths
    {
        /// <summary>
        /// FormatResourceName strips the leading backslash and then splits the path on the
        /// separators. For example, @"\Logging\Pc\LoggingConfig.xml" becomes the segments Logging,
        /// Pc and LoggingConfig.xml, and then "&lt;assembly name&gt;.Logging.Pc.LoggingConfig.xml".
        /// The file name is the last segment and is not sanitized, so the dots inside it are kept.
        /// </summary>
        public static readonly string PC_LOGGING_XML = @"\Logging\Pc\LoggingConfig.xml";
        public static readonly string FEEDBACKS_SETTINGS_XML = @"\Settings\Feedbacks\FeedbacksSettings.xml";
        public static readonly string SHORTCUTS_SETTINGS_XML = @"\Settings\KeyboardShortcuts\KeyboardShortcutsSettings.xml";
        public static readonly string SOFTWARE_RELEASE_NOTES_XML = @"\ReleaseNotes\SoftwareReleaseNotes.xml";
        public static readonly string FIRMWARE_RELEASE_NOTES_XML = @"\ReleaseNotes\FirmwareReleaseNotes.xml";
        public static readonly string DEFS_XML = @"\Defs\defs.xml";
        public static readonly string CALIBRATIONS_XML = @"\Calibrations\calibrations.xml";
        public static readonly string LAYOUTS_XML = @"\Layouts\layouts.xml";
        public static readonly string LAYOUT = @"\Layouts\WidescreenLayout.melayout";
        public static readonly string DASH_LAYOUT = @"\Layouts\DashLayout.melayout";

        /// <summary>
        /// Each prefix ends in a backslash so that appending a file name gives a full path without
        /// adding a separator. Given to ListEmbeddedResources as a folder, "Icons\Tree\" splits
        /// into Icons, Tree and an empty last segment. That joins to "&lt;assembly
        /// name&gt;.Icons.Tree.", which already ends with the dot that ListEmbeddedResources would
        /// otherwise append.
        /// </summary>
        public static readonly string TREE_ICONS_PATH = @"Icons\Tree\";
        public static readonly string NODES_ICONS_PATH = @"Icons\Nodes\";
        public static readonly string NODES_CATEGORIES_PATH = @"Icons\Nodes\Categories\";
        public static readonly string SETTINGS_ICONS_PATH = @"Icons\Settings\";
        public static readonly string GENERIC_ICONS_PATH = @"Icons\Generic\";
        public static readonly string PLAYBACK_STRIP_ICONS_PATH = @"Icons\PlaybackStrip\";
        
        /// <summary>
        /// Concatenation gives @"Icons\PlaybackStrip\RecordRed_96.png", which has no leading
        /// separator. FormatResourceName accepts this form the same way as the backslash-led paths
        /// above.
        /// </summary>
        public static readonly string RECORD_RED_IMG = PLAYBACK_STRIP_ICONS_PATH + "RecordRed_96.png";
        public static readonly string RECORD_GRAY_IMG = PLAYBACK_STRIP_ICONS_PATH + "RecordGray_96.png";
        public static readonly string RECORD_LEFT_IMG = PLAYBACK_STRIP_ICONS_PATH + "Left_96.png";
        public static readonly string RECORD_DOUBLE_LEFT_IMG = PLAYBACK_STRIP_ICONS_PATH + "DoubleLeft_96.png";
        public static readonly string RECORD_PLAY_IMG = PLAYBACK_STRIP_ICONS_PATH + "Play_96.png";
        public static readonly string RECORD_PAUSE_IMG = PLAYBACK_STRIP_ICONS_PATH + "Pause_96.png";
        public static readonly string RECORD_RIGHT_IMG = PLAYBACK_STRIP_ICONS_PATH + "Right_96.png";
        public static readonly string RECORD_DOUBLE_RIGHT_IMG = PLAYBACK_STRIP_ICONS_PATH + "DoubleRight_96.png";
        

        public static readonly string SENSORS_IMG = TREE_ICONS_PATH + "sensors.png";
        public static readonly string OUTPUTS_IMG = TREE_ICONS_PATH + "outputs.png";
        public static readonly string IGNITION_IMG = TREE_ICONS_PATH + "ignition.png";
        public static readonly string FUEL_IMG = TREE_ICONS_PATH + "fuel.png";
        public static readonly string SYSTEM_IMG = TREE_ICONS_PATH + "system.png";
        /// <summary>
        /// IDLE_IMG points to the same file as SYSTEM_IMG, so both resolve to one manifest name.
        /// </summary>
        public static readonly string IDLE_IMG = TREE_ICONS_PATH + "system.png";

        public static readonly string DATA_IMG = NODES_ICONS_PATH + "data.png";
        public static readonly string TABLE_IMG = NODES_ICONS_PATH + "table.png";
        public static readonly string DRIVER_IMG = NODES_ICONS_PATH + "driver.png";

        public static readonly string INPUTS_CATEG_IMG = NODES_CATEGORIES_PATH + "inputs.png";
        public static readonly string DIAG_CATEG_IMG = NODES_CATEGORIES_PATH + "diagnostics.png";
        public static readonly string INJECTION_CATEG_IMG = NODES_CATEGORIES_PATH + "injection.png";
        public static readonly string DBW_CATEG_IMG = NODES_CATEGORIES_PATH + "dbw.png";
        public static readonly string GENERIC_CATEG_IMG = NODES_CATEGORIES_PATH + "generic.png";
        public static readonly string SYSTEM_CATEG_IMG = NODES_CATEGORIES_PATH + "system.png";
        public static readonly string MOTORSPORT_CATEG_IMG = NODES_CATEGORIES_PATH + "motorsport.png";
        public static readonly string IGNITION_CATEG_IMG = NODES_CATEGORIES_PATH + "ignition.png";
        public static readonly string KNOCK_CATEG_IMG = NODES_CATEGORIES_PATH + "knock.png";
        public static readonly string ENV_CATEG_IMG = NODES_CATEGORIES_PATH + "environmental.png";
        public static readonly string LIMITERS_CATEG_IMG = NODES_CATEGORIES_PATH + "limiters.png";
        public static readonly string IDLE_CATEG_IMG = NODES_CATEGORIES_PATH + "idle.png";
        public static readonly string LAMBDA_CATEG_IMG = NODES_CATEGORIES_PATH + "lambda.png";
        /// <summary>
        /// INT_WB_CATEG_IMG and LAMBDA_CATEG_IMG name the same lambda.png resource.
        /// </summary>
        public static readonly string INT_WB_CATEG_IMG = NODES_CATEGORIES_PATH + "lambda.png";
        public static readonly string STARTUP_CATEG_IMG = NODES_CATEGORIES_PATH + "startup.png";
        public static readonly string BOOST_CATEG_IMG = NODES_CATEGORIES_PATH + "boost.png";
        public static readonly string VVT_CATEG_IMG = NODES_CATEGORIES_PATH + "vvt.png";
        public static readonly string LOGGING_CATEG_IMG = NODES_CATEGORIES_PATH + "datalogging.png";
        public static readonly string CAN_CATEG_IMG = NODES_CATEGORIES_PATH + "can.png";
        public static readonly string CUSTOM_CATEG_IMG = NODES_CATEGORIES_PATH + "custom.png";
        public static readonly string OIL_CATEG_IMG = NODES_CATEGORIES_PATH + "oil.png";
        public static readonly string EGT_CATEG_IMG = NODES_CATEGORIES_PATH + "egt.png";
        public static readonly string PROTECTION_CATEG_IMG = NODES_CATEGORIES_PATH + "protection.png";
        public static readonly string GEAR_CATEG_IMG = NODES_CATEGORIES_PATH + "gearshift.png";
        public static readonly string HRTS_CATEG_IMG = NODES_CATEGORIES_PATH + "hrts.png";

        /// <summary>
        /// These icons are SVG files, so code that reads them gets SVG markup rather than PNG
        /// bitmap data.
        /// </summary>
        public static readonly string ALARM_SETTINGS_IMG = SETTINGS_ICONS_PATH + "alarm.svg";
        public static readonly string GENERAL_SETTINGS_IMG = SETTINGS_ICONS_PATH + "settings.svg";
        public static readonly string KEYBOARD_SETTINGS_IMG = SETTINGS_ICONS_PATH + "keyboard.svg";

        public static readonly string USB_PEN_IMG1 = GENERIC_ICONS_PATH + "usb_pen1.svg";
        public static readonly string USB_PEN_IMG2 = GENERIC_ICONS_PATH + "usb_pen2.svg";


        public static readonly string CHIP_IMG1 = SETTINGS_ICONS_PATH + "chip.svg";
    }
}
