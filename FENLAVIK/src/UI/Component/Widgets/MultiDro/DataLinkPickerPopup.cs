/*
 * Wraps a list of data links as picker items for the base popup, shows a fixed message when the
 * list is null or empty, and re-raises a chosen item's value as DataLinkSelected.
 */
using FENLAVIK.Models.Data.DataLink;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENLAVIK.UI.Component.Widgets.MultiDro
{
    public class DataLinkPickerPopup : DefItemPickerPopup
    {
        public event EventHandler<DataLinkModel> DataLinkSelected;

        public DataLinkPickerPopup(IEnumerable<DataLinkModel> items)
            : base(
                (items ?? Enumerable.Empty<DataLinkModel>()).Select(DefPickerItem.FromDataLink),
                "No DEF data channels loaded",
                false)
        {
            ItemSelected += (_, item) =>
            {
                // Items whose value is not a DataLinkModel are ignored and raise nothing.
                if (item.Value is DataLinkModel model)
                {
                    DataLinkSelected?.Invoke(this, model);
                }
            };
        }
    }
}
