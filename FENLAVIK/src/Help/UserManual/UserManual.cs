using System;
using System.IO;

namespace FENLAVIK.Help.UserManual
{
    /// <summary>
    /// The user manual, a compiled help file installed beside the program. Its topics are opened
    /// by name, for example "introduction.htm".
    /// </summary>
    public class UserManual
    {
        private const string MANUAL_FILE_NAME = "FENLAVIK.chm";

        public static UserManual INSTANCE { get; } = new UserManual();

        /// <summary>
        /// Full path of the help file in the program's folder.
        /// </summary>
        public string ManualUrl { get; }

        private UserManual()
        {
            ManualUrl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MANUAL_FILE_NAME);
        }
    }
}
