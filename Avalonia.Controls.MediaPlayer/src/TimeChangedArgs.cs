/// <summary>
/// Wraps the change dictionary that a key-value notification delivers to NativeCallbackObserver.
/// </summary>
internal class TimeChangedArgs : NativeObject
{
    public TimeChangedArgs(nint instance, bool ownsInstance)
        : base(instance, ownsInstance)
    {
    }
}
