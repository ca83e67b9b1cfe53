using System;

namespace Core
{
    /// <summary>
    /// The explicit values 0 to 2 are set by ClientProtocolSpec.
    /// </summary>
    public enum ClientSpec
    {
        FullMode = 0,
        ThinClientMode = 1,
        SmallCacheMode = 2
    }

	/// <summary>
	/// The prompt result consists of a cancel flag and the entered variable.
	/// </summary>
	public interface IBeforeConnectionPromptResult
	{
		bool Canceled { get; }
		string Variable { get; }
	}

	/// <summary>
	/// Builds connectors either from an add-on descriptor or from a built-in descriptor. Embedded
	/// defaults to false and customTag to null.
	/// </summary>
	public interface IConnectorFactory : Daldevel.RemoteDesktopManager.Services.IService
	{
		Daldevel.RemoteDesktopManager.Business.Connectors.BaseConnector ConnectorForAddOnConnectionTypeDescriptor(Daldevel.RemoteDesktopManager.Business.AddOnConnectionTypeDescriptor addOnConnectionTypeDescriptor, bool embedded = false, int? customTag = null);
		Daldevel.RemoteDesktopManager.Business.Connectors.BaseConnector ConnectorForConnectionTypeDescriptor(Daldevel.RemoteDesktopManager.Business.BaseConnectionTypeDescriptor baseConnectionTypeDescriptor, bool embedded = false, int? customTag = null);
    }

    /// <summary>
    /// The ticket fields and the reason come from the prompt. When Canceled is true, callers should
    /// ignore them.
    /// </summary>
    public interface ICyberArkAskOptionResult
    {
        bool Canceled { get; }
        string TicketNumber { get; }
        string TicketingSystem { get; }
        string Reason { get; }
    }

	/// <summary>
	/// Retry and Remember are separate flags, so a retry can still keep the remembered choice.
	/// </summary>
	public interface IDashlaneLoginResult
	{
		bool Canceled { get; set; }
		string Result { get; set; }
		bool Remember { get; set; }
		bool Retry { get; set; }
	}

	/// <summary>
	/// Carries the dialog outcome together with the code the user entered.
	/// </summary>
	public interface IDropboxWaitingResult
	{
		System.Windows.Forms.DialogResult Result { get; set; }
		string Code { get; set; }
	}

	/// <summary>
	/// The chosen Duo device and factor come from PasswordManagerAccess types.
	/// </summary>
	public interface IDuo2FAResult
    {
        bool Canceled { get; set; }
        PasswordManagerAccess.Duo.DuoDevice DuoDevice { get; set; }
        PasswordManagerAccess.Duo.DuoFactor DuoFactor { get; set; }
        bool Remember { get; set; }
    }

	/// <summary>
	/// Holds one unseal key per prompt.
	/// </summary>
	public interface IHashiCorpVaultUnsealResult
	{
		bool Canceled { get; }
		string Key { get; }
	}

	/// <summary>
	/// Returns raw private key bytes, not a password string.
	/// </summary>
	public interface IHubOfflinePasswordResult
	{
		bool Canceled { get; }
		byte[] PrivateKeyBytes { get; }
	}

	/// <summary>
	/// Holds the comment and ticket entered before a connection is logged.
	/// </summary>
	public interface ILogOpenConnectionComment
    {
        bool Canceled { get; }
        string TicketNumber { get; }
        string Message { get; }
    }

	/// <summary>
	/// Remote desktop advanced settings. Most switches are ints, so 0 and 1 act as false and true.
	/// </summary>
	public interface IMsRdpClientAdvancedSettings
	{
		int Compress { get; set; }

		/// <summary>
		/// This spelling sits alongside BitmapPersistence further down, and both are separate
		/// members.
		/// </summary>
		int BitmapPeristence { get; set; }

		/// <summary>
		/// A lowercase member name is used as it stands, and the other lowercase members follow the
		/// same pattern.
		/// </summary>
		int allowBackgroundInput { get; set; }

		string KeyBoardLayoutStr { get; set; }

		string PluginDlls { get; set; }

		string IconFile { get; set; }

		int IconIndex { get; set; }

		int ContainerHandledFullScreen { get; set; }

		int DisableRdpdr { get; set; }

		int SmoothScroll { get; set; }

		int AcceleratorPassthrough { get; set; }

		int ShadowBitmap { get; set; }

		/// <summary>
		/// 0 : UDP preferred
		/// 1 : TCP only
		/// 2 : UDP only
		/// </summary>
		int TransportType { get; set; }

		/// <summary>
		/// 0 : none
		/// 17 : ctrl + alt + end
		/// 18 : ctrl + alt + pause
		/// 21 : ctrl + alt + break
		/// </summary>
		int SasSequence { get; set; }

