using System;
using System.IO;
using System.Linq;
using System.Threading;
using DbcParserLib;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.UI.Forms.Tools.CustomCan;
using Xunit;

namespace FENLAVIK.Tests
{
    public class CustomCanTests
    {
        private const string TwoMessages =
            "VERSION \"\"\n\nBU_: ECU\n\n" +
            "BO_ 256 ENGINE: 8 Vector__XXX\n SG_ Speed : 0|16@1+ (0.1,0) [0|6553.5] \"km/h\" ECU\n SG_ Gear : 16|8@1+ (1,0) [0|8] \"\" ECU\n\n" +
            "BO_ 513 BODY: 8 Vector__XXX\n SG_ Door : 0|1@1+ (1,0) [0|1] \"\" ECU\n";

        [Fact]
        public void DbcMessagesImportedIntoTheSessionAreStoredInTheUnitReadBackAndExported()
        {
            string dbcPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dbc");
            File.WriteAllText(dbcPath, TwoMessages);
            try
            {
                using (var link = new EcuLink())
                {
                    var session = new CustomCanEditSession(link.Model);
                    Assert.True(session.WasReset);

                    // The import, as the input window makes it: each DBC message into a free slot.
                    foreach (var message in Parser.ParseFromPath(dbcPath).Messages)
                    {
                        var slot = session.Config.RxMessages.First(m => !m.Enabled);
                        slot.Enabled = true;
                        slot.CanId = message.ID;
                        for (int i = 0; i < message.Signals.Count; i++)
                            slot.Signals[i] = new CustomCanRxSignal { Enabled = true, StartBit = (byte)message.Signals[i].StartBit, BitLength = (byte)message.Signals[i].Length, Mult = (float)message.Signals[i].Factor };
                    }
                    session.SaveAndStore();

                    // Read back from the unit, as a start reads its drivers: the program's copy is
                    // blanked first, so the messages can only come from the unit.
                    session.Driver.SetPrivateData(new byte[CustomCanConfig.BlobSize]);
                    link.Model.ProtocolService.SendMessageFrame(new GetDriverRequest(session.Driver));
                    Assert.True(SpinWait.SpinUntil(() => !CustomCanConfig.Decode(session.Driver.GetPrivateData()).WasReset, 10000));
                    var readBack = new CustomCanEditSession(link.Model);
                    Assert.Equal(new uint[] { 256, 513 }, readBack.Config.RxMessages.Where(m => m.Enabled).Select(m => m.CanId));

                    string exported = DbcExporter.ExportRx(readBack.Config.RxMessages, id => link.Model.DeviceDataModel.GetDataLink(id)?.Name);
                    Assert.Contains("BO_ 256 MSG_100: 8", exported);
                    Assert.Contains("BO_ 513 MSG_201: 8", exported);
                    Assert.Contains(" SG_ SIG16 : 16|8@1+ (1,0)", exported);
                }
            }
            finally
            {
                File.Delete(dbcPath);
            }
        }
    }
}
