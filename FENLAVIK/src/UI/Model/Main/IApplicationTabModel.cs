using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;

namespace FENLAVIK.UI.Model.Main
{
    /// <summary>
    /// One layout tab and the changes to its widgets.
    /// </summary>
    public interface IApplicationTabModel
    {
        ISettings Settings { get; }

        Tab Tab { get; }

        event EventHandler<Widget> WidgetAdded;
        event EventHandler<Widget> WidgetRemoved;
        event EventHandler<Tuple<Widget, Widget>> WidgetReplaced;
        event EventHandler WidgetsCleared;
    }
}
