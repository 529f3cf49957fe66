/*
 * Holds the single shared application state: the live ECU data model, a staged calibration-file
 * model, the file-status text and the links to the protocol, DEF-file and UI services.
 * StartBackEnd must run before most other calls, because it sets MainFormRef, the root path,
 * DEFFileManager and the datalogging controller. Loading a calibration takes two calls:
 * PrepareCalibrationFile stages and assesses the file, then LoadCalibrationFile applies it offline
 * or writes it to the ECU. Reading from and writing to the ECU both use a queue of request frames.
 * Only the head frame is sent, and the next one goes out when a DataModelECUUpdateEvent reports
 * the head's id.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Log;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.App;
using FENLAVIK.Models.Events;
using FENLAVIK.Models.Reports;
using FENLAVIK.Properties;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Widgets.TriggerLogger;
using FENLAVIK.UI.Controllers;
using System;
using System.Collections.Generic;
using System.IO;

namespace FENLAVIK.Controllers
{
    public sealed class ApplicationModel
    {
      /// <summary>
      /// CanPerformOperation treats only SaveCalibration and EditCalibrationNotes specially; every
      /// other value needs a CONNECTED device.
      /// </summary>
      public enum AppOperation : int
      {
        LoadCalibration,
        SaveCalibration,
        FWUpdate,
        StartLogging,
        ConfigureLogging,
        StopLogging,
        AddLoggingMarker,
        OnboardDatalogging,
        TriggerLogging,
        EditCalibrationNotes,
        StartAutotune,
        RequestLTTReporting
      }

      /// <summary>
      /// Selects how UpdateFileStatus changes the stored name and the status-bar text.
      /// </summary>
      public enum CurrentFileOperation : int
      {
        Unconnected,
        Connected,
        SavedToFile,
        Modified,
      };
      #region Properties
      public MainForm MainFormRef;
      public bool LTTTableReportingEnabled;
      /// <summary>
      /// Stays null until StartBackEnd runs; string concatenation treats null as empty, so before
      /// that the path properties return bare fragments such as "\calibs\".
      /// </summary>
      private string RootPath;
  
      public FENLAVIK.Managers.DataloggingController OnboardDataloggingCtrl { get; private set; }
      public ExpertModeModel ExpMode { get; private set; }

      /// <summary>
      /// The model the UI works on. Online it is rebuilt from a DEF file and filled from the ECU;
      /// offline it can be the very object that was loaded from a calibration file.
      /// </summary>
      public DeviceDataModel ECUDataModel;

      /// <summary>
      /// Staged by PrepareCalibrationFile and consumed by LoadCalibrationFile; it is set to null
      /// once every frame has been written to the ECU.
      /// </summary>
      public DeviceDataModel CalibrationFileDataModel;

      public string CalibrationFileDefaultPath
      {
        get
        {
          return RootPath + @"\calibs\";
        }
      }

      public string UILayoutDirectoryDefaultPath
      {
        get
        {
          return RootPath + @"\layouts\";
        }
      }

      public string UILayoutDefaultExtension
      {
        get
        {
          return ".xml";
        }
      }

      public string UILayoutFile
      {
        get
        {
          // An empty setting is replaced with "Layout" and persisted, so a root of C:\app gives
          // C:\app\layouts\Layout.xml.
          if (string.IsNullOrEmpty(Settings.Default.Layout))
          {
            Settings.Default.Layout = "Layout";
            Settings.Default.Save();
          }

          return UILayoutDirectoryDefaultPath + Settings.Default.Layout + UILayoutDefaultExtension;
        }
      }

      public string ModulePreferencesDefaultPath
      {
        get
        {
          return RootPath + @"\preferences\";
        }
      }

      public DEFFileManager DEFFileManager { get; private set; }

      public ProtocolService ProtocolService { get; private set; }

      public TriggerLoggerPresenter TriggerLoggerPresenter { get; private set; }

      public ViewController ViewController { get; private set; } = new ViewController();

      /// <summary>
      /// Pending set/store frames for writing a calibration; index 0 is the frame whose response is
      /// awaited.
      /// </summary>
      private List<MessageFrame> loadCalibrationFileRequests = new List<MessageFrame>();

      /// <summary>
      /// Last name shown in the status bar; while it is empty, Modified adds no asterisk.
      /// </summary>
      private string filename = "";

      /// <summary>
      /// Pending get frames for reading data from the ECU; index 0 is the frame whose response is
      /// awaited.
      /// </summary>
      private List<MessageFrame> ECUDataRequests = new List<MessageFrame>();
      #endregion

      #region Methods
      private ApplicationModel()
      {
        LTTTableReportingEnabled = false;
        ProtocolService = new ProtocolService(30);
        TriggerLoggerPresenter = new TriggerLoggerPresenter(this);
        // Listeners are registered here, before StartBackEnd has set MainFormRef or RootPath.
        TriggerLoggerPresenter.RegisterListeners();
      }

      public static ApplicationModel GetInst()
      {
        return instance;
      }

      public void StartBackEnd(MainForm mainForm, string DEFDirectoryPath, string rootPath)
      {
        RootPath = rootPath;
        MainFormRef = mainForm;
        ProtocolService.ECUDisconnected += ECUDisconnectedCallback;
        DEFFileManager = new DEFFileManager(DEFDirectoryPath);
        OnboardDataloggingCtrl = new DataloggingController(this, mainForm.OnboardLoggingSupportCB);
        ExpMode = new ExpertModeModel();
        Logger.LogInfo("ApplicationController. Backend started");
      }

      public void ConnectTo(string PortName)
      {
        ProtocolService.ConnectTo(PortName);
      }

      /// <summary>
      /// The two checks that only need a data model come before the connection check, so notes
      /// editing and saving also work offline. A successful EditCalibrationNotes leaves message as
      /// the caller passed it.
      /// </summary>
      public bool CanPerformOperation(AppOperation operation, ref string message)
      {

        if (operation == AppOperation.SaveCalibration)
        {
          if (ECUDataModel != null)
          {
            message = "";
            return true;
          }
          else
          {
            message = "No ECU data model loaded";
            return false;
          }
        }

        if (operation == AppOperation.EditCalibrationNotes)
        {
          if (ECUDataModel != null)
          {
            return true;
          }
          else
          {
            message = "Operation can only be performed while connected to an ECU or while editing a calibration in offline mode.";
            return false;
          }
        }

        if (ProtocolService.DeviceStatus != DeviceStatus.CONNECTED)
        {
          message = "Operation can only be performed while connected to an ECU.";
          return false;
        }
        return true;
      }

      /// <summary>
      /// Changes are pushed to NVM only when there is both a live connection and a model to push.
      /// </summary>
      public void RequestCloseApp()
      {
        //Only required when connected to an ECU
        if (ProtocolService.IsConnected() && ECUDataModel != null)
        {
          ECUDataModel.PushChangesToNVM();
        }
      }

      /// <summary>
      /// Example: SavedToFile with C:\calibs\a.xml stores and shows "a.xml", and a later Modified
      /// shows "a.xml*". Modified never changes the stored name, so repeated edits still show one
      /// asterisk, and after Unconnected it shows "N/A".
      /// </summary>
      public void UpdateFileStatus(CurrentFileOperation operation, string filenameParam)
      {
        string fileText = "N/A";

        switch (operation)
        {
          case CurrentFileOperation.Unconnected:
            filename = "";
            fileText = "N/A";
            break;

          case CurrentFileOperation.Connected:
            filename = "ECU";
            fileText = filename;
            break;

          case CurrentFileOperation.SavedToFile:
            filename = Path.GetFileName(filenameParam);
            fileText = filename;
            break;

          case CurrentFileOperation.Modified:
            if (filename != "")
            {
              fileText = filename + "*";
            }
            break;
        }

        if (MainFormRef != null)
        {
          MainFormRef.UpdateFileStatus(fileText);
        }
      }

      /// <summary>
      /// On disconnection the ECU model is saved as a backup in the calibs folder; the status
      /// changes only if that save succeeded.
      /// </summary>
      private void ECUDisconnectedCallback(object sender, EventArgs e)
      {
        if (ECUDataModel == null)
        {
          return;
        }
        string fullFilename = CalibrationFileDefaultPath + ECUDataModel.GetBackupCalibrationFileName();
        if (ECUDataModel.SaveToFile(fullFilename))
        {
          UpdateFileStatus(CurrentFileOperation.SavedToFile, fullFilename);
        }
      }

      /// <summary>
      /// ECUDataModel is used without a null check; CanPerformOperation(SaveCalibration) is the
      /// check that guards this.
      /// </summary>
      public bool SaveCurrentCalibration(string filename)
      {
        bool ret = ECUDataModel.SaveToFile(filename);
        if (ret)
        {
          UpdateFileStatus(CurrentFileOperation.SavedToFile, filename);
        }
        return ret;
      }

      /// <summary>
      /// The assessment depends on the connection state. Connected or with an existing ECU model,
      /// the ECU model assesses and adapts the file. With no model, the file is merged with a
      /// matching DEF and marked compatible.
      /// </summary>
      public DeviceDataModelComparisonReport PrepareCalibrationFile(string path)
      {
        DeviceDataModelComparisonReport report = new DeviceDataModelComparisonReport();
        try
        {
          DeviceDataModel openedModel = new DeviceDataModel(path);

          switch (ProtocolService.DeviceStatus)
          {
            case DeviceStatus.CONNECTED:
              // ECUDataModel is dereferenced here without a null check.
              report = ECUDataModel.AssessAndAdaptCalibrationFile(openedModel);
              break;

            case DeviceStatus.CLOSED:
            case DeviceStatus.OPENED:
            case DeviceStatus.OFFLINE_MODE:

              if (ECUDataModel != null)
              {
                report = ECUDataModel.AssessAndAdaptCalibrationFile(openedModel);
              }
              else
              {
                try
                {
                  DeviceDataModel DEFFile = DEFFileManager.GetDEFFile(openedModel.VersionInformation);
                  openedModel.MergeWith(DEFFile);
                }
                catch (Exception e)
                {
                  Logger.LogError("{0}:{1}:Error in merging DEF file with calibration file XML. Exception:{2}{3}", nameof(ApplicationModel), nameof(PrepareCalibrationFile), Environment.NewLine, e.ToString());
                }

                // Compatibility is set even when the DEF merge above failed and was only logged.
                report.SetCompatibility(true);
              }
              break;

            default:
              report.SetCompatibility(true);
              break;
          }
          // Reached only if the file loaded, so after a load error the previously staged model
          // stays in place.
          CalibrationFileDataModel = openedModel;
          CalibrationFileDataModel.CompatibilityReport = report;

        }
        catch (Exception e)
        {
          Logger.LogError("{0}:{1}:Error in loading calibration file XML. Exception:{2}{3}", nameof(ApplicationModel), nameof(PrepareCalibrationFile), Environment.NewLine, e.ToString());
          // Any load or assessment exception turns into an incompatible report instead of
          // propagating.
          report.Compatible = false;
        }

        if (!report.Compatible)
        {
          Logger.LogInfo("{0}:{1}:Incompatible report. Result:{2}", nameof(ApplicationModel), nameof(PrepareCalibrationFile), report.ToString());
        }
        return report;
      }

      /// <summary>
      /// Returns false unless PrepareCalibrationFile has staged a model. The status text changes
      /// before the load itself starts.
      /// </summary>
      public bool LoadCalibrationFile()
      {
        if (CalibrationFileDataModel == null)
        {
          return false;
        }

        UpdateFileStatus(CurrentFileOperation.SavedToFile, Path.GetFileName(CalibrationFileDataModel.SourceFilename));

        switch (ProtocolService.DeviceStatus)
        {
          case DeviceStatus.CONNECTED:
            return LoadCalibrationFileToECU(true);

          case DeviceStatus.OFFLINE_MODE:
            return LoadCalibrationFileOfflineMode();

          default:
            // In any other state the offline load proceeds only if the user agrees to switch to
            // offline mode.
            if (!ViewController.SwitchToOfflineModeQ())
            {
              return false;
            }
            ProtocolService.ConnectTo(null);
            return LoadCalibrationFileOfflineMode();
        }
      }

      /// <summary>
      /// With no ECU model, the staged file model becomes the ECU model as the same object.
      /// Otherwise it is imported only if compatible. An incompatible file shows an error, yet the
      /// method still reloads the layout and returns true.
      /// </summary>
      private bool LoadCalibrationFileOfflineMode()
      {
        if (ECUDataModel == null)
        {
          ECUDataModel = CalibrationFileDataModel;
        }
        else
        {
          if (CalibrationFileDataModel.CompatibilityReport.Compatible)
          {
            ECUDataModel.ImportCalibrationFile(CalibrationFileDataModel);
          }
          else
          {
            ViewController.DisplayNonCriticalError("The calibration file you're trying to load is incompatible with the existing calibration.");
          }
        }

        ViewController.LoadUILayout(MainFormRef);
        MainFormRef.UpdateTree();
        return true;
      }

      /// <summary>
      /// With first set, this builds the whole queue and sends its head; later calls with first
      /// false send the new head after the handler has removed the previous one. Example: two
      /// drivers and one table give six frames in driver-set, driver-store, driver-set,
      /// driver-store, table-set, table-store order. If the file has no drivers or tables, the
      /// queue is empty and reading index 0 throws.
      /// </summary>
      public bool LoadCalibrationFileToECU(bool first)
      {
        if (CalibrationFileDataModel == null)
        {
          return false;
        }

        MessageFrame frame;

        if (first == true)
        {
          // A SetStateRequest(false) is sent before writing; StopLoadingDataFromECU later sends
          // SetStateRequest(true).
          SetStateRequest srfrmae = new SetStateRequest(false);
          ProtocolService.SendMessage(srfrmae);

          // Removing before adding keeps exactly one subscription, even when a load is restarted.
          ProtocolService.DataModelECUUpdateEvent -= LoadCalibrationFileToECUHandler;
          ProtocolService.DataModelECUUpdateEvent += LoadCalibrationFileToECUHandler;

          loadCalibrationFileRequests.Clear();
          foreach (KeyValuePair<ushort, DriverModel> kvp in CalibrationFileDataModel.AllDrivers)
          {
            SetDriverRequest sdr = new SetDriverRequest(kvp.Value);
            loadCalibrationFileRequests.Add(sdr);
            StoreDriverRequest stdr = new StoreDriverRequest(kvp.Value.Id);
            loadCalibrationFileRequests.Add(stdr);
          }

          foreach (KeyValuePair<ushort, TableModel> kvp in CalibrationFileDataModel.AllTables)
          {
            SetTableRequest set = new SetTableRequest(kvp.Value);
            loadCalibrationFileRequests.Add(set);
            StoreTableRequest stt = new StoreTableRequest(kvp.Value.Id);
            loadCalibrationFileRequests.Add(stt);
          }

          MainFormRef.ProgressBarShow(1, loadCalibrationFileRequests.Count);
        }

        frame = loadCalibrationFileRequests[0];
        Logger.LogInfo("{0}:{1}:Sending request: {2}", nameof(ApplicationModel), nameof(LoadCalibrationFileToECU), frame.ToString());
        ProtocolService.SendMessage(frame);

        return true;
      }

      /// <summary>
      /// Detaches the response handler and empties the queue, so later update events no longer
      /// advance a write.
      /// </summary>
      private void StopLoadCalibrationFileToECU()
      {
        ProtocolService.DataModelECUUpdateEvent -= LoadCalibrationFileToECUHandler;
        loadCalibrationFileRequests.Clear();
      }

      /// <summary>
      /// Advances the write queue. An event whose id matches the head frame's id removes that
      /// frame, then either finishes or sends the next one. Example: with SetDriverRequest id 5 at
      /// the head, an event for id 5 sends StoreDriverRequest id 5, while an event for id 7 reports
      /// "Missed response for id 5" and exits the application.
      /// </summary>
      private void LoadCalibrationFileToECUHandler(object sender, List<DataModelChangedEventArgs> events)
      {
        string errorDescription = "";
        ushort receivedId = 0;

        foreach (DataModelChangedEventArgs ev in events)
        {
          if (ev.Type != typeof(DriverModel) && ev.Type != typeof(TableModel))
          {
            // This returns rather than continues, so one event of another type drops the rest of
            // its batch.
            return;
          }

          MessageFrame frame = loadCalibrationFileRequests[0];
          if (frame is SetDriverRequest sdr)
          {
            receivedId = sdr.Id;
          }
          else if (frame is SetTableRequest str)
          {
            receivedId = str.Id;
          }
          else if (frame is StoreDriverRequest stdr)
          {
            receivedId = stdr.Id;
          }
          else if (frame is StoreTableRequest stt)
          {
            receivedId = stt.Id;
          }
          else
          {
            errorDescription = "Invalid type found in list of load calibration requests.";
          }

          // receivedId keeps its value between events, and an id of 0 counts as neither a match
          // nor a miss.
          if (receivedId > 0 && receivedId == ev.Id)
          {
            loadCalibrationFileRequests.RemoveAt(0);
            if (loadCalibrationFileRequests.Count == 0)
            {
              // Clearing the staged model means another load needs a new PrepareCalibrationFile
              // call.
              CalibrationFileDataModel = null;
              StopLoadCalibrationFileToECU();
              MainFormRef.ProgressBarStepIncrement();
              MainFormRef.ProgressBarHide();
              ProtocolService.GetInfoFromECU();
            }
            else
            {
              MainFormRef.ProgressBarStepIncrement();
              LoadCalibrationFileToECU(false);
            }
          }
          else if (receivedId > 0)
          {
            errorDescription = "Missed response for id " + receivedId;
          }

          if (!string.IsNullOrEmpty(errorDescription))
          {
            Logger.LogError("{0}:{1}:{2}", nameof(ApplicationModel), nameof(LoadCalibrationFileToECU), errorDescription);
            MainFormRef.ProgressBarHide();
            MainFormRef.ShowErrorMessage(errorDescription);
            MainFormRef.ApplicationExit();

            StopLoadCalibrationFileToECU();
          }
        }
      }

      /// <summary>
      /// With no matching DEF, a critical error is shown. If the current model fits that DEF and
      /// the hash is valid, only hashes are compared: a different overall hash asks for per-id
      /// hashes, handled in ReceivedHashDataFromECU, while an equal one finishes at once. Otherwise
      /// the DEF model replaces the ECU model and every id it reports is read from the ECU.
      /// </summary>
      public void ReceivedDeviceInformationFromECU(DeviceDataInformationModel remoteDeviceInformationModel, string ECU_UUID, ushort hash, bool validHash)
      {
        string unusedFeedback = "";
        DeviceDataModel DEFFile = DEFFileManager.GetDEFFile(remoteDeviceInformationModel);
        if (DEFFile == null)
        {
          // Without a DEF file no model can be built, so handling stops after this error.
          ViewController.DisplayCriticalError("Can't find DEF file for \n" + remoteDeviceInformationModel.ToString() + "\n\nPlease download the latest FENLAVIK version from our website\n");
          return;
        }
        if ((ECUDataModel != null && ECUDataModel.IsCompatibleWithCalibration(DEFFile, ref unusedFeedback)) && validHash)
        {
          if (ECUDataModel.GetOverallHash() != hash)
          {
            //It is necessary to obtain the individual hashes
            ProtocolService.SendMessage(new GetHashRequest(HashReqMode.INDIVIDUAL));
          }
          else
          {
            StopLoadingDataFromECU();
          }
        }
        else
        {
          //It is necessary to pull configuration again. There's a difference between what the main app has and what the ECU has.
          ECUDataModel = DEFFile;
          ProtocolService.ReportsReceivedEvent += ECUDataModel.DataLinkValuesUpdated;
          ECUDataModel.ECU_UUID = ECU_UUID;

          // No hashes are passed here, unlike ReceivedHashDataFromECU, which passes the per-id
          // hashes it received.
          StartLoadingDataFromECU(ECUDataModel.GetIdsToBeLoaded(null));
        }

        // Runs on both branches, after the ECU model may have been replaced above.
        ECUDataModel.UpdateVersionInformation(remoteDeviceInformationModel);
        MainFormRef.UpdateECUFWVersion(remoteDeviceInformationModel.FWVersion);
        ProtocolService.SaveCurrentPortName();
      }

      /// <summary>
      /// Only ids whose hashes differ are read again; if none differ, loading finishes at once.
      /// </summary>
      public void ReceivedHashDataFromECU(Dictionary<ushort, ushort> hashesById, ushort overallChecksum)
      {
        List<ushort> unmatchingIds = new List<ushort>();
        if (ECUDataModel == null)
        {
          return;
        }
        unmatchingIds = ECUDataModel.GetIdsToBeLoaded(hashesById);
        if (unmatchingIds.Count > 0)
        {
          StartLoadingDataFromECU(unmatchingIds);
        }
        else
        {
          MainFormRef.ProgressBarHide();
          StopLoadingDataFromECU();
        }
      }

      /// <summary>
      /// Turns ids into get frames, table or driver by model type; ids of any other type get no
      /// frame. Example: ids 3 (table) and 8 (driver) queue GetTableRequest(3) and then
      /// GetDriverRequest(8). An empty list leaves the queue empty, and ContinueLoadDataFromECU
      /// then throws when it reads index 0.
      /// </summary>
      public void StartLoadingDataFromECU(List<ushort> ids)
      {
        ProtocolService.DataModelECUUpdateEvent -= GetDataFromECUResponseHandler;
        ProtocolService.DataModelECUUpdateEvent += GetDataFromECUResponseHandler;

        ProtocolService.ReconnectTimedOut -= ProtocolService_ReconnectTimedOut;
        ProtocolService.ReconnectTimedOut += ProtocolService_ReconnectTimedOut;

        ECUDataRequests.Clear();

        foreach (ushort id in ids)
        {
          DataModel model = ECUDataModel.GetDataModelId(id);
          if (model.ModelType == typeof(TableModel))
          {
            GetTableRequest gr = new GetTableRequest(id);
            ECUDataRequests.Add(gr);
            Logger.LogInfo("{0}:{1}:Requesting data for table {2}", nameof(ApplicationModel), nameof(StartLoadingDataFromECU), id);
          }
          else if (model.ModelType == typeof(DriverModel))
          {
            GetDriverRequest gr = new GetDriverRequest(id);
            ECUDataRequests.Add(gr);
            Logger.LogInfo("{0}:{1}:Requesting data for driver {2}", nameof(ApplicationModel), nameof(StartLoadingDataFromECU), id);
          }
        }

        MainFormRef.ProgressBarShow(1, ECUDataRequests.Count);
        ContinueLoadDataFromECU();
      }

      /// <summary>
      /// Only the progress bar is hidden; the queue and the response handler stay in place.
      /// </summary>
      private void ProtocolService_ReconnectTimedOut(object sender, EventArgs e)
      {
        MainFormRef.ProgressBarHide();
      }

      /// <summary>
      /// Sends the head without removing it; GetDataFromECUResponseHandler removes it when the
      /// matching response arrives.
      /// </summary>
      public void ContinueLoadDataFromECU()
      {
        MessageFrame frame = ECUDataRequests[0];
        Logger.LogInfo("{0}:{1}:Sending: {2}", nameof(ApplicationModel), nameof(ContinueLoadDataFromECU), frame.ToString());
        ProtocolService.SendMessage(frame);
      }

      /// <summary>
      /// Ends a read: detaches both handlers, refreshes datalogging and trigger-logger support, the
      /// layout and the tree, then sends SetStateRequest(true) last.
      /// </summary>
      private void StopLoadingDataFromECU()
      {
        ProtocolService.DataModelECUUpdateEvent -= GetDataFromECUResponseHandler;

        ProtocolService.ReconnectTimedOut -= ProtocolService_ReconnectTimedOut;
        ECUDataRequests.Clear();
        OnboardDataloggingCtrl.GetECUSupportedStatus();
        TriggerLoggerPresenter.EcuIsSupportedRequest();
        ViewController.LoadUILayout(MainFormRef);
        ViewController.PowerCycleRequired(false);
        MainFormRef.UpdateTree();

        SetStateRequest srfrmae = new SetStateRequest(true);
        ProtocolService.SendMessage(srfrmae);
      }

      /// <summary>
      /// Uses the same head-matching rules as LoadCalibrationFileToECUHandler. On an error it logs
      /// at info level and does not detach itself before exiting.
      /// </summary>
      private void GetDataFromECUResponseHandler(object sender, List<DataModelChangedEventArgs> events)
      {
        string errorDescription = "";
        ushort receivedId = 0;

        foreach (DataModelChangedEventArgs ev in events)
        {
          if (ev.Type != typeof(DriverModel) && ev.Type != typeof(TableModel))
          {
            return;
          }

          Logger.LogInfo("{0}:{1}:Received data for id [{2}]", nameof(ApplicationModel), nameof(GetDataFromECUResponseHandler), ev.Id);

          MessageFrame frame = ECUDataRequests[0];
          if (frame is GetDriverRequest gdr)
          {
            receivedId = gdr.Id;
          }
          else if (frame is GetTableRequest gtr)
          {
            receivedId = gtr.Id;
          }
          else
          {
            errorDescription = "Invalid type found in list of load ECU data requests.";
          }

          if (receivedId > 0 && receivedId == ev.Id)
          {
            ECUDataRequests.RemoveAt(0);
            if (ECUDataRequests.Count == 0)
            {
              MainFormRef.ProgressBarStepIncrement();
              MainFormRef.ProgressBarHide();
              StopLoadingDataFromECU();
            }
            else
            {
              MainFormRef.ProgressBarStepIncrement();
              ContinueLoadDataFromECU();
            }
          }
          else if (receivedId > 0)
          {
            errorDescription = "Missed response for id " + receivedId;
          }

          if (!string.IsNullOrEmpty(errorDescription))
          {
            Logger.LogInfo("{0}:{1}:{2}", nameof(ApplicationModel), nameof(GetDataFromECUResponseHandler), errorDescription);
            MainFormRef.ProgressBarHide();
            MainFormRef.ShowErrorMessage(errorDescription);
            MainFormRef.ApplicationExit();
          }
        }
      }

      /// <summary>
      /// These overloads send directly through MessageSender and use neither request queue.
      /// </summary>
      public bool SendDataModelSetAndStore(TableModel model)
      {
        return ProtocolService.MessageSender.SendDataModelSetAndStore(model);
      }

      public bool SendDataModelGet(TableModel model)
      {
        return ProtocolService.MessageSender.SendDataModelGet(model);
      }

      public bool SendDataModelSetAndStore(DriverModel model)
      {
        return ProtocolService.MessageSender.SendDataModelSetAndStore(model);
      }

      public bool SendDataModelGet(DriverModel model)
      {
        return ProtocolService.MessageSender.SendDataModelGet(model);
      }

      #endregion Methods

      #region Instance management
      /// <summary>
      /// Static initializers run in textual order, so Logger is still null while this constructor
      /// runs; the constructor must not log.
      /// </summary>
      private static readonly ApplicationModel instance = new ApplicationModel();
      #endregion

      #region Logging

      private static ILogger Logger { get; set; } = LogRepository.Instance["Core"];
  
      #endregion
    }
}
