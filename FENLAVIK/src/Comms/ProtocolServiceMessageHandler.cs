/*
 * Keeps a device data model for the connected ECU in step with protocol traffic. Every frame the
 * ProtocolService sends or receives is passed back through Accept to one of the Visit overloads
 * here. An ECU info response picks or reuses a model from the DEF file manager, then either asks
 * for the password lock state, asks for detailed hashes, or loads entities straight away. Entity
 * loads, whether from the ECU or from a calibration, run as a chain of tasks that send one request
 * each and raise started, progress, ended or error events, with device reporting switched off
 * during the run and back on afterwards. Report responses update data link values and append a row
 * to a rolling CSV writer, and a timer sends a lifesign ack once a data model load has ended.
 */
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations;
using Status = FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Events;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Calibrations;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.Tools;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Events;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;

namespace FENLAVIK.Comms
{
    /// <summary>
    /// Derives from MessageVisitorAdapter, so only the frame types overridden here get handling.
    /// Each Visit returns null, and the frame event handlers below ignore whatever Accept returns.
    /// </summary>
    public class ProtocolServiceMessageHandler : MessageVisitorAdapter
    {
        /// <summary>
        /// Only used to build the password protection form.
        /// </summary>
        private IApplicationModel ApplicationModel
        {
            get; set;
        }
        private static ILogger Logger = LogRepository.Instance["Core"];
        /// <summary>
        /// Calibration events. Started carries the task count, Progress carries (index of the
        /// finished task, total), Ended carries (total, ECU model), and Error carries the request
        /// that got no response together with the calibration model passed to LoadCalibration.
        /// </summary>
        public event EventHandler<int> CalibrationLoadStarted;
        public event EventHandler<Tuple<int, int  >> CalibrationLoadProgress;
        public event EventHandler<Tuple<int,DeviceDataModel>> CalibrationLoadEnded;
        public event EventHandler<Tuple<MessageFrame,DeviceDataModel>> CalibrationLoadError;

        /// <summary>
        /// Data model events follow the calibration pattern, but Error carries ECUDataModel.
        /// NotFound carries the version information for which the DEF file manager returned no
        /// model.
        /// </summary>
        public event EventHandler<int> DataModelLoadStarted;
        public event EventHandler<Tuple<int, int  >> DataModelLoadProgress;
        public event EventHandler<Tuple<int,DeviceDataModel>> DataModelLoadEnded;
        public event EventHandler<Tuple<MessageFrame,DeviceDataModel>> DataModelLoadError;
        public event EventHandler<DeviceDataInformationModel> DataModelNotFound;

        /// <summary>
        /// Used only to schedule the password protection form, so the form is not built inside the
        /// frame handler.
        /// </summary>
        private TaskDispatcher TaskDispatcher { get; } = TaskDispatcherRegistry.INSTANCE.GetLowSpeedDispatcher();

        private ProtocolService ProtocolService { get; set; }
        private IDEFFileManager DEFFileManager { get; set; }

        /// <summary>
        /// Started by the DataModelLoadEnded handler in the constructor, and switched on or off by
        /// SetStateRequest frames.
        /// </summary>
        private Timer ReportingLifesignTimer { get; set; }

        /// <summary>
        /// ECU loads and calibration loads have separate sources, so starting one kind cancels only
        /// the previous run of the same kind.
        /// </summary>
        private CancellationTokenSource ECULoadCancellationTokenSource = new CancellationTokenSource();
        private CancellationTokenSource CalibrationLoadCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Null until a model is resolved from ECU info or a calibration. Most Visit handlers
        /// return early while it is null.
        /// </summary>
        private DeviceDataModel ECUDataModel { get; set; }

        public RollingCSVWriter CSVWriter { get; private set; }

