/*
 * Undo and redo contract with availability flags, descriptions, Clear, and an event for changes to
 * the stacks.
 */
using System;

namespace FENLAVIK.UI.Model.Undo {
    public interface IUndoService {
        bool CanUndo { get; }
        bool CanRedo { get; }
        string UndoDescription { get; }
        string RedoDescription { get; }
        void Undo();
        void Redo();
        void Clear();
        event EventHandler StacksChanged;
    }
}
