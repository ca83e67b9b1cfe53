/*
 * Declares the settings and commands of an RDP client. Host, credentials, gateway, display,
 * redirection and performance options are properties, while connecting, disconnecting and sending
 * input, clipboard text and virtual-channel data are methods. Its members match IRDPSession's,
 * which adds callback properties, launch state, a memory buffer, Close and error-text lookup.
 */
namespace Daldevel.RemoteConnections
{
	public interface IRDPProxy
	{
		string AlternateShell { get; set; }
		int CodecLevel { get; set; }
		int ColorDepth { get; set; }
		/// <summary>
		/// Read-only, unlike the settings around it, so connection state can only come from the
		/// implementation.
		/// </summary>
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
		string LoadBalanceInfo { get; set; }
		string LogFileName { get; set; }
		string LogFilePath { get; set; }
		bool UseNLA { get; set; }
		bool UseTLS { get; set; }
		string Password { get; set; }
		uint Port { get; set; }
		string PreConnectionBlob { get; set; }
		bool RedirectAllDrives { get; set; }
		bool RedirectClipboard { get; set; }
		bool RedirectHomeDrive { get; set; }
		/// <summary>
		/// An int, unlike the other Redirect members, so it can carry more than on or off.
		/// </summary>
		int RedirectAudio { get; set; }
		bool RedirectCapture { get; set; }
		bool RedirectPrinters { get; set; }
		bool RedirectSmartcards { get; set; }
		bool RestrictedAdminMode { get; set; }
		string ShellWorkingDirectory { get; set; }
		bool SmartSizing { get; set; }
		string Username { get; set; }
		int Width { get; set; }
		bool DisableWallpaper { get; set; }
		bool AllowFontSmoothing { get; set; }
		bool AllowDesktopComposition { get; set; }
		bool BitmapCacheEnabled { get; set; }
		bool DisableFullWindowDrag { get; set; }
		bool DisableMenuAnims { get; set; }
		bool DisableThemes { get; set; }

		void AddRedirectedDrive(string name, string path);
		int Connect();
		void Disconnect();
		void SendClipboard(string text, int length);
		void SendKeyboardInput(int keyFlags, uint scancode);
		void SendMouseInput(int flags, int x, int y);
		void SendOnVirtualChannel(string channelName, string data);
		/// <summary>
		/// Takes one UTF-16 code unit, so a character outside the Basic Multilingual Plane needs
		/// two calls.
		/// </summary>
		void SendUnicodeKeyboardInput(char unicode);
		void StartUpdateProcess();
	}
}
