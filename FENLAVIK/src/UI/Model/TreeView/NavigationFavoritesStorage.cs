/*
 * Persists per-device favorite navigation items to an XML file, grouping them into profiles keyed
 * by product name, model name and version. NavigationFavoritesStore loads the file lazily on first
 * use and keeps it in memory. It writes the whole document back after an Add or Remove that passes
 * its checks. Keys with any blank part and items with Id 0 are never stored or matched, so a
 * device without version information has no favorites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENLAVIK.Models;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.Xml;

namespace FENLAVIK.UI.Model.TreeView
{
    [System.Xml.Serialization.XmlRoot(ElementName = "NavigationFavoritesStorage")]
    public class NavigationFavoritesStorage
    {
        [System.Xml.Serialization.XmlArray(ElementName = "Profiles")]
        [System.Xml.Serialization.XmlArrayItem(ElementName = "Profile")]
        public List<NavigationFavoritesProfile> Profiles { get; set; } = new List<NavigationFavoritesProfile>();
    }

    public class NavigationFavoritesProfile
    {
        public NavigationDefKey DefKey { get; set; } = new NavigationDefKey();

        [System.Xml.Serialization.XmlArray(ElementName = "Items")]
        [System.Xml.Serialization.XmlArrayItem(ElementName = "Item")]
        public List<NavigationFavoriteItem> Items { get; set; } = new List<NavigationFavoriteItem>();

        /// <summary>
        /// A profile with a null key never matches.
        /// </summary>
        public bool Matches(NavigationDefKey key)
        {
            return DefKey != null && DefKey.EqualsKey(key);
        }
    }

    public class NavigationDefKey
    {
        public string ProductName { get; set; }
        public string ModelName { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Not serialized. A key needs all three parts non-blank before the store will use it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ProductName) &&
                    !string.IsNullOrWhiteSpace(ModelName) &&
                    !string.IsNullOrWhiteSpace(Version);
            }
        }

        /// <summary>
        /// A null model or missing version information yields empty strings, which makes the key
        /// invalid rather than null.
        /// </summary>
        public static NavigationDefKey From(DeviceDataModel deviceDataModel)
        {
            DeviceDataInformationModel versionInformation = deviceDataModel?.VersionInformation;
            return new NavigationDefKey
            {
                ProductName = versionInformation?.ProductName ?? string.Empty,
                ModelName = versionInformation?.ModelName ?? string.Empty,
                Version = versionInformation?.Version ?? string.Empty
            };
        }

        /// <summary>
        /// Comparison ignores case and treats null as empty, so "Abc" matches "ABC" and a null
        /// version matches an empty one.
        /// </summary>
        public bool EqualsKey(NavigationDefKey other)
        {
            return other != null &&
                string.Equals(ProductName ?? string.Empty, other.ProductName ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(ModelName ?? string.Empty, other.ModelName ?? string.Empty, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Version ?? string.Empty, other.Version ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class NavigationFavoriteItem
    {
        public NavigationFavoriteKind Kind { get; set; }
        public ushort Id { get; set; }

        /// <summary>
        /// Parameterless constructor for the XML serializer.
        /// </summary>
        public NavigationFavoriteItem()
        {
        }

        public NavigationFavoriteItem(NavigationFavoriteKind kind, ushort id)
        {
            Kind = kind;
            Id = id;
        }

        public bool EqualsItem(NavigationFavoriteItem other)
        {
            return other != null && Kind == other.Kind && Id == other.Id;
        }

        /// <summary>
        /// The store hands out and saves copies, so callers changing an item do not alter the
        /// cached profile.
        /// </summary>
        public NavigationFavoriteItem Clone()
        {
            return new NavigationFavoriteItem(Kind, Id);
        }
    }

    public class NavigationFavoritesStore
    {
        private readonly string path;
        /// <summary>
        /// Null until first use; EnsureLoaded fills it once, and it is then reused for the life of
        /// the store.
        /// </summary>
        private NavigationFavoritesStorage storage;

        public NavigationFavoritesStore() : this(Defaults.NAVIGATION_FAVORITES_FILE_PATH)
        {
        }

        public NavigationFavoritesStore(string path)
        {
            this.path = path;
        }

        public IReadOnlyList<NavigationFavoriteItem> GetItems(NavigationDefKey key)
        {
            NavigationFavoritesProfile profile = GetProfile(key);
            if (profile != null)
            {
                // Null entries and Id 0 entries, which may come from the file, are dropped. An
                // unknown or invalid key gives an empty list.
                return (profile.Items ?? new List<NavigationFavoriteItem>())
                    .Where(item => item != null && item.Id != 0)
                    .Select(item => item.Clone())
                    .ToList();
            }
            return new List<NavigationFavoriteItem>();
        }

        public bool IsFavorite(NavigationDefKey key, NavigationFavoriteItem item)
        {
            if (!CanStore(key, item))
            {
                return false;
            }
            return GetItems(key).Any(existing => existing.EqualsItem(item));
        }

        public void Add(NavigationDefKey key, NavigationFavoriteItem item)
        {
            if (!CanStore(key, item))
            {
                return;
            }

            NavigationFavoritesProfile profile = EnsureProfile(key);
            // A duplicate Kind and Id pair is not added twice and does not trigger a save.
            if ((profile.Items ?? new List<NavigationFavoriteItem>()).Any(existing => existing.EqualsItem(item)))
            {
                return;
            }

            profile.Items.Add(item.Clone());
            Save();
        }

        public void Remove(NavigationDefKey key, NavigationFavoriteItem item)
        {
            if (!CanStore(key, item))
            {
                return;
            }

            NavigationFavoritesProfile profile = GetProfile(key);
            if (profile == null || profile.Items == null)
            {
                return;
            }

            // The file is rewritten even when nothing matched.
            profile.Items.RemoveAll(existing => existing != null && existing.EqualsItem(item));
            Save();
        }

        private static bool CanStore(NavigationDefKey key, NavigationFavoriteItem item)
        {
            return key != null && key.IsValid && item != null && item.Id != 0;
        }

        private NavigationFavoritesProfile GetProfile(NavigationDefKey key)
        {
            // An invalid key returns null before the file is read.
            if (key == null || !key.IsValid)
            {
                return null;
            }

            EnsureLoaded();
            return storage.Profiles.FirstOrDefault(profile => profile.Matches(key));
        }

        private NavigationFavoritesProfile EnsureProfile(NavigationDefKey key)
        {
            EnsureLoaded();
            NavigationFavoritesProfile profile = storage.Profiles.FirstOrDefault(item => item.Matches(key));
            if (profile == null)
            {
                // The caller's key object itself becomes the new profile's key.
                profile = new NavigationFavoritesProfile
                {
                    DefKey = key
                };
                storage.Profiles.Add(profile);
            }

            if (profile.Items == null)
            {
                profile.Items = new List<NavigationFavoriteItem>();
            }
            return profile;
        }

        private void EnsureLoaded()
        {
            if (storage != null)
            {
                return;
            }

            // A missing file gives an empty storage; nothing is written until the first Add or
            // Remove.
            if (!System.IO.File.Exists(path))
            {
                storage = new NavigationFavoritesStorage();
                return;
            }

            try
            {
                storage = XmlHelper.CreateObjectFromFile<NavigationFavoritesStorage>(path) ?? new NavigationFavoritesStorage();
                if (storage.Profiles == null)
                {
                    storage.Profiles = new List<NavigationFavoritesProfile>();
                }
            }
            catch
            {
                // Any read or parse error also starts from empty storage, and the next save
                // replaces the existing file with it.
                storage = new NavigationFavoritesStorage();
            }
        }

        private void Save()
        {
            // Creates the folder first, so the first save works when the folder does not yet
            // exist.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            XmlHelper.CreateXML(storage, path);
        }
    }
}
