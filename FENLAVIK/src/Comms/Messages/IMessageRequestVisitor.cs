/*
 * Typed visitor over the request frames, with one Visit overload per request type, grouped by the
 * feature areas of the imported namespaces. A caller gets a result of type T for each request
 * without casting, and the compiler picks the overload from the argument's static type.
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
	/// T is covariant (out), so a visitor returning string can stand in where one returning object
	/// is expected. Adding a request type means adding an overload here, and every implementing
	/// visitor then has to supply it or the code stops compiling.
	/// </summary>
	public interface IMessageRequestVisitor<out T>
	{
		// DataLog messages
		T Visit(GetLogsSummaryRequest frame);
		/// <summary>
		/// The DataLog and TriggerLogger namespaces both declare IsSupportedRequest, and the
		/// Reporting and TriggerLogger namespaces both declare SetStateRequest. All of them are
		/// imported, so these names are prefixed with their namespace; a bare name would be
		/// ambiguous and would not compile.
		/// </summary>
		T Visit(DataLog.IsSupportedRequest frame);
		T Visit(GetLogRegionRequest frame);
		T Visit(GetConfigRequest frame);
		T Visit(EraseLogRequest frame);
		T Visit(FormatMemoryRequest frame);
		T Visit(StopRequest frame);
		T Visit(StartRequest frame);
		T Visit(SetConfigRequest frame);
		T Visit(GetLogDetailRequest frame);

		// Drivers messages
		T Visit(StoreDriverRequest frame);
		T Visit(SetDriverRequest frame);
		T Visit(GetDriverRequest frame);
		T Visit(GetCanReservedIdsRequest frame);

		// Tables messages
		T Visit(SetTableDataRequest frame);
		T Visit(EnableTableRequest frame);
		T Visit(GetTableRequest frame);
		T Visit(DisableTableRequest frame);
		T Visit(SetTableRequest frame);
		T Visit(SetTableReportingRequest frame);
		T Visit(StoreTableRequest frame);

		// FirmwareUpdate messages
		T Visit(RegionDataGetRequest frame);

		T Visit(RegionInfoGetRequest frame);

		T Visit(StartFWUpdateRequest frame);

		T Visit(EnterBLModeRequest frame);

		// Reporting messages
		T Visit(Reporting.SetStateRequest frame);
		T Visit(SetSpecialCfgRequest frame);

		// System messages
		T Visit(GetECUInfoRequest frame);
		T Visit(GetHashRequest frame);
		T Visit(RaceUnlockRequest frame);
		T Visit(PWLockGetStateRequest frame);
		T Visit(PWLockSetStateRequest frame);
		T Visit(SetRTCRequest frame);
		T Visit(FactoryResetRequest frame);

		// DBW messages
		T Visit(SetDBWDutyRequest frame);

		// TriggerLogger messages
		T Visit(TriggerLogger.SetStateRequest frame);
		T Visit(TriggerLogger.IsSupportedRequest frame);

		// Faults messages
		T Visit(FaultsGetInfoRequest frame);
		T Visit(FaultsGetFrameLayoutRequest frame);
		T Visit(FaultsGetSummaryRequest frame);
		T Visit(FaultsGetOccurrenceRequest frame);
		T Visit(FaultsClearRequest frame);
		T Visit(FaultsEraseLogRequest frame);
	}
}
