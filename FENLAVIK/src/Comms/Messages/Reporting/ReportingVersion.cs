/*
 * Reporting protocol versions; NA is the implicit zero, so it is the default value.
 */
namespace FENLAVIK.Comms.Messages.Reporting
{
	public enum ReportingVersion
	{
		NA,
		V1,
		V2
	}
}
