/*
 * Turns change notifications from one tab's widget collection into typed events. Adds, removes and
 * replacements are raised with the affected widgets, and a reset is raised as WidgetsCleared. The
 * constructor subscribes once to tab.Widgets, so events follow that collection for the life of the
 * subscription.
 */
using FENLAVIK.Util.Config;
using FENLAVIK.Xml.Model.Layout.V2;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;
using System.Collections.Specialized;

namespace FENLAVIK.UI.Model.Main
{
    public class ApplicationTabModel : IApplicationTabModel
    {
        public ISettings Settings { get; private set; }

        public Tab Tab { get; private set; }

        public event EventHandler<Widget> WidgetAdded;
        public event EventHandler<Widget> WidgetRemoved;
        public event EventHandler<Tuple<Widget, Widget>> WidgetReplaced;
        public event EventHandler WidgetsCleared;

        public ApplicationTabModel(Tab tab, ISettings settings)
        {
            // Settings are checked for null but the tab is not; a null tab throws
            // NullReferenceException at the subscription below.
            this.Settings = settings ?? throw new ArgumentNullException("Null settings");
            this.Tab = tab;
            this.Tab.Widgets.CollectionChanged += Widgets_CollectionChanged;
        }

        private void Widgets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Each event carries the widget at index 0 of the change's item list; for Replace,
                // the tuple holds the old widget first, then the new one.
                this.WidgetAdded?.Invoke(this, (Widget)e.NewItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                this.WidgetRemoved?.Invoke(this, (Widget)e.OldItems[0]);
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                WidgetReplaced?.Invoke(this, new Tuple<Widget, Widget>((Widget)e.OldItems[0], (Widget)e.NewItems[0]));
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                this.WidgetsCleared?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
