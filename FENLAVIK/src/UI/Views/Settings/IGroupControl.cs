/*
 * Selectable group entry with a name, an image and a free Tag object.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Views.Settings
{
	public interface IGroupControl
	{
		object Tag { get; set; }

		event EventHandler Selected;

		void SetName(string name);

		void SetImage(Image image);

		void Select();
	}
}
