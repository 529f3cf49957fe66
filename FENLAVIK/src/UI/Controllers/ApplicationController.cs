/*
 * Wires the main application view and model together and reacts to what they, the device protocol
 * service, another process and a global event emitter report. The constructor subscribes to view
 * lifecycle events, model property changes, protocol-service load events and the inter-process
 * channel, then acts on a file named at start. A .mefw file opens the firmware update view, and a
 * .mecal file goes through LoadCalibrationSource, which can first download a missing DEF file and
 * then retry. Load events from the protocol service drive the view's progress bar, and a finished
 * calibration load stores a snapshot that the Closing handler compares with the live model before
 * offering to save. The shared closing flag links the Closing handler with the DeviceStatus branch
 * of the model handler, so a CLOSED status raised during shutdown writes no backup file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI.Controllers.Help.Resources;
using FENLAVIK.UI.Controllers.Main.PortScan;
using FENLAVIK.UI.Controllers.Wizards.Calibration;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Forms.View;
using FENLAVIK.UI.Model.Help.Resources;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Wizards;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.Update;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Events;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Layout;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Net.Resources;
using FENLAVIK.Xml.Model.Net.Update;
using Drawing = System.Drawing;

namespace FENLAVIK.UI.Controllers
{
    using Util = FENLAVIK.Models.Data.Util;
    public class ApplicationController
    {
        public IApplicationModel ApplicationModel { get; private set; }
        public IApplicationView ApplicationView { get; private set; }

        /// <summary>
        /// Used by OnAddWidgetEvent to pick a free position for a new widget inside the widget
        /// display area.
        /// </summary>
        private ILocationGenerator LocationGenerator { get; set; } = new LocationGenerator();
        private ApplicationShortcutsController ShortcutsController { get; set; }
        /// <summary>
        /// Null until a calibration finishes loading. While it is null, the Closing handler skips
        /// the unsaved-calibration question.
        /// </summary>
        private DeviceDataModelSnapshot CalibrationSnapshot { get; set; }

        private FENLAVIK.ProcessCommunication.ProcessCommunicationChannel ProcessCommunicationChannel;
        /// <summary>
        /// Set at the start of each Closing run and reset when the user answers Cancel. The
        /// DeviceStatus handler reads it to avoid writing a backup while the window is closing.
        /// </summary>
        private bool closing = false;

        private ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// The startup file is handled before the protocol-service load handlers are attached. Any
        /// load event raised synchronously by that call would therefore not reach them.
        /// </summary>
        public ApplicationController(FENLAVIK.ProcessCommunication.ProcessCommunicationChannel processCommunicationChannel, string filename, IApplicationView applicationView, IApplicationModel applicationModel)
        {
            ApplicationView = applicationView;
            ApplicationModel = applicationModel;
            ApplicationView.Load += ApplicationView_Load;
            ApplicationView.Closing += ApplicationView_Closing;
            ApplicationView.Disposed += ApplicationView_Disposed;
            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            ApplicationModel.LoadCalibrationSource += ApplicationModel_LoadCalibrationSource;

            ProcessCommunicationChannel = processCommunicationChannel;
            processCommunicationChannel.DataReceived += ProcessCommunicationChannel_DataReceived;

            RegisterEvents();

            // A null filename means no file was given. Any extension other than the two checked
            // below is ignored without a message.
            if (filename != null)
            {
                string fileExtension = System.IO.Path.GetExtension(filename);
                // The comparison lowercases the extension, so an upper-case .MECAL also matches. A
                // name with no extension gives an empty string and matches neither branch.
                if (fileExtension.ToLower().Equals(".mefw"))
                {
                    ShowFirmwareUpdate(filename);
                }
                else if (fileExtension.ToLower().Equals(".mecal"))
                {
                    LoadCalibrationSource(new FileSource(filename));
                }
            }

            ApplicationModel.ProtocolService.DataModelLoadProgress += ProtocolService_DataModelLoadProgress;
            ApplicationModel.ProtocolService.DataModelLoadStarted += ProtocolService_DataModelLoadStarted;
            ApplicationModel.ProtocolService.DataModelLoadEnded += ProtocolService_DataModelLoadEnded;
            ApplicationModel.ProtocolService.DataModelLoadError += ProtocolService_DataModelLoadError;
            ApplicationModel.ProtocolService.DataModelNotFound += ProtocolService_DataModelNotFound;
            ApplicationModel.ProtocolService.CalibrationLoadProgress += ProtocolService_CalibrationLoadProgress;
            ApplicationModel.ProtocolService.CalibrationLoadStarted += ProtocolService_CalibrationLoadStarted;
            ApplicationModel.ProtocolService.CalibrationLoadEnded += ProtocolService_CalibrationLoadEnded;
            ApplicationModel.ProtocolService.CalibrationLoadError += ProtocolService_CalibrationLoadError;

            LayoutHelper.CopyAndTransformOldLayouts(FENLAVIK.Util.Config.Defaults.LAYOUTS_FOLDER_PATH, ".xml", FENLAVIK.Util.Config.Defaults.MELAYOUTS_FOLDER_PATH, ".melayout");
            // Keeps the view's left-panel autohide setting in step with later changes, after
            // ApplicationView_Load has applied the initial value.
            Properties.Settings.Default.PropertyChanged += Default_PropertyChanged;

            // Created last, after the view, the model and every subscription above are in place.
            ShortcutsController = new ApplicationShortcutsController(ApplicationView, ApplicationModel);
        }

        /// <summary>
        /// Lets the model request a calibration load through the same path that startup files and
        /// the process channel use.
        /// </summary>
        private void ApplicationModel_LoadCalibrationSource(object sender, ISource source)
        {
            LoadCalibrationSource(source);
        }

        /// <summary>
        /// The first LoadCalibration attempt decides the path. If DataModels comes back null, the
        /// product, model and version read from the calibration are used to download a DEF file.
        /// When the download completes, LoadCalibration runs again, and the load form opens only if
        /// the models are now present; if they are still null, nothing further happens. Calibration
        /// notes are shown only on the direct path, not after the retry.
        /// </summary>
        private void LoadCalibrationSource(ISource source)
        {
            LoadCalibrationModel loadCalibrationModel = new LoadCalibrationModel(ApplicationModel, source);
            loadCalibrationModel.LoadCalibration();

            if (loadCalibrationModel.DataModels == null)
            {
                DEFInfo defInfo = new()
                {
                    ProductName = loadCalibrationModel.CalibrationVersionInformation.ProductName,
                    ModelName = loadCalibrationModel.CalibrationVersionInformation.ModelName,
                    Version = loadCalibrationModel.CalibrationVersionInformation.Version
                };

                IDEFDownloaderView defDownloaderView = ApplicationView.ShowDEFDownloader();
                DEFDownloaderModel defDownloaderModel = new DEFDownloaderModel(ApplicationModel, defInfo);

                DEFDownloaderController defController = new DEFDownloaderController(defDownloaderView, defDownloaderModel);
                defController.DownloadComplete += delegate (object sender, DEFInfo e)
                {
                    loadCalibrationModel.LoadCalibration();
                    if (loadCalibrationModel.DataModels != null)
                    {
                        new LoadCalibrationController(ApplicationView.CreateLoadCalibrationForm(), loadCalibrationModel);
                    }
                };

                // The download runs on the thread pool and is not awaited, so this method returns
                // at once. The rest of the work happens in the DownloadComplete handler.
                Task.Run(async () => await defController.DownloadAsync());
            }
            else
            {
                new LoadCalibrationController(ApplicationView.CreateLoadCalibrationForm(), loadCalibrationModel);
                // The notes window opens only when the calibration carries non-empty notes.
                if (!loadCalibrationModel.CalibrationNotes.IsEmpty())
                {
                    ApplicationView.ShowNotesWindow(loadCalibrationModel.CalibrationNotes.Text);
                }
            }
        }

        /// <summary>
        /// Only AutohideLeftPanel is handled; changes to any other setting are ignored here.
        /// </summary>
        private void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("AutohideLeftPanel"))
            {
                ApplicationView.AutoHideLeftPanel = Properties.Settings.Default.AutohideLeftPanel;
            }
        }

        /// <summary>
        /// Uses the same downloader flow as LoadCalibrationSource. Here the product, model and
        /// version come from the device's report rather than from a calibration file.
        /// </summary>
        private void ProtocolService_DataModelNotFound(object sender, DeviceDataInformationModel e)
        {
            DEFInfo defInfo = new()
            {
                ProductName = e.ProductName,
                ModelName = e.ModelName,
                Version = e.Version
            };

            IDEFDownloaderView defDownloaderView = ApplicationView.ShowDEFDownloader();
            DEFDownloaderModel defDownloaderModel = new DEFDownloaderModel(ApplicationModel, defInfo);

            DEFDownloaderController controller = new DEFDownloaderController(defDownloaderView, defDownloaderModel);
            controller.DownloadComplete += delegate (object s, DEFInfo info)
            {
                // At this point, the DEF file is downloaded, so request the ECU to be queried again.
                ApplicationModel.ProtocolService.SendMessageFrame(new GetECUInfoRequest());
            };

            // The download is started in the background and not awaited, so the handler returns
            // before the download finishes.
            Task.Run(async () => await controller.DownloadAsync());
        }

        /// <summary>
        /// Only logs the error and hides the bar. Unlike the calibration error handler, it shows no
        /// dialog.
        /// </summary>
        private void ProtocolService_DataModelLoadError(object sender, Tuple<MessageFrame, DeviceDataModel> e)
        {
            Logger.LogError("ApplicationController:ProtocolService_DataModelLoadError:There was an error loading the DataModel from the ECU.");
            ApplicationView.HideProgressBar();
        }

        private void ProtocolService_DataModelLoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            ApplicationView.HideProgressBar();
        }

        /// <summary>
        /// The event value is the total step count, so the bar starts at 0 of that total. Progress
        /// events then send a (current, total) pair, for example (40, 200).
        /// </summary>
        private void ProtocolService_DataModelLoadStarted(object sender, int e)
        {
            ApplicationView.ShowProgressBar(0, e);
        }

        private void ProtocolService_DataModelLoadProgress(object sender, Tuple<int, int> e)
        {
            ApplicationView.ShowProgressBar(e.Item1, e.Item2);
        }

        private void ProtocolService_CalibrationLoadError(object sender, Tuple<MessageFrame, DeviceDataModel> e)
        {
            ApplicationView.HideProgressBar();
            ApplicationView.DialogBuilder.ShowError("There was an error loading the Calibration.", "Calibration load error.");
        }

        /// <summary>
        /// Item2 is the loaded model. Its snapshot is the baseline that ApplicationView_Closing
        /// compares against, and each new load replaces it.
        /// </summary>
        private void ProtocolService_CalibrationLoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            CalibrationSnapshot = new DeviceDataModelSnapshot(e.Item2);

            ApplicationView.HideProgressBar();
            ApplicationView.DialogBuilder.ShowInformation("Calibration loaded successfully.", "Calibration loaded.");
        }

        private void ProtocolService_CalibrationLoadStarted(object sender, int e)
        {
            ApplicationView.ShowProgressBar(0, e);
        }

        private void ProtocolService_CalibrationLoadProgress(object sender, Tuple<int, int> e)
        {
            ApplicationView.ShowProgressBar(e.Item1, e.Item2);
        }

        private void ShowFirmwareUpdate(string filename)
        {
            ApplicationView.ShowFirmwareUpdate(filename);
        }

        /// <summary>
        /// A filename passed from another process is dispatched by extension, the same way as the
        /// constructor's startup file.
        /// </summary>
        private void ProcessCommunicationChannel_DataReceived(string filename)
        {
            string fileExtension = System.IO.Path.GetExtension(filename);
            if (fileExtension.ToLower().Equals(".mefw"))
            {
                ShowFirmwareUpdate(filename);
            }
            else if (fileExtension.ToLower().Equals(".mecal"))
            {
                LoadCalibrationSource(new FileSource(filename));
            }
        }

        /// <summary>
        /// Applies the saved autohide setting first. It then opens the port scan form when the
        /// protocol service has no default, and finally runs the update check and the resolution
        /// selector in that order.
        /// </summary>
        private void ApplicationView_Load(object sender, EventArgs e)
        {
            ApplicationView.AutoHideLeftPanel = Properties.Settings.Default.AutohideLeftPanel;

            if (ApplicationModel.ProtocolService.GetDefault() == null)
            {
                new PortScanController(ApplicationView.CreatePortScanForm(), ApplicationModel.PortScanModel);
            }

            CheckForUpdate();
            ShowLayoutResolutionSelectorIfEnabled();
        }

        /// <summary>
        /// Returns at once when ResolutionWarningCheck is off. Otherwise it blocks on a modal
        /// dialog sized against the primary screen, and the using block disposes the dialog
        /// afterwards.
        /// </summary>
        private void ShowLayoutResolutionSelectorIfEnabled()
        {
            if (!Properties.Settings.Default.ResolutionWarningCheck)
            {
                return;
            }

            using (LayoutResolutionSelector layoutResolutionSelector = new(ApplicationModel, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size))
            {
                layoutResolutionSelector.ShowDialog();
            }
        }

        private void CheckForUpdate()
        {
            if (!Properties.Settings.Default.UpdateAutomaticCheck)
            {
                return;
            }

            // Does nothing when automatic update checks are turned off in settings. Otherwise the
            // update list is fetched in the background, and this continuation also runs off the UI
            // thread. Under Mono a form built off the UI thread never paints, so there the
            // continuation runs on the UI thread, as ShowUpdateForm does.
            UpdateTasks.StartNewGetUpdates(null).ContinueWith((previousTask) =>
            {
                // A faulted download is logged with its exception text, and no prompt is shown.
                if (previousTask.Status == TaskStatus.Faulted)
                {
                    Logger.LogError("ApplicationController:CheckForUpdate:Error in downloading updates file XML. Exception:" + Environment.NewLine + previousTask.Exception.ToString());
                    return;
                }

                // A null update list ends the continuation without any prompt.
                Updates updates = previousTask.Result;
                if (updates != null)
                {
                    bool updateAvailable = false;
                    // The running version is taken from the assembly that contains MainForm.
                    Version formVersion = typeof(MainForm).Assembly.GetName().Version;

                    foreach (ReleaseApplication app in updates.Applications)
                    {
                        if (app is BetaApplication && !Properties.Settings.Default.EnableBetaTest)
                        {
                            continue;
                        }

                        Version updateVersion = new Version(app.Version);
                        if (formVersion.CompareTo(updateVersion) < 0)
                        {
                            updateAvailable = true;
                            break;
                        }
                    }

                    if (updateAvailable)
                    {
                        ControlMessageBoxResult<object> updatePrompt = new ControlMessageBoxBuilder<object>()
                            .SetText(Strings.UpdateNewerVersionExistsText)
                            .SetTitle(Strings.UpdateNewerVersionExistsTitle)
                            .SetIcon(System.Windows.Forms.MessageBoxIcon.Asterisk)
                            .SetButtons(System.Windows.Forms.MessageBoxButtons.YesNo)
                            .SetShowCheckBox(true)
                            .ShowDialog();

                        // Yes opens the update form. If the view is null, the null-conditional
                        // call does nothing.
                        if (updatePrompt.DialogResult == System.Windows.Forms.DialogResult.Yes)
                        {
                            ApplicationView?.ShowUpdateForm();
                        }

                        // The checkbox works regardless of the Yes or No answer. It turns
                        // automatic checks off and saves the setting, so later starts return early
                        // from CheckForUpdate.
                        if (updatePrompt.IsCheckBoxSelected)
                        {
                            Properties.Settings.Default.UpdateAutomaticCheck = false;
                            Properties.Settings.Default.Save();
                        }
                    }
                }
            }, Type.GetType("Mono.Runtime") != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current);
        }

        /// <summary>
        /// Runs up to three stages in order. The calibration question is asked only when a snapshot
        /// exists, a device model is loaded, the device is OFFLINE and the model differs from the
        /// snapshot. Then comes the layout question, and then the disconnect. A Cancel answer in
        /// either question cancels the close and clears closing, which skips every later stage.
        /// </summary>
        private void ApplicationView_Closing(object sender, CancelEventArgs e)
        {
            closing = true;

            if (CalibrationSnapshot != null
                && ApplicationModel.DeviceDataModel != null
                && ApplicationModel.DeviceStatus == DeviceStatus.OFFLINE)
            {
                DeviceDataModelSnapshot currentSnapshot = new DeviceDataModelSnapshot(ApplicationModel.DeviceDataModel);
                if (!CalibrationSnapshot.IsEqual(currentSnapshot))
                {
                    System.Windows.Forms.DialogResult dialogResult = ApplicationView.DialogBuilder.ShowQuestion("The calibration was modified. Would you like to save it?", "Calibration was modified.", true);
                    if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The save dialog starts at the path of the last loaded calibration, or at
                        // an empty string when there is none.
                        string lastLoadedCalibrationLocation = ApplicationModel.DeviceDataModel?.CalibrationSource.Path ?? "";
                        string savePath = ApplicationView.GetSavePath(lastLoadedCalibrationLocation, "ME Calibration File | *." + DeviceDataModel.CALIBRATION_FILE_EXTENSION);
                        // A null path, which the dialog returns when the user backs out, lets the
                        // close go on without saving.
                        if (savePath != null)
                        {
                            ApplicationModel.DeviceDataModel.SaveToFile(savePath);
                        }
                    }
                    else if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                    {
                        e.Cancel = true;
                        closing = false;
                    }
                }
            }

            // Checking closing first means the layout question is skipped when the calibration
            // question was cancelled.
            if (closing
                && ApplicationModel.WidgetLayout != null
                && ApplicationModel.WidgetLayout.IsDirty)
            {
                System.Windows.Forms.DialogResult dialogResult = ApplicationView.DialogBuilder.ShowQuestion("The layout was modified. Would you like to save it?", "Layout was modified.", true);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                {
                    ApplicationModel.WidgetLayout.Save();
                }
                else if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    e.Cancel = true;
                    closing = false;
                }
            }

            // The device is disconnected only when no question cancelled the close.
            if (closing)
            {
                ApplicationModel.ProtocolService.Disconnect();
            }
        }

        /// <summary>
        /// Writes a backup when the device is not OFFLINE, then detaches this handler and the
        /// model's PropertyChanged handler.
        /// </summary>
        private void ApplicationView_Disposed(object sender, EventArgs e)
        {
            if (ApplicationModel.DeviceStatus != DeviceStatus.OFFLINE)
            {
                ApplicationModel.DeviceDataModel?.SaveToBackupFile();
            }

            ApplicationView.Disposed -= ApplicationView_Disposed;
            ApplicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// Dispatches on the changed property's name; other names are ignored.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals("DeviceStatus"))
            {
                // A CLOSED status writes a backup only outside shutdown. During a close, the
                // Closing handler has already set closing to true.
                if (ApplicationModel.DeviceStatus == DeviceStatus.CLOSED && !closing)
                {
                    ApplicationModel.DeviceDataModel?.SaveToBackupFile();
                }
            }
            else if (e.PropertyName.Equals("WidgetLayout"))
            {
                ApplicationView.LoadLayout(ApplicationModel.WidgetLayout);
            }
            else if (e.PropertyName.Equals("DeviceDataModel"))
            {
                // A newly set device data model asks the trigger logger whether the ECU is
                // supported and turns reporting on. It then loads the current layout in the
                // background if none is set, and binds the injector duty link.
                if (ApplicationModel.DeviceDataModel != null)
                {
                    ApplicationModel.TriggerLoggerModel.EcuIsSupportedRequest();
                    ApplicationModel.ProtocolService.SetReportingState(true);

                    if (ApplicationModel.WidgetLayout == null)
                    {
                        Task.Run(() =>
                        {
                            WidgetLayout widgetLayout = ApplicationModel.LayoutManagerModel.GetCurrentLayout();
                            ApplicationModel.WidgetLayout = widgetLayout;
                        });
                    }

                    // Rebinding goes through the InjectorsMaxDuty setter, so the handler moves
                    // from the old link to the new one.
                    InjectorsMaxDuty = ApplicationModel.DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.INJ_MAX_DUTY_CNT);
                }
                else
                {
                    InjectorsMaxDuty = null;
                }
            }
        }

        private DataLinkModel injectorsMaxDuty;
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old link to the new one.
        /// Assigning the same instance does nothing, which keeps the handler from being attached
        /// twice, and assigning null only detaches it.
        /// </summary>
        private DataLinkModel InjectorsMaxDuty
        {
            get
            {
                return injectorsMaxDuty;
            }
            set
            {
                if (injectorsMaxDuty != value)
                {
                    if (injectorsMaxDuty != null)
                    {
                        injectorsMaxDuty.PropertyChanged -= InjectorsMaxDuty_PropertyChanged;
                    }

                    injectorsMaxDuty = value;

                    if (injectorsMaxDuty != null)
                    {
                        injectorsMaxDuty.PropertyChanged += InjectorsMaxDuty_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the link from the sender rather than from the field. Only changes to Value matter:
        /// a value of 3 sets InjectorsMaxed to true, and 0 sets it to false.
        /// </summary>
        public void InjectorsMaxDuty_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            DataLinkModel injectorsMaxDuty = sender as DataLinkModel;
            if (injectorsMaxDuty != null && e.PropertyName.Equals("Value"))
            {
                ApplicationModel.InjectorsMaxed = injectorsMaxDuty.Value > 0;
            }
        }

        /// <summary>
        /// Ignores any data that is not a bool. True writes a backup when the device is not OFFLINE
        /// and then exits the application, while false only closes the view.
        /// </summary>
        protected void OnCloseEvent(object sender, object data)
        {
            if (data is bool)
            {
                var closeApp = (bool)data;
                if (closeApp)
                {
                    if (ApplicationModel.DeviceStatus != DeviceStatus.OFFLINE)
                    {
                        ApplicationModel.DeviceDataModel?.SaveToBackupFile();
                    }
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    ApplicationView.CloseView();
                }
            }
        }

        /// <summary>
        /// Data that is not a Widget is ignored. Rectangles for the current tab's widgets, taken
        /// from their X, Y, width and height, are passed with the display area to
        /// LocationGenerator, and the widget is moved to the point it returns. With no current tab,
        /// the widget is neither placed nor added.
        /// </summary>
        protected void OnAddWidgetEvent(object sender, object data)
        {
            if (data is Widget widget)
            {
                if (ApplicationModel.CurrentTab != null)
                {
                    Drawing.Rectangle widgetDisplayAreaRectangle = new Drawing.Rectangle(new Drawing.Point(0, 0), ApplicationView.WidgetDisplayAreaSize());
                    Drawing.Rectangle rectangleToPlace = new Drawing.Rectangle(new Drawing.Point(0, 0), new Drawing.Size(widget.Width, widget.Height));
                    List<Drawing.Rectangle> currentPlacedRectangles = new List<Drawing.Rectangle>();

                    foreach (Widget currentWidget in ApplicationModel.CurrentTab.Widgets)
                    {
                        currentPlacedRectangles.Add(new Drawing.Rectangle(new Drawing.Point(currentWidget.X, currentWidget.Y), new Drawing.Size(currentWidget.Width, currentWidget.Height)));
                    }

                    Drawing.Point location = LocationGenerator.GetLocation(widgetDisplayAreaRectangle, currentPlacedRectangles, rectangleToPlace);

                    widget.X = location.X;
                    widget.Y = location.Y;
                }

                ApplicationModel.CurrentTab?.Widgets.Add(widget);
            }
        }

        /// <summary>
        /// Acts only on string data. It writes a backup when the device is not OFFLINE, shows the
        /// message, and then ends the process with exit code 0 through Environment.Exit. Because of
        /// that, the Closing handler's save questions and disconnect do not run.
        /// </summary>
        private void OnCriticalErrorEvent(object sender, object data)
        {
            string errorMessage = data as string;
            if (errorMessage != null)
            {
                if (ApplicationModel.DeviceStatus != DeviceStatus.OFFLINE)
                {
                    ApplicationModel.DeviceDataModel?.SaveToBackupFile();
                }

                Util.DisplayCriticalError(errorMessage);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Attaches the three global handlers for close, add-widget and critical-error events. It
        /// is called once, from the constructor.
        /// </summary>
        protected void RegisterEvents()
        {
            EventEmitter.Global.On(FENLAVIK.Events.ApplicationGlobal.Close, new Action<object, object>(OnCloseEvent));
            EventEmitter.Global.On(FENLAVIK.Events.ApplicationGlobal.AddWidget, new Action<object, object>(OnAddWidgetEvent));
            EventEmitter.Global.On(FENLAVIK.Events.ApplicationGlobal.CriticalError, new Action<object, object>(OnCriticalErrorEvent));
        }
    }
}
