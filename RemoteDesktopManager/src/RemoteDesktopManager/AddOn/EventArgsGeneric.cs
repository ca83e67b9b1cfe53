/*
 * Event arguments that carry one value of any type; the value is set in the constructor and cannot
 * be changed afterwards.
 */
using System;

namespace RemoteDesktopManager.AddOn
{
    public class EventArgsGeneric<T> : EventArgs
    {
        public EventArgsGeneric(T value)
        {
            this.Value = value;
        }

        public T Value
        {
            get;
            private set;
        }
    }
}
