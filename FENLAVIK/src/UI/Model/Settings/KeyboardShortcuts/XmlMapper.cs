/*
 * Converts between the shortcut model and the XML settings classes by implementing both visitor
 * interfaces. FromXml walks an XML settings object and builds KeyboardShortcuts, Shortcut,
 * MenuShortcut, Group and KeyCombo objects, and ToXml walks the model the other way. Each Visit
 * method maps one type, recurses into children through Accept(this), and returns null for a null
 * input; results are typed object and are cast by the caller. Model-to-XML writes only ids and key
 * combos, so reading a saved file back relies on the default set's Load to supply names,
 * descriptions and group ids.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
	public class XmlMapper : Xml.Model.Settings.KeyboardShortcuts.IKeyboardShortcutsVisitor, IKeyboardShortcutsVisitor  {
		/// <summary>
		/// One shared instance with no state serves all conversions.
		/// </summary>
		static readonly XmlMapper INSTANCE = new XmlMapper();

		public static Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings ToXml(KeyboardShortcuts ks) {
			return ks.Accept(INSTANCE) as Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings;
		}

		public static KeyboardShortcuts FromXml(Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings xmlObject) {
			return xmlObject.Accept(INSTANCE ) as KeyboardShortcuts;
		}


		public object Visit(Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings xmlObject) {
			KeyboardShortcuts result = null;
			if (xmlObject != null) {
				List<IGroup> groups = new List<IGroup>();
				// Each child's Accept dispatches back to the matching Visit overload below, and
				// its object result is cast to the model type.
				foreach (Xml.Model.Settings.KeyboardShortcuts.Group group in xmlObject.Groups) {
					groups.Add((Group)group.Accept(this));
				}

				List<IShortcut> shortcuts = new List<IShortcut>();
				foreach (Xml.Model.Settings.KeyboardShortcuts.Shortcut shortcut in xmlObject.Shortcuts) {
					shortcuts.Add((Shortcut)shortcut.Accept(this));
				}

				List<IMenuShortcut> menuShortcuts = new List<IMenuShortcut>();
				foreach (Xml.Model.Settings.KeyboardShortcuts.MenuShortcut shortcut in xmlObject.MenuShortcuts) {
					menuShortcuts.Add((MenuShortcut)shortcut.Accept(this));
				}
				result = new KeyboardShortcuts(groups, shortcuts, menuShortcuts);
			}
			return result;
		}
		public object Visit(Xml.Model.Settings.KeyboardShortcuts.Shortcut xmlObject) {
			Shortcut result = null;
			if (xmlObject != null) {
				List<IKeyCombo> keyCombos = new List<IKeyCombo>();
				foreach (Xml.Model.Settings.KeyboardShortcuts.KeyCombo keyCombo in xmlObject.KeyCombos) {
					keyCombos.Add((KeyCombo)keyCombo.Accept(this));
				}
				// All five shortcut fields are read here, though the reverse mapping writes only
				// Id and key combos.
				result = new Shortcut(xmlObject.Id, xmlObject.Name, xmlObject.Description, xmlObject.GroupId, keyCombos);
			}
			return result;
		}
		public object Visit(Xml.Model.Settings.KeyboardShortcuts.MenuShortcut xmlObject) {
			MenuShortcut result = null;
			if (xmlObject != null) {
				List<IKeyCombo> keyCombos = new List<IKeyCombo>();
				foreach (Xml.Model.Settings.KeyboardShortcuts.KeyCombo keyCombo in xmlObject.KeyCombos) {
					keyCombos.Add((KeyCombo)keyCombo.Accept(this));
				}
				result = new MenuShortcut(xmlObject.Id, xmlObject.Name, xmlObject.Description, xmlObject.GroupId, keyCombos);
			}
			return result;
		}
		/// <summary>
		/// Key combos map field for field in both directions, so a combo survives a save and reload
		/// unchanged.
		/// </summary>
		public object Visit(Xml.Model.Settings.KeyboardShortcuts.KeyCombo xmlObject) {
			KeyCombo result = null;
			if (xmlObject != null) {
				result = new KeyCombo(xmlObject.Control, xmlObject.Alt, xmlObject.Shift, xmlObject.KeyValue);
			}
			return result;
		}
		public object Visit(Xml.Model.Settings.KeyboardShortcuts.Group xmlObject) {
			Group result = null;
			if (xmlObject != null) {
				// SvgImage is read from XML, but Visit(Group) does not write it back.
				result = new Group(xmlObject.Id, xmlObject.Name, xmlObject.Description, xmlObject.SvgImage);
			}
			return result;
		}

		public object Visit(KeyboardShortcuts obj) {
			Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings result = null;
			if (obj != null) {
				List<Xml.Model.Settings.KeyboardShortcuts.Group> groups = new List<Xml.Model.Settings.KeyboardShortcuts.Group>();
				foreach (IGroup group in obj.GetGroups()) {
					// Each model entry is accepted through IKeyboardShortcutsVisitee, which sends
					// it back into a Visit overload of this class.
					groups.Add((Xml.Model.Settings.KeyboardShortcuts.Group)(group as IKeyboardShortcutsVisitee).Accept(this));
				}

				List<Xml.Model.Settings.KeyboardShortcuts.Shortcut> shortcuts = new List<Xml.Model.Settings.KeyboardShortcuts.Shortcut>();
				foreach (IShortcut shortcut in obj.GetShortcuts()) {
					shortcuts.Add((Xml.Model.Settings.KeyboardShortcuts.Shortcut)(shortcut as IKeyboardShortcutsVisitee).Accept(this));
				}

				List<Xml.Model.Settings.KeyboardShortcuts.MenuShortcut> menuShortcuts = new List<Xml.Model.Settings.KeyboardShortcuts.MenuShortcut>();
				foreach (IMenuShortcut shortcut in obj.GetMenuShortcuts()) {
					menuShortcuts.Add((Xml.Model.Settings.KeyboardShortcuts.MenuShortcut)(shortcut as IKeyboardShortcutsVisitee).Accept(this));
				}

				// Empty collections are passed to the XML settings constructor as null rather than
				// as empty lists. For example, a set with shortcuts but no menu shortcuts gets a
				// null menu shortcut list.
				if (groups.Count == 0) {
					groups = null;
				}

				if (shortcuts.Count == 0) {
					shortcuts = null;
				}

				if (menuShortcuts.Count == 0) {
					menuShortcuts = null;
				}

				result = new Xml.Model.Settings.KeyboardShortcuts.KeyboardShortcutsSettings(groups, shortcuts, menuShortcuts);
			}
			return result;
		}

		public object Visit(Shortcut obj) {
			Xml.Model.Settings.KeyboardShortcuts.Shortcut result = null;
			if (obj != null) {
				List<Xml.Model.Settings.KeyboardShortcuts.KeyCombo> keyCombos = new List<Xml.Model.Settings.KeyboardShortcuts.KeyCombo>();
				foreach (IKeyCombo keyCombo in obj.GetKeyCombos()) {
					keyCombos.Add((Xml.Model.Settings.KeyboardShortcuts.KeyCombo)(keyCombo as IKeyboardShortcutsVisitee).Accept(this));
				}
				// Only the Id and key combos go into the XML shortcut; name, description and group
				// id are not written.
				result = new Xml.Model.Settings.KeyboardShortcuts.Shortcut(obj.Id, keyCombos);
			}
			return result;
		}

		public object Visit(MenuShortcut obj) {
			Xml.Model.Settings.KeyboardShortcuts.MenuShortcut result = null;
			if (obj != null) {
				List<Xml.Model.Settings.KeyboardShortcuts.KeyCombo> keyCombos = new List<Xml.Model.Settings.KeyboardShortcuts.KeyCombo>();
				foreach (IKeyCombo keyCombo in obj.GetKeyCombos()) {
					keyCombos.Add((Xml.Model.Settings.KeyboardShortcuts.KeyCombo)(keyCombo as IKeyboardShortcutsVisitee).Accept(this));
				}
				result = new Xml.Model.Settings.KeyboardShortcuts.MenuShortcut(obj.Id, keyCombos);
			}
			return result;
		}

		public object Visit(KeyCombo obj) {
			Xml.Model.Settings.KeyboardShortcuts.KeyCombo result = null;
			if (obj != null) {
				result = new Xml.Model.Settings.KeyboardShortcuts.KeyCombo(obj.Control, obj.Alt, obj.Shift, obj.KeyValue);
			}

			return result;
		}

		public object Visit(Group obj) {
			Xml.Model.Settings.KeyboardShortcuts.Group result = null;
			if (obj != null) {
				// Only the Id is written for a group.
				result = new Xml.Model.Settings.KeyboardShortcuts.Group(obj.Id);
			}
			return result;
		}
	}
}
