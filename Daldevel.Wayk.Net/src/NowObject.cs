/*
 * Maps each native context pointer to the managed wrapper first created for it, in one static
 * dictionary, so pointers coming back from native code convert implicitly to their wrapper.
 */
using System;
using System.Collections.Concurrent;

namespace Daldevel.Wayk.Net
{
    public abstract class NowObject : IDisposable
    {
        public IntPtr Context { get; }

        private static readonly NowNativeContextDictionary contexts = new NowNativeContextDictionary();

        protected NowObject(IntPtr context)
        {
            Context = context;

            // Later wrappers of a registered context stay unmapped.
            if (!contexts.ContainsKey(context))
                contexts.Add(this);
        }

        public static implicit operator IntPtr(NowObject obj)
        {
            return obj.Context;
        }

        public static implicit operator NowObject(IntPtr context)
        {
            return contexts.TryGetValue(context, out NowObject refObj) ? refObj : null;
        }

        protected static NowObject GetObject(IntPtr context)
        {
            return context;
        }

        public virtual void Dispose()
        {
            // The identity check keeps an unmapped duplicate from removing the first wrapper's
            // entry.
            if (contexts.TryGetValue(Context, out NowObject refObj) && ReferenceEquals(refObj, this))
                contexts.Remove(Context);
        }
    }
}
