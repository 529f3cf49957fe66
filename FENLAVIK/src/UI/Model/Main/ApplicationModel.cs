/*
 * Holds the application's shared state and wires its feature models together. The constructor
 * builds a ProtocolService and subscribes to its data-model, calibration and status events, then
 * hands this instance to each feature model. Those events flow back into DeviceDataModel and
 * DeviceStatus, whose setters raise change notification through SetProperty. CanPerformOperation
 * reads those two properties to decide whether an operation is allowed, and returns the first
 * unmet requirement as a preset response. A calibration load either goes straight to
 * ProtocolService or is raised as an event for a subscriber to carry out.
 */
using FENLAVIK.Comms;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.IO;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Autotune;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Controllers.Tools;
using FENLAVIK.UI.Model.Autotune;
using FENLAVIK.UI.Model.Faults;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Logging.OnBoard;
using FENLAVIK.UI.Model.Logging.Pc;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Main.PlaybackStrip;
using FENLAVIK.UI.Model.Main.PortScan;
using FENLAVIK.UI.Model.Presets;
using FENLAVIK.UI.Model.Resources;
using FENLAVIK.UI.Model.Settings;
using FENLAVIK.UI.Model.Shortcuts;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.UI.Model.Undo;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Generic;
using FENLAVIK.Util.Log;
using FENLAVIK.Xml.Model.Layout.V2;
using System;
using System.IO;
using System.Windows.Forms;

namespace FENLAVIK.UI.Model.Main
{
    public class ApplicationModel : RecursiveBindableBase, IApplicationModel
    {
        #region Fields
        private ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Preset failure responses are built once and returned by reference from
        /// CanPerformOperation, so repeated refusals of the same kind hand back the same instance;
        /// each carries false plus a localized message.
        /// </summary>
        private readonly IActionResponse requiresDataModel = new ActionResponse(false, Strings.OperationRequiresDataModel);
        private readonly IActionResponse requiresEcuOnline = new ActionResponse(false, Strings.OperationRequiresEcuOnline);
        private readonly IActionResponse requiresLoggingStarted = new ActionResponse(false, Strings.OperationRequiresLoggingStarted);
        private readonly IActionResponse requiresDBWAutoCalibSupport = new ActionResponse(false, Strings.OperationRequiresDBWAutoCalibFW);
        private readonly IActionResponse requiresCustomCanSupport = new ActionResponse(false, Strings.OperationRequiresCustomCanFW);

        private bool powerCycleRequired = false;
        private bool injectorsMaxed = false;

        private WidgetLayout layout;
        private Tab currentTab;
        private AutotuneStorageModel autotuneModel;
        private DeviceDataModel deviceDataModel;
        /// <summary>
        /// Stays UNKNOWN until ProtocolService_DeviceStatusChanged receives the first status from
        /// ProtocolService.
        /// </summary>
        private DeviceStatus deviceStatus = DeviceStatus.UNKNOWN;
        private bool loggingStarted;
        #endregion

        #region Properties
        private string RootPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Northfield Racing Systems\\FENLAVIK";
        public string DefaultLayoutFileName
        {
            get
            {
                // Reading this property can write settings: a null or empty stored layout is
                // replaced by "WidescreenLayout" and saved, so later reads and later runs see that
                // name.
                if (string.IsNullOrEmpty(Properties.Settings.Default.Layout))
                {
                    Properties.Settings.Default.Layout = "WidescreenLayout";
                    Properties.Settings.Default.Save();
                }
                return Properties.Settings.Default.Layout;
            }
        }

        public string DefaultLayoutFilePath
        {
            get
            {
                // Example: with the default name, the result is MELAYOUTS_FOLDER_PATH joined with
                // "WidescreenLayout.melayout", and Path.Combine supplies the separator.
                return Path.Combine(Defaults.MELAYOUTS_FOLDER_PATH, DefaultLayoutFileName + ".melayout");
            }
        }

        public bool PowerCycleRequired
        {
            get { return powerCycleRequired; }
            set { SetProperty(ref powerCycleRequired, value); }
        }

        public bool InjectorsMaxed
        {
            get { return injectorsMaxed; }
            set { SetProperty(ref injectorsMaxed, value); }
        }

        public WidgetLayout WidgetLayout
        {
            get { return layout; }
            set { SetProperty(ref layout, value); }
        }

