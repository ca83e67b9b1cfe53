/*
 * Bridges managed strings and native NSString objects. Managed text is pinned and handed to
 * stringWithCharacters:length: as UTF-16 code units. Native strings are read back by asking for
 * their UTF-8 form and decoding it up to the terminating zero byte.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;

internal class NativeString : NativeObject
{
    private static readonly IntPtr NSStringClass = MarshalInterop.objc_getClass("NSString");
    private static readonly IntPtr SelectStringWithCharactersLength = MarshalInterop.sel_registerName("stringWithCharacters:length:");
    private static readonly IntPtr SelectUtf8String = MarshalInterop.sel_registerName("UTF8String");

    private NativeString(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    /// <summary>
    /// Wraps a newly created handle that is marked as owned, unlike FromString, which marks the
    /// same kind of handle as not owned.
    /// </summary>
    public NativeString(string value)
        : base(CreateHandle(value), true)
    {
    }

    public static NativeString FromHandle(IntPtr handle)
    {
        return new NativeString(handle, false);
    }

    [return: NotNullIfNotNull("value")]
    public static NativeString? FromString(string? value)
    {
        if (value != null)
        {
            return new NativeString(CreateHandle(value), false);
        }

        return null;
    }

    private static unsafe IntPtr CreateHandle(string? value)
    {
        if (value == null)
        {
            return IntPtr.Zero;
        }

        fixed (char* chars = value)
        {
            // The length counts UTF-16 code units, so "né" passes 2. The characters stay pinned
            // only for the span of this call.
            return MarshalInterop.objc_msgSend_ptr_ptr(NSStringClass, SelectStringWithCharactersLength, (IntPtr)chars, (IntPtr)value.Length);
        }
    }

    public string? ToText()
    {
        return ReadString(Handle);
    }

    public static string? FromHandleIfString(IntPtr handle)
    {
        // Any object that does not respond to UTF8String yields null and is never read.
        if (RespondsToSelector(handle, SelectUtf8String))
        {
            return ReadString(handle);
        }

        return null;
    }

    public static string? ReadString(IntPtr handle)
    {
        if (handle == IntPtr.Zero)
        {
            return null;
        }

        IntPtr utf8 = MarshalInterop.objc_msgSend(handle, SelectUtf8String);
        if (utf8 == IntPtr.Zero)
        {
            return null;
        }

        return DecodeUtf8(utf8);
    }

    private static unsafe string? DecodeUtf8(IntPtr text)
    {
        if (text == IntPtr.Zero)
        {
            return null;
        }

        int length = 0;
        // Counts bytes up to the terminating zero, so the bytes of "hé" (three in all) followed by
        // 0 give a length of 3 and decode back to "hé".
        for (byte* current = (byte*)text; *current != 0; current++)
        {
            length++;
        }

        return Encoding.UTF8.GetString((byte*)text, length);
    }
}
