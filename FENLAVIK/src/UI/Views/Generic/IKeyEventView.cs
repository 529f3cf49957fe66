using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Generic
{
    /// <summary>
    /// A simple view object that reports its keystrokes.
    /// </summary>
    public interface IKeyEventView : IBasicView
    {
        /// <summary>Called when a user presses a key.</summary>
        event KeyEventHandler KeyDown;

        /// <summary>Called when a key is released.</summary>
        event KeyEventHandler KeyUp;

        /// <summary>Called when the form is disposed.</summary>
        event EventHandler Disposed;
    }
}
