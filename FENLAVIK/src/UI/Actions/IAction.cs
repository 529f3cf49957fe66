namespace FENLAVIK.UI.Actions
{
	/// <summary>
	/// Interface that represent actions
	/// </summary>
	public interface IAction
	{
		/// <summary>
		/// Do the action
		/// </summary>
		void Do();
	}
}
