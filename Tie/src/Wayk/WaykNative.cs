/*
 * Binds entry points of the libDaldevelWayk native library, grouped into static classes by the
 * native object they act on: surface manager, WinPR events and waits, transport, app, license,
 * chat channel, invitation and capabilities. Native objects cross the boundary as opaque IntPtr
 * values that one call returns and later calls take back. For example, GetSurfaceManager feeds the
 * surface calls, and New feeds the license and invitation calls. Every import is cdecl with
 * default marshalling, so strings go in as ANSI copies and bool as a 4-byte BOOL.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    public static class NativeNowSurfaceManager
    {
        /// <summary>
        /// Both index and the count from GetSurfaceCount are ushort, so neither can exceed 65535.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurface", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSurface(IntPtr surfaceManager, ushort index);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurfaceId", CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort GetSurfaceId(IntPtr surfaceManager);

        [DllImport("libDaldevelWayk", EntryPoint = "NowSurfaceManager_GetSurfaceCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern ushort GetSurfaceCount(IntPtr surfaceManager);

        [DllImport("libDaldevelWayk", EntryPoint = "NowShared_GetSurfaceManager", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetSurfaceManager(IntPtr sharee);

        /// <summary>
        /// The managed name SetSurface maps to the native NowSurfaceManager_SelectSurface.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowSurfaceManager_SelectSurface", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetSurface(IntPtr surfaceManager, ushort index);
    }

    public static class NativeNowTie
    {
        /// <summary>
        /// 0xFFFFFFFF is UInt32.MaxValue, the Win32 INFINITE value. Passed as dwMilliseconds to
        /// WaitForMultipleObjects, it means no timeout.
        /// </summary>
        public const UInt32 INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// This follows the Win32 CreateEvent shape: a manual-reset event stays signaled until
        /// ResetEvent, and IntPtr.Zero for lpName gives an unnamed event. The handle is released
        /// with CloseHandle.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "WinPR_CreateEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, IntPtr lpName);

        [DllImport("libDaldevelWayk", EntryPoint = "WinPR_SetEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetEvent(IntPtr handle);

        [DllImport("libDaldevelWayk", EntryPoint = "WinPR_ResetEvent", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool ResetEvent(IntPtr handle);

        [DllImport("libDaldevelWayk", EntryPoint = "WinPR_CloseHandle", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// The handles array is passed as a pointer to its first element and native code reads
        /// count entries, so count must not exceed handles.Length.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_WaitForMultipleObjects", CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 WaitForMultipleObjects(UInt32 count, IntPtr[] handles, bool waitAll, UInt32 dwMilliseconds);

        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_CreateNewExecSession", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateNewExecSession();

        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_CreateCursorHandle", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr CreateCursor(IntPtr cursor);

        /// <summary>
        /// A raw pointer is returned, so the marshaller neither copies nor frees it; the caller
        /// converts it to text itself.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowStatus_GetText", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetText(Int32 status);

        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_InitLogger", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr InitLogger(string filter, string path);

        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_InitAppOnce", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr InitAppOnce(string path);
    }

    public static class NativeNowTransport
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_WSACleanup", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr WSACleanup();

        [DllImport("libDaldevelWayk", EntryPoint = "NowTransport_WSAStartup", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WSAStartup();
    }

    public static class NativeNowApp
    {
        /// <summary>
        /// The managed name New maps to the native NowApp_Get. Release takes no handle, so nothing
        /// from New is passed back.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowApp_Get", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New();

        [DllImport("libDaldevelWayk", EntryPoint = "NowApp_Release", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Release();
    }

    public static class NativeNowLicense
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New();

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_Parse", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Parse(IntPtr license, string serial);

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_IsTrial", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsTrial(IntPtr license);

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_GetCount", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 GetCount(IntPtr license);

        /// <summary>
        /// With a string return type, the marshaller copies the native text and then frees the
        /// returned buffer with CoTaskMemFree, so that buffer has to be allocated that way.
        /// GetExpirationString and GetRemoteFriendlyName follow the same rule.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_GetRegistrationId", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRegistrationId(IntPtr license);

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_GetExpirationString", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetExpirationString(IntPtr license);

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_GetExpirationDate", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool GetExpirationDate(IntPtr license, Int32 day, Int32 month, Int32 year);

        [DllImport("libDaldevelWayk", EntryPoint = "NowLicense_IsExpired", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool IsExpired(IntPtr license);
    }

        public static class NativeNowChat
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChatOnNameChangeCallback(IntPtr ctx, UInt32 timestamp, string friendlyName);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChatOnSyncCallback(IntPtr ctx, UInt32 timestamp, UInt32 capabilities, string friendlyName, IntPtr presence, string statusText);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ChatOnTextCallback(IntPtr ctx, UInt32 flags, UInt32 timestamp, UInt32 messageId, string text);

        /// <summary>
        /// The function argument is marshalled as a function pointer, and name selects which
        /// callback it sets on the channel. The delegate must stay referenced from managed code for
        /// as long as the channel may call it.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowTie_SetChatCallback", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 SetCallback(IntPtr channel, string name, Delegate function);

        [DllImport("libDaldevelWayk", EntryPoint = "NowChat_SendText", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr SendText(IntPtr channel, string message, UInt32 flags);

        [DllImport("libDaldevelWayk", EntryPoint = "NowChat_SetFriendlyName", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetFriendlyName(IntPtr channel, string friendlyName);

        [DllImport("libDaldevelWayk", EntryPoint = "NowChat_GetRemoteFriendlyName", CallingConvention = CallingConvention.Cdecl)]
        public static extern string GetRemoteFriendlyName(IntPtr channel);
    }

    public static class NativeNowInvitation
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowInvitation_New", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New();

        [DllImport("libDaldevelWayk", EntryPoint = "NowInvitation_SetWaykLink", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool SetWaykLink(IntPtr invitation, string link);

        [DllImport("libDaldevelWayk", EntryPoint = "NowInvitation_OpenLink", CallingConvention = CallingConvention.Cdecl)]
        public static extern int OpenLink(IntPtr invitation, string link);

        /// <summary>
        /// GetTargetId and GetDenUrl return raw pointers that the caller must read itself; nothing
        /// in these bindings frees them.
        /// </summary>
        [DllImport("libDaldevelWayk", EntryPoint = "NowInvitation_GetTargetId", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetTargetId(IntPtr invitation);

        [DllImport("libDaldevelWayk", EntryPoint = "NowInvitation_GetDenUrl", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetDenUrl(IntPtr invitation);
    }

    public static class NativeNowCapabilities
    {
        [DllImport("libDaldevelWayk", EntryPoint = "NowCapabilities_GetInputActionDef", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetInputActionDef(IntPtr ctx, UInt16 code);
    }
}
