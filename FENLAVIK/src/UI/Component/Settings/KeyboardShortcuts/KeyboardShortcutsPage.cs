/*
 * Runs a keyboard-shortcut settings page with a category grid on the left, a shortcut grid on the
 * right and a search box above them. A presenter works through IKeyboardShortcutsPage: it calls
 * the Create methods to get row wrappers, and it receives the search text through
 * SearchTextChanged. Each shortcut row puts its wrapper in the Tag of both of its cells. The grid
 * event handlers read that Tag from the current or event cell and pass the event to the wrapper.
 * Editing only starts from code, on a click or an unmodified Return. When the shortcut grid is
 * disposed, its handlers are detached and every wrapper created so far is notified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Settings;
namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
  public partial class KeyboardShortcutsPage : UserControl, IKeyboardShortcutsPage
  {
    /// <summary>
    /// Raised from OnSearchTextBoxTextChanged through InvokeSafe. It carries searchTextBox.Text
    /// exactly as the box holds it.
    /// </summary>
    public event EventHandler<string> SearchTextChanged;
    /// <summary>
    /// Every wrapper made by CreateMenuShortcutControl is kept here so that OnDataGridViewDisposed
    /// can call OnDisposed on it. Entries are never removed.
    /// </summary>
    private List<MenuShortcutRow> MenuShortcutControls { get; set; } = new List<MenuShortcutRow>();
    /// <summary>
    /// Same role as MenuShortcutControls, for wrappers made by CreateShortcutControl.
    /// </summary>
    private List<ShortcutRow> ShortcutControls { get; set; } = new List<ShortcutRow>();
    /// <summary>
    /// InitializeComponent must run first because every later call uses the controls it creates.
    /// ApplyTheme styles the grids before any row exists, and rows added later get their colours
    /// from ApplyGridRowStyle.
    /// </summary>
    public KeyboardShortcutsPage()
    {
      this.InitializeComponent();
      this.ApplyTheme();
      this.InitializeGroupsDataGridView();
      this.InitializeShortcutsDataGridView();
    }
    /// <summary>
    /// The grid raises this each time it shows an editing control. Each handler is removed before
    /// it is added, so showing the same control again never subscribes it twice. DropDownList
    /// limits the combo box to its listed items, with no free text.
    /// </summary>
    private void OnDataGridViewEditingControlShowing(object sender,
      DataGridViewEditingControlShowingEventArgs e)
    {
      if (e.Control is DataGridViewComboBoxEditingControl comboBox)
      {
        comboBox.BackColor = Theme.SurfaceInput;
        comboBox.ForeColor = Theme.TextOnLight;
        comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        comboBox.SelectedIndexChanged -= this.OnEditingControlSelectedIndexChanged;
        comboBox.SelectedIndexChanged += this.OnEditingControlSelectedIndexChanged;
        comboBox.TextChanged -= this.OnEditingControlTextChanged;
        comboBox.TextChanged += this.OnEditingControlTextChanged;
      }
      else
      {
        e.Control.BackColor = Theme.SurfaceInput;
        e.Control.ForeColor = Theme.TextOnLight;
      }
      e.Control.KeyDown -= this.OnEditingControlKeyDown;
      e.Control.KeyDown += this.OnEditingControlKeyDown;
    }
    /// <summary>
    /// If the current editing control is a TextBox, this puts the caret after the last character
    /// with nothing selected. For example, text "Ctrl+K" gives Select(6, 0).
    /// </summary>
    private void OnEditingControlTextChanged(object sender, EventArgs e)
    {
      if (shortcutsDataGridView.EditingControl is TextBox textbox)
        textbox.Select(textbox.Text.Length, 0);
    }
    /// <summary>
    /// Passes the chosen index to the MenuShortcutRow in the current cell's Tag. Index -1, meaning
    /// no selection, is not passed on.
    /// </summary>
    private void OnEditingControlSelectedIndexChanged(object sender, EventArgs e)
    {
      if (shortcutsDataGridView.CurrentCell.Tag is MenuShortcutRow menuShortcutCell)
      {
        if (shortcutsDataGridView.EditingControl is DataGridViewComboBoxEditingControl comboBox)
        {
          if (comboBox.SelectedIndex >= 0)
          {
            menuShortcutCell.OnSelectedIndexChanged(comboBox.SelectedIndex);
          }
        }
      }
    }
    /// <summary>
    /// The cell's wrapper sees every key first. After that, an unmodified Escape or Return both
    /// call EndEdit and repaint the current cell. Keys with Alt, Ctrl or Shift only reach the
    /// wrapper.
    /// </summary>
    private void OnEditingControlKeyDown(object sender, KeyEventArgs e)
    {
      if (shortcutsDataGridView.CurrentCell.Tag is AbstractCellControl abstractCellControl)
      {
        abstractCellControl.OnControlKeyDown(sender, e);
      }
      if (!e.Alt && !e.Control && !e.Shift)
      {
        if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
        {
          this.shortcutsDataGridView.EndEdit();
          this.shortcutsDataGridView.InvalidateCell(shortcutsDataGridView.CurrentCell);
        }
      }
    }
    /// <summary>
    /// EditMode is EditProgrammatically, so a click alone would not open the editor. Any cell click
    /// starts editing here, and false leaves the cell's content unselected.
    /// </summary>
    private void OnDataGridViewCellClick(object sender, DataGridViewCellEventArgs e)
    {
      shortcutsDataGridView.BeginEdit(false);
    }
    /// <summary>
    /// An unmodified Return starts editing the current cell. Marking the key handled and suppressed
    /// keeps the grid's default Enter handling, which moves to the next row.
    /// </summary>
    private void OnDataGridViewKeyDown(object sender, KeyEventArgs e)
    {
      if (!e.Alt && !e.Control && !e.Shift)
      {
        if (e.KeyCode == Keys.Return)
        {
          shortcutsDataGridView.BeginEdit(false);
          e.Handled = true;
          e.SuppressKeyPress = true;
        }
      }
    }
    /// <summary>
    /// Cell enter, leave and end-edit events go to the wrapper only when the cell's Tag is an
    /// AbstractCellControl. Cells without such a Tag are ignored.
    /// </summary>
    private void OnDataGridViewCellLeave(object sender, DataGridViewCellEventArgs e)
    {
      if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex].Tag is AbstractCellControl abstractCellControl)
      {
        abstractCellControl.OnLeave();
      }
    }
    private void OnDataGridViewCellEnter(object sender, DataGridViewCellEventArgs e)
    {
      if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex].Tag is AbstractCellControl abstractCellControl)
      {
        abstractCellControl.OnEnter();
      }
    }
    private void OnDataGridViewCellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex].Tag is AbstractCellControl abstractCellControl)
      {
        abstractCellControl.OnEndEdit();
      }
    }
    /// <summary>
    /// MenuShortcutRow is checked before ShortcutRow. A cell whose Tag is neither gets no
    /// begin-edit notice, but the edit still goes ahead because e.Cancel is never set.
    /// </summary>
    private void OnDataGridViewCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
    {
      if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex].Tag is MenuShortcutRow menuShortcutCell)
      {
        menuShortcutCell.OnBeginEdit();
      }
      else if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex].Tag is ShortcutRow shortcutRow)
      {
        shortcutRow.OnBeginEdit();
      }
    }
    /// <summary>
    /// Setting NullValue to null makes rows without an image show an empty cell instead of the
    /// image column's default placeholder picture.
    /// </summary>
    private void InitializeGroupsDataGridView()
    {
      imageColumn.DefaultCellStyle.NullValue = null;
      this.groupsDataGridView.Disposed += OnListViewDisposed;
    }
    private void OnListViewDisposed(object sender, EventArgs e)
    {
      this.groupsDataGridView.Disposed -= OnListViewDisposed;
    }
    /// <summary>
    /// Every handler attached here is detached in OnDataGridViewDisposed, so a handler added to one
    /// method must also be added to the other.
    /// </summary>
    private void InitializeShortcutsDataGridView()
    {
      this.shortcutsDataGridView.EditMode = DataGridViewEditMode.EditProgrammatically;
      this.shortcutsDataGridView.CellClick += OnDataGridViewCellClick;
      this.shortcutsDataGridView.KeyDown += OnDataGridViewKeyDown;
      this.shortcutsDataGridView.EditingControlShowing += OnDataGridViewEditingControlShowing;
      this.shortcutsDataGridView.CellBeginEdit += OnDataGridViewCellBeginEdit;
      this.shortcutsDataGridView.CellEndEdit += OnDataGridViewCellEndEdit;
      this.shortcutsDataGridView.CellEnter += OnDataGridViewCellEnter;
      this.shortcutsDataGridView.CellLeave += OnDataGridViewCellLeave;
      this.shortcutsDataGridView.DataError += OnShortcutsDataGridViewDataError;
      this.shortcutsDataGridView.Disposed += OnDataGridViewDisposed;
    }
    /// <summary>
    /// Detaches the handlers attached in InitializeShortcutsDataGridView, including this one, and
    /// then calls OnDisposed on every wrapper in both lists.
    /// </summary>
    private void OnDataGridViewDisposed(object sender, EventArgs e)
    {
      this.shortcutsDataGridView.CellClick -= OnDataGridViewCellClick;
      this.shortcutsDataGridView.KeyDown -= OnDataGridViewKeyDown;
      this.shortcutsDataGridView.EditingControlShowing -= OnDataGridViewEditingControlShowing;
      this.shortcutsDataGridView.CellBeginEdit -= OnDataGridViewCellBeginEdit;
      this.shortcutsDataGridView.CellEndEdit -= OnDataGridViewCellEndEdit;
      this.shortcutsDataGridView.CellEnter -= OnDataGridViewCellEnter;
      this.shortcutsDataGridView.CellLeave -= OnDataGridViewCellLeave;
      this.shortcutsDataGridView.DataError -= OnShortcutsDataGridViewDataError;
      this.shortcutsDataGridView.Disposed -= OnDataGridViewDisposed;
      foreach (var control in MenuShortcutControls)
      {
        control.OnDisposed();
      }
      foreach(var control in ShortcutControls)
      {
        control.OnDisposed();
      }
    }
    private void OnSearchTextBoxTextChanged(object sender, EventArgs e)
    {
      this.InvokeSafe(SearchTextChanged, this, searchTextBox.Text);
    }
    /// <summary>
    /// Adds a row by raising RowCount and then replaces both of its cells. Column 0 gets a
    /// read-only text cell and column 1 a flat combo box. With 3 rows, RowCount becomes 4 and the
    /// new cells go to row index 3. result is set inside the delegate, so it stays null unless
    /// InvokeIfRequired has run the delegate by the time it returns.
    /// </summary>
    public IMenuShortcutControl CreateMenuShortcutControl()
    {
      MenuShortcutRow result = null;
      this.InvokeIfRequired(() =>
      {
        shortcutsDataGridView.RowCount++;
        var textCell = new DataGridViewTextBoxCell();
        shortcutsDataGridView[0, shortcutsDataGridView.RowCount - 1] = textCell;
        textCell.ReadOnly = true;
        var comboBoxCell = new DataGridViewComboBoxCell();
        comboBoxCell.FlatStyle = FlatStyle.Flat;
        comboBoxCell.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
        shortcutsDataGridView[1, shortcutsDataGridView.RowCount - 1] = comboBoxCell;
        result = new MenuShortcutRow(textCell, comboBoxCell);
        // Both cells share one wrapper through Tag. The grid event handlers depend on this to find
        // the row's logic from either column.
        textCell.Tag = result;
        comboBoxCell.Tag = result;
        // Styling comes after the cells are placed because ApplyGridRowStyle sets the style of
        // each cell in row.Cells.
        ApplyGridRowStyle(shortcutsDataGridView.Rows[shortcutsDataGridView.RowCount - 1]);
        MenuShortcutControls.Add(result);
      });
      return result;
    }
    /// <summary>
    /// Builds a row the same way as CreateMenuShortcutControl, except that column 1 holds a
    /// CustomDataGridViewTextBoxCell instead of a combo box.
    /// </summary>
    public IShortcutControl CreateShortcutControl()
    {
      ShortcutRow result = null;
      this.InvokeIfRequired(() =>
      {
        shortcutsDataGridView.RowCount++;
        var textCell = new DataGridViewTextBoxCell();
        shortcutsDataGridView[0, shortcutsDataGridView.RowCount - 1] = textCell;
        textCell.ReadOnly = true;
        var customDataGridViewTextBoxCell = new CustomDataGridViewTextBoxCell();
        shortcutsDataGridView[1, shortcutsDataGridView.RowCount - 1] = customDataGridViewTextBoxCell;
        result = new ShortcutRow(textCell, customDataGridViewTextBoxCell);
        textCell.Tag = result;
        customDataGridViewTextBoxCell.Tag = result;
        ApplyGridRowStyle(shortcutsDataGridView.Rows[shortcutsDataGridView.RowCount - 1]);
        ShortcutControls.Add(result);
      });
      return result;
    }
    /// <summary>
    /// After building GroupRow with the grid, this styles whatever row is then last in
    /// groupsDataGridView. AllowUserToAddRows is false, so no empty new-row line sits at the end.
    /// </summary>
    public IGroupControl CreateGroupControl()
    {
      GroupRow result = null;
      this.InvokeIfRequired(() =>
      {
        result = new GroupRow(groupsDataGridView);
        ApplyGridRowStyle(groupsDataGridView.Rows[groupsDataGridView.Rows.Count - 1]);
      });
      return result;
    }
    private void ApplyTheme()
    {
      this.BackColor = Theme.Surface;
      this.ForeColor = Theme.TextPrimary;
      this.mainPanel.BackColor = Theme.Surface;
      this.splitContainer.BackColor = Theme.Surface;
      this.splitContainer.Panel1.BackColor = Theme.Surface;
      this.splitContainer.Panel2.BackColor = Theme.Surface;
      this.titleLabel.ForeColor = Theme.TextPrimary;
      this.searchLabel.ForeColor = Theme.TextPrimary;
      this.searchTextBox.BackColor = Theme.SurfaceSunken;
      this.searchTextBox.ForeColor = Theme.TextPrimary;
      this.searchTextBox.PlaceholderTextColor = Theme.TextMuted;
      ApplyGridTheme(this.groupsDataGridView);
      ApplyGridTheme(this.shortcutsDataGridView);
    }
    /// <summary>
    /// EnableHeadersVisualStyles must be false, or the header colours set below are ignored. The
    /// same colours go into DefaultCellStyle, AlternatingRowsDefaultCellStyle and
    /// RowsDefaultCellStyle so that every style layer matches.
    /// </summary>
    private static void ApplyGridTheme(DataGridView grid)
    {
      grid.EnableHeadersVisualStyles = false;
      grid.BackgroundColor = Theme.Surface;
      grid.BorderStyle = BorderStyle.FixedSingle;
      grid.GridColor = Theme.SettingsGridDivider;
      grid.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
      grid.RowHeadersVisible = false;
      grid.ColumnHeadersDefaultCellStyle.BackColor = Theme.SurfaceHeader;
      grid.ColumnHeadersDefaultCellStyle.ForeColor = Theme.TextPrimary;
      grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Theme.SurfaceHeader;
      grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Theme.TextPrimary;
      grid.ColumnHeadersDefaultCellStyle.Font = Theme.UiBoldFont(8.25f);
      grid.DefaultCellStyle.BackColor = Theme.SettingsGridRow;
      grid.DefaultCellStyle.ForeColor = Theme.TextPrimary;
      grid.DefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
      grid.DefaultCellStyle.SelectionForeColor = Color.White;
      grid.AlternatingRowsDefaultCellStyle.BackColor = Theme.SettingsGridAltRow;
      grid.AlternatingRowsDefaultCellStyle.ForeColor = Theme.TextPrimary;
      grid.AlternatingRowsDefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
      grid.AlternatingRowsDefaultCellStyle.SelectionForeColor = Color.White;
      grid.RowsDefaultCellStyle.BackColor = Theme.SettingsGridRow;
      grid.RowsDefaultCellStyle.ForeColor = Theme.TextPrimary;
      grid.RowsDefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
      grid.RowsDefaultCellStyle.SelectionForeColor = Color.White;
    }
    /// <summary>
    /// Stripes rows by their index at the time of the call: indexes 0 and 2 get SettingsGridRow,
    /// and index 5 gets SettingsGridAltRow. Each cell's own Style is also set, because a cell style
    /// takes precedence over the row and alternating styles.
    /// </summary>
    private void ApplyGridRowStyle(DataGridViewRow row)
    {
      Color color = (row.Index % 2 == 0) ? Theme.SettingsGridRow : Theme.SettingsGridAltRow;
      row.DefaultCellStyle.BackColor = color;
      row.DefaultCellStyle.ForeColor = Theme.TextPrimary;
      row.DefaultCellStyle.SelectionBackColor = Theme.AccentSelection;
      row.DefaultCellStyle.SelectionForeColor = Color.White;
      foreach (DataGridViewCell cell in row.Cells)
      {
        cell.Style.BackColor = color;
        cell.Style.ForeColor = Theme.TextPrimary;
        cell.Style.SelectionBackColor = Theme.AccentSelection;
        cell.Style.SelectionForeColor = Color.White;
      }
    }
    /// <summary>
    /// Grid data errors never throw. For an in-range combo cell, the value is reset to the first
    /// item, or to null if there are no items. The bounds check skips indexes such as -1 that point
    /// outside the grid's cells.
    /// </summary>
    private void OnShortcutsDataGridViewDataError(object sender, DataGridViewDataErrorEventArgs e)
    {
      e.ThrowException = false;
      if (e.RowIndex >= 0 && e.RowIndex < shortcutsDataGridView.Rows.Count
        && e.ColumnIndex >= 0 && e.ColumnIndex < shortcutsDataGridView.Columns.Count)
      {
        if (shortcutsDataGridView[e.ColumnIndex, e.RowIndex] is DataGridViewComboBoxCell comboBoxCell)
        {
          comboBoxCell.Value = comboBoxCell.Items.Count > 0 ? comboBoxCell.Items[0] : null;
        }
      }
      e.Cancel = true;
    }
  }
}
