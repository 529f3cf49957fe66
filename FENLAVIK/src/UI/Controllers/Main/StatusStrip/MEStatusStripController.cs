/*
 * Drives a status strip from its models. MEStatusStripController starts a thread-pool timer that
 * fires every 500 ms and flips a flash flag on each tick. It passes that flag to one
 * DataLinkFeedbackController per data-link warning and to the table map selection controllers, and
 * flashes the Rx/Tx images when their counters move. Each feedback controller colors its label
 * through color visitors, keeps an active feedback on screen for a settings delay, refreshes its
 * tooltip on model changes, acknowledges on click, and reports feedback transitions to an optional
 * notification sink. The feedback list is rebuilt and snapshotted under one shared lock.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.DataLink.Feedbacks;
using Feedbacks = FENLAVIK.Models.Data.DataLink.Feedbacks;
using FENLAVIK.UI.Component.Main.StatusStrip;
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Views.Main.StatusStrip;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.Threading;

namespace FENLAVIK.UI.Controllers.Main.StatusStrip
{
    /// <summary>
    /// Binds one warning label to one feedback model, and owns that model once constructed, since
    /// Dispose also disposes it when it is IDisposable.
    /// </summary>
    public class DataLinkFeedbackController : IDisposable
    {
        /// <summary>
        /// Visitors that turn a Feedback into the label's foreground or background color.
        /// </summary>
        private IFeedbackVisitor<System.Drawing.Color> FeedbackForeColor;
        private IFeedbackVisitor<System.Drawing.Color> FeedbackBackColor;
        private ILabelControlView View { get; set; }
        private IDataLinkFeedbackModel Model { get; set; }
        private IWarningNotificationSink WarningNotificationSink { get; set; }

        public DataLinkFeedbackController(ILabelControlView view, IDataLinkFeedbackModel model)
            : this(view, model, null) { }

        public DataLinkFeedbackController(ILabelControlView view, IDataLinkFeedbackModel model, IWarningNotificationSink warningNotificationSink)
        {
            View = view ?? throw new ArgumentNullException("View is null");
            Model = model ?? throw new ArgumentNullException("Model is null");
            WarningNotificationSink = warningNotificationSink;
            FeedbackForeColor = new FeedbackForeColorVisitor();
            FeedbackBackColor = new FeedbackBackColorVisitor();

            // Registration happens before any transition can be reported, so the sink knows the
            // model first.
            WarningNotificationSink?.RegisterFeedback(Model);

            // The static model tooltip is shown until UpdateToolTip replaces it with live data.
            View.SetToolTip(Model.ToolTip);

            // Tying Dispose to the view's Disposed event makes the controller's lifetime follow
            // its label.
            View.Disposed += View_Disposed;
            View.Click += View_Click;
            Model.PropertyChanged += Model_PropertyChanged;
        }

        private void View_Disposed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Both watched properties lead to the same refresh; any other property name is ignored.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (disposed)
                return;

            if (e.PropertyName.Equals("DeviceConnected"))
            {
                UpdateToolTip();
            }
            else if (e.PropertyName.Equals("DataLinkModel"))
            {
                UpdateToolTip();
            }
        }


        /// <summary>
        /// UpdateView runs on the timer's thread-pool callback, so this lock serializes it with
        /// tooltip updates and keeps the disposed check, the colors and the hold state consistent.
        /// </summary>
        private readonly object syncRoot = new object();
        private void UpdateToolTip()
        {
            lock (syncRoot)
            {
                if (disposed)
                    return;

                // With live data the tooltip shows the value's text, or the raw value when no text
                // exists, for example NameWithUnit followed by " [ 12.5 ]" for an unlabelled value
                // of 12.5.
                if (Model.DeviceConnected && Model.DataLinkModel != null)
                {
                    String value = Model.DataLinkModel.GetTextForValue(Model.DataLinkModel.Value);

                    if (value == null)
                        value = Model.DataLinkModel.Value.ToString();

                    View.SetToolTip(Model.DataLinkModel.NameWithUnit + " [ " + value + " ]");
                }
                else
                    View.SetToolTip(Model.ToolTip);
            }
        }

        /// <summary>
        /// Acknowledging can stop the flashing once the feedback returned by the model reports
        /// Acknowledged, because UpdateFeedbackColors only alternates colors for unacknowledged
        /// flashing feedback.
        /// </summary>
        private void View_Click(object sender, EventArgs e)
        {
            if (disposed)
                return;

            Model.AcknowledgeFeedback();
        }

        /// <summary>
        /// The last feedback sent to the sink, used to drop repeats; the flag separates the very
        /// first report from later ones.
        /// </summary>
        private Feedbacks.Feedback lastNotificationFeedback = Feedbacks.Feedback.INACTIVE;
        private bool hasLastNotificationFeedback = false;
        /// <summary>
        /// The feedback actually painted, plus the remaining hold time, counted down by 0.5 per
        /// tick, which is 500 ms in MEStatusStripController.
        /// </summary>
        private Feedbacks.Feedback activeFeedback = Feedbacks.Feedback.INACTIVE;
        private double activeDelay = 0;
        private bool disposed = false;
        /// <summary>
        /// Called once per timer tick, with flashed alternating between true and false.
        /// </summary>
        public void UpdateView(bool flashed)
        {
            lock (syncRoot)
            {
                if (disposed)
                    return;

                // While disconnected, the held feedback and delay are left untouched, and the
                // label shows its initial fore color and the INACTIVE back color.
                if (!Model.DeviceConnected)
                {
                    ReportFeedbackTransition(Feedbacks.Feedback.INACTIVE);
                    View.SetForeColor(View.InitialForeColor);
                    View.SetBackColor(FeedbackBackColor.Visit(Feedbacks.Feedback.INACTIVE));
                    return;
                }

                var feedback = Model.GetFeedback();
                ReportFeedbackTransition(feedback);
                // Trace with Delay 3: an alarm sets activeDelay to 3; later DEFAULT ticks lower it
                // to 2.5, 2, … 0 while the alarm stays painted; the seventh DEFAULT tick finally
                // paints DEFAULT, so the alarm lingers about 3 s. The sink instead receives the
                // raw feedback at once.
                if (feedback != Feedbacks.Feedback.INACTIVE && feedback != Feedbacks.Feedback.DEFAULT)
                {
                    activeFeedback = feedback;
                    activeDelay = Model.Settings.Settings.Delay;
                }
                else if (activeDelay <= 0)
                    activeFeedback = feedback;
                else
                    activeDelay -= 1.0 / 2;

                UpdateFeedbackColors(activeFeedback, flashed);
            }
        }

        /// <summary>
        /// Flashing, unacknowledged feedback swaps between the label's initial colors and the
        /// feedback colors on alternate ticks; all other feedback is painted steadily.
        /// </summary>
        private void UpdateFeedbackColors(Feedbacks.Feedback feedback, bool flashed)
        {
            if (feedback.Flashing && !feedback.Acknowledged)
            {
                if (flashed)
                {
                    View.SetForeColor(View.InitialForeColor);
                    View.SetBackColor(View.InitialBackColor);
                }
                else
                {
                    View.SetForeColor(feedback.Accept(FeedbackForeColor));
                    View.SetBackColor(feedback.Accept(FeedbackBackColor));
                }
            }
            else
            {
                View.SetForeColor(feedback.Accept(FeedbackForeColor));
                View.SetBackColor(feedback.Accept(FeedbackBackColor));
            }
        }

        /// <summary>
        /// Example: a first INACTIVE only sets the baseline; then Warning is reported, a repeated
        /// Warning is skipped, and a later DEFAULT is reported as a return to normal. Without a
        /// sink, no baseline is kept.
        /// </summary>
        private void ReportFeedbackTransition(Feedbacks.Feedback feedback)
        {
            if (WarningNotificationSink == null)
                return;

            if (!hasLastNotificationFeedback)
            {
                hasLastNotificationFeedback = true;
                lastNotificationFeedback = feedback;

                if (IsInitialReportable(feedback))
                    WarningNotificationSink.ReportTransition(CreateNotification(feedback));

                return;
            }

            if (feedback == lastNotificationFeedback)
                return;

            lastNotificationFeedback = feedback;
            WarningNotificationSink.ReportTransition(CreateNotification(feedback));
        }

        /// <summary>
        /// On the first observation, only Warning or Alarm severities are worth reporting, so a
        /// quiet start sends nothing.
        /// </summary>
        private bool IsInitialReportable(Feedbacks.Feedback feedback)
        {
            WarningNotificationSeverity severity = GetSeverity(feedback);
            return severity == WarningNotificationSeverity.Warning
                || severity == WarningNotificationSeverity.Alarm;
        }

        /// <summary>
        /// source marks an active condition; INACTIVE and DEFAULT yield a "normal" description,
        /// built from the model tooltip, and are stamped with local time.
        /// </summary>
        private WarningNotificationEvent CreateNotification(Feedbacks.Feedback feedback)
        {
            WarningNotificationSeverity severity = GetSeverity(feedback);
            bool source = feedback != Feedbacks.Feedback.INACTIVE && feedback != Feedbacks.Feedback.DEFAULT;
            string value = GetValueText();
            string description = source
                ? Model.ToolTip
                : Model.ToolTip + " normal";

            return new WarningNotificationEvent(DateTime.Now, Model.Text, description, value, severity, source);
        }

        /// <summary>
        /// The value is formatted to at most three decimals, so 12.34567 becomes "NameWithUnit:
        /// 12.346"; it reads "No data" when disconnected or no data link model is set.
        /// </summary>
        private string GetValueText()
        {
            if (!Model.DeviceConnected || Model.DataLinkModel == null)
                return "No data";

            string value = Model.DataLinkModel.GetTextForValue(Model.DataLinkModel.Value);
            if (value == null)
                value = Model.DataLinkModel.Value.ToString("0.###");

            return string.Format("{0}: {1}", Model.DataLinkModel.NameWithUnit, value);
        }

        /// <summary>
        /// The type tests run in order Alarm, Warning, Ok; DEFAULT is matched by equality, and
        /// everything else, INACTIVE included, maps to Inactive.
        /// </summary>
        private WarningNotificationSeverity GetSeverity(Feedbacks.Feedback feedback)
        {
            if (feedback is Feedbacks.Alarm)
                return WarningNotificationSeverity.Alarm;

            if (feedback is Feedbacks.Warning)
                return WarningNotificationSeverity.Warning;

            if (feedback is Feedbacks.Ok)
                return WarningNotificationSeverity.Ok;

            if (feedback == Feedbacks.Feedback.DEFAULT)
                return WarningNotificationSeverity.Default;

            return WarningNotificationSeverity.Inactive;
        }

        /// <summary>
        /// Repeated calls do nothing; setting disposed first makes the event handlers and
        /// UpdateView return early from then on.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            Model.PropertyChanged -= Model_PropertyChanged;
            View.Disposed -= View_Disposed;
            View.Click -= View_Click;

            (Model as IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// Owns the status strip's child controllers and the 500 ms timer that animates them.
    /// </summary>
    public class MEStatusStripController
    {
        /// <summary>
        /// Static images are shared across instances: green for activity, red for idle.
        /// </summary>
        private static readonly System.Drawing.Bitmap RxFlashImage = Properties.Resources.arrowdowngreen24;
        private static readonly System.Drawing.Bitmap RxIdleImage = Properties.Resources.arrowdownred24;
        private static readonly System.Drawing.Bitmap TxFlashImage = Properties.Resources.arrowupgreen24;
        private static readonly System.Drawing.Bitmap TxIdleImage = Properties.Resources.arrowupred24;

        /// <summary>
        /// Counter values from the previous tick, compared to spot Rx/Tx activity.
        /// </summary>
        private int lastRxCount = 0;
        private int lastTxCount = 0;
        private bool flashed = false;
        private IMEStatusStripView View { get; set; }
        private IMEStatusStripModel Model { get; set; }
        private ConnectionInfoController ConnectionInfoController { get; set; }
        private List<DataLinkFeedbackController> FeedbackControllers { get; set; }
        private List<TableMapSelectionController> TableMapSelectionControllers { get; set; }
        private Timer Timer { get; set; }
        private IWarningNotificationSink WarningNotificationSink { get; set; }
        /// <summary>
        /// Guards FeedbackControllers between rebuilds and the timer's snapshot.
        /// </summary>
        private object feedbackControllersLock = new object();

        public MEStatusStripController(IMEStatusStripView view, IMEStatusStripModel model)
            : this(view, model, null) { }

        public MEStatusStripController(IMEStatusStripView view, IMEStatusStripModel model, IWarningNotificationSink warningNotificationSink)
        {

            View = view ?? throw new ArgumentNullException("ToolStrip view is null");
            Model = model ?? throw new ArgumentNullException("ToolStrip model is null");
            WarningNotificationSink = warningNotificationSink;

            ConnectionInfoController = new ConnectionInfoController(View.ConnectionInfoView, Model.ConnectionInfoModel);

            FeedbackControllers = new List<DataLinkFeedbackController>();
            // Warning labels are built before the separator and the table map labels.
            RebuildFeedbackControllers();

            View.CreateSeparator();

            TableMapSelectionControllers = new List<TableMapSelectionController>();
            // Each table map label starts as its Format applied to "0", until its controller
            // updates it.
            foreach(ITableMapSelectionModel info in Model.TableMapSelections)
            {
                TableMapSelectionControllers.Add(new TableMapSelectionController(View.CreateLabel(string.Format(info.Format,"0"),info.ToolTip), info ));
            }
            // A fixed caption with constant black-on-white colors and no controller.
            ILabelControlView lblSelMap = View.CreateLabel("Sel. Map.:", "Table Map Selection");
            lblSelMap.SetForeColor(System.Drawing.Color.Black);
            lblSelMap.SetBackColor(System.Drawing.Color.White);

            Model.PropertyChanged += Model_PropertyChanged;
            View.Disposed += View_Disposed;

            // The timer starts last, once every controller exists; due time 0 makes the first tick
            // run immediately.
            Timer = new Timer(TimerCallback);
            Timer.Change(0, 500);
        }

        /// <summary>
        /// Unhooks events, disposes the feedback controllers and stops the timer so no further
        /// ticks touch the view.
        /// </summary>
        private void View_Disposed(object sender, EventArgs e)
        {
            Model.PropertyChanged -= Model_PropertyChanged;
            View.Disposed -= View_Disposed;
            DisposeFeedbackControllers();
            Timer.Dispose();
        }

        /// <summary>
        /// Copying the list under the lock lets a rebuild run during the loop; controllers disposed
        /// meanwhile return early through their disposed check.
        /// </summary>
        protected virtual void TimerCallback(object state)
        {
            var controllers = new DataLinkFeedbackController[0];

            lock (feedbackControllersLock)
                controllers = FeedbackControllers.ToArray();

            foreach (var fc in controllers)
                fc.UpdateView(flashed);

            foreach (var fc in TableMapSelectionControllers)
                fc.UpdateView(flashed);

            // An image flashes only on ticks where flashed is true and the count differs from the
            // previous tick; a change seen on a non-flashed tick is absorbed because the last
            // counts are overwritten every tick.
            if (flashed && lastRxCount != Model.RxCount)
                View.Rx.SetImage(RxFlashImage);
            else
                View.Rx.SetImage(RxIdleImage);

            if (flashed && lastTxCount != Model.TxCount)
                View.Tx.SetImage(TxFlashImage);
            else
                View.Tx.SetImage(TxIdleImage);

            lastRxCount = Model.RxCount;
            lastTxCount = Model.TxCount;
            flashed = !flashed;
        }

        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("LoggingStatus"))
            {
                // Pending restart takes precedence for the color, whereas a started log takes
                // precedence for the tooltip; with neither, the tooltip is cleared to null.
                View.Logging.SetBackColor(
                                Model.LoggingStatus.PendingRestart ?
                                    Theme.LoggingStatusStripPendingBackColor
                                    : (Model.LoggingStatus.IsStarted ?
                                        Theme.LoggingStatusStripStartedBackColor
                                        : View.Logging.InitialBackColor));
                View.Logging.SetToolTip(
                    Model.LoggingStatus.IsStarted ?
                            "Logging in file [" + Model.LoggingStatus.FilePath + "]"
                        : (Model.LoggingStatus.PendingRestart ?
                                Strings.WaitingReconnect
                            : null));
            }
            else if (e.PropertyName.Equals("AutotuneStarted"))
            {
                View.Autotune.SetBackColor(Model.AutotuneStarted ? Theme.AutotuneStatusStripStartedBackColor : View.Autotune.InitialBackColor);
            }
            else if (e.PropertyName.Equals("PowerCycleRequired"))
            {
                View.PowerCycle.SetBackColor(Model.PowerCycleRequired ? Theme.PowerCycleRequiredStatusStripBackColor : View.PowerCycle.InitialBackColor);
            }
            else if (e.PropertyName.Equals("PlaybackModeStarted"))
            {
                View.PlaybackMode.SetBackColor(Model.PlaybackModeStarted ? Theme.PlaybackStartedStatusStripBackColor : View.PlaybackMode.InitialBackColor);
            }
            else if (e.PropertyName.Equals("CalibrationSource"))
            {
                // A missing source, or a blank name, shows "-" with the initial color.
                string calibrationFile = Model?.CalibrationSource?.NameWithoutExtension ?? "";

                if (!string.IsNullOrWhiteSpace(calibrationFile))
                {
                    View.CalibrationFile.SetText(calibrationFile);
                    View.CalibrationFile.SetBackColor(Theme.CalibrationSourceStatusStripLoadedBackColor);
                }
                else
                {
                    View.CalibrationFile.SetText("-");
                    View.CalibrationFile.SetBackColor(View.CalibrationFile.InitialBackColor);
                }
            }
            else if (e.PropertyName.Equals("DataLinkWarnings"))
            {
                // A new warning list replaces every feedback controller and label.
                RebuildFeedbackControllers();
            }
        }

        /// <summary>
        /// Old controllers are disposed, which also disposes their models, before their labels are
        /// cleared and new ones are created, one per warning model.
        /// </summary>
        private void RebuildFeedbackControllers()
        {
            lock (feedbackControllersLock)
            {
                DisposeFeedbackControllers();
                View.ClearWarningItems();
                View.CreateWarningSeparator();

                foreach (IDataLinkFeedbackModel model in Model.DataLinkWarnings)
                    FeedbackControllers.Add(new DataLinkFeedbackController(View.CreateWarningLabel(model.Text, model.ToolTip), model, WarningNotificationSink));
            }
        }

        /// <summary>
        /// Used by the locked rebuild and by view disposal; the list is emptied after disposal so
        /// no stale controller is reused.
        /// </summary>
        private void DisposeFeedbackControllers()
        {
            foreach (DataLinkFeedbackController controller in FeedbackControllers)
                controller.Dispose();

            FeedbackControllers.Clear();
        }
    }
}
