/*
 * Keeps each table's chosen number of decimal places as an XML fragment in one user setting
 * string, and builds a menu for choosing it. LoadSettings parses that string into a root element
 * and falls back to an empty root when the text is blank, unparsable or has another root name.
 * FindEntry then picks the Table element whose TableId matches. Get and Set read and write a
 * Decimals attribute clamped to 0..MaxDecimals, and Set rewrites and saves the whole setting on
 * every call. The menu offers Auto plus 0 through MaxDecimals as radio items whose Tag holds the
 * count.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace FENLAVIK.UI.Component.Widgets.Table
{
    /// <summary>
    /// User-level display precision for individual tables, stored in the user settings.
    /// </summary>
    internal static class TableDisplayDecimalsPreference
    {
        public const int MaxDecimals = 4;

        private const string SettingsRoot = "TableDisplayDecimals";
        private const string SettingsElement = "Table";
        private const string MenuText = "Decimal Places";
        private const string AutoText = "Auto";

        public static int? Get(ushort tableId)
        {
            var entry = FindEntry(LoadSettings(), tableId);
            // A missing entry or a non-integer Decimals value yields null, which means no user
            // choice (Auto).
            if (entry == null || !int.TryParse((string)entry.Attribute("Decimals"), out var decimals))
                return null;

            // Clamping means a stored 7 reads as 4 and a stored -2 reads as 0.
            return Math.Max(0, Math.Min(MaxDecimals, decimals));
        }

        public static void Set(ushort tableId, int? decimals)
        {
            var root = LoadSettings();
            var entry = FindEntry(root, tableId);

            // Null removes the table's entry, so Get returns null again afterwards.
            if (!decimals.HasValue)
            {
                entry?.Remove();
            }
            else
            {
                if (entry == null)
                {
                    entry = new XElement(SettingsElement);
                    root.Add(entry);
                }

                // Clears any other attributes on the entry before both values are written fresh.
                entry.RemoveAttributes();
                entry.SetAttributeValue("TableId", tableId);
                entry.SetAttributeValue("Decimals", Math.Max(0, Math.Min(MaxDecimals, decimals.Value)));
            }

            // An empty root is stored as an empty string, which LoadSettings turns back into a
            // fresh root.
            FENLAVIK.Properties.Settings.Default.TableDisplayDecimals =
                root.HasElements ? root.ToString(SaveOptions.DisableFormatting) : string.Empty;
            FENLAVIK.Properties.Settings.Default.Save();
        }
        public static MenuItem CreateMenu(Func<ushort?> tableIdProvider, Action onChanged)
        {
            var parent = new MenuItem(MenuText);
            // The Auto item has no Tag, so item.Tag as int? is null and choosing it clears the
            // preference.
            parent.MenuItems.Add(new MenuItem(AutoText, (sender, e) =>
            {
                // The table id is asked for at click time, so the menu acts on whatever table is
                // current then; a null id ignores the click.
                var tableId = tableIdProvider();
                if (sender is MenuItem item && tableId.HasValue)
                {
                    Set(tableId.Value, item.Tag as int?);
                    onChanged?.Invoke();
                }
            })
            {
                RadioCheck = true
            });

            for (var decimals = 0; decimals <= MaxDecimals; decimals++)
            {
                parent.MenuItems.Add(new MenuItem(decimals.ToString(), (sender, e) =>
                {
                    var tableId = tableIdProvider();
                    if (sender is MenuItem item && tableId.HasValue)
                    {
                        Set(tableId.Value, item.Tag as int?);
                        onChanged?.Invoke();
                    }
                })
                {
                    RadioCheck = true,
                    Tag = decimals
                });
            }

            // Checks are re-synced on every opening, since the stored choice can change between
            // openings.
            parent.Popup += (sender, e) => SyncChecked(parent, tableIdProvider());
            SyncChecked(parent, tableIdProvider());

            return parent;
        }

        private static void SyncChecked(MenuItem parent, ushort? tableId)
        {
            var selectedDecimals = tableId.HasValue ? Get(tableId.Value) : null;
            foreach (MenuItem item in parent.MenuItems)
            {
                // A null Tag equals a null selection, so Auto is checked when there is no
                // preference or no table id.
                var itemDecimals = item.Tag as int?;
                item.Checked = itemDecimals == selectedDecimals;
            }
        }

        private static XElement FindEntry(XElement root, ushort tableId)
        {
            return root.Elements(SettingsElement).FirstOrDefault(element =>
            {
                ushort parsedTableId;
                // Entries with a missing or unparsable TableId never match, and with duplicates
                // the first match wins.
                return ushort.TryParse((string)element.Attribute("TableId"), out parsedTableId) && parsedTableId == tableId;
            });
        }

        private static XElement LoadSettings()
        {
            var raw = FENLAVIK.Properties.Settings.Default.TableDisplayDecimals;
            if (string.IsNullOrWhiteSpace(raw))
                return new XElement(SettingsRoot);

            try
            {
                var parsed = XElement.Parse(raw);
                return parsed.Name.LocalName == SettingsRoot ? parsed : new XElement(SettingsRoot);
            }
            catch
            {
                return new XElement(SettingsRoot);
            }
        }
    }
}
