/*
 * Connects a two-dimensional table view to its widget model, saves the table as a preset file and
 * opens the preset library. It mirrors the Follow and View3D settings both ways: view toggles are
 * written to the widget, and widget property changes and the initial display are written to the
 * view. The constructor subscribes to four view events and OnViewDisposed removes the same four.
 * Saving the table calls Store only when the data model reports dirty non-volatile memory.
 */
using FENLAVIK.IO;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Models.Presets;
using FENLAVIK.UI.Controllers.Presets;
using FENLAVIK.UI.Model.Presets;
using FENLAVIK.UI.Model.Widgets.Table;
using FENLAVIK.UI.Views.Widgets.Table;
using FENLAVIK.Util.Config;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Xml;
using FENLAVIK.Xml.Model.Layout.V2.Widgets;
using System;


namespace FENLAVIK.UI.Controllers.Widgets.Table
{
    public class Table2DController : DataModelWidgetController<ITable2DControl, ITable2DWidgetModel, TableModel, Table2DWidget>
    {
        /// <summary>
        /// The dialog filter is '|'-separated label and pattern pairs: preset files, then all
        /// files.
        /// </summary>
        private static readonly string FILTER = "ME preset files (*.mepres)|*.mepres|All files (*.*)|*.*";
        private static readonly int FILTER_INDEX = 0;

        #region Constructors

        /// <summary>
        /// The view handlers are attached before Model.Widget is assigned from the widget argument.
        /// </summary>
        public Table2DController(ITable2DControl view, ITable2DWidgetModel model, Table2DWidget widget) : base(view, model)
        {
            View.FollowChanged += View_FollowChanged;
            View.View3DChanged += View_View3DChanged;
            View.ImportFromLibrary += View_ImportFromLibrary;
            View.SaveAsPreset += View_SaveAsPreset;

            Model.Widget = widget;
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// A null or empty path from the dialog ends the handler with nothing written. Otherwise
        /// the current table alone is turned into a preset model. A null result reports an error,
        /// and any other result is written as XML to the chosen file.
        /// </summary>
        private void View_SaveAsPreset(object sender, EventArgs e)
        {
            string file = View.DialogBuilder.SaveFileDialog(Defaults.USER_PRESETS_FOLDER_PATH, FILTER, FILTER_INDEX);

            if (string.IsNullOrEmpty(file) == false)
            {
                Xml.Model.Data.Presets.Presets presets = PresetFactory.Create(PresetFactory.Create(new FileSource(file), new TableModel[] { Model.DataModel }, null));

                if (presets != null)
                {
                    XmlHelper.CreateXML(presets, file);

                    View.DialogBuilder.ShowInformation("Preset Saved!", "Success");
                }
                else
                {
                    View.DialogBuilder.ShowError("There was an error crating the preset model.", "Error.");
                }
            }
        }
        
        /// <summary>
        /// The presets view is opened only when at least one library preset matches this table's
        /// data model. Otherwise an information message is shown.
        /// </summary>
        private void View_ImportFromLibrary(object sender, EventArgs e)
        {
            TablePresetsViewModel tablePresetsViewModel = new TablePresetsViewModel(Model.ApplicationModel.PresetsModel,Model.DataModel);

            if (tablePresetsViewModel.GetPresets().Length > 0)
            {
                new PresetsController(View.ShowPresetsView(), tablePresetsViewModel);
            }
            else
            {
                View.DialogBuilder.ShowInformation("There is no data available for this table.", "No data available.");
            }         
        }

        /// <summary>
        /// These are exactly the four handlers subscribed in the constructor, so no view event
        /// stays attached after disposal.
        /// </summary>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            View.ImportFromLibrary -= View_ImportFromLibrary;
            View.SaveAsPreset -= View_SaveAsPreset;
            View.FollowChanged -= View_FollowChanged;
            View.View3DChanged -= View_View3DChanged;
        }

        /// <summary>
        /// After the base save, the table is stored only when a data model exists and
        /// NonVolatileMemoryDirty is true.
        /// </summary>
        protected override void OnSaveClick(object sender, EventArgs ev)
        {
            base.OnSaveClick(sender, ev);

            if (Model.DataModel != null && Model.DataModel.NonVolatileMemoryDirty == true)
            {
                Model.DataModel?.Store();
            }
        }

        /// <summary>
        /// The view's current View3D state is copied into the widget when one is attached, and
        /// ignored otherwise.
        /// </summary>
        private void View_View3DChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.View3D = View.View3D;
            }
        }

        /// <summary>
        /// Same pattern as View3D: the view's Follow flag is copied into the widget only when a
        /// widget is attached.
        /// </summary>
        private void View_FollowChanged(object sender, EventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.Follow = View.Follow;
            }
        }

        /// <summary>
        /// Only Follow and View3D changes reach the view. Any other property name is ignored here.
        /// </summary>
        protected override void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(Table2DWidget.Follow)) == true)
            {
                View.Follow = Model.Widget.Follow;
            }
            else if (e.PropertyName.Equals(nameof(Table2DWidget.View3D)) == true)
            {
                View.View3D = Model.Widget.View3D;
            }
        }

        /// <summary>
        /// Both settings are read from newWidget, the widget being displayed, and not from
        /// Model.Widget.
        /// </summary>
        protected override void OnWidgetDisplay(Table2DWidget newWidget)
        {
            View.View3D = newWidget.View3D;
            View.Follow = newWidget.Follow;
        }

        protected override void OnWidgetClear(Table2DWidget oldWidget)
        {

        }

        protected override void OnDataModelDisplay(TableModel dataModel)
        {

        }

        protected override void OnDataModelClear(TableModel dataModel)
        {
           
        }

        #endregion
    }
}
