using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.ProcessCommunication;
using FENLAVIK.Properties;
using FENLAVIK.UI.Controllers;
using FENLAVIK.Models;
using FENLAVIK.UI;
using FENLAVIK.UI.Forms.Help.Resources;
using FENLAVIK.UI.Forms.Help.Update;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Views.Help.Resources;
using FENLAVIK.UI.Views.Main;
using FENLAVIK.Util.Config;
using Xunit;

namespace FENLAVIK.Tests
{
    /// <summary>
    /// The download stand-in (stubs/DownloadServer) serving a folder of the test where the
    /// program's RootUri and UpdateUri settings point (localhost:8765).
    /// </summary>
    public class DownloadTests : IDisposable
    {
        /// <summary>
        /// Serves a temporary folder over HTTP at the program's RootUri and drives three download
        /// paths: a connected unit whose DEF is fetched automatically, a DEF ticked in the
        /// resources window, and the update list shown at a first start. Each DEF test serves a
        /// copy of the sample DEF under a version no local catalogue knows, and then deletes it
        /// from the local catalogue and the DEF folder. The constructor saves the two settings the
        /// update test changes, and Dispose puts them back, stops the listener and deletes the
        /// served folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "fenlavik-www-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// Read when the instance is created, before any test changes them, so Dispose can restore
        /// both.
        /// </summary>
        private readonly bool betas = Settings.Default.EnableBetaTest, chooser = Settings.Default.ResolutionWarningCheck;

        public DownloadTests()
        {
            server.Prefixes.Add(Settings.Default.RootUri);
            server.Start();
            // The server loop runs on a background thread, so it does not keep the process alive
            // once the listener stops.
            new Thread(() => DownloadServer.Program.Run(server, root)) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            Settings.Default.EnableBetaTest = betas;
            Settings.Default.ResolutionWarningCheck = chooser;
            server.Stop();
            Directory.Delete(root, true);
        }

        private string Write(string path, string text)
        {
            // The path is relative to the served root; its folders are created as needed.
            path = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Serves a DEF of a version no catalogue of this machine knows yet, listed in the server's
        /// DEF catalogue; returns its path on the server's side. Forget drops it from this machine.
        /// </summary>
        private string ServeNewDef()
        {
            // The sample DEF with its version replaced, so its content matches the served
            // catalogue entry and differs from any DEF already installed.
            string def = Write("resources/Defs/" + defName, File.ReadAllText(EcuLink.SampleDef).Replace("<Version>88</Version>", "<Version>" + defVersion + "</Version>"));
            Write("resources/Defs/defs.xml", "<Folder><Path>Defs</Path><Name>Defs</Name><File><Path>Defs/" + defName + "</Path><Name>" + defName + "</Name><Version>1</Version>" +
                "<DEFInfo><ProductName>SIM ECU</ProductName><ModelName>SIM-1</ModelName><Version>" + defVersion + "</Version></DEFInfo></File></Folder>");
            return def;
        }

        /// <summary>
        /// A random suffix keeps the version and file name new for each instance, so neither a
        /// local catalogue nor an earlier run already holds the DEF.
        /// </summary>
        private readonly string defVersion = "88-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private string defName => "sim-" + defVersion + ".medef";
        private string Downloaded => Path.Combine(Defaults.RESOURCES_DEFS_FOLDER_PATH, defName);

        private void Forget(ApplicationModel model)
        {
            // Removed from the catalogue and saved before the file is deleted, so the local
            // catalogue no longer lists the DEF.
            model.ResourcesModel.LocalDefs.RemoveFile(defName);
            model.ResourcesModel.SaveLocalDefs();
            File.Delete(Downloaded);
        }

        [Fact]
        public void UnknownUnitGetsItsDefFromTheServerAndLoads()
        {
            string def = ServeNewDef();
            var model = new ApplicationModel();
            var downloader = new FakeView<IDEFDownloaderView>();
            // The fake main view answers ShowDEFDownloader with the downloader fake, whose
            // recorded calls show how the download ended; every other call returns null.
            var window = new FakeView<IApplicationView>((method, args) => method == "ShowDEFDownloader" ? downloader.View : null);
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH); // as Program.Main
            new ApplicationController(new ProcessCommunicationChannel(), null, window.View, model);
            try
            {
                // known: false connects without the DEF being known locally, so loading the unit's
                // model needs the download.
                using (var link = new EcuLink(def, model, known: false))
                {
                    Assert.Equal(defVersion, link.Model.DeviceDataModel.VersionInformation.Version);
                    Assert.NotNull(link.Model.DeviceDataModel.GetTableModel(4352));
                    Assert.Contains("ShowSuccessMessage Download Complete.", downloader.Calls);
                    Assert.Equal(File.ReadAllText(def), File.ReadAllText(Downloaded));
                }
            }
            finally
            {
                Forget(model);
            }
        }

