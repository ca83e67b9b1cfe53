/*
 * Wraps a native clipboard channel context. Start and Stop raise the private onStart and onStop
 * events, so with no subscriber they do nothing, and private helpers register named native
 * callbacks and read the channel's event handle.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowClipboardChannel : NowChannel {
        private delegate void OnChannelHandler();

        private event OnChannelHandler onStart;
        private event OnChannelHandler onStop;

        public NowClipboardChannel(IntPtr context) : base(context) { }

        public override void Start() {
            onStart?.Invoke();
        }

        public override void Stop() {
            onStop?.Invoke();
        }

        /// <summary>
        /// True only when the native registration returns 1; RemoveCallback registers the name with
        /// a null delegate.
        /// </summary>
        private bool SetCallback(string name, Delegate @delegate) {
            using (NativeUtf8String nativeName = name) {
                return NativeNow.NowTie_SetClipboardCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(@delegate)) == 1;
            }
        }

        private bool RemoveCallback(string name) {
            return SetCallback(name, null);
        }

        private int CheckEventHandle() {
            return NativeNow.NowClipboardChannel_CheckEventHandle(this);
        }

        private IntPtr GetEventHandle() {
            return NativeNow.NowClipboardChannel_GetEventHandle(this);
        }
    }
}
