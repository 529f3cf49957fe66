/*
 * Holds the settings that automatically adjust a fueling table toward zero air-fuel error, loading
 * them from an XML preferences file at first use and writing them back on Save. Start resolves the
 * RPM, MAP, TPS and AFR-error data links and the fueling table from the stored ids, marks the
 * table as the target and arms a one-shot timer. The timer callback only raises a flag and re-arms
 * itself, while the table widget's refresh path consumes that flag to step the cell value up or
 * down. Stop disarms the timer, and ToggleState switches between the two.
 */
using FENLAVIK.Controllers;
using FENLAVIK.Lib;
using FENLAVIK.Log;
using FENLAVIK.Models;
using FENLAVIK.Models.Autotune;
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace FENLAVIK.Managers
{
    /// <summary>
    /// Class that regulates a table model based on an error variable and the goal is to make the
    /// variable zero.
    /// </summary>
    public class AutotuneController
    {
        #region Logger

        /// <summary>
        /// Shared by every instance and resolved once, when the class is first used.
        /// </summary>
        private static FENLAVIK.Log.ILogger Logger = FENLAVIK.Log.LogRepository.Instance["Core"];

        #endregion

        //Feedback to tell when the autotune algorithm is performing updates.
        public enum ActionFeedback
        {
            /// <summary>
            /// Returned by TableWidgetRefreshCB on every refresh, whether or not the cell value was
            /// changed.
            /// </summary>
            OffCenter = 0,
            Stoich = 1,
            TooRich = 2,
            TooLean = 3,
        }

        #region constants

        private const string PREFS_FILENAME = "AutotunePrefs.xml";
        private const string ROOT_ELEM = "elem";

        #endregion

        #region private members

        private readonly string PreferencesPath;

        private static AutotuneController instance;

        private AutotuneStorageModel _dataModel;

        private bool _enabled;

        private Timer periodicTimer;

        private bool timerFired;

        private bool insideCell;

        #endregion

        #region public members

        //Data sources.
        public DataLinkModel RPM;

        public DataLinkModel TPS;

        public DataLinkModel MAP;

        public DataLinkModel AFR_Err;

        //Tables we are editing.
        public TableModel Fueling_Table;

        public AutotuneStorageModel DataModel
        {
            get { return _dataModel; }
            protected set
            {
                _dataModel = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            protected set
            {
                _enabled = value;
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Private constructor
        /// </summary>
        private AutotuneController()
        {
            // The preferences path is formed by plain string concatenation, so the default folder
            // path must already end with a separator.
            PreferencesPath = ApplicationModel.GetInst().ModulePreferencesDefaultPath + PREFS_FILENAME;
            // This constructor creates the timer without a due time, so it stays idle until Start
            // arms it.
            periodicTimer = new Timer(TimerCB);
            LoadStorageModel();

            Enabled = false;
            periodicTimer.Change(-1,-1);
        }

        /// <summary>
        /// Gets the singleton instance of the Autotune Controller.
        /// </summary>
        public static AutotuneController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AutotuneController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Attempts to store save or update the Autotune model settings.
        /// </summary>
        public bool Save(float RPM_Min, float RPM_Max, float MAP_Min, float MAP_Max, float TPS_Min, float TPS_Max, 
            float Steps_per_Sec, float Step_Size, float Max_Cell_Center_Err, float AFR_Deadband_Err)
        {
            // The new limits are copied into DataModel before the file is written, so they take
            // effect even when the write fails.
            DataModel.RPM_Min = RPM_Min;
            DataModel.RPM_Max = RPM_Max;
            DataModel.MAP_Min = MAP_Min;
            DataModel.MAP_Max = MAP_Max;
            DataModel.TPS_Min = TPS_Min;
            DataModel.TPS_Max = TPS_Max;

            DataModel.Steps_Per_Second = Steps_per_Sec;
            DataModel.Step_Size = Step_Size;
            DataModel.Max_Cell_Center_Err = Max_Cell_Center_Err;
            DataModel.AFR_Err_Deadband = AFR_Deadband_Err;

            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesPath));
            // Only serialization and saving are inside the try, so exceptions from creating the
            // directory or opening the writer reach the caller instead of returning false.
            StreamWriter file = new StreamWriter(PreferencesPath);
            bool writeSucc;
            try
            {
                var xml = new XElement(Lib.XmlHelper.ToXElement(DataModel));
                xml.Save(file);
                writeSucc = true;
            }
            catch(Exception )
            {
                writeSucc = false;
            }
            finally
            {
                file.Close();
            }

            return writeSucc;
        }

        /// <summary>
        /// Periodic timer callback.
        /// </summary>
        /// <param name="stateInfo"></param>
        private void TimerCB(Object stateInfo)
        {
            Logger.LogInfo("{0}:{1}:Timer triggered.", nameof(AutotuneController), nameof(TimerCB));
            timerFired = true;
            // The negated comparison also catches NaN, so zero, negative or NaN rates disable
            // autotune and leave the timer unarmed.
            if (!(DataModel.Steps_Per_Second > 0))
            {
                Enabled = false;
                return;
            }
            // The timer is one-shot, so each callback schedules the next one; for example, 4 steps
            // per second gives 1000 / 4 = 250 ms.
            int timeoutMS = (int)(1000.0 / DataModel.Steps_Per_Second);
            periodicTimer.Change(timeoutMS, -1);
        }

        /// <summary>
        /// Checks to see if the ECU is within the constraints set by the user.
        /// </summary>
        /// <returns></returns>
        public bool WithinConstraints()
        {
            // All bounds are inclusive, and the check reads the links that Start assigned.
            if(RPM.Value < DataModel.RPM_Min || RPM.Value > DataModel.RPM_Max)
            {
                return false;
            }

            if (MAP.Value < DataModel.MAP_Min || MAP.Value > DataModel.MAP_Max)
            {
                return false;
            }

            if (TPS.Value < DataModel.TPS_Min || TPS.Value > DataModel.TPS_Max)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Attempts to restore Autotune settings from memory.
        /// When no prefs are present, it loads with defaults.
        /// </summary>
        private void LoadStorageModel()
        {
            // Any failure, such as a missing file or unreadable XML, is logged and falls back to a
            // default model.
            try
            {
                String prefs = File.ReadAllText(PreferencesPath);
                DataModel = (AutotuneStorageModel)XmlHelper.CreateObject<AutotuneStorageModel>(
                    File.ReadAllText(PreferencesPath));
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(AutotuneController), 
                    nameof(LoadStorageModel), Environment.NewLine, e.ToString());
                DataModel = new AutotuneStorageModel();
            }
        }

        #endregion

        #region UI-Facing methods
        public ActionFeedback TableWidgetRefreshCB(TableModel table, out bool changed, ref float newVal)
        {
            bool offCenter = false;
            changed = false;
        
            if(!table.AutotuneTarget)
            {
                return ActionFeedback.OffCenter;
            }

            // The offset is read from Fueling_Table rather than the table argument, so this only
            // works after Start has assigned it.
            if (Fueling_Table.GetCurrentPositionOffsetFromCellCenter() > DataModel.Max_Cell_Center_Err)
            {
                offCenter = true;
                // Clearing insideCell means no step can happen until a later timer period passes
                // with the operating point near the cell centre.
                insideCell = false;
            }

            if (timerFired)
            {
                // A step needs three things: the flag from the previous tick, no off-centre
                // refresh since that tick, and limits that hold now; for example, an AFR error of
                // -0.5 with a deadband of 0.2 is lean, so Step_Size is added to newVal.
                if (insideCell && WithinConstraints())
                {
                    if (Math.Abs(AFR_Err.Value) < DataModel.AFR_Err_Deadband)
                    {
                        changed = false;
                    }
                    else if (AFR_Err.Value < 0) //We are lean.
                    {
                        newVal += DataModel.Step_Size;
                        changed = true;
                    }
                    else //we are too rich.
                    {
                        newVal -= DataModel.Step_Size;
                        changed = true;
                    }
                }
                timerFired = false;
                // Each consumed tick re-arms insideCell, so the next tick can step only if no
                // refresh in between reported an off-centre position.
                insideCell = true;
            }


            if (offCenter)
            {
                return ActionFeedback.OffCenter;
            }

            if (Math.Abs(AFR_Err.Value) < DataModel.AFR_Err_Deadband)
            {
                return ActionFeedback.Stoich;
            }

            return (AFR_Err.Value < 0) ? ActionFeedback.TooLean : ActionFeedback.TooRich;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Attempts to start the autotune system.
        /// </summary>
        /// <param name="err"></param>
        public void Start(out string err)
        {
            string out_err = "";

            if (!ApplicationModel.GetInst().CanPerformOperation(ApplicationModel.AppOperation.StartAutotune, ref out_err))
            {
                err = out_err;
                return;
            }

            // This is checked before any link is resolved, so an invalid rate changes nothing.
            if (!(DataModel.Steps_Per_Second > 0))
            {
                err = "Invalid steps per second " + DataModel.Steps_Per_Second + ".";
                return;
            }

            // Each link is assigned before it is checked, so a failure later in the sequence
            // leaves the earlier ones set while Enabled stays false.
            RPM = ApplicationModel.GetInst().ECUDataModel.GetDataLink(DataModel.RPM_Id);

            if (RPM == null)
            {
                err = "Invalid id " + DataModel.RPM_Id + " for RPM.";
                return;
            }

            MAP = ApplicationModel.GetInst().ECUDataModel.GetDataLink(DataModel.MAP_Id);

            if (MAP == null)
            {
                err = "Invalid id " + DataModel.MAP_Id + " for MAP.";
                return;
            }

            TPS = ApplicationModel.GetInst().ECUDataModel.GetDataLink(DataModel.TPS_Id);

            if (TPS == null)
            {
                err = "Invalid id " + DataModel.TPS_Id + " for TPS.";
                return;
            }

            AFR_Err = ApplicationModel.GetInst().ECUDataModel.GetDataLink(DataModel.AFR_Err_Id);

            if (AFR_Err == null)
            {
                err = "Invalid id " + DataModel.AFR_Err_Id + " for AFR Error.";
                return;
            }

            Fueling_Table = ApplicationModel.GetInst().ECUDataModel.GetTableModel(DataModel.Fueling_Table_Id);

            if (Fueling_Table == null)
            {
                err = "Invalid id " + DataModel.Fueling_Table_Id + " for Fueling Table.";
                return;
            }

            Fueling_Table.AutotuneTarget = true;

            Logger.LogInfo("{0}:{1}:Enabling autotune!", nameof(AutotuneController), 
                nameof(AutotuneController.Start));
            err = "";

            int timeoutMS = (int)(1000.0 / DataModel.Steps_Per_Second);
           
            periodicTimer.Change(timeoutMS, -1);
            // Enabled becomes true only after every lookup has succeeded and the timer is armed.
            Enabled = true;
        }

        /// <summary>
        /// Attempts to stop the autotune system.
        /// </summary>
        /// <param name="err"></param>
        public void Stop(out string err)
        {
            err = "";

            // The widgets are refreshed before the timer is disarmed; Fueling_Table is whatever
            // the last Start call assigned.
            ApplicationModel.GetInst().ViewController.RefreshWidgetsForModel(Fueling_Table);

            periodicTimer.Change(-1, -1);

            Enabled = false;
        }

        /// <summary>
        /// Toggles the state of the autotune controller.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public bool ToggleState(out string err)
        {
            bool oldState = Enabled;
            if (Enabled)
            {
                Stop(out err);
            }
            else
            {
                Start(out err);
            }
           // Returns true only when the state actually flipped, so a Start that fails with an
           // error returns false.
           return (Enabled != oldState);
        }

        #endregion
    }
}
