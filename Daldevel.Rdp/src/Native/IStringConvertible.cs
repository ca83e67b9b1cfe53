namespace Daldevel.Rdp.Native;

/// <summary>
/// Converts a setting value to and from the text an environment variable holds.
/// </summary>
public interface IStringConvertible<T>
{
    string ToStringRepresentation(T value);

    T FromStringRepresentation(string s);
}
