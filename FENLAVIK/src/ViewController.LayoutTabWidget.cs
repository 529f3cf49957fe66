/*
 * Holds string data id and index pairs for optional channels, plus channels with numeric ids and
 * decimal places. AvailableInECU asks the application's ECU data model whether the id exists.
 */
using FENLAVIK.Controllers;

public class LayoutTabWidgetOptionalChannel
{
    public string DataId { get; set; }
    public string Index { get; set; }
    public LayoutTabWidgetOptionalChannel()
    {
    }

    public LayoutTabWidgetOptionalChannel(string dataId, string index)
    {
        DataId = dataId;
        Index = index;
    }

    public void Deconstruct(out string dataId, out string index)
    {
        dataId = DataId;
        index = Index;
    }
}

public class DataChannel
{
    public ushort DataId { get; set; }
    public int DecimalPlaces { get; set; }

    public bool AvailableInECU => ApplicationModel.GetInst().ECUDataModel.EntityExists(DataId);
}
