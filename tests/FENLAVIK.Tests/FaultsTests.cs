using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FENLAVIK.Models.Data.Faults;
using FENLAVIK.UI.Model.Faults;
using Xunit;

namespace FENLAVIK.Tests
{
    public class FaultsTests
    {
        /// <summary>Starts one operation of the model once the last has ended, and waits for it to end.</summary>
        private static void Run(IFaultLogModel faults, Action operation)
        {
            // Waiting before as well as after keeps an operation from starting while the model is
            // still busy with an earlier one.
            Assert.True(SpinWait.SpinUntil(() => !faults.IsBusy, 30000));
            operation();
            Assert.True(SpinWait.SpinUntil(() => !faults.IsBusy, 30000));
        }

        [Fact]
        public void FaultLogReadsTheUnitsActiveFaultsAndHistoryAndClearsThem()
        {
            using (var link = new EcuLink())
            {
                IFaultLogModel faults = link.Model.FaultLogModel;
                var failures = new List<string>();
                // Failures are collected instead of thrown, so the list is checked for emptiness
                // only after all three operations have run.
                faults.OperationFailed += (s, e) => failures.Add(e);

                // The stand-in raises Rev limiter (901) as its RPM passes 7500; its active bits report it.
                Assert.True(SpinWait.SpinUntil(() => faults.ActiveCodes.Any(c => c.Code == 901), 30000));
                Run(faults, faults.Refresh);
                FaultDiagnosticReport report = faults.Report;
                Assert.Equal(FaultLogSupport.Supported, faults.Support);
                Assert.Equal(report.Info.NumFrameLinks, report.FrameLayout.Count);
                FaultSummaryEntry revLimiter = report.Summary.Single(e => e.Code == 901);
                Assert.True(revLimiter.IsActive);
                Assert.Equal("Rev limiter", revLimiter.CatalogueEntry.Name);

                Run(faults, faults.LoadHistory);
                Assert.True(report.HistoryComplete);
                FaultLogRecord occurrence = report.Records.First(r => r.Type == FaultRecordType.Occurrence && r.Code == 901);
                // The occurrence's frame is decoded with the report's frame layout; an RPM link
                // value above 7500 ties the record to the limit that raised the fault.
                Assert.True(report.DecodeFrame(occurrence).Single(v => v.LinkId == FaultLogModel.RPM_LINK_ID).Value > 7500);

                Run(faults, faults.Clear);
                Assert.Empty(failures);
                Assert.DoesNotContain(report.Summary, e => e.IsActive || e.Count > 0);
                // Clearing zeroes the active state and the counts but keeps the lifetime total,
                // and it adds a Clear record as the first entry.
                Assert.True(report.Summary.Single(e => e.Code == 901).Lifetime >= 1);
                Assert.Equal(FaultRecordType.Clear, report.Records.First().Type);
                Assert.True(SpinWait.SpinUntil(() => faults.ActiveCodes.Count == 0, 5000));
            }
        }

        [Fact]
        public void SavedReportOpensWithTheSameRowsAndOtherJsonIsRefused()
        {
            var report = new FaultDiagnosticReport
            {
                Info = new FaultLogInfo { LogCapacity = 64, LogUsed = 1, EngineHoursX100 = 1234 },
                FrameLayout = { new FaultFrameLayoutEntry(1, 4) { Name = "RPM", Unit = "rpm" } },
                Summary = { new FaultSummaryEntry { Code = 901, State = FaultState.Active, Count = 1, Lifetime = 3, LastRtc = 1440 } },
                Records = { new FaultLogRecord { Magic = FaultLogRecord.MAGIC, Type = FaultRecordType.Occurrence, Seq = 7, Code = 901, Count = 1, Lifetime = 3, BodyLength = 4, Body = BitConverter.GetBytes(7800f) } },
                HistoryComplete = true,
            };
            // A GUID in the name keeps runs from sharing one file; finally removes the file even
            // when an assertion fails.
            string path = Path.Combine(Path.GetTempPath(), "fenlavik-faults-" + Guid.NewGuid().ToString("N") + ".json");
            try
            {
                FaultReportSerializer.Save(report, path);
                FaultDiagnosticReport opened = FaultReportSerializer.Load(path);
                Assert.Equal(1234u, opened.Info.EngineHoursX100);
                FaultSummaryEntry entry = opened.Summary.Single();
                Assert.Equal(new object[] { (ushort)901, FaultState.Active, (ushort)1, 3u, 1440u }, new object[] { entry.Code, entry.State, entry.Count, entry.Lifetime, entry.LastRtc });
                FaultLogRecord record = opened.Records.Single();
                // The saved record never had a description set, so "Rev limiter" comes from code
                // 901 once the file is opened.
                Assert.Equal(new object[] { (ushort)901, 7u, "Rev limiter" }, new object[] { record.Code, record.Seq, record.Description });
                // The layout has one link of 4 bytes and the body holds 7800 as a float, so
                // decoding gives that single value back.
                Assert.Equal(7800f, opened.DecodeFrame(record).Single().Value);
                Assert.True(opened.HistoryComplete);

                File.WriteAllText(path, "{\"format\":\"some-other-file\",\"records\":[]}");
                Assert.Equal("Not a FENLAVIK fault report (missing format marker)", Assert.Throws<FormatException>(() => FaultReportSerializer.Load(path)).Message);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
