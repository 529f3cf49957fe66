/*
 * Runs a paged wizard that calibrates pedal and throttle position sensors and throttle-body
 * compensation tables over the device protocol. When the user leaves pages 0 and 1, the controller
 * captures the pedal readings as the closed and WOT ends. Entering page 2 starts
 * TPPSCalibrationMinMax, a timer-driven state machine that ramps the drive duty to find the
 * throttle sensor ends. Its completion handler builds and stores the four position tables, then
 * starts ThrottleBodyParamCalibration on a worker thread; that run's completion stores the spring
 * and friction tables and re-enables the wizard buttons. Live readings reach the view through
 * PropertyChanged handlers added on load and removed on closing, and every duty command in this
 * class goes through SetDuty.
 */
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using PropertyValueChangedEventArgs = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs;
using PropertyValueChangedEventHandler = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventHandler;

namespace FENLAVIK.UI.Wizards.Calibrations.DBW
{
    public class DBWCalibrationWizardController
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        /// <summary>
        /// Raw-unit margin moved inward from each measured end when the position tables are built,
        /// so the 0% and 100% breakpoints sit 300 units inside the recorded stops rather than on
        /// them.
        /// </summary>
        private static readonly float TPPS_FINAL_OFFSET = 300;

        private UI.Model.Main.IApplicationModel applicationModel;

        /// <summary>
        /// Raw sensor readings. The view and console show them as volt labels through
        /// MeasurementUnitDataProvider, and the end values captured from them become the inputs of
        /// the position tables.
        /// </summary>
        private FENLAVIK.Models.Data.DataLink.DataLinkModel pps1_raw;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel pps2_raw;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel tpps1_raw;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel tpps2_raw;

        /// <summary>
        /// Scaled readings shown with two decimals. ThrottleBodyParamCalibration treats tpps1_val
        /// as a 0 to 100 percentage.
        /// </summary>
        private FENLAVIK.Models.Data.DataLink.DataLinkModel pps1_val;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel pps2_val;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel tpps1_val;
        private FENLAVIK.Models.Data.DataLink.DataLinkModel tpps2_val;

        /// <summary>
        /// Duty as reported back by the device. The ramps read this value at each step and add to
        /// it, rather than tracking what they last commanded, so they advance only as reports
        /// change.
        /// </summary>
        private FENLAVIK.Models.Data.DataLink.DataLinkModel dbw_pwm;
        /// <summary>
        /// Divisor applied to every duty recorded as a compensation threshold.
        /// </summary>
        private FENLAVIK.Models.Data.DataLink.DataLinkModel batt_V_mult;


        /// <summary>
        /// Position tables whose ends, cells 0 and 15, are written by
        /// CalibrateAndStore_PPS_TPPS_HRT before the cells between are interpolated.
        /// </summary>
        private FENLAVIK.Models.Data.Table.TableModel pps1_hrt;
        private FENLAVIK.Models.Data.Table.TableModel pps2_hrt;
        private FENLAVIK.Models.Data.Table.TableModel tpps1_hrt;
        private FENLAVIK.Models.Data.Table.TableModel tpps2_hrt;

        /// <summary>
        /// These tables receive their input0 and output arrays from ThrottleBodyParamCalibration
        /// and are stored in CompletedFrictionSpringAlgo.
        /// </summary>
        private FENLAVIK.Models.Data.Table.TableModel spring_comp;
        private FENLAVIK.Models.Data.Table.TableModel friction_comp;

        /// <summary>
        /// Formats raw readings as volt labels. It is public so the nested algorithms can use it in
        /// console and error text.
        /// </summary>
        public FENLAVIK.UI.Providers.DataProvider MeasurementUnitDataProvider;


