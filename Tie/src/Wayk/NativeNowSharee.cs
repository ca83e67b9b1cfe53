/*
 * Declares P/Invoke bindings to the native library libDaldevelWayk, plus delegate types for the
 * callbacks that library can invoke, all using the cdecl calling convention. New takes a settings
 * pointer and returns an opaque IntPtr; most other entry points take that pointer as their first
 * argument, and Free takes it too. Callbacks are attached by passing one of the delegates below,
 * with a name and a parameter pointer, to RegisterCallback. The delegate has to stay referenced
 * from managed code for as long as native code may call it, or the garbage collector can reclaim
 * it. Functions returning bool use the default marshalling, a 4-byte BOOL, and strings are passed
 * with the default string marshalling because no CharSet is set.
 */
using System;
using System.Runtime.InteropServices;

namespace Tie.Wayk
{
    //
    //  Entry Points 
    //

    public static class NativeNowSharee
    {
        //  NowSharee_CheckEventHandles
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_CheckEventHandles",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int CheckEventHandles(IntPtr sharee);

        //  NowSharee_Closing
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_Closing",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int Closing(IntPtr sharee);

        //  NowSharee_Connect
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_Connect",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr sharee, string hostname, int port, uint timeout, IntPtr handle);

        //  NowSharee_ConnectWithDenID
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_ConnectWithDenID",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConnectWithDenID(IntPtr sharee, string targetId, int timeout, IntPtr handle);

        //  NowSharee_ConnectUrl
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_ConnectUrl",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int ConnectUrl(IntPtr sharee, string url, int timeout, IntPtr handle);

        //  NowSharee_Free
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_Free",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int Free(IntPtr sharee);

        //  NowSharee_GetEventHandles
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetEventHandles",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetEventHandles(IntPtr sharee, IntPtr handles);

        //  NowSharee_GetState
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetState",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetState(IntPtr sharee);

        //  NowSharee_GetStatus
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetStatus",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetStatus(IntPtr sharee);

        //  NowSharee_GetSurfaceHeight
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetSurfaceHeight",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetSurfaceHeight(IntPtr surfaceManager);

        //  NowSharee_GetSurfaceWidth
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetSurfaceWidth",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetSurfaceWidth(IntPtr surfaceManager);

        //  NowSharee_New
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_New", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr New(IntPtr settings);

        //  NowSharee_RegisterCallback
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_RegisterCallback",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern bool RegisterCallback(IntPtr sharee, string name, Delegate function, IntPtr param);

        //  NowSharee_SendAssociateRequest
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendAssociateRequest", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendAssociateRequest(IntPtr sharee, ushort flag, uint sessionId);

        //  NowSharee_SendKeyboardEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendKeyboardEvent", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendKeyboardEvent(IntPtr sharee, byte flag, ushort x);

        //  NowSharee_SendUnicodeEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendUnicodeEvent", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendUnicodeEvent(IntPtr sharee, byte flag, byte[] x);

        //  NowSharee_SendMouseEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendMouseEvent", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendMouseEvent(IntPtr sharee, byte flag, int x, int y);

        //  NowSharee_SendScrollEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendScrollEvent",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendMouseScrollEvent(IntPtr sharee, byte flag, int x, int y);

        //  NowSharee_SendToggleEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendToggleEvent", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendToggleEvent(IntPtr sharee, byte flag, ushort x);

        //  NowSharee_SetPassword
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SetPassword",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetPassword(IntPtr sharee, string password);

        //  NowSharee_SetUsername
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SetUsername", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetUsername(IntPtr sharee, string username);

        //  NowSharee_Start
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_Start", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern bool Start(IntPtr sharee);

        //  NowSharee_Close
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_Close",
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void Close(IntPtr sharee, int nstatus);

