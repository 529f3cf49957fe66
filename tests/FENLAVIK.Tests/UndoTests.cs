using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;

namespace FENLAVIK.Tests
{
    public class UndoTests
    {
        [Fact]
        public void ValueTypedInA2dTableIsUndoneAndRedoneByTheEditKeysAndTheUnitFollows()
        {
            var form = MainWindow.Open();
            using (var link = new EcuLink(model: MainWindow.Model(form)))
            {
                var unit = link.EcuModel.GetTableModel(4352);
                var fuel = link.Model.DeviceDataModel.GetTableModel(4352);
                float before = unit.Output[0];
                // Each step reaches the unit, whose echo of it is back (within its next frames) before the next step.
                void UnitHolds(float value, string step)
                {
                    Assert.True(SpinWait.SpinUntil(() => unit.Output[0] == value && fuel.Output[0] == value, 10000), step + " did not reach the unit: " + unit.Output[0]);
                    var frames = new CountdownEvent(3);
                    link.Model.ProtocolService.MessageFrameReceived += (s, frame) => { if (!frames.IsSet) frames.Signal(); };
                    frames.Wait(5000);
                }

                // The Edit menu, opened while there is nothing to undo, shows Undo and Redo grey.
                Ui.Do(() => Ui.Call(form.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Edit"), "OnPopup", EventArgs.Empty));

                var table = Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(new Table2DWidget { Table = new Table { Id = 4352 } }, new Settings()));
                var surface = Ui.Get(() => Ui.All(table).First(c => c.GetType().Name.EndsWith("GridSurface")));
                Ui.Until(() => table.ContextMenu?.MenuItems.Count > 0, "the table's menu");
                Ui.Do(() => Ui.Call(surface, "SetCurrentCell", 1, 1));
                // Return opens the input box, which then has the key's release.
                Ui.Post(() => Ui.Call(surface, "OnKeyDown", new KeyEventArgs(Keys.Return)));
                Ui.Answer("OK", dialog => Ui.Find<InputBox>(dialog).Input = "55");
                UnitHolds(55f, "the typed value");

                // The keys go to the main window, which hands its shortcuts to its menu.
                Ui.Do(() => Ui.Call(form, "ProcessCmdKey", new Message(), Keys.Control | Keys.Z));
                UnitHolds(before, "Ctrl+Z");
                Ui.Do(() => Ui.Call(form, "ProcessCmdKey", new Message(), Keys.Control | Keys.Y));
                UnitHolds(55f, "Ctrl+Y");
            }
            MainWindow.Close(form);
        }
    }
}
