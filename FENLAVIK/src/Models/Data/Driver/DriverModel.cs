/*
 * Models a driver's configuration: float config parameters, output and input link ids, and an
 * optional private byte block, kept both as XML and as a compact byte layout. Observable arrays
 * hold the parameters and ids; their change events and each parameter's PropertyChanged mark the
 * model Dirty. Serialize and DeserializeStream share one byte layout, and GetHash folds the same
 * data into a CRC, with the private bytes reaching it through a "ConfigCRC" parameter. AdaptTo
 * reshapes a stored driver to a definition driver, keeping compatible values; ImportFrom copies
 * values into the current shape. Store and Save send the model through the protocol service.
 */
using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Models.Data.Comparison;
using FENLAVIK.Util.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using FENLAVIK.Models.Data.Driver.Input;
using System;

namespace FENLAVIK.Models.Data.Driver
{
    public class DriverModel : DataModel
    {
        [XmlElement(ElementName = "ConfigValidation")]
        public ConfigValidationOptions ConfigValidation { get; set; }

        /// <summary>
        /// A locked driver is shown read-only in its widget until the user confirms the unlock.
        /// </summary>
        [XmlElement(ElementName = "Locked")]
        public bool Locked { get; set; }

        [XmlIgnore]
		private int numberOfConfigs;

        /// <summary>
        /// ConfigParams is resized before SetProperty stores the count, so the array already has
        /// the new length when the count changes; Serialize, DeserializeStream and AdaptTo depend
        /// on the count and the array length agreeing.
        /// </summary>
        [XmlElement(ElementName = "numberOfConfigs")]
        public int NumberOfConfigs
        {
            get { return numberOfConfigs; }
            set
            {
                ConfigParams.Resize(value);

                this.SetProperty(ref numberOfConfigs, value);
            }
        }

        /// <summary>
        /// XML view of ConfigParams. The getter returns a new array copy. The setter moves the
        /// PropertyChanged handler from the old parameters to the new ones, so edits inside a
        /// replaced parameter stop marking this model dirty and edits in the new ones do.
        /// </summary>
        [XmlArray(ElementName = "configParams")]
        public DriverModelParam[] configParams
        {
            get { return ConfigParams.ToArray(); }
            set
            {
                //remove the observers
                foreach (DriverModelParam configParam in ConfigParams.ToArray())
                {
                    // Slots may hold null, so each one is checked before the handler is touched.
                    if (configParam is not null)
                        configParam.PropertyChanged -= Config_PropertyChanged;
                }

                ConfigParams.CopyFrom(value);

                //add the observers
                foreach (DriverModelParam configParam in ConfigParams.ToArray())
                {
                    if (configParam is not null)
                        configParam.PropertyChanged += Config_PropertyChanged;
                }
            }
        }
        /// <summary>
        /// Backing buffer for the private block; it starts empty and is sized by the PrivSize
        /// setter and AdaptTo. SetPrivateData copies into it at that size.
        /// </summary>
        [XmlIgnore]
        private byte[] privateData = new byte[0];

        [XmlIgnore]
        private int privSize;

        [XmlIgnore]
        public ObservableArray<DriverModelParam> ConfigParams { get; private set; }

        /// <summary>
        /// Array.Resize keeps the existing prefix and pads with zeros or truncates; e.g. growing
        /// from 4 to 6 bytes keeps bytes 0-3 and adds two zero bytes.
        /// </summary>
        [XmlElement(ElementName = "privSize")]
        public int PrivSize
        {
            get { return privSize; }
            set
            {
                Array.Resize(ref privateData, value);
                this.SetProperty(ref privSize, value);
            }
        }

        /// <summary>
        /// The private section is only emitted in the XML when it has a positive size.
        /// </summary>
        public bool ShouldSerializePrivSize()
        {
            return privSize > 0;
        }

