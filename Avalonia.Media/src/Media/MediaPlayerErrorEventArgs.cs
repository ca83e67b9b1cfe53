/*
 * Carries a player error message; only internal code can create one.
 */
using System;
using Avalonia.Media;

namespace Avalonia.Media;

public class MediaPlayerErrorEventArgs : EventArgs
{
    public string Message { get; }

    internal MediaPlayerErrorEventArgs(string message)
    {
        Message = message;
    }
}
