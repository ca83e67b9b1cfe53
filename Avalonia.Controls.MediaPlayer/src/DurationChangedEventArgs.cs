/*
 * Event data carrying a TimeSpan duration, read back through Duration.
 */
using System;

internal class DurationChangedEventArgs : EventArgs
{
    private readonly TimeSpan _duration;

    public TimeSpan Duration => _duration;

    public DurationChangedEventArgs(TimeSpan pos)
    {
        _duration = pos;
    }
}
