/// <summary>
/// A licence is missing or does not allow the use.
/// </summary>
internal class LicenseException : Exception
{
    public LicenseException(string message)
        : base(message)
    {
    }

    public LicenseException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
