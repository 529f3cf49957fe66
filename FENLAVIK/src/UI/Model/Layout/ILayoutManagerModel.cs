using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Layout
{
    /// <summary>
    /// The widget layouts on disk and the one in use.
    /// </summary>
    public interface ILayoutManagerModel
    {
        Dictionary<string, WidgetLayout> ReadLayouts();

        WidgetLayout CreateLayout(string filePath);

        void SetCurrentLayout(WidgetLayout layout);

        WidgetLayout GetCurrentLayout();

        WidgetLayout GetCurrentLayout(Dictionary<string, WidgetLayout> list);
    }
}
