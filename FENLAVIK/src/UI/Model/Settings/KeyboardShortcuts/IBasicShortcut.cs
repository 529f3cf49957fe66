/*
 * Members shared by both shortcut kinds: identity and group, display text and key combos. They
 * also cover key handling and conflict checks against another shortcut or a list of combos.
 */
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Settings.KeyboardShortcuts {
    public interface IBasicShortcut : IKeyboardShortcutsVisitee {
        string Id { get; }
        string GroupId { get; }
        string Name { get; }
        string Description { get; }

        IList<IKeyCombo> GetKeyCombos();

        /// <summary>
        /// The key state is passed as three modifier flags plus an integer key value, the same
        /// fields IKeyCombo exposes.
        /// </summary>
        bool ProcessKey(bool ctrl, bool alt, bool shift, int keyValue);

        bool ConflictsWith(IBasicShortcut other);

        bool ConflictsWith(IList<IKeyCombo> otherKeyCombos);
    }
}
