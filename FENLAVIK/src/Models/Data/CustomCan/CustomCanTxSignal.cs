namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// One transmit signal (17 bytes in the blob): raw = (value - Offset) / Mult.
    /// </summary>
    public class CustomCanTxSignal
    {
        public bool Enabled;
        public bool BigEndian;
        public bool Signed;
        public int StartBit; // stored as one byte
        public int BitLength; // stored as one byte
        public float Mult = 1f; // the validator rejects 0
        public float Offset;
        public ushort SrcLinkId; // 0 to send ConstValue
        public float ConstValue;
    }
}
