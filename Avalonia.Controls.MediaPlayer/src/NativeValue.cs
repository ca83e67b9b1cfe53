/*
 * Base wrapper for native value objects. It reads their contents either as a pointer or by having
 * the native side write them into caller memory through getValue:.
 */
using System;

internal abstract class NativeValue : NativeObject
{
    protected NativeValue(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public IntPtr PointerValue => GetPointerValue(Handle);

    public static IntPtr GetPointerValue(IntPtr handle)
    {
        return MarshalInterop.objc_msgSend(handle, SelectPointerValue);
    }

    public static unsafe void GetValue<T>(IntPtr handle, out T value) where T : unmanaged
    {
        // The out variable is pinned and its address is passed, so T must be an unmanaged type at
        // least as large as the stored value.
        fixed (T* p = &value)
        {
            MarshalInterop.objc_msgSend_void_ptr(handle, SelectGetValue, new IntPtr(p));
        }
    }

    public static void GetValueTo(IntPtr handle, IntPtr ptr)
    {
        MarshalInterop.objc_msgSend_void_ptr(handle, SelectGetValue, ptr);
    }

    public void GetValueInto(IntPtr ptr)
    {
        MarshalInterop.objc_msgSend_void_ptr(Handle, SelectGetValue, ptr);
    }

    private static readonly IntPtr SelectGetValue = MarshalInterop.sel_registerName("getValue:");

    private static readonly IntPtr SelectPointerValue = MarshalInterop.sel_registerName("pointerValue");
}
