/*
 * Decides whether a received frame answers an earlier request by visiting it and returning true
 * for a fixed set of frame types drawn from the DataLog, DBW, Drivers, Faults, FirmwareUpdate,
 * Reporting, Sys, Tables and TriggerLogger message namespaces. A caller passes a frame to
 * IsMessageResponseToRequest, and the frame's Accept picks the matching Visit overload. The class
 * holds no fields, so for a given frame type the answer is fixed.
 */
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.DBW;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Comms.Messages.TriggerLogger;
using System;

namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// Answers whether a frame is a reply to an earlier request. Every type overridden here answers
    /// true. Any other frame type gets whatever MessageVisitorAdapter returns, so a new reply type
    /// needs its own override here to be matched.
    /// </summary>
    public class MessageResponseToRequest : MessageVisitorAdapter<Boolean>
    {
        /// <summary>
        /// The answer depends only on the frame's runtime type and never on its contents. With no
        /// instance state, one visitor can serve any number of calls.
        /// </summary>
        public bool IsMessageResponseToRequest(MessageFrame frame)
        {
            // Double dispatch: the frame picks the Visit overload for its own runtime type.
            return frame.Accept(this);
        }

        #region MessageVisitor
        /// <summary>
        /// Every override below ignores its argument. To change which frames count as replies, add
        /// or delete the matching override rather than altering shared logic.
        /// </summary>
        public override bool Visit(StartResponse frame)
        {
            return true;
        }

        public override bool Visit(GetLogsSummaryResponse frame)
        {
            return true;
        }

        public override bool Visit(SetTableReportingResponse frame)
        {
            return true;
        }

        public override bool Visit(FormatMemoryResponse frame)
        {
            return true;
        }

        public override bool Visit(SetTableDataResponse frame)
        {
            return true;
        }

        public override bool Visit(GetECUInfoResponse frame)
        {
            return true;
        }

        public override bool Visit(GetTableResponse frame)
        {
            return true;
        }

        public override bool Visit(StartFWUpdateResponse frame)
        {
            return true;
        }

        public override bool Visit(EnterBLModeRequest frame)
        {
            return true;
        }

        public override bool Visit(StoreDriverResponse frame)
        {
            return true;
        }

        public override bool Visit(StopResponse frame)
        {
            return true;
        }

        public override bool Visit(SetConfigResponse frame)
        {
            return true;
        }

        public override bool Visit(GetLogRegionResponse frame)
        {
            return true;
        }

        public override bool Visit(GetLogDetailResponse frame)
        {
            return true;
        }

        /// <summary>
        /// Qualified because Reporting and TriggerLogger both define a SetStateResponse, and both
        /// must be listed.
        /// </summary>
        public override bool Visit(Reporting.SetStateResponse frame)
        {
            return true;
        }

        public override bool Visit(SetSpecialCfgResponse frame)
        {
            return true;
        }

        public override bool Visit(GetConfigResponse frame)
        {
            return true;
        }

        public override bool Visit(SetDriverResponse frame)
        {
            return true;
        }
        public override bool Visit(EraseLogResponse frame)
        {
            return true;
        }

        public override bool Visit(EnableTableResponse frame)
        {
            return true;
        }

        public override bool Visit(GetCanReservedIdsResponse frame)
        {
            return true;
        }

        public override bool Visit(GetDriverResponse frame)
        {
            return true;
        }

        /// <summary>
        /// This is the TriggerLogger counterpart of the Reporting override above. Deleting either
        /// one sends that type back to the adapter's default answer.
        /// </summary>
        public override bool Visit(TriggerLogger.SetStateResponse frame)
        {
            return true;
        }

        public override bool Visit(RegionDataGetResponse frame)
        {
            return true;
        }

        /// <summary>
        /// DataLog and TriggerLogger both define IsSupportedResponse, so each needs its own
        /// qualified override.
        /// </summary>
        public override bool Visit(DataLog.IsSupportedResponse frame)
        {
            return true;
        }

        public override bool Visit(DisableTableResponse frame)
        {
            return true;
        }

        public override bool Visit(TriggerLogger.IsSupportedResponse frame)
        {
            return true;
        }

        public override bool Visit(SetTableResponse frame)
        {
            return true;
        }

        public override bool Visit(GetHashResponse frame)
        {
            return true;
        }

        public override bool Visit(SetRTCResponse frame)
        {
            return true;
        }

        public override bool Visit(FactoryResetResponse frame)
        {
            return true;
        }

        public override bool Visit(RaceUnlockResponse frame)
        {
            return true;
        }

        public override bool Visit(PWLockGetStateResponse frame)
        {
            return true;
        }

        public override bool Visit(PWLockSetStateResponse frame)
        {
            return true;
        }

        public override bool Visit(SetDBWDutyResponse frame)
        {
            return true;
        }

        public override bool Visit(RegionInfoGetResponse frame)
        {
            return true;
        }

        public override bool Visit(StoreTableResponse frame)
        {
            return true;
        }

        /// <summary>
        /// The fault replies come from the imported Faults namespace, so their names need no
        /// qualifier.
        /// </summary>
        public override bool Visit(FaultsGetInfoResponse frame)
        {
            return true;
        }

        public override bool Visit(FaultsGetFrameLayoutResponse frame)
        {
            return true;
        }

        public override bool Visit(FaultsGetSummaryResponse frame)
        {
            return true;
        }

        public override bool Visit(FaultsGetOccurrenceResponse frame)
        {
            return true;
        }

        public override bool Visit(FaultsClearResponse frame)
        {
            return true;
        }
        /// <summary>
        /// FaultsEraseLogResponse has its own overload, separate from the EraseLogResponse overload
        /// earlier, so each type must be listed on its own to be matched.
        /// </summary>
        public override bool Visit(FaultsEraseLogResponse frame)
        {
            return true;
        }
        #endregion
    }
}
