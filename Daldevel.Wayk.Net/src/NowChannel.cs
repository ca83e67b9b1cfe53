/*
 * Base for channel wrappers around a native context, which subclasses activate with Start and
 * deactivate with Stop.
 */
using Daldevel.Wayk.Native;
using System;

namespace Daldevel.Wayk.Net {
    public abstract class NowChannel : NowObject {
        public abstract void Start();
        public abstract void Stop();

        public NowChannel(IntPtr context) : base(context) { }
    }
}
