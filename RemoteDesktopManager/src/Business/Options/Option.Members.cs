namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The options the preference screens edit that Option.cs doesn't list: the terminal's colour palette, the SSH
    /// algorithm lists, a few installation paths and the splitter position.
    /// </summary>
    public partial class Option
    {
        public bool KeepDaldevelAccountLoggedIn { get; set; }
        public PasswordGeneratorSettings PasswordGenerator { get; set; } = new PasswordGeneratorSettings();
        public int SplitterDistance { get; set; }
        public string SNMPInstallationPath { get; set; }
        public string CyteniaCLIPath { get; set; }
        public string SkypeInstallationPath { get; set; }
        public string SonicVPNClientInstallationPath { get; set; }
        public string SshAlgorithmCipherString { get; set; }
        public string SshAlgorithmHostKeyString { get; set; }
        public string SshAlgorithmKexString { get; set; }
        public string SshAlgorithmMacString { get; set; }
        public string SSHTerminalColorBrightBlack { get; set; }
        public string SSHTerminalColorBrightBlue { get; set; }
        public string SSHTerminalColorBrightCyan { get; set; }
        public string SSHTerminalColorBrightGreen { get; set; }
        public string SSHTerminalColorBrightMagenta { get; set; }
        public string SSHTerminalColorBrightRed { get; set; }
        public string SSHTerminalColorBrightWhite { get; set; }
        public string SSHTerminalColorBrightYellow { get; set; }
        public string SSHTerminalColorCursorBackground { get; set; }
        public string SSHTerminalColorCursorForeground { get; set; }
        public string SSHTerminalColorDefaultBackground { get; set; }
        public string SSHTerminalColorDefaultForeground { get; set; }
        public string SSHTerminalColorNormalBlack { get; set; }
        public string SSHTerminalColorNormalBlue { get; set; }
        public string SSHTerminalColorNormalCyan { get; set; }
        public string SSHTerminalColorNormalGreen { get; set; }
        public string SSHTerminalColorNormalMagenta { get; set; }
        public string SSHTerminalColorNormalRed { get; set; }
        public CommonUITheme CommonUITheme { get; set; }
        public bool ProfilerIncludeTimestamp { get; set; }
        public bool HideRootAdministrationPanel { get; set; }
        public ItemTypeEnum SelectedNewEntryNode { get; set; }
        public SessionRecordingVisualIndicatorMode SessionRecordingVisualIndicatorMode { get; set; }
        public GroupDashboardDisplayMode GroupDashboardDisplayMode { get; set; }
        public ConnectionLogGridDateKind FreConnectionLogListGridDateKind { get; set; }
        public DateFilter LogConnectionDateFilter { get; set; }
        public bool LogConnectionDateFilterGetAll { get; set; }
        public bool ShowHeaderTreeView { get; set; }
        public DisconnectedTabBehavior DisconnectedTabBehavior { get; set; }
        public DefaultEntryAction DefaultSessionAction { get; set; }
        public DefaultEntryAction DefaultContactAction { get; set; }
        public DefaultEntryAction DefaultDocumentAction { get; set; }
        public DefaultEntryAction DefaultSynchronizerAction { get; set; }
        public DefaultEntryAction DefaultVPNAction { get; set; }
        public DefaultEntryAction DefaultMacroAction { get; set; }
        public DefaultEntryAction DefaultDataEntryAction { get; set; }
        public bool QuickSearchLaunchOnEnter { get; set; }
        public bool QuickSearchSearchEmbeddedTabs { get; set; }
        public bool QuickSearchSearchInGlobalVault { get; set; }
        public bool QuickSearchSearchInUserVault { get; set; }
        public bool QuickSearchSearchVaultNames { get; set; }
        public bool QuickSearchShowDetails { get; set; }
        public bool QuickSearchUseSearchOperators { get; set; }
        // Seconds the "connect when available" check waits before it opens the entry (0: at once).
        public int ConnectWhenAvailableSeconds { get; set; }
    }
}
