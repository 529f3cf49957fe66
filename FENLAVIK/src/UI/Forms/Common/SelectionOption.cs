/*
 * Holds a named, tooltipped filter delegate. ToString returns the name, or an empty string when it
 * is null, so list controls can display the option.
 */
using System;

namespace FENLAVIK.UI.Forms.Common
{
	public class SelectionOption<T, TResult>
	{
		public string Name { get; private set; }
		public string Tooltip { get; private set; }
		public Func<T, TResult> Filter { get; private set; }

		public SelectionOption(string name, string tooltip, Func<T, TResult> filter)
		{
			Name = name;
			Tooltip = tooltip;
			Filter = filter;
		}

		public override string ToString()
		{
			return Name ?? "";
		}
	}
}
