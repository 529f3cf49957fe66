/*
 * Driver widget model bound to a DriverModel and a DriverWidget; it adds loading a DriverModel
 * from a file path.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model;
using FENLAVIK.UI.Model.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets.Driver
{
    public interface IDriverWidgetModel : IDataModelWidgetModel<DriverModel, DriverWidget>
    {
        #region Public members
        DriverModel LoadDataModel(string file);
        #endregion
    }
}
