/*
 * Models a tree of folders and files keyed by name, which can be saved as XML and searched by
 * '/'-separated paths. Files and subfolders live in two dictionaries; the Files and Folders array
 * properties expose them for XmlSerializer and rebuild the dictionaries when set. Path lookups
 * split on the separator and walk the tree recursively, AddFile creates missing folders on the
 * way, and KeepOnlyNewerFiles clones the tree and prunes files whose counterpart in another tree
 * compares equal or greater. FolderInfoDEFFileSearcher walks a tree with a file visitor to find
 * the first compatible DEF file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FENLAVIK.Xml.Model.Net.Resources
{
	/// <summary>
	/// A folder with files and other folders inside 
	/// </summary>
	[XmlRoot(ElementName = "Folder", Namespace = "")]
	[Serializable]
	public class FolderInfo<T> : IFolderInfo<T>, ICloneable where T : FileInfo, new()
	{
		private static FENLAVIK.Util.Log.ILogger Logger = FENLAVIK.Util.Log.LogRepository.Instance["Core"];

		public static readonly char PathSeparatorChar = '/';

		//
		// Properties
		//

		[XmlElement("Path")]
		public string AbsolutePath { get; set; }
		[XmlElement("Name")]
		public string Name { get; set; }

		[XmlIgnore]
		public int FileCount { get { return files.Count; } }
		[XmlElement(ElementName = "File")]
		public T[] Files
		{
			get { return files.Values.ToArray(); }
			// Clears first, then stores each file under its Name, so a later file with the same
			// Name replaces an earlier one; a null array leaves the folder with no files.
			set
			{
				files.Clear();
				if (value != null)
				{
					foreach (T file in value)
					{
						files[file.Name] = file;
					}
				}
			}
		}

		[XmlIgnore]
		public int FolderCount { get { return folders.Count; } }
		[XmlElement(ElementName = "Folder")]
		public FolderInfo<T>[] Folders
		{
			get { return folders.Values.ToArray(); }
			// Same rebuild as Files: keyed by Name, last duplicate wins, null empties the folder.
			set
			{
				folders.Clear();
				if (value != null)
				{
					foreach (FolderInfo<T> folder in value)
					{
						folders[folder.Name] = folder;
					}
				}
			}
		}

		/// <summary>
		/// Both dictionaries are keyed by each item's Name with the default comparer, so names are
		/// unique within one folder and lookups are case-sensitive.
		/// </summary>
		[XmlIgnore]
		protected Dictionary<string, T> files = new Dictionary<string, T>();
		[XmlIgnore]
		protected Dictionary<string, FolderInfo<T>> folders = new Dictionary<string, FolderInfo<T>>();

		//
		// Constructors
		//

		public FolderInfo()
		{ }
		/// <summary>
		/// Clones each file and calls each subfolder's virtual Clone, so subclasses of FolderInfo
		/// copy themselves; copies are re-keyed by their own Name.
		/// </summary>
		protected FolderInfo(FolderInfo<T> folder)
		{
			AbsolutePath = folder.AbsolutePath;
			Name = folder.Name;
			foreach (T file in folder.Files)
			{
				T file_copy = (T)file.Clone();
				files[file_copy.Name] = file_copy;
			}
			foreach (FolderInfo<T> folder_in_folder in folder.folders.Values)
			{
				FolderInfo<T> folder_copy = (FolderInfo<T>)folder_in_folder.Clone();
				folders[folder_copy.Name] = folder_copy;
			}
		}

		//
		// Methods
		//

		public IFolderInfo<T>[] ListFolders()
		{
			return this.Folders;
		}
		/// <summary>
		/// Non-recursive returns only this folder's files; recursive goes through the static
		/// helper, which lists this folder's files followed by each subfolder's files in turn.
		/// </summary>
		public T[] ListFiles(bool recursive = false)
		{
			if (!recursive)
			{
				return Files;
			}
			else
			{
				return FolderInfo<T>.ListFiles(this, recursive).ToArray();
			}
		}
		/// <summary>
		/// Example: a root holding f1 and a subfolder a holding f2 gives [f1, f2] when recursive
		/// and [f1] otherwise.
		/// </summary>
		protected static List<T> ListFiles(IFolderInfo<T> folder, bool recursive = false)
		{
			List<T> result = new List<T>();
			result.AddRange(folder.ListFiles(false));
			if (recursive)
			{
				foreach (IFolderInfo<T> folder_in_folder in folder.ListFolders())
				{
					result.AddRange(ListFiles(folder_in_folder, recursive));
				}
			}
			return result;
		}
		/// <summary>
		/// Adds each child before its own descendants, so a recursive list is in pre-order.
		/// </summary>
		protected static List<IFolderInfo<T>> ListFolders(IFolderInfo<T> folder, bool recursive = false)
		{
			List<IFolderInfo<T>> result = new List<IFolderInfo<T>>();
			foreach (IFolderInfo<T> folder_in_folder in folder.ListFolders())
			{
				result.Add(folder_in_folder);
				if (recursive)
				{
					result.AddRange(ListFolders(folder_in_folder, recursive));
				}
			}
			return result;
		}

		/// <summary>
		/// The path's first segment must be this folder's own name; "root/a/b" walks to a and then
		/// b. Each segment is checked against the name of the folder reached by the walk, and an
		/// empty path gives null.
		/// </summary>
		protected FolderInfo<T> FindFolder(FolderInfo<T> folder, IEnumerable<string> paths)
		{
			if (paths.Count() == 0)
			{
				return null;
			}
			else if (paths.Count() == 1)
			{
				if (folder.Name.Equals(paths.First()))
				{
					return folder;
				}
				else
					return null;
			}
			else
			{
				// The head must match the current folder's name; the next segment then picks the
				// child, and recursing on paths.Skip(1) makes that child's name the new head.
				FolderInfo<T> subfolder = folder.Name.Equals(paths.First()) ? folder.FindFolderByName(paths.ElementAt(1)) : null;
				if (subfolder != null)
				{
					return FindFolder(subfolder, paths.Skip(1));
				}
				else
					return null;
			}
		}

		public FolderInfo<T> FindFolderByName(string name)
		{
			FolderInfo<T> result = null;
			folders.TryGetValue(name, out result);
			return result;
		}
		public IFolderInfo<T> GetFolderByName(string name)
		{
			return FindFolderByName(name);
		}
		/// <summary>
		/// The first segment is this folder's own name: for a folder named root, "root/a" finds
		/// child a and "root" returns this folder; "root/a/" ends in an empty segment and gives
		/// null unless a child is keyed by the empty string.
		/// </summary>
		public IFolderInfo<T> GetFolderByPath(string path)
		{
			return FindFolder(this, path.Split(new char[] { PathSeparatorChar }));
		}
		/// <summary>
		/// T is a class, so a missing name leaves result null.
		/// </summary>
		public T GetFileByName(string name)
		{
			T result;
			files.TryGetValue(name, out result);
			return result;
		}
		/// <summary>
		/// Unlike FindFolder, paths start below folder: every segment but the last names a
		/// subfolder and the last names the file; a missing subfolder gives null.
		/// </summary>
		protected T FindFile(IFolderInfo<T> folder, IEnumerable<string> paths)
		{
			if (paths.Count() == 0)
			{
				return null;
			}
			else if (paths.Count() == 1)
			{
				return folder.GetFileByName(paths.First());
			}
			else
			{
				IFolderInfo<T> subfolder = folder.GetFolderByName(paths.First());
				if (subfolder != null)
				{
					return FindFile(subfolder, paths.Skip(1));
				}
				else
					return null;
			}
		}
		/// <summary>
		/// Checks and drops the first segment, which must be this folder's name; in a folder root,
		/// "root/a/f" walks to a and returns its file f.
		/// </summary>
		public T GetFileByPath(string path)
		{
			IEnumerable<string> paths = path.Split(new char[] { PathSeparatorChar });
			if (this.Name.Equals(paths.First()))
				return FindFile(this, paths.Skip(1));
			else
				return null;
		}
		/// <summary>
		/// Delegates to FolderInfoDEFFileSearcher, which returns null when no compatible DEF file
		/// is found.
		/// </summary>
		public DEFFileInfo GetFileByInfo(DEFInfo ecuInfo)
		{
			FolderInfoDEFFileSearcher defFileInfoVisitor = new FolderInfoDEFFileSearcher();

			return defFileInfoVisitor.Search(this, ecuInfo);
		}

		/// <summary>
		/// Stores file in the folder its AbsolutePath names below this one, creating missing
		/// subfolders. Example: this at "/r" and a file at "/r/a/b/f" with Name "f" gives the
		/// relative path "a/b/f", split to [a, b, f]; f is checked against Name and dropped, and
		/// the file goes into subfolder b, created if needed.
		/// </summary>
		protected void AddFile(T file)
		{
			// The file's absolute path must begin with this folder's path and a separator. Beyond
			// this prefix check, the Name test below is what rejects a mismatched path.
			if (!file.AbsolutePath.StartsWith(AbsolutePath) || (file.AbsolutePath.Length > AbsolutePath.Length && file.AbsolutePath[AbsolutePath.Length] != PathSeparatorChar))
				throw new ArgumentException("File is not from this folder");
			// When the file's path equals this folder's path, the relative path stays empty and
			// splits to one empty segment, which passes the Name check only for an empty Name.
			string file_folder_rel_path = "";
			if (file.AbsolutePath.Length > this.AbsolutePath.Length)
				file_folder_rel_path = file.AbsolutePath.Substring(this.AbsolutePath.Length + 1);
			var folderPaths = new List<string>(file_folder_rel_path.Split(new char[] { PathSeparatorChar }));
			if (folderPaths.Count == 0)
				throw new ArgumentException("File Name is not present in absolute path");
			if (!file.Name.Equals(folderPaths[folderPaths.Count - 1]))
				throw new ArgumentException("File Name is not present in absolute path");
			folderPaths.RemoveAt(folderPaths.Count - 1);
			if (folderPaths.Count == 0)
			{
				files[file.Name] = file;
			}
			else
			{
				// FindOrCreateSubFolder skips blank segments, so it can return this folder;
				// otherwise the subfolder's AddFile reruns the prefix check against its own path
				// and stores the file there.
				FolderInfo<T> subfolder = FindOrCreateSubFolder(folderPaths);
				if (subfolder == this)
					files[file.Name] = file;
				else
					subfolder.AddFile(file);
			}
		}
		/// <summary>
		/// Adds the result of file.Clone rather than file itself, and returns that stored object.
		/// </summary>
		public virtual T CreateFile(T file)
		{
			T file_copy = (T)file.Clone();
			AddFile(file_copy);
			return file_copy;
		}
		/// <summary>
		/// Unlike AddFile, builds the path from this folder's path and stores the new file directly
		/// here, replacing any file of the same name.
		/// </summary>
		public virtual T CreateFile(string fileName, int version)
		{
			if (string.IsNullOrWhiteSpace(fileName))
				throw new ArgumentException("File Name is not valid");
			T file = new T { AbsolutePath = AbsolutePath + FileInfo.PathSeparatorChar + fileName, Name = fileName, Version = version };
			files[fileName] = file;
			return file;
		}

		/// <summary>
		/// Walks or creates one folder per non-blank segment, starting at this; an empty list is
		/// logged as an error and returns this folder.
		/// </summary>
		protected FolderInfo<T> FindOrCreateSubFolder(List<string> folderPaths)
		{
			FolderInfo<T> latest_folder = this;
			if (folderPaths.Count == 0)
			{
				Logger.LogError("FolderInfo:FindOrCreateSubFolder: Folder paths should not be empty ([" + this.AbsolutePath + "] [" + this.Name + "])");
			}
			else
			{
				//Build subfolder hierarchy
				for (int path_idx = 0; path_idx < folderPaths.Count; ++path_idx)
				{
					string subfolder_name = folderPaths[path_idx];
					if (!string.IsNullOrWhiteSpace(subfolder_name))
					{
						FolderInfo<T> subfolder = latest_folder.FindFolderByName(subfolder_name);
						if (subfolder == null)
						{
							subfolder = latest_folder.CreateFolder(subfolder_name, null);
						}
						latest_folder = subfolder;
					}
				}
			}
			return latest_folder;
		}
		/// <summary>
		/// Creates the target directory, then writes this tree as XML; any exception is logged and
		/// reported as false rather than thrown.
		/// </summary>
		public virtual bool Save(string fullFilePath)
		{
			bool res = false;
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
				FENLAVIK.Util.Xml.XmlHelper.CreateXML(this, fullFilePath);
				res = true;
			}
			catch (Exception e)
			{
				Logger.LogError("FolderInfo:Save:" + e.ToString());
			}
			return res;
		}

		/// <summary>
		/// Removing a name that is not present does nothing, as with Dictionary.Remove.
		/// </summary>
		public void RemoveFile(string name)
		{
			files.Remove(name);
		}
		public void RemoveFolder(string name)
		{
			folders.Remove(name);
		}

		/// <summary>
		/// Builds a plain FolderInfo&lt;T&gt; unless a subclass overrides this; the new folder
		/// replaces any subfolder of the same name.
		/// </summary>
		protected virtual FolderInfo<T> CreateFolder(string name, T[] files)
		{
			FolderInfo<T> folder = new FolderInfo<T>
			{
				AbsolutePath = AbsolutePath + FolderInfo<T>.PathSeparatorChar + name ,
				Name = name
			};
			if (files != null)
			{
				folder.Files = files;
			}
			folders[name] = folder;
			return folder;
		}
		public virtual IFolderInfo<T> CreateFolder(string name)
		{
			return CreateFolder(name, null);
		}
		/// <summary>
		/// Prunes remote in place: each remote file whose counterpart in local, found by the remote
		/// file's AbsolutePath, compares greater or equal is removed; each subfolder is then pruned
		/// the same way and dropped if left with no files or folders. local stays the root of the
		/// other tree throughout, since lookups go by full path.
		/// </summary>
		protected void RemoveOlderVersionFiles(IFolderInfo<T> remote, IFolderInfo<T> local)
		{
			foreach (T remote_file in remote.ListFiles(false))
			{
				T local_file = local.GetFileByPath(remote_file.AbsolutePath);
				if (local_file != null)
				{
					if (local_file.CompareTo(remote_file) >= 0)
					{
						remote.RemoveFile(remote_file.Name);
					}
				}
			}
			foreach (IFolderInfo<T> remote_folder in remote.ListFolders())
			{
				RemoveOlderVersionFiles(remote_folder, local);
				if (remote_folder.FolderCount == 0 && remote_folder.FileCount == 0)
				{
					remote.RemoveFolder(remote_folder.Name);
				}
			}
		}

		/// <summary>
		/// Leaves this tree unchanged by working on a clone; when the names differ, the clone is
		/// returned unpruned.
		/// </summary>
		public FolderInfo<T> KeepOnlyNewerFiles(IFolderInfo<T> otherFolder)
		{
			FolderInfo<T> cleaned = (FolderInfo<T>)Clone();
			if (Name.Equals(otherFolder.Name))
				RemoveOlderVersionFiles(cleaned, otherFolder);
			return cleaned;
		}

		public virtual object Clone()
		{
			return new FolderInfo<T>(this);
		}
	}

	/// <summary>
	/// Visitor that yields a DEFFileInfo only for a DEF file whose DEFInfo is compatible with Info;
	/// the plain FileInfo overload always yields null.
	/// </summary>
	class FolderInfoDEFFileSearcher : IFileInfoVisitor<DEFFileInfo>
	{
		private DEFInfo Info { get; set; }

		public FolderInfoDEFFileSearcher()
		{}

		/// <summary>
		/// Checks a folder's own files before descending and stops at the first match, so a match
		/// among a folder's files wins over any in its subfolders, and earlier subfolders win over
		/// later ones.
		/// </summary>
		public DEFFileInfo Search(IFolderInfo<FileInfo> root, DEFInfo info)
		{
			Info = info;
			DEFFileInfo result = null;

			foreach (FileInfo currentFile in root.ListFiles(false))
			{
				// Accept lets the file choose which Visit overload runs; a null result means no
				// match and the loop goes on.
				DEFFileInfo currentDefFile = currentFile.Accept(this);
				if (currentDefFile != null)
				{
					return currentDefFile;
				}
			}

			foreach (IFolderInfo<FileInfo> folder in root.ListFolders())
			{
				result = Search(folder, info);
				if (result != null)
				{
					break;
				}
			}

			return result;
		}

		public DEFFileInfo Visit(FileInfo file)
		{
			return null;
		}
		public DEFFileInfo Visit(DEFFileInfo file)
		{
			if (file.DEFInfo.IsCompatibleWith(Info))
			{
				return file;
			}
			else
				return null;
		}
	}
}
