using System;

/// <summary>
/// A Foundation NSNumber, as the handle tables store their values.
/// </summary>
internal sealed class NSNumber : NativeObject
{
    private static readonly IntPtr NSNumberClass = MarshalInterop.objc_getClass("NSNumber");
    private static readonly IntPtr SelectNumberWithUnsignedInt = MarshalInterop.sel_registerName("numberWithUnsignedInt:");
    private static readonly IntPtr SelectUnsignedIntValue = MarshalInterop.sel_registerName("unsignedIntValue");

    private NSNumber(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public NSNumber(uint value)
        : this(MarshalInterop.objc_msgSend_ptr_uint(NSNumberClass, SelectNumberWithUnsignedInt, value), false)
    {
    }

    /// <summary>
    /// Wraps an existing number without ownership.
    /// </summary>
    public static NSNumber FromHandle(IntPtr handle) => new NSNumber(handle, false);

    /// <summary>
    /// 0 for a nil handle.
    /// </summary>
    public static uint GetUInt32Value(IntPtr handle)
    {
        return handle == IntPtr.Zero ? 0u : MarshalInterop.objc_msgSend_uint(handle, SelectUnsignedIntValue);
    }
}
