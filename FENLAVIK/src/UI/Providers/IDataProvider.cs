using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.Util.ComponentModel;
using System;

namespace FENLAVIK.UI.Providers
{
    /// <summary>
    /// A <see cref="IDataProvider"/> is used e.g. by the measurement control widgets to display data values
    /// to the user. The user can change the used measurement unit.
    /// </summary>
    public interface IDataProvider : ILabelProvider, IValueProvider, INotifyPropertyValueChanged, IDisposable
    {
        /// <summary>
        /// The measurement unit to be displayed.
        /// </summary>
        MeasurementUnit MeasurementUnit { get; set; }
    }
}
