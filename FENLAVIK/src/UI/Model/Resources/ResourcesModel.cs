/*
 * Keeps three lists each for definitions, calibrations and layouts: one parsed from XML embedded
 * in the assembly, one stored as XML under the resources folder on disk, and one fetched from
 * server URIs built from the RootUri setting. The constructor fills the embedded lists and the
 * local definition and calibration lists. The remote lists stay null until a Load method runs.
 * Save methods write the local lists back to disk, and FindLayoutByPath chooses between the
 * embedded and on-disk copies of a layout.
 */
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.TreeView;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Model.Net.Resources;
using FENLAVIK.Net;
using System;
using System.IO;
using DradaZa;
using System.Threading;
using System.Threading.Tasks;
using FENLAVIK.IO;
using std = FENLAVIK.Properties;

namespace FENLAVIK.UI.Model.Resources
{
	public class ResourcesModel : TreeViewModel, IResourcesModel
	{
		//Internals
		private static ILogger Logger = LogRepository.Instance["Core"];

		public static readonly string DEFS_FOLDER_NAME = "Defs";
		/// <summary>
		/// Each *_FOLDER_PATH lies under Defaults.RESOURCES_FOLDER_PATH on disk, while each
		/// *_URI_PATH string is resolved against RootUri in the constructor rather than used on its
		/// own.
		/// </summary>
		public static readonly string DEFS_FOLDER_PATH = Path.Combine(Defaults.RESOURCES_FOLDER_PATH, DEFS_FOLDER_NAME);
		public static readonly string DEFS_XML_FILE_URI_PATH = "resources/Defs/defs.xml";
		public static readonly string DEFS_XML_FILE_PATH = Path.Combine(DEFS_FOLDER_PATH, "defs.xml");

		public static readonly string CALIBRATIONS_FOLDER_NAME = "Calibrations";
		public static readonly string CALIBRATIONS_FOLDER_PATH = Path.Combine(Defaults.RESOURCES_FOLDER_PATH, CALIBRATIONS_FOLDER_NAME);
		public static readonly string CALIBRATIONS_XML_FILE_URI_PATH = "resources/Calibrations/calibrations.xml";
		public static readonly string CALIBRATIONS_XML_FILE_PATH = Path.Combine(CALIBRATIONS_FOLDER_PATH, "calibrations.xml");

		public static readonly string LAYOUTS_FOLDER_NAME = "Layouts";
		public static readonly string LAYOUTS_FOLDER_PATH = Path.Combine(Defaults.RESOURCES_FOLDER_PATH, LAYOUTS_FOLDER_NAME);
		public static readonly string LAYOUTS_PROGRAM_DATA_FOLDER_PATH = Defaults.MELAYOUTS_FOLDER_PATH;
		public static readonly string LAYOUTS_XML_FILE_URI_PATH = "resources/Layouts/layouts.xml";
		public static readonly string LAYOUTS_XML_FILE_PATH = Path.Combine(LAYOUTS_FOLDER_PATH, "layouts.xml");

		public Uri RootUri { get; protected set; }
		public Uri DefsUri { get; protected set; }
		public Uri CalibrationsUri { get; protected set; }
		public Uri LayoutsUri { get; protected set; }

		/// <summary>
		/// Assembly, local and remote copies of each list are kept side by side; calibrations reuse
		/// the DEFFileInfo entry type, and layouts use the base FileInfo type.
		/// </summary>
		private FolderInfo<DEFFileInfo> assemblyDefs;
		private FolderInfo<DEFFileInfo> localDefs;
		private FolderInfo<DEFFileInfo> remoteDefs;

		private FolderInfo<DEFFileInfo> assemblyCalibrations;
		private FolderInfo<DEFFileInfo> localCalibrations;
		private FolderInfo<DEFFileInfo> remoteCalibrations;

		private FolderInfo<Xml.Model.Net.Resources.FileInfo> assemblyLayouts;
		private FolderInfo<Xml.Model.Net.Resources.FileInfo> localLayouts;
		private FolderInfo<Xml.Model.Net.Resources.FileInfo> remoteLayouts;



		public FolderInfo<DEFFileInfo> AssemblyDefs
		{
			get => assemblyDefs;
			protected set => SetProperty(ref assemblyDefs, value);
		}
		public FolderInfo<DEFFileInfo> LocalDefs
		{
			get => localDefs;
			protected set => SetProperty(ref localDefs, value);
		}
		public FolderInfo<DEFFileInfo> RemoteDefs
		{
			get => remoteDefs;
			protected set => SetProperty(ref remoteDefs, value);
		}

