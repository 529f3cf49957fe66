/*
 * Tree view model that adds a settable device data model.
 */
using FENLAVIK.Models;

namespace FENLAVIK.UI.Model.TreeView
{
    public interface IDataModelTreeViewModel : ITreeViewModel
    {
        DeviceDataModel DeviceDataModel { get; set; }
    }
}
