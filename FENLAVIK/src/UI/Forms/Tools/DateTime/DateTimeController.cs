/*
 * Shows the device clock on a date-and-time form and sends a new clock setting back to the device.
 * The constructor creates one notifier for each of six clock fields (day, month, year, hour,
 * minute, second) and points each notifier at that field's data link. Whenever any field's Value
 * changes, UpdateUI rebuilds a DateTime from all six fields and pushes it to the form.
 * SaveDateTime goes the other way and sends the chosen time as a protocol frame.
 * DisposeDateTimeController clears the notifiers' links.
 */
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets.ModelChanges;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using System;

namespace FENLAVIK.UI.Forms.Tools.DateTime
{
    /// <summary>
    /// Owned by a DateAndTimeForm, which it calls back through UpdateCurrentDateTime.
    /// </summary>
    internal class DateTimeController
    {
        private IApplicationModel ApplicationModel { get; set; }
        private DateAndTimeForm DateAndTimeForm { get; set; }

        /// <summary>
        /// Each notifier tracks one clock field; all six share the same two handlers, so any
        /// field's change triggers a full rebuild of the displayed time.
        /// </summary>
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierDay { get; set; }
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierMonth { get; set; }
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierYear { get; set; }
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierHour { get; set; }
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierMin { get; set; }
        private DataLinkModelChangeNotifier DataModelValueChangeNotifierSec { get; set; }

        public DateTimeController(IApplicationModel applicationModel, DateAndTimeForm dateAndTimeForm)
        {
            ApplicationModel = applicationModel;
            DateAndTimeForm = dateAndTimeForm;

            // Notifiers
            DataModelValueChangeNotifierDay = new DataLinkModelChangeNotifier(ApplicationModel);
            DataModelValueChangeNotifierMonth = new DataLinkModelChangeNotifier(ApplicationModel);
            DataModelValueChangeNotifierYear = new DataLinkModelChangeNotifier(ApplicationModel);
            DataModelValueChangeNotifierHour = new DataLinkModelChangeNotifier(ApplicationModel);
            DataModelValueChangeNotifierMin = new DataLinkModelChangeNotifier(ApplicationModel);
            DataModelValueChangeNotifierSec = new DataLinkModelChangeNotifier(ApplicationModel);

            // Attach Notifiers
            DataModelValueChangeNotifierDay.DataModelChanging += DataModelChanging;
            DataModelValueChangeNotifierMonth.DataModelChanging += DataModelChanging;
            DataModelValueChangeNotifierYear.DataModelChanging += DataModelChanging;
            DataModelValueChangeNotifierHour.DataModelChanging += DataModelChanging;
            DataModelValueChangeNotifierMin.DataModelChanging += DataModelChanging;
            DataModelValueChangeNotifierSec.DataModelChanging += DataModelChanging;

            DataModelValueChangeNotifierDay.DataModelChanged += DataModelChanged;
            DataModelValueChangeNotifierMonth.DataModelChanged += DataModelChanged;
            DataModelValueChangeNotifierYear.DataModelChanged += DataModelChanged;
            DataModelValueChangeNotifierHour.DataModelChanged += DataModelChanged;
            DataModelValueChangeNotifierMin.DataModelChanged += DataModelChanged;
            DataModelValueChangeNotifierSec.DataModelChanged += DataModelChanged;

            // Obtem informacoes de BD sorce = DAY
            DataModelValueChangeNotifierDay.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DAY).Id
            };
            DataModelValueChangeNotifierMonth.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.MONTH).Id
            };
            DataModelValueChangeNotifierYear.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.YEAR).Id
            };
            DataModelValueChangeNotifierHour.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.HOUR).Id
            };
            DataModelValueChangeNotifierMin.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.MIN).Id
            };
            DataModelValueChangeNotifierSec.DataId = new DataLink
            {
                Id = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.SEC).Id
            };

            // Recupera DateTime dos dados recebidos do equipamento
            UpdateUI();
        }

        /// <summary>
        /// Reads all six fields together and shows nothing new unless they form a valid calendar
        /// date and time.
        /// </summary>
        private void UpdateUI()
        {
            // Converte os dados em um DateTime
            int      day   = (int)DataModelValueChangeNotifierDay?.DataModel.Value;
            int      month = (int)DataModelValueChangeNotifierMonth?.DataModel.Value;
            int      year  = (int)DataModelValueChangeNotifierYear?.DataModel.Value;
            int      hour  = (int)DataModelValueChangeNotifierHour?.DataModel.Value;
            int      min   = (int)DataModelValueChangeNotifierMin?.DataModel.Value;
            int      sec   = (int)DataModelValueChangeNotifierSec?.DataModel.Value;
            System.DateTime date;
            try
            {
                // Fields arrive one at a time, so mixed states occur: going from 31 January to 1
                // February, if the month changes first, the fields read 31/2, the constructor
                // throws, and the previous display is kept.
                date = new System.DateTime(year, month, day, hour, min, sec);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Keep the current display until the fields form a real date
                return;
            }

            // Atualiza UI
            DateAndTimeForm.UpdateCurrentDateTime(date);
        }

        private void DataLinkModel_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Only changes to Value trigger a refresh; changes to other properties of the model
            // are ignored.
            if (e.PropertyName.Equals("Value"))
            {
                UpdateUI();
            }
        }

        /// <summary>
        /// Unhooks the Value listener from the model passed to this event, so that model stops
        /// refreshing the form.
        /// </summary>
        private void DataModelChanging(object sender, DataLinkModel model)
        {
            if (model != null)
            {
                model.PropertyChanged -= DataLinkModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Hooks the Value listener onto the model passed to this event, so its later Value changes
        /// call UpdateUI.
        /// </summary>
        private void DataModelChanged(object sender, DataLinkModel model)
        {
            if (model != null)
            {
                model.PropertyChanged += DataLinkModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Sends day, month, year, hour and minute to the device; seconds are not part of the
        /// request and are dropped.
        /// </summary>
        public void SaveDateTime(System.DateTime dateTime)
        {
            // Converte DateTime nos parametros do SetRTCRequest
            byte   day   = (byte)dateTime.Day;
            byte   month = (byte)dateTime.Month;
            // Year uses ushort because a DateTime year can be as large as 9999, which is too big
            // for a byte; the other fields (at most 59) fit in a byte.
            ushort year  = (ushort)dateTime.Year;
            byte   hour  = (byte)dateTime.Hour;
            byte   min   = (byte)dateTime.Minute;

            SetRTCRequest setRTCRequest = new SetRTCRequest(day,
                                                            month,
                                                            year,
                                                            hour,
                                                            min);

            // Only sends the frame. The form is updated later, through the data-link Value changes
            // and UpdateUI, and only if the device's fields change.
            ApplicationModel.ProtocolService.SendMessageFrame(setRTCRequest);
        }

        /// <summary>
        /// Sets every notifier's DataId to null. No PropertyChanged handler is removed directly
        /// here; the DataModelChanging handler is the only place that removes one.
        /// </summary>
        public void DisposeDateTimeController()
        {
            DataModelValueChangeNotifierDay.DataId = null;
            DataModelValueChangeNotifierMonth.DataId = null;
            DataModelValueChangeNotifierYear.DataId = null;
            DataModelValueChangeNotifierHour.DataId = null;
            DataModelValueChangeNotifierMin.DataId = null;
            DataModelValueChangeNotifierSec.DataId = null;
        }
    }
}
