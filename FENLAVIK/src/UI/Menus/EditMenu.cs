/*
 * Builds the Edit menu with Undo and Redo items bound to configurable keyboard shortcuts. When the
 * menu opens, both items are enabled and labelled from the application's undo service. Undo goes
 * to the focused text box when one is found by walking nested active controls, and to the undo
 * service otherwise. Redo reaches the undo service only when no text box has focus.
 */
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Undo;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Menus
{
    public class EditMenu : FENLAVIKMenu
    {
        private MenuItem Undo { get; set; }

        private MenuItem Redo { get; set; }

        public EditMenu(IApplicationModel applicationModel, Form parentForm) : base(applicationModel, parentForm, "Edit")
        {
            //Undo
            Undo = new MenuItem("Undo", UndoClick);
            // The controller is created for its effect of binding the item to the shortcut setting
            // and is not stored.
            new MenuItemShortcutController(Undo, applicationModel.SettingsModel.KeyboardShortcutsModel, FENLAVIK.UI.Model.Settings.KeyboardShortcuts.KeyboardShortcutsIds.MENU_EDIT_UNDO);

            //Redo
            Redo = new MenuItem("Redo", RedoClick);
            new MenuItemShortcutController(Redo, applicationModel.SettingsModel.KeyboardShortcutsModel, FENLAVIK.UI.Model.Settings.KeyboardShortcuts.KeyboardShortcutsIds.MENU_EDIT_REDO);

            MenuItem.MenuItems.Add(Undo);
            MenuItem.MenuItems.Add(Redo);
            MenuItem.Popup += MenuItem_Popup;
            // Mono's shortcut handling raises no Popup and skips a disabled item, so there the
            // items follow the undo service as it changes.
            if (Type.GetType("Mono.Runtime") != null) applicationModel.UndoService.StacksChanged += MenuItem_Popup;
        }

        private void MenuItem_Popup(object sender, EventArgs e)
        {
            IUndoService undoService = ApplicationModel.UndoService;
            Undo.Enabled = undoService.CanUndo;
            Redo.Enabled = undoService.CanRedo;

            string undoDescription = undoService.UndoDescription;
            string redoDescription = undoService.RedoDescription;

            // A description such as "Typing" gives the label "Undo Typing"; a null description
            // leaves plain "Undo".
            Undo.Text = undoDescription == null ? "Undo" : "Undo " + undoDescription;
            Redo.Text = redoDescription == null ? "Redo" : "Redo " + redoDescription;
        }

        private void UndoClick(object sender, EventArgs e)
        {
            var textBoxFocused = GetFocusedTextBox();
            // With a text box focused its own undo is used, and nothing happens when it cannot
            // undo, so the application's undo stack is left alone.
            if (textBoxFocused is TextBoxBase)
            {
                if (((TextBoxBase)textBoxFocused).CanUndo)
                {
                    ((TextBoxBase)textBoxFocused).Undo();
                }
            }
            else
            {
                ApplicationModel.UndoService.Undo();
            }
        }

        private void RedoClick(object sender, EventArgs e)
        {
            var textBoxFocused = GetFocusedTextBox();
            // While a text box has focus, Redo does nothing.
            if (textBoxFocused == null)
            {
                ApplicationModel.UndoService.Redo();
            }
        }

        private TextBoxBase GetFocusedTextBox()
        {
            Control control = ParentForm?.ActiveControl;

            // Descends through nested containers to the innermost focused control; anything other
            // than a TextBoxBase, or no control at all, gives null.
            while (control is ContainerControl containerControl && containerControl.ActiveControl != null)
            {
                control = containerControl.ActiveControl;
            }

            return control as TextBoxBase;
        }
    }
}
