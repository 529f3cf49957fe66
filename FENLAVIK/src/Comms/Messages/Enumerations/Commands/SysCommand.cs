/*
 * Enumerates the Sys class commands with codes 0 to 6: ECU info, hash, RTC set, factory reset, PW
 * lock set and get, and race unlock. Each is a private nested subclass with a fixed code and
 * display name, and implicit operators convert between SysCommand and its byte.
 */
namespace FENLAVIK.Comms.Messages.Enumerations.Commands
{
    public class SysCommand : MessageCommand
    {
        /// <summary>
        /// These fields are typed MessageCommand, so the SysCommand conversion operators below
        /// apply only after a cast to SysCommand; the fields still work wherever a MessageCommand
        /// is taken.
        /// </summary>
        public static MessageCommand GetECUInfo = new GetEcuInfoSysCommand();
        public static MessageCommand GetHash = new GetHashSysCommand();
        public static MessageCommand SetRTC = new SetRTCSysCommand();
        public static MessageCommand FactoryReset = new FactoryResetCommand();
        public static MessageCommand PWLockSetState = new PWLockSetStateCommand();
        public static MessageCommand PWLockGetState = new PWLockGetStateCommand();
        public static MessageCommand RaceUnlock = new RaceUnlockCommand();
        
        protected SysCommand(byte value, string name) : base(value, name) { }

        public static implicit operator byte(SysCommand e)
        {
            return e.Value;
        }

        /// <summary>
        /// Byte-to-command resolution is done by Enumeration.FromValue; 3 corresponds to
        /// FactoryReset.
        /// </summary>
        public static implicit operator SysCommand(byte e)
        {
            return FromValue<SysCommand>(e);
        }

        private class GetEcuInfoSysCommand : SysCommand
        {
            public GetEcuInfoSysCommand() : base(0, "Get ECU Info") { }
        }
        
        private class GetHashSysCommand : SysCommand
        {
            public GetHashSysCommand() : base(1, "Get Hash") { }
        }
        
        private class SetRTCSysCommand : SysCommand
        {
            public SetRTCSysCommand() : base(2, "Set RTC") { }
        }
        
        private class FactoryResetCommand : SysCommand
        {
            public FactoryResetCommand() : base(3, "Factory Reset") { }
        }
        
        private class PWLockSetStateCommand : SysCommand
        {
            public PWLockSetStateCommand() : base(4, "PW Lock Set State") { }
        }
        
        private class PWLockGetStateCommand : SysCommand
        {
            public PWLockGetStateCommand() : base(5, "PW Lock Get State") { }
        }
        
        private class RaceUnlockCommand : SysCommand
        {
            public RaceUnlockCommand() : base(6, "Race Unlock") { }
        }   
    }
}
