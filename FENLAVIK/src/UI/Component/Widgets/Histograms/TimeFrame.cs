/*
 * Describes an immutable time window given in milliseconds, with its length precomputed in ticks,
 * plus a shared list of preset windows from one second to two minutes.
 */
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Component.Widgets.Histograms
{

    public class TimeFrame
    {
        public static readonly TimeFrame DEFAULT_TIMEFRAME = new TimeFrame(5_000);

        public const long SCALE_SECONDS = 1000L;

        public TimeFrame(long value)
        {
            this.Value = value;
            // One millisecond is 10,000 ticks, so 5000 gives 50,000,000.
            this.Ticks = TimeSpan.FromMilliseconds(value).Ticks;
        }

        public long Ticks { get; }
        public long Value { get;  }
        public long ValueInSeconds { get { return Value / SCALE_SECONDS; } }
        /// <summary>
        /// Integer division truncates, so 1500 ms is named "1 seconds".
        /// </summary>
        public string Name { get { return (this.Value / SCALE_SECONDS).ToString() + " seconds"; } }

        private static List<TimeFrame> DEFAULT_TIMEFRAME_LIST = new List<TimeFrame>()
        {
            new TimeFrame(1_000),
            new TimeFrame(2_000),
            new TimeFrame(3_000),
            new TimeFrame(4_000),
            new TimeFrame(5_000),
            new TimeFrame(10_000),
            new TimeFrame(15_000),
            new TimeFrame(30_000),
            new TimeFrame(60_000),
            new TimeFrame(120_000),
        };
        public static List<TimeFrame> DefaultTimeFrames()
        {
            // The same list instance is returned on every call, so any change a caller makes is
            // seen by all callers.
            return DEFAULT_TIMEFRAME_LIST;
        }
    }
}
