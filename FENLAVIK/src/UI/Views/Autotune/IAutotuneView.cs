/*
 * View for the autotune table widget. The crosshair enum grades feedback, and values are pushed to
 * single table cells by x and y index.
 */
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Views.Widgets;

namespace FENLAVIK.UI.Views.Autotune
{
    public enum CrosshairFeedback
    {
        Normal,
        OffCenter,
        Correct,
        TooLean,
        TooRich
    }

    public interface IAutotuneView : IDataModelWidget<TableModel>
    {
        void AutotuneFeedbackUpdate(CrosshairFeedback feedback);
        void AutotuneValueUpdate(int x, int y, float value);
    }
}
