/*
 * Installs an application update release from a file path.
 */
using FENLAVIK.Xml.Model.Net.Update;

namespace FENLAVIK.UI.Controllers.Help.Update
{
	public interface IUpdateController
	{
		void InstallUpdate(ReleaseApplication update, string filePath);
	}
}
