/*
 * Abstract macOS RDP client that presents the many ActiveX-style settings interfaces on top of a
 * keyed settings store, which subclasses supply through the abstract
 * FlagValue/UInt/Int/StringValue getters and their setters. Most properties translate between
 * interface types (int, uint, bool, string) and store types; some also convert values or split
 * them into several keys. The plain auto-properties keep their value only in this object and never
 * call the store. Every AdvancedSettings, SecuredSettings, TransportSettings2 and FreeRDPSettings
 * accessor returns this, so all interface views share one state. Objective-C callbacks exposed
 * with [Export] (credentials, certificate checks, connect, error, reconnect) read that state and
 * are turned into .NET events.
 */
using RdpSettingKeys;
using AppKit;
using Client;
using Core;
using static Core.axMSTSCLib;
using CoreGraphics;
using Daldevel.FreeRDP;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.Resources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using RemoteDesktopManager.DotNet.Helpers;
using RemoteDesktopManager.DotNet.Types;
using ObjCRuntime;
using System;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager
{
	public abstract class BaseFreeRDPClient : NSObject, IRDPClient, IFreeRDPClient, IMsTscAdvancedSettings, IMsRdpClientAdvancedSettings7, IMsRdpClientAdvancedSettings6, IMsRdpClientAdvancedSettings5, IMsRdpClientAdvancedSettings4, IMsRdpClientAdvancedSettings3, IMsRdpClientAdvancedSettings2, IMsRdpClientAdvancedSettings, IMsRdpClientAdvancedSettings8, IMsTscSecuredSettings, IMsRdpClientSecuredSettings, IMsRdpClientTransportSettings2, IMsRdpClientTransportSettings, IFreeRDPClientSettings
	{
		public virtual event IpcExceptionHandler OnIpcException;

		/// <summary>
		/// Raised by both credential callbacks when no password is stored; a handler sets
		/// Authenticate and fills Domain, Username and Password on the event args, and those values
		/// are written back into the native credential object.
		/// </summary>
		public event OnAuthenticateEventHandler OnAuthenticate;

		public event OnCertificateValidateEventHandler OnCertificateValidate;

		public event OnConnectedEventHandler OnConnected;

		public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;

		public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;

		public event IMsTscAxEvents_OnWarningEventHandler OnWarning;

		public event EventHandler OnWillReconnect;

		public event OnX509CertificateValidateEventHandler OnX509CertificateValidate;

		public int AcceleratorPassthrough { get; set; }

		/// <summary>
		/// Each versioned accessor returns this typed as the interface one version lower than its
		/// name suggests (AdvancedSettings2 is IMsRdpClientAdvancedSettings, AdvancedSettings9 is
		/// version 8). Code that reads through any of them therefore sees the same keyed values.
		/// </summary>
		public IMsTscAdvancedSettings AdvancedSettings => this;

		public IMsRdpClientAdvancedSettings AdvancedSettings2 => this;

		public IMsRdpClientAdvancedSettings2 AdvancedSettings3 => this;

		public IMsRdpClientAdvancedSettings4 AdvancedSettings5 => this;

		public IMsRdpClientAdvancedSettings5 AdvancedSettings6 => this;

		public IMsRdpClientAdvancedSettings6 AdvancedSettings7 => this;

		public IMsRdpClientAdvancedSettings7 AdvancedSettings8 => this;

		public IMsRdpClientAdvancedSettings8 AdvancedSettings9 => this;

		public bool AudioCaptureRedirectionMode
		{
			get
			{
				return FlagValue(Keys.AudioCapture);
			}
			set
			{
				Flag(Keys.AudioCapture, value);
			}
		}

		public uint AudioQualityMode { get; set; }

		/// <summary>
		/// Getter checks AudioPlayback before RemoteConsoleAudio, so when both flags are set it
		/// returns 0. When neither is set it returns 1.
		/// </summary>
		public int AudioRedirectionMode
		{
			get
			{
				if (FlagValue(Keys.AudioPlayback))
				{
					return 0;
				}
				if (FlagValue(Keys.RemoteConsoleAudio))
				{
					return 2;
				}
				return 1;
			}
			set
			{
				// The int mode is turned into a SoundHook by the RDP service. All sets only
				// AudioPlayback, ServerSound sets only RemoteConsoleAudio, and any other hook
				// clears both. For example, a ServerSound mode leaves playback false and console
				// audio true, so the getter then returns 2.
				SoundHook soundHook = Kernel.RDPService.GetSoundHook(value);
				Flag(Keys.AudioPlayback, soundHook == SoundHook.All);
				Flag(Keys.RemoteConsoleAudio, soundHook == SoundHook.ServerSound);
			}
		}

		public uint AuthenticationLevel { get; set; }

		public string AuthenticationServiceClass { get; set; }

		public uint AuthenticationType { get; set; }

		public bool BandwidthDetection { get; set; }

		public int BitmapCacheSize { get; set; }

		public int BitmapPeristence { get; set; }

		/// <summary>
		/// Stored as a boolean flag, so any positive value enables it while zero or a negative
		/// value disables it. Reading back always yields 1 or 0; a set of 7 reads back as 1.
		/// </summary>
		public int BitmapPersistence
		{
			get
			{
				return (int)(FlagValue(Keys.BitmapCacheEnabled) ? 1u : 0u);
			}
			set
			{
				Flag(Keys.BitmapCacheEnabled, value > 0);
			}
		}

		public int BitmapVirtualCache16BppSize { get; set; }

		public int BitmapVirtualCache24BppSize { get; set; }

		public int BitmapVirtualCache32BppSize { get; set; }

		public int BitmapVirtualCacheSize { get; set; }

		public int CachePersistenceActive { get; set; }

		public bool CanAutoReconnect { get; set; }

		/// <summary>
		/// Plain password kept in the Password key. ProvideServerCredentials hands it to the native
		/// side without raising OnAuthenticate whenever it is non-empty.
		/// </summary>
		public string ClearTextPassword
		{
			get
			{
				return StringValue(Keys.Password);
			}
			set
			{
				SetStringValue(Keys.Password, value);
			}
		}

		public ClientSpec ClientProtocolSpec { get; set; }

		/// <summary>
		/// The int is cast to uint for storage and back to int on read, so the store holds the
		/// unsigned bit pattern of whatever is passed. The desktop size, scale factor and port
		/// properties below follow the same pattern.
		/// </summary>
		public int ColorDepth
		{
			get
			{
				return (int)UInt(Keys.ColorDepth);
			}
			set
			{
				SetUInt(Keys.ColorDepth, (uint)value);
			}
		}

		/// <summary>
		/// Same flag mapping as BitmapPersistence: a value &gt; 0 turns compression on, and the
		/// getter reports only 1 or 0.
		/// </summary>
		public int Compress
		{
			get
			{
				return (int)(FlagValue(Keys.CompressionEnabled) ? 1u : 0u);
			}
			set
			{
				Flag(Keys.CompressionEnabled, value > 0);
			}
		}

		public uint CompressionLevel
		{
			get
			{
				return UInt(Keys.CompressionLevel);
			}
			set
			{
				SetUInt(Keys.CompressionLevel, value);
			}
		}

		public bool ConnectToAdministerServer { get; set; }

		public bool ConnectToServerConsole
		{
			get
			{
				return FlagValue(Keys.ConsoleSession);
			}
			set
			{
				Flag(Keys.ConsoleSession, value);
			}
		}

		public nint ConnectWithEndpoint { get; set; }

		public bool ConnectionBarShowMinimizeButton { get; set; }

		public bool ConnectionBarShowPinButton { get; set; }

		public bool ConnectionBarShowRestoreButton { get; set; }

		public int ContainerHandledFullScreen { get; set; }

		/// <summary>
		/// Constant; this base class never reports focus.
		/// </summary>
		public bool ContainsFocus => false;

		public bool CredentialsFromStdin
		{
			get
			{
				return FlagValue(Keys.CredentialsFromStdin);
			}
			set
			{
				Flag(Keys.CredentialsFromStdin, value);
			}
		}

		public int DedicatedTerminal { get; set; }

		public int DesktopHeight
		{
			get
			{
				return (int)UInt(Keys.DesktopHeight);
			}
			set
			{
				SetUInt(Keys.DesktopHeight, (uint)value);
			}
		}

		public int DesktopScaleFactor
		{
			get
			{
				return (int)UInt(Keys.DesktopScaleFactor);
			}
			set
			{
				SetUInt(Keys.DesktopScaleFactor, (uint)value);
			}
		}

		public int DesktopWidth
		{
			get
			{
				return (int)UInt(Keys.DesktopWidth);
			}
			set
			{
				SetUInt(Keys.DesktopWidth, (uint)value);
			}
		}

		public int DeviceScaleFactor
		{
			get
			{
				return (int)UInt(Keys.DeviceScaleFactor);
			}
			set
			{
				SetUInt(Keys.DeviceScaleFactor, (uint)value);
			}
		}

		public int DisableCtrlAltDel { get; set; }

		public int DisableRdpdr { get; set; }

		public bool DisplayConnectionBar { get; set; }

		public string Domain
		{
			get
			{
				return StringValue(Keys.Domain);
			}
			set
			{
				SetStringValue(Keys.Domain, value);
			}
		}

		public int DoubleClickDetect { get; set; }

		public bool EnableAutoReconnect
		{
			get
			{
				return FlagValue(Keys.AutoReconnectionEnabled);
			}
			set
			{
				Flag(Keys.AutoReconnectionEnabled, value);
			}
		}

		public bool EnableCredSspSupport
		{
			get
			{
				return FlagValue(Keys.NlaSecurity);
			}
			set
			{
				Flag(Keys.NlaSecurity, value);
			}
		}

		public int EnableMouse { get; set; }

		public bool EnableSuperPan { get; set; }

		public bool EnableTlsSecurity
		{
			get
			{
				return FlagValue(Keys.TlsSecurity);
			}
			set
			{
				Flag(Keys.TlsSecurity, value);
			}
		}

		public int EnableWindowsKey { get; set; }

		public int EncryptionEnabled { get; set; }

		/// <summary>
		/// Constant; no extended disconnect reason is tracked here.
		/// </summary>
		public ExtendedDisconnectReasonCode ExtendedDisconnectReason => ExtendedDisconnectReasonCode.exDiscReasonNoInfo;

		public bool ExternalCertificateManagement
		{
			get
			{
				return FlagValue(Keys.ExternalCertificateManagement);
			}
			set
			{
				Flag(Keys.ExternalCertificateManagement, value);
			}
		}

		public bool FastPathOutput
		{
			get
			{
				return FlagValue(Keys.FastPathOutput);
			}
			set
			{
				Flag(Keys.FastPathOutput, value);
			}
		}

		public bool FrameMarkerCommandEnabled
		{
			get
			{
				return FlagValue(Keys.FrameMarkerCommandEnabled);
			}
			set
			{
				Flag(Keys.FrameMarkerCommandEnabled, value);
			}
		}

		public IFreeRDPClientSettings FreeRDPSettings => this;

		public bool FullScreen { get; set; }

		public string FullScreenTitle
		{
			set
			{
			}
		}

		public bool GatewayBypassLocal
		{
			get
			{
				return FlagValue(Keys.GatewayBypassLocal);
			}
			set
			{
				Flag(Keys.GatewayBypassLocal, value);
			}
		}

		/// <summary>
		/// Any nonzero value sets the shared-credentials flag, and the getter normalises it to 1 or
		/// 0, so setting 5 reads back as 1. ProvideGatewayServerCredentials compares this value
		/// with 1 to choose which host to prompt for.
		/// </summary>
		public uint GatewayCredSharing
		{
			get
			{
				if (!FlagValue(Keys.GatewayUseSameCredentials))
				{
					return 0u;
				}
				return 1u;
			}
			set
			{
				Flag(Keys.GatewayUseSameCredentials, value != 0u);
			}
		}

		public uint GatewayCredsSource
		{
			get
			{
				return UInt(Keys.GatewayCredentialsSource);
			}
			set
			{
				SetUInt(Keys.GatewayCredentialsSource, value);
			}
		}

		public uint GatewayDefaultUsageMethod { get; set; }

		/// <summary>
		/// Unlike the other string setters, null is replaced with an empty string before it is
		/// stored.
		/// </summary>
		public string GatewayDomain
		{
			get
			{
				return StringValue(Keys.GatewayDomain);
			}
			set
			{
				SetStringValue(Keys.GatewayDomain, value ?? string.Empty);
			}
		}

		public bool GatewayEnabled
		{
			get
			{
				return FlagValue(Keys.GatewayEnabled);
			}
			set
			{
				Flag(Keys.GatewayEnabled, value);
			}
		}

		public string GatewayEncryptedOtpCookie { get; set; }

		public uint GatewayEncryptedOtpCookieSize { get; set; }

		public string GatewayHostname
		{
			get
			{
				return StringValue(Keys.GatewayHostname);
			}
			set
			{
				SetStringValue(Keys.GatewayHostname, value);
			}
		}

		public bool GatewayHttpTransport
		{
			get
			{
				return FlagValue(Keys.GatewayHttpTransport);
			}
			set
			{
				Flag(Keys.GatewayHttpTransport, value);
			}
		}

		public int GatewayIsSupported { get; set; }

		public string GatewayPassword
		{
			get
			{
				return StringValue(Keys.GatewayPassword);
			}
			set
			{
				SetStringValue(Keys.GatewayPassword, value);
			}
		}

		public uint GatewayPreAuthRequirement { get; set; }

		public string GatewayPreAuthServerAddr { get; set; }

		public uint GatewayProfileUsageMethod { get; set; }

		public bool GatewayRPCTransport
		{
			get
			{
				return FlagValue(Keys.GatewayRPCTransport);
			}
			set
			{
				Flag(Keys.GatewayRPCTransport, value);
			}
		}

		public string GatewaySupportUrl { get; set; }

		public uint GatewayUsageMethod
		{
			get
			{
				return UInt(Keys.GatewayUsageMethod);
			}
			set
			{
				SetUInt(Keys.GatewayUsageMethod, value);
			}
		}

		public uint GatewayUserSelectedCredsSource { get; set; }

		/// <summary>
		/// When the domain service finds a domain in the value and splits it, the domain part goes
		/// through the GatewayDomain setter and only the user part is stored. Otherwise the value
		/// is stored exactly as given.
		/// </summary>
		public string GatewayUsername
		{
			get
			{
				return StringValue(Keys.GatewayUsername);
			}
			set
			{
				if (Kernel.DomainService.ContainsDomain(value) && Kernel.DomainService.SplitDomainAndUserName(value, out var usernameOut, out var domainOut))
				{
					GatewayDomain = domainOut;
					SetStringValue(Keys.GatewayUsername, usernameOut);
				}
				else
				{
					SetStringValue(Keys.GatewayUsername, value);
				}
			}
		}

		public bool GrabFocusOnConnect { get; set; }

		public int HotKeyAltEsc { get; set; }

		public int HotKeyAltShiftTab { get; set; }

		public int HotKeyAltSpace { get; set; }

		public int HotKeyAltTab { get; set; }

		public int HotKeyCtrlAltDel { get; set; }

		public int HotKeyCtrlEsc { get; set; }

		public int HotKeyFocusReleaseLeft { get; set; }

		public int HotKeyFocusReleaseRight { get; set; }

		public int HotKeyFullScreen { get; set; }

		public string IconFile { get; set; }

		public int IconIndex { get; set; }

		public int InputEventsAtOnce { get; set; }

		public virtual bool IsReadOnly { get; set; }

		/// <summary>
		/// Getter returns the stored numeric layout id as a decimal string. Setter resolves the
		/// given string to an id through the RDP service, so the string read back can differ from
		/// the string that was set.
		/// </summary>
		public string KeyBoardLayoutStr
		{
			get
			{
				return UInt(Keys.KeyboardLayout).ToString();
			}
			set
			{
				int keyboardLayoutId = Kernel.RDPService.GetKeyboardLayoutId(value);
				SetUInt(Keys.KeyboardLayout, (uint)keyboardLayoutId);
			}
		}

		public int KeyboardFunctionKey { get; set; }

		public int KeyboardHookMode { get; set; }

		public int KeyboardSubType { get; set; }

		public int KeyboardType { get; set; }

		/// <summary>
		/// Kept as a uint key rather than a flag: true stores 1, false stores 0, and any nonzero
		/// stored value reads as true.
		/// </summary>
		public bool LargePointerFlag
		{
			get
			{
				return UInt(Keys.LargePointerFlag) != 0;
			}
			set
			{
				SetUInt(Keys.LargePointerFlag, value ? 1u : 0u);
			}
		}

		/// <summary>
		/// Write-only; storage is delegated to the subclass through SetLoadBalanceInfo.
		/// </summary>
		public string LoadBalanceInfo
		{
			set
			{
				SetLoadBalanceInfo(value);
			}
		}

		public int MaxReconnectAttempts { get; set; }

		public int MaximizeShell { get; set; }

		public int MinutesToIdleTimeout { get; set; }

		public bool NegotiateSecurityLayer
		{
			get
			{
				return FlagValue(Keys.NegotiateSecurityLayer);
			}
			set
			{
				Flag(Keys.NegotiateSecurityLayer, value);
			}
		}

		public uint NetworkConnectionType { get; set; }

		public bool NotifyTSPublicKey { get; set; }

		public int NumBitmapCaches { get; set; }

		public string PCB
		{
			get
			{
				return StringValue(Keys.PreconnectionBlob);
			}
			set
			{
				SetStringValue(Keys.PreconnectionBlob, value);
			}
		}

		/// <summary>
		/// Getter returns the raw stored mask, not one rebuilt from the individual flags below.
		/// </summary>
		public int PerformanceFlags
		{
			get
			{
				return Int(Keys.PerformanceFlags);
			}
			set
			{
				// The raw mask is stored first, then each of eight known bits is copied into its
				// own flag key. Every flag is overwritten on each set: a value with only
				// TS_PERF_DISABLE_WALLPAPER set makes DisableWallpaper true and the other seven
				// flags false. Bits outside these eight are kept only in the raw mask.
				SetUInt(Keys.PerformanceFlags, (uint)value);
				Flag(Keys.DisableCursorShadow, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_CURSOR_SHADOW));
				Flag(Keys.DisableCursorBlinking, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_CURSORSETTINGS));
				Flag(Keys.DisableFullWindowDrag, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_FULLWINDOWDRAG));
				Flag(Keys.DisableMenuAnims, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_MENUANIMATIONS));
				Flag(Keys.DisableThemes, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_THEMING));
				Flag(Keys.DisableWallpaper, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_DISABLE_WALLPAPER));
				Flag(Keys.AllowDesktopComposition, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_ENABLE_DESKTOP_COMPOSITION));
				Flag(Keys.AllowFontSmoothing, FlagsHelper.IsSet((PerformanceOptions)value, PerformanceOptions.TS_PERF_ENABLE_FONT_SMOOTHING));
			}
		}

		public string PersistCacheDirectory { get; set; }

		public bool PinConnectionBar { get; set; }

		public string PluginDlls { get; set; }

		public bool PublicMode { get; set; }

		public int RDPPort
		{
			get
			{
				return (int)UInt(Keys.ServerPort);
			}
			set
			{
				SetUInt(Keys.ServerPort, (uint)value);
			}
		}

		public string RdpdrClipCleanTempDirString { get; set; }

		public string RdpdrClipPasteInfoString { get; set; }

		public string RdpdrLocalPrintingDocName { get; set; }

		/// <summary>
		/// This property is the one backed by the RedirectDrives key. The RedirectDrives
		/// auto-property further down is a separate field that does not touch the store.
		/// </summary>
		public bool RedirectAllDrives
		{
			get
			{
				return FlagValue(Keys.RedirectDrives);
			}
			set
			{
				Flag(Keys.RedirectDrives, value);
			}
		}

		public bool RedirectClipboard
		{
			get
			{
				return FlagValue(Keys.RedirectClipboard);
			}
			set
			{
				Flag(Keys.RedirectClipboard, value);
			}
		}

		public bool RedirectDevices { get; set; }

		public bool RedirectDirectX { get; set; }

		public bool RedirectDrives { get; set; }

		public bool RedirectHomeDrive
		{
			get
			{
				return FlagValue(Keys.RedirectHomeDrive);
			}
			set
			{
				Flag(Keys.RedirectHomeDrive, value);
			}
		}

		public bool RedirectPOSDevices { get; set; }

		/// <summary>
		/// Maps onto the serial-port redirection key.
		/// </summary>
		public bool RedirectPorts
		{
			get
			{
				return FlagValue(Keys.RedirectSerialPorts);
			}
			set
			{
				Flag(Keys.RedirectSerialPorts, value);
			}
		}

		public bool RedirectPrinters
		{
			get
			{
				return FlagValue(Keys.RedirectPrinters);
			}
			set
			{
				Flag(Keys.RedirectPrinters, value);
			}
		}

		public bool RedirectSmartCards
		{
			get
			{
				return FlagValue(Keys.RedirectSmartCards);
			}
			set
			{
				Flag(Keys.RedirectSmartCards, value);
			}
		}

		public bool RestrictedAdminMode
		{
			get
			{
				return FlagValue(Keys.RestrictedAdminModeRequired);
			}
			set
			{
				Flag(Keys.RestrictedAdminModeRequired, value);
			}
		}

		public int SasSequence { get; set; }

		public int ScaleBitmapCachesByBPP { get; set; }

		public IMsTscSecuredSettings SecuredSettings => this;

		public IMsRdpClientSecuredSettings SecuredSettings2 => this;

		public bool SendPreconnectionPdu
		{
			get
			{
				return FlagValue(Keys.SendPreconnectionPdu);
			}
			set
			{
				Flag(Keys.SendPreconnectionPdu, value);
			}
		}

		public string Server
		{
			get
			{
				return StringValue(Keys.ServerHostname);
			}
			set
			{
				SetStringValue(Keys.ServerHostname, value);
			}
		}

		public int ShadowBitmap { get; set; }

		/// <summary>
		/// Always returns a zero-sized CGSize.
		/// </summary>
		public CGSize Size => new CGSize();

		public bool SmartSizing
		{
			get
			{
				return FlagValue(Keys.SmartSizing);
			}
			set
			{
				Flag(Keys.SmartSizing, value);
			}
		}

		public int SmoothScroll { get; set; }

		public string StartProgram
		{
			get
			{
				return StringValue(Keys.AlternateShell);
			}
			set
			{
				SetStringValue(Keys.AlternateShell, value);
			}
		}

		public uint SuperPanAccelerationFactor { get; set; }

		public bool SupportGraphicPipeline
		{
			get
			{
				return FlagValue(Keys.SupportGraphicsPipeline);
			}
			set
			{
				Flag(Keys.SupportGraphicsPipeline, value);
			}
		}

		public bool SupportMonitorLayoutPdu
		{
			get
			{
				return FlagValue(Keys.SupportMonitorLayoutPdu);
			}
			set
			{
				Flag(Keys.SupportMonitorLayoutPdu, value);
			}
		}

		public bool RemoteFxCodec
		{
			get
			{
				return FlagValue(Keys.RemoteFxCodec);
			}
			set
			{
				Flag(Keys.RemoteFxCodec, value);
			}
		}

		public IMsRdpClientTransportSettings2 TransportSettings2 => this;

		public int TransportType { get; set; }

		/// <summary>
		/// Same domain splitting as GatewayUsername, except the extracted domain goes through the
		/// Domain setter.
		/// </summary>
		public string UserName
		{
			get
			{
				return StringValue(Keys.Username);
			}
			set
			{
				if (Kernel.DomainService.ContainsDomain(value) && Kernel.DomainService.SplitDomainAndUserName(value, out var usernameOut, out var domainOut))
				{
					Domain = domainOut;
					SetStringValue(Keys.Username, usernameOut);
				}
				else
				{
					SetStringValue(Keys.Username, value);
				}
			}
		}

		public uint VideoPlaybackMode { get; set; }

		public bool VMConnectMode
		{
			get
			{
				return FlagValue(Keys.VmConnecMode);
			}
			set
			{
				Flag(Keys.VmConnecMode, value);
			}
		}

		public int WinceFixedPalette { get; set; }

		public bool WindowsKeyCutPaste
		{
			get
			{
				return FlagValue(Keys.EnableWinKeyCutPaste);
			}
			set
			{
				Flag(Keys.EnableWinKeyCutPaste, value);
			}
		}

		public bool WindowsKeyPassthrough
		{
			get
			{
				return FlagValue(Keys.EnableWindowsKey);
			}
			set
			{
				Flag(Keys.EnableWindowsKey, value);
			}
		}

		public string WorkDir
		{
			get
			{
				return StringValue(Keys.ShellWorkingDirectory);
			}
			set
			{
				SetStringValue(Keys.ShellWorkingDirectory, value);
			}
		}

		public int allowBackgroundInput { get; set; }

		public int brushSupportLevel { get; set; }

		public int keepAliveInterval { get; set; }

		public int maxEventCount { get; set; }

		public int minInputSendInterval { get; set; }

		public int orderDrawThreshold { get; set; }

		public int overallConnectionTimeout { get; set; }

		public int shutdownTimeout { get; set; }

		public int singleConnectionTimeout { get; set; }

		public abstract NSEventModifierMask AlternateKeyMask { get; set; }

		/// <summary>
		/// Explicit implementation with its own backing field. Writes through an
		/// IMsRdpClientAdvancedSettings5 reference change neither the public AudioRedirectionMode
		/// nor its audio flags.
		/// </summary>
		uint IMsRdpClientAdvancedSettings5.AudioRedirectionMode { get; set; }

		public abstract NSEventModifierMask CommandKeyMask { get; set; }

		public abstract short Connected { get; }

		public abstract NSEventModifierMask ControlKeyMask { get; set; }

		/// <summary>
		/// Separate int backing for the secured-settings view, independent of the public bool
		/// FullScreen auto-property.
		/// </summary>
		int IMsTscSecuredSettings.FullScreen { get; set; }

		public abstract bool InvertHungarianCharacter { get; set; }

		public abstract NSDictionary[] MappedShortcuts { get; set; }

		/// <summary>
		/// Native view that subclasses provide to host the remote session.
		/// </summary>
		public abstract NSView RDPView { get; }

		public abstract NSEventModifierMask ShiftKeyMask { get; set; }

		/// <summary>
		/// Protected state for subclasses; nothing in this base class reads or writes it.
		/// </summary>
		protected bool Disposed { get; set; }

		protected Connection Connection { get; set; }

		/// <summary>
		/// Keeps the connection model for subclasses. No settings are copied from it here.
		/// </summary>
		public BaseFreeRDPClient(Connection connection)
		{
			Connection = connection;
		}

		public abstract void Connect();

		public abstract void Disconnect();

		public abstract bool Focus();

		/// <summary>
		/// Returns null because there is no ActiveX control object behind this client.
		/// </summary>
		public object GetOcx()
		{
			return null;
		}

		public abstract string GetErrorDescription(uint discReason, uint extendedDisconnectReason);

		/// <summary>
		/// Virtual no-op defaults; a subclass that supports drive redirection or input injection
		/// overrides these.
		/// </summary>
		public virtual void RedirectDrive(string name, string path)
		{
		}

		public abstract void Reconnect();

		public virtual void SendAppSwitch()
		{
		}

		public virtual void SendCtrlAltDelete()
		{
		}

		public virtual void SendKey(ushort key)
		{
		}

		public virtual void SendKey(ushort key, ushort modifier)
		{
		}

		public virtual void SendKeystrokes(string keys)
		{
		}

		public virtual void SendStart()
		{
		}

		public virtual void SmartResize()
		{
		}

		/// <summary>
		/// Called from the native side when gateway credentials are needed. A stored gateway
		/// password is used first. Otherwise OnAuthenticate is raised. The method returns false
		/// when neither source yields credentials.
		/// </summary>
		[Export("provideGatewayServerCredentials:")]
		internal virtual bool ProvideGatewayServerCredentials(ref ServerCredential serverCredential)
		{
			// In this branch only Domain and Password are written; the username already on the
			// native credential stays as it is. A null or empty gateway domain becomes an empty
			// string.
			if (!string.IsNullOrEmpty(TransportSettings2.GatewayPassword))
			{
				serverCredential.Domain = (string.IsNullOrEmpty(GatewayDomain) ? string.Empty : GatewayDomain);
				serverCredential.Password = TransportSettings2.GatewayPassword;
				return true;
			}
			OnAuthenticateEventHandler authenticate = OnAuthenticate;
			if (authenticate != null)
			{
				string domain = serverCredential.Domain;
				string username = serverCredential.Username;
				// Shared credentials (value 1) mean the prompt targets the RDP server; any other
				// value means it targets the gateway host and sets the event's gateway marker.
				bool isGateway = TransportSettings2.GatewayCredSharing != 1;
				// Prefills the prompt with the domain and username the native side already holds,
				// with null turned into empty, and always starts with an empty password.
				OnAuthenticateEventArgs onAuthenticateEventArgs = new OnAuthenticateEventArgs(isGateway ? GatewayHostname : Server, domain ?? string.Empty, username ?? string.Empty, string.Empty, isGateway);
				try
				{
					authenticate(this, onAuthenticateEventArgs);
				}
				catch (Exception _)
				{
				}
				// Results are written with key-value coding on the native credential object, so
				// the native side sees the entered domain, username and password.
				if (onAuthenticateEventArgs.Authenticate)
				{
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Domain.ToNSString(), "Domain".ToNSString());
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Username.ToNSString(), "Username".ToNSString());
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Password.ToNSString(), "Password".ToNSString());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same flow as the gateway variant, but for the RDP server itself: it uses
		/// ClearTextPassword and Domain, and the prompt always names Server with the gateway marker
		/// false.
		/// </summary>
		[Export("provideServerCredentials:")]
		internal virtual bool ProvideServerCredentials(ref ServerCredential serverCredential)
		{
			if (!string.IsNullOrEmpty(AdvancedSettings2.ClearTextPassword))
			{
				// Domain is passed as an NSString, or the shared empty NSString when none is
				// stored.
				serverCredential.Domain = ((!string.IsNullOrEmpty(Domain)) ? Domain.ToNSString() : StringHelper.NSStringEmpty);
				serverCredential.Password = AdvancedSettings2.ClearTextPassword;
				return true;
			}
			OnAuthenticateEventHandler authenticate = OnAuthenticate;
			if (authenticate != null)
			{
				string domain = serverCredential.Domain;
				string username = serverCredential.Username;
				OnAuthenticateEventArgs onAuthenticateEventArgs = new OnAuthenticateEventArgs(Server, domain ?? string.Empty, username ?? string.Empty, string.Empty, false);
				try
				{
					authenticate(this, onAuthenticateEventArgs);
				}
				catch (Exception ex)
				{
					// A failing handler is logged, and the method still reads Authenticate from
					// the args afterwards, so values the handler set before throwing can still be
					// used.
					LogManager.LogError(ex);
				}
				if (onAuthenticateEventArgs.Authenticate)
				{
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Domain.ToNSString(), "Domain".ToNSString());
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Username.ToNSString(), "Username".ToNSString());
					serverCredential.SetValueForKey(onAuthenticateEventArgs.Password.ToNSString(), "Password".ToNSString());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Basic certificate check driven by the configured authentication level. ConnectDontWarnMe
		/// accepts without asking. WarnMe defers to an OnCertificateValidate handler and returns
		/// its IsValid. Any other level, or WarnMe with no handler, rejects.
		/// </summary>
		[Export("validateCertificate:")]
		internal virtual bool ValidateCertificate(ServerCertificate certificate)
		{
			AuthentificationLevel authenticationLevel = Kernel.RDPService.GetAuthenticationLevel(AuthenticationLevel);
			switch (authenticationLevel)
			{
			case AuthentificationLevel.ConnectDontWarnMe:
				return true;
			case AuthentificationLevel.WarnMe:
				OnCertificateValidateEventHandler certificateValidate = OnCertificateValidate;
				if (certificateValidate != null)
				{
					OnCertificateValidateEventArgs onCertificateValidateEventArgs = new OnCertificateValidateEventArgs(certificate.Subject, certificate.Issuer, certificate.Fingerprint);
					certificateValidate(this, onCertificateValidateEventArgs);
					return onCertificateValidateEventArgs.IsValid;
				}
				return false;
			default:
				return false;
			}
		}

		/// <summary>
		/// X.509 check. ConnectDontWarnMe accepts at once. Otherwise the system trust evaluator
		/// checks the certificate against the server hostname. If the system does not trust it, the
		/// user decides only at WarnMe level and only when a handler exists; every other path
		/// rejects.
		/// </summary>
		[Export("validateX509Certificate:")]
		internal virtual bool ValidateX509Certificate(X509Certificate certificate)
		{
			AuthentificationLevel authenticationLevel = Kernel.RDPService.GetAuthenticationLevel(AuthenticationLevel);
			if (authenticationLevel == AuthentificationLevel.ConnectDontWarnMe)
			{
				return true;
			}
			// Builds a .NET certificate from the raw DER bytes supplied by the native side.
			System.Security.Cryptography.X509Certificates.X509Certificate cert = new System.Security.Cryptography.X509Certificates.X509Certificate(certificate.Data.ToArray());
			string text;
			// Reading Server goes through the subclass store and can raise RdpIpcException; when
			// it does, the error is logged and the certificate is rejected.
			try
			{
				text = Server;
			}
			catch (RdpIpcException ex)
			{
				LogManager.LogError(ex);
				return false;
			}
			// The SSL policy is built for a server check against the configured hostname, so a
			// name mismatch fails evaluation.
			Security.SecPolicy policy = Security.SecPolicy.CreateSslPolicy(true, text);
			Security.SecTrust secTrust = new Security.SecTrust(cert, policy);
			Security.SecTrustResult obj = secTrust.Evaluate();
			// Proceed and Unspecified are the two Security framework results that mean the chain
			// is trusted.
			bool isValid = obj == Security.SecTrustResult.Proceed || obj == Security.SecTrustResult.Unspecified;
			if (isValid)
			{
				return true;
			}
			OnX509CertificateValidateEventHandler x509CertificateValidate = OnX509CertificateValidate;
			if (authenticationLevel == AuthentificationLevel.WarnMe && x509CertificateValidate != null)
			{
				// Passes the SecTrust so the handler can inspect the chain; isValid is always
				// false here because trusted results returned earlier.
				OnX509CertificateValidateEventArgs onX509CertificateValidateEventArgs = new OnX509CertificateValidateEventArgs(secTrust, certificate.Hostname, certificate.Port, isValid, text);
				x509CertificateValidate(this, onX509CertificateValidateEventArgs);
				return onX509CertificateValidateEventArgs.IsValid;
			}
			return false;
		}

		/// <summary>
		/// Native success callback; it raises OnConnected with a success flag.
		/// </summary>
		[Export("didConnect")]
		protected virtual void DidConnect()
		{
			OnConnected?.Invoke(this, new OnConnectedEventArgs(true));
		}

		/// <summary>
		/// Native error callback; it raises OnDisconnected with the code's 32-bit integer value as
		/// the disconnect reason.
		/// </summary>
		[Export("didErrorWithCode:")]
		protected virtual void DidError(NSNumber code)
		{
			OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(code.Int32Value));
		}

		/// <summary>
		/// Nothing happens when no OnConnected handler is attached. An NSNumber code is forwarded
		/// together with a description from RDPHelper, so code 5 gives OnConnectedEventArgs(5,
		/// GetErrorInfo(5), false). A null or non-number error yields code 0 and a formatted
		/// cannot-connect message naming Server.
		/// </summary>
		[Export("didFailToConnectWithError:")]
		protected virtual void DidFailToConnect(NSObject connectErrorCode)
		{
			OnConnectedEventHandler connected = OnConnected;
			if (connected != null)
			{
				if (connectErrorCode != null && connectErrorCode is NSNumber)
				{
					long num = ((NSNumber)connectErrorCode).Int64Value;
					connected(this, new OnConnectedEventArgs(num, RDPHelper.GetErrorInfo(num), false));
				}
				else
				{
					connected(this, new OnConnectedEventArgs(0L, string.Format(MsgResources.UnableToConnectToHostX, Server), false));
				}
			}
		}

		/// <summary>
		/// Relays the native reconnect notice to OnWillReconnect with empty args.
		/// </summary>
		[Export("willReconnect")]
		protected virtual void WillReconnect()
		{
			EventHandler willReconnect = OnWillReconnect;
			if (willReconnect != null)
			{
				willReconnect(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Storage primitives that every keyed property above depends on; the subclass decides
		/// where the values live.
		/// </summary>
		internal abstract bool FlagValue(Keys key);

		internal abstract uint UInt(Keys key);

		internal abstract int Int(Keys key);

		internal abstract string StringValue(Keys key);

		internal abstract void Flag(Keys key, bool value);

		internal abstract void SetUInt(Keys key, uint value);

		internal abstract void SetInt(Keys key, int value);

		internal abstract void SetStringValue(Keys key, string value);

		/// <summary>
		/// Receives the value from the write-only LoadBalanceInfo property.
		/// </summary>
		internal abstract void SetLoadBalanceInfo(string value);
	}
}
