using System.Diagnostics;

namespace FENLAVIK.Util.Log.Trace {
    public class CustomTextWriterTraceListener : TextWriterTraceListener {
        /// <summary>
        /// Built once per process from the common application data path.
        /// </summary>
        public static readonly string PROGRAM_DATA_FOLDER = string.Concat(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
            "\\Northwind Systems\\FENLAVIK");
        /// <summary>
        /// The file name is appended after a backslash to the machine-wide data folder, so
        /// "trace.log" lands in that folder's FENLAVIK subfolder.
        /// </summary>
        public CustomTextWriterTraceListener(string file)
            : base(string.Concat(PROGRAM_DATA_FOLDER, "\\", file)) {
        }
        public CustomTextWriterTraceListener(string file, string name)
            : base(string.Concat(PROGRAM_DATA_FOLDER, "\\", file), name) {
        }
    }
}
