using FENLAVIK.UI.Model.Resources;
using FENLAVIK.Xml.Model.Net.Resources;

namespace FENLAVIK.UI.Model.Help.Resources
{
    /// <summary>
    /// The device definition to look up on the server and the resources that fetch it.
    /// </summary>
    public interface IDEFDownloaderModel
    {
        DEFInfo DEFInfo { get; }

        IResourcesModel ResourceModel { get; }
    }
}
