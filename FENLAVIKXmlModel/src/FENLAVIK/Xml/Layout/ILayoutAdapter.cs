using FENLAVIK.Xml.Model.Layout.V1;

namespace FENLAVIK.Xml.Layout
{
    /// <summary>
    /// The purpose of this interface is to adapt a layout version 1
    /// </summary>
    public interface ILayoutAdapter
    {
        Model.Layout.V1.Layout Adapt(Model.Layout.V1.Layout layout);
    }
}
