/*
 * ProtocolService stands between the application and a single active device channel, through which
 * every outgoing request is sent and whose status and frame events are re-raised to subscribers.
 * It starts on an offline channel, and ConnectTo swaps channels by disconnecting and unhooking the
 * old one, saving the new device id to settings and hooking the new one. Two channel references
 * are kept: DeviceChannel is the one in use, and SelectedDeviceChannel is the chosen one that
 * Connect opens. Data model and calibration loading is done by a ProtocolServiceMessageHandler
 * built in the constructor; its events are forwarded here, and DeviceDataModel is updated whenever
 * a load ends.
 */
using FENLAVIK.Comms.Channels;
using FENLAVIK.Comms.Messages;
using FENLAVIK.Comms.Messages.Enumerations.Status;
using FENLAVIK.Comms.Messages.FirmwareUpdate;
using FENLAVIK.Comms.Messages.Reporting;
using FENLAVIK.ExtensionMethods.Generic;
using FENLAVIK.Managers;
using FENLAVIK.Models;
using FENLAVIK.Models.Firmware;
using FENLAVIK.Properties;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Threading;

namespace FENLAVIK.Comms
{
    public class ProtocolService
    {
        /*
        Messages max payload size.

        Sample value for the transfer rate is approximately 20% higher than the actual transfer rate. Effective transferring rate will vary depending on wire speed,
        transfer time, delays, IO errors, etc.
        Data transfer rate tested with a J2534 device on CAN at 500 kbit/s I got the following payload / time results:

        Bytes/Seconds Bytes/Second
        128/1 218  Max tested payload transfer request rate (Make sure that the delay between messages is sufficient to accommodate any potential errors and sent-confirmations)
        128/2 109
        256/1 435  Max recommended. More bytes/second transferred with a slight increase in time required.
        256/2 218
        512/1 853
        512/2 426
        512/4 213  Min recommended. Less data transferred but faster time required.
        1024/10 102
        1024/20 51  Min tested payload transfer request rate (Failure on testing side due to long delays and errors)
        */
        public const int OPTIMUM_PAYLOAD_SIZE = 512;

        /// <summary>
        /// One static logger under the "Core" key is shared by all instances and used for channel
        /// switches and event dispatch errors.
        /// </summary>
        private static ILogger Logger = LogRepository.Instance["Core"];

        public const int ECU_FREQ_MS = 100; //100ms, 10Hz

        /// <summary>
        /// Raised by OnDeviceStatusChanged, which is only hooked to the current DeviceChannel, so
        /// status changes from a channel that has been swapped out are not forwarded.
        /// </summary>
        public event EventHandler<DeviceStatus> DeviceStatusChanged;

        //Pub-sub to notify of all received messages.
        public event EventHandler<Messages.MessageFrame> MessageFrameReceived;

        //Pub-sub to notify of all sent messages.
        public event EventHandler<Messages.MessageFrame> MessageFrameSent;

        /// <summary>
        /// All sends and counters go through this channel. It is set to the offline channel in the
        /// constructor and replaced only in ConnectTo, so it is not null once construction
        /// finishes.
        /// </summary>
        private IDeviceChannel DeviceChannel { get; set; }

        public string PortName => DeviceChannel.DeviceId;

        /// <summary>
        /// Kept as a single instance so Offline() always hands ConnectTo the same object, letting
        /// its Equals check see it as current when already offline.
        /// </summary>
        private IDeviceChannel OfflineDeviceChannel { get; set; }

        private IDeviceChannel selectedDeviceChannel;
        /// <summary>
        /// The device the user chose, which can differ from DeviceChannel until ConnectTo runs;
        /// Connect() opens this one.
        /// </summary>
        private IDeviceChannel SelectedDeviceChannel
        {
            get => selectedDeviceChannel;
            set
            {
                // A null value is ignored, and assigning the current channel again raises no
                // event, so ConnectTo can set it on every call without repeated notifications.
                if (value != null && !value.Equals(selectedDeviceChannel))
                {
                    selectedDeviceChannel = value;
                    this.InvokeSafe(SelectedDeviceChannelChanged, this, selectedDeviceChannel);
                }
            }
        }
        public event EventHandler<IDeviceChannel> SelectedDeviceChannelChanged;