		public FolderInfo<DEFFileInfo> AssemblyCalibrations
		{
			get => assemblyCalibrations;
			protected set => SetProperty(ref assemblyCalibrations, value);
		}
		public FolderInfo<DEFFileInfo> LocalCalibrations
		{
			get => localCalibrations;
			protected set => SetProperty(ref localCalibrations, value);
		}
		public FolderInfo<DEFFileInfo> RemoteCalibrations
		{
			get => remoteCalibrations;
			protected set => SetProperty(ref remoteCalibrations, value);
		}

		public FolderInfo<Xml.Model.Net.Resources.FileInfo> AssemblyLayouts
		{
			get => assemblyLayouts;
			protected set => SetProperty(ref assemblyLayouts, value);
		}
		public FolderInfo<Xml.Model.Net.Resources.FileInfo> LocalLayouts
		{
			get => localLayouts;
			protected set => SetProperty(ref localLayouts, value);
		}
		public FolderInfo<Xml.Model.Net.Resources.FileInfo> RemoteLayouts
		{
			get => remoteLayouts;
			protected set => SetProperty(ref remoteLayouts, value);
		}

		public IApplicationModel ApplicationModel { get; private set; }

		public ResourcesModel(IApplicationModel applicationModel)
		{
			this.ApplicationModel = applicationModel;

			// Relative resolution replaces the last segment that has no trailing slash. A setting
			// ending in /app/ gives .../app/resources, and "resources/Defs/defs.xml" then replaces
			// that final "resources" segment, giving .../app/resources/Defs/defs.xml rather than a
			// doubled resources segment.
			this.RootUri = new Uri(new Uri(std.Settings.Default.RootUri), "resources");
			this.DefsUri = new Uri(this.RootUri, DEFS_XML_FILE_URI_PATH);
			this.LayoutsUri = new Uri(this.RootUri, LAYOUTS_XML_FILE_URI_PATH);
			this.CalibrationsUri = new Uri(this.RootUri, CALIBRATIONS_XML_FILE_URI_PATH);

			// Each embedded stream is disposed as soon as its XML has been parsed into the list.
			using (var stream = ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.DEFS_XML))
				this.AssemblyDefs = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);

