/*
 * Reads and writes a firmware container file. The layout is four magic characters, a UInt32
 * absolute offset, the DEF file's bytes, then length-prefixed ASCII product, model, version and
 * firmware-version strings, a comment with a UInt16 length, eight reserved bytes and finally the
 * image bytes. The writing constructor builds this layout from the files at HexFilename and
 * DEFFilename plus the given information. The reading constructor checks the magic, seeks straight
 * past the DEF bytes, rebuilds FWInformation and Comments, and passes the remaining stream to
 * FWImage.
 */
using FENLAVIK.Models.Calibrations.Source;
using FENLAVIK.Util.Log;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace FENLAVIK.Models.Firmware
{
    public class FWImageFile
    {
        private static ILogger Logger = LogRepository.Instance["Core"];
        public static readonly string FILE_EXT = "mefw";
        
        /// <summary>
        /// Written as ASCII, one byte per character, so it takes four bytes of the file; the offset
        /// calculation in the writing constructor relies on this.
        /// </summary>
        internal static readonly char[] MagicStart = { 'M', 'E', 'F', 'W' };
        
        private String HexFilename;
        
        private String DEFFilename;
        
        private String OutFilename;
        
        private String Comments;

        public DeviceDataInformationModel FWInformation { get; private set; }

        public FirmwareImageSource AssociatedDEFSource { get; private set; }

        public FWImage FirmwareData { get; private set; }

        public FWImageFile(string filename)
        {
            try
            {
                AssociatedDEFSource = new FirmwareImageSource(filename);

                using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader fileReader = new BinaryReader(fileStream))
                    {
                        // A file shorter than the magic yields fewer characters, so the comparison
                        // fails and InvalidDataException is raised; the catch below logs and
                        // rethrows it.
                        if (!(fileReader.ReadChars(MagicStart.Length).Take(MagicStart.Length).SequenceEqual(MagicStart)))
                        {
                            throw new InvalidDataException("Corrupted firmware file");
                        }

                        uint start = fileReader.ReadUInt32();

                        // The offset counts from the start of the file, so seeking to it skips the
                        // magic, the offset itself and the embedded DEF bytes.
                        fileStream.Seek(start, SeekOrigin.Begin);

                        // Each header string is a one-byte character count followed by that many
                        // characters, in the same order the writing constructor emits them.
                        int fieldSize = fileReader.ReadByte();
                        string productName = new string(fileReader.ReadChars(fieldSize));
                        fieldSize = fileReader.ReadByte();
                        string modelName = new string(fileReader.ReadChars(fieldSize));
                        fieldSize = fileReader.ReadByte();
                        string version = new string(fileReader.ReadChars(fieldSize));
                        fieldSize = fileReader.ReadByte();
                        string fwVersion = new string(fileReader.ReadChars(fieldSize));

                        FWInformation = new DeviceDataInformationModel(productName, modelName, version, fwVersion);

                        fieldSize = fileReader.ReadUInt16();
                        Comments = new string(fileReader.ReadChars(fieldSize));
                        
                        // reserve some bytes for future
                        fileReader.ReadBytes(8);


                        // FWImage receives the stream positioned just after the eight reserved
                        // bytes.
                        FirmwareData = new FWImage(fileStream);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Exception:{2}{3}", "FWImageFile", "FWImageFile", Environment.NewLine, e.ToString());
                throw;
            }
        }

        public FWImageFile(String OutFilename, String HexFilename, String DEFFilename, String Comments, DeviceDataInformationModel fwInformation)
        {
            this.OutFilename = OutFilename;
            this.HexFilename = HexFilename;
            this.DEFFilename = DEFFilename;
            this.Comments = Comments;
            this.FWInformation = fwInformation;

            FileStream file;
            FileStream defFile;
            BinaryWriter fileWriter;
            FWImage image;
            file = new FileStream(OutFilename, FileMode.Create);
            defFile = new FileStream(DEFFilename, FileMode.Open, FileAccess.Read);
            fileWriter = new BinaryWriter(file);
            image = new FWImage(HexFilename);

            fileWriter.Write(Encoding.ASCII.GetBytes(MagicStart));
            // Offset of the header fields: the DEF length plus four bytes for this UInt32 plus
            // four magic bytes. A 1000-byte DEF file gives 1008.
            fileWriter.Write((UInt32)(Convert.ToUInt32(defFile.Length) + sizeof(UInt32) + MagicStart.Length));
            // Flushed so the magic and offset are in the file before the DEF bytes are copied
            // straight into the underlying stream.
            fileWriter.Flush();
            defFile.CopyTo(file);
            // Convert.ToByte throws OverflowException for a string longer than 255 characters, and
            // Convert.ToUInt16 does the same for a comment longer than 65535, so such input stops
            // the write partway.
            fileWriter.Write(Convert.ToByte(fwInformation.ProductName.Length));
            fileWriter.Write(Encoding.ASCII.GetBytes(fwInformation.ProductName));
            fileWriter.Write(Convert.ToByte(fwInformation.ModelName.Length));
            fileWriter.Write(Encoding.ASCII.GetBytes(fwInformation.ModelName));
            fileWriter.Write(Convert.ToByte(fwInformation.Version.Length));
            fileWriter.Write(Encoding.ASCII.GetBytes(fwInformation.Version));
            fileWriter.Write(Convert.ToByte(fwInformation.FWVersion.Length));
            fileWriter.Write(Encoding.ASCII.GetBytes(fwInformation.FWVersion));
            fileWriter.Write(Convert.ToUInt16(Comments.Length));
            if (Comments.Length > 0)
            {
                fileWriter.Write(Encoding.ASCII.GetBytes(Comments));
            }

            // reserve some bytes for future
            fileWriter.Write(new byte[8]);

            fileWriter.Write(image.GetBytes());
            fileWriter.Flush();
            // Closing the writer also closes the output FileStream it wraps; the DEF stream is
            // closed separately.
            fileWriter.Close();
            defFile.Close(); 
        }
    }
}