        [Fact]
        public void DefTickedInHelpDefResourcesIsDownloadedAndKnownFromThenOn()
        {
            string def = ServeNewDef();
            var model = new ApplicationModel();
            try
            {
                // The Help menu is built on the UI thread and its click is posted, because the
                // resources window it opens is modal.
                var help = Ui.Get(() => new HelpMenu(model, new Form()).MenuItem.MenuItems.Cast<MenuItem>().Single(item => item.Text == Strings.MainMenuUpdateDefResources));
                Ui.Post(help.PerformClick);
                TreeNode file = null;
                // The DEF appears as a second-level node under a catalogue folder once the window
                // has read the server's list.
                Ui.Until(() => (file = Application.OpenForms.OfType<ResourcesForm>().Select(form => Ui.Find<TreeView>(form)).FirstOrDefault()?
                    .Nodes.Cast<TreeNode>().SelectMany(node => node.Nodes.Cast<TreeNode>()).FirstOrDefault(node => node.Text == defName)) != null, "the server's DEF in the list");
                Ui.Do(() => file.Checked = true);
                Ui.Post(() => Ui.Find<Button>(file.TreeView.FindForm(), b => b.Text == "&Next").PerformClick());

                // Waits on the local catalogue, so the download has finished and been recorded
                // before the file and the DEF manager are checked.
                Ui.Until(() => model.ResourcesModel.LocalDefs.GetFileByName(defName) != null, "the downloaded DEF in the local catalogue");
                Assert.Equal(File.ReadAllText(def), File.ReadAllText(Downloaded));
                Assert.NotNull(model.DEFFileManager.GetDeviceDataModel(new DeviceDataInformationModel { ProductName = "SIM ECU", ModelName = "SIM-1", Version = defVersion }));
            }
            finally
            {
                // The wizard and any message it shows are closed, as the user would.
                Ui.Do(() => Application.OpenForms.Cast<Form>().Where(form => form.Modal).Reverse().ToList().ForEach(form => form.Close()));
                Forget(model);
            }
        }

        [Fact]
        public void UpdatePromptOfAFirstStartOpensTheUpdateWindowWithTheReleasesNewestFirstWithoutBetas()
        {
            // Betas are disabled so the beta entry should not be listed; both settings are
            // restored by Dispose.
            Settings.Default.EnableBetaTest = false;
            Settings.Default.ResolutionWarningCheck = true; // a first start: the layout choice opens
            // Two releases listed oldest first and one beta, so the expected list shows both
            // sorting and filtering.
            Write("resources/Updates/updates.xml", "<Updates>" +
                "<Application><Name>FENLAVIK</Name><Version>1.0.0.0</Version><Uri>x</Uri><Type>Release</Type></Application>" +
                "<Application><Name>FENLAVIK</Name><Version>1.2.0.0</Version><Uri>y</Uri><Type>Release</Type></Application>" +
                "<BetaApplication><Name>FENLAVIK</Name><Version>1.3.0.0</Version><Uri>z</Uri><Type>Beta</Type></BetaApplication></Updates>");
            var window = MainWindow.Open(() =>
            {
                // At startup the program asks about a newer version, and "Yes" opens the update
                // window.
                Assert.StartsWith(Strings.UpdateNewerVersionExistsTitle, Ui.Answer("Yes"));
                UpdateForm form = null;
                Ui.Until(() => (form = Application.OpenForms.OfType<UpdateForm>().FirstOrDefault()) != null, "the update window");
                try
                {
                    var grid = Ui.Get(() => Ui.Find<DataGridView>(form));
                    Ui.Until(() => grid.Rows.Count == 2, "the update list", 10000);
                    // The third column holds the version; the newer release comes first, and the
                    // beta is absent.
                    Assert.Equal(new[] { "1.2.0.0", "1.0.0.0" }, Ui.Get(() => grid.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[2].Value).ToArray()));
                    // The window's controls are the UI thread's, which paints them and takes their clicks.
                    Assert.DoesNotContain(true, Ui.Get(() => Ui.All(form).Select(control => control.InvokeRequired).ToArray()));
                }
                finally
                {
                    // Closed inside the callback even when an assertion fails, so the main window
                    // can close afterwards.
                    Ui.Do(form.Close);
                }
            });
            MainWindow.Close(window);
        }
    }
}
