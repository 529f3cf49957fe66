/*
 * A visitor with one overload for each concrete DataId class: DataLink, Driver and Table.
 */
namespace FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel
{
    public interface IDataIdVisitor<out T>
    {
        T Visit(DataLink dataLink);
        T Visit(Driver dataLink);
        T Visit(Table dataLink);
    }
}
