/*
 * Base for driver parameter widget models, generic over the value type V. Also defines the
 * validation result they return: a result kind, a message, a list of duplicates of type D, and a
 * default value of type T.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam
{
    public interface IDriverParamWidgetModel<V> : INotifyPropertyValueChanged
    {
        #region Public members
        IApplicationModel ApplicationModel { get; }
        DriverModel DriverModel { get; }
        Int32 Index { get; }
        V Value { get; }
        #endregion
    }

    public interface IValidationResult<T, D>
    {
        ValidationResultType Result { get; }
        String Message { get; }
        List<D> Duplicates { get; }
        DefaultValue<T> DefaultValue { get; }
    }

    public enum ValidationResultType
    {
        Valid,
        Invalid,
        UserApproval,
        Warning,
    }
}
