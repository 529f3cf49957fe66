/*
 * Models one datalog: the header data given at construction (start time, index, duration, channel
 * and entry counts), the decoded entries, and export to CSV. Entry decodes one fixed-size record
 * from a byte payload: a float timestamp, then one float per channel, each four bytes.
 * UpdateChannels must run before GetDatalinksForChannels or Save, because ChanIds starts unset and
 * the CSV header is built by looking up each channel id in DeviceDataModel. UpdateChannels also
 * drops any entries already added, so entries should be added after it.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace FENLAVIK.Models.Datalogging
{
    public class LogModel
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        public class Entry
        {
            public float Timestamp { get; private set; }
            public List<float> Values { get; private set; }

            public Entry()
            {
                this.Timestamp = 0;
                this.Values = new List<float>();
            }

            /// <summary>
            /// Reads GetEntrySize(numChannels) bytes starting at off; a shorter payload makes
            /// BitConverter throw. BitConverter reads in the machine's byte order.
            /// </summary>
            public Entry(ushort numChannels, byte[] payload, int off)
            {
                this.Values = new List<float>(numChannels);

                // The raw timestamp is divided by 1000, so a raw value of 2500 becomes 2.5.
                this.Timestamp = (BitConverter.ToSingle(payload, off) / 1000.0f);
                off += 4;

                for (int i = 0; i < numChannels; i++)
                {
                    this.Values.Insert(i, BitConverter.ToSingle(payload, off));
                    off += 4;
                }
            }

            #region static methods

            /// <summary>
            /// One record is a four-byte timestamp plus four bytes per channel. For example, 3
            /// channels give 4 + 12 = 16 bytes, and callers can step through a payload by this
            /// size.
            /// </summary>
            public static int GetEntrySize(ushort NumChannels)
            {
                return 4 + (NumChannels * 4);
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Every value, the last one included, is followed by the current culture's list
            /// separator, so each line ends with a trailing separator. Numbers are also formatted
            /// in the current culture.
            /// </summary>
            public string GetCSVRepresentation()
            {
                string listSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

                string entry = "";

                entry += Timestamp;
                entry += listSeparator;

                foreach (float f in Values)
                {
                    entry += f;
                    entry += listSeparator;
                }

                return entry;
            }

            #endregion
        }


        #region Properties

        public DateTime Timestamp { get; private set; }
        public float DurationSec { get; private set; }
        public List<Entry> Entries { get; private set; }
        public ushort NumChannels { get; private set; }
        public List<ushort> ChanIds { get; private set; }
        /// <summary>
        /// Set only by the constructor; AddEntries does not change it, so it can differ from
        /// Entries.Count.
        /// </summary>
        public uint NumEntries { get; private set; }
        public byte Id { get; private set; }
        private DeviceDataModel DeviceDataModel { get; set; }

        #endregion

        #region Constructor

        public LogModel(DeviceDataModel deviceDataModel, DateTime Timestamp, byte Idx, float DurationSec, ushort NumChannels, uint NumEntries)
        {
            this.DeviceDataModel = deviceDataModel;
            this.Entries = new List<Entry>();
            this.Timestamp = Timestamp;
            this.Id = Idx;
            this.DurationSec = DurationSec;
            this.NumChannels = NumChannels;
            this.NumEntries = NumEntries;
        }

        #endregion

        #region Public Methods

        public void UpdateChannels(List<ushort> ChanIds)
        {
            this.Entries = new List<Entry>();
            this.ChanIds = ChanIds;
        }

        public List<DataLinkModel> GetDatalinksForChannels()
        {
            List<DataLinkModel> retVal = new List<DataLinkModel>();
            // Throws if UpdateChannels has not been called, since ChanIds is then null.
            foreach (ushort chanId in ChanIds)
            {
                retVal.Add(this.DeviceDataModel.GetDataLink(chanId));
            }
            return retVal;
        }

        public void AddEntries(List<Entry> newEntries)
        {
            Entries.AddRange(newEntries);
        }

        public override string ToString()
        {
            return string.Format("Log #{0}  {1:yyyy/MM/dd H:mm}  {2} channels : {3} entries : {4:F2} seconds",
                                 Id, Timestamp, NumChannels, NumEntries, DurationSec);
        }

        public bool Save(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            bool retVal = true;
            // The writer is created outside the try, so a failure to open the file propagates to
            // the caller instead of returning false.
            using (StreamWriter writer = new StreamWriter(path))
            {
                try
                {
                    // Column order follows ChanIds, which matches the order of each entry's
                    // values, with Time placed first.
                    List<string> csvHeader = GetDatalinksForChannels().ConvertAll(item => item.Name);
                    
                    // Insert the 'time' header before anything else
                    csvHeader.Insert(0, "Time");

                    writer.WriteLine(String.Join(CultureInfo.CurrentCulture.TextInfo.ListSeparator, csvHeader));

                    foreach (Entry entry in Entries)
                    {
                        writer.WriteLine(entry.GetCSVRepresentation());
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Error in saving log. Exception:{2}{3}", LogHelper.TagSource,
                                    LogHelper.TagMethod, Environment.NewLine, e.ToString());
                    retVal = false;
                }
            }
            return retVal;
        }

        #endregion
    }
}
