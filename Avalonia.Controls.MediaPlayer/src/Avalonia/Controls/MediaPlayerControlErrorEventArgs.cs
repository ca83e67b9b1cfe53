using System;

namespace Avalonia.Controls;

/// <summary>
/// An error the player reported. A handler that sets Handled keeps it from being logged as
/// unhandled.
/// </summary>
public class MediaPlayerControlErrorEventArgs : EventArgs
{
    public MediaPlayerControlErrorEventArgs(string message)
    {
        Message = message;
    }

    public string Message { get; }

    public bool Handled { get; set; }
}
