using System.Collections.Generic;

namespace FENLAVIK.UI.Views.Logging.OnBoard
{
    /// <summary>
    /// Log Information data structure.
    /// </summary>
    public class DataLoggingInformation
    {
        /// <summary>
        /// Indicates whether log is supported on the device. 
        /// </summary>
        public bool IsSupported { get; private set; }
        /// <summary>
        /// The maximum frequency for the log file.
        /// </summary>
        public ushort MaximumFrequency { get; private set; }
        /// <summary>
        /// The maximum number of channels for the log file.
        /// </summary>
        public ushort MaximumNumberOfChannels { get; private set; }
        /// <summary>
        /// All available frequencies of the log file.
        /// </summary>
        public List<ushort> AvailableFrequencies { get; private set; }

        /// <summary>
        /// Creates a new instance of <see cref="DataLoggingInformation"/>.
        /// </summary>
        public DataLoggingInformation()
        {
            // Defaults describe a device without logging support, so callers get zero limits and
            // an empty frequency list rather than null.
            IsSupported = false;
            MaximumFrequency = 0;
            MaximumNumberOfChannels = 0;
            AvailableFrequencies = new List<ushort>();
        }

        /// <summary>
        /// Creates a new instance of <see cref="DataLoggingInformation"/>.
        /// </summary>
        /// <param name="isSupported">True if log switch configured; False otherwise.</param>
        /// <param name="maximumFrequency">The maximum frequency of the device.</param>
        /// <param name="maximumChannels">The maximum amount of channels of the data device.</param>
        /// <param name="availableFrequencies">A list of all available frequencies (Hz).</param>
        public DataLoggingInformation(bool isSupported, ushort maximumFrequency, ushort maximumChannels, List<ushort> availableFrequencies) 
        {
            IsSupported = isSupported;
            MaximumFrequency = maximumFrequency;
            MaximumNumberOfChannels = maximumChannels;
            // Copies the caller's list so the reported frequencies cannot change after
            // construction; a null argument throws here.
            AvailableFrequencies = new List<ushort>(availableFrequencies);
        }
    }
}
