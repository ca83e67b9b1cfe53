/*
 * Binds two CoreFoundation functions through P/Invoke, each taking and returning a raw object
 * pointer, so object ownership can move across the managed boundary.
 */
using System;
using System.Runtime.InteropServices;

internal static class CoreFoundationBridge
{
    /// <summary>
    /// The path is absolute, so the binding loads only where this framework file exists; elsewhere
    /// the first call throws DllNotFoundException.
    /// </summary>
    private const string CoreFoundationLibrary = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

    [DllImport(CoreFoundationLibrary, EntryPoint = "CFBridgingRelease")]
    public extern static IntPtr CFBridgingRelease(IntPtr handle);

    [DllImport(CoreFoundationLibrary, EntryPoint = "CFBridgingRetain")]
    public extern static IntPtr CFBridgingRetain(IntPtr handle);
}
