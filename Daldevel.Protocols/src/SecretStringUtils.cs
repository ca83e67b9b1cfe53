namespace Daldevel.Protocols;

/// <summary>
/// Provides utility methods for <see cref="SecretString"/>.
/// </summary>
public static class SecretStringUtils
{
    /// <summary>
    /// A read-only <see cref="SecretString" /> instance whose length is 0. This instance is immutable.
    /// </summary>
    public static SecretString EmptySecretString => SecretString.Empty;
    
    /// <summary>
    /// Returns a new <see cref="SecretString" /> initialized from the <paramref name="s"/>.
    /// </summary>
    public static SecretString? FromString(string? s)
    {
        return SecretString.FromString(s);
    }

    /// <summary>
    /// Converts the value of this instance to a <see cref="string"/>.
    /// </summary>
    public static string? ToString(SecretString? value)
    {
        // Null input gives null rather than an empty string.
        return value?.ToString();
    }
}
