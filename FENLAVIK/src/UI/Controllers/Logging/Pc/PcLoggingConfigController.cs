/*
 * Binds a PC logging configuration view to the logging model. The constructor fills the view from
 * the model's default configuration. Each ConfigurationChanged event from the view becomes a new
 * LoggingConfig, which is stored in the model and saved. The handlers stay attached until the view
 * raises Disposed.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.UI.Model.Logging.Pc;
using FENLAVIK.UI.Views.Logging.Pc;
using FENLAVIK.Xml.Model.Logging.Pc;

namespace FENLAVIK.UI.Controllers.Logging.Pc
{
    class PcLoggingConfigController
    {
        private IPcLoggingConfigView View { get; set; }
        private IPcLoggingModel Model { get; set; }

        public PcLoggingConfigController(IPcLoggingConfigView view, IPcLoggingModel model)
        {
            View = view;
            Model = model;

            View.ConfigurationChanged += OnViewConfigurationChanged;
            View.Disposed += OnViewDisposed;

            // The view gets a fixed frequency range of 10 to 25 before the configured frequency is
            // set, and the configured value is passed as is, not clamped here.
            View.SetMinFrequency(10);
            View.SetMaxFrequency(25);
            View.SetFrequency(Model.LoggingConfig.DefaultConfig.Frequency);
            View.SetFolder(Model.LoggingConfig.DefaultConfig.Folder);

            var tempDelimiters = (Delimiters[])System.Enum.GetValues(typeof(Delimiters));
            var delimiters = new Delimiters[tempDelimiters.Length];
            tempDelimiters.CopyTo(delimiters, 0);
            // Comma is the fallback when no enum member matches the configured delimiter.
            var delimiter = Delimiters.Comma;

            foreach (var d in delimiters) {
                // Each member's underlying value is cast to a char and compared as a one-character
                // string, so a configured delimiter of any other length never matches and Comma is
                // kept.
                if (Model.LoggingConfig.DefaultConfig.Delimiter.Equals(((char)d).ToString())) {
                    delimiter = d;
                    break;
                }
            }

            View.SetDelimiters(delimiters);
            View.SetDelimiter(delimiter);
            View.SetChannels(Model.GetChannels());
        }

        private void OnViewDisposed(object sender, EventArgs e)
        {
            View.ConfigurationChanged -= OnViewConfigurationChanged;
            View.Disposed             -= OnViewDisposed;
        }

        private void OnViewConfigurationChanged(object sender, IPcLoggingConfig e)
        {
            var channels = new List<Channel>();

            // Only channels the view marks as selected are kept, and each new Channel carries only
            // the Id.
            foreach (var channel in e.Channels) {
                if (channel.IsSelected) {
                    channels.Add(new Channel
                    {
                        Id = channel.Id
                    });
                }
            }

            // A fresh Config is built from the event payload instead of editing the existing
            // default config.
            var loggingConfig = new LoggingConfig
            {
                DefaultConfig = new Config
                {
                    ProductName = e.ProductName,
                    ModelName   = e.ModelName,
                    Version     = e.Version,
                    Folder      = e.Folder,
                    Delimiter   = e.Delimiter,
                    Frequency   = e.Frequency,
                    Channels    = channels
                }
            };

            // The model must hold the new config before Save is called, because Save persists the
            // model's current state.
            Model.SetLoggingConfig(loggingConfig);
            Model.Save();
        }
    }
}
