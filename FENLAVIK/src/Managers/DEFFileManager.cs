using FENLAVIK.Comms;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.UI.Model.Resources;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FENLAVIK.Managers
{
    /// <summary>
    /// Knows every device definition (DEF): the custom ones in the user's defs folder, the
    /// downloaded ones listed in the local catalogue, and the ones bundled in the assembly, looked
    /// up in that order. A DEF serves a device or calibration when its version information is the
    /// base model for it.
    /// </summary>
    public class DEFFileManager : IDEFFileManager
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        private readonly ProtocolService protocolService;
        private readonly IResourcesModel resourcesModel;

        private List<Tuple<ISource, DeviceDataInformationModel>> AssemblyDefs { get; set; } = new List<Tuple<ISource, DeviceDataInformationModel>>();
        private List<Tuple<ISource, DeviceDataInformationModel>> LocalDefs { get; set; } = new List<Tuple<ISource, DeviceDataInformationModel>>();
        private List<Tuple<ISource, DeviceDataInformationModel>> CustomDefs { get; set; } = new List<Tuple<ISource, DeviceDataInformationModel>>();

        public DEFFileManager(ProtocolService protocolService, IResourcesModel resourcesModel)
        {
            this.protocolService = protocolService;
            this.resourcesModel = resourcesModel;
            Reload();
        }

        public void Reload()
        {
            ReloadAssemblyDefs();
            ReloadLocalDefs();
            ReloadCustomDefs();
        }

        public void ReloadAssemblyDefs()
        {
            AssemblyDefs = Index(resourcesModel?.AssemblyDefs?.ListFiles(true).Select(file => (ISource)new ResourceSource(file.AbsolutePath)));
        }

        public void ReloadLocalDefs()
        {
            LocalDefs = Index(resourcesModel?.LocalDefs?.ListFiles(true).Select(file => (ISource)new FileSource(Path.Combine(Defaults.RESOURCES_FOLDER_PATH, file.OSPath))));
        }

        public void ReloadCustomDefs()
        {
            CustomDefs = Directory.Exists(Defaults.USER_DEFS_FOLDER_PATH)
                ? Index(Directory.GetFiles(Defaults.USER_DEFS_FOLDER_PATH, "*" + Defaults.DEF_EXTENSION).Select(file => (ISource)new FileSource(file)))
                : new List<Tuple<ISource, DeviceDataInformationModel>>();
        }

        /// <summary>
        /// Makes the DEF known from now on, ahead of all others.
        /// </summary>
        public void AddDeviceDataModel(ISource source)
        {
            CustomDefs.InsertRange(0, Index(new[] { source }));
        }

        /// <summary>
        /// A new model read from the DEF for targetInfo: a DEF of the same model first, else a
        /// generic one; null when none fits.
        /// </summary>
        public DeviceDataModel GetDeviceDataModel(DeviceDataInformationModel targetInfo)
        {
            if (targetInfo == null)
            {
                return null;
            }
            var all = CustomDefs.Concat(LocalDefs).Concat(AssemblyDefs).ToList();
            var def = all.FirstOrDefault(d => d.Item2.IsBaseModelFor(targetInfo, false))
                ?? all.FirstOrDefault(d => d.Item2.IsBaseModelFor(targetInfo, true));
            return def == null ? null : new DeviceDataModel(protocolService, def.Item1);
        }

        /// <summary>
        /// Reads the calibration and adapts it to its DEF. Without a DEF the result holds only the
        /// calibration's version information.
        /// </summary>
        public CalibrationLoadResult LoadCalibrationDataModel(ISource source)
        {
            var calibration = new DeviceDataModel(protocolService, source);
            calibration.UpdateCalibrationSource(source);

            var def = GetDeviceDataModel(calibration.VersionInformation);
            if (def == null)
            {
                Logger.LogWarning("{0}:{1}:No DEF for calibration {2}", nameof(DEFFileManager), nameof(LoadCalibrationDataModel), source.Path);
                return new CalibrationLoadResult(calibration.VersionInformation, null);
            }
            calibration.CompatibilityReport = def.AssessAndAdaptCalibrationFile(calibration);
            return new CalibrationLoadResult(calibration.VersionInformation, calibration);
        }

        private static List<Tuple<ISource, DeviceDataInformationModel>> Index(IEnumerable<ISource> sources)
        {
            var result = new List<Tuple<ISource, DeviceDataInformationModel>>();
            foreach (var source in sources ?? Enumerable.Empty<ISource>())
            {
                try
                {
                    using (var stream = source.Open())
                    {
                        var element = XElement.Load(stream).Element("DeviceDataInformationModel");
                        if (element != null)
                        {
                            result.Add(Tuple.Create(source, XmlHelper.CreateObject<DeviceDataInformationModel>(element.ToString())));
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Cannot read DEF {2}:{3}", nameof(DEFFileManager), nameof(Index), source.Path, e.Message);
                }
            }
            return result;
        }
    }
}
