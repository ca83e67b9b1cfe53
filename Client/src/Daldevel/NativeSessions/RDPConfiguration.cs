using Daldevel.RemoteDesktopManager;

namespace Daldevel.NativeSessions;

/// <summary>
/// The settings of one RDP session, filled from the entry by RDPControl and handed to the session (or through
/// IRDPClientProxy to the sandboxed helper) before Connect.
/// </summary>
public class RDPConfiguration
{
    public string Host { get; set; }

    public int Port { get; set; }

    public string Username { get; set; }

    public string Domain { get; set; }

    public string Password { get; set; }

    public int Width { get; set; }

    public int Height { get; set; }

    public int CodecLevel { get; set; }

    public int ScreenColor { get; set; }

    public int KeyboardLayoutID { get; set; }

    public bool SendUnicode { get; set; }

    public bool UseNLA { get; set; }

    public bool UseTLS { get; set; }

    public bool UseRDP { get; set; }

    public RDPScreenSizingMode ScreenSizingMode { get; set; }

    public bool SmartSizing { get; set; }

    public ScreenSize ScreenSize { get; set; }

    public bool AlwaysPromptCredential { get; set; }

    public bool PromptCredentialOnce { get; set; }

    public bool UseConsoleMode { get; set; }

    public bool UseRestrictAdminMode { get; set; }

    public int RedirectAudio { get; set; }

    public bool RedirectAudioCapture { get; set; }

    public bool RedirectPrinters { get; set; }

    public bool RedirectSerialPorts { get; set; }

    public bool RedirectHardDrives { get; set; }

    public bool RedirectClipboard { get; set; }

    public bool RedirectSmartCards { get; set; }

    public bool RedirectAllDrives { get; set; }

    public bool RedirectHomeFolder { get; set; }

    public bool RedirectSpecificFolders { get; set; }

    public string[] RedirectedDrives { get; set; }

    public bool UseAlternateShell { get; set; }

    public string AlternateShell { get; set; }

    public string ShellWorkingDirectory { get; set; }

    public bool UseSeamlessMode { get; set; }

    public string RemoteApplicationProgram { get; set; }

    public string RemoteApplicationCmdLine { get; set; }

    public bool UseExecuteAfterLogin { get; set; }

    public string AfterLoginProgram { get; set; }

    public int AfterLoginDelay { get; set; }

    public bool DisableWallpaper { get; set; }

    public bool AllowFontSmoothing { get; set; }

    public bool AllowDesktopComposition { get; set; }

    public bool EnableBitmapCache { get; set; }

    public bool DisableFullWindowDrag { get; set; }

    public bool DisableMenuAnims { get; set; }

    public bool DisableThemes { get; set; }

    public string LoadBalancingInfo { get; set; }

    public string PreConnectionBlob { get; set; }

    public AuthentificationLevel AuthentificationLevel { get; set; }

    public string GatewayHostname { get; set; }

    public uint GatewayPort { get; set; }

    public string GatewayUsername { get; set; }

    public string GatewayPassword { get; set; }

    public string GatewayDomain { get; set; }

    public bool GatewayBypassLocal { get; set; }

    public bool OpenGatewayIfNoPing { get; set; }

    public RDPGatewayProfileUsageMethod GatewayProfileUsageMethod { get; set; }

    public RDPGatewayUsageMethod GatewayUsageMethod { get; set; }

    public bool OptimizeForXRDP { get; set; }

    public string HyperVInstance { get; set; }

    public bool UseEnhancedMode { get; set; }

    public RDPType RDPType { get; set; }

    public bool EnableMSTSCCredentialParsing { get; set; }

    public string AuthenticationPackageList { get; set; }

    public string UserSpecifiedServerName { get; set; }

    public uint TcpAckTimeout { get; set; }

    /// <summary>
    /// The path of the SSPI library the engine loads, when one is set.
    /// </summary>
    public string SSPIModule { get; set; }

    public string KerberosKdcUrl { get; set; }
}
