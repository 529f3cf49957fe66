using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Views.Logging.OnBoard
{
    /// <summary>
    /// Log Configuration data structure.
    /// </summary>
    public class DataLoggingConfiguration
    {
        /// <summary>
        /// Log Configuration frequency.
        /// </summary>
        public ushort Frequency { get; set; }
        /// <summary>
        /// Log Configuration switch active state.
        /// </summary>
        public bool SwitchActiveState { get; set; }
        /// <summary>
        /// Log Configuration list of channels IDs.
        /// </summary>
        public List<ushort> ChannelIds { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="DataLoggingConfiguration"/>.
        /// </summary>
        public DataLoggingConfiguration()
        {
            // Defaults give an empty configuration: zero frequency, switch inactive and no
            // channels, never a null list.
            Frequency = 0;
            SwitchActiveState = false;
            ChannelIds = new List<ushort>();
        }

        /// <summary>
        /// Creates a new instance of <see cref="DataLoggingConfiguration"/>.
        /// </summary>
        /// <param name="frequency">Value to save in Frequency property.</param>
        /// <param name="switchActiveState">Value to save in SwitchActiveState property.</param>
        /// <param name="channelIds">Value to save in ChannelIds property.</param>
        public DataLoggingConfiguration(ushort frequency, bool switchActiveState, List<ushort> channelIds)
        {
            Frequency = frequency;
            SwitchActiveState = switchActiveState;
            // Copies the caller's list so later changes to it do not alter this configuration; a
            // null argument throws here.
            ChannelIds = new List<ushort>(channelIds);
        }

        /// <summary>
        ///  Returns a string that represents the current <see cref="DataLoggingConfiguration"/>.
        /// </summary>
        /// <returns>A string that represents the current <see cref="DataLoggingConfiguration"/>.</returns>
        public override string ToString()
        {
            // Example: frequency 10, switch on, channels 3 and 7 give
            // "DataLoggingConfiguration=[Frequency:10, SwitchActiveState:True,
            // ChannelIds[2]:3,7]".
            return $"{nameof(DataLoggingConfiguration)}=[Frequency:{Frequency}, " +
                $"{nameof(SwitchActiveState)}:{SwitchActiveState}, " +
                $"{nameof(ChannelIds)}[{ChannelIds.Count()}]:{string.Join(",", ChannelIds)}]";
        }
    }
}
