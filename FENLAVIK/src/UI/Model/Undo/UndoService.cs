/*
 * Records user edits to a device data model's float tables, ushort link-id arrays and driver
 * config parameters as undoable transactions, and replays them on request. Handlers attached by
 * Bind collect every change into a pending buffer for each model, under one lock. When a model
 * raises Persisted, its buffer is sealed into an UndoTransaction on the undo stack, or merged into
 * the previous one if it is a quick repeat. Undo and Redo move transactions between the two stacks
 * and rewrite the values while capture is switched off. A new load rebinds to the new model and
 * empties the history, and a closed or unknown comms status also clears it.
 */
using System;
using System.Collections.Generic;
using FENLAVIK.Comms;
using FENLAVIK.Models;
using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;

namespace FENLAVIK.UI.Model.Undo
{
    /// <summary>
    /// Stack, pending-buffer and handler state is read and written under _lock, while StacksChanged
    /// is raised and replays run after the lock is released.
    /// </summary>
    public class UndoService : IUndoService
    {
        /// <summary>
        /// Maximum number of transactions kept in the undo stack.
        /// </summary>
        private const int MAX_TRANSACTIONS = 100;
        /// <summary>
        /// Window within which consecutive edits to the same values are
        /// merged into a single transaction, so repeated quick edits
        /// are a single undoable step.
        /// </summary>
        private const int MERGE_WINDOW_MS = 2000;
        /// <summary>
        /// Shared by all instances; replay and notification failures are logged here rather than
        /// thrown.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];
        private readonly IApplicationModel _applicationModel;
        private readonly object _lock = new object();
        private readonly LinkedList<UndoTransaction> _undoStack = new LinkedList<UndoTransaction>();
        private readonly Stack<UndoTransaction> _redoStack = new Stack<UndoTransaction>();
        // Changes captured per data model since the last commit.
        private readonly Dictionary<DataModel, PendingChanges> _pending =
            new Dictionary<DataModel, PendingChanges>();
        /// <summary>
        /// Each subscription adds its own inverse here, so Rebind can detach from the previous
        /// model by running them all.
        /// </summary>
        private readonly List<Action> _unbinders = new List<Action>();
        /// <summary>
        /// Holds the exact delegate attached to each parameter, because a lambda can only be
        /// removed with the same instance; it also stops a parameter from being hooked twice.
        /// </summary>
        private readonly Dictionary<DriverModelParam, PropertyValueChangedEventHandler> _paramHandlers =
            new Dictionary<DriverModelParam, PropertyValueChangedEventHandler>();
        // Set while replaying undo/redo so the changes and commits the
        // replay itself triggers are not captured.
        private volatile bool _applying;
        /// <summary>
        /// The transaction sealed last and its tick count in milliseconds, used to decide whether
        /// the next commit merges into it; set to null by Undo, Redo, Clear and Rebind so a later
        /// edit never merges across them.
        /// </summary>
        private UndoTransaction _lastSealed;
        private int _lastSealedTick;

        /// <summary>
        /// Raised after either stack changes, once the lock has been released.
        /// </summary>
        public event EventHandler StacksChanged;

        /// <summary>
        /// Binds to whatever model is current at construction, then follows new loads and comms
        /// status changes; ProtocolService is dereferenced here, so it must already exist.
        /// </summary>
        public UndoService(IApplicationModel applicationModel)
        {
            _applicationModel = applicationModel;
            _applicationModel.ProtocolService.DataModelLoadEnded += ProtocolService_LoadEnded;
            _applicationModel.ProtocolService.CalibrationLoadEnded += ProtocolService_LoadEnded;
            _applicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            Rebind(_applicationModel.DeviceDataModel);
        }

        private void ProtocolService_LoadEnded(object sender, Tuple<int, DeviceDataModel> e)
        {
            // Each new load produces a new DeviceDataModel with new
            // observable arrays, so the bindings must follow it.
            Rebind(e?.Item2);
        }

        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            // Undo refers to individual values, so the history is cleared
            // whenever the device disconnects.
            if (e.IsProperty(nameof(IApplicationModel.DeviceStatus)))
            {
                var status = _applicationModel.DeviceStatus;
                // Only CLOSED and UNKNOWN clear the history; other status changes keep it.
                if (status.DeviceCommsStatus == DeviceCommsStatus.CLOSED
                    || status.DeviceCommsStatus == DeviceCommsStatus.UNKNOWN)
                {
                    Clear();
                }
            }
        }

