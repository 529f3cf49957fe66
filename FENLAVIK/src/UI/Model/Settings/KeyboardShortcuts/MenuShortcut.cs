/*
 * A menu shortcut holds at most one key combo, and every editing method returns a new MenuShortcut
 * rather than changing this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	public class MenuShortcut : BasicShortcut, IMenuShortcut {


		public MenuShortcut(string id, string name, string description, string groupId, IList<IKeyCombo> keys)
			: base(id, name, description, groupId, keys) {

			// Because more than one combo is rejected here, AddKeyCombo on a shortcut that already
			// has a combo, or AssignKeyCombos with two combos, throws ArgumentException from this
			// constructor.
			if (keys != null && keys.Count > 1) {
				throw new ArgumentException("Menu shortcut is not valid.");
			}
		}

		public virtual IMenuShortcut RemoveKeyComboAt(int index) {
			List<IKeyCombo> shortcuts = this.KeyCombos.ToList();
			// An index past the end is ignored, and an unchanged copy is returned.
			if (shortcuts.Count > index) {
				shortcuts.RemoveAt(index);
			}
			return new MenuShortcut(this.Id, this.Name, this.Description, this.GroupId, shortcuts);
		}

		public virtual IMenuShortcut ClearKeyCombos() {
			return new MenuShortcut(this.Id, this.Name, this.Description, this.GroupId, null);
		}

		public virtual IMenuShortcut AddKeyCombo(bool ctrl, bool alt, bool shift, int keyValue) {
			List<IKeyCombo> shortcuts = this.KeyCombos.ToList();
			shortcuts.Add(new KeyCombo(ctrl, alt, shift, keyValue));
			return new MenuShortcut(this.Id, this.Name, this.Description, this.GroupId, shortcuts);
		}

		public IMenuShortcut AssignKeyCombos(params IKeyCombo[] keyCombo) {
			List<IKeyCombo> shortcuts = new List<IKeyCombo>();
			shortcuts.AddRange(keyCombo);

			return new MenuShortcut(this.Id, this.Name, this.Description, this.GroupId, shortcuts);
		}

		public override T Accept<T>(IKeyboardShortcutsVisitor<T> visitor) {
			return visitor.Visit(this);
		}
		/// <summary>
		/// KeyboardShortcuts.Load calls this with the user's entry of the same Id. When one is
		/// given, its key combos replace this one's even if it has none, while id, name,
		/// description and group always come from this object. Combos are rebuilt as new KeyCombo
		/// instances.
		/// </summary>
		public virtual IMenuShortcut Load(IMenuShortcut localObject) {
			IList<IKeyCombo> keys = new List<IKeyCombo>();
			if (localObject != null) {
				foreach (IKeyCombo keyCombo in localObject.GetKeyCombos()) {
					keys.Add(new KeyCombo(keyCombo.Control, keyCombo.Alt, keyCombo.Shift, keyCombo.KeyValue));
				}
			}
			else {
				foreach (IKeyCombo keyCombo in this.GetKeyCombos()) {
					keys.Add(new KeyCombo(keyCombo.Control, keyCombo.Alt, keyCombo.Shift, keyCombo.KeyValue));
				}
			}
			return new MenuShortcut(this.Id, this.Name, this.Description, this.GroupId, keys);
		}
		
	}
}
