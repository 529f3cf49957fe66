/*
 * Builds the View drop-down of the main menu and ties most of its choices to the saved user
 * settings in Properties.Settings.Default. The constructor creates every submenu, tags unit and
 * mode items with the value they stand for, and wires click and Popup handlers; helper builders
 * assemble the grid snapping and warning center submenus. Click handlers write the chosen value
 * and save it at once, while Popup handlers re-read the settings each time a submenu opens to set
 * the check marks, so the marks follow the stored values rather than earlier clicks. Some actions
 * go through MainForm when the parent form is one, and others open separate windows or input
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.UI.Controllers.Menus;
using FENLAVIK.UI.Forms.View;
using FENLAVIK.UI.Forms.View.Settings;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Model.Settings.KeyboardShortcuts;
using FENLAVIK.UI.Providers;

namespace FENLAVIK.UI.Menus
{
    public class ViewMenu : FENLAVIKMenu
    {
        /// <summary>
        /// Bounds and step of the grid size choices; the loop in BuildGridSnappingMenu yields nine
        /// items, 20, 30, ... 100 px, both ends included.
        /// </summary>
        private const int GridSnapSizeMin = 20;
        private const int GridSnapSizeMax = 100;
        private const int GridSnapSizeStep = 10;

        /// <summary>
        /// Items are kept as properties so the Popup and click handlers can set their Checked state
        /// after construction.
        /// </summary>
        private MenuItem GhostTrailActive { get; set; }
        private MenuItem GhostTrailLength { get; set; }
        private MenuItem TwoDTable { get; set; }
        private MenuItem AutohideLeftPanel { get; set; }
        private MenuItem AnalogSensors { get; set; }
        private MenuItem AnalogVoltageReadings { get; set; }
        private MenuItem AnalogToRaw { get; set; }
        private MenuItem AnalogToVolt { get; set; }
        private MenuItem TempToRaw { get; set; }
        private MenuItem TempToVolt { get; set; }
        private MenuItem TempToOhm { get; set; }
        private MenuItem TempAnalogReadings { get; set; }
        private MenuItem PressureToKPA { get; set; }
        private MenuItem PressureToPSI { get; set; }
        private MenuItem PressureReadings { get; set; }
        private MenuItem TempToC { get; set; }
        private MenuItem TempToF { get; set; }
        private MenuItem TempValueReadings { get; set; }
        private MenuItem FuelRatioUnits { get; set; }
        private MenuItem FuelRatioAfr { get; set; }
        private MenuItem FuelRatioLambda { get; set; }
        private MenuItem FuelRatioStoichAfr { get; set; }
        private MenuItem LayoutManager { get; set; }
        private MenuItem HistogramSettings { get; set; }
        private MenuItem GridSnappingSettings { get; set; }
        private MenuItem LocationGridSnap { get; set; }
        private MenuItem ResizeGridSnap { get; set; }
        private MenuItem GridSnapSize { get; set; }
        private MenuItem LiveDashPanel { get; set; }
        private MenuItem DroRollingTrace { get; set; }
        private MenuItem WarningCenter { get; set; }
        private MenuItem WarningCenterEnabled { get; set; }
        private MenuItem WarningCenterOpenAll { get; set; }
        private MenuItem WarningCenterOpenWarning { get; set; }
        private MenuItem WarningCenterOpenAlarm { get; set; }
        /// <summary>
        /// Holds only the grid size items, so UpdateGridSnappingMenuState can set their checks
        /// without walking the whole submenu.
        /// </summary>
        private List<MenuItem> GridSnapSizeItems { get; } = new List<MenuItem>();

        public ViewMenu(IApplicationModel applicationModel, Form parentForm)
            : base(applicationModel, parentForm, Strings.MainMenuView)
        {
            // Toggle items that are not refreshed on popup take their initial check from the saved
            // setting here; their click handlers keep it in step afterwards.
            this.GhostTrailActive = new MenuItem("Ghost Trail Active", this.GhostTrailActive_Click)
            {
                Checked = Properties.Settings.Default.TwoDTraceActive
            };

            this.GhostTrailLength = new MenuItem("Ghost Trail Length", this.GhostTrailLength_Click);

            this.TwoDTable = new MenuItem("2D Tables");
            this.TwoDTable.MenuItems.Add(this.GhostTrailActive);
            this.TwoDTable.MenuItems.Add(this.GhostTrailLength);

            this.AutohideLeftPanel = new MenuItem(Strings.MainMenuAutoHideEntityTree, this.AutoHideEnable_Click)
            {
                Checked = Properties.Settings.Default.AutohideLeftPanel
            };

            this.AnalogVoltageReadings = new MenuItem("Voltage Readings");
            // Checks on Raw and Volt are set on each popup from the saved analog setting, not when
            // an item is clicked.
            this.AnalogVoltageReadings.Popup += AnalogReadings_Popup;

            // The Tag holds the unit this item selects; the click handler saves the Tag and the
            // popup handler compares the saved unit against it.
            this.AnalogToRaw = new MenuItem("Raw", AnalogUnitChange_Click)
            {
                Tag = MeasurementUnitType.Raw
            };
            this.AnalogToVolt = new MenuItem("Volt", AnalogUnitChange_Click)
            {
                Tag = MeasurementUnitType.Volt
            };

            this.AnalogVoltageReadings.MenuItems.Add(this.AnalogToRaw);
            this.AnalogVoltageReadings.MenuItems.Add(this.AnalogToVolt);

            this.TempAnalogReadings = new MenuItem("Temperature Readings");
            this.TempAnalogReadings.Popup += TempReadings_Popup;

            this.TempToRaw = new MenuItem("Raw", TempUnitChange_Click)
            {
                Tag = MeasurementUnitType.Raw
            };
            this.TempToVolt = new MenuItem("Volt", TempUnitChange_Click)
            {
                Tag = MeasurementUnitType.Volt
            };
            this.TempToOhm = new MenuItem("Ohm", TempUnitChange_Click)
            {
                Tag = MeasurementUnitType.Ohm
            };

            this.TempAnalogReadings.MenuItems.Add(this.TempToRaw);
            this.TempAnalogReadings.MenuItems.Add(this.TempToVolt);
            this.TempAnalogReadings.MenuItems.Add(this.TempToOhm);

            this.AnalogSensors = new MenuItem("Analog Units");
            this.AnalogSensors.MenuItems.Add(this.AnalogVoltageReadings);
            this.AnalogSensors.MenuItems.Add(this.TempAnalogReadings);

            this.PressureReadings = new MenuItem("Pressure Units");
            this.PressureReadings.Popup += PressureReadings_Popup;

            this.PressureToKPA = new MenuItem("kPa", PressureUnitChange_Click)
            {
                Tag = MeasurementUnitType.kPa
            };
            this.PressureToPSI = new MenuItem("PSI", PressureUnitChange_Click)
            {
                Tag = MeasurementUnitType.PSI
            };

            this.PressureReadings.MenuItems.Add(this.PressureToKPA);
            this.PressureReadings.MenuItems.Add(this.PressureToPSI);

            this.TempValueReadings = new MenuItem("Temperature Units");
            this.TempValueReadings.Popup += TempValueReadings_Popup;

            this.TempToC = new MenuItem("Celsius", TempValueUnitChange_Click)
            {
                Tag = MeasurementUnitType.Celsius
            };
            this.TempToF = new MenuItem("Fahrenheit", TempValueUnitChange_Click)
            {
                Tag = MeasurementUnitType.Fahrenheit
            };

            this.TempValueReadings.MenuItems.Add(this.TempToC);
            this.TempValueReadings.MenuItems.Add(this.TempToF);

            this.FuelRatioUnits = new MenuItem("Fuel Ratio Units");
            this.FuelRatioUnits.Popup += FuelRatioUnits_Popup;

            // RadioCheck only draws a round mark instead of a tick; which item is marked is still
            // decided in FuelRatioUnits_Popup.
            this.FuelRatioAfr = new MenuItem("AFR", this.FuelRatioUnitChange_Click)
            {
                Tag = "AFR",
                RadioCheck = true
            };
            this.FuelRatioLambda = new MenuItem("Lambda", this.FuelRatioUnitChange_Click)
            {
                Tag = "Lambda",
                RadioCheck = true
            };
            this.FuelRatioStoichAfr = new MenuItem("Stoich AFR...", this.FuelRatioStoichAfr_Click);

            this.FuelRatioUnits.MenuItems.Add(this.FuelRatioAfr);
            this.FuelRatioUnits.MenuItems.Add(this.FuelRatioLambda);
            // Adding the string "-" creates a separator between the mode choices and the Stoich
            // AFR entry.
            this.FuelRatioUnits.MenuItems.Add("-");
            this.FuelRatioUnits.MenuItems.Add(this.FuelRatioStoichAfr);

            this.LayoutManager = new MenuItem(Strings.MainMenuLayoutManager, this.Layout_Click);
            // The controller is built with the item, the shortcut model and the layout manager
            // shortcut id; no reference to it is kept here.
            new MenuItemShortcutController(
                this.LayoutManager,
                applicationModel.SettingsModel.KeyboardShortcutsModel,
                KeyboardShortcutsIds.MENU_LAYOUT_MANAGER);

            this.HistogramSettings = new MenuItem(Strings.MainMenuHistogramSettings, this.HistogramSettings_Click);
            this.GridSnappingSettings = BuildGridSnappingMenu();

            this.LiveDashPanel = new MenuItem("Live Dash Panel", this.LiveDashPanel_Click)
            {
                Checked = Properties.Settings.Default.LiveDashPanelVisible
            };

            this.DroRollingTrace = new MenuItem("DRO Rolling Trace", this.DroRollingTrace_Click)
            {
                Checked = Properties.Settings.Default.DigitalReadoutRollingTraceVisible
            };

            this.WarningCenter = BuildWarningCenterMenu();

            // Adding the submenus in this order sets how they appear in the View drop-down, with
            // "-" entries placing separators between the groups.
            this.MenuItem.MenuItems.Add(this.LayoutManager);
            this.MenuItem.MenuItems.Add("-");
            this.MenuItem.MenuItems.Add(this.HistogramSettings);
            this.MenuItem.MenuItems.Add(this.GridSnappingSettings);
            this.MenuItem.MenuItems.Add(this.TwoDTable);
            this.MenuItem.MenuItems.Add("-");
            this.MenuItem.MenuItems.Add(this.PressureReadings);
            this.MenuItem.MenuItems.Add(this.TempValueReadings);
            this.MenuItem.MenuItems.Add(this.FuelRatioUnits);
            this.MenuItem.MenuItems.Add(this.AnalogSensors);
            this.MenuItem.MenuItems.Add(new MenuItem("-"));
            this.MenuItem.MenuItems.Add(this.LiveDashPanel);
            this.MenuItem.MenuItems.Add(this.DroRollingTrace);
            this.MenuItem.MenuItems.Add(this.WarningCenter);
            this.MenuItem.MenuItems.Add(this.AutohideLeftPanel);
        }

        private void TempReadings_Popup(object sender, EventArgs e)
        {
            // A saved unit that matches none of the three Tags leaves all of them unchecked.
            MeasurementUnitType temperatureReading = Properties.Settings.Default.AnalogTemperatureReadings;

            // Enum Equals(object) is true only when the Tag is a MeasurementUnitType of the same
            // value, so each line checks at most one item.
            this.TempToRaw.Checked = temperatureReading.Equals(this.TempToRaw.Tag);
            this.TempToVolt.Checked = temperatureReading.Equals(this.TempToVolt.Tag);
            this.TempToOhm.Checked = temperatureReading.Equals(this.TempToOhm.Tag);
        }

        private void AnalogReadings_Popup(object sender, EventArgs e)
        {
            MeasurementUnitType analogReading = Properties.Settings.Default.AnalogReadings;

            this.AnalogToRaw.Checked = analogReading.Equals(this.AnalogToRaw.Tag);
            this.AnalogToVolt.Checked = analogReading.Equals(this.AnalogToVolt.Tag);
        }

        private void TempUnitChange_Click(object sender, EventArgs eventArgs)
        {
            // The pattern checks skip any sender that is not a MenuItem or whose Tag is not a
            // MeasurementUnitType, so nothing is saved for it.
            if (sender is MenuItem menuSender && menuSender.Tag is MeasurementUnitType measurementUnitType)
            {
                Properties.Settings.Default.AnalogTemperatureReadings = measurementUnitType;
                // Saved at once; the check mark is not touched here and is set from this value the
                // next time the submenu opens.
                Properties.Settings.Default.Save();
            }
        }

        private void AnalogUnitChange_Click(object sender, EventArgs eventArgs)
        {
            if (sender is MenuItem menuSender && menuSender.Tag is MeasurementUnitType measurementUnitType)
            {
                Properties.Settings.Default.AnalogReadings = measurementUnitType;
                Properties.Settings.Default.Save();
            }
        }

        private void PressureReadings_Popup(object sender, EventArgs e)
        {
            MeasurementUnitType pressureReading = Properties.Settings.Default.PressureReadings;

            this.PressureToKPA.Checked = pressureReading.Equals(this.PressureToKPA.Tag);
            this.PressureToPSI.Checked = pressureReading.Equals(this.PressureToPSI.Tag);
        }

        private void PressureUnitChange_Click(object sender, EventArgs eventArgs)
        {
            if (sender is MenuItem menuSender && menuSender.Tag is MeasurementUnitType measurementUnitType)
            {
                Properties.Settings.Default.PressureReadings = measurementUnitType;
                Properties.Settings.Default.Save();
            }
        }

        private void TempValueReadings_Popup(object sender, EventArgs e)
        {
            MeasurementUnitType temperatureReading = Properties.Settings.Default.TemperatureValueReadings;

            this.TempToC.Checked = temperatureReading.Equals(this.TempToC.Tag);
            this.TempToF.Checked = temperatureReading.Equals(this.TempToF.Tag);
        }

        private void TempValueUnitChange_Click(object sender, EventArgs eventArgs)
        {
            if (sender is MenuItem menuSender && menuSender.Tag is MeasurementUnitType measurementUnitType)
            {
                Properties.Settings.Default.TemperatureValueReadings = measurementUnitType;
                Properties.Settings.Default.Save();
            }
        }

        private void FuelRatioUnits_Popup(object sender, EventArgs e)
        {
            // The mode is compared ignoring case, so a stored "afr" still checks the AFR item; a
            // value matching neither leaves both unchecked.
            string fuelRatioDisplayMode = Properties.Settings.Default.FuelRatioDisplayMode;

            this.FuelRatioAfr.Checked = string.Equals(fuelRatioDisplayMode, "AFR", StringComparison.OrdinalIgnoreCase);
            this.FuelRatioLambda.Checked = string.Equals(fuelRatioDisplayMode, "Lambda", StringComparison.OrdinalIgnoreCase);
            // The label shows the current ratio with up to three decimals, e.g. 14.7 shows as
            // "(14.7)" and 14.6789 as "(14.679)".
            this.FuelRatioStoichAfr.Text = $"Stoich AFR... ({FuelRatioDisplayService.StoichAfr:0.###})";
        }

        private void FuelRatioUnitChange_Click(object sender, EventArgs eventArgs)
        {
            // The Tag here is a string, so only the AFR and Lambda items pass this check.
            if (sender is MenuItem menuSender && menuSender.Tag is string fuelRatioDisplayMode)
            {
                // Saves only when the mode actually changes, ignoring case, so clicking the marked
                // item writes nothing.
                if (!string.Equals(
                    Properties.Settings.Default.FuelRatioDisplayMode,
                    fuelRatioDisplayMode,
                    StringComparison.OrdinalIgnoreCase))
                {
                    Properties.Settings.Default.FuelRatioDisplayMode = fuelRatioDisplayMode;
                    Properties.Settings.Default.Save();
                }
            }
        }

        private void FuelRatioStoichAfr_Click(object sender, EventArgs e)
        {
            // The prompt is pre-filled with the current ratio in the same "0.###" format as the
            // menu label.
            string input = Microsoft.VisualBasic.Interaction.InputBox(
                "Stoich AFR used when converting AFR display values to lambda.",
                "Stoich AFR",
                FuelRatioDisplayService.StoichAfr.ToString("0.###"));

            // A cancelled dialog or whitespace-only entry leaves the setting unchanged and shows
            // no warning.
            if (string.IsNullOrWhiteSpace(input))
            {
                return;
            }

            // The text is parsed with the current culture and the range check includes both ends:
            // "14.7" is saved, while "30" or "abc" falls through to the warning.
            if (double.TryParse(input, out double stoichAfr) && stoichAfr >= 5.0 && stoichAfr <= 25.0)
            {
                Properties.Settings.Default.FuelRatioStoichAfr = stoichAfr;
                Properties.Settings.Default.Save();
                return;
            }

            // The warning is owned by the parent form and the setting stays as it was.
            MessageBox.Show(
                this.ParentForm,
                "Please enter a Stoich AFR between 5.0 and 25.0.",
                "Stoich AFR",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        private void Layout_Click(object sender, EventArgs e)
        {
            // A new, non-modal window is created on each click, so repeated clicks can open
            // several layout managers.
            LayoutManager layoutManager = new LayoutManager(ApplicationModel);
            layoutManager.Show();
        }

        private void AutoHideEnable_Click(object sender, EventArgs e)
        {
            // The stored value is flipped first and the check mark is then copied from it, so the
            // mark matches what was saved.
            Properties.Settings.Default.AutohideLeftPanel = !Properties.Settings.Default.AutohideLeftPanel;
            Properties.Settings.Default.Save();
            ((MenuItem)sender).Checked = Properties.Settings.Default.AutohideLeftPanel;
        }

        private void LiveDashPanel_Click(object sender, EventArgs e)
        {
            // The new visibility is the inverse of the saved value, not of the item's current
            // check mark.
            bool visible = !Properties.Settings.Default.LiveDashPanelVisible;

            // A MainForm parent handles the change through SetLiveDashPanelVisible; with any other
            // parent only the setting is written and saved here.
            if (this.ParentForm is MainForm mainForm)
            {
                mainForm.SetLiveDashPanelVisible(visible);
            }
            else
            {
                Properties.Settings.Default.LiveDashPanelVisible = visible;
                Properties.Settings.Default.Save();
            }
            ((MenuItem)sender).Checked = visible;
        }

        private void DroRollingTrace_Click(object sender, EventArgs e)
        {
            // Flips the saved value and mirrors it on the item; no form is told of the change
            // here.
            bool visible = !Properties.Settings.Default.DigitalReadoutRollingTraceVisible;

            Properties.Settings.Default.DigitalReadoutRollingTraceVisible = visible;
            Properties.Settings.Default.Save();
            ((MenuItem)sender).Checked = visible;
        }

        private MenuItem BuildWarningCenterMenu()
        {
            MenuItem warningCenterMenu = new MenuItem("Warning Center");
            warningCenterMenu.Popup += WarningCenter_Popup;

            // The Enabled mark is not set when clicked; WarningCenter_Popup sets it from the
            // setting each time the submenu opens.
            this.WarningCenterEnabled = new MenuItem("Enabled", this.WarningCenterEnabled_Click);
            MenuItem openAutomaticallyMenu = new MenuItem("Open Automatically For");
            // Each Tag is the severity string stored in WarningCenterAutoOpenSeverity when that
            // item is chosen.
            this.WarningCenterOpenAll = BuildWarningCenterOpenItem("All Events", "All");
            // The doubled ampersand makes the menu show a single literal "&" rather than an access
            // key.
            this.WarningCenterOpenWarning = BuildWarningCenterOpenItem("Warnings && Alarms", "Warning");
            this.WarningCenterOpenAlarm = BuildWarningCenterOpenItem("Alarms Only", "Alarm");

            openAutomaticallyMenu.MenuItems.Add(this.WarningCenterOpenAll);
            openAutomaticallyMenu.MenuItems.Add(this.WarningCenterOpenWarning);
            openAutomaticallyMenu.MenuItems.Add(this.WarningCenterOpenAlarm);

            warningCenterMenu.MenuItems.Add(this.WarningCenterEnabled);
            warningCenterMenu.MenuItems.Add(openAutomaticallyMenu);

            return warningCenterMenu;
        }

        private MenuItem BuildWarningCenterOpenItem(string text, string severityValue)
        {
            // All three auto-open items share one click handler, which tells them apart by their
            // Tag.
            return new MenuItem(text, this.WarningCenterOpenFor_Click)
            {
                Tag = severityValue,
                RadioCheck = true
            };
        }

        private void WarningCenter_Popup(object sender, EventArgs e)
        {
            this.WarningCenterEnabled.Checked = Properties.Settings.Default.WarningCenterEnabled;

            // Unlike the fuel ratio check, string Equals(object) here is ordinal and
            // case-sensitive, so only an exact match of "All", "Warning" or "Alarm" checks an
            // item.
            string openSeverity = Properties.Settings.Default.WarningCenterAutoOpenSeverity;
            this.WarningCenterOpenAll.Checked = openSeverity.Equals(this.WarningCenterOpenAll.Tag);
            this.WarningCenterOpenWarning.Checked = openSeverity.Equals(this.WarningCenterOpenWarning.Tag);
            this.WarningCenterOpenAlarm.Checked = openSeverity.Equals(this.WarningCenterOpenAlarm.Tag);
        }

        private void WarningCenterEnabled_Click(object sender, EventArgs e)
        {
            // The saved flag is flipped and saved before the preferences are applied, so MainForm
            // reads the new value.
            Properties.Settings.Default.WarningCenterEnabled = !Properties.Settings.Default.WarningCenterEnabled;
            Properties.Settings.Default.Save();
            ApplyWarningCenterPreferences();
        }

        private void WarningCenterOpenFor_Click(object sender, EventArgs e)
        {
            // Choosing the option that is already stored saves nothing and does not re-apply the
            // preferences.
            if (sender is MenuItem menuSender && menuSender.Tag is string severityValue &&
                !Properties.Settings.Default.WarningCenterAutoOpenSeverity.Equals(severityValue))
            {
                Properties.Settings.Default.WarningCenterAutoOpenSeverity = severityValue;
                Properties.Settings.Default.Save();
                ApplyWarningCenterPreferences();
            }
        }

        private void ApplyWarningCenterPreferences()
        {
            // With any parent other than MainForm the new settings are saved but not applied by
            // this menu.
            if (this.ParentForm is MainForm mainForm)
            {
                mainForm.ApplyWarningCenterPreferences();
            }
        }

        private MenuItem BuildGridSnappingMenu()
        {
            MenuItem gridSnappingMenu = new MenuItem(Strings.MainMenuGridSnappingSettings);
            gridSnappingMenu.Popup += GridSnappingSettings_Popup;

            this.LocationGridSnap = new MenuItem("Snap widget movement", this.LocationGridSnap_Click);
            this.ResizeGridSnap = new MenuItem("Snap widget resizing", this.ResizeGridSnap_Click);
            this.GridSnapSize = new MenuItem("Grid size");

            // With the constants above the loop adds 20, 30, ... 100, nine items in all.
            for (int size = GridSnapSizeMin; size <= GridSnapSizeMax; size += GridSnapSizeStep)
            {
                // A C# for loop shares one variable across iterations, so the lambda captures this
                // per-iteration copy; capturing size directly would make every item pass 110, the
                // value that ends the loop.
                int menuSize = size;
                // The "{size} px" text is also how UpdateGridSnappingMenuState finds the current
                // size, so the two formats must stay the same.
                MenuItem sizeItem = new MenuItem($"{menuSize} px", (sender, e) => this.SetGridSnapSize(menuSize))
                {
                    RadioCheck = true
                };
                this.GridSnapSizeItems.Add(sizeItem);
                this.GridSnapSize.MenuItems.Add(sizeItem);
            }

            gridSnappingMenu.MenuItems.Add(this.LocationGridSnap);
            gridSnappingMenu.MenuItems.Add(this.ResizeGridSnap);
            gridSnappingMenu.MenuItems.Add("-");
            gridSnappingMenu.MenuItems.Add(this.GridSnapSize);
            // Sets the initial checks once the items exist, before the submenu is first opened.
            UpdateGridSnappingMenuState();

            return gridSnappingMenu;
        }

        private void GridSnappingSettings_Popup(object sender, EventArgs e)
        {
            this.UpdateGridSnappingMenuState();
        }

        private void LocationGridSnap_Click(object sender, EventArgs e)
        {
            // Flips and saves the setting, then refreshes all grid marks so this item shows the
            // new state at once.
            Properties.Settings.Default.LocationGridSnap = !Properties.Settings.Default.LocationGridSnap;
            Properties.Settings.Default.Save();
            this.UpdateGridSnappingMenuState();
        }

        private void ResizeGridSnap_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.ResizeGridSnap = !Properties.Settings.Default.ResizeGridSnap;
            Properties.Settings.Default.Save();
            this.UpdateGridSnappingMenuState();
        }

        private void SetGridSnapSize(int size)
        {
            // Saves only when the size changes, but the marks are refreshed either way.
            if (Properties.Settings.Default.GridSize != size)
            {
                Properties.Settings.Default.GridSize = size;
                Properties.Settings.Default.Save();
            }

            this.UpdateGridSnappingMenuState();
        }

        private void UpdateGridSnappingMenuState()
        {
            // Null checks let this run even if the snap items have not been created.
            if (this.LocationGridSnap != null)
            {
                this.LocationGridSnap.Checked = Properties.Settings.Default.LocationGridSnap;
            }

            if (this.ResizeGridSnap != null)
            {
                this.ResizeGridSnap.Checked = Properties.Settings.Default.ResizeGridSnap;
            }

            int currentGridSize = Properties.Settings.Default.GridSize;

            foreach (MenuItem sizeItem in this.GridSnapSizeItems)
            {
                // Matching is by exact item text: a saved size of 40 checks the "40 px" item,
                // while a size such as 25 that has no item leaves all of them unchecked.
                sizeItem.Checked = sizeItem.Text.Equals($"{currentGridSize} px", StringComparison.Ordinal);
            }
        }

        private void HistogramSettings_Click(object sender, EventArgs e)
        {
            // A new settings window is built with the default time frame list and shown
            // non-modally on each click.
            DigitalReadoutPlotSettings settingsForm = new DigitalReadoutPlotSettings(
                TimeFrame.DefaultTimeFrames());
            settingsForm.Focus();
            settingsForm.Show();
        }

        private void GhostTrailActive_Click(object sender, EventArgs e)
        {
            if (!(sender is MenuItem menuSender))
            {
                return;
            }

            // The item's own check mark is flipped first and then stored, so the saved flag
            // follows the mark.
            menuSender.Checked = !menuSender.Checked;
            Properties.Settings.Default.TwoDTraceActive = menuSender.Checked;
            Properties.Settings.Default.Save();
        }

        private void GhostTrailLength_Click(object sender, EventArgs e)
        {
            int ghostTrailLength = Properties.Settings.Default.TwoDTraceLength;
            // The prompt is pre-filled with the current length; any text int.TryParse accepts is
            // saved, while a cancelled dialog or non-numeric text leaves the setting as it was.
            if (int.TryParse(Microsoft.VisualBasic.Interaction.InputBox("Please enter new trail length:", "Set trail length", ghostTrailLength.ToString()), out int newTwoDTraceLength))
            {
                Properties.Settings.Default.TwoDTraceLength = newTwoDTraceLength;
                Properties.Settings.Default.Save();
            }
        }
    }
}
