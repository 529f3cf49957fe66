/*
 * Drives the CAN input and output message windows the way a user would, against a connected unit:
 * each window is opened from the ECU menu, edited, and closed with Save + Close. The driver's data
 * is then blanked and requested again from the unit, so whatever the asserts see came back through
 * the link. Open and Menu post their clicks instead of waiting on them, because the windows and
 * the dialogs they raise are modal and would block a waiting call. Ui.Answer then handles each
 * dialog in the order the program raises it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Models.Data.CustomCan;
using FENLAVIK.UI;
using FENLAVIK.UI.Forms.Tools.CustomCan;
using FENLAVIK.UI.Menus;
using Xunit;

namespace FENLAVIK.Tests
{
    public class CustomCanTests
    {
        /// <summary>
        /// Two DBC frames, with ids 256 and 513, carrying three signals between them; the import
        /// test picks up both frames and checks their ids and the 8-bit signal at bit 16 in the
        /// export.
        /// </summary>
        private const string TwoMessages =
            "VERSION \"\"\n\nBU_: ECU\n\n" +
            "BO_ 256 ENGINE: 8 Vector__XXX\n SG_ Speed : 0|16@1+ (0.1,0) [0|6553.5] \"km/h\" ECU\n SG_ Gear : 16|8@1+ (1,0) [0|8] \"\" ECU\n\n" +
            "BO_ 513 BODY: 8 Vector__XXX\n SG_ Door : 0|1@1+ (1,0) [0|1] \"\" ECU\n";

        /// <summary>ECU > CAN input (or output) messages, as a user opens it; the window is modal.</summary>
        private static T Open<T>(EcuLink link, bool fresh = false) where T : Form
        {
            // The menu text is chosen from the form type: the output form gets the output entry,
            // and any other type gets the input entry.
            string text = typeof(T) == typeof(CustomCanOutputForm) ? Strings.MainMenuCanOutputMessages : Strings.MainMenuCanInputMessages;
            // The menu is built on the UI thread with the main window as owner, and Single throws
            // unless exactly one item carries the text.
            var item = Ui.Get(() => new ECUMenu(link.Model, Ui.Window()).MenuItem.MenuItems.Cast<MenuItem>().Single(m => m.Text == text));
            // Posted, not run and waited on, because the click opens a modal window that would
            // hold the call until it closed.
            Ui.Post(item.PerformClick);
            // A unit with no stored configuration first shows a message whose title starts with
            // "Custom CAN"; a fresh open must acknowledge it before the window appears.
            if (fresh)
                Assert.StartsWith("Custom CAN", Ui.Answer("OK")); // no configuration in the unit yet
            T form = null;
            // Only a visible window counts, so a disposed or hidden one left from an earlier open
            // is skipped; SingleOrDefault throws if two are visible at once.
            Ui.Until(() => (form = Application.OpenForms.OfType<T>().SingleOrDefault(f => f.Visible)) != null, "the " + typeof(T).Name + " window");
            return form;
        }

        /// <summary>
        /// Clicks a top-level item of the window's menu strip by its exact text, mnemonic ampersand
        /// included, and posts the click because it may open a modal dialog.
        /// </summary>
        private static void Menu(Form form, string item) =>
            Ui.Post(() => Ui.Find<MenuStrip>(form).Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick());

        [Fact]
        public void DbcMessagesImportedInTheInputWindowAreStoredInTheUnitReadBackAndExported()
        {
            // Random names in the temp folder keep parallel runs apart; the finally block deletes
            // both files, whether or not they were written.
            string dbcPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dbc");
            string exported = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dbc");
            File.WriteAllText(dbcPath, TwoMessages);
            try
            {
                using (var link = new EcuLink())
                {
                    var form = Open<CustomCanInputForm>(link, fresh: true);
                    // The import goes through three dialogs in order: the file picker, a selection
                    // list where Select All takes every frame, and a summary.
                    Menu(form, "&Import DBC File");
                    Ui.Answer("Open", dialog => Ui.FileName(dialog, dbcPath));
                    Ui.Answer("Import", pick => Ui.Find<Button>(pick, b => b.Text == "Select All").PerformClick());
                    Ui.Answer("OK"); // the import summary
                    Ui.Answer("Save + Close");
                    Ui.Until(() => form.IsDisposed, "the window stored and closed");

                    // Read back from the unit, as a start reads its drivers: the program's copy is
                    // blanked first, so the messages can only come from the unit.
                    var driver = new CustomCanEditSession(link.Model).Driver;
                    driver.SetPrivateData(new byte[CustomCanConfig.BlobSize]);
                    link.Model.ProtocolService.SendMessageFrame(new GetDriverRequest(driver));
                    // Waits until the blanked data no longer decodes as reset, which means the
                    // unit's reply has replaced it.
                    Assert.True(SpinWait.SpinUntil(() => !CustomCanConfig.Decode(driver.GetPrivateData()).WasReset, 10000), "the unit's messages");

                    form = Open<CustomCanInputForm>(link);
                    // Two list entries, one for each frame in the imported DBC text.
                    Assert.Equal(2, Ui.Get(() => Ui.Find<ListBox>(form).Items.Count));
                    Menu(form, "&Export DBC File");
                    Ui.Answer("Save", dialog => Ui.FileName(dialog, exported));
                    Ui.Until(() => File.Exists(exported), "the exported DBC");
                    // The export leaves the window open, so it is dismissed without storing
                    // anything again.
                    Ui.Answer("Cancel");
                    string dbc = File.ReadAllText(exported);
                    // The exported frame names carry the id in hexadecimal (256 is 0x100, 513 is
                    // 0x201), and the gear signal is named after its start bit, 16.
                    Assert.Contains("BO_ 256 MSG_100: 8", dbc);
                    Assert.Contains("BO_ 513 MSG_201: 8", dbc);
                    Assert.Contains(" SG_ SIG16 : 16|8@1+ (1,0)", dbc);
                }
            }
            finally
            {
                File.Delete(dbcPath);
                File.Delete(exported);
            }
        }

        /// <summary>
        /// Under de-DE the comma is the decimal separator, so "0.5" read with the current culture
        /// would not give 0.5; the test checks that the stored multiplier is still one half.
        /// </summary>
        [Fact]
        public void MultiplierTypedWithADotOnACommaDecimalCultureIsStoredAsTyped()
        {
            // Each call on the UI thread runs in the calling thread's culture, which flows with it.
            var culture = CultureInfo.CurrentCulture;
            // Set before the link and the window exist, so every call made for them runs in the
            // comma culture; the finally block restores the previous culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var link = new EcuLink())
                {
                    var form = Open<CustomCanOutputForm>(link, fresh: true);
                    // Reads a private field of the open form by reflection; the grid and the
                    // multiplier box are reached only this way.
                    T Field<T>(string name) => (T)typeof(CustomCanOutputForm).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);

                    // The button is looked up on the UI thread, but its click is posted, because
                    // it raises a modal prompt for the CAN id.
                    Ui.Post(Ui.Get(() => Ui.Find<Button>(form, b => b.Text == "Add Message")).PerformClick);
                    Ui.Answer("OK"); // the suggested CAN id
                    Ui.Until(() => Ui.Find<ListBox>(form).SelectedIndex >= 0, "the new message selected");

                    // A drag across four bits of the first byte makes a variable; its multiplier is typed as 0.5.
                    var grid = Ui.Get(() => Field<PictureBox>("_canMessageArea"));
                    Ui.Do(() =>
                    {
                        // The grid is treated as nine by nine cells. The press lands in the middle
                        // of the second cell of the second row (1.5 cells in), and the release in
                        // the middle of the fifth cell of that row (4.5 cells in), so the drag
                        // spans four cells, the four bits asserted below.
                        int cellW = grid.Width / 9, cellH = grid.Height / 9;
                        Ui.Call(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, cellW * 3 / 2, cellH * 3 / 2, 0));
                        Ui.Call(grid, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, cellW * 9 / 2, cellH * 3 / 2, 0));
                        Ui.Call(grid, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, cellW * 9 / 2, cellH * 3 / 2, 0));
                        // Set directly on the box before Save + Close, so the save reads the text
                        // as typed.
                        Field<TextBox>("_txtMultiplier").Text = "0.5";
                    });
                    Ui.Answer("Save + Close");
                    Ui.Until(() => form.IsDisposed, "the window stored and closed");

                    var driver = new CustomCanEditSession(link.Model).Driver;
                    driver.SetPrivateData(new byte[CustomCanConfig.BlobSize]);
                    link.Model.ProtocolService.SendMessageFrame(new GetDriverRequest(driver));
                    Assert.True(SpinWait.SpinUntil(() => !CustomCanConfig.Decode(driver.GetPrivateData()).WasReset, 10000), "the unit's messages");
                    // Single throws unless exactly one output message and exactly one of its
                    // signals are enabled, so the message and the drag each added one.
                    var signal = CustomCanConfig.Decode(driver.GetPrivateData()).TxMessages.Single(m => m.Enabled).Signals.Single(s => s.Enabled);
                    Assert.Equal(4, signal.BitLength);
                    Assert.Equal(0.5f, signal.Mult);
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
