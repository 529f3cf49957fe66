/*
 * Writes a datalog to a CSV file: a header of "Time" plus the channel names, then one line per
 * entry from that entry's own CSV form. It returns false and logs the error when writing fails,
 * and always closes the file.
 */
using FENLAVIK.Models.Datalogging;
using FENLAVIK.Log;
using System;

namespace FENLAVIK.Service
{
    public class LogModelFileExporterService
    {
        private static ILogger Logger = LogRepository.Instance["Core"];

        public static bool ExportLogModelToFile(LogModel log, string path)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            // Opening the writer is outside the try, so failing to open the file throws to the
            // caller instead of returning false.
            System.IO.StreamWriter file = new System.IO.StreamWriter(path);
            bool ret = true;
            try
            {
                // Every name carries a trailing comma; for example, channels RPM and MAP give the
                // header "Time,RPM,MAP,".
                string toWrite = "Time,";

                foreach (Models.DataLinkModel d in log.GetDatalinksForChannels())
                {
					toWrite += d.Name + ",";
                }

				file.WriteLine(toWrite);
                file.Flush();

                foreach (LogModel.Entry ent in log.Entries)
                {
                    file.WriteLine(ent.GetCSVRepresentation());
                }

                file.Flush();
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error in saving log. Exception:{2}{3}",
                    nameof(LogModelFileExporterService), nameof(ExportLogModelToFile), Environment.NewLine, e.ToString());
                ret = false;
            }
            finally
            {
                file.Close();
            }
            return ret;
        }
    }
}
