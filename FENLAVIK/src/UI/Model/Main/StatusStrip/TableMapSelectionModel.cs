/*
 * Resolves one map-selection data link by key from the application model's current data model. It
 * keeps that link and the connection state current by listening to PropertyChanged for
 * DeviceDataModel and DeviceStatus. Both values go through SetProperty, so views watching this
 * model learn of a change and then call GetText for the label.
 */
using System;
using FENLAVIK.Comms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// Finds its map-selection data link by key in the current data model and formats the
    /// selected map into the label text.
    /// </summary>
    public class TableMapSelectionModel : BindableBase, ITableMapSelectionModel
    {
        private readonly IApplicationModel applicationModel;
        private readonly DataLinkKey dataLinkKey;
        /// <summary>
        /// Replaced whenever DeviceDataModel changes; null when there is no data model or it lacks
        /// the key.
        /// </summary>
        private DataLinkModel dataLinkModel;
        private bool deviceConnected;

        public string Format { get; private set; }

        public string ToolTip { get; private set; }

        public bool DeviceConnected
        {
            get => deviceConnected;
            private set => SetProperty(ref deviceConnected, value);
        }

        public DataLinkModel DataLinkModel
        {
            get => dataLinkModel;
            private set => SetProperty(ref dataLinkModel, value);
        }

        public TableMapSelectionModel(IApplicationModel applicationModel, DataLinkKey dataLinkKey, string format, string toolTip)
        {
            this.applicationModel = applicationModel ?? throw new ArgumentNullException(nameof(applicationModel));
            this.dataLinkKey = dataLinkKey ?? throw new ArgumentNullException(nameof(dataLinkKey));
            Format = format ?? throw new ArgumentNullException(nameof(format));
            ToolTip = toolTip ?? throw new ArgumentNullException(nameof(toolTip));

            // Only CONNECTED counts as connected; any other status makes GetText show "-".
            DeviceConnected = applicationModel.DeviceStatus.Equals(DeviceStatus.CONNECTED);
            DataLinkModel = applicationModel.DeviceDataModel?.GetDataLinkModelForSource(dataLinkKey);
            applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// The format filled with the link's text for its value, else the value itself, e.g.
        /// "Ign: 2"; "-" stands in while disconnected or without the link.
        /// </summary>
        public string GetText()
        {
            // Read once, so the null check and the formatting use the same link.
            DataLinkModel model = DataLinkModel;
            if (!DeviceConnected || model == null)
            {
                // Example: "Inj: {0}" gives "Inj: -".
                return string.Format(Format, "-");
            }

            // When the link has no text for the value, the value is rounded to a whole number: 2.6
            // gives "3", so "Ign: 3".
            string value = model.GetTextForValue(model.Value) ?? model.Value.ToString("0");
            return string.Format(Format, value);
        }

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                DataLinkModel = applicationModel.DeviceDataModel?.GetDataLinkModelForSource(dataLinkKey);
            }
            else if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceStatus)))
            {
                DeviceConnected = applicationModel.DeviceStatus.Equals(DeviceStatus.CONNECTED);
            }
        }
    }
}
