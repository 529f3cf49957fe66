using FENLAVIK.Comms;
using FENLAVIK.Models;
using FENLAVIK.Models.Autotune;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Generic;
using FENLAVIK.Util.Log;
using System;
using System.Threading;

namespace FENLAVIK.UI.Model.Autotune
{
    /// <summary>
    /// Steps the fuelling table cell the engine runs in towards a zero mixture error, using the live
    /// data links reported by the unit. The links, the table and the limits come from the autotune
    /// preferences file, read again at every start.
    /// </summary>
    public class AutotuneModel : BindableBase, IAutotuneModel
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        private readonly object syncRoot = new object();

        private IApplicationModel ApplicationModel { get; set; }

        private AutotuneStorageModel Preferences { get; set; }

        private Timer StepTimer { get; set; }

        private DataLinkModel Rpm { get; set; }
        private DataLinkModel Map { get; set; }
        private DataLinkModel Tps { get; set; }
        private DataLinkModel AfrError { get; set; }
        private TableModel FuellingTable { get; set; }

        /// <summary>
        /// Set by a step once the engine has stayed near the centre of one cell; the next step
        /// may then correct that cell.
        /// </summary>
        private bool insideCell;
        private int insideCellX;
        private int insideCellY;
        private AutotuneFeedback? lastFeedback;

        private bool started;
        public bool Started
        {
            get { return started; }
            private set { SetProperty(ref started, value); }
        }

        public event EventHandler<AutotuneFeedbackEventArgs> FeedbackChanged;

        public event EventHandler<Tuple<int, int, float>> ValueChanged;

