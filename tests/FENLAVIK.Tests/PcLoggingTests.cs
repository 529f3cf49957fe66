using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FENLAVIK.IO;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Model.Logging.Pc;
using Xunit;

namespace FENLAVIK.Tests
{
    public class PcLoggingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenlavik-pclog-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(folder)) Directory.Delete(folder, true); }

        private static LoggingConfig Config(string folder, string delimiter) => new LoggingConfig
        {
            DefaultConfig = new Config { Folder = folder, Delimiter = delimiter, Frequency = 10, Channels = new List<Channel>() }
        };

        [Fact]
        public void LogIsWrittenWithTheChosenDelimiterAndPlaysBack()
        {
            using (var link = new EcuLink())
            {
                var logging = link.Model.PcLoggingModel;
                logging.SetLoggingConfig(Config(folder, ";"));
                Assert.True(logging.ToggleLogging().IsSuccessful);
                Assert.True(SpinWait.SpinUntil(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length > 0, 10000));
                logging.ToggleLogging();

                string file = Directory.GetFiles(folder).Single();
                string[] lines = File.ReadAllLines(file);
                Assert.StartsWith("Time;Marker;RPM;", lines[0]);
                Assert.Equal(lines[0].Split(';').Length, lines[1].Split(';').Length);

                var log = link.Model.ProtocolService.CSVWriter.Load(link.Model.DeviceDataModel, new FileSource(file));
                Assert.NotEmpty(log["RPM"]);
            }
        }

        [Fact]
        public void TabDelimiterSurvivesTheSavedConfiguration()
        {
            var read = XmlHelper.CreateObject<LoggingConfig>(XmlHelper.CreateXML(Config(folder, "\t")));
            Assert.Equal("\t", read.DefaultConfig.Delimiter);
        }
    }
}
