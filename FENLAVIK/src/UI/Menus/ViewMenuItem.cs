/*
 * Builds a View menu whose items read and write persisted application settings and open the
 * layout, histogram and grid snapping dialogs. Toggle items take their initial check state from
 * the saved settings in the constructor. The two unit submenus instead recompute their check marks
 * on every popup, so the marks follow the current saved value. Each setting change is written and
 * saved at once. Dialogs are shown without blocking and hand their results to callbacks that
 * forward the new values to the application's view controller.
 */
using FENLAVIK.Models.ECUModels.Data;
using FENLAVIK.Models.MeasurementUnits;
using Microsoft.VisualBasic;
using System;
using System.Windows.Forms;
using FENLAVIK.Properties;
using Settings = FENLAVIK.Properties.Settings;
using FENLAVIK.UI.Adapters.Phytec;
using FENLAVIK.UI.Component.Widgets;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Forms.View;
using FENLAVIK.UI.Forms.View.Settings;

namespace FENLAVIK.UI.Menus
{
    public class ViewMenuItem : MenuItem
    {
        private MenuItem GhostTrailActive { get; set; }
        private MenuItem GhostTrailLength { get; set; }
        private MenuItem TwoDTable { get; set; }

        private MenuItem AutohideLeftPanel { get; set; }

        private MenuItem AnalogReadings { get; set; }
        private MenuItem AnalogToRaw { get; set; }
        private MenuItem AnalogToVolt { get; set; }

        private MenuItem TempToRaw { get; set; }
        private MenuItem TempToVolt { get; set; }
        private MenuItem TempToOhm { get; set; }
        private MenuItem TempReadings { get; set; }

        private MenuItem Layout { get; set; }

        private MenuItem HistogramSettings { get; set; }

        private MenuItem GridSnappingSettings { get; set; }
        public ViewMenuItem(string text):base(text)
        {
            GhostTrailActive = new MenuItem("Ghost Trail Active", GhostTrailActive_Click)
            {
                Checked = Settings.Default.TwoDTraceActive
            };
            GhostTrailLength = new MenuItem("Ghost Trail Length", GhostTrailLength_Click);
            TwoDTable = new MenuItem("2D Tables");

            TwoDTable.MenuItems.Add(GhostTrailActive);
            TwoDTable.MenuItems.Add(GhostTrailLength);

            AutohideLeftPanel = new MenuItem(FENLAVIK.UI.Strings.MainMenuAutoHideEntityTree, AutoHideEnable_Click)
            {
                Checked = Settings.Default.AutohideLeftPanel
            };

            //Analog Readings
            AnalogReadings = new MenuItem("Analog Readings");
            AnalogReadings.Popup += AnalogReadings_Popup;

            // Each choice item carries its MeasurementUnitType in Tag, which lets one shared click
            // handler per submenu serve all of that submenu's items.
            AnalogToRaw = new MenuItem("Raw", AnalogUnitChange_Click) { Tag = MeasurementUnitType.Raw };
            AnalogToVolt = new MenuItem("Volt", AnalogUnitChange_Click) { Tag = MeasurementUnitType.Volt };

            AnalogReadings.MenuItems.Add(AnalogToRaw);
            AnalogReadings.MenuItems.Add(AnalogToVolt);


            //Analog Temperature Readings
            TempReadings = new MenuItem("Analog Temperature Readings");
            TempReadings.Popup += TempReadings_Popup;

            TempToRaw = new MenuItem("Raw", TempUnitChange_Click) { Tag = MeasurementUnitType.Raw };
            TempToVolt = new MenuItem("Volt", TempUnitChange_Click) { Tag = MeasurementUnitType.Volt };
            TempToOhm = new MenuItem("Ohm", TempUnitChange_Click) { Tag = MeasurementUnitType.Ohm };

            TempReadings.MenuItems.Add(TempToRaw);
            TempReadings.MenuItems.Add(TempToVolt);
            TempReadings.MenuItems.Add(TempToOhm);

            //Layout
            Layout = new MenuItem(UI.Strings.MainMenuLayoutManager, Layout_Click);

            //Histogram
            HistogramSettings = new MenuItem(UI.Strings.MainMenuHistogramSettings, HistogramSettings_Click);

            //Grid Snapping
            GridSnappingSettings = new MenuItem(UI.Strings.MainMenuGridSnappingSettings, GridSnappingSettings_Click);


            //View
            this.MenuItems.Add(Layout);
            // A "-" entry renders as a separator between the layout manager and the other view
            // options.
            this.MenuItems.Add("-");
            this.MenuItems.Add(TwoDTable);
            this.MenuItems.Add(AutohideLeftPanel);
            this.MenuItems.Add(HistogramSettings);
            this.MenuItems.Add(GridSnappingSettings);
            this.MenuItems.Add(AnalogReadings);
            this.MenuItems.Add(TempReadings);

        }