        /// <summary>
        /// Detaches every handler from the old model and drops all pending changes and both stacks
        /// before binding the new one, since recorded changes refer to the old model's arrays and
        /// parameters. A null model leaves the service unbound with an empty history.
        /// </summary>
        private void Rebind(DeviceDataModel dataModel)
        {
            lock (_lock)
            {
                // Unbinders for parameters go through UnhookParam, which does nothing if the
                // parameter was already unhooked when its slot was replaced.
                foreach (var unbind in _unbinders)
                    unbind();
                _unbinders.Clear();
                _paramHandlers.Clear();
                _pending.Clear();
                _undoStack.Clear();
                _redoStack.Clear();
                _lastSealed = null;

                if (dataModel != null)
                    Bind(dataModel);
            }
            RaiseStacksChanged();
        }

        private void Bind(DeviceDataModel dataModel)
        {
            // Tables contribute their Output, Input0 and Input1 float arrays, and drivers their
            // input and output link-id arrays and config parameters. Both kinds get a Persisted
            // handler, which is the commit point for their pending changes.
            foreach (var table in dataModel.AllTables.Values)
            {
                BindFloatArray(table, table.Output);
                BindFloatArray(table, table.Input0);
                BindFloatArray(table, table.Input1);
                BindPersisted(table);
            }
            foreach (var driver in dataModel.AllDrivers.Values)
            {
                BindUShortArray(driver, driver.InputLinkIds);
                BindUShortArray(driver, driver.OutputLinkIds);
                BindConfigParams(driver);
                BindPersisted(driver);
            }
        }

        private void BindFloatArray(DataModel model, ObservableArray<float> array)
        {
            // The closure fixes model and array, so each change lands in the right pending buffer
            // and can later be matched by array reference.
            ArrayValuesChangedEventHandler<float> handler = (sender, e) =>
                CaptureFloatChanges(model, array, e);
            array.ArrayValuesChanged += handler;
            _unbinders.Add(() => array.ArrayValuesChanged -= handler);
        }

        private void BindUShortArray(DataModel model, ObservableArray<ushort> array)
        {
            ArrayValuesChangedEventHandler<ushort> handler = (sender, e) =>
                CaptureUShortChanges(model, array, e);
            array.ArrayValuesChanged += handler;
            _unbinders.Add(() => array.ArrayValuesChanged -= handler);
        }

        private void BindConfigParams(DriverModel driver)
        {
            for (int i = 0; i < driver.ConfigParams.Length; i++)
            {
                HookParam(driver, driver.ConfigParams[i]);
            }
            // When a slot in ConfigParams is replaced by another parameter object, the old one is
            // unhooked and the new one hooked, so edits to the new object are captured and the old
            // one stops feeding the history.
            ArrayValuesChangedEventHandler<DriverModelParam> handler = (sender, e) =>
            {
                lock (_lock)
                {
                    foreach (var change in e.Values)
                    {
                        UnhookParam(change.OldValue);
                        HookParam(driver, change.NewValue);
                    }
                }
            };
            driver.ConfigParams.ArrayValuesChanged += handler;
            _unbinders.Add(() => driver.ConfigParams.ArrayValuesChanged -= handler);
        }

        private void HookParam(DriverModel driver, DriverModelParam param)
        {
            // Null slots are skipped, and a parameter already in the dictionary is not subscribed
            // again, so one edit yields one ParamChange.
            if (param == null || _paramHandlers.ContainsKey(param))
                return;
            PropertyValueChangedEventHandler handler = (sender, e) =>
                CaptureParamChange(driver, param, e);
            param.PropertyChanged += handler;
            _paramHandlers[param] = handler;
            _unbinders.Add(() => UnhookParam(param));
        }

        private void UnhookParam(DriverModelParam param)
        {
            if (param != null && _paramHandlers.TryGetValue(param, out var handler))
            {
                param.PropertyChanged -= handler;
                _paramHandlers.Remove(param);
            }
        }

        private void BindPersisted(DataModel model)
        {
            // The bool from Persisted is kept on the transaction as CommittedByStore and decides
            // whether a replay calls Store or Save on the model.
            EventHandler<bool> handler = (sender, store) => SealTransaction(model, store);
            model.Persisted += handler;
            _unbinders.Add(() => model.Persisted -= handler);
        }

