/*
 * A visitor with one Visit overload for each concrete version 2 widget class. Each widget's Accept
 * calls Visit(this), so the overload for that widget's own class runs. The out T lets a visitor of
 * a derived result type stand in for one of a base result type.
 */
using FENLAVIK.Xml.Model.Layout.V2.Widgets;

namespace FENLAVIK.Xml.Model.Layout.V2
{
    public interface IWidgetVisitor<out T>
    {
        T Visit(DigitalReadoutWidget widget);
        T Visit(DriverWidget widget);
        T Visit(GaugeWidget widget);
        T Visit(HistogramWidget widget);
        T Visit(Table1DWidget widget);
        T Visit(Table2DWidget widget);
        T Visit(TriggerLoggerWidget widget);
    }
}
