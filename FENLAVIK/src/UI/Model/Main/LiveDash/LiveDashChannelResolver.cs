/*
 * Maps dashboard channel definitions onto the data links a device data model exposes. Each
 * definition tries four lookups in order: its source keys, then exact names, then id hints that
 * must also resemble the definition, and last loose name substrings, which only optional
 * definitions use. A required definition always produces a channel, even with no data link, while
 * an optional one is dropped when nothing matches. When several links match by name, one whose
 * category is listed wins over the first plain match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models;
using FENLAVIK.Models.Data.DataLink;

namespace FENLAVIK.UI.Model.Main.LiveDash
{
    public static class LiveDashChannelResolver
    {
        /// <summary>
        /// Output keeps definition order; a required definition with a null link still takes a slot
        /// so the card appears unbound.
        /// </summary>
        public static List<LiveDashChannel> Resolve(DeviceDataModel deviceDataModel, IEnumerable<LiveDashChannelDefinition> definitions)
        {
            var channels = new List<LiveDashChannel>();
            foreach (var definition in definitions)
            {
                var dataLinkModel = Resolve(deviceDataModel, definition);
                if (definition.Required || dataLinkModel != null)
                {
                    channels.Add(new LiveDashChannel(definition, dataLinkModel));
                }
            }

            return channels;
        }

        /// <summary>
        /// The strategies run from strictest to loosest, and the first non-null result wins; a null
        /// device model resolves every definition to null.
        /// </summary>
        private static DataLinkModel Resolve(DeviceDataModel deviceDataModel, LiveDashChannelDefinition definition)
        {
            if (deviceDataModel == null)
            {
                return null;
            }

            // The first key the device model maps to a link wins, so later keys act as fallbacks.
            foreach (var key in definition.Keys)
            {
                var dataLinkModel = deviceDataModel.GetDataLinkModelForSource(key);
                if (dataLinkModel != null)
                {
                    return dataLinkModel;
                }
            }

            var exactNameMatch = FindByExactName(deviceDataModel, definition);
            if (exactNameMatch != null)
            {
                return exactNameMatch;
            }

            var idHintMatch = FindByIdHint(deviceDataModel, definition);
            if (idHintMatch != null)
            {
                return idHintMatch;
            }

            // A required definition whose keys, names and id hints all miss gets null here rather
            // than a substring match, so a loosely named link cannot fill a required slot.
            return definition.Required ? null : FindByNameHint(deviceDataModel, definition);
        }

        private static DataLinkModel FindByExactName(DeviceDataModel deviceDataModel, LiveDashChannelDefinition definition)
        {
            return PreferCategory(
                deviceDataModel.AllDataLinks.Values.Where(model => MatchesExactName(model, definition.ExactNames)),
                definition.Categories);
        }

        /// <summary>
        /// An id alone is not enough: the link stored under that id must also match one of the
        /// definition's names, hints or categories, otherwise the next hint is tried.
        /// </summary>
        private static DataLinkModel FindByIdHint(DeviceDataModel deviceDataModel, LiveDashChannelDefinition definition)
        {
            foreach (var id in definition.IdHints)
            {
                if (deviceDataModel.AllDataLinks.TryGetValue(id, out var model) && LooksLikeDefinition(model, definition))
                {
                    return model;
                }
            }

            return null;
        }

        private static DataLinkModel FindByNameHint(DeviceDataModel deviceDataModel, LiveDashChannelDefinition definition)
        {
            return PreferCategory(
                deviceDataModel.AllDataLinks.Values.Where(model => MatchesHint(model, definition.NameHints)),
                definition.Categories);
        }

        /// <summary>
        /// The lazy sequence is enumerated up to twice. Example: with matches A (unlisted category)
        /// then B (listed category), B is returned; with no category hit, A is returned; with no
        /// matches, null.
        /// </summary>
        private static DataLinkModel PreferCategory(IEnumerable<DataLinkModel> matches, string[] categories)
        {
            return matches.FirstOrDefault(model => MatchesCategory(model, categories))
                ?? matches.FirstOrDefault();
        }

        private static bool LooksLikeDefinition(DataLinkModel model, LiveDashChannelDefinition definition)
        {
            return MatchesExactName(model, definition.ExactNames)
                || MatchesHint(model, definition.NameHints)
                || MatchesCategory(model, definition.Categories);
        }

        private static bool MatchesExactName(DataLinkModel model, string[] names)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return false;
            }

            return names.Any(name => string.Equals(model.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool MatchesHint(DataLinkModel model, string[] hints)
        {
            if (model == null || string.IsNullOrEmpty(model.Name))
            {
                return false;
            }

            // Case-insensitive substring test, so hint "temp" matches a link named "Coolant Temp".
            return hints.Any(hint => model.Name.IndexOf(hint, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool MatchesCategory(DataLinkModel model, string[] categories)
        {
            // An empty category list never matches, so LooksLikeDefinition then relies on names
            // and hints alone.
            if (model?.Category?.Name == null || categories.Length == 0)
            {
                return false;
            }

            return categories.Any(category => string.Equals(model.Category.Name, category, StringComparison.OrdinalIgnoreCase));
        }
    }
}
