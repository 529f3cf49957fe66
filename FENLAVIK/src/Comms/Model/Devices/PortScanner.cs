/*
 * Polls the system's serial port names on a one-shot timer and raises PortAvailable and
 * PortRemoved for names that appear or vanish between polls. Start clears the known set and arms
 * the timer. Each tick compares the current names with the known set, lets handlers cancel each
 * change, applies only the uncanceled ones, and re-arms the timer while discovery is on. Stop
 * clears the flag, so a tick already running stops raising events and does not re-arm.
 */
using FENLAVIK.ExtensionMethods.Generic;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Timers;

namespace FENLAVIK.Comms.Model.Devices
{

    public class PortScanner : IPortScanner
    {

        private static readonly double TIMEOUT_MS = 500;

        /// <summary>
        /// Volatile because the timer callback runs on a thread-pool thread and reads this flag
        /// while Start and Stop write it from another thread.
        /// </summary>
        private volatile bool discoveryEnabled = false;

        private ISet<string> SerialPorts { get; set; }

        private Timer Timer { get; set; }


        public event EventHandler<PortScannerEventArgs> PortAvailable;
        public event EventHandler<PortScannerEventArgs> PortRemoved;

        public PortScanner()
            : this(TIMEOUT_MS)
        {
        }

        public PortScanner(double timeoutMs)
        {
            // Initialize SerialPorts to an empty sorted set
            SerialPorts = new SortedSet<string>();

            // Initialize the timer
            Timer = new Timer();
            // One-shot: the tick handler re-arms in its finally block, so the next tick is
            // scheduled only after the previous poll ends.
            Timer.AutoReset = false;
            Timer.Interval = timeoutMs;
            Timer.Elapsed += OnTimerElapsed;
        }

        public void Start()
        {
            discoveryEnabled = true;
            // With the set empty, every port present at the first tick is reported as available.
            this.SerialPorts.Clear();
            Timer.Start();
        }

        public void Stop()
        {
            discoveryEnabled = false;
            Timer.Stop();
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                var currentPorts = new SortedSet<string>(); // A sorted set to maintain port name order
                currentPorts.UnionWith(SerialPort.GetPortNames()); // This refreshes the serialport list

                // Except is lazy and reads SerialPorts during the loops below, so changes are
                // staged in temporary lists and applied to the set only afterwards.
                var addPorts = currentPorts.Except(SerialPorts);
                var removePorts = SerialPorts.Except(currentPorts);

                var tmpAddPorts = new List<string>();
                var tmpRemovePorts = new List<string>();

                // Remove missing ports unless a PortRemoved handler cancels it
                foreach (var removePort in removePorts)
                {
                    if (!discoveryEnabled) break;

                    var e1 = new PortScannerEventArgs(removePort, false);
                    this.InvokeSafe(PortRemoved, this, e1);
                    // A canceled removal leaves the port in SerialPorts, so it is offered for
                    // removal again next tick; a canceled add likewise comes back.
                    if (!e1.Cancel)
                    {
                        tmpRemovePorts.Add(removePort);
                    }
                }

                // Add new ports unless a PortAvailable handler cancels it
                foreach (var addPort in addPorts)
                {
                    if (!discoveryEnabled) break;

                    var e1 = new PortScannerEventArgs(addPort, false);
                    this.InvokeSafe(PortAvailable, this, e1);
                    if (!e1.Cancel)
                    {
                        tmpAddPorts.Add(addPort);
                    }
                }

                foreach (var removePort in tmpRemovePorts)
                {
                    SerialPorts.Remove(removePort);
                }

                foreach (var addPort in tmpAddPorts)
                {
                    SerialPorts.Add(addPort);
                }
            }
            finally
            {
                // Re-enable the timer if it's still enabled
                if (this.discoveryEnabled)
                    Timer.Start();
            }
        }
    }

    public class PortScannerEventArgs : EventArgs
    {
        public string Port { get; private set; }
        public bool Cancel { get; set; }

        public PortScannerEventArgs(String port, bool cancel)
        {
            this.Port = port;
            this.Cancel = cancel;
        }
    }
}
