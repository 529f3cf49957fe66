// Stand-in for the DbcParserLib package (not served by NuGet here): the value of an integer attribute.
namespace DbcParserLib.Model
{
    public class CustomProperty
    {
        internal CustomProperty(int value)
        {
            IntegerCustomProperty = new CustomPropertyValue<int>(value);
        }

        public CustomPropertyValue<int> IntegerCustomProperty { get; }
    }

    public class CustomPropertyValue<T>
    {
        internal CustomPropertyValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
