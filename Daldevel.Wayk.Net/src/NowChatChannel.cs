/*
 * Bridges a native chat channel to .NET events. Start registers three static callbacks by name
 * with the native side, and each callback converts the native chat pointer back to a
 * NowChatChannel and raises NameChange, Sync or Text. Stop registers the same names with a null
 * delegate. The local friendly name is cached on set and pushed to native code, while the remote
 * name and outgoing text go straight through native calls.
 */
using System;

using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowChatChannel : NowChannel {

        private string localFriendlyName;

        public event NameChangeHandler NameChange;
        public event SyncHandler Sync;
        public event TextHandler Text;

        /// <summary>
        /// Held in fields so that the delegates whose addresses go to native code stay reachable as
        /// long as this channel does; a delegate collected by the garbage collector would leave
        /// native code calling a released thunk.
        /// </summary>
        private readonly fnChatOnNameChange onNameChange = NowChatOnNameChange;
        private readonly fnChatOnSync onSync = NowChatOnSync;
        private readonly fnChatOnText onText = NowChatOnText;

        public NowChatChannel(IntPtr context) : base(context) { }

        public override void Start() {
            SetCallback("OnNameChange", onNameChange);
            SetCallback("OnSync", onSync);
            SetCallback("OnText", onText);
        }

        public override void Stop() {
            RemoveCallback("OnNameChange");
            RemoveCallback("OnSync");
            RemoveCallback("OnText");
        }

        /// <summary>
        /// The getter returns only the last value set through this property, or an empty string
        /// before any set; it never asks native code.
        /// </summary>
        public string LocalFriendlyName {
            get {
                return localFriendlyName ?? "";
            }
            set {
                localFriendlyName = value;
                using (NativeUtf8String nativeFriendlyName = value) {
                    NativeNow.NowChat_SetFriendlyName(this, nativeFriendlyName);
                }
            }
        }

        public string RemoteFriendlyName => WaykMarshaller.GetUtf8String(NativeNow.NowChat_GetRemoteFriendlyName(this));

        /// <summary>
        /// Returns true only when the native registration returns 1, and the callback name exists
        /// as UTF-8 only for the call.
        /// </summary>
        private bool SetCallback(string name, Delegate @delegate) {
            using (NativeUtf8String nativeName = name) {
                return NativeNow.NowTie_SetChatCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(@delegate)) == 1;
            }
        }

        private bool RemoveCallback(string name) {
            return SetCallback(name, null);
        }

        /// <summary>
        /// True when the native send returns a positive value, so zero or negative results read as
        /// failure.
        /// </summary>
        public bool SendText(string message) {
            using (NativeUtf8String nativeString = message) {
                return NativeNow.NowChat_SendText(this, nativeString, 0) > 0;
            }
        }

        public delegate void NameChangeHandler(NowChatChannel chat, string friendlyName);

        [MonoPInvokeCallback(typeof(fnChatOnNameChange))]
        private static void NowChatOnNameChange(IntPtr chat, UInt32 timestamp, IntPtr friendlyName) {
            var nowChat = (NowChatChannel)chat;
            nowChat.NameChange?.Invoke(nowChat, WaykMarshaller.GetUtf8String(friendlyName));
        }

        public delegate void SyncHandler(NowChatChannel chat);

        /// <summary>
        /// Only the channel is reported to subscribers; the timestamp, capabilities, friendly name,
        /// presence and status text are dropped.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnChatOnSync))]
        private static void NowChatOnSync(IntPtr chat, UInt32 timestamp, UInt32 capabilities, IntPtr friendlyName,
            NowChatStatus presence, IntPtr statusText) {
            var nowChat = (NowChatChannel)chat;
            nowChat.Sync?.Invoke(nowChat);
        }

        public delegate void TextHandler(NowChatChannel chat, string msg, UInt32 timestamp);

        /// <summary>
        /// The flags and message id are dropped, and the text is decoded from UTF-8 and passed
        /// along with its timestamp.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnChatOnText))]
        private static void NowChatOnText(IntPtr chat, byte flags, UInt32 timestamp, UInt32 messageId, IntPtr text) {
            var nowChat = (NowChatChannel)chat;
            nowChat.Text?.Invoke(nowChat, WaykMarshaller.GetUtf8String(text), timestamp);
        }
    }
}
