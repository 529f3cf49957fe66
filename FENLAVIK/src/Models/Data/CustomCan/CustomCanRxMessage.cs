namespace FENLAVIK.Models.Data.CustomCan
{
    /// <summary>
    /// One receive message slot of the custom CAN blob: 12 bytes plus eight signals.
    /// </summary>
    public class CustomCanRxMessage
    {
        public bool Enabled;
        public uint CanId;
        public bool Extended;
        public bool BigEndian; // byte order of the mux selector and every signal
        public bool MuxEnabled;
        public int MuxStartBit; // stored as one byte
        public int MuxBitLength; // stored as one byte
        public uint MuxMatch; // selector value this frame decodes on
        public CustomCanRxSignal[] Signals;

        public CustomCanRxMessage()
        {
            Signals = new CustomCanRxSignal[CustomCanConfig.SignalsPerMessage];
            for (int i = 0; i < Signals.Length; i++)
                Signals[i] = new CustomCanRxSignal();
        }
    }
}
