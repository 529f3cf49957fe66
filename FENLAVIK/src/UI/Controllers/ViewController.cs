using FENLAVIK.ExtensionMethods.UI;
using FENLAVIK.Log;
using FENLAVIK.Lib;
using FENLAVIK.Lib.XmlLayout;
using FENLAVIK.Models;
using FENLAVIK.Models.Events;
using FENLAVIK.UI.Component.Widgets.Histograms;
using FENLAVIK.UI.Forms;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using FENLAVIK.Controllers;

namespace FENLAVIK.UI.Controllers
{
    /// <summary>
    /// Menu strip that owns the dashboard tabs. Item i of Items and Tabs[i] refer to the same tab,
    /// so every add or remove has to keep the two lists in step.
    /// </summary>
    public class ViewController : MenuStrip
    {
        private static readonly ILogger Logger = LogRepository.Instance["Core"];

        private MainForm MainForm;
        private TabViewController currentTab;
        /// <summary>
        /// Index of the last opened tab. It is kept across layout reloads so the same tab can be
        /// reopened, and -1 means no tab has been opened yet.
        /// </summary>
        private int currTabIdx = -1;
        private ILocationGenerator LocationGenerator { get; set; } = new LocationGenerator();

        public const int DEFAULT_LOC_X = 200;
        public const int DEFAULT_LOC_Y = 50;

        // some default widget sizes
        public static readonly Size DEFAULT_DRIVER_WIDGET_SIZE = new Size(400, 400);
        public static readonly Size DEFAULT_DIGITAL_READ_WIDGET_SIZE = new Size(181, 70);
        public static readonly Size DEFAULT_GAUGE_WIDGET_SIZE = new Size(250, 250);
        public static readonly Size DEFAULT_1D_TABLE_WIDGET_SIZE = new Size(633, 412);
        public static readonly Size DEFAULT_2D_TABLE_WIDGET_SIZE = new Size(800, 437);

        private List<TabViewController> Tabs = new List<TabViewController>();
        private System.Windows.Forms.Timer UITimer = null;
        /// <summary>
        /// Protocol events can arrive on another thread, so they are queued here and only applied
        /// to widgets on the UI thread by the timer tick.
        /// </summary>
        private ConcurrentQueue<DataModelChangedEventArgs> DataUpdateEvents = new ConcurrentQueue<DataModelChangedEventArgs>();
        /// <summary>
        /// A single window is reused for every blocking message, so repeated reconnect attempts
        /// update one dialog rather than stacking new ones.
        /// </summary>
        private MessageWindow BlockingMessage { get; set; } = new MessageWindow("", "");

        public ViewController()
        {
            // when we start, no tab selected.
        }

        /// <summary>
        /// Close all opened widgets and clear the view in preparation for loading widgets from the layout file
        /// </summary>
        private void ResetView()
        {
            // ClearScreen indexes Items by the current tab's position, so it has to run before
            // Tabs and Items are emptied.
            ClearScreen();
            Tabs.Clear();
            Items.Clear();
            currentTab = null;
        }

        /// <summary>
        /// Load the specified widget into the currently selected tab. Used by the 'Add New Widget' main menu
        /// </summary>
        public void LoadWidgetInTab(DataModel dataModel, WidgetTypes widgetType)
        {
            if (currentTab == null) return;
            if (dataModel == null) return;

            var widgetSize = dataModel.DefaultWidgetSize(widgetType);
            // The area is anchored at 0,0, so the location generator works in display-area
            // coordinates, the same ones used by widget Location.
            var viewRect = new Rectangle(new Point(0, 0), MainForm.WidgetDisplayAreaSize());
            var desiredRect = new Rectangle(new Point(0, 0), widgetSize);
            var existingRect = new List<Rectangle>();

            // get a correct position of the new widget where the added widget would not overlap existing widgets nor be outside the widget area
            foreach (var existingWidget in currentTab.Widgets)
            {
                // Entries with no created control take up no space and are left out of the overlap
                // check.
                if (existingWidget.Widget != null)
                {
                    existingRect.Add(new Rectangle(existingWidget.Widget.Location, existingWidget.Widget.Size));
                }
            }
            var loc = LocationGenerator.GetLocation(viewRect, existingRect, desiredRect);

            int decimalPlaces = 0;
            // Data link readouts start with 2 decimal places and every other model starts with 0.
            if (dataModel is DataLinkModel)
            {
                decimalPlaces = 2;
            }

            List<DataChannel> dataMultiChannels = null; // 2+ data channels supported at the moment by MultiDigitalReadOut only
            if (widgetType == WidgetTypes.MultiDigitalReadOut)
            {
                dataMultiChannels = new List<DataChannel>();
                // A multi-channel readout begins with just one channel, the chosen model, using
                // the same decimal places as the widget.
                dataMultiChannels.Add(new DataChannel { DataId = dataModel.Id, DecimalPlaces = decimalPlaces});
            }
            WidgetStruct widget = currentTab.AddNewWidget(widgetType, loc.X, loc.Y, widgetSize.Width, widgetSize.Height, dataModel.Id, decimalPlaces, dataMultiChannels);

            currentTab.LoadWidget(widget);
        }

