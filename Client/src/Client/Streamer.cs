/*
 * P/Invoke bindings to the native streamer library, all using the Cdecl convention. ContextNew
 * returns a native handle that every other call takes as its first argument, and ContextFree
 * releases it. The int results are returned to callers as they are.
 */
using System;
using System.Runtime.InteropServices;

namespace Client
{
    public static class Streamer
    {
        const string libraryName = "DaldevelStreamer";

        [DllImport(libraryName, EntryPoint = "streamer_context_new", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ContextNew();

        [DllImport(libraryName, EntryPoint = "streamer_context_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ContextFree(IntPtr context);

        /// <summary>
        /// The port is a UInt16, so values range from 0 to 65535.
        /// </summary>
        [DllImport(libraryName, EntryPoint = "streamer_connect", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Connect(IntPtr context, string host, UInt16 port);

        [DllImport(libraryName, EntryPoint = "streamer_disconnect", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Disconnect(IntPtr context);

        [DllImport(libraryName, EntryPoint = "streamer_receive_server_status", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetStatus(IntPtr context);

        [DllImport(libraryName, EntryPoint = "streamer_send_client_info", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendClientInfo(IntPtr context, string host, UInt16 streamType, string authenticationToken);

        /// <summary>
        /// Both SendPayload overloads bind to the same native entry point. This one passes an
        /// unmanaged buffer pointer as it is.
        /// </summary>
        [DllImport(libraryName, EntryPoint = "streamer_send_payload", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendPayload(IntPtr context, UInt32 timestamp, IntPtr payload, int payloadSize);

        /// <summary>
        /// This overload marshals a managed byte array instead. In both overloads payloadSize is
        /// passed separately from the buffer, so it should not exceed the buffer's length.
        /// </summary>
        [DllImport(libraryName, EntryPoint = "streamer_send_payload", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendPayload(IntPtr context, UInt32 timestamp, byte[] payload, int payloadSize);

        [DllImport(libraryName, EntryPoint = "streamer_send_metadata", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SendMetadata(IntPtr context, string name, string value);
    }
}
