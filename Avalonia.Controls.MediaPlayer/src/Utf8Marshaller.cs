/*
 * A custom marshaller for strings that passes them to and from native code as UTF-8 byte pointers,
 * handing both directions to the built-in Utf8StringMarshaller.
 */
using System.Runtime.InteropServices.Marshalling;

[CustomMarshaller(typeof(string), MarshalMode.Default, typeof(Utf8Marshaller))]
internal static class Utf8Marshaller
{
    public static unsafe byte* ToNative(string value)
    {
        return Utf8StringMarshaller.ConvertToUnmanaged(value);
    }

    public static unsafe string ToManaged(byte* value)
    {
        return Utf8StringMarshaller.ConvertToManaged(value);
    }
}
