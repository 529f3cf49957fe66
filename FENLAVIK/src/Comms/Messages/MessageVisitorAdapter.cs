/*
 * Combines request and response visiting in one IMessageVisitor<T>. Each Visit overload forwards
 * to one of two private delegate objects: a MessageRequestVisitorAdapter<T> for requests and a
 * MessageResponseVisitorAdapter<T> for responses, both of which return default(T). Subclasses
 * override the overloads they care about and get default(T) for the rest. The two handler methods
 * match the (sender, frame) event-handler shape, so an instance can be attached to frame-received
 * and frame-sent events; each passes itself to the frame's Accept. Those handlers discard the
 * dispatch result, so event-driven use acts only through side effects.
 */
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.DBW;
using FENLAVIK.Comms.Messages.Faults;

namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// All overloads are virtual pass-throughs; none of them reads frame data itself.
    /// </summary>
    public class MessageVisitorAdapter<T> : IMessageVisitor<T>
    {
        /// <summary>
        /// Private and set only at construction, so a subclass cannot swap in another request
        /// visitor and must override the Visit overloads instead. With this adapter in place, each
        /// request overload that is not overridden returns default(T).
        /// </summary>
        private IMessageRequestVisitor<T> messageRequestVisitor = new MessageRequestVisitorAdapter<T>();
        /// <summary>
        /// Response counterpart of the field above, with the same rule: behaviour changes only by
        /// overriding the Visit overloads here.
        /// </summary>
        private IMessageResponseVisitor<T> messageResponseVisitor = new MessageResponseVisitorAdapter<T>();

        #region IMessageVisitors Members
        /// <summary>
        /// Dispatches through the frame's own Accept, ignoring the sender and dropping the T
        /// result. A null frame throws NullReferenceException.
        /// </summary>
        public void MessageFrameReceived(object sender, MessageFrame e)
        {
            e.Accept(this);
        }

        /// <summary>
        /// Handled exactly like a received frame, so the Visit overloads cannot tell from their
        /// arguments whether the frame went in or out.
        /// </summary>
        public void MessageFrameSent(object sender, MessageFrame e)
        {
            e.Accept(this);
        }
        #endregion

        #region IMessageIMessageRequestVisitor<T> Members

        /// <summary>
        /// Forwards to the request delegate, which returns default(T); for T = bool that is false.
        /// </summary>
        public virtual T Visit(GetLogsSummaryRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// DataLog and TriggerLogger both define IsSupportedRequest, so each keeps its namespace
        /// prefix and its own overload.
        /// </summary>
        public virtual T Visit(DataLog.IsSupportedRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Reporting.SetStateRequest and TriggerLogger.SetStateRequest are separate types with
        /// separate overloads; overriding one leaves the other at its default.
        /// </summary>
        public virtual T Visit(Reporting.SetStateRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetSpecialCfgRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);

        }

        public virtual T Visit(GetLogRegionRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(StoreDriverRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Every overload passes the frame on unchanged; no copy or validation happens here.
        /// </summary>
        public virtual T Visit(GetConfigRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(EraseLogRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FormatMemoryRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetDriverRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// TriggerLogger counterpart of the Reporting overload above; both forward to the same
        /// request delegate.
        /// </summary>
        public virtual T Visit(TriggerLogger.SetStateRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(StopRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableDataRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(EnableTableRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(RegionDataGetRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Start and stop requests forward like all others; this class keeps no pairing or state
        /// between them.
        /// </summary>
        public virtual T Visit(StartRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(GetTableRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.DisableTableRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(TriggerLogger.IsSupportedRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(RegionInfoGetRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableReportingRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(SetConfigRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Sys is a partial namespace that resolves relative to FENLAVIK.Comms.Messages.
        /// </summary>
        public virtual T Visit(Sys.GetECUInfoRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.GetHashRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.RaceUnlockRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.SetRTCRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// FactoryResetRequest is unqualified and must resolve to a single imported type for the
        /// file to compile.
        /// </summary>
        public virtual T Visit(FactoryResetRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// PWLockGetStateRequest and PWLockSetStateRequest have separate overloads, so handling
        /// both takes two overrides.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockGetStateRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockSetStateRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }
        /// <summary>
        /// SetDBWDutyRequest comes from the DBW namespace and forwards like every other request.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.DBW.SetDBWDutyRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Some overloads leave out this. before the field; the call is the same.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.DataLog.GetLogDetailRequest frame)
        {
            return messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Drivers.GetDriverRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Drivers.GetCanReservedIdsRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);

        }

        /// <summary>
        /// Firmware-update requests go through the same request delegate, so they also return
        /// default(T) unless overridden.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.FirmwareUpdate.StartFWUpdateRequest frame)
        {
            return messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.FirmwareUpdate.EnterBLModeRequest frame)
        {
            return messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.StoreTableRequest frame)
        {
            return messageRequestVisitor.Visit(frame);
        }

        #endregion

        #region IMessageIMessageResponseVisitor<T> Members

        /// <summary>
        /// Response overloads start here and forward to the response delegate instead.
        /// </summary>
        public virtual T Visit(StartResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetLogsSummaryResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableReportingResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FormatMemoryResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// SendReportResponse, ReportResponse and StatusReportResponse are three distinct types;
        /// overriding one does not cover the others.
        /// </summary>
        public virtual T Visit(SendReportResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableDataResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetECUInfoResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);

        }

        public virtual T Visit(GetTableResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);

        }

        public virtual T Visit(StartFWUpdateResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(StoreDriverResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// Stop and start responses are independent overloads, as with the requests.
        /// </summary>
        public virtual T Visit(StopResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(SetConfigResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetLogRegionResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetLogDetailResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(ReportResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(StatusReportResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(SendAckResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// Qualified with Reporting to separate it from TriggerLogger.SetStateResponse, which has
        /// its own overload further down.
        /// </summary>
        public virtual T Visit(Reporting.SetStateResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Reporting.SetSpecialCfgResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetConfigResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// A subclass that overrides a response overload but not the matching request overload
        /// still gets default(T) for the request.
        /// </summary>
        public virtual T Visit(SetDriverResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(EraseLogResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(EnableTableResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetDriverResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(GetCanReservedIdsResponse frame)
        {
            return messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(TriggerLogger.SetStateResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(RegionDataGetResponse frame)
        {
            return messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// DataLog variant; TriggerLogger.IsSupportedResponse is the overload after next.
        /// </summary>
        public virtual T Visit(DataLog.IsSupportedResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.DisableTableResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.TriggerLogger.IsSupportedResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(SetTableResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// Forwards like the others; a null frame reaches the delegate, which returns the default
        /// without reading it.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.GetHashResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.RaceUnlockResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockGetStateResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockSetStateResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.DBW.SetDBWDutyResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// SetRTCResponse is qualified with Sys, matching the overload for SetRTCRequest.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.SetRTCResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// Named here as Sys.FactoryResetResponse. The response adapter's FactoryResetResponse
        /// overload must accept this type for the call to compile.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.FactoryResetResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(RegionInfoGetResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.StoreTableResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        /// <summary>
        /// The Faults requests sit among the responses but still forward to the request delegate,
        /// matching where MessageRequestVisitorAdapter&lt;T&gt; declares them.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetInfoRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetFrameLayoutRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// Overriding this alone changes nothing for FaultsGetSummaryResponse, which has its own
        /// overload below.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetSummaryRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetOccurrenceRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsClearRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsEraseLogRequest frame)
        {
            return this.messageRequestVisitor.Visit(frame);
        }

        /// <summary>
        /// The Faults responses forward to the response delegate like the other responses.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetInfoResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetFrameLayoutResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetSummaryResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetOccurrenceResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsClearResponse frame)
        {
            return this.messageResponseVisitor.Visit(frame);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsEraseLogResponse frame)
        {
            // Last overload; any overload that is not overridden returns default(T).
            return this.messageResponseVisitor.Visit(frame);
        }

        #endregion
    }

    /// <summary>
    /// Closes T to object, so every overload returns null unless overridden, and the inherited
    /// members meet the non-generic IMessageVisitor.
    /// </summary>
    public class MessageVisitorAdapter : MessageVisitorAdapter<object>, IMessageVisitor
    {
    }
}
