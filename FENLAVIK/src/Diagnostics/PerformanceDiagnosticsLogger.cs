using FENLAVIK.Util.Log.Trace;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using static System.Math;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace FENLAVIK.Diagnostics
{
    /// <summary>
    /// Opt-in, low-overhead health logger for field diagnosis of unexplained FENLAVIK.exe slowdowns. While running it
    /// writes a CSV-style sample every 5 s with GDI/USER handle counts, memory, GC stats, thread/form/control counts and UI thread lag to
    /// FENLAVIK.DebugDiag.log in the program data folder, and records UI hangs detected by a separate watchdog timer.
    /// A once-only warning is recorded when GDI/USER handles approach the 10 000 per-process limit.
    /// </summary>
    public class PerformanceDiagnosticsLogger : IDisposable
    {
        /// <summary>
        /// Path of the diagnostic log file.
        /// </summary>
        public static readonly string LogFilePath = Path.Combine(CustomTextWriterTraceListener.PROGRAM_DATA_FOLDER, "FENLAVIK.DebugDiag.log");

        /// <summary>
        /// Also the basis for the lag column: a tick that arrives later than this after the
        /// previous one counts as lag.
        /// </summary>
        private const int SampleIntervalMs = 5000;
        private readonly System.Windows.Forms.Timer sampleTimer;
        private StreamWriter writer;
        private readonly object writerLock = new object();
        private DateTime sessionStartUtc;
        private DateTime lastTickUtc;
        private TimeSpan lastCpuTime;
        /// <summary>
        /// Reset in Start, so the handle warning appears at most once per session.
        /// </summary>
        private bool handleWarningLogged;

        // ---- UI-HANG WATCHDOG + CROSS-THREAD STACK CAPTURE -------------------------------------
        // A dedicated System.Threading.Timer beats every HangWatchdogIntervalMs, independent of the UI thread, and
        // reports a hang when no sampleTimer tick has completed for at least HangThresholdSeconds. Per hang it writes:
        //   * one "UI_HANG ... detected" line, then an "ongoing" line on every further watchdog tick of the same hang,
        //   * a stack trace of the UI thread, taken by briefly suspending it, on detection and on later ticks while
        //     the UI thread is mostly busy, capped at MaxStackCapturesPerHang per hang, MaxStackCapturesPerSession per
        //     session and MaxStackFrames frames per capture,
        //   * one "UI_HANG ... ended" line once ticking resumes.
        // The UI thread CPU time (read from the process thread list, matched by the native thread id captured at Start)
        // tells a busy UI thread (layout/paint loop) from a blocked one (serial call, lock or modal dialog).
        [DllImport("user32.dll")]
        private static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null; // no user32 or kernel32 there
        private const uint GR_GDIOBJECTS = 0;
        private const uint GR_USEROBJECTS = 1;
        /// <summary>
        /// Warns at 8000, which leaves room before the 10 000 per-process limit named in the
        /// warning text.
        /// </summary>
        private const uint HandleWarningThreshold = 8000;

        /// <summary>
        /// With a 5 s beat and a 12 s threshold, a hang is reported between 12 and about 17 s after
        /// the last completed UI tick.
        /// </summary>
        private const int HangWatchdogIntervalMs = 5000;   // watchdog cadence, equal to the sample tick
        /// <summary>
        /// A normal gap between sample ticks is about 5 s, so only a UI thread held for more than
        /// twice that crosses this.
        /// </summary>
        private const double HangThresholdSeconds = 12;  // UI stalled at least this long counts as a hang
        private System.Threading.Timer hangWatchdogTimer;
        private uint uiNativeThreadId;
        private long lastUiTickUtcTicks;        // DateTime.UtcNow.Ticks of the last completed UI sample tick (DateTime has no Interlocked.Exchange overload)
        private bool hangActive;                   // true while a stall is in progress (reset when it ends)
        private DateTime hangDetectedUtc;           // watchdog time at which the hang was detected
        private TimeSpan hangDetectedUiCpu;        // UI thread CPU at detection; later readings are compared against it
        private const int MaxStackCapturesPerHang = 3;     // at most 3 stack captures per hang
        private const int MaxStackCapturesPerSession = 20;
        private const int MaxStackFrames = 40;             // frames written per capture
        private Thread uiThread;                            // captured at Start; the thread whose stack is captured
        private int stackCapturesThisHang;
        private int stackCapturesThisSession;
        private bool stackCaptureUnavailable;

        /// <summary>
        /// Creates - but does not start - the sampler; it ticks every 5 s while running.
        /// </summary>
        public PerformanceDiagnosticsLogger()
        {
            // A WinForms timer ticks through the message loop of its thread, so ticks stop while
            // that thread is stalled. The watchdog depends on exactly that.
            sampleTimer = new System.Windows.Forms.Timer();
            sampleTimer.Interval = SampleIntervalMs;
            sampleTimer.Tick += SampleTimer_Tick;
        }

        /// <summary>
        /// True while the sampler is actively collecting samples.
        /// </summary>
        public bool Running => sampleTimer.Enabled;

        /// <summary>
        /// Opens the log file in append mode, writes a session header and starts sampling and the hang watchdog. If the file
        /// cannot be opened, a message is shown and sampling does not start.
        /// </summary>
        public void Start()
        {
            // A repeated Start while running is ignored, so no second file handle or watchdog is
            // created.
            if (sampleTimer.Enabled) { return; }

            try
            {
                // The folder may not exist on first use. CreateDirectory does nothing when it
                // already exists.
                Directory.CreateDirectory(CustomTextWriterTraceListener.PROGRAM_DATA_FOLDER);
                // Append mode keeps earlier sessions, and AutoFlush sends each line to the file at
                // once, so lines written before an abrupt exit are kept.
                writer = new StreamWriter(LogFilePath, true) { AutoFlush = true };
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    "Could not open the debug log file:\n" + LogFilePath + "\n\n" + exception.Message,
                    "Debug log",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation);
                // Leaving writer null and the timer stopped keeps Running false, so Stop stays a
                // no-op.
                writer = null;
                return;
            }

            // These are the baselines for the first sample, because lag and CPU share are both
            // computed as deltas against them.
            sessionStartUtc = DateTime.UtcNow;
            lastTickUtc = sessionStartUtc;
            handleWarningLogged = false;
            using (Process proc = Process.GetCurrentProcess())
            {
                lastCpuTime = proc.TotalProcessorTime;
            }

            lock (writerLock)
            {
                writer.WriteLine();
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
                    "=== Debug log session started {0:yyyy-MM-dd HH:mm:ss} local | FENLAVIK {1} | {2} | 64-bit process: {3} ===",
                    DateTime.Now,
                    Application.ProductVersion,
                    Environment.OSVersion,
                    Environment.Is64BitProcess));
                writer.WriteLine(DescribeDisplaySettings());
                writer.WriteLine("time,uptime_s,ui_lag_ms,user_objects,gdi_objects,handles,threads,forms,controls,working_set_mb,private_mb,gc_heap_mb,gen0,gen1,gen2,cpu_pct");
            }

            // ---- UI-HANG WATCHDOG SETUP -------------------------------------------------------
            uiNativeThreadId = OnMono ? 0 : GetCurrentThreadId();
            uiThread = Thread.CurrentThread;
            // A fresh stamp keeps the watchdog from reading a time left over from an earlier
            // session as a hang.
            Interlocked.Exchange(ref lastUiTickUtcTicks, DateTime.UtcNow.Ticks);
            hangActive = false;
            stackCapturesThisSession = 0;
            stackCaptureUnavailable = false;
            // The first beat comes after one interval, not at once, so the sampler has a chance to
            // tick first.
            hangWatchdogTimer = new System.Threading.Timer(HangWatchdog_Tick, null,
                                                           HangWatchdogIntervalMs, HangWatchdogIntervalMs);

            // Started last, so Running turns true only after the file and the watchdog exist.
            sampleTimer.Start();
        }

        /// <summary>
        /// Snapshot of the display settings that affect painting load, written as one line after the session header.
        /// Failures are swallowed and reported in place of the snapshot.
        /// </summary>
        private static string DescribeDisplaySettings()
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture,
                    "=== Display settings | WarningCenter: {0} (auto-open {1}) | LiveDashPanel: {2} | DroRollingTrace: {3} | GhostTrail: {4} (length {5}) ===",
                    FENLAVIK.Properties.Settings.Default.WarningCenterEnabled ? "on" : "off",
                    FENLAVIK.Properties.Settings.Default.WarningCenterAutoOpenSeverity,
                    FENLAVIK.Properties.Settings.Default.LiveDashPanelVisible ? "on" : "off",
                    FENLAVIK.Properties.Settings.Default.DigitalReadoutRollingTraceVisible ? "on" : "off",
                    FENLAVIK.Properties.Settings.Default.TwoDTraceActive ? "on" : "off",
                    FENLAVIK.Properties.Settings.Default.TwoDTraceLength);
            }
            catch (Exception exception)
            {
                return "=== Display settings unavailable: " + exception.Message + " ===";
            }
        }

        /// <summary>
        /// Stops sampling and flushes/closes the log (safe to call repeatedly).
        /// </summary>
        public void Stop()
        {
            // This is also a no-op when Start failed to open the file, since the timer was never
            // started then.
            if (!sampleTimer.Enabled) { return; }
            sampleTimer.Stop();

            if (hangWatchdogTimer != null)
            {
                // Disposing the timer does not wait for a callback already in progress. Such a
                // callback may still write, and WriteLineSafe then finds a null writer.
                hangWatchdogTimer.Dispose();
                hangWatchdogTimer = null;
            }

            lock (writerLock)
            {
                if (writer != null)
                {
                    try
                    {
                        writer.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "=== Debug log session stopped {0:yyyy-MM-dd HH:mm:ss} local ===", DateTime.Now));
                    }
                    catch { /* best effort */ }
                    // Disposed under the lock, so no concurrent write can see a half-closed
                    // writer.
                    writer.Dispose();
                    writer = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
            // Stop returns early when not running, so the timer is disposed here in every case.
            sampleTimer.Dispose();
        }

        /// <summary>
        /// Every sample tick records the current UTC ticks (Interlocked) for the hang watchdog, then writes a sample.
        /// </summary>
        private void SampleTimer_Tick(object sender, EventArgs e)
        {
            // Stamped before sampling, so a slow or failing sample still counts as a live UI tick.
            Interlocked.Exchange(ref lastUiTickUtcTicks, DateTime.UtcNow.Ticks);
            try
            {
                WriteSample();
            }
            catch (Exception exception)
            {
                WriteLineSafe("ERROR sampling: " + exception.Message);
            }
        }

        /// <summary>
        /// Thread-safe single-line append to the log under writerLock, swallowing IO exceptions (locked-file errors etc.)
        /// </summary>
        /// <param name="line">Text to append as one record.</param>
        private void WriteLineSafe(string line)
        {
            // The null check covers writes that arrive after Stop.
            try { lock (writerLock) { writer?.WriteLine(line); } }
            catch { /* swallow — file locked / closed mid-write */ }
        }

        /// <summary>
        /// Fires every HangWatchdogIntervalMs on a System.Threading.Timer (NOT the WinForms sampleTimer, so it keeps beating during
        /// a UI stall). Detects a UI stall by comparing the last recorded UI-tick UTC ticks to UtcNow - the ticks are read via Interlocked to
        /// avoid torn reads against the SampleTimer_Tick writer. The stall time is compared against the UI thread CPU used meanwhile
        /// to tell a busy UI thread from a blocked one.
        /// </summary>
        private void HangWatchdog_Tick(object state)
        {
            try
            {
                // Interlocked.Read keeps the 64-bit value whole in a 32-bit process.
                DateTime lastTickUtc = new DateTime(Interlocked.Read(ref lastUiTickUtcTicks), DateTimeKind.Utc);
                DateTime nowUtc      = DateTime.UtcNow;
                double stalledSeconds = (nowUtc - lastTickUtc).TotalSeconds;

                // Below the threshold nothing is written unless a hang was already in progress.
                if (stalledSeconds >= HangThresholdSeconds)
                {
                    TimeSpan currentCpu = GetUiThreadCpuTime();
                    if (!hangActive)
                    {
                        hangActive = true;
                        hangDetectedUtc  = nowUtc;
                        // Later CPU readings are deltas from this value, so time spent before
                        // detection is not counted.
                        hangDetectedUiCpu = currentCpu;
                        stackCapturesThisHang = 0;
                        WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                            "UI_HANG {0:HH:mm:ss} detected: no UI tick for {1:0.0}s; sampling UI thread CPU to tell busy from blocked.",
                            DateTime.Now, stalledSeconds));
                        // The first capture happens on detection, whatever the CPU share.
                        CaptureUiStack(stalledSeconds);
                    }
                    else
                    {
                        double wallSinceDetection = (nowUtc - hangDetectedUtc).TotalSeconds;
                        // Example: 3.2 s of CPU over 5 s since detection gives 0.64, which is
                        // above 0.50, so a stack is captured.
                        double cpuSinceDetection  = (currentCpu - hangDetectedUiCpu).TotalSeconds;
                        WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                            "UI_HANG {0:HH:mm:ss} ongoing: stalled {1:0.0}s; UI thread CPU {2:0.00}s over the last {3:0.0}s => {4}",
                            DateTime.Now, stalledSeconds, cpuSinceDetection, wallSinceDetection,
                            DescribeHangKind(cpuSinceDetection, wallSinceDetection)));
                        // Max(1.0, ...) keeps a very short interval from inflating the ratio.
                        // After detection, only hangs where the UI thread is mostly busy get more
                        // captures.
                        if ((cpuSinceDetection / Math.Max(1.0, wallSinceDetection)) >= 0.50)
                        {
                            CaptureUiStack(stalledSeconds);
                        }
                    }
                }
                else if (hangActive)
                {
                    hangActive = false;
                    // Measured up to the UI tick that ended the hang, so it covers only the part
                    // after detection. It is clamped at 0 in the output.
                    double wallHangDuration = (lastTickUtc - hangDetectedUtc).TotalSeconds;
                    double cpuDuringHang    = (GetUiThreadCpuTime() - hangDetectedUiCpu).TotalSeconds;
                    WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                        "UI_HANG {0:HH:mm:ss} ended: UI thread CPU {1:0.00}s across the observed {2:0.0}s of the hang => {3}",
                        DateTime.Now, cpuDuringHang, Math.Max(0.0, wallHangDuration),
                        DescribeHangKind(cpuDuringHang, Math.Max(1.0, wallHangDuration))));
                }
            }
            catch
            {
                /* a watchdog must never propagate an exception into Timer thread */
            }
        }

        /// <summary>
        /// Brief, bounded cross-thread capture of the UI thread's managed stack: Thread.Suspend, new StackTrace(uiThread, true), then
        /// Resume. Limited to MaxStackCapturesPerHang per hang and MaxStackCapturesPerSession per session. Any failure of the
        /// Suspend/StackTrace/Resume sequence disables capture for the rest of the session (one line is written), and log writes
        /// swallow lock/IO/dispose errors.
        /// </summary>
        /// <param name="stalledSeconds">How long the UI thread had been silent at capture time.</param>
        private void CaptureUiStack(double stalledSeconds)
        {
            // The per-hang count is reset on each new detection, and the session count only in
            // Start.
            if (stackCaptureUnavailable || uiThread == null
                || stackCapturesThisHang >= MaxStackCapturesPerHang
                || stackCapturesThisSession >= MaxStackCapturesPerSession)
            {
                return;
            }

            // Counted before the attempt, so failed attempts also use up the allowance.
            stackCapturesThisHang++;
            stackCapturesThisSession++;

            StackTrace capturedTrace = null;
            try
            {
                // If the runtime refuses Suspend, the catch below turns capture off for the rest
                // of the session.
                uiThread.Suspend();
                try
                {
                    // "true" requests file names and line numbers where debug information is available.
                    capturedTrace = new StackTrace(uiThread, true);
                }
                finally
                {
                    // This is in finally so the UI thread is resumed even if the stack walk
                    // throws. A thread left suspended would freeze the program.
                    uiThread.Resume();
                }
            }
            catch (Exception exception)
            {
                // Capture is not possible in this session; stop trying.
                stackCaptureUnavailable = true;
                WriteLineSafe("UI_HANG_STACK unavailable (" + exception.GetType().Name + ": " + exception.Message
                              + "); no further stack captures this session.");
                return;
            }

            // A null trace or an empty frame list produces one "empty" line and no frames.
            StackFrame[] frames = capturedTrace == null ? null : capturedTrace.GetFrames();
            if (frames == null || frames.Length == 0)
            {
                WriteLineSafe("UI_HANG_STACK empty (the thread was between managed frames).");
                return;
            }

            WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                "UI_HANG_STACK {0:HH:mm:ss} capture {1} of this hang, stalled {2:0.0}s, {3} frames (innermost first):",
                DateTime.Now, stackCapturesThisHang, stalledSeconds, frames.Length));

            // Example: 55 frames produce 40 frame lines followed by "... 15 more frames".
            int framesToLog = Math.Min(frames.Length, MaxStackFrames);
            for (int frameIndex = 0; frameIndex < framesToLog; frameIndex++)
            {
                WriteLineSafe("    " + DescribeFrame(frames[frameIndex]));
            }
            if (frames.Length > framesToLog)
            {
                WriteLineSafe(string.Format(CultureInfo.InvariantCulture, "    ... {0} more frames", frames.Length - framesToLog));
            }
        }

        private static string DescribeFrame(StackFrame frame)
        {
            MethodBase method = frame.GetMethod();
            if (method == null) { return "<no managed method>"; }
            string type     = method.DeclaringType == null ? "?" : method.DeclaringType.FullName;
            // Frames without debug information report 0, and then no line number is shown.
            string fileLine = frame.GetFileLineNumber() > 0
                ? " line " + frame.GetFileLineNumber().ToString(CultureInfo.InvariantCulture) : string.Empty;
            return type + "." + method.Name + fileLine;
        }

        /// <summary>
        /// Classifies a hang by the share of wall time the UI thread spent on the CPU, to distinguish heavy layout/paint loops from
        /// blocked calls (serial I/O, modal dialogs). A ratio &gt;= 0.5 is busy, &lt;= 0.1 is blocked, in-between is mixed.
        /// </summary>
        private static string DescribeHangKind(double cpuSeconds, double wallSeconds)
        {
            // Zero wall time gives ratio 0, which classifies as BLOCKED.
            double ratio = wallSeconds > 0.0 ? cpuSeconds / wallSeconds : 0.0;
            if (ratio >= 0.50) { return "BUSY (UI thread is executing work, e.g. layout/paint flood)"; }
            if (ratio <= 0.10) { return "BLOCKED (UI thread is waiting, e.g. lock/serial/dialog)"; }
            return "MIXED";
        }

        /// <summary>
        /// Reads the accumulated CPU time of the UI thread by finding its native thread id in Process.Threads.
        /// Returns TimeSpan.Zero when the thread is not found.
        /// </summary>
        private TimeSpan GetUiThreadCpuTime()
        {
            using (Process proc = Process.GetCurrentProcess())
            {
                foreach (ProcessThread thread in proc.Threads)
                {
                    // When no thread matches, zero is returned, so the CPU deltas read 0 and the
                    // hang classifies as BLOCKED.
                    if (thread.Id == (int)uiNativeThreadId)
                    {
                        return thread.TotalProcessorTime; // kernel + user time
                    }
                }
            }
            return TimeSpan.Zero;
        }

        /// <summary>
        /// Collects one diagnostic sample — process handle/memory/GC/CPU counts and open-form/control totals — and appends it as a
        /// timestamped CSV line. Also writes a once-only warning when USER or GDI object counts approach
        /// the per-process limit of 10000, since that is the definitive leak signature.
        /// </summary>
        private void WriteSample()
        {
            DateTime now = DateTime.UtcNow;
            // Example: a tick that comes 5300 ms after the previous one gives 300 ms of lag. An
            // early tick is clamped to 0.
            double uiLagMs = Max(0.0, (now - lastTickUtc).TotalMilliseconds - sampleTimer.Interval);
            // This is the full interval including lag, and it is the divisor for the CPU share.
            double wallMs = (now - lastTickUtc).TotalMilliseconds;
            // Updated before the process is queried, so a sample that throws later still moves the
            // baseline.
            lastTickUtc = now;

            uint gdi, user;
            int handles, threads;
            long workingSet, privateBytes;
            double cpuPct;

            using (Process proc = Process.GetCurrentProcess())
            {
                // GetGuiResources is skipped on Mono, where both counts read 0.
                user = OnMono ? 0 : GetGuiResources(proc.Handle, GR_USEROBJECTS);
                gdi = OnMono ? 0 : GetGuiResources(proc.Handle, GR_GDIOBJECTS);
                handles = proc.HandleCount;
                threads = proc.Threads.Count;
                workingSet = proc.WorkingSet64;
                privateBytes = proc.PrivateMemorySize64;

                TimeSpan cpuNow = proc.TotalProcessorTime;
                // This is the share of the whole machine. Example: 2000 ms of CPU over 5000 ms of
                // wall time on 4 cores gives 10.0.
                cpuPct = wallMs > 0.0 ? (cpuNow - lastCpuTime).TotalMilliseconds / wallMs / Environment.ProcessorCount * 100.0 : 0.0;
                lastCpuTime = cpuNow;
            }

            int formCount = 0;
            int controlCount = 0;
            foreach (Form openForm in Application.OpenForms)
            {
                formCount++;
                // The 1 counts the form itself, which CountControls leaves out.
                controlCount += 1 + CountControls(openForm);
            }

            WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                "{0:HH:mm:ss},{1:0},{2:0},{3},{4},{5},{6},{7},{8},{9:0.0},{10:0.0},{11:0.0},{12},{13},{14},{15:0.0}",
                DateTime.Now, (now - sessionStartUtc).TotalSeconds, uiLagMs, user, gdi, handles, threads,
                formCount, controlCount, workingSet / 1048576.0, privateBytes / 1048576.0, GC.GetTotalMemory(false) / 1048576.0,
                GC.CollectionCount(0), GC.CollectionCount(1), GC.CollectionCount(2), cpuPct));

            // The test is strictly greater, so exactly 8000 does not warn.
            if (!handleWarningLogged && (user > HandleWarningThreshold || gdi > HandleWarningThreshold))
            {
                handleWarningLogged = true;
                WriteLineSafe(string.Format(CultureInfo.InvariantCulture,
                    "WARNING: USER ({0}) or GDI ({1}) objects approaching the 10000 per-process limit; a handle leak will collapse painting soon.", user, gdi));
            }
        }

        /// <summary>
        /// Recursively counts all descendants of <paramref name="control"/>; feeds the form/control totals in
        /// <see cref="WriteSample"/>. The caller adds the root control's own 1.
        /// </summary>
        /// <param name="control">Root control to count the descendants of.</param>
        private static int CountControls(Control control)
        {
            // Counts the direct children here, and their descendants through the recursion below.
            int total = control.Controls.Count;
            foreach (Control child in control.Controls)
            {
                total += CountControls(child);
            }
            return total;
        }
    }
}
