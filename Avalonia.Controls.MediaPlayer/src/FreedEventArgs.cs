/*
 * Event data carrying a raw NativeMedia pointer, stored as given and exposed read-only.
 */
using System;

internal class FreedEventArgs : EventArgs
{
    private readonly unsafe NativeMedia* _nativeValue;

    public unsafe NativeMedia* NativeValue => _nativeValue;

    public unsafe FreedEventArgs(NativeMedia* param)
    {
        _nativeValue = param;
    }
}