        /// <summary>
        /// Both counts come from whichever channel is current, so they change source when ConnectTo
        /// swaps channels.
        /// </summary>
        public int SentMessageCount => this.DeviceChannel.SentMessageCount;
        public int ReceivedMessageCount => this.DeviceChannel.ReceivedMessageCount;

        //Device Data Model Event Handling Forwarding
        private ProtocolServiceMessageHandler ProtocolServiceResponseHandler { get; set; }

        public event EventHandler<int> DataModelLoadStarted;
        public event EventHandler<Tuple<int, int>> DataModelLoadProgress;
        public event EventHandler<Tuple<int, DeviceDataModel>> DataModelLoadEnded;
        public event EventHandler<Tuple<MessageFrame, DeviceDataModel>> DataModelLoadError;
        public event EventHandler<DeviceDataInformationModel> DataModelNotFound;


        // Device Calibration Event Handling Forwardinging
        public event EventHandler<int> CalibrationLoadStarted;
        public event EventHandler<Tuple<int, int>> CalibrationLoadProgress;
        public event EventHandler<Tuple<int, DeviceDataModel>> CalibrationLoadEnded;
        public event EventHandler<Tuple<MessageFrame, DeviceDataModel>> CalibrationLoadError;


        /// <summary>
        /// Set only by the data model and calibration load-ended handlers, so it stays null until
        /// the first load finishes.
        /// </summary>
        public DeviceDataModel DeviceDataModel { get; private set; }
        public IApplicationModel ApplicationModel { get; private set; }
        public IDEFFileManager DEFFileManager { get; private set; }
        /// <summary>
        /// Taken from the message handler on each read rather than held here.
        /// </summary>
        public RollingCSVWriter CSVWriter => ProtocolServiceResponseHandler.CSVWriter;

        /// <summary>
        /// The DEF file manager is created first because the message handler takes it, and the
        /// handler exists before its events are subscribed. Building the offline channel last means
        /// DeviceChannel is never null for IsConnected, PortName or the send methods.
        /// </summary>
        public ProtocolService(IApplicationModel applicationModel)
        {
            ApplicationModel = applicationModel;

            //Create definition file manager to look for DEF files.
            DEFFileManager = new DEFFileManager(this, ApplicationModel.ResourcesModel);

            //Create protocol service handler
            ProtocolServiceResponseHandler = new ProtocolServiceMessageHandler(this, DEFFileManager, ApplicationModel);

            //Forward Device Data Model Request Processing Events
            this.ProtocolServiceResponseHandler.DataModelLoadStarted += DataModelLoadStartedEvent;
            this.ProtocolServiceResponseHandler.DataModelLoadProgress += DataModelLoadProgressEvent;
            this.ProtocolServiceResponseHandler.DataModelLoadEnded += DataModelLoadEndedEvent;
            this.ProtocolServiceResponseHandler.DataModelLoadError += DataModelLoadErrorEvent;
            this.ProtocolServiceResponseHandler.DataModelNotFound += DataModelNotFoundEvent;

            // Forward _Device Calibration Processing _Events
            this.ProtocolServiceResponseHandler.CalibrationLoadStarted += CalibrationLoadStartedEvent;
            this.ProtocolServiceResponseHandler.CalibrationLoadProgress += CalibrationLoadProgressEvent;
            this.ProtocolServiceResponseHandler.CalibrationLoadEnded += CalibrationLoadEndedEvent;
            this.ProtocolServiceResponseHandler.CalibrationLoadError += CalibrationLoadErrorEvent;

            //Start on the offline channel
            OfflineDeviceChannel = new OfflineDeviceChannel();
            // Both references start on the offline channel, so the first ConnectTo to a real
            // device goes down the swap path and unhooks these handlers.
            DeviceChannel = OfflineDeviceChannel;
            SelectedDeviceChannel = OfflineDeviceChannel;

            //Hook to its connection and message frame sent/received events.
            DeviceChannel.DeviceStatusChanged += OnDeviceStatusChanged;
            DeviceChannel.MessageFrameReceived += MessageFrameReceivedForward;
            DeviceChannel.MessageFrameSent += MessageFrameSentForward;
        }