        public ProtocolServiceMessageHandler(ProtocolService protocolService, IDEFFileManager defFileManager,
            IApplicationModel applicationModel)
        {
            ProtocolService = protocolService;
            DEFFileManager = defFileManager;
            ApplicationModel = applicationModel;

            // Created before the DataModelLoadEnded handler below, which uses it.
            CSVWriter = new RollingCSVWriter(0x4B0);

            // Subscribing to both directions sends outgoing requests through the same Visit
            // dispatch as responses, so request handlers can mark models dirty as the requests go
            // out.
            ProtocolService.MessageFrameReceived += ProtocolService_MessageFrameReceived;
            ProtocolService.MessageFrameSent += ProtocolService_MessageFrameSent;

            // Fires every 1500 ms and keeps repeating while enabled. It is not enabled here.
            ReportingLifesignTimer = new Timer(1500);
            ReportingLifesignTimer.AutoReset = true;
            ReportingLifesignTimer.Elapsed += SendReportingLifesign;

            // After every completed data model load, this handler starts the lifesign timer,
            // closes the current CSV file and resets the headers to the data link names, in the
            // order AllDataLinks.Values yields them.
            DataModelLoadEnded += (sender, e) =>
            {
                ReportingLifesignTimer.Enabled = true;
                CSVWriter.DisposeFile();
                CSVWriter.Headers = e.Item2.AllDataLinks.Values.Select(val => val.Name).ToArray();
            };
        }

        /// <summary>
        /// Only stored here, by SaveToCsvFolder.
        /// </summary>
        public string CsvFolder { get; set; }
        public bool CsvSaveReady { get; set; } = false;

        public void SaveToCsvFolder(string csvFolder)
        {
            CsvFolder = csvFolder;
        }

        /// <summary>
        /// Writes a calibration's tables and drivers to the ECU as one sequential task chain. It
        /// returns at once, and the outcome arrives through the CalibrationLoad events.
        /// </summary>
        public void LoadCalibration(DeviceDataModel calibrationDataModel)
        {
            // If no ECU info has arrived yet, the model is resolved from the calibration's own
            // version info. When nothing matches, GetDataModel raises DataModelNotFound and the
            // method does nothing more.
            if (ECUDataModel == null)
            {
                ECUDataModel = GetDataModel(calibrationDataModel.VersionInformation);
                ECUDataModel?.UpdateVersionInformation(calibrationDataModel.VersionInformation);
            }

            if (ECUDataModel != null)
            {
                // Cancels any calibration chain still running before this one replaces its token
                // source.
                CalibrationLoadCancellationTokenSource.Cancel();
                CalibrationLoadCancellationTokenSource = new CancellationTokenSource();

                List<Task> tasks = new List<Task>();

                List<DataModel> models = new List<DataModel>();

                // Tables are added before drivers, so their requests come first.
                models.AddRange(calibrationDataModel.AllTables.Values);
                models.AddRange(calibrationDataModel.AllDrivers.Values);

                // One task is built per request returned by GetRequests, not per model, so the
                // totals reported in events count requests.
                DataModelEntityRequestCreator entityRequestCreator = ProtocolService.CreateEntityRequestCreator();

                foreach (DataModel model in models)
                {
                    entityRequestCreator.AppendRequests(model, true, true, true);
                }
                foreach (EntityMessageRequest request in entityRequestCreator.GetRequests())
                {
                    // Each request is sent synchronously. A null response counts as failure: the
                    // rest of the chain is cancelled and CalibrationLoadError is raised.
                    Action action = () =>
                    {
                        EntityMessageResponse rsp = ProtocolService.SendEntityMessageRequest(request);

                        if (rsp == null)
                        {
                            CalibrationLoadCancellationTokenSource.Cancel();
                            OnCalibrationLoadError(request, calibrationDataModel);
                        }
                    };

                    // The first task is created unstarted. When it runs, tasks.Count is already
                    // the full total, because Start is only called after the loop. With a single
                    // request, this task also raises Ended.
                    if (tasks.Count == 0)
                    {
                        tasks.Add(new Task(() =>
                        {
                            if (!CalibrationLoadCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                OnCalibrationLoadStarted(tasks.Count);

                                action();

                                if (!CalibrationLoadCancellationTokenSource.Token.IsCancellationRequested)
                                {
                                    if (tasks.Count == 1)
                                    {
                                        OnCalibrationLoadEnded(tasks.Count, ECUDataModel);
                                    }
                                }
                            }

                        }, CalibrationLoadCancellationTokenSource.Token));
                    }
                    else
                    {
                        // Each later task continues the previous one and reports the index of its
                        // antecedent. With 3 requests, the continuations report (0,3) and (1,3),
                        // and the second one has index 1, so 1+1 == 3-1 and it ends the load.
                        // Continuations whose token is already cancelled never run.
                        Task task = tasks.Last().ContinueWith(previous =>
                        {
                            if (!CalibrationLoadCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                int index = tasks.IndexOf(previous);
                                int count = tasks.Count;

                                OnCalibrationLoadProgress(index, count);

                                action();

                                if (!CalibrationLoadCancellationTokenSource.Token.IsCancellationRequested)
                                {
                                    if (index + 1 == count - 1)
                                    {
                                        // Calibration source and notes are copied onto the ECU
                                        // model only after the last request has succeeded, just
                                        // before Ended.
                                        ECUDataModel.UpdateCalibrationSource(calibrationDataModel.CalibrationSource);
                                        ECUDataModel.UpdateNotes(calibrationDataModel.Notes);

                                        OnCalibrationLoadEnded(count, ECUDataModel);
                                    }
                                }
                            }
                        }, CalibrationLoadCancellationTokenSource.Token);

                        tasks.Add(task);
                    }
                }

                // With no requests, the source and notes are copied and Ended is raised with 0 at
                // once, with no Started event.
                if (tasks.Count > 0)
                {
                    tasks.First().Start();
                }
                else
                {
                    ECUDataModel.UpdateCalibrationSource(calibrationDataModel.CalibrationSource);
                    ECUDataModel.UpdateNotes(calibrationDataModel.Notes);

                    OnCalibrationLoadEnded(0, ECUDataModel);
                }
            }
        }

