using FENLAVIK.Util.Log;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models;
using FENLAVIK.IO;

namespace FENLAVIK.Comms
{
    /// <summary>
    /// Writes channel rows to timestamped CSV files in the chosen folder. The header row counts
    /// toward LineCount, so with MaxLines = 3 a file holds the header plus 3 data rows before the
    /// next line opens a new file.
    /// </summary>
    public class RollingCSVWriter
    {
        public static string TIME_HEADER = "Time";

        ILogger Logger = LogRepository.Instance["Core"];

        private FolderSource Folder { get; set; }
        private StreamWriter Stream { get; set; }
        public int LineCount { get; private set; }
        public int MaxLines { get; set; }
        public string Delimiter { get; set; } = ",";
        public string[] Headers { get; set; }

        public RollingCSVWriter(int maxLines)
        {
            MaxLines = maxLines;
        }

        private static string GetNextFilename()
        {
            // Names have one-second resolution, so every file name differs only by the second it
            // was opened.
            return "FENLAVIKData_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".csv";
        }

        public void DisposeFile()
        {
            try
            {
                if (Stream != null)
                {
                    // The stream is cleared before Flush/Close so that if either throws, the
                    // writer still drops the file and the next AddLine opens a fresh one.
                    StreamWriter tmp = Stream;
                    Stream = null;
                    tmp.Flush();
                    tmp.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        private bool CanCreateFile()
        {
            if (Folder == null) return false;
            // With no folder or no channel headers nothing is written, and AddLine silently drops
            // the line.
            if (Headers == null || Headers.Count() == 0) return false;

            return true;
        }

        private bool CanLoadFile()
        {
            if (Headers == null || Headers.Count() == 0) return false;

            return true;
        }

        private bool EnsureFileIsCreated()
        {
            if (Stream != null) return true; // Stream already exists

            if (Stream == null && CanCreateFile())
            {
                // Create Local Stream
                var filename = GetNextFilename();
                var fileSource = Folder.CreateFile(filename);
                Stream = new StreamWriter(fileSource.Open());
                LineCount = 0;

                // Write the headers
                var l = Headers.ToList();
                // Time is always column 0; Load reads the first column as seconds.
                l.Insert(0, TIME_HEADER);
                // Recursive AddLine is safe because Stream is already set, so EnsureFileIsCreated
                // returns at once.
                AddLine(l.ToArray());

                return true;
            }

            return false;
        }

        public void Save(string folderPath)
        {
            if (!string.IsNullOrEmpty(folderPath))
            {
                Folder = new FolderSource(folderPath);
            }
            else
            {
                Folder = null;
            }
            // Closing here makes the next line start a new file in the new folder. A null or empty
            // path stops all writing until a folder is set again.
            DisposeFile(); // Each file has one save folder
        }

        public void AddLine(object[] vals)
        {
            // If we can't create save the file then give up
            if (!EnsureFileIsCreated()) return;

            try
            {
                // Write Values
                Stream.WriteLine(string.Join(Delimiter, vals));
                LineCount += 1;

                // Roll over to a new file once the line limit is passed
                if (LineCount > MaxLines) DisposeFile(); // closes the file
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
            }
        }

        // This method will bulk load the csv into memory and return the loaded csv in the DeviceDataModel format
        // The format is oriented - rows are times and columns are the different channels
        // This method is in reaction to the oriented nature of the CSV format, and will return a channel oriented object.
        public Dictionary<string, LinkedList<DataLinkModelValue>> Load(DeviceDataModel deviceDataModel, FileSource source)
        {
            var vals = new Dictionary<string, LinkedList<DataLinkModelValue>>();

            // A missing file yields an empty dictionary, not an exception.
            if (!source.Exists) return vals;

            // Load the csv into the output vals dictionary
            using (var reader = new StreamReader(source.Open()))
            {
                // always take the first line as the headers; the character after the time header is
                // the delimiter the log was written with
                var headerLine = reader.ReadLine();
                var delimiter = headerLine.Substring(TIME_HEADER.Length, 1).ToCharArray();
                var header = headerLine.Split(delimiter);
                for (var i = 0; i < header.Length; i++)
                {
                    header[i] = header[i].Trim();
                }

                // this dictionary *must* be init'd and maintain the same insert order as the header
                for (var i = 0; i < header.Length; i++)
                {
                    // Duplicate header names collapse into one key, so their columns append to the
                    // same list.
                    vals[header[i]] = new LinkedList<DataLinkModelValue>();
                }

                // A bad number or a row with more fields than headers ends the read here. The rows
                // loaded so far are still returned.
                try
                {
                    // always increment for the next line
                    var line = reader.ReadLine();

                    while(line != null)
                    {
                        var lineItems = line.Split(delimiter);
                        
                        if(lineItems.Length > 0)
                        {
                            // CSV log format will always lead with the time column
                            var time = TimeSpan.FromSeconds(double.Parse(lineItems[0], CultureInfo.InvariantCulture)).Ticks;

                            // You must append the time column to the dictionary key 
                            // (this is because we will process the list backwards when writing)
                            var collection = vals[header[0]]; // always time
                            // The time list holds only timestamps; its value is always 0.
                            collection.AddLast(
                                new DataLinkModelValue(time, default(float)));

                            // Trim the oldest dataset off, writing it takes precedent over reading it.
                            if(collection.Count > MaxLines)
                            {
                                // Each list keeps only the newest MaxLines rows, so a long log
                                // loads only its tail.
                                collection.RemoveFirst();
                            }

                            // Now we append every channel column with the time prepended
                            for(var i = 1; i < lineItems.Length; i++)
                            {
                                collection = vals[header[i]];

                                collection.AddLast(
                                    new DataLinkModelValue(
                                        time, 
                                        float.Parse(lineItems[i], CultureInfo.InvariantCulture)));

                                if (collection.Count > MaxLines)
                                {
                                    collection.RemoveFirst();
                                }
                            }
                            
                            // always increment for the next line
                            line = reader.ReadLine();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex.ToString());
                }

                return vals;
            }
        }
    }
}