        /// <summary>
        /// Load the specified widget into the currently selected tab. Used by the 'Duplicate Widget' action
        /// </summary>
        public void LoadWidgetInTab(WidgetStruct widgetStruct)
        {
            if (currentTab != null)
            {
                WidgetStruct widget = currentTab.AddNewWidget(widgetStruct);
                currentTab.LoadWidget(widget);
            }
        }

        /// <summary>
        /// This function loads the layout from the layout file and adds corresponding tabs with widgets.
        /// This function uses an Invoke to access the MainForm.UILayout object.
        /// </summary>
        public void LoadUILayout(MainForm sender)
        {
            // The layout rebuild touches controls, so it is marshalled onto the UI thread when
            // called from another one.
            this.InvokeIfRequired(() => _LoadUILayout(sender));
        }

        private void _LoadUILayout(MainForm sender)
        {
            ResetView();

            MainForm = sender;
            this.BackColor = Theme.TabBaseColor;

            Layout xmlCfg = LayoutHelper.LoadLayout(ApplicationModel.GetInst().UILayoutFile);

            // A layout with no tab items gives a length of 0, so no tabs are built and Items.Count
            // - 1 is -1 below.
            for (int xmlCfgTabIndx = 0, xmlCfgTabLen = (xmlCfg.Items == null ? 0 : xmlCfg.Items.Length); xmlCfgTabIndx < xmlCfgTabLen; ++xmlCfgTabIndx)
            {
                // Check for the display tag (nutty, yes, correct, yes)
                Boolean.TryParse(xmlCfg.Items[xmlCfgTabIndx].Display, out bool display);
                // A Display value that is missing or not a boolean fails TryParse, which leaves
                // display false, so the tab is skipped.
                if (display)
                {
                    string tabName = xmlCfg.Items[xmlCfgTabIndx].Name;
                    Tabs.Add(new TabViewController(MainForm, ApplicationModel.GetInst().ECUDataModel, xmlCfg.Items[xmlCfgTabIndx], ApplicationModel.GetInst().UILayoutFile));

                    // Add a new drop down menu to the MainForm referencing the new tab
                    ToolStripMenuItem TabToolStripItem = new ToolStripMenuItem(tabName);
                    TabToolStripItem.Click += new EventHandler(TabItemClicked);
                    TabToolStripItem.BackColor = Theme.TABBackColorGeneral;
                    TabToolStripItem.ForeColor = Theme.TABTextColor;
                    Items.Add(TabToolStripItem);
                }
            }

            // Open the Dash tab as default
            if (currTabIdx != -1 && currTabIdx < Items.Count - 1)
                OpenTab(currTabIdx);
            else
                OpenTab(0);

            // This subscribes again on every reload, so reloading the layout adds one more handler
            // each time.
            ApplicationModel.GetInst().ProtocolService.DataModelECUUpdateEvent += DataModelECUUpdateHandler;

            // re-start the UI timer
            if (UITimer != null && UITimer.Enabled)
            {
                // The old timer is only stopped. Its Tick handler stays attached, and a new timer
                // takes its place.
                UITimer.Stop();
            }
            UITimer = new System.Windows.Forms.Timer
            {
                Interval = 10 //milli seconds
            };
            UITimer.Tick += new System.EventHandler(RefreshWidgets);
            UITimer.Start();
        }

