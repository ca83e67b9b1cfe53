/*
 * Wraps the sharing object native code derives from a shared context.
 */
using System;

namespace Daldevel.Wayk.Net
{
    public class NowSharing : NowObject
    {
        public NowSharing(IntPtr context) : base(Daldevel.Wayk.Native.NativeNow.NowShared_GetSharing(context))
        {
        }
    }
}
