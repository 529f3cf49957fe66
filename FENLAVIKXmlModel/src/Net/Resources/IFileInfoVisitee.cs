/*
 * Lets a file entry pass itself to an IFileInfoVisitor, which picks the overload for its own
 * class.
 */
namespace FENLAVIK.Xml.Model.Net.Resources
{
    public interface IFileInfoVisitee
    {
        T Accept<T>(IFileInfoVisitor<T> visitor);
    }
}
