/*
 * Holds two value objects for on-board logging: the configuration a unit logs with (rate, switch
 * setting and the logged channel ids) and what a unit reports it can do. The capability object
 * builds its list of selectable rates from the fixed supported set, keeping those not above the
 * reported maximum.
 */
using System.Collections.Generic;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Channels;
using FENLAVIK.Util.Log;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Models.Data;

namespace FENLAVIK.UI.Model.Logging.OnBoard
{
    public class DataLoggingConfiguration
    {
        public ushort Frequency { get; private set; }
        public bool SwitchActiveState { get; private set; }
        public List<ushort> ChannelIds { get; private set; }

        public DataLoggingConfiguration()
        {
            Frequency = 0;
            SwitchActiveState = false;
            ChannelIds = new List<ushort>();
        }

        public DataLoggingConfiguration(ushort frequency, bool switchActiveState, 
                                        List<ushort> channelIds)
        {
            Frequency = frequency;
            SwitchActiveState = switchActiveState;
            // The ids are copied into a new list, so later changes to the caller's list do not
            // reach this configuration; a null list throws from the List constructor.
            ChannelIds = new List<ushort>(channelIds);
        }
    }

    public class DataLoggingInformation
    {
        private static readonly ushort[] SupportedFrequencies = { 10, 25, 40, 50, 75, 100 };

        public bool IsSupported { get; private set; }
        public ushort MaximumFrequency { get; private set; }
        public ushort MaximumChannels { get; private set; }
        public List<ushort> AvailableFrequencies { get; private set; }

        // Unsupported device info
        public DataLoggingInformation()
        {
            IsSupported = false;
            MaximumFrequency = 0;
            MaximumChannels = 0;
        }


        public DataLoggingInformation(bool isSupported, ushort maxFrequency, ushort maxNumChans)
        {
            IsSupported = isSupported;
            MaximumFrequency = maxFrequency;
            MaximumChannels = maxNumChans;

            AvailableFrequencies = new List<ushort>();
            // Keeps the supported rates in their listed order up to the maximum; for a maximum of
            // 50 the list is 10, 25, 40, 50, and a maximum of 0 leaves it empty.
            foreach (ushort freq in SupportedFrequencies)
            {
                if (freq <= MaximumFrequency)
                {
                    AvailableFrequencies.Add(freq);
                }
            }
        }

    }
}
