/*
 * Builds a ResponseInfo for a frame, chosen by the frame's runtime type. GetResponseInfo passes
 * this visitor, which has no fields, to the frame's Accept, and the frame calls back its own
 * overload. Most requests get MessageType.RSP paired with their own Class and Command. Table and
 * driver requests also add their Id. Response frames, the DBW duty request and a reporting state
 * request with Enabled false all get a ResponseInfo built with no arguments.
 */
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Enumerations.Commands;
using FENLAVIK.Comms.Messages.Enumerations.Type;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.Comms.Messages.DBW;

namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// Each Visit overload fixes the ResponseInfo rule for one frame type. This class must
    /// implement every interface method, so when the visitor interfaces gain an overload for a new
    /// frame type, a matching method is needed here.
    /// </summary>
    public class MessageResponseInfoVisitor :
        IMessageVisitor<ResponseInfo>,
        IMessageRequestVisitor<ResponseInfo>,
        IMessageResponseVisitor<ResponseInfo>
    {
        /// <summary>
        /// Takes IMessageFrame rather than MessageFrame, so any frame exposing Accept can be
        /// passed; a null frame fails at the Accept call. The result is never null, because every
        /// overload constructs a new ResponseInfo.
        /// </summary>
        public ResponseInfo GetResponseInfo(IMessageFrame frame)
        {
            return frame.Accept<ResponseInfo>(this);
        }

        #region IMessageRequestVisitor<ResponseInfo> Members

        /// <summary>
        /// The type is set to RSP regardless of the request's own type. Only Class and Command are
        /// copied from the request. Requests without an Id all use this three-argument form.
        /// </summary>
        public ResponseInfo Visit(GetLogsSummaryRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(DataLog.IsSupportedRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        /// <summary>
        /// Only an enabling request gets the RSP form. When Enabled is false, a ResponseInfo built
        /// with no arguments is returned, the same form every response frame gets. The
        /// TriggerLogger SetStateRequest below has no such check and always gets RSP.
        /// </summary>
        public ResponseInfo Visit(Reporting.SetStateRequest frame)
        {
            if (frame.Enabled)
            {
                return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
            }
            else
            {
                return new ResponseInfo();
            }
        }

        public ResponseInfo Visit(SetSpecialCfgRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetLogRegionRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);

        }

        /// <summary>
        /// Table and driver requests pass their Id as a fourth argument, so two requests with the
        /// same class and command but different Ids carry different Ids in their ResponseInfo. For
        /// example, a StoreDriverRequest with Id 3 yields RSP, its Class, its Command and 3.
        /// </summary>
        public ResponseInfo Visit(StoreDriverRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(GetConfigRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(EraseLogRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FormatMemoryRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(SetDriverRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(TriggerLogger.SetStateRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(StopRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        /// <summary>
        /// SetTableDataRequest adds its Id too; every table request in this region does.
        /// </summary>
        public ResponseInfo Visit(SetTableDataRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(EnableTableRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(RegionDataGetRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(StartRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetTableRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(DisableTableRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(TriggerLogger.IsSupportedRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(RegionInfoGetRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(SetTableRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(SetTableReportingRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(SetConfigRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetECUInfoRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetHashRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(RaceUnlockRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(SetRTCRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FactoryResetRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        /// <summary>
        /// The PWLock requests use the three-argument form like the other system requests, with no
        /// Id.
        /// </summary>
        public ResponseInfo Visit(PWLockGetStateRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(PWLockSetStateRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        /// <summary>
        /// The DBW duty request gets a ResponseInfo built with no arguments, the form used for
        /// responses. The only other request that can get this form is a reporting state request
        /// with Enabled false.
        /// </summary>
        public ResponseInfo Visit(SetDBWDutyRequest frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetLogDetailRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetCanReservedIdsRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(GetDriverRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        public ResponseInfo Visit(StartFWUpdateRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(EnterBLModeRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(StoreTableRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command, frame.Id);
        }

        #endregion

        #region IMessageResponseVisitor<ResponseInfo> Members

        /// <summary>
        /// Every response overload returns a ResponseInfo built with no arguments. Unlike in the
        /// request overloads above, a response's own class, command and Id are not copied.
        /// </summary>
        public ResponseInfo Visit(StartResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetLogsSummaryResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetTableReportingResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FormatMemoryResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SendReportResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetTableDataResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetECUInfoResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetTableResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(StartFWUpdateResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(StoreDriverResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(StopResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetConfigResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetLogRegionResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetLogDetailResponse frame)
        {
            return new ResponseInfo();
        }
        public ResponseInfo Visit(ReportResponse frame)
        {
            return new ResponseInfo();
        }
        public ResponseInfo Visit(StatusReportResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SendAckResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(Reporting.SetStateResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetSpecialCfgResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetConfigResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetDriverResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(EraseLogResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(EnableTableResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetCanReservedIdsResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetDriverResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FENLAVIK.Comms.Messages.TriggerLogger.SetStateResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(RegionDataGetResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(DataLog.IsSupportedResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(DisableTableResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(TriggerLogger.IsSupportedResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetTableResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(GetHashResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(RaceUnlockResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetRTCResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FactoryResetResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(PWLockGetStateResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(PWLockSetStateResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(SetDBWDutyResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(RegionInfoGetResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(StoreTableResponse frame)
        {
            return new ResponseInfo();
        }

        #endregion

        #region IMessageRequestVisitor<ResponseInfo> Members

        /// <summary>
        /// Fault requests carry no Id and use the three-argument RSP form, the same as the data log
        /// and system requests.
        /// </summary>
        public ResponseInfo Visit(FaultsGetInfoRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FaultsGetFrameLayoutRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FaultsGetSummaryRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FaultsGetOccurrenceRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FaultsClearRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        public ResponseInfo Visit(FaultsEraseLogRequest frame)
        {
            return new ResponseInfo(MessageType.RSP, frame.Class, frame.Command);
        }

        #endregion

        #region IMessageResponseVisitor<ResponseInfo> Members

        /// <summary>
        /// Fault responses, like all other responses, get a ResponseInfo built with no arguments.
        /// </summary>
        public ResponseInfo Visit(FaultsGetInfoResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FaultsGetFrameLayoutResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FaultsGetSummaryResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FaultsGetOccurrenceResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FaultsClearResponse frame)
        {
            return new ResponseInfo();
        }

        public ResponseInfo Visit(FaultsEraseLogResponse frame)
        {
            return new ResponseInfo();
        }

        #endregion
    }
}
