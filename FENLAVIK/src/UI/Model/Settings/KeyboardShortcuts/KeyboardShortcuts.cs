/*
 * Holds a keyboard shortcut set as three dictionaries keyed by Id, one each for groups, shortcuts
 * and menu shortcuts. It offers lookup, in-place replacement, diffing, merging and saving. Load
 * builds a fresh set in which each entry of this set merges with the entry of the same Id in
 * another set. Diff keeps only the entries that differ from another set, and Replace/ReplaceAll
 * swap in changed entries and raise a replaced event carrying the old and new values. Save writes
 * the set through XmlMapper, or deletes the target file when no shortcuts or menu shortcuts
 * remain.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Util.Xml;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	public class KeyboardShortcuts : IKeyboardShortcuts {

		/// <summary>
		/// Keyed by each entry's Id, so when the constructor or Load meets a repeated Id, only the
		/// last entry is kept.
		/// </summary>
		private Dictionary<String, IGroup> Groups { get; set; } = new Dictionary<String, IGroup>();
		private Dictionary<String, IShortcut> Shortcuts { get; set; } = new Dictionary<String, IShortcut>();
		private Dictionary<String, IMenuShortcut> MenuShortcuts { get; set; } = new Dictionary<String, IMenuShortcut>();

		/// <summary>
		/// Raised by Replace with (old, new) only when an existing entry with the same Id is
		/// swapped for an unequal one.
		/// </summary>
		public event EventHandler<Tuple<IShortcut, IShortcut>> ShortcutReplaced;
		public event EventHandler<Tuple<IMenuShortcut, IMenuShortcut>> MenuShortcutReplaced;

		/// <summary>
		/// A null list becomes a null array here, which the array constructor treats as empty.
		/// </summary>
		public KeyboardShortcuts(List<IGroup> groups, List<IShortcut> shortcuts, List<IMenuShortcut> menuShortcuts)
			: this ( groups?.ToArray(), shortcuts?.ToArray(), menuShortcuts?.ToArray() ) {
		}

		/// <summary>
		/// Null arrays are skipped, leaving that dictionary empty. For duplicate Ids the indexer
		/// assignment makes the last one win: two shortcuts with Id "copy" leave only the second.
		/// </summary>
		public KeyboardShortcuts(IGroup[] groups, IShortcut[] shortcuts, IMenuShortcut[] menuShortcuts) {
			// fill groups
			if (groups != null) {
				foreach (IGroup group in groups) {
					Groups[group.Id] = group;
				}
			}

			// fill shortcuts
			if (shortcuts != null) {
				foreach (IShortcut shortcut in shortcuts) {
					Shortcuts[shortcut.Id] = shortcut;
				}
			}
			// fill menushortcuts
			if (menuShortcuts != null) {
				foreach (IMenuShortcut menuShortcut in menuShortcuts) {
					MenuShortcuts[menuShortcut.Id] = menuShortcut;
				}
			}
		}

		/// <summary>
		/// Returns null instead of throwing when the id is absent.
		/// </summary>
		public IGroup GetGroup(string id) {
			IGroup result = null;
			Groups.TryGetValue(id, out result);
			return result;
		}

		public IShortcut GetShortcut(string id) {
			IShortcut result = null;
			this.Shortcuts.TryGetValue(id, out result);
			return result;
		}

		public IMenuShortcut GetMenuShortcut(string id) {
			IMenuShortcut result = null;
			MenuShortcuts.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Positions follow the enumeration order of the shortcut dictionary's Values. An index at
		/// or beyond Count returns null, so index 3 of three shortcuts gives null.
		/// </summary>
		public IShortcut GetShortcut(int index) {
			if (index < Shortcuts.Count) {
				return Shortcuts.Values.ElementAt(index);
			}
			return null;
		}

		/// <summary>
		/// Each call returns a new list, so callers can change it without touching this set.
		/// </summary>
		public List<IGroup> GetGroups() {
			return Groups.Values.ToList();
		}

		public List<IShortcut> GetShortcuts() {
			return this.Shortcuts.Values.ToList();
		}

		public List<IMenuShortcut> GetMenuShortcuts() {
			return this.MenuShortcuts.Values.ToList();
		}

		/// <summary>
		/// Replaces shortcuts and menu shortcuts but not groups. Returns true if at least one
		/// Replace changed something, since the results are OR-ed together.
		/// </summary>
		public bool ReplaceAll(IKeyboardShortcuts newer) {
			bool result = false;
			foreach (IShortcut shortcut in newer.GetShortcuts()) {
				result |= this.Replace(shortcut);
			}

			foreach (IMenuShortcut menuShortcut in newer.GetMenuShortcuts()) {
				result |= this.Replace(menuShortcut);
			}

			return result;
		}

		/// <summary>
		/// Only updates an Id that already exists here. A null argument, an unknown Id, or an entry
		/// equal to the current one returns false and raises no event.
		/// </summary>
		public bool Replace(IShortcut newer) {
			bool result = false;
			if (newer != null) {
				IShortcut oldshortcut = null;

				if (this.Shortcuts.TryGetValue(newer.Id, out oldshortcut) && oldshortcut != null && !oldshortcut.Equals(newer)) {
					this.Shortcuts[newer.Id] = newer;
					result = true;

					// The event fires after the dictionary is updated, so handlers already see the
					// new entry through GetShortcut.
					this.InvokeSafe<Tuple<IShortcut, IShortcut>>(this.ShortcutReplaced, this, new Tuple<IShortcut, IShortcut>(oldshortcut, newer));
				}
			}
			return result;
		}

		public bool Replace(IMenuShortcut newer) {
			bool result = false;
			if (newer != null) {
				IMenuShortcut oldMenushortcut = null;

				if (MenuShortcuts.TryGetValue(newer.Id, out oldMenushortcut) && oldMenushortcut != null && !oldMenushortcut.Equals(newer)) {
					MenuShortcuts[newer.Id] = newer;

					result = true;

					this.InvokeSafe<Tuple<IMenuShortcut, IMenuShortcut>>(this.MenuShortcutReplaced, this, new Tuple<IMenuShortcut, IMenuShortcut>(oldMenushortcut, newer));
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the groups, shortcuts and menu shortcuts of this object (here called oldKeyboardShortcuts)
		/// for which no equal entry exists in newObject.
		/// </summary>
		public KeyboardShortcuts Diff(IKeyboardShortcuts newObject) {
			IKeyboardShortcuts oldKeyboardShortcuts = this;

			Dictionary<string, IGroup> groups = new Dictionary<string, IGroup>();
			foreach (IGroup group in oldKeyboardShortcuts.GetGroups()) {
				groups[group.Id] = group;
			}

			foreach (IGroup group in newObject.GetGroups()) {
				IGroup oldGroup;
				// An entry survives only if newObject lacks its Id or holds an unequal value, and
				// Ids found only in newObject never enter the result. Example: if this set has
				// "copy"=Ctrl+C and "paste"=Ctrl+Shift+V while newObject has Ctrl+C and Ctrl+V,
				// only "paste" is kept.
				if (groups.TryGetValue(group.Id, out oldGroup) && oldGroup.Equals(group)) {
					groups.Remove(group.Id);  // remove if there is the same entry in the new shortcuts
				}
			}

			// menu shortcuts
			Dictionary<string, IMenuShortcut> menuShortcuts = new Dictionary<string, IMenuShortcut>();
			foreach (IMenuShortcut shortcut in oldKeyboardShortcuts.GetMenuShortcuts()) {
				menuShortcuts[shortcut.Id] = shortcut;
			}

			foreach (IMenuShortcut shortcut in newObject.GetMenuShortcuts()) {
				IMenuShortcut oldShortcut;
				if (menuShortcuts.TryGetValue(shortcut.Id, out oldShortcut) && oldShortcut.Equals(shortcut)) {
					menuShortcuts.Remove(shortcut.Id);  // remove if there is the same entry in the new shortcuts
				}
			}



			// shortcuts
			Dictionary<string, IShortcut> shortcuts = new Dictionary<string, IShortcut>();
			foreach (IShortcut shortcut in oldKeyboardShortcuts.GetShortcuts()) {
				shortcuts[shortcut.Id] = shortcut;
			}

			foreach (IShortcut shortcut in newObject.GetShortcuts()) {
				IShortcut oldShortcut;
				if (shortcuts.TryGetValue(shortcut.Id, out oldShortcut) && oldShortcut.Equals(shortcut)) {
					shortcuts.Remove(shortcut.Id);  // remove if there is the same entry in the new shortcuts
				}
			}

			// The result is a new set, and this set is left unchanged.
			return new KeyboardShortcuts(groups.Values.ToList(), shortcuts.Values.ToList(), menuShortcuts.Values.ToList());
		}

		public void Save(String path) {
			// Groups are not counted here, so a set that holds only groups still deletes the file.
			if (this.GetShortcuts().Count() == 0 && this.GetMenuShortcuts().Count() == 0) {
				if (File.Exists(path)) {
					//  nothing to save so the file should be removed
					File.Delete(path);
				}
			} else {
				string dir = Path.GetDirectoryName(path);
				if (!Directory.Exists(dir)) {
					Directory.CreateDirectory(dir);
				}
				// The directory is created first so the XML file can be written into it.
				XmlHelper.CreateXML(XmlMapper.ToXml(this), path);
			}

		}

		/// <summary>
		/// Uses this set as the base. Every entry here is kept and takes data from localObject's
		/// entry of the same Id through its own Load, while Ids present only in localObject are
		/// dropped. A null localObject passes null to each entry's Load.
		/// </summary>
		public virtual IKeyboardShortcuts Load(IKeyboardShortcuts localObject) {
			Dictionary<String, IGroup> groups = new Dictionary<String, IGroup>();
			Dictionary<String, IShortcut> shortcuts = new Dictionary<String, IShortcut>();
			Dictionary<String, IMenuShortcut> menuShortcuts = new Dictionary<String, IMenuShortcut>();

			foreach (IGroup group in GetGroups()) {
				groups[group.Id] = group.Load(localObject?.GetGroup(group.Id));
			}

			foreach (IShortcut shortcut in GetShortcuts()) {
				shortcuts[shortcut.Id] = shortcut.Load(localObject?.GetShortcut(shortcut.Id));
			}

			foreach (IMenuShortcut shortcut in GetMenuShortcuts()) {
				menuShortcuts[shortcut.Id] = shortcut.Load(localObject?.GetMenuShortcut(shortcut.Id));
			}

			return new KeyboardShortcuts(groups.Values.ToList(), shortcuts.Values.ToList(), menuShortcuts.Values.ToList());
		}
		/// <summary>
		/// Hands this set to the visitor's Visit overload for KeyboardShortcuts, which XmlMapper
		/// uses to build the XML object.
		/// </summary>
		public virtual T Accept<T>(IKeyboardShortcutsVisitor<T> visitor) {
			return visitor.Visit(this);
		}

	}
}
