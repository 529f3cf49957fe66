/*
 * Models a shortcut that may carry several key combos and is never changed in place: each edit
 * method copies the current combos into a new list, changes the copy and builds a new Shortcut
 * with the same Id, name, description and group. Load merges a default with a user's local entry
 * for the same Id.
 */
using System.Collections.Generic;
using System.Linq;


namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	/// <summary>
	/// Immutable shortcut with any number of combos; each change returns a new instance.
	/// </summary>
	public class Shortcut : BasicShortcut, IShortcut {

		public Shortcut(string id, string name, string description, string groupId, IList<IKeyCombo> keys)
			: base(id, name, description, groupId, keys) {
		}

		public virtual IShortcut RemoveKeyComboAt(int index) {
			List<IKeyCombo> shortcuts = this.KeyCombos.ToList();
			// An index at or past the count leaves the combos as they are, yet a new instance is
			// still returned.
			if (shortcuts.Count > index) {
				shortcuts.RemoveAt(index);
			}
			return new Shortcut(this.Id, this.Name, this.Description, this.GroupId, shortcuts);
		}

		public virtual IShortcut ClearKeyCombos() {
			return new Shortcut(this.Id, this.Name, this.Description, this.GroupId, null);
		}

		public virtual IShortcut AddKeyCombo(bool ctrl, bool alt, bool shift, int keyValue) {
			// ToList builds a new list, so adding to it leaves this instance's combos untouched.
			List<IKeyCombo> shortcuts = this.KeyCombos.ToList();
			shortcuts.Add(new KeyCombo(ctrl, alt, shift, keyValue));
			return new Shortcut(this.Id, this.Name, this.Description, this.GroupId, shortcuts);
		}

		/// <summary>
		/// A non-null local entry replaces every default combo, even when it has none; otherwise
		/// the defaults are copied.
		/// </summary>
		public virtual IShortcut Load(IShortcut localObject) {
			IList<IKeyCombo> keys = new List<IKeyCombo>();
			if (localObject != null) {
				foreach (IKeyCombo keyCombo in localObject.GetKeyCombos()) {
					// Each combo is rebuilt as a new KeyCombo, so the result shares no combo
					// objects with either source.
					keys.Add(new KeyCombo(keyCombo.Control, keyCombo.Alt, keyCombo.Shift, keyCombo.KeyValue));
				}
			}
			else {
				foreach (IKeyCombo keyCombo in this.GetKeyCombos()) {
					keys.Add(new KeyCombo(keyCombo.Control, keyCombo.Alt, keyCombo.Shift, keyCombo.KeyValue));
				}
			}
			return new Shortcut(this.Id, this.Name, this.Description, this.GroupId, keys);
		}
		public override T Accept<T>(IKeyboardShortcutsVisitor<T> visitor) {
			return visitor.Visit(this);
		}
	}
}
