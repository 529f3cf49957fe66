/*
 * Support status; Unknown is the implicit zero, so new fields start as Unknown.
 */
namespace FENLAVIK.UI.Model.Faults
{
	public enum FaultLogSupport
	{
		Unknown,
		Supported,
		NotSupported
	}
}
