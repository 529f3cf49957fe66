using FENLAVIK.Models.Data.DataLink;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Views.Widgets.MultiDro {
    public enum Alignment { Vertical, Horizontal }
    
    public interface IMultiDroControl : IBasicControl {
        /// <summary>
        /// Defines the  alignment when showing multiple data links
        /// </summary>
        Alignment Alignment { get; set; }
        event EventHandler AlignmentChanged;

        /// <summary>
        /// Toggles the position when dragging and dropping data links
        /// </summary>
        event EventHandler<Tuple<int, int>> DragDropDataLink;

        /// <summary>
        /// Removes (deactivating) data link from view
        /// </summary>
        event EventHandler<int> RemoveDataLink;

        /// <summary>
        /// Fired when new data link is added to multi dro control
        /// </summary>
        event EventHandler<DataLinkModel> AddDataLinkSelected;

        /// <summary>
        /// Returns one readout per data link. The count passed in sets the array length.
        /// </summary>
        IDigitalReadoutControl[] CreateDigitalReadoutControls(int dataLinks);
        /// <summary>
        /// Supplies the data links that can be picked and then reported through
        /// AddDataLinkSelected.
        /// </summary>
        void SetAvailableDataLinks(IReadOnlyList<DataLinkModel> dataLinks);
    }
}
