using System.Threading;
using FENLAVIK.Comms;
using Xunit;

namespace FENLAVIK.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectedProgramLoadsTheUnitsModelAndReceivesLiveValues()
        {
            using (var link = new EcuLink())
            {
                Assert.Same(DeviceStatus.CONNECTED, link.Model.DeviceStatus);
                Assert.NotNull(link.Model.DeviceDataModel.GetTableModel(4352));
                var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                float first = rpm.Value;
                Assert.True(SpinWait.SpinUntil(() => rpm.Value != first, 5000));
            }
        }
    }
}
