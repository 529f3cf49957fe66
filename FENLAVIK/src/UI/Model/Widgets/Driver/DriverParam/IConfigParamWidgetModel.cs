/*
 * Widget model for a float driver parameter. It exposes the parameter and a constraint parameter,
 * sets the value, maps a value to a combo box option, and validates a proposed value.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Model.Widgets.Driver.DriverParam {
    public interface IConfigParamWidgetModel : IDriverParamWidgetModel<float> {
        #region Public members
        DriverModelParam Param { get; }
        DriverModelParam ConstraintParam { get; }
        void SetValue(float value);
        ComboBoxOption GetOption(float value);
        /// <summary>
        /// Duplicates in this result are DriverModelParam entries.
        /// </summary>
        IValidationResult<float, DriverModelParam> ValidateChange(float newValue);
        #endregion
    }
}
