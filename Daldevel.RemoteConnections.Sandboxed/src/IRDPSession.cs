/*
 * Defines the callback delegate types, a cursor record and the session interface of an RDP client.
 * IRDPSession has the same settings and commands as IRDPProxy and adds a settable delegate
 * property for each event, so callers plug in handlers for authentication, errors, screen updates,
 * clipboard and cursor changes. It also adds launch state, a memory buffer, Close and error-code
 * text lookup.
 */
using System;
using AppKit;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// The ref parameters let a handler replace the offered username, password and domain in place.
	/// RDMProxyImplementation's ref overloads have exactly this signature, so they convert to this
	/// delegate.
	/// </summary>
	public delegate bool OnAuthentication(ref string username, ref string password, ref string domain);
	public delegate void OnDefaultCursor();
	public delegate void OnConnectionLost();
	public delegate void OnClientConnected();
	public delegate void OnJumpMessageReceived(string channelName, string data);
	public delegate void OnUnexpectedTermination();
	public delegate void OnDesktopSizeChanged(int width, int height);
	public delegate void OnDisconnectionCompleted();
	public delegate void OnError(int code);
	/// <summary>
	/// Unlike IRDMProxy, which carries cursor data as long, these two cursor delegates use IntPtr
	/// for it.
	/// </summary>
	public delegate IntPtr OnFreeCursor(uint id);
	public delegate void OnNewCursor(uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY);
	public delegate void OnRegionUpdated(int x, int y, int width, int height);
	public delegate void OnServerClipboard(string text);
	public delegate void OnSetCursor(uint id);
	public delegate bool OnVerifyCertificate(string subject, string issuer, string fingerprint);
	public delegate int OnVerifyX509Certificate(string data, string hostname, int port, uint flags);

	/// <summary>
	/// Groups, for one cursor id, the raw data pointer, an NSCursor and an IMemoryBuffer, keyed by
	/// the same id passed to OnNewCursor, OnSetCursor and OnFreeCursor. As a mutable struct with
	/// public fields, a copy taken out of a collection does not write changes back.
	/// </summary>
	public struct RDPCursor
	{
		public uint id;
		public IntPtr data;
		public NSCursor cursor;
		public IMemoryBuffer buffer;
	}

	public interface IRDPSession
	{
		string AlternateShell { get; set; }
		int CodecLevel { get; set; }
		int ColorDepth { get; set; }
		bool Connected { get; }
		bool ConsoleMode { get; set; }
		int DesktopScaleFactor { get; set; }
		int DeviceScaleFactor { get; set; }
		string Domain { get; set; }
		bool GatewayBypassLocal { get; set; }
		string GatewayDomain { get; set; }
		string GatewayHostname { get; set; }
		bool GatewayHttpTransport { get; set; }
		string GatewayPassword { get; set; }
		uint GatewayPort { get; set; }
		bool GatewayRPCTransport { get; set; }
		string GatewayUsername { get; set; }
		int Height { get; set; }
		string Host { get; set; }
		bool IsJumpHost { get; set; }
		int KeyboardLayout { get; set; }
		/// <summary>
		/// Read-only like Connected, and not present on IRDPProxy.
		/// </summary>
		bool Launched { get; }
		string LogFileName { get; set; }
		string LogFilePath { get; set; }
		/// <summary>
		/// Read-only; the buffer and its Lock object come from the session.
		/// </summary>
		IMemoryBuffer MemoryBuffer { get; }
		bool UseNLA { get; set; }
		bool UseTLS { get; set; }
		OnAuthentication OnAuthentication { get; set; }
		OnConnectionLost OnConnectionLost { get; set; }
		OnJumpMessageReceived OnJumpMessageReceived { get; set; }
		OnUnexpectedTermination OnUnexpectedTermination { get; set; }
		OnDesktopSizeChanged OnDesktopSizeChanged { get; set; }
		OnDisconnectionCompleted OnDisconnectionCompleted { get; set; }
		OnError OnError { get; set; }
		/// <summary>
		/// Gateway credentials reuse the OnAuthentication delegate type, so one handler signature
		/// serves both prompts.
		/// </summary>
		OnAuthentication OnGatewayAuthentication { get; set; }
		OnRegionUpdated OnRegionUpdated { get; set; }
		OnServerClipboard OnServerClipboard { get; set; }
		OnVerifyCertificate OnVerifyCertificate { get; set; }
		OnVerifyX509Certificate OnVerifyX509Certificate { get; set; }
		OnNewCursor OnNewCursor { get; set; }
		OnFreeCursor OnFreeCursor { get; set; }
		OnSetCursor OnSetCursor { get; set; }
		OnDefaultCursor OnDefaultCursor { get; set; }
		string Password { get; set; }
		uint Port { get; set; }
		string PreConnectionBlob { get; set; }
		bool RedirectAllDrives { get; set; }
		bool RedirectClipboard { get; set; }
		bool RedirectHomeDrive { get; set; }
		int RedirectAudio { get; set; }
		bool RedirectCapture { get; set; }
		bool RedirectPrinters { get; set; }
		bool RedirectSmartcards { get; set; }
		bool RestrictedAdminMode { get; set; }
		string ShellWorkingDirectory { get; set; }
		bool SmartSizing { get; set; }
		string Username { get; set; }
		int Width { get; set; }
		string LoadBalanceInfo { get; set; }
		bool DisableWallpaper { get; set; }
		bool AllowFontSmoothing { get; set; }
		bool AllowDesktopComposition { get; set; }
		bool BitmapCacheEnabled { get; set; }
		bool DisableFullWindowDrag { get; set; }
		bool DisableMenuAnims { get; set; }
		bool DisableThemes { get; set; }

		void AddRedirectedDrive(string name, string path);
		/// <summary>
		/// Close appears only on the session, separately from Disconnect.
		/// </summary>
		void Close();
		int Connect();
		void Disconnect();
		/// <summary>
		/// Turns an error code, such as one passed to OnError, into text; IRDPProxy has no
		/// counterpart.
		/// </summary>
		string GetErrorInfoString(int code);
		void SendClipboard(string text, int length);
		void SendKeyboardInput(int keyFlags, uint scancode);
		void SendMouseInput(int flags, int x, int y);
		void SendOnVirtualChannel(string channelName, string data);
		void SendUnicodeKeyboardInput(char unicode);
		void StartUpdateProcess();
	}
}
