/*
 * Loads table presets into the unit through the context menu of a fuel map table widget. FuelMap
 * builds the widget for table 4352 and waits for its menu. Menu posts a click on an entry, so the
 * test thread stays free to answer the dialogs it opens. One test loads the built-in sample
 * preset. The other saves a preset with a changed cell under a unique name, then loads it in a
 * second session.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.Util.Config;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;

namespace FENLAVIK.Tests
{
    public class PresetTests
    {
        private static Control FuelMap(EcuLink link)
        {
            var control = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new Table2DWidget { Table = new Table { Id = 4352 } }, new Settings()));
            // Entries are found by their text, so the test waits until the menu has items before
            // any click.
            Ui.Until(() => control.ContextMenu?.MenuItems.Count > 0, "the table's menu");
            return control;
        }

        private static void Menu(Control table, string item) =>
            Ui.Post(() => table.ContextMenu.MenuItems.Cast<MenuItem>().First(m => m.Text == item).PerformClick());

        [Fact]
        public void BuiltInPresetIsListedAndLoadedIntoTheUnit()
        {
            using (var link = new EcuLink())
            {
                Menu(FuelMap(link), Strings.ImportFromBuiltInLibrary);
                Ui.Answer(Strings.Load, presets =>
                {
                    var list = Ui.Find<ListView>(presets);
                    // Each row reads as its text and first sub-item, and the built-in library must
                    // list only the one sample preset.
                    Assert.Equal(new[] { "Presets.sample Fuel map" }, list.Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text));
                    list.Items[0].Selected = true;
                });
                // Confirms loading the chosen preset into the unit, after which the table's cell 2
                // must reach 50.5.
                Ui.Answer("Yes");
                // The preset holds the sample calibration's fuel map.
                Assert.True(SpinWait.SpinUntil(() => link.EcuModel.GetTableModel(4352).Output[2] == 50.5f, 10000), "the unit to take the preset");
            }
        }

        [Fact]
        public void TablePresetSavedToTheLibraryIsLoadedIntoTheUnitInALaterSession()
        {
            string name = "test-" + Guid.NewGuid().ToString("N");
            string file = Path.Combine(Defaults.USER_PRESETS_FOLDER_PATH, name + ".mepres");
            using (var link = new EcuLink())
            {
                // Sets cell 0 to 77 so that the saved preset carries a value the later session can
                // look for.
                link.Model.DeviceDataModel.GetTableModel(4352).Output[0] = 77f;
                Menu(FuelMap(link), Strings.SaveAsBuiltInLibraryPreset);
                Ui.Answer("Save", dialog => Ui.FileName(dialog, file));
                Ui.Answer("OK"); // saved
            }
            // The preset file is deleted only after the second session has loaded it from the
            // library.
            try
            {
                using (var link = new EcuLink())
                {
                    Menu(FuelMap(link), Strings.ImportFromBuiltInLibrary);
                    Ui.Answer(Strings.Load, presets =>
                    {
                        var list = Ui.Find<ListView>(presets);
                        list.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
                    });
                    Ui.Answer("Yes");
                    Assert.True(SpinWait.SpinUntil(() => link.EcuModel.GetTableModel(4352).Output[0] == 77f, 10000), "the unit to take the preset");
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
