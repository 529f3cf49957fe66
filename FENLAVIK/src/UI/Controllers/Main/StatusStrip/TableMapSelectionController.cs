/*
 * Keeps a status-strip label in step with the table map selection model. Model property changes to
 * the connection flag or the data link rebuild the tooltip, and disposing the view detaches that
 * handler. UpdateView is called from outside and sets the label's colours and text from the same
 * two model values.
 */
using System;
using System.Drawing;
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Views.Main.StatusStrip;
using FENLAVIK.Util.ComponentModel;

namespace FENLAVIK.UI.Controllers.Main.StatusStrip
{
    public class TableMapSelectionController
    {
        private ILabelControlView View { get; set; }

        private ITableMapSelectionModel Model { get; set; }

        public TableMapSelectionController(ILabelControlView view, ITableMapSelectionModel model)
        {
            View  = view  ?? throw new ArgumentNullException("View is null");
            Model = model ?? throw new ArgumentNullException("Model is null");

            View.SetToolTip(Model.ToolTip);
            Model.PropertyChanged += Model_PropertyChanged;

            View.Disposed += View_Disposed;
        }

        private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
           
            if (e.PropertyName.Equals(nameof(Model.DeviceConnected)))
            {
                UpdateToolTip();
            }
            else if (e.PropertyName.Equals(nameof(Model.DataLinkModel)))
            {
                UpdateToolTip();
            }
        }

        private void UpdateToolTip()
        {
            if (Model.DeviceConnected && Model.DataLinkModel != null)
            {
                // When the data link has no text for its value, the raw value is shown instead; a
                // link named N with value 3 and no text gives the tooltip "N [ 3 ]".
                string currValueText = Model.DataLinkModel.GetTextForValue(Model.DataLinkModel.Value);
                if (currValueText == null) currValueText = Model.DataLinkModel.Value.ToString();

                View.SetToolTip(Model.DataLinkModel.Name + " [ " + currValueText + " ]");
            }
            else
            {
                // Without a connection or a data link, the model's default tooltip is shown, the
                // same one set in the constructor.
                View.SetToolTip(Model.ToolTip);
            }
        }

        private void View_Disposed(object sender, EventArgs e)
        {
            Model.PropertyChanged -= Model_PropertyChanged;
        }

        public void UpdateView(bool flashed)
        {
            // Uses the same condition as the tooltip: white on black only while connected with a
            // data link, otherwise the view's initial colours.
            if (Model.DeviceConnected && Model.DataLinkModel != null)
            {
                View.SetForeColor(Color.White);
                View.SetBackColor(Color.Black);
            }
            else
            {
                View.SetForeColor(View.InitialForeColor);
                View.SetBackColor(View.InitialBackColor);
            }
           
            // The text is set on every call, whatever the connection state.
            View.SetText(Model.GetText());
        }        
    }
}
