using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The application's options: the settings the preference screens edit (through the front end's OptionModel)
    /// and the program reads. A plain serializable object; a value never set is its type's default, except where its
    /// readers imply another (the filter includes every kind of entry; lists start empty; the count limits and the opened
    /// sessions' refresh interval have the values the README names; the main window's navigation pane, top pane and status
    /// bar show, as its ReinitializeWindow restores them).
    /// </summary>
    [Serializable]
    public partial class Option : IOption
    {
        public bool AddAttachmentWithPrompt { get; set; }
        public bool AdvancedUIMode { get; set; }
        public int AgentConnectionTimeOut { get; set; }
        public bool AllowEmptyRDPPassword { get; set; }
        public bool AllowMultiInstance { get; set; }
        public bool AllowMultipleConnectionPerSession { get; set; }
        public bool AllowNonUpgradedDataSource { get; set; }
        public bool AllowSpecialOpenInDashboard { get; set; }
        public bool AllowSwitchDisplayOpenInDashboard { get; set; }
        public bool AllowTabArrangement { get; set; }
        public bool AllowTabUndocking { get; set; }
        public bool AllowTreeViewcolumnSorting { get; set; }
        public bool AlwaysOnTop { get; set; }
        public bool AlwaysRestoreWhenOpeningExternal { get; set; }
        public bool AlwaysRetrieveNewRegistration { get; set; }
        public bool AlwaysShowGoOfflineButton { get; set; }
        public bool AppActivateAutoFocus { get; set; }
        public string ApplicationLogPath { get; set; }
        public string ApplicationNameOverride { get; set; }
        public bool ApplicationPasswordEncrypt { get; set; }
        public bool AutoCloseTabOnDisconnect { get; set; }
        public bool AutoFocusDashboard { get; set; }
        public bool AutoFocusItemOnTabSelect { get; set; }
        public bool AutoFocusTabContentOnSelect { get; set; }
        public bool AutoFocusTabOnItemSelect { get; set; }
        public bool AutoGoOfflineOnNetworkChange { get; set; }
        public bool AutoHideWithMouseHover { get; set; }
        public string AutoHotKeyInstallationPath { get; set; }
        public string AutoIt3InstallationPath { get; set; }
        public bool AutoLockOnIdle { get; set; }
        public bool AutoLockOnMinimize { get; set; }
        public bool AutoLockOnStandby { get; set; }
        public bool AutoLockOnWindowsLock { get; set; }
        public int AutoLockTimeOut { get; set; }
        public bool AutoRefreshAwsVirtualMachines { get; set; }
        public bool AutoRefreshHyperVVirtualMachines { get; set; }
        public int AutoRefreshStateInterval { get; set; }
        public bool AutoRefreshTerminalSessions { get; set; }
        public bool AutoRefreshTodo { get; set; }
        public bool AutoRefreshVMwareHostSystem { get; set; }
        public bool AutoRefreshWaykDenMachines { get; set; }
        public bool AutoRefreshXenServerVirtualMachines { get; set; }
        public bool AutoRegisterSSHFingerprint { get; set; }
        public bool AutoSelectQuickConnectText { get; set; }
        public string AutoUpdateSuffix { get; set; }
        public bool AutomaticallyOpenFileLocationAfterSessionRecording { get; set; }
        public int BatchOpenWaitInterval { get; set; }
        public bool BoldSelectedTab { get; set; }
        public bool BroadcastCopyMessage { get; set; }
        public bool CapitalizeRibbonTitles { get; set; }
        public bool CaseSensitiveFilter { get; set; }
        public bool CheckCheckedOutConnectionOnClose { get; set; }
        public bool CheckForServerAvailability { get; set; }
        public bool CheckForServerAvailabilityForceAutomaticRefresh { get; set; }
        public int CheckForServerAvailabilityRefreshTimer { get; set; }
        public bool CheckForUpdateAtStartup { get; set; }
        public bool CheckForUpdateIncludeBeta { get; set; }
        public string CheckForUpdateVersionToSkip { get; set; }
        public bool CheckOpenedConnectionOnClose { get; set; }
        public string ChocolateyInstallationPath { get; set; }
        public string CiscoVPNClientInstallationPath { get; set; }
        public string CitrixInstallationPath { get; set; }
        public int ClearClipboardDelay { get; set; }
        public bool ClearFilterOnOpenConnection { get; set; }
        public bool ClearFilterWhenOpeningPrivateVault { get; set; }
        public bool ClearQuickConnectOnExit { get; set; }
        public bool ClearRDPPasswordOnDisconnect { get; set; }
        public int ClipboardSecureCopyDelay { get; set; }
        public bool CollapseOnClearFilter { get; set; }
        public bool CollapseOnClose { get; set; }
        public bool CollapseOnOpenEmbedded { get; set; }
        public bool CollapseRoot { get; set; }
        public bool CollapseSubConnectionsOnFilter { get; set; }
        public int CommandLineCodePage { get; set; }
        public bool CompatibleConsoleMode { get; set; }
        public bool ConfirmExit { get; set; }
        public bool ConfirmOnDragAndDropMove { get; set; }
        public bool ContextMenuIncludeFavorite { get; set; }
        public bool ContextMenuIncludeImportExport { get; set; }
        public bool ContextMenuIncludePlayList { get; set; }
        public bool ContextMenuIncludeProperties { get; set; }
        public bool ContextMenuIncludeTreeView { get; set; }
        public bool CopyOptionResolveVariables { get; set; }
        public CredentialCopyOptionMode CredentialCopyOption { get; set; }
        public string CurrentLanguage { get; set; }
        public string CustomSettings { get; set; }
        public string DaldevelAccountApplicationPassword { get; set; }
        public int DaldevelAccountConnectionTimeout { get; set; }
        public string DaldevelAccountUsername { get; set; }
        public string DamewareInstallationPath { get; set; }
        public int DebugLevel { get; set; }
        public string DefaultCertificateCommonName { get; set; }
        public string DefaultImagePath { get; set; }
        public string DefaultMD5Hash { get; set; }
        public string DefaultMailToBody { get; set; }
        public string DefaultMailToSubject { get; set; }
        public bool DefaultOpenEmbedded { get; set; }
        public string DefaultPlayList { get; set; }
        public string DefaultSaveAsDocumentPath { get; set; }
        public string DefaultScreenShotFolder { get; set; }
        public string DefaultTemplatePath { get; set; }
        public int DetailsRefreshDelay { get; set; }
        public bool DisableAllEvents { get; set; }
        public bool DisableAnalytics { get; set; }
        public bool DisableAppleScript { get; set; }
        public bool DisableAutoUpdate { get; set; }
        public bool DisableBackgroundRefresh { get; set; }
        public bool DisableCustomImages { get; set; }
        public bool DisableDragAndDrop { get; set; }
        public bool DisableEmbedded32ShellExecute { get; set; }
        public bool DisableEmbeddedRDPErrorMessage { get; set; }
        public bool DisableEscapeCloseHotKey { get; set; }
        public bool DisableExecuteTypingMacroBalloon { get; set; }
        public bool DisableFooterMac { get; set; }
        public bool DisableHDPIScaling { get; set; }
        public bool DisableHttpLinker { get; set; }
        public bool DisableHttpLinkerPrivateVault { get; set; }
        public bool DisableInternetCheck { get; set; }
        public bool DisableLicensesWarnings { get; set; }
        public bool DisableLockFileMenu { get; set; }
        public bool DisableLockRibbonQuickToolBar { get; set; }
        public bool DisableLogoffConfirmationMessage { get; set; }
        public bool DisableMultiThreadLoading { get; set; }
        public bool DisableOfflineMultiThread { get; set; }
        public bool DisableOpenOnEnterKey { get; set; }
        public bool DisablePwnedCheck { get; set; }
        public bool DisableRDPLocalDevices { get; set; }
        public bool DisableRDPVirtualChannel { get; set; }
        public bool DisableRDPWinposstr { get; set; }
        public bool DisableResilientDatabaseConnectionHandling { get; set; }
        public bool DisableRibbonMac { get; set; }
        public bool DisableRibbonQuickToolBar { get; set; }
        public bool DisableSendingAnalytics { get; set; }
        public bool DisableSmartAutoExpandFilter { get; set; }
        public bool DisableSmartTrayIconPosition { get; set; }
        public bool DisableStackTrace { get; set; }
        public bool DisableTreeListHorizontalScrollBar { get; set; }
        public bool DisableTypingMacroOptimization { get; set; }
        public bool DisableUserGravatar { get; set; }
        public bool DontExpandFoldersInPromptForCredentials { get; set; }
        public bool DontShowFreeUpgradePeriodOver { get; set; }
        public bool DontShowSubscriptionExpired { get; set; }
        public string DownloadRecordingPath { get; set; }
        public string DuplicateEntryStartAtFormat { get; set; }
        public string DuplicateEntrySuffix { get; set; }
        public int EmbeddedDelay { get; set; }
        public int EmbeddedSplitterDistance { get; set; }
        public bool EnableOfflineReadWriteLocks { get; set; }
        public bool EnableDaldevelTerminalLogging { get; set; }
        public bool EnablePluginsInEmbeddedChrome { get; set; }
        public bool EnableRebexLogging { get; set; }
        public bool EnableSelectionInDescription { get; set; }
        public bool EnableSessionLogging { get; set; }
        public bool EnableSessionRecording { get; set; }
        public string EncryptedTwoFactorDuo { get; set; }
        public string EncryptedTwoFactorDuoPlain { get; set; }
        public string EncryptedTwoFactorGoogleAuthenticator { get; set; }
        public string EncryptedTwoFactorGoogleAuthenticatorPlain { get; set; }
        public string EncryptedTwoFactorYubiKey { get; set; }
        public string EncryptedTwoFactorYubiKeyPlain { get; set; }
        public string EncryptionInfo { get; set; }
        public bool EnsureKeePassPresent { get; set; }
        public string ErrorCompany { get; set; }
        public string ErrorEmail { get; set; }
        public bool ErrorIncludeDiagnostic { get; set; }
        public bool ErrorIncludeApplicationLogs { get; set; }
        public int DAgentVerboseLevel { get; set; }
        public string ErrorName { get; set; }
        public bool ExpandSelectionTreeView { get; set; }
        public bool FavorLowPowerGPU { get; set; }
        public bool FavoriteApplyFilter { get; set; }
        public bool FavoriteListViewShowGroups { get; set; }
        public bool FavoriteShowSubConnections { get; set; }
        public string FilezillaInstallationPath { get; set; }
        public bool FilterIgnoreDiacriticalMarks { get; set; }
        public int FilterInterval { get; set; }
        public int FilterMaxItem { get; set; } = 3;
        public bool FilterTreeListOnlyOnEnterKey { get; set; }
        public bool FilterTreeListOnlyOnEnterKeySearchOption { get; set; }
        public bool FindRDPGatewayInWindowsVault { get; set; }
        public string FirefoxInstallationPath { get; set; }
        public bool FocusListByDefault { get; set; }
        public bool ForceFullReconnectWithRDPGateway { get; set; }
        public ReconnectMode RDPReconnectMode { get; set; }
        public bool ForceRestoreWithDesktopShortcut { get; set; }
        public bool ForceShowSessionListAtStartup { get; set; }
        public bool ForceUpdate { get; set; }
        public bool GetFileIconsFromTheirApparentType { get; set; }
        public string GoogleAuthenticatorAccountNameOverride { get; set; }
        public string GoogleChromeInstallationPath { get; set; }
        public bool GrabInput { get; set; }
        public int GroupDashboardDisplayMax { get; set; }
        public bool HDPIForceScaleToolStrip { get; set; }
        public bool HideConnectionInformationPanel { get; set; }
        public bool HideConnectionMacroScriptPanel { get; set; }
        public bool HideConnectionOverviewPanel { get; set; }
        public bool HideConnectionRemoteManagementPanel { get; set; }
        public bool HideDetailsPanel { get; set; }
        public bool HideEntryCountLabel { get; set; }
        public bool HideFollowUs { get; set; }
        public bool HideLastOpenedPlayListInPlayListManagement { get; set; }
        public bool HideMacroScriptToolNode { get; set; }
        public bool HideMdiOverflow { get; set; }
        public bool HideTabStripPageIcons { get; set; }
        public bool HideVersionLabel { get; set; }
        public bool HighlightActiveTab { get; set; }
        public string HpRGSInstallationPath { get; set; }
        public int HttpBrowserLinkerRDMPort { get; set; }
        public string HyperVInstallationPath { get; set; }
        public bool IncludeAddressInFilter { get; set; }
        public bool IncludeEmptyFolders { get; set; }
        public bool IncludeAlternateHostInFilter { get; set; }
        public bool IncludeCellInFilter { get; set; }
        public bool IncludeCityInFilter { get; set; }
        public bool IncludeCompanyInFilter { get; set; }
        public bool IncludeContactNameInFilter { get; set; }
        public bool IncludeContactReferenceInFilter { get; set; }
        public bool IncludeContactsInFilter { get; set; } = true;
        public bool IncludeCountryInFilter { get; set; }
        public bool IncludeCredentialsInFilter { get; set; } = true;
        public bool IncludeCustomInFilter { get; set; }
        public bool IncludeCustomerNumberInFilter { get; set; }
        public bool IncludeDataEntryInFilter { get; set; } = true;
        public bool IncludeDescriptionInFilter { get; set; }
        public bool IncludeDocumentsInFilter { get; set; } = true;
        public bool IncludeDomainInFilter { get; set; }
        public bool IncludeEmailInFilter { get; set; }
        public bool IncludeExpiredEntryInReport { get; set; }
        public bool IncludeExpiredPassportInReport { get; set; }
        public bool IncludeExpiredSoftwareRenewalInReport { get; set; }
        public bool IncludeExpiredWarrantyInReport { get; set; }
        public bool IncludeExpiringEntryInReport { get; set; }
        public bool IncludeExpiringPassportInReport { get; set; }
        public bool IncludeExpiringSoftwareRenewalInReport { get; set; }
        public bool IncludeExpiringWarrantyInReport { get; set; }
        public bool IncludeFaxInFilter { get; set; }
        public bool IncludeGroupContentInFilter { get; set; }
        public bool IncludeGroupInFilter { get; set; }
        public bool IncludeHostInFilter { get; set; }
        public bool IncludeInformationDomainInFilter { get; set; }
        public bool IncludeInformationIPInFilter { get; set; }
        public bool IncludeInformationNotesInFilter { get; set; }
        public bool IncludeInformationSiteInFilter { get; set; }
        public bool IncludeKeywordInFilter { get; set; }
        public bool IncludeOnlyFavoriteOnlyInFilter { get; set; }
        public bool IncludePhoneInFilter { get; set; }
        public bool IncludeSerialInFilter { get; set; }
        public bool IncludeServiceTagInFilter { get; set; }
        public bool IncludeSessionToolsInFilter { get; set; } = true;
        public bool IncludeSessionsInFilter { get; set; } = true;
        public bool IncludeShortcutsInFilter { get; set; }
        public bool IncludeStateInFilter { get; set; }
        public bool IncludeStatusMessageInReport { get; set; }
        public bool IncludeSubConnectionsInFilter { get; set; }
        public bool IncludeSyncInFilter { get; set; } = true;
        public bool IncludeTypeInFilter { get; set; }
        public bool IncludeUrlInFilter { get; set; }
        public bool IncludeUserNameInFilter { get; set; }
        public bool IncludeVPNInFilter { get; set; } = true;
        public bool IncludeWorkPhoneInFilter { get; set; }
        public bool IncludeZipCodeInFilter { get; set; }
        public int IsOnlineVPNPacketCount { get; set; }
        public int KeePassDelay { get; set; }
        public string KeePassInstallationPath { get; set; }
        public bool KeePassUseCustomCredentials { get; set; }
        public int KeepOpenedOnDisconnectPingWait { get; set; }
        public bool KeepSelectionOnClearFilter { get; set; }
        public bool LargeFont { get; set; }
        public string LastOpenedPlayList { get; set; }
        public bool LastPassIsDesktopMode { get; set; }
        public int LastSizeOfAddOnInfos { get; set; }
        public bool LoadCredentialsInSessions { get; set; }
        public bool LoadSessionToolInSessions { get; set; }
        public bool LoadSubConnectionInTreeView { get; set; }
        public bool LocalLogDateUsed { get; set; }
        public DateFilter LocalLogDateFilter { get; set; }
        public bool LocalLogErrorSilentUsed { get; set; }
        public bool LocalLogErrorUsed { get; set; }
        public bool LocalLogFatalErrorUsed { get; set; }
        public bool LocalLogInfoUsed { get; set; }
        public string LocalLogMessage { get; set; }
        public bool LocalLogMessageUsed { get; set; }
        public string LocalLogVersion { get; set; }
        public bool LocalLogVersionUsed { get; set; }
        public bool LockIntegratedSecurityForceCurrentlyLoggedOnUser { get; set; }
        public bool LogGlobalDateUsed { get; set; }
        public string LogGlobalGroupName { get; set; }
        public string LogGlobalMachineName { get; set; }
        public string LogGlobalMessage { get; set; }
        public string LogGlobalOnCloseComments { get; set; }
        public string LogGlobalOnOpenComments { get; set; }
        public string LogGlobalUserName { get; set; }
        public int LogMeInProcessTime { get; set; }
        public int LogMessageFilterMaxItem { get; set; } = 1;
        public int LogOnCloseCommentsFilterMaxItem { get; set; } = 1;
        public int LogOnOpenCommentsFilterMaxItem { get; set; } = 1;
        public bool LoginAttemptDateUsed { get; set; }
        public string LoginAttemptFailType { get; set; }
        public string LoginAttemptIP { get; set; }
        public string LoginAttemptPlatform { get; set; }
        public string LoginAttemptSource { get; set; }
        public string LoginAttemptUserName { get; set; }
        public int MainFormMinimalHeight { get; set; }
        public int MainFormMinimalWidth { get; set; }
        public bool MinimizeOnClose { get; set; }
        public bool MinimizeOnOpenExternal { get; set; }
        public bool MultiOpenConnectionWarning { get; set; }
        public int MultiOpenConnectionWarningCount { get; set; }
        public bool NetworkScanEditImported { get; set; }
        public bool NewTwoFactorUpgrade { get; set; }
        public bool NoInternetConnection { get; set; }
        public int NotificationDelay { get; set; }
        public bool NotificationDontShowExpiredAfter { get; set; }
        public int NotificationDontShowExpiredAfterCount { get; set; }
        public int NotificationExpiringDays { get; set; }
        public int NotificationExpiringPassportDays { get; set; }
        public int NotificationExpiringSoftwareRenewalDays { get; set; }
        public int NotificationExpiringWarrantyDays { get; set; }
        public int NotificationTodoDueDays { get; set; }
        public bool OfflineNtfsEncryption { get; set; }
        public string OfflineSafePassword { get; set; }
        public bool OpenSessionShortcutSilent { get; set; }
        public bool OpenUndockedSessionsInLastCreatedUndockedWindow { get; set; }
        public int OpenedConnectionAutoRefreshInterval { get; set; } = 2000;
        public string OptionMigrationVersion { get; set; }
        public bool OptionsLoaded { get; set; }
        public string PCAnywhereInstallationPath { get; set; }
        public string PCAnywherePath { get; set; }
        public string PSExecInstallationPath { get; set; }
        public string PasswordVaultManagerInstallationPath { get; set; }
        public bool PersonalApplyFilter { get; set; }
        public bool PingBeforeLoadFromInventory { get; set; }
        public bool PingContinuousUndocked { get; set; }
        public int PingContinuousWaitTime { get; set; }
        public int PingTimeout { get; set; }
        public bool PlayListConfirmationAtStartup { get; set; }
        public bool PlayListDisableCountWarningOnOpen { get; set; }
        public bool PortGeneratorBoundaries { get; set; }
        public int PortGeneratorFromValue { get; set; }
        public bool PortGeneratorIncludePortsUsedInSessions { get; set; }
        public bool PortGeneratorIncludeRegisteredPorts { get; set; }
        public bool PortGeneratorIncludeWellKnownPorts { get; set; }
        public int PortGeneratorToValue { get; set; }
        public int PortScanTimeout { get; set; }
        public int PowerShellBufferSizeCols { get; set; }
        public int PowerShellBufferSizeRows { get; set; }
        public PowerShellExecutionMode PowerShellExecutionMode { get; set; }
        public string PowerShellInstallationPath { get; set; }
        public int PowerShellWindowSizeCols { get; set; }
        public int PowerShellWindowSizeRows { get; set; }
        public bool PreResolveHostname { get; set; }
        public int ProfilerLevel { get; set; }
        public bool ProfilerShowByThread { get; set; }
        public bool PromptDataSourceOnStartUp { get; set; }
        public bool PromptForCredentialsOnEmptyPrivateVaultSearchResult { get; set; }
        public bool PromptForOfflineAccess { get; set; }
        public string PuttyInstallationPath { get; set; }
        public int QuickConnectMaxItem { get; set; } = 1;
        public string QuickConnectPrefix { get; set; }
        public bool QuickConnectSorted { get; set; }
        public string QuickConnectType { get; set; }
        /// <summary>The gateway quick connections go through (its ID); empty for none.</summary>
        public string QuickConnectGatewayID { get; set; } = string.Empty;
        public string RDClientAdditionalParameters { get; set; }
        public string RDClientInstallationPath { get; set; }
        public bool RDMOAutomaticSignIn { get; set; }
        public bool ResolvePMProURLIntoIPAddress { get; set; }
        public string RDMOUrl { get; set; } = Managers.CloudManager.DefaultServer;
        public string RDMOUserName { get; set; }
        public string RDPApplicationPathOverride { get; set; }
        public int RDPCustomHeight { get; set; }
        public int RDPCustomWidth { get; set; }
        public bool RDPDisableExternalSessionPasswordAutoFill { get; set; }
        public bool RDPDisableRunDialogCheck { get; set; }
        public bool RDPEnableExternalSessionCertificateValidation { get; set; }
        public string RDPKeyboardLayout { get; set; } = string.Empty;
        public KeyboardType KeyboardType { get; set; }
        public bool RDPLogOffDisableOnMultipleSelection { get; set; }
        public bool RDPLogOffWhenDisconnecting { get; set; }
        public bool RDPOpenPromptCredentialHandleByHost { get; set; }
        public bool RDPReconnectOnWorkAreaMonitorChange { get; set; }
        public bool RDPTestReachabilityBeforeConnect { get; set; }
        public string RadminInstallationPath { get; set; }
        public bool ReOpenLastDatasource { get; set; }
        public bool ReconnectOnDoubleClick { get; set; }
        public bool RedirectCrmToStaging { get; set; }
        public bool RedirectStoreToStaging { get; set; }
        public bool RefreshBeforeEdit { get; set; }
        public string RegistrationEmail { get; set; }
        public string RegistrationName { get; set; }
        public string RegistrationSerial { get; set; }
        public string RemoteAssistanceInstallationPath { get; set; }
        public bool ResetFilterSettings { get; set; }
        public bool ResetFormsPlacement { get; set; }
        public bool ResetNavigationPaneLayout { get; set; }
        public bool ResetQuickAccessToolBarLayout { get; set; }
        public bool ResetTreeColumns { get; set; }
        public bool ResetWindowsLayout { get; set; }
        public bool RibbonExpanded { get; set; }
        public string RoboFormDevideId { get; set; }
        public int SELROVIAMaxItem { get; set; } = 10;
        public int SELROVIAPasswordPatternMaxItem { get; set; }
        public string SSHTerminalColorNormalWhite { get; set; }
        public string SSHTerminalColorNormalYellow { get; set; }
        public string SSHKeyPath { get; set; }
        public string SafariInstallationPath { get; set; }
        public string SafeDaldevelAccountApplicationPassword { get; set; }
        public bool SaveViewPasswordMaskPasswordState { get; set; }
        public bool ScreenConnectCloseWithKillProcess { get; set; }
        public int ScreenshotJpegQuality { get; set; }
        public bool SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult { get; set; }
        public bool SecureNoteRenderHtmlInPlaintext { get; set; }
        public string SelectedNewEntryItem { get; set; }
        public bool ServerRemoteManagementWebBrowserEmbedded { get; set; }
        public int ServicesSearchTimeout { get; set; } = 5000;
        public int SessionLoggingSSHVerboseLevel { get; set; }
        public bool SessionPanelRightAligned { get; set; }
        public bool ShareUsageData { get; set; }
        public bool ShowAdvancedPVMEntry { get; set; }
        public bool ShowCommandLineParams { get; set; }
        public bool ShowContactSubConnections { get; set; }
        public bool ShowCredentialInTrayIcon { get; set; }
        public bool ShowCredentialSubConnections { get; set; }
        public bool ShowDashboardSectionPane { get; set; }
        public bool ShowDataSourceNameInTreeView { get; set; }
        public bool ShowDeprecatedDataSource { get; set; }
        public bool ShowDeprecatedEntry { get; set; }
        public bool ShowFavoriteInConnectionList { get; set; }
        public bool ShowFilterDialogOnDoubleClick { get; set; }
        public bool ShowFooterSectionPane { get; set; }
        public bool ShowGroupInTabTitle { get; set; }
        public bool ShowHeaderSectionPane { get; set; }
        public bool ShowImageInTabPage { get; set; }
        public bool ShowLiveSession { get; set; }
        public bool ShowOnlyFavoriteInTrayIcon { get; set; }
        public bool ShowPingTimeStamps { get; set; }
        public bool ShowRepositoryImageInTreeView { get; set; }
        public bool ShowRootLines { get; set; }
        public bool ShowSessionSectionPane { get; set; } = true;
        public bool ShowSplashscreen { get; set; }
        public bool ShowStatusBar { get; set; } = true;
        public bool HideUsernameLabel { get; set; }
        public bool ShowSubTemplateInAddEntry { get; set; }
        public bool ShowSyncSubConnections { get; set; }
        public bool ShowTabTitleGroupInApplicationBar { get; set; }
        public bool ShowTabTitleInApplicationBar { get; set; }
        public bool ShowTabbedGroupSectionBar { get; set; }
        public bool ShowTabbedGroupSectionPane { get; set; }
        public bool ShowTabbedSectionPane { get; set; }
        public bool ShowTabsOnUndockedWindows { get; set; }
        public bool ShowTopSectionPane { get; set; } = true;
        public bool ShowTreeViewGroupLast { get; set; }
        public bool ShowTreeViewLines { get; set; }
        public bool ShowWelcomePage { get; set; }
        public string StandardRegistrationDate { get; set; }
        public string StandardRegistrationEmail { get; set; }
        public string StandardRegistrationTag { get; set; }
        public bool StartKeyAgentOnApplicationStart { get; set; }
        public bool StartMinimized { get; set; }
        public int StartupDelay { get; set; }
        public bool SupportsAutomaticGraphicsSwitching { get; set; }
        public int SynchronizerAutomaticRefreshTimer { get; set; }
        public bool SynchronizerEnableExecution { get; set; }
        public bool SynchronizerForceAutomaticRefresh { get; set; }
        public string TSXClientInstallationPath { get; set; }
        public int TabMaxWidth { get; set; }
        public string TeamViewerInstallationPath { get; set; }
        public bool TeamViewerIsIDAutoFormated { get; set; }
        public string TeamViewerManagerDatabaseInfo { get; set; }
        public bool TeamViewerManagerIgnoreExistingSession { get; set; }
        public string TeamViewerManagerSafeDatabaseInfo { get; set; }
        public bool TerminalAutoCopySelection { get; set; }
        public string TerminalColorCustomBackground { get; set; }
        public string TerminalColorCustomBold { get; set; }
        public string TerminalColorCustomDoubleUnderline { get; set; }
        public string TerminalColorCustomForeground { get; set; }
        public string TerminalColorCustomSingleUnderline { get; set; }
        public string TerminalEncoding { get; set; }
        public string TerminalFont { get; set; }
        public bool TerminalFontEnableExtraWidth { get; set; }
        public int TerminalFontSize { get; set; }
        public bool TerminalPasteOnRightClick { get; set; }
        public bool TerminalPreserveFormatingOnCopy { get; set; }
        public string TightVNCInstallationPath { get; set; }
        public bool TodoGlobalAutoRefreshChecked { get; set; }
        public int TodoRefreshDelay { get; set; }
        public string Token { get; set; }
        public bool TrayiconIncludeAdhocRDP { get; set; }
        public bool TrayiconIncludeDataSources { get; set; }
        public bool TrayiconIncludeExternalTools { get; set; }
        public bool TrayiconIncludeFilter { get; set; }
        public bool TrayiconIncludeMaximize { get; set; }
        public bool TrayiconIncludeOpenedSessions { get; set; }
        public bool TrayiconIncludePlayList { get; set; }
        public bool TrayiconIncludeQuickConnect { get; set; }
        public bool TrayiconIncludeRestore { get; set; }
        public bool TrayiconIncludeSELROVIA { get; set; }
        public bool TrayiconIncludeSessions { get; set; }
        public bool TrayiconIncludeVaults { get; set; }
        public bool TreeViewFullRowSelect { get; set; }
        public bool TreeViewHideExpiredEntries { get; set; }
        public int TreeViewItemHeight { get; set; }
        public int TreeViewItemIndent { get; set; }
        public string TrueKeyDeviceID { get; set; }
        public string TrueKeyDeviceToken { get; set; }
        public string TwoFactorDuo { get; set; }
        public string TwoFactorGoogleAuthenticator { get; set; }
        public string TwoFactorYubiKey { get; set; }
        public string UltraVNCInstallationPath { get; set; }
        public string UpdateRepositoryUri { get; set; }
        public bool UseBasicUI { get; set; }
        public bool UseBoldFontInTreeView { get; set; }
        public bool UseClassicDashboard { get; set; }
        public bool UseClassicDashboardOverview { get; set; }
        public bool UseClassicTrayIcon { get; set; }
        public bool UseConnectionColorInTabText { get; set; }
        public bool UseConnectionLoaderManager { get; set; }
        public bool UseCurrentDirectoryForFavoriteFolderList { get; set; }
        public bool UseCurrentDirectoryForOffline { get; set; }
        public bool UseCurrentDirectoryForPlayList { get; set; }
        public bool UseCurrentDirectoryForSelroviaList { get; set; }
        public bool UseDefaultIgnoredKeyCombinations { get; set; }
        public bool UseDefaultRegistration { get; set; }
        public bool UseDefaultSort { get; set; }
        public bool UseDirectXRenderingInVNC { get; set; }
        public bool UseLegacyActiveDirectoryComputerLister { get; set; }
        public bool UseLegacyFavorites { get; set; }
        public bool UseLegacyKeepAlive { get; set; }
        public bool UseLegacyLoginMethod { get; set; }
        public bool UseOldEditContextMenu { get; set; }
        public bool UseOldPuttyIntegration { get; set; }
        public bool UseOldRibbon { get; set; }
        public bool UseOldWebBrowserEngine { get; set; }
        public bool UseOpenGLRenderingInVNC { get; set; }
        public bool UseOverlappingNavigation { get; set; }
        public bool UsePuttyActiveX { get; set; }
        public bool UseRDPGatewayGenericCredential { get; set; }
        public bool UseRDPGenericCredential { get; set; }
        public bool UseSQLConnection { get; set; }
        public bool UseSmartReconnectAction { get; set; }
        public bool UseSmartReconnectFullscreen { get; set; }
        public bool UseTempFolder { get; set; }
        public bool UseTouchUI { get; set; }
        public bool UseWebPageTitleAsMainTabText { get; set; }
        public string VMRCInstallationPath { get; set; }
        public string VMwareInfrastructureInstallationPath { get; set; }
        public string VMwarePlayerInstallationPath { get; set; }
        public string VMwareWorkstationInstallationPath { get; set; }
        public string VNCInstallationPath { get; set; }
        public string VNCPlusInstallationPath { get; set; }
        public int VPNExistingSessionWaitTime { get; set; }
        public int VideoRecorderFrameRate { get; set; }
        public bool VideoRecorderOpenFileLocation { get; set; }
        public bool VideoRecorderShowCursor { get; set; }
        public string VirtualBoxInstallationPath { get; set; }
        public int VirtualMachineThumbnailHeight { get; set; }
        public int VirtualMachineThumbnailWidth { get; set; }
        public string VirtualPCInstallationPath { get; set; }
        public bool VmWareUseLegacyPowerCli { get; set; }
        public string WakeOnLANBroadcastIPAddress { get; set; }
        public bool WakeOnLanAutoCloseMessage { get; set; }
        public int WakeOnLanAutoCloseMessageSeconds { get; set; }
        public int WakeOnLanPort { get; set; }
        public string WaykNowDefaultFriendlyName { get; set; }
        public string WaykNowInstallationPath { get; set; }
        public string WaykNowLogFilter { get; set; }
        public string WaykNowLogPath { get; set; }
        public bool WaykUseOpenGL { get; set; }
        public bool WebBrowserScriptErrorsSuppressed { get; set; }
        public string WinSCPInstallationPath { get; set; }
        public string WindowsVirtualPCInstallationPath { get; set; }
        public string XLaunchInstallationPath { get; set; }
        public string XenCenterInstallationPath { get; set; }
        public bool AlwaysEmbedAssetsInHtml { get; set; }
        public ConnectionCopyParameters CopyOptionParameters { get; set; } = new ConnectionCopyParameters();
        public List<string> ConsultedFeedbackIDList { get; set; } = new List<string>();
        public DateTime CreationDate { get; set; }
        public string CustomRegex { get; set; }
        public string DashlaneDeviceUKI { get; set; }
        /// <summary>
        /// The data sources the sensitive options keep.
        /// </summary>
        [XmlIgnore]
        public SortableBindingList<BaseConnectionDataSource> DataSourceList => Managers.OptionManager.OptionSensitive.DataSourceList;
        public BaseConnectionDataSource[] DataSourcesLegacy { get; set; }
        public DataSourceLocation DataSourceLocation { get; set; }
        public bool DebugRegistration { get; set; }
        public DefaultEntryAction DefaultCredentialEntryAction { get; set; }
        public FtpApplication DefaultFtpApplication { get; set; }
        public DefaultEntryAction DefaultGroupEntryAction { get; set; }
        public WebBrowserApplication DefaultLogMeInApplication { get; set; }
        public DefaultBoolean DefaultRDPNetworkLevelAuthentication { get; set; }
        public string DefaultTerminalEmulator { get; set; }
        public VaultRootLabel DefaultVaultRootLabel { get; set; }
        public VNCType DefaultVNCApplication { get; set; }
        public ProxySettings DefaultProxy { get; set; }
        public List<string> DeleteOnStartUp { get; set; } = new List<string>();
        public bool DisableAllGravatar { get; set; }
        public bool DisableAutoFocusRDMAfterLogin { get; set; }
        public bool DisableReadOnlyModeFromMajorVersionMismatch { get; set; }
        public JumpDisplayClue JumpDisplayClue { get; set; }
        public string[] LogMessageFiltersArray { get; set; } = Array.Empty<string>();
        public OpenConnectionMode NavBarDefaultOpenConnectionMode { get; set; }
        public DateFilter RemoteEventDateFilter { get; set; }
        public RemoteEventLog RemoteEventLog { get; set; }
        public RemoteEventType RemoteEventType { get; set; }
        /// <summary>The user activity report's last date range (filter, kind of time, and the custom range's dates).</summary>
        public DateFilter UserAccessDateFilter { get; set; }
        public ConnectionLogGridDateKind UserAccessDateKind { get; set; }
        public DateTime? UserAccessStartDate { get; set; }
        public DateTime? UserAccessEndDate { get; set; }
        public RepositoryLocation RepositoryLocation { get; set; }
        public bool DisableDnsCachingForAuthentication { get; set; }
        public DuplicateEntrySuffixMethod DuplicateEntrySuffixMethod { get; set; } = DuplicateEntrySuffixMethod.Increment;
        public EmptyUserVaultSearchPromptForCredentials EmptyUserVaultSearchPromptForCredentials { get; set; }
        public EnableMalwareScanning EnableAntiMalwareScanning { get; set; }
        public bool ExcludeDisabled { get; set; }
        public bool ExcludeExpired { get; set; }
        public bool ExcludeArchived { get; set; }
        public bool ExcludeDisabledAndExpired { get; set; }
        public bool EmbedDatasourceWebInterface { get; set; }
        public FilterLocation FilterLocation { get; set; }
        public NavigationFilterMode FilterMode { get; set; }
        public bool FilterResolveVariables { get; set; }
        public DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }
        public bool HideLoadingDataSourcesProgressBar { get; set; }
        public bool IgnoreApplicationCertificateErrors { get; set; }
        public bool IgnoreFilterInFavoriteTab { get; set; }
        public bool IncludeAllVaultsInFilter { get; set; }
        public bool IncludeDescriptionInFilterAllVaults { get; set; }
        public bool IncludeHostFromPasswordList { get; set; }
        public bool IncludeInformationSoftwareInFilter { get; set; }
        public bool IncludeInformationVersionInFilter { get; set; }
        public bool IncludeMACAddressInFilter { get; set; }
        public bool IncludeManufacturerInFilter { get; set; }
        public bool IncludeModelInformationInFilter { get; set; }
        public bool IncludePortInFilter { get; set; }
        public bool IncludeStatusMessageInFilter { get; set; }
        public bool IncludeSubConnectionsOnlyInFilter { get; set; }
        public bool IncludeTabGroupInFilter { get; set; }
        public bool IncludeUrlInFilterAllVaults { get; set; }
        public bool IncludeUsernameInFilterAllVaults { get; set; }
        public InventoryOption Inventory { get; set; } = new InventoryOption();
        public TriStateBoolean KeePassFileChecking { get; set; }
        public KeePassListPromptBehavior KeePassListPromptBehavior { get; set; }
        public KeePassNameFilteringMode KeePassNameFilteringMode { get; set; }
        public DefaultBoolean KeePassNameFilteringCaseSensitive { get; set; }
        public KeeperCacheMode KeeperCacheMode { get; set; }
        public bool CyberArkKeepAuthenticatedSessionsAlive { get; set; }
        public bool LegacyOnlineDriveApi { get; set; }
        public LastPassTwoFactorAuthenticationTrustMode LastPassTwoFactorTrustMode { get; set; }
        public LocalLogRecordType LocalLogRecord { get; set; }
        public LogConnectionType LogConnection { get; set; }
        public ShortcutOverlayMode ShortcutOverlayMode { get; set; }
        public SearchFieldLocation SearchFieldLocation { get; set; }
        public OfflineEngineType OfflineEngineType { get; set; }
        public System.Security.SecureString OfflinePassword { get; set; }
        public OfflineSecurity OfflineSecurity { get; set; }
        public List<PasswordConfiguration> PasswordConfigurationTemplates { get; set; } = new List<PasswordConfiguration>();
        public PingConnectionMethod PingConnectionMethod { get; set; }
        public bool PromptOnboardingOnStartUp { get; set; }
        public AuthentificationLevel RDPAuthenticationLevel { get; set; }
        public ConnectionDisplayMode RDPDisplayMode { get; set; }
        public DisplayMonitor RDPDisplayMonitor { get; set; }
        public bool RedirectLicenseToStaging { get; set; }
        public List<SearchItemParameters> SavedSearchItemParametersList { get; set; } = new List<SearchItemParameters>();
        /// <summary>The saved searches of the list above, as an array.</summary>
        [XmlIgnore]
        public SearchItemParameters[] SavedSearchItemParametersArray => SavedSearchItemParametersList.ToArray();
        public bool SearchBasedOnSelectionFilter { get; set; }
        public SecretServerVersion SecretServerVersion { get; set; }
        public ScreenSize SessionRecordingResolution { get; set; }
        public ScreenSize RDPDisplaySize { get; set; }
        public DefaultBoolean UseLegacyRDPEngine { get; set; }
        public TerminalCopyMode TerminalCopyMode { get; set; }
        public TerminalApplication TerminalApplication { get; set; }
        public MappedShortcut[] RDPMappedShortcutsArray { get; set; } = Array.Empty<MappedShortcut>();
        public DefaultBoolean SFTPPreserveTimestamps { get; set; }
        /// <summary>
        /// Whether terminal entries are offered in the command palette when the entry leaves it at Default.
        /// </summary>
        public DefaultBoolean TerminalCommandPaletteAvailability { get; set; }
        public SortableBindingList<Connection> Templates { get; set; } = new SortableBindingList<Connection>();
        public ViewMode StartupViewMode { get; set; }
        public TerminalOption Terminal { get; set; } = new TerminalOption();
        public TodoFilterOption TodoFilterOption { get; set; } = new TodoFilterOption();
        public OptionVariable[] VariablesArray { get; set; } = Array.Empty<OptionVariable>();
        public int VideoQuality { get; set; }
        public UsageProfile UsageProfile { get; set; }
        public bool UseZipCryptoCompression { get; set; }
        public WebPrivateSessionMode WebPrivateSessionMode { get; set; }
        public bool TreeViewHideArchivedEntries { get; set; }
        public bool TreeViewHideDisabledEntries { get; set; }
        public Managers.WebBrowserExtensionMode WebBrowserExtensionMode { get; set; }

        public LinuxFormWindowState MainWindowState { get; set; }
        public int PamAutoCheckIn { get; set; }
        public System.Security.SecureString ApplicationPassword { get; set; }
        public CloseAllConnectionAction CloseAllConnectionAction { get; set; }
        public DefaultBoolean DefaultConnectionTabVisibility { get; set; }
        public DisplayMonitor DefaultDisplayMonitor { get; set; }
        public MainWindowCloseButtonBehavior MainWindowCloseButtonBehavior { get; set; }
        public DataSourceLocation NavigationTabLocation { get; set; }
        public NavigationToggleLocation NavigationToggleLocation { get; set; }
        public WindowUIStyle Style { get; set; }
        public List<string> QuickConnect { get; set; } = new List<string>();
        public RDPLogOffMethod RDPLogOffMethod { get; set; }
        public StartupFormState StartupFormState { get; set; }
        public UIElementVisibility TaskbarVisibility { get; set; }
        public UIElementVisibility TrayiconVisibility { get; set; }
        public bool WebViewHardwareAcceleration { get; set; }

        public RenderingEngine ARDRenderingEngine { get; set; }
        public RenderingEngine RDPRenderingEngine { get; set; }
        public RenderingEngine VNCRenderingEngine { get; set; }
        public ApplicationIntegrationMode RDPApplicationIntegrationMode { get; set; }

        /// <summary>The session tools' display settings, by tool ID.</summary>
        public OptionSessionTool[] SessionTools { get; set; }

        /// <summary>The IDs of the entry types left out of the lists.</summary>
        public string[] ExcludedTypes { get; set; }

        /// <summary>The CyberArk safes whose accounts are not listed.</summary>
        public string[] CyberArkExcludedSafes { get; set; }

        /// <summary>The Lucid refresh tokens, one a user; kept in memory only (the sensitive options store them).</summary>
        private readonly Dictionary<string, string> lucidRefreshTokens = new Dictionary<string, string>();

        public void AddLucidRefreshToken(string user, string refreshtoken)
        {
            lucidRefreshTokens[user ?? string.Empty] = refreshtoken;
        }

        public void RemoveLucidRefreshToken(string user)
        {
            lucidRefreshTokens.Remove(user ?? string.Empty);
        }

        public List<string> GetAllLucidRefreshTokens()
        {
            return lucidRefreshTokens.Values.ToList();
        }

        public OptionSessionTool FindSessionTool(string id)
        {
            return SessionTools?.FirstOrDefault(t => t != null && t.ID == id);
        }

        public bool IsCyberArkExcludedSafe(string safe)
        {
            return CyberArkExcludedSafes != null && CyberArkExcludedSafes.Contains(safe, StringComparer.OrdinalIgnoreCase);
        }

        public bool IsExludedType(string id)
        {
            return ExcludedTypes != null && ExcludedTypes.Contains(id);
        }

        public bool IsDebugLevel(DebugLevel level)
        {
            return (DebugLevel & (int)level) == (int)level;
        }

        public bool IsProfilerLevel(ProfilerLevel level)
        {
            return (ProfilerLevel & (long)level) == (long)level;
        }
    }
}
