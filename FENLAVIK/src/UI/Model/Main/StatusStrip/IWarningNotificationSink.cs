/*
 * Defines a severity scale for warnings and a sink that gathers warning notifications. The sink
 * takes feedback model registrations and reported transitions, and has events for a notification
 * added, one removed, and all cleared.
 */
using System;

namespace FENLAVIK.UI.Model.Main.StatusStrip {
    /// <summary>
    /// The values are fixed at 0 to 4, so as integers they order from Inactive lowest to Alarm
    /// highest.
    /// </summary>
    public enum WarningNotificationSeverity {
        Inactive = 0,
        Default = 1,
        Ok = 2,
        Warning = 3,
        Alarm = 4
    }

    public interface IWarningNotificationSink {
        event EventHandler<WarningNotificationEvent> NotificationAdded;
        event EventHandler<WarningNotificationEvent> NotificationRemoved;
        event EventHandler NotificationsCleared;

        WarningNotificationEvent[] Notifications { get; }

        void RegisterFeedback(IDataLinkFeedbackModel feedbackModel);
        void ReportTransition(WarningNotificationEvent notificationEvent);
        void ClearAll();
    }
}