		/// <summary>
		/// 0 : no protection
		/// 1 : same as low in non Fips mode and FIPS in fips mode
		/// 2 : client to server only 
		/// 3 : client server bi-directionnal
		/// 4 : FIPS
		/// </summary>
		int EncryptionEnabled { get; set; }

		int DedicatedTerminal { get; set; }

		int RDPPort { get; set; }

		int EnableMouse { get; set; }

		int DisableCtrlAltDel { get; set; }

		int EnableWindowsKey { get; set; }

		int DoubleClickDetect { get; set; }

		/// <summary>
		/// 0 : do not maximize the shell
		/// 1 : maximize only the shell
		/// 2 : maximize the whole screen
		/// </summary>
		int MaximizeShell { get; set; }

		/// <summary>
		/// 0 : left windows key + PageDn
		/// 1 : Ctrl + Alt + Break
		/// 2 : Ctrl + Alt + Pause
		/// </summary>
		int HotKeyFullScreen { get; set; }

		/// <summary>
		/// 0 : Windows key + Up arrow
		/// 1 : Ctrl + Escape
		/// </summary>
		int HotKeyCtrlEsc { get; set; }

		/// <summary>
		/// 0 : CrtL + alt + Break
		/// 1 : Ctrl + alt + pause
		/// </summary>
		int HotKeyAltEsc { get; set; }

		/// <summary>
		/// 0 : left windows key + Tab
		/// 1 : alt + Tab
		/// </summary>
		int HotKeyAltTab { get; set; }

		/// <summary>
		/// 0 : Windows key + left arrow
		/// 1 : Alt + Shift + Tab
		/// </summary>
		int HotKeyAltShiftTab { get; set; }

		/// <summary>
		/// 0 : Alt + windows key + Left arrow
		/// 1 : alt + space
		/// </summary>
		int HotKeyAltSpace { get; set; }

		/// <summary>
		/// 0 : Ctrl + alt + end
		/// 1 : Ctrl + alt + delete
		/// </summary>
		int HotKeyCtrlAltDel { get; set; }

		int orderDrawThreshold { get; set; }

		int BitmapCacheSize { get; set; }

		int BitmapVirtualCacheSize { get; set; }

		int ScaleBitmapCachesByBPP { get; set; }

		int NumBitmapCaches { get; set; }

		int CachePersistenceActive { get; set; }

		string PersistCacheDirectory { get; set; }

		/// <summary>
		/// 0: none
		/// 1: vendor specific
		/// 2: full support
		/// </summary>
		int brushSupportLevel { get; set; }

		int minInputSendInterval { get; set; }

		int InputEventsAtOnce { get; set; }

		int maxEventCount { get; set; }

		int keepAliveInterval { get; set; }

		int shutdownTimeout { get; set; }

		int overallConnectionTimeout { get; set; }

		int singleConnectionTimeout { get; set; }

		/// <summary>
		/// 1 : PC XT
		/// 2 : Olivetti ICO
		/// 3 : PC At
		/// 4 : enhanced (101/102)
		/// 5 : NEC 98
		/// 6 : Nokia 1050
		/// 7 : Nokia 9140
		/// 8 : Japanese
		/// </summary>
		int KeyboardType { get; set; }

		int KeyboardSubType { get; set; }

		int KeyboardFunctionKey { get; set; }

		int WinceFixedPalette { get; set; }

		/// <summary>
		/// connect to 'admin' console (windows 2003)
		/// </summary>
		bool ConnectToServerConsole { get; set; }

		int BitmapPersistence { get; set; }

		int MinutesToIdleTimeout { get; set; }

		bool SmartSizing { get; set; }

		string RdpdrLocalPrintingDocName { get; set; }

		string RdpdrClipCleanTempDirString { get; set; }

		string RdpdrClipPasteInfoString { get; set; }

		/// <summary>
		/// This is also declared on IMsRdpClientNonScriptable.
		/// </summary>
		string ClearTextPassword { get; set; }

		/// <summary>
		/// Connection bar is not used when in full screen
		/// </summary>
		bool DisplayConnectionBar { get; set; }

		bool PinConnectionBar { get; set; }

		bool GrabFocusOnConnect { get; set; }

		/// <summary>
		/// Write-only, so the value cannot be read back.
		/// </summary>
		string LoadBalanceInfo { set; }

		bool RedirectDrives { get; set; }

		bool RedirectPrinters { get; set; }

		bool RedirectPorts { get; set; }

		bool RedirectSmartCards { get; set; }

		int BitmapVirtualCache16BppSize { get; set; }

		int BitmapVirtualCache24BppSize { get; set; }

		int PerformanceFlags { get; set; }

		/// <summary>
		/// A native-sized handle value.
		/// </summary>
		nint ConnectWithEndpoint { get; set; }

		bool NotifyTSPublicKey { get; set; }
	}

