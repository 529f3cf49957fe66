/*
 * Trace listener that writes to a file of the given name in a fixed subfolder of the common
 * application data folder, rather than relative to the working directory.
 */
using System;
using System.Diagnostics;

namespace FENLAVIK.Log.Trace {
    public class CustomTextWriterTraceListener : TextWriterTraceListener {
        public static readonly String PROGRAM_DATA_FOLDER = 
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+"\\Example Vendor\\FENLAVIK";

        public CustomTextWriterTraceListener(String file) : base(PROGRAM_DATA_FOLDER + "\\" + file) {

        }

        /// <summary>
        /// Same path rule as the one-argument constructor, but also gives the listener a name.
        /// </summary>
        public CustomTextWriterTraceListener(String file, String name) : base(PROGRAM_DATA_FOLDER + "\\" + file, name) {

        }
    }
}
