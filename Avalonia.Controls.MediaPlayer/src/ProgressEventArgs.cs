/*
 * Event data carrying a float value, read back through Scale.
 */
using System;

internal class ProgressEventArgs : EventArgs
{
    private readonly float _scale;

    public float Scale => _scale;

    public ProgressEventArgs(float progress)
    {
        _scale = progress;
    }
}
