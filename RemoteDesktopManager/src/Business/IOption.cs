/*
 * Declares the contract for the application's option set: one flat collection of user preferences,
 * mostly read-write properties of bools, ints, strings, enums, arrays and a few nested option
 * objects, plus a handful of lookup and token methods. The interface holds no state and fixes no
 * defaults, ranges or call order; implementers decide storage, validation and persistence. Members
 * with only a getter (data source list, templates, saved searches, quick-connect list, consulted
 * feedback IDs and others) cannot be replaced through this contract, though the list-typed ones
 * can still be changed in place. Some settings come in two shapes, a live list and an array, as
 * with DataSourceList and DataSourcesLegacy or the saved-search pair.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// No member here has a default body, so every implementing class must supply each getter,
    /// setter and method; adding a member to this interface breaks each implementer until it
    /// provides it too.
    /// </summary>
    public interface IOption
    {
        bool AddAttachmentWithPrompt { get; set; }
        /// <summary>
        /// A plain int with no range enforced by the contract; zero or negative values are accepted
        /// by the type and reach whatever code reads them unless the implementer rejects them.
        /// </summary>
        int AgentConnectionTimeOut { get; set; }
        bool AllowMultipleConnectionPerSession { get; set; }
        bool AllowMultiInstance { get; set; }
        bool AllowNonUpgradedDataSource { get; set; }
        bool AllowSpecialOpenInDashboard { get; set; }
        bool AlwaysEmbedAssetsInHtml { get; set; }
        bool AutoRefreshHyperVVirtualMachines { get; set; }
        bool CollapseSubConnectionsOnFilter { get; set; }
        /// <summary>
        /// The copy parameters, the variable-resolution flag and the credential copy mode below are
        /// three independent properties; nothing here ties them together, so code changing how
        /// copies behave may need to set all three.
        /// </summary>
        ConnectionCopyParameters CopyOptionParameters { get; set; }
        bool CopyOptionResolveVariables { get; set; }
        CredentialCopyOptionMode CredentialCopyOption { get; set; }
        bool AlwaysRetrieveNewRegistration { get; set; }
        /// <summary>
        /// Kept apart from ApplicationPassword further down, which holds the secret itself as a
        /// SecureString; the flag and the value are assigned separately through this contract.
        /// </summary>
        bool ApplicationPasswordEncrypt { get; set; }
        bool AutoFocusTabOnItemSelect { get; set; }
        bool AutomaticallyOpenFileLocationAfterSessionRecording { get; set; }

        bool AutoRefreshTodo { get; set; }

        /// <summary>
        /// Another unconstrained int, like the other interval and timeout settings in this
        /// interface; the type alone does not stop a zero or negative wait from being stored.
        /// </summary>
        int BatchOpenWaitInterval { get; set; }

        bool CaseSensitiveFilter { get; set; }

        bool ClearFilterOnOpenConnection { get; set; }

        bool CollapseOnClearFilter { get; set; }

        /// <summary>
        /// Get-only, so the list object can't be swapped through the interface, but callers can
        /// still Add or Remove on the returned List; whether such changes are saved is up to the
        /// implementer.
        /// </summary>
        List<string> ConsultedFeedbackIDList { get; }
        /// <summary>
        /// Non-nullable DateTime, so the only 'unset' value it can hold is default(DateTime); code
        /// that needs to tell a real creation date from an unassigned one has to compare against
        /// that.
        /// </summary>
        DateTime CreationDate { get; set; }
        /// <summary>
        /// Held as raw text; compiling the pattern, and coping with one that is not a valid regular
        /// expression, is left to whichever code reads it.
        /// </summary>
        string CustomRegex { get; set; }
        string CurrentLanguage { get; set; }
        string DashlaneDeviceUKI { get; set; }

        /// <summary>
        /// List of sources
        /// </summary>
        SortableBindingList<BaseConnectionDataSource> DataSourceList { get; }

        /// <summary>
        /// This is the scure version of the options(User + Machine)
        /// </summary>
        /// <remarks>
        /// This property is only used for the manual serialize of the options
        /// This will be remove when the serializer dependent option will be remove
        /// </remarks>
        BaseConnectionDataSource[] DataSourcesLegacy { get; }

        /// <summary>
        /// Uses the same DataSourceLocation enum type as NavigationTabLocation further down, yet
        /// the two are separate properties and can hold different values.
        /// </summary>
        DataSourceLocation DataSourceLocation { get; set; }
        /// <summary>
        /// Stored as a plain int, while IsDebugLevel below takes a DebugLevel enum value; how the
        /// int maps to that enum lives in the implementer, and an out-of-range int can still be
        /// stored. ProfilerLevel and IsProfilerLevel follow the same pattern.
        /// </summary>
        int DebugLevel { get; set; }

        bool DebugRegistration { get; set; }

        /// <summary>
        /// One of nine DefaultEntryAction settings, one per entry kind: credential here, group just
        /// below, and session, contact, document, synchronizer, VPN, macro and data entry near the
        /// end. Each is stored separately, so changing one kind's default leaves the others
        /// untouched.
        /// </summary>
        DefaultEntryAction DefaultCredentialEntryAction { get; set; }

        FtpApplication DefaultFtpApplication { get; set; }

        DefaultEntryAction DefaultGroupEntryAction { get; set; }

        WebBrowserApplication DefaultLogMeInApplication { get; set; }

        string DefaultMailToBody { get; set; }

        string DefaultMailToSubject { get; set; }

        string DefaultMD5Hash { get; set; }

        bool DefaultOpenEmbedded { get; set; }

        string DefaultPlayList { get; set; }
        /// <summary>
        /// Typed DefaultBoolean rather than bool, like ForceLocalhostWithDynamicPort,
        /// UseLegacyRDPEngine, SFTPPreserveTimestamps and the RDP retina and unicode options; code
        /// testing these must compare against the enum's members instead of treating them as plain
        /// true or false.
        /// </summary>
        DefaultBoolean DefaultRDPNetworkLevelAuthentication { get; set; }

        string DefaultSaveAsDocumentPath { get; set; }

        string DefaultTerminalEmulator { get; set; }

        VaultRootLabel DefaultVaultRootLabel { get; set; }
        VNCType DefaultVNCApplication { get; set; }

        /// <summary>
        /// A nested settings object with a setter, so callers can either replace it or change the
        /// instance they get back; IgnoreSystemProxy further down is an independent flag, and this
        /// contract does not say which one prevails when both apply.
        /// </summary>
        ProxySettings DefaultProxy { get; set; }

        /// <summary>
        /// List of files to be remove at startup
        /// </summary>
        List<string> DeleteOnStartUp { get; set; }
        string DaldevelAccountApplicationPassword { get; set; }
        int DaldevelAccountConnectionTimeout { get; set; }
        string DaldevelAccountUsername { get; set; }
        bool DisableAllGravatar { get; set; }

        bool DisableAnalytics { get; set; }

        bool DisableAutoFocusRDMAfterLogin { get; set; }
        /// <summary>
        /// Like the other Disable... flags, this is named in the negative, so a false value leaves
        /// the feature switched on; new checks must keep that sense or they will invert the user's
        /// choice.
        /// </summary>
        bool DisableBackgroundRefresh { get; set; }

        bool DisableDragAndDrop { get; set; }
        bool DisableLicensesWarnings { get; set; }
        bool DisableHttpLinker { get; set; }
        bool DisableInternetCheck { get; set; }
        bool DisableReadOnlyModeFromMajorVersionMismatch { get; set; }
        bool DisableResilientDatabaseConnectionHandling { get; set; }
        bool DisableSendingAnalytics { get; set; }

        /// <summary>
        /// Will disable any call what tried to get the Stack Trace of Exception
        /// </summary>
        bool DisableStackTrace { get; set; }

        bool DisableUserGravatar { get; set; }
        bool EnableDaldevelTerminalLogging { get; set; }
        bool EnableSessionLogging { get; set; }
        bool EnableSessionRecording { get; set; }
        bool FavorLowPowerGPU { get; set; }
        bool FavoriteApplyFilter { get; set; }
        bool FavoriteShowSubConnections { get; set; }
        int FilterInterval { get; set; }
        bool FilterTreeListOnlyOnEnterKeySearchOption { get; set; }
        bool HideMacroScriptToolNode { get; set; }
        JumpDisplayClue JumpDisplayClue { get; set; }
        bool KeepSelectionOnClearFilter { get; set; }
        bool LoadSubConnectionInTreeView { get; set; }
        /// <summary>
        /// An array with a setter: callers replace the whole array rather than adding to it, and
        /// the type does not prevent null or an empty array from being assigned.
        /// </summary>
        string[] LogMessageFiltersArray { get; set; }
        OpenConnectionMode NavBarDefaultOpenConnectionMode { get; set; }
        string LastOpenedPlayList { get; set; }
        int OpenedConnectionAutoRefreshInterval { get; set; }
        int ProfilerLevel { get; set; }
        DateFilter RemoteEventDateFilter { get; set; }
        RemoteEventLog RemoteEventLog { get; set; }
        RemoteEventType RemoteEventType { get; set; }
        RepositoryLocation RepositoryLocation { get; set; }
        string RoboFormDevideId { get; set; }
        bool DisableDnsCachingForAuthentication { get; set; }
        bool DisableHttpLinkerPrivateVault { get; set; }
        bool DisableMultiThreadLoading { get; set; }
        bool DisableOfflineMultiThread { get; set; }
        bool DontShowFreeUpgradePeriodOver { get; set; }
        bool DontShowSubscriptionExpired { get; set; }
        /// <summary>
        /// A format string kept apart from DuplicateEntrySuffix and DuplicateEntrySuffixMethod
        /// below; all three are separate read-write properties, so changing how duplicate entries
        /// are named may require setting more than one of them.
        /// </summary>
        string DuplicateEntryStartAtFormat { get; set; }

        /// <summary>
        /// Should come with DuplicateEntrySuffixMethod
        /// </summary>
        string DuplicateEntrySuffix { get; set; }
        DuplicateEntrySuffixMethod DuplicateEntrySuffixMethod { get; set; }

        /// <summary>
        /// An enum setting for the empty user-vault search case, declared apart from the two
        /// private-vault bools further down; all three are stored independently and nothing here
        /// keeps them consistent.
        /// </summary>
        EmptyUserVaultSearchPromptForCredentials EmptyUserVaultSearchPromptForCredentials { get; set; }
        EnableMalwareScanning EnableAntiMalwareScanning { get; set; }
        bool EnableOfflineReadWriteLocks { get; set; }

        bool ExcludeDisabled { get; set; }
        bool ExcludeExpired { get; set; }
        bool ExcludeArchived { get; set; }

        /// <summary>
        /// Declared as its own read-write property; nothing in this interface derives it from
        /// ExcludeDisabled and ExcludeExpired above, so the contract allows it to disagree with
        /// them. TreeViewHideDisabledEntries and TreeViewHideExpiredEntries further down are yet
        /// another separate set.
        /// </summary>
        bool ExcludeDisabledAndExpired { get; set; }

        bool EmbedDatasourceWebInterface { get; set; }
        string EncryptionInfo { get; set; }
        /// <summary>
        /// Default information of the organization to be sued when we send an error message
        /// </summary>
        string ErrorCompany { get; set; }
        /// <summary>
        /// Default email in the error report form
        /// </summary>
        string ErrorEmail { get; set; }
        /// <summary>
        /// Include the dianostic as default in the error report form
        /// </summary>
        bool ErrorIncludeDiagnostic { get; set; }
        /// <summary>
        /// Include the application logs as default in the support message form
        /// </summary>
        bool ErrorIncludeApplicationLogs { get; set; }
        /// <summary>
        /// The verbosity the SSH key agent is started with
        /// </summary>
        int DAgentVerboseLevel { get; set; }
        /// <summary>
        /// Default Name of the account to be use in the report form
        /// </summary>
        string ErrorName { get; set; }

        /// <summary>
        /// Works alongside CaseSensitiveFilter near the top as an independent switch on how filter
        /// text is compared; the four combinations of the two flags can all be stored.
        /// </summary>
        bool FilterIgnoreDiacriticalMarks { get; set; }

        /// <summary>
        /// Where to filter the tree: Navigation or Favorites
        /// </summary>
        FilterLocation FilterLocation { get; set; }

        /// <summary>
        /// maxmimum item to searchs in the result is any
        /// </summary>
        int FilterMaxItem { get; set; }

        /// <summary>
        /// The filter settings here (location, maximum items, mode, variable resolution) are
        /// separate properties; code running a filter has to read each one itself, since the
        /// interface offers no combined filter object.
        /// </summary>
        NavigationFilterMode FilterMode { get; set; }

        /// <summary>
        /// Do we keep secure filtering?
        /// </summary>
        /// <remarks>Secure filter is the same method as in the password list</remarks>
        bool FilterResolveVariables { get; set; }

        DefaultBoolean ForceLocalhostWithDynamicPort { get; set; }

        string GoogleAuthenticatorAccountNameOverride { get; set; }

        /// <summary>
        /// When showing the Progress bar while loading data sources will flush the update of the UI improving performance,
        /// may hide the animated version
        /// </summary>
        bool HideLoadingDataSourcesProgressBar { get; set; }

        bool IgnoreApplicationCertificateErrors { get; set; }

        /// <summary>
        /// In the new UI it's possible to use any filter in the Favorite tab. All filter could be disabled using this option.
        /// </summary>
        /// <remarks>
        /// Filter by tags will always be enabled, can't be changed
        /// </remarks>
        bool IgnoreFilterInFavoriteTab { get; set; }

        /// <summary>
        /// Each Include...InFilter flag switches one field or one entry kind in or out of
        /// filtering; they are independent bools, so any combination can be stored, including all
        /// of them false.
        /// </summary>
        bool IncludeAddressInFilter { get; set; }
        bool IncludeEmptyFolders { get; set; }
        bool IncludeAllVaultsInFilter { get; set; }
        bool IncludeCellInFilter { get; set; }
        bool IncludeCityInFilter { get; set; }
        bool IncludeCompanyInFilter { get; set; }
        bool IncludeContactNameInFilter { get; set; }
        bool IncludeContactReferenceInFilter { get; set; }
        bool IncludeContactsInFilter { get; set; }
        bool IncludeCountryInFilter { get; set; }
        bool IncludeCredentialsInFilter { get; set; }
        bool IncludeCustomerNumberInFilter { get; set; }
        bool IncludeCustomInFilter { get; set; }
        bool IncludeDataEntryInFilter { get; set; }
        bool IncludeDescriptionInFilter { get; set; }
        /// <summary>
        /// The ...AllVaults variants for description, URL and username are distinct from the plain
        /// flags of the same field, so a field can be searched in one scope and skipped in the
        /// other.
        /// </summary>
        bool IncludeDescriptionInFilterAllVaults { get; set; }
        bool IncludeDocumentsInFilter { get; set; }
        bool IncludeDomainInFilter { get; set; }
        bool IncludeEmailInFilter { get; set; }
        /// <summary>
        /// The Include...InReport flags interleaved here cover expired and expiring entries,
        /// passports, software renewals, warranties and status messages; despite the shared prefix
        /// they are separate from the filter flags, and the Notification...Days counts further down
        /// are separate ints again.
        /// </summary>
        bool IncludeExpiredEntryInReport { get; set; }
        bool IncludeExpiredPassportInReport { get; set; }
        bool IncludeExpiredSoftwareRenewalInReport { get; set; }
        bool IncludeExpiredWarrantyInReport { get; set; }
        bool IncludeExpiringEntryInReport { get; set; }
        bool IncludeExpiringPassportInReport { get; set; }
        bool IncludeExpiringSoftwareRenewalInReport { get; set; }
        bool IncludeExpiringWarrantyInReport { get; set; }
        bool IncludeFaxInFilter { get; set; }
        bool IncludeGroupContentInFilter { get; set; }

        /// <summary>
        /// For using filter by tabgroup
        /// </summary>
        /// <remarks>
        /// For when this filtering was split from obsolete directpassword management system. 
        /// This is legacy and any new filters are not going to check this flag.
        /// </remarks>
        bool IncludeGroupInFilter { get; set; }

        /// <summary>
        /// Is to filter by host from the password list
        /// </summary>
        bool IncludeHostFromPasswordList { get; set; }

        bool IncludeHostInFilter { get; set; }
        bool IncludeInformationDomainInFilter { get; set; }
        bool IncludeInformationIPInFilter { get; set; }
        bool IncludeInformationNotesInFilter { get; set; }
        bool IncludeInformationSiteInFilter { get; set; }
        bool IncludeInformationSoftwareInFilter { get; set; }
        bool IncludeInformationVersionInFilter { get; set; }
        bool IncludeKeywordInFilter { get; set; }
        bool IncludeMACAddressInFilter { get; set; }
        bool IncludeManufacturerInFilter { get; set; }
        bool IncludeModelInformationInFilter { get; set; }
        bool IncludeOnlyFavoriteOnlyInFilter { get; set; }
        bool IncludePhoneInFilter { get; set; }
        bool IncludePortInFilter { get; set; }
        bool IncludeAlternateHostInFilter { get; set; }
        bool IncludeSerialInFilter { get; set; }
        bool IncludeServiceTagInFilter { get; set; }
        bool IncludeSessionsInFilter { get; set; }
        bool IncludeSessionToolsInFilter { get; set; }
        bool IncludeShortcutsInFilter { get; set; }
        bool IncludeStateInFilter { get; set; }
        bool IncludeStatusMessageInFilter { get; set; }
        bool IncludeStatusMessageInReport { get; set; }
        /// <summary>
        /// IncludeSubConnectionsInFilter and IncludeSubConnectionsOnlyInFilter are two separate
        /// bools, and nothing in the contract prevents both from being true at once.
        /// </summary>
        bool IncludeSubConnectionsInFilter { get; set; }
        bool IncludeSubConnectionsOnlyInFilter { get; set; }
        bool IncludeSyncInFilter { get; set; }
        bool IncludeTabGroupInFilter { get; set; }
        bool IncludeTypeInFilter { get; set; }
        bool IncludeUrlInFilter { get; set; }
        bool IncludeUrlInFilterAllVaults { get; set; }
        bool IncludeUserNameInFilter { get; set; }
        bool IncludeUsernameInFilterAllVaults { get; set; }
        bool IncludeVPNInFilter { get; set; }
        bool IncludeWorkPhoneInFilter { get; set; }
        bool IncludeZipCodeInFilter { get; set; }

        /// <summary>
        /// An option object with a setter: callers may change the returned instance or assign a new
        /// one, and the type does not stop null from being assigned.
        /// </summary>
        InventoryOption Inventory { get; set; }

        /// <summary>
        /// These integration settings have getters only, so code holding just an IOption can read
        /// them but never change them; any writes go through the implementing type itself.
        /// </summary>
        TriStateBoolean KeePassFileChecking { get; }

        KeePassListPromptBehavior KeePassListPromptBehavior { get; }
        KeePassNameFilteringMode KeePassNameFilteringMode { get; }
        DefaultBoolean KeePassNameFilteringCaseSensitive { get; }
        bool KeePassUseCustomCredentials { get; }

        KeeperCacheMode KeeperCacheMode { get; set; }

        bool CyberArkKeepAuthenticatedSessionsAlive { get; set; }

        bool LegacyOnlineDriveApi { get; set; }

        LastPassTwoFactorAuthenticationTrustMode LastPassTwoFactorTrustMode { get; set; }

        LocalLogRecordType LocalLogRecord { get; set; }

        LogConnectionType LogConnection { get; set; }

        bool SaveViewPasswordMaskPasswordState { get; set; }
        ShortcutOverlayMode ShortcutOverlayMode { get; set; }
        SearchFieldLocation SearchFieldLocation { get; set; }
        int SELROVIAMaxItem { get; set; }
        /// <summary>
        /// Read-only, unlike SELROVIAMaxItem above, which callers can set.
        /// </summary>
        int SELROVIAPasswordPatternMaxItem { get; }
        /// <summary>The password generator's settings and its recent patterns.</summary>
        PasswordGeneratorSettings PasswordGenerator { get; }

        /// <summary>
        /// The bool turns the warning on and MultiOpenConnectionWarningCount below holds its
        /// threshold; the count is a separate property and stays stored while the bool is false.
        /// </summary>
        bool MultiOpenConnectionWarning { get; set; }

        /// <summary>
        /// How many connection open simultaneously can be open without a warning message
        /// </summary>
        int MultiOpenConnectionWarningCount { get; set; }

        /// <summary>
        /// Read-only through the interface; it reports a state held by the implementer that callers
        /// cannot change through this contract.
        /// </summary>
        bool NoInternetConnection { get; }

        bool NotificationDontShowExpiredAfter { get; set; }
        /// <summary>
        /// A count that pairs with the bool just above; both are independent properties, so the
        /// count can be stored while the bool is false.
        /// </summary>
        int NotificationDontShowExpiredAfterCount { get; set; }
        int NotificationExpiringDays { get; set; }
        int NotificationExpiringPassportDays { get; set; }
        int NotificationExpiringSoftwareRenewalDays { get; set; }
        int NotificationExpiringWarrantyDays { get; set; }
        int NotificationTodoDueDays { get; set; }

        OfflineEngineType OfflineEngineType { get; set; }

        /// <summary>
        /// Password used to encrypt the offline database cache
        /// </summary>
        System.Security.SecureString OfflinePassword { get; set; }

        OfflineSecurity OfflineSecurity { get; set; }

        /// <summary>
        /// A List with a setter, so callers can both replace the list and change it in place; the
        /// type does not prevent null from being assigned.
        /// </summary>
        List<PasswordConfiguration> PasswordConfigurationTemplates { get; set; }

        /// <summary>
        /// How the method to Ping a connection
        /// </summary>
        PingConnectionMethod PingConnectionMethod { get; set; }

        /// <summary>
        /// Ping settings are split across several members: the method above, this timeout, and
        /// PingContinuousWaitTime and PingBeforeLoadFromInventory near the end, all stored
        /// separately.
        /// </summary>
        int PingTimeout { get; set; }

        /// <summary>
        /// During playlist execution, should we issue a prompt to warn about how many connections will be open.
        /// </summary>
        bool PlayListDisableCountWarningOnOpen { get; set; }

        /// <summary>
        /// Only for the private vault. This is the old bahavior pre-16.0
        /// </summary>
        bool PromptForCredentialsOnEmptyPrivateVaultSearchResult { get; set; }
        bool PromptForOfflineAccess { get; set; }
        bool PromptOnboardingOnStartUp { get; set; }
        string RDMOUrl { get; set; }
        string RDMOUserName { get; set; }
        AuthentificationLevel RDPAuthenticationLevel { get; set; }
        ConnectionDisplayMode RDPDisplayMode { get; set; }
        /// <summary>
        /// The same DisplayMonitor type appears again as DefaultDisplayMonitor further down; the
        /// two are separate properties.
        /// </summary>
        DisplayMonitor RDPDisplayMonitor { get; set; }
        bool RDPOpenPromptCredentialHandleByHost { get; set; }
        bool RedirectLicenseToStaging { get; set; }
        bool RibbonExpanded { get; set; }

        /// <summary>
        /// Is a collection of SearchItemParameters from an advanced search ran previously by the end-user.
        /// </summary>
        List<SearchItemParameters> SavedSearchItemParametersList { get; }
        /// <summary>
        /// This is the legacy option
        /// </summary>
        SearchItemParameters[] SavedSearchItemParametersArray { get; }

        bool SearchBasedOnSelectionFilter { get; set; }

        /// <summary>
        /// Only in the private vault and basically only if SearchForSimilar is true. This is the new behavior post-16.0
        /// </summary>
        bool SearchForSimilarCredentialsOnEmptyPrivateVaultSearchResult { get; set; }

        SecretServerVersion SecretServerVersion { get; set; }

        /// <summary>
        /// Qualify whether to consider the SecureNote's 'PlainTextContents' as HTML on render.
        /// Old Behavior will be to not render as HTML, which would require the 'HTML' Checkbox to toggle between'PlainTextContents'
        /// and 'FormattedPlainTextContents'. Checking this option will consider 'PlainTextContents' as HTML and omit
        /// the 'HTML' Checkbox, because it is already set to always be rendered as HTML.
        /// </summary>
        bool SecureNoteRenderHtmlInPlaintext { get; set; }

        int SessionLoggingSSHVerboseLevel { get; set; }
        ScreenSize SessionRecordingResolution { get; set; }
        /// <summary>
        /// Uses the same ScreenSize type as SessionRecordingResolution above; RDPCustomWidth and
        /// RDPCustomHeight further down are separate ints that this property does not set.
        /// </summary>
        ScreenSize RDPDisplaySize { get; set; }
        DefaultBoolean UseLegacyRDPEngine { get; set; }
        TerminalCopyMode TerminalCopyMode { get; set; }
        TerminalApplication TerminalApplication { get; set; }
        MappedShortcut[] RDPMappedShortcutsArray { get; set; }
        bool ShareUsageData { get; set; }
        DefaultBoolean SFTPPreserveTimestamps { get; set; }
        DefaultBoolean TerminalCommandPaletteAvailability { get; set; }
        bool ShowDataSourceNameInTreeView { get; set; }
        bool ShowDeprecatedDataSource { get; set; }
        bool ShowDeprecatedEntry { get; set; }
        bool ShowFavoriteInConnectionList { get; set; }
        bool ShowRepositoryImageInTreeView { get; set; }
        bool ShowSubTemplateInAddEntry { get; set; }
        bool ShowTabsOnUndockedWindows { get; set; }
        bool ShowTreeViewGroupLast { get; set; }
        int StartupDelay { get; set; }

        /// <summary>
        /// Get-only, so the list itself cannot be replaced through the interface, but
        /// SortableBindingList is a mutable collection, so callers can still add or remove
        /// templates.
        /// </summary>
        SortableBindingList<Connection> Templates { get; }


        ViewMode StartupViewMode { get; set; }
        TerminalOption Terminal { get; set; }

        TodoFilterOption TodoFilterOption { get; set; }
        int TodoRefreshDelay { get; set; }
        bool UseBoldFontInTreeView { get; set; }
        bool UseLegacyFavorites { get; set; }
        bool UseClassicDashboardOverview { get; set; }
        /// <summary>
        /// Like the other ...Array members, it is replaced whole through its setter; it can be
        /// assigned null or an empty array.
        /// </summary>
        OptionVariable[] VariablesArray { get; set; }

        /// <summary>
        /// Used at Recording
        /// </summary>
        int VideoQuality { get; set; }

        bool UseDefaultRegistration { get; set; }
        bool UseDefaultSort { get; set; }
        UsageProfile UsageProfile { get; set; }
        bool UseZipCryptoCompression { get; set; }
        int VirtualMachineThumbnailHeight { get; set; }
        int VirtualMachineThumbnailWidth { get; set; }
        bool WakeOnLanAutoCloseMessage { get; set; }
        int WakeOnLanAutoCloseMessageSeconds { get; set; }
        int ConnectWhenAvailableSeconds { get; set; }
        /// <summary>
        /// A plain int, so values outside the valid port range 0 to 65535 are not rejected by the
        /// type itself.
        /// </summary>
        int WakeOnLanPort { get; set; }

        bool WebBrowserScriptErrorsSuppressed { get; set; }
        /// <summary>
        /// When to use a private session for web browser session
        /// </summary>
        WebPrivateSessionMode WebPrivateSessionMode { get; set; }

        bool TreeViewHideArchivedEntries { get; set; }
        bool TreeViewHideDisabledEntries { get; set; }
        bool TreeViewHideExpiredEntries { get; set; }
        Managers.WebBrowserExtensionMode WebBrowserExtensionMode { get; set; }
        LinuxFormWindowState MainWindowState { get; set; }
        int PamAutoCheckIn { get; set; }

        /// <summary>
        /// Tokens are added with a user and a token; the remove method further down takes only the
        /// user, and the get-all method returns bare strings without their users. What happens when
        /// a user already has a token is left to the implementer.
        /// </summary>
        void AddLucidRefreshToken(string user, string refreshtoken);

        bool AutoFocusDashboard { get; set; }
        bool AutoFocusItemOnTabSelect { get; set; }
        bool AutoFocusTabContentOnSelect { get; set; }
        bool AutoLockOnIdle { get; set; }
        bool AutoLockOnMinimize { get; set; }
        /// <summary>
        /// A timeout value kept apart from the AutoLockOnIdle and AutoLockOnMinimize switches just
        /// above; it is stored even while both switches are false.
        /// </summary>
        int AutoLockTimeOut { get; set; }
        /// <summary>
        /// A SecureString setting, like OfflinePassword above; the interface hands out the object
        /// itself, so code that disposes it affects every other reader of the option.
        /// </summary>
        System.Security.SecureString ApplicationPassword { get; set; }
        bool CheckForUpdateAtStartup { get; set; }
        bool ClearQuickConnectOnExit { get; set; }
        CloseAllConnectionAction CloseAllConnectionAction { get; set; }
        DefaultBoolean DefaultConnectionTabVisibility { get; set; }
        DisplayMonitor DefaultDisplayMonitor { get; set; }
        bool DisableAutoUpdate { get; set; }
        bool DisableLogoffConfirmationMessage { get; set; }
        bool DisableRibbonMac { get; set; }
        bool DisableSmartAutoExpandFilter { get; set; }
        /// <summary>
        /// A plain int port, separate from the DisableHttpLinker flag near the top; the type does
        /// not limit it to the valid port range.
        /// </summary>
        int HttpBrowserLinkerRDMPort { get; set; }
        /// <summary>
        /// Minimum size values are plain ints with no relation enforced between them or to the
        /// current window size.
        /// </summary>
        int MainFormMinimalHeight { get; set; }
        int MainFormMinimalWidth { get; set; }
        MainWindowCloseButtonBehavior MainWindowCloseButtonBehavior { get; set; }
        DataSourceLocation NavigationTabLocation { get; set; }
        NavigationToggleLocation NavigationToggleLocation { get; set; }
        WindowUIStyle Style { get; set; }
        bool PromptDataSourceOnStartUp { get; set; }
        /// <summary>
        /// Hosts typed in the quick connect box, most recent first; cleared in place.
        /// </summary>
        List<string> QuickConnect { get; }
        RDPLogOffMethod RDPLogOffMethod { get; set; }
        bool RDMOAutomaticSignIn { get; set; }
        bool RefreshBeforeEdit { get; set; }
        /// <summary>
        /// Password Manager Pro's server is reached by its resolved IP address rather than its host name
        /// </summary>
        bool ResolvePMProURLIntoIPAddress { get; set; }
        string RegistrationEmail { get; set; }
        string RegistrationName { get; set; }
        string RegistrationSerial { get; set; }
        bool ShowDashboardSectionPane { get; set; }
        bool ShowGroupInTabTitle { get; set; }
        bool ShowSessionSectionPane { get; set; }
        StartupFormState StartupFormState { get; set; }
        bool SupportsAutomaticGraphicsSwitching { get; set; }
        UIElementVisibility TaskbarVisibility { get; set; }
        UIElementVisibility TrayiconVisibility { get; set; }
        bool AlwaysRestoreWhenOpeningExternal { get; set; }
        bool ShowCredentialInTrayIcon { get; set; }
        bool ShowOnlyFavoriteInTrayIcon { get; set; }
        /// <summary>
        /// Each Trayicon...Include flag adds one group of items to the tray menu independently, and
        /// TrayiconVisibility above is a separate enum setting; the contract does not tie the flags
        /// to it.
        /// </summary>
        bool TrayiconIncludeDataSources { get; set; }
        bool TrayiconIncludeMaximize { get; set; }
        bool TrayiconIncludeOpenedSessions { get; set; }
        bool TrayiconIncludePlayList { get; set; }
        bool TrayiconIncludeQuickConnect { get; set; }
        bool TrayiconIncludeRestore { get; set; }
        bool TrayiconIncludeSELROVIA { get; set; }
        bool TrayiconIncludeSessions { get; set; }
        bool TrayiconIncludeVaults { get; set; }
        bool ContextMenuIncludeFavorite { get; set; }
        bool ContextMenuIncludePlayList { get; set; }
        bool ContextMenuIncludeProperties { get; set; }
        bool DisableLockFileMenu { get; set; }
        bool UseOldEditContextMenu { get; set; }
        string TrueKeyDeviceID { get; set; }
        string TrueKeyDeviceToken { get; set; }
        bool UseOverlappingNavigation { get; set; }
        bool WebViewHardwareAcceleration { get; set; }
        bool BoldSelectedTab { get; set; }
        bool GetFileIconsFromTheirApparentType { get; set; }
        int TabMaxWidth { get; set; }

        /// <summary>
        /// A lookup by string id; the signature does not say what comes back for an unknown, empty
        /// or null id, so callers must not assume a non-null result.
        /// </summary>
        OptionSessionTool FindSessionTool(string id);
        /// <summary>
        /// Gets the list of refresh tokens for this option
        /// </summary>
        List<string> GetAllLucidRefreshTokens();

        /// <summary>
        /// Takes a safe name and answers whether it belongs to an exclusion set held by the
        /// implementer; IsExludedType below does the same for an id.
        /// </summary>
        bool IsCyberArkExcludedSafe(string safe);
        bool IsDebugLevel(DebugLevel level);
        bool IsExludedType(string id);
        bool IsProfilerLevel(ProfilerLevel level);
        void RemoveLucidRefreshToken(string user);

        // Options the Option class holds and the front end reads through this interface.
        string QuickConnectType { get; set; }
        string QuickConnectGatewayID { get; set; }
        bool ShowTopSectionPane { get; set; }
        bool AutoCloseTabOnDisconnect { get; set; }
        string LocalLogVersion { get; set; }
        bool ShowStatusBar { get; set; }
        bool HideUsernameLabel { get; set; }
        string RDPKeyboardLayout { get; set; }

        /// <summary>The Mac keyboard's physical layout (ANSI or ISO), for the RDP key codes.</summary>
        KeyboardType KeyboardType { get; set; }
        bool RDPLogOffWhenDisconnecting { get; set; }
        ApplicationIntegrationMode RDPApplicationIntegrationMode { get; set; }
        bool HideVersionLabel { get; set; }
        bool HideEntryCountLabel { get; set; }
        bool CheckOpenedConnectionOnClose { get; set; }
        bool NetworkScanEditImported { get; set; }
        /// <summary>
        /// Some local-log filter values come with a ...Used flag (version, message, date), so a
        /// stored value can be kept while its filter is off; the info, error and silent-error
        /// members are Used flags with no value of their own.
        /// </summary>
        bool LocalLogVersionUsed { get; set; }
        bool LocalLogMessageUsed { get; set; }
        string LocalLogMessage { get; set; }
        bool LocalLogInfoUsed { get; set; }
        bool LocalLogErrorUsed { get; set; }
        bool LocalLogErrorSilentUsed { get; set; }
        bool LocalLogDateUsed { get; set; }
        DateFilter LocalLogDateFilter { get; set; }
        DateFilter UserAccessDateFilter { get; set; }
        ConnectionLogGridDateKind UserAccessDateKind { get; set; }
        /// <summary>
        /// Nullable, so either end of the range can be left open; nothing here checks that the
        /// start date comes before the end date.
        /// </summary>
        DateTime? UserAccessStartDate { get; set; }
        DateTime? UserAccessEndDate { get; set; }
        string DownloadRecordingPath { get; set; }
        bool DisablePwnedCheck { get; set; }
        bool CheckCheckedOutConnectionOnClose { get; set; }
        bool AutoRefreshVMwareHostSystem { get; set; }
        /// <summary>
        /// One RenderingEngine setting per protocol (ARD, RDP and VNC), all of the same enum type
        /// but stored separately.
        /// </summary>
        RenderingEngine ARDRenderingEngine { get; set; }
        RenderingEngine RDPRenderingEngine { get; set; }
        RenderingEngine VNCRenderingEngine { get; set; }
        /// <summary>
        /// Terminal colour settings are plain strings, twenty in all: normal and bright variants of
        /// eight colours plus default and cursor foreground and background; their text format is
        /// not fixed by the type.
        /// </summary>
        string SSHTerminalColorNormalYellow { get; set; }
        /// <summary>The folder of the user's SSH keys (empty: the profile's .ssh folder).</summary>
        string SSHKeyPath { get; set; }
        /// <summary>The Cytenia command-line tool (empty: looked up in PATH).</summary>
        string CyteniaCLIPath { get; set; }
        string SSHTerminalColorNormalWhite { get; set; }
        string SSHTerminalColorDefaultForeground { get; set; }
        string SSHTerminalColorDefaultBackground { get; set; }
        string SSHTerminalColorCursorBackground { get; set; }
        string SSHTerminalColorCursorForeground { get; set; }
        string SSHTerminalColorNormalBlack { get; set; }
        string SSHTerminalColorBrightBlack { get; set; }
        string SSHTerminalColorNormalRed { get; set; }
        string SSHTerminalColorBrightRed { get; set; }
        string SSHTerminalColorNormalGreen { get; set; }
        string SSHTerminalColorBrightGreen { get; set; }
        string SSHTerminalColorBrightYellow { get; set; }
        string SSHTerminalColorNormalBlue { get; set; }
        string SSHTerminalColorBrightBlue { get; set; }
        string SSHTerminalColorNormalMagenta { get; set; }
        string SSHTerminalColorBrightMagenta { get; set; }
        string SSHTerminalColorNormalCyan { get; set; }
        string SSHTerminalColorBrightCyan { get; set; }
        string SSHTerminalColorBrightWhite { get; set; }
        /// <summary>
        /// The SSH algorithm settings are single strings, so any list of several algorithms has to
        /// be encoded within the text; the interface does not parse or check it.
        /// </summary>
        string SshAlgorithmCipherString { get; set; }
        string SshAlgorithmHostKeyString { get; set; }
        string SshAlgorithmKexString { get; set; }
        string SshAlgorithmMacString { get; set; }
        /// <summary>
        /// Update checking is spread over several members: this type, CheckForUpdateAtStartup,
        /// DisableAutoUpdate and CheckForUpdateVersionToSkip near the end, all set independently.
        /// </summary>
        AutoUpdateType CheckForUpdateType { get; set; }
        VNCSelectDisplayMode DefaultVNCSelectDisplayMode { get; set; }
        WebBrowserApplication DefaultWebBrowserApplication { get; set; }
        RDPClientOptions DefaultRDPClientOptions { get; set; }
        bool DisableMenuBarAccelKey { get; set; }
        bool DontShowVaultContentTypeSelection { get; set; }
        DuoCapability DuoAutoCapability { get; set; }
        FreeRDPCodecLevel FreeRDPCodecLevel { get; set; }
        FreeRDPGatewayTransport FreeRDPGatewayTransport { get; set; }
        bool IgnoreSystemProxy { get; set; }
        LinuxUITheme LinuxTheme { get; set; }
        bool NotificationDelayUseSystemDefault { get; set; }
        NotificationUrgency NotificationUrgency { get; set; }
        RDPAuthenticationPackage RDPAuthenticationPackage { get; set; }
        RDPLogOffMacroType RDPLogOffMacroType { get; set; }
        RDPScreenSizingMode RDPScreenSizingMode { get; set; }
        DefaultBoolean RDPOptimizeForRetinaDisplays { get; set; }
        DefaultBoolean RDPSendInputAsUnicode { get; set; }
        SspiModuleType RDPSspiModuleType { get; set; }
        int RDPTcpAcknowledgementTimeout { get; set; }
        bool WindowsStyleTreeNavigation { get; set; }
        UILayoutOption UILayoutOption { get; set; }
        bool ReOpenLastDatasource { get; set; }
        bool RDPLogOffDisableOnMultipleSelection { get; set; }
        int RDPCustomWidth { get; set; }
        int RDPCustomHeight { get; set; }
        bool ProfilerShowByThread { get; set; }
        bool MinimizeOnClose { get; set; }
        int GroupDashboardDisplayMax { get; set; }
        bool GrabInput { get; set; }
        string DefaultScreenShotFolder { get; set; }
        bool ConfirmOnDragAndDropMove { get; set; }
        bool ConfirmExit { get; set; }
        bool AutoRefreshAwsVirtualMachines { get; set; }
        string ApplicationLogPath { get; set; }
        bool UseDefaultIgnoredKeyCombinations { get; set; }
        ApplicationShortcut[] ApplicationShortcuts { get; set; }
        IgnoredKeyCombination[] IgnoredKeyCombinations { get; set; }
        /// <summary>
        /// Get-only, unlike the settable IgnoredKeyCombinations just above; code that wants to
        /// change the ignored combinations has to assign that array or
        /// UseDefaultIgnoredKeyCombinations, since this one has no setter.
        /// </summary>
        IgnoredKeyCombination[] ResolvedIgnoredKeyCombinations { get; }
        ShortcutDefinition[] ShortcutDefinitions { get; set; }
        bool KeepDaldevelAccountLoggedIn { get; set; }
        RibbonStyle RibbonStyle { get; set; }
        RibbonTabType DefaultTabSelectedOnStart { get; set; }
        bool TrayiconIncludeExternalTools { get; set; }
        bool TrayiconIncludeAdhocRDP { get; set; }
        string SelectedNewEntryItem { get; set; }
        bool ReconnectOnDoubleClick { get; set; }
        bool PlayListConfirmationAtStartup { get; set; }
        /// <summary>
        /// A plain int kept apart from NotificationDelayUseSystemDefault above; both are stored,
        /// and the type allows a delay value while that flag is true.
        /// </summary>
        int NotificationDelay { get; set; }
        bool ForceFullReconnectWithRDPGateway { get; set; }
        ReconnectMode RDPReconnectMode { get; set; }
        bool DisableCustomImages { get; set; }
        bool AutoRefreshXenServerVirtualMachines { get; set; }
        bool AutoRefreshWaykDenMachines { get; set; }
        bool AutoRefreshTerminalSessions { get; set; }
        bool TeamViewerIsIDAutoFormated { get; set; }
        bool ShowWelcomePage { get; set; }
        bool QuickSearchLaunchOnEnter { get; set; }
        bool QuickSearchSearchEmbeddedTabs { get; set; }
        bool QuickSearchSearchInGlobalVault { get; set; }
        bool QuickSearchSearchInUserVault { get; set; }
        bool QuickSearchSearchVaultNames { get; set; }
        bool QuickSearchShowDetails { get; set; }
        bool QuickSearchUseSearchOperators { get; set; }
        bool ShowPingTimeStamps { get; set; }
        int ScreenshotJpegQuality { get; set; }
        bool RedirectStoreToStaging { get; set; }
        bool RDPEnableExternalSessionCertificateValidation { get; set; }
        bool RDPDisableExternalSessionPasswordAutoFill { get; set; }
        bool PreResolveHostname { get; set; }
        PowerShellExecutionMode PowerShellExecutionMode { get; set; }
        int PingContinuousWaitTime { get; set; }
        bool PingBeforeLoadFromInventory { get; set; }
        bool FindRDPGatewayInWindowsVault { get; set; }
        bool ExpandSelectionTreeView { get; set; }
        bool DisableEmbeddedRDPErrorMessage { get; set; }
        string CheckForUpdateVersionToSkip { get; set; }
        bool AutoGoOfflineOnNetworkChange { get; set; }
        CommonUITheme CommonUITheme { get; set; }
        bool ProfilerIncludeTimestamp { get; set; }
        bool HideRootAdministrationPanel { get; set; }
        ItemTypeEnum SelectedNewEntryNode { get; set; }
        SessionRecordingVisualIndicatorMode SessionRecordingVisualIndicatorMode { get; set; }
        GroupDashboardDisplayMode GroupDashboardDisplayMode { get; set; }
        ConnectionLogGridDateKind FreConnectionLogListGridDateKind { get; set; }
        DateFilter LogConnectionDateFilter { get; set; }
        /// <summary>
        /// Pairs with the date filter just above; both are independent properties, so a filter
        /// value is kept even when the get-all flag is true.
        /// </summary>
        bool LogConnectionDateFilterGetAll { get; set; }
        bool ShowLiveSession { get; set; }
        bool ShowHeaderTreeView { get; set; }
        DisconnectedTabBehavior DisconnectedTabBehavior { get; set; }
        DefaultEntryAction DefaultSessionAction { get; set; }
        DefaultEntryAction DefaultContactAction { get; set; }
        DefaultEntryAction DefaultDocumentAction { get; set; }
        DefaultEntryAction DefaultSynchronizerAction { get; set; }
        DefaultEntryAction DefaultVPNAction { get; set; }
        DefaultEntryAction DefaultMacroAction { get; set; }
        DefaultEntryAction DefaultDataEntryAction { get; set; }
        /// <summary>
        /// A lone bool at the end of the list; like every setting here, adding or renaming one
        /// means updating each class that implements this interface.
        /// </summary>
        bool CheckForServerAvailability { get; set; }
    }
}
