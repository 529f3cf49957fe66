/*
 * Drives the trigger logger widget. It passes view actions (load, save all, save selection,
 * channel checkboxes, start/stop toggle) to the trigger logger model and mirrors the model's
 * logging state and channel Enabled flags back onto the view. While registering the view it builds
 * a controller for each channel view and its signal view. All signal views share one scroll
 * synchronization controller. The area last selected on any channel's plot is kept for saving a
 * selection. Model handlers attached in the constructor are removed when the view is disposed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.DigitalSignal;
using FENLAVIK.UI.Controllers.Widgets.TriggerLogger.Channel.Components.EventSignal;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger.Channel;
using FENLAVIK.UI.Model.Widgets.TriggerLogger;
using FENLAVIK.UI.Views.Widgets.TriggerLogger;
using FENLAVIK.UI.Views.Widgets.TriggerLogger.Channel;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using PropertyValueChangedEventArgs = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs;

namespace FENLAVIK.UI.Controllers.Widgets.TriggerLogger
{
    public class TriggerLoggerController : WidgetController<ITriggerLoggerView, ITriggerLoggerWidgetModel,
        TriggerLoggerWidget>
    {
        /// <summary>
        /// Dialog filter as description|pattern pairs, handed to the dialog builder along with
        /// FILTER_INDEX for every open and save dialog.
        /// </summary>
        private static readonly string FILTER = "Contoso trigger logger files (*.metlg)|*.metlg|.txt files (*.txt)|*.txt|All files (*.*)|*.*";
        private static readonly int FILTER_INDEX = 0;
        private static ILogger Logger = LogRepository.Instance["Core"];

        public TriggerLoggerController(ITriggerLoggerView view, ITriggerLoggerWidgetModel model,TriggerLoggerWidget widget) : base(view, model)
        {
            // Runs before Model.Widget is set, so view wiring and channel controllers are built
            // before the widget is assigned.
            this.RegisterView(View);
            foreach(ITriggerLoggerChannelModel channelModel in Model.TriggerLoggerModel.Channels)
            {
                // Lets a model-side change of a channel's Enabled flag update that channel's
                // checkbox.
                channelModel.PropertyChanged += OnTriggerLoggerChannelModelPropertyChanged;    
            }

            Model.TriggerLoggerModel.LoggingStarted += OnLoggingStarted;
            Model.TriggerLoggerModel.LoggingEnabled += OnLoggingEnabled;

            Model.Widget = widget;

        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);
            // Undoes the constructor's model subscriptions so the trigger logger model stops
            // calling into this controller.
            foreach (ITriggerLoggerChannelModel channelModel in Model.TriggerLoggerModel.Channels)
            {
                channelModel.PropertyChanged -= OnTriggerLoggerChannelModelPropertyChanged;
            }
            Model.TriggerLoggerModel.LoggingStarted -= OnLoggingStarted;
            Model.TriggerLoggerModel.LoggingEnabled -= OnLoggingEnabled;
        }

        private void OnLoggingEnabled(object sender, bool enabled)
        {
            // The model's enabled flag drives the start/stop button directly.
            View.ButtonEnabled = enabled;
        }

        private void OnLoggingStarted(object sender, bool started)
        {
            ChangeToggleButtonAppearance(started);
            // Checkbox auto-check is turned off while logging runs and back on when it stops.
            SetChannelsAutoCheck(!started);
        }

        public void SetChannelsAutoCheck(bool autoCheck)
        {
            // Goes over ChannelsIds rather than the Channels collection.
            foreach (TriggerLoggerChannelId channelId in Model.TriggerLoggerModel.ChannelsIds)
            {
                //Events channel wont have a Check box.
                //skip cam a as well as we dont get cam a checksum
                if (channelId != TriggerLoggerChannelId.Events && channelId != TriggerLoggerChannelId.CamA)
                {
                    View.SetAutoCheck(channelId, autoCheck);
                }
            }
        }

        /// <summary>
        /// Only "Enabled" changes are mirrored to the view; other properties and senders that are
        /// not channel models are ignored.
        /// </summary>
        private void OnTriggerLoggerChannelModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            ITriggerLoggerChannelModel channelModel = sender as ITriggerLoggerChannelModel;
            if (channelModel != null)
            {
                if (e.PropertyName.Equals("Enabled"))
                {
                    View.SetChecked(channelModel.Id, channelModel.Enabled);
                }
            }
        }

        /// <summary>
        /// No widget-specific display or clear work is done for this widget.
        /// </summary>
        protected override void OnWidgetClear(TriggerLoggerWidget oldWidget)
        {

        }

        protected override void OnWidgetDisplay(TriggerLoggerWidget newWidget)
        {

        }

        /// <summary>
        /// Reverses the view event subscriptions made in RegisterView. The Disposed handler and the
        /// per-channel area handlers stay attached.
        /// </summary>
        public void UnregisterView(ITriggerLoggerView view)
        {
            view.LoadFromFile -= OnLoadFromFile;
            this.View.SaveSelectedToFile -= OnSaveSelectedToFile;
            view.SaveToFile -= OnSaveToFile;
            view.ChannelEnabledStateChanged -= OnViewChannelEnabledStateChanged;
            view.ToggleButtonClick -= OnViewToggleButtonClick;
        }

        public void RegisterView(ITriggerLoggerView view)
        {
            // Ties view disposal to the base handler.
            View.Disposed += base.OnViewDisposed;

            View.LoadFromFile += OnLoadFromFile;
            View.SaveToFile += OnSaveToFile;
            View.SaveSelectedToFile += OnSaveSelectedToFile;
            View.ChannelEnabledStateChanged += OnViewChannelEnabledStateChanged;
            View.ToggleButtonClick += OnViewToggleButtonClick;
            // Starts the button in the state that matches whether logging is already running.
            ChangeToggleButtonAppearance(Model.TriggerLoggerModel.IsStarted);
            // One synchronization controller is shared by every signal view built below; each view
            // is removed from it when its channel view is disposed.
            SquareSignalSynchronizationController synchronizationController =
                new SquareSignalSynchronizationController(view.ScrollBar, Model.TriggerLoggerModel);

            // The events channel gets an EventSignalController instead of a square-signal one, and
            // its plot raises no area selection here. This is done only when the model has at
            // least one channel.
            if (this.Model.TriggerLoggerModel.Channels.Count > 0)
            {
                ITriggerLoggerChannelModel channelModel = Model.TriggerLoggerModel.TriggerLoggerEventsChannel;
                ITriggerLoggerChannelView channelView = view.GetChannelView(channelModel.Id);
                channelView.Controller = new TriggerLoggerChannelController(channelView, channelModel);
                channelView.SignalView.Controller = new EventSignalController(channelView.SignalView, channelModel);

                View.SetChecked(channelModel.Id, channelModel.Enabled);
                synchronizationController.AddView(channelView.SignalView);
                channelView.Disposed += delegate(object sender, EventArgs e)
                {
                    synchronizationController.RemoveView(channelView.SignalView);
                };
            }

            // Each listed channel gets a SquareSignalController and reports area selection. A
            // selection from any channel replaces SelectedArea.
            foreach (TriggerLoggerChannelModel channelModel in Model.TriggerLoggerModel.Channels)
            {
                ITriggerLoggerChannelView channelView = view.GetChannelView(channelModel.Id);
                channelView.Controller = new TriggerLoggerChannelController(channelView, channelModel);
                channelView.SignalView.Controller = new SquareSignalController(channelView.SignalView, channelModel);

                View.SetChecked(channelModel.Id, channelModel.Enabled);
                synchronizationController.AddView(channelView.SignalView);
                channelView.Disposed += delegate(object sender, EventArgs e)
                {
                    synchronizationController.RemoveView(channelView.SignalView);
                };

                channelView.SignalView.AreaSelected += OnAreaSelected;
                channelView.SignalView.AreaDeselected += OnAreaDeselected;
            }
        }

        /// <summary>
        /// Null means nothing is selected; otherwise it holds the start and end points of the last
        /// area selected on any channel plot.
        /// </summary>
        private Tuple<DataPoint<double>, DataPoint<double>> SelectedArea { get; set; }
       
        private void OnAreaDeselected(object sender, Tuple<DataPoint<double>, DataPoint<double>> area)
        {
            SelectedArea = null;
        }

        private void OnAreaSelected(object sender, Tuple<DataPoint<double>, DataPoint<double>> area)
        {
            SelectedArea = area;

        }

        private void OnViewToggleButtonClick(object sender, EventArgs e)
        {
            // The button's look is not changed here; it follows the model's LoggingStarted event.
            Model.TriggerLoggerModel.ToggleLogging();
        }

        private void OnViewChannelEnabledStateChanged(object sender, Tuple<TriggerLoggerChannelId, bool> e)
        {
            // Item1 is the channel id and Item2 the new checked state, written straight onto that
            // channel's model.
            Model.TriggerLoggerModel[e.Item1].Enabled = e.Item2;
        }

        private void ChangeToggleButtonAppearance(bool started)
        {
            // Button enablement comes from IsEnabled in both states. A started logger shows a red
            // Stop button; a stopped one shows a green Start button.
            View.ButtonEnabled = Model.TriggerLoggerModel.IsEnabled;
            if (started)
            {
                View.ButtonText = Strings.Stop;
                View.ButtonBackColor = System.Drawing.Color.Red;
                View.ButtonBorderColor = System.Drawing.Color.Red;
                View.ButtonMouseDownBackColor = System.Drawing.Color.Tomato;
                View.ButtonMouseOverBackColor = System.Drawing.Color.DarkRed;
            }
            else
            {
                View.ButtonText = Strings.Start;
                View.ButtonBackColor = System.Drawing.Color.SeaGreen;
                View.ButtonBorderColor = System.Drawing.Color.Green;
                View.ButtonMouseDownBackColor = System.Drawing.Color.SeaGreen;
                View.ButtonMouseOverBackColor = System.Drawing.Color.MediumSeaGreen;
            }
        }

        /// <summary>
        /// Saves only the X range of the selection. For example, a selection from X 2.5 to X 7.0
        /// passes 2.5 and 7.0 to Save. With nothing selected it shows a message and opens no
        /// dialog.
        /// </summary>
        protected void OnSaveSelectedToFile(object sender, EventArgs args)
        {
            try
            {
                if (SelectedArea == null)
                {
                    View.DialogBuilder.DisplayInformation("No points selected! Please select an area of the plot.", "No points selected.");
                }
                else
                {
                    string fileName = View.DialogBuilder.SaveFileDialog(FILTER, FILTER_INDEX);
                    // A null file name means the dialog was cancelled, so nothing is written.
                    if (fileName != null)
                    {
                        Model.TriggerLoggerModel.Save(fileName, SelectedArea.Item1.X,SelectedArea.Item2.X);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error: Could not write file to disk. Exception:{2}{3}",
                    "TriggerLoggerController", "OnSaveSelectedToFile",
                    Environment.NewLine, e.ToString());
                // The error is always logged, but it is shown to the user only when the sender is
                // a trigger logger view.
                ITriggerLoggerView view = sender as ITriggerLoggerView;
                if (view != null)
                {
                    view.DialogBuilder.DisplayError(
                        "Error: Could not write file to disk. Original error: " + e.Message,
                        "Error Saving.");
                }

            }

        }

        /// <summary>
        /// Saves the whole log with no range. A cancelled dialog does nothing, and failures are
        /// logged and shown to the user as in the selection save.
        /// </summary>
        protected void OnSaveToFile(object sender, EventArgs args)
        {
            try
            {
                string fileName = View.DialogBuilder.SaveFileDialog(FILTER, FILTER_INDEX);
                if (fileName != null)
                {
                    Model.TriggerLoggerModel.Save(fileName);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error: Could not write file to disk. Exception:{2}{3}",
                    "TriggerLoggerController", "OnSaveToFile",
                    Environment.NewLine, e.ToString());
                ITriggerLoggerView view = sender as ITriggerLoggerView;
                if (view != null)
                {
                    view.DialogBuilder.DisplayError(
                        "Error: Could not write file to disk. Original error: " + e.Message,
                        "Error Saving.");
                }

            }

        }

        /// <summary>
        /// Loads a file chosen through the same filter into the trigger logger model. A cancelled
        /// dialog does nothing, and read errors are logged and shown to the user when the sender is
        /// a trigger logger view.
        /// </summary>
        public void OnLoadFromFile(object sender, EventArgs args)
        {
            try
            {

                string fileName = View.DialogBuilder.OpenFileDialog(FILTER, FILTER_INDEX);
                if (fileName != null)
                {
                    Model.TriggerLoggerModel.Load(fileName);
                }
            }
            catch (Exception e)
            {

                Logger.LogError("{0}:{1}:Error: Could not read file from disk. Exception:{2}{3}",
                                "TriggerLoggerController", "OnLoadFromFile",
                                Environment.NewLine, e.ToString());
                ITriggerLoggerView view = sender as ITriggerLoggerView;
                if (view != null)
                {
                    view.DialogBuilder.DisplayError(
                        "Error: Could not read file from disk. Original error: " + e.Message,
                        "Error Loading.");
                }

            }

        }

    }
}