        /// <summary>
        /// Runs each time the submenu opens. The saved unit is compared with each item's Tag using
        /// Equals, so the matching item is checked and the others are cleared; for example, a saved
        /// Ohm checks only TempToOhm.
        /// </summary>
        private void TempReadings_Popup(object sender, EventArgs e)
        {
            var curVal = Settings.Default.AnalogTemperatureReadings;

            TempToRaw.Checked = curVal.Equals(TempToRaw.Tag);
            TempToVolt.Checked = curVal.Equals(TempToVolt.Tag);
            TempToOhm.Checked = curVal.Equals(TempToOhm.Tag);
        }

        private void AnalogReadings_Popup(object sender, EventArgs e)
        {
            var curVal = Settings.Default.AnalogReadings;

            AnalogToRaw.Checked = curVal.Equals(AnalogToRaw.Tag);
            AnalogToVolt.Checked = curVal.Equals(AnalogToVolt.Tag);
        }

        /// <summary>
        /// A sender whose Tag is not a MeasurementUnitType is ignored. Otherwise the unit is stored
        /// and saved at once, and the check mark catches up on the next popup.
        /// </summary>
        void TempUnitChange_Click(object sender, EventArgs eventArgs)
        {
            if (sender is MenuItem menu && menu.Tag is MeasurementUnitType unitType)
            {
                Settings.Default.AnalogTemperatureReadings = unitType;
                Settings.Default.Save();
            }
        }

        void AnalogUnitChange_Click(object sender, EventArgs eventArgs)
        {
            if (sender is MenuItem menu && menu.Tag is MeasurementUnitType unitType)
            {
                Settings.Default.AnalogReadings = unitType;
                Settings.Default.Save();
            }
        }

        void Layout_Click(object sender, EventArgs e)
        {
            var form = new LayoutManager();
            form.Show();
        }

        /// <summary>
        /// The setting is flipped and saved before the check mark copies it, so the mark shows the
        /// stored value; only then is the main form told to apply the change.
        /// </summary>
        private void AutoHideEnable_Click(object sender, EventArgs e)
        {
            Settings.Default.AutohideLeftPanel = !Settings.Default.AutohideLeftPanel;
            Settings.Default.Save();
            ((MenuItem)sender).Checked = Settings.Default.AutohideLeftPanel;
            FENLAVIK.Controllers.ApplicationModel.GetInst().MainFormRef.AutoHideEnableClick();
        }

        /// <summary>
        /// Whenever the dialog invokes its callback, the location snapping flag, the resize
        /// snapping flag and the grid size go straight to the view controller.
        /// </summary>
        private void GridSnappingSettings_Click(object sender, EventArgs e)
        {
            var gsSettings = new GridSnapSettings();
            gsSettings.GridSettingsChangeEvent = delegate(bool locationSnap, bool resizeSnap, int size) 
            {
                FENLAVIK.Controllers.ApplicationModel.GetInst().ViewController.UpdateGridSnapSettings(locationSnap, resizeSnap,
                    size);
            };
            gsSettings.Focus();
            gsSettings.Show();
        }

        /// <summary>
        /// Opens the plot settings dialog preloaded with the default time frames; a chosen time
        /// frame is passed through the view controller to the histograms.
        /// </summary>
        private void HistogramSettings_Click(object sender, EventArgs e)
        {
            var ds = new DigitalReadoutPlotSettings(TimeFrame.DefaultTimeFrames());
            ds.TimeFrameChangeEvent = delegate (TimeFrame timeFrame) 
            {
                FENLAVIK.Controllers.ApplicationModel.GetInst().ViewController.UpdateHistogramsTimeFrame(timeFrame);
            };
            ds.Focus();
            ds.Show();
        }

        /// <summary>
        /// The clicked item flips its own check mark, and that state becomes the stored trace flag;
        /// a sender that is not a MenuItem does nothing.
        /// </summary>
        private void GhostTrailActive_Click(object sender, EventArgs e)
        {
            var item = sender as MenuItem;

            if (item == null)
            {
                return;
            }

            item.Checked = !item.Checked;
            Settings.Default.TwoDTraceActive = item.Checked;
            Settings.Default.Save();
            
        }

        /// <summary>
        /// The input box is prefilled with the current length. Text that int.TryParse rejects
        /// leaves the setting as it was: "25" stores 25, while "2.5" stores nothing. Submit runs
        /// once, right after the box returns.
        /// </summary>
        private void GhostTrailLength_Click(object sender, EventArgs e)
        {
            var currentVal = Settings.Default.TwoDTraceLength;

            var newLength = Interaction.InputBox("Please enter new trail length:", "Set trail length", currentVal.ToString());

            void Submit()
            {
            
                if (!int.TryParse(newLength, out var val))
                {
                    return;
                }

                Settings.Default.TwoDTraceLength = val;
                Settings.Default.Save();
            }
            Submit();
        }
    }
}
