using System;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.LiveDash
{
    /// <summary>
    /// One live dash card: its definition, the data link it resolved to (null when none was
    /// found) and, for a saved layout, its stored card. ValueChanged follows the data link's value
    /// until Dispose.
    /// </summary>
    public class LiveDashChannel : IDisposable
    {
        private readonly LiveDashCardConfig card;
        private bool disposed;

        public event EventHandler ValueChanged;

        public LiveDashChannelDefinition Definition { get; private set; }

        public DataLinkModel DataLinkModel { get; private set; }

        /// <summary>
        /// The stored card's id, even when the device no longer has that link; otherwise the
        /// resolved link's id, or null when nothing was resolved.
        /// </summary>
        public ushort? BackingDataLinkId
        {
            get
            {
                if (card != null)
                {
                    return card.DataLinkId;
                }

                return DataLinkModel?.Id;
            }
        }

        public bool Prominent => card?.Prominent ?? Definition.Prominent;

        public LiveDashChannel(LiveDashChannelDefinition definition, DataLinkModel dataLinkModel)
            : this(definition, dataLinkModel, null)
        {
        }

        public LiveDashChannel(LiveDashChannelDefinition definition, DataLinkModel dataLinkModel, LiveDashCardConfig card)
        {
            Definition = definition ?? throw new ArgumentNullException(nameof(definition));
            DataLinkModel = dataLinkModel;
            this.card = card;

            if (DataLinkModel != null)
            {
                DataLinkModel.PropertyChanged += DataLinkModel_PropertyChanged;
            }
        }

        private void DataLinkModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (!disposed && e.PropertyName.Equals(nameof(DataLinkModel.Value)))
            {
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
            if (DataLinkModel != null)
            {
                DataLinkModel.PropertyChanged -= DataLinkModel_PropertyChanged;
            }
            ValueChanged = null;
        }
    }
}
