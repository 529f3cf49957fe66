/*
 * Root widget model: holds a settable layout widget of type W and raises property value changes.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.UI.Model.Widgets
{
    public interface IWidgetModel<W> : INotifyPropertyValueChanged where W : Widget
    {
        #region Public members
        W Widget { get; set; }
        #endregion
    }
}
