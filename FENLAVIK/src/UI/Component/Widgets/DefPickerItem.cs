using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;

namespace FENLAVIK.UI.Component.Widgets
{
    /// <summary>
    /// Lightweight item used by the searchable Def picker popup.
    /// </summary>
    public class DefPickerItem
    {
        /// <summary>Underlying item returned on selection.</summary>
        public object Value { get; private set; }

        /// <summary>Display name.</summary>
        public string Name { get; private set; }

        /// <summary>Display category.</summary>
        public string Category { get; private set; }

        /// <summary>Compact metadata shown on the right side of the row.</summary>
        public string Metadata { get; private set; }

        /// <summary>Searchable text beyond the visible row.</summary>
        public string SearchText { get; private set; }

        /// <summary>True when this table item is a 1D table.</summary>
        public bool Is1DTable { get; private set; }

        /// <summary>True when this table item is a 2D table.</summary>
        public bool Is2DTable { get; private set; }

        private DefPickerItem(
            object value,
            string name,
            string category,
            string metadata,
            string searchText,
            bool is1DTable,
            bool is2DTable)
        {
            Value = value;
            // Text fields are never null after construction, so search and display code can use
            // them directly.
            Name = name ?? string.Empty;
            Category = category ?? string.Empty;
            Metadata = metadata ?? string.Empty;
            SearchText = searchText ?? string.Empty;
            Is1DTable = is1DTable;
            Is2DTable = is2DTable;
        }

        /// <summary>
        /// Creates a picker item from a DATALINK model.
        /// </summary>
        public static DefPickerItem FromDataLink(DataLinkModel model)
        {
            string unit = model?.MeasureUnit ?? string.Empty;
            // A null model gives an item with empty text and a null Value rather than an
            // exception.
            string category = model?.Category.ToString() ?? string.Empty;
            string name = model?.Name ?? string.Empty;
            return new DefPickerItem(
                model,
                name,
                category,
                unit,
                string.Join(" ", name, model?.NameWithUnit ?? string.Empty, unit, category),
                false,
                false);
        }

        /// <summary>
        /// Creates a picker item from a table model.
        /// </summary>
        public static DefPickerItem FromTable(TableModel model)
        {
            // Only a model with exactly one row counts as 1D; any other model, including a null
            // one, is flagged 2D.
            bool is1DTable = model?.Rows == 1;
            string tableType = is1DTable ? "1D" : "2D";
            string dimensions = model == null ? string.Empty : $"{model.Rows} x {model.Cols}";
            // The dimensions come as rows x cols, so a 1-row, 16-column table gives the metadata
            // "1D  1 x 16"; for a null model, Trim leaves just "2D".
            string metadata = $"{tableType}  {dimensions}".Trim();
            string category = model?.Category.ToString() ?? string.Empty;
            string name = model?.Name ?? string.Empty;
            return new DefPickerItem(
                model,
                name,
                category,
                metadata,
                string.Join(
                    " ",
                    name,
                    metadata,
                    category,
                    model?.Input0Name ?? string.Empty,
                    model?.Input1Name ?? string.Empty,
                    model?.OutputName ?? string.Empty),
                is1DTable,
                !is1DTable);
        }

        /// <summary>
        /// Creates a picker item for a CSV column.
        /// </summary>
        public static DefPickerItem FromCsvColumn(string name, int index)
        {
            // Column numbers are shown 1-based, so index 0 reads "Column 1"; blank header names
            // fall back to that same label.
            string displayName = string.IsNullOrWhiteSpace(name) ? "Column " + (index + 1) : name.Trim();
            string metadata = "Column " + (index + 1);
            return new DefPickerItem(
                index,
                displayName,
                "CSV columns",
                metadata,
                string.Join(" ", displayName, metadata),
                false,
                false);
        }
    }
}
