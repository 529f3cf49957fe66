using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /// <summary>
    /// Stores the selection in a grid
    /// </summary>
    internal sealed class Table2DGridSelection
    {
        /// <summary>
        /// Current cell
        /// </summary>
        public Table2DCellCoord CurrentCell { get; private set; } = new Table2DCellCoord(1, 1);

        /// <summary>
        /// Selected cells
        /// </summary>
        public IEnumerable<Table2DCellCoord> SelectedCells { get { return selectedCells; } }

        /// <summary>
        /// Hash set of selected cells
        /// </summary>
        private readonly HashSet<Table2DCellCoord> selectedCells = new HashSet<Table2DCellCoord>();

        /// <summary>
        /// Count of selected cells
        /// </summary>
        public int Count { get { return selectedCells.Count; } }

        /// <summary>
        /// Clears the selection
        /// </summary>
        public void Clear()
        {
            // The current cell is left unchanged, so it may point at a cell that is no longer
            // selected.
            selectedCells.Clear();
        }

        /// <summary>
        /// Sets the current cell and the selection to the current cell.
        /// </summary>
        /// <param name="cell">Cell to set</param>
        public void SetCurrent(Table2DCellCoord cell, bool select = true)
        {
            // With select false, the current cell moves without changing the selection.
            CurrentCell = cell;

            if (select)
            {
                selectedCells.Clear();
                selectedCells.Add(cell);
            }
        }

        /// <summary>
        /// Adds a cell to selection
        /// </summary>
        /// <param name="cell">Cell to add</param>
        public void Add(Table2DCellCoord cell)
        {
            selectedCells.Add(cell);

            // The most recently added cell always becomes current, even if it was already
            // selected.
            CurrentCell = cell;
        }

        /// <summary>
        /// Removes a cell from selection
        /// </summary>
        /// <param name="cell">Cell to remove.</param>
        public void Remove(Table2DCellCoord cell)
        {
            // Removing the current cell from the selection does not change CurrentCell.
            selectedCells.Remove(cell);
        }

        /// <summary>
        /// Determines if a cell is in selection
        /// </summary>
        /// <param name="cell">Cell to search for.</param>
        /// <returns>true if the cell is in the selection, false otherwise.</returns>
        public bool Contains(Table2DCellCoord cell)
        {
            return selectedCells.Contains(cell);
        }
    }
}
