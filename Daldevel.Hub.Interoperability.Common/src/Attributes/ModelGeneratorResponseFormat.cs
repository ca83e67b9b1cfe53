/*
 * Lists response formats, numbered implicitly from None as 0 to Blob as 4.
 */
namespace Daldevel.Hub.Interoperability.Common.Attributes
{
    public enum ModelGeneratorResponseFormat
    {
        None,
        Text,
        Json,
        ArrayBuffer,
        Blob
    }
}