        //Device Data Model Event Forwarding
        private void DataModelNotFoundEvent(object sender, DeviceDataInformationModel e)
        {
            this.InvokeSafe(DataModelNotFound, sender, e);
        }

        private void DataModelLoadStartedEvent(object sender, int e)
        {
            this.InvokeSafe(DataModelLoadStarted, sender, e);
        }

        private void DataModelLoadProgressEvent(object sender, Tuple<int, int> e)
        {
            this.InvokeSafe(DataModelLoadProgress, sender, e);
        }

        private void DataModelLoadEndedEvent(object sender, Tuple<int, DeviceDataModel> e)
        {
            // The model is stored before the event is forwarded, so subscribers reading
            // DeviceDataModel inside their handler already see the new one.
            DeviceDataModel = e.Item2;
            this.InvokeSafe(DataModelLoadEnded, sender, e);
        }

        private void DataModelLoadErrorEvent(object sender, Tuple<MessageFrame, DeviceDataModel> e)
        {
            this.InvokeSafe(DataModelLoadError, sender, e);
        }

        //Device Calibration Event Forwarding
        private void CalibrationLoadStartedEvent(object sender, int e)
        {
            this.InvokeSafe(CalibrationLoadStarted, sender, e);
        }

        private void CalibrationLoadProgressEvent(object sender, Tuple<int, int> e)
        {
            this.InvokeSafe(CalibrationLoadProgress, sender, e);
        }

        private void CalibrationLoadEndedEvent(object sender, Tuple<int, DeviceDataModel> e)
        {
            // Stored before forwarding for the same reason as the data model load; a finished
            // calibration load replaces the current DeviceDataModel.
            DeviceDataModel = e.Item2;
            this.InvokeSafe(CalibrationLoadEnded, sender, e);
        }

        private void CalibrationLoadErrorEvent(object sender, Tuple<MessageFrame, DeviceDataModel> e)
        {
            this.InvokeSafe(CalibrationLoadError, sender, e);
        }

        public void LoadCalibration(DeviceDataModel calibrationDataModel)
        {
            // The handler does the loading and reports through the Calibration* events forwarded
            // above.
            this.ProtocolServiceResponseHandler.LoadCalibration(calibrationDataModel);
        }

        //Firmware Update Initiation
        public void StartFirmwareUpdate(FWImageFile fwImageFile)
        {
            // The request is built from the image file and sent on the current channel; the
            // returned wrapper is dropped.
            StartFWUpdateRequest startFWUpdateRequest = new StartFWUpdateRequest(fwImageFile);
            SendMessageFrame(startFWUpdateRequest);
        }

        public void StopFirmwareUpdate()
        {
            // Stopping is signalled by sending a status report with Failure status, not a separate
            // stop request.
            StatusReportResponse set = new StatusReportResponse(MessageStatus.Failure);
            SendMessageFrame(set);
        }

        public void EnterBootloaderMode()
        {
            EnterBLModeRequest set = new EnterBLModeRequest();
            SendMessageFrame(set);
        }

        //Data Reporting and Logging
        public void SetReportingState(bool enabled)
        {
            // The enabled flag goes into a SetStateRequest sent on the current channel.
            SetStateRequest set = new SetStateRequest(enabled);
            SendMessageFrame(set);
        }

        public Boolean IsConnected()
        {
            // Reads the channel's own DeviceCommsStatus, whereas Connect() checks
            // ApplicationModel.DeviceStatus.
            return this.DeviceChannel.DeviceStatus.DeviceCommsStatus == DeviceCommsStatus.CONNECTED;
        }

