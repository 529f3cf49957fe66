/*
 * Dispatches key presses to handlers registered per shortcut, keeping a map from each shortcut to
 * the set of shortcut/handler pairs bound to it. Bind and Unbind edit that map. ProcessKey scans
 * it for the first shortcut that accepts the key and runs that shortcut's handlers. A subscription
 * made in the constructor moves bindings when the settings replace one shortcut with another.
 */
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Shortcuts
{
    public class ShortcutsModel : IShortcutsModel
    {
        private IApplicationModel ApplicationModel { get; set; }
        /// <summary>
        /// Each value is a set, so binding an equal pair twice keeps one entry, as far as
        /// ShortcutHandlerPair equality treats the pairs as equal.
        /// </summary>
        private Dictionary<IShortcut, HashSet<ShortcutHandlerPair>> Handlers = new Dictionary<IShortcut, HashSet<ShortcutHandlerPair>>();

        public ShortcutsModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            // The settings model must already exist on the application model, since the
            // subscription reads through it.
            ApplicationModel.SettingsModel.KeyboardShortcutsModel.KeyboardShortcuts.ShortcutReplaced += OnKeyboardShortcutsShortcutReplaced;
        }

        /// <summary>
        /// Item1 is the replaced shortcut and Item2 its replacement. Handlers bound to Item1 are
        /// re-paired with Item2 and merged into any set Item2 already has. Nothing happens when
        /// Item1 has no entry.
        /// </summary>
        private void OnKeyboardShortcutsShortcutReplaced(object sender, Tuple<IShortcut, IShortcut> e)
        {
            if (Handlers.TryGetValue(e.Item1, out var h))
            {
                HashSet<ShortcutHandlerPair> newSwitch = new HashSet<ShortcutHandlerPair>();
                foreach (var k in h)
                {
                    newSwitch.Add(new ShortcutHandlerPair(e.Item2, k.Handler));
                }
                h.Clear();
                Handlers.Remove(e.Item1);
                if (!Handlers.TryGetValue(e.Item2, out var hS))
                {
                    hS = new HashSet<ShortcutHandlerPair>();
                    Handlers[e.Item2] = hS;
                }
                foreach (var v in newSwitch)
                {
                    hS.Add(v);
                }
            }
        }

        public virtual void Bind(IShortcut shortcut, EventHandler<IShortcut> handler)
        {
            if (!Handlers.TryGetValue(shortcut, out var h))
            {
                h = new HashSet<ShortcutHandlerPair>();
                Handlers[shortcut] = h;
            }
            h.Add(new ShortcutHandlerPair(shortcut, handler));
        }

        /// <summary>
        /// A fresh pair is built for the lookup, so removal succeeds only when ShortcutHandlerPair
        /// equality matches the stored pair. An emptied set and its key stay in the map.
        /// </summary>
        public virtual void Unbind(IShortcut shortcut, EventHandler<IShortcut> handler)
        {
            if (Handlers.TryGetValue(shortcut, out var h))
            {
                h.Remove(new ShortcutHandlerPair(shortcut, handler));
            }
        }

        /// <summary>
        /// Stops at the first shortcut whose ProcessKey returns true, and reports true even when
        /// that shortcut's set is empty after unbinding. When several shortcuts accept the same
        /// key, the winner depends on the dictionary's enumeration order.
        /// </summary>
        public bool ProcessKey(bool ctrl, bool alt, bool shift, int keyValue)
        {
            bool result = false;
            foreach (IShortcut x in Handlers.Keys)
            {
                if (x.ProcessKey(ctrl, alt, shift, keyValue))
                {
                    HashSet<ShortcutHandlerPair> handler = null;
                    if (Handlers.TryGetValue(x, out handler))
                    {
                        foreach (var eh in handler)
                        {
                            // Each handler receives this model as sender and the shortcut stored
                            // in its pair.
                            this.InvokeSafe(eh.Handler, this, eh.Shortcut);
                        }
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
