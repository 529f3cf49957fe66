/*
 * Runs a three-page throttle calibration dialog: close the throttle, open it fully, then finish.
 * The form builds its controller with itself and the data models, and forwards every form
 * lifecycle event and wizard button event to it. It implements the display interface by writing
 * each value to both display controls, so the first and second pages show the same live readings.
 * Message and close requests from another thread are queued onto the UI thread with BeginInvoke.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace FENLAVIK.UI.Wizards.Calibrations.Tps
{
    public partial class TpsCalibrationWizard : System.Windows.Forms.Form, ITpsCalibrationWizardView, ITpsDisplay
    {
        /// <summary>
        /// Set in the constructor. The event lambdas read this property each time an event fires,
        /// so assigning a new controller later redirects all events, and a null value makes them
        /// throw.
        /// </summary>
        public ITpsCalibrationWizardController TpsCalibrationWizardController { get; set; }

        /// <summary>
        /// Shared by the timed ShowMessage and its timer. The UI thread holds it while the message
        /// box is open, and the timer checks it to tell whether the box is still showing.
        /// </summary>
        private object TimerLock = new object();

        public TpsCalibrationWizard(IApplicationModel applicationModel, DataLinkModel tpsRaw, DataLinkModel tps, TableModel tpsHrt)
        {
            // Runs first so the designer controls exist before the controller or
            // InitializeTpsDisplayControl reach them through the display properties.
            InitializeComponent();

            this.TpsCalibrationWizardController = new TpsCalibrationWizardController(this, applicationModel, tpsRaw, tps, tpsHrt);
            RegisterFormListeners();

            // Initialize tps and tps raw displays
            this.InitializeTpsDisplayControl(tpsDisplayControl1);
            this.InitializeTpsDisplayControl(tpsDisplayControl2);
        }

        #region UI component initialization 

        /// <summary>
        /// INitialize the values for tps combined modual
        /// </summary>
        /// <param name="tpsDisplayControl"></param>
        private void InitializeTpsDisplayControl(ITpsDisplay tpsDisplayControl)
        {
            // Replaces the designer's 0–100 raw range. The bar spans 0–65535, and its end labels
            // are fixed text rather than values computed from the reading.
            tpsDisplayControl.TpsRawProgressMin = 0;
            tpsDisplayControl.TpsRawMinLabel = "0 V";

            tpsDisplayControl.TpsRawProgressMax = 65535;
            tpsDisplayControl.TpsRawMaxLabel = "5 V";

            // The percent bar keeps a 0–100 range, with labels that match its ends.
            tpsDisplayControl.TpsProgressMin = 0;
            tpsDisplayControl.TpsMinLabel = "0";

            tpsDisplayControl.TpsProgressMax = 100;
            tpsDisplayControl.TpsMaxLabel = "100";
        }

        #region Event Listeners

        /// <summary>
        /// Register event listeners on UI components
        /// </summary>
        private void RegisterFormListeners()
        {
            // Closing the form by any route, including CloseView, reaches the controller through
            // these two handlers.
            this.Load += (sender, e) => { TpsCalibrationWizardController.OnWizardLoad(sender, e); };
            this.FormClosed += (sender, e) => { TpsCalibrationWizardController.OnWizardClosed(sender, e);};
            this.FormClosing += (sender, e) => { TpsCalibrationWizardController.OnWizardClosing(sender, e); };

            // This handler only sets the finish flag when the third page is reached, so the Finish
            // button is offered there.
            this.advancedWizard.PageChanged += (sender, e) => { if (e.Page == advancedWizardPage3) { advancedWizard.CurrentPageIsFinishPage = true; } };
            // Button events are passed straight to the controller, and the view adds no logic of
            // its own.
            this.advancedWizard.Next += (sender, e) => { TpsCalibrationWizardController.OnWizardNext(sender, e);};
            this.advancedWizard.Back += (sender, e) => { TpsCalibrationWizardController.OnWizardBack(sender, e); };
            this.advancedWizard.Cancel +=  (sender, e) => { TpsCalibrationWizardController.OnWizardCancel(sender, e); };
            this.advancedWizard.Help += (sender, e) => { TpsCalibrationWizardController.OnWizardHelp(sender, e); };
            this.advancedWizard.Finish += (sender, e) => { TpsCalibrationWizardController.OnWizardFinish(sender, e); };
        }

        #endregion Event Listeners

        #endregion UI component initialization 

        /// <summary>
        /// Getters read only the first control, and setters write both. The two controls stay equal
        /// only while every change goes through these properties.
        /// </summary>
        public string TpsRawLabel { get => tpsDisplayControl1.TpsRawLabel; set { tpsDisplayControl1.TpsRawLabel = value; tpsDisplayControl2.TpsRawLabel = value; } }
        public string TpsRawValueLabel { get => tpsDisplayControl1.TpsRawValueLabel; set { tpsDisplayControl1.TpsRawValueLabel = value; tpsDisplayControl2.TpsRawValueLabel = value; } }
        public string TpsRawMinLabel { get => tpsDisplayControl1.TpsRawMinLabel; set { tpsDisplayControl1.TpsRawMinLabel = value; tpsDisplayControl2.TpsRawMinLabel = value; } }
        public string TpsRawMaxLabel { get => tpsDisplayControl1.TpsRawMaxLabel; set { tpsDisplayControl1.TpsRawMaxLabel = value; tpsDisplayControl2.TpsRawMaxLabel = value; } }
        public int TpsRawProgressMin { get => tpsDisplayControl1.TpsRawProgressMin; set { tpsDisplayControl1.TpsRawProgressMin = value; tpsDisplayControl2.TpsRawProgressMin = value; } }
        public int TpsRawProgressMax { get => tpsDisplayControl1.TpsRawProgressMax; set { tpsDisplayControl1.TpsRawProgressMax = value; tpsDisplayControl2.TpsRawProgressMax = value; } }
        public int TpsRawProgress { get => tpsDisplayControl1.TpsRawProgress; set { tpsDisplayControl1.TpsRawProgress = value; tpsDisplayControl2.TpsRawProgress = value; } }
        public string TpsLabel { get => tpsDisplayControl1.TpsLabel; set { tpsDisplayControl1.TpsLabel = value; tpsDisplayControl2.TpsLabel = value; } }
        public string TpsValueLabel { get => tpsDisplayControl1.TpsValueLabel; set { tpsDisplayControl1.TpsValueLabel = value; tpsDisplayControl2.TpsValueLabel = value; } }
        public string TpsMinLabel { get => tpsDisplayControl1.TpsMinLabel; set { tpsDisplayControl1.TpsMinLabel = value; tpsDisplayControl2.TpsMinLabel = value; } }
        public string TpsMaxLabel { get => tpsDisplayControl1.TpsMaxLabel; set { tpsDisplayControl1.TpsMaxLabel = value; tpsDisplayControl2.TpsMaxLabel = value; } }
        public int TpsProgressMin { get => tpsDisplayControl1.TpsProgressMin; set { tpsDisplayControl1.TpsProgressMin = value; tpsDisplayControl2.TpsProgressMin = value; } }
        public int TpsProgressMax { get => tpsDisplayControl1.TpsProgressMax; set { tpsDisplayControl1.TpsProgressMax = value; tpsDisplayControl2.TpsProgressMax = value; } }
        public int TpsProgress { get => tpsDisplayControl1.TpsProgress; set { tpsDisplayControl1.TpsProgress = value; tpsDisplayControl2.TpsProgress = value; } }

        /// <summary>
        /// Display popup with message
        /// </summary>
        /// <param name="message">to be displayed</param>
        public void ShowMessage(string message, String title)
        {   
            // The same delegate either runs at once on the UI thread or is queued with
            // BeginInvoke. When queued, ShowMessage returns before the box appears.
            MethodInvoker methodInvokerDelegate = delegate
            {
                // Passing this as the owner makes the box modal to the wizard.
                System.Windows.Forms.MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);       
            };
        
            if (this.InvokeRequired)
            {                
                this.BeginInvoke(methodInvokerDelegate);
            }
            else
            {              
                methodInvokerDelegate();
            }            
        }

        /// <summary>
        /// Shows a message box whose owner form is closed by a one-shot timer after time
        /// milliseconds, unless the user dismisses the box first.
        /// </summary>
        public void ShowMessage(string message, String title, int time) 
        {  
            // Since we are using 2 forms for each page, we need to lock timer object so that showing correct page for message
            
            MethodInvoker methodInvokerDelegate = delegate
            {
                
                // Each call gets its own hidden owner form, so a timer only ever closes the owner
                // from its own call.
                Form displayForm = new Form();

                System.Timers.Timer timer = new System.Timers.Timer();
                // The interval is in milliseconds. System.Timers.Timer throws ArgumentException
                // for zero or negative values, so time must be positive.
                timer.Interval = time;
                timer.AutoReset = false;
                
                // With no SynchronizingObject set, this handler runs on a thread-pool thread and
                // not on the UI thread.
                timer.Elapsed += delegate(System.Object sender, ElapsedEventArgs e)
                {

                    MethodInvoker closeFormDelegate = delegate
                    {
                        displayForm.Close();                
                    };
                    
                    // If TryEnter fails, the UI thread still holds the lock, meaning the box is
                    // open, so the close is requested. If it succeeds, the box has already been
                    // dismissed, and the lock is released at once without doing anything.
                    if (!Monitor.TryEnter(TimerLock))
                    {
                        // InvokeRequired is checked on the wizard, so the close is marshalled to
                        // the wizard's UI thread.
                        if (this.InvokeRequired)
                        {
                            this.BeginInvoke(closeFormDelegate);
                        }
                        else
                        {
                            closeFormDelegate();
                        }
                    }
                    else
                    {
                        Monitor.Exit(TimerLock);
                    }

                };

                try
                {
                    // The lock is taken before the timer starts. A very short interval then still
                    // finds it held while the box is up.
                    Monitor.Enter(TimerLock);
                    timer.Enabled = true;

                    System.Windows.Forms.MessageBox.Show(displayForm, message, title, MessageBoxButtons.OK, MessageBoxIcon.Information);

                    // Reached once MessageBox.Show returns, whether the user clicked OK or the
                    // timer path fired.
                    displayForm.Close();
                }
                finally
                {
                    // Releasing in finally frees the lock even if Show throws. Otherwise every
                    // later timer would see the box as open and try to close its owner.
                    Monitor.Exit(TimerLock);
                }
                
            };

            if (this.InvokeRequired)
            {
                this.BeginInvoke(methodInvokerDelegate);
            }
            else
            {
                methodInvokerDelegate();
            }
        }

        /// <summary>
        /// Internal method to close the view from any thread
        /// </summary>
        public void CloseView()
        {
            // Close raises FormClosing and then FormClosed, which reach the controller's closing
            // handlers. Callers on worker threads return before the form has actually closed.
            MethodInvoker methodInvokerDelegate = delegate
            {
                Close();
            };
            if (this.InvokeRequired)
            {
                this.BeginInvoke(methodInvokerDelegate);
            }
            else
            {
                methodInvokerDelegate();
            }
        }
    }
}
