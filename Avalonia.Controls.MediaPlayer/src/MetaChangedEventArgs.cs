/*
 * Event data carrying a MetaType value, read back through Payload.
 */
using System;

internal class MetaChangedEventArgs : EventArgs
{
    private readonly MetaType _payload;

    public MetaType Payload => _payload;

    public MetaChangedEventArgs(MetaType info)
    {
        _payload = info;
    }
}
