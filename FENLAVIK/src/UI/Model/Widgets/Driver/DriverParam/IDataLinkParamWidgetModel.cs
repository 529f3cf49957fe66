/*
 * Widget model for a ushort driver parameter that selects data links. It exposes a name,
 * visibility, the available data link items, and lookup of one item by value.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    public interface IDataLinkParamWidgetModel : IDriverParamWidgetModel<ushort>
    {
        #region Public members
        String Name { get; }
        Boolean Visible { get; }
        DataLinkModel[] Items { get; }
        DataLinkModel GetDataLinkModel(UInt16 value);
        void SetValue(UInt16 value);
        /// <summary>
        /// Like SetValue, but it also takes a UInt16 index.
        /// </summary>
        void SetValueAt(UInt16 index, UInt16 value);
        /// <summary>
        /// Duplicates in this result are tuples of a ushort and a string.
        /// </summary>
        IValidationResult<ushort, Tuple<ushort, String>> ValidateChange(ushort newValue);
        #endregion
    }
}
