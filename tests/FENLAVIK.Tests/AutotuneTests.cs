using System.IO;
using System.Threading;
using FENLAVIK.Models.Autotune;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.Util.Config;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;

namespace FENLAVIK.Tests
{
    public class AutotuneTests
    {
        [Fact]
        public void AutotuneStepsTheOpenTargetTableFromTheLiveErrorWithinTheNeighbourVariation()
        {
            string path = Defaults.AUTOTUNE_PREFERENCES_FILE_PATH;
            string saved = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                using (var link = new EcuLink())
                {
                    // The Fuel map is open before the settings name it as the target.
                    Ui.Do(() => new WidgetControlFactory(link.Model).CreateWidget(new Table2DWidget { Table = new Table { Id = 4352 } }, null));
                    ushort rpm = link.Ecu.LinkByKey(DataLinkKey.RPM).Value, map = link.Ecu.LinkByKey(DataLinkKey.MAP).Value;
                    ushort tps = link.Ecu.LinkByKey(DataLinkKey.TPS).Value, afrErr = link.Ecu.LinkByKey(DataLinkKey.AFR_ERR).Value;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    Assert.True(new AutotuneStorageModel
                    {
                        RpmId = rpm, MapId = map, TpsId = tps, AfrErrId = afrErr, FuelingTableId = 4352,
                        RpmMax = 10000, MapMax = 300, TpsMax = 100, StepsPerSecond = 10, StepSize = 1,
                        MaxNeighborVariation = 6, MaxCellCenterErr = 0.5f, AfrErrDeadband = 0.2f
                    }.Save(path));

                    // The engine holds the centre of cell (2, 2), 58 with neighbours 54, 62, 53 and
                    // 63, running lean: each step adds 1 until 60 would be 7 from 53.
                    var state = link.Ecu.stateValues;
                    state[rpm] = 2500;
                    state[map] = 60;
                    state[tps] = 50;
                    state[afrErr] = -1;
                    link.Hold(18, 12); // the battery too, whose low-voltage stall would stop the engine
                    var fuel = link.Model.DeviceDataModel.GetTableModel(4352);
                    Assert.Equal(58f, fuel.Output[18]);
                    link.Model.AutotuneModel.Start();
                    Assert.True(link.Model.AutotuneModel.Started);

                    Assert.True(SpinWait.SpinUntil(() => fuel.Output[18] == 59f, 10000));
                    Assert.False(SpinWait.SpinUntil(() => fuel.Output[18] != 59f, 1500));
                    link.Model.AutotuneModel.Stop();
                }
            }
            finally
            {
                if (saved != null) File.WriteAllText(path, saved); else File.Delete(path);
            }
        }
    }
}
