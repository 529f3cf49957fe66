/*
 * Scroll bar contract with the WinForms range, value and step properties, plus Scroll and
 * ValueChanged events.
 */
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.ScrollBar
{
	public interface IScrollBar
	{
		int Minimum { get; set; }

		int Maximum { get; set; }

		int Value { get; set; }

		int SmallChange { get; set; }

		int LargeChange { get; set; }

		event ScrollEventHandler Scroll;

		event System.EventHandler ValueChanged;
	}
}
