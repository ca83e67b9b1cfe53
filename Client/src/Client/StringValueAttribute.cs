/*
 * Attribute that attaches one fixed string to an enum or a field, exposed read-only through Value.
 */
namespace Client;

[AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
public class StringValueAttribute : Attribute
{
    private readonly string value;

    public StringValueAttribute(string value)
    {
        this.value = value;
    }

    public string Value
    {
        get => value;
    }
}
