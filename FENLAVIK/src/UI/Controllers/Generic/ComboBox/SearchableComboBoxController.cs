using FENLAVIK.UI.Component.Widgets.Component;
using FENLAVIK.UI.Model.Generic.ComboBox;
using FENLAVIK.UI.Views.Generic.ComboBox;
using System;

namespace FENLAVIK.UI.Controllers.Generic.ComboBox
{
    /// <summary>
    /// Fills the drop-down lazily on first focus and narrows it to search results as the user
    /// types.
    /// </summary>
    public class SearchableComboBoxController<T>
    {
        // Must be set to avoid calling items multiple times.
        private bool itemsLoaded = false;

        public ISearchableComboBoxView View { get; private set; }
        public ISearchableComboBoxModel<T> Model { get; private set; }

        public SearchableComboBoxController(ISearchableComboBoxView view, ISearchableComboBoxModel<T> model)
        {
            // The string passed becomes the exception's parameter name, not its message.
            View = view ?? throw new ArgumentNullException("View is null.");
            Model = model ?? throw new ArgumentNullException("Model is null.");

            // View -> Controller -> Model
            View.GotFocus += OnFocus;
            View.TextUpdate += OnViewTextUpdate;
            View.SelectedValueChanged += OnViewSelectedValueChanged;
            View.Disposed += OnViewDisposed;

            // Model -> Controller -> View
            Model.SelectedItemChanged += OnModelSelectedValueChanged;
        }

        private void OnFocus(object sender, EventArgs e)
        {
            // Only load items after the view is focused first time, and only if items are not already loaded.
            if (!itemsLoaded)
            {
                View.SetItems(Model.Items);
                View.SetSelectedItem(Model.SelectedItem);
                itemsLoaded = true;
            }
        }

        private void OnModelSelectedValueChanged(object sender, EventArgs e)
        {
            // Before first focus, the view holds at most the selected item, so the selection can
            // be shown without loading the full list.
            if (!itemsLoaded)
            {
                // If the items were not loaded and some other part of the application has changed 
                // the selected value then load only that item into the view but nothing else until the view is focused the first time.
                View.SetItems(new object[] { Model.SelectedItem });
            }
            // Always set the selected item back to the view.
            View.SetSelectedItem(Model.SelectedItem);
        }

        /// <summary>
        /// Detaches both directions so the model no longer holds the disposed view through these
        /// handlers.
        /// </summary>
        private void OnViewDisposed(object sender, System.EventArgs e)
        {
            View.GotFocus -= OnFocus;
            View.TextUpdate -= OnViewTextUpdate;
            View.SelectedValueChanged -= OnViewSelectedValueChanged;
            View.Disposed -= OnViewDisposed;

            Model.SelectedItemChanged -= OnModelSelectedValueChanged;
        }

        private void OnViewSelectedValueChanged(object sender, EventArgs e)
        {
            // A selection that is not a ComboBoxItem of T sets the model to null.
            Model.SelectedItem = View.GetSelectedItem() as ComboBoxItem<T>;
        }

        private void OnViewTextUpdate(object sender, EventArgs e)
        {
            string text = View.GetText();
            // Lower-cased for the search; the original text is kept to put back into the box.
            string searchQuery = text.ToLower();

            // Show combo box drop down
            if (!View.GetDroppedDown())
            {
                View.SetDroppedDown(true);
            }

            // Empty text restores the full list instead of searching.
            if (string.IsNullOrEmpty(text))
            {
                View.SetItems(Model.Items);
            }
            else
            {
                View.SetItems(Model.Search(searchQuery));
            }

            // Set deleted text back to view since Searching with the items above has removed the text through some event
            // handlers (no way of telling which without more investigation) and sets the Text to the first item in the list.
            if (!string.IsNullOrEmpty(text))
            {
                View.SetText(text);
                // Places the caret at the end so typing continues after the restored text.
                View.SetSelectionStart(text.Length);
            }
        }
    }
}
