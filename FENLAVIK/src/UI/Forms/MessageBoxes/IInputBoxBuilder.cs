/*
 * Fluent builder for a text input box whose ShowDialog result carries a string.
 */
namespace FENLAVIK.UI.Forms.MessageBoxes
{
	public interface IInputBoxBuilder
	{
		IInputBoxBuilder SetText(string text);

		IInputBoxBuilder SetTitle(string caption);

		IInputBoxBuilder SetInput(string content);

		ControlMessageBoxResult<string> ShowDialog();
	}
}
