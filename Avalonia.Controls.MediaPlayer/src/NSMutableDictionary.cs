using System;

/// <summary>
/// A Foundation NSMutableDictionary, as the handle tables and pixel buffer attributes fill it.
/// </summary>
internal sealed class NSMutableDictionary : NativeDictionary
{
    private static readonly IntPtr NSMutableDictionaryClass = MarshalInterop.objc_getClass("NSMutableDictionary");
    private static readonly IntPtr SelectAlloc = MarshalInterop.sel_registerName("alloc");
    private static readonly IntPtr SelectInitWithCapacity = MarshalInterop.sel_registerName("initWithCapacity:");
    private static readonly IntPtr SelectSetObjectForKey = MarshalInterop.sel_registerName("setObject:forKey:");
    private static readonly IntPtr SelectSetValueForKey = MarshalInterop.sel_registerName("setValue:forKey:");
    private static readonly IntPtr SelectObjectForKey = MarshalInterop.sel_registerName("objectForKey:");

    public NSMutableDictionary(int capacity)
        : base(MarshalInterop.objc_msgSend_ptr(MarshalInterop.objc_msgSend(NSMutableDictionaryClass, SelectAlloc), SelectInitWithCapacity, (IntPtr)capacity), true)
    {
    }

    public void SetObject(NativeObject value, NSString key)
    {
        MarshalInterop.objc_msgSend_void_ptr_ptr(Handle, SelectSetObjectForKey, value.Handle, key.Handle);
    }

    public void SetValue(NativeObject value, NSString key)
    {
        MarshalInterop.objc_msgSend_void_ptr_ptr(Handle, SelectSetValueForKey, value.Handle, key.Handle);
    }

    /// <summary>
    /// The object stored under the key, or zero.
    /// </summary>
    public IntPtr ObjectForKey(IntPtr key)
    {
        return MarshalInterop.objc_msgSend_ptr(Handle, SelectObjectForKey, key);
    }
}