        public Tab CurrentTab
        {
            get { return currentTab; }
            set { SetProperty(ref currentTab, value); }
        }

        public AutotuneStorageModel AutotuneStorageModel { get { return autotuneModel; } set { SetProperty(ref autotuneModel, value); } }

        public DeviceDataModel DeviceDataModel { get { return deviceDataModel; } set { SetProperty(ref deviceDataModel, value); } }

        public DeviceStatus DeviceStatus
        {
            get { return deviceStatus; }
            set
            {
                // SetProperty runs first, so PowerCycleRequired is cleared only when SetProperty
                // reports a change and the new value is CONNECTED.
                if (SetProperty(ref deviceStatus, value) && value.Equals(DeviceStatus.CONNECTED))
                {
                    PowerCycleRequired = false;
                }
            }
        }

        public ProtocolService ProtocolService { get; set; }

        public bool LoggingStarted
        {
            get { return loggingStarted; }
            set { SetProperty(ref loggingStarted, value); }
        }

        public IPcLoggingModel PcLoggingModel { get; set; }

        public IDataLoggingModel DataLoggingModel { get; set; }

        public IFaultLogModel FaultLogModel { get; private set; }

        public IAutotuneModel AutotuneModel { get; private set; }

        public IDataModelTreeViewModel DataModelTreeViewModel { get; private set; }

        public IResourcesModel ResourcesModel { get; private set; }

        public ISettingsModel SettingsModel { get; private set; }

        public IShortcutsModel ShortcutsModel { get; private set; }

        public ITriggerLoggerModel TriggerLoggerModel { get; private set; }

        public IPortScanModel PortScanModel { get; private set; }

        public ILayoutManagerModel LayoutManagerModel { get; private set; }

        /// <summary>
        /// Forwards to ProtocolService on every read, so it throws NullReferenceException while
        /// ProtocolService is null, and it follows any later replacement made through
        /// ProtocolService's public setter.
        /// </summary>
        public IDEFFileManager DEFFileManager => ProtocolService.DEFFileManager;

        public IPresetsModel PresetsModel { get; private set; }

        public IPlaybackStripModel PlaybackStripModel { get; private set; }

        public IUndoService UndoService { get; private set; }

        public PWProtectionController PWProtectionController { get; private set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Builds the models in a fixed order: PresetsModel and ResourcesModel exist before
        /// ProtocolService, and ProtocolService, its subscriptions and Connect all come before the
        /// feature models that receive this instance.
        /// </summary>
        public ApplicationModel()
        {
            PresetsModel = new PresetsModel();
            ResourcesModel = new ResourcesModel(this);
            // ProtocolService receives this instance while SettingsModel, PcLoggingModel and the
            // other models below are still null.
            ProtocolService = new ProtocolService(this);
            ProtocolService.DataModelLoadEnded += ProtocolService_DataModelLoadEnded;
            ProtocolService.CalibrationLoadEnded += ProtocolService_CalibrationLoadEnded;
            ProtocolService.DeviceStatusChanged += ProtocolService_DeviceStatusChanged;
            // The offline channel starts once this model listens: started by the service's
            // constructor, its first status could come before the line above and be lost.
            ProtocolService.Connect();
            SettingsModel = new SettingsModel(this);
            ShortcutsModel = new ShortcutsModel(this);
            AutotuneModel = new AutotuneModel(this);
            PcLoggingModel = new PcLoggingModel(this);
            DataLoggingModel = new DataLoggingModel(this);
            FaultLogModel = new FaultLogModel(this);
            DataModelTreeViewModel = new DataModelTreeViewModel(this);
            TriggerLoggerModel = new TriggerLoggerModel(this);
            PortScanModel = new PortScanModel(this);
            LayoutManagerModel = new LayoutManagerModel(this);
            PWProtectionController = new PWProtectionController(this);
            PlaybackStripModel = new PlaybackStripModel(this);
            UndoService = new UndoService(this);
        }
        #endregion

        #region Event Handlers
        private void ProtocolService_DeviceStatusChanged(object sender, Comms.DeviceStatus e)
        {
            this.DeviceStatus = e;
        }

        /// <summary>
        /// Both load-ended events carry the new model in Item2, and the integer in Item1 is
        /// ignored. Assigning through the property raises change notification for DeviceDataModel
        /// listeners.
        /// </summary>
        private void ProtocolService_DataModelLoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            this.DeviceDataModel = e.Item2;
        }

