/*
 * Declares typed P/Invoke bindings onto the Objective-C runtime. Each objc_msgSend declaration
 * fixes one argument and return prototype, because the caller must supply the exact signature of
 * the method being sent. Helpers built on these resolve classes and selectors, make NSString and
 * NSURL values, and release objects. WindowHandles converts an Avalonia TopLevel's platform handle
 * into either the NSWindow or its content view, as the print and share services need.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Avalonia.Controls;
using Avalonia.Platform;

/// <summary>
/// Minimal Objective-C runtime P/Invoke for the PDFKit print/share services.
/// </summary>
[SupportedOSPlatform("macos")]
internal static partial class ObjcInterop
{
    private const string LibObjc = "/usr/lib/libobjc.dylib";
    private const string LibSystem = "/usr/lib/libSystem.dylib";

    /// <summary>
    /// RTLD_NOW: resolve all symbols of the library when it is opened.
    /// </summary>
    private const int RtldNow = 2;

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial IntPtr objc_msgSend(IntPtr obj, IntPtr selector);

    [DllImport(LibObjc, ExactSpelling = true, EntryPoint = "objc_msgSend")]
    public static extern IntPtr objc_msgSend(IntPtr obj, IntPtr selector, IntPtr arg1);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial IntPtr objc_msgSend(IntPtr obj, IntPtr selector, IntPtr arg1, long arg2, byte arg3);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial IntPtr objc_msgSend(IntPtr obj, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

    /// <summary>
    /// A numeric suffix marks overloads whose parameters match another declaration but whose return
    /// type differs, since C# cannot overload on return type alone.
    /// </summary>
    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial void objc_msgSend2(IntPtr obj, IntPtr selector);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial void objc_msgSend2(IntPtr obj, IntPtr selector, IntPtr arg1);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial void objc_msgSend(IntPtr obj, IntPtr selector, byte arg1);

    /// <summary>
    /// Sends a rect by value plus a view and an edge, matching
    /// showRelativeToRect:ofView:preferredEdge:.
    /// </summary>
    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial void objc_msgSend(IntPtr obj, IntPtr selector, NativeRect arg1, IntPtr arg2, long arg3);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial long objc_msgSend3(IntPtr obj, IntPtr selector);

    /// <summary>
    /// On x86-64, a struct this large is returned through a hidden pointer, so objc_msgSend_stret
    /// is required; SendRectMessageAuto picks between the two entry points.
    /// </summary>
    [DllImport(LibObjc, ExactSpelling = true, EntryPoint = "objc_msgSend_stret")]
    private static extern NativeRect SendRectStret(IntPtr obj, IntPtr selector);

    [DllImport(LibObjc, ExactSpelling = true, EntryPoint = "objc_msgSend")]
    private static extern NativeRect SendRectIntrinsic(IntPtr obj, IntPtr selector);

    [LibraryImport(LibObjc, EntryPoint = "objc_msgSend")]
    public static partial byte objc_msgSend5(IntPtr obj, IntPtr selector);

    /// <summary>
    /// On Arm64 there is no stret variant, and the four-double rect comes back from plain
    /// objc_msgSend.
    /// </summary>
    public static NativeRect SendRectMessageAuto(IntPtr obj, IntPtr selector)
        => RuntimeInformation.ProcessArchitecture == Architecture.Arm64
            ? SendRectIntrinsic(obj, selector)
            : SendRectStret(obj, selector);

    [LibraryImport(LibObjc, StringMarshalling = StringMarshalling.Utf8)]
    internal static partial IntPtr objc_getClass(string name);

    [LibraryImport(LibObjc, StringMarshalling = StringMarshalling.Utf8)]
    internal static partial IntPtr sel_registerName(string name);

    [LibraryImport(LibSystem, StringMarshalling = StringMarshalling.Utf8)]
    internal static partial IntPtr dlopen(string path, int mode);

    /// <summary>
    /// Throws rather than returning zero, so a missing class fails with its name instead of sending
    /// messages to nil.
    /// </summary>
    public static IntPtr GetClassHandle(string name)
    {
        IntPtr cls = objc_getClass(name);
        if (cls == IntPtr.Zero)
            throw new InvalidOperationException("Objective-C class '" + name + "' is not available.");
        return cls;
    }

    /// <summary>
    /// sel_registerName returns the same selector for the same name, so calling it on every send is
    /// correct, only repeated work.
    /// </summary>
    public static IntPtr GetSelector(string name) => sel_registerName(name);

    /// <summary>
    /// A zero handle is ignored, letting callers release a static field that was never set.
    /// </summary>
    public static void ReleaseObject(IntPtr obj)
    {
        if (obj != IntPtr.Zero)
            objc_msgSend2(obj, GetSelector("release"));
    }

    /// <summary>
    /// The dlopen result is discarded, so a failed load goes unnoticed here.
    /// </summary>
    public static void LoadLibrary(string path) => dlopen(path, RtldNow);

    public static IntPtr ToNSURL(string path) => objc_msgSend(GetClassHandle("NSURL"), GetSelector("fileURLWithPath:"), ToNSString(path));

    /// <summary>UTF-8 NSString for AppKit setters such as setJobTitle:.</summary>
    public static IntPtr ToNSString(string text)
    {
        // The UTF-8 buffer is null-terminated, as stringWithUTF8String: expects, and it is freed
        // in finally whether or not the send throws.
        IntPtr utf8 = Marshal.StringToCoTaskMemUTF8(text);
        try
        {
            return objc_msgSend(GetClassHandle("NSString"), GetSelector("stringWithUTF8String:"), utf8);
        }
        finally
        {
            Marshal.FreeCoTaskMem(utf8);
        }
    }

    /// <summary>
    /// Four sequential doubles (origin x, y, then width, height), laid out to match a 64-bit
    /// NSRect/CGRect.
    /// </summary>
    public struct NativeRect
    {
        public double X, Y, Width, Height;

        public NativeRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}

/// <summary>Resolves AppKit handles for a TopLevel.</summary>
[SupportedOSPlatform("macos")]
internal static class WindowHandles
{
    /// <summary>TopLevel -> its content view, to anchor a share picker to (showRelativeToRect:ofView:preferredEdge:).</summary>
    public static IntPtr GetContentViewHandle(TopLevel? topLevel)
    {
        // Zero for a null owner or an unresolvable handle. An NSWindow handle yields its
        // contentView; any other handle is returned as if it were already a view.
        var handle = topLevel?.TryGetPlatformHandle();
        if (handle == null || handle.Handle == IntPtr.Zero)
            return IntPtr.Zero;

        if (handle.HandleDescriptor == "NSWindow")
            return ObjcInterop.objc_msgSend(handle.Handle, ObjcInterop.GetSelector("contentView"));

        return handle.Handle;
    }

    /// <summary>TopLevel -> the live NSWindow (runOperationModalForWindow:delegate:didRunSelector:contextInfo:).</summary>
    public static IntPtr GetWindowHandle(TopLevel? topLevel)
    {
        // The inverse mapping: an NSWindow handle is used directly, and any other handle is asked
        // for its window.
        var handle = topLevel?.TryGetPlatformHandle();
        if (handle == null || handle.Handle == IntPtr.Zero)
            return IntPtr.Zero;

        if (handle.HandleDescriptor == "NSWindow")
            return handle.Handle;

        IntPtr window = ObjcInterop.objc_msgSend(handle.Handle, ObjcInterop.GetSelector("window"));
        return window == IntPtr.Zero ? IntPtr.Zero : window;
    }
}
