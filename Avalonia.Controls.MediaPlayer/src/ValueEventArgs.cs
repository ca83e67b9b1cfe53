/*
 * Generic event data carrying a single value of any type, fixed at construction.
 */
using System;

internal class ValueEventArgs<T> : EventArgs
{
    private readonly T _value;

    public T Value => _value;

    public ValueEventArgs(T pos)
    {
        _value = pos;
    }
}
