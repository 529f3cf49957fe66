/*
 * Contract for one application tab that hosts widget controls. The tab builds each control through
 * its WidgetControlFactory from a layout widget and its settings. It reports clicks, selection and
 * deselection, and requests to add a data-link (AddDroRequested) or table widget. It also receives
 * the data links and tables that can be offered for adding.
 */
using FENLAVIK.Models.Data;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Views.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Svg;

namespace FENLAVIK.UI.Views.Main
{
    /// <summary>
    /// Main application tab view.
    /// </summary>
    public interface IApplicationTabView
    {
        WidgetControlFactory WidgetControlFactory { get; set; }

        /// <summary>
        /// Removes the widget controls that AddWidgetControl placed on the tab.
        /// </summary>
        void ClearWidgets();

        IBasicControl AddWidgetControl(Widget widget, ISettings settings);

        event EventHandler Disposed;

        event EventHandler Click;

        event EventHandler TabSelected;

        event EventHandler TabDeselected;

        event EventHandler<CanvasAddDataLinkEventArgs> AddDroRequested;

        event EventHandler<CanvasAddTableEventArgs> AddTableRequested;

        /// <summary>
        /// Sets the available Widget items.
        /// </summary>
        void SetAvailableDefItems(
          IReadOnlyList<Models.Data.DataLink.DataLinkModel> dataLinks,
          IReadOnlyList<Models.Data.Table.TableModel> tables);

        /// <summary>
        /// Shows the tab.
        /// </summary>
        void ShowTab();

        /// <summary>
        /// Hides the tab.
        /// </summary>
        void HideTab();
    }
}
