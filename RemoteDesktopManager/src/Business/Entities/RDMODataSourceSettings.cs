using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Data source settings for RDMO
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMODataSourceSettings
    {
        /// <summary>
        /// Stays non-null after construction because the RepositoryID setter replaces null with the
        /// empty GUID string.
        /// </summary>
        private string repositoryID;
        /// <summary>
        /// Readonly and created with the object, so ExcludedTypes and ShouldSerializeExcludedTypes
        /// never meet a null list.
        /// </summary>
        private readonly List<string> excludedTypes = new List<string>();

        /// <summary>
        /// Data-source policy settings sent to clients; the constructor sets runtime values to
        /// match the DefaultValue attributes.
        /// </summary>
        public RDMODataSourceSettings()
        {
            // The two cache IDs start empty to match their empty-string DefaultValue, so an unset
            // ID is not written to the XML.
            ConnectionCacheID = string.Empty;
            IntelligentCacheID = string.Empty;
            // The empty GUID string equals the DefaultValue literal on RepositoryID, so an
            // unassigned repository is omitted from the XML.
            RepositoryID = Guid.Empty.ToString();
            // Runs after the ID fields are set and assigns the defaults that differ from a CLR
            // zero or false value.
            InitializeDefaults();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access android PVM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access android PVM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessAndroidPVM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access android RDM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access android RDM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessAndroidRDM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access i os PVM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access i os PVM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessIOSPVM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access i os RDM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access i os RDM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessIOSRDM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access mac PVM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access mac PVM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessMacPVM { get; set; }

        public string[] DefaultTags { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access mac RDM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access mac RDM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessMacRDM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access windows PVM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access windows PVM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessWindowsPVM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow access windows RDM].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow access windows RDM]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAccessWindowsRDM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow attachments].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow attachments]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowAttachments { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow clipboard password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow clipboard password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowClipboardPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow connection logs].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow connection logs]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowConnectionLogs { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow connection states].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow connection states]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowConnectionStates { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow credentials repository in personal vault].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow credentials repository in personal vault]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowCredentialRepositoryInPrivateVault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow database clean up].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow database clean up]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowDatabaseCleanUp { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow datasource domain variable].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow datasource domain variable]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowDatasourceDomainVariable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow datasource password variable].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow datasource password variable]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowDatasourcePasswordVariable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow datasource username variable].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow datasource username variable]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowDatasourceUsernameVariable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow local specific settings].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow local specific settings]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowLocalSpecificSettings { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow log comments editing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow log comments editing]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowLogCommentsEditing { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow offline caching].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow offline caching]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowOfflineCaching { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow offline edit].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow offline edit]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowOfflineEdit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow reveal password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow reveal password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowRevealPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow rights propagation by role].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow rights propagation by role]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowRightsPropagationByRole { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow send key password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow send key password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool AllowSendKeyPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow user specific settings].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow user specific settings]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool AllowUserSpecificSettings { get; set; }

        /// <summary>
        /// Gets or sets the automatic lock on idle.
        /// </summary>
        /// <value>
        /// The automatic lock on idle.
        /// </value>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean AutoLockOnIdle { get; set; }

        /// <summary>
        /// Gets or sets the automatic lock on minimize.
        /// </summary>
        /// <value>
        /// The automatic lock on minimize.
        /// </value>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean AutoLockOnMinimize { get; set; }

        /// <summary>
        /// Gets or sets the automatic lock on standby.
        /// </summary>
        /// <value>
        /// The automatic lock on standby.
        /// </value>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean AutoLockOnStandby { get; set; }

        /// <summary>
        /// Gets or sets the automatic lock on windows lock.
        /// </summary>
        /// <value>
        /// The automatic lock on windows lock.
        /// </value>
        [DefaultValue(DefaultBoolean.Default)]
        public DefaultBoolean AutoLockOnWindowsLock { get; set; }

        /// <summary>
        /// Zero is the default and is then omitted from the XML; the unit is not stated here.
        /// </summary>
        [DefaultValue(0)]
        public int AutoLockTimeOut { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [check maximal version].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [check maximal version]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool CheckMaximalVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [check maximal version mac].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [check maximal version mac]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool CheckMaximalVersionMac { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [check minimal version].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [check minimal version]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool CheckMinimalVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [check minimal version mac].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [check minimal version mac]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool CheckMinimalVersionMac { get; set; }

        /// <summary>
        /// Gets or sets the connection unsafe password.
        /// </summary>
        /// <value>
        /// The connection unsafe password.
        /// </value>
        [DefaultValue("")]
        public string ConnectionUnsafePassword { get; set; }

        /// <summary>
        /// Gets or sets the DBID.
        /// </summary>
        /// <value>
        /// The DBID.
        /// </value>
        [DefaultValue("")]
        public string DBID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable automatic update].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable automatic update]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableAutoUpdate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable automatic update mac].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable automatic update mac]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableAutoUpdateMac { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable data source password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable data source password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableDataSourcePassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable drag and drop].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable drag and drop]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableDragAndDrop { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable local password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable local password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableLocalPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable password variable].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable password variable]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisablePasswordVariable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable private vault].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable private vault]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisablePrivateVault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable RDM agent and jump].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable RDM agent and jump]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableRdmAgentAndJump { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable shared favorites].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable shared favorites]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableSharedFavorites { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable shared password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable shared password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableSharedPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable stack trace].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable stack trace]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableStackTrace { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable tool password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable tool password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableToolPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable user specific settings password].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable user specific settings password]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableUserSpecificSettingsPassword { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable connection after expiration].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable connection after expiration]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool EnableConnectionAfterExpiration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enable synchronization by non administrators].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enable synchronization by non administrators]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool EnableSynchronizationByNonAdministrators { get; set; }

        /// <summary>
        /// Gets or sets the excluded types.
        /// </summary>
        /// <value>
        /// The excluded types.
        /// </value>
        public string[] ExcludedTypes
        {
            // Returns a copy, so changes to the returned array are not kept.
            get
            {
                return excludedTypes.ToArray();
            }
            set
            {
                // Replaces the whole list; assigning null empties it rather than keeping the old
                // entries.
                excludedTypes.Clear();                                
                // Null is accepted and leaves the list empty; duplicates in the value are kept as
                // given.
                if (value == null)
                    return;
                excludedTypes.AddRange(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [force application password windows].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [force application password windows]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool ForceApplicationPasswordWindows { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide registration].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide registration]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool HideRegistration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include personal vault logs].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include personal vault logs]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool IncludePrivateVaultLogs { get; set; }

        /// <summary>
        /// Gets or sets the jump serial.
        /// </summary>
        /// <value>
        /// The jump serial.
        /// </value>
        [DefaultValue("")]
        public string JumpSerial { get; set; }

        /// <summary>
        /// Gets or sets the maximal mac version message.
        /// </summary>
        /// <value>
        /// The maximal mac version message.
        /// </value>
        [DefaultValue("")]
        public string MaximalMacVersionMessage { get; set; }

        /// <summary>
        /// Gets or sets the maximal version message.
        /// </summary>
        /// <value>
        /// The maximal version message.
        /// </value>
        [DefaultValue("")]
        public string MaximalVersionMessage { get; set; }

        /// <summary>
        /// Gets or sets the minimal mac version message.
        /// </summary>
        /// <value>
        /// The minimal mac version message.
        /// </value>
        [DefaultValue("")]
        public string MinimalMacVersionMessage { get; set; }

        /// <summary>
        /// Gets or sets the minimal version message.
        /// </summary>
        /// <value>
        /// The minimal version message.
        /// </value>
        [DefaultValue("")]
        public string MinimalVersionMessage { get; set; }

        /// <summary>
        /// Gets or sets the password clipboard.
        /// </summary>
        /// <value>
        /// The password clipboard.
        /// </value>
        [DefaultValue(ClipboardAccess.None)]
        public ClipboardAccess PasswordClipboard { get; set; }

        /// <summary>
        /// Gets or sets the password configuration templates.
        /// </summary>
        /// <value>
        /// The password configuration templates.
        /// </value>
        public List<PasswordConfiguration> PasswordConfigurationTemplates { get; set; }

        /// <summary>
        /// Gets or sets the password history.
        /// </summary>
        /// <value>
        /// The password history.
        /// </value>
        [DefaultValue(5)]
        public int PasswordHistory { get; set; }

        /// <summary>
        /// Gets or sets the prompt for offline password.
        /// </summary>
        /// <value>
        /// The prompt for offline password.
        /// </value>
        [DefaultValue(PromptForOfflinePassword.Never)]
        public PromptForOfflinePassword PromptForOfflinePassword { get; set; }

        /// <summary>
        /// Gets or sets the PVM installer path.
        /// </summary>
        /// <value>
        /// The PVM installer path.
        /// </value>
        [DefaultValue("")]
        public string PVMInstallerPath { get; set; }

        /// <summary>
        /// Gets or sets the PVM installer path mac.
        /// </summary>
        /// <value>
        /// The PVM installer path mac.
        /// </value>
        [DefaultValue("")]
        public string PVMInstallerPathMac { get; set; }

        /// <summary>
        /// Gets or sets the PVM maximal version.
        /// </summary>
        /// <value>
        /// The PVM maximal version.
        /// </value>
        [DefaultValue("")]
        public string PVMMaximalVersion { get; set; }

        /// <summary>
        /// Gets or sets the PVM maximal vesion mac.
        /// </summary>
        /// <value>
        /// The PVM maximal vesion mac.
        /// </value>
        [DefaultValue("")]
        public string PVMMaximalVesionMac { get; set; }

        /// <summary>
        /// Gets or sets the PVM minimal version.
        /// </summary>
        /// <value>
        /// The PVM minimal version.
        /// </value>
        [DefaultValue("")]
        public string PVMMinimalVersion { get; set; }

        /// <summary>
        /// Gets or sets the PVM minimal version mac.
        /// </summary>
        /// <value>
        /// The PVM minimal version mac.
        /// </value>
        [DefaultValue("")]
        public string PVMMinimalVersionMac { get; set; }

        /// <summary>
        /// Gets or sets the RDM installer path.
        /// </summary>
        /// <value>
        /// The RDM installer path.
        /// </value>
        [DefaultValue("")]
        public string RDMInstallerPath { get; set; }

        /// <summary>
        /// Gets or sets the RDM installer path mac.
        /// </summary>
        /// <value>
        /// The RDM installer path mac.
        /// </value>
        [DefaultValue("")]
        public string RDMInstallerPathMac { get; set; }

        /// <summary>
        /// Gets or sets the RDM maximal version.
        /// </summary>
        /// <value>
        /// The RDM maximal version.
        /// </value>
        [DefaultValue("")]
        public string RDMMaximalVersion { get; set; }

        /// <summary>
        /// Gets or sets the RDM maximal version mac.
        /// </summary>
        /// <value>
        /// The RDM maximal version mac.
        /// </value>
        [DefaultValue("")]
        public string RDMMaximalVersionMac { get; set; }

        /// <summary>
        /// Gets or sets the RDM minimal version.
        /// </summary>
        /// <value>
        /// The RDM minimal version.
        /// </value>
        [DefaultValue("")]
        public string RDMMinimalVersion { get; set; }

        /// <summary>
        /// Gets or sets the RDM minimal version mac.
        /// </summary>
        /// <value>
        /// The RDM minimal version mac.
        /// </value>
        [DefaultValue("")]
        public string RDMMinimalVersionMac { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [resolve credentials in overview].
        /// </summary>
        /// <value>
        /// <c>true</c> if [resolve credentials in overview]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool ResolveCredentialsInOverview { get; set; }

        /// <summary>
        /// Gets or sets the name of the security provider.
        /// </summary>
        /// <value>
        /// The name of the security provider.
        /// </value>
        [DefaultValue("")]
        public string SecurityProviderName { get; set; }

        /// <summary>
        /// Gets or sets the security provider settings.
        /// </summary>
        /// <value>
        /// The security provider settings.
        /// </value>
        [DefaultValue("")]
        public string SecurityProviderSettings { get; set; }

        /// <summary>
        /// Gets or sets the selected day of week.
        /// </summary>
        /// <value>
        /// The selected day of week.
        /// </value>
        [DefaultValue(0)]
        public int SelectedDayOfWeek { get; set; }

        /// <summary>
        /// Gets or sets the serial.
        /// </summary>
        /// <value>
        /// The serial.
        /// </value>
        [DefaultValue("")]
        public string Serial { get; set; }

        /// <summary>
        /// Gets or sets the system message.
        /// </summary>
        /// <value>
        /// The system message.
        /// </value>
        [DefaultValue("")]
        public string SystemMessage { get; set; }

        /// <summary>
        /// The enum default is also set in InitializeDefaults, so the attribute and the runtime
        /// value agree and unset values are omitted.
        /// </summary>
        [DefaultValue(TimeBasedConnectionUsageDays.AnyDay)]
        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }

        /// <summary>
        /// Start and end times are free-form strings with an empty default; no format is checked
        /// here.
        /// </summary>
        [DefaultValue("")]
        public string TimeBasedUsageEndTime { get; set; }

        /// <summary>
        /// AnyTime is both the attribute default and the runtime default, so it is never written to
        /// the XML.
        /// </summary>
        [DefaultValue(TimeBasedConnectionUsageHours.AnyTime)]
        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }

        /// <summary>
        /// An empty string means no start time was set and the element is omitted.
        /// </summary>
        [DefaultValue("")]
        public string TimeBasedUsageStartTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use legacy security].
        /// </summary>
        /// <value>
        /// <c>true</c> if [use legacy security]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(true)]
        public bool UseLegacySecurity { get; set; }

        /// <summary>
        /// Each assignment here must match the DefaultValue attribute on its property, or
        /// XmlSerializer will omit a value that is not actually the default.
        /// </summary>
        private void InitializeDefaults()
        {
            // AutoLockOnStandby and AutoLockOnWindowsLock are not set here and already hold the
            // enum's zero value.
            AutoLockOnMinimize = DefaultBoolean.Default;
            AutoLockOnIdle = DefaultBoolean.Default;
            AllowUserSpecificSettings = true;
            AllowLocalSpecificSettings = true;
            AllowRevealPassword = true;
            AllowOfflineCaching = true;
            // AllowOfflineMode has no DefaultValue attribute, so this true value is always written
            // to the XML.
            AllowOfflineMode = true;
            AllowConnectionLogs = true;
            AllowConnectionStates = true;
            AllowAttachments = true;
            AllowAccessAndroidPVM = true;
            AllowAccessAndroidRDM = true;
            AllowAccessIOSPVM = true;
            AllowAccessIOSRDM = true;
            AllowAccessMacPVM = true;
            AllowAccessMacRDM = true;
            AllowAccessWindowsPVM = true;
            AllowAccessWindowsRDM = true;
            AllowDatabaseCleanUp = true;
            SecurityProviderName = string.Empty;
            SecurityProviderSettings = string.Empty;
            ConnectionUnsafePassword = string.Empty;
            SystemMessage = string.Empty;
            RDMInstallerPath = string.Empty;
            RDMMinimalVersion = string.Empty;
            PVMInstallerPath = string.Empty;
            PVMMinimalVersion = string.Empty;
            Serial = string.Empty;
            JumpSerial = string.Empty;
            // OfflineModeExpiration has no DefaultValue attribute, so this 7 is always serialized.
            OfflineModeExpiration = 7;
            // Matches the DefaultValue(5) attribute on PasswordHistory.
            PasswordHistory = 5;
            PromptForOfflinePassword = PromptForOfflinePassword.Never;
            TimeBasedUsageDays = TimeBasedConnectionUsageDays.AnyDay;
            TimeBasedUsageEndTime = string.Empty;
            TimeBasedUsageHours = TimeBasedConnectionUsageHours.AnyTime;
            TimeBasedUsageStartTime = string.Empty;
            SelectedDayOfWeek = 0;
            ResolveCredentialsInOverview = true;
            // True here matches DefaultValue(true), so only a false value is serialized.
            UseLegacySecurity = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow offline mode].
        /// </summary>
        /// <value>
        /// <c>true</c> if [allow offline mode]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowOfflineMode { get; set; }

        /// <summary>
        /// Gets or sets the connection cache ID.
        /// </summary>
        /// <value>
        /// The connection cache ID.
        /// </value>
        [DefaultValue("")]
        public string ConnectionCacheID { get; set; }

        /// <summary>
        /// Gets or sets the connections.
        /// </summary>
        /// <value>
        /// The connections.
        /// </value>
        public RDMOConnectionInfo[] Connections { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [disable quick connect].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [disable quick connect]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool DisableQuickConnect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include connections].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [include connections]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool IncludeConnections { get; set; }

        /// <summary>
        /// Gets or sets the intelligent cache ID.
        /// </summary>
        /// <value>
        /// The intelligent cache ID.
        /// </value>
        [DefaultValue("")]
        public string IntelligentCacheID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connection cached.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connection cached; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool IsConnectionCached { get; set; }

        /// <summary>
        /// Gets or sets the offline mode expiration.
        /// </summary>
        /// <value>
        /// The offline mode expiration.
        /// </value>
        public int OfflineModeExpiration { get; set; }

        /// <summary>
        /// Gets or sets the repository ID.
        /// </summary>
        /// <value>
        /// The repository ID.
        /// </value>        
        [DefaultValue("00000000-0000-0000-0000-000000000000")]
        [XmlElement(IsNullable = true)]
        public string RepositoryID
        {
            // Only null is replaced; an empty string passes through as given.
            get
            {
                return repositoryID;
            }
            set
            {
                // Null maps to the empty GUID string; this covers an xsi:nil element, which the
                // IsNullable attribute permits.
                repositoryID = value ?? Guid.Empty.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        [DefaultValue("")]
        public string Settings { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public byte[] Version { get; set; }

        /// <summary>
        /// Determines whether [should serialize excluded types].
        /// </summary>
        /// <returns><c>true</c> if [should serialize excluded types]; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeExcludedTypes()
        {
            // An empty list is left out of the XML altogether.
            return excludedTypes.Count > 0;
        }

        /// <summary>
        /// To data source settings entity
        /// </summary>
        /// <returns></returns>
        public DataSourceSettingsEntity ToDataSourceSettingsEntity()
        {
            // Only the caching, connection and repository fields are carried over; the policy
            // flags are not part of the returned entity.
            return new DataSourceSettingsEntity
            {
                AllowOfflineMode = AllowOfflineMode,
                ConnectionCacheID = ConnectionCacheID,
                Connections = Connections.ToEntities(),
                IncludeConnections = IncludeConnections,
                IntelligentCacheID = IntelligentCacheID,
                IsConnectionCached = IsConnectionCached,
                OfflineModeExpiration = OfflineModeExpiration,
                Settings = Settings,
                Version = Version,
                RepositoryID = RepositoryID,
            };
        }
    }
}
