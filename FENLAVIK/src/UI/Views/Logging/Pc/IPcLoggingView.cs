/*
 * Toolbar view for PC logging. It raises toggle, configure and mark events, takes the toggle
 * button's text, and creates a configuration view on request.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Views.MessageBoxes;
using System;
using System.Windows.Forms;
using FENLAVIK.UI.Views.Widgets;


namespace FENLAVIK.UI.Views.Logging.Pc
{
    public interface IPcLoggingView
    {
        event EventHandler Disposed;
        event EventHandler ToggleLogging;
        event EventHandler ConfigureLogging;
        event EventHandler MarkLogging;

        IMessageBoxDialog MessageBoxDialog { get; }

        void SetToggleLoggingButtonText(string text);

        IPcLoggingConfigView CreateConfigurationView();
    }
}
