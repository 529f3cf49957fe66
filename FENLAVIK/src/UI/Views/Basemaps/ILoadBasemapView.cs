using System;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Views.TreeView;

namespace FENLAVIK.UI.Views.Basemaps
{
    /// <summary>
    /// View for loading a basemap on a device target.
    /// </summary>
    public interface ILoadBasemapView : ITreeViewView
	{
		/// <summary>
		/// Message box builder used by the presenter for this view.
		/// </summary>
		IMessageBoxDialog DialogBuilder { get; }

		/// <summary>
		/// Checked state of the compatible basemaps check box; CheckBoxChanged reports when the
		/// user changes it.
		/// </summary>
		bool CompatibleBasemapsCBState { get; set; }
        bool CompatibleBasemapsCBEnabled { get; set; }

		event EventHandler Load;
		event EventHandler LoadBasemap;
		event EventHandler CheckBoxChanged;

        void Close();
    }
}
