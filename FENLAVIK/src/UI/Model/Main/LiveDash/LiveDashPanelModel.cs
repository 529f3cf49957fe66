/*
 * Keeps the live dashboard's channel list for the loaded device data model and rebuilds it
 * whenever that model changes. Channels come from a saved profile keyed by product, model and
 * version when one exists, otherwise from the default definitions run through the resolver. Every
 * edit copies the current cards, changes the copy, saves it as the profile and rebuilds, so the
 * first edit turns the default layout into a saved profile. Channel value changes are forwarded
 * through one panel-level event, and old channels are unsubscribed and disposed before each
 * rebuild and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Comms;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Main.LiveDash
{
    public class LiveDashPanelModel : IDisposable
    {
        private LiveDashProfileStore profileStore = new LiveDashProfileStore();
        private List<LiveDashChannel> channels = new List<LiveDashChannel>();

        public event EventHandler ChannelsChanged;
        public event EventHandler ChannelValueChanged;
        public event EventHandler LiveStateChanged;

        public LiveDashPanelModel(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;
            ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            // Resolving in the constructor fills Channels before any caller can subscribe, so this
            // first ChannelsChanged reaches no listener.
            ResolveChannels();
        }

        private IApplicationModel ApplicationModel { get; set; }

        public IReadOnlyList<LiveDashChannel> Channels
        {
            get
            {
                return channels;
            }
        }

        /// <summary>
        /// Edits need a complete key and a loaded data link table; the store ignores saves under an
        /// incomplete key.
        /// </summary>
        public bool CanEditCurrentDef
        {
            get
            {
                return CurrentDefKey.IsValid && ApplicationModel?.DeviceDataModel?.AllDataLinks != null;
            }
        }

        public LiveDashDefKey CurrentDefKey
        {
            get
            {
                return LiveDashDefKey.From(ApplicationModel?.DeviceDataModel);
            }
        }

        public IEnumerable<DataLinkModel> AvailableDataLinks
        {
            get
            {
                return ApplicationModel?.DeviceDataModel?.AllDataLinks?.Values ?? Enumerable.Empty<DataLinkModel>();
            }
        }

        public bool IsLiveConnected
        {
            get
            {
                var deviceStatus = ApplicationModel?.DeviceStatus;
                return deviceStatus != null && deviceStatus.DeviceCommsStatus == DeviceCommsStatus.CONNECTED;
            }
        }

        /// <summary>
        /// Only these two property names are acted on; a status change leaves channels untouched
        /// and listeners are expected to re-read IsLiveConnected.
        /// </summary>
        private void ApplicationModel_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                ResolveChannels();
            }
            else if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceStatus)))
            {
                LiveStateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Old channels are released first so no handler stays attached to a channel that is no
        /// longer listed; a caller holding the previous Channels list sees it emptied. A null
        /// device model gives an invalid key, so no profile is found and the defaults resolve to
        /// only their required channels, unbound.
        /// </summary>
        private void ResolveChannels()
        {
            ClearChannels();

            var deviceDataModel = ApplicationModel.DeviceDataModel;
            var defKey = LiveDashDefKey.From(deviceDataModel);
            var profile = profileStore.GetProfile(defKey);

            channels = profile == null
                ? LiveDashChannelResolver.Resolve(deviceDataModel, LiveDashChannelDefinition.DefaultChannels)
                : ResolveSavedProfile(deviceDataModel, profile);

            foreach (var channel in channels)
            {
                channel.ValueChanged += Channel_ValueChanged;
            }

            ChannelsChanged?.Invoke(this, EventArgs.Empty);
        }

        private List<LiveDashChannel> ResolveSavedProfile(DeviceDataModel deviceDataModel, LiveDashProfile profile)
        {
            var resolvedChannels = new List<LiveDashChannel>();
            // Every saved card yields a channel even if the device model no longer has its id; the
            // channel gets its own clone of the card rather than the stored instance.
            foreach (var card in profile.Cards ?? new List<LiveDashCardConfig>())
            {
                DataLinkModel dataLinkModel = null;
                // dataLinkModel stays null when the model or its table is null (the call is
                // skipped) or the id is absent.
                deviceDataModel?.AllDataLinks?.TryGetValue(card.DataLinkId, out dataLinkModel);

                var definition = CreateStoredDefinition(dataLinkModel, card);
                resolvedChannels.Add(new LiveDashChannel(definition, dataLinkModel, card.Clone()));
            }

            return resolvedChannels;
        }

        private static LiveDashChannelDefinition CreateStoredDefinition(DataLinkModel dataLinkModel, LiveDashCardConfig card)
        {
            // A card whose link is missing, say id 42, is labelled "DataLink 42".
            var name = string.IsNullOrWhiteSpace(dataLinkModel?.Name)
                ? "DataLink " + card.DataLinkId
                : dataLinkModel.Name;
            var decimalPlaces = ResolveDecimalPlaces(dataLinkModel);

            return LiveDashChannelDefinition.StoredChannel(name, decimalPlaces, card.DataLinkId, card.Prominent);
        }

        /// <summary>
        /// Rules are checked in order and the first hit wins: a matching default definition beats
        /// everything, then text-valued links get 0, percent types 1, a link named "RPM" 0, volts
        /// 2, and anything else or a null link 1.
        /// </summary>
        private static int ResolveDecimalPlaces(DataLinkModel dataLinkModel)
        {
            if (dataLinkModel == null)
            {
                return 1;
            }

            var defaultDefinition = LiveDashChannelDefinition.DefaultChannels.FirstOrDefault(definition =>
                definition.IdHints.Contains(dataLinkModel.Id)
                || definition.ExactNames.Any(name => string.Equals(name, dataLinkModel.Name, StringComparison.OrdinalIgnoreCase)));
            if (defaultDefinition != null)
            {
                return defaultDefinition.DecimalPlaces;
            }

            if (dataLinkModel.TextValues != null && dataLinkModel.TextValues.Length > 0)
            {
                return 0;
            }

            if (dataLinkModel.DataTypeSet == DataType.Percent || dataLinkModel.DataTypeSet == DataType.TrimModPercent)
            {
                return 1;
            }

            if (string.Equals(dataLinkModel.Name, "RPM", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }

            if (string.Equals(dataLinkModel.MeasureUnit, "V", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }

            return 1;
        }

        public void AddCard(DataLinkModel dataLinkModel)
        {
            if (!CanEdit(dataLinkModel))
            {
                return;
            }

            // The list is a fresh copy, so nothing stored changes until SaveAndResolve runs.
            var cards = GetEditableCards();
            // New cards are appended as not prominent; nothing checks whether the same link is
            // already shown.
            cards.Add(new LiveDashCardConfig(dataLinkModel.Id, false));
            SaveAndResolve(cards);
        }

        /// <summary>
        /// The index counts cards, not channels; without a saved profile, channels that have no
        /// backing data link id are left out of that count.
        /// </summary>
        public void RemoveCard(int index)
        {
            var cards = GetEditableCards();
            if (!IsValidIndex(cards, index))
            {
                return;
            }

            cards.RemoveAt(index);
            SaveAndResolve(cards);
        }

        /// <summary>
        /// MoveCard(2, -1) moves the card at 2 to 1; a target outside the list, such as moving the
        /// first card by -1, is ignored rather than clamped.
        /// </summary>
        public void MoveCard(int index, int delta)
        {
            MoveCardTo(index, index + delta);
        }

        public void MoveCardTo(int index, int newIndex)
        {
            var cards = GetEditableCards();
            if (!IsValidIndex(cards, index) || newIndex < 0 || newIndex >= cards.Count)
            {
                return;
            }

            if (index == newIndex)
            {
                return;
            }

            var card = cards[index];
            // Remove then insert makes newIndex the final position: moving 0 to 2 in [A,B,C] gives
            // [B,C] then [B,C,A].
            cards.RemoveAt(index);
            cards.Insert(newIndex, card);
            SaveAndResolve(cards);
        }

        public void ChangeCard(int index, DataLinkModel dataLinkModel)
        {
            if (!CanEdit(dataLinkModel))
            {
                return;
            }

            var cards = GetEditableCards();
            if (!IsValidIndex(cards, index))
            {
                return;
            }

            // Only the link changes; the card keeps its prominence.
            cards[index].DataLinkId = dataLinkModel.Id;
            SaveAndResolve(cards);
        }

        public void SetProminent(int index, bool prominent)
        {
            var cards = GetEditableCards();
            if (!IsValidIndex(cards, index))
            {
                return;
            }

            cards[index].Prominent = prominent;
            SaveAndResolve(cards);
        }

        public void ResetCurrentDefToDefault()
        {
            if (!CurrentDefKey.IsValid)
            {
                return;
            }

            // With the profile gone, the rebuild falls back to the default definitions.
            profileStore.DeleteProfile(CurrentDefKey);
            ResolveChannels();
        }

        private bool CanEdit(DataLinkModel dataLinkModel)
        {
            // Id 0 is refused because the store drops zero-id cards when saving.
            return CanEditCurrentDef && dataLinkModel != null && dataLinkModel.Id != 0;
        }

        /// <summary>
        /// With a saved profile its valid cards are cloned; otherwise cards are derived from the
        /// channels on screen, keeping only those bound to a data link id, which seeds the first
        /// profile from the default layout.
        /// </summary>
        private List<LiveDashCardConfig> GetEditableCards()
        {
            var profile = profileStore.GetProfile(CurrentDefKey);
            if (profile != null)
            {
                return (profile.Cards ?? new List<LiveDashCardConfig>())
                    .Where(card => card != null && card.DataLinkId != 0)
                    .Select(card => card.Clone())
                    .ToList();
            }

            return channels
                .Where(channel => channel.BackingDataLinkId.HasValue)
                .Select(channel => new LiveDashCardConfig(channel.BackingDataLinkId.Value, channel.Prominent))
                .ToList();
        }

        /// <summary>
        /// Under an invalid key the save is skipped and the rebuild just reproduces the defaults.
        /// </summary>
        private void SaveAndResolve(IEnumerable<LiveDashCardConfig> cards)
        {
            profileStore.SaveProfile(CurrentDefKey, cards);
            ResolveChannels();
        }

        private static bool IsValidIndex(IReadOnlyList<LiveDashCardConfig> cards, int index)
        {
            return cards != null && index >= 0 && index < cards.Count;
        }

        /// <summary>
        /// The sender stays the channel that changed, so listeners can tell which card to refresh.
        /// </summary>
        private void Channel_ValueChanged(object sender, EventArgs e)
        {
            ChannelValueChanged?.Invoke(sender, e);
        }

        private void ClearChannels()
        {
            foreach (var channel in channels)
            {
                channel.ValueChanged -= Channel_ValueChanged;
                channel.Dispose();
            }

            channels.Clear();
        }

        /// <summary>
        /// Clearing the events drops references to subscribers; after this ApplicationModel is null
        /// and the null-conditional properties report no device.
        /// </summary>
        public void Dispose()
        {
            if (ApplicationModel != null)
            {
                ApplicationModel.PropertyChanged -= ApplicationModel_PropertyChanged;
                ApplicationModel = null;
            }

            ClearChannels();
            ChannelsChanged = null;
            ChannelValueChanged = null;
            LiveStateChanged = null;
        }
    }
}
