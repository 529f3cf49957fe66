/*
 * Captures trigger logger data from a link to the unit and checks the crank and cam edges against
 * a 36-1 wheel and the RPM seen during the capture. It then saves and reloads the capture. A
 * second test checks that a file without a timestamp column is refused. Rising turns the model's
 * points into edge times while holding the model's SyncRoot lock. Close compares reloaded times to
 * the file's precision.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FENLAVIK.Comms.Messages.TriggerLogger;
using FENLAVIK.UI.Model.Logging.TriggerLogger;
using FENLAVIK.UI.Model.Main;
using Xunit;

namespace FENLAVIK.Tests
{
    public class TriggerLoggerTests
    {
        /// <summary>The times at which the channel goes from low to high in the model's points.</summary>
        private static List<double> Rising(TriggerLoggerModel model, TriggerLoggerChannelId channel)
        {
            lock (model.SyncRoot)
            {
                var points = model.Items;
                // A point is a rising edge when the channel is 1 and the point before is 0; the
                // first point counts whenever it is 1.
                return points.Where((p, i) => p[channel] == 1 && (i == 0 || points[i - 1][channel] == 0)).Select(p => p.Timestamp).ToList();
            }
        }

        [Fact]
        public void CaptureFromTheUnitHoldsItsCrankWheelAndCamEdgesAndSavesThem()
        {
            using (var link = new EcuLink())
            {
                var logger = (TriggerLoggerModel)link.Model.TriggerLoggerModel;
                float low = float.MaxValue, high = 0;
                // Reads live RPM and widens the low-to-high range; it returns true so it can sit
                // inside each SpinUntil condition and sample on every poll.
                Func<bool> sample = () => { float rpm = link.Ecu.LiveValue(1); low = Math.Min(low, rpm); high = Math.Max(high, rpm); return true; };
                logger.EcuIsSupportedRequest();
                Assert.True(SpinWait.SpinUntil(() => logger.IsEnabled, 10000));

                sample();
                logger.ToggleLogging();
                // Two cam edges are needed to bound one full cycle for the crank checks.
                Assert.True(SpinWait.SpinUntil(() => sample() && logger.IsStarted && Rising(logger, TriggerLoggerChannelId.CamA).Count >= 2, 20000));
                logger.ToggleLogging();
                Assert.True(SpinWait.SpinUntil(() => sample() && !logger.IsStarted, 10000));

                // One 720° cycle from cam edge to cam edge: two turns of a 36-1 wheel, one long gap a turn.
                var cam = Rising(logger, TriggerLoggerChannelId.CamA);
                // Only the crank edges within the first cam-to-cam cycle are kept.
                var crank = Rising(logger, TriggerLoggerChannelId.Crank).Where(t => t >= cam[0] && t <= cam[1]).ToList();
                var gaps = crank.Zip(crank.Skip(1), (a, b) => b - a).ToList();
                // Two turns of 35 teeth give 70 gaps from edge to edge across the cycle, two of
                // them over the missing tooth.
                Assert.Equal(70, gaps.Count);
                // With only two long gaps, the middle of the 70 sorted gaps is a normal tooth; a
                // gap over the missing tooth spans about two teeth, above 1.5 times that.
                double tooth = gaps.OrderBy(g => g).ElementAt(35);
                Assert.Equal(2, gaps.Count(g => g > 1.5 * tooth));
                // One tooth takes 60 / (36 × rpm) seconds; at 1000 rpm that is about 1.67 ms,
                // bounded by the highest and lowest RPM read, with 5% slack.
                Assert.InRange(tooth, 60 / (36 * high) * 0.95, 60 / (36 * low) * 1.05);
                Assert.Equal(TriggerLoggerSyncState.FullySyncedReporting, logger.Last().SyncState);

                var file = Path.Combine(Path.GetTempPath(), "fenlavik-tests-" + Guid.NewGuid().ToString("N") + ".metlg");
                try
                {
                    var edges = Rising(logger, TriggerLoggerChannelId.Crank);
                    logger.Save(file);
                    logger.Load(file);
                    // Saved times keep 8 decimals, so the reloaded edges are compared with Close
                    // rather than exactly.
                    Assert.Equal(edges, Rising(logger, TriggerLoggerChannelId.Crank), new Close());
                }
                finally
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void LoadingAFileWithoutTimestampColumnIsAFormatError()
        {
            var file = Path.GetTempFileName();
            try
            {
                // The header has no timestamp column, so Load must throw an IOException with this
                // exact message.
                File.WriteAllText(file, "Crank,CamA,SyncState,Simulated\n1,0,4,0\n");
                var e = Assert.Throws<IOException>(() => new ApplicationModel().TriggerLoggerModel.Load(file));
                Assert.Equal("ME trigger logger format error. No timestamp.", e.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Timestamps equal to the file's 8 decimals.</summary>
        private class Close : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => Math.Abs(a - b) < 1e-8;
            /// <summary>
            /// A constant hash sends every comparison to Equals, which the tolerance needs, since
            /// near-equal values could hash apart.
            /// </summary>
            public int GetHashCode(double d) => 0;
        }
    }
}
