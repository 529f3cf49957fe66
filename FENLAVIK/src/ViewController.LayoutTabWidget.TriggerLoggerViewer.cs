/// <summary>
/// Layout tab widget subtype that only declares its TLV type key.
/// </summary>
public class TriggerLoggerViewerLayoutTabWidget : LayoutTabWidget
{
    public static readonly string TYPE_TLV = "TLV";
    public TriggerLoggerViewerLayoutTabWidget()
    {
    }
}
