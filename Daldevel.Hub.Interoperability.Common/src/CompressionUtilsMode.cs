namespace Daldevel.Hub.Interoperability.Common
{
    public enum CompressionUtilsMode
    {
        None = 0, // Perform no compression.
        DotNetGZipStream = 1, // Use C# GZipStream class.
        DotNetDeflateStream = 2, // Use C# DeflateStream class.
    }
}