        private void OnDeviceStatusChanged(object sender, DeviceStatus e)
        {
            // Invoked directly, without the try/catch used for frame events, so an exception
            // thrown by a subscriber goes back to the channel that raised the status change.
            DeviceStatusChanged?.Invoke(sender, e);
        }

        public void EnableDeviceChannelTimeout()
        {
            // Timeout handling belongs to the current channel, so after ConnectTo switches
            // channels this must be called again for the new one.
            DeviceChannel.EnableTimeout();
        }

        public void DisableDeviceChannelTimeout()
        {
            DeviceChannel.DisableTimeout();
        }

        public List<IDeviceChannel>
            GetDevices()
        {
            // Only serial port devices are listed, and each call builds a new list of channel
            // objects.
            List<IDeviceChannel> devices = new List<IDeviceChannel>();
            devices.AddRange(SerialPortDeviceChannel.GetDevices());
            return devices;
        }

        public IDeviceChannel GetDevice(string deviceId)
        {
            // Linear search returning the first device whose DeviceId matches with case-sensitive
            // string equality, or null when none matches, including when deviceId is null.
            IDeviceChannel deviceChannel = null;
            List<IDeviceChannel> devices = GetDevices();
            foreach (IDeviceChannel device in devices)
            {
                if (device.DeviceId.Equals(deviceId))
                {
                    deviceChannel = device;
                    break;
                }
            }
            return deviceChannel;
        }

        //Gets the Last PortName From Settings
        public IDeviceChannel GetDefault()
        {
            // LastPortName is written by ConnectTo, so this returns null when the last used port
            // is not present now.
            return GetDevice(Settings.Default.LastPortName);
        }

        //Selects the device and reconnects to it if a channel is open
        public void SetSelectedDevice(IDeviceChannel device)
        {
            // A null device is ignored. It reconnects at once only when the current channel is
            // OPENED or WAITING_TO_RECONNECT; otherwise it just records the choice for the next
            // Connect().
            if (device != null)
            {
                SelectedDeviceChannel = device;
                if (DeviceChannel.DeviceStatus == DeviceStatus.OPENED ||
                    DeviceChannel.DeviceStatus == DeviceStatus.WAITING_TO_RECONNECT)
                {
                    ConnectTo(device);
                }
            }
        }

        //Connect
        public void Offline()
        {
            // Going through ConnectTo also saves the offline channel's DeviceId as LastPortName.
            ConnectTo(OfflineDeviceChannel);
        }

        public void Connect()
        {
            // The call is skipped when the application already reports CONNECTED, OPENED or
            // WAITING_TO_RECONNECT, so repeated calls do not reopen an active channel.
            if (ApplicationModel.DeviceStatus != DeviceStatus.CONNECTED &&
                ApplicationModel.DeviceStatus != DeviceStatus.OPENED &&
                ApplicationModel.DeviceStatus != DeviceStatus.WAITING_TO_RECONNECT)
            {
                ConnectTo(SelectedDeviceChannel);
            }
        }

