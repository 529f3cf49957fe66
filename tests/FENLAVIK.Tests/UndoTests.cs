using System.Threading;
using FENLAVIK.Models.Data.Table;
using Xunit;

namespace FENLAVIK.Tests
{
    public class UndoTests
    {
        [Fact]
        public void KeyEditOfA2dTableMadeWithEventsOffIsOneUndoStep()
        {
            using (var link = new EcuLink())
            {
                TableModel fuel = link.Model.DeviceDataModel.GetTableModel(4352);
                var undo = link.Model.UndoService;
                float before = fuel.Output[9];

                // As Table2dControl does for W: events off while the selected cells step, on again,
                // then saved on key up.
                fuel.Output.EventsEnabled = fuel.Input0.EventsEnabled = fuel.Input1.EventsEnabled = false;
                fuel.Output[9] = before + fuel.IncrementValue;
                fuel.Output.EventsEnabled = fuel.Input0.EventsEnabled = fuel.Input1.EventsEnabled = true;
                fuel.Save();
                var unit = link.EcuModel.GetTableModel(4352);
                float edited = before + fuel.IncrementValue;
                // Each step reaches the unit, whose echo of it is back before the next step.
                bool Settled(float value) => SpinWait.SpinUntil(() => unit.Output[9] == value && fuel.Output[9] == value, 5000);
                Assert.True(Settled(edited), "edit " + unit.Output[9] + " " + fuel.Output[9]);

                Assert.True(undo.CanUndo);
                undo.Undo();
                Assert.True(Settled(before), "undo " + unit.Output[9] + " " + fuel.Output[9] + " " + before);
                undo.Redo();
                Assert.True(Settled(edited), "redo " + unit.Output[9] + " " + fuel.Output[9] + " " + undo.CanUndo + " " + link.Model.DeviceStatus);
            }
        }
    }
}
