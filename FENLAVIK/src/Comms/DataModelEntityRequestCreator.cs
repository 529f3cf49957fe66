/*
 * Turns data models into a queue of entity requests and sends them through a protocol service. A
 * caller picks the operations it wants through an AppendRequests overload. Under a lock, the
 * creator configures its single private visitor with those flags and any index and value data,
 * lets the model accept the visitor, and appends the returned requests to an internal buffer.
 * SendMessages later takes a snapshot of the buffer, empties it and hands each request to the
 * protocol service in queue order. The visitor's configuration is shared state, so configuring and
 * visiting must happen together under the same lock.
 */
using System.Collections.Generic;

using FENLAVIK.Models.Data;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Drivers;
using FENLAVIK.Comms.Messages.Tables;
using System.Linq;

namespace FENLAVIK.Comms
{
    public class DataModelEntityRequestCreator
    {
        #region nested classes

        /// <summary>
        /// Holds the operation flags and optional element data for one visit, and builds the
        /// matching request list for each model type it visits. One instance is reused for every
        /// append, so each Configure call replaces the previous settings.
        /// </summary>
        private class DataModelEntityRequestCreatorVisitor : IDataModelVisitor<List<EntityMessageRequest>>
        {
            /// <summary>
            /// Element type passed to SetTableDataRequest. It is only read when Indexes is
            /// non-empty, which happens only after a Configure overload that also sets this field.
            /// </summary>
            private ElementType Type;
            private bool Get { get; set; }
            private bool Set { get; set; }
            private bool Store { get; set; }

            /// <summary>
            /// Sets only the flags and empties Indexes and Values. A later table visit with Set
            /// therefore builds a whole-table SetTableRequest rather than a partial data request.
            /// Type keeps its earlier value, but it is not read while Indexes is empty.
            /// </summary>
            public void Configure(bool get, bool set, bool store)
            {
                Get = get;
                Set = set;
                Store = store;

                Indexes.Clear();
                Values.Clear();
            }
            /// <summary>
            /// Core overload that every data-bearing Configure funnels into. A null indexes or data
            /// array leaves the matching list empty. Null rows inside data are skipped, so Values
            /// can end up shorter than Indexes: indexes {3, 4} with data {null, [1.5]} gives
            /// Indexes [3, 4] and Values [[1.5]].
            /// </summary>
            public void Configure(bool get, bool set, bool store, ElementType type, int[] indexes, float[][] data)
            {
                Configure(get, set, store);

                Get = get;
                Set = set;
                Store = store;

                Type = type;
                Indexes.Clear();
                Values.Clear();
                if (indexes != null)
                {
                    Indexes.AddRange(indexes);
                }
                if (data != null)
                {
                    foreach(float[] value in data)
                    {
                        if(value != null)
                        {
                            Values.Add(value);
                        }
                    }
                }
            }
            /// <summary>
            /// Wraps a single index and scalar into one-element arrays, so index 7 and value 2.0
            /// become Indexes [7] and Values [[2.0]].
            /// </summary>
            public void Configure(bool get, bool set, bool store, ElementType type, int index, float value)
            {
                Configure(get, set, store, type, new int[] { index}, new float[][]{ new float[] {value } });
            }
            public void Configure(bool get, bool set, bool store, ElementType type, int index, float[] values)
            {
                Configure(get, set, store, type, new int[] { index }, new float[][] {values});
            }
            /// <summary>
            /// Null lists are passed on as null arrays, which the core overload treats as empty.
            /// </summary>
            public void Configure(bool get, bool set, bool store, ElementType type, List<int> indexes, List<float[]> data)
            {
                Configure(get, set, store, type, indexes?.ToArray(), data?.ToArray());
            }


            #region visitor pattern implementation

            /// <summary>
            /// Visits the specified data link model.
            /// </summary>
            /// <param name="dataLinkModel">The data link model.</param>
            /// <returns></returns>
            public List<EntityMessageRequest> Visit(DataLinkModel dataLinkModel)
            {
                // Data link models produce no requests, whatever the flags.
                return new List<EntityMessageRequest>();
            }

