/*
 * Loads a layout from an XML file and passes it through each registered adapter in list order,
 * each one receiving the previous one's result.
 */
using FENLAVIK.Log;
using System.Collections.Generic;

namespace FENLAVIK.Lib.XmlLayout {
    public class LayoutHelper {
        private static List<DigitalReadoutLayoutAdapter> LayoutAdapters {get;  set;}

        /// <summary>
        /// Runs once before first use and registers the single DRO adapter.
        /// </summary>
        static LayoutHelper() {
            LayoutAdapters = new List<DigitalReadoutLayoutAdapter>();
            LayoutAdapters.Add(new DigitalReadoutLayoutAdapter());
        }

        public static Layout LoadLayout(string layoutFile) {
            Layout layout = XmlHelper.CreateObjectFromFile<Layout>(layoutFile);
            // Adapters run only on a non-null deserialized layout.
            if (layout != null) {
                foreach (DigitalReadoutLayoutAdapter adapt in LayoutAdapters) {
                    layout = adapt.Adapt(layout);
                }
            }
            return layout;
        }
    }

}
