/*
 * Manages a multi-readout widget. It builds one DigitalReadoutModel per DataLink of the widget,
 * appends new links, and lists every data link known to the device data model, so callers can
 * offer them for selection.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Providers;
using FENLAVIK.UI.Providers.Dro;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Widgets.MultiDro
{
    public class MultiDroWidgetModel : WidgetModel<DigitalReadoutWidget>, IMultiDroWidgetModel
    {
        /// <summary>
        /// A static int with no initializer, so it starts at 0. AddDataLink gives each new link
        /// this many decimal places.
        /// </summary>
        private static int DEFAULT_DECIMAL_PLACES;
        public ISettings Settings { get; private set; }
        public IApplicationModel ApplicationModel { get; private set; }

        public MultiDroWidgetModel(IApplicationModel applicationModel, ISettings settings)
        {
            ApplicationModel = applicationModel;
            Settings = settings;
        }

        /// <summary>
        /// Each call creates new readout models, each subscribing to events. A null DataLinks list
        /// yields an empty result.
        /// </summary>
        public List<IDigitalReadoutModel> GetDigitalReadoutModels()
        {
            List<IDigitalReadoutModel> digitalReadoutModels = new List<IDigitalReadoutModel>();
            if(Widget.DataLinks != null)
            {
                for (int i = 0; i < Widget.DataLinks.Count; i++)
                    digitalReadoutModels.Add(new DigitalReadoutModel(ApplicationModel, Widget, Settings, i));
            }

            return digitalReadoutModels;
        }

        public void AddDataLink(ushort id)
        {
            Widget.DataLinks.Add(new DataLink() { Id = id, DecimalPlaces = DEFAULT_DECIMAL_PLACES });
        }

        /// <summary>
        /// The result is an empty list when the application or device data model is absent.
        /// </summary>
        public List<DataLinkModel> GetDataLinkModels()
        {
            var dataLinkModels = new List<DataLinkModel>();
            if (ApplicationModel != null && ApplicationModel.DeviceDataModel != null)
            {
                dataLinkModels.AddRange(ApplicationModel.DeviceDataModel.AllDataLinks.Values);
            }
            return dataLinkModels;
        }
    }
}