            /// <summary>
            /// Visits the specified table model.
            /// </summary>
            /// <param name="tableModel">The table model.</param>
            /// <returns></returns>
            public List<EntityMessageRequest> Visit(TableModel tableModel)
            {
                // Requests are added in the fixed order set, store, get, and SendMessages sends
                // them in list order. A write therefore reaches the protocol service before the
                // store and read-back built in the same call.
                List<EntityMessageRequest> requests = new List<EntityMessageRequest>();
                if (Set == true)
                {
                    EntityMessageRequest request;
                    // With no indexes the whole table model is sent; otherwise only the listed
                    // elements are sent, together with Type and the collected value rows.
                    if(Indexes.Count()==0)
                    {
                        request= new SetTableRequest(tableModel);
                    }
                    else
                    {
                        request= new SetTableDataRequest(tableModel, Type, Indexes.ToArray(), Values);
                    }
                    requests.Add(request);
                }
                if (Store == true)
                {
                    StoreTableRequest request = new StoreTableRequest(tableModel);
                    requests.Add(request);
                }
                if (Get == true)
                {
                    GetTableRequest request = new GetTableRequest(tableModel);
                    requests.Add(request);
                }
                return requests;
            }

            /// <summary>
            /// Visits the specified driver model.
            /// </summary>
            /// <param name="driverModel">The driver model.</param>
            /// <returns></returns>
            public List<EntityMessageRequest> Visit(DriverModel driverModel)
            {
                // Uses the same set, store, get order as for tables, but driver requests always
                // carry the whole model; Indexes, Values and Type are ignored here.
                List<EntityMessageRequest> requests = new List<EntityMessageRequest>();

                if (Set == true)
                {
                    SetDriverRequest request = new SetDriverRequest(driverModel);
                    requests.Add(request);

                }
                if (Store == true)
                {
                    StoreDriverRequest request = new StoreDriverRequest(driverModel);
                    requests.Add(request);
                }
                if (Get == true)
                {
                    GetDriverRequest request = new GetDriverRequest(driverModel);
                    requests.Add(request);
                }
                return requests;
            }

            #endregion

            /// <summary>
            /// Element indexes and their value rows for partial table writes; every Configure call
            /// clears both.
            /// </summary>
            private List<int> Indexes { get; set; } = new List<int>();
            private List<float[]> Values { get; set; } = new List<float[]>();
        }


        #endregion

        #region cunstructors
        /// <summary>
        /// The visitor is created once here and reused for the lifetime of this creator.
        /// </summary>
        public DataModelEntityRequestCreator(ProtocolService protocolService)
        {
            ProtocolService = protocolService;
            Visitor = new DataModelEntityRequestCreatorVisitor();
        }
        #endregion

        #region private properties

        /// <summary>
        /// Queued requests waiting for SendMessages; every access goes through lock(this).
        /// </summary>
        private List<EntityMessageRequest> Requests
        {
            get;
            set;
        } = new List<EntityMessageRequest>();
        
        private DataModelEntityRequestCreatorVisitor Visitor { get;  set; }

        private ProtocolService ProtocolService { get;  set; }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the requets.
        /// </summary>
        /// <returns></returns>
        public List<EntityMessageRequest> GetRequests()
        {
            // Returns a copy, so callers can read or change the list without touching the buffer
            // or racing other threads that append to it.
            lock (this)
            {
                return  new List<EntityMessageRequest>(Requests);
            }
        }

        /// <summary>
        /// Gets the requets.
        /// </summary>
        /// <param name="clear">clear internal buffer after reading.</param>
        /// <returns></returns>
        public List<EntityMessageRequest> GetRequests(bool clear)
        {
            lock (this)
            {
                List<EntityMessageRequest> requests =  new List<EntityMessageRequest>(Requests);
                // The copy and the clear happen inside one lock, so a request appended by another
                // thread cannot be dropped between them.
                if(clear== true)
                {
                    Requests.Clear();
                }
                return requests;
            }
        }


        /// <summary>
        /// Clears the requets.
        /// </summary>
        public void ClearRequests()
        {
            lock (this)
            {
                Requests.Clear();
            }
        }

