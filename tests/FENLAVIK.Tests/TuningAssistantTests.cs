/*
 * Drives the Tuning Assistant end to end. A temporary CSV log of ten identical rows, at an AFR 10
 * % above stoich, is loaded through the ECU menu and its dialogs. The suggestions are then applied
 * and confirmed. The unit's copy of table 4352 must then match the program's copy, with only
 * element 18 scaled by 1.1.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Forms.Tools.TuningAssistant;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Providers;
using Xunit;

namespace FENLAVIK.Tests
{
    public class TuningAssistantTests
    {
        [Fact]
        public void LeanCellsInACsvLogBecomeSuggestionsThatApplyToTheUnitsVeTable()
        {
            // Ten rows on the fuel map's RPM 2500 / MAP 60 cell, 10 % leaner than the target.
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            double lean = Math.Round(FuelRatioDisplayService.StoichAfr, 3) * 1.1;
            // Invariant culture keeps the decimal point a dot, so a comma-decimal locale cannot
            // split the AFR into an extra CSV field.
            File.WriteAllLines(csv, new[] { "Time,RPM,MAP,AFR" }.Concat(Enumerable.Range(0, 10).Select(i => $"{i},2500,60,{lean.ToString(CultureInfo.InvariantCulture)}")));
            using (var link = new EcuLink())
            {
                float[] expected = link.Model.DeviceDataModel.GetTableModel(4352).Output.ToArray();
                expected[18] = (float)(expected[18] * 1.1);
                var menu = Ui.Get(() => new ECUMenu(link.Model, Ui.Window()).MenuItem);
                Ui.Do(() => menu.MenuItems.Cast<MenuItem>().First(m => m.Text == "Tuning Assistant...").PerformClick());
                var view = Ui.Get(() => Application.OpenForms.OfType<TuningAssistantView>().Single());

                // The click is posted rather than sent because it opens a modal file dialog, and a
                // waiting call would block until that dialog closed.
                Ui.Post(() => Ui.Find<Button>(view, b => b.Text == "Open log...").PerformClick());
                Ui.Answer("Open", dialog => Ui.FileName(dialog, csv));
                Ui.Answer("Use CSV");
                Ui.Until(() => Ui.Find<Button>(view, b => b.Text == "Apply suggestions").Enabled, "the suggestions");
                Ui.Answer("Apply suggestions");
                Ui.Answer("Yes");

                Assert.True(SpinWait.SpinUntil(() => link.EcuModel.GetTableModel(4352).Output.ToArray().Zip(expected, (unit, value) => Math.Abs(unit - value) < 1e-3).All(same => same), 10000), "the unit's VE cell to rise by 10 %");
            }
            File.Delete(csv);
        }
    }
}
