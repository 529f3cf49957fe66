/*
 * Runs a firmware update from the UI. LoadFirmwareFile parses the image and sets the model's
 * version information, and model changes are copied to the view. StartFirmwareUpdate checks the
 * file, the connection and the model's compatibility report before handing the image to the
 * protocol service. From then on a frame handler on the protocol thread answers the ECU's region
 * requests from the image and reports progress, until a refused start, a bad request or a status
 * report calls Finish. InProgress and the byte count are shared across threads under syncRoot, and
 * Finish and View_Disposed each check and clear InProgress under it, so only one of them tears the
 * update down.
 */
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Models.Firmware;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Tools;
using FENLAVIK.UI.Views.Tools;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Tools
{
    /// <summary>
    /// Loads a .mefw file, checks it against the connected ECU and sends it. Once started, the ECU
    /// drives the transfer: it asks for region information and region data, and ends with a status
    /// report. Those frames arrive on the protocol thread.
    /// </summary>
    public class FirmwareUpdateController : IFirmwareUpdateController
    {
        /// <summary>
        /// Caption of every dialog shown here.
        /// </summary>
        private const string TITLE = "Firmware update";

        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Guards InProgress and totalBytesSent, which the UI and protocol threads both use.
        /// </summary>
        private readonly object syncRoot = new object();

        private IFirmwareUpdateView View { get; }
        private IFirmwareUpdateModel Model { get; }
        private IApplicationModel ApplicationModel { get; }

        /// <summary>
        /// Null until a file loads and after a failed load; the frame handler reads it throughout a
        /// transfer.
        /// </summary>
        private FWImageFile FWImageFile { get; set; }

        public bool InProgress { get; private set; }

        /// <summary>
        /// Counts the requested lengths, so repeated requests can take it past the image size.
        /// </summary>
        private int totalBytesSent;

        public FirmwareUpdateController(IFirmwareUpdateView view, IApplicationModel applicationModel)
        {
            View = view;
            ApplicationModel = applicationModel;
            // Version information of the device at construction, which may be null when there is
            // no device data.
            Model = new FirmwareUpdateModel(applicationModel.DeviceDataModel?.VersionInformation);

            Model.PropertyChanged += Model_PropertyChanged;
            View.LoadFile += View_LoadFile;
            View.Start += View_Start;
            View.Disposed += View_Disposed;

            // Fills the view once with the model's starting state.
            UpdateView();
        }

        public void LoadFirmwareFile(string file)
        {
            try
            {
                // Any exception while parsing counts as an invalid file.
                FWImageFile = new FWImageFile(file);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error reading firmware file [{2}]. {3}", nameof(FirmwareUpdateController), nameof(LoadFirmwareFile), file, e.ToString());
                // File, path and target are all cleared, so an image loaded earlier cannot be
                // started after a failed load.
                FWImageFile = null;
                View.FilePath = null;
                Model.TargetModelInformation = null;
                View.MessageBoxDialog.ShowError("The file is not a valid firmware file.", TITLE);
                return;
            }

            View.FilePath = file;
            // Device information is read again on every load, so it matches the device connected
            // at that moment.
            Model.CurrentModelInformation = ApplicationModel.DeviceDataModel?.VersionInformation;
            Model.TargetModelInformation = FWImageFile.FWInformation;
        }

        /// <summary>
        /// A failing check stops here; a warning goes on only when the view confirms it.
        /// </summary>
        public void StartFirmwareUpdate()
        {
            // A second start while a transfer runs is ignored.
            if (InProgress)
            {
                return;
            }

            if (FWImageFile == null)
            {
                View.MessageBoxDialog.ShowError("No firmware update file selected", TITLE);
                return;
            }

            if (!ApplicationModel.ProtocolService.IsConnected())
            {
                View.MessageBoxDialog.ShowError(Strings.OperationRequiresEcuOnline, TITLE);
                return;
            }

            FirmwareUpdateCompatibilityReport report = Model.CompatibilityReport;
            // A missing report is handled as a failure.
            if (report == null || report.Status == FirmwareUpdateCompatibilityReport.CompatibilityStatus.FAIL
                || report.Status == FirmwareUpdateCompatibilityReport.CompatibilityStatus.FAIL_NO_ECU)
            {
                View.MessageBoxDialog.ShowError(report?.Report ?? "No device information available", TITLE);
                return;
            }
            // A report that is neither failing nor successful is a warning, which needs the user's
            // consent.
            if (!report.isSuccessful() && !View.ContinueOnWarning())
            {
                return;
            }

            // Reset under the lock because the frame handler reads both values.
            lock (syncRoot)
            {
                InProgress = true;
                totalBytesSent = 0;
            }

            // Subscribing before the start request means the ECU's first reply cannot be missed.
            ApplicationModel.ProtocolService.MessageFrameReceived += ProtocolService_MessageFrameReceived;
            // Reporting stops first and the channel timeout goes off, because the ECU pauses while
            // it writes flash.
            ApplicationModel.ProtocolService.SetReportingState(false);
            ApplicationModel.ProtocolService.DisableDeviceChannelTimeout();
            ApplicationModel.ProtocolService.StartFirmwareUpdate(FWImageFile);
            View.UpdateProgress("Waiting for the ECU to start the update...", 0, FWImageFile.FirmwareData.Size);
        }

        private void ProtocolService_MessageFrameReceived(object sender, MessageFrame frame)
        {
            switch (frame)
            {
                case StartFWUpdateResponse start:
                    if (start.Status.IsSuccessful())
                    {
                        View.UpdateProgress("Starting firmware update...", 0, FWImageFile.FirmwareData.Size);
                    }
                    else
                    {
                        Finish(false, "The ECU refused the update: " + start.Status.Name);
                    }
                    break;

                // The index is checked before Regions is indexed, and a bad one aborts the update.
                case RegionInfoGetRequest regionInfo:
                    if (!IsValidRegionIndex(regionInfo.RegionIdx))
                    {
                        RejectRegionRequest();
                        return;
                    }
                    ApplicationModel.ProtocolService.SendMessageFrame(
                        new RegionInfoGetResponse((byte)regionInfo.RegionIdx, FWImageFile.FirmwareData.Regions[regionInfo.RegionIdx]));
                    break;

                case RegionDataGetRequest regionData:
                    if (!IsValidRegionIndex(regionData.RegionIdx))
                    {
                        RejectRegionRequest();
                        return;
                    }
                    FWImageRegion region = FWImageFile.FirmwareData.Regions[regionData.RegionIdx];
                    // The subtraction avoids overflowing offset plus length: a 1000-byte region
                    // with offset 900 and length 200 fails, since 200 exceeds the 100 bytes left.
                    if ((long)regionData.Offset > region.data.Length || (long)regionData.Length > region.data.Length - (long)regionData.Offset)
                    {
                        RejectRegionRequest();
                        return;
                    }
                    var response = new RegionDataGetResponse((byte)regionData.RegionIdx, regionData.Offset, regionData.Length, region);
                    int sent;
                    lock (syncRoot)
                    {
                        totalBytesSent += (int)response.Length;
                        // The total is read inside the lock so the progress matches this
                        // increment.
                        sent = totalBytesSent;
                    }
                    ApplicationModel.ProtocolService.SendMessageFrame(response);
                    // The text shows where this chunk starts, and the bar is capped at the image
                    // size.
                    View.UpdateProgress("Region " + response.RegionIndex + ". Sent " + response.Offset + "/" + region.data.Length + " bytes",
                        Math.Min(sent, FWImageFile.FirmwareData.Size), FWImageFile.FirmwareData.Size);
                    break;

                case StatusReportResponse status:
                    // On success the status text passed on is empty.
                    Finish(status.Status.IsSuccessful(), status.Status.IsSuccessful() ? "" : status.Status.Name);
                    break;
            }
        }

        private bool IsValidRegionIndex(int regionIdx)
        {
            return regionIdx >= 0 && regionIdx < FWImageFile.FirmwareData.Regions.Count();
        }

        /// <summary>
        /// A request for a region or range the image does not have aborts the update.
        /// </summary>
        private void RejectRegionRequest()
        {
            // The ECU is told about the invalid parameter before the local teardown.
            ApplicationModel.ProtocolService.SendMessageFrame(new StatusReportResponse(MessageStatus.InvalidParam));
            Finish(false, "The device requested an invalid firmware region.");
        }

        /// <summary>
        /// On success the connection is closed, since the ECU then needs a power cycle.
        /// </summary>
        private void Finish(bool success, string status)
        {
            // Check and clear happen under one lock, so a repeated Finish, or one racing
            // View_Disposed, tears down only once.
            lock (syncRoot)
            {
                if (!InProgress)
                {
                    return;
                }
                InProgress = false;
            }
            // Frames arriving later are no longer handled.
            ApplicationModel.ProtocolService.MessageFrameReceived -= ProtocolService_MessageFrameReceived;

            string message;
            if (success)
            {
                ApplicationModel.ProtocolService.Disconnect();
                message = "Update completed successfully. Next steps:\n1. Cycle the power to the ECU\n2. Wait 5 s\n3. Press OK and restart FENLAVIK\n4. Re-upload your calibration file.\n" + status;
                // The bar is set full before the final message.
                View.UpdateProgress("Update completed.", FWImageFile.FirmwareData.Size, FWImageFile.FirmwareData.Size);
                View.MessageBoxDialog.DisplayInformation(message, TITLE);
            }
            else
            {
                message = "Update failed.\n" + status;
                Logger.LogError("{0}:{1}:{2}", nameof(FirmwareUpdateController), nameof(Finish), message);
                View.UpdateProgress("Update failed.", 0, FWImageFile.FirmwareData.Size);
                // Undoes the reporting and timeout changes made when the update started.
                ApplicationModel.ProtocolService.SetReportingState(true);
                ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
                // The box waits for the user, and this thread delivers the unit's frames, so the
                // live values go on while it is open.
                System.Threading.Tasks.Task.Run(() => View.MessageBoxDialog.DisplayError(message, TITLE));
            }
        }

        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            View.CurrentModelInformation = Model.CurrentModelInformation;
            View.TargetModelInformation = Model.TargetModelInformation;
            View.CompatibilityReport = Model.CompatibilityReport;
        }

        private void View_LoadFile(object sender, string file)
        {
            LoadFirmwareFile(file);
        }

        private void View_Start(object sender, EventArgs e)
        {
            StartFirmwareUpdate();
        }

        /// <summary>
        /// Closing the view during a transfer tells the ECU to stop.
        /// </summary>
        private void View_Disposed(object sender, EventArgs e)
        {
            bool stop;
            // Same check and clear as in Finish, so this tears down only a transfer Finish has not
            // already ended.
            lock (syncRoot)
            {
                stop = InProgress;
                InProgress = false;
            }
            if (stop)
            {
                ApplicationModel.ProtocolService.MessageFrameReceived -= ProtocolService_MessageFrameReceived;
                // The ECU is told to stop before reporting and the channel timeout are restored.
                ApplicationModel.ProtocolService.StopFirmwareUpdate();
                ApplicationModel.ProtocolService.SetReportingState(true);
                ApplicationModel.ProtocolService.EnableDeviceChannelTimeout();
            }

            Model.PropertyChanged -= Model_PropertyChanged;
            View.LoadFile -= View_LoadFile;
            View.Start -= View_Start;
            View.Disposed -= View_Disposed;
            // The model is disposed after every handler has been removed.
            Model.Dispose();
        }
    }
}
