using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AdvancedWizardControl.Wizard;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.IO;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI;
using FENLAVIK.UI.Menus;
using FENLAVIK.UI.Wizards.Calibrations.DBW;
using Xunit;

namespace FENLAVIK.Tests
{
    /// <summary>
    /// Password lock, factory reset and the drive-by-wire wizard against the ECU stand-in.
    /// </summary>
    public class EcuProtectionTests
    {
        [Fact]
        public void UnitKeepsItsLockAndRefusesAWrongPassword()
        {
            using (var link = new EcuLink())
            {
                var controller = link.Model.PWProtectionController;
                // State stays null until the controller has read the lock from the unit, so every
                // later check waits for it first.
                Assert.True(SpinWait.SpinUntil(() => controller.State != null, 10000));
                Assert.False(controller.State.IsLocked);

                // Locking sends a password and a contact text; the unit's reported state, not just
                // the call's result, shows that the lock took.
                Assert.True(controller.SetState(true, false, "secret", "Tuner Joe, 555-0100").IsSuccessful);
                Assert.True(SpinWait.SpinUntil(() => controller.State.IsLocked, 10000));
                Assert.Equal("Tuner Joe, 555-0100", controller.State.TunerContact);

                // A wrong password comes back unsuccessful, with the unit's InvalidParam status
                // name as its message.
                var wrong = controller.SetState(false, false, "guess", "");
                Assert.False(wrong.IsSuccessful);
                Assert.Equal(MessageStatus.InvalidParam.Name, wrong.Message);

                Assert.True(controller.SetState(false, false, "secret", "").IsSuccessful);
                Assert.True(SpinWait.SpinUntil(() => !controller.State.IsLocked, 10000));
            }
        }

        [Fact]
        public void FactoryResetBringsBackTheDefsTableValues()
        {
            using (var link = new EcuLink())
            {
                var table = link.Model.DeviceDataModel.GetTableModel(4608);
                float factory = table.Output[0];
                table.Output[0] = factory + 10;
                // Store sends the edit to the unit; reading it back shows the unit holds the
                // changed value before the reset.
                table.Store();
                Assert.Equal(factory + 10, ReadFromUnit(link, table).Output[0]);

                // ECU > Factory reset, Reset.
                var menu = Ui.Get(() => new ECUMenu(link.Model, Ui.Window()).MenuItem);
                // The click runs on the UI thread as a user's would. The confirmation box is
                // answered with Reset, and the closing box's text begins with the menu text
                // without its trailing dots.
                Ui.Do(() => menu.MenuItems.Cast<MenuItem>().First(m => m.Text == Strings.MainMenuFactoryReset).PerformClick());
                Ui.Answer("Reset");
                Assert.StartsWith(Strings.MainMenuFactoryReset.TrimEnd('.'), Ui.Answer("OK"));
                // The unit restarts; the program reconnects and reads the changed table afresh.
                Assert.True(SpinWait.SpinUntil(() => table.Output[0] == factory, 30000));
            }
        }

