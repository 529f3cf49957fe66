/*
 * Event data for adding a table to the canvas: the table model plus a layout location and visible
 * layout bounds, all set only through the constructor.
 */
using System;
using System.Drawing;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.UI.Views.Main
{
    public class CanvasAddTableEventArgs : EventArgs
    {
        public TableModel TableModel { get; private set; }
        public Point LayoutLocation { get; private set; }
        public Rectangle VisibleLayoutBounds { get; private set; }

        public CanvasAddTableEventArgs(TableModel tableModel, Point layoutLocation, Rectangle visibleLayoutBounds)
        {
            TableModel = tableModel;
            LayoutLocation = layoutLocation;
            VisibleLayoutBounds = visibleLayoutBounds;
        }
    }
}
