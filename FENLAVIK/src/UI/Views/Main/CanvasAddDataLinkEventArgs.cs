/*
 * Event data for adding a data link to the canvas: the model, the layout point where it goes, and
 * the layout area visible at that moment, all set only by the constructor.
 */
using FENLAVIK.Models.Data.DataLink;
using System;
using System.Drawing;


namespace FENLAVIK.UI.Views.Main
{
    public class CanvasAddDataLinkEventArgs : EventArgs
    {
        public DataLinkModel DataLinkModel { get; private set; }
        public Point LayoutLocation { get; private set; }
        public Rectangle VisibleLayoutBounds { get; private set; }

        public CanvasAddDataLinkEventArgs(DataLinkModel dataLinkModel, Point layoutLocation, Rectangle visibleLayoutBounds)
        {
            DataLinkModel = dataLinkModel;
            LayoutLocation = layoutLocation;
            VisibleLayoutBounds = visibleLayoutBounds;
        }
    }
}
