/*
 * Runs a device-driven firmware update: Start stores the image and form, sends a state request and
 * a start request, and the device then pulls the image by asking for region info and region data.
 * FWUpdateCommandsHandler answers those requests from the loaded image and posts progress to the
 * form. A StatusReport response from the device ends the session through ProtocolStop, which also
 * runs when the user stops or the device asks for a bad region. The handler reads FWImageFile and
 * View, so Start must run before the device sends update traffic; InProgress and TotalBytesSent
 * describe the current session.
 */
using AdvancedWizard;
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Memory;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Models;
using FENLAVIK.Models.App;
using FENLAVIK.Models.Firmware;
using FENLAVIK.UI.Forms;
using FENLAVIK.UI.Forms.Tools;
using System;
using System.Linq;

namespace FENLAVIK.Controllers
{
    public class FWUpdateModel
    {
        /// <summary>
        /// Result of comparing an image with the running device; WARNING_EXPERT_MODE is only
        /// returned for a product or model mismatch while the expert-mode ignore flag is set.
        /// </summary>
        public enum CompatibilityReport
        {
            FAIL,
            WARNING,
            WARNING_EXPERT_MODE,
            SUCCESS
        }

        /// <summary>
        /// Created once when the class is first used, and its constructor registers the
        /// FirmwareUpdate message handler at that point.
        /// </summary>
        private static readonly FWUpdateModel instance = new FWUpdateModel();

        public  FWImageFile FWImageFile { get; private set; }
        public  FirmwareUpdateForm View { get; private set; }

        public  bool InProgress { get; private set; } = false;
        /// <summary>
        /// Running total of bytes handed out in region data responses; Start resets it, and it is
        /// the numerator of the progress bar.
        /// </summary>
        private static int TotalBytesSent;

        public FWUpdateModel()
        {
            ApplicationModel.GetInst().ProtocolService.RegisterClassMessageHandler(MessageClass.FirmwareUpdate, FWUpdateCommandsHandler);
        }

        public static FWUpdateModel GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Checks product name, then model name, then DEF version, then firmware version, and the
        /// first mismatch decides. Example: same product and model but a different Version gives
        /// WARNING whatever the expert-mode setting; a product mismatch gives FAIL unless
        /// FWUpdateIgnoreCheck is set. An equal FWVersion still gives SUCCESS but with an
        /// explanatory Report, so Report is empty only when the firmware versions differ and
        /// everything else matches. Equals is called on the image's fields, so they must be
        /// non-null.
        /// </summary>
        public CompatibilityReport GetFWCompatibilityReport(DeviceDataInformationModel fwImage, DeviceDataInformationModel current, out string Report)
        {
            ExpertModeModel Exp = ApplicationModel.GetInst().ExpMode;

            if (!fwImage.ProductName.Equals(current.ProductName))
            {
                Report = "Product name " + fwImage.ProductName + " is different than " + current.ProductName;
                if (Exp.FWUpdateIgnoreCheck)
                {
                    return CompatibilityReport.WARNING_EXPERT_MODE;
                }
                else
                {
                    return CompatibilityReport.FAIL;
                }
                
            }

            if (!fwImage.ModelName.Equals(current.ModelName))
            {
                Report = "Model name " + fwImage.ModelName + " is different than " + current.ModelName;
                if (Exp.FWUpdateIgnoreCheck)
                {
                    return CompatibilityReport.WARNING_EXPERT_MODE;
                }
                else
                {
                    return CompatibilityReport.FAIL;
                }
            }

            if (!fwImage.Version.Equals(current.Version))
            {
                Report = "DEF version " + fwImage.Version + " is different than " + current.Version;
                return CompatibilityReport.WARNING;
            }

            if (fwImage.FWVersion.Equals(current.FWVersion))
            {
                Report = "The firmware version you're running is the same as the one in the update file.";
                return CompatibilityReport.SUCCESS;
            }

            Report = "";
            return CompatibilityReport.SUCCESS;
        }

        /// <summary>
        /// Sends SetStateRequest(false) and disables the device channel timeout before the start
        /// request, then marks the session in progress and zeroes the byte counter.
        /// </summary>
        public void Start(FWImageFile fwImageFile, FirmwareUpdateForm View)
        {
            this.FWImageFile = fwImageFile;
            this.View = View;

            SetStateRequest req = new SetStateRequest(false);
            ApplicationModel.GetInst().ProtocolService.SendMessage(req);
            ApplicationModel.GetInst().ProtocolService.DisableDeviceChannelTimeout();

            StartFWUpdateRequest req2 = new StartFWUpdateRequest(FWImageFile);
            ApplicationModel.GetInst().ProtocolService.SendMessage(req2);

            InProgress = true;
            TotalBytesSent = 0;
        }

        /// <summary>
        /// Clears InProgress, closes the protocol service only on success, and hands the message to
        /// the form; status is appended to the fixed text.
        /// </summary>
        private void ProtocolStop(bool success, string status)
        {
            InProgress = false;
            string Msg;

            if (success)
            {
                ApplicationModel.GetInst().ProtocolService.Close();
                Msg = "Update completed succcessfully. Next steps: \n1. Cycle the power to the ECU\n2. Wait 5s\n3. Press OK and restart FENLAVIK\n4. Re-upload your calibration file.\n" + status;
            }
            else
            {
                Msg = "Update failed.\n" + status;
            }


            // BeginInvoke queues FWUpdateCompleted on the form's UI thread without waiting for it
            // to run.
            View.BeginInvoke(new FirmwareUpdateForm.FWUpdateCompletedDelegate(View.FWUpdateCompleted), Msg, success);
        }

