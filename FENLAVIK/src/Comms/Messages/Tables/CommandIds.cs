/*
 * Command byte values for Tables-class frames. They cover set, get, enable/disable, offset access,
 * storing and reporting.
 */
namespace FENLAVIK.Comms.Messages.Tables
{
    public enum CommandIds : byte
    {
        SetTable                = 00,
        GetTable                = 01,
        EnableTable             = 02,
        DisableTable            = 03,
        SetDataAtOffsets        = 04,
        GetDataAtOffset         = 05,
        StoreInNVM              = 06,
        SetTableReporting       = 07,
    }
}
