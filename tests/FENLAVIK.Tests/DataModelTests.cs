/*
 * Builds DEF and calibration XML in a temporary folder of its own, loads the calibration through
 * the DEF manager that ApplicationModel creates, and checks the model it yields. One test edits a
 * table, checks the change notifications, saves, and reloads the saved file into a new model to
 * compare the values. The other loads a calibration of another product and checks that no DEF
 * matches it and that the assessment reports it incompatible. xUnit makes a new instance for each
 * test, so each test gets a fresh folder, and Dispose deletes it recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENLAVIK.IO;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.UI.Model.Main;
using Xunit;

namespace FENLAVIK.Tests
{
    public class DataModelTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenlavik-tests-" + Guid.NewGuid().ToString("N"));

        public DataModelTests() { Directory.CreateDirectory(folder); }

        public void Dispose() { Directory.Delete(folder, true); }

        /// <summary>
        /// Writes count values in invariant culture, so fractions such as 31.5 keep a dot whatever
        /// the machine's culture.
        /// </summary>
        private static string Floats(int count, Func<int, float> value) =>
            string.Concat(Enumerable.Range(0, count).Select(i => "<float>" + value(i).ToString(System.Globalization.CultureInfo.InvariantCulture) + "</float>"));

        /// <summary>A DEF or calibration: three links, a 1x16 and an 8x8 table, one driver.</summary>
        internal static string Ecu(string product, float offset) =>
            "<ecu><DeviceDataInformationModel><ProductName>" + product + "</ProductName><ModelName>M1</ModelName><Version>1.0</Version><FWVersion>2.0</FWVersion></DeviceDataInformationModel>" +
            "<CalibrationNotes><Text>made for the test</Text></CalibrationNotes>" +
            "<links>" +
            "<DataLinkModel><id>1</id><name>RPM</name><category>Inputs</category><DataKey>RPM</DataKey><measureUnit>rpm</measureUnit></DataLinkModel>" +
            "<DataLinkModel><id>2</id><name>MAP</name><category>Inputs</category><DataKey>MAP</DataKey><measureUnit>kPa</measureUnit></DataLinkModel>" +
            "<DataLinkModel><id>3000</id><name>None</name><category>System</category></DataLinkModel>" +
            "</links><tables>" +
            "<TableModel><id>100</id><name>Idle</name><category>Idle</category><enabled>true</enabled><type>T1x16</type><rows>1</rows><cols>16</cols><input_0_LinkId>1</input_0_LinkId><output_LinkId>3000</output_LinkId>" +
            "<input_0>" + Floats(16, i => i * 500) + "</input_0><input_1>" + Floats(1, i => 0) + "</input_1><output>" + Floats(16, i => offset + i) + "</output></TableModel>" +
            "<TableModel><id>101</id><name>Fuel</name><category>Injection</category><enabled>true</enabled><type>T8x8</type><rows>8</rows><cols>8</cols><input_0_LinkId>1</input_0_LinkId><input_1_LinkId>2</input_1_LinkId><output_LinkId>3000</output_LinkId>" +
            "<input_0>" + Floats(8, i => i * 1000) + "</input_0><input_1>" + Floats(8, i => i * 20) + "</input_1><output>" + Floats(64, i => offset + i / 2f) + "</output></TableModel>" +
            "</tables><drivers>" +
            "<DriverModel><id>200</id><name>Idle valve</name><category>Idle</category><numberOfConfigs>1</numberOfConfigs><configParams><DriverModelParam><name>Frequency</name><type>InputBox</type><value>" + (100 + offset) + "</value><Min>0</Min><Max>1000</Max></DriverModelParam></configParams>" +
            "<numberOfOutputs>0</numberOfOutputs><numberOfInputs>0</numberOfInputs><privSize>0</privSize></DriverModel>" +
            "</drivers></ecu>";

        /// <summary>
        /// Writes the text under the test's folder, replacing any file of that name, and returns
        /// the full path for a FileSource.
        /// </summary>
        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>The DEF manager as the program's ApplicationModel makes it, knowing the test's DEF.</summary>
        private IDEFFileManager Manager()
        {
            // The manager knows only the DEF written here, product P1 with offset 0, so a
            // calibration matches or fails by its product.
            var manager = new ApplicationModel().DEFFileManager;
            manager.AddDeviceDataModel(new FileSource(Write("test.medef", Ecu("P1", 0))));
            return manager;
        }

        [Fact]
        public void CalibrationLoadsAgainstItsDefChangesAndSavesBackEqual()
        {
            // The calibration uses offset 3, so its values differ from the DEF's and the asserts
            // can tell which file they came from.
            var result = Manager().LoadCalibrationDataModel(new FileSource(Write("test.mecal", Ecu("P1", 3))));

            var model = result.DeviceDataModel;
            Assert.Equal(3, model.AllDataLinks.Count);
            Assert.Equal(new ushort[] { 100, 101 }, model.AllTables.Keys.OrderBy(k => k));
            // The 8x8 output holds offset + i / 2; for the last cell, 63, that is 3 + 31.5 = 34.5.
            Assert.Equal(3f + 63 / 2f, model.GetTableModel(101).Output[63]);
            // The driver frequency is written as 100 + offset, giving 103 for this calibration.
            Assert.Equal(103f, model.GetDriverModel(200).ConfigParams[0].Value);
            Assert.Equal("made for the test", model.Notes.Text);

            var table = model.GetTableModel(100);
            // Cleared first, so the assertion below shows that this single write set the flag.
            table.Dirty = false;
            var changed = new List<string>();
            table.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            int changes = 0;
            // Counts values, not events, so the expected 1 means the write reported exactly one
            // changed cell.
            table.Output.ArrayValuesChanged += (s, e) => changes += e.Values.Count();
            table.Output[5] = 42f;
            Assert.True(table.Dirty);
            Assert.Contains("Dirty", changed);
            Assert.Equal(1, changes);

            var saved = Path.Combine(folder, "saved.mecal");
            Assert.True(model.SaveToFile(saved));
            // Read back with no DEF manager, so the values come from the saved file alone.
            var reloaded = new DeviceDataModel(null, new FileSource(saved));
            Assert.Equal(table.Output.ToArray(), reloaded.GetTableModel(100).Output.ToArray());
            // Input1 of the 8x8 table (i * 20) checks that a table's second axis survives the save
            // as well as its output.
            Assert.Equal(model.GetTableModel(101).Input1.ToArray(), reloaded.GetTableModel(101).Input1.ToArray());
            Assert.Equal(103f, reloaded.GetDriverModel(200).ConfigParams[0].Value);
            Assert.Equal("RPM", reloaded.GetDataLink(1).Name);
        }

        [Fact]
        public void CalibrationOfAnotherProductHasNoDefAndIsReportedIncompatible()
        {
            var manager = Manager();
            var other = new FileSource(Write("other.mecal", Ecu("P2", 0)));

            // No DEF of product P2 exists, so the model is null, while the version information
            // read from the file still names P2.
            var result = manager.LoadCalibrationDataModel(other);
            Assert.Null(result.DeviceDataModel);
            Assert.Equal("P2", result.VersionInformation.ProductName);

            // The P1 DEF is looked up by product, model and version, with no firmware version
            // given.
            var def = manager.GetDeviceDataModel(new DeviceDataInformationModel("P1", "M1", "1.0", null));
            var report = def.AssessAndAdaptCalibrationFile(new DeviceDataModel(null, other));
            Assert.False(report.Compatible);
        }
    }
}
