/*
 * Calls macOS system libraries directly through P/Invoke. It uses getppid for the parent process
 * id and the Objective-C runtime to rename the current process through NSProcessInfo. Each runtime
 * call looks up a class, registers a selector and then sends a message, all through raw pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldevel.AuthBroker;

internal static class MacAppKitInterop
{
    private const string LibObjc = "/usr/lib/libobjc.dylib";

    [DllImport("/usr/lib/libSystem.dylib", EntryPoint = "getppid")]
    private static extern int GetPpid();

    /// <summary>
    /// objc_msgSend is declared once for each call shape, because each extern fixes the argument
    /// and return types marshalled for that message.
    /// </summary>
    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr MsgSend_GetIntPtr(IntPtr receiver, IntPtr selector);

    /// <summary>
    /// The string is marshalled as a NUL-terminated UTF-8 buffer, which is what
    /// stringWithUTF8String: reads.
    /// </summary>
    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern IntPtr MsgSend_Utf8_ReturnsIntPtr(
        IntPtr receiver,
        IntPtr selector,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string utf8);

    [DllImport(LibObjc, EntryPoint = "objc_msgSend")]
    private static extern void MsgSend_VoidPtr(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(LibObjc, EntryPoint = "objc_getClass")]
    private static extern IntPtr ObjcGetClass(string name);

    [DllImport(LibObjc, EntryPoint = "sel_registerName")]
    private static extern IntPtr SelRegisterName(string name);

    public static int GetParentProcessId() => GetPpid();

    /// <summary>
    /// Returns true after sending setProcessName:. It returns false for an empty name, a missing
    /// class or process-info object, a null NSString, or any exception.
    /// </summary>
    public static bool TrySetProcessName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return false;
        }

        try
        {
            var processInfoClass = ObjcGetClass("NSProcessInfo");
            if (processInfoClass == IntPtr.Zero)
            {
                return false;
            }

            var processInfo = MsgSend_GetIntPtr(processInfoClass, SelRegisterName("processInfo"));
            if (processInfo == IntPtr.Zero)
            {
                return false;
            }

            var nsString = ObjcGetClass("NSString");
            var appNameString = MsgSend_Utf8_ReturnsIntPtr(
                nsString,
                SelRegisterName("stringWithUTF8String:"),
                name);

            if (appNameString == IntPtr.Zero)
            {
                return false;
            }

            MsgSend_VoidPtr(processInfo, SelRegisterName("setProcessName:"), appNameString);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