	/// <summary>
	/// Each numbered interface extends the previous one, so a higher version has every lower
	/// member.
	/// </summary>
	public interface IMsRdpClientAdvancedSettings2 : IMsRdpClientAdvancedSettings
	{
		bool CanAutoReconnect { get; set; }

		bool EnableAutoReconnect { get; set; }

		/// <summary>
		/// This only matters when EnableAutoReconnect is true.
		/// </summary>
		int MaxReconnectAttempts { get; set; }
	}

	public interface IMsRdpClientAdvancedSettings3 : IMsRdpClientAdvancedSettings2
	{
		bool ConnectionBarShowMinimizeButton { get; set; }

		bool ConnectionBarShowRestoreButton { get; set; }
	}

	public interface IMsRdpClientAdvancedSettings4 : IMsRdpClientAdvancedSettings3
	{
		/// <summary>
		/// An unsigned level value.
		/// </summary>
		uint AuthenticationLevel { get; set; }
	}

	public interface IMsRdpClientAdvancedSettings5 : IMsRdpClientAdvancedSettings4
	{
		bool RedirectClipboard { get; set; }

		/// <summary>
		/// An unsigned mode value.
		/// </summary>
		uint AudioRedirectionMode { get; set; }

		bool ConnectionBarShowPinButton { get; set; }

		bool PublicMode { get; set; }

		bool RedirectDevices { get; set; }

		bool RedirectPOSDevices { get; set; }

		int BitmapVirtualCache32BppSize { get; set; }
	}

	public interface IMsRdpClientAdvancedSettings6 : IMsRdpClientAdvancedSettings5
	{
		string AuthenticationServiceClass { get; set; }

		string PCB { get; set; }

		/// <summary>
		/// Left and right focus release hotkeys are set separately.
		/// </summary>
		int HotKeyFocusReleaseLeft { get; set; }

		int HotKeyFocusReleaseRight { get; set; }

		bool EnableCredSspSupport { get; set; }

		bool EnableTlsSecurity { get; set; }

		/// <summary>
		/// An unsigned type value.
		/// </summary>
		uint AuthenticationType { get; set; }

		bool ConnectToAdministerServer { get; set; }
	}

	public interface IMsRdpClientAdvancedSettings7 : IMsRdpClientAdvancedSettings6
	{
		bool AudioCaptureRedirectionMode { get; set; }

		/// <summary>
		/// An unsigned playback mode.
		/// </summary>
		uint VideoPlaybackMode { get; set; }

		bool EnableSuperPan { get; set; }

		/// <summary>
		/// Only meaningful when EnableSuperPan is set.
		/// </summary>
		uint SuperPanAccelerationFactor { get; set; }

		bool NegotiateSecurityLayer { get; set; }

		uint AudioQualityMode { get; set; }

		/// <summary>
		/// An unsigned connection type.
		/// </summary>
		uint NetworkConnectionType { get; set; }
	}

	/// <summary>
	/// Attempt to detect the network performance available on the client. Multimedia redirection can use this information to decide whether to send the client or the server composite multimedia stream data.
	/// </summary>
	public interface IMsRdpClientAdvancedSettings8 : IMsRdpClientAdvancedSettings7
	{
		bool BandwidthDetection { get; set; }

		/// <summary>
		/// Uses ClientSpec: 0 for full mode, 1 for thin client mode and 2 for small cache mode.
		/// </summary>
		ClientSpec ClientProtocolSpec { get; set; }
	}


	/// <summary>
	/// Password members that are kept out of the scriptable settings.
	/// </summary>
	public interface IMsRdpClientNonScriptable
	{
		/// <summary>
		/// will not Save
		/// </summary>
		string ClearTextPassword { get; set; }

		/// <summary>
		/// Portable password (not cleartext) (encrypted with salt)
		/// </summary>
		string PortablePassword { get; set; }

		/// <summary>
		/// Salt for the password
		/// </summary>
		string PortableSalt { get; set; }

		/// <summary>
		/// Ccomputer specific password (for recording macro)
		/// </summary>
		string BinaryPassword { get; set; }

		/// <summary>
		/// Salt for the binary password
		/// </summary>
		string BinarySalt { get; set; }

		/// <summary>
		/// Clears the stored password.
		/// </summary>
		void ResetPassword();

		void NotifyRedirectDeviceChange(uint wParam, int lParam);

		/// <summary>
		/// Passes numKeys entries by reference, with key-up flags and key data kept in step.
		/// </summary>
		void SendKeys(int numKeys, ref bool pbArrayKeyUp, ref int plKeyData);
	}

	/// <summary>
	/// Adds the parent window handle for the client's UI.
	/// </summary>
	public interface IMsRdpClientNonScriptable2 : IMsRdpClientNonScriptable
	{
		IntPtr UIParentWindowHandle { get; set; }
	}
}
