/*
 * The contract for a tree of folders whose files are of type T, where T must be FileInfo or a
 * subclass with a parameterless constructor. It covers finding folders and files by name or path,
 * creating and removing them, and saving the tree to a file path. ListFiles looks only at the
 * current folder unless recursive is true.
 */
using System;

namespace FENLAVIK.Xml.Model.Net.Resources
{
    public interface IFolderInfo<out T> : ICloneable where T: FileInfo, new()
    {
        string AbsolutePath { get; }
        string Name { get; }

        int FolderCount { get; }
        IFolderInfo<T>[] ListFolders();
        IFolderInfo<T> GetFolderByName(string name);
        IFolderInfo<T> GetFolderByPath(string path);

        int FileCount { get; }
        T[] ListFiles(bool recursive = false);
        T GetFileByName(string name);
        T GetFileByPath(string path);

        T CreateFile(string name, int version);
        IFolderInfo<T> CreateFolder(string name);

        void RemoveFolder(string name);
        void RemoveFile(string name);

        bool Save(string fullFilePath);
    }
}
