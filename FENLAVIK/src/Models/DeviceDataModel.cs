/*
 * Holds one ECU definition as three dictionaries of data links, tables and drivers keyed by ushort
 * id. They are filled from an XML stream while the object is built and written back to XML by
 * SaveToFile. Every loaded model receives the shared ProtocolService, and tables are connected to
 * this model while loading, so data links must be read before them. AssessAndAdaptCalibrationFile
 * takes a second instance loaded from a calibration file, strips or adapts its entries to match
 * this one, and gathers the findings in a DeviceDataModelComparisonReport. The lookup, hashing and
 * category methods all read the same three dictionaries.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.IO;
using FENLAVIK.Models.Calibrations;
using FENLAVIK.Models.Calibrations.Source;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Models.Reports;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using static FENLAVIK.Models.Data.DataModel;

namespace FENLAVIK.Models
{

    public class DeviceDataModel
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Name of the root element SaveToFile writes; LoadXML never checks the root's name and
        /// only reads its child elements.
        /// </summary>
        private static readonly String rootElement = "ecu";
        private static readonly String deviceDataInformationRootElement = "DeviceDataInformationModel";
        private static readonly String calibrationNotesRootElement = "CalibrationNotes";
        private static readonly String dataLinksRootElement = "links";
        private static readonly String tablesRootElement = "tables";
        private static readonly String driversRootElement = "drivers";

        public static readonly string CALIBRATION_FILE_EXTENSION = "mecal";
        public static readonly string DEF_FILE_EXTENSION = "medef";

        /// <summary>
        /// AssessAndAdaptCalibrationFile writes this id into a driver's input or output link slot
        /// when the link that slot names is no longer in the calibration file; DummyDataLink looks
        /// the same id up in AllDataLinks.
        /// </summary>
        public ushort DUMMY_DATA_LINK_ID = 3000;

        public CalibrationNotes Notes {get; private set;} = new CalibrationNotes();

        public ISource Source { get; private set; }
        public ISource CalibrationSource { get; private set; }

        public DeviceDataModelComparisonReport CompatibilityReport;

        public Dictionary<ushort, DataLinkModel> AllDataLinks { get; private set; }
        public Dictionary<ushort, TableModel> AllTables { get; private set; }
        public Dictionary<ushort, DriverModel> AllDrivers { get; private set; }

        public String ECU_UUID { get; set; }

        public DeviceDataInformationModel VersionInformation { get; private set; }
        public FENLAVIK.Models.Calibrations.PasswordProtectionState PasswordProtectionState { get; private set; }

        /// <summary>
        /// Indexes the dictionary directly, so it throws KeyNotFoundException when no data link
        /// with DUMMY_DATA_LINK_ID was loaded, rather than returning null as GetDataLink does.
        /// </summary>
        public DataLinkModel DummyDataLink
        {
            get
            {
                return AllDataLinks[DUMMY_DATA_LINK_ID];
            }
        }

        /// <summary>
        /// Handed to every data link, table and driver that LoadXML creates.
        /// </summary>
        private ProtocolService ProtocolService { get; set; }

        /// <summary>
        /// Parses the whole source during construction. The stream from source.Open is disposed as
        /// soon as Load returns, and any load exception escapes the constructor.
        /// </summary>
        public DeviceDataModel(ProtocolService protocolService, ISource source)
        {
            this.ProtocolService = protocolService;
            this.Source = source;

            using (var stream = source.Open())
            {
                this.Load(stream);
            }
        }

        /// <summary>
        /// Replaces all three dictionaries with fresh ones before reading, so a call discards
        /// anything loaded earlier. The links, tables and drivers child elements must exist:
        /// Element returns null for a missing one, and the Elements call on it then throws.
        /// </summary>
        private void LoadXML(XElement root)
        {
            this.AllDataLinks = new Dictionary<ushort, DataLinkModel>();
            this.AllTables = new Dictionary<ushort, TableModel>();
            this.AllDrivers = new Dictionary<ushort, DriverModel>();

            // If several information elements are present, the last one wins. With none,
            // VersionInformation keeps its previous value, which is null on the first load.
            foreach (XElement deviceDataInformationElement in root.Elements(deviceDataInformationRootElement))
            {
                this.VersionInformation = Util.Xml.XmlHelper.CreateObject<DeviceDataInformationModel>(deviceDataInformationElement.ToString());
            }

            // Without a notes element, Notes keeps the empty CalibrationNotes created by its
            // initializer.
            foreach (var item in root.Elements(calibrationNotesRootElement))
            {
                this.Notes = Util.Xml.XmlHelper.CreateObject<CalibrationNotes>(item.ToString());
            }

            // A duplicate id makes Dictionary.Add throw; the exception is logged and rethrown, so
            // the whole load fails.
            foreach (XElement dataLinkElement in root.Element(dataLinksRootElement).Elements("DataLinkModel"))
            {
                try
                {
                    DataLinkModel dataLinkModel = Util.Xml.XmlHelper.CreateObject<DataLinkModel>(dataLinkElement.ToString());
                    dataLinkModel.ProtocolService = this.ProtocolService;
                    this.AllDataLinks.Add(dataLinkModel.Id, dataLinkModel);
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", "DeviceDataModel", "LoadXML", Environment.NewLine, e.ToString());
                    throw;
                }
            }

            // Tables are read after data links so that ConnectLinks, given this model, sees
            // AllDataLinks already filled. Moving this loop above the data-link loop would change
            // what it finds.
            foreach (XElement tableElement in root.Element(tablesRootElement).Elements("TableModel"))
            {
                try
                {
                    TableModel tableModel = Util.Xml.XmlHelper.CreateObject<TableModel>(tableElement.ToString());
                    tableModel.ProtocolService = this.ProtocolService;
                    tableModel.ConnectLinks(this);
                    this.AllTables.Add(tableModel.Id, tableModel);
                }
                catch (ArgumentException e)
                {
                    // An ArgumentException, which includes a duplicate table id from
                    // Dictionary.Add, is only logged. That table is dropped and loading continues,
                    // unlike in the data-link and driver loops.
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", "DeviceDataModel", "LoadXML", Environment.NewLine, e.ToString());
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", "DeviceDataModel", "LoadXML", Environment.NewLine, e.ToString());
                    throw;
                }
            }

            foreach (XElement driverModelElement in root.Element(driversRootElement).Elements("DriverModel"))
            {
                try
                {
                    DriverModel driverModel = Util.Xml.XmlHelper.CreateObject<DriverModel>(driverModelElement.ToString());
                    driverModel.ProtocolService = this.ProtocolService;
                    this.AllDrivers.Add(driverModel.Id, driverModel);
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", "DeviceDataModel", "LoadXML", Environment.NewLine, e.ToString());
                    throw;
                }
            }
        }

        private void Load(Stream stream)
        {
            // XElement.Load reads the entire stream and throws on malformed XML before LoadXML
            // touches any dictionary.
            XElement xml = XElement.Load(stream);
            this.LoadXML(xml);
            Logger.LogInfo("{0}:{1}:Loaded DeviceDataModel from a stream.", "DeviceDataModel", "DeviceDataModel");    
        }

        /// <summary>
        /// Builds ProductName_ModelName_Version_, then the local time as year, month, day, hour and
        /// minute separated by underscores, then .mecal. For product A, model B and version 1, the
        /// name starts A_B_1_ and ends .mecal. Two calls within the same minute return the same
        /// name, and VersionInformation must be set.
        /// </summary>
        public String GetBackupCalibrationFileName()
        {
            return VersionInformation.ProductName + "_"
                + VersionInformation.ModelName + "_"
                + VersionInformation.Version
                + DateTime.Now.ToString("_yyyy_MM_dd_HH_mm") + "."
                + CALIBRATION_FILE_EXTENSION;
        }

        public String GetCalibrationFileName()
        {
            // Default to a backup file using default naming convention, if calibration source is null
            return CalibrationSource != null ? CalibrationSource.Path : this.GetBackupCalibrationFileName();
        }

        /// <summary>
        /// Writes to the fixed default backup path, replacing any file already there.
        /// </summary>
        public Boolean SaveToBackupFile()
        {
            return this.SaveToFile(FENLAVIK.Util.Config.Defaults.BACKUP_CALIBRATION_FILE_PATH);
        }

        /// <summary>
        /// Returns true once the XML is written and false when building or saving it throws. The
        /// error is logged, and the writer is closed in either case.
        /// </summary>
        public Boolean SaveToFile(String path)
        {
            // Runs before the try block, so a failure to create the directory propagates to the
            // caller instead of producing false.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            
            Logger.LogInfo("{0}:{1}:Saving current data to file  {2}", "DeviceDataModel", "SaveToFile", path);
            StreamWriter streamWriter = null;
            try
            {
                // Creates the file or truncates an existing one, so a failure later in the try
                // leaves a partial or empty file at path.
                streamWriter = new StreamWriter(path);

                // Sections are written as information, notes, links, drivers, tables. LoadXML
                // finds each section by name, so this order need not match the order in which it
                // reads them.
                XElement root = new XElement(rootElement);

                root.Add(Util.Xml.XmlHelper.ToXElement(VersionInformation));
                root.Add(Util.Xml.XmlHelper.ToXElement(this.Notes));

                XElement dataLinks = new XElement(dataLinksRootElement);
                foreach (DataLinkModel dataLinkModel in this.AllDataLinks.Values.ToArray())
                {
                    dataLinks.Add(Util.Xml.XmlHelper.ToXElement(dataLinkModel));
                }
                root.Add(dataLinks);

                XElement drivers = new XElement(driversRootElement);
                foreach (var driverModel in this.AllDrivers.Values.ToArray())
                {
                    drivers.Add(Util.Xml.XmlHelper.ToXElement(driverModel));
                }
                root.Add(drivers);

                XElement tables = new XElement(tablesRootElement);
                foreach (var tableModel in this.AllTables.Values.ToArray())
                {
                    tables.Add(Util.Xml.XmlHelper.ToXElement(tableModel));
                }
                root.Add(tables);

                root.Save(streamWriter);

                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error in creating XML. Exception:{2}{3}", "DeviceDataModel", "SaveToFile", Environment.NewLine, e.ToString());
                return false;
            }
            finally
            {
                if (streamWriter != null) streamWriter.Close();
            }
        }

        /// <summary>
        /// Delegates to the version information. The callee may write mismatch text into
        /// reportString, which AssessAndAdaptCalibrationFile copies into its report.
        /// </summary>
        public Boolean IsCompatibleWithCalibration(DeviceDataModel calibrationModel, ref String reportString)
        {
            return this.VersionInformation.IsCompatibleWithCalibration(calibrationModel.VersionInformation, ref reportString);
        }

        public void UpdateVersionInformation(DeviceDataInformationModel otherInformationModel)
        {
            // The replacement happens only when the current information is a base model for the
            // given one; otherwise the call changes nothing.
            if (this.VersionInformation.IsBaseModelFor(otherInformationModel, true)) this.VersionInformation = otherInformationModel;
        }

        public void UpdatePasswordStateInformation(PasswordProtectionState newPwState)
        {
            this.PasswordProtectionState = newPwState;
        }

        public void UpdateCalibrationSource(ISource calibration)
        {
            this.CalibrationSource = calibration;
        }

        public void UpdateNotes(CalibrationNotes notes)
        {
            this.Notes = notes;
        }

        /// <summary>
        /// Changes the calibrationFile argument in place and returns a fresh report. If the version
        /// check fails, it returns at once with the mismatch text and leaves calibrationFile
        /// untouched. Otherwise it removes entries the ECU lacks, drops incompatible data links and
        /// tables, adapts incompatible drivers, redirects their missing link ids, and lists each
        /// affected driver and table by name under a heading added once.
        /// </summary>
        public DeviceDataModelComparisonReport AssessAndAdaptCalibrationFile(DeviceDataModel calibrationFile)
        {
            DeviceDataModelComparisonReport comparisonReport = new DeviceDataModelComparisonReport();

            String disParityReport = "";
            comparisonReport.Compatible = IsCompatibleWithCalibration(calibrationFile, ref disParityReport);

            // The mismatch text is added whenever the version check wrote anything, even when the
            // result is compatible.
            if (disParityReport != String.Empty)
            {
                comparisonReport.ComparisonResults.Add("\nMismatch found (Calibration File / Connected ECU):");
                comparisonReport.ComparisonResults.Add(disParityReport);
            }

            if (!comparisonReport.Compatible)
            { 
                return comparisonReport;
            }

            bool revertToDefault;
            ///  Remove from the CalibrationFile the DataLinks not present in the ECU
            List<ushort> dataLinksIdsToRemoveFromCalFile = new List<ushort>();
            // Ids are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws InvalidOperationException; tables and drivers use the
            // same pattern. Since GetDataLink returns null for id 0, a calibration entry keyed 0
            // is always removed.
            foreach (KeyValuePair<ushort, DataLinkModel> dataLink in calibrationFile.AllDataLinks)
            {
                if (GetDataLink(dataLink.Key) == null)
                {
                    dataLinksIdsToRemoveFromCalFile.Add(dataLink.Key);
                }
            }

            foreach (KeyValuePair<ushort, DataLinkModel> dataLink in AllDataLinks)
            {
                if (calibrationFile.GetDataLink(dataLink.Key) == null)
                {
                    dataLinksIdsToRemoveFromCalFile.Add(dataLink.Key);
                }
            }

            foreach (ushort id in dataLinksIdsToRemoveFromCalFile)
            {
                calibrationFile.AllDataLinks.Remove(id);
            }

            ///  Remove from the CalibrationFile the Tables not present in the ECU
            List<ushort> tablesIdsToRemoveFromCalFile = new List<ushort>();
            foreach (KeyValuePair<ushort, TableModel> tableModel in calibrationFile.AllTables)
            {
                if (GetTableModel(tableModel.Key) == null)
                {
                    tablesIdsToRemoveFromCalFile.Add(tableModel.Key);
                }
            }

            foreach (KeyValuePair<ushort, TableModel> tableModel in AllTables)
            {
                if (calibrationFile.GetTableModel(tableModel.Key) == null)
                {
                    tablesIdsToRemoveFromCalFile.Add(tableModel.Key);
                }
            }

            foreach (ushort id in tablesIdsToRemoveFromCalFile)
            {
                calibrationFile.AllTables.Remove(id);
            }

            ///  Remove from the CalibrationFile the Drivers not present in the ECU
            List<ushort> driversIdsToRemoveFromCalFile = new List<ushort>();
            foreach (KeyValuePair<ushort, DriverModel> driverModel in calibrationFile.AllDrivers)
            {
                if (GetDriverModel(driverModel.Key) == null)
                {
                    driversIdsToRemoveFromCalFile.Add(driverModel.Key);
                }
            }

            foreach (KeyValuePair<ushort, DriverModel> driverModel in AllDrivers)
            {
                if (calibrationFile.GetDriverModel(driverModel.Key) == null)
                {
                    driversIdsToRemoveFromCalFile.Add(driverModel.Key);
                }
            }

            foreach (ushort id in driversIdsToRemoveFromCalFile)
            {
                calibrationFile.AllDrivers.Remove(id);
            }

            // Data links are pruned before drivers are checked, so a driver slot that named a link
            // dropped here is redirected to the dummy id further down.
            foreach (var datalink in this.AllDataLinks)
            {
                var edLink = datalink.Value;
                var calLink = calibrationFile.GetDataLink(edLink.Id);
                if (calLink != null && !edLink.GetComparisonReport(calLink).Compatible)
                {
                    comparisonReport.Compatible = true;
                    calibrationFile.AllDataLinks.Remove(edLink.Id);
                }
            }
            // revertToDefault marks a driver for the report. It is set when the calibration file
            // lacks the driver, when the two disagree and the calibration copy is adapted to the
            // ECU one, or when any editable link slot had to be redirected.
            foreach (var driverModel in this.AllDrivers)
            {
                revertToDefault = false;
                var driverFromECU = driverModel.Value;
                var driverFromCalFile = calibrationFile.GetDriverModel(driverFromECU.Id);
                if (driverFromCalFile != null)
                {
                    driverFromECU.GetComparisonReport(driverFromCalFile);
                }
                if (driverFromCalFile == null)
                {
                    revertToDefault = true;
                }
                else if (driverFromECU.GetComparisonReport(driverFromCalFile).Compatible == false)
                {
                    driverFromCalFile.AdaptTo(driverFromECU);
                    comparisonReport.Compatible = true;
                    revertToDefault = true;
                }

                if (driverFromCalFile != null)
                {
                    // Only slots the ECU driver marks as editable are checked, and a slot holding
                    // 0 also counts as missing because GetDataLink returns null for it. For input
                    // ids 5 and 7 where link 7 was removed, the array becomes 5 and
                    // DUMMY_DATA_LINK_ID, and the driver is listed.
                    if (driverFromECU.EditableInputs)
                    {
                        for(int idLinkIndex = 0; idLinkIndex < driverFromCalFile.InputLinkIds.Length;idLinkIndex++)
                        {
                            var idLink = driverFromCalFile.InputLinkIds[idLinkIndex];
                            if(calibrationFile.GetDataLink(idLink)==null){
                                driverFromCalFile.InputLinkIds[idLinkIndex] = DUMMY_DATA_LINK_ID;
                                revertToDefault = true;
                            }
                        }
                    }
                    if (driverFromECU.EditableOutputs)
                    {
                        for (int idLinkIndex = 0; idLinkIndex < driverFromCalFile.OutputLinkIds.Length; idLinkIndex++)
                        {
                            var idLink = driverFromCalFile.OutputLinkIds[idLinkIndex];
                            if (calibrationFile.GetDataLink(idLink)==null)
                            {
                                driverFromCalFile.OutputLinkIds[idLinkIndex] = DUMMY_DATA_LINK_ID;
                                revertToDefault = true;
                            }
                        }
                    }
                }

                if (revertToDefault == true)
                {
                    // DriverErrors doubles as a once-only flag, so the heading appears just before
                    // the first listed driver.
                    if (!comparisonReport.DriverErrors)
                    {
                        comparisonReport.DriverErrors = true;
                        comparisonReport.ComparisonResults.Add("Drivers that will need checking:");
                    }
                    comparisonReport.ComparisonResults.Add("\t• " + (driverModel.Value as DataModel).Name);
                }
            }
            // A table missing from the calibration file is listed. A table whose comparison is
            // incompatible is also removed from the calibration file and listed.
            foreach (var tableModel in this.AllTables)
            {
                revertToDefault = false;
                var tableFromECU = tableModel.Value;
                var tableFromCalFile = calibrationFile.GetTableModel(tableFromECU.Id);
                if (tableFromCalFile == null)
                {
                    revertToDefault = true;
                }
                else if (tableFromECU.GetComparisonReport(tableFromCalFile).Compatible == false)
                {
                    comparisonReport.Compatible = true;
                    calibrationFile.AllTables.Remove(tableFromECU.Id);
                    revertToDefault = true;
                }
                if (revertToDefault == true)
                {
                    
                    // TableErrors plays the same once-only role for the table heading, which
                    // starts with a newline to separate it from the driver list.
                    if (!comparisonReport.TableErrors)
                    {
                        comparisonReport.TableErrors = true;
                        comparisonReport.ComparisonResults.Add("\nTables that will need checking:");
                    }
                    comparisonReport.ComparisonResults.Add("\t• " + (tableModel.Value as DataModel).Name);
                }
            }


            return comparisonReport;
        }

        /// <summary>
        /// Linear scan that returns every data link whose Category equals the argument, in
        /// dictionary enumeration order, or an empty list when none match. The table and driver
        /// versions below work the same way.
        /// </summary>
        public List<DataLinkModel> getDataLinksForCategory(Category category, bool unique = false)
        {
            List<DataLinkModel> returnVal = new List<DataLinkModel>();
            foreach(KeyValuePair<ushort, DataLinkModel> dataModel in this.AllDataLinks) {
                if(dataModel.Value.Category == category) {
                    returnVal.Add(dataModel.Value);
                }
            }
            return returnVal;
        }
        public List<TableModel> getTablesForCategory(Category category, bool unique = false)
        {
            List<TableModel> returnVal = new List<TableModel>();
            foreach (KeyValuePair<ushort, TableModel> dataModel in this.AllTables)
            {
                if (dataModel.Value.Category == category)
                {
                    returnVal.Add(dataModel.Value);
                }
            }
            return returnVal;
        }
        public List<DriverModel> getDriversForCategory(Category category, bool unique = false)
        {
            List<DriverModel> returnVal = new List<DriverModel>();
            foreach (KeyValuePair<ushort, DriverModel> dataModel in this.AllDrivers)
            {
                if (dataModel.Value.Category == category)
                {
                    returnVal.Add(dataModel.Value);
                }
            }
            return returnVal;
        }

        /// <summary>
        /// With no argument, returns every table id followed by every driver id, and no data link
        /// ids. With a map of id to hash, returns each key that names a known data link, table or
        /// driver whose local hash differs from the given value; unknown keys are skipped. For a
        /// map holding 10 to 0x1234, where table 10 hashes to 0x5678, the result is just 10.
        /// </summary>
        public List<ushort> GetIdsToBeLoaded(Dictionary<ushort, ushort> Hashes = null)
        {
            List<ushort> returnVal = new List<ushort>();

            if (Hashes == null)
            {
                returnVal.AddRange(this.AllTables.Values.Select(x => x.Id));
                returnVal.AddRange(this.AllDrivers.Values.Select(x => x.Id));
            }
            else
            {
                foreach (ushort id in Hashes.Keys)
                {
                    if (GetDataModelId(id) != null && GetHashForId(id) != Hashes[id])
                    {
                        returnVal.Add(id);
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Concatenates each driver's hash and then each table's hash as two bytes apiece, in
        /// BitConverter's machine byte order and dictionary enumeration order, and returns the CRC
        /// of that byte sequence; data links are left out. On a little-endian machine, hashes
        /// 0x1234 and 0xABCD give bytes 34 12 CD AB, so changing either ordering changes the
        /// result.
        /// </summary>
        public ushort GetOverallHash()
        {
            List<byte> hashes = new List<byte>();
            foreach (DriverModel driverModel in this.AllDrivers.Values)
            {
                ushort hash = driverModel.GetHash();
                hashes.AddRange(BitConverter.GetBytes(hash));
            }
            foreach (TableModel tableModel in this.AllTables.Values)
            {
                ushort hash = tableModel.GetHash();
                hashes.AddRange(BitConverter.GetBytes(hash));
            }

            return MessageFrame.ComputeCrc(hashes.ToArray());
        }

        /// <summary>
        /// Returns 0 when no entity has this id, id 0 included, because GetDataModelId then yields
        /// null and the resulting NullReferenceException is caught. An exception thrown inside
        /// GetHash also gives 0.
        /// </summary>
        public ushort GetHashForId(ushort id)
        {
            try
            {
                return GetDataModelId(id).GetHash();
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Id 0 is treated as no link and returns null without consulting the dictionary, and an
        /// unknown id also gives null. GetTableModel and GetDriverModel follow the same rule.
        /// </summary>
        public DataLinkModel GetDataLink(ushort id)
        {
            if (id == 0) return null;

            DataLinkModel dataLink;
            if (AllDataLinks.TryGetValue(id, out dataLink))
            {
                return dataLink;
            }
            else return null;
        }

        public TableModel GetTableModel(ushort id)
        {
            if (id == 0) return null;

            TableModel table;
            if (AllTables.TryGetValue(id, out table))
            {
                return table;
            }
            else return null;
        }

        public DriverModel GetDriverModel(ushort id)
        {
            if (id == 0) return null;

            DriverModel driver;
            if (AllDrivers.TryGetValue(id, out driver))
            {
                return driver;
            }
            else return null;
        }

        /// <summary>
        /// Searches links, then tables, then drivers and returns the first hit, so an id present in
        /// more than one dictionary resolves to the data link.
        /// </summary>
        public DataModel GetDataModelId(ushort id)
        {
            DataModel data = GetDataLink(id);
            if (data != null)
            {
                return data;
            }

            data = GetTableModel(id);
            if (data != null)
            {
                return data;
            }

            data = GetDriverModel(id);
            if (data != null)
            {
                return data;
            }

            return null;
        }

        /// <summary>
        /// Chooses the dictionary from the runtime type and returns Dictionary.Remove's result. It
        /// gives false when the id is absent, when the argument is null, or when it is none of the
        /// three types. Removal is by id alone, so a different object with the same id is removed
        /// too.
        /// </summary>
        public Boolean RemoveEntity(DataModel dataModel)
        {
            DataLinkModel dataLinkModel = dataModel as DataLinkModel;
            if (dataLinkModel != null)
            {
                return this.AllDataLinks.Remove(dataLinkModel.Id);
            }

            TableModel tableModel = dataModel as TableModel;
            if (tableModel != null)
            {
                return this.AllTables.Remove(tableModel.Id);
            }

            DriverModel driverModel = dataModel as DriverModel;
            if (driverModel != null)
            {
                return this.AllDrivers.Remove(driverModel.Id);
            }

            return false;
        }

        public List<TableModel> GetTablesOfType(TableType type)
        {
            List<TableModel> ret = new List<TableModel>();
            // ToArray copies the values first, so the result reflects the tables as they were when
            // the call began.
            foreach (TableModel tmp in this.AllTables.Values.ToArray())
            {
                if (tmp.Type == type)
                {
                    ret.Add(tmp);
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the first data link whose DataKey matches according to key.Equals, in
        /// enumeration order, or null for a null key or no match. GetTableModelForSource does the
        /// same over tables.
        /// </summary>
        public DataLinkModel GetDataLinkModelForSource(DataKey key)
        {
            DataLinkModel retVal = null;
            if (key != null)
            {
                foreach (DataLinkModel tmp in this.AllDataLinks.Values)
                {
                    if (key.Equals(tmp.DataKey))
                    {
                        retVal = tmp;
                        break;
                    }
                }
            }
            return retVal;
        }

        public TableModel GetTableModelForSource(DataKey key)
        {
            TableModel retVal = null;
            if (key != null)
            {
                foreach (TableModel tmp in this.AllTables.Values)
                {
                    if (key.Equals(tmp.DataKey))
                    {
                        retVal = tmp;
                        break;
                    }
                }
            }
            return retVal;
        }
    }
}
