/*
 * Wraps a native authentication object and exposes its credentials and options as properties that
 * read and write native state directly. The constructor registers three static callbacks by name.
 * Native code calls them with the auth pointer, which is converted back to the NowAuth wrapper
 * before the AuthBegin, AuthFailure or AuthSuccess event is raised. String setters encode values
 * into temporary UTF-8 buffers that are freed once the native setter returns.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net {
    public class NowAuth : NowObject, IDisposable {
        public delegate bool AuthBeginHandler(NowAuth auth);

        public delegate bool AuthFailureHandler(NowAuth auth, UInt32 status);

        public delegate bool AuthSuccessHandler(NowAuth auth);

        internal NowAuth(IntPtr sharee) : base(sharee) {
            RegisterCallbacks();
        }

        public event AuthBeginHandler AuthBegin;

        public event AuthSuccessHandler AuthSuccess;

        public event AuthFailureHandler AuthFailure;

        /// <summary>
        /// Created on first read and cached for the life of this wrapper.
        /// </summary>
        public NowPfp Pfp => pfp ?? (pfp = new NowPfp(NativeNow.NowAuth_GetPfp(this)));

        public String Password {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowAuth_GetPassword(this));
            set {
                using(var passwordString = (NativeUtf8String)value) {
                    NativeNow.NowAuth_SetPassword(this, passwordString);
                }
            }
        }

        public String Username {
            get => WaykMarshaller.GetUtf8String(NativeNow.NowAuth_GetUsername(this));
            set {
                using(var usernameString = (NativeUtf8String)value) {
                    NativeNow.NowAuth_SetUsername(this, usernameString);
                }
            }
        }

        public bool RememberPassword {
            get => NativeNow.NowAuth_GetRememberPassword(this);
            set => NativeNow.NowAuth_SetRememberPassword(this, value);
        }

        public bool AutomaticLogin {
            get => NativeNow.NowAuth_GetAutomaticLogin(this);
            set => NativeNow.NowAuth_SetAutomaticLogin(this, value);
        }

        public NowAuthType Type
        {
            // The native type is stored as a byte, so the setter keeps only the low eight bits of
            // the enum value.
            get => (NowAuthType) NativeNow.NowAuth_GetType(this);
            set => NativeNow.NowAuth_SetType(this, (byte)value);
        }

        public void Init() {
            NativeNow.NowAuth_Init(this);
        }

        public bool IsSupported(NowAuthType type) {
            return NativeNow.NowAuth_IsSupported(this, type);
        }

        /// <summary>
        /// Returns the native registration result, which RegisterCallbacks ignores.
        /// </summary>
        bool RegisterCallback(String name, Delegate @delegate) {
            using(var nameNative = (NativeUtf8String)name) {
                return NativeNow.NowAuth_RegisterCallback(this, nameNative, WaykMarshaller.GetDelegateAddress(@delegate), this);
            }
        }

        /// <summary>
        /// Returns 1, letting authentication start, unless a handler returns false. With no wrapper
        /// or no handler the result is null and counts as true. With several handlers, only the
        /// return value of the last one counts.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnAuthOnClientBegin))]
        static Int32 OnClientBegin(IntPtr auth) {
            NowAuth nowAuth = (NowAuth)auth;
            var result = nowAuth?.AuthBegin?.Invoke(nowAuth);
            return result ?? true ? 1 : 0;
        }

        /// <summary>
        /// Copies the native failure structure and passes only its status field to AuthFailure
        /// handlers; the callback returns 1 in every case.
        /// </summary>
        [MonoPInvokeCallback(typeof(fnAuthOnFailure))]
        static Int32 OnFailure(IntPtr auth, IntPtr failure) {
            NowAuth nowAuth = (NowAuth)auth;
            NowAuthenticateFailureMessage? failureMessage = WaykMarshaller.PtrToStructure<NowAuthenticateFailureMessage>(failure);
            nowAuth?.AuthFailure?.Invoke(nowAuth, failureMessage.Value.status);
            return 1;
        }

        [MonoPInvokeCallback(typeof(fnAuthOnSuccess))]
        static Int32 OnSuccess(IntPtr auth, IntPtr success) {
            NowAuth nowAuth = (NowAuth)auth;
            nowAuth?.AuthSuccess?.Invoke(nowAuth);
            return 1;
        }

        /// <summary>
        /// These are instance fields so that this wrapper keeps the delegates referenced while
        /// native code holds their addresses.
        /// </summary>
        readonly fnAuthOnClientBegin onClientBegin = OnClientBegin;
        readonly fnAuthOnFailure onFailure = OnFailure;
        readonly fnAuthOnSuccess onSuccess = OnSuccess;

        void RegisterCallbacks() {
            RegisterCallback("OnClientBegin", onClientBegin);
            RegisterCallback("OnFailure", onFailure);
            RegisterCallback("OnSuccess", onSuccess);
        }

        private NowPfp pfp = null;
    }
}
