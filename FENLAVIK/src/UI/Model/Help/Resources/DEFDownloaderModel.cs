/*
 * Pairs a definition's info with the application's resources model. Both are captured once at
 * construction and cannot be changed afterwards.
 */
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Resources;
using FENLAVIK.Xml.Model.Net.Resources;

namespace FENLAVIK.UI.Model.Help.Resources
{
    /// <summary>
    /// Downloads the missing definition through the application's resources model.
    /// </summary>
    public class DEFDownloaderModel : IDEFDownloaderModel
    {
        public DEFInfo DEFInfo { get; private set; }

        public IResourcesModel ResourceModel { get; private set; }

        public DEFDownloaderModel(IApplicationModel applicationModel, DEFInfo defInfo)
        {
            DEFInfo = defInfo;
            // Only the reference current at construction is kept.
            ResourceModel = applicationModel.ResourcesModel;
        }
    }
}
