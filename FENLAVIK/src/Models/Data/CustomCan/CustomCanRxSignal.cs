namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// One receive signal (19 bytes in the blob): channel value = raw * Mult + Offset.
    /// </summary>
    public class CustomCanRxSignal
    {
        public bool Enabled;
        public CustomCanSignalFormat Format;
        public int StartBit; // stored as one byte
        public int BitLength; // stored as one byte
        public float Mult = 1f; // the validator rejects 0
        public float Offset;
        public ushort TimeoutMs; // 0 for no timeout
        public float Fallback; // written once on timeout
        public ushort DstLinkId; // target channel
    }
}
