/*
 * Owns the default shortcut set read from an embedded XML resource and the user set derived from
 * it. The constructor merges an optional user XML file into the defaults. Save applies edits to
 * the user set and writes only the entries that differ from the defaults.
 */
using System.IO;

using FENLAVIK.Util.Config;
using FENLAVIK.Util.Xml;


namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	public class KeyboardShortcutsSettingsModel : IKeyboardShortcutsSettingsModel {

		private KeyboardShortcuts DefaultKeyboardShortcuts { get; set; }
		private KeyboardShortcuts UserKeyboardShortcuts { get; set; }

		public IKeyboardShortcuts KeyboardShortcuts => UserKeyboardShortcuts;


		public KeyboardShortcutsSettingsModel() {
			using (Stream stream = DradaZa.ResourceHelper.GetEmbeddedResourceAsStream(DradaZa.ResourcePaths.SHORTCUTS_SETTINGS_XML)) {
				DefaultKeyboardShortcuts = XmlMapper.FromXml(XmlHelper.CreateObjectFromStream<Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings>(stream));
			}

			IKeyboardShortcuts userSetting = null;
			if (File.Exists(Defaults.SETTINGS_SHORTCUTS_FILE_PATH)) {
				userSetting = XmlMapper.FromXml(XmlHelper.CreateObjectFromFile<Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings>(Defaults.SETTINGS_SHORTCUTS_FILE_PATH));
			}

			// Defaults are the base, so shortcuts missing from the user file keep their defaults.
			// A missing file passes null.
			UserKeyboardShortcuts = DefaultKeyboardShortcuts.Load(userSetting) as KeyboardShortcuts;
		}

		public void Save(IKeyboardShortcuts newKeyboardShortcuts) {
			UserKeyboardShortcuts.ReplaceAll(newKeyboardShortcuts);
			// When nothing differs from the defaults, KeyboardShortcuts.Save deletes the user
			// file.
			UserKeyboardShortcuts.Diff(DefaultKeyboardShortcuts).Save(Defaults.SETTINGS_SHORTCUTS_FILE_PATH);
		}
	}
}
