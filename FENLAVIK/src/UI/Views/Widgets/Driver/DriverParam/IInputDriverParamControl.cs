/*
 * Text input driver parameter. It reports key presses and text changes, exposes the current input,
 * and can recolor its text box background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Widgets.Driver.DriverParam
{
    public interface IInputDriverParamControl : IDriverParamControl, IDriverComponent
    {
        event EventHandler<KeyPressEventArgs> InputKeyPress;
        event EventHandler InputTextChanged;

        string Input { get; }

        void SetInput( string label );

        void SetTextBackColor( Color color );
    }
}