        private void ProtocolService_CalibrationLoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            this.DeviceDataModel = e.Item2;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Checks the conditions for one operation and returns the first unmet one as a shared
        /// failure response, or else a new success response with an empty message. Operations not
        /// named below fall to the final branch, which needs both a data model and a CONNECTED
        /// comms status.
        /// </summary>
        public IActionResponse CanPerformOperation(AppOperation operation)
        {
            IActionResponse actionResponse = new ActionResponse(true, string.Empty);

            if (operation == AppOperation.SaveCalibration)
            {
                if (DeviceDataModel == null)
                {
                    actionResponse = requiresDataModel;
                }
            }
            else if (operation == AppOperation.AddLoggingMarker)
            {
                // A missing data model is reported here as ECU offline, not as a missing data
                // model. PcLoggingModel's status is read only once a model is present.
                if (this.DeviceDataModel == null)
                {
                    actionResponse = requiresEcuOnline;
                }
                else if (!this.PcLoggingModel.LoggingStatus.IsStarted)
                {
                    actionResponse = requiresLoggingStarted;
                }
            }
            else if (operation == AppOperation.EditCalibrationNotes || operation == AppOperation.FilterByECUInfo)
            {
                if (DeviceDataModel == null)
                {
                    actionResponse = requiresDataModel;
                }
            }
            else if (operation == AppOperation.DBWAutoCalib)
            {
                // The null check comes first, so neither the status comparison nor the lookups
                // below run without a data model.
                if (DeviceDataModel == null || DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.CONNECTED)
                {
                    actionResponse = requiresEcuOnline;
                }
                else
                {
                    // All sixteen lookups must return a model, and && stops at the first null.
                    // Example: connected, with every channel and table present except
                    // DBW_SPRING_COMP_TBL, gives hasAllChannels false and the DBW firmware
                    // response.
                    bool hasAllChannels = DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS1_RAW) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS2_RAW) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS1_RAW) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS2_RAW) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS1_VAL) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.PPS2_VAL) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS1_VAL) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.TPPS2_VAL) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.PPS1_HRT) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.PPS2_HRT) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.TPPS1_HRT) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.TPPS2_HRT) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.DBW_FRICTION_COMP_TBL) != null &&
                        DeviceDataModel.GetTableModelForSource(Models.Data.Table.TableKey.DBW_SPRING_COMP_TBL) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DBW_PWM) != null &&
                        DeviceDataModel.GetDataLinkModelForSource(DataLinkKey.DBW_BATT_V_MULT) != null;

                    if (!hasAllChannels)
                    {
                        actionResponse = requiresDBWAutoCalibSupport;
                    }
                }
            }
            else if (operation == AppOperation.CustomCan)
            {
                // Custom CAN does not check the comms status: a loaded data model whose
                // GetDriverModel(8253) returns non-null is enough.
                if (DeviceDataModel == null)
                {
                    actionResponse = requiresDataModel;
                }
                else
                {
                    var customCanDriver = DeviceDataModel.GetDriverModel(8253);
                    if (customCanDriver == null)
                    {
                        actionResponse = requiresCustomCanSupport;
                    }
                }
            }
            else
            {
                if (DeviceDataModel == null || DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.CONNECTED)
                {
                    actionResponse = requiresEcuOnline;
                }
            }

            return actionResponse;
        }

        /// <summary>
        /// A null model is ignored without any response or error; otherwise the load is handed to
        /// ProtocolService.LoadCalibration.
        /// </summary>
        public void LoadCalibrationDataModel(DeviceDataModel calibrationDataModel)
        {
            if (calibrationDataModel != null)
            {
                this.ProtocolService.LoadCalibration(calibrationDataModel);
            }
        }

        public event EventHandler<ISource> LoadCalibrationSource;
        /// <summary>
        /// Does no loading itself. It only raises LoadCalibrationSource with this model as sender,
        /// so the source is loaded only if a subscriber acts on it.
        /// </summary>
        public void LoadCalibration(ISource source)
        {
            this.InvokeSafe(this.LoadCalibrationSource, this, source);
        }
        #endregion
    }
}
