using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Comms;
using FENLAVIK.IO;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI.Controllers;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Wizards;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.UI.Views.MessageBoxes;
using FENLAVIK.UI.Wizards;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    public class CalibrationFileTests
    {
        /// <summary>
        /// The sample calibration is read from the test output folder, next to the test assembly.
        /// </summary>
        private static readonly string SampleCalibration = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.mecal");

        /// <summary>The main window's controller on a window whose user answers Yes and saves to savePath.</summary>
        private static FakeView<IApplicationView> Window(ApplicationModel model, string savePath)
        {
            // Every ShowQuestion on the fake dialogs returns Yes. Any other call returns null.
            var dialogs = new FakeView<IMessageBoxDialog>((name, args) => name == "ShowQuestion" ? (object)DialogResult.Yes : null);
            // The fake window returns the Yes-answering dialogs for DialogBuilder and returns
            // savePath when asked where to save. Everything else returns null.
            var window = new FakeView<IApplicationView>((name, args) => name == "get_DialogBuilder" ? dialogs.View : name == "GetSavePath" ? savePath : null);
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH); // as Program.Main
            // The controller is not kept. The tests reach it only through events raised on the
            // fake window.
            new ApplicationController(new ProcessCommunicationChannel(), null, window.View, model);
            return window;
        }

        /// <summary>A calibration file read as File > Load calibration reads it.</summary>
        private static LoadCalibrationModel Reread(string path)
        {
            var model = new ApplicationModel();
            model.DEFFileManager.AddDeviceDataModel(new FileSource(EcuLink.SampleDef));
            var load = new LoadCalibrationModel(model, new FileSource(path));
            load.LoadCalibration();
            return load;
        }

        [Fact]
        public void CalibrationModifiedOfflineIsSavedWhenTheUserClosesAndSaysYes()
        {
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mecal");
            var model = new ApplicationModel();
            // The load below runs with no unit connected. The test fails if OFFLINE is not
            // reported within 10 s.
            Assert.True(SpinWait.SpinUntil(() => model.DeviceStatus == DeviceStatus.OFFLINE, 10000));
            model.DEFFileManager.AddDeviceDataModel(new FileSource(EcuLink.SampleDef));
            var window = Window(model, saved);
            var ended = new ManualResetEventSlim();
            // Subscribed before LoadOnDevice, so an end raised quickly is not missed.
            model.ProtocolService.CalibrationLoadEnded += (s, e) => ended.Set();
            var load = new LoadCalibrationModel(model, new FileSource(SampleCalibration));
            load.LoadCalibration();
            load.LoadOnDevice();
            Assert.True(ended.Wait(TimeSpan.FromSeconds(20)));

            // This edit comes after the load, so the model no longer matches any saved file and
            // closing has something to save.
            model.DeviceDataModel.GetTableModel(4352).Output[9] = 77.5f;
            var close = new CancelEventArgs();
            window.Raise("Closing", close);

            // Yes to the save question lets the window close.
            Assert.False(close.Cancel);
            Assert.Equal(77.5f, Reread(saved).ImportSourceModel.GetTableModel(4352).Output[9]);
            File.Delete(saved);
        }

        [Fact]
        public void ClosingWhileConnectedWritesTheBackupCalibration()
        {
            string backup = Defaults.BACKUP_CALIBRATION_FILE_PATH;
            // The machine's own backup is kept and restored afterwards. If there was none, the
            // file the test writes is deleted.
            byte[] machines = File.Exists(backup) ? File.ReadAllBytes(backup) : null;
            try
            {
                using (var link = new EcuLink())
                {
                    var window = Window(link.Model, null);
                    // One second of slack, so a write stamped within the same second still counts
                    // as new.
                    DateTime before = DateTime.UtcNow.AddSeconds(-1);
                    link.Model.DeviceDataModel.GetTableModel(4352).Output[9] = 66.5f;

                    window.Raise("Closing", new CancelEventArgs());
                    window.Raise("Disposed", EventArgs.Empty);

                    Assert.True(File.GetLastWriteTimeUtc(backup) >= before);
                    Assert.Equal(66.5f, Reread(backup).ImportSourceModel.GetTableModel(4352).Output[9]);
                }
            }
            finally
            {
                if (machines != null) File.WriteAllBytes(backup, machines); else File.Delete(backup);
            }
        }

        [Fact]
        public void NotesWrittenInTheNotesWindowAreSavedWithTheCalibrationAndReadBack()
        {
            string saved = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mecal");
            using (var link = new EcuLink())
            {
                Ui.Do(() =>
                {
                    // The notes are edited through the window on the UI thread, as a user types
                    // them.
                    var notes = new EditNotes(link.Model.DeviceDataModel.Notes);
                    notes.Show();
                    Ui.Find<TextBox>(notes).Text = "Idle raised to 950 rpm";
                    notes.Close();
                });
                Assert.True(link.Model.DeviceDataModel.SaveToFile(saved));
            }

            Assert.Equal("Idle raised to 950 rpm", Reread(saved).CalibrationNotes.Text);
            File.Delete(saved);
        }
    }
}
