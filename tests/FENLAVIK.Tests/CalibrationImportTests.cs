/*
 * Drives the main window through loading a calibration into a unit simulated by EcuLink, then
 * checks the unit's models. Each test opens the window, ties an EcuLink to the window's model,
 * starts a load, and answers the wizard's dialogs in order through Ui: the import review, the
 * calibration's notes, Load Calibration, the Yes confirmation and the loaded message. Calls that
 * lead into a modal dialog go through Ui.Post, so that the Ui.Answer after them can respond.
 * Imported holds the dialog sequence and the checks that the first two tests share.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Wizards;
using FENLAVIK.UI.Model.Wizards.CalibrationImport;
using Xunit;

namespace FENLAVIK.Tests
{
    public class CalibrationImportTests
    {
        [Fact]
        public void CalibrationFileIsReviewedAndImportedIntoTheConnectedUnit()
        {
            var form = MainWindow.Open();
            using (var link = new EcuLink(model: MainWindow.Model(form)))
            {
                string mecal = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.mecal");
                // File > Load calibration, after the file dialog
                Ui.Post(() => link.Model.LoadCalibration(new FileSource(mecal)));
                Imported(link);
            }
            MainWindow.Close(form);
        }

        [Fact]
        public void BaseMapListedInLoadBasemapIsImportedIntoTheConnectedUnit()
        {
            var form = MainWindow.Open();
            using (var link = new EcuLink(model: MainWindow.Model(form)))
            {
                // Finds the Load basemap entry under File by its localized text, reading the menu
                // on the UI thread through Ui.Get.
                var item = Ui.Get(() => form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "File").MenuItems.Cast<MenuItem>().Single(m => m.Text == Strings.MainMenuLoadBasemap));
                Ui.Post(item.PerformClick);
                Ui.Answer(Strings.Load, dialog =>
                {
                    var tree = Ui.Find<TreeView>(dialog);
                    // Picks the node named sample.mecal from the children of every root; Single
                    // fails if the file is listed twice or not at all.
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>()).Single(node => node.Text == "sample.mecal");
                });
                Imported(link);
            }
            MainWindow.Close(form);
        }

        [Fact]
        public void TableSharingItsIdWithADriverIsImportedAloneWhenOnlyTheTableIsApproved()
        {
            // The idle driver takes the fuel map's id, in the unit's DEF and in the calibration.
            string def = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".medef");
            string mecal = Path.ChangeExtension(def, ".mecal");
            // Both files get the same replacement, so in the unit's DEF and in the calibration
            // alike the driver's id 8208 becomes 4352, the id of the table checked below.
            File.WriteAllText(def, File.ReadAllText(EcuLink.SampleDef).Replace("<id>8208</id>", "<id>4352</id>"));
            File.WriteAllText(mecal, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.mecal")).Replace("<id>8208</id>", "<id>4352</id>"));
            var form = MainWindow.Open();
            using (var link = new EcuLink(def, MainWindow.Model(form)))
            {
                Ui.Post(() => link.Model.LoadCalibration(new FileSource(mecal)));
                // Only the tables ticked in the review.
                Ui.Answer("Import", dialog =>
                {
                    foreach (ListViewItem item in Ui.Find<ListView>(dialog).Items)
                        item.Checked = ((CalibrationImportCandidate)item.Tag).Kind == CalibrationImportCandidateKind.Table;
                });
                Ui.Answer("OK"); // the calibration's notes
                // The wizard opens after the notes dialog; waiting until it is visible keeps the
                // Single below from running too early.
                Ui.Until(() => Application.OpenForms.OfType<LoadCalibrationWizard>().Any(w => w.Visible), "the load wizard");
                var wizard = Ui.Get(() => Application.OpenForms.OfType<LoadCalibrationWizard>().Single());
                string[] listed = Ui.Get(() => Ui.Find<TreeView>(wizard).Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Text).ToArray());
                Ui.Post(() => Ui.Find<Button>(wizard, b => b.Text == "Load Calibration").PerformClick());
                Ui.Answer("Yes");
                Ui.Answer("OK"); // loaded

                Assert.Contains("Fuel map", listed);
                Assert.DoesNotContain("Idle control", listed);
                // Table 4352 still gets the calibration's value, even though the driver with the
                // same id was left out.
                Assert.Equal(50.5f, link.EcuModel.GetTableModel(4352).Output[2]);
            }
            MainWindow.Close(form);
            File.Delete(def);
            File.Delete(mecal);
        }

        /// <summary>The load wizard's review, notes and load answered; the unit holds the sample calibration.</summary>
        private static void Imported(EcuLink link)
        {
            // The text that Answer returns shows the first dialog is the import review; its ticks
            // are left as they are.
            Assert.StartsWith("Import review", Ui.Answer("Import"));
            Ui.Answer("OK"); // the calibration's notes
            Ui.Post(() => Ui.Find<Button>(Application.OpenForms.OfType<LoadCalibrationWizard>().Single(), b => b.Text == "Load Calibration").PerformClick());
            Ui.Answer("Yes");
            Ui.Answer("OK"); // loaded

            // The table and driver 8208 both reach the unit's model, with the values from
            // sample.mecal.
            Assert.Equal(50.5f, link.EcuModel.GetTableModel(4352).Output[2]);
            Assert.Equal(950f, link.EcuModel.GetDriverModel(8208).ConfigParams[0].Value);
        }
    }
}
