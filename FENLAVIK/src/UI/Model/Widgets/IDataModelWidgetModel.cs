/*
 * Two disposable widget model contracts tied to the application model. One is bound to a single
 * data model and one to an array of them. Both constrain M to DataModel and W to a layout widget.
 */
using FENLAVIK.Models.Data;
using System;
using System.Runtime.Remoting.Contexts;

namespace FENLAVIK.UI.Model.Widgets {
    public interface IDataModelWidgetModel<M, W> : IDisposable, IWidgetModel<W>
        where M : DataModel
        where W : FENLAVIK.Xml.Model.Layout.V2.Widgets.Widget {
        #region Public members
        FENLAVIK.UI.Model.Main.IApplicationModel ApplicationModel { get; }
        M DataModel { get; }
        #endregion
    }

    /// <summary>
    /// Plural form: DataModels returns an array of M instead of one M.
    /// </summary>
    public interface IDataModelsWidgetModel<M, W> : IDisposable, IWidgetModel<W>
        where M : DataModel
        where W : FENLAVIK.Xml.Model.Layout.V2.Widgets.Widget {
        FENLAVIK.UI.Model.Main.IApplicationModel ApplicationModel { get; }
        M[] DataModels { get; }
    }
}
