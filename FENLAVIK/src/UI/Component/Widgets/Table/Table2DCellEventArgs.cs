/*
 * Event data carrying one 2D table cell coordinate.
 */
using System;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal sealed class Table2DCellEventArgs : EventArgs
    {
        public Table2DCellCoord Cell { get; }

        public Table2DCellEventArgs(Table2DCellCoord cell)
        {
            Cell = cell;
        }
    }
}
