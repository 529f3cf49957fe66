using System.Windows.Forms;

namespace FENLAVIK.UI.Forms.MessageBoxes
{
	/// <summary>
	/// Set only through the constructor. When built by ControlMessageBoxBuilder, Result is
	/// default(T), e.g. null for reference types.
	/// </summary>
	public class ControlMessageBoxResult<T>
	{
		public DialogResult DialogResult { get; private set; }
		public bool IsCheckBoxSelected { get; private set; }
		public T Result { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ControlMessageBoxResult{T}"/> class.
		/// </summary>
		/// <param name="dialogResult">The dialog result.</param>
		/// <param name="isCheckBoxSelected">if the check box is selected.</param>
		/// <param name="result">The result.</param>
		public ControlMessageBoxResult(DialogResult dialogResult, bool isCheckBoxSelected, T result)
		{
			DialogResult = dialogResult;
			IsCheckBoxSelected = isCheckBoxSelected;
			Result = result;
		}
	}
}
