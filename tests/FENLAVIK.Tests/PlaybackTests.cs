using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace FENLAVIK.Tests
{
    public class PlaybackTests
    {
        [Fact]
        public void LoadedLogReplacesTheLiveValuesAndSeeksBackAndForthFromItsEnd()
        {
            // A PC log as the program writes it: seconds, then one column per link by name.
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllLines(log, new[] { "Time,RPM,MAP" }.Concat(Enumerable.Range(0, 10).Select(i => i + "," + (1000 + 100 * i) + "," + (50 + i))));
            using (var link = new EcuLink())
            {
                var playback = link.Model.PlaybackStripModel;
                var rpm = link.Model.DeviceDataModel.GetDataLink(1);
                var map = link.Model.DeviceDataModel.GetDataLink(6);

                Assert.True(playback.Load(log));
                // The unit's reports go on arriving and do not replace what the log shows.
                var reports = new CountdownEvent(3);
                link.Model.ProtocolService.MessageFrameReceived += (s, frame) => { if (!reports.IsSet) reports.Signal(); };
                Assert.True(reports.Wait(5000));
                Assert.Equal(1900f, rpm.Value);
                Assert.True(playback.CanSeekFromTail(9));
                Assert.False(playback.CanSeekFromTail(10));

                playback.SeekFromTail(3);
                Assert.Equal(new[] { 1600f, 56f }, new[] { rpm.Value, map.Value });
                playback.SeekFromTail(1);
                Assert.Equal(new[] { 1800f, 58f }, new[] { rpm.Value, map.Value });
                Assert.False(playback.LiveStatus);
            }
            File.Delete(log);
        }
    }
}
