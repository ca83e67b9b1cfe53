/*
 * Event data carrying a MediaState value, read back through Outcome.
 */
using System;

internal class MediaEventArgs : EventArgs
{
    private readonly MediaState _outcome;

    public MediaState Outcome => _outcome;

    public MediaEventArgs(MediaState stats)
    {
        _outcome = stats;
    }
}
