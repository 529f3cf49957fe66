using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.UI.Views.Settings;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENLAVIK.UI.Component.Settings.KeyboardShortcuts
{
    /// <summary>
    /// One row of the group grid: image in column 0, name in column 1. The constructor appends the
    /// row; Selected is raised when the row becomes the grid's selection.
    /// </summary>
    public class GroupRow : IGroupControl
    {
        public object Tag { get; set; }

        public event EventHandler Selected;

        private DataGridView Grid { get; set; }
        private DataGridViewRow Row { get; set; }
        private bool selecting;

        public GroupRow(DataGridView grid)
        {
            Grid = grid;
            Row = Grid.Rows[Grid.Rows.Add()];
            Grid.SelectionChanged += OnGridSelectionChanged;
            Grid.Disposed += OnGridDisposed;
        }

        public void SetName(string name)
        {
            Grid.InvokeIfRequired(() => Row.Cells[1].Value = name);
        }

        public void SetImage(Image image)
        {
            Grid.InvokeIfRequired(() => Row.Cells[0].Value = image);
        }

        /// <summary>
        /// Makes this row the grid's selection and raises Selected once, even when it was already
        /// selected.
        /// </summary>
        public void Select()
        {
            Grid.InvokeIfRequired(() =>
            {
                selecting = true;
                try
                {
                    Grid.ClearSelection();
                    Grid.CurrentCell = Row.Cells[1];
                    Row.Selected = true;
                }
                finally
                {
                    selecting = false;
                }
            });
            this.InvokeSafe(Selected, this, EventArgs.Empty);
        }

        private void OnGridSelectionChanged(object sender, EventArgs e)
        {
            if (!selecting && Row.Index >= 0 && Row.Selected)
            {
                this.InvokeSafe(Selected, this, EventArgs.Empty);
            }
        }

        private void OnGridDisposed(object sender, EventArgs e)
        {
            Grid.SelectionChanged -= OnGridSelectionChanged;
            Grid.Disposed -= OnGridDisposed;
        }
    }
}