        public AutotuneModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            Preferences = LoadPreferences();
            StepTimer = new Timer(StepTimer_Elapsed, null, Timeout.Infinite, Timeout.Infinite);

            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
        }

        /// <summary>
        /// The table named in the preferences is the target, whether or not autotune runs.
        /// </summary>
        public bool IsAutotuneTarget(ushort tableId)
        {
            return Preferences != null && tableId != 0 && Preferences.FuelingTableId == tableId;
        }

        /// <summary>
        /// Does nothing, apart from logging why, when the unit is not online or a link, the table
        /// or the step rate named in the preferences is missing.
        /// </summary>
        public void Start()
        {
            lock (syncRoot)
            {
                if (Started)
                {
                    return;
                }

                IActionResponse response = ApplicationModel.CanPerformOperation(AppOperation.StartAutotune);
                if (!response.IsSuccessful)
                {
                    Logger.LogError($"{nameof(AutotuneModel)}:{nameof(Start)}: {response.Message}");
                    return;
                }

                Preferences = LoadPreferences();
                DeviceDataModel deviceDataModel = ApplicationModel.DeviceDataModel;

                Rpm = GetDataLink(deviceDataModel, Preferences.RpmId, "RPM");
                Map = GetDataLink(deviceDataModel, Preferences.MapId, "MAP");
                Tps = GetDataLink(deviceDataModel, Preferences.TpsId, "TPS");
                AfrError = GetDataLink(deviceDataModel, Preferences.AfrErrId, "AFR Error");
                FuellingTable = deviceDataModel.GetTableModel(Preferences.FuelingTableId);
                if (FuellingTable == null)
                {
                    Logger.LogError($"{nameof(AutotuneModel)}:{nameof(Start)}: Invalid id {Preferences.FuelingTableId} for Fueling Table.");
                }
                if (Rpm == null || Map == null || Tps == null || AfrError == null || FuellingTable == null)
                {
                    return;
                }
                if (Preferences.StepsPerSecond <= 0)
                {
                    Logger.LogError($"{nameof(AutotuneModel)}:{nameof(Start)}: Invalid steps per second {Preferences.StepsPerSecond}.");
                    return;
                }

                FuellingTable.AutotuneTarget = true;
                insideCell = false;
                lastFeedback = null;

                FuellingTable.CurrentPositionChanged += Input_Changed;
                AfrError.PropertyChanged += AfrError_PropertyChanged;

                Logger.LogInfo($"{nameof(AutotuneModel)}:{nameof(Start)}: Enabling autotune of table {FuellingTable.Id}.");
                StepTimer.Change(StepPeriodMs, Timeout.Infinite);
                Started = true;
            }
            UpdateFeedback();
        }

        public void Stop()
        {
            lock (syncRoot)
            {
                if (!Started)
                {
                    return;
                }

                StepTimer.Change(Timeout.Infinite, Timeout.Infinite);
                FuellingTable.CurrentPositionChanged -= Input_Changed;
                AfrError.PropertyChanged -= AfrError_PropertyChanged;
                FuellingTable.AutotuneTarget = false;

                Logger.LogInfo($"{nameof(AutotuneModel)}:{nameof(Stop)}: Autotune stopped.");
                Started = false;
            }
        }

        private int StepPeriodMs => Math.Max(1, (int)(1000.0 / Preferences.StepsPerSecond));

        private static AutotuneStorageModel LoadPreferences()
        {
            // A missing or unreadable file gives empty preferences, with which Start refuses.
            string path = Defaults.AUTOTUNE_PREFERENCES_FILE_PATH;
            return (System.IO.File.Exists(path) ? AutotuneStorageModel.Load(path) : null) ?? new AutotuneStorageModel();
        }

        private static DataLinkModel GetDataLink(DeviceDataModel deviceDataModel, ushort id, string name)
        {
            DataLinkModel dataLink = deviceDataModel.GetDataLink(id);
            if (dataLink == null)
            {
                Logger.LogError($"{nameof(AutotuneModel)}:{nameof(Start)}: Invalid id {id} for {name}.");
            }
            return dataLink;
        }

        /// <summary>
        /// The links and the table belong to the current data model on a connected unit, so
        /// autotune stops when either changes.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (!Started)
            {
                return;
            }

            if (e.IsProperty(nameof(IApplicationModel.DeviceDataModel)) ||
                (e.IsProperty(nameof(IApplicationModel.DeviceStatus)) &&
                 ApplicationModel.DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.CONNECTED))
            {
                Stop();
            }
        }

        private void Input_Changed(object sender, EventArgs e)
        {
            UpdateFeedback();
        }

        private void AfrError_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.IsProperty(nameof(DataLinkModel.Value)))
            {
                UpdateFeedback();
            }
        }

        private bool IsOffCenter()
        {
            return FuellingTable.GetCurrentPositionOffsetFromCellCenter() > Preferences.MaxCellCenterErr;
        }

        /// <summary>
        /// The limits are inclusive.
        /// </summary>
        private bool WithinConstraints()
        {
            return Rpm.Value >= Preferences.RpmMin && Rpm.Value <= Preferences.RpmMax &&
                Map.Value >= Preferences.MapMin && Map.Value <= Preferences.MapMax &&
                Tps.Value >= Preferences.TpsMin && Tps.Value <= Preferences.TpsMax;
        }

        /// <summary>
        /// A step may not take the cell further than the max neighbour variation from a cell next
        /// to it (left, right, above or below); a step that narrows the difference is allowed.
        /// </summary>
        private bool WithinNeighborVariation(int x, int y, float value)
        {
            float current = FuellingTable.Output[(y * FuellingTable.Cols) + x];
            foreach (var cell in new[] { Tuple.Create(x - 1, y), Tuple.Create(x + 1, y), Tuple.Create(x, y - 1), Tuple.Create(x, y + 1) })
            {
                if (cell.Item1 >= 0 && cell.Item1 < FuellingTable.Cols && cell.Item2 >= 0 && cell.Item2 < FuellingTable.Rows)
                {
                    float neighbour = FuellingTable.Output[(cell.Item2 * FuellingTable.Cols) + cell.Item1];
                    if (Math.Abs(value - neighbour) > Preferences.MaxNeighborVariation && Math.Abs(value - neighbour) > Math.Abs(current - neighbour))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// One step: corrects the current cell by one step size when the engine has stayed near
        /// its centre since the previous step, runs inside the limits, the error is outside the
        /// deadband and the step keeps within the max neighbour variation. A negative error is
        /// lean and adds fuel.
        /// </summary>
        private void StepTimer_Elapsed(object state)
        {
            Tuple<int, int, float> change = null;

            lock (syncRoot)
            {
                if (!Started)
                {
                    return;
                }

                int x = FuellingTable.CurrPositionXInt;
                int y = FuellingTable.CurrPositionYInt;
                if (IsOffCenter())
                {
                    insideCell = false;
                }
                else
                {
                    bool sameCell = insideCell && x == insideCellX && y == insideCellY;
                    float error = AfrError.Value;
                    if (sameCell && WithinConstraints() && Math.Abs(error) >= Preferences.AfrErrDeadband)
                    {
                        int index = (y * FuellingTable.Cols) + x;
                        if (index >= 0 && index < FuellingTable.Output.Length)
                        {
                            float value = FuellingTable.Output[index];
                            value += error < 0 ? Preferences.StepSize : -Preferences.StepSize;
                            if (WithinNeighborVariation(x, y, value))
                            {
                                change = new Tuple<int, int, float>(x, y, value);
                            }
                        }
                    }
                    insideCell = true;
                    insideCellX = x;
                    insideCellY = y;
                }

                StepTimer.Change(StepPeriodMs, Timeout.Infinite);
            }

            if (change != null)
            {
                Logger.LogVerbose($"{nameof(AutotuneModel)}: Cell [{change.Item1},{change.Item2}] set to {change.Item3}.");
                ValueChanged?.Invoke(this, change);
            }
            UpdateFeedback();
        }

        private void UpdateFeedback()
        {
            AutotuneFeedback feedback;
            lock (syncRoot)
            {
                if (!Started)
                {
                    return;
                }

                if (IsOffCenter())
                {
                    feedback = AutotuneFeedback.OffCeter;
                }
                else if (Math.Abs(AfrError.Value) < Preferences.AfrErrDeadband)
                {
                    feedback = AutotuneFeedback.Correct;
                }
                else
                {
                    feedback = AfrError.Value < 0 ? AutotuneFeedback.ToLean : AutotuneFeedback.ToRich;
                }

                if (lastFeedback == feedback)
                {
                    return;
                }
                lastFeedback = feedback;
            }
            FeedbackChanged?.Invoke(this, new AutotuneFeedbackEventArgs(feedback));
        }
    }
}
