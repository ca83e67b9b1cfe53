using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Objective-C runtime's entry points, with objc_msgSend declared once per argument and return
/// shape the wrappers send (the runtime reads the arguments in the shape of the selector's method).
/// </summary>
internal static class MarshalInterop
{
    private const string LibObjC = "/usr/lib/libobjc.dylib";

    [DllImport(LibObjC)]
    public static extern IntPtr sel_registerName(string name);

    [DllImport(LibObjC)]
    public static extern IntPtr objc_getClass(string name);

    [DllImport(LibObjC)]
    public static extern IntPtr objc_msgSend(IntPtr receiver, IntPtr selector);

    /// <summary>
    /// Sends to the superclass's method; super points at an objc_super (receiver, superclass).
    /// </summary>
    [DllImport(LibObjC)]
    public static extern void objc_msgSendSuper(IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern float objc_msgSend_float(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern int objc_msgSend_int(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern uint objc_msgSend_uint(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern byte objc_msgSend_bool_ptr(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern int objc_msgSend_int_ptr_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern IntPtr objc_msgSend_ptr(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern IntPtr objc_msgSend_ptr_uint(IntPtr receiver, IntPtr selector, uint arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern IntPtr objc_msgSend_ptr_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern IntPtr objc_msgSend_ptr_ptr_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern NativeSize objc_msgSend_size(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern CmTime objc_msgSend_time(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern CmTime objc_msgSend_time_double(IntPtr receiver, IntPtr selector, double arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void(IntPtr receiver, IntPtr selector);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_double(IntPtr receiver, IntPtr selector, double arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_float(IntPtr receiver, IntPtr selector, float arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_int(IntPtr receiver, IntPtr selector, int arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr(IntPtr receiver, IntPtr selector, IntPtr arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr_ptr_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_ptr_ptr_ulong_ptr(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, ulong arg3, IntPtr arg4);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_time(IntPtr receiver, IntPtr selector, CmTime arg);

    [DllImport(LibObjC, EntryPoint = "objc_msgSend")]
    public static extern void objc_msgSend_void_time_time_time_ptr(IntPtr receiver, IntPtr selector, CmTime time, CmTime toleranceBefore, CmTime toleranceAfter, IntPtr arg);

    // Runtime classes: the observers are Objective-C classes made at run time.

    [DllImport(LibObjC)]
    public static extern IntPtr objc_allocateClassPair(IntPtr superclass, string name, IntPtr extraBytes);

    [DllImport(LibObjC)]
    public static extern void objc_registerClassPair(IntPtr cls);

    [DllImport(LibObjC)]
    public static extern byte class_addMethod(IntPtr cls, IntPtr selector, IntPtr implementation, string types);

    [DllImport(LibObjC)]
    public static extern IntPtr class_getSuperclass(IntPtr cls);

    [DllImport(LibObjC)]
    public static extern IntPtr object_getClass(IntPtr instance);
}
