/*
 * Trigger-logger channel ids: Events uses -1, and the crank and cam channels count up from 0.
 */
namespace FENLAVIK.Comms.Messages.TriggerLogger
{
	public enum TriggerLoggerChannelId
	{
		Events = -1,
		Crank = 0,
		CamA = 1,
		/// <summary>
		/// Cam and CamA are the same constant (1), so a switch can hold a case for only one of
		/// them, and ToString on 1 may return either name.
		/// </summary>
		Cam = 1,
		CamB = 2,
		CamC = 3,
		CamD = 4
	}
}