        //  NowTransport_IsAddress
        [DllImport("libDaldevelWayk", EntryPoint = "NowTransport_IsAddress", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern bool NowTransport_IsAddress(string address, uint flags);

        //  NowTimer_Create
        [DllImport("libDaldevelWayk", EntryPoint = "NowTimer_Create", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr NowTimer_Create(IntPtr timer, uint delay, uint id);

        //  NowTimer_Start
        [DllImport("libDaldevelWayk", EntryPoint = "NowTimer_Start", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void NowTimer_Start(ref IntPtr timer, ulong currentTime);

        //  NowTimer_GetTimeout
        [DllImport("libDaldevelWayk", EntryPoint = "NowTimer_GetTimeout", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern uint NowTimer_GetTimeout(ref IntPtr timer, ulong currentTime);

        //  NowApp_Release
        [DllImport("libDaldevelWayk", EntryPoint = "NowApp_Release", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern void NowApp_Release();

        //  NowSharee_GetCapabilities
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_GetCapabilities", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr GetCapabilities(IntPtr ctx);

        //  NowSharee_SendActionEvent
        [DllImport("libDaldevelWayk", EntryPoint = "NowSharee_SendActionEvent", 
            CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendActionEvent(IntPtr iface, byte flags, ushort code);

        //
        //  Callbacks 
        //
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAssociateInfoCallback(IntPtr ctx, IntPtr sharee, IntPtr info);
        
        /// <summary>
        /// Declares the callback that receives an associate response. It has the same shape as the
        /// associate-info callback: a context pointer, the sharee pointer, and a pointer to the
        /// response data, which stays a raw IntPtr and must be read manually. The
        /// UnmanagedFunctionPointer attribute makes the delegate's function pointer use cdecl.
        /// Without it, .NET would use its platform default, which on 32-bit Windows is stdcall and
        /// would break the stack cleanup.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnAssociateResponseCallback(IntPtr ctx, IntPtr sharee, IntPtr response);

        /// <summary>
        /// Declares the callback for a closing channel. Its first argument is a channel pointer,
        /// not the context pointer the sharee callbacks take. The channel name arrives as a native
        /// string and is converted to a managed string before the delegate runs, and the channel id
        /// is a signed 32-bit value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnChannelCloseCallback(IntPtr channel, string name, Int32 id, IntPtr iface);

        /// <summary>
        /// Declares the callback for an opening channel, with exactly the same signature as the
        /// close callback. A single handler method could therefore be bound to either delegate
        /// type, with the name argument to RegisterCallback deciding which event it receives.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnChannelOpenCallback(IntPtr channel, string name, Int32 id, IntPtr iface);

        /// <summary>
        /// Declares the callback for a closing connection, which carries an integer status. Close
        /// also takes an nstatus argument of the same type, so a status value from one side can be
        /// passed straight to the other without conversion. Its second parameter is named sharer,
        /// but it is an untyped IntPtr, as in the other callbacks.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnCloseCallback(IntPtr ctx, IntPtr sharer, int nstatus);

        /// <summary>
        /// Declares the callback for a surface list request. It gets only a context pointer and an
        /// opaque request pointer, and there is no sharee argument, so a handler that needs the
        /// sharee has to find it through the context.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnSurfaceListRequestCallback(IntPtr ctx, IntPtr listReq);

        /// <summary>
        /// Declares the callback for a surface list response. It mirrors the request callback, with
        /// a pointer to the response structure in place of the request, and like every delegate
        /// here it returns an int status to native code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnSurfaceListResponseCallback(IntPtr ctx, IntPtr listRsp);

        /// <summary>
        /// Declares the termination callback, which passes only the context and sharee pointers. A
        /// handler that goes on to call Free on that sharee lets go of the native object while
        /// native code is still inside the callback. Such code is safer after the callback has
        /// returned.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnTerminatedCallback(IntPtr ctx, IntPtr sharee);

        /// <summary>
        /// Declares the update callback, which hands over a graphics pointer. GetSurfaceWidth and
        /// GetSurfaceHeight take a separate surfaceManager pointer, not this one, so sizing the
        /// updated area needs that other handle.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnUpdateCallback(IntPtr ctx, IntPtr graphics);

        /// <summary>
        /// Declares the certificate verification callback. It receives a pointer to the certificate
        /// plus an integer result and flags. The first parameter is an interface pointer, as in
        /// SendActionEvent, rather than a context pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int OnVerifyCertificateCallback(IntPtr iface, IntPtr cert, int result, int flags);
    };
}
