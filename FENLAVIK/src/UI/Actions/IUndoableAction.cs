namespace FENLAVIK.UI.Actions
{
	/// <summary>
	/// Represents an undoable action. Actions that implements it has to ba able to undo what it has done.
	/// </summary>
	public interface IUndoableAction : IAction
	{

		/// <summary>
		/// Undo the action
		/// </summary>
		void Undo();
	}
}
