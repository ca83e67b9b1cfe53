/*
 * Wraps a native license token and raises LicenseTokenChange when native code reports a change.
 * The constructor registers one static callback, passing the wrapper as context. The callback maps
 * that context back to its wrapper and raises the event.
 */
using System;
using System.Runtime.CompilerServices;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowLicenseToken : NowObject
    {
        public delegate void LicenseTokenChangeHandler();
        public event LicenseTokenChangeHandler LicenseTokenChange;

        /// <summary>
        /// A single static delegate is shared by every token. Its static field keeps it reachable
        /// for as long as native code may call it.
        /// </summary>
        private readonly static fnOnLicenseTokenChange onLicenseTokenChange = OnLicenseTokenChange;

        public NowLicenseToken(IntPtr ctx) : base(ctx)
        {
            RegisterCallbacks();
        }

        private void RegisterCallbacks()
        {
            RegisterCallback("OnLicenseTokenChange", onLicenseTokenChange);
        }

        private void RegisterCallback(string name, Delegate @delegate)
        {
            using (var utf8Name = (NativeUtf8String)name)
            {
                NativeNow.NowLicenseToken_RegisterCallback(this, (IntPtr)utf8Name, WaykMarshaller.GetDelegateAddress(@delegate), this);
            }
        }

        [MonoPInvokeCallback(typeof(fnOnLicenseTokenChange))]
        private static int OnLicenseTokenChange(IntPtr context)
        {
            // Both the wrapper and the event may be null; the callback still reports 1.
            var thiz = (NowLicenseToken)(NowObject)context;
            thiz?.LicenseTokenChange?.Invoke();

            return 1;
        }
    }
}
