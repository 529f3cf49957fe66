/*
 * Holds one driver definition read from XML: its configuration parameters, its input and output
 * names, and its data link ids. It packs this into a compact byte layout and reads that layout
 * back, then resolves the link ids into DataLinkModel objects. deserialize fills the counts and
 * arrays first and then calls connectLinks, so the link object arrays and numberOfSections always
 * follow the newly read ids. GetHash and serialize both read ConfigParams, InputLinkIds and
 * OutputLinkIds, so those arrays must be set, by XML or by connectLinks, before either is called.
 * GetComparisonReport and PartialImport check this driver against another DriverModel and copy
 * compatible parameters from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using FENLAVIK.Comms.Messages;

namespace FENLAVIK.Models
{
    /// <summary>
    /// An object describing a Driver. It is used to interface between the UI and the Firmware
    /// It is one of the top Models of the overall whole design definition.
    /// </summary>
    public class DriverModel : DataModel
    {
        /// <summary>
        /// Shown as the header of the comparison report, and compared with the other model's name
        /// ignoring case and surrounding spaces.
        /// </summary>
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// serialize and deserialize use this count, not ConfigParams.Length, so ConfigParams needs
        /// at least this many entries.
        /// </summary>
        [XmlElement(ElementName = "numberOfConfigs")]
        public byte NumberOfConfigs { get; set; }
        [XmlArray(ElementName = "configParams")]
        public DriverModelParam[] ConfigParams { get; set; }
        [XmlElement(ElementName = "numberOfOutputs")]
        public byte NumberOfOutputs { get; set; }
        [XmlElement(ElementName = "editableOutputs")]
        public bool EditableOutputs { get; set; }
        [XmlArray(ElementName = "outputNames")]
        public string[] OutputNames { get; set; }
        [XmlArray(ElementName = "outputLinkIds")]
        public UInt16[] OutputLinkIds { get; set; }
        [XmlElement(ElementName = "numberOfInputs")]
        public byte NumberOfInputs { get; set; }
        [XmlElement(ElementName = "editableInputs")]
        public bool EditableInputs { get; set; }
        [XmlArray(ElementName = "inputNames")]
        public string[] InputNames { get; set; }
        [XmlArray(ElementName = "inputHRTsUsed")]
        public bool[] InputHRTsUsed { get; set; }
        [XmlArray(ElementName = "inputHRTIds")]
        public UInt16[] InputHRTIds { get; set; }
        [XmlArray(ElementName = "inputLinkIds")]
        public UInt16[] InputLinkIds { get; set; }

        /// <summary>
        /// Recomputed by connectLinks as the number of ConfigParams whose SectionName is neither
        /// null nor empty.
        /// </summary>
        [XmlIgnore]
        public int numberOfSections;
        /// <summary>
        /// Filled by connectLinks only when EditableOutputs is true, and index i matches
        /// OutputLinkIds[i]; inputLinks works the same way for inputs.
        /// </summary>
        [XmlIgnore]
        public DataLinkModel[] outputLinks;
        [XmlIgnore]
        public DataLinkModel[] inputLinks;
        [XmlIgnore]
        public TableModel[] inputHRTs;

        /// <summary>
        /// Default constructor 
        /// </summary>
        public DriverModel()
            : base(typeof(DriverModel)) { }

        /// <summary>
        /// Deep copy.
        /// </summary>
        /// <returns>A new instance of the device model</returns>
        public DriverModel DeepCopy()
        {
            // MemberwiseClone is shallow, so only ConfigParams and its elements are new in the
            // copy, while the name, id and link arrays are shared with the original; a null
            // ConfigParams throws here.
            DriverModel _newDriver = (DriverModel)MemberwiseClone();
            _newDriver.ConfigParams = new DriverModelParam[ConfigParams.Length];
            for (int i = 0; i < ConfigParams.Length; ++i)
                _newDriver.ConfigParams[i] = ConfigParams[i].DeepCopy();
            return _newDriver;
        }

        /// <summary>
        /// Connects the Driver Links to its DataLinkModel definitions. Takes  as parameter a  list of the available DataLinks
        /// </summary>
        /// <param name="dataManager">A device if because each device has a unique list of Data Links</param>
        public void connectLinks(DeviceDataModel dataManager)
        {
            // Reset before counting so repeated calls do not add up; for example, section names
            // "A", null and "" give 1.
            numberOfSections = 0;
            for (int i = 0; i < ConfigParams.Length; ++i)
            {
                if (ConfigParams[i].SectionName != null && ConfigParams[i].SectionName!= "")
                    ++numberOfSections;
            }
            
            // When outputs are not editable, outputLinks and OutputLinkIds are left exactly as
            // they were.
            if(EditableOutputs)
            {
                // An existing outputLinks array is reused only while its length matches
                // NumberOfOutputs.
                if (outputLinks == null || outputLinks.Length != NumberOfOutputs)
                {
                    outputLinks = new DataLinkModel[NumberOfOutputs];
                }
                if (OutputLinkIds != null)
                {
                    
                    // Each output needs exactly one id; for example, NumberOfOutputs 4 with 3 ids
                    // throws IndexOutOfRangeException naming this model's Id.
                    if (NumberOfOutputs != OutputLinkIds.Length)
                        throw new IndexOutOfRangeException("XML element for driver model id " + Id + ". Missmatch in outputs array");
                    if (outputLinks == null)
                        outputLinks = new DataLinkModel[NumberOfOutputs];
                    for (int i = 0; i < NumberOfOutputs; ++i)
                    {
                        UInt16 _linkId = OutputLinkIds[i];
                        // Each id is looked up in the given device's own link list, and the result
                        // is stored at the same index.
                        outputLinks[i] = dataManager.GetDataLink(_linkId);
                    }
                }
                else
                {
                   // With no ids supplied, a zero-filled array of the right length is created so
                   // serialize and GetHash can index it; outputLinks entries keep their earlier
                   // contents.
                   OutputLinkIds =  new UInt16[NumberOfOutputs];
                }
                
               
            }
            // Inputs follow the same rules as outputs: reuse the array only if its length matches,
            // throw on a count mismatch, and zero-fill missing ids.
            if(EditableInputs)
            {
                if(inputLinks == null || inputLinks.Length != NumberOfInputs)
                {
                    inputLinks = new DataLinkModel[NumberOfInputs];
                }

                if (InputLinkIds != null)
                {
                    if (NumberOfInputs != InputLinkIds.Length)
                        throw new IndexOutOfRangeException("XML element for driver model id " + Id + ". Missmatch in data links inputs array");
                    for (int i = 0; i < NumberOfInputs; ++i)
                    {
                        UInt16 _linkId = InputLinkIds[i];
                        inputLinks[i] = dataManager.GetDataLink(_linkId);
                    }
                }
                else
                {
                    InputLinkIds = new UInt16[NumberOfInputs];
                }
            }
        }

        /// <summary>
        /// Checks if a Driver Model param is editable 
        /// </summary>
        /// <param name="param">The param to check against</param>
        /// <returns>True or false, whether a param is editable</returns>
        public bool IsParamEditable(DriverModelParam param)
        {
            // The parameter decides for itself, and it gets the whole ConfigParams array so it can
            // look at its sibling parameters.
            return param.IsEditable(ConfigParams);
        }

        public override ushort GetHash()
        {
            // The hash is a CRC over three CRCs: one over the parameter values, one over the input
            // ids and one over the output ids.
            ushort _paramsCrc = 0;
            ushort _inputLinksCrc;
            byte[] buffer = new byte[0];
            // Four bytes per parameter value in BitConverter's machine byte order; for example, 3
            // parameters give a 12-byte buffer.
            Array.Resize(ref buffer, ConfigParams.Length * 4);
            for (int i = 0; i < ConfigParams.Length; ++i)
            {         
                Array.Copy(BitConverter.GetBytes(ConfigParams[i].value), 0, buffer, i * 4, 4);
            }
            _paramsCrc = MessageFrame.ComputeCrc(buffer);
            _inputLinksCrc = 0;
            // The buffer is reused, but the loop overwrites every byte of the new length, so
            // nothing from the parameter stage reaches this CRC. Both id arrays must be non-null
            // here.
            Array.Resize(ref buffer, InputLinkIds.Length * 2);
            for (int i = 0; i < InputLinkIds.Length; ++i)
            {
                Array.Copy(BitConverter.GetBytes(InputLinkIds[i]), 0, buffer, i * 2, 2);
            }
            _inputLinksCrc = MessageFrame.ComputeCrc(buffer);
            Array.Resize(ref buffer, OutputLinkIds.Length * 2);
            for (int i = 0; i < OutputLinkIds.Length; ++i)
            {
                Array.Copy(BitConverter.GetBytes(OutputLinkIds[i]), 0, buffer, i * 2, 2);
            }
            UInt16 _outputLinkCrc = MessageFrame.ComputeCrc(buffer);
            // The six bytes hold the parameter, input and output CRCs in that order; changing the
            // order changes the hash.
            Array.Resize(ref buffer, 6);

            Array.Copy(BitConverter.GetBytes(_paramsCrc), 0, buffer, 0, 2);
            Array.Copy(BitConverter.GetBytes(_inputLinksCrc), 0, buffer, 2, 2);
            Array.Copy(BitConverter.GetBytes(_outputLinkCrc), 0, buffer, 4, 2);
            return MessageFrame.ComputeCrc(buffer);

        }

        /// <summary>
        /// Layout: three count bytes (configs, outputs, inputs), then 4 bytes per config value, 2
        /// per output id and 2 per input id. For example, 2 configs, 1 output and 3 inputs give
        /// 3+8+2+6 = 19 bytes.
        /// </summary>
        public byte[] serialize()
        {
            System.Collections.Generic.List<byte> buffer = new System.Collections.Generic.List<byte>();
            byte[] tmpBuffer = new byte[0];

            buffer.Add(NumberOfConfigs);
            buffer.Add(NumberOfOutputs);
            buffer.Add(NumberOfInputs);

            // Only the first NumberOfConfigs entries are written, whereas GetHash covers the full
            // array lengths.
            Array.Resize(ref tmpBuffer, NumberOfConfigs * 4);
            for (int i = 0; i < NumberOfConfigs; ++i)
            {
                Array.Copy(BitConverter.GetBytes(ConfigParams[i].value), 0, tmpBuffer, i * 4, 4);
            }
            
            buffer.AddRange(tmpBuffer);
            
            // tmpBuffer is resized for each section and fully overwritten before it is appended,
            // so no stale bytes are added.
            Array.Resize(ref tmpBuffer, NumberOfOutputs * 2);
            for (int i = 0; i < NumberOfOutputs; ++i)
            {
                Array.Copy(BitConverter.GetBytes(OutputLinkIds[i]), 0, tmpBuffer, i * 2, 2);
            }
            buffer.AddRange(tmpBuffer);

            Array.Resize(ref tmpBuffer, NumberOfInputs * 2);
            for (int i = 0; i < NumberOfInputs; ++i)
            {
                Array.Copy(BitConverter.GetBytes(InputLinkIds[i]), 0, tmpBuffer, i * 2, 2);
            }
            buffer.AddRange(tmpBuffer);

            return buffer.ToArray();
        }


        /// <summary>
        /// Reads the layout written by serialize; a stream shorter than the counts require makes
        /// BitConverter throw.
        /// </summary>
        public void deserialize(byte[] stream, DeviceDataModel dataManager)
        {
            NumberOfConfigs = stream[0];
            NumberOfOutputs = stream[1];
            NumberOfInputs = stream[2];
            int index = 3;
            DriverModelParam[] _configParams = ConfigParams;
            // Properties cannot be passed by ref, so each array is resized through a local and
            // assigned back. Resize keeps existing elements and allocates a new array when the
            // current one is null.
            Array.Resize(ref _configParams, NumberOfConfigs);
            ConfigParams = _configParams;
            UInt16[] _linkIds = OutputLinkIds;
            Array.Resize(ref _linkIds, NumberOfOutputs);
            OutputLinkIds = _linkIds;
            _linkIds = InputLinkIds;
            Array.Resize(ref _linkIds, NumberOfInputs);
            InputLinkIds = _linkIds;
            for (int i = 0; i < NumberOfConfigs; ++i)
            {
                // Only the value of each parameter comes from the stream; its other fields stay
                // from the definition already loaded.
                ConfigParams[i].value = BitConverter.ToSingle(stream, index);
                index += 4;
            }
            for (int i = 0; i < NumberOfOutputs; ++i)
            {
                OutputLinkIds[i] = BitConverter.ToUInt16(stream, index);
                index += 2;
            }
            for (int i = 0; i < NumberOfInputs; ++i)
            {
                InputLinkIds[i] = BitConverter.ToUInt16(stream, index);
                index += 2;
            }

            // Resolves the new ids into link objects and recounts sections, so this needs the
            // device that owns the links.
            connectLinks(dataManager);
        }

        /// <summary>
        /// The base check runs first. After that the first mismatch found ends the check, except
        /// for parameters, where every incompatible pair is listed before returning false.
        /// </summary>
        public override bool GetComparisonReport(DataModel otherModel, ref string comparisonReport)
        {
            if (!base.GetComparisonReport(otherModel, ref comparisonReport))
                return false;
            if (otherModel is DriverModel)
            {
                DriverModel _otherModel = otherModel as DriverModel;
                // Replaces whatever the base comparison wrote with a header of this driver's name
                // and Id.
                comparisonReport = this.Name + "[" + this.Id + "]:";
                comparisonReport += "\n";
                if (this.NumberOfConfigs != _otherModel.NumberOfConfigs)
                {
                    comparisonReport += "Different number of config parameters.";
                    return false;
                }
                //Iterate all params, check for a param with with the same ID. Just a simple whole run should be enough
                bool parameterIdDifference = false;
                // Parameters are paired by position, so the same parameters in a different order
                // are reported as different; equal counts were checked above.
                for (int _paramIdx = 0; _paramIdx < this.NumberOfConfigs; ++_paramIdx)
                {
                    if (!this.ConfigParams[_paramIdx].IsCompatibleWith(_otherModel.ConfigParams[_paramIdx]))
                    {
                        comparisonReport += "Param " + this.ConfigParams[_paramIdx].name + " is different than " + _otherModel.ConfigParams[_paramIdx].name;
                        parameterIdDifference = true;
                    }
                }
                if (parameterIdDifference)
                    return false;
                if (this.NumberOfInputs != _otherModel.NumberOfInputs)
                {
                    comparisonReport += "Different number of inputs.";
                    return false;
                }
                // With editable inputs the ids are not compared, so two drivers that differ only
                // in those ids still count as compatible.
                if(!EditableInputs)
                {
                    for (int _inIdx = 0; _inIdx < this.NumberOfInputs; ++_inIdx)
                    {
                        if (InputLinkIds[_inIdx] != _otherModel.InputLinkIds[_inIdx])
                        {
                            comparisonReport += string.Format("Different input link at {0} - [{1} - {2}]", _inIdx, InputLinkIds[_inIdx], _otherModel.InputLinkIds[_inIdx]);
                            return false;
                        }

                    }
                }
                
                if (this.NumberOfOutputs != _otherModel.NumberOfOutputs)
                {
                    comparisonReport += "Different number of outputs.";
                    return false;
                }
                if(!EditableOutputs)
                {
                    for (int _outIdx = 0; _outIdx < this.NumberOfOutputs; ++_outIdx)
                    {
                        if (OutputLinkIds[_outIdx] != _otherModel.OutputLinkIds[_outIdx])
                        {
                            comparisonReport += string.Format("Different output link at {0} - [{1} - {2}]", _outIdx, OutputLinkIds[_outIdx], _otherModel.OutputLinkIds[_outIdx]);
                            return false;
                        }
                    }
                }
                // A name difference is only noted in the report; the result stays true.
                if (!Name.ToLower().Trim().Equals(_otherModel.Name.ToLower().Trim()))
                    comparisonReport += "Different names.";
                return true;
            }
            // Reached only when the base check passed but the other model is not a DriverModel.
            Logger.LogError("{0}:{1}:Received model is not a driver.", "DriverModel", "GetComparisonReport");
            comparisonReport = "Error. Received model is not a driver";
            return false;
        }

        /// <summary>
        /// Each own parameter is replaced by the first compatible parameter in the other model,
        /// assigned directly rather than through DeepCopy. Parameters with no match keep their own
        /// value, and the method returns true in every case.
        /// </summary>
        public bool PartialImport(DriverModel otherModel)
        {
            for (int _paramIdx = 0; _paramIdx < ConfigParams.Length; ++_paramIdx)
            {
                DriverModelParam _thisParam = ConfigParams[_paramIdx];
                for (int _otherIdx = 0; _otherIdx < otherModel.ConfigParams.Length; ++_otherIdx)
                {
                    if (_thisParam.IsCompatibleWith(otherModel.ConfigParams[_otherIdx]))
                    {
                        ConfigParams[_paramIdx] = otherModel.ConfigParams[_otherIdx];
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Merging happens only when the other model is a DriverModel; any other model is ignored
        /// without error.
        /// </summary>
        public override void MergeWith(DataModel model)
        {
            if(model is DriverModel @driver)
                base.MergeWith(@driver);
        }
    }
}
