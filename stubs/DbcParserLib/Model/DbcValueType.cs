// Stand-in for the DbcParserLib package (not served by NuGet here): how a signal's raw bits are read.
namespace DbcParserLib.Model
{
    public enum DbcValueType
    {
        Signed,
        Unsigned,
        IEEEFloat,
        IEEEDouble,
    }
}
