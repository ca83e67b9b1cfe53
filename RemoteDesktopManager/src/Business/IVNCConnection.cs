/*
 * Read-only settings for a VNC session: host, port and password, proxy, encoding, color depth,
 * cursor mode, compression levels, and flags for clipboard, scaling, sharing, view-only and mouse
 * handling.
 */
using System.ComponentModel.Design;

namespace Daldevel.RemoteDesktopManager.Business
{
	public interface IVNCConnection
	{
		string ConfigFileName { get; }

		int CustomCompressionLevel { get; }

		string DSM { get; }

		bool DisableClipboard { get; }

		bool EmulateThreeButton { get; }

		string Host { get; }

		int JPEGCompressionLevel { get; }

		VNCCursorMode MouseCursorMode { get; }

		/// <summary>
		/// MsUser, MsPassword and MsDomain form their own credential set, separate from Password.
		/// </summary>
		string MsDomain { get; }

		string MsPassword { get; }

		string MsUser { get; }

		string OtherParameters { get; }

		string Password { get; }

		int Port { get; }

		VNCEncoding PreferredEncoding { get; }

		string ProxyHost { get; }

		bool RequestSharedSession { get; }

		bool Scaled { get; }

		VNCColorDepth ScreenColorDepth { get; }

		bool ShowStatus { get; }

		bool SwapMouseButtons { get; }

		bool ViewOnly { get; }
	}
}
