using System;
using System.IO;
using System.Linq;
using System.Threading;
using FENLAVIK.Comms;
using FENLAVIK.IO;
using FENLAVIK.UI;
using FENLAVIK.UI.Model.Layout;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Wizards;
using Xunit;

namespace FENLAVIK.Tests
{
    public class ApplicationModelTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "fenlavik-tests-" + Guid.NewGuid().ToString("N"));

        public ApplicationModelTests() { Directory.CreateDirectory(folder); }

        public void Dispose() { Directory.Delete(folder, true); }

        private string Write(string name, string text)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>The model as MainForm creates it, knowing the test's DEF, with a calibration loaded offline.</summary>
        private ApplicationModel LoadedOffline()
        {
            var model = new ApplicationModel();
            // As the program starts: offline once the offline channel is open, before a user loads.
            Assert.True(SpinWait.SpinUntil(() => model.DeviceStatus == DeviceStatus.OFFLINE, 10000));
            model.DEFFileManager.AddDeviceDataModel(new FileSource(Write("test.medef", DataModelTests.Ecu("P1", 0))));
            var ended = new ManualResetEventSlim();
            model.ProtocolService.CalibrationLoadEnded += (s, e) => ended.Set();

            var load = new LoadCalibrationModel(model, new FileSource(Write("test.mecal", DataModelTests.Ecu("P1", 3))));
            load.LoadCalibration();
            Assert.NotNull(load.DataModels);
            load.LoadOnDevice();

            Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));
            // The last reply is handled on the reader's thread, which may still be running.
            SpinWait.SpinUntil(() => model.DeviceDataModel?.GetDriverModel(200).ConfigParams[0].Value == 103f, 5000);
            return model;
        }

        [Fact]
        public void CalibrationLoadedOfflineBecomesTheDataModelWithItsValues()
        {
            var model = LoadedOffline();

            Assert.Same(DeviceStatus.OFFLINE, model.DeviceStatus);
            Assert.NotNull(model.DeviceDataModel);
            Assert.Equal(3f + 63 / 2f, model.DeviceDataModel.GetTableModel(101).Output[63]);
            Assert.Equal(103f, model.DeviceDataModel.GetDriverModel(200).ConfigParams[0].Value);
            Assert.True(model.CanPerformOperation(AppOperation.SaveCalibration).IsSuccessful);
        }

        [Fact]
        public void OperationsNeedADataModelAndMostNeedAConnectedEcu()
        {
            var model = new ApplicationModel();
            var refused = model.CanPerformOperation(AppOperation.SaveCalibration);
            Assert.False(refused.IsSuccessful);
            Assert.Equal(Strings.OperationRequiresDataModel, refused.Message);

            model = LoadedOffline();
            Assert.True(model.CanPerformOperation(AppOperation.EditCalibrationNotes).IsSuccessful);
            var offline = model.CanPerformOperation(AppOperation.FWUpdate);
            Assert.False(offline.IsSuccessful);
            Assert.Equal(Strings.OperationRequiresEcuOnline, offline.Message);
            Assert.Equal(Strings.OperationRequiresCustomCanFW, model.CanPerformOperation(AppOperation.CustomCan).Message);
            Assert.Equal(Strings.OperationRequiresEcuOnline, model.CanPerformOperation(AppOperation.DBWAutoCalib).Message);

            model.DeviceStatus = DeviceStatus.CONNECTED;
            Assert.True(model.CanPerformOperation(AppOperation.FWUpdate).IsSuccessful);
            Assert.Equal(Strings.OperationRequiresDBWAutoCalibFW, model.CanPerformOperation(AppOperation.DBWAutoCalib).Message);
            Assert.Equal(Strings.OperationRequiresLoggingStarted, model.CanPerformOperation(AppOperation.AddLoggingMarker).Message);
        }

        [Fact]
        public void WidgetLayoutReadsItsSourceBecomesDirtyAndSavesToItsFile()
        {
            var file = new FileSource(Path.Combine(folder, "layouts", "Mine.melayout"));
            var layout = new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"), file);
            Assert.False(layout.IsDirty);

            layout.Layout.Tabs.First().Name = "Renamed";
            Assert.True(layout.IsDirty);
            layout.Save();
            Assert.False(layout.IsDirty);

            var reread = new WidgetLayout(new ResourceSource("Layouts/WidescreenLayout.melayout"), file);
            Assert.True(reread.PathExists);
            Assert.Equal("Renamed", reread.Layout.Tabs.First().Name);
        }
    }
}
