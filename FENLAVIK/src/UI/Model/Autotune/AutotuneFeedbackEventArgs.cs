/*
 * Wraps one AutotuneFeedback value so it can be passed as the payload of a standard .NET event.
 */
using System;

namespace FENLAVIK.UI.Model.Autotune
{
    public class AutotuneFeedbackEventArgs : EventArgs
    {
        public AutotuneFeedback AutotuneFeedback { get; private set; }

        public AutotuneFeedbackEventArgs(AutotuneFeedback feedback)
        {
            this.AutotuneFeedback = feedback;
        }
    }
}
