/*
 * Walks every item of a layout and replaces in place each widget of type "DRO" with a multi
 * readout widget built from it. It returns the same layout object, and a null layout passes
 * through unchanged.
 */
using System.Linq;

namespace FENLAVIK.Lib.XmlLayout {
    /// <summary>
    /// Replaces each DRO widget of a layout with a multi digital readout widget.
    /// </summary>
    public class DigitalReadoutLayoutAdapter : ILayoutAdapter {
        public readonly string TYPE_DRO = "DRO";

        public Layout Adapt(Layout layout) {
            if (layout != null) {
                foreach (var tItem in layout.Items) {
                    if (tItem.Widget != null) {
                        // Indexed loop, since elements are swapped during the walk; Count() is
                        // called again on each pass.
                        for (int i = 0; i < tItem.Widget.Count(); i++) {
                            // Case-sensitive match; a widget with a null Type is left unchanged.
                            if (TYPE_DRO.Equals(tItem.Widget[i].Type)) {
                                var multiDro = new MultiDroLayoutTabWidget(tItem.Widget[i]);
                                tItem.Widget[i] = multiDro;
                            }
                        }
                    }
                }
            }
            return layout;
        }
    }
}
