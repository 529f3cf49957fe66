/*
 * Sends request frames through a ProtocolService and blocks the caller until a matching data-model
 * update arrives or the timeout elapses. SendDataModel subscribes a handler to
 * DataModelECUUpdateEvent, sends the frame, and waits on the frame object's monitor. The handler
 * runs on whichever thread raises the event; it records the model on success and pulses that
 * monitor. SendMessages chains these calls and stops at the first null result. The public
 * Set/Store and Get overloads build the request lists for tables and drivers.
 */
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Tables;
using FENLAVIK.Log;
using FENLAVIK.Models;
using FENLAVIK.Models.Events;
using System;
using System.Collections.Generic;

namespace FENLAVIK.Comms
{
    public class MessageSender
    {
        private static ILogger Logger { get; set; } = LogRepository.Instance[nameof(FENLAVIK.Log.EventCategoryID.Core)];

        private ProtocolService ProtocolService { get; set; }
        /// <summary>
        /// Milliseconds passed to Monitor.Wait, 10000 by default. If no reply arrives,
        /// SendDataModel returns null after ten seconds.
        /// </summary>
        public int WaitTimeout { get; set; }

        public MessageSender(ProtocolService protocolService)
        {
            WaitTimeout = 10000;
            ProtocolService = protocolService;
        }

        /// <summary>
        /// Returns the DataModel of the first event whose Type and Id match and whose status is
        /// Success. It returns null on a non-success status, on timeout, or when the wait throws.
        /// </summary>
        public FENLAVIK.Models.DataModel SendDataModel(FENLAVIK.Comms.Messages.MessageFrame message, Type type, ushort id)
        {
            DataModel res = null;
            // Locking this serializes calls on one sender, so at most one request is waiting at a
            // time.
            lock (this)
            {
                DataModelChangedEventHandler dataMessageUpdateEventAction = (sender, events) =>
                    {
                        // The handler needs the message lock, which the sending thread releases
                        // only inside Monitor.Wait. A reply raised on another thread therefore
                        // cannot pulse before the wait begins.
                        lock (message)
                        {
                            foreach (var e in events)
                            {
                                if (e.Type != type) continue;

                                if (id == e.Id)
                                {
                                    // A matching id with a failure status still pulses, so the
                                    // caller gets null at once rather than waiting out the
                                    // timeout.
                                    if (e.Status == OperationStatus.Success)
                                        res = e.DataModel;

                                    try
                                    {
                                        System.Threading.Monitor.PulseAll(message);
                                        return;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(MessageSender), nameof(SendDataModel), Environment.NewLine, ex.StackTrace);
                                    }
                                }

                                // Every event of a matching type is examined; a later
                                // event in the same batch may carry the right id.
                                continue;
                            }
                        }
                    };

                lock (message)
                {
                    // Subscribing before sending means a fast reply is not missed. The finally
                    // block unsubscribes however the wait ends.
                    ProtocolService.DataModelECUUpdateEvent += dataMessageUpdateEventAction;
                    ProtocolService.SendMessage(message);
                    try
                    {
                        // Wait's boolean result is not checked; a timeout shows up only as res
                        // still being null.
                        System.Threading.Monitor.Wait(message, WaitTimeout);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(MessageSender), nameof(SendDataModel), Environment.NewLine, ex.StackTrace);
                    }
                    finally
                    {
                        ProtocolService.DataModelECUUpdateEvent -= dataMessageUpdateEventAction;
                    }
                }
            }

            return res;
        }

        private bool SendMessages(List<MessageFrame> messages, Models.DataModel model)
        {
            bool success = true;

            foreach (var message in messages)
            {
                // Each frame must yield a non-null model matching the model's type and Id. For Set
                // then Store, a failed Set means the Store is never sent.
                if (SendDataModel(message, model.GetType(), model.Id) == null)
                {
                    success = false;
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Returns true only if both the set and the store requests got a successful reply.
        /// </summary>
        public bool SendDataModelSetAndStore(TableModel model)
        {
            SetTableRequest setTableMessage = new SetTableRequest(model);
            StoreTableRequest storeTableMessage = new StoreTableRequest(model.Id);
            return SendMessages(new List<Comms.Messages.MessageFrame>() { setTableMessage, storeTableMessage }, model);
        }

        public bool SendDataModelSetAndStore(DriverModel model)
        {
            SetDriverRequest setTableMessage = new SetDriverRequest(model);
            StoreDriverRequest storeTableMessage = new StoreDriverRequest(model.Id);
            return SendMessages(new List<Comms.Messages.MessageFrame>() { setTableMessage, storeTableMessage }, model);
        }

        /// <summary>
        /// Only success is reported here; the returned model itself is not passed back to the
        /// caller.
        /// </summary>
        public bool SendDataModelGet(TableModel model)
        {
            GetTableRequest getTableMessage = new GetTableRequest(model.Id);
            return SendMessages(new List<Comms.Messages.MessageFrame>() { getTableMessage }, model);
        }

        public bool SendDataModelGet(DriverModel model)
        {
            GetDriverRequest getDriverMessage = new GetDriverRequest(model.Id);
            return SendMessages(new List<Comms.Messages.MessageFrame>() { getDriverMessage }, model);
        }
    }
}
