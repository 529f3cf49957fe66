/*
 * Maps a message frame to an IEntity by double dispatch. ToEntity hands this visitor to the
 * frame's Accept, and the frame calls back the Visit overload for its own runtime type. Table and
 * driver frames, requests and responses alike, come back as themselves, so those frame types must
 * implement IEntity for this code to compile. Every other frame yields null, including the data
 * log, reporting, system, firmware, trigger logger, DBW and fault messages. The visitor has no
 * fields, so one instance can serve any number of calls.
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
    /// Implements the generic visitor interfaces with IEntity as the result type, so each request
    /// and response class has its own Visit overload here. If an overload is added to one of those
    /// interfaces, this class no longer compiles until it gets a matching method.
    /// </summary>
    public class MessageFrameAsEntity : 
        IMessageVisitor<IEntity>,
        IMessageRequestVisitor<IEntity>,
        IMessageResponseVisitor<IEntity>
    {
        /// <summary>
        /// The result depends only on the runtime type of frame, chosen through Accept rather than
        /// by a type check here. Callers must be ready for null, which most frame types return. A
        /// null frame fails at the Accept call before any Visit method runs.
        /// </summary>
        public IEntity ToEntity(MessageFrame frame)
        {
            return frame.Accept<IEntity>(this);
        }
        #region IMessageRequestVisitor<IEntity> Members

        /// <summary>
        /// Returning null marks a frame that has no entity form. GetLogsSummaryRequest and the
        /// other data log, reporting, config, memory and trigger logger requests in this region
        /// follow the same rule.
        /// </summary>
        public IEntity Visit(GetLogsSummaryRequest frame)
        {
            return null;
        }

        public IEntity Visit(DataLog.IsSupportedRequest frame)
        {
            return null;
        }

        public IEntity Visit(Reporting.SetStateRequest frame)
        {
            return null;
        }

        public IEntity Visit(SetSpecialCfgRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetLogRegionRequest frame)
        {
            return null;
        }

        /// <summary>
        /// Driver and table frames are the ones that yield an entity. The frame object itself is
        /// returned, unconverted, so whatever the caller does to the entity acts on this same frame
        /// instance.
        /// </summary>
        public IEntity Visit(StoreDriverRequest frame)
        {
            return frame;
        }

        public IEntity Visit(GetConfigRequest frame)
        {
            return null;
        }

        public IEntity Visit(EraseLogRequest frame)
        {
            return null;
        }

        public IEntity Visit(FormatMemoryRequest frame)
        {
            return null;
        }

        public IEntity Visit(SetDriverRequest frame)
        {
            return frame;
        }

        public IEntity Visit(TriggerLogger.SetStateRequest frame)
        {
            return null;
        }

        public IEntity Visit(StopRequest frame)
        {
            return null;
        }

        public IEntity Visit(SetTableDataRequest frame)
        {
            return frame;
        }

        public IEntity Visit(EnableTableRequest frame)
        {
            return frame;
        }

        public IEntity Visit(RegionDataGetRequest frame)
        {
            return null;
        }

        public IEntity Visit(StartRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetTableRequest frame)
        {
            return frame;
        }

        public IEntity Visit(DisableTableRequest frame)
        {
            return frame;
        }

        public IEntity Visit(TriggerLogger.IsSupportedRequest frame)
        {
            return null;
        }

        public IEntity Visit(RegionInfoGetRequest frame)
        {
            return null;
        }

        public IEntity Visit(SetTableRequest frame)
        {
            return frame;

        }

        public IEntity Visit(SetTableReportingRequest frame)
        {
            return frame;
        }

        public IEntity Visit(SetConfigRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetECUInfoRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetHashRequest frame)
        {
            return null;
        }

        public IEntity Visit(RaceUnlockRequest frame)
        {
            return null;
        }

        public IEntity Visit(PWLockGetStateRequest frame)
        {
            return null;
        }

        public IEntity Visit(PWLockSetStateRequest frame)
        {
            return null;
        }

        /// <summary>
        /// The PWLock and DBW duty responses sit among the request overloads but are still response
        /// types. Their place in the region has no effect on dispatch, and they return null like
        /// the requests around them.
        /// </summary>
        public IEntity Visit(PWLockGetStateResponse frame)
        {
            return null;
        }

        public IEntity Visit(PWLockSetStateResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetDBWDutyRequest frame)
        {
            return null;
        }

        public IEntity Visit(SetDBWDutyResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetRTCRequest frame)
        {
            return null;
        }

        public IEntity Visit(FactoryResetRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetLogDetailRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetCanReservedIdsRequest frame)
        {
            return null;
        }

        public IEntity Visit(GetDriverRequest frame)
        {
            return frame;
        }

        public IEntity Visit(StartFWUpdateRequest frame)
        {
            return null;
        }

        public IEntity Visit(EnterBLModeRequest frame)
        {
            return null;
        }

        public IEntity Visit(StoreTableRequest frame)
        {
            return frame;
        }

        #endregion

        #region IMessageResponseVisitor<IEntity> Members

        /// <summary>
        /// Response frames follow the same split as requests: the table and driver responses come
        /// back as themselves and the rest return null. As a result, each request and the response
        /// of the same name are either both entities or both null.
        /// </summary>
        public IEntity Visit(StartResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetLogsSummaryResponse frame)
        {
            return null;
        }

        /// <summary>
        /// Like SetTableReportingRequest, this response is passed back unchanged as the entity.
        /// </summary>
        public IEntity Visit(SetTableReportingResponse frame)
        {
            return frame;
        }

        public IEntity Visit(FormatMemoryResponse frame)
        {
            return null;
        }

        public IEntity Visit(SendReportResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetTableDataResponse frame)
        {
            return frame;
        }

        public IEntity Visit(GetECUInfoResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetTableResponse frame)
        {
            return frame;
        }

        public IEntity Visit(StartFWUpdateResponse frame)
        {
            return null;
        }

        public IEntity Visit(StoreDriverResponse frame)
        {
            return frame;
        }

        public IEntity Visit(StopResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetConfigResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetLogRegionResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetLogDetailResponse frame)
        {
            return null;
        }
        public IEntity Visit(ReportResponse frame)
        {
            return null;
        }
        public IEntity Visit(StatusReportResponse frame)
        {
            return null;
        }

        public IEntity Visit(SendAckResponse frame)
        {
            return null;
        }

        public IEntity Visit(Reporting.SetStateResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetSpecialCfgResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetConfigResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetDriverResponse frame)
        {
            return frame;
        }

        public IEntity Visit(EraseLogResponse frame)
        {
            return null;
        }

        public IEntity Visit(EnableTableResponse frame)
        {
            return frame;
        }

        public IEntity Visit(GetCanReservedIdsResponse frame)
        {
            return null;
        }

        public IEntity Visit(GetDriverResponse frame)
        {
            return frame;
        }

        public IEntity Visit(FENLAVIK.Comms.Messages.TriggerLogger.SetStateResponse frame)
        {
            return null;
        }

        public IEntity Visit(RegionDataGetResponse frame)
        {
            return null;
        }

        public IEntity Visit(DataLog.IsSupportedResponse frame)
        {
            return null;
        }

        public IEntity Visit(DisableTableResponse frame)
        {
            return frame;
        }

        public IEntity Visit(TriggerLogger.IsSupportedResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetTableResponse frame)
        {
            return frame;
        }

        public IEntity Visit(GetHashResponse frame)
        {
            return null;
        }

        public IEntity Visit(RaceUnlockResponse frame)
        {
            return null;
        }

        public IEntity Visit(SetRTCResponse frame)
        {
            return null;
        }

        public IEntity Visit(FactoryResetResponse frame)
        {
            return null;
        }

        public IEntity Visit(RegionInfoGetResponse frame)
        {
            return null;
        }

        public IEntity Visit(StoreTableResponse frame)
        {
            return frame;
        }

        #endregion

        #region IMessageRequestVisitor<IEntity> Members

        /// <summary>
        /// The fault messages get a second pair of regions with the same names as above. Every
        /// fault request here, and every fault response below, has no entity form and returns null.
        /// </summary>
        public IEntity Visit(FaultsGetInfoRequest frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetFrameLayoutRequest frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetSummaryRequest frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetOccurrenceRequest frame)
        {
            return null;
        }

        public IEntity Visit(FaultsClearRequest frame)
        {
            return null;
        }

        public IEntity Visit(FaultsEraseLogRequest frame)
        {
            return null;
        }

        #endregion

        #region IMessageResponseVisitor<IEntity> Members

        /// <summary>
        /// Fault responses return null as well, so no fault frame ever produces an entity through
        /// this visitor.
        /// </summary>
        public IEntity Visit(FaultsGetInfoResponse frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetFrameLayoutResponse frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetSummaryResponse frame)
        {
            return null;
        }

        public IEntity Visit(FaultsGetOccurrenceResponse frame)
        {
            return null;
        }

        public IEntity Visit(FaultsClearResponse frame)
        {
            return null;
        }

        public IEntity Visit(FaultsEraseLogResponse frame)
        {
            return null;
        }
        #endregion

    }
}
