/*
 * Supplies a do-nothing IMessageRequestVisitor<T> in which every Visit overload returns
 * default(T): null for reference types, and zero or false for value types. A subclass overrides
 * only the request types it cares about and inherits the default result for the rest.
 * MessageVisitorAdapter<T> holds an instance of this class as the fallback target for request
 * frames it does not handle itself.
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
    /// Each method is virtual and has no side effects, so overriding one overload cannot change the
    /// result of another.
    /// </summary>
    public class MessageRequestVisitorAdapter<T> : IMessageRequestVisitor<T>
    {
        #region IMessageRequestVisitor<T> Members

        /// <summary>
        /// For T = bool this returns false, for T = int it returns 0, and for T = object it returns
        /// null.
        /// </summary>
        public virtual T Visit(GetLogsSummaryRequest frame)
        {
            return default;

        }

        /// <summary>
        /// Qualified with DataLog because TriggerLogger, which is also imported, defines a type of
        /// the same name; the TriggerLogger overload follows further down.
        /// </summary>
        public virtual T Visit(DataLog.IsSupportedRequest frame)
        {
            return default;
        }

        /// <summary>
        /// Qualified with Reporting to keep it apart from TriggerLogger.SetStateRequest, which has
        /// its own overload.
        /// </summary>
        public virtual T Visit(Reporting.SetStateRequest frame)
        {
            return default;
        }

        public virtual T Visit(SetSpecialCfgRequest frame)
        {
            return default;
        }

        public virtual T Visit(GetLogRegionRequest frame)
        {
            return default;
        }

        public virtual T Visit(StoreDriverRequest frame)
        {
            return default;
        }

        /// <summary>
        /// The frame argument is never read, so passing null returns the default without error.
        /// </summary>
        public virtual T Visit(GetConfigRequest frame)
        {
            return default;

        }

        public virtual T Visit(EraseLogRequest frame)
        {
            return default;

        }

        public virtual T Visit(FormatMemoryRequest frame)
        {
            return default;
        }

        public virtual T Visit(SetDriverRequest frame)
        {
            return default;
        }

        /// <summary>
        /// Counterpart of the Reporting overload above. Overload resolution picks by the frame's
        /// static type, so each namespace's request reaches its own method.
        /// </summary>
        public virtual T Visit(TriggerLogger.SetStateRequest frame)
        {
            return default;

        }

        public virtual T Visit(StopRequest frame)
        {
            return default;
        }

        public virtual T Visit(SetTableDataRequest frame)
        {
            return default;
        }

        public virtual T Visit(EnableTableRequest frame)
        {
            return default;

        }

        public virtual T Visit(RegionDataGetRequest frame)
        {
            return default;

        }

        public virtual T Visit(StartRequest frame)
        {
            return default;

        }

        public virtual T Visit(GetTableRequest frame)
        {
            return default;

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.DisableTableRequest frame)
        {
            return default;

        }

        /// <summary>
        /// TriggerLogger variant of IsSupportedRequest, distinct from the DataLog overload near the
        /// top.
        /// </summary>
        public virtual T Visit(TriggerLogger.IsSupportedRequest frame)
        {
            return default;

        }

        public virtual T Visit(RegionInfoGetRequest frame)
        {
            return default;

        }

        public virtual T Visit(SetTableRequest frame)
        {
            return default;

        }

        public virtual T Visit(SetTableReportingRequest frame)
        {
            return default;

        }

        public virtual T Visit(SetConfigRequest frame)
        {
            return default;

        }

        public virtual T Visit(Sys.GetECUInfoRequest frame)
        {
            return default;

        }

        /// <summary>
        /// default(T) and the bare default literal used elsewhere yield the same value.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.GetHashRequest frame)
        {
            return default(T);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.RaceUnlockRequest frame)
        {
            return default(T);
        }
        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockGetStateRequest frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.PWLockSetStateRequest frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.DBW.SetDBWDutyRequest frame)
        {
            return default;
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Sys.SetRTCRequest frame)
        {
            return default;
        }

        /// <summary>
        /// FactoryResetRequest is named without a namespace, so it must resolve to a single type
        /// through the using directives or the file would not compile.
        /// </summary>
        public virtual T Visit(FactoryResetRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.DataLog.GetLogDetailRequest frame)
        {
            return default(T);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Drivers.GetDriverRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Drivers.GetCanReservedIdsRequest frame)
        {
            return default(T);

        }

        /// <summary>
        /// Like every overload here, this returns the default for the request unless a subclass
        /// overrides it.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.FirmwareUpdate.StartFWUpdateRequest frame)
        {
            return default(T);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.FirmwareUpdate.EnterBLModeRequest frame)
        {
            return default(T);
        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Tables.StoreTableRequest frame)
        {
            return default(T);
        }

        /// <summary>
        /// The six Faults overloads that close the class follow the same pattern;
        /// MessageVisitorAdapter&lt;T&gt; reaches them through its request delegate.
        /// </summary>
        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetInfoRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetFrameLayoutRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetSummaryRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsGetOccurrenceRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsClearRequest frame)
        {
            return default(T);

        }

        public virtual T Visit(FENLAVIK.Comms.Messages.Faults.FaultsEraseLogRequest frame)
        {
            return default(T);

        }
        #endregion
    }
}
