using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.Table;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.Widgets.DataChannel;
using Xunit;

namespace FENLAVIK.Tests
{
    public class TableEditTests
    {
        /// <summary>
        /// Each call puts the widget in a new shown window, as a tab would.
        /// </summary>
        private static Control Widget(EcuLink link, Widget widget) =>
            Ui.Show(() => new WidgetControlFactory(link.Model).CreateWidget(widget, new Settings()));

        /// <summary>
        /// The grid surface type is only matched by name, so the first descendant whose type name
        /// ends in GridSurface is used.
        /// </summary>
        private static Control Surface(Control widget) => Ui.Get(() => Ui.All(widget).First(c => c.GetType().Name.EndsWith("GridSurface")));

        /// <summary>A key pressed and released on the grid; a formula or value key opens its input box, answered with the text.</summary>
        private static void Key(Control surface, Keys key, string input = null)
        {
            // Posted rather than sent: the key may open a modal input box, and Answer must run on
            // this thread while that box is open.
            Ui.Post(() => { Ui.Call(surface, "OnKeyDown", new KeyEventArgs(key)); Ui.Call(surface, "OnKeyUp", new KeyEventArgs(key)); });
            if (input != null)
                Ui.Answer("OK", dialog => Ui.Find<InputBox>(dialog).Input = input);
        }

        /// <summary>
        /// Polls the unit's table for up to 10 s and allows a difference of 0.001 for float
        /// rounding.
        /// </summary>
        private static void UnitHolds(EcuLink link, ushort table, int index, float value) =>
            Assert.True(SpinWait.SpinUntil(() => System.Math.Abs(link.EcuModel.GetTableModel(table).Output[index] - value) < 1e-3, 10000), $"the unit's table {table}[{index}] to be {value}");

        [Fact]
        public void ValueInterpolationAndFormulaOnA2DSelectionReachTheUnitAndSaveStoresThem()
        {
            using (var link = new EcuLink())
            {
                var table = link.Model.DeviceDataModel.GetTableModel(4352);
                var control = (Table2dControl)Widget(link, new Table2DWidget { Table = new Table { Id = 4352 } });
                var surface = Surface(control);
                // A menu with items shows the widget has loaded its table.
                Ui.Until(() => control.ContextMenu?.MenuItems.Count > 0, "the table's menu");

                // Cell (1, 1) is expected to write output index 0 in the unit.
                Ui.Do(() => Ui.Call(surface, "SetCurrentCell", 1, 1));
                Key(surface, Keys.Return, "55");
                UnitHolds(link, 4352, 0, 55f);

                // Row 2 covers outputs 8 to 15, eight cells per row.
                Ui.Do(() => Ui.Call(surface, "SelectOutputRow", 2));
                float first = table.Output[8], last = table.Output[15];
                Ui.Do(() => control.ContextMenu.MenuItems.Cast<MenuItem>().SelectMany(m => m.MenuItems.Cast<MenuItem>()).First(m => m.Text == "Horizontally").PerformClick());
                // Index 12 is column 4 of that row and is interpolated linearly along the first
                // axis. For example, with axis values 0 to 7 evenly spaced, it would be first +
                // (last − first)·4/7.
                UnitHolds(link, 4352, 12, first + (last - first) * (table.Input0[4] - table.Input0[0]) / (table.Input0[7] - table.Input0[0]));

                Ui.Do(() => Ui.Call(surface, "SelectOutputRow", 3));
                float doubled = table.Output[16] * 2;
                // The formula key opens an input box, and "*2" doubles each cell of the selected
                // row, which is 3 (outputs 16 to 23).
                Key(surface, Keys.Oemplus, "*2");
                UnitHolds(link, 4352, 16, doubled);
                // The unit takes the row's values one by one.
                SpinWait.SpinUntil(() => table.Output.SequenceEqual(link.EcuModel.GetTableModel(4352).Output), 10000);
                Assert.Equal(table.Output.ToArray(), link.EcuModel.GetTableModel(4352).Output.ToArray());

                // The edits mark the table as changed in the unit's non-volatile memory; clicking
                // Save must clear that flag.
                Ui.Until(() => table.NonVolatileMemoryDirty, "the unsaved change");
                Ui.Do(() => Ui.Find<Button>(control, b => b.Text == "Save").PerformClick());
                Ui.Until(() => !table.NonVolatileMemoryDirty, "the unit to store the table");
            }
        }

