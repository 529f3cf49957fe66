namespace FENLAVIK.Models.Calibrations
{
    /// <summary>
    /// The password lock of the device as it reported it: locked (non-zero) or not, and the
    /// contact of the tuner who set it.
    /// </summary>
    public class PasswordProtectionState
    {
        public byte Locked { get; }

        public string TunerContact { get; }

        public bool IsLocked => Locked != 0;

        public PasswordProtectionState(byte locked, string tunerContact)
        {
            Locked = locked;
            TunerContact = tunerContact;
        }
    }
}
