using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using Serilog;

namespace Daldevel.Rdp.Native
{
    public partial class NativeRdp : IDisposable
    {
        public static class Settings
        {
            /// <summary>
            ///Enable AAD authentication as part of RDSAAD security
            /// </summary>
            public static readonly string FreeRDP_AadSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AadSecurity}";
            /// <summary>
            ///Indicates whether cache waiting list PDUs (TS_CACHE_WAITING_LIST) will be allowed. TS_CACHE_WAITING_LIST allows to precache bitmaps.
            /// </summary>
            public static readonly string FreeRDP_AllowCacheWaitingList = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AllowCacheWaitingList}";
            /// <summary>
            ///Enables DWM composition so transparent windows display properly
            /// </summary>
            public static readonly string FreeRDP_AllowDesktopComposition = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AllowDesktopComposition}";
            /// <summary>
            ///Enables font smoothing (Microsoft's ClearType)
            /// </summary>
            public static readonly string FreeRDP_AllowFontSmoothing = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AllowFontSmoothing}";
            /// <summary>
            ///A boolean value indicating whether the client permits unannounced primary update orders from the server during an active session, a value of TRUE allows unannounced primary update orders, and a value of FALSE does not allow unannounced primary updated ordered.
            /// </summary>
            public static readonly string FreeRDP_AllowUnanouncedOrdersFromServer = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AllowUnanouncedOrdersFromServer}";
            /// <summary>
            ///Enable Alt-Sec-Frame marker PDUs support. Alt-Sec-Frame marker PDUs are placed inside Alternate Secondary Drawing Orders. This order type is not reliably proxied by RDP proxies, so it is recommended to disable this setting when connecting through a proxy.
            /// </summary>
            public static readonly string FreeRDP_AltSecFrameMarkerSupport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AltSecFrameMarkerSupport}";
            /// <summary>
            ///Instantiate separate thread per channel
            /// </summary>
            public static readonly string FreeRDP_AsyncChannels = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AsyncChannels}";
            /// <summary>
            ///Instantiate separate thread for decoding display updates
            /// </summary>
            public static readonly string FreeRDP_AsyncUpdate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AsyncUpdate}";
            /// <summary>
            ///Microphone support
            /// </summary>
            public static readonly string FreeRDP_AudioCapture = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AudioCapture}";
            /// <summary>
            ///Audio output support
            /// </summary>
            public static readonly string FreeRDP_AudioPlayback = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AudioPlayback}";
            /// <summary>
            ///A boolean value indicating whether authentication is required, its value depends on the security level
            /// </summary>
            public static readonly string FreeRDP_Authentication = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Authentication}";
            public static readonly string FreeRDP_AuthenticationOnly = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AuthenticationOnly}";
            /// <summary>
            ///Automatically accept certificate
            /// </summary>
            public static readonly string FreeRDP_AutoAcceptCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoAcceptCertificate}";
            /// <summary>
            ///A boolean value indicating if the certificate should be automatically rejected
            /// </summary>
            public static readonly string FreeRDP_AutoDenyCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoDenyCertificate}";
            public static readonly string FreeRDP_AutoLogonEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoLogonEnabled}";
            public static readonly string FreeRDP_AutoReconnectionEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoReconnectionEnabled}";
            /// <summary>
            ///A boolean value indicating whether the client expects and supports Auto-Reconnect Cookies from the server
            /// </summary>
            public static readonly string FreeRDP_AutoReconnectionPacketSupported = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoReconnectionPacketSupported}";
            public static readonly string FreeRDP_BitmapCacheEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheEnabled}";
            /// <summary>
            ///Persist bitmap keys on connection termination
            /// </summary>
            public static readonly string FreeRDP_BitmapCachePersistEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCachePersistEnabled}";
            /// <summary>
            ///Enables bitmap cache rev3, requires GDI cache to be available (-gdi sw)
            /// </summary>
            public static readonly string FreeRDP_BitmapCacheV3Enabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheV3Enabled}";
            public static readonly string FreeRDP_BitmapCompressionDisabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCompressionDisabled}";
            /// <summary>
            ///Prefer PEM format for exported certificates in verifycertificaterex/writenonempty and verifychangedcertificaterex/writeempty
            /// </summary>
            public static readonly string FreeRDP_CertificateCallbackPreferPEM = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CertificateCallbackPreferPEM}";
            /// <summary>
            ///Compression support
            /// </summary>
            public static readonly string FreeRDP_CompressionEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CompressionEnabled}";
            /// <summary>
            ///Connect to child session
            /// </summary>
            public static readonly string FreeRDP_ConnectChildSession = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ConnectChildSession}";
            /// <summary>
            ///Connect to console
            /// </summary>
            public static readonly string FreeRDP_ConsoleSession = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ConsoleSession}";
            /// <summary>
            ///A boolean value indicating if the credentials should be read from stdin
            /// </summary>
            public static readonly string FreeRDP_CredentialsFromStdin = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CredentialsFromStdin}";
            /// <summary>
            ///Deactivate client decoding of Desktop display updates
            /// </summary>
            public static readonly string FreeRDP_DeactivateClientDecoding = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeactivateClientDecoding}";
            /// <summary>
            ///Window decorations
            /// </summary>
            public static readonly string FreeRDP_Decorations = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Decorations}";
            /// <summary>
            ///A boolean value indicating whether desktop resize is supported and enabled
            /// </summary>
            public static readonly string FreeRDP_DesktopResize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopResize}";
            /// <summary>
            ///Redirect all standard devices
            /// </summary>
            public static readonly string FreeRDP_DeviceRedirection = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeviceRedirection}";
            public static readonly string FreeRDP_DisableCredentialsDelegation = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableCredentialsDelegation}";
            public static readonly string FreeRDP_DisableCtrlAltDel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableCtrlAltDel}";
            public static readonly string FreeRDP_DisableCursorBlinking = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableCursorBlinking}";
            public static readonly string FreeRDP_DisableCursorShadow = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableCursorShadow}";
            public static readonly string FreeRDP_DisableFullWindowDrag = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableFullWindowDrag}";
            public static readonly string FreeRDP_DisableMenuAnims = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableMenuAnims}";
            public static readonly string FreeRDP_DisableRemoteAppCapsCheck = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableRemoteAppCapsCheck}";
            public static readonly string FreeRDP_DisableThemes = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableThemes}";
            public static readonly string FreeRDP_DisableWallpaper = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DisableWallpaper}";
            /// <summary>
            ///GDI color subsampling flag. If true, color subsampling is allowed for certain compressed bitmaps making display faster at the expense of introducing minor artifacts.
            /// </summary>
            public static readonly string FreeRDP_DrawAllowColorSubsampling = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawAllowColorSubsampling}";
            /// <summary>
            ///GDI dynamic fidelity flag. If true the client may determine not to send residual color information for certain compressed bitmaps making display faster at the expense of introducing minor artifacts.
            /// </summary>
            public static readonly string FreeRDP_DrawAllowDynamicColorFidelity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawAllowDynamicColorFidelity}";
            /// <summary>
            ///GDI skip alpha. If true the client may determine not to send alpha information for certain compressed bitmaps making display faster at the expense of introducing slight errors in the alpha channel.
            /// </summary>
            public static readonly string FreeRDP_DrawAllowSkipAlpha = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawAllowSkipAlpha}";
            /// <summary>
            ///Use GDI+ cache
            /// </summary>
            public static readonly string FreeRDP_DrawGdiPlusCacheEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawGdiPlusCacheEnabled}";
            /// <summary>
            ///Use GDI+
            /// </summary>
            public static readonly string FreeRDP_DrawGdiPlusEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawGdiPlusEnabled}";
            public static readonly string FreeRDP_DrawNineGridEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawNineGridEnabled}";
            /// <summary>
            ///Saves captured RemoteFX operations to a file. This file can be replayed later using the "FreeRDP_PlayRemoteFxFile" option.
            /// </summary>
            public static readonly string FreeRDP_DumpRemoteFx = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DumpRemoteFx}";
            /// <summary>
            ///Disable DST Time Zone
            /// </summary>
            public static readonly string FreeRDP_DynamicDaylightTimeDisabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicDaylightTimeDisabled}";
            /// <summary>
            ///Dynamic Destop resolution
            /// </summary>
            public static readonly string FreeRDP_DynamicResolutionUpdate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicResolutionUpdate}";
            /// <summary>
            ///Run in an embedded window
            /// </summary>
            public static readonly string FreeRDP_EmbeddedWindow = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EmbeddedWindow}";
            public static readonly string FreeRDP_EnableWindowsKey = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EnableWindowsKey}";
            public static readonly string FreeRDP_EncomspVirtualChannel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EncomspVirtualChannel}";
            /// <summary>
            ///CredSSP authentication support
            /// </summary>
            public static readonly string FreeRDP_ExtSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ExtSecurity}";
            public static readonly string FreeRDP_ExternalCertificateManagement = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ExternalCertificateManagement}";
            /// <summary>
            ///Enforce FIPS compliance
            /// </summary>
            public static readonly string FreeRDP_FIPSMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FIPSMode}";
            /// <summary>
            ///Send input in fast-path format
            /// </summary>
            public static readonly string FreeRDP_FastPathInput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FastPathInput}";
            /// <summary>
            ///Receive output in fast-path format
            /// </summary>
            public static readonly string FreeRDP_FastPathOutput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FastPathOutput}";
            /// <summary>
            ///Send encrypted clientInfo even when the server does not force it, that is when the serverFlags field of MS_T120 GCC conference create response does not have the ENCRYPTION_FLAG_EMPTY bit set.
            /// </summary>
            public static readonly string FreeRDP_ForceEncryptedCsPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ForceEncryptedCsPdu}";
            /// <summary>
            ///Force spanned monitor mode
            /// </summary>
            public static readonly string FreeRDP_ForceMultimon = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ForceMultimon}";
            /// <summary>
            ///Enable frame marker commands if enabled. Frame marker commands are received as Save Session Info order PDUs with an Info Type of 0xFFFFFFFF.
            /// </summary>
            public static readonly string FreeRDP_FrameMarkerCommandEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FrameMarkerCommandEnabled}";
            /// <summary>
            ///Start in fullscreen
            /// </summary>
            public static readonly string FreeRDP_Fullscreen = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Fullscreen}";
            /// <summary>
            ///AAD security with ARM gateway support
            /// </summary>
            public static readonly string FreeRDP_GatewayArmTransport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayArmTransport}";
            /// <summary>
            ///AAD security tenant id support
            /// </summary>
            public static readonly string FreeRDP_GatewayAvdUseTenantid = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdUseTenantid}";
            /// <summary>
            ///Bypass gateway for local addresses
            /// </summary>
            public static readonly string FreeRDP_GatewayBypassLocal = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayBypassLocal}";
            /// <summary>
            ///Enable gateway
            /// </summary>
            public static readonly string FreeRDP_GatewayEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayEnabled}";
            /// <summary>
            ///"HTTP transport: Auth NTLM extended security over HTTP
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpExtAuthSspiNtlm = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpExtAuthSspiNtlm}";
            /// <summary>
            ///TSG over HTTP
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpTransport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpTransport}";
            /// <summary>
            ///HTTP transport: Use websockets
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpUseWebsockets = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpUseWebsockets}";
            /// <summary>
            ///Ignore gateway redirection settings
            /// </summary>
            public static readonly string FreeRDP_GatewayIgnoreRedirectionPolicy = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayIgnoreRedirectionPolicy}";
            /// <summary>
            ///TSG over RPC over HTTP
            /// </summary>
            public static readonly string FreeRDP_GatewayRpcTransport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayRpcTransport}";
            /// <summary>
            ///TSG over UDP
            /// </summary>
            public static readonly string FreeRDP_GatewayUdpTransport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayUdpTransport}";
            public static readonly string FreeRDP_GatewayUseSameCredentials = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayUseSameCredentials}";
            /// <summary>
            ///Enable RDPGFX profile codec AVC444.
            /// </summary>
            public static readonly string FreeRDP_GfxAVC444 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxAVC444}";
            /// <summary>
            ///Enable RDPGFX profile codec version 2 AVC444v2. Requires FreeRDP_GfxAVC444 enabled.
            /// </summary>
            public static readonly string FreeRDP_GfxAVC444v2 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxAVC444v2}";
            /// <summary>
            ///Advertise AV1 RDPGFX codec.
            /// </summary>
            public static readonly string FreeRDP_GfxCodecAV1 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxCodecAV1}";
            /// <summary>
            ///Enable RDPGFX profile codec H.264/AVC.
            /// </summary>
            public static readonly string FreeRDP_GfxH264 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxH264}";
            public static readonly string FreeRDP_GfxPlanar = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxPlanar}";
            /// <summary>
            ///Enable RDPGFX profile codec RFX Progressive.
            /// </summary>
            public static readonly string FreeRDP_GfxProgressive = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxProgressive}";
            public static readonly string FreeRDP_GfxProgressiveV2 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxProgressiveV2}";
            /// <summary>
            ///Enable network and display quality info for adaptation.
            /// </summary>
            public static readonly string FreeRDP_GfxSendQoeAck = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxSendQoeAck}";
            public static readonly string FreeRDP_GfxSmallCache = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxSmallCache}";
            /// <summary>
            ///Enable network and display limit info for adaptation.
            /// </summary>
            public static readonly string FreeRDP_GfxSuspendFrameAck = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxSuspendFrameAck}";
            public static readonly string FreeRDP_GfxThinClient = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxThinClient}";
            public static readonly string FreeRDP_GrabKeyboard = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GrabKeyboard}";
            public static readonly string FreeRDP_GrabMouse = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GrabMouse}";
            /// <summary>
            ///Don't use since no client supports it: has extended mouse event support ?
            /// </summary>
            public static readonly string FreeRDP_HasExtendedMouseEvent = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HasExtendedMouseEvent}";
            /// <summary>
            ///Don't use since no client supports it: has horizontal wheel support ?
            /// </summary>
            public static readonly string FreeRDP_HasHorizontalWheel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HasHorizontalWheel}";
            public static readonly string FreeRDP_HasMonitorAttributes = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HasMonitorAttributes}";
            /// <summary>
            ///Does client have Qoe Event capabilities
            /// </summary>
            public static readonly string FreeRDP_HasQoeEvent = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HasQoeEvent}";
            /// <summary>
            ///Don't use since no client supports it: has relative event support ?
            /// </summary>
            public static readonly string FreeRDP_HasRelativeMouseEvent = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HasRelativeMouseEvent}";
            /// <summary>
            ///Enables high color depth requesting when performing RemoteApp connections to W2K19+ servers.
            /// </summary>
            public static readonly string FreeRDP_HiDefRemoteApp = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HiDefRemoteApp}";
            /// <summary>
            ///Enable IPv6
            /// </summary>
            public static readonly string FreeRDP_IPv6Enabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_IPv6Enabled}";
            /// <summary>
            ///Ignore certificate
            /// </summary>
            public static readonly string FreeRDP_IgnoreCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_IgnoreCertificate}";
            /// <summary>
            ///Indicates whether invalid devices will be ignored for the drive, serial port, and printer redirection channels.
            /// </summary>
            public static readonly string FreeRDP_IgnoreInvalidDevices = $"{NativeMethods.NativeRdp.Setting.FreeRDP_IgnoreInvalidDevices}";
            public static readonly string FreeRDP_JpegCodec = $"{NativeMethods.NativeRdp.Setting.FreeRDP_JpegCodec}";
            public static readonly string FreeRDP_KerberosRdgIsProxy = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosRdgIsProxy}";
            /// <summary>
            ///Print monitor information
            /// </summary>
            public static readonly string FreeRDP_ListMonitors = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ListMonitors}";
            public static readonly string FreeRDP_LocalConnection = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LocalConnection}";
            public static readonly string FreeRDP_LogonErrors = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LogonErrors}";
            /// <summary>
            ///Display in-session informational messages during logon process.
            /// </summary>
            public static readonly string FreeRDP_LogonNotify = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LogonNotify}";
            public static readonly string FreeRDP_LongCredentialsSupported = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LongCredentialsSupported}";
            public static readonly string FreeRDP_LyncRdpMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LyncRdpMode}";
            public static readonly string FreeRDP_MaximizeShell = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MaximizeShell}";
            /// <summary>
            ///Mouse attached
            /// </summary>
            public static readonly string FreeRDP_MouseAttached = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MouseAttached}";
            /// <summary>
            ///Mouse has wheel
            /// </summary>
            public static readonly string FreeRDP_MouseHasWheel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MouseHasWheel}";
            /// <summary>
            ///Mouse motion
            /// </summary>
            public static readonly string FreeRDP_MouseMotion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MouseMotion}";
            public static readonly string FreeRDP_MouseUseRelativeMove = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MouseUseRelativeMove}";
            public static readonly string FreeRDP_MstscCookieMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MstscCookieMode}";
            /// <summary>
            ///Multitouch gestures. If true the client advertises the CS_MULTITOUCH extended capability flag in the client core data sent to the server.
            /// </summary>
            public static readonly string FreeRDP_MultiTouchGestures = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MultiTouchGestures}";
            /// <summary>
            ///Multitouch input. If true the client advertises the CLIENT_MULTIPATCH_SUPPORTED network autodetection flag to the server.
            /// </summary>
            public static readonly string FreeRDP_MultiTouchInput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MultiTouchInput}";
            public static readonly string FreeRDP_NSCodec = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NSCodec}";
            public static readonly string FreeRDP_NSCodecAllowDynamicColorFidelity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NSCodecAllowDynamicColorFidelity}";
            public static readonly string FreeRDP_NSCodecAllowSubsampling = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NSCodecAllowSubsampling}";
            /// <summary>
            ///Negotiate security layer.
            /// </summary>
            public static readonly string FreeRDP_NegotiateSecurityLayer = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NegotiateSecurityLayer}";
            /// <summary>
            ///Network auto detect
            /// </summary>
            public static readonly string FreeRDP_NetworkAutoDetect = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NetworkAutoDetect}";
            /// <summary>
            ///NLA security
            /// </summary>
            public static readonly string FreeRDP_NlaSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NlaSecurity}";
            /// <summary>
            ///Do not send bitmap compression header
            /// </summary>
            public static readonly string FreeRDP_NoBitmapCompressionHeader = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NoBitmapCompressionHeader}";
            public static readonly string FreeRDP_OldLicenseBehaviour = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OldLicenseBehaviour}";
            public static readonly string FreeRDP_PasswordIsSmartcardPin = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PasswordIsSmartcardPin}";
            /// <summary>
            ///Percent of screen to use (height)
            /// </summary>
            public static readonly string FreeRDP_PercentScreenUseHeight = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PercentScreenUseHeight}";
            /// <summary>
            ///Percent of screen to use (width)
            /// </summary>
            public static readonly string FreeRDP_PercentScreenUseWidth = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PercentScreenUseWidth}";
            /// <summary>
            ///Emulate RemoteFX playback using local graphics. This is useful to verify the integrity of the RemoteFX dump files.
            /// </summary>
            public static readonly string FreeRDP_PlayRemoteFx = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PlayRemoteFx}";
            /// <summary>
            ///Prefer using IPv6 enabled adapters when there are multiple enabled network adapters.
            /// </summary>
            public static readonly string FreeRDP_PreferIPv6OverIPv4 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PreferIPv6OverIPv4}";
            public static readonly string FreeRDP_PrintReconnectCookie = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PrintReconnectCookie}";
            /// <summary>
            ///Ask for credentials
            /// </summary>
            public static readonly string FreeRDP_PromptForCredentials = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PromptForCredentials}";
            /// <summary>
            ///RDP security
            /// </summary>
            public static readonly string FreeRDP_RdpSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RdpSecurity}";
            public static readonly string FreeRDP_RdstlsSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RdstlsSecurity}";
            /// <summary>
            ///Redirect host OS clipboard
            /// </summary>
            public static readonly string FreeRDP_RedirectClipboard = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectClipboard}";
            /// <summary>
            ///Redirect host drives
            /// </summary>
            public static readonly string FreeRDP_RedirectDrives = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectDrives}";
            public static readonly string FreeRDP_RedirectHomeDrive = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectHomeDrive}";
            public static readonly string FreeRDP_RedirectParallelPorts = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectParallelPorts}";
            /// <summary>
            ///Redirect all printers configured in host
            /// </summary>
            public static readonly string FreeRDP_RedirectPrinters = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectPrinters}";
            public static readonly string FreeRDP_RedirectSerialPorts = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectSerialPorts}";
            /// <summary>
            ///Redirect smartcards
            /// </summary>
            public static readonly string FreeRDP_RedirectSmartCards = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectSmartCards}";
            /// <summary>
            ///Redirect WebAuthN request to client
            /// </summary>
            public static readonly string FreeRDP_RedirectWebAuthN = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectWebAuthN}";
            /// <summary>
            ///Refresh Rectangle support
            /// </summary>
            public static readonly string FreeRDP_RefreshRect = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RefreshRect}";
            public static readonly string FreeRDP_RemdeskVirtualChannel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemdeskVirtualChannel}";
            public static readonly string FreeRDP_RemoteAppLanguageBarSupported = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAppLanguageBarSupported}";
            public static readonly string FreeRDP_RemoteApplicationMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationMode}";
            /// <summary>
            ///If set to TRUE remote assistance mode is enabled.
            /// </summary>
            public static readonly string FreeRDP_RemoteAssistanceMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistanceMode}";
            public static readonly string FreeRDP_RemoteAssistanceRequestControl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistanceRequestControl}";
            public static readonly string FreeRDP_RemoteConsoleAudio = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteConsoleAudio}";
            public static readonly string FreeRDP_RemoteCredentialGuard = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteCredentialGuard}";
            /// <summary>
            ///RemoteFX support
            /// </summary>
            public static readonly string FreeRDP_RemoteFxCodec = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxCodec}";
            /// <summary>
            ///RemoteFX image codec support. RemoteFX codec without progressive codec features
            /// </summary>
            public static readonly string FreeRDP_RemoteFxImageCodec = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxImageCodec}";
            public static readonly string FreeRDP_RemoteFxOnly = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxOnly}";
            public static readonly string FreeRDP_RestrictedAdminModeRequired = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RestrictedAdminModeRequired}";
            /// <summary>
            ///Client supports restricted remote admin mode
            /// </summary>
            public static readonly string FreeRDP_RestrictedAdminModeSupported = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RestrictedAdminModeSupported}";
            /// <summary>
            ///Use salted login checksum to avoid replay attacks.
            /// </summary>
            public static readonly string FreeRDP_SaltedChecksum = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SaltedChecksum}";
            /// <summary>
            ///Send Pre-Connection PDU in connection sequence
            /// </summary>
            public static readonly string FreeRDP_SendPreconnectionPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SendPreconnectionPdu}";
            public static readonly string FreeRDP_ServerLicenseRequired = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseRequired}";
            public static readonly string FreeRDP_ServerMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerMode}";
            /// <summary>
            ///Set to TRUE, the handle provided in hostname can be used to reconnect remote session during AAD authentication
            /// </summary>
            public static readonly string FreeRDP_SessionHasBeenReconnected = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SessionHasBeenReconnected}";
            /// <summary>
            ///Smart-sizing. Set to TRUE to enable desktop scaling.
            /// </summary>
            public static readonly string FreeRDP_SmartSizing = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartSizing}";
            /// <summary>
            ///Enable smartcard redirection by emulation; redirect to daemon instead of to individual processes
            /// </summary>
            public static readonly string FreeRDP_SmartcardEmulation = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartcardEmulation}";
            /// <summary>
            ///Smartcard authentication
            /// </summary>
            public static readonly string FreeRDP_SmartcardLogon = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartcardLogon}";
            /// <summary>
            ///Software GDI. If set to TRUE the GDI software graphics processing implementation is used for display surface rendering (as opposed to using the Windows GDI server APIs).
            /// </summary>
            public static readonly string FreeRDP_SoftwareGdi = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SoftwareGdi}";
            /// <summary>
            ///Sound beeps
            /// </summary>
            public static readonly string FreeRDP_SoundBeepsEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SoundBeepsEnabled}";
            /// <summary>
            ///Span monitors
            /// </summary>
            public static readonly string FreeRDP_SpanMonitors = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SpanMonitors}";
            public static readonly string FreeRDP_SupportAsymetricKeys = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportAsymetricKeys}";
            /// <summary>
            ///Client supports RDPEDISP dynamic resolution channel, and can declare so in the clientCoreData block
            /// </summary>
            public static readonly string FreeRDP_SupportDisplayControl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportDisplayControl}";
            /// <summary>
            ///Support dynamic virtual channels
            /// </summary>
            public static readonly string FreeRDP_SupportDynamicChannels = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportDynamicChannels}";
            /// <summary>
            ///Support Dynamic Time Zone
            /// </summary>
            public static readonly string FreeRDP_SupportDynamicTimeZone = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportDynamicTimeZone}";
            /// <summary>
            ///Support for server echo channel. If true the client requests the server to join/create the MS's echo virtual channel 'ECHOCHANNEL'.
            /// </summary>
            public static readonly string FreeRDP_SupportEchoChannel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportEchoChannel}";
            /// <summary>
            ///0x0100000000 Desktop Capabilities SupportEdgeActionV1 ?
            /// </summary>
            public static readonly string FreeRDP_SupportEdgeActionV1 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportEdgeActionV1}";
            /// <summary>
            ///A boolean value indicating whether the client implements the rail edge action for resizing support. a Windows 10 client would initialize this value to TRUE, and a Windows 7 client would initialize this value to FALSE. The remote OS will use this to determine which edge resize method to use.
            /// </summary>
            public static readonly string FreeRDP_SupportEdgeActionV2 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportEdgeActionV2}";
            /// <summary>
            ///Support for server error info PDU. If true the client requests the server to send error PDU's in case of execution errors at the server (in addition to the error-disconnect PDUs).
            /// </summary>
            public static readonly string FreeRDP_SupportErrorInfoPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportErrorInfoPdu}";
            /// <summary>
            ///Determines if the client announces support for window and monitor geometry update pdus. True indicates client support, FALSE means no support
            /// </summary>
            public static readonly string FreeRDP_SupportGeometryTracking = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportGeometryTracking}";
            /// <summary>
            ///GFX pipeline support
            /// </summary>
            public static readonly string FreeRDP_SupportGraphicsPipeline = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportGraphicsPipeline}";
            /// <summary>
            ///Support for server heartbeat pdu. If true the client requests the server to send heartbeat PDU's periodically.
            /// </summary>
            public static readonly string FreeRDP_SupportHeartbeatPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportHeartbeatPdu}";
            public static readonly string FreeRDP_SupportMonitorLayoutPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportMonitorLayoutPdu}";
            /// <summary>
            ///Support optional multitransport channel. This enables UDP transport of virtual channels on non-gateway connections.
            /// </summary>
            public static readonly string FreeRDP_SupportMultitransport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportMultitransport}";
            public static readonly string FreeRDP_SupportSSHAgentChannel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportSSHAgentChannel}";
            /// <summary>
            ///Support the peer joining static channels after connect. If this option is true FreeRDP tries to join all statically defined channels at protocol state WTS_EVENT_DATA_RECEIVED.
            /// </summary>
            public static readonly string FreeRDP_SupportSkipChannelJoin = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportSkipChannelJoin}";
            /// <summary>
            ///Support for server status info pdu. If true the client requests the server to send status info PDU's (containing voluntary notifications on the connection status) in addition to the error-disconnect PDUs.
            /// </summary>
            public static readonly string FreeRDP_SupportStatusInfoPdu = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportStatusInfoPdu}";
            public static readonly string FreeRDP_SupportVideoOptimized = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportVideoOptimized}";
            public static readonly string FreeRDP_SuppressOutput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SuppressOutput}";
            /// <summary>
            ///Surface commands
            /// </summary>
            public static readonly string FreeRDP_SurfaceCommandsEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SurfaceCommandsEnabled}";
            /// <summary>
            ///Enable surface frame marker command
            /// </summary>
            public static readonly string FreeRDP_SurfaceFrameMarkerEnabled = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SurfaceFrameMarkerEnabled}";
            /// <summary>
            ///Suspend input
            /// </summary>
            public static readonly string FreeRDP_SuspendInput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SuspendInput}";
            /// <summary>
            ///Force dynamic channels to be joined synchronously. FALSE uses asynchronous channels.
            /// </summary>
            public static readonly string FreeRDP_SynchronousDynamicChannels = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SynchronousDynamicChannels}";
            /// <summary>
            ///Force static channels to be joined synchronously. FALSE uses asynchronous channels.
            /// </summary>
            public static readonly string FreeRDP_SynchronousStaticChannels = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SynchronousStaticChannels}";
            public static readonly string FreeRDP_TcpKeepAlive = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpKeepAlive}";
            /// <summary>
            ///TLS security
            /// </summary>
            public static readonly string FreeRDP_TlsSecurity = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TlsSecurity}";
            /// <summary>
            ///Toggle fullscreen when instance is created
            /// </summary>
            public static readonly string FreeRDP_ToggleFullscreen = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ToggleFullscreen}";
            /// <summary>
            ///Writes out all transport data FreeRDP sends to a file which can be replayed at a later date to test transport handling and RDP packet parsing.
            /// </summary>
            public static readonly string FreeRDP_TransportDump = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TransportDump}";
            /// <summary>
            ///Replay packets from a previous session using transport dump. "FreeRDP_HostName" and "FreeRDP_Port" can be ignored when using this option, as no outbound connections are made.
            /// </summary>
            public static readonly string FreeRDP_TransportDumpReplay = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TransportDumpReplay}";
            /// <summary>
            ///Disables the artificial delay time slept during replay of captured packets during a transport dump.
            /// </summary>
            public static readonly string FreeRDP_TransportDumpReplayNodelay = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TransportDumpReplayNodelay}";
            /// <summary>
            ///Unicode keyboard enabled
            /// </summary>
            public static readonly string FreeRDP_UnicodeInput = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UnicodeInput}";
            /// <summary>
            ///Unmap the buttons 8,9,10. This is done us a workaround for PC-X Server, otherwise windows back and forward buttons are not mapped. This behavior will become obsolete when PC-X server provides standard X11 buttons.
            /// </summary>
            public static readonly string FreeRDP_UnmapButtons = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UnmapButtons}";
            public static readonly string FreeRDP_UseCommonStdioCallbacks = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UseCommonStdioCallbacks}";
            public static readonly string FreeRDP_UseMultimon = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UseMultimon}";
            /// <summary>
            ///Non-negotiated RDP security layer
            /// </summary>
            public static readonly string FreeRDP_UseRdpSecurityLayer = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UseRdpSecurityLayer}";
            /// <summary>
            ///A boolean value indicating if the user provided credentials (username, domain, password) match the ones used to connect to the smartcard.
            /// </summary>
            public static readonly string FreeRDP_UsingSavedCredentials = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UsingSavedCredentials}";
            /// <summary>
            ///Disable video redirection support
            /// </summary>
            public static readonly string FreeRDP_VideoDisable = $"{NativeMethods.NativeRdp.Setting.FreeRDP_VideoDisable}";
            /// <summary>
            ///VMConnect support
            /// </summary>
            public static readonly string FreeRDP_VmConnectMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_VmConnectMode}";
            /// <summary>
            ///Use a blocking wait after each 64kB output buffer flush to prevent too many outgoing TCP frames with an increasing number of active TCP connections with high latency.
            /// </summary>
            public static readonly string FreeRDP_WaitForOutputBufferFlush = $"{NativeMethods.NativeRdp.Setting.FreeRDP_WaitForOutputBufferFlush}";
            public static readonly string FreeRDP_Workarea = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Workarea}";
            /// <summary>
            ///General capability set's compression level
            /// </summary>
            public static readonly string FreeRDP_CapsGeneralCompressionLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CapsGeneralCompressionLevel}";
            /// <summary>
            ///General capability set's compression types
            /// </summary>
            public static readonly string FreeRDP_CapsGeneralCompressionTypes = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CapsGeneralCompressionTypes}";
            public static readonly string FreeRDP_CapsProtocolVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CapsProtocolVersion}";
            public static readonly string FreeRDP_CapsRemoteUnshareFlag = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CapsRemoteUnshareFlag}";
            public static readonly string FreeRDP_CapsUpdateCapabilityFlag = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CapsUpdateCapabilityFlag}";
            public static readonly string FreeRDP_DesktopOrientation = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopOrientation}";
            public static readonly string FreeRDP_OrderSupportFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OrderSupportFlags}";
            public static readonly string FreeRDP_OrderSupportFlagsEx = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OrderSupportFlagsEx}";
            public static readonly string FreeRDP_ProxyPort = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ProxyPort}";
            public static readonly string FreeRDP_SupportedColorDepths = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SupportedColorDepths}";
            public static readonly string FreeRDP_TLSMaxVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TLSMaxVersion}";
            public static readonly string FreeRDP_TLSMinVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TLSMinVersion}";
            public static readonly string FreeRDP_TextANSICodePage = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TextANSICodePage}";
            public static readonly string FreeRDP_AcceptedCertLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AcceptedCertLength}";
            /// <summary>
            ///0: Let the server choose the authentication level. 1: If authentication fails, connect without authentication. 2: If authentication fails, do not connect.
            /// </summary>
            public static readonly string FreeRDP_AuthenticationLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AuthenticationLevel}";
            public static readonly string FreeRDP_AutoReconnectMaxRetries = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AutoReconnectMaxRetries}";
            /// <summary>
            ///Number of cells in extended bitmap cache
            /// </summary>
            public static readonly string FreeRDP_BitmapCacheV2NumCells = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheV2NumCells}";
            /// <summary>
            ///Bitmap cache version 3 codec ID
            /// </summary>
            public static readonly string FreeRDP_BitmapCacheV3CodecId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheV3CodecId}";
            public static readonly string FreeRDP_BitmapCacheVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheVersion}";
            public static readonly string FreeRDP_BrushSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BrushSupportLevel}";
            /// <summary>
            ///Number of channels that will be requested to be opened on server side
            /// </summary>
            public static readonly string FreeRDP_ChannelCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ChannelCount}";
            /// <summary>
            ///The number of channels that can be stored in the channel array (FreeRDP_ChannelDefArray)
            /// </summary>
            public static readonly string FreeRDP_ChannelDefArraySize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ChannelDefArraySize}";
            public static readonly string FreeRDP_ClientBuild = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientBuild}";
            /// <summary>
            ///Length of random client seed
            /// </summary>
            public static readonly string FreeRDP_ClientRandomLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientRandomLength}";
            /// <summary>
            ///Client's session ID used for licensing and clipboard virtual channel data (under certain restrictions)
            /// </summary>
            public static readonly string FreeRDP_ClientSessionId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientSessionId}";
            /// <summary>
            ///Cliprdr flags to advertise
            /// </summary>
            public static readonly string FreeRDP_ClipboardFeatureMask = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClipboardFeatureMask}";
            public static readonly string FreeRDP_ClusterInfoFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClusterInfoFlags}";
            public static readonly string FreeRDP_ColorDepth = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ColorDepth}";
            public static readonly string FreeRDP_ColorPointerCacheSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ColorPointerCacheSize}";
            public static readonly string FreeRDP_CompDeskSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CompDeskSupportLevel}";
            /// <summary>
            ///Configured compression level
            /// </summary>
            public static readonly string FreeRDP_CompressionLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CompressionLevel}";
            public static readonly string FreeRDP_ConnectionType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ConnectionType}";
            /// <summary>
            ///The length of the cookie buffer
            /// </summary>
            public static readonly string FreeRDP_CookieMaxLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CookieMaxLength}";
            public static readonly string FreeRDP_DesktopHeight = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopHeight}";
            public static readonly string FreeRDP_DesktopPhysicalHeight = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopPhysicalHeight}";
            public static readonly string FreeRDP_DesktopPhysicalWidth = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopPhysicalWidth}";
            public static readonly string FreeRDP_DesktopPosX = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopPosX}";
            public static readonly string FreeRDP_DesktopPosY = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopPosY}";
            public static readonly string FreeRDP_DesktopScaleFactor = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopScaleFactor}";
            public static readonly string FreeRDP_DesktopWidth = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DesktopWidth}";
            /// <summary>
            ///Array size of FreeRDP_DeviceArray
            /// </summary>
            public static readonly string FreeRDP_DeviceArraySize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeviceArraySize}";
            /// <summary>
            ///Internal number of device arrays, do not edit
            /// </summary>
            public static readonly string FreeRDP_DeviceCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeviceCount}";
            public static readonly string FreeRDP_DeviceScaleFactor = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeviceScaleFactor}";
            public static readonly string FreeRDP_DrawNineGridCacheEntries = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawNineGridCacheEntries}";
            public static readonly string FreeRDP_DrawNineGridCacheSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrawNineGridCacheSize}";
            /// <summary>
            ///Size of the dynamic channel array
            /// </summary>
            public static readonly string FreeRDP_DynamicChannelArraySize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicChannelArraySize}";
            /// <summary>
            ///Number of requested dynamic channels
            /// </summary>
            public static readonly string FreeRDP_DynamicChannelCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicChannelCount}";
            public static readonly string FreeRDP_EarlyCapabilityFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EarlyCapabilityFlags}";
            /// <summary>
            ///Configured encryption level
            /// </summary>
            public static readonly string FreeRDP_EncryptionLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EncryptionLevel}";
            public static readonly string FreeRDP_EncryptionMethods = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EncryptionMethods}";
            public static readonly string FreeRDP_ExtEncryptionMethods = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ExtEncryptionMethods}";
            /// <summary>
            ///Fake mouse motion interval. When no mouse movement evens are sent a fake mouse move motion is send every n milliseconds. Set this value to e.g. 59000 to avoid session time outs.
            /// </summary>
            public static readonly string FreeRDP_FakeMouseMotionInterval = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FakeMouseMotionInterval}";
            /// <summary>
            ///Floatbar visibility and behavior
            /// </summary>
            public static readonly string FreeRDP_Floatbar = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Floatbar}";
            /// <summary>
            ///Force IP Version 4 or 6
            /// </summary>
            public static readonly string FreeRDP_ForceIPvX = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ForceIPvX}";
            public static readonly string FreeRDP_FrameAcknowledge = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FrameAcknowledge}";
            public static readonly string FreeRDP_GatewayAcceptedCertLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAcceptedCertLength}";
            public static readonly string FreeRDP_GatewayCredentialsSource = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayCredentialsSource}";
            public static readonly string FreeRDP_GatewayPort = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayPort}";
            public static readonly string FreeRDP_GatewayUsageMethod = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayUsageMethod}";
            /// <summary>
            ///The RDPGFX channel has proprietary extensions to store filter flags in same value as version.
            /// </summary>
            public static readonly string FreeRDP_GfxCapsFilter = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxCapsFilter}";
            public static readonly string FreeRDP_GfxCodecAV1Profile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GfxCodecAV1Profile}";
            public static readonly string FreeRDP_GlyphSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GlyphSupportLevel}";
            /// <summary>
            ///Codec ID in case JPEG is negotiated
            /// </summary>
            public static readonly string FreeRDP_JpegCodecId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_JpegCodecId}";
            /// <summary>
            ///Codec quality
            /// </summary>
            public static readonly string FreeRDP_JpegQuality = $"{NativeMethods.NativeRdp.Setting.FreeRDP_JpegQuality}";
            public static readonly string FreeRDP_KeySpec = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeySpec}";
            /// <summary>
            ///The code page for the client keyboard, default is US English (0x00000409).
            /// </summary>
            public static readonly string FreeRDP_KeyboardCodePage = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardCodePage}";
            /// <summary>
            ///The number of function keys on the keyboard, default is 12.
            /// </summary>
            public static readonly string FreeRDP_KeyboardFunctionKey = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardFunctionKey}";
            public static readonly string FreeRDP_KeyboardHook = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardHook}";
            /// <summary>
            ///TS_UD_CS_CORE.keyboardLayout; can be different from input locale configured in X11, though FreeRDP will set them to match when starting.
            /// </summary>
            public static readonly string FreeRDP_KeyboardLayout = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardLayout}";
            /// <summary>
            ///Configured keyboard subtype
            /// </summary>
            public static readonly string FreeRDP_KeyboardSubType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardSubType}";
            /// <summary>
            ///Keyboard type, superseded be keyboard_remapping_list / KEY_REMAP_TABLE
            /// </summary>
            public static readonly string FreeRDP_KeyboardType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardType}";
            /// <summary>
            ///Indicates whether the client accepts 96x96 pixel pointers (if value is 2), or 384x384 pixel (if value is 1). If value is 0, pointer is 32x32 pixel.
            /// </summary>
            public static readonly string FreeRDP_LargePointerFlag = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LargePointerFlag}";
            /// <summary>
            ///The length of the redirection reconnect cookie (load balance info)
            /// </summary>
            public static readonly string FreeRDP_LoadBalanceInfoLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LoadBalanceInfoLength}";
            public static readonly string FreeRDP_MonitorAttributeFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorAttributeFlags}";
            /// <summary>
            ///Monitor count. Do not edit. Use freerdp_settings_set_monitor_def_array_* functions
            /// </summary>
            public static readonly string FreeRDP_MonitorCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorCount}";
            /// <summary>
            ///Monitor def array size, size of different monitors. Automatically set by the monitor functions freerdp_settings_set_monitor_def_array_*.
            /// </summary>
            public static readonly string FreeRDP_MonitorDefArraySize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorDefArraySize}";
            public static readonly string FreeRDP_MonitorFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorFlags}";
            public static readonly string FreeRDP_MultifragMaxRequestSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MultifragMaxRequestSize}";
            public static readonly string FreeRDP_MultitransportFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MultitransportFlags}";
            public static readonly string FreeRDP_NSCodecColorLossLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NSCodecColorLossLevel}";
            public static readonly string FreeRDP_NSCodecId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NSCodecId}";
            public static readonly string FreeRDP_NegotiationFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NegotiationFlags}";
            public static readonly string FreeRDP_NumMonitorIds = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NumMonitorIds}";
            public static readonly string FreeRDP_OffscreenCacheEntries = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OffscreenCacheEntries}";
            public static readonly string FreeRDP_OffscreenCacheSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OffscreenCacheSize}";
            public static readonly string FreeRDP_OffscreenSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OffscreenSupportLevel}";
            /// <summary>
            ///Major operating system type in general capability set: OSMAJORTYPE_WINDOWS = 1; Windows; OSMAJORTYPE_OS2 = 2 OS/2; OSMAJORTYPE_MACINTOSH = 3 Macintosh; OSMAJORTYPE_UNIX Unix;OSMAJORTYPE_IOS = 5; OSMAJORTYPE_OSX = 6; OSMAJORTYPE_ANDROID = 7
            /// </summary>
            public static readonly string FreeRDP_OsMajorType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OsMajorType}";
            /// <summary>
            ///Minor operating system type in general capability set: OSMINORTYPE_WINDOWS_31x =1; OSMINORTYPE_WINDOWS_95 = 2; OSMINORTYPE_WINDOWS_NT = 3; OSMINORTYPE_OS2_V21 = 4; OSMINORTYPE_POWER_PC = 5; OSMINORTYPE_MACINTOSH = 6; OSMINORTYPE_NATIVE_XSERVER = 7; OSMINORTYPE_PSEUDO_XSERVER = 8; OSMINORTYPE_WINDOWS_RT = 9; OSMINORTYPE_IOS = 10; OSMINORTYPE_OSX = 11; OSMINORTYPE_ANDROID = 12;
            /// </summary>
            public static readonly string FreeRDP_OsMinorType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OsMinorType}";
            /// <summary>
            ///Length of 512 byte encrypted password-
            /// </summary>
            public static readonly string FreeRDP_Password51Length = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Password51Length}";
            public static readonly string FreeRDP_PduSource = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PduSource}";
            /// <summary>
            ///Percentage of Screen to be used for a session
            /// </summary>
            public static readonly string FreeRDP_PercentScreen = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PercentScreen}";
            public static readonly string FreeRDP_PerformanceFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PerformanceFlags}";
            /// <summary>
            ///Global number of possible cached pointers
            /// </summary>
            public static readonly string FreeRDP_PointerCacheSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PointerCacheSize}";
            /// <summary>
            ///RDP Connection ID
            /// </summary>
            public static readonly string FreeRDP_PreconnectionId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PreconnectionId}";
            /// <summary>
            ///Configured proxy type
            /// </summary>
            public static readonly string FreeRDP_ProxyType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ProxyType}";
            /// <summary>
            ///RDP client version in client core data block
            /// </summary>
            public static readonly string FreeRDP_RdpVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RdpVersion}";
            /// <summary>
            ///Number of capability sets the server sent in the demand active
            /// </summary>
            public static readonly string FreeRDP_ReceivedCapabilitiesSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ReceivedCapabilitiesSize}";
            /// <summary>
            ///Redirected SessionID
            /// </summary>
            public static readonly string FreeRDP_RedirectedSessionId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectedSessionId}";
            public static readonly string FreeRDP_RedirectionAcceptedCertLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionAcceptedCertLength}";
            public static readonly string FreeRDP_RedirectionFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionFlags}";
            public static readonly string FreeRDP_RedirectionGuidLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionGuidLength}";
            /// <summary>
            ///The length of the redirection password
            /// </summary>
            public static readonly string FreeRDP_RedirectionPasswordLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionPasswordLength}";
            public static readonly string FreeRDP_RedirectionPreferType = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionPreferType}";
            public static readonly string FreeRDP_RedirectionTsvUrlLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionTsvUrlLength}";
            /// <summary>
            ///RemoteApp capabilities flags
            /// </summary>
            public static readonly string FreeRDP_RemoteAppFeatureFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAppFeatureFlags}";
            /// <summary>
            ///Number of Cache entries
            /// </summary>
            public static readonly string FreeRDP_RemoteAppNumIconCacheEntries = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAppNumIconCacheEntries}";
            /// <summary>
            ///Number of Cache
            /// </summary>
            public static readonly string FreeRDP_RemoteAppNumIconCaches = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAppNumIconCaches}";
            public static readonly string FreeRDP_RemoteApplicationExpandCmdLine = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationExpandCmdLine}";
            public static readonly string FreeRDP_RemoteApplicationExpandWorkingDir = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationExpandWorkingDir}";
            /// <summary>
            ///Configure the level of support for RAIL as defined by [MS-RDPERP] section 5.1.1.
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationSupportLevel}";
            public static readonly string FreeRDP_RemoteApplicationSupportMask = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationSupportMask}";
            public static readonly string FreeRDP_RemoteFxCaptureFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxCaptureFlags}";
            public static readonly string FreeRDP_RemoteFxCodecId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxCodecId}";
            public static readonly string FreeRDP_RemoteFxCodecMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxCodecMode}";
            public static readonly string FreeRDP_RemoteFxRlgrMode = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteFxRlgrMode}";
            public static readonly string FreeRDP_RemoteWndSupportLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteWndSupportLevel}";
            /// <summary>
            ///The protocol security negotiation of the client.
            /// </summary>
            public static readonly string FreeRDP_RequestedProtocols = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RequestedProtocols}";
            /// <summary>
            ///Negotiation result of the client
            /// </summary>
            public static readonly string FreeRDP_SelectedProtocol = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SelectedProtocol}";
            /// <summary>
            ///The length of the binary serialized public key (not the cert)
            /// </summary>
            public static readonly string FreeRDP_ServerCertificateLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerCertificateLength}";
            public static readonly string FreeRDP_ServerLicenseProductIssuersCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseProductIssuersCount}";
            public static readonly string FreeRDP_ServerLicenseProductVersion = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseProductVersion}";
            /// <summary>
            ///Server port, default 3389
            /// </summary>
            public static readonly string FreeRDP_ServerPort = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerPort}";
            public static readonly string FreeRDP_ServerRandomLength = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerRandomLength}";
            /// <summary>
            ///Server share id
            /// </summary>
            public static readonly string FreeRDP_ShareId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ShareId}";
            /// <summary>
            ///Custom height for smartsizing window, usually triggered from command line and dialog, not intended for direct use.
            /// </summary>
            public static readonly string FreeRDP_SmartSizingHeight = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartSizingHeight}";
            /// <summary>
            ///Custom width for smartsizing window, usually triggered from command line and dialog, not intended for direct use.
            /// </summary>
            public static readonly string FreeRDP_SmartSizingWidth = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartSizingWidth}";
            /// <summary>
            ///The number of channels that can be stored in the channel array (FreeRDP_StaticChannelArray)
            /// </summary>
            public static readonly string FreeRDP_StaticChannelArraySize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_StaticChannelArraySize}";
            /// <summary>
            ///Internal number of requested channels, do not edit
            /// </summary>
            public static readonly string FreeRDP_StaticChannelCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_StaticChannelCount}";
            /// <summary>
            ///Number of supported surface commands
            /// </summary>
            public static readonly string FreeRDP_SurfaceCommandsSupported = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SurfaceCommandsSupported}";
            public static readonly string FreeRDP_TargetNetAddressCount = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TargetNetAddressCount}";
            public static readonly string FreeRDP_TcpAckTimeout = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpAckTimeout}";
            public static readonly string FreeRDP_TcpConnectTimeout = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpConnectTimeout}";
            public static readonly string FreeRDP_TcpKeepAliveDelay = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpKeepAliveDelay}";
            public static readonly string FreeRDP_TcpKeepAliveInterval = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpKeepAliveInterval}";
            public static readonly string FreeRDP_TcpKeepAliveRetries = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TcpKeepAliveRetries}";
            public static readonly string FreeRDP_ThreadingFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ThreadingFlags}";
            public static readonly string FreeRDP_TlsSecLevel = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TlsSecLevel}";
            public static readonly string FreeRDP_VCChunkSize = $"{NativeMethods.NativeRdp.Setting.FreeRDP_VCChunkSize}";
            public static readonly string FreeRDP_VCFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_VCFlags}";
            /// <summary>
            ///Monitor adjustment value to local monitor; positive left, negative right (in pixel)
            /// </summary>
            public static readonly string FreeRDP_MonitorLocalShiftX = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorLocalShiftX}";
            /// <summary>
            ///Monitor adjustment value to local monitor; positive down, negative up (in pixel)
            /// </summary>
            public static readonly string FreeRDP_MonitorLocalShiftY = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorLocalShiftY}";
            /// <summary>
            ///Canvas panning to compensate overflow. Horizontal offset value for origin client canvas display
            /// </summary>
            public static readonly string FreeRDP_XPan = $"{NativeMethods.NativeRdp.Setting.FreeRDP_XPan}";
            /// <summary>
            ///Canvas panning to compensate overflow. Vertical offset value for origin client canvas display
            /// </summary>
            public static readonly string FreeRDP_YPan = $"{NativeMethods.NativeRdp.Setting.FreeRDP_YPan}";
            public static readonly string FreeRDP_MonitorOverrideFlags = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorOverrideFlags}";
            /// <summary>
            ///X11 parent window handle or Wayland parent surface pointer.
            /// </summary>
            public static readonly string FreeRDP_ParentWindowId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ParentWindowId}";
            public static readonly string FreeRDP_AadServerHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AadServerHostname}";
            /// <summary>
            ///Fingerprint of an accepted certificate
            /// </summary>
            public static readonly string FreeRDP_AcceptedCert = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AcceptedCert}";
            /// <summary>
            ///Custom action script
            /// </summary>
            public static readonly string FreeRDP_ActionScript = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ActionScript}";
            /// <summary>
            ///Allowed TLS ciphers
            /// </summary>
            public static readonly string FreeRDP_AllowedTlsCiphers = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AllowedTlsCiphers}";
            public static readonly string FreeRDP_AlternateShell = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AlternateShell}";
            public static readonly string FreeRDP_AssistanceFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AssistanceFile}";
            public static readonly string FreeRDP_AuthenticationPackageList = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AuthenticationPackageList}";
            public static readonly string FreeRDP_AuthenticationServiceClass = $"{NativeMethods.NativeRdp.Setting.FreeRDP_AuthenticationServiceClass}";
            /// <summary>
            ///A file path that contains persistent bitmap cache keys
            /// </summary>
            public static readonly string FreeRDP_BitmapCachePersistFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCachePersistFile}";
            /// <summary>
            ///Name of the smartcard with the user certificate in the PKCS#11 URI format.
            /// </summary>
            public static readonly string FreeRDP_CardName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CardName}";
            /// <summary>
            ///A comma separated list of fingerprints for certificates that should be considered valid
            /// </summary>
            public static readonly string FreeRDP_CertificateAcceptedFingerprints = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CertificateAcceptedFingerprints}";
            /// <summary>
            ///Path to a certificate file on disk
            /// </summary>
            public static readonly string FreeRDP_CertificateName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CertificateName}";
            /// <summary>
            ///TS_UD_CS_CORE:clientAddress
            /// </summary>
            public static readonly string FreeRDP_ClientAddress = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientAddress}";
            /// <summary>
            ///TS_UD_CS_CORE:clientDir, the client's installation directory
            /// </summary>
            public static readonly string FreeRDP_ClientDir = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientDir}";
            /// <summary>
            ///TS_UD_CS_CORE:clientName, max length 15 chars
            /// </summary>
            public static readonly string FreeRDP_ClientHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientHostname}";
            /// <summary>
            ///Product ID, default value: random generated 5 digit number
            /// </summary>
            public static readonly string FreeRDP_ClientProductId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientProductId}";
            public static readonly string FreeRDP_ClipboardUseSelection = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClipboardUseSelection}";
            public static readonly string FreeRDP_ComputerName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ComputerName}";
            public static readonly string FreeRDP_ConfigPath = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ConfigPath}";
            /// <summary>
            ///Specifies the full path to the Remote Desktop (*.rdp) file processed by the client.
            /// </summary>
            public static readonly string FreeRDP_ConnectionFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ConnectionFile}";
            /// <summary>
            ///Name of the container with the user certificate.
            /// </summary>
            public static readonly string FreeRDP_ContainerName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ContainerName}";
            public static readonly string FreeRDP_CorrelationId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CorrelationId}";
            /// <summary>
            ///Smartcard reader driver
            /// </summary>
            public static readonly string FreeRDP_CspName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CspName}";
            public static readonly string FreeRDP_CurrentPath = $"{NativeMethods.NativeRdp.Setting.FreeRDP_CurrentPath}";
            /// <summary>
            ///Domain to use in authentication
            /// </summary>
            public static readonly string FreeRDP_Domain = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Domain}";
            /// <summary>
            ///If set to a none NULL string value,  device redirection is enabled only for selected devices.  Valid values are:  '*' : Redirect all standard devices.  'DRIVE' : Redirect Disk drives.  'DISK' : Redirect Disk drives.  'PRINTER' : Redirect printers configured in host, when redirectprinters is enable, then default printer is redirected instead.  'LPT' :Redirect all local LPT ports.  'COMx': Redirect COM port numbered 'x'.  'SCARD': Redirect smart cards.
            /// </summary>
            public static readonly string FreeRDP_DrivesToRedirect = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DrivesToRedirect}";
            public static readonly string FreeRDP_DumpRemoteFxFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DumpRemoteFxFile}";
            /// <summary>
            ///Registry key name to load DST information from
            /// </summary>
            public static readonly string FreeRDP_DynamicDSTTimeZoneKeyName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicDSTTimeZoneKeyName}";
            public static readonly string FreeRDP_EndpointFedAuthToken = $"{NativeMethods.NativeRdp.Setting.FreeRDP_EndpointFedAuthToken}";
            /// <summary>
            ///Fingerprint of an accepted gateway certificate
            /// </summary>
            public static readonly string FreeRDP_GatewayAcceptedCert = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAcceptedCert}";
            /// <summary>
            ///RDG Access token
            /// </summary>
            public static readonly string FreeRDP_GatewayAccessToken = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAccessToken}";
            public static readonly string FreeRDP_GatewayAvdAadtenantid = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdAadtenantid}";
            public static readonly string FreeRDP_GatewayAvdAccessAadFormat = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdAccessAadFormat}";
            public static readonly string FreeRDP_GatewayAvdAccessTokenFormat = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdAccessTokenFormat}";
            /// <summary>
            ///AAD security activity hint support
            /// </summary>
            public static readonly string FreeRDP_GatewayAvdActivityhint = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdActivityhint}";
            public static readonly string FreeRDP_GatewayAvdArmpath = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdArmpath}";
            public static readonly string FreeRDP_GatewayAvdClientID = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdClientID}";
            public static readonly string FreeRDP_GatewayAvdDiagnosticserviceurl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdDiagnosticserviceurl}";
            public static readonly string FreeRDP_GatewayAvdGeo = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdGeo}";
            public static readonly string FreeRDP_GatewayAvdHubdiscoverygeourl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdHubdiscoverygeourl}";
            public static readonly string FreeRDP_GatewayAvdScope = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdScope}";
            public static readonly string FreeRDP_GatewayAvdWvdEndpointPool = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAvdWvdEndpointPool}";
            public static readonly string FreeRDP_GatewayAzureActiveDirectory = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayAzureActiveDirectory}";
            /// <summary>
            ///Domain to use for gateway authentication
            /// </summary>
            public static readonly string FreeRDP_GatewayDomain = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayDomain}";
            /// <summary>
            ///Remote gateway hostname
            /// </summary>
            public static readonly string FreeRDP_GatewayHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHostname}";
            /// <summary>
            ///"HTTP transport: Auth bearer extended security over HTTP: This will add an "Authorization: Bearer .." header to the initial HTTP request.
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpExtAuthBearer = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpExtAuthBearer}";
            /// <summary>
            ///HTTP-Msrdpextconn: User-agent
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpMsUserAgent = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpMsUserAgent}";
            /// <summary>
            ///HTTP-Referer
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpReferer = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpReferer}";
            /// <summary>
            ///HTTP-User-Agent
            /// </summary>
            public static readonly string FreeRDP_GatewayHttpUserAgent = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayHttpUserAgent}";
            /// <summary>
            ///Password for gateway authentication
            /// </summary>
            public static readonly string FreeRDP_GatewayPassword = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayPassword}";
            public static readonly string FreeRDP_GatewayUrl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayUrl}";
            /// <summary>
            ///Username for gateway authentication
            /// </summary>
            public static readonly string FreeRDP_GatewayUsername = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GatewayUsername}";
            /// <summary>
            ///Base directory of RDP file
            /// </summary>
            public static readonly string FreeRDP_HomePath = $"{NativeMethods.NativeRdp.Setting.FreeRDP_HomePath}";
            /// <summary>
            ///Name of the Input Method Editor configured in the client
            /// </summary>
            public static readonly string FreeRDP_ImeFileName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ImeFileName}";
            public static readonly string FreeRDP_KerberosArmor = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosArmor}";
            public static readonly string FreeRDP_KerberosCache = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosCache}";
            public static readonly string FreeRDP_KerberosKdcUrl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosKdcUrl}";
            public static readonly string FreeRDP_KerberosKeytab = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosKeytab}";
            public static readonly string FreeRDP_KerberosLifeTime = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosLifeTime}";
            /// <summary>
            ///KERBEROS authentication: the kerberos realm
            /// </summary>
            public static readonly string FreeRDP_KerberosRealm = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosRealm}";
            public static readonly string FreeRDP_KerberosRenewableLifeTime = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosRenewableLifeTime}";
            public static readonly string FreeRDP_KerberosStartTime = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KerberosStartTime}";
            public static readonly string FreeRDP_KeyboardPipeName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardPipeName}";
            /// <summary>
            ///X11 key code remapping by PDU, merges mapped X11 key codes with static rules received from server (overrides existing table). Format: '0xx=0vv,...'
            /// </summary>
            public static readonly string FreeRDP_KeyboardRemappingList = $"{NativeMethods.NativeRdp.Setting.FreeRDP_KeyboardRemappingList}";
            public static readonly string FreeRDP_NtlmSamFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_NtlmSamFile}";
            /// <summary>
            ///Password for authentication
            /// </summary>
            public static readonly string FreeRDP_Password = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Password}";
            /// <summary>
            ///Password hash for authentication, string, ie ntlm hash
            /// </summary>
            public static readonly string FreeRDP_PasswordHash = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PasswordHash}";
            /// <summary>
            ///A PKCS#11 URI formatted string containing either a path to the pkcs11 module or a module name.
            /// </summary>
            public static readonly string FreeRDP_Pkcs11Module = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Pkcs11Module}";
            public static readonly string FreeRDP_PkinitAnchors = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PkinitAnchors}";
            /// <summary>
            ///RemoteFX dump file name
            /// </summary>
            public static readonly string FreeRDP_PlayRemoteFxFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PlayRemoteFxFile}";
            public static readonly string FreeRDP_PreconnectionBlob = $"{NativeMethods.NativeRdp.Setting.FreeRDP_PreconnectionBlob}";
            /// <summary>
            ///Proxy hostname
            /// </summary>
            public static readonly string FreeRDP_ProxyHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ProxyHostname}";
            /// <summary>
            ///Password for proxy authentication
            /// </summary>
            public static readonly string FreeRDP_ProxyPassword = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ProxyPassword}";
            /// <summary>
            ///Username for proxy authentication
            /// </summary>
            public static readonly string FreeRDP_ProxyUsername = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ProxyUsername}";
            /// <summary>
            ///Arguments for RDP2TCP utility
            /// </summary>
            public static readonly string FreeRDP_RDP2TCPArgs = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RDP2TCPArgs}";
            public static readonly string FreeRDP_ReaderName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ReaderName}";
            /// <summary>
            ///Fingerprint of an accepted redirection target certificate
            /// </summary>
            public static readonly string FreeRDP_RedirectionAcceptedCert = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionAcceptedCert}";
            public static readonly string FreeRDP_RedirectionDomain = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionDomain}";
            public static readonly string FreeRDP_RedirectionTargetFQDN = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionTargetFQDN}";
            public static readonly string FreeRDP_RedirectionTargetNetBiosName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionTargetNetBiosName}";
            public static readonly string FreeRDP_RedirectionUsername = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionUsername}";
            /// <summary>
            ///Command line to be executed in RemoteApp mode
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationCmdLine = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationCmdLine}";
            /// <summary>
            ///Executable to be executed in RemoteApp mode
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationFile}";
            public static readonly string FreeRDP_RemoteApplicationGuid = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationGuid}";
            /// <summary>
            ///Icon path of RemoteApp executable
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationIcon = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationIcon}";
            public static readonly string FreeRDP_RemoteApplicationName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationName}";
            /// <summary>
            ///Display name of RemoteApp
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationProgram = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationProgram}";
            /// <summary>
            ///Working directory of RemoteApp executable
            /// </summary>
            public static readonly string FreeRDP_RemoteApplicationWorkingDir = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteApplicationWorkingDir}";
            public static readonly string FreeRDP_RemoteAssistancePassStub = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistancePassStub}";
            public static readonly string FreeRDP_RemoteAssistancePassword = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistancePassword}";
            public static readonly string FreeRDP_RemoteAssistanceRCTicket = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistanceRCTicket}";
            public static readonly string FreeRDP_RemoteAssistanceSessionId = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RemoteAssistanceSessionId}";
            /// <summary>
            ///Remote host
            /// </summary>
            public static readonly string FreeRDP_ServerHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerHostname}";
            public static readonly string FreeRDP_ServerLicenseCompanyName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseCompanyName}";
            public static readonly string FreeRDP_ServerLicenseProductName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseProductName}";
            /// <summary>
            ///Working directory for the session's shell process.
            /// </summary>
            public static readonly string FreeRDP_ShellWorkingDirectory = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ShellWorkingDirectory}";
            /// <summary>
            ///Base64-encoded smartcard logon certificate.
            /// </summary>
            public static readonly string FreeRDP_SmartcardCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartcardCertificate}";
            /// <summary>
            ///Smartcard logon private key. Meant to be the private key of the certificate specified in FreeRDP_SmartcardCertificate and not a general purpose key. Used for the smartcard PKINIT logon in the NT kerberos library (Active Directory Certificate Services).
            /// </summary>
            public static readonly string FreeRDP_SmartcardPrivateKey = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SmartcardPrivateKey}";
            public static readonly string FreeRDP_SspiClientHostname = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SspiClientHostname}";
            public static readonly string FreeRDP_SspiModule = $"{NativeMethods.NativeRdp.Setting.FreeRDP_SspiModule}";
            public static readonly string FreeRDP_TargetNetAddress = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TargetNetAddress}";
            public static readonly string FreeRDP_TerminalDescriptor = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TerminalDescriptor}";
            public static readonly string FreeRDP_TlsSecretsFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TlsSecretsFile}";
            /// <summary>
            ///Name of the file to save the data sent to and from FreeRDP during the session
            /// </summary>
            public static readonly string FreeRDP_TransportDumpFile = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TransportDumpFile}";
            public static readonly string FreeRDP_UserSpecifiedServerName = $"{NativeMethods.NativeRdp.Setting.FreeRDP_UserSpecifiedServerName}";
            /// <summary>
            ///Username for authentication
            /// </summary>
            public static readonly string FreeRDP_Username = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Username}";
            /// <summary>
            ///The smartcard middleware (driver) simulating a WinSCard interface.
            /// </summary>
            public static readonly string FreeRDP_WinSCardModule = $"{NativeMethods.NativeRdp.Setting.FreeRDP_WinSCardModule}";
            public static readonly string FreeRDP_WindowTitle = $"{NativeMethods.NativeRdp.Setting.FreeRDP_WindowTitle}";
            public static readonly string FreeRDP_WmClass = $"{NativeMethods.NativeRdp.Setting.FreeRDP_WmClass}";
            /// <summary>
            ///Contains client bitmap cache v2 cell information, indexed by cache_id
            /// </summary>
            public static readonly string FreeRDP_BitmapCacheV2CellInfo = $"{NativeMethods.NativeRdp.Setting.FreeRDP_BitmapCacheV2CellInfo}";
            /// <summary>
            ///Internal array of channel requests for loading on the server side, default channels include rail, cliprdr, rdpsnd, ...
            /// </summary>
            public static readonly string FreeRDP_ChannelDefArray = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ChannelDefArray}";
            public static readonly string FreeRDP_ClientAutoReconnectCookie = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientAutoReconnectCookie}";
            /// <summary>
            ///Client random used to calculate RDP encryption key
            /// </summary>
            public static readonly string FreeRDP_ClientRandom = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientRandom}";
            /// <summary>
            ///TS_UD_CS_CORE:clientTimeZone
            /// </summary>
            public static readonly string FreeRDP_ClientTimeZone = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ClientTimeZone}";
            /// <summary>
            ///Internal list of relevant device redirection requests.
            /// </summary>
            public static readonly string FreeRDP_DeviceArray = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DeviceArray}";
            /// <summary>
            ///Internal array of dynamic channel requests on the server side
            /// </summary>
            public static readonly string FreeRDP_DynamicChannelArray = $"{NativeMethods.NativeRdp.Setting.FreeRDP_DynamicChannelArray}";
            public static readonly string FreeRDP_FragCache = $"{NativeMethods.NativeRdp.Setting.FreeRDP_FragCache}";
            public static readonly string FreeRDP_GlyphCache = $"{NativeMethods.NativeRdp.Setting.FreeRDP_GlyphCache}";
            /// <summary>
            ///Token used as reconnect cookie (e.g. provided by the server via Redirection PDU, or appsvc)
            /// </summary>
            public static readonly string FreeRDP_LoadBalanceInfo = $"{NativeMethods.NativeRdp.Setting.FreeRDP_LoadBalanceInfo}";
            /// <summary>
            ///Internal monitor definition. Do not edit directly, use func freerdp_settings_set_monitor_def_array_sorted or freerdp_settings_set_monitor_def_array_specific.
            /// </summary>
            public static readonly string FreeRDP_MonitorDefArray = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorDefArray}";
            /// <summary>
            ///Pure Monitor IDs selection support
            /// </summary>
            public static readonly string FreeRDP_MonitorIds = $"{NativeMethods.NativeRdp.Setting.FreeRDP_MonitorIds}";
            /// <summary>
            ///Supported orders. Accessing a specific order requires to use freerdp_settings_set_order_support/freerdp_settings_get_order_support to ensure data validation.
            /// </summary>
            public static readonly string FreeRDP_OrderSupport = $"{NativeMethods.NativeRdp.Setting.FreeRDP_OrderSupport}";
            /// <summary>
            ///Encrypted password (512 byte)
            /// </summary>
            public static readonly string FreeRDP_Password51 = $"{NativeMethods.NativeRdp.Setting.FreeRDP_Password51}";
            /// <summary>
            ///The server certificate DER encoded
            /// </summary>
            public static readonly string FreeRDP_RdpServerCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RdpServerCertificate}";
            /// <summary>
            ///The structure of the server certificate and a copy of the rsaPublicKey. Use FreeRDP_RdpServerCertificate instead.
            /// </summary>
            public static readonly string FreeRDP_RdpServerRsaKey = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RdpServerRsaKey}";
            /// <summary>
            ///NULL if no capabilities were received
            /// </summary>
            public static readonly string FreeRDP_ReceivedCapabilities = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ReceivedCapabilities}";
            /// <summary>
            ///The received capabilities data of the server
            /// </summary>
            public static readonly string FreeRDP_ReceivedCapabilityData = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ReceivedCapabilityData}";
            /// <summary>
            ///The size of the received capability data of the server
            /// </summary>
            public static readonly string FreeRDP_ReceivedCapabilityDataSizes = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ReceivedCapabilityDataSizes}";
            public static readonly string FreeRDP_RedirectionGuid = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionGuid}";
            /// <summary>
            ///The binary redirection password
            /// </summary>
            public static readonly string FreeRDP_RedirectionPassword = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionPassword}";
            public static readonly string FreeRDP_RedirectionTargetCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionTargetCertificate}";
            public static readonly string FreeRDP_RedirectionTsvUrl = $"{NativeMethods.NativeRdp.Setting.FreeRDP_RedirectionTsvUrl}";
            public static readonly string FreeRDP_ServerAutoReconnectCookie = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerAutoReconnectCookie}";
            /// <summary>
            ///The encoded server certificate used in licensing
            /// </summary>
            public static readonly string FreeRDP_ServerCertificate = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerCertificate}";
            public static readonly string FreeRDP_ServerLicenseProductIssuers = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerLicenseProductIssuers}";
            /// <summary>
            ///Server random used to calculate RDP encryption key
            /// </summary>
            public static readonly string FreeRDP_ServerRandom = $"{NativeMethods.NativeRdp.Setting.FreeRDP_ServerRandom}";
            /// <summary>
            ///Internal array of channel requests on the server side
            /// </summary>
            public static readonly string FreeRDP_StaticChannelArray = $"{NativeMethods.NativeRdp.Setting.FreeRDP_StaticChannelArray}";
            /// <summary>
            ///The target network address(es)
            /// </summary>
            public static readonly string FreeRDP_TargetNetAddresses = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TargetNetAddresses}";
            /// <summary>
            ///The target network port(s) - also contained in FreeRDP_TargetNetAddresses
            /// </summary>
            public static readonly string FreeRDP_TargetNetPorts = $"{NativeMethods.NativeRdp.Setting.FreeRDP_TargetNetPorts}";
            /// <summary>
            ///rdp_freerdp*
            /// </summary>
            public static readonly string FreeRDP_instance = $"{NativeMethods.NativeRdp.Setting.FreeRDP_instance}";

        }

    }
}
