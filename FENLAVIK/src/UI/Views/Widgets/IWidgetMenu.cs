using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENLAVIK.UI.Views.Widgets
{
    /// <summary>
    /// Simple control menu view with default items and item adding/removing delegation.
    /// </summary>
    public interface IWidgetMenu
    {
        /// <summary>Called when a user clicks the unlock button.</summary>
        event EventHandler UnlockClick;

        /// <summary>Called when a user clicks the save button.</summary>
        event EventHandler SaveClick;

        /// <summary>Called when a user clicks the menu button.</summary>
        event EventHandler MenuClick;

        /// <summary>Called when a user clicks the close button.</summary>
        event EventHandler CloseClick;

        /// <summary>
        /// Raised when the user clicks the help button.
        /// </summary>
        event EventHandler HelpClick;

		/// <summary>
		/// Removes all the non-default menu items.
		/// </summary>
		void ClearMenuItems();

		/// <summary>
		/// Removes a MenuItem from the menus list of non-default menu items.
		/// </summary>
		/// <param name="item">MenuItem.</param>
		void RemoveMenuItem(MenuItem item);

		/// <summary>
		/// Removes a list of MenuItems from the menus list of non-default menu items.
		/// </summary>
		/// <param name="list">List of MenuItems.</param>
		void RemoveMenuItems(List<MenuItem> list);

		/// <summary>
		/// Adds a MenuItem to the menus list of non-default menu items.
		/// </summary>
		/// <param name="item">MenuItem.</param>
		void AddMenuItem(MenuItem item);

		/// <summary>
		/// Adds a list of MenuItems to the menus list of non-default menu items.
		/// </summary>
		/// <param name="list">List of MenuItems.</param>
		void AddMenuItems(List<MenuItem> list);

		/// <summary>
		/// Adds an array of MenuItems to the menus list of non-default menu items.
		/// </summary>
		/// <param name="list">List of MenuItems.</param>
		void AddMenuItems(MenuItem[] list);


		/// <summary>Disables the save button in the toolbar.</summary>
		void DisableSaveButton();

        /// <summary>Enables the save button in the toolbar.</summary>
        void EnableSaveButton();

        /// <summary>Sets if the save button in the toolbar is enabled.</summary>
        void SetSaveButtonEnabled( bool enabled );

        /// <summary>Shows the save button in the toolbar.</summary>
        void ShowSaveButton();

        /// <summary>Hides the save button in the toolbar.</summary>
        void HideSaveButton();

        /// <summary>Sets if the save button in the toolbar is visible.</summary>
        void SetSaveButtonVisible( bool visibility );

        /// <summary>Shows the edit button in the toolbar.</summary>
        void ShowMenuButton();

        /// <summary>Hides the edit button in the toolbar.</summary>
        void HideMenuButton();

        /// <summary>Sets if the edit button in the toolbar is visible.</summary>
        void SetMenuButtonVisible( bool visibility );

        /// <summary>Shows the unlock button in the toolbar.</summary>
        void ShowUnlockButton();

        /// <summary>Hides the unlock button in the toolbar.</summary>
        void HideUnlockButton();

        /// <summary>Sets if the unlock button in the toolbar is visible.</summary>
        void SetUnlockButtonVisible( bool visibility );

        /// <summary>Shows the help button in the toolbar.</summary>
        void ShowHelpIcon();

        /// <summary>Hides the help button in the toolbar.</summary>
        void HideHelpIcon();

        /// <summary>Sets if the help button in the toolbar is enabled.</summary>
        void SetHelpIconButtonEnabled( bool enabled );

        /// <summary>Sets if the help button in the toolbar is visible.</summary>
        void SetHelpIconButtonVisible( bool visibility );

        /// <summary>Sets the help tooltip test on this help button.</summary>
        void SetHelpIconToolTip( string tooltip );

		/// <summary>
		/// Displays the help documentation corresponding to the provided id 
		/// or the standard help screen if none was provided. The help page should
		/// be displayed in a separate help form.
		/// </summary>
		/// <param name="id">Case sensitive widget model id. Null for standard help.</param>
		void ShowHelp(string id);
    }
}
