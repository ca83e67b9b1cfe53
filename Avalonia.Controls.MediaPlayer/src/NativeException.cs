using System;

/// <summary>
/// The native library failed; the message is libvlc's last error text, if it gave one.
/// </summary>
internal class NativeException : Exception
{
    public NativeException(string? message)
        : base(message ?? "The native library reported an error.")
    {
    }
}
