/*
 * Contracts for a multi digital readout widget. Each readout model exposes warning state, colors,
 * name, formatted value and rolling trace history, with one change event per property. A readout
 * can set its decimal places or change its min and max warnings. The multi widget model holds
 * settings, lists its readout and data link models, and adds data links by ushort id.
 */
using FENLAVIK.Models.Data.DataLink;
using System;
using System.Collections.Generic;
using System.Drawing;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using FENLAVIK.Xml.Model.Layout.V2.General;
using FENLAVIK.UI.Model.Main;

namespace FENLAVIK.UI.Model.Widgets.MultiDro {
    public interface IDigitalReadoutModel : IDataModelWidgetModel<DataLinkModel, DigitalReadoutWidget> {
        bool HasWarning { get; }
        event EventHandler<bool> HasWarningChanged;
        Color BackColor { get; }
        event EventHandler<Color> BackColorChanged;
        Color ForeColor { get; }
        event EventHandler<Color> ForeColorChanged;
        String Name { get; }
        event EventHandler<String> NameChanged;
        String Value { get; }
        event EventHandler<String> ValueChanged;
        /// <summary>
        /// The history is read-only to consumers, and its change event passes the list as the
        /// argument.
        /// </summary>
        IReadOnlyList<DigitalReadoutHistorySample> RollingTraceHistory { get; }
        event EventHandler<IReadOnlyList<DigitalReadoutHistorySample>> RollingTraceHistoryChanged;
        UInt16 GetId();
        /// <summary>
        /// Nullable, so a readout may have no max or min warning.
        /// </summary>
        Single? GetMaxWarning();
        Single? GetMinWarning();
        void SetDecimalPlaces(Int32 decimalPlaces);
        /// <summary>
        /// Takes an id and both nullable bounds, and returns the resulting IValueWarning.
        /// </summary>
        FENLAVIK.Xml.Model.Layout.V2.General.Warnings.IValueWarning ChangeWarning(UInt16 id, Single? minWarning, Single? maxWarning);
    }

    public interface IMultiDroWidgetModel : IWidgetModel<DigitalReadoutWidget> {
        ISettings Settings { get; }
        List<IDigitalReadoutModel> GetDigitalReadoutModels();
        /// <summary>
        /// Ids are ushort here, the same type GetId returns.
        /// </summary>
        void AddDataLink(ushort id);
        List<DataLinkModel> GetDataLinkModels();
    }
}
