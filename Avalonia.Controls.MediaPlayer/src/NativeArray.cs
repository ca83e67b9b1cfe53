using System;

/// <summary>
/// A Foundation NSArray, read by index.
/// </summary>
internal sealed class NativeArray : NativeObject
{
    private static readonly IntPtr NSArrayClass = MarshalInterop.objc_getClass("NSArray");
    private static readonly IntPtr SelectCount = MarshalInterop.sel_registerName("count");
    private static readonly IntPtr SelectObjectAtIndex = MarshalInterop.sel_registerName("objectAtIndex:");
    private static readonly IntPtr SelectArrayWithObjectsCount = MarshalInterop.sel_registerName("arrayWithObjects:count:");

    public NativeArray(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public ulong Count => (ulong)MarshalInterop.objc_msgSend(Handle, SelectCount);

    /// <summary>
    /// The handle of the object at the index.
    /// </summary>
    public IntPtr this[ulong index] => MarshalInterop.objc_msgSend_ptr(Handle, SelectObjectAtIndex, (IntPtr)(long)index);

    /// <summary>
    /// An array of the strings; it holds its own references to them.
    /// </summary>
    public static unsafe NativeArray FromStrings(string[] values)
    {
        var handles = new IntPtr[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            handles[i] = NativeString.FromString(values[i]).Handle;
        }

        fixed (IntPtr* items = handles)
        {
            return new NativeArray(MarshalInterop.objc_msgSend_ptr_ptr(NSArrayClass, SelectArrayWithObjectsCount, (IntPtr)items, (IntPtr)values.Length), false);
        }
    }
}
