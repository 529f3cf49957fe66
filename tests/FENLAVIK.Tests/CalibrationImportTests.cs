using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.IO;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Wizards;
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
                var item = Ui.Get(() => form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "File").MenuItems.Cast<MenuItem>().Single(m => m.Text == Strings.MainMenuLoadBasemap));
                Ui.Post(item.PerformClick);
                Ui.Answer(Strings.Load, dialog =>
                {
                    var tree = Ui.Find<TreeView>(dialog);
                    // The dialog's tree lists folders at its root and files one level down.
                    tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(root => root.Nodes.Cast<TreeNode>()).Single(node => node.Text == "sample.mecal");
                });
                Imported(link);
            }
            MainWindow.Close(form);
        }

        /// <summary>The load wizard's review, notes and load answered; the unit holds the sample calibration.</summary>
        private static void Imported(EcuLink link)
        {
            // The dialogs come in a fixed order: review, notes, the wizard's Load Calibration, the
            // Yes confirmation, then the loaded message.
            Assert.StartsWith("Import review", Ui.Answer("Import"));
            Ui.Answer("OK"); // the calibration's notes
            Ui.Post(() => Ui.Find<Button>(Application.OpenForms.OfType<LoadCalibrationWizard>().Single(), b => b.Text == "Load Calibration").PerformClick());
            Ui.Answer("Yes");
            Ui.Answer("OK"); // loaded

            // These values are read from the unit's model, so they show what reached the unit.
            Assert.Equal(50.5f, link.EcuModel.GetTableModel(4352).Output[2]);
            Assert.Equal(950f, link.EcuModel.GetDriverModel(8208).ConfigParams[0].Value);
        }
    }
}
