/*
 * Connects one driver parameter's text input to its model, accepting a new value only after the
 * model validates it. The constructor wires the view's key-press and text-change events,
 * subscribes to the constraint parameter when there is one, and fills the view through LoadParam.
 * Key presses filter characters, step the number with q/w, and commit on Enter through
 * ChangeInput. Numbers pass through the measurement-unit provider both ways: GetLabel formats
 * Model.Value for display, and GetValue converts typed numbers before they are compared or saved.
 * CheckConstraint enables or disables the input on load, on model value changes and on changes to
 * the constraint parameter's Value.
 */
namespace FENLAVIK.UI.Controllers.Widgets.Driver.DriverParam
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    using FENLAVIK.Models.Data.Driver;
    using FENLAVIK.UI;
    using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
    using FENLAVIK.UI.Providers;
    using FENLAVIK.UI.Providers.Drivers;
    using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
    using FENLAVIK.Util.ComponentModel;

    public class InputDriverParamController : DriverParamController<IInputDriverParamControl, IConfigParamWidgetModel, float>
    {

        /// <summary>
        /// Built from Model.Param in the constructor and set to null in OnViewDisposed; every
        /// display and save path reads it.
        /// </summary>
        private IDataProvider DriverModelParamMeasurementUnitDataProvider
        {
            get; set;
        }

        public InputDriverParamController(IInputDriverParamControl view, IConfigParamWidgetModel model) :
            base(view, model)
        {

            // Must exist before LoadParam runs, because LoadParam uses it for the unit name and
            // the input label.
            DriverModelParamMeasurementUnitDataProvider = new DriverModelParamMeasurementUnitDataProvider(Model.Param);

            View.InputKeyPress += OnViewInputKeyPress;
            View.InputTextChanged += OnViewInputTextChanged;

            // A parameter may have no constraint parameter, so the subscription is only made when
            // one exists; OnViewDisposed repeats the same check to unsubscribe.
            if(Model.ConstraintParam != null)
            {
                Model.ConstraintParam.PropertyChanged += OnTargetConstraintParamPropertyChanged;
            }

            LoadParam();
        }

        protected virtual void OnViewInputTextChanged(object sender, EventArgs e)
        {
            // Any edit shows the dirty colour; LoadParam, OnValueChanged and the Invalid branch of
            // ChangeInput restore the normal colour.
            View.SetTextBackColor(Theme.DirtyInputBackColor);
        }

        protected virtual void OnViewInputKeyPress(object sender, KeyPressEventArgs e)
        {
            // The cast throws if the event sender is not a TextBox.
            TextBox inputTextBox = (TextBox)sender;

            float localValue;

            //If user enter a number and bksp keys
            //Allow for negative and Constraint changes
            //allow first . if possible
            if (
                ((e.KeyChar >= 48) && (e.KeyChar <= 57)) ||
                (e.KeyChar == 8) ||
                (e.KeyChar == 46) ||
                (e.KeyChar == 44) ||
                (e.KeyChar == 45)
            )

            {
                //Set the success character
                e.Handled = false;
                // Digits, backspace, period, comma and minus reach the TextBox unchanged; whether
                // the resulting text is a number is only decided by TryParse when Enter is
                // pressed.
                return;
            }
            //If "q" or "Q" then decrease number by x
            else if (e.KeyChar == 81 || e.KeyChar == 113)
            {
                //get input
                if (float.TryParse(inputTextBox.Text, out localValue))
                {
                    //Decrease Value
                    localValue -= 0.25f;

                    //Set the text
                    inputTextBox.Text = localValue.ToString();
                }

                //Prevent Char from actually being entered
                e.Handled = true;

            }
            //else if "w" or "W" then increase number by x
            else if (e.KeyChar == 87 || e.KeyChar == 119)
            {
                //get input
                if (float.TryParse(inputTextBox.Text, out localValue))
                {
                    //Increase value
                    localValue += 0.25f;

                    //Set the text
                    inputTextBox.Text = localValue.ToString();
                }

                // The step is 0.25, so with "1.5" in the box, w gives "1.75" and q gives "1.25";
                // if the text does not parse, it stays as it is, and the letter is still never
                // typed.
                e.Handled = true;
            }
            else if (e.KeyChar == System.Convert.ToChar(Keys.Enter))
            {
                // Enter commits only when the text parses and its converted value differs from
                // Model.Value, so pressing Enter on an unchanged value skips validation and its
                // dialogs.
                if (View.Input != null &&
                   float.TryParse(View.Input, out localValue) == true &&
                   DriverModelParamMeasurementUnitDataProvider.GetValue(localValue) !=
                        Model.Value)

                {
                    // e.Handled is left unchanged on the Enter path.
                    ChangeInput(localValue);
                }
            }
            else
            {
                // Every key not handled above is swallowed.
                e.Handled = true;
            }
        }

        /// <summary>
        /// ValidateChange receives the typed number as entered, while every save passes it through
        /// GetValue first; the result's type picks one of four branches.
        /// </summary>
        private void ChangeInput(float value)
        {
            //revalidate value
            IValidationResult<float, DriverModelParam> validateResult = Model.ValidateChange(value);

            //Check result
            if (validateResult.Result == ValidationResultType.Invalid)
            {
                //Display invalid message
                View.SetInput(DriverModelParamMeasurementUnitDataProvider.GetLabel(Model.Value));

                // Invalid: the text has already been reset to the stored value, then the error is
                // shown and the dirty colour cleared.
                View.MessageBoxDialog.ShowError(validateResult.Message, Strings.Error);
                View.SetTextBackColor(Theme.DriveConfigBackColor);
            }
            else if (validateResult.Result == ValidationResultType.Valid)
            {
                //Save Value
                Model.SetValue(DriverModelParamMeasurementUnitDataProvider.GetValue(value));
            }
            else if (validateResult.Result == ValidationResultType.Warning)
            {
                //Display wjarning message
                DialogResult warningResult = View.MessageBoxDialog.ShowQuestionWithWarning(validateResult.Message, Strings.Warning);

                // Warning: the value is saved only if the user answers Yes; any other answer puts
                // the stored value's label back into the box.
                if (warningResult == DialogResult.Yes)
                {
                    //Save Value
                    Model.SetValue(DriverModelParamMeasurementUnitDataProvider.GetValue(value));
                }
                else
                {
                    View.SetInput(DriverModelParamMeasurementUnitDataProvider.GetLabel(Model.Value));
                }
            }
            else if (validateResult.Result == ValidationResultType.UserApproval)
            {
                // UserApproval lists each duplicate's UsedName in brackets; for duplicates A and B
                // the message ends "default:  [A] [B]." with a double space after the colon.
                string dupMessage = "The following parameters have the same value and will be reset to default: ";

                foreach (DriverModelParam dup in validateResult.Duplicates)
                {
                    dupMessage += " [" + dup.UsedName + "]";
                }

                dupMessage += ".";

                // This confirmation uses Strings.Error as its caption, not Strings.Warning.
                DialogResult warningResult = View.MessageBoxDialog.ShowQuestionWithWarning(dupMessage, Strings.Error);

                if (warningResult == DialogResult.Yes)
                {
                    //Set duplicates to default
                    foreach (DriverModelParam dup in validateResult.Duplicates)
                    {
                        // Each listed duplicate is given the default value before the new value
                        // is saved, so both are stored, and only when the user answered Yes.
                        dup.Value = validateResult.DefaultValue.Value;
                    }

                    //Save Value
                    Model.SetValue(DriverModelParamMeasurementUnitDataProvider.GetValue(value));
                }
                else
                {
                    // Declining leaves the duplicates and the model unchanged and only restores
                    // the displayed text.
                    View.SetInput(DriverModelParamMeasurementUnitDataProvider.GetLabel(Model.Value));
                }
            }
        }


        /// <summary>
        /// The name shown is UsedName followed by the unit from NameWithBrackets.
        /// </summary>
        private void LoadParam()
        {

            View.SetSectionName(Model.Param.SectionName);
            View.SetName(Model.Param.UsedName + DriverModelParamMeasurementUnitDataProvider.MeasurementUnit.NameWithBrackets());
            View.SetToolTip(Model.Param.ToolTipText);
            View.SetReadOnly(Model.Param.ReadOnly);
            View.SetInput(DriverModelParamMeasurementUnitDataProvider.GetLabel(Model.Value));
            View.SetTextBackColor(Theme.DriveConfigBackColor);

            CheckConstraint();
        }

        /// <summary>
        /// Runs the base handling first, then detaches from the constraint parameter and releases
        /// the provider.
        /// </summary>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            if(Model.ConstraintParam != null)
            {
                Model.ConstraintParam.PropertyChanged -= OnTargetConstraintParamPropertyChanged;
            }

            DriverModelParamMeasurementUnitDataProvider = null;
        }

        /// <summary>
        /// The input is disabled only when the parameter has a non-empty ViewConstraint whose
        /// AcceptedValues lack the constraint parameter's current Value; with a null or empty
        /// constraint it is always enabled.
        /// </summary>
        private void CheckConstraint()
        {
            //Check constraint
            if (Model.Param.ViewConstraint?.IsEmpty() == false)
            {
                if (Model.Param.ViewConstraint.AcceptedValues.Contains(Model.ConstraintParam.Value) == false)
                {
                    View.SetEnabled(false);
                }
                else
                {
                    View.SetEnabled(true);
                }
            }
            else
            {
                View.SetEnabled(true);
            }
        }

        private void OnTargetConstraintParamPropertyChanged(object sender, FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Other property changes on the constraint parameter are ignored.
            if (e.PropertyName.Equals(nameof(IDriverParamWidgetModel<float>.Value)))
            {
                CheckConstraint();
            }
        }

        /// <summary>
        /// The argument is not used; the label is rebuilt from Model.Value, and the colour is reset
        /// because the text now matches the model again.
        /// </summary>
        public override void OnValueChanged(float value)
        {
            View.SetInput(DriverModelParamMeasurementUnitDataProvider.GetLabel(Model.Value));
            View.SetTextBackColor(Theme.DriveConfigBackColor);

            CheckConstraint();
        }
    }
}
