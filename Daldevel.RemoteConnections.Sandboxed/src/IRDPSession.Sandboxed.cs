namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// What 049's IRDPSession holds beyond 028's: the settings as session properties, the jump host's
	/// channel and the helper's termination callback. The macOS view sets a session up property by
	/// property, for the in-process RDPSession and the SandboxedRDPSession alike.
	/// </summary>
	public partial interface IRDPSession
	{
		string AlternateShell { get; set; }
		int CodecLevel { get; set; }
		int ColorDepth { get; set; }
		bool ConsoleMode { get; set; }
		int DesktopScaleFactor { get; set; }
		int DeviceScaleFactor { get; set; }
		string Domain { get; set; }
		bool GatewayBypassLocal { get; set; }
		string GatewayDomain { get; set; }
		string GatewayHostname { get; set; }
		string GatewayPassword { get; set; }
		uint GatewayPort { get; set; }
		string GatewayUsername { get; set; }
		string Host { get; set; }
		bool IsJumpHost { get; set; }
		int KeyboardLayout { get; set; }
		string LogFileName { get; set; }
		string LogFilePath { get; set; }
		bool UseNLA { get; set; }
		bool UseTLS { get; set; }
		OnJumpMessageReceived OnJumpMessageReceived { get; set; }
		UnexpectedTerminationHandler OnUnexpectedTermination { get; set; }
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
		string LoadBalanceInfo { get; set; }
		bool DisableWallpaper { get; set; }
		bool AllowFontSmoothing { get; set; }
		bool AllowDesktopComposition { get; set; }
		bool BitmapCacheEnabled { get; set; }
		bool DisableFullWindowDrag { get; set; }
		bool DisableMenuAnims { get; set; }
		bool DisableThemes { get; set; }

		void SendClipboard(string text, int length);
		void SendOnVirtualChannel(string channelName, string data);
	}
}
