// Stand-in for the DbcParserLib package (not served by NuGet here): one SG_ signal of a message.
namespace DbcParserLib.Model
{
    public class Signal
    {
        public string Name { get; internal set; }

        public ushort StartBit { get; internal set; }

        public ushort Length { get; internal set; }

        /// <summary>0 = Motorola (big endian), 1 = Intel (little endian).</summary>
        public byte ByteOrder { get; internal set; }

        public DbcValueType ValueType { get; internal set; }

        /// <summary>"M" for the multiplexor, "m&lt;n&gt;" for a signal sent when it equals n, otherwise empty.</summary>
        public string Multiplexing { get; internal set; } = string.Empty;

        public double Factor { get; internal set; } = 1;

        public double Offset { get; internal set; }
    }
}
