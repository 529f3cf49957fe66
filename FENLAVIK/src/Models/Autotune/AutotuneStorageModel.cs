/*
 * Holds autotune settings (ranges for RPM, MAP and TPS, stepping rates, error limits and a set of
 * ids) as public fields that XmlSerializer maps to fixed element names. Load by path checks that
 * the file exists, opens it and hands the stream to the stream overload, which deserializes it
 * through XmlHelper. Save writes the fields back the same way. Failures in either direction are
 * logged and reported as null from Load or false from Save, not thrown.
 */
using FENLAVIK.Util.Log;
using FENLAVIK.Util.Xml;
using System;
using System.IO;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Autotune
{
    /// <summary>
    /// The root and element names fix the XML layout, so a field can be renamed in code without
    /// breaking saved files as long as its ElementName stays the same.
    /// </summary>
    [XmlRoot(ElementName = "AutotuneStorageModel")]
    public class AutotuneStorageModel
    {
        private static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        [XmlElement(ElementName = "RPM_Min")]
        public float RpmMin;
        [XmlElement(ElementName = "RPM_Max")]
        public float RpmMax;
        [XmlElement(ElementName = "MAP_Min")]
        public float MapMin;
        [XmlElement(ElementName = "MAP_Max")]
        public float MapMax;
        [XmlElement(ElementName = "TPS_Min")]
        public float TpsMin;
        [XmlElement(ElementName = "TPS_Max")]
        public float TpsMax;
        [XmlElement(ElementName = "Steps_Per_Second")]
        public float StepsPerSecond;
        [XmlElement(ElementName = "Step_Size")]
        public float StepSize;
        [XmlElement(ElementName = "Max_Neighbor_Variation")]
        public float MaxNeighborVariation;
        [XmlElement(ElementName = "Max_Cell_Center_Err")]
        public float MaxCellCenterErr;
        [XmlElement(ElementName = "AFR_Err_Deadband")]
        public float AfrErrDeadband;
        [XmlElement(ElementName = "RPM_Id")]
        public ushort RpmId;
        [XmlElement(ElementName = "TPS_Id")]
        public ushort TpsId;
        [XmlElement(ElementName = "MAP_Id")]
        public ushort MapId;
        [XmlElement(ElementName = "AFR_Err_Id")]
        public ushort AfrErrId;
        [XmlElement(ElementName = "Fueling_Table_Id")]
        public ushort FuelingTableId;

        public static AutotuneStorageModel Load(string path)
        {
            if (File.Exists(path) == false)
            {
                Logger.LogError("AutotuneStorageModel:Load:File does not exist [" + path + "].");
                return null;
            }

            try
            {
                using (Stream stream = File.OpenRead(path))
                {
                    // The stream overload disposes the stream itself, and the enclosing using then
                    // disposes it a second time, which Stream permits.
                    return Load(stream);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("AutotuneStorageModel:Load:Exception from file:" + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Takes ownership of the stream: it is disposed when this returns, whether deserialization
        /// succeeded or threw, so callers must not use it afterwards. Any exception gives null.
        /// </summary>
        public static AutotuneStorageModel Load(Stream stream)
        {
            AutotuneStorageModel model = null;

            try
            {
                using (stream)
                {
                    model = XmlHelper.CreateObject<AutotuneStorageModel>(stream);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("AutotuneStorageModel:Load:Exception loading from stream:" + e.ToString());
            }

            return model;
        }

        /// <summary>
        /// Returns true only when XmlHelper.CreateXML completes without throwing; any exception is
        /// logged and gives false.
        /// </summary>
        public bool Save(string path)
        {
            try
            {
                XmlHelper.CreateXML(this, path);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogError("AutotuneStorageModel:Save:Exception saving model:" + e.ToString());
                return false;
            }
        }
    }

}
