/*
 * Binds the authentication API. GetAuth yields an auth handle from a sharee, and that handle is
 * the first argument to the type, username and password setters, IsSupported, GetPfp,
 * RegisterCallback and Free. Three delegate signatures describe the begin, failure and success
 * events that RegisterCallback can attach by name.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowAuth
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_Free", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Free(IntPtr auth);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetAuth", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetAuth(IntPtr sharee);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_GetPfp", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetPfp(IntPtr auth);

        /// <summary>
        /// Takes an existing auth pointer and returns a pointer, rather than creating a handle from
        /// no input.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_Init", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr Init(IntPtr auth);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_IsSupported", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsSupported(IntPtr auth, int type);

        /// <summary>
        /// As with the other RegisterCallback bindings, the delegate passed here must stay
        /// referenced while the library can still call it.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name, System.Delegate function, IntPtr param);

        /// <summary>
        /// The password is marshaled into a temporary native string that lives only for the
        /// duration of the call, so the library has to copy it if it keeps the value.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_SetPassword", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SetPassword(IntPtr auth, string password);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_SetType", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SetType(IntPtr auth, int type);

        [DllImport("libDaldevelWayk", EntryPoint = "NowAuth_SetUsername", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SetUsername(IntPtr auth, string username);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnAuthBeginCallback(IntPtr auth);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnAuthFailureCallback(IntPtr ctx, IntPtr success);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 OnAuthSuccessCallback(IntPtr ctx, IntPtr success);
    }
}
