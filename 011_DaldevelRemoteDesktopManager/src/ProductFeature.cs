using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Only the value listed in Includes is marked for the feature target; the other editions are
    /// left to the attribute's default handling.
    /// </summary>
    [ProductFeatureTarget(Includes = new int[] { 0 })]
    public enum BRAROVANEdition
    {
        // Zero means no edition, so an unset field reads as None.
        None = 0,
        Team,
        Enterprise,
        Platinum
    }

    /// <summary>
    /// The values are implicit and sequential, so any member inserted above the end renumbers every
    /// later one. Append new kinds at the end only.
    /// </summary>
    [ProductFeatureTarget]
    public enum ConnectionType
    {
		/// <summary>
		/// Zero is Undefined, so a default or uninitialised value never maps to a real session
		/// kind.
		/// </summary>
		Undefined = 0,
        RDPConfigured,
        RDPFilename,
        CommandLine,
        VNC,
        WebBrowser,
        LogMeIn,
        TeamViewer,
        Putty,
        Ftp,
        VirtualPC,
        Radmin,
        Dameware,
        VMWare,
        PCAnywhere,
        ICA,
        XWindow,
        HyperV,
		AddOn,
		RemoteAssistance,
        VPN,
        VirtualBox,
		VMRC,
        XenServer,
        WindowsVirtualPC,
        Group,
        Credential,
        HpRgs,
        Desktone,
        ApplicationTool,
        SessionTool,
        Contact,
		DataEntry,
        DataReport,
        Agent,
        Computer,
        DropBox,
        S3,
        AzureStorage,
		CitrixWeb,
		PowerShell,
        HostSessionTool,
        Shortcut,
		IntelAMT,
		Azure,
		Document,
		VMWareConsole,
		InventoryReport,
		SkyDrive,
		ScreenConnect,
		AzureTableStorage,
		AzureQueueStorage,
		TemplateGroup,
		Host,
		Database,
		Customer,
		ADConsole,
		Aws,
		SNMPReport,
		Sync,
		Gateway,
		PlayList,
        TerminalConsole,
        PSExec,
        AppleRemoteDesktop,
        Spiceworks,
        DeskRoll,
        SecureCRT,
        Iterm,
        Sheet,
        Splunk,
        PortForward,
        TeamViewerConsole,
        ScreenHero,
        Telnet,
        Serial,
        SSHTunnel,
        SSHShell,
        ResetPassword,
        Wayk,
        ControlUp,
        DataSource,
        ChromeRemoteDesktop,
        RDCommander,
        IDrac,
        Ilo,
        WebDav,
        BeyondTrustPasswordSafeConsole,
        DaldevelProxy,
        FtpNative,
        PowerShellRemoteConsole,
        ProxyTunnel,
        Root,
        BeyondTrustPasswordSafe,
        FileExplorer,
		Scp,
		Sftp,
		AzureBlobStorage,
        TFtp,
        GoToAssist,
        IPTable,
        Hub,
        GoogleDrive,
        GoogleCloud,
        NoVNC,
        Splashtop,
        JumpDesktop,
        BoxNet,
        MSPAnywhere,
        Repository,
		CyberArkPSM,
        CloudBerryRemoteAssistant,
		ITGlue,
		SmartFolder,
		CyberArkJump,
		/// <summary>
		/// New connection kinds go after this line to keep the stored numbers stable.
		/// </summary>
		WindowsAdminCenter,
	}
}
