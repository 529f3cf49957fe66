/*
 * Passes a view's key presses to a shortcut model and hides from the view the keys the model
 * consumed. On KeyDown the model decides, under Mono from KeyCode and otherwise from KeyValue,
 * whether the key was a shortcut, and the answer is kept in suppressKey. The next KeyUp is then
 * marked handled as well and the flag is cleared. Disposing the view removes all three handlers.
 */
using FENLAVIK.Util.Log;
using FENLAVIK.UI.Model.Shortcuts;
using FENLAVIK.UI.Views.Generic;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Shortcuts
{
    public class ShortcutsController
    {
        public IKeyEventView View { get; private set; }
        public IShortcutsModel Model { get; private set; }
        public ShortcutsController(IKeyEventView view, IShortcutsModel model)
        {
            this.View = view;
            this.Model = model;

            View.KeyDown += OnViewKeyDown;
            View.KeyUp += OnViewKeyUp;
            View.Disposed += OnViewDisposed;
        }

        /// <summary>
        /// Carries the KeyDown result over to the next KeyUp, so both halves of a consumed key stay
        /// hidden from the view.
        /// </summary>
        private bool suppressKey = false;
     
        protected void OnViewDisposed(object sender, EventArgs e)
        {
            View.Disposed -= OnViewDisposed;
            View.KeyDown -= OnViewKeyDown;
            View.KeyUp -= OnViewKeyUp;
        }

        private void OnViewKeyUp(object sender, KeyEventArgs e)
        {
            if (suppressKey)
            {
                // The flag is cleared here, so each consumed KeyDown swallows exactly one
                // following KeyUp.
                suppressKey = false;
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }
        protected void OnViewKeyDown(object sender, KeyEventArgs e)
        {
           // Under Mono KeyValue keeps the modifier bits; KeyCode is the value without them.
           suppressKey =  Model.ProcessKey(e.Control, e.Alt, e.Shift, Type.GetType("Mono.Runtime") != null ? (int)e.KeyCode : e.KeyValue);
            if (suppressKey)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
        }
    }
}
