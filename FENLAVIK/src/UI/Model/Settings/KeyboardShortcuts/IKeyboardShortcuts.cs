/*
 * The full shortcut set holds groups, plain shortcuts and menu shortcuts, each looked up by string
 * id or listed. Replace methods take one shortcut of either kind or a whole newer set. The events
 * carry a tuple of two shortcuts of the same kind.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IKeyboardShortcuts : IKeyboardShortcutsVisitee {
        event EventHandler<Tuple<IShortcut, IShortcut>> ShortcutReplaced;
        event EventHandler<Tuple<IMenuShortcut, IMenuShortcut>> MenuShortcutReplaced;

        IGroup GetGroup(string id);
        IShortcut GetShortcut(string id);
        IMenuShortcut GetMenuShortcut(string id);

        List<IGroup> GetGroups();
        List<IShortcut> GetShortcuts();
        List<IMenuShortcut> GetMenuShortcuts();

        bool Replace(IShortcut shortcut);
        bool Replace(IMenuShortcut shortcut);
        bool ReplaceAll(IKeyboardShortcuts newer);

        /// <summary>
        /// Follows the same Load pattern as IGroup, IShortcut and IMenuShortcut: it takes a local
        /// object and returns one of the same type.
        /// </summary>
        IKeyboardShortcuts Load(IKeyboardShortcuts localObject);
    }
}
