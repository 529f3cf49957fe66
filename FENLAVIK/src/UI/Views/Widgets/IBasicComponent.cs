using System;
using System.Windows.Forms;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Widgets
{
    /// <summary>
    /// Basic component that reports focus entering, leaving and disposal.
    /// </summary>
    public interface IBasicComponent
    {
        event EventHandler Enter;

        event EventHandler Leave;

        // Called when the component is disposed
        event EventHandler Disposed;
    }
}