        /// <summary>
        /// True when changes made now should not be captured by the history:
        /// while a replay is running, while capture is suppressed, or when
        /// the autotune target table is being changed by a running autotune.
        /// </summary>
        private bool ShouldSkipCapture(DataModel model)
        {
            // This check runs before the lock is taken, so _applying is read without it.
            if (_applying || UndoCaptureScope.IsSuppressed)
                return true;

            // While autotuning, changes to its target table must not
            // pollute the history.
            if (model is TableModel table && table.AutotuneTarget
                && _applicationModel.AutotuneModel != null
                && _applicationModel.AutotuneModel.Started)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the buffer on first use; every caller already holds _lock.
        /// </summary>
        private PendingChanges GetPending(DataModel model)
        {
            if (!_pending.TryGetValue(model, out var pending))
            {
                pending = new PendingChanges();
                _pending[model] = pending;
            }
            return pending;
        }

        private void CaptureFloatChanges(DataModel model, ObservableArray<float> array,
            ArrayValuesChangedEventArgs<float> e)
        {
            if (ShouldSkipCapture(model))
                return;
            lock (_lock)
            {
                var pending = GetPending(model);
                foreach (var change in e.Values)
                {
                    // A second edit to the same array index before the commit only updates
                    // NewValue, so the buffer keeps the value from before the first edit. For
                    // example, a cell changed from 3 to 4 and then from 4 to 6 is stored as one
                    // change from 3 to 6.
                    var existing = pending.FloatChanges.Find(
                        c => c.Array == array && c.Index == change.Index);
                    if (existing != null)
                        existing.NewValue = change.NewValue;
                    else
                        pending.FloatChanges.Add(new FloatArrayChange()
                        {
                            Array = array,
                            Index = change.Index,
                            OldValue = change.OldValue,
                            NewValue = change.NewValue
                        });
                }
            }
        }

        private void CaptureUShortChanges(DataModel model, ObservableArray<ushort> array,
            ArrayValuesChangedEventArgs<ushort> e)
        {
            if (ShouldSkipCapture(model))
                return;
            lock (_lock)
            {
                var pending = GetPending(model);
                foreach (var change in e.Values)
                {
                    var existing = pending.UShortChanges.Find(
                        c => c.Array == array && c.Index == change.Index);
                    if (existing != null)
                        existing.NewValue = change.NewValue;
                    else
                        pending.UShortChanges.Add(new UShortArrayChange()
                        {
                            Array = array,
                            Index = change.Index,
                            OldValue = change.OldValue,
                            NewValue = change.NewValue
                        });
                }
            }
        }

        private void CaptureParamChange(DriverModel driver, DriverModelParam param,
            PropertyValueChangedEventArgs e)
        {
            // Only changes to the Value property are recorded; the boxed old and new values are
            // unboxed as float, so any other boxed type throws InvalidCastException here.
            if (!e.IsProperty(nameof(DriverModelParam.Value)) || ShouldSkipCapture(driver))
                return;
            lock (_lock)
            {
                var pending = GetPending(driver);
                // As with arrays, repeated edits of one parameter keep the first OldValue, and
                // RequiresReset is copied only when the parameter is first seen.
                var existing = pending.ParamChanges.Find(c => c.Param == param);
                if (existing != null)
                {
                    existing.NewValue = (float)e.NewValue;
                }
                else
                {
                    pending.ParamChanges.Add(new ParamChange()
                    {
                        Param = param,
                        OldValue = (float)e.OldValue,
                        NewValue = (float)e.NewValue,
                        RequiresReset = param.RequiresReset
                    });
                }
            }
        }

        private void SealTransaction(DataModel model, bool store)
        {
            // Commits caused by a replay are ignored, so Undo and Redo never push new
            // transactions.
            if (_applying)
                return;
            lock (_lock)
            {
                // A commit with nothing pending leaves both stacks, including redo, untouched.
                if (!_pending.TryGetValue(model, out var pending) || pending.Count == 0)
                    return;
                _pending.Remove(model);

                var transaction = new UndoTransaction(model, store,
                    pending.FloatChanges, pending.UShortChanges, pending.ParamChanges);

                bool merged = false;
                // Merging needs the previous transaction to still be on top of the undo stack, to
                // have been committed the same way, to be at most 2000 ms old, and to cover
                // exactly the same model and values. For example, edits sealed at ticks 10000 and
                // 11500 on the same cell merge; a third at 14000 does not, since the window
                // restarts from 11500 and 2500 ms have passed.
                if (_lastSealed != null && _undoStack.Count > 0
                    && _undoStack.Last.Value == _lastSealed
                    && _lastSealed.CommittedByStore == store
                    && Environment.TickCount - _lastSealedTick <= MERGE_WINDOW_MS
                    && _lastSealed.HasSameTargets(transaction))
                {
                    _lastSealed.MergeNewValuesFrom(transaction);
                    // If the merged edits end back at the original values, for example 5 to 7 and
                    // then 7 to 5, the transaction is dropped instead of being left as an undo
                    // step that changes nothing.
                    if (_lastSealed.IsNoOp)
                    {
                        _undoStack.RemoveLast();
                        _lastSealed = null;
                    }
                    else
                    {
                        _lastSealedTick = Environment.TickCount;
                    }
                    merged = true;
                }

                if (!merged)
                {
                    _undoStack.AddLast(transaction);
                    // The oldest transactions fall off the front once more than 100 are held.
                    while (_undoStack.Count > MAX_TRANSACTIONS)
                        _undoStack.RemoveFirst();
                    _lastSealed = transaction;
                    _lastSealedTick = Environment.TickCount;
                }

                // A fresh user action invalidates any redo history.
                _redoStack.Clear();
            }
            RaiseStacksChanged();
        }

        public bool CanUndo
        {
            get { lock (_lock) return _undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { lock (_lock) return _redoStack.Count > 0; }
        }

        /// <summary>
        /// Describes the transaction that Undo would revert next; null when the undo stack is
        /// empty.
        /// </summary>
        public string UndoDescription
        {
            get { lock (_lock) return _undoStack.Count > 0 ? _undoStack.Last.Value.Description : null; }
        }

        public string RedoDescription
        {
            get { lock (_lock) return _redoStack.Count > 0 ? _redoStack.Peek().Description : null; }
        }

        /// <summary>
        /// Takes the newest transaction under the lock, then writes its old values after releasing
        /// it, so listeners fired by those writes do not run while the lock is held.
        /// </summary>
        public void Undo()
        {
            UndoTransaction transaction;
            lock (_lock)
            {
                if (_undoStack.Count == 0)
                    return;
                transaction = _undoStack.Last.Value;
                _undoStack.RemoveLast();
                _lastSealed = null;
            }

            Replay(transaction, true);

            lock (_lock)
            {
                _redoStack.Push(transaction);
            }
            RaiseStacksChanged();
        }

        /// <summary>
        /// Mirrors Undo: it pops from the redo stack, writes the new values and puts the
        /// transaction back on top of the undo stack.
        /// </summary>
        public void Redo()
        {
            UndoTransaction transaction;
            lock (_lock)
            {
                if (_redoStack.Count == 0)
                    return;
                transaction = _redoStack.Pop();
                _lastSealed = null;
            }

            Replay(transaction, false);

            lock (_lock)
            {
                _undoStack.AddLast(transaction);
            }
            RaiseStacksChanged();
        }

        /// <summary>
        /// Any exception from the writes or the commit is logged and swallowed, so the caller still
        /// moves the transaction to the other stack; the finally block makes sure capture resumes
        /// either way.
        /// </summary>
        private void Replay(UndoTransaction transaction, bool undo)
        {
            _applying = true;
            try
            {
                if (undo)
                    transaction.Undo();
                else
                    transaction.Do();
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error replaying transaction.{2}{3}",
                    nameof(UndoService), nameof(Replay), Environment.NewLine, e);
            }
            finally
            {
                _applying = false;
            }

            // The replay rewrote parameters that only take effect
            // after a power cycle, so the main application must be told.
            if (transaction.RequiresReset)
                _applicationModel.PowerCycleRequired = true;
        }

        /// <summary>
        /// Empties the history but keeps all bindings, so later edits are still captured.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _pending.Clear();
                _undoStack.Clear();
                _redoStack.Clear();
                _lastSealed = null;
            }
            RaiseStacksChanged();
        }

        /// <summary>
        /// Subscriber exceptions are logged instead of propagating into Undo, Redo or the commit
        /// path.
        /// </summary>
        private void RaiseStacksChanged()
        {
            try
            {
                StacksChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error notifying stack change.{2}{3}",
                    nameof(UndoService), nameof(RaiseStacksChanged), Environment.NewLine, e);
            }
        }

        /// <summary>
        /// Changes to a single data model accumulated since its last commit.
        /// </summary>
        private class PendingChanges
        {
            /// <summary>
            /// Changes are kept in capture order, and Count decides whether a commit produces a
            /// transaction at all.
            /// </summary>
            public List<FloatArrayChange> FloatChanges = new List<FloatArrayChange>();
            public List<UShortArrayChange> UShortChanges = new List<UShortArrayChange>();
            public List<ParamChange> ParamChanges = new List<ParamChange>();

            public int Count => FloatChanges.Count + UShortChanges.Count + ParamChanges.Count;
        }
    }
}
