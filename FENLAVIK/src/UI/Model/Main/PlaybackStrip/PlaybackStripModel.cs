/*
 * Controls playback across all data links of the application's current device: seeking back from
 * the newest value, pausing, playing and returning to live. LiveStatus starts true and turns false
 * on any seek, pause or play, and the change event fires only when it actually flips. Saving and
 * loading go through the protocol service's CSV writer, and a load hands each link the values from
 * its own column.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.UI.Model.Main.PlaybackStrip;
using FENLAVIK.Util.Log;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.IO;
using FENLAVIK.Comms;

namespace FENLAVIK.UI.Model.Main.PlaybackStrip
{
    
    /// <summary>
    /// This class provides member access to shared data storage with other FENLAVIK components
    /// </summary>
    class PlaybackStripModel : IPlaybackStripModel
    {
        public event EventHandler<bool> LiveStatusChanged;

        public IApplicationModel ApplicationModel { get; set; }
        public bool LiveStatus { get; private set; } = true;

        public PlaybackStripModel(IApplicationModel model)
        {
            this.ApplicationModel = model;
            this.ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// Guarded so LiveStatusChanged is raised once per real change, not on every call.
        /// </summary>
        private void SetLiveStatus(bool live)
        {
            if (LiveStatus != live)
            {
                LiveStatus = live;
                this.InvokeSafe(LiveStatusChanged, this, LiveStatus);
            }
        }

        private void ApplicationModel_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DeviceDataModel"))
            {
                var deviceDataModel = this.ApplicationModel.DeviceDataModel;
            }
        }

        public void SeekFromTail(int index)
        {
            // Live mode is left before the device check, so the status turns false even when there
            // is no device to seek.
            SetLiveStatus(false);
            if (this.ApplicationModel.DeviceDataModel == null)
                return;
            foreach (DataLinkModel model in this.ApplicationModel.DeviceDataModel.AllDataLinks.Values)
                model.SeekFromTail(index);
        }

        /// <summary>
        /// True when at least one link can seek that far; with no device, or no links, it is false.
        /// </summary>
        public bool CanSeekFromTail(int index)
        {
            if (this.ApplicationModel.DeviceDataModel == null)
                return false;
            bool canSeek = false;
            foreach (DataLinkModel model in this.ApplicationModel.DeviceDataModel.AllDataLinks.Values)
                canSeek |= model.CanSeekFromTail(index);
            return canSeek;
        }

        /// <summary>
        /// Returns early when already live, and with no device LiveStatus stays false, so Live has
        /// no effect until a device is present.
        /// </summary>
        public void Live()
        {
            if (LiveStatus)
                return;
            if (this.ApplicationModel.DeviceDataModel == null)
                return;
            foreach (DataLinkModel model in this.ApplicationModel.DeviceDataModel.AllDataLinks.Values)
                model.SeekEnded();
            SetLiveStatus(true);
        }

        /// <summary>
        /// Pause and Play do the same thing: both leave live mode and start seeking on every link.
        /// </summary>
        public void Pause()
        {
            SetLiveStatus(false);
            if (this.ApplicationModel.DeviceDataModel == null)
                return;
            foreach (DataLinkModel model in this.ApplicationModel.DeviceDataModel.AllDataLinks.Values)
                model.SeekStarted();
        }

        public void Play()
        {
            SetLiveStatus(false);
            if (this.ApplicationModel.DeviceDataModel == null)
                return;
            foreach (DataLinkModel model in this.ApplicationModel.DeviceDataModel.AllDataLinks.Values)
                model.SeekStarted();
        }

        public void Save(string folder)
        {
            this.ApplicationModel.ProtocolService.CSVWriter.Save(folder);
        }

        /// <summary>
        /// Returns false with no device or no file name; otherwise it pauses every link first, then
        /// loads and returns true.
        /// </summary>
        public bool Load(string file)
        {
            if (this.ApplicationModel.DeviceDataModel == null)
                return false;

            if (!string.IsNullOrEmpty(file))
            {
                Pause();
                Dictionary<string, LinkedList<DataLinkModelValue>> res = this.ApplicationModel.ProtocolService.CSVWriter.Load(this.ApplicationModel.DeviceDataModel, new FileSource(file));

                foreach (KeyValuePair<ushort, DataLinkModel> pairs in this.ApplicationModel.DeviceDataModel.AllDataLinks)
                {
                    LinkedList<DataLinkModelValue> vals;
                    // Columns are matched by the link's name; a link with no column of its own
                    // gets the time column's values, which the loaded result must contain or the
                    // dictionary indexer throws KeyNotFoundException.
                    if (res.TryGetValue(pairs.Value.Name.ToString(), out vals))
                        pairs.Value.LoadValues(vals);
                    else
                        pairs.Value.LoadValues(res[RollingCSVWriter.TIME_HEADER]);
                }

                return true;
            }
            else
                return false;
         }

        private static ILogger Logger = LogRepository.Instance["Core"];
    }
}
