/*
 * Connects the PC logging menu view to the logging model. The view's configure, toggle and mark
 * commands are passed to the model, and a failed IActionResponse is shown as an error box with its
 * message. The toggle button text follows the model's LoggingStatus through PropertyChanged. Every
 * subscription, including the one on the model, is removed when the view raises Disposed.
 */
using FENLAVIK.UI.Model.Logging.Pc;
using FENLAVIK.UI.Views.Logging.Pc;
using System;
using FENLAVIK.Util.Generic;

namespace FENLAVIK.UI.Controllers.Logging.Pc
{
    public class PcLoggingController
    {
        private IPcLoggingView View { get; set; }
        private IPcLoggingModel Model { get; set; }

        public PcLoggingController(IPcLoggingView view, IPcLoggingModel model)
        {
            View = view;
            Model = model;

            View.ConfigureLogging += OnViewConfigureLogging;
            View.ToggleLogging += OnViewToggleLogging;
            View.MarkLogging += OnViewMarkLogging;
            View.Disposed += OnViewDisposed;

            Model.PropertyChanged += OnModelPropertyChanged;

            // At construction the text depends on IsStarted only.
            View.SetToggleLoggingButtonText(Model.LoggingStatus.IsStarted
                    ? Strings.MainMenuStopPcLogging : Strings.MainMenuStartPcLogging);
        }

        private void OnModelPropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Other property changes are ignored here. A pending restart also shows the Stop text.
            if (e.PropertyName.Equals(nameof(Model.LoggingStatus)))
            {
                View.SetToggleLoggingButtonText(
                    Model.LoggingStatus.IsStarted || Model.LoggingStatus.PendingRestart
                        ? Strings.MainMenuStopPcLogging : Strings.MainMenuStartPcLogging);
            }
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            View.Disposed             -= OnViewDisposed;
            View.MarkLogging          -= OnViewMarkLogging;
            View.ToggleLogging        -= OnViewToggleLogging;
            View.ConfigureLogging     -= OnViewConfigureLogging;

            // Removing this handler drops the model's reference to this controller once the view
            // is gone.
            Model.PropertyChanged -= OnModelPropertyChanged;
        }

        private void OnViewMarkLogging(object sender, EventArgs e)
        {
            IActionResponse response = Model.MarkLogging();

            if (!response.IsSuccessful) {
                View.MessageBoxDialog.ShowError(response.Message, Strings.Error);
            }
        }

        private void OnViewToggleLogging(object sender, EventArgs e)
        {
            // The button text is not set here; it changes only when the model reports a
            // LoggingStatus change.
            IActionResponse response = Model.ToggleLogging();

            if (!response.IsSuccessful) {
                View.MessageBoxDialog.ShowError(response.Message, Strings.Error);
            }
        }

        private void OnViewConfigureLogging(object sender, EventArgs e)
        {
            // The model is asked first whether configuring is allowed, and when it refuses, no
            // configuration view is created.
            IActionResponse response = Model.CanConfigureLogging();

            if (response.IsSuccessful) {
                // The new controller is not stored; it stays reachable through the handlers it
                // attaches to the new view, and it detaches them when that view is disposed.
                var controller = new PcLoggingConfigController(
                    View.CreateConfigurationView(), Model);
            }
            else {
                View.MessageBoxDialog.ShowError(response.Message, Strings.Error);
            }
        }
    }
}