        /// <summary>
        /// The getter hands out a copy, so callers cannot change the block through it. The setter
        /// keeps the given array itself. When privSize is already set and the length differs, the
        /// array is resized to privSize, e.g. 10 bytes with privSize 8 keeps the first 8. A null
        /// value is ignored.
        /// </summary>
        [XmlElement(ElementName = "privData", DataType = "base64Binary")]
        public byte[] privData
        {
            get { return privateData.ToArray(); }
            set
            {
                if (value == null)
                    return;
                privateData = value;

                if (privSize > 0 && privateData.Length != privSize)
                {
                    //pad or truncate so the length matches the declared size
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" private data length {privateData.Length} does not match declared size {privSize}; truncating/padding.");
					Array.Resize(ref privateData, privSize);
                }

                Dirty = true;
            }
        }

        /// <summary>
        /// Uses the same test as ShouldSerializePrivSize, so the XML carries both the size and the
        /// bytes, or neither.
        /// </summary>
        public bool ShouldSerializeprivData()
        {
            return privSize > 0;
        }

		/// <summary>
		/// Returns a copy of the driver's private data block (empty if the driver has none).
		/// </summary>
		public byte[] GetPrivateData()
		{
			return privateData.ToArray();
		}

		/// <summary>
		/// Replaces the driver's private data block. Length must match the driver's privSize.
		/// The ConfigCRC parameter, if present, is updated as well.
		/// </summary>
		public void SetPrivateData(byte[] data)
		{
			// The length must equal privSize exactly: with privSize 16, a 16-byte array is copied
			// and a 15-byte one throws. Copying into the existing buffer keeps privateData the
			// same array instance.
			if (data is null || data.Length != privSize)
				throw new ArgumentException($"Driver \"{Name}\" private data must be exactly {privSize} bytes.");

			Array.Copy(data, privateData, privSize);
			Dirty = true;

			// Runs after the copy so the stored CRC covers the new bytes.
			MirrorPrivateDataCrc();
		}

		/// <summary>
		/// Stores the CRC of the private data block in the "ConfigCRC" config parameter, if the driver has one.
		/// </summary>
		private void MirrorPrivateDataCrc()
		{
			if (privSize == 0)
				return;

			// Only the first parameter named exactly "ConfigCRC" (case-sensitive) receives the
			// CRC, and null slots fail the pattern match. Because GetHash covers every config
			// value, this is how a change in the private bytes reaches the driver hash.
			for (int i = 0; i < ConfigParams.Length; i++)
			{
				if (ConfigParams[i] is not DriverModelParam p || p.Name != "ConfigCRC")
					continue;

				p.Value = MessageFrame.ComputeCrc(privateData);
				return;
			}
		}

        [XmlElement(ElementName = "OutputValidation")]
        public DataLinkValidationOptions OutputValidation { get; set; }

        [XmlIgnore]
		private int numberOfOutputs;

        [XmlElement(ElementName = "numberOfOutputs")]
        public int NumberOfOutputs
        {
            get { return numberOfOutputs; }
            set
            {
                // As with NumberOfConfigs, OutputLinkIds is resized before the count is stored.
                OutputLinkIds.Resize(value);

                this.SetProperty(ref numberOfOutputs, value);
            }
        }

        [XmlArray(ElementName = "outputLinkIds")]
        public ushort[] outputLinkIds
        {
            // Returns a copy, so XML writing never exposes the live array.
            get { return OutputLinkIds.ToArray(); }
            set { OutputLinkIds.CopyFrom(value); }
        }

        [XmlIgnore]
        public ObservableArray<ushort> OutputLinkIds { get; private set; }

        [XmlIgnore]
		private bool editableOutputs;

        [XmlElement(ElementName = "editableOutputs")]
        public bool EditableOutputs
        {
            get { return editableOutputs; }
            set
            {
                this.SetProperty(ref editableOutputs, value);
            }
        }

        [XmlIgnore]
		private string[] outputNames;

        /// <summary>
        /// Matched to OutputLinkIds by index: AdaptTo and ImportFrom compare OutputNames[i] with
        /// the other driver's name at the same index, ignoring case, and only log a mismatch.
        /// </summary>
        [XmlArray(ElementName = "outputNames")]
        public string[] OutputNames
        {
            get { return outputNames; }
            set
            {
                this.SetProperty(ref outputNames, value);
            }
        }

