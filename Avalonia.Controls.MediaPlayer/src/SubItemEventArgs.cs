/*
 * Event data carrying a raw NativeMedia pointer, stored as given and exposed read-only.
 */
using System;

internal class SubItemEventArgs : EventArgs
{
    private readonly unsafe NativeMedia* _buffer;

    public unsafe NativeMedia* Buffer => _buffer;

    public unsafe SubItemEventArgs(NativeMedia* param)
    {
        _buffer = param;
    }
}
