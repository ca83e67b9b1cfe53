/*
 * Calls dlopen, dlsym, dlclose and dlerror from libSystem, and reads or writes typed global
 * variables found by symbol name. Every Read/Write*Symbol method resolves the name through
 * LookupSymbol. When the address is zero, reads return 0, zero or null and writes do nothing, so a
 * missing symbol cannot be told apart from a stored zero. The *FromLibrary variants open the
 * library with mode 0, read once and close the handle in a finally block. Object reads go two
 * levels deep: from the symbol address to the pointer stored there, then to the wrapped object.
 */
using System;
using System.Runtime.InteropServices;

internal static partial class DynamicLibrary
{
    /// <summary>
    /// Absolute path of the system library that exports the dl functions.
    /// </summary>
    private const string LibSystem = "/usr/lib/libSystem.dylib";

    [DllImport(LibSystem, EntryPoint = "dlclose")]
    public static extern int Dlclose(nint handle);

    [DllImport(LibSystem, EntryPoint = "dlerror")]
    internal static extern nint Dlerror();

    /// <summary>
    /// The path must be a null-terminated byte string; the mode bits are passed through unchanged.
    /// </summary>
    [DllImport(LibSystem, EntryPoint = "dlopen", ExactSpelling = true)]
    internal static extern unsafe nint Dlopen(byte* path, int mode);

    [DllImport(LibSystem, EntryPoint = "dlsym", ExactSpelling = true)]
    internal static extern unsafe nint Dlsym(nint handle, byte* symbol);

    public static string GetLastError()
    {
        // dlerror returns a C string for the most recent error, or a null pointer when there is
        // none; in that case PtrToStringAnsi yields null.
        return Marshal.PtrToStringAnsi(Dlerror());
    }

    /// <summary>
    /// Returns null if the symbol is missing or if the pointer stored at it is zero; otherwise
    /// wraps the stored pointer as an NSString.
    /// </summary>
    public static NSString ReadObjectSymbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return null;

        nint value = Marshal.ReadIntPtr(address);
        if (value == nint.Zero)
            return null;

        return NSString.FromHandle(value);
    }

    /// <summary>
    /// Same result as LookupSymbol: the symbol's address, or zero.
    /// </summary>
    public static nint GetSymbolAddress(nint handle, string symbol)
    {
        return LookupSymbol(handle, symbol);
    }

    /// <summary>
    /// Same two-step dereference as ReadObjectSymbol, but wraps the stored pointer as an NSNumber.
    /// </summary>
    public static NSNumber ReadTypeSymbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return null;

        nint value = Marshal.ReadIntPtr(address);
        if (value == nint.Zero)
            return null;

        return NSNumber.FromHandle(value);
    }

    /// <summary>
    /// Reads 4 bytes at the symbol address; a missing symbol yields 0.
    /// </summary>
    public static int ReadInt32Symbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return 0;

        return Marshal.ReadInt32(address);
    }

    /// <summary>
    /// Does nothing when the symbol cannot be resolved.
    /// </summary>
    public static void WriteInt32Symbol(nint handle, string symbol, int value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            Marshal.WriteInt32(address, value);
    }

    public static long ReadInt64Symbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return 0L;

        return Marshal.ReadInt64(address);
    }

    public static void WriteInt64Symbol(nint handle, string symbol, long value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            Marshal.WriteInt64(address, value);
    }

    public static void WriteObjectSymbol(nint handle, string symbol, string value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            Marshal.WriteIntPtr(address, value == null ? nint.Zero : NativeString.FromString(value).Handle);
    }

    public static nint ReadPointerSymbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return nint.Zero;

        return Marshal.ReadIntPtr(address);
    }

    public static void WritePointerSymbol(nint handle, string symbol, nint value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            Marshal.WriteIntPtr(address, value);
    }

    public static unsafe double ReadDoubleSymbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return 0d;

        // Reads 8 bytes at the symbol address as a double.
        return *(double*)address;
    }

    public static unsafe void WriteDoubleSymbol(nint handle, string symbol, double value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            *(double*)address = value;
    }

    public static unsafe float ReadFloatSymbol(nint handle, string symbol)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address == nint.Zero)
            return 0f;

        // Reads 4 bytes at the symbol address as a float.
        return *(float*)address;
    }

    public static unsafe void WriteFloatSymbol(nint handle, string symbol, float value)
    {
        nint address = LookupSymbol(handle, symbol);
        if (address != nint.Zero)
            *(float*)address = value;
    }

    /// <summary>
    /// Returns 0 when the library cannot be opened; the finally block closes the handle even if the
    /// read throws.
    /// </summary>
    internal static int ReadInt32FromLibrary(string library, string symbol)
    {
        nint handle = OpenLibrary(library, 0);
        if (handle == nint.Zero)
            return 0;

        try
        {
            return ReadInt32Symbol(handle, symbol);
        }
        finally
        {
            Dlclose(handle);
        }
    }

    internal static long ReadInt64FromLibrary(string library, string symbol)
    {
        nint handle = OpenLibrary(library, 0);
        if (handle == nint.Zero)
            return 0L;

        try
        {
            return ReadInt64Symbol(handle, symbol);
        }
        finally
        {
            Dlclose(handle);
        }
    }

    internal static nint ReadPointerFromLibrary(string library, string symbol)
    {
        nint handle = OpenLibrary(library, 0);
        if (handle == nint.Zero)
            return nint.Zero;

        try
        {
            return ReadPointerSymbol(handle, symbol);
        }
        finally
        {
            Dlclose(handle);
        }
    }

    internal static double ReadDoubleFromLibrary(string library, string symbol)
    {
        nint handle = OpenLibrary(library, 0);
        if (handle == nint.Zero)
            return 0d;

        try
        {
            return ReadDoubleSymbol(handle, symbol);
        }
        finally
        {
            Dlclose(handle);
        }
    }

    /// <summary>
    /// Opens the library, reads the object symbol and closes the handle, returning null when the
    /// library will not open.
    /// </summary>
    internal static NSString ReadObjectFromLibrary(string library, string symbol)
    {
        nint handle = OpenLibrary(library, 0);
        if (handle == nint.Zero)
            return null;

        try
        {
            return ReadObjectSymbol(handle, symbol);
        }
        finally
        {
            Dlclose(handle);
        }
    }
}
