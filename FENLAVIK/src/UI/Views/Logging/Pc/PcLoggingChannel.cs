using FENLAVIK.Models.Data.DataLink;
using System;
using System.Linq;

namespace FENLAVIK.UI.Views.Logging.Pc
{
    /// <summary>
    /// Wraps a data link as a selectable logging channel; equality and hashing follow the wrapped
    /// data link.
    /// </summary>
    public class PcLoggingChannel : IPcLoggingChannel
    {
        /// <summary>
        /// The data-link from which this channel retrieves data.
        /// </summary>
        protected DataLinkModel DataLink { get; private set; }

        /// <summary>
        /// Indicates channel logging is seleceted
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Channel data-link ID.
        /// </summary>
        public ushort Id => DataLink.Id;

        /// <summary>
        /// Creates a new instance of <see cref="PcLoggingChannel"/>.
        /// </summary>
        /// <param name="model">Value to save in DataLink property.</param>
        public PcLoggingChannel(DataLinkModel model)
        {
            // A channel always has a data link, so Id, Equals, GetHashCode and ToString can use it
            // without null checks.
            DataLink = model ?? throw new ArgumentNullException(paramName: "DataLink is null.");
        }

        public override bool Equals(object obj)
        {
            // Two channels are equal when their wrapped data links are equal.
            var other = obj as PcLoggingChannel;
            return other != null && DataLink.Equals(other.DataLink);
        }

        public override int GetHashCode()
        {
            return DataLink.GetHashCode();
        }

        public override string ToString()
        {
            // Example: a data link named "Speed" with ID 12 shows as "Speed(12)".
            return DataLink.Name + "(" + DataLink.Id.ToString() + ")";
        }
    }
}