        /// <summary>
        /// Note the parameter order: frict_comp comes before spring_comp here, unlike the field
        /// order. applicationModel must be assigned before the closing SetDuty(0), because SetDuty
        /// sends through its ProtocolService; that call makes the throttle start at zero duty.
        /// </summary>
        public DBWCalibrationWizardController(
            DBWCalibrationWizard dbwCalibrationView, 
            UI.Model.Main.IApplicationModel applicationModel,
            FENLAVIK.Models.Data.DataLink.DataLinkModel pps1_raw,
            FENLAVIK.Models.Data.DataLink.DataLinkModel pps2_raw,
            FENLAVIK.Models.Data.DataLink.DataLinkModel tpps1_raw,
            FENLAVIK.Models.Data.DataLink.DataLinkModel tpps2_raw,
            FENLAVIK.Models.Data.DataLink.DataLinkModel pps1_val,
            FENLAVIK.Models.Data.DataLink.DataLinkModel pps2_val,
            FENLAVIK.Models.Data.DataLink.DataLinkModel tpps1_val,
            FENLAVIK.Models.Data.DataLink.DataLinkModel tpps2_val,
            FENLAVIK.Models.Data.DataLink.DataLinkModel dbw_pwm,
            FENLAVIK.Models.Data.DataLink.DataLinkModel batt_V_mult,
            FENLAVIK.Models.Data.Table.TableModel pps1_hrt,
            FENLAVIK.Models.Data.Table.TableModel pps2_hrt,
            FENLAVIK.Models.Data.Table.TableModel tpps1_hrt,
            FENLAVIK.Models.Data.Table.TableModel tpps2_hrt,
            FENLAVIK.Models.Data.Table.TableModel frict_comp,
            FENLAVIK.Models.Data.Table.TableModel spring_comp)
        {
            this.pps1_raw = pps1_raw;
            this.pps2_raw = pps2_raw;
            this.tpps1_raw = tpps1_raw;
            this.tpps2_raw = tpps2_raw;

            this.pps1_val = pps1_val;
            this.pps2_val = pps2_val;
            this.tpps1_val = tpps1_val;
            this.tpps2_val = tpps2_val;

            this.dbw_pwm = dbw_pwm;
            this.batt_V_mult = batt_V_mult;

            this.pps1_hrt = pps1_hrt;
            this.pps2_hrt = pps2_hrt;
            this.tpps1_hrt = tpps1_hrt;
            this.tpps2_hrt = tpps2_hrt;

            this.spring_comp = spring_comp;
            this.friction_comp = frict_comp;

            View = dbwCalibrationView;
            this.applicationModel = applicationModel;

            // Both algorithms are created once and reused for the wizard's lifetime. Their
            // completion handlers run on the algorithm's own timer or worker thread, not on the UI
            // thread.
            tpps_min_max_calib_algo = new TPPSCalibrationMinMax(this);
            tpps_min_max_calib_algo.AlgorithmComplete += new TPPSCalibrationMinMax.AlgorithmCompletedEventHandler(CompletedTPPSMinMax);

            friction_spring_comp_algo = new ThrottleBodyParamCalibration(this);
            friction_spring_comp_algo.AlgorithmComplete += new ThrottleBodyParamCalibration.AlgorithmCompletedEventHandler(CompletedFrictionSpringAlgo);

            MeasurementUnitDataProvider = new Providers.DataProvider(new Models.MeasurementUnits.Volt());

            SetDuty(0);
        }

        /// <summary>
        /// Builds the four position tables from end values captured earlier: the pedal ends from
        /// WrapUpPage on pages 0 and 1, the throttle ends from TPPSCalibrationMinMax. For each
        /// sensor, the end with the lower raw value becomes cell 0 so Input0 stays ascending, the
        /// margin is applied inward, and the outputs follow which end is closed. Example: closed
        /// 500 and wot 4000 give Input0 800..3700 with Output 0..100; closed 4000 and wot 500 give
        /// the same inputs with Output 100..0.
        /// </summary>
        private void CalibrateAndStore_PPS_TPPS_HRT()
        {
            if (pps1_closed < pps1_wot)
            {
                pps1_hrt.Input0[0] = pps1_closed + TPPS_FINAL_OFFSET;
                pps1_hrt.Input0[15] = pps1_wot - TPPS_FINAL_OFFSET;

                pps1_hrt.Output[0] = 0;
                pps1_hrt.Output[15] = 100;
            }
            else
            {
                pps1_hrt.Input0[0] = pps1_wot + TPPS_FINAL_OFFSET;
                pps1_hrt.Input0[15] = pps1_closed - TPPS_FINAL_OFFSET;

                pps1_hrt.Output[0] = 100;
                pps1_hrt.Output[15] = 0;
            }


            // The interpolation fills the cells between 0 and 15 from the two ends just written,
            // so both ends must be set first.
            pps1_hrt.LinearInterpolateInput0(0, 15);
            pps1_hrt.InterpolateRow(0, 0, 15);


            if (pps2_closed < pps2_wot)
            {
                pps2_hrt.Input0[0] = pps2_closed + TPPS_FINAL_OFFSET;
                pps2_hrt.Input0[15] = pps2_wot - TPPS_FINAL_OFFSET;

                pps2_hrt.Output[0] = 0;
                pps2_hrt.Output[15] = 100;
            }
            else
            {
                pps2_hrt.Input0[0] = pps2_wot + TPPS_FINAL_OFFSET;
                pps2_hrt.Input0[15] = pps2_closed - TPPS_FINAL_OFFSET;

                pps2_hrt.Output[0] = 100;
                pps2_hrt.Output[15] = 0;
            }

            pps2_hrt.LinearInterpolateInput0(0, 15);
            pps2_hrt.InterpolateRow(0, 0, 15);


            if (tpps1_closed < tpps1_wot)
            {
                tpps1_hrt.Input0[0] = tpps1_closed + TPPS_FINAL_OFFSET;
                tpps1_hrt.Input0[15] = tpps1_wot - TPPS_FINAL_OFFSET;

                tpps1_hrt.Output[0] = 0;
                tpps1_hrt.Output[15] = 100;
            }
            else
            {
                tpps1_hrt.Input0[0] = tpps1_wot + TPPS_FINAL_OFFSET;
                tpps1_hrt.Input0[15] = tpps1_closed - TPPS_FINAL_OFFSET;

                tpps1_hrt.Output[0] = 100;
                tpps1_hrt.Output[15] = 0;
            }

            tpps1_hrt.LinearInterpolateInput0(0, 15);
            tpps1_hrt.InterpolateRow(0, 0, 15);

            if (tpps2_closed < tpps2_wot)
            {
                tpps2_hrt.Input0[0] = tpps2_closed + TPPS_FINAL_OFFSET;
                tpps2_hrt.Input0[15] = tpps2_wot - TPPS_FINAL_OFFSET;

                tpps2_hrt.Output[0] = 0;
                tpps2_hrt.Output[15] = 100;
            }
            else
            {
                tpps2_hrt.Input0[0] = tpps2_wot + TPPS_FINAL_OFFSET;
                tpps2_hrt.Input0[15] = tpps2_closed - TPPS_FINAL_OFFSET;

                tpps2_hrt.Output[0] = 100;
                tpps2_hrt.Output[15] = 0;
            }

            tpps2_hrt.LinearInterpolateInput0(0, 15);
            tpps2_hrt.InterpolateRow(0, 0, 15);

            // Storing happens only after all four tables have been rebuilt.
            tpps1_hrt.Store();
            tpps2_hrt.Store();
            pps1_hrt.Store();
            pps2_hrt.Store();
        }

