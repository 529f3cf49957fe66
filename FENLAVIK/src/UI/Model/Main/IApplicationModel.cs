/*
 * Declares the root model that views, controllers and sub-models share: the device data model and
 * status, the protocol service, and one sub-model per area such as settings, logging, autotune,
 * layout and undo. Implementations report changes through PropertyChanged by member name. The
 * status strip models, for instance, re-read DeviceDataModel, DeviceStatus and PowerCycleRequired
 * when those names arrive.
 */
using FENLAVIK.Comms;
using FENLAVIK.IO;
using FENLAVIK.Managers;
using FENLAVIK.Models;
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
using FENLAVIK.Util.Generic;
using FENLAVIK.Xml.Model.Layout.V2;
using System;

namespace FENLAVIK.UI.Model.Main
{
    /// <summary>
    /// The root model of the application as its views, controllers and sub-models see it.
    /// </summary>
    public interface IApplicationModel : INotifyPropertyValueChanged
    {
        /// <summary>
        /// Settable, and read by consumers with null-conditional access, so a null data model is a
        /// state they must handle.
        /// </summary>
        DeviceDataModel DeviceDataModel { get; set; }
        ProtocolService ProtocolService { get; }
        DeviceStatus DeviceStatus { get; }
        IDEFFileManager DEFFileManager { get; }
        IResourcesModel ResourcesModel { get; }
        ISettingsModel SettingsModel { get; }
        IShortcutsModel ShortcutsModel { get; }
        IAutotuneModel AutotuneModel { get; }
        IPcLoggingModel PcLoggingModel { get; }
        IDataLoggingModel DataLoggingModel { get; }
        IFaultLogModel FaultLogModel { get; }
        ITriggerLoggerModel TriggerLoggerModel { get; }
        IPortScanModel PortScanModel { get; }
        ILayoutManagerModel LayoutManagerModel { get; }
        IPresetsModel PresetsModel { get; }
        IPlaybackStripModel PlaybackStripModel { get; }
        IUndoService UndoService { get; }
        IDataModelTreeViewModel DataModelTreeViewModel { get; }
        PWProtectionController PWProtectionController { get; }
        WidgetLayout WidgetLayout { get; set; }
        /// <summary>
        /// Settable, unlike most members, which expose fixed sub-models.
        /// </summary>
        Tab CurrentTab { get; set; }
        string DefaultLayoutFileName { get; }
        bool PowerCycleRequired { get; set; }
        bool InjectorsMaxed { get; set; }

        event EventHandler<ISource> LoadCalibrationSource;

        /// <summary>
        /// The answer for an AppOperation comes back as an IActionResponse, not a bool, so callers
        /// read the outcome from that object.
        /// </summary>
        IActionResponse CanPerformOperation(AppOperation operation);
        void LoadCalibration(ISource source);
        void LoadCalibrationDataModel(DeviceDataModel calibrationDataModel);
    }
}
