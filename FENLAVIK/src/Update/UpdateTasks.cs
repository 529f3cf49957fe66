/*
 * Runs update downloads on background tasks through Connection. The first task fetches the update
 * list into a temporary XML file, deserializes it into Updates and deletes the file. The second
 * task downloads a release's setup file to the path the caller gives. Both forward the caller's
 * progress callback to the connection.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using static FENLAVIK.Properties.Settings;
using System.Collections.Generic;
using FENLAVIK.Xml.Model.Net.Update;
using static FENLAVIK.Net.Connection;
using FENLAVIK.Net;

namespace FENLAVIK.Update
{
    class UpdateTasks
    {
        /// <summary>
        /// Read once from the settings when the class is first used; later changes to the setting
        /// are not picked up.
        /// </summary>
        public static readonly string UPDATES_URI = Default.UpdateUri;

        #region Get updates

        /// <summary>
        /// Get the updates data, create a temp file and deserialize the info to an Updates object
        /// </summary>
        /// <param name="ProgressChanged"></param>
        /// <returns></returns>
        public static Task<Updates> StartNewGetUpdates(ProgressEvent ProgressChanged)
        {
            // Download or parse failures fault the returned task, and no Updates object is
            // returned in that case.
            return Task.Factory.StartNew(() =>
            {
                Updates updates = null;

                // The GUID keeps concurrent or leftover update downloads from sharing a file name.
                string tempXMLFilePath = GetTempXmlFilePath();
                try
                {
                    using (Connection connection = new Connection(UPDATES_URI))
                    {
                        connection.ProgressChanged = ProgressChanged;
                        // The file is opened for both writing and reading, so the same handle can
                        // be deserialized after the download.
                        using (FileStream file = new FileStream(tempXMLFilePath, FileMode.OpenOrCreate))
                        {
                            connection.CopyTo(file);

                            // CopyTo leaves the position at the end of the data; without
                            // rewinding, the serializer would find no XML to read.
                            file.Seek(0L, SeekOrigin.Begin);
                            XmlSerializer serializer = new XmlSerializer(typeof(Updates));
                            // The result is null if the document deserializes to something other
                            // than Updates.
                            updates = serializer.Deserialize(file) as Updates;
                        }
                    }
                }
                finally
                {
                    // Runs on success and on failure; File.Delete does not throw when the file was
                    // never created.
                    File.Delete(tempXMLFilePath);
                }

                return updates;
            });
        }

        /// <summary>
        /// Create a temp file path to get the xml
        /// </summary>
        /// <returns></returns>
        private static string GetTempXmlFilePath()
        {
            string tempPath = Path.GetTempPath();
            return tempPath + "FENLAVIK_update_" + Guid.NewGuid().ToString() + ".xml";
        }
        #endregion

        #region Install updates

        /// <summary>
        /// Download the new setup file and save it to the given file path
        /// </summary>
        /// <param name="update"></param>
        /// <param name="updateFilePath"></param>
        /// <param name="ProgressChanged"></param>
        /// <returns></returns>
        public static Task StartNewInstallUpdate(ReleaseApplication update, string updateFilePath, ProgressEvent ProgressChanged)
        {
            return Task.Factory.StartNew(() =>
            {
                // Removes any earlier download first; FileMode.Create would also truncate an
                // existing file.
                if (File.Exists(updateFilePath))
                {
                    File.Delete(updateFilePath);
                }

                // download update
                using (Connection connection = new Connection(update.Uri))
                {
                    connection.ProgressChanged = ProgressChanged;
                    using (FileStream file = new FileStream(updateFilePath, FileMode.Create))
                    {
                        // A failure partway through leaves a partial file at updateFilePath, and
                        // the returned task is faulted.
                        connection.CopyTo(file);
                    }
                }
            });
        }
        #endregion
    }
}
