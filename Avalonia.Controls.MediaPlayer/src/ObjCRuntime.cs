using System.Runtime.InteropServices;

/// <summary>
/// The Objective-C runtime, the dynamic loader and the block runtime, as the notification,
/// dispatch-queue and block code calls them.
/// </summary>
internal static unsafe class ObjCRuntime
{
    private const string LibObjC = "/usr/lib/libobjc.dylib";
    private const string LibSystem = "/usr/lib/libSystem.dylib";

    /// <summary>
    /// dlsym's RTLD_DEFAULT on macOS: search every loaded image.
    /// </summary>
    public static nint RtldDefault() => -2;

    [DllImport(LibObjC, EntryPoint = "sel_registerName")]
    public static extern nint RegisterName(string name);

    [DllImport(LibObjC, EntryPoint = "objc_getClass")]
    public static extern nint GetClass(string name);

    [DllImport(LibObjC)]
    public static extern nint objc_msgSend(nint receiver, nint selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr(nint receiver, nint selector, nint arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr4(nint receiver, nint selector, nint arg1, nint arg2, nint arg3, nint arg4);

    [DllImport(LibSystem)]
    public static extern nint dlopen(string path, int mode);

    [DllImport(LibSystem)]
    public static extern nint dlsym(nint handle, string symbol);

    /// <summary>
    /// Copies a block to the heap (_Block_copy), so a block built on the stack outlives its frame.
    /// </summary>
    [DllImport(LibSystem, EntryPoint = "_Block_copy")]
    public static extern nint BlockPtr(BlockLiteral* block);

    [DllImport(LibSystem, EntryPoint = "_Block_release")]
    public static extern void BlockRelease(BlockLiteral* block);
}
