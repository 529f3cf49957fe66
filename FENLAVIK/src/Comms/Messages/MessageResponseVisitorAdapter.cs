/*
 * Provides a do-nothing IMessageResponseVisitor<T> whose every Visit overload returns default(T),
 * so subclasses override only the responses they need. MessageVisitorAdapter<T> uses an instance
 * as the fallback for response frames. A non-generic variant fixes T to object for visitors that
 * produce no useful result.
 */
using FENLAVIK.Comms.Messages.Faults;
using FENLAVIK.Comms.Messages.DataLog;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Sys;
using FENLAVIK.Comms.Messages.DBW;
using FENLAVIK.Comms.Messages.Drivers;

namespace FENLAVIK.Comms.Messages
{
    /// <summary>
    /// The overloads hold no state and never read the frame, so one instance can serve any number
    /// of callers and a null frame simply yields the default.
    /// </summary>
    public class MessageResponseVisitorAdapter<T> : IMessageResponseVisitor<T>
    {
        #region IMessageResponseVisitor<T> Members

        /// <summary>
        /// A subclass that overrides only this still gets default(T) from every other response
        /// overload.
        /// </summary>
        public virtual T Visit(StartResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetLogsSummaryResponse frame)
        {
            return default;
        }

        public virtual T Visit(SetTableReportingResponse frame)
        {
            return default;
        }

        public virtual T Visit(FormatMemoryResponse frame)
        {
            return default;
        }

        /// <summary>
        /// The overload that runs is chosen from the argument's static type. A caller holding only
        /// a MessageFrame reference therefore reaches these through the frame's Accept.
        /// </summary>
        public virtual T Visit(SendReportResponse frame)
        {
            return default;
        }

        public virtual T Visit(SetTableDataResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetECUInfoResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetTableResponse frame)
        {
            return default;
        }

        public virtual T Visit(StartFWUpdateResponse frame)
        {
            return default;
        }

        public virtual T Visit(StoreDriverResponse frame)
        {
            // default(T) here and the bare default literal elsewhere give the same result.
            return default(T);
        }

        public virtual T Visit(StopResponse frame)
        {
            return default;
        }

        public virtual T Visit(SetConfigResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetLogRegionResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetLogDetailResponse frame)
        {
            return default;
        }

        public virtual T Visit(ReportResponse frame)
        {
            return default;
        }

        public virtual T Visit(StatusReportResponse frame)
        {
            return default;
        }

        public virtual T Visit(SendAckResponse frame)
        {
            return default;
        }

        /// <summary>
        /// Qualified with Reporting because TriggerLogger, which is also imported, defines a
        /// SetStateResponse that has its own overload below.
        /// </summary>
        public virtual T Visit(Reporting.SetStateResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Reporting.SetSpecialCfgResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetConfigResponse frame)
        {
            return default;
        }

        public virtual T Visit(SetDriverResponse frame)
        {
            return default(T);
        }

        public virtual T Visit(EraseLogResponse frame)
        {
            return default;
        }

        public virtual T Visit(EnableTableResponse frame)
        {
            return default;
        }

        public virtual T Visit(GetDriverResponse frame)
        {
            return default(T);
        }

        public virtual T Visit(GetCanReservedIdsResponse frame)
        {
            return default(T);
        }

        /// <summary>
        /// TriggerLogger counterpart of the Reporting.SetStateResponse overload.
        /// </summary>
        public virtual T Visit(TriggerLogger.SetStateResponse frame)
        {
            return default;
        }

        public virtual T Visit(RegionDataGetResponse frame)
        {
            return default;
        }

        /// <summary>
        /// Qualified with DataLog to keep it apart from TriggerLogger.IsSupportedResponse, which is
        /// handled separately below.
        /// </summary>
        public virtual T Visit(DataLog.IsSupportedResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.DisableTableResponse frame)
        {
            return default;
        }

        /// <summary>
        /// TriggerLogger variant of IsSupportedResponse; the DataLog one is the overload above.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.TriggerLogger.IsSupportedResponse frame)
        {
            return default;
        }

        public virtual T Visit(SetTableResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.GetHashResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.RaceUnlockResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockGetStateResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockSetStateResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.DBW.SetDBWDutyResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.SetRTCResponse frame)
        {
            return default;
        }

        /// <summary>
        /// FactoryResetResponse is named without a namespace and must resolve to a single imported
        /// type for the file to compile. MessageVisitorAdapter&lt;T&gt; passes it here as
        /// Sys.FactoryResetResponse.
        /// </summary>
        public virtual T Visit(FactoryResetResponse frame)
        {
            return default(T);
        }

        public virtual T Visit(RegionInfoGetResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.StoreTableResponse frame)
        {
            return default(T);
        }

        /// <summary>
        /// MessageVisitorAdapter&lt;T&gt; reaches the six Faults overloads at the end through its
        /// response delegate.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetInfoResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetFrameLayoutResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetSummaryResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetOccurrenceResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsClearResponse frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsEraseLogResponse frame)
        {
            // For T = object, as in the non-generic adapter below, this and every other overload
            // return null.
            return default;
        }

        #endregion


    }
    
    /// <summary>
    /// Closes T to object, so each inherited Visit returns null unless overridden. It adds no
    /// members, so the non-generic IMessageResponseVisitor is met by what it inherits.
    /// </summary>
    public class MessageResponseVisitorAdapter : MessageResponseVisitorAdapter<object>, IMessageResponseVisitor
    {
    }
}