        private void AddNewTabToXML(string newTabName)
        {
            Layout xmlCfg = LayoutHelper.LoadLayout(ApplicationModel.GetInst().UILayoutFile);

            if (xmlCfg.Items == null)
                xmlCfg.Items = new LayoutTab[] { };

            var LayoutTabs = xmlCfg.Items.ToList();
            LayoutTabs.Add(new LayoutTab
            {
                Name = newTabName,
                Widget = new LayoutTabWidget[] { }
            });

            xmlCfg.Items = LayoutTabs.ToArray();

            XmlHelper.CreateXML(xmlCfg, ApplicationModel.GetInst().UILayoutFile);
        }

        /// <summary>
        /// Called by the "New Tab" main menu button when clicked
        /// </summary>
        private void NewTabItemClicked(object sender, EventArgs e)
        {
            // Get the name of the tab
            var tabName = Microsoft.VisualBasic.Interaction.InputBox("If new tabs are not saved after closing FENLAVIK, please run the application as 'Administrator'\n\nEnter new tab's name:", "New Tab");

            // Cancelling the InputBox also gives an empty string, so cancel and a blank name are
            // treated the same way.
            if (tabName == "")
                return;

            // Add the tab to the XML file..
            AddNewTabToXML(tabName);

            TabViewController tab = new TabViewController(MainForm, ApplicationModel.GetInst().ECUDataModel, tabName, ApplicationModel.GetInst().UILayoutFile);
            Tabs.Add(tab);

            // Add a new drop down menu to the MainForm referencing the new tab
            ToolStripMenuItem TabToolStripItem = new ToolStripMenuItem(tab.DisplayName);
            TabToolStripItem.Click += new EventHandler(TabItemClicked);
            TabToolStripItem.BackColor = Theme.TABBackColorGeneral;
            TabToolStripItem.ForeColor = Theme.TABTextColor;

            //Remove the NewTab Plus button
            var OldNewTabButton = Items[Items.Count - 1];
            Items.Remove(OldNewTabButton);
            //Insert the new tab name button
            Items.Add(TabToolStripItem);
            //Insert the back button
            var NewIndex = Items.Add(OldNewTabButton);

            // Items.Add returns the index of the button, so NewIndex - 1 is the index of the tab
            // that was just inserted.
            OpenTab(NewIndex - 1);
        }


        /// <summary>
        ///  Called When a "Tab Menu Strip Item" is clicked, used to find
        ///  the correct tab to open in base of the clicked tab menu drop down.
        /// </summary>
        private void TabItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            for (int i = 0; i < Tabs.Count; ++i)
            {
                // Tabs are matched by display name, so when two tabs share a name each match is
                // opened in turn and the last one ends up shown.
                if (item.Text == Tabs[i].DisplayName)
                {
                    OpenTab(i);
                }
            }
        }

        /// <summary>
        ///  Closes FENLAVIK and safety shuts off the protocol service.
        /// </summary>
        public void RequestAppClose()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    ApplicationModel.GetInst().RequestCloseApp();

