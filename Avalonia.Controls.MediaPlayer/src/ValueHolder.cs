/*
 * EventArgs-derived box for a single value that can be replaced after construction, unlike
 * ValueEventArgs.
 */
using System;

internal class ValueHolder<T> : EventArgs
{
    private T _value;

    public T Value {
        get {
            return _value;
        }
        set {
            _value = value;
        }
    }

    public ValueHolder(T pos)
    {
        _value = pos;
    }
}
