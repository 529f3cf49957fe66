/*
 * Keeps a bounded, newest-first history of warning notifications and tells listeners when items
 * are added, removed or cleared. Inactive events of the normal severities get a one-shot timer
 * that removes them after five seconds; trimming and clearing dispose those timers. The list, the
 * timers and the registered feedback models share one lock, and the events are raised after it is
 * released. Clearing the history also acknowledges each registered feedback model whose feedback
 * is neither inactive nor default.
 */
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Component.Main.StatusStrip;
using System;
using System.Collections.Generic;
using System.Threading;
using FENLAVIK.Models.Data.DataLink.Feedbacks;

namespace FENLAVIK.UI.Model.Main.StatusStrip
{
    /// <summary>
    /// Set only in the constructor; the model uses each instance by reference as the key of its
    /// timer, so two events with equal values are separate entries.
    /// </summary>
    public class WarningNotificationEvent
    {
        public WarningNotificationEvent(DateTime timestamp, string sourceCode, string message,
                                        string valueText, WarningNotificationSeverity severity, bool active)
        {
            Timestamp = timestamp;
            SourceCode = sourceCode;
            Message = message;
            ValueText = valueText;
            Severity = severity;
            Active = active;
        }

        public DateTime Timestamp { get; private set; }
        public string SourceCode { get; private set; }
        public string Message { get; private set; }
        public string ValueText { get; private set; }
        public WarningNotificationSeverity Severity { get; private set; }
        public bool Active { get; private set; }
    }

    public class WarningNotificationModel : IWarningNotificationSink
    {
        private const int DefaultHistoryLimit = 100;
        private const int NormalEventTimeoutMs = 5000;
        private readonly int historyLimit;

        public WarningNotificationModel() : this(DefaultHistoryLimit) { }

        public WarningNotificationModel(int historyLimit)
        {
            // Clamped so the history always holds at least one item: a limit of 0 or -5 becomes 1.
            this.historyLimit = Math.Max(1, historyLimit);
        }

        private readonly object syncRoot = new object();
        private readonly List<WarningNotificationEvent> notifications = new List<WarningNotificationEvent>();
        private readonly List<IDataLinkFeedbackModel> feedbackModels = new List<IDataLinkFeedbackModel>();
        /// <summary>
        /// One pending removal timer per auto-expiring event; an entry leaves the map when its
        /// timer fires, its event is trimmed or the history is cleared.
        /// </summary>
        private readonly Dictionary<WarningNotificationEvent, Timer> normalEventTimers = new Dictionary<WarningNotificationEvent, Timer>();

        public event EventHandler<WarningNotificationEvent> NotificationAdded;
        public event EventHandler<WarningNotificationEvent> NotificationRemoved;
        public event EventHandler NotificationsCleared;

        public WarningNotificationEvent[] Notifications
        {
            get
            {
                lock (syncRoot)
                {
                    // A copy, newest first, so callers can enumerate it while the list changes.
                    return notifications.ToArray();
                }
            }
        }

        public void RegisterFeedback(IDataLinkFeedbackModel feedbackModel)
        {
            if (feedbackModel == null)
                return;

            lock (syncRoot)
            {
                // Registering the same model twice keeps one entry, so ClearAll acknowledges it
                // once.
                if (!feedbackModels.Contains(feedbackModel))
                    feedbackModels.Add(feedbackModel);
            }
        }

        public void ReportTransition(WarningNotificationEvent notificationEvent)
        {
            if (notificationEvent == null)
                return;

            // With the warning centre off, the event is dropped without being stored or announced.
            if (!WarningCenterPreferences.Enabled)
                return;

            lock (syncRoot)
            {
                // Inserted at the front and trimmed from the end: with a limit of 100, the 101st
                // event removes the oldest one and disposes its timer.
                notifications.Insert(0, notificationEvent);

                if (notifications.Count > historyLimit)
                    RemoveNotificationRange(historyLimit, notifications.Count - historyLimit);

                // A period of Timeout.Infinite makes the timer fire once, after
                // NormalEventTimeoutMs, on a thread-pool thread.
                if (IsAutoExpiringNormalEvent(notificationEvent))
                    normalEventTimers[notificationEvent] = new Timer(NormalEventTimerCallback, notificationEvent, NormalEventTimeoutMs, Timeout.Infinite);
            }

            // Raised outside the lock so handlers can call back into this model without waiting on
            // it.
            NotificationAdded?.Invoke(this, notificationEvent);
        }

        private bool IsAutoExpiringNormalEvent(WarningNotificationEvent notificationEvent)
        {
            // Active events and events of other severities stay until they are trimmed or cleared.
            return !notificationEvent.Active &&
                   (notificationEvent.Severity == WarningNotificationSeverity.Default ||
                    notificationEvent.Severity == WarningNotificationSeverity.Ok ||
                    notificationEvent.Severity == WarningNotificationSeverity.Inactive);
        }

        private void NormalEventTimerCallback(object state)
        {
            if (!(state is WarningNotificationEvent notificationEvent))
                return;

            bool removed = false;

            lock (syncRoot)
            {
                // If trimming or ClearAll removed the event first, Remove returns false and no
                // removal is announced.
                DisposeNormalEventTimer(notificationEvent);
                removed = notifications.Remove(notificationEvent);
            }

            if (removed)
                NotificationRemoved?.Invoke(this, notificationEvent);
        }

        public void ClearAll()
        {
            IDataLinkFeedbackModel[] feedbackModelsSnapshot;

            lock (syncRoot)
            {
                // The feedback models are copied under the lock and acknowledged after it, so
                // their calls run without holding it.
                feedbackModelsSnapshot = feedbackModels.ToArray();
                DisposeNormalEventTimers();
                notifications.Clear();
            }

            foreach (IDataLinkFeedbackModel feedbackModel in feedbackModelsSnapshot)
            {
                Feedback feedback = feedbackModel.GetFeedback();
                if (feedback != Feedback.INACTIVE && feedback != Feedback.DEFAULT)
                    feedbackModel.AcknowledgeFeedback();
            }

            // One cleared event stands for everything dropped here; no per-item removal events are
            // raised.
            NotificationsCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called with the lock held; timers are disposed before the items go, and the loop stops
        /// at the list's end.
        /// </summary>
        private void RemoveNotificationRange(int index, int count)
        {
            for (int n = index; n < index + count && n < notifications.Count; n++)
                DisposeNormalEventTimer(notifications[n]);

            notifications.RemoveRange(index, count);
        }

        private void DisposeNormalEventTimer(WarningNotificationEvent notificationEvent)
        {
            // Needs the caller to hold the lock, as it changes the shared timer map.
            if (normalEventTimers.TryGetValue(notificationEvent, out Timer timer))
            {
                normalEventTimers.Remove(notificationEvent);
                timer.Dispose();
            }
        }

        private void DisposeNormalEventTimers()
        {
            foreach (Timer timer in normalEventTimers.Values)
                timer.Dispose();

            normalEventTimers.Clear();
        }
    }
}
