/*
 * Builds and shows a modal dialog that asks the user for text by placing an InputBox control
 * inside a ControlMessageBoxBuilder set up for OK and Cancel with no icon. SetTitle goes to the
 * inner builder, while SetText and SetInput write straight to the InputBox; all three return the
 * builder for chaining. ShowDialog focuses the input once the dialog is shown and maps Return to
 * OK and Escape to Cancel. It returns the dialog result, the checkbox state and the typed text.
 */
#region Imports

using System.Windows.Forms;
using Button = System.Windows.Forms.Button;

#endregion


namespace FENLAVIK.UI.Forms.MessageBoxes
{
    public class InputBoxBuilder : IInputBoxBuilder
    {
        InputBox inputBox = new InputBox() { Dock = DockStyle.Fill };
        IControlMessageBoxBuilder<string> ControlMessageBoxBuilder = new ControlMessageBoxBuilder<string>();

        public InputBoxBuilder()
        {
            // The message text stays empty because the prompt is the InputBox label that SetText
            // writes.
            ControlMessageBoxBuilder.SetText(""); // default value
            ControlMessageBoxBuilder.SetButtons(MessageBoxButtons.OKCancel);
            ControlMessageBoxBuilder.SetIcon(MessageBoxIcon.None);
            ControlMessageBoxBuilder.SetContent(inputBox);
        }

        public IInputBoxBuilder SetTitle(string caption)
        {
            ControlMessageBoxBuilder.SetTitle(caption);
            return this;
        }

        public IInputBoxBuilder SetText(string text)
        {
            inputBox.Label = text;
            return this;
        }

        public IInputBoxBuilder SetInput(string content)
        {
            inputBox.Input = content;
            return this;
        }

        public ControlMessageBoxResult<string> ShowDialog()
        {
            var dialog = ControlMessageBoxBuilder.ControlMessageBox();
            dialog.ApplyInputDialogTheme();
            // Focus is set on Shown because the control must be visible before it can take focus.
            dialog.Shown += (sender, args) => { inputBox.FocusInput(); };

            KeyEventHandler keyDownFunc = (sender, e) =>
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    dialog.OnButtonOk();
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.Handled = true;
                    dialog.OnButtonCancel();
                }
            };
            inputBox.KeyDown += keyDownFunc;
            var result = dialog.ShowDialog();
            // The handler is removed after the modal call so that handlers do not pile up on the
            // reused inputBox if ShowDialog runs again.
            inputBox.KeyDown -= keyDownFunc;

            // Input is read after the dialog closes, so it holds the typed text even on Cancel,
            // and callers must check the result.
            return new ControlMessageBoxResult<string>(result, dialog.IsCheckBoxSelected, inputBox.Input);
        }
    }
}