                    ApplicationModel.GetInst().ProtocolService.Close();
                    ClearScreen();
                    Application.Exit();
                }));
                return;
            }

            ApplicationModel.GetInst().RequestCloseApp();
            ApplicationModel.GetInst().ProtocolService.Close();
            ClearScreen();
            Application.Exit();
        }

        /// <summary>
        /// Displays a dialogbox asking the user if they want to go offline
        /// </summary>
        /// <returns>true "YES" : false "NO"</returns>
        public bool SwitchToOfflineModeQ()
        {
            if (MessageBox.Show(Strings.SwitchToOfflineModeQuestion, "Offline Mode", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                return true; // yes, switch to offline mode
            }
            return false; // no, remain in online mode
        }

        /// <summary>
        /// Clear the current open tab's widgets from the view.
        /// </summary>
        public void ClearScreen()
        {
            if (currentTab != null)
            {
                currentTab.CloseWidgets();
                // This uses the tab's position in Tabs as an index into Items, which depends on
                // the two lists being aligned.
                Items[Tabs.IndexOf(currentTab)].BackColor = Theme.TABBackColorGeneral;
                currentTab = null;
            }
        }

        private void OpenTab(int idx)
        {
            // A negative idx passes this check and would then fail when indexing the lists.
            if (Items == null || Items.Count <= idx)
            {
                Logger.LogInfo("{0}:{1}:No available Tab to draw.", nameof(ViewController), nameof(OpenTab));
                return;
            }

            // The previous tab's widgets are closed and its menu colour is reset before the new
            // tab is marked active.
            ClearScreen();

            Items[idx].BackColor = Theme.TABBackColorActive;

            Logger.LogInfo("{0}:{1}:Tab [" + Tabs[idx].DisplayName + "] is being drawn.", nameof(ViewController), nameof(OpenTab));

            // Set the current tab
            currTabIdx = idx;
            currentTab = Tabs[idx];
            currentTab.DisplayWidgets();
        }

        /// <summary>
        /// Set the value being displayed on the autotune indicator on the view
        /// </summary>
        public void AutotuneStatusChanged(bool enabled)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    _AutotuneStatusChanged(enabled);
                }));
                return;
            }

            _AutotuneStatusChanged(enabled);
        }

        /// <summary>
        /// Do not call this method manually, call AutotuneStatusChanged
        /// </summary>
        private void _AutotuneStatusChanged(bool enabled)
        {
            if (enabled)
            {
                // When autotune is disabled only the colour changes, so the "Autotune" text stays
                // on the indicator.
                ApplicationModel.GetInst().MainFormRef.AutotuneStatus.BackColor = Theme.AutotuneStatusStripStartedBackColor;
                ApplicationModel.GetInst().MainFormRef.AutotuneStatus.Text = "Autotune";
            }
            else
            {
                ApplicationModel.GetInst().MainFormRef.AutotuneStatus.BackColor = Theme.AutotuneStatusStripStoppedBackColor;
            }
        }


        /// <summary>
        /// Set the value being displayed on the powercycled indicator on the view
        /// </summary>
        public void PowerCycleRequired(bool yes)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    _PowerCycleRequired(yes);
                }));
                return;
            }

            _PowerCycleRequired(yes);
        }

        private void _PowerCycleRequired(bool yes)
        {
            if (yes)
            {
                ApplicationModel.GetInst().MainFormRef.PowerCycleRequiredStatus.BackColor = Theme.PowerCycleRequiredStatusStripBackColor;
                ApplicationModel.GetInst().MainFormRef.PowerCycleRequiredStatus.Text = "Powercycle Required";
            }
            else
            {
                ApplicationModel.GetInst().MainFormRef.PowerCycleRequiredStatus.BackColor = Theme.PowerCycleNotRequiredStatusStripBackColor;
                ApplicationModel.GetInst().MainFormRef.PowerCycleRequiredStatus.Text = "";
            }
        }


        /// <summary>
        /// Once the injector warning has been shown, this flag stays false for the rest of the
        /// session, so the popup appears once. The status strip still updates every time.
        /// </summary>
        private bool ShowInjMaxErrors = true;
        /// <summary>
        /// Set the value being displayed on the injmax indicator on the view
        /// </summary>
        public void InjectorsMaxed(bool yes)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    _InjectorsMaxed(yes);
                }));
                return;
            }

            _InjectorsMaxed(yes);
        }

        private void _InjectorsMaxed(bool yes)
        {
            if (yes && ShowInjMaxErrors)
            {
                MessageWindow message = new MessageWindow("Danger! Injectors over maximum duty", "The injectors are being driven above the specified maximum duty\n\nThis is unsafe and might damage the engine.");
                message.Show();
                ShowInjMaxErrors = false;
            }

            if (yes)
            {
                ApplicationModel.GetInst().MainFormRef.InjMaxStatus.BackColor = Theme.InjectorsMaxedStatusStripBackColor;
                ApplicationModel.GetInst().MainFormRef.InjMaxStatus.Text = "Injectors Maxed";
            }
            else
            {
                ApplicationModel.GetInst().MainFormRef.InjMaxStatus.BackColor = Theme.InjectorsNOTMaxedStatusStripBackColor;
                ApplicationModel.GetInst().MainFormRef.InjMaxStatus.Text = "";
            }
        }

        /// <summary>
        /// Called inside ProtocolService when ECU-FENLAVIK communication is lost.
        /// Displays the reconnect message to the user; UserWantsToStopReconnect is called
        /// if the operator closes it to stop reconnect attempts
        /// </summary>
        public void StartingReconnectAttempt(int currAttempt, int totalAttempts, EventHandler UserWantsToStopReconnect)
        {
            DisplayBlockingMessage("Reconnecting...", $"Attempting Reconnect {currAttempt}/{totalAttempts}\n\n\n(You can close this box and save your calibration from the 'File' menu)", UserWantsToStopReconnect);
        }

        /// <summary>
        /// Called inside ProtocolService when the user requests to stop reconnect attempts
        /// </summary>
        public void StoppingReconnectAttempts()
        {
            HideBlockingMessage();
        }

        /// <summary>
        /// Calls update on all the widgets associated with a datamodel in the UI
        /// (used when a datamodel is wiritten to in 2d widget scaling)
        /// </summary>
        public void RefreshWidgetsForModel(DataModel model)
        {
            if (currentTab == null) return;

            // getWidgets is called with a model id, so only widgets bound to this model are
            // refreshed, and they are refreshed immediately rather than through the queue.
            List<WidgetStruct> widgets = currentTab.getWidgets(model.Id);
            foreach (var widget in widgets)
            {
                if (widget != null && widget.Widget != null)
                    widget.Widget.OnWidgetRefresh(new DataModelChangedEventArgs(OperationStatus.Success, model.Id, model));
            }
        }

        /// <summary>
        /// Calls refresh on UI widgets
        /// </summary>
        private void RefreshWidgets(object myObject, EventArgs evs)
        {
            // With nothing queued the whole tick is skipped, including the periodic refresh of
            // SingleValue and TwoDView widgets further down.
            if (DataUpdateEvents.Count == 0 || currentTab == null)
                return;

            // Everything queued up to this moment is applied in arrival order, so widgets bound to
            // the same data see updates in the order they were produced.
            while (DataUpdateEvents.TryDequeue(out var currDataModelEvent))
            {
                List<WidgetStruct> widgets = currentTab.getWidgets(currDataModelEvent.Id);
                foreach (var widget in widgets)
                {
                    if (widget != null && widget.Widget != null)
                        widget.Widget.OnWidgetRefresh(currDataModelEvent);
                }
            }

            // These two widget types are refreshed on every drained tick with empty event args,
            // separately from any data event bound to them.
            foreach (var widget in currentTab.Widgets)
            {
                if (widget.Widget != null)
                    if (widget.MyType == WidgetTypes.SingleValue || widget.MyType == WidgetTypes.TwoDView)
                        widget.Widget.OnWidgetRefresh(new DataModelChangedEventArgs());
            }
        }

        /// <summary>
        /// updates current screens's widgets to match the new settings specified
        /// in the options dialog
        /// </summary>
        public void UpdateGridSnapSettings(bool locationSnap, bool resizeSnap, int gridSize)
        {
            if (currentTab == null) return;

            foreach (var widget in currentTab.Widgets)
            {
                if (widget.Widget != null)
                {
                    widget.Widget.GridSize = gridSize;
                    widget.Widget.LocationGridSnap = locationSnap;
                    widget.Widget.ResizeGridSnap = resizeSnap;
                }
            }
        }

        /// <summary>
        /// Update the current tab's histogram tims frame with the new time frame.
        /// </summary>
        public void UpdateHistogramsTimeFrame(TimeFrame timeFrame)
        {
            if (currentTab == null) return;

            foreach (var widget in currentTab.Widgets)
            {
                if (widget.Widget != null && widget.MyType == WidgetTypes.DigitalReadOutHistogram)
                {
                    ((DigitalReadoutHistogram)widget.Widget).TimeFrame = timeFrame;
                }
            }
        }

        /// <summary>
        /// EventHandler for when the model has been updated, pokes the appropriate
        /// widget to have it refresh its displayed data
        /// </summary>
        private void DataModelECUUpdateHandler(object sender, List<DataModelChangedEventArgs> events)
        {
            // Events that arrive while no tab is open are dropped rather than queued, so the queue
            // does not grow without a reader.
            if (currentTab == null) return;

            foreach (var e in events)
            {
                DataUpdateEvents.Enqueue(e);
            }
        }

        /// <summary>
        /// Display some kind of critical error to the user and log it
        /// </summary>
        /// <param name="message"></param>
        private delegate void DisplayCriticalErrorDelegate(string message);
        public void DisplayCriticalError(string message)
        {
            if (this.InvokeRequired)
            {
                DisplayCriticalErrorDelegate d = new DisplayCriticalErrorDelegate(_DisplayCriticalError);
                this.Invoke(d, new object[] { message });
            }
            else
            {
                _DisplayCriticalError(message);
            }
        }
        /// <summary>
        /// Display some kind of critical error to the user and log it
        /// </summary>
        private void _DisplayCriticalError(string message)
        {
            MessageBox.Show(Strings.Failure + "\n" + message + "\n" + Strings.GenericErrorLogMessage, "Initialization");
            Logger.LogCritical("{0}:{1}: Display critical message: {2}", nameof(ViewController), nameof(_DisplayCriticalError), message);
            // This ends the process with exit code 0 once the user has dismissed the box, so any
            // code after the call never runs.
            Environment.Exit(0);
        }

        /// <summary>
        /// Display some kind of non critical error to the user and log it
        /// </summary>
        public void DisplayNonCriticalError(string message)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(delegate
                {
                    _DisplayNonCriticalError(message);
                }));
                return;
            }
            _DisplayNonCriticalError(message);
        }
        /// <summary>
        /// Display some kind of non critical error to the user and log it
        /// </summary>
        private void _DisplayNonCriticalError(string message)
        {
            MessageBox.Show(message, "Error");
            Logger.LogError("{0}:{1}:Display message: {2}", nameof(ViewController), nameof(_DisplayNonCriticalError), message);
        }

        public void DisplayBlockingMessage(string title, string message, EventHandler OnUserFormClosing)
        {
            MethodInvoker action = new MethodInvoker(() =>
            {
                // Handlers are added on every call and only removed by HideBlockingMessage, so
                // repeated reconnect attempts pile up subscriptions until then.
                BlockingMessage.UserCloseEvent += OnUserFormClosing;

                BlockingMessage.ChangeText(title, message);
                // ShowDialog is called only when the window is hidden, because calling it on a
                // window that is already visible would throw. Later calls just change the text of
                // the dialog already open.
                if (!BlockingMessage.Visible)
                {
                    // ShowDialog blocks until the dialog closes, so the log line after it is
                    // written only once the dialog has closed.
                    BlockingMessage.ShowDialog();
                    Logger.LogVerbose("{0}:{1}:Showing the Dialog.", nameof(ViewController), nameof(DisplayBlockingMessage));
                }

                Logger.LogVerbose("{0}:{1}:Displaying message:{2}", nameof(ViewController), nameof(DisplayBlockingMessage), message);
            });

            if (BlockingMessage.InvokeRequired)
                BlockingMessage.Invoke(action);
            else
                action.Invoke();
        }

        public void HideBlockingMessage()
        {
            MethodInvoker action = new MethodInvoker(() =>
            {
                // Close handlers are cleared before hiding, so the next reconnect message starts
                // with only its own handler.
                BlockingMessage.ClearUserCloseEvents();

                BlockingMessage.Hide();
                Logger.LogVerbose("{0}:{1}:Closing the Dialog.", nameof(ViewController), nameof(HideBlockingMessage));
            });

            if (BlockingMessage.InvokeRequired)
                BlockingMessage.Invoke(action);
            else
                action.Invoke();
        }
    }
}
