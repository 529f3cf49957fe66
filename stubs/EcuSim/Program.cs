// Stand-in for the engine control unit (ECU) that the program talks to over a serial line; no unit
// exists here. It opens a serial port (on Linux one end of a pty pair made by socat) and answers the
// program's protocol from a DEF file, so the program can connect, load and show live values.
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using FENLAVIK.IO;
using FENLAVIK.Models;

// The tests run the stand-in in their own process, on a stream instead of a serial port.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FENLAVIK.Tests")]

namespace EcuSim
{
    static class Program
    {
        private const string USAGE =
            "usage: mono EcuSim.exe PORT DEF [--uuid TEXT] [--no-hash] [--baud N]\n" +
            "  PORT       serial port to answer on, e.g. /tmp/ttyECU0\n" +
            "  DEF        .medef (or .mecal) file: identity, links, tables and drivers of the unit\n" +
            "  --uuid     UUID reported by GetECUInfo (default SIM-0001)\n" +
            "  --no-hash  report no hash in GetECUInfo, so the program always loads everything\n" +
            "  --baud     baud rate to open the port with (default 230400; a pty ignores it)";

        static int Main(string[] args)
        {
            string portName = null;
            string defPath = null;
            string uuid = "SIM-0001";
            bool sendHash = true;
            int baudRate = 230400;

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--uuid" when i + 1 < args.Length: uuid = args[++i]; break;
                    case "--baud" when i + 1 < args.Length: baudRate = int.Parse(args[++i]); break;
                    case "--no-hash": sendHash = false; break;
                    default:
                        if (args[i].StartsWith("-") || defPath != null)
                        {
                            Console.Error.WriteLine(USAGE);
                            return 1;
                        }
                        if (portName == null) portName = args[i]; else defPath = args[i];
                        break;
                }
            }
            if (portName == null || defPath == null)
            {
                Console.Error.WriteLine(USAGE);
                return 1;
            }
            // FileSource creates a missing file, so the check comes first.
            if (!File.Exists(defPath))
            {
                Console.Error.WriteLine("DEF file not found: " + defPath);
                return 2;
            }

            DeviceDataModel model = new DeviceDataModel(null, new FileSource(defPath));
            Ecu ecu = new Ecu(model, uuid, sendHash);

            using (CancellationTokenSource stop = new CancellationTokenSource())
            using (SerialPort port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One))
            {
                port.Handshake = Handshake.None;
                port.ReadTimeout = 200;
                port.WriteTimeout = 500;
                try
                {
                    port.Open();
                }
                catch (IOException e)
                {
                    // Mono 6.8 cannot open a pty ("Inappropriate ioctl for device"); see ptyshim.c.
                    Console.Error.WriteLine("cannot open {0}: {1}\nOn a pty under Mono, run with LD_PRELOAD set to the library built from ptyshim.c.", portName, e.Message);
                    return 3;
                }

                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Cancel();
                };

                Console.WriteLine("EcuSim: {0} / {1} / DEF {2} / FW {3} on {4}; {5} links, {6} tables, {7} drivers. Ctrl+C stops.",
                    model.VersionInformation.ProductName, model.VersionInformation.ModelName, model.VersionInformation.Version,
                    model.VersionInformation.FWVersion, portName, model.AllDataLinks.Count, model.AllTables.Count, model.AllDrivers.Count);
                ecu.Run(port.BaseStream, stop.Token);
            }
            return 0;
        }
    }
}
