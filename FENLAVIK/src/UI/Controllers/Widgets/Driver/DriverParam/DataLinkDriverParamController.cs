/*
 * Binds one driver data-link slot, identified by a ushort link Id, to a searchable combo box of
 * data link models. A pick is validated by the model. Valid picks are written as the slot value,
 * and invalid ones restore the previous selection and show an error that names clashing links.
 * When approval is needed, confirming sets this slot and resets each clashing slot, by its index,
 * to the default. A result of any other kind leaves both the selection and the model unchanged.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Controllers.Generic.ComboBox;
using FENLAVIK.UI.Model.Generic.ComboBox;
using FENLAVIK.UI.Model.Widgets.Driver.DriverParam;
using FENLAVIK.UI.Views.Widgets.Driver.DriverParam;
using System;
using System.Windows.Forms;

namespace FENLAVIK.UI.Controllers.Widgets.Driver.DriverParam
{
    public class DataLinkDriverParamController : DriverParamController<IDataLinkDriverParamControl, IDataLinkParamWidgetModel, UInt16>
    {
        private SearchableComboBoxController<DataLinkModel> SearchBoxController { get; set; }

        public DataLinkDriverParamController(IDataLinkDriverParamControl view, IDataLinkParamWidgetModel model) : base(view, model)
        {
            this.SearchBoxController = new SearchableComboBoxController<DataLinkModel>(View.SearchableComboBox, new SearchableComboBoxModel<DataLinkModel>());

            // The initial selection is made before the handler is attached, so loading does not
            // run validation.
            LoadParam();
            this.SearchBoxController.Model.SelectedItemChanged += Model_SelectedItemChanged;
        }

        private void Model_SelectedItemChanged(object sender, EventArgs e)
        {
            DataLinkModel selectedItem = SearchBoxController.Model.GetSelectedValue();

            IValidationResult<ushort, Tuple<ushort, string>> result = Model.ValidateChange(selectedItem.Id);
            if (result.Result == ValidationResultType.Invalid)
            {
                SearchBoxController.Model.SetSelectedValue(Model.GetDataLinkModel(Model.Value));

                string text = result.Message;
                // Example: message "Link in use." with duplicates named A and B becomes "Link in
                // use. Check: [A] [B]."
                if (result.Duplicates.Count > 0)
                {
                    text += " Check:";
                    foreach (Tuple<ushort, string> param in result.Duplicates)
                    {
                        text += " [" + param.Item2 + "]";
                    }
                    text += ".";
                }

                View.MessageBoxDialog.ShowError(text, Strings.Error);
            }
            else if (result.Result == ValidationResultType.Valid)
            {
                Model.SetValue(selectedItem.Id);
            }
            else if (result.Result == ValidationResultType.UserApproval)
            {
                string text = "The following links have the same value and will be reset to default: ";
                foreach (Tuple<ushort, string> param in result.Duplicates)
                {
                    text += " [" + param.Item2 + "]";
                }

                text += ".";

                if (View.MessageBoxDialog.ShowQuestionWithWarning(text, Strings.Error) == DialogResult.Yes)
                {
                    // This slot gets the new Id first, and then each clashing slot at index Item1
                    // is set to the default value.
                    Model.SetValue(selectedItem.Id);

                    foreach (Tuple<ushort, string> param in result.Duplicates)
                    {
                        Model.SetValueAt(param.Item1, result.DefaultValue.Value);
                    }
                }
                else
                {
                    SearchBoxController.Model.SetSelectedValue(Model.GetDataLinkModel(Model.Value));
                }
            }
        }

        private void LoadParam()
        {
            View.SetName(Model.Name + ":");

            // The label is set either way. The row is hidden when the model is not visible or its
            // name is blank, but its items and selection are still loaded.
            if (!Model.Visible || string.IsNullOrWhiteSpace(Model.Name))
            {
                View.SetVisibility(false);
            }
            SearchBoxController.Model.SetValues(Model.Items);
            // The first item whose Id equals the model value is selected. With no match, the combo
            // box keeps no selection.
            foreach (var item in Model.Items)
            {
                if (item.Id == Model.Value)
                {
                    SearchBoxController.Model.SetSelectedValue(item);
                    break;
                }
            }
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            SearchBoxController.Model.SelectedItemChanged -= Model_SelectedItemChanged;
        }

        /// <summary>
        /// The argument is not used. The selection follows Model.Value through the first item with
        /// a matching Id.
        /// </summary>
        public override void OnValueChanged(ushort value)
        {
            foreach (var item in Model.Items)
            {
                if (item.Id == Model.Value)
                {
                    SearchBoxController.Model.SetSelectedValue(item);
                    break;
                }
            }
        }
    }
}
