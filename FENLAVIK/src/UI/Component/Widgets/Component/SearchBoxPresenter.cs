using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Component.Widgets.Component
{
    /// <summary>
    /// Class that provides logic for search box component
    /// Concrete implementation of <see cref="ISearchBoxPresenter{T}"/>
    /// </summary>
    public class SearchBoxPresenter<T> : ISearchBoxPresenter<T>
    {
        /// <summary>
        /// Occurs when selected index of search box is changed
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Gets or sets the string formatter for items
        /// </summary>
        private Func<T, string> Formatter { get; set; }

        /// <summary>
        /// Gets the <see cref="ISearchBoxView{T}"/> bound to current instance
        /// </summary>
        public ISearchBoxView<T> SearchBoxView
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the items to be shown in search box
        /// </summary>
        public List<ComboBoxItem<T>> Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the index of selected item
        /// </summary>
        public int SelectedIndex
        {
            get;
            set;
        } = -1;

        /// <summary>
        /// Gets or sets the tag of the search box that will identify the search box
        /// that fired the event
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets the selected item
        /// </summary>
        public T SelectedItem { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxPresenter"/> class
        /// </summary>
        /// <param name="view"> The <see cref="ISearchBoxView{T}"/> instance of related view </param>
        public SearchBoxPresenter(ISearchBoxView<T> view)
            : this(view, null, t => t.ToString())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxPresenter"/> class
        /// </summary>
        /// <param name="view"> The <see cref="ISearchBoxView{T}"/> instance of related view </param>
        /// <param name="formatter"> The formatter to be used in conversion <see cref="T"/> to <see cref="string"/> </param>
        public SearchBoxPresenter(ISearchBoxView<T> view, Func<T, string> formatter)
            : this(view, null, formatter)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxPresenter"/> class
        /// </summary>
        /// <param name="view"> The <see cref="ISearchBoxView{T}"/> instance of related view </param>
        /// <param name="items"> The initial items available for the search box </param>
        public SearchBoxPresenter(ISearchBoxView<T> view, List<T> items)
            : this(view, items, t => t.ToString())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxPresenter"/> class
        /// </summary>
        /// <param name="view"> The <see cref="ISearchBoxView{T}"/> instance of related view </param>
        /// <param name="items"> The initial items available for the search box </param>
        /// <param name="formatter"> The formatter to be used in conversion <see cref="T"/> to <see cref="string"/> </param>
        public SearchBoxPresenter(ISearchBoxView<T> view, List<T> items, Func<T, string> formatter)
        {
            // The view and formatter are required; the items may be null, and then the view is not
            // populated.
            SearchBoxView = view ?? throw new ArgumentNullException("View is null.");
            Formatter = formatter ?? throw new ArgumentNullException("Formatter is null.");
            Items = new List<ComboBoxItem<T>>();

            if (items != null)
            {
                foreach (var item in items)
                {
                    Items.Add(new ComboBoxItem<T>(item, formatter(item)));
                }
                // The view gets the same ComboBoxItem instances, so the index it reports back
                // lines up with Items.
                view.SetItems(Items.ToArray());
            }
        }

        /// <summary>
        /// Processes selected index change
        /// </summary>
        /// <param name="selection"> The selection index </param>
        public virtual void OnSelectedIndexChanged(int selection)
        {
            SelectedIndex = selection;
            // The index must be valid in Items. Passing -1 from the view, for an item it could not
            // find, would throw here.
            SelectedItem = Items[selection].Value;
            SelectedIndexChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Clears the items of the search box
        /// </summary>
        public void ClearItems()
        {
            Items.Clear();
            SearchBoxView?.ClearItems();
        }

        /// <summary>
        /// Sets the items of the search box based on the array provided
        /// </summary>
        /// <param name="items"> The collection of items to be added </param>
        public void SetItems(T[] items)
        {
            if (items != null)
            {
                SetItems(items.ToList());
            }
        }

        /// <summary>
        /// Sets the items of the search box based on the list provided
        /// </summary>
        /// <param name="list"> The collection of items to be added </param>
        public void SetItems(List<T> list)
        {
            // A null list is ignored and keeps the current items, whereas an empty list clears
            // them.
            if (list != null)
            {
                Items.Clear();
                foreach (var item in list)
                {
                    Items.Add(new ComboBoxItem<T>(item, Formatter(item)));
                }
                SearchBoxView?.SetItems(Items.ToArray());
            }
        }

        /// <summary>
        /// Selects the item at the provided index
        /// </summary>
        /// <param name="index"> The index of the item to be selected </param>
        public void Select(int index)
        {
            SearchBoxView?.Select(index);
        }
    }
}
