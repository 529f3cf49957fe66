/*
 * Event arguments pairing a fault code with an active flag, both set in the constructor and
 * read-only to other classes.
 */
using System;
using FENLAVIK.Models.Data.Faults;

namespace FENLAVIK.UI.Model.Faults
{
    public class FaultActiveCodeEventArgs : EventArgs
    {
        public FaultActiveCodeEventArgs(FaultCode code, bool active)
        {
            this.Code = code;
            this.Active = active;
        }
        public FaultCode Code { private set; get; }
        public bool Active { private set; get; }
    }
}
