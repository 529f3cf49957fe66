/*
 * Connects a one-dimensional table view to its widget model, saves the table as a preset file,
 * opens the preset library, and keeps the splitter position in sync. The constructor subscribes to
 * three view events and OnViewDisposed unsubscribes them, so the two lists must stay matched. A
 * splitter drag is written to the widget model, and a widget SplitterDistance that holds a value
 * is pushed back to the view, on display and on change. Saving the table writes the data model
 * only when it reports dirty non-volatile memory.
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
using System.Windows.Forms;
using PropertyValueChangedEventArgs = FENLAVIK.Util.ComponentModel.PropertyValueChangedEventArgs;

namespace FENLAVIK.UI.Controllers.Widgets.Table
{
    public class Table1DController : DataModelWidgetController<ITable1DControl, ITable1DWidgetModel, TableModel, Table1DWidget>
    {
        /// <summary>
        /// The dialog filter is '|'-separated label and pattern pairs: preset files first, then all
        /// files.
        /// </summary>
        private static readonly string FILTER = "ME preset files (*.mepres)|*.mepres|All files (*.*)|*.*";
        private static readonly int FILTER_INDEX = 0;

        #region Constructors

        /// <summary>
        /// The view events are wired before Model.Widget is assigned, so the widget is set through
        /// the model rather than read from the view.
        /// </summary>
        public Table1DController(ITable1DControl view, ITable1DWidgetModel model, Table1DWidget widget) : base(view, model)
        {
            View.SplitterMoved += View_SplitterMoved;
            View.ImportFromLibrary += View_ImportFromLibrary;
            View.SaveAsPreset += View_SaveAsPreset;

            Model.Widget = widget;
        }

        #endregion


        #region Event Methods

        /// <summary>
        /// Nothing is written when the save dialog returns a null or empty path. The current table
        /// is wrapped in a one-element array and passed through the factory twice. A null result
        /// shows an error, and any other result is serialized to XML at the chosen path.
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
        /// The presets view opens only when the library holds at least one preset for this table's
        /// data model. With zero presets the user gets an information message instead.
        /// </summary>
        private void View_ImportFromLibrary(object sender, EventArgs e)
        {
            TablePresetsViewModel tablePresetsViewModel = new TablePresetsViewModel(Model.ApplicationModel.PresetsModel, Model.DataModel);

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
        /// The drag is dropped while no widget is attached.
        /// </summary>
        private void View_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if (Model.Widget != null)
            {
                Model.Widget.SplitterDistance = e.SplitX;
            }
        }

        /// <summary>
        /// The handlers removed here are exactly the three added in the constructor.
        /// </summary>
        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            View.SaveAsPreset -= View_SaveAsPreset;
            View.ImportFromLibrary -= View_ImportFromLibrary;
            View.SplitterMoved -= View_SplitterMoved;
        }

        /// <summary>
        /// Only a SplitterDistance change that carries a value reaches the view. A null value
        /// leaves the current splitter where it is.
        /// </summary>
        protected override void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(Table1DWidget.SplitterDistance)) == true)
            {
                if (Model.Widget.SplitterDistance.HasValue == true)
                {
                    View.SplitterDistance = Model.Widget.SplitterDistance.Value;
                }
            }
        }

        /// <summary>
        /// A widget with no stored distance keeps the view's existing splitter position.
        /// </summary>
        protected override void OnWidgetDisplay(Table1DWidget newWidget)
        {
            if (Model.Widget.SplitterDistance.HasValue == true)
            {
                View.SplitterDistance = Model.Widget.SplitterDistance.Value;
            }
        }

        protected override void OnWidgetClear(Table1DWidget oldWidget)
        {

        }

        /// <summary>
        /// The base save runs first. The table's Store is then called only when a data model is
        /// present and its NonVolatileMemoryDirty flag is true, so a clean table is not written.
        /// </summary>
        protected override void OnSaveClick(object sender, EventArgs ev)
        {
            base.OnSaveClick(sender, ev);

            if (Model.DataModel != null && Model.DataModel.NonVolatileMemoryDirty == true)
            {
                Model.DataModel?.Store();
            }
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
