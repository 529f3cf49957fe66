/*
 * Replaces, in place, each widget whose Type is "DRO" with a MultiDroWidget built from it, keeping
 * its index in the tab so the widget order does not change. It returns the same layout object it
 * was given. A null layout comes back as null, and tabs without widgets are skipped.
 */
using System.Linq;
using FENLAVIK.Xml.Model.Layout.V1;

namespace FENLAVIK.Xml.Layout
{
    /// <summary>
    /// DigitalReadout layout adapter.
    /// </summary>
    public class DigitalReadoutLayoutAdapter : ILayoutAdapter
    {
        public readonly string TYPE_DRO = "DRO";

        /// <summary>
        /// Adapt the specified layout.
        /// </summary>
        /// <returns>The adapter layout.</returns>
        /// <param name="layout">Layout.</param>
        public Model.Layout.V1.Layout Adapt(Model.Layout.V1.Layout layout)
        {
            if (layout != null)
            {
                foreach (LayoutTab tab in layout.Tabs)
                {
                    if (tab.Widgets != null)
                    {
                        for (int i = 0; i < tab.Widgets.Count(); i++)
                        {
                            // Calling Equals on the constant means a widget with a null Type
                            // simply does not match, instead of throwing.
                            if (TYPE_DRO.Equals(tab.Widgets[i].Type))
                            {
                                MultiDroWidget newWidget = new MultiDroWidget(tab.Widgets[i]);
                                tab.Widgets[i] = newWidget;
                            }
                        }
                    }
                }
            }
            return layout;
        }
    }
}
