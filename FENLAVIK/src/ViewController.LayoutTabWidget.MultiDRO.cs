/*
 * Layout entry for multi readouts. Converting a generic entry wraps its master data id and
 * decimals into one channel; Parse throws on non-numeric text.
 */
using System;
using System.Collections.Generic;

public class MultiDroLayoutTabWidget : LayoutTabWidget
{
    public static readonly string TYPE_MDRO = "MDRO";

    public int Alignment { get; set; }

    public List<DataChannel> DataChannels { get; set; }

    public MultiDroLayoutTabWidget()
    {
        Type = TYPE_MDRO;
    }

    public MultiDroLayoutTabWidget(LayoutTabWidget widget): base(widget)
    {
        Type = TYPE_MDRO;
        DataChannels = new List<DataChannel>
        {
            new DataChannel{DataId = UInt16.Parse(MasterDataId), DecimalPlaces = Int32.Parse(Decimals)}
        };
    }
}
