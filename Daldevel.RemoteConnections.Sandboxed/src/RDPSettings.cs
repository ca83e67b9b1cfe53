/*
 * Holds the settings for one RDP connection as plain auto-properties, together with two callbacks,
 * OnError and OnUnexpectedTermination, whose delegate types come from IRDPSession.cs. It also
 * carries OptimizeForRetinaDisplays and RedirectedDrivesMac, which IRDPSession lacks. Disposing
 * drops only the two callback references.
 */
using System;

namespace Daldevel.RemoteConnections
{
	public class RDPSettings : IDisposable
	{
		public string AlternateShell { get; set; }
		public int CodecLevel { get; set; }
		public int ColorDepth { get; set; }
		public bool ConsoleMode { get; set; }
		public int DesktopScaleFactor { get; set; }
		public int DeviceScaleFactor { get; set; }
		public string Domain { get; set; }
		public bool GatewayBypassLocal { get; set; }
		public string GatewayDomain { get; set; }
		public string GatewayHostname { get; set; }
		/// <summary>
		/// Defaults to true, as does GatewayRPCTransport; every other property starts at its type's
		/// default of null, 0 or false.
		/// </summary>
		public bool GatewayHttpTransport { get; set; } = true;
		public string GatewayPassword { get; set; }
		public uint GatewayPort { get; set; }
		public bool GatewayRPCTransport { get; set; } = true;
		public string GatewayUsername { get; set; }
		public int Height { get; set; }
		public string Host { get; set; }
		public bool IsJumpHost { get; set; }
		public int KeyboardLayout { get; set; }
		public string LoadBalanceInfo { get; set; }
		public string LogFileName { get; set; }
		public string LogFilePath { get; set; }
		public bool UseTLS { get; set; }
		public bool UseNLA { get; set; }
		public OnUnexpectedTermination OnUnexpectedTermination { get; set; }
		public OnError OnError { get; set; }
		public string Password { get; set; }
		public uint Port { get; set; }
		public string PreConnectionBlob { get; set; }
		public bool OptimizeForRetinaDisplays { get; set; }
		public bool RedirectAllDrives { get; set; }
		public bool RedirectClipboard { get; set; }
		public string[] RedirectedDrivesMac { get; set; }
		public bool RedirectHomeDrive { get; set; }
		public int RedirectAudio { get; set; }
		public bool RedirectCapture { get; set; }
		public bool RedirectPrinters { get; set; }
		public bool RedirectSmartcards { get; set; }
		public bool RestrictedAdminMode { get; set; }
		public string ShellWorkingDirectory { get; set; }
		public bool SmartSizing { get; set; }
		public string Username { get; set; }
		public int Width { get; set; }
		public bool DisableMenuAnims { get; set; }
		public bool DisableFullWindowDrag { get; set; }
		/// <summary>
		/// Phrased as disabling the cache, where IRDPSession has BitmapCacheEnabled;
		/// DesktopComposition and FontSmoothing likewise lack the Allow prefix used there.
		/// </summary>
		public bool DisableBitmapCache { get; set; }
		public bool DesktopComposition { get; set; }
		public bool FontSmoothing { get; set; }
		public bool DisableThemes { get; set; }
		public bool DisableWallpaper { get; set; }

		/// <summary>
		/// Clears only the two delegate references; every setting, including Password and
		/// GatewayPassword, keeps its value afterwards.
		/// </summary>
		public void Dispose()
		{
			OnError = null;
			OnUnexpectedTermination = null;
		}
	}
}
