/*
 * A visitor with separate overloads for FileInfo and DEFFileInfo entries.
 */
namespace FENLAVIK.Xml.Model.Net.Resources
{
    public interface IFileInfoVisitor<out T>
    {
        T Visit(FileInfo file);
        T Visit(DEFFileInfo file);
    }
}
