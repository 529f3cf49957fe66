/*
 * Binds one float driver configuration parameter to a searchable combo box of options. Loading
 * sets the labels, fills the options, selects the one whose Id equals the parameter value, and
 * enables or disables the control according to the view constraint. Picking an option runs the
 * model's validation. Accepted changes write the option Id to the model, while rejected or
 * declined ones move the combo box back to the option for the current model value. Changes to the
 * constraint parameter's Value re-check enablement, and model value changes arriving through the
 * base class move the selection.
 */
using FENLAVIK.Models.Data.Driver;
using FENLAVIK.UI.Controllers.Generic.ComboBox;
using FENLAVIK.UI.Model.Generic.ComboBox;
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Linq;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Widgets.Driver.DriverParam
{
    public class ComboBoxDriverParamController : DriverParamController<IComboBoxDriverParamControl, IConfigParamWidgetModel, float>
    {
        private SearchableComboBoxController<ComboBoxOption> ComboBoxController;

        public ComboBoxDriverParamController(IComboBoxDriverParamControl view, IConfigParamWidgetModel model) : base(view, model)
        {
            this.ComboBoxController = new SearchableComboBoxController<ComboBoxOption>(View.SearchableComboBox, new SearchableComboBoxModel<ComboBoxOption>());

            // The constraint parameter is optional, so the subscription is made only when it
            // exists. OnViewDisposed removes it under the same check.
            if (Model.ConstraintParam != null)
            {
                Model.ConstraintParam.PropertyChanged += OnTargetConstraintParamPropertyChanged;
            }

            // Loading runs before the selection handler is attached, so setting the initial
            // selection does not trigger validation or dialogs.
            LoadParam();

            this.ComboBoxController.Model.SelectedItemChanged += OnSearchBoxModelSelectedItemChanged;
        }

        private void OnSearchBoxModelSelectedItemChanged(object sender, EventArgs e)
        {
            ComboBoxOption selectedOption = ComboBoxController.Model.SelectedItem.Value;

            IValidationResult<float, DriverModelParam> result = Model.ValidateChange(selectedOption.Id);
            if (result.Result == ValidationResultType.Invalid)
            {
                // Restoring the selection from Model.Value undoes the user's pick. The model
                // itself was never changed.
                ComboBoxController.Model.SetSelectedValue(Model.GetOption(Model.Value));
                View.MessageBoxDialog.ShowError(result.Message, Strings.Error);
            }
            else if (result.Result == ValidationResultType.Valid)
            {
                Model.SetValue(selectedOption.Id);
            }
            else if (result.Result == ValidationResultType.Warning)
            {
                // Answering Yes to the warning applies the value. Any other answer restores the
                // previous selection.
                if (View.MessageBoxDialog.ShowQuestionWithWarning(result.Message, Strings.Warning) == DialogResult.Yes)
                {
                    Model.SetValue(selectedOption.Id);
                }
                else
                {
                    ComboBoxController.Model.SetSelectedValue(Model.GetOption(Model.Value));
                }
            }
            else if (result.Result == ValidationResultType.UserApproval)
            {
                // UserApproval means other parameters already hold this value. The message lists
                // each one by its used name, for example "... default:  [Gain] [Offset]."
                string text = "The following parameters have the same value and will be reset to default: ";
                foreach (DriverModelParam param in result.Duplicates)
                {
                    text += " [" + param.UsedName + "]";
                }

                text += ".";

                if (View.MessageBoxDialog.ShowQuestionWithWarning(text, Strings.Error) == DialogResult.Yes)
                {
                    // Each clashing parameter is reset to the default value first, and then this
                    // parameter takes the chosen Id.
                    foreach (DriverModelParam param in result.Duplicates)
                    {
                        param.Value = result.DefaultValue.Value;
                    }

                    Model.SetValue(selectedOption.Id);
                }
                else
                {
                    ComboBoxController.Model.SetSelectedValue(Model.GetOption(Model.Value));
                }
            }
        }

        private void LoadParam()
        {
            View.SetSectionName(Model.Param.SectionName);
            View.SetName(Model.Param.UsedName + ":");
            View.SetToolTip(Model.Param.ToolTipText);
            View.SetReadOnly(Model.Param.ReadOnly);

            ComboBoxController.Model.SetValues(Model.Param.Options);

            // There is no break, so if several options share the Id the last one ends up selected.
            // If none matches, no selection is set.
            foreach (ComboBoxOption option in Model.Param.Options)
            {
                if (option.Id == Model.Param.Value)
                {
                    ComboBoxController.Model.SetSelectedValue(option);
                }
            }

            CheckConstraint();
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            ComboBoxController.Model.SelectedItemChanged -= OnSearchBoxModelSelectedItemChanged;

            if (Model.ConstraintParam != null)
            {
                Model.ConstraintParam.PropertyChanged -= OnTargetConstraintParamPropertyChanged;
            }
        }

        private void CheckConstraint()
        {
            // A null or empty constraint leaves the control enabled. Otherwise it is enabled only
            // while the constraint parameter's value is in AcceptedValues; for example, with
            // accepted values {1, 2}, a constraint value of 3 disables it.
            if ((Model.Param.ViewConstraint != null) && !Model.Param.ViewConstraint.IsEmpty())
            {
                if (Model.Param.ViewConstraint.AcceptedValues.Contains(Model.ConstraintParam.Value))
                {
                    View.SetEnabled(true);
                }
                else
                {
                    View.SetEnabled(false);
                }
            }
            else
            {
                View.SetEnabled(true);
            }
        }

        private void OnTargetConstraintParamPropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            // Only changes to the constraint parameter's Value affect enablement, and other
            // property changes are ignored.
            if (e.PropertyName.Equals("Value"))
            {
                CheckConstraint();
            }
        }

        /// <summary>
        /// The argument is not used. The option is looked up from Model.Value, and the constraint
        /// is re-checked as well.
        /// </summary>
        public override void OnValueChanged(float value)
        {
            ComboBoxController.Model.SetSelectedValue(Model.GetOption(Model.Value));
            CheckConstraint();
        }
    }
}
