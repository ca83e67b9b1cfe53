/*
 * Declares imports of objc_getClass and objc_getProtocol from the AVFoundation binary. Each takes
 * a pointer to a NUL-terminated byte name and returns a native handle.
 */
using System.Runtime.InteropServices;

internal partial class NativeClassLookup
{
    private const string AVFoundationFramework = "/System/Library/Frameworks/AVFoundation.framework/AVFoundation";

    [LibraryImport(AVFoundationFramework, EntryPoint = "objc_getClass")]
    internal static unsafe partial IntPtr objc_getClass(byte* __className);

    [LibraryImport(AVFoundationFramework, EntryPoint = "objc_getProtocol")]
    internal static unsafe partial IntPtr objc_getProtocol(byte* __name);
}
