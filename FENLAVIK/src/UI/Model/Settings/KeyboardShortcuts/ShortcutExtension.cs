/*
 * Bridges key combos and WinForms menu keys. A static list of every combo representable by the
 * System.Windows.Forms.Shortcut enum serves as the set of combos a menu item can show, and helpers
 * map combos to Shortcut or Keys values. The modifier bits used match Keys.Shift (0x10000),
 * Keys.Control (0x20000) and Keys.Alt (0x40000).
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	internal static class ShortcutExtension {

		static List<IKeyCombo> validKeyCombos;

		static ShortcutExtension() {
			validKeyCombos = new List<IKeyCombo>();

			// Shortcut.None is included too, giving a combo with no modifiers and key value 0.
			foreach (System.Windows.Forms.Shortcut value in Enum.GetValues(typeof(System.Windows.Forms.Shortcut))) {
				validKeyCombos.Add(value.ToKeyCombo());
			}
		}


		public static IList<IKeyCombo> ValidMenuKeyCombos(this IBasicShortcut shortcut) {
			// Returns a copy so callers cannot alter the shared list; the shortcut argument is not
			// used.
			return validKeyCombos.ToList();
		}

		public static bool ValidAsMenuShortcut(this IBasicShortcut shortcut) {
			bool result = false;
			// No combo counts as valid, one combo must match a Shortcut value, and two or more are
			// invalid. Contains compares using IKeyCombo's Equals.
			if (shortcut.GetKeyCombos().Count() == 0) {
				result = true;
			}
			else if (shortcut.GetKeyCombos().Count() == 1) {
				result = validKeyCombos.Contains(shortcut.GetKeyCombos()[0]);
			}
			return result;
		}

		public static bool ValidAsMenu(this IKeyCombo combo) {
			return validKeyCombos.Contains(combo);
		}

		public static System.Windows.Forms.Shortcut ToMenuShortcut(this IKeyCombo combo) {
			int shortcutValue = combo.KeyValue;
			// Example: Control with key value 0x41 gives 0x20041, which is Shortcut.CtrlA. A sum
			// not defined in the enum yields Shortcut.None.
			shortcutValue |= combo.Control ? 0x00020000 : 0;
			shortcutValue |= combo.Alt ? 0x00040000 : 0;
			shortcutValue |= combo.Shift ? 0x00010000 : 0;

			System.Windows.Forms.Shortcut result = System.Windows.Forms.Shortcut.None;
			if (Enum.IsDefined(typeof(System.Windows.Forms.Shortcut), shortcutValue)) {
				result = (System.Windows.Forms.Shortcut)shortcutValue;
			}
			return result;
		}

		public static Keys ToKeys(this IKeyCombo combo) {
			Keys result = Keys.None;
			result = result | (combo.Control ? Keys.Control : Keys.None);
			result = result | (combo.Alt ? Keys.Alt : Keys.None);
			result = result | (combo.Shift ? Keys.Shift : Keys.None);

			// A key value that is not a defined Keys member is dropped, leaving only the modifier
			// flags.
			if (Enum.IsDefined(typeof(Keys), combo.KeyValue)) {
				result = result | (Keys)combo.KeyValue;
			}
			return result;
		}

		public static System.Windows.Forms.Shortcut ToMenuShortcut(this IMenuShortcut shortcut) {
			System.Windows.Forms.Shortcut result = System.Windows.Forms.Shortcut.None;

			// A menu shortcut with no combo maps to None.
			if (shortcut.GetKeyCombos().Count == 1) {
				result = ToMenuShortcut(shortcut.GetKeyCombos()[0]);
			}
			return result;
		}

		public static Keys ToKeys(this IMenuShortcut shortcut) {
			Keys result = Keys.None;
			if (shortcut.GetKeyCombos().Count == 1) {
				result = ToKeys(shortcut.GetKeyCombos()[0]);
			}
			return result;
		}


		private static IKeyCombo ToKeyCombo(this System.Windows.Forms.Shortcut shortcut) {
			System.Windows.Forms.Shortcut value = shortcut;
			int ctrlValue = 0x00020000;
			int shiftValue = 0x00010000;
			int altValue = 0x00040000;

			bool Control = false;
			bool Alt = false;
			bool Shift = false;


			// detect modifier keys
			if ((value & (System.Windows.Forms.Shortcut)ctrlValue) == (System.Windows.Forms.Shortcut)ctrlValue) {
				Control = true;
			}

			if ((value & (System.Windows.Forms.Shortcut)shiftValue) == (System.Windows.Forms.Shortcut)shiftValue) {
				Shift = true;
			}

			if ((value & (System.Windows.Forms.Shortcut)altValue) == (System.Windows.Forms.Shortcut)altValue) {
				Alt = true;
			}

			// The low 16 bits hold the key code, so 0x20041 gives Control and key 0x41.
			int keyValue = ((int)value & 0xFFFF);
			return new KeyCombo(Control, Alt, Shift, keyValue);
		}
	}
}
