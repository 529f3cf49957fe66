/*
 * Holds one float reading paired with a tick count, and records whether a reading was set.
 */
namespace FENLAVIK.Models.Data.DataLink {
    public struct DataLinkModelValue {
        public long Ticks { get; private set; }
        public float Value { get; private set; }
        /// <summary>
        /// Only the constructor sets this to true, so a default instance reports false, with zero
        /// Ticks and Value.
        /// </summary>
        public bool HasValue { get; private set; }

        public DataLinkModelValue(long ticks, float value) {
            Ticks = ticks;
            Value = value;
            HasValue = true;
        }

        public override string ToString() {
            return Value.ToString();
        }
    }
}
