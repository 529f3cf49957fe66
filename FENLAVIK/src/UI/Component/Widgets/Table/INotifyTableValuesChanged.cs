namespace FENLAVIK.UI.Component.Widgets.Table
{
	/// <summary>
	/// Notifies that the table values have changed
	/// </summary>
	public interface INotifyTableValuesChanged<T>
	{
		/// <summary>
		/// Fired when values are changed
		/// </summary>
		event TableValuesChangedEventHandler<T> TableValuesChanged;
	}

	/// <summary>
	/// Handler for changes to table values.
	/// </summary>
	public delegate void TableValuesChangedEventHandler<T>(object sender, TableValuesChangedEventArgs<T> e);
}
