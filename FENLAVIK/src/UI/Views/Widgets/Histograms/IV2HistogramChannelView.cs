using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FENLAVIK.UI.Views.Widgets.Histograms {
    /// <summary>
    /// One plotted channel in a histogram, as returned by IV2HistogramView.CreateChannel. Transform
    /// and InverseTransform convert between control space and axis space in opposite directions, so
    /// passing a point through one and then the other should give back the starting point.
    /// </summary>
    public interface IV2HistogramChannelView {
        // Before being disposed, this event indicates the imminence to delete the control
        event EventHandler Disposed;

        /// <summary>
        /// Binds data to the view 
        /// </summary>
        /// <param name="points"></param>
        void BindPoints(IEnumerable<DataLinkModelValue> points);

        /// <summary>
        /// Refresh graph chart
        /// </summary>
        /// <param name="updateData"></param>
        void InvalidateView(bool updateData = true);

        /// <summary>
        /// Called without an argument, this shows the channel.
        /// </summary>
        void SetVisible(bool visible = true);

        /// <summary>
        /// Changes the color for the specific graphic
        /// </summary>
        /// <param name="color"></param>
        void SetColor(Color color);

        /// <summary>
        /// Defines the minimum value of Y axis
        /// </summary>
        /// <param name="minimum"></param>
        void SetMinimum(float? minimum);

        /// <summary>
        /// Defines the maximum value of Y axis
        /// </summary>
        /// <param name="maximum"></param>
        void SetMaximum(float? maximum);

        /// <summary>
        /// Defines the graphic title
        /// </summary>
        /// <param name="title"></param>
        void SetTitle(string title);

        /// <summary>
        /// Tranforms control space coordinates to axis space coordinates
        /// </summary>
        /// <param name="x">Control space x</param>
        /// <param name="y">Control space y</param>
        /// <returns></returns>
        DataPoint<double> InverseTransform(double x, double y);

        /// <summary>
        /// Tranforms axis space coordinates to control space coordinates
        /// </summary>
        /// <param name="x">Axis space x</param>
        /// <param name="y">Axis space y</param>
        /// <returns></returns>
        DataPoint<double> Transform(double x, double y);
    }
}
