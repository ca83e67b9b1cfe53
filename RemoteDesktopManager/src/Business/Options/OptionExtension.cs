using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The user's local settings kept beside the options: lists the application remembers (favorites,
    /// filters, hidden warnings, ignored messages and notifications), tokens and keys of the
    /// integrations, and the security dashboard's sort order.
    /// </summary>
    [Serializable]
    public class OptionExtension
    {
        private int saveStatesDisabledCount;

        /// <summary>
        /// The opened-connection usage events kept for analytics; emptied when the user stops sharing usage data.
        /// </summary>
        public List<string> AnalyticsOpenedConnectionEvents { get; set; } = new List<string>();

        public string BitwardenDeviceId { get; set; }

        public List<string> BitwardenRememberMeList { get; set; } = new List<string>();

        /// <summary>
        /// False while an operation has disabled saving the views' states (calls nest).
        /// </summary>
        [XmlIgnore]
        public bool CanSaveStates => saveStatesDisabledCount == 0;

        public string ConnectionLocalOverrides { get; set; }

        public int DashboardConnectionSelectedTab { get; set; }

        /// <summary>
        /// The page size last chosen in the shared activity log view ("All" is not saved).
        /// </summary>
        public int LogSharedPageSize { get; set; } = 100;

        /// <summary>Set when the user asked not to be told again that the data source is of another major version.</summary>
        public bool DontShowMajorVersionMismatchPrompt { get; set; }

        public int DashboardContactSelectedTab { get; set; }

        public GlobalVaultConnectionType GlobalVaultFilter { get; set; }

        /// <summary>How filling an IP list from the vault resolves duplicate hosts (last choice kept).</summary>
        public ResolveDuplicatesMode IPListDuplicateCheckMode { get; set; }

        public ListViewInfo DashboardCredentialListViewInfo { get; set; } = new ListViewInfo();

        public int DashboardCredentialSelectedTab { get; set; }

        /// <summary>
        /// The dashboard views' splitter positions; -1 while the user has not moved them.
        /// </summary>
        public float DashboardConnectionViewVerticalSplitterPosition { get; set; } = -1;

        public int DashboardDataEntrySelectedTab { get; set; }

        public int DashboardDocumentSelectedTab { get; set; }

        public ListViewInfo DashboardGroupGridViewInfo { get; set; } = new ListViewInfo();

        public int DashboardGroupSelectedTab { get; set; }

        public int DashboardMacroScriptSelectedTab { get; set; }

        public float DashboardRootViewVerticalSplitterPosition { get; set; } = -1;

        public ListViewInfo DashboardSmartFolerViewInfo { get; set; } = new ListViewInfo();

        public int DashboardSmartFolderSelectedTab { get; set; }

        public ListViewInfo DashboardVPNListViewInfo { get; set; } = new ListViewInfo();

        public int DashboardVPNSelectedTab { get; set; }

        /// <summary>The link duration last chosen in the Send dialogs, a SendLinkDuration value (24 hours until one is chosen).</summary>
        public int DaldevelSendDuration { get; set; } = (int)SendLinkDuration.OneDay;

        /// <summary>The day count last entered for a custom Send link duration.</summary>
        public int DaldevelSendCustomDuration { get; set; }

        /// <summary>
        /// Height of the remote events list as a fraction of the view; -1 while the user has not moved the splitter.
        /// </summary>
        public float EmbeddedRemoteEventsViewHorizontalSplitterPosition { get; set; } = -1;

        public List<(string Host, string AccountID)> CyberArkDashboardFavoritesList { get; set; } = new List<(string Host, string AccountID)>();

        public List<string> DisabledDODMigrationPromptsList { get; set; } = new List<string>();

        /// <summary>
        /// Password hashes of the license IDs whose notifications are not shown.
        /// </summary>
        public List<string> ExcludedLicenseNotifications { get; set; } = new List<string>();

        public List<string> Filters { get; set; } = new List<string>();

        /// <summary>
        /// The language a new Markdown code block takes; empty until the user picks one.
        /// </summary>
        public string MarkdownDefaultEmbeddedLanguage { get; set; }

        /// <summary>
        /// The asset editor's advanced network section stays folded when the user folded it last.
        /// </summary>
        public bool NetworkAdvancedSettingsCollapsed { get; set; }

        public bool TerminalCommandPaletteShowCommandPreview { get; set; }

        public bool TerminalCommandPaletteUseSearchFilterAndOperators { get; set; }

        public bool HandbookSplitView { get; set; }

        public bool CheckIsOnlineAutoRefresh { get; set; }

        public ListViewInfo FavoriteListViewInfo { get; set; } = new ListViewInfo();

        public ListViewInfo ConnectionTreeListViewInfo { get; set; } = new ListViewInfo();

        public ListViewInfo ConnectionGlobalTreeListViewInfo { get; set; } = new ListViewInfo();

        public ListViewInfo ConnectionFavoriteTreeListViewInfo { get; set; } = new ListViewInfo();

        public ListViewInfo ConnectionPrivateTreeListViewInfo { get; set; } = new ListViewInfo();

        public bool FrmViewPasswordMaskPassword { get; set; }

        public bool FrmViewPasswordShowPasswordHints { get; set; }

        public bool FrmSelectTemplateUseCredentialsFromTemplate { get; set; }

        /// <summary>
        /// A copy is replaced on each change, so callers may remove warnings while going through it.
        /// </summary>
        public string[] HiddenWarnings { get; set; } = Array.Empty<string>();

        public string HttpBrowserLinkerApplicationKey { get; set; }

        public List<string> IgnoredNotificationList { get; set; } = new List<string>();

        public List<IgnoredSystemMessageInfo> IgnoredSystemMessageList { get; set; } = new List<IgnoredSystemMessageInfo>();

        public string KeeperJsonConfiguration { get; set; }

        /// <summary>
        /// The private key files the key agent loads again when it starts, in the order they were added.
        /// </summary>
        public List<string> KeyAgentLoadedPrivateKeyFiles { get; set; } = new List<string>();

        /// <summary>
        /// A copy of KeyAgentLoadedPrivateKeyFiles, so loading the files may remove some from the list meanwhile.
        /// </summary>
        [XmlIgnore]
        public string[] KeyAgentLoadedPrivateKeyFilesArray => KeyAgentLoadedPrivateKeyFiles.ToArray();

        public SELROVIAStrings LastClosePromptSelrovia { get; set; } = new SELROVIAStrings();

        public SELROVIAStrings LastOpenPromptSelrovia { get; set; } = new SELROVIAStrings();

        public bool NewHandbookAddAsLastPage { get; set; }

        public bool NewHandbookSetAsNewDefault { get; set; }

        public bool NetworkScanIgnoreExistingSessions { get; set; }

        public bool NetworkScanResolveIP { get; set; }

        public bool NetworkScanZeroConf { get; set; }

        public PermissionFilterType PermissionFilterType { get; set; }

        public bool RefactoringApplyTemplateAddTemplateSubConnections { get; set; }

        public bool RefactoringApplyTemplateClearSubConnections { get; set; }

        public bool RefactoringApplyTemplateCredentials { get; set; }

        public bool RefactoringApplyTemplateCustomImage { get; set; }

        public bool RefactoringApplyTemplateDescription { get; set; }

        public bool RefactoringApplyTemplateGroupFolder { get; set; }

        public bool RefactoringApplyTemplateHost { get; set; }

        public bool RefactoringApplyTemplateInformation { get; set; }

        public bool RefactoringApplyTemplateVPN { get; set; }

        public bool RefactoringConvertEntryKeepGroupFolder { get; set; }

        public bool RefactoringExtractCredentialInSameGroup { get; set; }

        public bool RefactoringExtractCredentialShowMatchingSessions { get; set; }

        public bool RefactoringExtractOTPInSameGroup { get; set; }

        public bool RefactoringExtractOTPShowMatchingSessions { get; set; }

        public bool RefactoringParentInheritedParentCredentials { get; set; }

        public bool RefactoringParentUseInheritedVPN { get; set; }

        public SecurityDashboardSortOrder SecurityDashboardSortOrder { get; set; }

        public bool ShowAllStates { get; set; }

        public bool ShowCheckOutStates { get; set; }

        public bool ShowLockEditStates { get; set; }

        public bool ShowOpenedConnectionsFromAllVaults { get; set; }

        public bool ShowRunningStates { get; set; }

        public List<Guid> UserFavorites { get; set; } = new List<Guid>();

        public List<WaykDenRefreshToken> WaykDenRefreshTokens { get; set; } = new List<WaykDenRefreshToken>();

        /// <summary>
        /// The GoTo Assist refresh tokens, one per entry (by the entry's ID).
        /// </summary>
        public List<GoToAssistRefreshToken> GoToAssistRefreshTokens { get; set; } = new List<GoToAssistRefreshToken>();

        /// <summary>
        /// The nodes left open in the PAM vault's tree, per data source and team folder.
        /// </summary>
        public List<PamVaultOpenedNodesEntry> PamVaultOpenedNodes { get; set; } = new List<PamVaultOpenedNodesEntry>();

        /// <summary>
        /// The IDs of the scripts the user marked as favourites in the script dashboard.
        /// </summary>
        public List<string> ScriptDashboardFavorites { get; set; } = new List<string>();

        public void AddHiddenWarning(string warningId)
        {
            if (!HiddenWarnings.Contains(warningId))
            {
                HiddenWarnings = HiddenWarnings.Append(warningId).ToArray();
            }
        }

        public void RemoveHiddenWarning(string warningId)
        {
            HiddenWarnings = HiddenWarnings.Where(x => x != warningId).ToArray();
        }

        public void DisableSaveStates()
        {
            saveStatesDisabledCount++;
        }

        public void EnableSaveStates()
        {
            saveStatesDisabledCount = Math.Max(0, saveStatesDisabledCount - 1);
        }

        /// <summary>
        /// One token per context: a new token replaces the context's previous one.
        /// </summary>
        public void AddWaykDenRefreshToken(Guid context, string token)
        {
            DeleteWaykDenRefreshTokens(context);
            WaykDenRefreshTokens.Add(new WaykDenRefreshToken { Context = context, Token = token });
        }

        public void DeleteWaykDenRefreshTokens(Guid context)
        {
            WaykDenRefreshTokens.RemoveAll(x => x.Context == context);
        }

        public string GetWaykDenRefreshToken(Guid context)
        {
            return WaykDenRefreshTokens.FirstOrDefault(x => x.Context == context)?.Token;
        }

        public string GetGoToAssistRefreshToken(Guid connectionId)
        {
            return GoToAssistRefreshTokens.FirstOrDefault(x => x.ConnectionID == connectionId)?.Token;
        }

        /// <summary>
        /// Empty when nothing was stored for the data source and team folder.
        /// </summary>
        public string[] GetPamVaultOpenedNodes(Guid dataSourceID, Guid? teamFolderID)
        {
            return PamVaultOpenedNodes.FirstOrDefault(x => x.DataSourceID == dataSourceID && x.TeamFolderID == teamFolderID)?.Nodes ?? Array.Empty<string>();
        }

        /// <summary>
        /// Replaces what was stored for the data source and team folder.
        /// </summary>
        public void SetPamVaultOpenedNodes(Guid dataSourceID, Guid? teamFolderID, string[] nodes)
        {
            PamVaultOpenedNodes.RemoveAll(x => x.DataSourceID == dataSourceID && x.TeamFolderID == teamFolderID);
            PamVaultOpenedNodes.Add(new PamVaultOpenedNodesEntry { DataSourceID = dataSourceID, TeamFolderID = teamFolderID, Nodes = nodes ?? Array.Empty<string>() });
        }

        [Serializable]
        public class PamVaultOpenedNodesEntry
        {
            public Guid DataSourceID { get; set; }

            public Guid? TeamFolderID { get; set; }

            public string[] Nodes { get; set; } = Array.Empty<string>();
        }

        [Serializable]
        public class WaykDenRefreshToken
        {
            public Guid Context { get; set; }

            public string Token { get; set; }
        }

        [Serializable]
        public class GoToAssistRefreshToken
        {
            public Guid ConnectionID { get; set; }

            public string Token { get; set; }
        }
    }
}
