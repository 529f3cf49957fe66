/*
 * Persists dashboard card layouts in one XML file, with one profile per device key made of
 * product, model and version. The file is read lazily on first use and the whole storage object is
 * then cached, so later reads come from memory and each save or delete rewrites the entire file. A
 * missing or unreadable file starts an empty storage instead of throwing. Keys lacking any of
 * their three parts are refused by every public operation, and null or zero-id cards are dropped
 * on save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Xml;

namespace FENLAVIK.UI.Model.Main.LiveDash
{
    [XmlRoot("LiveDashProfilesStorage")]
    public class LiveDashProfilesStorage
    {
        [XmlArray("Profiles")]
        [XmlArrayItem("Profile")]
        public List<LiveDashProfile> Profiles { get; set; } = new List<LiveDashProfile>();
    }

    public class LiveDashProfile
    {
        public LiveDashDefKey DefKey { get; set; } = new LiveDashDefKey();

        [XmlArray("Cards")]
        [XmlArrayItem("Card")]
        public List<LiveDashCardConfig> Cards { get; set; } = new List<LiveDashCardConfig>();

        /// <summary>
        /// A profile read without a DefKey never matches any key.
        /// </summary>
        public bool Matches(LiveDashDefKey key)
        {
            return DefKey != null && DefKey.EqualsKey(key);
        }
    }

    public class LiveDashCardConfig
    {
        public ushort DataLinkId { get; set; }

        public bool Prominent { get; set; }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to create cards while reading the file.
        /// </summary>
        public LiveDashCardConfig()
        {
        }

        public LiveDashCardConfig(ushort dataLinkId, bool prominent)
        {
            DataLinkId = dataLinkId;
            Prominent = prominent;
        }

        public LiveDashCardConfig Clone()
        {
            return new LiveDashCardConfig(DataLinkId, Prominent);
        }
    }

    public class LiveDashDefKey
    {
        public string ProductName { get; set; }
        public string ModelName { get; set; }
        public string Version { get; set; }

        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ProductName)
                    && !string.IsNullOrWhiteSpace(ModelName)
                    && !string.IsNullOrWhiteSpace(Version);
            }
        }

        /// <summary>
        /// A missing device model or version information gives empty parts, producing an invalid
        /// key rather than null.
        /// </summary>
        public static LiveDashDefKey From(Models.DeviceDataModel deviceDataModel)
        {
            var versionInformation = deviceDataModel?.VersionInformation;
            return new LiveDashDefKey
            {
                ProductName = versionInformation?.ProductName ?? string.Empty,
                ModelName = versionInformation?.ModelName ?? string.Empty,
                Version = versionInformation?.Version ?? string.Empty
            };
        }

        /// <summary>
        /// Comparison ignores case and treats null as empty, so "ABC"/"m1"/"1.0" equals
        /// "abc"/"M1"/"1.0".
        /// </summary>
        public bool EqualsKey(LiveDashDefKey other)
        {
            return other != null
                && string.Equals(ProductName ?? string.Empty, other.ProductName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ModelName ?? string.Empty, other.ModelName ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Version ?? string.Empty, other.Version ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            // Blank parts are skipped: product "A", empty model and version "2" give "A / 2".
            return string.Join(" / ", new[] { ProductName, ModelName, Version }.Where(value => !string.IsNullOrWhiteSpace(value)));
        }
    }

    public class LiveDashProfileStore
    {
        private readonly string path;
        private LiveDashProfilesStorage storage;

        public LiveDashProfileStore() : this(Defaults.LIVE_DASH_CARDS_FILE_PATH)
        {
        }

        public LiveDashProfileStore(string path)
        {
            this.path = path;
        }

        public LiveDashProfile GetProfile(LiveDashDefKey key)
        {
            if (key == null || !key.IsValid)
            {
                return null;
            }

            EnsureLoaded();
            // The cached profile instance itself is returned, so a caller that modifies it changes
            // the cache until the next save writes it out.
            return storage.Profiles.FirstOrDefault(profile => profile.Matches(key));
        }

        public void SaveProfile(LiveDashDefKey key, IEnumerable<LiveDashCardConfig> cards)
        {
            if (key == null || !key.IsValid)
            {
                return;
            }

            EnsureLoaded();
            // Only the first matching profile is updated; a new profile stores the caller's key
            // object.
            var profile = storage.Profiles.FirstOrDefault(item => item.Matches(key));
            if (profile == null)
            {
                profile = new LiveDashProfile { DefKey = key };
                storage.Profiles.Add(profile);
            }

            // Cards are cloned so later edits to the caller's objects do not reach the cached
            // profile.
            profile.Cards = (cards ?? Enumerable.Empty<LiveDashCardConfig>())
                .Where(card => card != null && card.DataLinkId != 0)
                .Select(card => card.Clone())
                .ToList();
            Save();
        }

        public void DeleteProfile(LiveDashDefKey key)
        {
            if (key == null || !key.IsValid)
            {
                return;
            }

            EnsureLoaded();
            // Every profile matching the key is removed, not only the first.
            storage.Profiles.RemoveAll(profile => profile.Matches(key));
            Save();
        }

        /// <summary>
        /// Loading happens once per store; later changes to the file on disk are not re-read.
        /// </summary>
        private void EnsureLoaded()
        {
            if (storage != null)
            {
                return;
            }

            if (!File.Exists(path))
            {
                storage = new LiveDashProfilesStorage();
                return;
            }

            try
            {
                // A null result or null Profiles list is replaced so later code can use Profiles
                // without null checks.
                storage = XmlHelper.CreateObjectFromFile<LiveDashProfilesStorage>(path) ?? new LiveDashProfilesStorage();
                if (storage.Profiles == null)
                {
                    storage.Profiles = new List<LiveDashProfile>();
                }
            }
            catch
            {
                // Any read failure, such as malformed XML, yields empty storage, and the next save
                // overwrites the file with it.
                storage = new LiveDashProfilesStorage();
            }
        }

        private void Save()
        {
            // The folder is created first so the write succeeds on first use; this is a no-op when
            // it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            XmlHelper.CreateXML(storage, path);
        }
    }
}
