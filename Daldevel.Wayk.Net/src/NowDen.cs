using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldevel.Wayk.Net
{
    using Native;

    /// <summary>
    /// Managed handle to a native den client. Construction registers the state-change and
    /// access-token callbacks against this instance.
    /// </summary>
    public class NowDen : NowObject, IDisposable
    {
        private const int LISTENER_SIZE = 256;
        private const int TOKEN_SIZE = 16384;
        private const int JET_URL_SIZE = 1024;

        public delegate void NowDenOnStateChangeEventHandler(string url, NowDenState state);
        public delegate string NowDenOnGetAccessTokenEventHandler(string url, string authContextId);

        /// <summary>
        /// Static, so every instance raises these events. The URL argument tells handlers which den
        /// the event came from.
        /// </summary>
        public static event NowDenOnStateChangeEventHandler OnStateChange;
        public static event NowDenOnGetAccessTokenEventHandler OnGetAccessToken;

        public string Url
        {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowDen_GetUrl(this));
            set
            {
                using NativeUtf8String nativeUrl = (NativeUtf8String)value;
                NativeNow.NowDen_SetUrl(this, nativeUrl);
            }
        }
        public bool Enabled
        {
            get => NativeNow.NowDen_GetEnabled(this);
            set => NativeNow.NowDen_SetEnabled(this, value);
        }
        public static NowDenError GetError(int status) => NativeNow.NowDen_GetError(status);
        public NowDenError LastError => NativeNow.NowDen_GetLastError(this);
        public NowDenState State => NativeNow.NowDen_GetState(this);
        public bool OnDemand
        {
            get => NativeNow.NowDen_GetOnDemand(this);
            set => NativeNow.NowDen_SetOnDemand(this, value);
        }
        public string AuthContextId
        {
            set
            {
                using NativeUtf8String nativeAuthContextId = (NativeUtf8String)value;
                NativeNow.NowDen_SetAuthContextId(this, nativeAuthContextId);
            }
        }

        /// <summary>
        /// The handle is only borrowed for the native call. Get(string) frees the native URL string
        /// right after construction returns.
        /// </summary>
        private NowDen(IntPtr urlHandle) : base(NativeNow.NowDen_Get(urlHandle))
        {
            RegisterCallbacks();
        }

        private NowDen() : base(NativeNow.NowDen_Get(IntPtr.Zero))
        {
            RegisterCallbacks();
        }

        public static NowDen Get()
        {
            return new NowDen();
        }

        public static NowDen Get(string url)
        {
            NowDen den;
            using (NativeUtf8String nativeUrl = (NativeUtf8String)url)
            {
                den = new NowDen(nativeUrl.Handle);
            }

            return den;
        }

        public int Start()
        {
            return NativeNow.NowDen_Start(this);
        }

        /// <summary>
        /// listener and token are assigned only on NOW_DEN_NO_ERROR. On any error the caller's
        /// values are left unchanged.
        /// </summary>
        public NowDenError CreateAndTestRdpTcpSession(string hostname, ref string listener, ref string token)
        {
            using NativeUtf8String nativeHostname = (NativeUtf8String)hostname;
            // Fixed buffers of 256 and 16384 bytes are passed with their sizes so native code can
            // bound its writes.
            IntPtr listenerBuffer = Marshal.AllocHGlobal(LISTENER_SIZE);
            IntPtr tokenBuffer = Marshal.AllocHGlobal(TOKEN_SIZE);
            NowDenError result = NativeNow.NowDen_CreateAndTestRdpTcpSession(
                this, nativeHostname.Handle, listenerBuffer, LISTENER_SIZE, tokenBuffer, TOKEN_SIZE
            );

            if (result == NowDenError.NOW_DEN_NO_ERROR)
            {
                listener = WaykMarshaller.GetUtf8String(listenerBuffer);
                token = WaykMarshaller.GetUtf8String(tokenBuffer);
            }
            // Both buffers are freed after the strings are copied out. If the native call throws,
            // they are not freed.
            Marshal.FreeHGlobal(listenerBuffer);
            Marshal.FreeHGlobal(tokenBuffer);

            return result;
        }

        /// <summary>
        /// jetUrl is set only on success. The three native strings are released when the method
        /// exits.
        /// </summary>
        public NowDenError CreateAndTestPwshSession(string hostname, string username, string password, ref string jetUrl)
        {
            using NativeUtf8String nativeHostname = (NativeUtf8String)hostname;
            using NativeUtf8String nativeUsername = (NativeUtf8String)username;
            using NativeUtf8String nativePassword = (NativeUtf8String)password;
            IntPtr jetUrlBuffer = Marshal.AllocHGlobal(JET_URL_SIZE);
            NowDenError result = NativeNow.NowDen_CreateAndTestPwshSession(
                this, nativeHostname.Handle, nativeUsername.Handle, nativePassword.Handle,
                jetUrlBuffer, JET_URL_SIZE
            );

            if (result == NowDenError.NOW_DEN_NO_ERROR)
            {
                jetUrl = WaykMarshaller.GetUtf8String(jetUrlBuffer);
            }
            Marshal.FreeHGlobal(jetUrlBuffer);

            return result;
        }

        public void EditEnter()
        {
            NativeNow.NowDen_EditEnter(this);
        }

        public bool EditLeave()
        {
            return NativeNow.NowDen_EditLeave(this);
        }

        public void SetSettings(IntPtr settings)
        {
            NativeNow.NowDen_SetSettings(this, settings);
        }

        public void Refresh()
        {
            NativeNow.NowDen_Refresh(this);
        }

        public static string GetErrorMessage(NowDenError error)
        {
            return WaykMarshaller.GetUtf8String(NativeNow.NowDenClientInfo_GetDenErrorMessage(error));
        }

        /// <summary>
        /// Releases the native den before the base handle is disposed, so the release call still
        /// sees a valid handle.
        /// </summary>
        public override void Dispose()
        {
            NativeNow.NowDen_Release(this);
            base.Dispose();
        }

        private void RegisterCallbacks()
        {
            RegisterCallback("DenClientOnStateChange", onDenClientStateChange);
            RegisterCallback("DenClientOnGetAccessToken", onDenClientGetAccessToken);
        }

        private void RegisterCallback(string name, Delegate @delegate)
        {
            using NativeUtf8String nativeName = (NativeUtf8String)name;
            NativeNow.NowDen_RegisterCallback(this, nativeName, WaykMarshaller.GetDelegateAddress(@delegate), IntPtr.Zero);
        }

        /// <summary>
        /// Held in static fields so the delegates stay alive while native code keeps their
        /// addresses.
        /// </summary>
        private static readonly fnDenClientOnStateChange onDenClientStateChange = OnDenClientStateChange;
        [MonoPInvokeCallback(typeof(fnDenClientOnStateChange))]
        private static void OnDenClientStateChange(IntPtr context, IntPtr den, NowDenState state)
        {
            string urlStr = WaykMarshaller.GetUtf8String(NativeNow.NowDen_GetUrl(den));
            OnStateChange?.Invoke(urlStr, state);
        }

        private static readonly fnDenClientOnGetAccessToken onDenClientGetAccessToken = OnDenClientGetAccessToken;
        /// <summary>
        /// The attribute names the state-change delegate type even though this method has the
        /// access-token signature.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnDenClientOnStateChange))]
        private static int OnDenClientGetAccessToken(IntPtr context, IntPtr den, IntPtr accessTokenBuf, UIntPtr accessTokenLen)
        {
            string urlStr = WaykMarshaller.GetUtf8String(NativeNow.NowDen_GetUrl(den));
            string authContextId = WaykMarshaller.GetUtf8String(NativeNow.NowDen_GetAuthContextId(den));
            // With no subscriber, or an empty token, the callback returns 0.
            string accessToken = OnGetAccessToken?.Invoke(urlStr, authContextId);
            if (string.IsNullOrEmpty(accessToken))
            {
                // 0 = token could not be retrieved
                return 0;
            }

            byte[] tokenBytes = Encoding.UTF8.GetBytes(accessToken);
            // The buffer needs room for the token plus a nul terminator. For a 10-byte token, the
            // length must be at least 11, so a length of 10 returns -1.
            if (accessTokenLen.ToUInt32() <= tokenBytes.Length)
            {
                // negative length = buffer too small
                return -1;
            }

            Marshal.Copy(tokenBytes, 0, accessTokenBuf, tokenBytes.Length);
            // write nul-terminator
            Marshal.WriteByte(accessTokenBuf, tokenBytes.Length, 0);

            // positive length = length that was copied to buffer
            return tokenBytes.Length;
        }
    }
}