        private void Calibrate_Friction_Spring_Comp_Store()
        { 
        
          
        }

        public void Store()
        {
        }

        /// <summary>
        /// Draws the current page and seeds the two raw labels once, before live updates begin.
        /// </summary>
        internal void OnWizardLoad(object sender, EventArgs e)
        {
            View.InitUI(PageIndex);

            View.Raw1Val = MeasurementUnitDataProvider.GetLabel(pps1_raw.Value);
            View.Raw2Val = MeasurementUnitDataProvider.GetLabel(pps2_raw.Value);

            // Each subscription here has a matching removal in OnWizardClosing. The handlers run
            // on whatever thread raises the change.
            pps1_raw.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            pps2_raw.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            tpps1_raw.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            tpps2_raw.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);

            pps1_val.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            pps2_val.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            tpps1_val.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
            tpps2_val.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);

            dbw_pwm.PropertyChanged += new PropertyValueChangedEventHandler(dataValueChanged);
        }

        internal void OnWizardClosed(object sender, FormClosedEventArgs e)
        {
            // StopAlgorithms also sends a zero duty, so closing the form always leaves the
            // throttle unpowered.
            StopAlgorithms();
        }

        internal void OnWizardClosing(object sender, FormClosingEventArgs e)
        {
            // Each removal builds a new delegate for the same method and target. C# delegate
            // equality makes it match, and remove, the handler added in OnWizardLoad.
            pps1_raw.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            pps2_raw.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            tpps1_raw.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            tpps2_raw.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);

            pps1_val.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            pps2_val.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            tpps1_val.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
            tpps2_val.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);

            dbw_pwm.PropertyChanged -= new PropertyValueChangedEventHandler(dataValueChanged);
        }

        /// <summary>
        /// Sets up the page just entered. Calls to View.InitUI are marshalled with BeginInvoke when
        /// they arrive off the UI thread, because PreparePage can run from any caller.
        /// </summary>
        private void PreparePage()
        {
            switch (PageIndex)
            {
                case 0:
                    {
                        if (View.InvokeRequired)
                        {
                            View.BeginInvoke(new MethodInvoker(
                                () =>
                                {
                                    View.InitUI(0);
                                }));
                        }
                        else
                        {
                            View.InitUI(0);
                        }
                        break;
                    }
                case 1:
                    {
                        if (View.InvokeRequired)
                        {
                            View.BeginInvoke(new MethodInvoker(
                                () =>
                                {
                                    View.InitUI(1);
                                }));
                        }
                        else
                        {
                            View.InitUI(1);
                        }
                        break;
                    }
                case 2:
                    {
                        // Start returns false and does nothing if the algorithm is not Idle, so
                        // re-entering page 2 during a run does not start a second one.
                        tpps_min_max_calib_algo.Start();
                        tpps_min_max_calib_algo_completed = false;

                        if (View.InvokeRequired)
                        {
                            View.BeginInvoke(new MethodInvoker(
                                () =>
                                {
                                    View.InitUI(2);
                                }));
                        }
                        else
                        {
                            View.InitUI(2);
                        }

                        break;
                    }
                // Page 3 needs no setup; CompletedTPPSMinMax starts the friction and spring run.
                case 3:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        internal void OnWizardNext(object sender, AdvancedWizardControl.EventArguments.WizardEventArgs e)
        {
            // WrapUpPage runs before PageIndex changes, so it acts on the page being left.
            // PreparePage then sets up the page being entered.
            WrapUpPage();
            PageIndex++;
            PreparePage();
        }

        internal void OnWizardBack(object sender, AdvancedWizardControl.EventArguments.WizardEventArgs e)
        {
            // Going back also wraps up the page being left. For example, stepping back from page 1
            // records the current pedal readings as the WOT ends.
            WrapUpPage();
            PageIndex--;
            PreparePage();
        }

        internal void OnWizardCancel(object sender, EventArgs e)
        {
            // Duty is zeroed through StopAlgorithms before the view closes, so cancelling mid-run
            // leaves the throttle unpowered.
            StopAlgorithms();
            View.CloseView();
        }

        internal void OnWizardHelp(object sender, EventArgs e)
        {
            View.ShowNotification(false, Strings.CalibrationWizardHelp, "Help");
        }

        internal void OnWizardFinish(object sender, EventArgs e)
        {
            // Finishing is refused while the device is disconnected, and the wizard stays open.
            // Otherwise the algorithms are stopped, which zeroes the duty, before storing and
            // closing.
            if (applicationModel.DeviceStatus.DeviceCommsStatus != Comms.DeviceCommsStatus.CONNECTED)
            {
                View.ShowNotification(true, "Device is not connected", "Error");
                return;
            }

            StopAlgorithms();
            Store();
            View.CloseView();
        }

        /// <summary>
        /// Captures data for the page being left. Page 0 stores the current pedal raw readings as
        /// the closed ends, page 1 stores them as the WOT ends, and page 2 halts any running
        /// algorithm.
        /// </summary>
        private void WrapUpPage()
        {
            switch (PageIndex)
            {
                case 0:
                    pps1_closed = pps1_raw.Value;
                    pps2_closed = pps2_raw.Value;
                    break;
                case 1:
                    pps1_wot = pps1_raw.Value;
                    pps2_wot = pps2_raw.Value;
                    break;
                case 2:
                    {
                        StopAlgorithms();
                        break;
                    }
                case 3:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }

            }
        }

        /// <summary>
        /// Runs on the timer thread. The position tables are rebuilt only on success, but the
        /// friction and spring run starts either way. In the shown code the min/max algorithm
        /// raises this event only with success true.
        /// </summary>
        public void CompletedTPPSMinMax(bool success, string msg)
        {
            if (success)
            {
                tpps_min_max_calib_algo_completed = true;
                CalibrateAndStore_PPS_TPPS_HRT();
            }

            friction_spring_comp_algo.Start();
            friction_spring_comp_algo_completed = false;
        }

        /// <summary>
        /// Runs on the calibration worker thread. On success both compensation tables are stored
        /// and the wizard buttons are re-enabled, through BeginInvoke when needed. On failure
        /// nothing happens.
        /// </summary>
        private void CompletedFrictionSpringAlgo(bool success, string message)
        {
            if (success)
            {
                friction_spring_comp_algo_completed = true;
                friction_comp.Store();
                spring_comp.Store();

                if (View.InvokeRequired)
                {
                    View.BeginInvoke(new MethodInvoker(
                        () =>
                        {
                            View.SetWizardControlButtonsState(true);
                        }));
                }
                else
                {
                    View.SetWizardControlButtonsState(true);
                }
            }
        }

        /// <summary>
        /// Called from cancel, close, finish and the page 2 wrap-up. It always ends by commanding
        /// zero duty, even when neither algorithm is running.
        /// </summary>
        internal void StopAlgorithms()
        {
            tpps_min_max_calib_algo.Stop();
            friction_spring_comp_algo.Stop();
            SetDuty(0);
        }

        /// <summary>
        /// Refreshes every view field from the sensor pair that matters on the current page: pedal
        /// sensors on pages 0 and 1, throttle sensors on pages 2 and 3. Progress bars get the value
        /// truncated to int, for example 42.9 shows as 42. Any other PageIndex updates nothing.
        /// </summary>
        private void UpdateUIValues()
        {
            switch (PageIndex)
            {
                case 0:
                case 1:
                    {
                        View.Raw1Progress = (int)pps1_raw.Value;
                        View.Raw1Val = MeasurementUnitDataProvider.GetLabel(pps1_raw.Value);

                        View.Raw2Progress = (int)pps2_raw.Value;
                        View.Raw2Val = MeasurementUnitDataProvider.GetLabel(pps2_raw.Value);

                        View.Val1Progress = (int)pps1_val.Value;
                        View.Val1Val = pps1_val.Value.ToString("F");

                        View.Val2Progress = (int)pps2_val.Value;
                        View.Val2Val = pps2_val.Value.ToString("F");

                        View.DBWPWMDutyVal = dbw_pwm.Value.ToString("F") + "%";

                        break;
                    }
                case 2:
                case 3:
                    {
                        View.Raw1Progress = (int)tpps1_raw.Value;
                        View.Raw1Val = MeasurementUnitDataProvider.GetLabel(tpps1_raw.Value);

                        View.Raw2Progress = (int)tpps2_raw.Value;
                        View.Raw2Val = MeasurementUnitDataProvider.GetLabel(tpps2_raw.Value);

                        View.Val1Progress = (int)tpps1_val.Value;
                        View.Val1Val = tpps1_val.Value.ToString("F");

                        View.Val2Progress = (int)tpps2_val.Value;
                        View.Val2Val = tpps2_val.Value.ToString("F");

                        View.DBWPWMDutyVal = dbw_pwm.Value.ToString("F") + "%";

                        break;
                    }
            }
        }


        /// <summary>
        /// A change to the Value property of any of the nine subscribed links refreshes the whole
        /// display. Changes to other properties, or from other senders, are ignored.
        /// </summary>
        private void dataValueChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (sender == pps1_raw && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == pps2_raw && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == tpps1_raw && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == tpps2_raw && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == pps1_val && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == pps2_val && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == tpps1_val && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == tpps2_val && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
            else if (sender == dbw_pwm && e.PropertyName.Equals("Value"))
            {
                UpdateUIValues();
            }
        }

        /// <summary>
        /// A System.Timers.Timer drives this state machine every 300 ms, reading the reported duty
        /// and sending the next step. Wiring_Confirm ramps up by 10. Target_WOT keeps ramping to
        /// 100 and records the open ends. Target_Closed ramps down by 10 to -100, records the
        /// closed ends and raises AlgorithmComplete.
        /// </summary>
        protected class TPPSCalibrationMinMax
        {
            private enum State
            {
                Idle,
                Wiring_Confirm,
                Target_WOT,
                Target_Closed
            }


            private static readonly int TIMER_INTERVAL_MS = 300;
            /// <summary>
            /// Reported duty at which the first tpps1 movement check is made.
            /// </summary>
            private static readonly int DUTY_WIRING_CHECK = 80;
            private static readonly int DUTY_INCREMENT = 10;
            /// <summary>
            /// Minimum raw change of tpps1 from its start reference that must be seen at both the
            /// 80 and 100 duty checks. A smaller change ends the run with an error and closes the
            /// wizard.
            /// </summary>
            private static readonly float TPPS_EXP_CHANGE_RAW = 3000;

            /// <summary>
            /// Raw throttle readings taken in Start before any duty is applied. Only tpps1_ref is
            /// compared in the checks.
            /// </summary>
            private float tpps1_ref = 0;
            private float tpps2_ref = 0;

            private State state;

            private DBWCalibrationWizardController controller;

            private System.Timers.Timer monitoringTimer;

            public delegate void AlgorithmCompletedEventHandler(bool success, string message);

            /// <summary>
            /// This is a public delegate field rather than an event. The controller adds its
            /// handler in its own constructor.
            /// </summary>
            public AlgorithmCompletedEventHandler AlgorithmComplete;

            public TPPSCalibrationMinMax(DBWCalibrationWizardController controller)
            {
                // No SynchronizingObject is set, so Elapsed fires on a thread-pool thread. The
                // timer stays disabled until Start enables it.
                this.monitoringTimer = new System.Timers.Timer()
                {
                    Enabled = false,
                    Interval = TIMER_INTERVAL_MS
                };

                this.monitoringTimer.Elapsed += new ElapsedEventHandler(OnTimerInterval);
                this.state = State.Idle;
                this.controller = controller;
            }

            /// <summary>
            /// Trace from duty 0, assuming each report reflects the previous command: ticks 1 to 8
            /// send 10 to 80; tick 9 reads 80, checks wiring and sends 90; tick 10 sends 100; tick
            /// 11 reads 100, records the open ends and sends 0. About ten more ticks step down to
            /// -100, and the following tick records the closed ends.
            /// </summary>
            private void OnTimerInterval(Object source, ElapsedEventArgs e)
            {

                switch (state)
                {
                    case State.Idle:
                        {
                            monitoringTimer.Enabled = false;
                            break;
                        }
                    case State.Wiring_Confirm:
                        {
                            // The movement check runs on the tick where reported duty first
                            // reaches 80. The step below still runs afterwards, so the switch to
                            // Target_WOT and the step to 90 happen on the same tick.
                            if (controller.dbw_pwm.Value >= DUTY_WIRING_CHECK)
                            {
                                if (Math.Abs(controller.tpps1_raw.Value - tpps1_ref) < TPPS_EXP_CHANGE_RAW)
                                {
                                    controller.SetDuty(0);
                                    monitoringTimer.Enabled = false;
                                    controller.View.ShowNotification(true, string.Format(Strings.DBWIncorrectWiringDetected,
                                        controller.MeasurementUnitDataProvider.GetLabel(controller.tpps1_raw.Value - tpps1_ref),
                                        controller.MeasurementUnitDataProvider.GetLabel(TPPS_EXP_CHANGE_RAW)), "Error");

                                    // Stop returns the machine to Idle so later ticks do nothing,
                                    // then the wizard is closed from this timer thread.
                                    Stop();
                                    controller.View.CloseView();

                                    return;
                                }
                                else
                                {
                                    state = State.Target_WOT;
                                    controller.View.AppendConsoleText("Wiring confirmed. Determining fully open position.", true);
                                }
                            }

                            controller.SetDuty(controller.dbw_pwm.Value + DUTY_INCREMENT);
                            break;
                        }

                    case State.Target_WOT:
                        {
                            // At full duty the same movement check is repeated before the open
                            // ends are written into the controller.
                            if (controller.dbw_pwm.Value >= 100)
                            {
                                if (Math.Abs(controller.tpps1_raw.Value - tpps1_ref) < TPPS_EXP_CHANGE_RAW)
                                {
                                    controller.SetDuty(0);
                                    monitoringTimer.Enabled = false;
                                    controller.View.ShowNotification(true, string.Format(Strings.DBWIncorrectWiringDetected,
                                        $"{controller.tpps1_raw.Value - tpps1_ref} {TPPS_EXP_CHANGE_RAW}"),
                                        "Error");

                                    Stop();
                                    controller.View.CloseView();

                                    return;
                                }

                                controller.tpps1_wot = controller.tpps1_raw.Value;
                                controller.tpps2_wot = controller.tpps2_raw.Value;

                                StringBuilder logText = new StringBuilder();
                                logText.AppendFormat("Fully open position confirmed at ref. TPPS1: {0}V ({1}) and TPPS2: {2}V ({3})",
                                    controller.MeasurementUnitDataProvider.GetLabel(controller.tpps1_wot),
                                    controller.tpps1_wot,
                                    controller.MeasurementUnitDataProvider.GetLabel(controller.tpps2_wot),
                                    controller.tpps2_wot);

                                controller.View.AppendConsoleText(logText.ToString(), true);
                                controller.View.AppendConsoleText("Calibrating fully closed position", true);

                                // Duty drops to 0 here. The next tick steps down from whatever
                                // duty is then reported.
                                state = State.Target_Closed;
                                controller.SetDuty(0);
                            }
                            else
                            {
                                controller.SetDuty(controller.dbw_pwm.Value + DUTY_INCREMENT);
                            }
                            break;
                        }
                    case State.Target_Closed:
                        {
                            // The run ends once reported duty is at or below -100. SetDuty does
                            // not cap negative values, so the ramp reaches -100 in steps of 10.
                            if (controller.dbw_pwm.Value <= -100)
                            {
                                controller.tpps1_closed = controller.tpps1_raw.Value;
                                controller.tpps2_closed = controller.tpps2_raw.Value;

                                StringBuilder logText = new StringBuilder();
                                logText.AppendFormat("Closed position confirmed at ref. TPPS1: {0}V ({1}) and TPPS2: {2}V ({3})",
                                    controller.MeasurementUnitDataProvider.GetLabel(controller.tpps1_closed),
                                    controller.tpps1_closed,
                                    controller.MeasurementUnitDataProvider.GetLabel(controller.tpps2_closed),
                                    controller.tpps2_closed);

                                controller.View.AppendConsoleText(logText.ToString(), true);

                                // Duty, timer and state are reset before the completion handler
                                // runs, so the handler sees an idle algorithm.
                                controller.SetDuty(0);
                                monitoringTimer.Enabled = false;
                                state = State.Idle;

                                if (AlgorithmComplete != null)
                                {
                                    AlgorithmComplete(true, "Complete");
                                }
                            }
                            else
                            {
                                controller.SetDuty(controller.dbw_pwm.Value - DUTY_INCREMENT);
                            }
                            break;
                        }
                        
                }
            }

            /// <summary>
            /// Only an Idle machine starts. The references are read right after the timer is
            /// enabled; the first Elapsed follows one full interval later.
            /// </summary>
            public bool Start()
            {
                if (state != State.Idle)
                {
                    return false;
                }

                this.monitoringTimer.Enabled = true;
                this.state = State.Wiring_Confirm;
                this.controller.View.AppendConsoleText("Beginning throttle plate min/max calibration.", true);

                tpps1_ref = controller.tpps1_raw.Value;
                tpps2_ref = controller.tpps2_raw.Value;

                return true;
            }

            /// <summary>
            /// Stop returns the machine to Idle and prevents further ticks. Disabling the timer
            /// does not interrupt a handler already running on another thread.
            /// </summary>
            public bool Stop()
            {
                state = State.Idle;
                this.monitoringTimer.Enabled = false;
                return true;
            }
        }

        /// <summary>
        /// On a worker thread, measures for 16 throttle positions the normalized duty at which the
        /// throttle moves while opening and while closing. It then derives spring and friction
        /// tables from each pair.
        /// </summary>
        public class ThrottleBodyParamCalibration
        {
            private enum State
            {
                Idle,
                InProgress
            }

            /// <summary>
            /// Settle time before each position reading, applied between duty steps.
            /// </summary>
            private static readonly int ALGO_DELAY_MS = 500;
            private static readonly int DUTY_INCREMENT = 10;
            /// <summary>
            /// A position change smaller than this over one delay counts as no movement, and the
            /// duty is then nudged by STEP_SIZE. While the throttle is still moving, the duty is
            /// held.
            /// </summary>
            private static readonly double MOVEMENT_THRESHOLD = 0.1; //[%]
            private static readonly double STEP_SIZE = 0.5; // [%]


            /// <summary>
            /// tpps1_val percentage at zero duty. Three breakpoints are centred on it.
            /// </summary>
            private float tpps_neutral = 0;

            public delegate void AlgorithmCompletedEventHandler(bool success, string message);

            public AlgorithmCompletedEventHandler AlgorithmComplete;

            private State state;

            private DBWCalibrationWizardController controller;

            private System.Threading.Thread thread;

            public ThrottleBodyParamCalibration(DBWCalibrationWizardController controller)
            {
                this.state = State.Idle;
                this.controller = controller;
                this.thread = new Thread(RunAlgorithm);

            }

            /// <summary>
            /// Waits 500 ms and requires reported duty to be exactly 0; otherwise it aborts with an
            /// error and closes the wizard. It then records the rest position and drives the
            /// throttle closed in steps of -10 until tpps1 reads 0 or less.
            /// </summary>
            private void RunAlgorithm()
            {
                var tpps1 = controller.tpps1_val;
                var tpps1_raw = controller.tpps1_raw;
                var pwm = controller.dbw_pwm;

                controller.View.AppendConsoleText("Finding TPPS neutral value.", true);
                Thread.Sleep(ALGO_DELAY_MS);

                if (controller.dbw_pwm.Value != 0)
                {
                    controller.View.ShowNotification(true, "Incorrect movement detected. Expecting DBW PWM Duty to be 0%", "Error");
                    this.Stop();
                    controller.View.CloseView();
                    return;
                }

                this.tpps_neutral = tpps1.Value;

                controller.View.AppendConsoleText("TPPS neutral value: " + tpps_neutral.ToString("n2") + "%", true);
                controller.View.AppendConsoleText("Moving throttle to a fully closed position.", true);


                while (tpps1.Value > 0)
                {
                    controller.SetDuty(controller.dbw_pwm.Value - DUTY_INCREMENT);
                    Thread.Sleep(ALGO_DELAY_MS);
                }

                
                int index = 0;
                float currentTPPS1;
                // Sixteen breakpoints: three low ones, three around the rest position, and ten
                // from 10 to 90. Sorting keeps them ascending wherever the rest position falls.
                // For a rest position of 7 the order is 1, 3, 5, 6, 7, 8, 10, 15 and so on up to
                // 90.
                float[] inputs = { 1, 3, 5,
                    this.tpps_neutral - 1, this.tpps_neutral, this.tpps_neutral + 1,
                    10, 15, 20, 30, 40, 50, 60, 70, 80, 90 };

                Array.Sort(inputs);

                float[] increasing = new float[inputs.Length];
                float[] decreasing = new float[inputs.Length];

                StringBuilder sb = new StringBuilder();
                controller.View.AppendConsoleText("Batt V Mult: " + controller.batt_V_mult.Value.ToString("n2"), true);
                controller.View.AppendConsoleText("Determining inc. thresholds...", true);

                // Opening sweep. Each pass waits 500 ms; once position exceeds the next
                // breakpoint, it records duty divided by batt_V_mult for that breakpoint. Duty
                // rises by 0.5 only if the throttle moved less than 0.1 during the wait. At most
                // one breakpoint is recorded per pass, so a jump past several is recorded over the
                // following passes at the duty current then.
                while (tpps1.Value < 100)
                {
                    currentTPPS1 = tpps1.Value;
                    Thread.Sleep(ALGO_DELAY_MS);

                    if (tpps1.Value > inputs[index])
                    {
                        increasing[index] = pwm.Value / controller.batt_V_mult.Value;
                        controller.View.AppendConsoleText("Determined inc. threshold for " + inputs[index].ToString("n2") + "% position: " + increasing[index].ToString("n2"), false);
                        index++;

                        if (index >= inputs.Length)
                        {
                            break;
                        }
                    }

                    if ((tpps1.Value - currentTPPS1) < MOVEMENT_THRESHOLD)
                    {
                        controller.SetDuty(pwm.Value + (float)STEP_SIZE);
                    }

                }

                // Breakpoints not reached before 100% copy the last recorded threshold. Example:
                // if 14 were found, cells 14 and 15 take the value of cell 13. Nothing is filled
                // when none or all 16 were found.
                while (index <= 15 && index > 0)
                {
                    increasing[index] = increasing[index - 1];
                    index++;
                }

                controller.View.AppendConsoleText("Determining dec. thresholds...", true);

                // Closing sweep, mirroring the opening one from the highest breakpoint down. It
                // records once position is at or below each breakpoint and lowers duty by 0.5 when
                // the throttle fell by less than 0.1.
                index = 15;
                while (tpps1.Value > 0)
                {
                    currentTPPS1 = tpps1.Value;
                    Thread.Sleep(ALGO_DELAY_MS);

                    if (tpps1.Value <= inputs[index])
                    {
                        decreasing[index] = pwm.Value / controller.batt_V_mult.Value;
                        controller.View.AppendConsoleText("Determined dec. threshold for " + inputs[index].ToString() + "% position: " + decreasing[index].ToString("n2"), true);
                        index--;
                        if (index < 0)
                        {
                            break;
                        }
                    }

                    if ((tpps1.Value - currentTPPS1) > -1 * MOVEMENT_THRESHOLD)
                    {
                        controller.SetDuty(pwm.Value - (float)STEP_SIZE);
                    }
                }

                // Low breakpoints not reached copy the threshold just above them, filling downward
                // from the last unfilled index.
                while (index >= 0 && index < 15)
                {
                    decreasing[index] = decreasing[index + 1];
                    index--;
                }

                var input0 = new float[inputs.Length];
                var output = new float[inputs.Length];

                inputs.CopyTo(input0, 0);
                inputs.CopyTo(output, 0);

                var spring_comp = new float[inputs.Length];
                var frict_comp = new float[inputs.Length];

                // Spring compensation is the mean of the two thresholds and friction compensation
                // is half their gap. Example: opening 30 and closing 20 give spring 25 and
                // friction 5.
                foreach (var o in inputs.Select((value, i) => new { i, value }))
                {
                    var value = o.value;
                    var i = o.i;
                    spring_comp[i] = (increasing[i] + decreasing[i]) / 2;
                    frict_comp[i] = (increasing[i] - decreasing[i]) / 2;

                    sb.AppendFormat("Spring Comp[{0}] : {1} ----- Friction Comp[{2}]: {3}", i, spring_comp[i], i, frict_comp[i]);
                    controller.View.AppendConsoleText(sb.ToString(), true);
                    sb.Clear();
                }


                // The sorted breakpoints become the input axis of both tables. Storing is left to
                // the controller's completion handler.
                controller.spring_comp.input0 = inputs;
                controller.friction_comp.input0 = inputs;

                controller.spring_comp.output = spring_comp;
                controller.friction_comp.output = frict_comp;

               // State returns to Idle before zero duty is sent and completion is raised.
               state = State.Idle;

                controller.SetDuty(0);

                if (this.AlgorithmComplete != null)
                {
                    AlgorithmComplete(true, "Complete");
                }

                controller.View.AppendConsoleText("All done!", true);
            }

            /// <summary>
            /// Each start creates a new Thread object, because a Thread that has run cannot be
            /// started again.
            /// </summary>
            public bool Start()
            {
                if (state != State.Idle)
                {
                    return false;
                }

                this.thread = new Thread(RunAlgorithm);
                this.thread.Start();
                return true;
            }

            /// <summary>
            /// Sets Idle and aborts the current worker thread. It is called from StopAlgorithms and
            /// from RunAlgorithm's own error path.
            /// </summary>
            public bool Stop()
            {
                this.state = State.Idle;
                this.thread.Abort();
                return true;
            }


        }

        public class PIDAutotune
        {
            private enum State
            {
                Idle,
                InProgress
            }

            private float tpps_neutral = 0;

            public delegate void AlgorithmCompletedEventHandler(bool success, string message);

            public AlgorithmCompletedEventHandler AlgorithmComplete;

            private State state;

            private DBWCalibrationWizardController controller;

            private System.Threading.Thread thread;

            public PIDAutotune(DBWCalibrationWizardController controller)
            {
                this.state = State.Idle;
                this.controller = controller;
                this.thread = new Thread(RunAlgorithm);
            }

            private void RunAlgorithm()
            {
            }

            public bool Start()
            {
                if (state != State.Idle)
                {
                    return false;
                }

                this.thread.Start();
                return true;
            }

            public bool Stop()
            {
                this.state = State.Idle;
                this.thread.Abort();
                return true;
            }


        }

        /// <summary>
        /// Sends one duty request per call and returns true whatever happens to it. Values above
        /// 100 are capped at 100; lower values pass unchanged, including the negative ones the
        /// closing ramps send. Example: 105 is sent as 100, and -110 is sent as -110.
        /// </summary>
        public bool SetDuty(float newDuty)
        {
            newDuty = newDuty > 100 ? 100.0f : newDuty;
            applicationModel.ProtocolService.SendMessageFrame(new Comms.Messages.DBW.SetDBWDutyRequest(0, newDuty));

            return true;
        }

        /// <summary>
        /// Asks the device, in a single SetSpecialCfgRequest, to report the six links that the
        /// algorithms read.
        /// </summary>
        public bool IncreaseDBWReportingFreq()
        {
            List<ushort> data_id_array = new List<ushort>() {
                    (ushort)(dbw_pwm.Id),
                    (ushort)(tpps1_raw.Id),
                    (ushort)(tpps2_raw.Id),
                    (ushort)(tpps1_val.Id),
                    (ushort)(tpps2_val.Id),
                    (ushort)(batt_V_mult.Id), //required to determine thresholds since PWM duty is relative to battery voltage
                };

            Comms.Messages.Reporting.SetSpecialCfgRequest req = new Comms.Messages.Reporting.SetSpecialCfgRequest(100, data_id_array);

            applicationModel.ProtocolService.SendMessageFrame(req);

            return true;
        }


        /// <summary>
        /// Set in the constructor. The nested algorithms use it directly for console text,
        /// notifications and closing the wizard.
        /// </summary>
        private FENLAVIK.UI.Wizards.Calibrations.DBW.DBWCalibrationWizard View;

        /// <summary>
        /// End values captured from live readings: pedal ends in WrapUpPage, throttle ends in
        /// TPPSCalibrationMinMax. Each stays 0 until captured, and a 0 would feed straight into
        /// CalibrateAndStore_PPS_TPPS_HRT.
        /// </summary>
        private float pps1_closed = 0;
        private float pps1_wot = 0;

        private float pps2_closed = 0;
        private float pps2_wot = 0;

        private float tpps1_closed = 0;
        private float tpps1_wot = 0;

        private float tpps2_closed = 0;
        private float tpps2_wot = 0;


        /// <summary>
        /// Each completion flag is set by its handler on success and cleared when a run is started.
        /// </summary>
        private TPPSCalibrationMinMax tpps_min_max_calib_algo;
        private bool tpps_min_max_calib_algo_completed = false;

        private ThrottleBodyParamCalibration friction_spring_comp_algo;
        private bool friction_spring_comp_algo_completed = false;


        //UI Page
        private int PageIndex = 0;
    }
}