        /// <summary>
        /// Reporting is switched off for the length of a load. Each raiser catches subscriber
        /// exceptions and logs them, so a failing listener cannot break the task chain that calls
        /// it.
        /// </summary>
        private void OnCalibrationLoadStarted(int total)
        {
            try
            {
                ProtocolService.SetReportingState(false);
                CalibrationLoadStarted?.Invoke(this, total);
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), "OnCalibrationLoadProgress", Environment.NewLine, ex.ToString());
            }
        }

        private void OnCalibrationLoadProgress(int progress, int total)
        {
            try
            {
                CalibrationLoadProgress?.Invoke(this, new Tuple<int, int>(progress, total));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), "OnCalibrationLoadProgress", Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Switches reporting back on before notifying listeners.
        /// </summary>
        private void OnCalibrationLoadEnded(int messages, DeviceDataModel ecuDataModel)
        {
            try
            {
                ProtocolService.SetReportingState(true);
                CalibrationLoadEnded?.Invoke(this, new Tuple<int, DeviceDataModel>(messages, ecuDataModel));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), "OnCalibrationLoadEnded", Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Also switches reporting back on, so a failed load does not leave reporting off.
        /// </summary>
        private void OnCalibrationLoadError(MessageFrame request, DeviceDataModel calibrationDataModel)
        {
            try
            {
                ProtocolService.SetReportingState(true);
                CalibrationLoadError?.Invoke(this, new Tuple<MessageFrame, DeviceDataModel>(request, calibrationDataModel));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), "OnCalibrationLoadError", Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Data model counterpart of OnCalibrationLoadStarted. It switches reporting off.
        /// </summary>
        private void OnDataModelLoadStarted(int total)
        {
            try
            {
                ProtocolService.SetReportingState(false);
                DataModelLoadStarted?.Invoke(this, total);
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), nameof(OnDataModelLoadStarted), Environment.NewLine, ex.ToString());
            }
        }

        private void OnDataModelLoadProgress(int progress, int total)
        {
            try
            {
                DataModelLoadProgress?.Invoke(this, new Tuple<int, int>(progress, total));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), nameof(OnDataModelLoadProgress), Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Switches reporting back on. It also triggers the constructor's handler that starts the
        /// lifesign timer and resets the CSV headers.
        /// </summary>
        private void OnDataModelLoadEnded(int messages, DeviceDataModel dataModel)
        {
            try
            {
                ProtocolService.SetReportingState(true);
                DataModelLoadEnded?.Invoke(this, new Tuple<int, DeviceDataModel>(messages, dataModel));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), nameof(OnDataModelLoadEnded), Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Switches reporting back on after a failed ECU load.
        /// </summary>
        private void OnDataModelLoadError(MessageFrame request, DeviceDataModel dataModel)
        {
            try
            {
                ProtocolService.SetReportingState(true);
                DataModelLoadError?.Invoke(this, new Tuple<MessageFrame, DeviceDataModel>(request, dataModel));
            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error invoking. Exception:{2}{3}", nameof(ProtocolServiceMessageHandler), nameof(OnDataModelLoadError), Environment.NewLine, ex.ToString());
            }
        }

        /// <summary>
        /// Runs on each timer tick while enabled and sends a success ack as the lifesign.
        /// System.Timers.Timer raises Elapsed on a thread pool thread.
        /// </summary>
        private void SendReportingLifesign(object sender, System.Timers.ElapsedEventArgs e)
        {
            Logger.LogVerbose("{0}:{1}:Sending lifesign", nameof(ProtocolServiceMessageHandler), nameof(SendReportingLifesign));
            ProtocolService.SendMessageFrame(new SendAckResponse(Status.MessageStatus.Success));
        }

        #region EVENTS
        /// <summary>
        /// Outgoing frames go through the same visitor as incoming ones.
        /// </summary>
        private void ProtocolService_MessageFrameSent(object sender, MessageFrame messageFrame)
        {
            messageFrame.Accept(this);
        }

        private void ProtocolService_MessageFrameReceived(object sender, MessageFrame messageFrame)
        {
            messageFrame.Accept(this);
        }
        #endregion

        /// <summary>
        /// Decides how to get the model for the reported ECU in step: rebuild it, check it by hash,
        /// or accept it as it is.
        /// </summary>
        public override object Visit(GetECUInfoResponse sysRsp)
        {
            DeviceDataInformationModel model = new DeviceDataInformationModel(sysRsp.productName, sysRsp.modelName, 
                sysRsp.version, sysRsp.ECUFwVersion);

            // A new model is fetched when there is none, when the current one is not a base model
            // for the reported version, or when the ECU sent no hash.
            if (ECUDataModel == null ||
                !ECUDataModel.VersionInformation.IsBaseModelFor(model, false) ||
                !sysRsp.HasHash)
            {
                ECUDataModel = GetDataModel(model);

                if (ECUDataModel != null)
                {
                    // Only set on a newly fetched model. The hash-match branch keeps the existing
                    // value.
                    ECUDataModel.ECU_UUID = sysRsp.UUID;

                    // With password protection, loading waits for the lock state response, which
                    // is handled in Visit(PWLockGetStateResponse).
                    if (sysRsp.PasswordProtectionFeature)
                    {
                        ProtocolService.SendMessageFrame(new PWLockGetStateRequest());
                    }
                    else
                    {
                        // With no hashes to compare against, null is passed to GetIdsToBeLoaded.
                        LoadEntitiesFromECU(ECUDataModel.GetIdsToBeLoaded(null));
                    }
                }
            }
            else
            {
                // Same base model with a hash available: only the version info is refreshed, then
                // the overall hash is compared.
                ECUDataModel.UpdateVersionInformation(model);

                if (ECUDataModel.GetOverallHash() != sysRsp.Hash)
                {
                    // On a mismatch, per-entity hashes are requested, and Visit(GetHashResponse)
                    // loads only the ids they select.
                    ProtocolService.SendMessageFrame(new GetHashRequest(HashReqMode.DETAILED));
                }
                else
                {
                    // On a match, an empty load is reported so that listeners, and the
                    // constructor's lifesign and CSV setup, run just as they would after a full
                    // load.
                    OnDataModelLoadStarted(0);
                    OnDataModelLoadEnded(0, ECUDataModel);
                }
            }

            return null;
        }

        /// <summary>
        /// Creates and shows a new form on each call. It is scheduled through TaskDispatcher from
        /// Visit(PWLockGetStateResponse).
        /// </summary>
        private void ShowPWProtectionScreen(PWLockGetStateResponse pwStateRsp)
        {
            PWProtectionForm pWProtectionForm = new PWProtectionForm(ApplicationModel);
            pWProtectionForm.Show();
        }
             

        /// <summary>
        /// Records the lock state and starts the entity load whether or not the ECU is locked. A
        /// state of 1 also schedules the password form.
        /// </summary>
        public override object Visit(PWLockGetStateResponse pwStateRsp)
        {
            if (ECUDataModel != null)
            {
                ECUDataModel.UpdatePasswordStateInformation(new PasswordProtectionState(pwStateRsp.Locked, pwStateRsp.TunerContact));
                LoadEntitiesFromECU(ECUDataModel.GetIdsToBeLoaded(null));
            
                if(pwStateRsp.Locked == 1)
                {
                    TaskDispatcher.ScheduleAction<PWLockGetStateResponse>(ShowPWProtectionScreen, pwStateRsp);
                }
            }
          
            return null;
        }

        /// <summary>
        /// On success, the detailed hashes decide which ids are reloaded. A failed status, or no
        /// model, loads nothing and raises no events.
        /// </summary>
        public override object Visit(GetHashResponse hashRsp)
        {
            if (hashRsp.Status == Status.MessageStatus.Success && ECUDataModel != null)
            {
                LoadEntitiesFromECU(ECUDataModel.GetIdsToBeLoaded(hashRsp.Hashes));
            }

            return null;
        }

        /// <summary>
        /// Reads the given entity ids from the ECU through a sequential task chain with the same
        /// structure and event arithmetic as LoadCalibration. Each id is mapped through
        /// GetDataModelId before its requests are appended.
        /// </summary>
        private void LoadEntitiesFromECU(List<ushort> ids)
        {
            // A newer ECU load cancels any chain still running.
            ECULoadCancellationTokenSource.Cancel();
            ECULoadCancellationTokenSource = new CancellationTokenSource();

            List<Task> tasks = new List<Task>();

            DataModelEntityRequestCreator entityRequestCreator = ProtocolService.CreateEntityRequestCreator();

            foreach (ushort id in ids)
            {
                entityRequestCreator.AppendRequests(ECUDataModel.GetDataModelId(id), true, false, false);
            }
            foreach (EntityMessageRequest request in entityRequestCreator.GetRequests())
            {
                Action action = () =>
                {
                    // A null response cancels the remaining tasks and raises DataModelLoadError
                    // with the current ECU model.
                    EntityMessageResponse rsp = ProtocolService.SendEntityMessageRequest(request);
                    System.Console.Out.WriteLine("Sending " +request.ToString());

                    if (rsp == null)
                    {
                        ECULoadCancellationTokenSource.Cancel();
                        OnDataModelLoadError(request, ECUDataModel);
                    }

                };

                if (tasks.Count == 0)
                {
                    tasks.Add(new Task(() =>
                    {
                        if (!ECULoadCancellationTokenSource.Token.IsCancellationRequested)
                        {
                            // tasks.Count is the full total here, because the first task only
                            // starts after the list is built.
                            OnDataModelLoadStarted(tasks.Count);

                            action();

                            if (!ECULoadCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                if (tasks.Count == 1)
                                {
                                    OnDataModelLoadEnded(tasks.Count, ECUDataModel);
                                }
                            }
                        }

                    }, ECULoadCancellationTokenSource.Token));
                }
                else
                {
                    Task task = tasks.Last().ContinueWith(previous =>
                    {
                        if (!ECULoadCancellationTokenSource.Token.IsCancellationRequested)
                        {
                            // This is the index of the antecedent task. With 4 requests, the
                            // continuations report 0, 1 and 2 of 4, and the one at index 2 ends
                            // the load, since 2+1 == 4-1.
                            int index = tasks.IndexOf(previous);
                            int count = tasks.Count;

                            OnDataModelLoadProgress(index, count);

                            action();

                            if (!ECULoadCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                if (index + 1 == count - 1)
                                {
                                    OnDataModelLoadEnded(count, ECUDataModel);
                                }
                            }
                        }
                    }, ECULoadCancellationTokenSource.Token);

                    tasks.Add(task);
                }
            }
            
            if (tasks.Count > 0)
            {
                tasks.First().Start();
            } 
            else
            {
                // An empty id list still raises Ended with 0, so reporting is switched back on and
                // the lifesign timer starts, but Started is never raised.
                OnDataModelLoadEnded(0, ECUDataModel);
            }
        }
        /// <summary>
        /// Nothing to do for this response.
        /// </summary>
        public override object Visit(SetStateResponse response)
        {
            return null;
        }

        /// <summary>
        /// Applies one report to the data links with a shared timestamp, then logs a CSV row of all
        /// link values.
        /// </summary>
        public override object Visit(SendReportResponse response)
        {
            if (ECUDataModel != null && response.Status == Status.MessageStatus.Success)
            {
                // A copy of all links. Each reported link is removed from it, so whatever remains
                // afterwards was not in this report.
                ICollection<FENLAVIK.Models.Data.DataLink.DataLinkModel> remainingValue = ECUDataModel.AllDataLinks.Values.ToList();

                DateTime timestamp = DateTime.Now;

                foreach (ReportEntity rEnt in response.reportedEntities)
                {
                    Models.Data.DataLink.DataLinkModel dataLink;

                    // Ids with no matching link are logged at verbose level and skipped.
                    if (ECUDataModel.AllDataLinks.TryGetValue(rEnt.Id, out dataLink))
                    {
                        dataLink.SetValue(timestamp, rEnt.Value);
                        remainingValue.Remove(dataLink);
                    }
                    else
                    {
                        Logger.LogVerbose("{0}:{1}:DataLink not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), rEnt.Id);
                    }

                }
                // Unreported links are stamped again with their current value, so every link gets
                // a sample at the same timestamp.
                foreach (FENLAVIK.Models.Data.DataLink.DataLinkModel dataLink in remainingValue)
                {
                    dataLink.SetValue(timestamp, dataLink.Value);
                }


                /*  Add values to csvLogArray */  

                var logArray = new string[ECUDataModel.AllDataLinks.Keys.Count+1];
                // The row has one time column followed by one value per link, so its length is the
                // link count plus 1.
                var Indx = 0;

                // TimeSpan built from DateTime ticks gives the seconds since DateTime.MinValue in
                // local time. The invariant culture keeps '.' as the decimal separator.
                logArray[Indx++] = (new TimeSpan(timestamp.Ticks)).TotalSeconds.ToString(CultureInfo.InvariantCulture);
                
                foreach (UInt16 key in ECUDataModel.AllDataLinks.Keys)
                {
                    FENLAVIK.Models.Data.DataLink.DataLinkModel model = ECUDataModel.AllDataLinks[key];
                    // Values are formatted with the invariant culture so the CSV output does not
                    // depend on the machine's locale.
                    logArray[Indx++] = model.Value.ToString(CultureInfo.InvariantCulture);
                }


                /* Add an array of passed values to a continuously overwriting csv document file*/
        
                CSVWriter.AddLine(logArray);
            }

            return null;
        }

        /// <summary>
        /// Makes the lifesign timer follow the reporting state carried in the frame.
        /// </summary>
        public override object Visit(SetStateRequest request)
        {
            ReportingLifesignTimer.Enabled = request.Enabled;

            return null;
        }

        /// <summary>
        /// On success, the reserved CAN ids are published on the global event emitter. A failed
        /// status publishes nothing.
        /// </summary>
        public override object Visit(GetCanReservedIdsResponse frame)
        {
            if (frame.Status == Status.MessageStatus.Success)
            {
                EventEmitter.Global.Emit(ApplicationGlobal.CustomCanReservedIds, this, frame.ReservedIds);
            }

            return null;
        }

        /// <summary>
        /// On success, the driver is rebuilt from its serialized form and marked clean. A failed
        /// status leaves the driver untouched, and an unknown id is only logged.
        /// </summary>
        public override object Visit(GetDriverResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            DriverModel driver;

            if (ECUDataModel.AllDrivers.TryGetValue(frame.Id, out driver))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    driver.Deserialize(frame.SerializedDriver);
                    driver.Dirty = false;
                    System.Console.Out.WriteLine("Received " + driver.Id);
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Driver not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        /// <summary>
        /// A successful set clears the driver's Dirty flag. A failure leaves both flags as they
        /// were.
        /// </summary>
        public override object Visit(SetDriverResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            DriverModel driver;

            if (ECUDataModel.AllDrivers.TryGetValue(frame.Id, out driver))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    driver.Dirty = false;
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Driver not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        /// <summary>
        /// A successful store clears both the non-volatile and the volatile dirty flags.
        /// </summary>
        public override object Visit(StoreDriverResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            DriverModel driver;

            if (ECUDataModel.AllDrivers.TryGetValue(frame.Id, out driver))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    driver.NonVolatileMemoryDirty = false;
                    driver.Dirty = false;
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1} : Driver not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        public override object Visit(GetDriverRequest frame)
        {
            return null;
        }

        /// <summary>
        /// An outgoing set marks the driver as differing from non-volatile memory until a
        /// successful StoreDriverResponse clears the flag.
        /// </summary>
        public override object Visit(SetDriverRequest frame)
        {
            DriverModel driver;

            if (ECUDataModel != null)
            {
                if (ECUDataModel.AllDrivers.TryGetValue(frame.Id, out driver))
                {
                    driver.NonVolatileMemoryDirty = true;
                }
                else
                {
                    Logger.LogInfo("{0}:{1}:Driver not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
                }
            }

            return null;
        }

        /// <summary>
        /// Only logs an unknown driver id. Flags change when the store response arrives.
        /// </summary>
        public override object Visit(StoreDriverRequest frame)
        {
            DriverModel driver;

            if (ECUDataModel != null)
            {
                if (!ECUDataModel.AllDrivers.TryGetValue(frame.Id, out driver))
                {
                    Logger.LogInfo("{0}:{1}:Driver not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
                }
            }

            return null;
        }

        public override object Visit(DisableTableResponse frame)
        {
            return null;
        }

        public override object Visit(EnableTableResponse frame)
        {
            return null;
        }

        /// <summary>
        /// On success, the whole table is rebuilt from its serialized form. A failure leaves it
        /// unchanged.
        /// </summary>
        public override object Visit(GetTableResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    table.Deserialize(frame.SerializedTable);
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        /// <summary>
        /// On success, only the returned elements are written, at their offsets, using the element
        /// type given in the frame.
        /// </summary>
        public override object Visit(SetTableDataResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    table.Deserialize(frame.ElemType, frame.Offsets, frame.Values);
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        public override object Visit(SetTableReportingResponse frame)
        {
            return null;
        }

        /// <summary>
        /// The Dirty flag follows the outcome: cleared on success, set on any other status.
        /// </summary>
        public override object Visit(SetTableResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    table.Dirty = false;
                }
                else
                {
                    table.Dirty = true;
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        /// <summary>
        /// A successful store clears only NonVolatileMemoryDirty.
        /// </summary>
        public override object Visit(StoreTableResponse frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                if (frame.Status == Status.MessageStatus.Success)
                {
                    table.NonVolatileMemoryDirty = false;
                }
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        public override object Visit(DisableTableRequest frame)
        {
            return null;
        }

        public override object Visit(EnableTableRequest frame)
        {
            return null;
        }

        public override object Visit(GetTableRequest frame)
        {
            return null;
        }

        /// <summary>
        /// A partial data write marks the table as differing from non-volatile memory until a store
        /// succeeds.
        /// </summary>
        public override object Visit(SetTableDataRequest frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                table.NonVolatileMemoryDirty = true;
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        public override object Visit(SetTableReportingRequest frame)
        {
            return null;
        }

        /// <summary>
        /// A full table write also marks the table as not stored in non-volatile memory.
        /// </summary>
        public override object Visit(SetTableRequest frame)
        {
            if (ECUDataModel == null)
            {
                return null;
            }

            TableModel table;

            if (ECUDataModel.AllTables.TryGetValue(frame.Id, out table))
            {
                table.NonVolatileMemoryDirty = true;
            }
            else
            {
                Logger.LogInfo("{0}:{1}:Table not found [Id = {2}]", nameof(ProtocolServiceMessageHandler), nameof(Visit), frame.Id);
            }

            return null;
        }

        public override object Visit(StoreTableRequest frame)
        {
            return null;
        }

        /// <summary>
        /// Asks the DEF file manager for a model matching the given version info. A found model
        /// gets that version info applied, and a miss raises DataModelNotFound and returns null.
        /// </summary>
        private DeviceDataModel GetDataModel(DeviceDataInformationModel ecuInfo)
        {
            DeviceDataModel ecuDataModel = DEFFileManager.GetDeviceDataModel(ecuInfo);

            if (ecuDataModel != null)
            {
                ecuDataModel.UpdateVersionInformation(ecuInfo);
            }
            else
            {
                OnDataModelNotFound(ecuInfo);
            }

            return ecuDataModel;
        }

        /// <summary>
        /// Virtual, so a derived handler can change how a missing model is reported.
        /// </summary>
        protected virtual void OnDataModelNotFound(DeviceDataInformationModel model)
        {
            this.InvokeSafe(DataModelNotFound, this, model);
        }
    }
}