        /// <summary>
        /// A null channel does nothing. For a different channel, the old one is closed and
        /// unhooked, the choice is saved and the new one hooked; in every non-null case Connect()
        /// is then called on the channel.
        /// </summary>
        public void ConnectTo(IDeviceChannel channel)
        {
            if (channel != null)
            {
                //If connecting to a different device another than the one already opened.
                if (!DeviceChannel.Equals(channel))
                {
                    // The old channel is disconnected while its handlers are still attached, so
                    // any status change it raises during Disconnect still reaches
                    // DeviceStatusChanged before unhooking.
                    Logger.LogInfo("{0}:{1}:Closing channel [{2}].", nameof(ProtocolService), nameof(ConnectTo), DeviceChannel.DeviceId);
                    //If port is open, close it.
                    DeviceChannel.Disconnect();
                    //Unhook handlers
                    DeviceChannel.DeviceStatusChanged -= OnDeviceStatusChanged;
                    // Unhooking stops late events from the old channel reaching subscribers and
                    // keeps handlers from being attached twice if that channel is used again.
                    DeviceChannel.MessageFrameReceived -= MessageFrameReceivedForward;
                    DeviceChannel.MessageFrameSent -= MessageFrameSentForward;
                    //Update Settings
                    Settings.Default.LastPortName = channel == null ? null : channel.DeviceId;
                    // Saved at once so GetDefault can find this device in later sessions.
                    Settings.Default.Save();

                    Logger.LogInfo("{0}:{1}:Opening channel [{2}].", nameof(ProtocolService), nameof(ConnectTo), channel.ToString());

                    //Update device channel to use
                    DeviceChannel = channel;

                    //Hook to new device channel events
                    DeviceChannel.DeviceStatusChanged += OnDeviceStatusChanged;
                    // Hooked before Connect() below, so status changes raised while connecting are
                    // forwarded.
                    DeviceChannel.MessageFrameReceived += MessageFrameReceivedForward;
                    DeviceChannel.MessageFrameSent += MessageFrameSentForward;
                }
                // Set in both branches so selection and active channel agree after any ConnectTo.
                SelectedDeviceChannel = channel;

                // Called even when the channel was already current, so ConnectTo on the open
                // channel asks it to connect again.
                DeviceChannel.Connect(); 
            }
        }

        public void Disconnect()
        {
            DeviceChannel.Disconnect();
        }

        //Forward to public event
        void MessageFrameReceivedForward(object sender, Messages.MessageFrame frame)
        {
            //Forward frame to all subscribers.
            try
            {
                // Exceptions from subscribers are caught and logged, so a failing handler does not
                // go back into the channel that delivered the frame.
                MessageFrameReceived?.Invoke(sender, frame);
            }
            catch (System.Exception exception)
            {
                Logger.LogError("{0}:{1}:Error dispatching MessageFrameReceived event. Exception: {2}", nameof(ProtocolService), nameof(MessageFrameReceivedForward), exception.ToString());
            }
        }

        //Forward to public event
        void MessageFrameSentForward(object sender, Messages.MessageFrame frame)
        {
            //Forward frame to all subscribers.
            try
            {
                // Guarded the same way as received frames, so a subscriber fault on a sent frame
                // is logged instead of reaching the channel's send path.
                MessageFrameSent?.Invoke(sender, frame); 
            }
            catch (System.Exception exception)
            {
                Logger.LogError("{0}:{1}:Error dispatching MessageFrameSent event. Exception: {2}", nameof(ProtocolService), nameof(MessageFrameSentForward), exception.ToString());
            }

        }

        public MessageFrameWrapper SendMessageFrame(MessageFrame msg)
        {
            // Sends on whichever channel is current, so frames sent while offline go to the
            // offline channel.
            return DeviceChannel.SendMessage(msg);
        }

        public List<MessageFrameWrapper> SendMessageFrames(List<MessageFrame> list)
        {
            // The whole list is passed to the channel in one call, and one wrapper per frame comes
            // back as a list.
            return DeviceChannel.SendMessages(list);
        }

        public List<MessageFrameWrapper> SendMessageFrames(List<MessageFrame> list, CancellationTokenSource cancellationTokenSource)
        {
            return DeviceChannel.SendMessages(list);
        }

        public EntityMessageResponse SendEntityMessageRequest(EntityMessageRequest msg)
        {
            // Unlike the frame methods, this returns the channel's entity response for the
            // request.
            return DeviceChannel.SendEntity(msg);
        }

        public List<MessageFrameWrapper> SendEntityMessageRequests(List<EntityMessageRequest> list)
        {
            return DeviceChannel.SendEntities(list);
        }

        public List<MessageFrameWrapper> SendEntityMessageRequests(List<EntityMessageRequest> list, CancellationTokenSource cancellationTokenSource)
        {
            // The token source is passed to the channel so that a batch in progress can be
            // cancelled.
            return DeviceChannel.SendEntities(list, cancellationTokenSource);
        }

        public DataModelEntityRequestCreator CreateEntityRequestCreator()
        {
            // Each call returns a new creator bound to this service.
            return new DataModelEntityRequestCreator(this);
        }
    }
}
