namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default is 0.
	/// </summary>
	public enum RDPApplicationExternal
	{
		Default,
		Thinstuff
	}

	/// <summary>
	/// DoNotRecord is 0.
	/// </summary>
	public enum RDPAudioCaptureRedirectionMode
	{
		DoNotRecord,
		RecordFromThisComputer,
		Enable,
	}

	/// <summary>
	/// Dynamic is 0.
	/// </summary>
	public enum RDPAudioQualityMode
	{
		Dynamic,
		High,
		Medium
	}

	/// <summary>
	/// Default is 0.
	/// </summary>
	public enum RDPClientSpec
	{
		Default,
		FullMode,
		ThinClientMode,
		SmallCacheMode
	}

	/// <summary>
	/// Default is 0. V2 to V5 take 1 to 4.
	/// </summary>
	public enum RDPEngineMac
	{
		Default,
		V2,
		V3,
		V4,
		V5,
		Modern,
	}

	/// <summary>
	/// UserPassword is 0 and Smartcard 1. AskMeLater is set to 4, so 2 and 3 have no name, and
	/// GatewayAccessToken follows as 5.
	/// </summary>
	public enum RDPGatewayCredentialsSource
	{
		UserPassword,
		Smartcard,
		AskMeLater = 4,
		GatewayAccessToken
	}

	/// <summary>
	/// Default is 0.
	/// </summary>
	public enum RDPGatewayProfileUsageMethod
	{
		Default,
		Explicit,
		// The GTK RDP session's name for the default profile's settings.
		UseProfileSettings = Default
	}

	/// <summary>
	/// ProxyModeNoneDirect is 0. NoneDetect is 4.
	/// </summary>
	public enum RDPGatewayUsageMethod
	{
		ProxyModeNoneDirect,
		ModeDirect,
		ProxyModeDetect,
		ProxyModeDefault,
		NoneDetect,
		// The entry settings' names for the same modes.
		DoNotUse = ProxyModeNoneDirect,
		Always = ModeDirect,
		UseRDGateway = ModeDirect,
		BypassRoutersOnLocal = ProxyModeDetect,
		// The GTK RDP session's names for the same modes.
		DoNotUseAGatewayServer = ProxyModeNoneDirect,
		UseTheseRdsSettingsIfTheRdsServerIsUnavailableBypassGatewayForLocalAddresses = ProxyModeDetect,
	}

	/// <summary>
	/// Unsigned single-bit masks, from 0x00020000 to 0x00100000. They can be or-ed together.
	/// </summary>
	public enum RDPKeyMask : uint
	{
		Shift = 0x00020000,
		Control = 0x00040000,
		Alternate = 0x00080000,
		Windows = 0x00100000,
		AlternateKeyMask,
		ControlKeyMask,
		CommandKeyMask,
		ShiftKeyMask,
		Ctrl,
		Alt,
		WinKey,
	}

	/// <summary>
	/// Default is 0. Logoff is 3.
	/// </summary>
	public enum RDPLogOffMacroType
	{
		Default,
		Shutdown,
		ShutdownForce,
		Logoff,
		BothApp,
		ForceLogOff,
		WindowsSignOut,
		TypeOut,
		FocusTaskbar,
		RestartComputer,
		LogOffUser,
		LSuperClick,
		RSuperClick,
		WinKeyR,
		Left,
		Right,
		Down,
		ShutDown = Shutdown,
		LogOff = Logoff,
	}

	/// <summary>
	/// Default is 0. Macro is 4.
	/// </summary>
	public enum RDPLogOffMethod
	{
		Default,
		Automatic,
		RDMAgent,
		WMI,
		Macro,
		Server
	}

	/// <summary>
	/// Default is 0. Speeds then rise from Modem 1 to LAN 6, with Satellite at 3.
	/// </summary>
	public enum RDPNetworkConnectionType
	{
		Default,
		Modem,
		LowSpeedBroadband,
		Satellite,
		HighSpeedBroadband,
		WAN,
		LAN,
		LowBandwidth,
		BroadbandLow,
		BroadbandHigh,
		T1,
		Isdn,
		None,
		LowSpeedBroadbandUpto128Kbps,
		SatelliteLinkUpto512Kbps,
		HighSpeedBrodbandUpto2Mbps,
		LowSpeedLANUpto10Mbps,
		HighSpeedLANGreaterThan10Mbps,
		Unknown,
		BroadbandLow_200Kbps_50_0_2Mbs,
		BroadbandHigh_2_10Mbs,
		WANRTTAbove_25ms_2_10Mbps,
		LANsAbove_10Mbps,
		AutoSelect_DetectBandwidth,
		BBandHighListedInWindows7Experi_10Mbs,
		Broadband,
		SecondaryBroadband,
		CableOrDSL,
		ModemDial,
	}

	/// <summary>
	/// Default is 0. Scrollbar is 5.
	/// </summary>
	public enum RDPScreenSizingMode
	{
		Default,
		AutoScale,
		FitToWindow,
		Server,
		None,
		Scrollbar,
		SmartSizing,
		SmartReconnect,
		Specific1Monitor,
		// The GTK embedded menu's and RDP view's modes: the session resized to the window on reconnect, and the work area (no smart mode).
		SmartResolution,
		WorkArea,
		// The modes the GTK RDP session and its embedded view name.
		SmartSizingOriginalRatio,
		ActualSize,
		Smart,
		DynamicResolution
	}

	/// <summary>
	/// Normal is 0.
	/// </summary>
	public enum RDPType
	{
		Normal,
		Azure,
		HyperV,
		// the external clients the GTK front end starts (RDPClientOptions.RDPType)
		Default,
		MSTSC,
		Apache,
		FreeRDP,
		// the GTK external RDP connector's client choice: none picked yet, and FreeRDP with the display-resize channel
		None,
		FreeRDPXDisp
	}

	/// <summary>
	/// Unknown is 0. Default is 7, after RDP81 (6), so it is not the zero value. FreeRDP7 is 9.
	/// </summary>
	public enum RDPVersion
	{
		Unknown,
		RDP50,
		RDP60,
		RDP61,
		RDP70,
		RDP80,
		RDP81,
		Default, // for RDM
		FreeRDP,
		FreeRDP7
	}

	/// <summary>
	/// Disabled is 0 and Default is 1, so an unset value reads as Disabled.
	/// </summary>
	public enum RDPVideoPlaybackMode
	{
		Disabled,
		Default,
		Disable,
	}
}
