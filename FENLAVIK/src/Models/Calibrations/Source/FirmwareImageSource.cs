using FENLAVIK.IO;
using System;
using System.IO;

namespace FENLAVIK.Models.Calibrations.Source
{
    /// <summary>
    /// The definition file embedded in a firmware image file: the bytes between the 4-byte magic
    /// plus the UInt32 header offset, and that offset.
    /// </summary>
    public class FirmwareImageSource : ISource
    {
        private const int DefStart = 8;

        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path);

        public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Path);

        public FirmwareImageSource(string filename)
        {
            Path = filename;
        }

        public Stream Open()
        {
            using (var reader = new BinaryReader(File.OpenRead(Path)))
            {
                reader.BaseStream.Seek(4, SeekOrigin.Begin);
                uint headerOffset = reader.ReadUInt32();
                if (headerOffset < DefStart || headerOffset > reader.BaseStream.Length)
                {
                    throw new InvalidDataException("Corrupted firmware file");
                }
                return new MemoryStream(reader.ReadBytes((int)headerOffset - DefStart));
            }
        }
    }
}
