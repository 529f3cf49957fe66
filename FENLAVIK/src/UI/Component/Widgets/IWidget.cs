/*
 * Contract for a widget hosted as a Windows Forms control. It has size and location with optional
 * grid snapping, events around menu, saving and closing, and OnWidgetRefresh to push data-model
 * changes in.
 */
using System;
using System.Drawing;

namespace FENLAVIK.UI.Component.Widgets
{
    public interface IWidget
    {
        Size Size { get; set; }
        Point Location { get; set; }
        bool LocationGridSnap { get; set; }
        bool ResizeGridSnap { get; set; }
        int GridSize { get; set; }

        event EventHandler WidgetShowMenu;
        event EventHandler WidgetSaving;
        event EventHandler WidgetSaved;
        event EventHandler WidgetClosing;
        event EventHandler WidgetClosed;

        void OnWidgetRefresh(Models.Events.DataModelChangedEventArgs e);
        void Dispose();
        void Close();
        void Save();
        System.Windows.Forms.Control GetControl();
    }
}
