/*
 * Drives the connection status label and the device-channel drop-down in the status strip. The
 * constructor fills the drop-down from the model's device list, selects the current channel, hooks
 * the view events, paints the label once and then listens to the model, the application model and
 * the protocol service. Status changes, device-data changes and data-model loads all repaint the
 * label through updateView, which picks colours from the comms status and adds the firmware
 * version while connected. Opening the drop-down reloads the list, and committing a choice sets
 * the model's channel. Loading the view or clicking the label asks the model to connect.
 */
using FENLAVIK.UI.Model.Main.StatusStrip;
using FENLAVIK.UI.Views.Main.StatusStrip;
using System.Drawing;
using System;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Main.StatusStrip
{
    public class ConnectionInfoController
    {
        private IConnectionInfoView View { get; set; }

        private IConnectionInfoModel Model { get; set; }

        public ConnectionInfoController(IConnectionInfoView view, IConnectionInfoModel model)
        {
            View = view ?? throw new ArgumentNullException("ConnectionInfo view is null");
            Model = model ?? throw new ArgumentNullException("ConnectionInfo model is null");

            View.ComboBox.SetItems(Model.GetDevices().ToArray());
            View.ComboBox.SetSelectedItem(Model.DeviceChannel);

            View.Load += View_Load;
            View.Label.Click += View_LabelClick;
            // The list is reloaded every time the drop-down opens, so channels that appear after
            // construction can still be picked.
            View.ComboBox.DropDownShow += View_DropDownShow;            
            View.ComboBox.DropDownSelectionChangeCommited += View_DropDownSelectionChangeCommited;
            View.Label.MouseEnter += Label_MouseEnter;
            View.Label.MouseLeave += Label_MouseLeave;

            // Paints the label before the model handlers are attached, so the current status shows
            // without waiting for a change event.
            updateView();

            Model.DeviceChannelChanged += OnModelDeviceChannelChanged; ;
            Model.ApplicationModel.PropertyChanged += ApplicationModel_PropertyChanged;
            Model.ApplicationModel.ProtocolService.DataModelLoadEnded += ProtocolService_DataModelLoadEnded;

        }

        private void ProtocolService_DataModelLoadEnded(object sender, Tuple<int, Models.DeviceDataModel> e)
        {
            updateView();
        }

        private void OnModelDeviceChannelChanged(object sender, EventArgs e)
        {
            View.ComboBox.SetSelectedItem(Model.DeviceChannel);
        }

        private void Label_MouseLeave(object sender, EventArgs e)
        {
            Color backColor = View.Label.BackColor;
            // Mouse leave puts alpha back to 255 on whatever colour the label has now, so a status
            // change made during hover keeps its new colour at full opacity.
            View.Label.SetBackColor(Color.FromArgb(255, backColor.R, backColor.G, backColor.B));
        }

        private void Label_MouseEnter(object sender, EventArgs e)
        {
            Color backColor = View.Label.BackColor;
            // Hover keeps the RGB of the current colour and lowers alpha to 100 of 255.
            View.Label.SetBackColor(Color.FromArgb(100, backColor.R, backColor.G, backColor.B));
        }

        private void ApplicationModel_PropertyChanged(object sender, Util.ComponentModel.PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(Model.ApplicationModel.DeviceDataModel)))
            {
                // A change of DeviceDataModel to null is ignored. The label keeps its last version
                // text until a status or load event repaints it.
                if(Model.ApplicationModel.DeviceDataModel != null)
                {
                    updateView();
                }
            }
            else if (e.PropertyName.Equals(nameof(Model.ApplicationModel.DeviceStatus)))
            {
                updateView();
            }
        }

        private void updateView()
        {
            // The chain is null-conditional, so a missing data model or missing version info gives
            // null, and the label then shows the plain status message.
            string version = Model.ApplicationModel?.DeviceDataModel?.VersionInformation?.FWVersion;

            Comms.DeviceStatus status = Model.ApplicationModel.DeviceStatus;
            // Every state shows the status message; only the CONNECTED case below replaces it.
            View.Label.SetText(status.Message);            
            // A status not listed here keeps the label's previous colours, while its text is still
            // updated.
            switch (status.DeviceCommsStatus)
            {
                case Comms.DeviceCommsStatus.UNKNOWN:
                    View.Label.SetBackColor(Color.DimGray);
                    View.Label.SetForeColor(Color.White);
                    break;
                case Comms.DeviceCommsStatus.CONNECTED:
                    View.Label.SetBackColor(Color.Green);
                    View.Label.SetForeColor(Color.White);
                    string message = status.Message;
                    // For a message M and a firmware version V, the label reads "M (V)"; with no
                    // version it stays M.
                    if (version != null)
                    {
                        message += " (" + version + ")";
                    }
                    View.Label.SetText(message);
                    break;
                case Comms.DeviceCommsStatus.OFFLINE_MODE:
                    View.Label.SetBackColor(Color.DodgerBlue);
                    View.Label.SetForeColor(Color.White);
                    break;
                case Comms.DeviceCommsStatus.OPENED:
                    View.Label.SetBackColor(Color.Goldenrod);
                    View.Label.SetForeColor(Color.Black);
                    break;
                case Comms.DeviceCommsStatus.CLOSED:
                    View.Label.SetBackColor(Color.Red);
                    View.Label.SetForeColor(Color.White);
                    break;
                case Comms.DeviceCommsStatus.WAITING_TO_RECONNECT:
                    View.Label.SetBackColor(Color.Gold);
                    View.Label.SetForeColor(Color.Black);
                    break;
            }
        }

        private void View_LabelClick(object sender, EventArgs e)
        {
            // Clicking the label repeats the same connect request that is made when the view
            // loads.
            Model.Connect();
        }

        private void View_Load(object sender, System.EventArgs e)
        {
            Model.Connect();
        }

        private void View_DropDownSelectionChangeCommited(object sender, EventArgs e)
        {

            // An item that is not an IDeviceChannel becomes null through the as cast, and the
            // model receives that null.
            Model.DeviceChannel = View.ComboBox.SelectedItem as Comms.Channels.IDeviceChannel;
        }

        private void View_DropDownShow(object sender, EventArgs e)
        {
            View.ComboBox.SetItems(Model.GetDevices().ToArray());
            View.ComboBox.SetSelectedItem(Model.DeviceChannel);
        }
    }
}
