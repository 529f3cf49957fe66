/*
 * Typed visitor over the response frames, with one Visit overload per response type, so a result
 * of type T is produced without casting. The overloads are not ordered by area, so find them by
 * type name. Several responses here, such as SendReportResponse, ReportResponse,
 * StatusReportResponse and SendAckResponse, have no like-named request in IMessageRequestVisitor.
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

namespace FENLAVIK.Comms.Messages
{
	/// <summary>
	/// T is covariant (out), as in the request visitor. Each new response type needs an overload
	/// here, and every implementing visitor must then add it in order to compile.
	/// </summary>
	public interface IMessageResponseVisitor<out T>
	{
		T Visit(StartResponse frame);
		T Visit(GetLogsSummaryResponse frame);
		T Visit(SetTableReportingResponse frame);
		T Visit(FormatMemoryResponse frame);

		T Visit(SendReportResponse frame);

		// Tables messages
		T Visit(SetTableDataResponse frame);

		T Visit(GetECUInfoResponse frame);
		T Visit(GetTableResponse frame);
		T Visit(StartFWUpdateResponse frame);

		// Drivers messages
		T Visit(StoreDriverResponse frame);

		T Visit(StopResponse frame);

		T Visit(SetConfigResponse frame);

		T Visit(GetLogRegionResponse frame);
		T Visit(GetLogDetailResponse frame);

		// TriggerLogger messages
		T Visit(ReportResponse frame);

		// FirmwareUpdate messages
		T Visit(StatusReportResponse frame);

		// Reporting messages
		T Visit(SendAckResponse frame);
		/// <summary>
		/// Qualified because TriggerLogger also declares a SetStateResponse, and both namespaces
		/// are imported; the unqualified name would be ambiguous.
		/// </summary>
		T Visit(Reporting.SetStateResponse frame);
		T Visit(SetSpecialCfgResponse frame);

		// DataLog messages
		T Visit(GetConfigResponse frame);

		T Visit(SetDriverResponse frame);
		T Visit(EraseLogResponse frame);

		// Tables messages
		T Visit(EnableTableResponse frame);

		// Drivers messages
		T Visit(GetDriverResponse frame);
		T Visit(GetCanReservedIdsResponse frame);

		T Visit(TriggerLogger.SetStateResponse frame);

        T Visit(RegionDataGetResponse frame);
        /// <summary>
        /// Qualified because TriggerLogger also declares an IsSupportedResponse, which is visited
        /// separately further down.
        /// </summary>
        T Visit(DataLog.IsSupportedResponse frame);
        T Visit(DisableTableResponse frame);

        T Visit(TriggerLogger.IsSupportedResponse frame);
        T Visit(SetTableResponse frame);

        T Visit(GetHashResponse frame);
        T Visit(RaceUnlockResponse frame);
        T Visit(PWLockGetStateResponse frame);
        T Visit(PWLockSetStateResponse frame);
        T Visit(SetDBWDutyResponse frame);
        T Visit(SetRTCResponse frame);
        T Visit(FactoryResetResponse frame);

		T Visit(RegionInfoGetResponse frame);

		T Visit(StoreTableResponse frame);

		// Faults messages
		T Visit(FaultsGetInfoResponse frame);
		T Visit(FaultsGetFrameLayoutResponse frame);
		T Visit(FaultsGetSummaryResponse frame);
		T Visit(FaultsGetOccurrenceResponse frame);
		T Visit(FaultsClearResponse frame);
		T Visit(FaultsEraseLogResponse frame);
	}
}