        [Fact]
        public void DbwWizardShowsItsHelpAndItsMinMaxStepWritesThePositionTables()
        {
            using (var link = new EcuLink())
            {
                var model = link.Model.DeviceDataModel;
                DataLinkModel Link(DataLinkKey key) => model.GetDataLinkModelForSource(key);
                TableModel Table(TableKey key) => model.GetTableModelForSource(key);
                // The program must allow the DBW auto-calibration operation on this connected unit
                // before the wizard is built.
                Assert.True(link.Model.CanPerformOperation(UI.Model.Main.AppOperation.DBWAutoCalib).IsSuccessful);

                var wizard = Ui.Get(() => new DBWCalibrationWizard(link.Model,
                    Link(DataLinkKey.PPS1_RAW), Link(DataLinkKey.PPS2_RAW), Link(DataLinkKey.TPPS1_RAW), Link(DataLinkKey.TPPS2_RAW),
                    Link(DataLinkKey.PPS1_VAL), Link(DataLinkKey.PPS2_VAL), Link(DataLinkKey.TPPS1_VAL), Link(DataLinkKey.TPPS2_VAL),
                    Link(DataLinkKey.DBW_PWM), Link(DataLinkKey.DBW_BATT_V_MULT),
                    Table(TableKey.PPS1_HRT), Table(TableKey.PPS2_HRT), Table(TableKey.TPPS1_HRT), Table(TableKey.TPPS2_HRT),
                    Table(TableKey.DBW_FRICTION_COMP_TBL), Table(TableKey.DBW_SPRING_COMP_TBL)));
                {
                    Ui.Do(wizard.Show);
                    // This is posted rather than done because the click opens a help box, which
                    // Ui.Answer then closes with OK.
                    Ui.Post(() => Ui.Find<Button>(wizard, b => b.Text == "&Help").PerformClick());
                    Assert.StartsWith("Help", Ui.Answer("OK"));
                    // This value is taken from the unit before the sweep, so the test can show
                    // that the wizard wrote a new first input.
                    float before = ReadFromUnit(link, Table(TableKey.TPPS1_HRT)).Input0[0];
                    var stored = new ManualResetEventSlim();
                    // The controller stores TPPS1, TPPS2, PPS1 and PPS2 in that order.
                    Table(TableKey.PPS2_HRT).Persisted += (s, e) => stored.Set();
                    var pwm = Link(DataLinkKey.DBW_PWM);
                    // The sweep starts from the throttle reading the wizard shows once the unit holds its opening duty of 0.
                    var tpps1Raw = Link(DataLinkKey.TPPS1_RAW);
                    Assert.True(SpinWait.SpinUntil(() => tpps1Raw.Value == link.Ecu.LiveValue(tpps1Raw.Id) && pwm.Value == 0, 5000));
                    // Pedal released, Next; pedal pressed, Next: the throttle sweep starts.
                    Ui.Do(() =>
                    {
                        var pages = wizard.Controls.OfType<AdvancedWizard>().Single();
                        // Two Next clicks pass the released-pedal and pressed-pedal pages. The
                        // stored event fires once PPS2, the last table stored, is persisted.
                        pages.ClickNext();
                        pages.ClickNext();
                    });
                    Assert.True(SpinWait.SpinUntil(() => stored.IsSet, 30000));
                    // Closed once the friction/spring sweep has begun closing the throttle; closing stops it.
                    Assert.True(SpinWait.SpinUntil(() => pwm.Value == 0, 5000) && SpinWait.SpinUntil(() => pwm.Value < 0, 5000));
                    // The tables are already stored by now, so the reads below see what the unit
                    // kept after the wizard closed.
                    Ui.Do(wizard.Close);

                    // The sweep met the open and closed stops: TPPS1 rises with the throttle, TPPS2 falls.
                    var tpps1 = ReadFromUnit(link, Table(TableKey.TPPS1_HRT));
                    Assert.NotEqual(before, tpps1.Input0[0]);
                    // Cells 0 and 15 are the table's ends: TPPS1's input rises across them and its
                    // outputs run 0 to 100, while TPPS2's outputs run 100 to 0.
                    Assert.True(tpps1.Input0[0] < tpps1.Input0[15]);
                    Assert.Equal(new[] { 0f, 100f }, new[] { tpps1.Output[0], tpps1.Output[15] });
                    var tpps2 = ReadFromUnit(link, Table(TableKey.TPPS2_HRT));
                    Assert.Equal(new[] { 100f, 0f }, new[] { tpps2.Output[0], tpps2.Output[15] });
                }
            }
        }

        /// <summary>The table as the unit answers GetTable now.</summary>
        private static TableModel ReadFromUnit(EcuLink link, TableModel table)
        {
            // Sends GetTable over the live link and takes the response; the cast expects a
            // GetTableResponse back.
            var response = (GetTableResponse)link.Model.ProtocolService.SendEntityMessageRequest(new GetTableRequest(table));
            // A fresh model from the sample DEF gives a table of the same shape to decode into,
            // leaving the program's table untouched.
            var copy = new DeviceDataModel(null, new FileSource(EcuLink.SampleDef)).GetTableModel(table.Id);
            copy.Deserialize(response.SerializedTable);
            return copy;
        }
    }
}
