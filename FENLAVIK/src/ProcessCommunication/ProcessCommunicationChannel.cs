using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using FENLAVIK.Util.Log;

namespace FENLAVIK.ProcessCommunication
{
    /// <summary>
    /// Inter process communication methods
    /// Redirect all command lines from second process to the main instance
    /// </summary>
    public class ProcessCommunicationChannel
    {
        /// <summary>
        /// Event handler to handle received data
        /// </summary>
        /// <param name="data"></param>
        public delegate void DataReceivedHandler(string data);

        /// <summary>
        /// Logger
        /// </summary>
        private static ILogger Logger { get; set; } = LogRepository.Instance["Core"];
        /// <summary>
        /// Data received handler
        /// </summary>
        public event DataReceivedHandler DataReceived;
        /// <summary>
        /// Prefix of the pipe name that will be used to communicate between processes
        /// </summary>
        static string DefaultPipePrefix = "FENLAVIK/ProcessCommunicationChannel";
        /// <summary>
        /// Is the channel active on this process
        /// </summary>
        public bool IsRunning { get; set; }
        /// <summary>
        /// Prefix of the pipe named to use to communicate
        /// </summary>
        public string PipeNamePrefix { get; private set; }
        /// <summary>
        /// Current client process
        /// </summary>
        public Process CurrentProcess { get; set; }
        /// <summary>
        /// Main process 
        /// </summary>
        public Process MainProcess
        {
            get;
            set;
        }
        /// <summary>
        /// This process pipe name
        /// </summary>
        public string PipeName
        {
            get;
            private set;
        }
        /// <summary>
        /// Is this process the main process
        /// </summary>
        public bool IsMainProcess
        {
            get
            {
                // Compares process ids only. After the main process exits, the Exited handler
                // elects a new one.
                return CurrentProcess.Id == MainProcess.Id;
            }
        }
        /// <summary>
        /// Default maximum instances of server that can communicate
        /// </summary>
        static int MaxNumberOfServerInstances = 1;
        /// <summary>
        /// Default constructor - wait for connections from client processes
        /// </summary>
        public ProcessCommunicationChannel() : this(DefaultPipePrefix)
        {
        }
        /// <summary>
        /// Constructor.
        /// Set's up inter-process communications by using named piping.
        /// </summary>
        /// <param name="pipeName"></param>
        public ProcessCommunicationChannel(string pipeName)
        {
            // Set before the server task starts. Clearing it ends the loop only after the current
            // wait for a connection returns.
            this.IsRunning = true;

            CurrentProcess = Process.GetCurrentProcess();
            this.PipeNamePrefix = DefaultPipePrefix;
            // Every instance, main or not, serves its own pipe named after its process id.
            this.PipeName = GetPipeNameForProcess(CurrentProcess);
            // Mono cannot serve this pipe name (it must be a file path there), and other mono
            // processes cannot be told apart from this program: every process is its own main
            // process and serves no pipe.
            if (Type.GetType("Mono.Runtime") != null) { MainProcess = CurrentProcess; return; }
            // Picks a still-running process with the same name that started before this one, or
            // this process if there is none.
            MainProcess = GetMainProcess();
            // EnableRaisingEvents must be true for Exited to fire.
            this.MainProcess.EnableRaisingEvents = true;
            this.MainProcess.Exited += MainProcess_Exited;
            
            Task.Factory.StartNew(() =>
            {
                while (IsRunning)
                {
                    try
                    {
                        // One server instance and one message per connection, with a new pipe
                        // created on each pass of the loop.
                        using (var pipeServer = new NamedPipeServerStream(this.PipeName, PipeDirection.InOut, MaxNumberOfServerInstances))
                        {
                            if (!pipeServer.IsConnected)
                            {
                                pipeServer.WaitForConnection();
                            }

                            using (BinaryReader binaryReader = new BinaryReader(pipeServer))
                            {
                                // Reads a length-prefixed string, which matches
                                // BinaryWriter.Write(string) in WriteData.
                                string data = binaryReader.ReadString();
                                if (DataReceived != null)
                                {
                                    // Raised on the background task's thread, not on the UI
                                    // thread.
                                    this.DataReceived(data);
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // The error is logged and the loop goes on to wait for the next client.
                        Logger.LogError("{0}:{1}:Error receiving data from client process [PipeName = {2}].Exception:{3}{4}", nameof(ProcessCommunicationChannel), "()", this.PipeName, Environment.NewLine, ex.ToString());
                    }
                }
            });

        }

        private void MainProcess_Exited(object sender, EventArgs e)
        {
            this.MainProcess = GetMainProcess();
        }

        /// <summary>
        /// Gets the main process
        /// </summary>
        /// <returns></returns>
        private Process GetMainProcess()
        {
            Process mainProcess = this.CurrentProcess;
            //We need to find the main process of this FENLAVIK.exe application by checking the other 
            //processes and finding the one one that started before this one.
            //The assumption here is that the process has same name that us and was running before this process
            foreach (Process otherProcess in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
            {
                if (otherProcess.Id != this.CurrentProcess.Id)
                {
                    //We should test for the other process to exited, in case we're in a closing process
                    if (otherProcess.StartTime.CompareTo(this.CurrentProcess.StartTime) < 0 && !otherProcess.HasExited)
                    {
                        mainProcess = otherProcess;
                    }
                }
            }

            return mainProcess;
        }

        /// <summary>
        /// Gets the pipe name for a specific process
        /// </summary>
        /// <param name="process"></param>
        /// <returns></returns>
        public string GetPipeNameForProcess(Process process)
        {
            // Example: process 1234 gets "FENLAVIK/ProcessCommunicationChannel/Server/1234".
            return this.PipeNamePrefix + "/Server/" + process.Id.ToString();
        }

        /// <summary>
        /// Writes data to the main process
        /// </summary>
        /// <param name="data"></param>
        public void WriteData(string data)

        {
            // When this process is the main process, it writes to its own pipe.
            string mainProcessPipeName = GetPipeNameForProcess(this.MainProcess);
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(mainProcessPipeName))
                {
                    // Connect with no timeout waits until the server pipe exists.
                    pipeClient.Connect();
                    using (BinaryWriter binaryWriter = new BinaryWriter(pipeClient))
                    {
                        binaryWriter.Write(data);
                        // Waits until the main process has read the bytes, so the pipe is not
                        // closed before that.
                        pipeClient.WaitForPipeDrain();
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.LogError("{0}:{1}:Error sending data to main process [MainProcessPipeName = {2}].Exception:{3}{4}", nameof(ProcessCommunicationChannel), nameof(WriteData), mainProcessPipeName, Environment.NewLine, ex.ToString());
            }
        }
    }
}
