using System.Runtime.InteropServices;

/// <summary>
/// Message sends to Objective-C objects, under the names the AVFoundation wrappers use: one
/// objc_msgSend declaration per argument and return shape.
/// </summary>
internal static class ObjCMessage
{
    private const string LibObjC = "/usr/lib/libobjc.dylib";

    [DllImport(LibObjC, EntryPoint = "sel_registerName")]
    public static extern nint MakeSelector(string name);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern nint SendMessage(nint receiver, nint selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern nint SendMessage_WithPointer(nint receiver, nint selector, nint arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern nint SendMessage_TwoPointers(nint receiver, nint selector, nint arg1, nint arg2);

    /// <summary>
    /// The BOOL result, 1 for YES.
    /// </summary>
    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern byte SendMessage_Bool_Time(nint receiver, nint selector, CmTime time);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern float SendMessage_Float(nint receiver, nint selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern int SendMessage_Int(nint receiver, nint selector);

    /// <summary>
    /// Sends a time and receives an object and, through the pointer, a second time.
    /// </summary>
    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern nint SendMessage_Struct(nint receiver, nint selector, CmTime time, out CmTime result);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void(nint receiver, nint selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void_Float(nint receiver, nint selector, float arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void_Int(nint receiver, nint selector, int arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void_Pointer(nint receiver, nint selector, nint arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void_TwoPointers(nint receiver, nint selector, nint arg1, nint arg2);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void SendMessage_Void_Time(nint receiver, nint selector, CmTime time);
}
