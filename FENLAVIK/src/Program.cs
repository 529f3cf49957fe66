using FENLAVIK.ProcessCommunication;
using FENLAVIK.UI;
using FENLAVIK.Util.Config;
using System;
using System.IO;
using System.Windows.Forms;

namespace FENLAVIK
{
    /// <summary>
    /// Starts the program. A second instance hands its file (a calibration or firmware file from
    /// the command line) to the running instance and exits.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string fileName = args.Length > 0 ? args[0] : null;
            ProcessCommunicationChannel channel = new ProcessCommunicationChannel();
            if (!channel.IsMainProcess)
            {
                if (fileName != null) channel.WriteData(fileName);
                return;
            }

            // The installer makes the data folders; the start needs the layouts folders to exist.
            Directory.CreateDirectory(Defaults.MELAYOUTS_FOLDER_PATH);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(channel, fileName));
            // Mono waits at exit for a pool thread that still invokes on the closed window (the
            // unit's line reporting its close); .NET ends such threads with the process.
            if (Type.GetType("Mono.Runtime") != null) Environment.Exit(0);
        }
    }
}
