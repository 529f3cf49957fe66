/*
 * Copies a file by streaming its bytes into a destination that File.Create makes or truncates;
 * both streams are closed even when the copy throws.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FENLAVIK.Util.IO
{
    public class FileUtils
    {
        public static void CopyFile(string source, string destination)
        {
            using (Stream sourceStream = File.OpenRead(source))
            {
                using (Stream destinationStream = File.Create(destination))
                {
                    sourceStream.CopyTo(destinationStream);
                }
            }
        }
    }
}
