/*
 * Carries the new natural size of the video, which may be null.
 */
using System;
using Avalonia;

namespace Avalonia.Media;

public class NaturalSizeChangedEventArgs : EventArgs
{
    public NaturalSizeChangedEventArgs(Size? newSize)
    {
        NewSize = newSize;
    }

    public Size? NewSize { get; }
}
