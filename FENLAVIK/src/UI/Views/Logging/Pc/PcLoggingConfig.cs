using System.Collections.Generic;

namespace FENLAVIK.UI.Views.Logging.Pc
{
    /// <summary>
    /// Represents a configuration for PC-based data logging, including device, model, version, and channel
    /// information.
    /// </summary>
    /// <remarks>PcLoggingConfig encapsulates all relevant settings required to configure a PC-based data logging
    /// session. It provides default values for product, model, and version, allowing generic usage when specific device
    /// information is not available. Use this class to specify how and where data is logged, which channels are
    /// included, and the output format and frequency.</remarks>
    public class PcLoggingConfig : IPcLoggingConfig
    {
        /// <summary>
        /// Generic string to signify any product.
        /// </summary>
        public static readonly string PRODUCT_GENERIC = "GENERIC";

        /// <summary>
        /// Generic string to signify any model.
        /// </summary>
        public static readonly string MODEL_GENERIC = "GENERIC";

        /// <summary>
        /// Generic string to signify any version.
        /// </summary>
        public static readonly string VERSION_GENERIC = "0";

        /// <summary>
        /// The name of the product for which the operation is being executed.
        /// </summary>
        public string ProductName { get; }

        /// <summary>
        /// The name of the model associated with the current operation or configuration.
        /// </summary>
        public string ModelName { get; }

        /// <summary>
        /// The version of the entity to which this instance refers.
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// Deferred directory specifier where data will be saved.
        /// </summary>
        public string Folder { get; }

        /// <summary>
        /// Sampling rate of data for logging in Hertz
        /// </summary>
        public int Frequency { get; }

        /// <summary>
        /// Delimiter used while saving
        /// </summary>
        public string Delimiter { get; }

        /// <summary>
        /// Collection of channels to be logged.
        /// </summary>
        public List<IPcLoggingChannel> Channels { get; } = new List<IPcLoggingChannel>();

        /// <summary>
        /// Creates a new <see cref="PcLoggingConfig"/>.
        /// </summary>
        /// <param name="productName">The name of the product to be logged.</param>
        /// <param name="modelName">The name of the model to be logged.</param>
        /// <param name="version">The version of the product to be logged.</param>
        /// <param name="folder">File directory to which to save data.</param>
        /// <param name="frequency">How often data should be sampled (Hz).</param>
        /// <param name="delimiter">Character to use to separate data points in each save.</param>
        /// <param name="channels">A collection of all the channels to be logged.</param>
        public PcLoggingConfig(string productName, string modelName, string version, string folder, int frequency, string delimiter, List<IPcLoggingChannel> channels)
        {
            // Assign property values.
            this.ProductName = productName;
            // Values are stored as given, with no checks, so null names, an empty folder or a zero
            // frequency pass through to whoever uses the configuration.
            this.ModelName = modelName;
            this.Version = version;
            this.Folder = folder;
            this.Frequency = frequency;
            this.Delimiter = delimiter;

            // Assign channels if aren't null.
            if (channels != null)
            {
                // Channels are copied into a list owned by this instance, so a null argument
                // leaves an empty list and later changes to the caller's list have no effect here.
                this.Channels.AddRange(channels);
            }
        }
    }
}