        [XmlElement(ElementName = "InputValidation")]
        public DataLinkValidationOptions InputValidation { get; set; }

        [XmlIgnore]
		private bool editableInputs;

        [XmlElement(ElementName = "editableInputs")]
        public bool EditableInputs
        {
            get { return editableInputs; }
            set
            {
                this.SetProperty(ref editableInputs, value);
            }
        }

        [XmlIgnore]
		private string[] inputNames;

        [XmlArray(ElementName = "inputNames")]
        public string[] InputNames
        {
            get { return inputNames; }
            set
            {
                this.SetProperty(ref inputNames, value);
            }
        }

        [XmlIgnore]
		private bool[] assignableInputs;

        [XmlArray(ElementName = "assignableInputs")]
        public bool[] AssignableInputs
        {
            get { return assignableInputs; }
            set
            {
                this.SetProperty(ref assignableInputs, value);
            }
        }

        [XmlIgnore]
		private int numberOfInputs;

        [XmlElement(ElementName = "numberOfInputs")]
        public int NumberOfInputs
        {
            get { return numberOfInputs; }
            set
            {
                // InputLinkIds is resized before the count is stored, keeping Serialize and
                // DeserializeStream in step with the array.
                InputLinkIds.Resize(value);

                this.SetProperty(ref numberOfInputs, value);
            }
        }

        [XmlArray(ElementName = "inputLinkIds")]
        public ushort[] inputLinkIds
        {
            get { return InputLinkIds.ToArray(); }
            set { InputLinkIds.CopyFrom(value); }
        }

        [XmlIgnore]
        public ObservableArray<ushort> InputLinkIds { get; private set; }

        [XmlArray(ElementName = "InputLinksConfigs")]
        public LinkConfig[] InputConfigs { get; set; }

        [XmlArray(ElementName = "OutputLinkConfigs"), XmlArrayItem(typeof(LinkConfig))]
        public List<LinkConfig> OutputConfigs { get; set; }

        [XmlIgnore]
        protected override IDataModelComparator DataModelComparator { get; set; }

        /// <summary>
        /// The arrays are created and their handlers attached before any property is set, so an XML
        /// deserializer that calls this constructor and then assigns properties finds them in
        /// place.
        /// </summary>
        public DriverModel()
        {
            InputLinkIds = new ObservableArray<ushort>(0);

            InputLinkIds.ArrayValuesChanged += ArrayValuesChanged;

            OutputLinkIds = new ObservableArray<ushort>(0);

            OutputLinkIds.ArrayValuesChanged += ArrayValuesChanged;

            ConfigParams = new ObservableArray<DriverModelParam>(0);

            ConfigParams.ArrayValuesChanged += ConfigParams_ArrayValuesChanged;

            DataModelComparator = new DriverModelComparator(this);
        }

