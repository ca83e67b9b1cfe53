/*
 * Wraps a native OAuth client taken from OAuth data, reading its token, username, verification URI
 * and login state from native code on each property access. A native success callback, once
 * registered, raises one static managed event.
 */
using System;
using Daldevel.Wayk.Native;

namespace Daldevel.Wayk.Net
{
    public class NowOAuthClient : NowObject
    {
        public delegate void OnAuthorizationSuccessHandler();
        public static event OnAuthorizationSuccessHandler OnAuthorizationSuccess;

        /// <summary>
        /// Holding the delegate in a field keeps it reachable while this object lives, since native
        /// code keeps only its address.
        /// </summary>
        private readonly fnOnAuthorizationSuccess onAuthorizationSuccess = NowOAuthClient_OnAuthorizationSuccess;

        public string AccessToken => WaykMarshaller.GetUtf8String(NativeNow.NowOAuthClient_GetAccessToken(Context));
        public string Username => WaykMarshaller.GetUtf8String(NativeNow.NowOAuthClient_GetUsername(Context));
        public string VerificationUri => WaykMarshaller.GetUtf8String(NativeNow.NowOAuthClient_GetVerificationUri(Context));
        public bool LoggedIn => NativeNow.NowOAuthClient_LoggedIn(Context);

        /// <summary>
        /// The argument is OAuth data, not the client; the client context is fetched from it first.
        /// </summary>
        public NowOAuthClient(IntPtr oAuthData) : base(NativeNow.NowDenOAuthData_GetOAuthClient(oAuthData))
        {
        }

        public void StartTokenRequest()
        {
            NativeNow.NowOAuthClient_StartTokenRequestThread(Context);
        }

        public void StopTokenRequest()
        {
            NativeNow.NowOAuthClient_StopTokenRequestThread(Context);
        }

        /// <summary>
        /// Static, so subscribers hear successes from any client; the context argument is ignored.
        /// </summary>
        private static int NowOAuthClient_OnAuthorizationSuccess(IntPtr ctx)
        {
            OnAuthorizationSuccess?.Invoke();

            return 1;
        }

        public bool SetOnAuthorizationSuccessCallback()
        {
            return SetCallback(nameof(OnAuthorizationSuccess), onAuthorizationSuccess);
        }

        /// <summary>
        /// Context is passed both as target and as the user argument handed back to the callback.
        /// </summary>
        public bool SetCallback(string name, Delegate @delegate)
        {
            using (var callbackString = (NativeUtf8String)name)
                return NativeNow.NowOAuthClient_RegisterCallback(Context, callbackString, WaykMarshaller.GetDelegateAddress(@delegate), Context);
        }

        public bool RemoveOnAuthorizationSuccessCallback()
        {
            return SetCallback(nameof(OnAuthorizationSuccess), null);
        }

        public bool SendAuthorizationRequest()
        {
            // Only a native result of exactly 1 counts as success.
            return NativeNow.NowOAuthClient_SendAuthorizationRequest(Context) == 1;
        }

        public void Logout()
        {
            NativeNow.NowOAuthClient_Logout(Context);
        }
    }
}
