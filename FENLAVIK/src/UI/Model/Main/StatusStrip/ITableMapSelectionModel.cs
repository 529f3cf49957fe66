using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// A status strip label showing which map a map-selection data link has selected.
    /// </summary>
    public interface ITableMapSelectionModel : INotifyPropertyValueChanged
    {
        /// <summary>
        /// Label format with one placeholder for the selected map.
        /// </summary>
        string Format { get; }

        string ToolTip { get; }

        bool DeviceConnected { get; }

        DataLinkModel DataLinkModel { get; }

        string GetText();
    }
}
