/*
 * Trigger logger contract. Views register and unregister, Start and Stop drive logging, and Save
 * and Load take a file path. Events report the enabled and started states and batches of
 * ReportResponse entities.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.TriggerLogger
{
    public interface ITriggerLoggerPresenter
    {
        bool IsEnabled { get; }

        bool IsStarted { get; }

        event EventHandler<bool> LoggingEnabled;
        event EventHandler<bool> LoggingStarted;
        event EventHandler<List<FENLAVIK.Comms.Messages.TriggerLogger.ReportResponse.Entity>> LoggingReported;

        void RegisterView(ITriggerLoggerView view);
        void UnregisterView(ITriggerLoggerView view);
        void Start();
        void Stop();
        void Save(string filePath);
        void Load(string filePath);
    }
}
