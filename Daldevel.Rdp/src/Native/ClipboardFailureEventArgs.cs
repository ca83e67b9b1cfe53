namespace Daldevel.Rdp.Native;

/// <summary>
/// Which clipboard operation failed, and why.
/// </summary>
public class ClipboardFailureEventArgs : EventArgs
{
    public enum FailureReason
    {
        Unknown,
        NoData,
        NoConversion,
        ConversionFailed,
        ResponseFailed,
        Timeout,
        ChannelError,
    }

    public ClipboardFailureEventArgs(ClipboardOperation operation, FailureReason reason)
    {
        Operation = operation;
        Reason = reason;
    }

    public ClipboardOperation Operation { get; }

    public FailureReason Reason { get; }
}
