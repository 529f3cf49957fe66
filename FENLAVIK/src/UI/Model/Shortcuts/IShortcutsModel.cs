/*
 * Binds EventHandler<IShortcut> handlers to shortcuts and unbinds them. ProcessKey takes modifier
 * flags and a key value and returns a bool.
 */
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using System;

namespace FENLAVIK.UI.Model.Shortcuts
{
    public interface IShortcutsModel
    {
        #region Public members
        void Bind(IShortcut shortcut, EventHandler<IShortcut> handler);
        void Unbind(IShortcut shortcut, EventHandler<IShortcut> handler);
        bool ProcessKey(bool ctrl, bool alt, bool shift, int keyValue);
        #endregion
    }
}