        /// <summary>
        /// Sends the messages.
        /// </summary>
        /// <returns></returns>
        public bool SendMessages()
        {
            // The nested GetRequests and ClearRequests calls take the same lock again, which C#
            // monitors allow. Holding the lock across both keeps another thread from appending
            // between the snapshot and the clear, which would lose that request.
            lock (this)
            {
                List<EntityMessageRequest> messages = GetRequests();

                ClearRequests();

                // Sending also happens under the lock, so appends from other threads wait until
                // every queued frame has been handed to the protocol service.
                if (messages.Count > 0)
                {
                    foreach (MessageFrame message in messages)
                    {
                        ProtocolService.SendMessageFrame(message);
                    }
                }
            }
            // Returns true in every case, including when the queue was empty.
            return true;
        }

        private void Configure(bool get, bool set, bool store)
        {
            Visitor.Configure(get, set, store);
        }
        private void Configure(bool get, bool set, bool store, ElementType type, int[] indexes, float[][] data)
        {
            Visitor.Configure(get, set, store, type, indexes, data);
        }
        private void Configure(bool get, bool set, bool store, ElementType type, int index, float value)
        {
            Visitor.Configure(get, set, store, type, new int[] { index}, new float[][] { new float[] { value} });
        }
        private void Configure(bool get, bool set, bool store, ElementType type, int index, float[] values)
        {
            Visitor.Configure(get, set, store, type, new int[] {index }, new float[][] { values });
        }
        private void Configure(bool get, bool set, bool store, ElementType type, List<int> indexes, List<float[]> data)
        {
            Visitor.Configure(get, set, store, type, indexes?.ToArray(), data?.ToArray());
        }

        /// <summary>
        /// Runs the visitor, already configured by the caller, over the model and appends its
        /// result to the buffer. A null model skips the visit through the null-conditional call,
        /// queues nothing and returns null. Otherwise it returns the visitor's list, which holds
        /// exactly the requests this call queued.
        /// </summary>
        private List<EntityMessageRequest> AppendRequests(DataModel model)
        {
            lock(this)
            {
                List<EntityMessageRequest> requests = model?.Accept<List<EntityMessageRequest>>(Visitor);
                if (requests != null)
                {
                    Requests.AddRange(requests);
                }
                return requests;
            }
        }

        /// <summary>
        /// Appends the requests.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="get">if set to <c>true</c> [get].</param>
        /// <param name="set">if set to <c>true</c> [set].</param>
        /// <param name="store">if set to <c>true</c> [store].</param>
        /// <returns></returns>
        public List<EntityMessageRequest> AppendRequests(DataModel model, bool get, bool set, bool store)
        {
            // Configuring and visiting must run under one lock, because another thread calling an
            // overload between them would overwrite the visitor's flags and data. The private
            // AppendRequests re-enters the same lock.
            lock (this)
            {
                Visitor.Configure(get, set, store);
                return AppendRequests(model);
            }
        }
        /// <summary>
        /// Queues requests for one table element; when set is true it is written with a single
        /// scalar value.
        /// </summary>
        public List<EntityMessageRequest> AppendRequests(DataModel model, bool get, bool set, bool store, ElementType type, int index, float value)
        {

            lock (this)
            {
                Visitor.Configure(get, set, store, type, index, value);
                return AppendRequests(model);
            }
        }
        /// <summary>
        /// Takes one index with a row of values. A null row is dropped by the visitor, leaving
        /// Values empty while Indexes still holds the index.
        /// </summary>
        public List<EntityMessageRequest> AppendRequests(DataModel model, bool get, bool set, bool store, ElementType type, int index, float[] values)
        {
            lock (this)
            {
                Visitor.Configure(get, set, store, type, index, values);
                return AppendRequests(model);
            }
        }
        /// <summary>
        /// Null arrays count as empty, and a set with no indexes sends the whole table.
        /// </summary>
        public List<EntityMessageRequest> AppendRequests(DataModel model, bool get, bool set, bool store, ElementType type, int[] indexes, float[][] values)
        {
            lock (this)
            {
                Visitor.Configure(get, set, store, type, indexes, values);
                return AppendRequests(model);
            }
        }
        /// <summary>
        /// List form of the overload above. The lists themselves are copied to arrays before use,
        /// so adding to or removing from them later does not reach the visitor.
        /// </summary>
        public List<EntityMessageRequest> AppendRequests(DataModel model, bool get, bool set, bool store, ElementType type, List<int> indexes, List<float[]> values)
        {
            lock (this)
            {
                Visitor.Configure(get, set, store, type, indexes, values);
                return AppendRequests(model);
            }
        }
        #endregion
    }
}
