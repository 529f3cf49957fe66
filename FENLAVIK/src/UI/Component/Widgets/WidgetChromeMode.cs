/*
 * Widget chrome styles; Standard is 0 and therefore the default.
 */
namespace FENLAVIK.UI.Component.Widgets
{
    public enum WidgetChromeMode
    {
        Standard = 0,
        TelemetryTile = 1
    }
}
