/*
 * Indexes every file in a DEF folder by the device information that is parsed from it when the
 * manager is constructed. GetDEFFile loads the full model of the first indexed file compatible
 * with the given information. AddDEFFile writes a model into the folder only if no compatible DEF
 * is already indexed, and then adds it to the index.
 */
using FENLAVIK.Lib;
using FENLAVIK.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FENLAVIK.Controllers
{
  public class DEFFileManager
  {
    /// <summary>
    /// Default location under the machine-wide common application data folder.
    /// </summary>
    private static readonly string DEFS_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Contoso Instruments Corp\\FENLAVIK\\defs\\";

    #region Properties
    private string FolderPath { get; set; }

    private Dictionary<string, DeviceDataInformationModel> DeviceDataInformationModels { get; set; }
    #endregion

    #region Methods
    public DEFFileManager() : this(DEFS_FOLDER)
    {
    }

    /// <summary>
    /// A missing folder throws. Each file is parsed, and a file that is not XML makes XElement.Load
    /// throw; a file without the information element is indexed with null, which both lookups skip.
    /// </summary>
    public DEFFileManager(string folderPath)
    {
      if (!Directory.Exists(folderPath))
      {
        throw new ArgumentException("Directory " + folderPath + " could not be opened");
      }
      DeviceDataInformationModels = new Dictionary<string, DeviceDataInformationModel>();
      FolderPath = folderPath;

      foreach (string file in Directory.EnumerateFiles(folderPath))
      {
        DeviceDataInformationModels.Add(file, ExtractInformationModelFromDEF(file));
      }
    }

    private DeviceDataInformationModel ExtractInformationModelFromDEF(string filename)
    {
      XElement DeviceInfoElement = XElement.Load(filename).Elements("DeviceDataInformationModel").FirstOrDefault();
      if (DeviceInfoElement != null)
      {
        return XmlHelper.CreateObject<DeviceDataInformationModel>(DeviceInfoElement.ToString());
      }
      return null;
    }

    /// <summary>
    /// Dictionary enumeration order is not defined, so with several compatible DEFs any of them may
    /// be returned. Each call loads a new model from disk.
    /// </summary>
    public DeviceDataModel GetDEFFile(DeviceDataInformationModel DEFFileInfo)
    {
      foreach(KeyValuePair<string,DeviceDataInformationModel> item in DeviceDataInformationModels)
      {
        if(item.Value != null && item.Value.IsCompatibleWithECU(DEFFileInfo))
        {
          return new DeviceDataModel(item.Key);
        }
      }

      return null;
    }

    public void AddDEFFile(DeviceDataModel DeviceDataModel)
    {
      string fullPath;
      foreach (KeyValuePair<string, DeviceDataInformationModel> item in DeviceDataInformationModels)
      {
        if (item.Value != null && item.Value.IsCompatibleWithECU(DeviceDataModel.VersionInformation))
        {
          return;
        }
      }

      // Only one "Copy_" name is tried, so an existing Copy_ file with that name is overwritten.
      fullPath = FolderPath + "\\" + DeviceDataModel.GetFileName();
      if (File.Exists(fullPath))
      {
        fullPath = FolderPath + "\\Copy_" + DeviceDataModel.GetFileName();
      }

      DeviceDataModel.SaveToFile(fullPath);
      // The indexer adds the entry or replaces an existing one at that path.
      DeviceDataInformationModels[fullPath] = DeviceDataModel.VersionInformation;
    }
    #endregion
  }
}
