/*
 * Binds the challenge object that NativeNowAuth.GetPfp returns. GetQuestion reads the question as
 * a native pointer, SetAnswer supplies the reply, the friendly name and text setters fill in
 * display strings, and RegisterCallback attaches the challenge and answer handlers.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowPfp
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowPfp_GetQuestion", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetQuestion(IntPtr pfp);

        [DllImport("libDaldevelWayk", EntryPoint = "NowPfp_RegisterCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr auth, string name, System.Delegate function, IntPtr param);

        [DllImport("libDaldevelWayk", EntryPoint = "NowPfp_SetAnswer", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAnswer(IntPtr pfp, string answer);

        /// <summary>
        /// question reaches the handler already marshaled as a managed string, while answer is a
        /// raw pointer paired with maxAnswer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Boolean OnPfpAnswerChallengeCallback(IntPtr context, String question, IntPtr answer, Int32 maxAnswer);

        /// <summary>
        /// The Boolean result is marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Boolean OnPfpChallengeCallback(IntPtr context, IntPtr pfp, IntPtr challenge);

        [DllImport("libDaldevelWayk", EntryPoint = "NowPfp_SetFriendlyName", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetFriendlyName(IntPtr auth, string name);

        [DllImport("libDaldevelWayk", EntryPoint = "NowPfp_SetFriendlyText", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetFriendlyText(IntPtr auth, string text);
    }
}
