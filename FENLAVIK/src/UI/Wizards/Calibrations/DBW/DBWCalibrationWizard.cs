/*
 * Serves as the view of a three-page drive-by-wire calibration wizard. The constructor builds a
 * controller from the data links and tables passed in, then hands it this form so it can drive the
 * public setters below. Load, close and wizard-button events are forwarded to that controller,
 * while PageChanged is handled here. A single display control is re-parented between the pages by
 * InitUI, which relabels its four gauges for pedal sensors on pages 0 and 1 and for throttle plate
 * sensors on page 2. Notifications go through a message box dialog tied to the high-speed task
 * dispatcher, and CloseView marshals closing onto the GUI thread.
 */
using System;
using System.Windows.Forms;
using AdvancedWizardControl.EventArguments;
using AdvancedWizardControl.WizardPages;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Dispatcher;
using FENLAVIK.UI.Forms.MessageBoxes;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Wizards.Calibrations.DBW
{
    public partial class DBWCalibrationWizard : Form
    {
        /// <summary>
        /// Created in the constructor with a reference back to this form, so every wizard event is
        /// decided by the controller and reflected through the setters of this class.
        /// </summary>
        public DBWCalibrationWizardController dbwCalibrationWizardController { get; private set; }
        /// <summary>
        /// Taken from the registry's high-speed dispatcher and shared with MessageBoxDialog.
        /// </summary>
        private TaskDispatcher TaskDispatcher { get; set; }


        public MessageBoxDialog MessageBoxDialog { get; private set; }

        /// <summary>
        /// Pass-through properties that read and write dbwDisplayControl1 directly, letting the
        /// controller update the gauges without touching the designer field.
        /// </summary>
        public string Raw1Name { get { return dbwDisplayControl1.Raw1Name; } set { dbwDisplayControl1.Raw1Name = value; } }
        public string Raw1Val { get { return dbwDisplayControl1.Raw1Val; } set { dbwDisplayControl1.Raw1Val = value; } }
        public string Val1Name { get { return dbwDisplayControl1.Val1Name; } set { dbwDisplayControl1.Val1Name = value; } }
        public string Val1Val { get { return dbwDisplayControl1.Val1Val; } set { dbwDisplayControl1.Val1Val = value; } }
        public string Raw2Name { get { return dbwDisplayControl1.Raw2Name; } set { dbwDisplayControl1.Raw2Name = value; } }
        public string Raw2Val { get { return dbwDisplayControl1.Raw2Val; } set { dbwDisplayControl1.Raw2Val = value; } }
        public string Val2Name { get { return dbwDisplayControl1.Val2Name; } set { dbwDisplayControl1.Val2Name = value; } }
        public string Val2Val { get { return dbwDisplayControl1.Val2Val; } set { dbwDisplayControl1.Val2Val = value; } }
        public string DBWPWMDutyVal { get { return dbwDisplayControl1.DBWDutyValueText; } set { dbwDisplayControl1.DBWDutyValueText = value; } }

        /// <summary>
        /// InitUI sets the Raw ranges to 0..65535 and the Val ranges to 0..100, so values written
        /// here must fall inside those bounds for the page in use.
        /// </summary>
        public int Raw1Progress { get { return dbwDisplayControl1.Raw1Progress; } set { dbwDisplayControl1.Raw1Progress = value; } }
        public int Raw1ProgressMin { get { return dbwDisplayControl1.Raw1ProgressMin; } set { dbwDisplayControl1.Raw1ProgressMin = value; } }
        public int Raw1ProgressMax { get { return dbwDisplayControl1.Raw1ProgressMax; } set { dbwDisplayControl1.Raw1ProgressMax = value; } }
        public int Val1Progress { get { return dbwDisplayControl1.Val1Progress; } set { dbwDisplayControl1.Val1Progress = value; } }
        public int Val1ProgressMin { get { return dbwDisplayControl1.Val1ProgressMin; } set { dbwDisplayControl1.Val1ProgressMin = value; } }
        public int Val1ProgressMax { get { return dbwDisplayControl1.Val1ProgressMax; } set { dbwDisplayControl1.Val1ProgressMax = value; } }
        public int Raw2Progress { get { return dbwDisplayControl1.Raw2Progress; } set { dbwDisplayControl1.Raw2Progress = value; } }
        public int Raw2ProgressMin { get { return dbwDisplayControl1.Raw2ProgressMin; } set { dbwDisplayControl1.Raw2ProgressMin = value; } }
        public int Raw2ProgressMax { get { return dbwDisplayControl1.Raw2ProgressMax; } set { dbwDisplayControl1.Raw2ProgressMax = value; } }
        public int Val2Progress { get { return dbwDisplayControl1.Val2Progress; } set { dbwDisplayControl1.Val2Progress = value; } }
        public int Val2ProgressMin { get { return dbwDisplayControl1.Val2ProgressMin; } set { dbwDisplayControl1.Val2ProgressMin = value; } }
        public int Val2ProgressMax { get { return dbwDisplayControl1.Val2ProgressMax; } set { dbwDisplayControl1.Val2ProgressMax = value; } }

        public DBWCalibrationWizard(IApplicationModel applicationModel,
            DataLinkModel pps1_raw, DataLinkModel pps2_raw, DataLinkModel tpps1_raw, DataLinkModel tpps2_raw,
            DataLinkModel pps1_val, DataLinkModel pps2_val, DataLinkModel tpps1_val, DataLinkModel tpps2_val,
            DataLinkModel dbw_pwm, DataLinkModel batt_V_mult,
            TableModel pps1_hrt, TableModel pps2_hrt, TableModel tpps1_hrt, TableModel tpps2_hrt,
            TableModel friction_comp, TableModel spring_comp)
        {
            // Must run first: dbwDisplayControl1 and advancedWizard are null until it returns, and
            // RegisterFormListeners subscribes to advancedWizard events.
            InitializeComponent();

            dbwCalibrationWizardController =
                new DBWCalibrationWizardController(this,
                 applicationModel, pps1_raw,         pps2_raw,         tpps1_raw,       tpps2_raw,
                                                    pps1_val,         pps2_val,         tpps1_val,         tpps2_val,                                                       dbw_pwm, batt_V_mult,
                                                                      pps1_hrt,         pps2_hrt,         tpps1_hrt,         tpps2_hrt,
                                                                                        friction_comp,     spring_comp);


            // Fetched before MessageBoxDialog is built, because the dialog is constructed with
            // this dispatcher.
            TaskDispatcher = TaskDispatcherRegistry.INSTANCE.GetHighSpeedDispatcher();

            MessageBoxDialog = new MessageBoxDialog(TaskDispatcher);

            // Registered last, once the controller exists; each delegate dereferences
            // dbwCalibrationWizardController only when its event fires.
            RegisterFormListeners();
        }

        /// <summary>
        /// Sets up the shared display for a page index. Indexes 0 and 1 apply identical pedal
        /// labels and ranges and differ only in which page receives the control. Index 2 switches
        /// to throttle plate labels and locks the wizard buttons. Any other index leaves the
        /// display unchanged.
        /// </summary>
        public void InitUI(int pageIndex)
        {
            switch (pageIndex)
            {
                case 0:
                case 1:

                    Raw1Name = "Pedal Pos Req 1 (Volts)";
                    dbwDisplayControl1.Raw1MinVal = "0 V";
                    dbwDisplayControl1.Raw1MaxVal = "5 V";
                    Raw1ProgressMin = 0;
                    // The raw bar spans 0 to 65535 while its end labels read 0 V and 5 V, so a raw
                    // value of 32768 fills about half the bar.
                    Raw1ProgressMax = 65535;

                    dbwDisplayControl1.Val1Name = "Pedal Pos Req 1 (%)";
                    dbwDisplayControl1.Val1MinVal = "0%";
                    dbwDisplayControl1.Val1MaxVal = "100%";
                    Val1ProgressMin = 0;
                    Val1ProgressMax = 100;

                    dbwDisplayControl1.Raw2Name = "Pedal Pos Req 2 (Volts)";
                    dbwDisplayControl1.Raw2MinVal = "0 V";
                    dbwDisplayControl1.Raw2MaxVal = "5 V";
                    Raw2ProgressMin = 0;
                    Raw2ProgressMax = 65535;

                    dbwDisplayControl1.Val2Name = "Pedal Pos Req 2 (%)";
                    dbwDisplayControl1.Val2MinVal = "0%";
                    dbwDisplayControl1.Val2MaxVal = "100%";
                    Val2ProgressMin = 0;
                    Val2ProgressMax = 100;

                    // Clears any console output left from an earlier page before the pedal
                    // readings are shown.
                    dbwDisplayControl1.SetDBWConsoleText("");

                    if(pageIndex == 0)
                    {
                        // Adding a control to another parent's Controls collection removes it from
                        // its previous parent in WinForms, so the one display instance moves here
                        // rather than being copied.
                        advancedWizardPage1.Controls.Add(dbwDisplayControl1);
                    }
                    else if (pageIndex == 1)
                    {
                        advancedWizardPage2.Controls.Add(dbwDisplayControl1);
                    }
                    break;
                    case 2:

                    Raw1Name = "Throttle Plate Pos 1 (Volts)";
                    dbwDisplayControl1.Raw1MinVal = "0 V";
                    dbwDisplayControl1.Raw1MaxVal = "5 V";
                    Raw1ProgressMin = 0;
                    Raw1ProgressMax = 65535;

                    dbwDisplayControl1.Val1Name = "Throttle Plate Pos 1 (%)";
                    dbwDisplayControl1.Val1MinVal = "0%";
                    dbwDisplayControl1.Val1MaxVal = "100%";
                    Val1ProgressMin = 0;
                    Val1ProgressMax = 100;

                    dbwDisplayControl1.Raw2Name = "Throttle Plate Pos 2 (Volts)";
                    dbwDisplayControl1.Raw2MinVal = "0 V";
                    dbwDisplayControl1.Raw2MaxVal = "5 V";
                    Raw2ProgressMin = 0;
                    Raw2ProgressMax = 65535;

                    dbwDisplayControl1.Val2Name = "Throttle Plate Pos 2 (%)";
                    dbwDisplayControl1.Val2MinVal = "0%";
                    dbwDisplayControl1.Val2MaxVal = "100%";
                    Val2ProgressMin = 0;
                    Val2ProgressMax = 100;

                    // Both duty labels and the console are forced visible on the auto-calibration
                    // page.
                    dbwDisplayControl1.DBWDutyNameLabelVisible = true;
                    dbwDisplayControl1.DBWDutyNameValueVisible = true;

                    dbwDisplayControl1.DBWConsoleTextVisible = true;

                    // All three buttons are disabled while auto-calibration runs;
                    // SetWizardControlButtonsState can later re-enable Finish, while Back and Next
                    // stay as set here.
                    advancedWizard.BackButtonEnabled = false;
                    advancedWizard.NextButtonEnabled = false;
                    advancedWizard.FinishButtonEnabled = false;

                    // Moves the display from whichever pedal page held it onto the third page.
                    advancedWizardPage3.Controls.Add(dbwDisplayControl1);
                    break;
            }

        }

        /// <summary>
        /// Changes only FinishButtonEnabled; the Back and Next states are left as InitUI set them.
        /// </summary>
        public void SetWizardControlButtonsState(bool enabled)
        {
            advancedWizard.FinishButtonEnabled = enabled;
        }

        /// <summary>
        /// Terminal notifications are shown as errors, and all others as information messages, both
        /// through the dispatcher-bound dialog.
        /// </summary>
        public void ShowNotification(bool terminal, string text, string title)
        {
            if (terminal)
            {
                MessageBoxDialog.ShowError(text, title);
            }
            else
            {
                MessageBoxDialog.ShowInformation(text, title);
            }
        }

        public void SetConsoleText(string text)
        {
            // Replaces the whole console content; AppendConsoleText adds to it instead.
            dbwDisplayControl1.SetDBWConsoleText(text);
        }

        public void AppendConsoleText(string appText, bool newLine)
        {
            dbwDisplayControl1.AppendDBWConsoleText(appText, true);
        }

        private void RegisterFormListeners()
        {
            this.Load +=
                delegate (object sender, EventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardLoad(sender, e);
                };

            this.FormClosed +=
                delegate (object sender, FormClosedEventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardClosed(sender, e);
                };

            this.FormClosing +=
            delegate (object sender, FormClosingEventArgs e)
            {
                dbwCalibrationWizardController.OnWizardClosing(sender, e);
            };

            // When the third page becomes current, it is flagged as the finish page so the wizard
            // treats it as its last step; other pages are not changed here.
            advancedWizard.PageChanged += delegate (object sender, WizardPageChangedEventArgs e)
            {
                if (e.Page == (AdvancedWizardPage)advancedWizardPage3)
                {
                    advancedWizard.CurrentPageIsFinishPage = true;
                }
            };

            // Next and Back are forwarded with their WizardEventArgs, so the controller sees which
            // navigation was requested.
            advancedWizard.Next +=
                delegate (object sender, WizardEventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardNext(sender, e);
                };

            advancedWizard.Back +=
                delegate (object sender, WizardEventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardBack(sender, e);
                };

            advancedWizard.Cancel +=
                delegate (object sender, EventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardCancel(sender, e);
                };

            advancedWizard.Help +=
                delegate (object sender, EventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardHelp(sender, e);
                };

            // Finish is forwarded to the controller, and can only be pressed on page 2 once
            // SetWizardControlButtonsState(true) has re-enabled it.
            advancedWizard.Finish +=
                delegate (object sender, EventArgs e)
                {
                    dbwCalibrationWizardController.OnWizardFinish(sender, e);
                };
        }

        /// <summary>
        /// Close must run on the thread that owns the form. When called from another thread,
        /// BeginInvoke queues the close and returns without waiting; on the GUI thread it closes
        /// immediately.
        /// </summary>
        public void CloseView()
        {
            MethodInvoker updater = delegate
            {
                this.Close();
            };

            if (InvokeRequired)
            {
                // The delegate runs on the GUI thread because it is posted to the GUI thread's message queue
                BeginInvoke(updater);
            }
            else
            {
                updater();
            }
        }

        /// <summary>
        /// Wired by the designer in InitializeComponent. Closing work reaches the controller
        /// through the separate FormClosing listener added in RegisterFormListeners, and both
        /// handlers run on every close.
        /// </summary>
        private void DBWCalibrationWizard_FormClosing(object sender, FormClosingEventArgs e)
        {

        }
    }
}
