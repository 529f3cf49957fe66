using FENLAVIK.Models.Data.Faults;
using FENLAVIK.UI.Model.Faults;
using FENLAVIK.UI.Model.Main.StatusStrip;
using System;

namespace FENLAVIK.UI.Controllers.Faults
{
    /// <summary>
    /// Raises the standard warning banner as the active-code set of the connected ECU changes.
    /// </summary>
    public class FaultActiveCodesController : IDisposable
    {
        private readonly IFaultLogModel model;

        private readonly IWarningNotificationSink sink;

        private bool disposed;

        public FaultActiveCodesController(IFaultLogModel model, IWarningNotificationSink warningNotificationSink)
        {
            this.model = model ?? throw new ArgumentNullException(nameof(model));
            sink = warningNotificationSink ?? throw new ArgumentNullException(nameof(warningNotificationSink));

            this.model.ActiveCodeChanged += Model_ActiveCodeChanged;
        }

        private void Model_ActiveCodeChanged(object sender, FaultActiveCodeEventArgs e)
        {
            // Events without a code are ignored, since there is nothing to show.
            if (disposed || e == null || e.Code == null)
                return;

            sink.ReportTransition(CreateNotification(e.Code, e.Active));
        }

        /// <summary>
        /// The banner event for one transition. Severity only escalates for a code that is
        /// active: the banner reports what is happening now, not how bad the log history is.
        /// </summary>
        public static WarningNotificationEvent CreateNotification(FaultCode code, bool active)
        {
            string id = code.Code.ToString();
            // Going inactive reports "<name> normal" at Ok severity, whatever the code's logged
            // severity.
            string name = active ? code.Name : code.Name + " normal";
            string message = FaultEnumText.Text(code.Kind) + " / " + FaultEnumText.Text(code.Severity);

            WarningNotificationSeverity severity = active
                ? MapSeverity(code.Severity)
                : WarningNotificationSeverity.Ok;

            return new WarningNotificationEvent(DateTime.Now, id, name, message, severity, active);
        }

        /// <summary>
        /// Maps the fixed log severity onto the banner colours. Any other severity maps to Default.
        /// </summary>
        public static WarningNotificationSeverity MapSeverity(FaultSeverity severity)
        {
            // Fault and Critical both map to Alarm, because the banner has no separate critical
            // level.
            switch (severity)
            {
                case FaultSeverity.Info:
                    return WarningNotificationSeverity.Ok;
                case FaultSeverity.Warning:
                    return WarningNotificationSeverity.Warning;
                case FaultSeverity.Fault:
                case FaultSeverity.Critical:
                    return WarningNotificationSeverity.Alarm;
                default:
                    return WarningNotificationSeverity.Default;
            }
        }

        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            model.ActiveCodeChanged -= Model_ActiveCodeChanged;
        }
    }
}