			using (var stream = ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.CALIBRATIONS_XML))
				this.AssemblyCalibrations = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);

			using (var stream = ResourceHelper.GetEmbeddedResourceAsStream(ResourcePaths.LAYOUTS_XML))
				this.AssemblyLayouts = XmlHelper.CreateObjectFromStream<FolderInfo<Xml.Model.Net.Resources.FileInfo>>(stream);



			// GetFolderInfo returns a non-null folder on every path, so LocalDefs and
			// LocalCalibrations are set after construction even when no file existed on disk.
			this.LocalDefs = this.GetFolderInfo<DEFFileInfo>(DEFS_XML_FILE_PATH, DEFS_FOLDER_NAME, DEFS_FOLDER_NAME);

			this.LocalCalibrations = this.GetFolderInfo<DEFFileInfo>(CALIBRATIONS_XML_FILE_PATH, CALIBRATIONS_FOLDER_NAME, CALIBRATIONS_FOLDER_NAME);
		}

		/// <summary>
		/// Reads the list from filePath when that file exists. If the file is absent, fails to
		/// parse, or yields null, it builds an empty folder with the given name and path, writes it
		/// to filePath, and returns it. Errors are logged rather than thrown.
		/// </summary>
		protected FolderInfo<T> GetFolderInfo<T>(string filePath, string path, string name) where T : Xml.Model.Net.Resources.FileInfo, new()
		{
			FolderInfo<T> folder = null;
			try
			{
				if (File.Exists(filePath))
					folder = XmlHelper.CreateObjectFromFile<FolderInfo<T>>(filePath);
			}
			catch (Exception ex)
			{
				Logger.LogError("ResourcesModel:GetFolderInfo:" + ex.ToString());
			}
			finally
			{
				// Because this check sits in finally, it runs both after a parse exception and
				// when the file was simply missing.
				if (folder == null)
				{
					folder = new FolderInfo<T>()
					{
						Name = name,
						AbsolutePath = path
					};

					try
					{
						// Creates the parent folder first because the resources subfolder may not
						// exist yet. If the write fails, the error is only logged and the
						// in-memory default is still returned.
						Directory.CreateDirectory(Path.GetDirectoryName(filePath));
						XmlHelper.CreateXML(folder, filePath);
					}
					catch (Exception ex)
					{
						Logger.LogError("ResourcesModel:GetFolderInfo:" + ex.ToString());
					}
				}
			}

			return folder;
		}

		/// <summary>
		/// There is no try block, so a connection or parse error reaches the caller. RemoteDefs
		/// keeps its previous value in that case, because the assignment happens only after parsing
		/// succeeds. The same holds for the two methods below.
		/// </summary>
		public FolderInfo<DEFFileInfo> LoadRemoteDefs()
		{
			var connection = new Connection(this.DefsUri.AbsoluteUri);
			using (var stream = connection.GetStream())
				this.RemoteDefs = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);
			return this.RemoteDefs;
		}

		public FolderInfo<DEFFileInfo> LoadRemoteCalibrations()
		{
			var connection = new Connection(this.CalibrationsUri.AbsoluteUri);
			using (var stream = connection.GetStream())
				this.RemoteCalibrations = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);
			return this.RemoteCalibrations;
		}

		public FolderInfo<Xml.Model.Net.Resources.FileInfo> LoadRemoteLayouts()
		{
			var connection = new Connection(this.LayoutsUri.AbsoluteUri);
			using (var stream = connection.GetStream())
				this.RemoteLayouts = XmlHelper.CreateObjectFromStream<FolderInfo<Xml.Model.Net.Resources.FileInfo>>(stream);
			return this.RemoteLayouts;
		}

		/// <summary>
		/// Same as LoadRemoteDefs, except that the stream is awaited. It passes a default token, so
		/// the download cannot be cancelled.
		/// </summary>
		public async Task<FolderInfo<DEFFileInfo>> LoadRemoteDefsAsync()
		{
			var connection = new Connection(this.DefsUri.AbsoluteUri);
			using (var stream = await connection.GetStreamAsync(default(CancellationToken)))
				this.RemoteDefs = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);
			return this.RemoteDefs;
		}

		public async Task<FolderInfo<DEFFileInfo>> LoadRemoteCalibrationsAsync()
		{
			var connection = new Connection(this.CalibrationsUri.AbsoluteUri);
			using (var stream = await connection.GetStreamAsync(default(CancellationToken)))
				this.RemoteCalibrations = XmlHelper.CreateObjectFromStream<FolderInfo<DEFFileInfo>>(stream);
			return this.RemoteCalibrations;
		}

		public async Task<FolderInfo<Xml.Model.Net.Resources.FileInfo>> LoadRemoteLayoutsAsync()
		{
			var connection = new Connection(this.LayoutsUri.AbsoluteUri);
			using (var stream = await connection.GetStreamAsync(default(CancellationToken)))
				this.RemoteLayouts = XmlHelper.CreateObjectFromStream<FolderInfo<Xml.Model.Net.Resources.FileInfo>>(stream);
			return this.RemoteLayouts;
		}

		public void SaveLocalDefs()
		{
			// The ?. operator skips the write when the list is null, but the reload below still
			// runs.
			this.LocalDefs?.Save(DEFS_XML_FILE_PATH);
			// The reload comes after the save so that the DEF file manager reads the file that was
			// just written.
			this.ApplicationModel.ProtocolService.DEFFileManager.ReloadLocalDefs();
		}
		public void SaveLocalCalibrations()
		{
			this.LocalCalibrations?.Save(CALIBRATIONS_XML_FILE_PATH);
		}
		public void SaveLocalLayouts()
		{
			this.LocalLayouts?.Save(LAYOUTS_XML_FILE_PATH);
		}

		/// <summary>
		/// Both conversions delegate to static helpers on FileInfo, so entries and callers share
		/// one mapping between OS and resource paths.
		/// </summary>
		public string ToResourcePath(string osPath)
		{
			return Xml.Model.Net.Resources.FileInfo.ToResourcePath(osPath);
		}
		public string ToOsPath(string resourcePath)
		{
			return Xml.Model.Net.Resources.FileInfo.ToOsPath(resourcePath);
		}

		/// <summary>
		/// Looks up the resource path in both the local and the embedded layout lists. It returns
		/// an embedded resource source or an on-disk file source, depending on which copy is
		/// preferred.
		/// </summary>
		public ISource FindLayoutByPath(string resourcePath)
		{
			ISource source = null;

			var localFileInfo = this.LocalLayouts?.GetFileByPath(resourcePath);
			var assemblyFileInfo = this.AssemblyLayouts.GetFileByPath(resourcePath);

			if (assemblyFileInfo != null && localFileInfo != null)
			{
				// When both copies are listed, the embedded one wins only if it compares greater
				// than the local entry. Equal or lower results prefer the disk copy.
				if (assemblyFileInfo.CompareTo(localFileInfo) > 0)
				{
					source = new ResourceSource(assemblyFileInfo.AbsolutePath);
				}
				else
				{
					// The local entry's OSPath is relative to the layouts folder. If that file is
					// no longer on disk, the embedded copy is used instead.
					var path = Path.Combine(LAYOUTS_FOLDER_PATH, localFileInfo.OSPath);

					if (File.Exists(path))
						source = new FileSource(path);
					else
						source = new ResourceSource(assemblyFileInfo.AbsolutePath);
				}
			}
			else if (assemblyFileInfo != null)
			{
				source = new ResourceSource(assemblyFileInfo.AbsolutePath);
			}

			// Returns null whenever the path has no embedded entry, even if the local list
			// contains it.
			return source;
		}
	}
}
