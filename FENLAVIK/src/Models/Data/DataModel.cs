using FENLAVIK.Comms;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Models.Data.Comparison;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENLAVIK.Models.Data
{
    /// <summary>
    /// Base of the device's data items (data links, tables, drivers): the id and name from the
    /// definition, the category, and the change state towards the device (Dirty: changed since the
    /// last send; NonVolatileMemoryDirty: sent but not yet stored in non-volatile memory).
    /// </summary>
    public abstract class DataModel : RecursiveBindableBase, IDataModel
    {
        [XmlIgnore]
        public static ILogger Logger = LogRepository.Instance[LogHelper.Core];

        private bool dirty;
        private bool nonVolatileMemoryDirty;

        [XmlElement(ElementName = "id")]
        public ushort Id { get; set; }

        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "ViewInTree")]
        public bool ViewInTree { get; set; }

        [XmlElement(ElementName = "BoardSpecific")]
        public bool BoardSpecific { get; set; }

        /// <summary>
        /// Written as the category's name; reading it also registers the category.
        /// </summary>
        [XmlElement(ElementName = "category")]
        public string CategoryName
        {
            get { return Category?.Name; }
            set
            {
                Category = new Category(value);
                Categories.AddCategory(value);
            }
        }

        [XmlIgnore]
        public Category Category { get; set; } = new Category(string.Empty);

        [XmlIgnore]
        public bool Dirty
        {
            get { return dirty; }
            set { SetProperty(ref dirty, value); }
        }

        [XmlIgnore]
        public bool NonVolatileMemoryDirty
        {
            get { return nonVolatileMemoryDirty; }
            set { SetProperty(ref nonVolatileMemoryDirty, value); }
        }

        [XmlIgnore]
        public ProtocolService ProtocolService { get; set; }

        /// <summary>
        /// Raised after Save (false) or Store (true) has sent the model's requests.
        /// </summary>
        public event EventHandler<bool> Persisted;

        [XmlIgnore]
        protected virtual IDataModelComparator DataModelComparator { get; set; }

        public DataModelComparisonReport GetComparisonReport(DataModel other)
        {
            return DataModelComparator.CompareToDataModel(other);
        }

        public virtual ushort GetHash()
        {
            return 0;
        }

        /// <summary>
        /// Sends the changes to the device and stores them in its non-volatile memory.
        /// </summary>
        public abstract void Store();

        /// <summary>
        /// Sends the changes to the device without storing them.
        /// </summary>
        public abstract void Save();

        public abstract T Accept<T>(IDataModelVisitor<T> visitor);

        protected void OnPersisted(bool store)
        {
            Persisted?.Invoke(this, store);
        }

        protected void SendMessages(List<EntityMessageRequest> requests)
        {
            if (requests != null && requests.Count > 0)
            {
                ProtocolService?.SendEntityMessageRequests(requests);
            }
        }
    }
}
