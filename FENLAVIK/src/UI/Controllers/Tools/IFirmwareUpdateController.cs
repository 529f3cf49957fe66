/*
 * StartFirmwareUpdate takes no file, so it works from state set earlier, such as by
 * LoadFirmwareFile.
 */
namespace FENLAVIK.UI.Controllers.Tools
{
	public interface IFirmwareUpdateController
	{
		void LoadFirmwareFile(string file);

		void StartFirmwareUpdate();
	}
}
