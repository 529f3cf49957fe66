/*
 * Base for driver widget parts: visibility, enabled state, a disposal event and an extended
 * message box dialog.
 */
using System;
using FENLAVIK.UI.Views.MessageBoxes;

namespace FENLAVIK.UI.Views.Widgets.Driver.DriverParam
{
    public interface IDriverComponent
    {
        // Called when the control is disposed
        event EventHandler Disposed;

        IExtendedMessageBoxDialog MessageBoxDialog { get; }

        void SetVisibility(bool visibility);

        void SetEnabled(bool enabled);
    }
}
