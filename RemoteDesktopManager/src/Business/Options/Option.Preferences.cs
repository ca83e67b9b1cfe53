namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The options the Linux preference pages edit that Option.cs doesn't list: the RDP and FreeRDP defaults, the
    /// update check, the theme, the proxy, notification and navigation settings.
    /// </summary>
    public partial class Option
    {
        public AutoUpdateType CheckForUpdateType { get; set; }
        public RDPClientOptions DefaultRDPClientOptions { get; set; }
        public VNCSelectDisplayMode DefaultVNCSelectDisplayMode { get; set; }
        public WebBrowserApplication DefaultWebBrowserApplication { get; set; }
        public bool DisableMenuBarAccelKey { get; set; }
        public bool DontShowVaultContentTypeSelection { get; set; }
        public DuoCapability DuoAutoCapability { get; set; }

        /// <summary>
        /// Automatic unless chosen (the levels have no zero value, so the options could not be saved otherwise).
        /// </summary>
        public FreeRDPCodecLevel FreeRDPCodecLevel { get; set; } = FreeRDPCodecLevel.Auto;

        public FreeRDPGatewayTransport FreeRDPGatewayTransport { get; set; }
        public bool IgnoreSystemProxy { get; set; }
        public LinuxUITheme LinuxTheme { get; set; }
        public bool NotificationDelayUseSystemDefault { get; set; }
        public NotificationUrgency NotificationUrgency { get; set; }
        public RDPAuthenticationPackage RDPAuthenticationPackage { get; set; }
        public RDPLogOffMacroType RDPLogOffMacroType { get; set; }
        public RDPScreenSizingMode RDPScreenSizingMode { get; set; }
        public DefaultBoolean RDPOptimizeForRetinaDisplays { get; set; }
        public DefaultBoolean RDPSendInputAsUnicode { get; set; }
        public SspiModuleType RDPSspiModuleType { get; set; }
        public int RDPTcpAcknowledgementTimeout { get; set; }
        public bool WindowsStyleTreeNavigation { get; set; }
        public UILayoutOption UILayoutOption { get; set; } = new UILayoutOption();
    }
}
