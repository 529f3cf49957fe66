using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Widgets.Component
{
    /// <summary>
    /// Class that encapsulates item textual representation and <see cref="ComboBoxItem{T}.Value"/>
    /// of combo box
    /// </summary>
    public class ComboBoxItem<T>
    {
        /// <summary>
        /// Gets the textual representation of the combo box item
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the value of the combo box item
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComboBoxItem"/> class
        /// </summary>
        /// <param name="value"> The actual value of the item </param>
        /// <param name="text"> The textual representation of the item </param>
        public ComboBoxItem(T value, string text)
        {
            Value = value;
            Text = text;
        }

        /// <summary>
        /// Gets the textual representation of current item
        /// </summary>
        /// <returns> The textual representation of the item </returns>
        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// Windows forms control that will show combo box with auto complete
    /// and support for associating a value with item
    /// </summary>
    public class SearchBoxControl<T> : ComboBox, ISearchBoxView<T>
    {
        /// <summary>
        /// Required designer variable
        /// </summary>
        private IContainer components;

        public ISearchBoxPresenter<T> SearchBoxPresenter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets all items of search box that are bound to <see cref="Item"/>
        /// </summary>
        private BindingList<ComboBoxItem<T>> OriginalItems { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchBoxControl"/> class.
        /// </summary>
        public SearchBoxControl()
        {
            this.InitializeComponent();
            this.OriginalItems = new BindingList<ComboBoxItem<T>>();
            // These member names must match the ComboBoxItem property names "Text" and "Value".
            this.DisplayMember = "Text";
            this.ValueMember = "Value";
            // Built-in auto-complete is turned off because OnTextUpdate does the filtering by
            // hand.
            AutoCompleteMode = AutoCompleteMode.None;
            DropDownStyle = ComboBoxStyle.DropDown;
        }

        /// <summary>
        /// Gets or sets previous index of combo box selected item
        /// </summary>
        private object PreviousSelection { get; set; }

        /// <summary>
        /// Process the key down event by saving the previous selected item
        /// and escape key allows you to return it
        /// </summary>
        /// <param name="e"> This instance contains the event data </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape restores the last confirmed selection, undoing any typed filter choice.
                SelectedItem = PreviousSelection;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Save the previous selection and notify <see cref="SearchBoxPresenter"/> that
        /// selected index change
        /// </summary>
        /// <param name="e">This instance containing the event data.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // PreviousSelection is updated, and the presenter told, only for a real change to a
            // valid item, so repeated events for the same item do not notify twice.
            if (SelectedIndex >= 0 && SelectedIndex < this.Items.Count &&
                PreviousSelection != SelectedItem)
            {
                this.PreviousSelection = this.SelectedItem;

                // The index passed on is the item's position in the full OriginalItems list, not
                // in the filtered Items list. It is -1 if the item is not found there.
                this.SearchBoxPresenter?.OnSelectedIndexChanged(
                    this.OriginalItems.IndexOf(this.PreviousSelection as ComboBoxItem<T>));
            }

            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Process the get focus
        /// </summary>
        /// <param name="e">This instance containing the event data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Process the lost focus by restoring previously selected item
        /// </summary>
        /// <param name="e">This instance containing the event data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            // Leaving the box with no valid selection falls back to the last confirmed item. The
            // text is then reset to that item's label, which drops any partial typed filter.
            if (SelectedItem == null)
            {
                SelectedItem = PreviousSelection;
            }
            var selectedItem = this.SelectedItem as ComboBoxItem<T>;
            Text = selectedItem?.Text;

            base.OnLostFocus(e);
        }

        /// <summary>
        /// Process the drop down closed by restoring last selected item
        /// </summary>
        /// <param name="e">This instance containing the event data.</param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            // A filter may have emptied or trimmed the list. The full list is rebuilt when the
            // drop-down closes.
            if (Items.Count == 0)
            {
                Items.AddRange(OriginalItems.ToArray());
                SelectedItem = PreviousSelection;
            }
            else
            {
                // Missing items are inserted at their original index. Going in ascending order
                // keeps Items in the same order as OriginalItems.
                for (int i = 0; i < OriginalItems.Count; i++)
                {
                    var item = OriginalItems[i];
                    if (!Items.Contains(item))
                    {
                        Items.Insert(i, item);
                    }
                }
            }
            base.OnDropDownClosed(e);
        }

        /// <summary>
        /// Processes the text change by filtering items of combo box
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnTextUpdate(EventArgs e)
        {
            var text = Text;
            var textLower = text.ToLower();

            // The drop-down is opened so that the filtered results show while typing. The cursor
            // is reset because opening the list can hide the mouse cursor.
            if (!DroppedDown)
            {
                DroppedDown = true;
                Cursor = Cursors.Default;
            }

            // BeginUpdate and EndUpdate batch the clear-and-refill so the list is not redrawn once
            // per item. EndUpdate runs even when the catch swallows an exception.
            BeginUpdate();
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    Items.Clear();
                    for (int i = 0; i < OriginalItems.Count; i++)
                    {
                        var item = OriginalItems[i];
                        Items.Add(item);
                    }
                }
                else
                {
                    Items.Clear();
                    for (int i = 0; i < OriginalItems.Count; i++)
                    {
                        var item = OriginalItems[i];
                        // The match is case-insensitive and on a substring. The current selection
                        // is always kept so that it stays selectable while filtering.
                        if (item.Text.ToLower().Contains(textLower) || item.Equals(PreviousSelection))
                        {
                            Items.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
            EndUpdate();

            if (!string.IsNullOrEmpty(text))
            {
                // Moves the caret to the end, because rebuilding the items can select the typed
                // text and the next keystroke would replace it.
                SelectionStart = text.Length;
            }
        }

        /// <summary>
        /// Gets or sets the selected combo box item
        /// </summary>
        public ComboBoxItem<T> SelectedComboBoxItem
        {
            get
            {
                return SelectedItem as ComboBoxItem<T>;
            }
            set
            {
                // Marshalled to the UI thread because the presenter may set the selection from
                // another thread.
                InvokeIfRequired(() => SelectedItem = value);
            }
        }

        /// <summary>
        /// Clears the items of the <see cref="ComboBox"/> control
        /// </summary>
        public void ClearItems()
        {
            // Both lists are cleared together so that the filter source and the shown items never
            // disagree.
            OriginalItems.Clear();
            Items.Clear();
        }

        /// <summary>
        /// Sets the items to the <see cref="ComboBox"/> control based on the array provided
        /// </summary>
        /// <param name="items"> The collection of items to be added </param>
        public void SetItems(ComboBoxItem<T>[] items)
        {
            if (items != null)
            {
                SetItems(items.ToList());
            }
        }

        /// <summary>
        /// Sets the items to the <see cref="ComboBox"/> control based on the list provided
        /// </summary>
        /// <param name="list"> The collection of items to be added </param>
        public void SetItems(List<ComboBoxItem<T>> list)
        {
            ClearItems();
            foreach (var item in list)
            {
                OriginalItems.Add(item);
                Items.Add(item);
            }
        }

        /// <summary>
        /// Selects the item at the provided index
        /// </summary>
        /// <param name="index"> The index of the item to be selected </param>
        public void Select(int index)
        {
            InvokeIfRequired(
                () =>
                {
                    // The index refers to OriginalItems. If the item is currently filtered out, it
                    // is appended so that it can be selected.
                    var item = OriginalItems[index];
                    if (!Items.Contains(item))
                    {
                        Items.Add(item);
                    }
                    SelectedItem = item;
                });
        }

        /// <summary>
        /// Invokes the <see cref="ComboBox"/> control if required
        /// </summary>
        /// <param name="action"> The action to be performed on the control </param>
        private void InvokeIfRequired(Action action)
        {
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "SearchBoxControl";
            this.Size = new System.Drawing.Size(300, 24);
            this.ResumeLayout(false);
        }
    }
}
