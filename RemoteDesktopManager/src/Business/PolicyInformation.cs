/*
 * Holds the administrator policy settings as a flat, XML-serializable set of public properties.
 * Most are booleans that turn a feature off or force a behaviour, a few are integers read as
 * thresholds or as one-of-three choices, and one is a folder path string. The using alias makes
 * every Description attribute below resolve to PolicyDefinitionAttribute instead of the
 * System.ComponentModel type of the same name. OfflineMode is the only computed member, and it
 * derives one value from three of the flags. There is no validation and no required call order:
 * callers set properties freely and read OfflineMode whenever they need it.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using DescriptionAttribute = Daldevel.RemoteDesktopManager.Business.PolicyDefinitionAttribute;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// These are administrator policy flags. Each one defaults to false, which means the feature
    /// stays enabled, and XmlSerializer omits a flag while it holds that default.
    /// </summary>
    [Serializable]
    public class PolicyInformation
    {
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor. A new instance has every bool
		/// false and every int 0, and the SQLite folder initializer sets an empty string, so all
		/// properties equal their DefaultValue and a fresh instance serializes with no property
		/// elements at all.
		/// </summary>
		public PolicyInformation()
		{
		}

		/// <summary>
		/// Background synchronisation of all vaults: 1 on, 2 off, any other value leaves it to the data source
		/// setting (AllowSyncAllVaults).
		/// </summary>
		[DefaultValue(0)]
		public int AllowSyncAllVaultsBackground { get; set; }

		/// <summary>
		/// The Description attribute used here takes a text, a category and two booleans. It is not
		/// the single-argument System.ComponentModel form.
		/// </summary>
		[Description("Force the user to always be prompted for the passphrase while connecting to data source that is protected by a Shared Passphrase Security Provider", "Security", true, true)]
        [DefaultValue(false)]
        public bool AlwaysPromptForPassphrase { get; set; }

        /// <summary>
        /// The enforced default password template applies in the password generator tool too, even when it
        /// is opened from an entry.
        /// </summary>
        [DefaultValue(false)]
        public bool ApplyForcedPasswordTemplateInPasswordGeneratorTool { get; set; }

        /// <summary>
        /// This flag, like the four bare flags around it and the first two properties of the class,
        /// has a DefaultValue but no Description attribute, so it carries no policy text or
        /// category.
        /// </summary>
        [DefaultValue(false)]
        public bool DashboardHideAllRecordingsPanels { get; set; }

        [DefaultValue(false)]
        public bool DisableAddOnEntries { get; set; }
        
		/// <summary>
		/// The order of the DefaultValue and Description attributes varies from member to member
		/// throughout the class and has no effect on behaviour.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the About menu", "UI", true, true)]
        public bool DisableAbout{ get; set; }
        
		/// <summary>
		/// This is one of the members whose third Description argument is false instead of true. It
		/// is independent of DisableAddOnEntries and DisableToolsAddOnManager, and setting it
		/// changes neither of them.
		/// </summary>
		[DefaultValue(false)]
        [Description("Disable the add-on creation and the Add-on Manager", "Sessions", false, true)]
        public bool DisableAddOn { get; set; }
        
		/// <summary>
		/// Nothing in this class links this flag to DisableToolsMenu. Each one keeps its own value.
		/// </summary>
		[Description("Disable all the local application tools like the Event Viewer or IIS", "UI", false, true)]
        [DefaultValue(false)]
        public bool DisableApplicationTools { get; set; }
        
		/// <summary>
		/// This flag and DisableUpdate are separate flags. Setting one leaves the other at whatever
		/// value it already holds.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the application automatic update check", "General", true, true)]
        public bool DisableAutoUpdate { get; set; }
        
		/// <summary>
		/// This flag decides OfflineMode by itself. For example, with DisableCaching false and
		/// DisableOffline true the result is Cache, but once DisableCaching is also true the result
		/// is Disabled, whatever the other two flags hold.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable caching", "Security", true, true)]
		public bool DisableCaching { get; set; }
        
		[DefaultValue(false)]
        [Description("Disable the custom image edition in the session configuration", "Sessions", true, true)]
        public bool DisableCustomImage { get; set; }
        
		/// <summary>
		/// The Description text here names the connection list, but the category it passes is UI,
		/// as with most of the menu-related flags.
		/// </summary>
		[DefaultValue(false)]
        [Description("Disable drag and drop in the connection list", "UI", false, true)]
        public bool DisableDragAndDrop { get; set; }
        
		[DefaultValue(false)]
        [Description("Disable the menu File->Data Sources", "UI", true, true)]
        public bool DisableFileDataSources { get; set; }
        
		[DefaultValue(false)]
        [Description("Disable the menu File->Options", "UI", true, true)]
        public bool DisableFileOptions { get; set; }

		[Description("Disable import and export options", "UI", true, true)]
		[DefaultValue(false)]
		public bool DisableImportExportOptions { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable import in private vault", "Sessions", true, true)]
        public bool DisableImportInPrivateVault { get; set; }
        
		/// <summary>
		/// My Personal Credentials, the personal private key and the privileged account each have
		/// their own flag, so disabling one leaves the others as they are.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable My Personal Credentials", "Security", true, true)]
        public bool DisableMyPersonalCredentials { get; set; }

        [DefaultValue(false)]
        public bool DisableMyPersonalPrivateKey { get; set; }

        [DefaultValue(false)]
        public bool DisableMyPrivilegedAccount { get; set; }

        [DefaultValue(false)]
        public bool DisableQuickConnect { get; set; }

		/// <summary>
		/// DisableMyAccountSettings, DisableRevealPasswordInMyAccountSettings and
		/// ForceLocalMyAccountSettings are three independent flags, and none of them sets another.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable My Account Settings", "Security", true, true)]
        public bool DisableMyAccountSettings { get; set; }
        
		/// <summary>
		/// DisableOffline, DisableCaching and DisableReadWriteOffline all feed OfflineMode, so
		/// check its precedence before changing any of them.
		/// </summary>
		[Description("Disable offline", "Security", true, true)]
		[DefaultValue(false)]
		public bool DisableOffline { get; set; }

		/// <summary>
		/// This flag sits in the UI category, while the other account and credential flags nearby
		/// use Security.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the Daldevel Cloud usage", "UI", true, true)]
        public bool DisableOnlineAccount { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable open with parameter", "UI", true, true)]
        public bool DisableOpenWithParameters { get; set; }
        
		[Description("Disable password generator", "Security", true, true)]
		[DefaultValue(false)]
		public bool DisablePasswordGenerator { get; set; }

		[DefaultValue(false)]
        [Description("Disable the override hard drive specific settings for RDP entries", "Security", false, true)]
		public bool DisableRDPHardDrivesSpecificSettings { get; set; }
        
		/// <summary>
		/// This flag changes OfflineMode only when both DisableCaching and DisableOffline are
		/// false. With it as the only true flag of the three, OfflineMode returns ReadOnly.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable read/write offline", "Security", true, true)]
        public bool DisableReadWriteOffline { get; set; }
        
		/// <summary>
		/// This flag is separate from ForceHidePasswordForAdministrators further down, and neither
		/// one sets the other.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the reveal password", "Sessions", true, true)]
        public bool DisableRevealPassword { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the reveal password in My Account Settings", "Security", true, true)]
        public bool DisableRevealPasswordInMyAccountSettings { get; set; }
        
		[DefaultValue(false)]
		[Description("Force My Account Settings to be saved locally", "Security", true, true)]
        public bool ForceLocalMyAccountSettings { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the export of the user vault", "Security", true, true)]
        public bool DisableUserVaultExport { get; set; }
        
		/// <summary>
		/// Each Tools menu entry from here to the Translation Manager flag has its own flag.
		/// DisableToolsMenu does not set these flags, and they do not set it.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the the Add-On Manager in the Tools menu", "UI", true, true)]
        public bool DisableToolsAddOnManager { get; set; }

		[DefaultValue(false)]
        [Description("Disable the the Chocolatey Console in the Tools menu", "UI", true, true)]
		public bool DisableToolsChocolateyConsole { get; set; }

		[DefaultValue(false)]
        [Description("Disable the the Daldevel Proxy Console in the Tools menu", "UI", true, true)]
		public bool DisableToolsDaldevelProxyConsole { get; set; }

		[DefaultValue(false)]
        [Description("Disable the the Daldevel Server Console in the Tools menu", "UI", true, true)]
		public bool DisableToolsDaldevelServerConsole { get; set; }

		/// <summary>
		/// The Force prefix here means the flag imposes a behaviour when true. It still defaults to
		/// false like the Disable flags.
		/// </summary>
		[DefaultValue(false)]
		[Description("Force the use of the system proxy", "General", true, true)]
		public bool ForceSystemProxy { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the the Extension Manager in the Tools menu", "UI", true, true)]
		public bool DisableToolsExtensionManager { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the the Local RDP/RemoteApp Manager in the Tools menu", "UI", true, true)]
		public bool DisableToolsLocalRDPRemoteAppManager { get; set; }
        
		[Description("Disable the the Macro/Script/Tool Manager in the Tools menu", "UI", true, true)]
		[DefaultValue(false)]
		public bool DisableToolsMacroScriptToolManager { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the Tools ribbon tab and menu", "UI", true, true)]
        public bool DisableToolsMenu { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the the Open New Remote Desktop option in the Tools menu", "UI", true, true)]
        public bool DisableToolsOpenNewRemoteDesktop { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the the Powershell RDM Cmdlet in the Tools menu", "UI", true, true)]
        public bool DisableToolsPowershellRDMCmdlet { get; set; }
        
		[Description("Disable the the RDM Agent in the Tools menu", "UI", true, true)]
		[DefaultValue(false)]
		public bool DisableToolsRDMAgent { get; set; }
        
		[Description("Disable the the Translation Manager in the Tools menu", "UI", true, true)]
		[DefaultValue(false)]
		public bool DisableToolsTranslationManager { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the Top Pane (Ribbon/Menubar)", "UI", true, true)]
        public bool DisableTopPane { get; set; }

		[Description("Disable the application's update menus", "General", true, true)]
		[DefaultValue(false)]
		public bool DisableUpdate { get; set; }

		[Description("Disable the product registration links", "General", true, true)]
		[DefaultValue(false)]
		public bool DisableRegisterProduct { get; set; }

		/// <summary>
		/// The four ForceRefresh flags each cover a single action (copy, edit, open, view
		/// password), so enabling one leaves the other three actions unaffected.
		/// </summary>
		[Description("Refresh an entry from the data source before copying from it", "Sessions", true, true)]
		[DefaultValue(false)]
		public bool ForceRefreshBeforeCopyFromEntry { get; set; }

		[Description("Refresh an entry from the data source before editing it", "Sessions", true, true)]
		[DefaultValue(false)]
		public bool ForceRefreshBeforeEditEntry { get; set; }

		[Description("Refresh an entry from the data source before opening it", "Sessions", true, true)]
		[DefaultValue(false)]
		public bool ForceRefreshBeforeExecuteEntry { get; set; }

		[Description("Refresh an entry from the data source before viewing its password", "Sessions", true, true)]
		[DefaultValue(false)]
		public bool ForceRefreshBeforeViewPassword { get; set; }

		[Description("Disable the website credential auto fill after delay", "Security", true, true)]
		[DefaultValue(false)]
		public bool DisableWebsiteCredentialAutoFillAfterDelay { get; set; }

		/// <summary>
		/// DisableX64 and DisableX86 are independent flags, and nothing in this class stops both
		/// from being set at once.
		/// </summary>
		[Description("Disable the x64 edition of the application", "General", false, true)]
		[DefaultValue(false)]
		public bool DisableX64 { get; set; }
        
		[DefaultValue(false)]
		[Description("Disable the x86 edition of the application", "General", false, true)]
        public bool DisableX86 { get; set; }

		/// <summary>
		/// This is one of the few flags that grants a capability when true rather than removing
		/// one.
		/// </summary>
		[DefaultValue(false)]
		[Description("Allow the user to connect even after the entry has expired", "Sessions", false, true)]
		public bool EnableConnectionAfterExpiration { get; set; }

		[DefaultValue(false)]
		[Description("Force merging of the credential list with sessions", "UI", false, true)]
		public bool EnableMergeCredentialListWithSessions { get; set; }

		[DefaultValue(false)]
		[Description("Force merging of the session tool list with sessions", "UI", false, true)]
		public bool EnableMergeSessionToolListWithSessions { get; set; }
        
		/// <summary>
		/// ForceDefaultConfigurationLoading is a plain flag. This class does not read or locate the
		/// default.cfg file itself.
		/// </summary>
		[Description("Force the loading of the default.cfg file", "General", true, true)]
		[DefaultValue(false)]
		public bool ForceDefaultConfigurationLoading { get; set; }
        
		/// <summary>
		/// ForceLogin and AlwaysPromptForPassphrase are separate flags in the Security category,
		/// and neither one sets the other.
		/// </summary>
		[DefaultValue(false)]
        [Description("Force the user to always be prompted for his credentials when launching the application", "Security", true, true)]
        public bool ForceLogin { get; set; }

        /// <summary>
        /// OfflineMode is derived and read-only. The most restrictive flag wins, in the order
        /// DisableCaching, DisableOffline, DisableReadWriteOffline. With DisableOffline and
        /// DisableReadWriteOffline both true, the result is Cache. With all three false, it is
        /// ReadWrite. Having only a getter, it plays no part in XML serialization.
        /// </summary>
        public OfflineMode OfflineMode
        {
            // The getter reads the three flags on each call and stores nothing, so it always
            // reflects their current values. The full namespace on each return value makes clear
            // that the enum is meant and not this property of the same name.
            get
            {
                // Keep this order. Testing DisableReadWriteOffline first would report ReadOnly
                // when caching is disabled entirely.
                if (this.DisableCaching)
                    return Daldevel.RemoteDesktopManager.OfflineMode.Disabled;
                else if (this.DisableOffline)
                    return Daldevel.RemoteDesktopManager.OfflineMode.Cache;
                else if (this.DisableReadWriteOffline)
                    return Daldevel.RemoteDesktopManager.OfflineMode.ReadOnly;
                else
                    return Daldevel.RemoteDesktopManager.OfflineMode.ReadWrite;
            }
        }

        /// <summary>
        /// This flag restricts where credentials may be created. It does not affect credentials
        /// that already exist elsewhere.
        /// </summary>
        [DefaultValue(false)]
        [Description("Only allow the creation of credentials when inside the private vault", "Sessions", true, true)]
        public bool OnlyAllowCredentialsInPrivateVault { get; set; }

		/// <summary>
		/// For example, a value of 5 asks for confirmation when more than 5 sessions open at once.
		/// Only 0 defers to the user option. Negative values are not rejected here.
		/// </summary>
		[DefaultValue(0)]
		[Description("Confirm before opening more sessions at once than this count (0: the user option decides)", "Sessions", true, true)]
		public int ConfirmSessionsOpenOnCountGreaterThan { get; set; }

		/// <summary>
		/// This follows the same coding as AllowSyncAllVaultsBackground: 1 and 2 force a choice,
		/// and 0, negative values or any other number leave it to the user option.
		/// </summary>
		[DefaultValue(0)]
		[Description("Focus the tab of an item selected in the dashboard (1: never, 2: always, other: the user option decides)", "UI", true, true)]
		public int DashboardAutoFocusTabOnItemSelect { get; set; }

		/// <summary>
		/// This flag is in the Security category, unlike the dashboard and licence message flags
		/// that follow, which are in UI.
		/// </summary>
		[DefaultValue(false)]
		[Description("Disable the CyberArk password retrieval", "Security", true, true)]
		public bool DisableCyberArkPasswordRetrieval { get; set; }

		[DefaultValue(false)]
		[Description("Disable the execution of scripts in a terminal", "Sessions", true, true)]
		public bool DisableExecuteScriptsViaTerminal { get; set; }

		[DefaultValue(false)]
		[Description("Disable the global vault in the user vault", "Security", true, true)]
		public bool DisableGlobalVaultInUserVault { get; set; }

		[DefaultValue(false)]
		[Description("Disable the licence expiration message", "UI", true, true)]
		public bool DisableLicenseExpirationMessage { get; set; }

		[DefaultValue(false)]
		[Description("Disable the send message buttons in the dashboard", "UI", true, true)]
		public bool DisableSendMessageInDashboard { get; set; }

		[DefaultValue(false)]
		[Description("Disable the session recording", "Sessions", true, true)]
		public bool DisableSessionRecording { get; set; }

		[DefaultValue(false)]
		[Description("Hide passwords from administrators too", "Security", true, true)]
		public bool ForceHidePasswordForAdministrators { get; set; }

		[DefaultValue(false)]
		[Description("Force the migration of the user specific settings", "General", true, true)]
		public bool ForceUserSpecificSettingsMigration { get; set; }

		/// <summary>
		/// For example, a value of 10 caps a single launch at 10 entries, while 0 removes the cap.
		/// The setter accepts any int, including negative values.
		/// </summary>
		[DefaultValue(0)]
		[Description("Limit the number of entries launched in a single action (0: no limit)", "Sessions", true, true)]
		public int LimitEntriesLaunchedInASingleAction { get; set; }

		/// <summary>
		/// The initializer makes the default the empty string rather than null, which matches
		/// DefaultValue(""), so an unset folder is left out of the XML.
		/// </summary>
		[DefaultValue("")]
		[Description("The default folder of new SQLite data sources", "General", true, true)]
		public string SQLiteDefaultLocation { get; set; } = string.Empty;
	}
}