        [Fact]
        public void TrimTableAddedToTheWholeTableReachesTheUnit()
        {
            using (var link = new EcuLink())
            {
                float[] fuel = link.Model.DeviceDataModel.GetTableModel(4352).Output.ToArray();
                float[] trim = link.Model.DeviceDataModel.GetTableModel(6656).Output.ToArray();
                var control = Widget(link, new Table2DWidget { Table = new Table { Id = 4352 } });
                Ui.Until(() => control.ContextMenu?.MenuItems.Count > 0, "the table's menu");
                // A submenu path: Apply Trim To Entire Table, then Add.
                Ui.Do(() => control.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Apply Trim To Entire Table").MenuItems.Cast<MenuItem>().Single(m => m.Text == "Add").PerformClick());
                Ui.Answer("Apply"); // the wizard offers the percent trim table for this one
                // Each fuel cell must become itself plus the trim cell at the same index.
                Assert.True(SpinWait.SpinUntil(() => link.EcuModel.GetTableModel(4352).Output.ToArray().SequenceEqual(fuel.Zip(trim, (f, t) => f + t)), 10000), "the unit's fuel map plus the trim");
            }
        }

        [Fact]
        public void StepOnA1DTableCellReachesTheUnit()
        {
            using (var link = new EcuLink())
            {
                var table = link.Model.DeviceDataModel.GetTableModel(4608);
                var surface = Surface(Widget(link, new Table1DWidget { Table = new Table { Id = 4608 } }));
                // The 1D grid holds 17 rows once the table is loaded.
                Ui.Until(() => (int)surface.GetType().GetProperty("RowCount").GetValue(surface) == 17, "the table's cells");

                float stepped = table.Output[2] + table.IncrementValue;
                // Row 3 maps to output index 2; W steps that cell by the table's IncrementValue,
                // with no input box.
                Ui.Do(() => Ui.Call(surface, "SetCurrentCell", 3, 1));
                Key(surface, Keys.W);
                UnitHolds(link, 4608, 2, stepped);
            }
        }

        [Fact]
        public void EscapeWithTheFocusOnAnInputBoxButtonCancelsTheBoxAndLeavesTheCell()
        {
            using (var link = new EcuLink())
            {
                float before = link.Model.DeviceDataModel.GetTableModel(4352).Output[0];
                var control = Widget(link, new Table2DWidget { Table = new Table { Id = 4352 } });
                var surface = Surface(control);
                Ui.Until(() => control.ContextMenu?.MenuItems.Count > 0, "the table's menu");
                Ui.Do(() => Ui.Call(surface, "SetCurrentCell", 1, 1));
                // No text is passed, so Key leaves the input box open for the test to handle.
                Key(surface, Keys.Return);

                // The user types a value, moves the focus onto the OK button, thinks better of it and presses Escape.
                Form box = null;
                // The last visible message box is the one just opened.
                Ui.Until(() => (box = Application.OpenForms.OfType<ControlMessageBox>().LastOrDefault(f => f.Visible)) != null, "the value's input box");
                Ui.Do(() =>
                {
                    Ui.Find<InputBox>(box).Input = "55";
                    var ok = Ui.Find<Button>(box, b => b.Text == "OK");
                    ok.Focus();
                    // The key reaches the focused button as the message loop hands it on; the button passes it to its form.
                    var escape = Message.Create(ok.Handle, 0x100 /* WM_KEYDOWN */, (System.IntPtr)Keys.Escape, System.IntPtr.Zero);
                    // WM_KEYDOWN is the Win32 key-down message; this passes Escape through the
                    // button's pre-processing, as the message loop would.
                    ok.PreProcessMessage(ref escape);
                });
                bool closed = SpinWait.SpinUntil(() => Ui.Get(() => !box.Visible), 5000);
                // If the box is still open, it is cancelled here so that it does not stay modal on
                // the UI thread for later tests.
                if (!closed) Ui.Answer("Cancel");
                Assert.True(closed, "Escape on the box's button to close it");
                Assert.Equal(DialogResult.Cancel, Ui.Get(() => box.DialogResult));
                // The program's copy and the unit's copy both keep the value from before.
                Assert.Equal(before, Ui.Get(() => link.Model.DeviceDataModel.GetTableModel(4352).Output[0]));
                Assert.Equal(before, link.EcuModel.GetTableModel(4352).Output[0]);
            }
        }

        [Fact]
        public void RightDragOnThe3DViewSpinsByTheDistanceDraggedNotFasterAndFaster()
        {
            using (var link = new EcuLink())
            {
                var control = Widget(link, new Table2DWidget { Table = new Table { Id = 4352 } });
                Ui.Until(() => control.ContextMenu?.MenuItems.Count > 0, "the table's menu");
                Ui.Do(() => Ui.Find<CheckBox>(control, c => c.Text == "3D").Checked = true);
                var graph = Ui.Get(() => Ui.Find<Graph3D>(control));
                // The private rotation field is read by reflection, since the graph exposes no
                // angle.
                var angleZ = typeof(Graph3D).GetField("angleZ", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                double before = Ui.Get(() => (double)angleZ.GetValue(graph));

                // Pressed at 100 and dragged right 20 px an event, to 160.
                Ui.Do(() =>
                {
                    // The drag goes from 100 to 160 in three moves of 20 px. Counting each move's
                    // distance from the press point would give 20 + 40 + 60 = 120 px, which is 12
                    // degrees, instead of 60 px.
                    Ui.Call(graph, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 100, 100, 0));
                    foreach (int x in new[] { 120, 140, 160 })
                        Ui.Call(graph, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, x, 100, 0));
                    Ui.Call(graph, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 160, 100, 0));
                });
                // A right drag turns a degree per 10 px: 60 px is 6 degrees.
                Assert.Equal((before + 6) % 360, Ui.Get(() => (double)angleZ.GetValue(graph)), 6);
            }
        }
    }
}
