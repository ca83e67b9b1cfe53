/*
 * P/Invoke bindings to the DaldevelStreamer native library, all Cdecl, with snake_case entry
 * points mapped to PascalCase C# names. ContextNew returns an opaque context pointer that every
 * other call takes as its first argument, and ContextFree releases it. That pointer is the only
 * state the calls share, and these signatures impose no call order.
 */
using System;
using System.Runtime.InteropServices;

namespace Client
{
	public static class Streamer
	{
		private const string LIBRARY_NAME = "DaldevelStreamer";

		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_context_new")]
		public static extern IntPtr ContextNew();
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_context_free")]
		public static extern void ContextFree(IntPtr context);
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_connect")]
		public static extern int Connect(IntPtr context, string host, ushort port);
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_disconnect")]
		public static extern void Disconnect(IntPtr context);
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_send_client_info")]
		public static extern int SendClientInfo(IntPtr context, string host, ushort streamType, string authenticationToken);
		/// <summary>
		/// GetStatus binds to streamer_receive_server_status, so the C# name and the native symbol
		/// differ.
		/// </summary>
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_receive_server_status")]
		public static extern int GetStatus(IntPtr context);
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_send_payload")]
		public static extern int SendPayload(IntPtr context, uint timestamp, IntPtr payload, int payloadSize);
		/// <summary>
		/// Both overloads reach streamer_send_payload: one passes a pointer to unmanaged memory,
		/// the other a managed byte array marshalled for the call, and payloadSize is given
		/// separately in both.
		/// </summary>
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_send_payload")]
		public static extern int SendPayload(IntPtr context, uint timestamp, byte[] payload, int payloadSize);
		[DllImport(LIBRARY_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "streamer_send_metadata")]
		public static extern int SendMetadata(IntPtr context, string name, string value);
	}
}
