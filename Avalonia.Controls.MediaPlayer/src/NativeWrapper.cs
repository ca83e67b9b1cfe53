/// <summary>
/// Wraps a native object, with or without an ownership flag, to convert host times into item times
/// and to request media data change notifications in advance.
/// </summary>
internal class NativeWrapper : NativeObject
{
    private static readonly IntPtr SelectItemTimeForHostTime = MarshalInterop.sel_registerName("itemTimeForHostTime:");
    private static readonly IntPtr SelectRequestMediaDataChange = MarshalInterop.sel_registerName("requestNotificationOfMediaDataChangeWithAdvanceInterval:");

    public NativeWrapper(IntPtr instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }

    public NativeWrapper(IntPtr instance)
        : base(instance)
    {
    }

    public CmTime ItemTimeForHostTime(double hostTime)
    {
        return MarshalInterop.objc_msgSend_time_double(Handle, SelectItemTimeForHostTime, hostTime);
    }

    /// <summary>
    /// The interval is passed straight through as a double, with no checks.
    /// </summary>
    public void RequestMediaDataChangeNotification(double advanceInterval)
    {
        MarshalInterop.objc_msgSend_void_double(Handle, SelectRequestMediaDataChange, advanceInterval);
    }
}
