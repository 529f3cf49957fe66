/*
 * Event data carrying one 1D grid cell coordinate, raised for cell double clicks.
 */
using System;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    internal sealed class Table1DCellEventArgs : EventArgs
    {
        public Table1DCellCoord Cell { get; }

        public Table1DCellEventArgs(Table1DCellCoord cell)
        {
            Cell = cell;
        }
    }
}
