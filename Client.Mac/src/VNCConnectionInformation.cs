/*
 * Holds the settings for one VNC or Apple Remote Desktop screen session as a flat set of fields,
 * each exposed through a get/set property that stores and returns the value unchanged. Values go
 * in through the setters and come back out through the getters. No member reads another, so the
 * properties can be set in any order and none needs another to be set first. The encoding and
 * cursor-mode types come from the Hub interoperability layer through the two aliases below, and
 * the other enums come from the Business namespace.
 */
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using VNCEncoding = Daldevel.Hub.Interoperability.Common.VNCEncoding;
using VNCCursorMode = Daldevel.Hub.Interoperability.Common.VNCCursorMode;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Settings for one VNC or Apple remote screen session; a plain holder with no checks, so every
	/// field starts at its type default (null, zero, false or the first enum value) until set.
	/// </summary>
	public class VNCConnectionInformation
	{
		VNCAuthentificationType authentificationType;
		/// <summary>
		/// Each modifier key has its own symbol field, so Alt, Command, Ctrl and Shift can each be
		/// mapped separately, and the Apple Remote Desktop Alt mapping is kept apart from the plain
		/// Alt one.
		/// </summary>
		VNCKeySymbol altKeySymbol;
		VNCKeySymbol arDAltKeySymbol;
		VNCClipboardEncoding clipboardEncoding;
		VNCColorDepth colorDepth;
		VNCKeySymbol commandKeySymbol;
		ConnectionType connectionType;
		VNCKeySymbol ctrlKeySymbol;
		/// <summary>
		/// The three compression settings are raw ints with no range enforced, so each reads as
		/// zero until it is set.
		/// </summary>
		int customCompressionLevel;
		bool disableClipboard;
		bool emulateMiddleMouseButton;
		VNCEncoding encoding;
		/// <summary>
		/// Host and port are kept apart, and nothing here joins them or parses a port out of the
		/// host string.
		/// </summary>
		string host;
		bool invertMouseButtons;
		int jpegCompression;
		/// <summary>
		/// The log name and log path are stored separately, and nothing here combines them into a
		/// file path.
		/// </summary>
		string logName;
		string logPath;
		VNCCursorMode mouseCursorMode;
		string msPassword;
		string password;
		int port;
		string proxyHost;
		bool scaled;
		VNCSelectDisplayMode selectDisplay;
		/// <summary>
		/// Used together with SelectDisplay; nothing here checks it against the number of displays.
		/// </summary>
		int selectDisplayIndex;
		ARDSessionSelectRequestType sessionSelectRequestType;
		VNCKeySymbol shiftKeySymbol;
		bool startFullscreen;
		bool trackMouseMovement;
		string username;
		bool viewOnly;
		int zLibCompression;
		/// <summary>
		/// Marks the session as Apple Remote Desktop, which the ARD-only settings such as
		/// ARDAltKeySymbol and SessionSelectRequestType go with.
		/// </summary>
		bool isAppleRemoteDesktop;
		/// <summary>
		/// All fields keep their defaults, so callers fill the object through the setters after
		/// construction.
		/// </summary>
		public VNCConnectionInformation()
		{

		}

		public VNCAuthentificationType AuthentificationType
		{
			get{ return authentificationType; }
			set{ authentificationType = value; }
		}

		public VNCKeySymbol AltKeySymbol
		{
			get{ return altKeySymbol; }
			set{ altKeySymbol = value; }
		}

		public VNCKeySymbol ARDAltKeySymbol
		{
			get{ return arDAltKeySymbol; }
			set{ arDAltKeySymbol = value; }
		}

		public VNCClipboardEncoding ClipboardEncoding
		{
			get{ return clipboardEncoding; }
			set{ clipboardEncoding = value; }
		}

		public VNCColorDepth ColorDepth
		{
			get{ return colorDepth; }
			set{ colorDepth = value; }
		}

		public VNCKeySymbol CommandKeySymbol
		{
			get{ return commandKeySymbol; }
			set{ commandKeySymbol = value; }
		}

		public ConnectionType ConnectionType
		{
			get{ return connectionType; }
			set{ connectionType = value; }
		}

		public VNCKeySymbol CtrlKeySymbol
		{
			get{ return ctrlKeySymbol; }
			set{ ctrlKeySymbol = value; }
		}

		public int CustomCompressionLevel
		{
			get{ return customCompressionLevel; }
			set{ customCompressionLevel = value; }
		}

		public bool DisableClipboard
		{
			get{ return disableClipboard; }
			set{ disableClipboard = value; }
		}

		public bool EmulateMiddleMouseButton
		{
			get{ return emulateMiddleMouseButton; }
			set{ emulateMiddleMouseButton = value; }
		}

		/// <summary>
		/// The type is the aliased Hub enum, so values come straight from that interoperability
		/// layer without conversion here.
		/// </summary>
		public VNCEncoding Encoding
		{
			get{ return encoding; }
			set{ encoding = value; }
		}

		public string Host
		{
			get{ return host; }
			set{ host = value; }
		}

		public bool InvertMouseButtons
		{
			get{ return invertMouseButtons; }
			set{ invertMouseButtons = value; }
		}

		public int JpegCompression
		{
			get{ return jpegCompression; }
			set{ jpegCompression = value; }
		}

		public string LogName
		{
			get{ return logName; }
			set{ logName = value; }
		}

		public string LogPath
		{
			get{ return logPath; }
			set{ logPath = value; }
		}

		public VNCCursorMode MouseCursorMode
		{
			get{ return mouseCursorMode; }
			set{ mouseCursorMode = value; }
		}

		/// <summary>
		/// Stored as given next to Password; nothing here masks or protects either value.
		/// </summary>
		public string MsPassword
		{
			get{ return msPassword; }
			set{ msPassword = value; }
		}

		public string Password
		{
			get{ return password; }
			set{ password = value; }
		}

		/// <summary>
		/// Zero until set; no range check is made here.
		/// </summary>
		public int Port
		{
			get{ return port; }
			set{ port = value; }
		}

		/// <summary>
		/// Only the proxy host is held, and there is no separate proxy port field in this class.
		/// </summary>
		public string ProxyHost
		{
			get{ return proxyHost; }
			set{ proxyHost = value; }
		}

		public bool Scaled
		{
			get{ return scaled; }
			set{ scaled = value; }
		}

		/// <summary>
		/// The display mode is stored independently of the index below, and setting one never
		/// resets the other.
		/// </summary>
		public VNCSelectDisplayMode SelectDisplay
		{
			get{ return selectDisplay; }
			set{ selectDisplay = value; }
		}

		public int SelectDisplayIndex
		{
			get{ return selectDisplayIndex; }
			set{ selectDisplayIndex = value; }
		}

		public ARDSessionSelectRequestType SessionSelectRequestType
		{
			get{ return sessionSelectRequestType; }
			set{ sessionSelectRequestType = value; }
		}

		public VNCKeySymbol ShiftKeySymbol
		{
			get{ return shiftKeySymbol; }
			set{ shiftKeySymbol = value; }
		}

		public bool StartFullscreen
		{
			get{ return startFullscreen; }
			set{ startFullscreen = value; }
		}

		public bool TrackMouseMovement
		{
			get{ return trackMouseMovement; }
			set{ trackMouseMovement = value; }
		}

		public string Username
		{
			get{ return username; }
			set{ username = value; }
		}

		public bool ViewOnly
		{
			get{ return viewOnly; }
			set{ viewOnly = value; }
		}

		public int ZLibCompression
		{
			get{ return zLibCompression; }
			set{ zLibCompression = value; }
		}

		/// <summary>
		/// Changing this flag leaves the ARD-only values as they were, so they are still there if
		/// the flag is switched back.
		/// </summary>
		public bool IsAppleRemoteDesktop
		{
			get{ return isAppleRemoteDesktop; }
			set{ isAppleRemoteDesktop = value; }
		}
	}
}
