/*
 * Central list of folder and file names and of the absolute paths built from them. Every path
 * hangs off PROGRAM_DATA, a fixed two-level folder under the machine-wide common application data
 * folder. Each path is built once, when the class is first used. The const names are copied into
 * calling code when it is compiled, whereas the static readonly paths are read at run time.
 */
using System;
using System.IO;

namespace FENLAVIK.Util.Config
{
    public static class Defaults
    {
        #region Folder & File Names
        public const string RESOURCES_FOLDER_NAME = "resources";
        public const string PREFERENCES_FOLDER_NAME = "preferences";
        public const string AUTOTUNE_PREFERENCES_FILE_NAME = "AutotunePrefs.xml";
        public const string LAYOUTS_FOLDER_NAME = "layouts";
        public const string LAYOUTS_EXTENSION = ".xml";
        public const string CALIBRATION_EXTENSION = ".mecal";
        public const string DEF_EXTENSION = ".medef";
        public const string MELAYOUTS_FOLDER_NAME = "melayouts";
        public const string MELAYOUTS_EXTENSION = ".melayout";
        public const string DEFAULT_LAYOUT_NAME_WITHOUT_EXTENSION = "Layout";
        /// <summary>
        /// Only a name; no path for this file is built here.
        /// </summary>
        public const string PC_LOGGING_INFO_FILE_NAME = "LoggingInfo.xml";
        public const string PC_OLD_LOGGING_PREFERENCES_FILE_NAME = "Logger.xml";
        public const string PC_LOGGING_PREFERENCES_FILE_NAME = "PcLoggingConfig.xml";
        public const string SETTINGS_FOLDER_NAME = "settings";
        public const string SETTINGS_FEEDBACKS_FILE_NAME = "FeedbackSettings.xml";
        public const string SETTINGS_SHORTCUTS_FILE_NAME = "KeyboardShortcutsSettings.xml";
        public const string LIVE_DASH_CARDS_FILE_NAME = "LiveDashCards.xml";
        public const string NAVIGATION_FAVORITES_FILE_NAME = "NavigationFavorites.xml";
        #endregion Folder & File Names

        #region Paths
        /// <summary>
        /// Static readonly fields are initialised in the order they appear, so each path must be
        /// declared below the fields it combines. A path placed above its sources would see null,
        /// and Path.Combine would throw while the type initialises.
        /// </summary>
        public static readonly string PROGRAM_DATA = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sample Vendor Co", "FENLAVIK");

        public static readonly string RESOURCES_FOLDER_PATH = Path.Combine(PROGRAM_DATA, RESOURCES_FOLDER_NAME);
        public static readonly string PREFERENCES_FOLDER_PATH = Path.Combine(PROGRAM_DATA, PREFERENCES_FOLDER_NAME);
        /// <summary>
        /// Example: PROGRAM_DATA\preferences\AutotunePrefs.xml.
        /// </summary>
        public static readonly string AUTOTUNE_PREFERENCES_FILE_PATH = Path.Combine(PREFERENCES_FOLDER_PATH, AUTOTUNE_PREFERENCES_FILE_NAME);

        /// <summary>
        /// Unlike the names above, these folder names are static readonly rather than const, so
        /// callers read them at run time.
        /// </summary>
        public static readonly string USER_PRESETS_FOLDER_NAME = "presets";
        public static readonly string USER_PRESETS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, USER_PRESETS_FOLDER_NAME);

        public static readonly string USER_DEFS_FOLDER_NAME = "defs";
        public static readonly string USER_DEFS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, USER_DEFS_FOLDER_NAME);

        public static readonly string USER_CALIBS_FOLDER_NAME = "calibs";
        public static readonly string USER_CALIBS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, USER_CALIBS_FOLDER_NAME);

        public static readonly string RESOURCES_DEFS_FOLDER_NAME = "Defs";
        /// <summary>
        /// Same folder as RESOURCES_FOLDER_PATH\Defs. It is separate from the user defs folder,
        /// which sits directly under PROGRAM_DATA and is named in lower case.
        /// </summary>
        public static readonly string RESOURCES_DEFS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, RESOURCES_FOLDER_NAME, RESOURCES_DEFS_FOLDER_NAME);

        public static readonly string LAYOUTS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, LAYOUTS_FOLDER_NAME);

        public static readonly string BACKUP_CALIBRATION_FILE_NAME = "FENLAVIK_calib.mecal";
        /// <summary>
        /// Example: PROGRAM_DATA\calibs\FENLAVIK_calib.mecal, inside the user calibrations folder.
        /// </summary>
        public static readonly string BACKUP_CALIBRATION_FILE_PATH = Path.Combine(USER_CALIBS_FOLDER_PATH, BACKUP_CALIBRATION_FILE_NAME);
        /// <summary>
        /// Nested inside LAYOUTS_FOLDER_PATH, giving PROGRAM_DATA\layouts\melayouts.
        /// </summary>
        public static readonly string MELAYOUTS_FOLDER_PATH = Path.Combine(PROGRAM_DATA, LAYOUTS_FOLDER_NAME, MELAYOUTS_FOLDER_NAME);
        /// <summary>
        /// Evaluates to "Layout.melayout", a bare file name with no folder.
        /// </summary>
        public static readonly string DEFAULT_LAYOUT_NAME = DEFAULT_LAYOUT_NAME_WITHOUT_EXTENSION + MELAYOUTS_EXTENSION;

        /// <summary>
        /// The old and the current logging preferences files sit side by side in the preferences
        /// folder under different names.
        /// </summary>
        public static readonly string PC_OLD_LOGGING_PREFERENCES_FILE_PATH = Path.Combine(PREFERENCES_FOLDER_PATH, PC_OLD_LOGGING_PREFERENCES_FILE_NAME);
        public static readonly string PC_LOGGING_PREFERENCES_FILE_PATH = Path.Combine(PREFERENCES_FOLDER_PATH, PC_LOGGING_PREFERENCES_FILE_NAME);

        /// <summary>
        /// Settings sit one level below preferences, so the feedback file resolves to
        /// PROGRAM_DATA\preferences\settings\FeedbackSettings.xml.
        /// </summary>
        public static readonly string SETTINGS_FOLDER_PATH = Path.Combine(PREFERENCES_FOLDER_PATH , SETTINGS_FOLDER_NAME);
        public static readonly string SETTINGS_FEEDBACKS_FILE_PATH = Path.Combine(SETTINGS_FOLDER_PATH, SETTINGS_FEEDBACKS_FILE_NAME);
        public static readonly string SETTINGS_SHORTCUTS_FILE_PATH = Path.Combine(SETTINGS_FOLDER_PATH, SETTINGS_SHORTCUTS_FILE_NAME);

        /// <summary>
        /// Per-DEF live dash cards and tree favourites, for example
        /// PROGRAM_DATA\preferences\LiveDashCards.xml.
        /// </summary>
        public static readonly string LIVE_DASH_CARDS_FILE_PATH = Path.Combine(PREFERENCES_FOLDER_PATH, LIVE_DASH_CARDS_FILE_NAME);
        /// <summary>
        /// Example: PROGRAM_DATA\preferences\NavigationFavorites.xml.
        /// </summary>
        public static readonly string NAVIGATION_FAVORITES_FILE_PATH = Path.Combine(PREFERENCES_FOLDER_PATH, NAVIGATION_FAVORITES_FILE_NAME);
        #endregion Paths
    }
}