        /// <summary>
        /// Marks the model dirty and moves Config_PropertyChanged from each replaced parameter to
        /// its replacement, so only parameters now in the array can mark the model dirty.
        /// </summary>
        private void ConfigParams_ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<DriverModelParam> e)
        {
            Dirty = true;

            foreach (var v in e.Values)
            {
                if (v.OldValue is not null)
                    v.OldValue.PropertyChanged -= Config_PropertyChanged;
                if (v.NewValue is not null)
                    v.NewValue.PropertyChanged += Config_PropertyChanged;
            }
        }

        /// <summary>
        /// Any property change inside a subscribed parameter marks the whole driver dirty.
        /// </summary>
        private void Config_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            Dirty = true;
        }

		/// <summary>
		/// Shared by both link id arrays, so any id change marks the model dirty.
		/// </summary>
		private void ArrayValuesChanged(object sender, ArrayValuesChangedEventArgs<ushort> e)
		{
            Dirty = true;
		}

		/// <summary>
		/// Computes three CRCs, over the config values (4 bytes each), the input ids (2 bytes each)
		/// and the output ids (2 bytes each), then returns the CRC of those three packed into 6
		/// bytes in that order. Example: 2 configs, 3 inputs and 1 output give buffers of 8, 6 and
		/// 2 bytes before the final 6-byte pass. Byte order follows BitConverter on the running
		/// machine.
		/// </summary>
		public override ushort GetHash()
        {
            ushort hash = 0;
            ushort buffHash;
            byte[] data = new byte[0];

            Array.Resize(ref data, ConfigParams.Count() * 4);

            for (int i = 0; i < ConfigParams.Count(); i++)
                Array.Copy(BitConverter.GetBytes(ConfigParams[i].Value), 0, data, i * 4, 4);

            hash = MessageFrame.ComputeCrc(data);
            buffHash = 0;

            // Reusing data through Array.Resize leaves no stale bytes, because each loop
            // overwrites every byte of the new length.
            Array.Resize(ref data, InputLinkIds.Length * 2);

            for (int i = 0; i < InputLinkIds.Length; i++)
                Array.Copy(BitConverter.GetBytes(InputLinkIds[i]), 0, data, i * 2, 2);

            buffHash = MessageFrame.ComputeCrc(data);

            Array.Resize(ref data, OutputLinkIds.Length * 2);

            for (int i = 0; i < OutputLinkIds.Length; i++)
                Array.Copy(BitConverter.GetBytes(OutputLinkIds[i]), 0, data, i * 2, 2);

            var buffHash2 = MessageFrame.ComputeCrc(data);

            // The three CRCs are packed config, input, output; changing that order changes every
            // hash.
            Array.Resize(ref data, 6);

            Array.Copy(BitConverter.GetBytes(hash), 0, data, 0, 2);
            Array.Copy(BitConverter.GetBytes(buffHash), 0, data, 2, 2);
            Array.Copy(BitConverter.GetBytes(buffHash2), 0, data, 4, 2);

            return MessageFrame.ComputeCrc(data);
        }

        /// <summary>
        /// Layout: one byte each for the config, output and input counts, then config values (4
        /// bytes each), output ids (2 each), input ids (2 each), then the private bytes when
        /// privSize is positive. Example: 2 configs, 1 output, 3 inputs and privSize 4 give 3 + 8 +
        /// 2 + 6 + 4 = 23 bytes, with the private block at offsets 19-22.
        /// </summary>
        public byte[] Serialize()
        {
            var serial = new List<byte>();
            var buff = new byte[0];

            // Each count is cast to a single byte, so only its low 8 bits are written.
            serial.Add((byte)NumberOfConfigs);
            serial.Add((byte)NumberOfOutputs);
            serial.Add((byte)NumberOfInputs);

            // buff is resized for each section and fully overwritten by the loop that follows, so
            // no bytes carry over between sections.
            Array.Resize(ref buff, NumberOfConfigs * 4);

            for (int i = 0; i < NumberOfConfigs; i++)
                Array.Copy(BitConverter.GetBytes(ConfigParams[i].Value), 0, buff, i * 4, 4);

            serial.AddRange(buff);

            Array.Resize(ref buff, NumberOfOutputs * 2);

            for (int i = 0; i < NumberOfOutputs; i++)
                Array.Copy(BitConverter.GetBytes(OutputLinkIds[i]), 0, buff, i * 2, 2);

            serial.AddRange(buff);
			
            Array.Resize(ref buff, NumberOfInputs * 2);

            for (int i = 0; i < NumberOfInputs; i++)
                Array.Copy(BitConverter.GetBytes(InputLinkIds[i]), 0, buff, i * 2, 2);

            serial.AddRange(buff);

            if (privSize > 0)
                serial.AddRange(privateData);

            return serial.ToArray();
        }

        /// <summary>
        /// Parses the Serialize layout inside the scope returned by UndoCaptureScope.Suppress(),
        /// which is disposed when parsing ends, including when it throws.
        /// </summary>
        public void Deserialize(byte[] stream)
        {
            using (UndoCaptureScope.Suppress())
                DeserializeStream(stream);
        }

        private void DeserializeStream(byte[] stream)
        {
            // Each header byte is checked against this model's count; a mismatch is logged as
            // critical and emitted as a global CriticalError. The body is then read using this
            // model's counts, not the header's.
            if (NumberOfConfigs != stream[0])
            {
                DataModel.Logger.LogCritical("Driver \"" + Name + "\" inconsistency in package received (configs)" + NumberOfConfigs.ToString() + " - " + stream[0].ToString());
                FENLAVIK.Util.Events.EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.CriticalError, this, "Driver \"" + Name + "\" inconsistency in package received.");
            }
            if (NumberOfOutputs != stream[1])
            {
                DataModel.Logger.LogCritical("Driver \"" + Name + "\" inconsistency in package received (outputs)" + NumberOfOutputs.ToString() + " - " + stream[1].ToString());
				FENLAVIK.Util.Events.EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.CriticalError, this, "Driver \"" + Name + "\" inconsistency in package received.");
			}
            if (NumberOfInputs != stream[2])
            {
                DataModel.Logger.LogCritical("Driver \"" + Name + "\" inconsistency in package received (inputs)" + NumberOfInputs.ToString() + " - " + stream[2].ToString());
				FENLAVIK.Util.Events.EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.CriticalError, this, "Driver \"" + Name + "\" inconsistency in package received.");
			}

            // Offsets follow Serialize: configs start at byte 3, then outputs, then inputs; e.g.
            // with 2 configs and 1 output, the output id sits at bytes 11-12 and the inputs start
            // at 13.
            int i = 3;

            for (int c = 0; c < NumberOfConfigs; c++)
            {
                ConfigParams[c].Value = BitConverter.ToSingle(stream, i);

                i += 4;
            }

            for (int o = 0; o < NumberOfOutputs; o++)
            {
                OutputLinkIds[o] = BitConverter.ToUInt16(stream, i);

                i += 2;
            }

            for (int ip = 0; ip < NumberOfInputs; ip++)
            {
                InputLinkIds[ip] = BitConverter.ToUInt16(stream, i);

                i += 2;
            }

            // The private block must fill exactly the rest of the stream; any other remaining
            // length is reported and the stored block is left unchanged.
            if (privSize > 0)
            {
                if ((stream.Length - i) != privSize)
                {
                    DataModel.Logger.LogCritical("Driver \"" + Name + "\" inconsistency in package received (priv)" + privSize.ToString() + " - " + (stream.Length - i).ToString());
					FENLAVIK.Util.Events.EventEmitter.Global.Emit(FENLAVIK.Events.ApplicationGlobal.CriticalError, this, "Driver \"" + Name + "\" inconsistency in package received.");
				}
                else
                {
                    // The raw copy below does not mark the model as changed, so raise Dirty
                    // when the received private data differs from the stored one.
                    for (int k = 0; k < privSize; k++)
                    {
                        if (privateData[k] != stream[i + k])
                        {
                            Dirty = true;

                            break;
                        }
                    }

                    Array.Copy(stream, i, privateData, 0, privSize);

                    i += privSize;
                }
            }
        }

        /// <summary>
        /// Reshapes this driver to the definition in defaultDriver: config parameters, private data
        /// size and both id lists take the definition's shape. Each definition parameter is cloned
        /// and takes the value of the first compatible current parameter; one with no match keeps
        /// the definition's value. Returns true.
        /// </summary>
        public bool AdaptTo(DriverModel defaultDriver)
        {
			DriverModelParam[] buffConfig = null;
            ushort[] buffInput, buffOutput;

            if (defaultDriver.ConfigParams != null)
            {
				buffConfig = new DriverModelParam[defaultDriver.ConfigParams.Length];
                for (int i = 0; i < buffConfig.Length; i++)
                {
                    buffConfig[i] = (DriverModelParam)defaultDriver.ConfigParams[i].Clone();
                    for (int j = 0; j < ConfigParams.Length; j++)
                    {
                        if (buffConfig[i].IsCompatibleWith(ConfigParams[j]))
                        {
                            buffConfig[i].Value = ConfigParams[j].Value;
                            break;
                        }
                    }
                }
            }
            // NumberOfConfigs is set before CopyFrom, so the array already has the definition's
            // length when the clones are copied in.
            NumberOfConfigs = buffConfig.Length;
			ConfigParams.CopyFrom(buffConfig);

            // When the sizes differ, the old bytes are discarded rather than resized, e.g. 8
            // stored bytes against a 12-byte definition become 12 zero bytes. No warning is logged
            // when there was no private data. privateData is replaced before PrivSize is set, so
            // the setter's resize already sees the target length.
            if (PrivSize != defaultDriver.PrivSize)
            {
                if (PrivSize > 0)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" private data size {PrivSize} does not match the definition's {defaultDriver.PrivSize}; discarding private data.");
            
                privateData = new byte[defaultDriver.PrivSize];
                PrivSize = defaultDriver.PrivSize;
            }

            // Runs whether or not the size changed, so ConfigCRC in the newly built parameters
            // matches the current private bytes.
            MirrorPrivateDataCrc();

            EditableOutputs = defaultDriver.EditableOutputs;
            // Output ids start as the definition's, and for editable outputs the current ids
            // overwrite the overlapping prefix. Example: 3 current and 5 defined keep the 3
            // current ids and take the last 2 from the definition; 5 current and 3 defined drop
            // the last 2. Names always come from the definition.
            buffOutput = defaultDriver.OutputLinkIds.ToArray();
            if (EditableOutputs)
            {
                if (OutputLinkIds.Length != defaultDriver.OutputLinkIds.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputLinkIds length {OutputLinkIds.Length} {defaultDriver.OutputLinkIds.Length}");
                if (OutputNames.Length != defaultDriver.OutputNames.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputNames length {OutputNames.Length} {defaultDriver.OutputNames.Length}");

                for (int i = 0; (i < OutputLinkIds.Length) && (i < buffOutput.Length); i++)
                {
                    buffOutput[i] = OutputLinkIds[i];

                    if (!string.Equals(OutputNames[i],defaultDriver.OutputNames[i], StringComparison.InvariantCultureIgnoreCase))
                        DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputName[{i}] \"{OutputNames[i]}\" and \"{defaultDriver.OutputNames[i]}\"");
                }
            }
            NumberOfOutputs = buffOutput.Length;
            OutputLinkIds.CopyFrom(buffOutput);
            OutputNames = defaultDriver.OutputNames;

            EditableInputs = defaultDriver.EditableInputs;
            // Inputs follow the same rules as outputs, using EditableInputs, InputLinkIds and
            // InputNames.
            buffInput = defaultDriver.InputLinkIds.ToArray();
            if (EditableInputs)
            {
                if (InputLinkIds.Length != defaultDriver.InputLinkIds.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputLinkIds length {InputLinkIds.Length} {defaultDriver.InputLinkIds.Length}");
                if (InputNames.Length != defaultDriver.InputNames.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputNames length {InputNames.Length} {defaultDriver.InputNames.Length}");

                for (int i = 0; (i < InputLinkIds.Length) && (i < buffInput.Length); i++)
                {
                    buffInput[i] = InputLinkIds[i];

                    if (!string.Equals(InputNames[i], defaultDriver.InputNames[i], StringComparison.InvariantCultureIgnoreCase))
                        DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputNames[{i}] \"{InputNames[i]}\" and \"{defaultDriver.InputNames[i]}\"");
                }
            }
            NumberOfInputs = buffInput.Length;
            InputLinkIds.CopyFrom(buffInput);
            InputNames = defaultDriver.InputNames;

            return true;
        }

        /// <summary>
        /// Copies values from targetDriver into this driver's existing shape without resizing
        /// anything: each parameter takes the value of the first compatible target parameter, and
        /// unmatched ones keep their value. Returns true.
        /// </summary>
        public bool ImportFrom(DriverModel targetDriver)
        {
            for (int i = 0; i < ConfigParams.Length; i++)
            {
                for (int j = 0; j < targetDriver.ConfigParams.Length; j++)
                {
                    if (ConfigParams[i].IsCompatibleWith(targetDriver.ConfigParams[j]))
                    {
                        ConfigParams[i].Value = targetDriver.ConfigParams[j].Value;
                        break;
                    }
                }
            }

            // Both branches go through SetPrivateData, so ConfigCRC is refreshed; a size mismatch
            // leaves an all-zero block of this driver's size.
            if (PrivSize > 0)
            {
                if (targetDriver.PrivSize == PrivSize)
                    SetPrivateData(targetDriver.GetPrivateData());
                else
                {
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" private data size {PrivSize} does not match the imported driver's {targetDriver.PrivSize}; discarding private data.");
                    SetPrivateData(new byte[PrivSize]);
                }
            }

            // Ids are copied only over the overlapping prefix, e.g. 4 local and 2 imported outputs
            // replace ids 0-1 and keep 2-3; names are compared but never copied.
            if (EditableOutputs)
            {
                if (OutputLinkIds.Length != targetDriver.OutputLinkIds.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputLinkIds length {OutputLinkIds.Length} {targetDriver.OutputLinkIds.Length}");
                if (OutputNames.Length != targetDriver.OutputNames.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputNames length {OutputNames.Length} {targetDriver.OutputNames.Length}");

				for (int i = 0; (i < OutputLinkIds.Length)&& (i < targetDriver.OutputLinkIds.Length); i++)
                {
                    OutputLinkIds[i] = targetDriver.OutputLinkIds[i];

                    if (!string.Equals(OutputNames[i], targetDriver.OutputNames[i], StringComparison.InvariantCultureIgnoreCase))
                        DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in OutputName[{i}] \"{OutputNames[i]}\" and \"{targetDriver.OutputNames[i]}\"");
                }
            }

            // EditableInputs is taken from targetDriver before deciding whether input ids are
            // copied.
            EditableInputs = targetDriver.EditableInputs;
            if (EditableInputs)
            {
                if(InputLinkIds.Length != targetDriver.InputLinkIds.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputLinkIds length {InputLinkIds.Length} {targetDriver.InputLinkIds.Length}");
                if (InputNames.Length != targetDriver.InputNames.Length)
                    DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputNames length {InputNames.Length} {targetDriver.InputNames.Length}");

                for (int i = 0; (i < InputLinkIds.Length) && (i < targetDriver.InputLinkIds.Length); i++)
                {
                    InputLinkIds[i] = targetDriver.InputLinkIds[i];

                    if (!string.Equals(InputNames[i], targetDriver.InputNames[i], StringComparison.InvariantCultureIgnoreCase))
                        DataModel.Logger.LogWarning($"Driver \"{Name}\" inconsistency in InputNames[{i}] \"{InputNames[i]}\" and \"{targetDriver.InputNames[i]}\"");
                }
            }

            return true;
        }

        public const ushort DRV_ANALOG_SETTINGS_ID = 0x2005;
        public const ushort DRV_CAN_SETTINGS_ID = 0x2020;
        public const ushort DRV_CUSTOM_CAN_ID = 0x203D;

        /// <summary>
        /// Builds requests for this model with the protocol service's request creator and sends
        /// them. Store and Save differ only in the fourth AppendRequests argument and in the flag
        /// passed to OnPersisted: true here, false in Save.
        /// </summary>
        public override void Store()
        {
            var creator = ProtocolService?.CreateEntityRequestCreator();

            creator?.AppendRequests(this, false, true, true);

            SendMessages(creator.GetRequests(true));

            OnPersisted(true);
        }

        public override void Save()
        {
            var creator = ProtocolService?.CreateEntityRequestCreator();

            creator?.AppendRequests(this, false, true, false);

            SendMessages(creator.GetRequests(true));

            OnPersisted(false);
        }

        /// <summary>
        /// Calls the visitor's Visit overload for DriverModel, so each visitor handles drivers in
        /// its own method.
        /// </summary>
        public override T Accept<T>(IDataModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }
    }
}