        /// <summary>
        /// Tells the device to stop with a BAD_PARAM status report, then ends the session locally
        /// as a failure.
        /// </summary>
        public void SendStopRequest()
        {
            StatusReportResponse Resp = new StatusReportResponse(RspStatus.BAD_PARAM);
            ApplicationModel.GetInst().ProtocolService.SendMessage(Resp);
            ProtocolStop(false, "Firmware Update stop requested by the user.");
        }

        /// <summary>
        /// Accepts 0 to Count-1; taking a long lets negative parsed indexes be rejected here
        /// instead of failing in the indexer.
        /// </summary>
        private bool IsValidRegionIndex(long regionIdx)
        {
            return regionIdx >= 0 && regionIdx < FWImageFile.FirmwareData.Regions.Count();
        }

        /// <summary>
        /// Sends the same BAD_PARAM status as a user stop, then ends the session with a failure
        /// message.
        /// </summary>
        private void RejectRegionRequest()
        {
            StatusReportResponse Resp = new StatusReportResponse(RspStatus.BAD_PARAM);
            ApplicationModel.GetInst().ProtocolService.SendMessage(Resp);
            ProtocolStop(false, "The device requested an invalid firmware region.");
        }

        /// <summary>
        /// Requests from the device (non-RSP frames) for region info and region data are answered;
        /// RSP frames for those commands are ignored. An RSP to StartFirmwareUpdate only updates
        /// the progress text, and an RSP StatusReport ends the session.
        /// </summary>
        private void FWUpdateCommandsHandler(object sender, MessageEventArgs args)
        {
            MessageFrame frame = args.MessageFrame;

            if (frame.MessageClass != MessageClass.FirmwareUpdate)
            {
                return;
            }

            switch ((CommandIds)frame.CommandId)
            {
                case CommandIds.StartFirmwareUpdate:

                    // The device acknowledged the start request, so the bar starts at 0 of the
                    // whole image size.
                    if(frame.MessageType == MessageType.RSP)
                    {
                        View.BeginInvoke(new FirmwareUpdateForm.FWUpdateProgressDelegate(View.FWUpdateProgress),
                            "Starting firmware Update...", true, 0, FWImageFile.FirmwareData.Size);
                    }
                    break;

                case CommandIds.RegionInfoGet:

                    if(frame.MessageType==MessageType.RSP)
                    {
                        return;
                    }

                    // The index is checked before it is used to pick a region, so a bad request
                    // ends the update instead of throwing.
                    RegionInfoGetRequest RI_Req = new RegionInfoGetRequest(frame.Payload.ToArray());
                    if (!IsValidRegionIndex(RI_Req.regionIdx))
                    {
                        RejectRegionRequest();
                        return;
                    }
                    RegionInfoGetResponse RI_Resp = new RegionInfoGetResponse((byte)RI_Req.regionIdx, FWImageFile.FirmwareData.Regions[RI_Req.regionIdx]);
                    ApplicationModel.GetInst().ProtocolService.SendMessage(RI_Resp);
                    
                    break;
                    
                case CommandIds.RegionDataGet:
                    if (frame.MessageType == MessageType.RSP)
                    {
                        return;
                    }
                    RegionDataGetRequest RD_Req = new RegionDataGetRequest(frame.Payload.ToArray());
                    if (!IsValidRegionIndex(RD_Req.RegionIdx))
                    {
                        RejectRegionRequest();
                        return;
                    }
                    FWImageRegion FWRegion = FWImageFile.FirmwareData.Regions[RD_Req.RegionIdx];
                    // The offset may equal the region length but not exceed it; for a 1024-byte
                    // region, 1024 passes and 1025 is rejected.
                    if ((long)RD_Req.Offset < 0 || (long)RD_Req.Offset > FWRegion.data.Length)
                    {
                        RejectRegionRequest();
                        return;
                    }
                    RegionDataGetResponse RD_Resp = new RegionDataGetResponse((byte)RD_Req.RegionIdx, RD_Req.Offset, RD_Req.Length, FWRegion);
                    // The total grows by the response length, while the text shows the request
                    // offset: offset 512, length 256 in a 1024-byte region shows "Sent 512//1024
                    // bytes" and adds 256 to the total.
                    TotalBytesSent += (int)RD_Resp.Length;
                    ApplicationModel.GetInst().ProtocolService.SendMessage(RD_Resp);
                    View.BeginInvoke(new FirmwareUpdateForm.FWUpdateProgressDelegate(View.FWUpdateProgress),
                        "Region " + RD_Resp.RegionIndex + ". Sent " + RD_Resp.Offset + "//" + RD_Resp.Region.data.Length + " bytes", true, TotalBytesSent, FWImageFile.FirmwareData.Size);

                    break;

                case CommandIds.StatusReport:
                    // Only the device's response counts; any status other than OK ends the session
                    // as a failure with empty status text.
                    if (frame.MessageType != MessageType.RSP)
                    {
                        return;
                    }
                    StatusReportResponse status = new StatusReportResponse(frame.Payload.ToArray());
                    if(status.status == RspStatus.OK)
                    {
                        ProtocolStop(true, "");
                    }
                    else
                    {
                        ProtocolStop(false, "");
                    }
                    break;

                default:
                    break;
            }
        }
    }
}
