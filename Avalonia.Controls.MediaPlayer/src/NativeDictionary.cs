using System;

/// <summary>
/// A Foundation NSDictionary.
/// </summary>
internal class NativeDictionary : NativeObject
{
    private static readonly IntPtr NSDictionaryClass = MarshalInterop.objc_getClass("NSDictionary");
    private static readonly IntPtr SelectDictionaryWithObjectsForKeysCount = MarshalInterop.sel_registerName("dictionaryWithObjects:forKeys:count:");

    public NativeDictionary(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    /// <summary>
    /// A dictionary of the first count keys and values (object handles).
    /// </summary>
    public static unsafe NativeDictionary Create(nint[] keys, nint[] values, uint count)
    {
        fixed (nint* k = keys)
        fixed (nint* v = values)
        {
            return new NativeDictionary(
                MarshalInterop.objc_msgSend_ptr_ptr_ptr(NSDictionaryClass, SelectDictionaryWithObjectsForKeysCount, (IntPtr)v, (IntPtr)k, (IntPtr)count),
                false);
        }
    }
}
