/*
 * Small COM and WinRT helpers: reading an object's vtable, turning failing HRESULTs into
 * exceptions, and creating HSTRINGs and activation factories.
 */
using System;
using System.Runtime.InteropServices;

internal static partial class WinRtInterop
{
    private static unsafe nint* GetVtable(nint thisPtr)
        => (nint*)(*(nint*)thisPtr);

    private static void ThrowIfFailed(int hr)
    {
        // Only negative HRESULTs throw, so S_FALSE passes.
        if (hr < 0)
            Marshal.ThrowExceptionForHR(hr);
    }

    private static nint CreateHString(string value)
    {
        nint hstring;
        ThrowIfFailed(WindowsCreateString(value, (uint)value.Length, out hstring));
        return hstring;
    }

    private static nint CreateActivationFactory(string activatableClassId, Guid iid)
    {
        nint hstring = CreateHString(activatableClassId);

        try
        {
            ThrowIfFailed(RoGetActivationFactory(hstring, in iid, out nint factory));
            return factory;
        }
        finally
        {
            // The class-name HSTRING is deleted whether or not activation succeeds; the returned
            // factory reference belongs to the caller.
            WindowsDeleteString(hstring);
        }
    }
}
