/*
 * Event data carrying a Priority value, read back through Details.
 */
using System;

internal class ParseEventArgs : EventArgs
{
    private readonly Priority _details;

    public Priority Details => _details;

    public ParseEventArgs(Priority data)
    {
        _details = data;
    }
}
