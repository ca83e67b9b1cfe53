using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Daldevel.Analytics;
using Daldevel.Analytics.EventInfos.DataSource;
using Daldevel.Drawing;
using Daldevel.Server.ApiWrapper.Models;
using Daldevel.Server.Managers.Pam.Enums;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.Business.Shared.Models;
using BaseResultEntity = Daldevel.RemoteDesktopManager.Business.Entities.BaseResultEntity;
using SaveInfoEntity = Daldevel.RemoteDesktopManager.Business.Entities.SaveInfoEntity;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>Provides base functionality to be extended into concrete data sources.</summary>
    public abstract partial class BaseConnectionDataSource : IConnectionDataSource, IImageItem, IDisposable
    {
        /// <summary>
        /// Represents a file transfer between an old edition and a new one.
        /// </summary>
        public class EditionMigrationFileInformation
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="EditionMigrationFileInformation"/> class with the specified data source.
            /// </summary>
            /// <param name="dataSource">The data source from which this migration is being performed.</param>
            public EditionMigrationFileInformation(BaseConnectionDataSource dataSource)
            {
                this.Datasource = dataSource;
            }

            public BaseConnectionDataSource Datasource { get; set; }

            /// <summary>
            /// The final location of the exported file.
            /// </summary>
            public string Destination { get; set; }

            /// <summary>
            /// Flag indicating if the destination file already exists or not.
            /// </summary>
            public bool IsConflicted => System.IO.File.Exists(this.Destination);

            /// <summary>
            /// The original location of the exported file.
            /// </summary>
            public string Source { get; set; }

            /// <summary>
            /// Does nothing in this class.
            /// </summary>
            public virtual void Migrate() {}
        }

        /// <summary>
        /// Eight bytes, all at the maximum value, so it sorts above any real version of the same
        /// length.
        /// </summary>
        public static readonly byte[] MaxVersion = { 255, 255, 255, 255, 255, 255, 255, 255 };

        private static int instanceCounter;

        /// <summary>
        /// The connection password.  Currently a single password per data source is used for offline caching.
        /// </summary>
        private SecureString connectionPassword;

        private ContextSubDataSource context;

        private string dbID;

        /// <summary>
        /// Processing a lot of entries in database can be slow (big database and lot of computing required), lets cache
        /// the object.
        /// This has a weak reference to let the GC do its job.
        /// </summary>
        private WeakReference<BaseConnectionDataSource> globalVaultDataSource;

        private bool hasVerifiedPromptForOfflineMode;

        private string idString;

        private bool isGoingOnline;

        private bool isHubPersonal;

        private int isInBatchCount;

        private bool isLogged;

        private bool isOffline;

        private bool isReady;

        private bool isRemovedMessagePromptResult;

        private bool promptForOfflineMode;

        private string repositoryId;

        private DatabaseUpdater upgrader;

        private bool userCancelled;

        public abstract DataSourceCategory DataSourceCategory { get; }

        /// <summary>
        /// Identifies the data source's type.
        /// </summary>
        public abstract DataSourceType DataSourceType { get; }

        public abstract DataSourceUsage DataSourceUsage { get; }

        /// <summary>
        /// The name of the SVG to load.
        /// </summary>
        /// <value>
        /// Returns the path and file name (no extension) to use when loading the corresponding SVG image file.
        /// </value>
        public abstract string SvgName { get; }

        /// <summary>
        /// Identifies the registered name of the current data source type.
        /// </summary>
        /// <value>The string name of the current data source type.</value>
        public abstract string TypeName { get; }

        public abstract bool DeleteConnection(Connection connection);

        public abstract Connection[] GetConnections(ConnectionEngine engine = null);

        public abstract bool? SaveConnection(Connection connection, ConnectionEngine engine = null);

        /// <summary>
        /// Saves this data source's own definition: it replaces the one with its ID in the data source
        /// list, which OptionManager.SaveOptions writes.
        /// </summary>
        public void SaveConnection() => OptionManager.OptionSensitive.AddOrUpdateDataSource(this);

        [XmlIgnore]
        public virtual Daldevel.Drawing.Image DashboardImageLarge =>
            ImageResources.GetSvgLargeImage(SvgNames.DataSource, ImagePaletteType.Blue);

        [XmlIgnore]
        // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
        public virtual Daldevel.Drawing.Image ImageLarge => ImageResources.GetSvgLargeImage(
            this.SvgName,
            ImagePaletteType.BlueGrey
        );

        [XmlIgnore]
        // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
        public virtual Daldevel.Drawing.Image ImageSmall => ImageResources.GetSvgSmallImage(
            this.SvgName,
            ImagePaletteType.BlueGrey
        );

        [XmlIgnore]
        Daldevel.Drawing.Image IImageItem.Image => this.ImageSmall;

        /// <summary>
        /// Create a data source you can use to perform global vault activity.  Don't forget to dispose it.
        /// </summary>
        public virtual BaseConnectionDataSource CreateGlobalVaultDataSource()
        {
            // A cached clone is reused only while it is still alive and not disposed. A caller
            // that disposes the returned instance forces the next call to build a new one.
            if ((this.globalVaultDataSource?.TryGetTarget(out BaseConnectionDataSource value) ?? false)
                && !value.IsDisposed)
            {
                return value;
            }

            // Data sources without global vault support get an empty data source instead of a
            // clone. Callers always receive an instance, never null.
            BaseConnectionDataSource result = this.IsGlobalVaultSupported
                ? this.Clone()
                : new EmptyConnectionDataSource();
            // For some data sources, some parameters are dynamically filled in at runtime, we need to include this in
            // our cloned object.
            result.ConfigureVaultMode(this, RepositoryManager.GlobalRepositoryID);
            // The cache is filled before the connection cache load, so a nested request for the
            // global vault during loading reuses this instance.
            this.globalVaultDataSource = new WeakReference<BaseConnectionDataSource>(result);
            ConnectionEngine engine = result.Engine;
            result.LoadConnectionCache(engine);

            return result;
        }

        /// <summary>
        /// Create a data source you can use to perform user vault activity.  Don't forget to dispose it.
        /// This will always returns a new instance.
        /// </summary>
        public virtual BaseConnectionDataSource CreateUserVaultDataSource()
        {
            switch (PrivateVaultConnectionTypeResolved)
            {
                // Only this branch stores the result in UserVaultDataSource, so only it is
                // disposed together with this instance. The other branches hand ownership entirely
                // to the caller.
                case PrivateVaultConnectionType.DataSource:
                    // We need to pass in the user id so all the read/edit/save operations on the created object are
                    // context to this user.
                    BaseConnectionDataSource result = this.Clone();
                    result.ConfigureVaultMode(this, this.GetPrivateVaultID());
                    this.UserVaultDataSource = result;

                    ConnectionEngine engine = result.Engine;
                    result.LoadConnectionCache(engine);

                    return result;
                // With no private vault, callers receive null and must check for it.
                case PrivateVaultConnectionType.None:
                    return null;
                case PrivateVaultConnectionType.OnlineDrive:
                    PrivateVaultDaldevelOnlineDriveConnectionDataSource onlineDriveDataSource =
                        new PrivateVaultDaldevelOnlineDriveConnectionDataSource();
                    onlineDriveDataSource.ConfigureVaultMode(
                        this,
                        dodPrivateVaultRepositoryID
                    );
                    onlineDriveDataSource.PromptForMasterKeyPassword = this.PrivateVaultPromptForMasterKeyPassword;
                    onlineDriveDataSource.MasterKeyPassword          = this.PrivateVaultMasterKeyPassword;
                    onlineDriveDataSource.FileName                   = this.PrivateVaultFileName;
                    onlineDriveDataSource.UserName                   = OptionManager.Options.RDMOUserName;

                    return onlineDriveDataSource;
                // PrivateVaultConnectionTypeResolved can still be Default when the default value
                // is Default. That case falls through to the XML branch.
                case PrivateVaultConnectionType.XML:
                default:
                    NoUserVaultConnectionDataSource xmlDataSource = new NoUserVaultConnectionDataSource();
                    xmlDataSource.ConfigureVaultMode(this, xmlPrivateVaultRepositoryID);

                    // Use primary data source user credentials.
                    PrivateConnectionManager.Refresh(xmlDataSource);
                    return xmlDataSource;
            }
        }

        internal void SubscribeToSystemTimeChange()
        {
        }

        internal void UnSubscribeToSystemTimeChange()
        {
        }

        public void ProcessVersionManagementConfigurationResult(
            VersionManagementConfiguration versionManagementResult,
            DataSourceSettings dataSourceSettings,
            Version minVersion,
            Version maxVersion
        )
        {
            switch (versionManagementResult)
            {
                case VersionManagementConfiguration.Automatic:
                    // In automatic mode a null settings object means nothing is set or saved.
                    if (dataSourceSettings == null)
                    {
                        return;
                    }

                    dataSourceSettings.VersionManagementSetToAutomatic = true;

                    // Windows
                    dataSourceSettings.CheckMinimalVersion = true;
                    // The same minimum and maximum are applied to Windows, Mac and Linux, and all
                    // six checks are turned on.
                    dataSourceSettings.CheckMaximalVersion = true;
                    dataSourceSettings.RDMMinimalVersion   = minVersion.ToString();
                    dataSourceSettings.RDMMaximalVersion   = maxVersion.ToString();

                    // Mac
                    dataSourceSettings.CheckMinimalVersionMac = true;
                    dataSourceSettings.CheckMaximalVersionMac = true;
                    dataSourceSettings.RDMMinimalVersionMac   = minVersion.ToString();
                    dataSourceSettings.RDMMaximalVersionMac   = maxVersion.ToString();

                    // Linux
                    dataSourceSettings.CheckMinimalVersionLinux = true;
                    dataSourceSettings.CheckMaximalVersionLinux = true;
                    dataSourceSettings.RDMMinimalVersionLinux   = minVersion.ToString();
                    dataSourceSettings.RDMMaximalVersionLinux   = maxVersion.ToString();

                    DataSourceManager.SaveDataSourceSettings(this, dataSourceSettings);
                    break;
                case VersionManagementConfiguration.Manual:
                    PerformVersionManagementConfigurationYesAction();
                    break;
            }
        }

        /// <summary>
        /// Configuration is turned to manual, this opens options to automatic configuration manually to be
        /// overwritten
        /// on save once everything looks correct.
        /// </summary>
        protected virtual void PerformVersionManagementConfigurationYesAction()
        {
            // The edit dialog is queued through ThreadManager instead of being opened on the
            // calling thread.
            ThreadManager.Push(
                () =>
                {
                    ActionManager.EditDataSourceSettings(
                        this.Engine,
                        DataSourceSettingsSections.VersionManagement
                    );
                },
                PushThreadOrigin.ActionButton
            );
        }

        /// <summary>
        /// Gets or sets a value indicating whether a data source supports or not offline mode.
        /// </summary>
        /// <value>Indicates if the current data source supports or not offline mode.</value>
        [DefaultValue(true)]
        public bool AllowOfflineCaching { get; set; } = true;

        /// <summary>
        /// Caching mode of the data source.  <value>CachingMode.DoNotUse</value> disables caching.
        /// </summary>        
        public virtual CachingMode CachingMode { get; set; } = CachingMode.Distributed;

        [DefaultValue("")]
        public string DuoUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string GoogleAuthenticator { get; set; } = string.Empty;

        /// <summary>
        /// Gets the instance identifier.
        /// </summary>
        public int InstanceID { get; } = instanceCounter++;

        /// <summary>
        /// If we support the auto reload access request. True by default.
        /// </summary>
        [DefaultValue(true)]
        public virtual bool IsAccessRequestAutoRefreshSupported { get; set; } = true;

        /// <summary>
        /// The <see cref="SafeBeforeConnectVPNPassword"/> value is the encrypted value of <see cref="BeforeConnectVPNPassword"/>.  It is the
        /// value <em>actually</em> stored or read from the configured data store.  This pair exists to distinguish
        /// between clear text data and protected transit data which otherwise has no safe locations in transit.
        /// </summary>
        [DefaultValue("")]
        public string SafeBeforeConnectVPNPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SafeDuoIntegrationKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SafeDuoSecretKey { get; set; } = string.Empty;

        [DefaultValue("")]
        public string SafePrivateVaultMasterKeyPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string ScriptingSafeApplicationPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Yubikey { get; set; } = string.Empty;

        /// <summary>
        /// Instantiates a connection data source in offline mode.
        /// </summary>
        protected BaseConnectionDataSource()
        {
            // This runs first, so the ctor's later assignments win over it. Setting OfflineMode to
            // OfflineEdit here turns all three Allow* flags on, overriding the property
            // initializers that ran earlier.
            this.InitializeVirtuals();

            this.Name                 = string.Empty;
            this.OfflineVersion       = -1;
            this.LockUICode           = string.Empty;
            this.VersionStamp         = string.Empty;
            this.VPN                  = new VPNConnection();
            this.CreateSubDataSource();
            this.Filters              = new DataSourceFilters();
            this.AllowCustomImage     = DefaultBoolean.Null;
            this.TwoFactorInfo        = new TwoFactorInfo();
            this.TwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.None;
            this.PrivateVaultConnectionType = PrivateVaultConnectionType.Default;
            this.PrivateVaultFileName = string.Empty;
            this.PrivateVaultPromptForMasterKeyPassword = true;
            this.BackupDirectory             = string.Empty;
            this.BackupFileName              = string.Empty;
            this.BackupConnectionType        = BackupConnectionType.Single;
            this.BackupFileVersion           = RDMExportVersion.RDM2015;
            this.BackupAfterEntryEdited      = true;
            this.BackupBeforeDataSourceChanged = false;
            this.BackupOnApplicationClose     = false;
            this.BackupInterval               = 0;
            this.SafeBackupMasterkey         = string.Empty;
            this.OnlineBackupDataSourceName  = string.Empty;
            this.Duo                         = string.Empty;
            this.DuoApiHostname              = string.Empty;
            this.RepositoryID                = string.Empty;
            this.LastKnownOfflineMode        = OfflineMode.Default;
            this.BeforeConnectVPNFileName    = string.Empty;
            this.BeforeConnectVPNDomain      = string.Empty;
            this.BeforeConnectVPNPassword    = string.Empty;
            this.BeforeConnectVPNUsername    = string.Empty;
            this.PingCustomHost              = string.Empty;
            this.ScriptingTenantID           = string.Empty;
            this.ScriptingApplicationPassword = string.Empty;
        }

        /// <summary>
        /// Interval in milliseconds: 30 * 1000 = 30000.
        /// </summary>
        [XmlIgnore]
        public virtual int AccessRequestAutoRefreshInterval => 30 * 1000; // 30 seconds

        [DefaultValue(DefaultBoolean.Null)]
        public DefaultBoolean AllowCustomImage { get; set; }

        public virtual bool AllowCustomImageDefaultValue => true;

        public virtual bool AllowDataSourceSettingsHistory => false;

        public virtual bool AllowLicenseRefreshes => true;

        public virtual bool AllowMaximalVersionForAdmin => true;

        public virtual bool AllowMinimalVersionForAdmin => true;

        [DefaultValue(false)]
        public bool AllowOfflineEdit { get; set; }

        [DefaultValue(false)]
        public bool AllowOfflineMode { get; set; }

        [DefaultValue(false)]
        public bool AlwaysAskForPassword { get; set; }

        [XmlIgnore]
        public AttachmentSubDataSource Attachment { get; private set; }

        public virtual bool AttachmentHistorySupported => false;

        public virtual bool AuthenticationWithActiveDirectory => false;

        [DefaultValue(false)]
        public bool AutoDetectServerReachability { get; set; }

        [DefaultValue(false)]
        public bool AutoGoOffline { get; set; }

        public int AutoRefreshInterval { get; set; }

        [DefaultValue(true)]
        public bool BackupAfterEntryEdited { get; set; }

        [DefaultValue(false)]
        public bool BackupBeforeDataSourceChanged { get; set; }

        [DefaultValue(false)]
        public bool BackupConfirmed { get; set; }

        [DefaultValue(BackupConnectionType.Single)]
        public BackupConnectionType BackupConnectionType { get; set; }

        [DefaultValue("")]
        public string BackupDirectory { get; set; }

        [DefaultValue("")]
        public string BackupFileName { get; set; }

        [DefaultValue(RDMExportVersion.RDM2015)]
        public RDMExportVersion BackupFileVersion { get; set; }

        [DefaultValue(0)]
        public uint BackupInterval { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string BackupMasterkey
        {
            // An empty stored value reads back as empty without calling the decryptor.
            get => string.IsNullOrEmpty(this.SafeBackupMasterkey)
                ? string.Empty
                : BusinessManager.EncryptionService.DecryptBasic(this.SafeBackupMasterkey, Key());
            set
            {
                // An empty value is stored as empty rather than encrypted, so "no value" is always
                // represented by an empty string.
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeBackupMasterkey = string.Empty;
                }
                else
                {
                    this.SafeBackupMasterkey =
                        BusinessManager.EncryptionService.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(false)]
        public bool BackupOnApplicationClose { get; set; }

        [DefaultValue(DataSourceVPNType.None)]
        public DataSourceVPNType BeforeConnectDataSourceVPNType { get; set; }

        [DefaultValue("")]
        public string BeforeConnectVPNDomain { get; set; }

        [DefaultValue("")]
        public string BeforeConnectVPNFileName { get; set; }

        [DefaultValue(false)]
        public bool BeforeConnectVPNOverrideCredentials { get; set; }

        [XmlIgnore]
        public string BeforeConnectVPNPassword
        {
            // This pair uses the UnsafeEncryptionManager format, while the Duo, backup and
            // scripting pairs use EncryptionService. Stored values are not interchangeable between
            // the two groups.
            get => string.IsNullOrEmpty(this.SafeBeforeConnectVPNPassword)
                ? string.Empty
                : Managers.EncryptionManager.DecryptBasic(this.SafeBeforeConnectVPNPassword, Key());
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeBeforeConnectVPNPassword = string.Empty;
                }
                else
                {
                    this.SafeBeforeConnectVPNPassword =
                        Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue("")]
        public string BeforeConnectVPNUsername { get; set; }

        public virtual ClearTextPasswordMode ClearTextPasswordMode => ClearTextPasswordMode.Clear;

        /// <summary>
        /// Various aspects of the data source may be overridden for the current user.  They are stored as XML in
        /// <see cref="UserAccountEntity.ConnectionOverridesSafe"/>
        /// (or its legacy <see cref="UserAccountEntity.ConnectionOverrides"/> location) and are stored in a unified
        /// way here.  This encapsulates the management of the overrides to make access and use easier.
        /// </summary>
        /// <remarks>Not used in the data source serialization.</remarks>
        [XmlIgnore]
        public ConnectionOverrideSubDataSource ConnectionOverride { get; private set; }

        [XmlIgnore]
        public List<Tuple<Connection, bool>> ConnectionsResult { get; set; }

        /// <summary>
        /// The data source metadata such as default users, settings and version.
        /// </summary>
        public ContextSubDataSource Context => this.VaultMode != VaultMode.Normal
            ? this.VaultModeParentDataSource.Context
            : this.context;

        /// <summary>
        /// The current time on the server.  This is the time on the server that actually holds the data source data. 
        /// This time is used to provide a common time to reference regardless of the client current time.
        /// </summary>
        public virtual DateTime CurrentServerUtcTime => DateTime.UtcNow;

        /// <summary>
        /// The current time on the server, converted to the user's timezone.
        /// </summary>
        public virtual DateTime CurrentTimezoneTime
        {
            // When settings are already loaded, their time zone is used. Offline without settings
            // falls back to the client's local time. Otherwise GetDataSourceSettings is called,
            // which in derived classes may reach the store.
            get
            {
                if (this.Context.IsDataSourceSettingsLoaded)
                {
                    return TimeZoneInfo.ConvertTimeFromUtc(
                        DateTime.UtcNow,
                        this.Context.DataSourceSettings.SelectedTimeZone
                    );
                }

                return OfflineManager.IsOffline
                    ? DateTime.Now
                    : TimeZoneInfo.ConvertTimeFromUtc(
                        DateTime.UtcNow,
                        this.GetDataSourceSettings().SelectedTimeZone
                    );
            }
        }

        public virtual DateTime CurrentUtcTime => DateTime.UtcNow;

        [XmlIgnore]
        public CustomImageSubDataSource CustomImage { get; private set; }

        /// <summary>
        /// Dashboard sub data source related to dashboard management.
        /// </summary>
        [XmlIgnore]
        public DashboardSubDataSource Dashboard { get; private set; }

        /// <summary>
        /// Data source database version.  Leave empty until Connected.
        /// </summary>
        [XmlIgnore]
        public virtual int DatabaseVersion
        {
            get
            {
                // Every guard returns the version last mirrored into the offline engine, so no
                // upgrader is touched while offline, while going online or before the manager is
                // ready. The going-online test reads the active data source, not this instance.
                if (OfflineManager.IsOffline)
                {
                    return OfflineEngine.DatabaseVersion;
                }

                if (ConnectionManager.DataSource.IsGoingOnline)
                {
                    return OfflineEngine.DatabaseVersion;
                }

                if (DataSourceManager.IsReady is false)
                {
                    return OfflineEngine.DatabaseVersion;
                }

                if (Upgrader == null)
                {
                    return OfflineEngine.DatabaseVersion;
                }

                var version = Upgrader.DatabaseVersion;
                // The live version is copied into the offline engine so that later reads through
                // the guards above return it.
                if (OfflineEngine.DatabaseVersion != version)
                {
                    OfflineEngine.DatabaseVersion = version;
                }

                return version;
            }
        }

        public string DBID
        {
            // DBID falls back to the GUID text. ShouldSerializeDBID writes it only when it was
            // explicitly set, so the fallback is never persisted.
            get => string.IsNullOrEmpty(this.dbID) ? this.IDString : this.dbID;

            set => this.dbID = value;
        }

        public virtual string DefaultPrivateVaultSecurityProvider => NoSecurityProvider.ProviderName;

        [XmlIgnore]
        public virtual bool DefaultSettingsRequired => true;

        public virtual VaultSyncMode DefaultVaultSyncMode => VaultSyncMode.UserVault;

        public virtual string Description => this.ToString();

        [XmlIgnore]
        public DaldevelGatewaySubDataSource DaldevelGateway { get; private set; }

        [XmlIgnore]
        public bool DisableAllowOfflineCheck { get; set; }

        [XmlIgnore]
        public bool DisableAutoRefresh { get; set; }

        [DefaultValue(false)]
        public bool DisableLock { get; set; }

        [DefaultValue(false)]
        public bool DisableRevealPassword { get; set; }

        public string DisplayName => this.Name;

        public string DisplayText => this.ToString();

        [DefaultValue("")]
        public string Duo { get; set; }

        [DefaultValue("")]
        public string DuoApiHostname { get; set; }

        [XmlIgnore]
        public string DuoIntegrationKey
        {
            get => string.IsNullOrEmpty(this.SafeDuoIntegrationKey)
                ? string.Empty
                : BusinessManager.EncryptionService.DecryptBasic(this.SafeDuoIntegrationKey, Key());
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeDuoIntegrationKey = string.Empty;
                }
                else
                {
                    this.SafeDuoIntegrationKey =
                        BusinessManager.EncryptionService.EncryptBasic(value, Key());
                }
            }
        }

        [XmlIgnore]
        public string DuoSecretKey
        {
            get => string.IsNullOrEmpty(this.SafeDuoSecretKey)
                ? string.Empty
                : BusinessManager.EncryptionService.DecryptBasic(this.SafeDuoSecretKey, Key());
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafeDuoSecretKey = string.Empty;
                }
                else
                {
                    this.SafeDuoSecretKey =
                        BusinessManager.EncryptionService.EncryptBasic(value, Key());
                }
            }
        }

        [XmlIgnore]
        public DynamicSubDataSource Dynamic { get; private set; }

        /// <summary>
        /// Access to connection engine, offline engine and connection cache.
        /// </summary>
        public ConnectionEngine Engine => EngineCurrencyManager.Engine(this);

        /// <summary>
        /// This is a sub data source for the features.
        /// </summary>
        [XmlIgnore]
        public FeatureSubDataSource Feature { get; set; }

        /// <summary>
        /// Gets or sets the data source filters.
        /// </summary>
        public DataSourceFilters Filters { get; set; }

        public virtual bool ForceSecureFieldsWhenAvailable => false;

        /// <summary>
        /// The global vault of our data source.
        /// If the this is a <see cref="VaultMode.Normal"/> , it is a deep clone of this.
        /// If this is a <see cref="VaultMode.User"/> that asked for the global vault, it is a deep clone of the parent.
        /// If this is a <see cref="VaultMode.Global"/> , this call returns this.
        /// There is no guarantee about the <see cref="VaultMode.User"/> this belongs to since it can be changed by using the UserVaultDataSource property.
        /// </summary>
        public BaseConnectionDataSource GlobalVaultDataSource
        {
            get
            {
                // We hold a reference to our data source and keep it since it's "expensive" to fully load a data source.
                switch (this.VaultMode)
                {
                    // A user-vault instance forwards to its parent, so VaultModeParentDataSource
                    // must be set in User mode or this throws.
                    case VaultMode.User:
                        return this.VaultModeParentDataSource.GlobalVaultDataSource;
                    case VaultMode.Global:
                        return this;
                    default:
                        if ((this.globalVaultDataSource?.TryGetTarget(out BaseConnectionDataSource value)
                            ?? false)
                            && !value.IsDisposed)
                        {
                            return value;
                        }

                        // Clone us for a global vault.
                        BaseConnectionDataSource result =
                            GlobalConnectionManager.GetGlobalVaultDataSource(this);
                        // Only a weak reference is held. The global clone can be collected when
                        // nobody else keeps it, and it is then rebuilt on the next access.
                        this.globalVaultDataSource = new WeakReference<BaseConnectionDataSource>(result);
                        return result;
                }
            }
        }

        /// <summary>
        /// Handbook sub data source related to documentation management.
        /// </summary>
        [XmlIgnore]
        public HandbookSubDataSource Handbook { get; private set; }

        [DefaultValue(false)]
        public bool HasPromptedForMasterKey { get; set; }

        public virtual bool HasTwoFactorConfigured
        {
            get
            {
                if (this.TwoFactorInfo != null &&
                    this.TwoFactorInfo.AuthenticationType != TwoFactorAuthenticationType.None)
                {
                    return true;
                }

                return false;
            }
        }

        [XmlIgnore]
        public bool HasVerifiedPromptForOfflineMode
        {
            get
            {
                // Outside Normal mode this flag lives on the parent. When there is no parent, the
                // local field stands in for both reading and writing.
                if (this.VaultMode != VaultMode.Normal)
                {
                    return this.VaultModeParentDataSource?.HasVerifiedPromptForOfflineMode
                        ?? this.hasVerifiedPromptForOfflineMode;
                }

                return this.hasVerifiedPromptForOfflineMode;
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    this.VaultModeParentDataSource.HasVerifiedPromptForOfflineMode = value;
                    return;
                }

                this.hasVerifiedPromptForOfflineMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the data source connection identifier.
        /// </summary>
        // Waiting for DBID to be migrated to GUIDs so we can do away with this third ID.
        public Guid ID
        {
            get => this.idGuid;
            // The cached string form is cleared so that IDString is rebuilt from the new GUID on
            // the next read.
            set
            {
                this.idGuid = value;
                this.idString = null;
            }
        }

        private Guid idGuid = Guid.NewGuid();

        public string IDString => this.idString ?? (this.idString = this.ID.ToString());

        [XmlIgnore]
        public InformationSubDataSource Information { get; private set; }

        /// <summary>
        /// If the AccessRequest is ready.  Certain data source types require an account credentialed to administrate.
        /// </summary>
        public virtual bool IsAccessRequestReady => true;

        /// <summary>Gets a value indicating whether the data source supports access requests.</summary>
        public virtual bool IsAccessRequestSupported => false;

        public virtual bool IsAdvancedDataSource => false;

        public virtual bool IsAdvancedPrivateKeyOptionsSupported => true;

        [XmlIgnore]
        public virtual bool IsAuthenticated =>
            DataSourceAuthenticationManager.IsAuthenticated(this);

        public virtual bool IsAuthenticateSupported => false;

        public virtual bool IsAutomaticDatabaseUpgradeSupported => false;

        public virtual bool IsAutomaticVersionManagementConfigurationSupported => false;

        /// <summary>
        /// Any positive interval turns auto refresh support on.
        /// </summary>
        public virtual bool IsAutoRefreshSupported => this.AutoRefreshInterval > 0;

        public virtual bool IsConfigureVersionManagementPromptSupported => false;

        public virtual bool IsConnectionApprovalConfirmationSupported => false;

        public virtual bool IsConnectionDataSource => true;

        public virtual bool IsCredentialsTemporaryAccessSupported => true;

        public virtual bool IsCustomImageSupported => true;

        /// <summary>
        /// Gets a value indicating whether the data source is offline or not.
        /// </summary>
        public virtual bool IsCustomOffline => false;

        public virtual bool IsCustomOfflineModeAvailable => false;

        /// <summary>
        /// If the full database upgrader is supported.
        /// </summary>
        public virtual bool IsDatabaseUpgradeSupported => false;

        /// <summary>
        /// This reads through Context, so a vault clone reports the parent's settings state.
        /// </summary>
        public bool IsDataSourceSettingsLoaded => this.Context.DataSourceSettings != null;

        public virtual bool IsDataSourceSettingsSupported => true;

        [DefaultValue(false)]
        public bool IsDefault { get; set; }

        public virtual bool IsDefaultVaultSupported => false;

        public virtual bool IsDeprecated => false;

        public virtual bool IsDaldevelSendSupported => false;

        public virtual bool IsDisableSqlUserManagementSupported => false;

        [XmlIgnore]
        public bool IsDisposed { get; private set; }

        public virtual bool IsDuplicateFolderRemovalSupported => false;

        public bool IsBrarovan => this.DataSourceType == DataSourceType.Brarovan;

        public virtual bool IsGlobalVaultRootSupported => false;

        public virtual bool IsEnterpriseDataSource => this.DataSourceUsage == DataSourceUsage.Enterprise;

        public virtual bool IsExpired => false;

        public virtual bool IsForceUserSpecificSettingsMigrationSupported => false;

        public virtual bool IsGlobalContactSupported => false;

        /// <summary>Gets a value indicating whether <see cref="VaultMode.Global"/> is supported by the data source.</summary>
        /// <value>True if supported, false if not.</value>
        public virtual bool IsGlobalVaultSupported => false;

        public virtual bool IsEmptyVaultIdAllowed => true;

        [XmlIgnore]
        public bool IsGoingOnline
        {
            get
            {
                // This is shared with the parent in the same way, so checking "going online" on a
                // vault clone reports the primary data source's state.
                if (this.VaultMode != VaultMode.Normal)
                {
                    return this.VaultModeParentDataSource?.IsGoingOnline
                        ?? this.isGoingOnline;
                }

                return this.isGoingOnline;
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    this.VaultModeParentDataSource.IsGoingOnline = value;
                    return;
                }

                this.isGoingOnline = value;
            }
        }

        public virtual bool IsGrantTemporaryAccessSupported => false;

        public bool IsHub => this.DataSourceType == DataSourceType.RDMHubCloud;

        public virtual bool IsHubPersonal
        {
            get
            {
                // An explicit flag wins. Otherwise the personal Hub data source types count as
                // personal.
                if (this.isHubPersonal)
                {
                    return true;
                }

                switch (this.DataSourceType)
                {
                    case DataSourceType.RDMHubPersonalCloud:
                    case DataSourceType.RDMHubPersonalOnPremises:
                        return true;
                }

                return false;
            }
            set => this.isHubPersonal = value;
        }

        public bool IsInBatch => this.isInBatchCount > 0;

        public virtual bool IsIndexRebuildSupported => false;

        /// <summary>
        /// Because SessionCachingType is always Internal here, this reduces to the support flag and
        /// CachingMode not being DoNotUse, unless SessionCachingType is overridden.
        /// </summary>
        public virtual bool IsIntelligentCachingEnabled => this.SupportIntelligentCaching
                                                           && this.SessionCachingType ==
                                                           SessionCachingType.Internal
                                                           && this.CachingMode != CachingMode.DoNotUse;

        public virtual bool IsInternal => false;

        public virtual bool IsLimitedMode => false;

        public bool IsLive
        {
            get
            {
                foreach (var ds in DataSourceManager.DataSources)
                {
                    if (ds == this)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        [XmlIgnore]
        public bool IsLogged
        {
            get
            {
                // Delegation to the parent happens only when one is set. Otherwise the instance's
                // own state is used.
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    // A user-mode private vault keeps its own login state. Every other non-Normal
                    // instance shares the parent's.
                    if (this.VaultMode == VaultMode.User
                        && this.DataSourceType == DataSourceType.PrivateVaultDataSource)
                    {
                        return this.GetIsLogged();
                    }

                    return this.VaultModeParentDataSource.IsLogged;
                }

                return this.GetIsLogged();
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    if (this.VaultMode == VaultMode.User
                        && this.DataSourceType == DataSourceType.PrivateVaultDataSource)
                    {
                        this.SetIsLogged(value);
                        return;
                    }

                    this.VaultModeParentDataSource.IsLogged = value;
                    return;
                }

                this.SetIsLogged(value);
            }
        }

        /// <summary>
        /// True if we use the offline file instead of the data source.
        /// </summary>
        [XmlIgnore]
        public bool IsOffline
        {
            get
            {
                if (this.VaultMode != VaultMode.Normal)
                {
                    return this.VaultModeParentDataSource?.IsOffline
                        ?? this.isOffline;
                }

                return this.isOffline;
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    this.VaultModeParentDataSource.IsOffline = value;
                    return;
                }

                // Changing the offline flag also overwrites the ready flag with the same value.
                // Going offline marks the data source ready, and going online clears isReady, so
                // IsReady then depends on IsLogged until something sets it again.
                var oldValue = this.isOffline;
                this.isOffline = value;
                this.IsReady   = value;
                // OfflineChanged fires only on a real transition. Assigning the same value twice
                // does not re-run derived-class reactions.
                if (oldValue != value)
                {
                    this.OfflineChanged();
                }
            }
        }

        /// <summary>
        /// Flags the offline cache as dirty and requiring a rebuild.
        /// </summary>
        [XmlIgnore]
        public bool IsOfflineCacheDirty { get; set; }

        [XmlIgnore]
        public bool IsOfflineInitialized { get; set; }

        public virtual bool IsOnboardingMessagesSupported => false;

        public virtual bool IsPrivateVaultFavoritesSupported => true;

        public virtual bool IsPrivateVaultMigrationSupported => false;

        [XmlIgnore]
        public virtual bool IsReadOnly { get; set; }

        [XmlIgnore]
        public virtual bool IsReadOnlyFromMajorVersionMismatch => false;

        [XmlIgnore]
        public virtual bool IsReady
        {
            get
            {
                if (this.VaultMode != VaultMode.Normal)
                {
                    // Precedence matters here. `??` binds looser than `||`, so this reads the
                    // parent's IsReady when a parent exists and falls back to (isReady ||
                    // IsLogged) only when there is none.
                    return this.VaultModeParentDataSource?.IsReady ?? this.isReady || this.IsLogged;
                }

                return this.isReady || this.IsLogged;
            }
            set => this.isReady = value;
        }

        public bool IsReadyOrOffline => this.IsReady || this.IsOffline;

        public virtual bool IsRemoved => false;

        public virtual string IsRemovedMessage =>
            string.Format(
                MsgResources.XIsNoLongerSupported,
                this.TypeName + " " + UIResources.lblDataSource.ToLower()
            );

        public virtual bool IsRootTemplatesSupported => false;

        public virtual bool IsSealedEntriesSupported => false;

        /// <summary>Sealed credential entries may be linked to entries where the data source supports sealed entries.</summary>
        public virtual bool IsSealedLinkedCredentialsSupported => IsSealedEntriesSupported;

        public bool IsSecuritySupported => this.Security.IsSupported;

        public virtual bool IsServerBackupSupported => false;

        public virtual bool IsSharedTemplateSupported => true;

        public bool IsSQLite => this.DataSourceType == DataSourceType.SQLite;

        public virtual bool IsSynchronizerSchedulerSupported => false;

        public virtual bool IsSyncVaultsSupported => false;

        public virtual bool IsSystemSettingsPermissionsSupported => false;

        /// <summary>Whether the data source hands out portable (offline) licenses.</summary>
        public virtual bool SupportPortableLicense => false;

        public virtual bool IsTwoFactorAvailable
        {
            get
            {
                // A vault clone reports the parent's availability when the parent has two-factor
                // info, and otherwise falls back to its own.
                if (this.VaultMode != VaultMode.Normal)
                {
                    if (this.VaultModeParentDataSource?.TwoFactorInfo != null)
                    {
                        return this.VaultModeParentDataSource.TwoFactorInfo.IsAvailable;
                    }
                }

                return this.TwoFactorInfo != null && this.TwoFactorInfo.IsAvailable;
            }
        }

        [XmlIgnore]
        public bool IsTwoFactorChecked { get; set; }

        public virtual bool IsTwoFactorLocked
        {
            get
            {
                // Clones report the parent's lock so that two-factor is asked once for the whole
                // family of instances.
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    return this.VaultModeParentDataSource.IsTwoFactorLocked;
                }

                // Once the check has passed, the data source is no longer locked. While unchecked,
                // it is locked exactly when two-factor is available.
                if (this.IsTwoFactorChecked)
                {
                    return false;
                }

                if (this.TwoFactorInfo == null)
                {
                    return false;
                }

                if (this.TwoFactorInfo.IsAvailable)
                {
                    return true;
                }

                return false;
            }
        }

        public virtual bool IsUsageProfileSupported => this.Security.IsUserProfileSupported;

        public virtual bool IsUserVaultRestrictionSupported => false;

        public virtual bool IsVaultAccessRequestSupported => false;

        public virtual bool IsVaultOwnerSupported => true;

        public virtual bool IsWebEmbeddedSupported => false;

        public virtual bool IsWorkspaceOfflineModeSupported => false;

        [DefaultValue(OfflineMode.Default)]
        public OfflineMode LastKnownOfflineMode { get; set; }

        [XmlIgnore]
        public string LastSystemMessage { get; set; }

        [DefaultValue("")]
        public string LockUICode { get; set; }

        [XmlIgnore]
        public LogSubDataSource Log { get; private set; }

        /// <summary>Gets a value indicating whether the data source has Master Key implementation.</summary>
        public virtual bool MasterPasswordEnabled => false;

        [XmlIgnore]
        public MessageSubDataSource Message { get; private set; }

        public BaseOfflineEngine MetaOfflineEngine => OfflineManager.GetMetaOfflineEngine(this);

        [XmlIgnore]
        public MigrateDataSourceSubDataSource MigrateDataSource { get; private set; }

        /// <summary>The data source most recently used list of services.</summary>
        [XmlIgnore]
        public SELROVIASubDataSource SELROVIA { get; private set; }

        public virtual bool MustFetchBadges => true;

        public virtual bool MustRedirectLicenseToStaging => OptionManager.Options.RedirectLicenseToStaging;

        public virtual bool MustResolveSensitiveProperties => false;

        [DefaultValue("")]
        public string Name { get; set; }

        public virtual string NameID => "DataSource" + this.DataSourceType.ToString();

        [XmlIgnore]
        public OfflineSubDataSource Offline { get; private set; }

        public BaseOfflineEngine OfflineEngine => this.Engine.OfflineEngine;

        public virtual OfflineMode OfflineMode
        {
            // Returns the most permissive flag that is set, in the order edit, then offline mode,
            // then caching. An OfflineModeOverride other than Default replaces this resolution
            // completely.
            get => this.OfflineModeOverride != OfflineMode.Default
                ? this.OfflineModeOverride
                : this.AllowOfflineEdit
                    ? OfflineMode.OfflineEdit
                    : this.AllowOfflineMode
                        ? OfflineMode.OfflineMode
                        : this.AllowOfflineCaching
                            ? OfflineMode.AllowOffline
                            : OfflineMode.None;
            set
            {
                // Each level also switches on the levels below it, so the getter reads back the
                // same value. Default and unknown values leave the flags untouched.
                switch (value)
                {
                    case OfflineMode.None:
                        this.AllowOfflineCaching = false;
                        this.AllowOfflineMode    = false;
                        this.AllowOfflineEdit    = false;
                        break;
                    case OfflineMode.AllowOffline:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode    = false;
                        this.AllowOfflineEdit    = false;
                        break;
                    case OfflineMode.OfflineMode:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode    = true;
                        this.AllowOfflineEdit    = false;
                        break;
                    case OfflineMode.OfflineEdit:
                        this.AllowOfflineCaching = true;
                        this.AllowOfflineMode    = true;
                        this.AllowOfflineEdit    = true;
                        break;
                    default: break;
                }
            }
        }

        public SecureString OfflinePassword
        {
            get
            {
                // The derived key is computed once and cached. Changing ID, the machine name, the
                // offline security option or OfflineManager.Password has no effect until
                // ResetOfflinePassword clears the cache. An OfflineSecurity value that is neither
                // Compatible nor Secure leaves it null.
                if (this.connectionPassword == null)
                {
                    switch (OptionManager.OptionSensitive.OfflineSecurity)
                    {
                        // Using the password.
                        case OfflineSecurity.Compatible:
                            // Compatible mode hashes only the machine name and the data source ID,
                            // so the result depends on no user input and changes when either of
                            // these changes.
                            this.connectionPassword =
                                EncryptionManager
                                    .CreateHash(this.DefaultSecurity)
                                    .ToSecureString();
                            break;
                        case OfflineSecurity.Secure:
                            // Secure mode puts the user's offline password in front of the same
                            // machine and ID string before hashing, so the key also changes when
                            // that password changes.
                            this.connectionPassword =
                                EncryptionManager
                                    .CreateHash(
                                        OfflineManager.Password.FromSecureString() + this.DefaultSecurity
                                    )
                                    .ToSecureString();
                            break;
                    }
                }

                return this.connectionPassword;
            }
        }

        /// <summary>
        /// Gets or sets the the current offline file version.
        /// </summary>
        [XmlIgnore]
        public int OfflineVersion { get; set; }

        [DefaultValue("")]
        public string OnlineBackupDataSourceName { get; set; }

        [XmlIgnore]
        public PamSubDataSource Pam { get; set; }

        [XmlIgnore]
        public PamAnyIdentityTemplateSubDataSource PamAnyIdentityTemplate { get; set; }

        [XmlIgnore]
        public PamPropagationScriptsSubDataSource PamPropagationScripts { get; set; }

        [XmlIgnore]
        public PasswordHistorySubDataSource PasswordHistory { get; private set; }

        [DefaultValue("")]
        public string PingCustomHost { get; set; }

        [DefaultValue(0)]
        public int PingCustomPort { get; set; }

        [DefaultValue(PingOnlineMethod.Default)]
        public PingOnlineMethod PingOnlineMethod { get; set; }

        /// <summary>
        /// Override the detected private vault connection type.
        /// </summary>
        [DefaultValue(PrivateVaultConnectionType.Default)]
        public PrivateVaultConnectionType PrivateVaultConnectionType { get; set; }

        public virtual PrivateVaultConnectionType PrivateVaultConnectionTypeDefaultValue =>
            PrivateVaultConnectionType.Default;

        /// <summary>
        /// An explicit setting wins. Default defers to the virtual
        /// PrivateVaultConnectionTypeDefaultValue, which is itself Default unless overridden.
        /// </summary>
        public PrivateVaultConnectionType PrivateVaultConnectionTypeResolved => this.PrivateVaultConnectionType
           != PrivateVaultConnectionType.Default
            ? this.PrivateVaultConnectionType
            : this.PrivateVaultConnectionTypeDefaultValue;

        /// <summary>
        /// Used for the OnlineDrive option only.
        /// </summary>
        [DefaultValue("")]
        public string PrivateVaultFileName { get; set; }

        /// <summary>
        /// If we are using <see cref="PrivateVaultConnectionType.OnlineDrive"/>, this is the master key to read/write
        /// data file.
        /// </summary>
        [XmlIgnore]
        public SecureString PrivateVaultMasterKey { get; set; }

        [XmlIgnore]
        public virtual string PrivateVaultMasterKeyPassword
        {
            get => string.IsNullOrEmpty(this.SafePrivateVaultMasterKeyPassword)
                ? string.Empty
                : Managers.EncryptionManager.DecryptBasic(this.SafePrivateVaultMasterKeyPassword, Key());
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePrivateVaultMasterKeyPassword = string.Empty;
                }
                else
                {
                    this.SafePrivateVaultMasterKeyPassword =
                        Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(true)]
        public bool PrivateVaultPromptForMasterKeyPassword { get; set; }

        [DefaultValue(false)]
        public bool PromptForOfflineMode
        {
            get
            {
                // This is also shared with the parent. Without one, the local field is used.
                if (this.VaultMode != VaultMode.Normal)
                {
                    return this.VaultModeParentDataSource?.PromptForOfflineMode
                        ?? this.promptForOfflineMode;
                }

                return this.promptForOfflineMode;
            }
            set
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    this.VaultModeParentDataSource.PromptForOfflineMode = value;
                    return;
                }

                this.promptForOfflineMode = value;
            }
        }

        [DefaultValue(false)]
        public bool ProtectWithFingerprint { get; set; }

        [XmlIgnore]
        public virtual int RecommendedVaultSize => -1;

        [DefaultValue("")]
        public virtual string RepositoryID
        {
            // Never returns null. An unset repository reads as an empty string.
            get { return this.repositoryId ?? string.Empty; }

            // Waiting for SQL to convert this to a GUID so we can make sure it is set correctly.
            set
            {
                // Assignments are ignored outside Normal mode and for the global repository ID, so
                // the stored value can only be a real repository of the primary data source.
                if (this.VaultMode == VaultMode.Normal
                    && !RepositoryConsts.IsGlobalRepositoryID(value))
                {
                    // When repositories aren't supported, the "none" ID is normalised to the empty
                    // GUID string.
                    if (!this.Security.IsRepositorySupported
                        && RepositoryConsts.IsNoneRepositoryID(value))
                    {
                        this.repositoryId = GuidExtensions.EmptyGuidString;
                        return;
                    }

                    this.repositoryId = value;
                }
            }
        }

        public VaultSyncMode ResolvedVaultSyncMode => this.VaultSyncMode != VaultSyncMode.Default
            ? this.VaultSyncMode
            : this.DefaultVaultSyncMode;

        [DefaultValue("")]
        public string SafeBackupMasterkey { get; set; }

        [XmlIgnore]
        [SensitiveProperty(SensitivePropertyType.Password)]
        public string ScriptingApplicationPassword
        {
            get => string.IsNullOrEmpty(this.ScriptingSafeApplicationPassword)
                ? string.Empty
                : BusinessManager.EncryptionService.DecryptBasic(
                    this.ScriptingSafeApplicationPassword,
                    Key()
                );
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.ScriptingSafeApplicationPassword = string.Empty;
                }
                else
                {
                    this.ScriptingSafeApplicationPassword =
                        BusinessManager.EncryptionService.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue("")]
        public string ScriptingTenantID { get; set; }

        [XmlIgnore]
        public SecuritySubDataSource Security { get; private set; }

        public string SecurityProviderClientConfiguration { get; set; }

        /// <summary>
        /// In user mode the key includes the user, for example "{ID}-{UserInfoID}", so each user's
        /// vault gets its own provider entry. Otherwise it is just the ID text.
        /// </summary>
        public string SecurityProviderKey => this.UserVaultMode
            ? $"{this.ID}-{this.Context.UserInfoID}"
            : this.IDString;

        [XmlIgnore]
        public virtual SessionCachingType SessionCachingType
        {
            // Always reports Internal. Only assigning None has an effect, which switches
            // CachingMode to DoNotUse. ShouldSerializeSessionCachingType keeps this out of the
            // XML.
            get => SessionCachingType.Internal;
            set
            {
                if (value == SessionCachingType.None)
                {
                    this.CachingMode = CachingMode.DoNotUse;
                }
            }
        }

        public virtual bool SharedSettingsSupported => false;

        [XmlIgnore]
        public StateSubDataSource State { get; private set; }

        /// <summary>
        /// Gets a String value indicating which type of <code>DataSourceType</code> this data source instance
        /// represents.
        /// </summary>
        public virtual string SubTypeValue => string.Empty;

        public virtual bool SupportAdministrationLicenseCount => false;

        public virtual bool SupportAdministrationSecurityDashboard => false;

        public virtual bool SupportBackup => false;

        public virtual bool SupportClientLinkedAccountInjection => true;

        public virtual bool SupportDatabaseAccountSettings => true;

        public virtual bool SupportDatabaseDiagnostic => false;

        public virtual bool SupportDataSourceInfoHtml => false;

        public virtual bool SupportDataSourceMigration => false;

        [XmlIgnore]
        public virtual bool SupportFavoriteFolders => true;

        public virtual bool SupportDefaultApplicationAccess => false;

        public virtual bool SupportDisablingDefaultTemplateEditing => true;

        public virtual bool SupportDocumentationTabVisibility => true;

        public virtual bool SupportDynamicRootCreation => true;

        public virtual bool SupportEditDataSourceSettings => true;

        public virtual bool SupportEmbeddedCredentials => true;

        public virtual bool SupportEntryExpiringNotification => false;

        public virtual bool SupportHandbookPageSummaries => false;

        public virtual bool SupportIntelligentCaching => false;

        public virtual bool SupportLastUsageLogs => false;

        public virtual bool SupportLogOff => false;

        /// <summary>Gets a value indicating whether the data source supports Master Key implementation.</summary>
        public virtual bool SupportMasterKey => false;

        public virtual bool SupportMultiVaultSearch => false;

        public virtual bool SupportMyPersonalCredentials => true;

        public virtual bool SupportOfflineDocumentation => false;

        /// <summary>Determines if the data source supports offline.</summary>
        public virtual bool SupportOfflineMode => false;

        public virtual bool SupportOtherApplicationsAccess => false;

        public virtual bool SupportOverrideConnectionCredentialsWithPAM => false;

        public virtual bool SupportPackDataSource => false;

        public virtual bool SupportPAM => false;

        public virtual bool SupportPAMApproval => false;

        public virtual bool SupportPamCheckoutReviewers => false;

        public virtual bool SupportPamCheckoutSendToAllApprovers => false;

        public virtual bool SupportPAMDashboard => false;

        public virtual bool SupportPAMUsagePolicies => false;

        public virtual bool SupportPAMVault => false;

        /// <summary>
        /// The privileged-session monitoring view; no data source of this version offers it (its view model is in no file).
        /// </summary>
        public virtual bool SupportPrivilegedSessionMonitoring => false;

        public virtual bool SupportPingOnline => false;

        public virtual bool SupportPingOnlineVPN => false;

        public virtual bool SupportPrivateVaultRootCreation => true;

        public virtual bool SupportRecordingServer => false;

        public virtual bool SupportRemoteTRPRecording => false;

        public virtual bool SupportReportAnIssue => false;

        public virtual bool SupportReports => true;

        /// <summary>
        /// Bit test on the flags value. Folder favorites roam only when the Folder bit is set in
        /// SupportRoamingSettings.
        /// </summary>
        public bool SupportRoamingFolderFavorites =>
            ((int)this.SupportRoamingSettings & (int)SupportRoamingSetting.Folder) == (int)SupportRoamingSetting.Folder;

        public bool SupportRoamingRepositoryFavorites => ((int)this.SupportRoamingSettings &
                                                           (int)SupportRoamingSetting.Repository) ==
                                                         (int)SupportRoamingSetting.Repository;

        public virtual SupportRoamingSetting SupportRoamingSettings => SupportRoamingSetting.None;

        /// <summary>Indicates if the data source supports renaming of a child group.</summary>
        public virtual bool SupportsChildGroupRename => false;

        public virtual bool SupportsDocumentTemplatesStoredInDatabase => false;

        public virtual bool SupportServerCacheReset => false;

        /// <summary>Whether or not the current data source supports a force comment on checkout.</summary>
        [DefaultValue(false)]
        public virtual bool SupportsForceCheckoutComment => false;

        /// <summary>Indicates if the data source supports renaming of the &quot;single&quot; root group.</summary>
        public virtual bool SupportsSingleGroupRename => false;

        /// <summary>
        /// Indicates if the data source supports renaming of &quot;sub&quot; connection groups on web variants of
        /// the server.
        /// </summary>
        public virtual bool SupportsSubConnectionGroupRename => false;

        /// <summary>
        /// Indicates if the data source supports the sub connection api, which allows migration of connections from
        /// the Global vault to the user vault.
        /// </summary>
        public virtual bool SupportSubConnectionMigration => false;

        public virtual bool SupportTemplatePermissions => true;

        public virtual bool SupportTimeBasedAccess => false;

        public virtual bool SupportUserTimeBasedAccess => false;

        public virtual bool SupportValidateToken => false;

        public virtual bool SupportVaultContentTypeInRepositorySettings => false;

        [XmlIgnore]
        public TemplateSubDataSource Template { get; private set; }

        [XmlIgnore]
        public TodoSubDataSource Todo { get; private set; }

        public TwoFactorInfo TwoFactorInfo { get; set; }

        /// <summary>
        /// Elements the serializer does not map are kept here and written back out, so a save does
        /// not drop settings it cannot read.
        /// </summary>
        [XmlAnyElement]
        // Required to avoid changes in settings due to incompatibilities between versions
        public XmlElement[] UnknownProperties { get; set; }

        /// <summary>
        /// The updater is created lazily. Because CreateDatabaseUpdater returns null in this class,
        /// the factory is called again on every access until it returns an instance.
        /// </summary>
        [XmlIgnore]
        public DatabaseUpdater Upgrader => this.upgrader ?? (this.upgrader = this.CreateDatabaseUpdater());

        [XmlIgnore]
        public virtual bool UserCancelled
        {
            get
            {
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    return this.VaultModeParentDataSource.UserCancelled;
                }

                return this.userCancelled || UserCanceledSaver.IsUserCancelled(this);
            }
            set
            {
                // Unlike the other delegated flags, there is no early return. The value is pushed
                // to the parent and also recorded locally and in UserCanceledSaver.
                if (this.VaultMode != VaultMode.Normal
                    && this.VaultModeParentDataSource != null)
                {
                    this.VaultModeParentDataSource.UserCancelled = value;
                }

                // Only a cancel is recorded in UserCanceledSaver. Setting false clears the local
                // field alone, and the getter keeps returning true while UserCanceledSaver still
                // reports a cancel for this instance.
                if (value)
                {
                    UserCanceledSaver.UserCancel(this);
                }

                this.userCancelled = value;
            }
        }

        /// <summary>
        /// If something is accessing us as a <see cref="VaultMode.Normal"/>, we need to know about our user vault counterpart.
        /// </summary>
        [XmlIgnore]
        public BaseConnectionDataSource UserVaultDataSource { get; set; }

        [XmlIgnore]
        public bool UserVaultMode => this.VaultMode == VaultMode.User;

        /// <summary>
        /// Vault mode of our data source.
        /// </summary>
        [XmlIgnore]
        public VaultMode VaultMode { get; private set; }

        /// <summary>
        /// If the current vault mode in <see cref="VaultMode.User"/>, it is the parent <see cref="VaultMode.Normal"/> data source.
        /// </summary>
        [XmlIgnore]
        public BaseConnectionDataSource VaultModeParentDataSource { get; private set; }

        [DefaultValue(VaultSyncMode.Default)]
        public VaultSyncMode VaultSyncMode { get; set; }

        [DefaultValue("")]
        public string VersionStamp { get; set; }

        /// <summary>
        /// Pertains to VPN activities related to the data source specifically.  There are currently three functions
        /// that the VPN logic implements and provides to perform VPN conversations:
        /// 
        /// <list type="bullet">
        /// <item><see cref="PingOnline()" /> - used to determine if or if not the data source is online.</item>
        /// <item><see cref="OfflineManager" /> - used to determine if or if not the data source is offline.</item>
        /// <item><see cref="Connection.ConnectConnection()" /> -
        /// optionally autoconnects to the connections
        /// specified VPN.</item>
        /// </list>
        /// </summary>
        public VPNConnection VPN { get; set; }

        /// <inheritdoc />
        IConnectionEngine IConnectionDataSource.Engine => this.Engine;

        Connection[] IConnectionDataSource.GetConnections() => this.GetConnections();

        bool? IConnectionDataSource.SaveConnection(Connection connection) => this.SaveConnection(connection);

        protected string DefaultLargeImageFileName => FileManager.GetImageNameFromDefaultDirectory(
            this.NameID + "Large.png"
        );

        protected string DefaultSmallImageFileName => FileManager.GetImageNameFromDefaultDirectory(
            this.NameID + "Small.png"
        );

        protected virtual OfflineMode OfflineModeOverride => OfflineMode.Default;

        private string DefaultSecurity => Environment.MachineName + this.ID.ToString();

        public virtual SaveDataRowResult AddOrUpdateLicense(DataSourceLicense license)
        {
            // The in-memory settings are updated before the save is attempted.
            DataSourceSettings dss = this.Context.DataSourceSettings;
            List<DataSourceLicense> licenseList = dss.Licenses.ToList();
            bool licenseAlreadyExist = licenseList.Any(l => l.ID == license.ID);

            if (licenseAlreadyExist)
            {
                // An existing license with the same ID is replaced. The replacement is appended at
                // the end, so the license order can change.
                licenseList.RemoveAll(l => l.ID == license.ID);
            }

            licenseList.Add(license);
            dss.Licenses = licenseList.ToArray();

            // SaveLicense returns NotSupported in this class, so without an override this method
            // always returns Nothing.
            if (this.SaveLicense(licenseList.ToArray()).Result != SaveResult.Sucess)
            {
                return SaveDataRowResult.Nothing;
            }

            // Reload license in our current data source settings.
            ConnectionManager.RefreshDataSourceSettings();

            if (!licenseAlreadyExist)
            {
                return SaveDataRowResult.Add;
            }

            return SaveDataRowResult.Edit;
        }

        /// <summary>
        /// Called after <see cref="ActionManager.SelectDataSource"/> selects this data source as active.
        /// Will call Load and Read activities.
        /// This is called after SELROVIA has been handled.
        /// You can overwrite this to do post selection actions.
        /// To do pre selection actions, use <see cref="Initialize"/> instead.
        /// </summary>
        public virtual void AfterSelect()
        {
        }

        public bool AllowOffline(ConnectionEngine engine = null,
                                 OfflineMode offlineMode = OfflineMode.AllowOffline,
                                 bool skipRepository = false)
        {
            // Every gate is a bit mask that is ANDed together: the policy, the data source's own
            // support, the repository's allowance (all bits when skipRepository is true or no
            // repository is known), the configured OfflineMode and the requested mode. The result
            // must still hold every requested bit. For example, a request for AllowOffline on a
            // data source whose SupportOfflineMode is false meets a None mask, ANDs to 0 and
            // returns false. A request of OfflineMode.None is always satisfied.
            return (PolicyManager.Policy.OfflineMode & (this.SupportOfflineMode ? OfflineMode.AllowOffline |
                OfflineMode.OfflineMode |
                OfflineMode.OfflineEdit : OfflineMode.None)
                & (skipRepository ? OfflineMode.AllowOffline | OfflineMode.OfflineMode | OfflineMode.OfflineEdit : (engine ?? this.Engine).Repository?.IsAllowedOffline
                                                                                                                  ?? true
                    ? OfflineMode.AllowOffline | OfflineMode.OfflineMode | OfflineMode.OfflineEdit
                    : OfflineMode.None) & this.OfflineMode & offlineMode) == offlineMode;
        }

        public Connection[] ApplyDataSourceFilters(Connection[] connectionList)
        {
            if (ArrayUtils.IsNullOrEmpty(connectionList))
            {
                // Null or empty input is returned as is, and the same array instance comes back
                // when there are no filters. A new array is created only when filtering happens.
                return connectionList;
            }

            if (!this.Filters.HasFilters)
            {
                return connectionList;
            }

            return connectionList.Where(c => this.Filters.Validate(c)).ToArray();
        }

        public virtual void ApproveAccessRequest(
            Guid id,
            string authorizedUserName,
            AccessRequestEntity accessRequest)
        {
        }

        public virtual void ApproveVaultAccessRequest(
            Guid id,
            string authorizedUserName,
            RepositoryAccessRequestEntity accessRequest,
            PamRoleType pamRoleToGrant = PamRoleType.NoRole)
        {
        }

        public virtual bool Authenticate()
        {
            return true;
        }

        public virtual Connection[] BeforeImportFromFile(Connection[] connections)
        {
            return connections;
        }

        /// <summary>
        /// Called before <see cref="ActionManager.SelectDataSource"/> selects another data source.
        /// Will ask if any operation are pending before continuing.
        /// You can overwrite this to do pre unselection actions.
        /// </summary>
        public virtual void BeforeUnselect()
        {
        }

        public virtual void BeginBatch()
        {
            // Nested batches are counted. IsInBatch stays true until the same number of EndBatch
            // calls have been made.
            this.isInBatchCount++;
            BackupManager.BeginBatch();
        }

        public virtual bool CanMigrateDataSource()
        {
            return true;
        }

        /// <summary>
        /// Sealed entries cannot be edited until they have been unsealed.  This specific call allows a data source
        /// inheriting class to return values based on any factors the data source may use to determine whether or not
        /// a connection can be accessed, typically this is used in protection when the connection is in either
        /// <see cref="Connection.IsOnline"/> or <see cref="Connection.OnlineCredentials"/>
        /// being true.
        /// </summary>
        /// <param name="connectionId">The connection's ID - typically <see cref="Connection.ID"/>.</param>
        public virtual bool CanSealConnection(string connectionId)
        {
            // By default whether a connection can be sealed depends only on data source support,
            // not on the connection.
            return this.IsSealedEntriesSupported;
        }

        public virtual void Clean()
        {
        }

        public virtual void ClearCredentials()
        {
            // A fresh TwoFactorInfo with type None replaces the old one instead of clearing it, so
            // HasTwoFactorConfigured reads false afterwards.
            this.TwoFactorInfo = new TwoFactorInfo();
            this.TwoFactorInfo.AuthenticationType = TwoFactorAuthenticationType.None;
            this.DuoApiHostname              = string.Empty;
            this.DuoIntegrationKey           = string.Empty;
            this.DuoSecretKey                = string.Empty;
            this.DuoUsername                 = string.Empty;
            this.ScriptingApplicationPassword = string.Empty;
            this.ScriptingTenantID           = string.Empty;
        }

        public virtual void ClearOldStyleUserVault(Guid? userID)
        {
        }

        public virtual void ClearSecurityProvider()
        {
        }

        /// <summary>
        /// Clone all datasource fields.
        /// </summary>
        /// <summary>
        /// Copies the settings this class declares (its public read/write properties that are
        /// saved, i.e. not [XmlIgnore]) to dataSource; subclasses copy their own after calling it.
        /// </summary>
        public virtual void Assign(BaseConnectionDataSource dataSource)
        {
            if (dataSource == null)
                return;

            foreach (var property in typeof(BaseConnectionDataSource).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                    && property.GetSetMethod() != null && !Attribute.IsDefined(property, typeof(XmlIgnoreAttribute)))
                {
                    property.SetValue(dataSource, property.GetValue(this));
                }
            }
        }

        public BaseConnectionDataSource Clone()
        {
            // Concrete types must work with Create. The default uses Activator and so needs a
            // public parameterless constructor. A null result is passed on as null.
            BaseConnectionDataSource result = this.Create();

            if (result == null)
            {
                return null;
            }

            this.Assign(result);

            return result;
        }

        /// <summary>
        /// Configure and sets a <see cref="BaseConnectionDataSource"/> to a different <see cref="VaultMode"/>.
        /// </summary>
        /// <param name="parent">User vault mode required this parameter to be not nul.</param>
        /// <param name="userId">The user whom data source is used to load and store data. If the data source is not
        /// user specific, it is the global vault.</param>
        public void ConfigureVaultMode(BaseConnectionDataSource parent = null, Guid? userId = null)
        {
            // Any user ID other than the global repository ID, and also a missing ID, puts the
            // instance in User mode. Only the global repository ID gives Global. Normal mode is
            // never set here, so a configured clone stays out of Normal for its lifetime.
            this.VaultMode = userId.HasValue && userId == RepositoryManager.GlobalRepositoryID
                ? VaultMode.Global
                : VaultMode.User;

            if (userId.HasValue)
            {
                // This writes the field directly because the RepositoryID setter ignores
                // assignments once VaultMode is no longer Normal, and VaultMode has already been
                // changed above.
                this.repositoryId = userId.ToString().ToLower();
            }

            if (parent != null)
            {
                // The clone takes the parent's ID and Name, so IDString, DBID's fallback and
                // ToString match the parent. Setting ID also clears the cached ID string.
                this.ID   = parent.ID;
                this.Name = parent.Name;
            }

            this.VaultModeParentDataSource = parent;
        }

        /// <summary>
        /// Determines if the specified ID is used by an existing connection.
        /// </summary>
        /// <remarks>
        /// While a connection state could be used as well for highest accuracy, this is the simplified approach when
        /// dealing with vault mode related functionality.  This also prevents a back and forth of data source settings
        /// retrievals to test each item for existence.
        /// </remarks>
        /// <param name="id">The identity of the connection as found in either <see cref="Connection.ID"/> or
        /// <see cref="Connection.IDSafe"/>.</param>
        /// <returns></returns>
        public virtual bool ConnectionIDExists(Guid id)
        {
            return false;
        }

        public virtual object ConvertVersionFromBytes(byte[] bytes)
        {
            return bytes;
        }

        public virtual byte[] ConvertVersionToBytes(object value)
        {
            // Anything that is not a byte array, including null, maps to MinVersion, so the engine
            // then treats the data as not yet loaded.
            return value as byte[] ?? ConnectionEngine.MinVersion;
        }

        public virtual void CreateAccessRequest(
            AccessRequestEntity accessRequest,
            AccessRequestEntity[] linkedRequests = null)
        {
        }

        public virtual string CreateDataSourceAnalysis()
        {
            StringBuilder st = new StringBuilder();

            // The report describes the currently active engine. Its repository, settings and
            // counts come from EngineCurrencyManager.DataSourceEngine, while the ID, type name and
            // security lines come from this instance.
            ConnectionEngine engine = EngineCurrencyManager.DataSourceEngine;
            ConnectionEngineStats stats = engine.Stats;

            st.AppendLine("Data source ID:              " + this.ID);
            st.AppendLine("Repositories (count):        " + engine.DataSource.Security.GetRepositoryCount());
            st.AppendLine("Data source type:            " + this.TypeName);
            st.AppendLine(
                "Data source settings size:   " + GetDataSourceSettingSize().FormatByteToString(false, false)
            );
            st.AppendLine(
                "User specific settings size: " + GetUserSpecificSettingSize().FormatByteToString(false, false)
            );
            st.AppendLine(
                "Connection protocol:         " + (this.Security.IsConnectionSecured
                    ? string.Format("{0} - {1}", this.Security.ConnectionProtocol, UIResources.lblSecured)
                    : this.Security.ConnectionProtocol)
            );
            // The extended stats must be generated before the item, variable and per-type counts
            // below are read from stats.
            stats.GenerateExtendedStats();
            string offlineSetting =
                $"{engine.GetOfflineMode()} ({this.CachingMode}, {OfflineManager.OfflineEngineType(this)})";
            st.AppendLine("Caching/Offline:             " + offlineSetting);
            st.AppendLine("Allow connection states:     " + engine.DataSourceSettings.AllowConnectionStates);
            st.AppendLine(string.Empty);
            st.AppendLine($"Repository (ID):  {engine.Repository?.Name}({engine.RepositoryID})");
            st.AppendLine($"Repository size:  {GetDataSourceSize().FormatByteToString(false, false)}");
            st.AppendLine($"Entries/Items:    {engine.InternalConnectionList.Count,5}/{stats.ItemCount}");
            st.AppendLine($"  Sessions:       {stats.SessionCount,5}");
            st.AppendLine($"  Data entries:   {stats.DataEntryCount,5}");
            st.AppendLine($"  Credentials:    {stats.CredentialCount,5}");
            st.AppendLine($"  Sub entries:    {stats.SubConnectionCount,5}");
            st.AppendLine($"  Documents:      {stats.DocumentCount,5}");
            st.AppendLine($"  Contacts:       {stats.ContactCount,5}");
            int subItemCount = stats.SessionCount + stats.DataEntryCount + stats.CredentialCount +
                               stats.SubConnectionCount + stats.DocumentCount + stats.ContactCount;
            st.AppendLine($"  -->Sub total:   {subItemCount,5}");
            st.AppendLine(string.Empty);
            st.AppendLine($"  Session tools:  {stats.SessionScriptToolCount,5}");
            st.AppendLine($"  Folders:        {stats.GroupCount,5}");
            // Sub entries are counted inside the sub total but removed from the grand total. For
            // example, 10 sessions, 2 data entries, 3 credentials, 4 sub entries, 1 document and 0
            // contacts give a sub total of 20. With 5 session tools and 6 folders the total is 20
            // + 5 + 6 - 4 = 27.
            int itemCount = subItemCount + stats.SessionScriptToolCount + stats.GroupCount - stats.SubConnectionCount;
            st.AppendLine($"  --> Total:      {itemCount,5}");
            st.AppendLine(string.Empty);
            st.AppendLine($"Entries with variables: {stats.EntryWithVariableCount,5}");
            st.AppendLine($"Virtual folders:        {stats.VirtualGroupCount,5}");
            st.AppendLine($"Custom images:          {this.GetCustomImageCount(false),5}");
            st.AppendLine($"Custom images (legacy): {this.GetCustomImageCount(true),5}");
            st.AppendLine($"RTF notes:              {GetRTFNoteCount(),5}");
            st.AppendLine(string.Empty);
            if (!ArrayUtils.IsNullOrEmpty(stats.Variables))
            {
                st.AppendLine("Variables:");
                stats.Variables.ForEach(v => st.AppendLine($"  {v.Name,-22}{v.Count,5}"));
                st.AppendLine(string.Empty);
            }

            st.AppendLine($"Connection client version:  0x{engine.ConnectionCacheVersion.ToHex()}");
            if (engine.DataSource.IsAdvancedDataSource)
            {
                byte[][] versions = engine.DataSource.GetServerVersions();
                // The server and history versions are printed only when exactly two arrays come
                // back, first the server version and then the history version. Any other shape
                // skips both lines.
                if (!ArrayUtils.IsNullOrEmpty(versions) && versions.Length == 2)
                {
                    st.AppendLine($"Connection server version:  0x{versions[0].ToHex()}");
                    st.AppendLine($"Connection history version: 0x{versions[1].ToHex()}");
                }
            }

            return st.ToString();
        }

        public virtual string CreateEntryWebUrl(Connection connection)
        {
            if (connection == null)
            {
                return string.Empty;
            }

            // RDP transport documents get a download link. Every other type uses the default
            // action.
            if (connection.ConnectionType == ConnectionType.RDPTransportDocument)
            {
                return ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.DownloadTRP);
            }

            return ProtocolHandlerManager.GenerateUri(connection, ProtocolHandlerAction.Open);
        }

        /// <summary>
        /// Batched functionality to all data source and make our code easier to read.
        /// </summary>
        public virtual FeatureSubDataSource CreateFeatureSubDataSource()
        {
            return new FeatureSubDataSource();
        }

        public virtual Connection CreateRoot(Guid? id)
        {
            return Connection.CreateRoot(id);
        }

        public virtual void CreateVaultAccessRequest(RepositoryAccessRequestEntity accessRequest)
        {
        }

        public virtual Guid[] DeleteConnectionsBatch(Connection[] connections)
        {
            return connections.Select(c => c.ID).ToArray();
        }

        public virtual bool DeleteDataSourceSettingHistory(int historyId)
        {
            return false;
        }

        public virtual bool DeleteLicense(DataSourceLicense license)
        {
            DataSourceSettings dss = this.Context.DataSourceSettings;

            List<DataSourceLicense> licenseList = dss.Licenses.ToList();

            // When no license matches, Remove receives null and changes nothing, but the unchanged
            // list is still saved.
            licenseList.Remove(licenseList.FirstOrDefault(l => l.ID == license.ID));

            dss.Licenses = licenseList.ToArray();

            // License references held by users are removed only after the settings save succeeds.
            if (this.SaveLicense(licenseList.ToArray()).Result != SaveResult.Sucess)
            {
                return false;
            }

            // Remove all license reference in users.
            this.Security.DeleteLicenseFromUsers(license);

            // Reload license in our current data source settings.
            ConnectionManager.RefreshDataSourceSettings();

            return true;
        }

        public virtual void DeletePasswordTemplate(PasswordConfiguration template)
        {
            DataSourceSettings dss = this.GetEditDataSourceSettings();
            // Templates are matched by Name only. A match is removed and the template is not
            // re-added, and the settings are saved even when nothing matched.
            int index = dss.PasswordConfigurationTemplates.FindIndex(
                t => t.Name == template.Name
            );
            if (index >= 0)
            {
                dss.PasswordConfigurationTemplates.RemoveAt(index);
            }

            this.SaveDataSourceSettings(dss);

            ConnectionManager.RefreshDataSourceSettings();
        }

        public virtual void DenyAccessRequest(
            Guid id,
            string authorizedUserName,
            AccessRequestEntity accessRequest)
        {
        }

        public virtual void DenyVaultAccessRequest(
            Guid id,
            string authorizedUserName,
            RepositoryAccessRequestEntity accessRequest)
        {
        }

        public virtual void DaldevelSendSendMessage(DaldevelSendMessage message)
        {
        }

        public virtual void DisableDataSourcePassword()
        {
        }

        public virtual void Dispose()
        {
            // IsDisposed is set first, so the weak-reference checks elsewhere stop reusing this
            // instance. Filters, TwoFactorInfo and VPN are nulled, and members that read them
            // afterwards are not usable.
            this.IsDisposed = true;

            // Gracefully handles weird disposal.
            this.Filters      = null;
            this.TwoFactorInfo        = null;
            this.VPN          = null;

            // Only the user vault stored by CreateUserVaultDataSource is owned here. Instances
            // returned by its other branches are not disposed.
            this.UserVaultDataSource?.Dispose();
            this.UserVaultDataSource = null;

            // If the method above used our deep linking cache, then we just clean up to avoid memory leaks.
            if ((this.globalVaultDataSource?.TryGetTarget(out BaseConnectionDataSource value) ?? false)
                && !value.IsDisposed)
            {
                value.Dispose();
            }

            // If our object has been disposed, make sure we reset the weak reference to reflect that.
            this.globalVaultDataSource = null;
        }

        /// <summary>
        /// assumes that connectionBatch and allConnectionsToSave have their records with the same index equivellant
        /// For instance if allConnectionsToSave[0] is id 123 then connectionBatch[0] is id 123
        /// </summary>
        public virtual Guid[] EditConnectionsBatch(Connection[] connectionBatch, Connection[] allConnections)
        {
            return Array.Empty<Guid>();
        }

        public virtual void EndBatch()
        {
            // Calls must pair with BeginBatch. The count is clamped at zero, so an extra EndBatch
            // does not leave IsInBatch stuck on. BackupManager.EndBatch is still called every
            // time.
            this.isInBatchCount--;
            if (this.isInBatchCount < 0)
            {
                this.isInBatchCount = 0;
            }

            BackupManager.EndBatch();
        }

        public virtual void FetchBadges(Connection connection)
        {
            // Badges are fetched only online, when ready and with a real repository. Otherwise the
            // handbook count stays unset.
            if (this.IsOffline || !this.IsReady)
            {
                return;
            }

            if (string.IsNullOrEmpty(this.RepositoryID)
                || RepositoryConsts.IsNoneRepositoryID(this.RepositoryID))
            {
                return;
            }

            try
            {
                // The count is fetched once per connection. A missing page list is stored as 0,
                // and any failure is swallowed so that badge loading cannot stop the caller.
                if (connection.Stats.HandbookCountHasValue)
                {
                    return;
                }

                ConnectionHandbookPage[] handbookPages = this.Handbook.GetHandbookPages(connection);
                connection.Stats.HandbookCount = handbookPages?.Length ?? 0;
            }
            catch
            {
                // ignored
            }
        }

        public virtual AccessRequestEntity GetAccessRequest(Guid id)
        {
            return null;
        }

        /// <summary>
        /// Used to get Authorizers email.  Depending on the requirements it can return <see cref="User.UserID"/>
        /// Will return the current user access's email is the authorizationID is "self"
        /// </summary>
        /// <param name="authorizerId">
        /// Should be "93CEF4C5-B871-45AA-912C-A6C8C6673E62" to fetch all the admin or an user
        /// GUID to fetch one specific user.
        /// </param>
        public virtual string[] GetAccessRequestAuthorizers(string authorizerId, string[] usersToExclude = null)
        {
            // Users are read from the active data source's context, not from this instance.
            var userEntities = ConnectionManager.DataSource.Context.User.GetAllUsers(true).AsEnumerable();

            if (usersToExclude == null)
            {
                // Exclusions are compared with ID.ToString(), so the excluded IDs must be in the
                // same lowercase form to take effect.
                usersToExclude = Array.Empty<string>();
            }

            // Matching is an exact, case-sensitive string compare. The two role IDs are recognised
            // only in this uppercase form, and any other value is treated as a single user ID.
            switch (authorizerId)
            {
                //Admin Role
                case "93CEF4C5-B871-45AA-912C-A6C8C6673E62":
                    userEntities = userEntities.Where(x => x.UserSecurity.IsAdministrator &&
                        !string.IsNullOrWhiteSpace(x.UserAccount.Email) &&
                        !usersToExclude.Contains(x.ID.ToString()));
                    break;
                // GlobalAccessRequestAuthorizer Role
                case "0E825E9E-5138-454C-A825-7775A8C9772B":
                    userEntities = userEntities.Where(x => !string.IsNullOrWhiteSpace(x.UserAccount.Email) &&
                        !usersToExclude.Contains(x.ID.ToString()));
                    break;
                default: //User
                    // Guid.ToString gives lowercase hex, so a user ID passed in uppercase matches
                    // no one and the result is empty. This branch neither checks for an email nor
                    // applies usersToExclude.
                    userEntities = userEntities.Where(x => x.ID.ToString() == authorizerId);
                    break;

            }

            return userEntities.Select(x => x.UserAccount.Email.ToString()).ToArray();
        }

        public virtual AccessRequestEntity[] GetAccessRequests()
        {
            return null;
        }

        public virtual TwoFactorEntity GetBaseUserTwoFactorEntity(Guid userInfoId, TwoFactorAuthenticationType twoFactorAuthenticationType)
        {
            return null;
        }

        /// <summary>
        /// For data sources that need to reveal the data - server secured datasources cant.
        /// </summary>
        /// <param name="connection"></param>
        /// <remarks>Override for functionality needed to clear text the passwords.</remarks>
        public virtual string GetClearTextPassword(Connection connection)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the unique identifier for the cached connection on the client side.
        /// All data sources should have an entry here - as each data source is required to provide an offline cache
        /// facility.
        /// </summary>
        /// <param name="repositoryID">The identifier of the repository (not the repository settings identifier, the
        /// actual repository database identifier).</param>
        public virtual string GetConnectionCacheID(string repositoryID)
        {
            return null;
        }

        public virtual string GetConnectionErrorMessage(Exception exception, bool includeGenericMessage = true)
        {
            string useException = this.GetExceptionMessage(exception);
            if (!includeGenericMessage)
            {
                return useException;
            }

            return string.Format(MsgResources.TheCurrentDatasourceIsUnavailableX, useException);
        }

        public virtual Connection[] GetConnectionsWithMultiVaultFilter(
            Guid[] vaultIDs,
            MultiVaultSearchItemParameters parameters)
        {
            return Array.Empty<Connection>();
        }

        public virtual Connection[] GetConnectionsWithMultiVaultFilter(
            Repository[] repositories,
            MultiVaultSearchItemParameters parameters)
        {
            return Array.Empty<Connection>();
        }

        public virtual ConnectionType[] GetConnectionTypes(Guid[] vaultIDs)
        {
            return Array.Empty<ConnectionType>();
        }

        public virtual ConnectionType[] GetConnectionTypes(Repository[] repositories)
        {
            return Array.Empty<ConnectionType>();
        }

        public virtual string GetCustomDeleteMessage(Connection[] connectionsToDelete)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the data source database physical file name.
        /// </summary>
        /// <returns>Data source file's name.  Empty if not supported.</returns>
        public virtual string GetDataSourceFileName()
        {
            return null;
        }

        public virtual DataSourceSettingHistoryEntity[] GetDataSourceSettingHistories()
        {
            return null;
        }

        public virtual string GetDataSourceSettingHistoryData(int historyID)
        {
            return null;
        }

        public virtual DataSourceSettings GetDataSourceSettings()
        {
            return new DataSourceSettings { SecurityProviderName = NoSecurityProvider.ProviderName };
        }

        public virtual DataTable GetDiagnosticDataRAW()
        {
            return null;
        }

        public virtual DataSourceSettings GetEditDataSourceSettings()
        {
            return this.GetDataSourceSettings();
        }

        /// <summary>Retrieves any additional information that can be useful for troubleshooting.</summary>
        /// <returns>Returns a string containing information to add to the log file.</returns>
        public virtual string GetErrorMessageInformation()
        {
            return string.Empty;
        }

        public virtual DataSourceEventInfo GetEventInfo(int numberOfConnections)
        {
            // Administrator takes precedence over vault owner when both apply.
            string dataSourceUserRole = this.Context.IsAdministrator ? "Administrator" :
                this.Context.IsVaultOwner ? "Vault owner" : "Regular user";
            return new DataSourceEventInfo(
                this.DataSourceType.ToString(),
                this.IDString,
                numberOfConnections,
                this.SupportBackup && this.BackupConnectionType == BackupConnectionType.ServerBackup,
                dataSourceUserRole
            );
        }

        public virtual DataSourceLicense[] GetLicenses()
        {
            return this.Engine?.DataSourceSettings?.Licenses;
        }

        public virtual List<string> GetOfflineValues()
        {
            return null;
        }

        /// <summary>
        /// Get the permissions provider of the current datasource.
        /// </summary>
        /// <remarks>
        /// Some data sources have various permissions providers such as server data source, this returns the required environment
        /// for each data source.        
        /// </remarks>        
        public virtual IPermissionsProvider GetPermissionsProvider()
        {
            return this.GetEditDataSourceSettings().Clone();
        }

        public virtual Connection[] GetPrivateConnections(ConnectionEngine engine,
            UserEntity userEntity,
            SharedPasswordSecurityProvider customProvider)
        {
            return Array.Empty<Connection>();
        }

        /// <summary>
        /// Returns the private vault id.
        /// </summary>
        public virtual Guid? GetPrivateVaultID()
        {
            return this.Context.User.UserID;
        }

        /// <summary>
        /// Get the repository that the user can save connection to.
        /// </summary>
        /// <remarks>
        /// This does not return all repositories of a datasource, instead it filters down the list depending of the user's permissions.
        /// </remarks>
        /// <returns></returns>
        public virtual RepositoryEntity[] GetRepositoriesUserCanSaveConnectionsTo()
        {
            return Array.Empty<RepositoryEntity>();
        }

        /// <summary>
        /// Returns the resolved Two-Factor info with variables resolved.
        /// </summary>
        public virtual TwoFactorInfo GetResolvedTwoFactorInfo()
        {
            if (this.TwoFactorInfo == null)
            {
                return null;
            }

            // The round trip through XML produces an independent copy with variables replaced. The
            // stored TwoFactorInfo is never modified, and an empty Connection is used as the
            // variable context.
            return
                SerializationManager.LoadObjectFromString<TwoFactorInfo>(
                    VariableManager.ReplaceVariables(
                        SerializationManager.SaveObjectToString(this.TwoFactorInfo),
                        false,
                        true,
                        new Connection()
                    )
                );
        }

        public virtual byte[][] GetServerVersions()
        {
            return null;
        }

        public virtual RepositoryEntity[] GetUnassignedAvailableRepositories()
        {
            return RepositoryManager.GetUnassignedAvailableRepositories(this);
        }

        public virtual string GetUserRoamingSettings(UserRoamingSettingType settingType, string cacheId)
        {
            return null;
        }

        public virtual RepositoryAccessRequestEntity[] GetUsersPendingVaultAccessRequests(Guid userID)
        {
            return null;
        }

        public virtual RepositoryAccessRequestEntity GetVaultAccessRequest(Guid id)
        {
            return null;
        }

        public virtual RepositoryAccessRequestEntity[] GetVaultAccessRequests()
        {
            return null;
        }

        /// <summary>
        /// Grant Temporary Access for a list of Entries
        /// If the recursive flag is <see langword="true"/> then the temp access are granted with the recursive flag.
        /// </summary>        
        public virtual bool GrantTemporaryAccess(AccessRequestEntity accessRequest, AccessRequestEntity[] linkedRequests = null)
        {
            return false;
        }

        /// <summary>Sets desired values after an Exception has been thrown during loading.</summary>
        /// <param name="ex">Exception thrown.</param>
        /// <returns>Return !false to retry loading the data source.</returns>
        public virtual bool HandleLoadError(Exception ex)
        {
            return ErrorManager.HandleError(ex);
        }

        /// <summary>
        /// Determines whether the connection overrides have changed since they were last saved.
        /// </summary>
        public virtual bool HasConnectionOverridesChanged()
        {
            if (!this.Security.IsSupported)
            {
                return false;
            }

            // The server side supplies a hash string, and the local overrides are hashed the same
            // way below. The comparison is made on the hash text and ignores case.
            var overridesResult = this.Security.GetConnectionOverridesHash();

            // We shouldn't get an empty string for our overrides result.
            if (string.IsNullOrEmpty(overridesResult))
            {
                // An empty hash from the server is replaced by the hash of an empty string. Empty
                // local overrides then compare as unchanged instead of always reporting a change.
                LogManager.LogDebug("Connection override is null or empty");
                // The replacement is the hash of an empty string, in the same text form as the
                // server hash.
                overridesResult = string.Empty.GetHashCode32().ToString();
            }

            var entity = this.Context.User.UserEntity;
            if (entity == null)
            {
                return false;
            }

            // This can be null when getting overrides but not when saving (especially not when overwriting).
            string overrides = this is DatabaseConnectionDataSource
                ? entity.UserAccount.ConnectionOverridesSafe
                : entity.UserAccount.ConnectionOverrides;
            // A missing local value is hashed as an empty string so that it lines up with the
            // fallback above.
            if (overrides == null)
            {
                overrides = string.Empty;
            }

            return !string.Equals(
                overrides.GetHashCode32().ToString(),
                overridesResult,
                StringComparison.OrdinalIgnoreCase
            );
        }

        public virtual bool HasSecurityChanged(ConnectionEngine engine)
        {
            return true;
        }

        public virtual bool HasSessionChanged(ConnectionEngine engine)
        {
            return false;
        }

        public virtual bool IndexRebuild(int index)
        {
            return true;
        }

        /// <summary>
        /// Called when <see cref="ActionManager.SelectDataSource"/> gets called once before Load and Read methods. 
        /// Can be used to do pre selection actions.  If not called, there's an issue.
        /// When returning false, <see cref="ActionManager.SelectDataSource"/> cancel the Load/Read activities.
        /// </summary>
        public virtual bool Initialize()
        {
            // Obsolete one.
            if (this.IsRemoved)
            {
                // Only a Normal-mode instance shows the removal message. Vault clones just refuse
                // to initialize.
                if (this.VaultMode != VaultMode.Normal)
                {
                    return false;
                }

                // The message is shown once until ResetPromptResults clears this flag. A removed
                // data source always returns false either way.
                if (this.isRemovedMessagePromptResult)
                {
                    return false;
                }

                this.isRemovedMessagePromptResult = true;

                UIManager.ShowErrorMessage(this.IsRemovedMessage);
                return false;
            }

            return true;
        }

        public virtual bool IsConnectionTypeSupported(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Web-page documents are accepted only when the handbook is supported.
            if (connection.ConnectionType == ConnectionType.Document
                && connection.Document.DocumentType == DocumentConnectionType.WebPage
                && !this.Handbook.IsSupported)
            {
                return false;
            }

            return true;
        }

        public bool IsVPNTypeSupported(VPNTypeDescriptor descriptor)
        {
            // Gateway-type VPN descriptors require gateway support. Every other descriptor is
            // accepted.
            return descriptor is not DaldevelGatewayVPNTypeDescriptor || this.DaldevelGateway.IsSupported;
        }

        public virtual IEnumerable<Connection> LoadConnectionsFromCustomOfflineFile()
        {
            // The default mechanism to load a custom offline file is unlikely to be useful as a default implementation.
            // Override as needed.
            return null;
        }

        /// <summary>
        /// We don't use the data source settings as our property because they are required true false flags which are not nullable.  This copies our local settings
        /// into the <see cref="ConnectionEngine.DataSourceSettings"/>.
        /// </summary>
        public void LoadDataSourceSettings()
        {
            DataSourceSettings dataSourceSettings = this.GetDataSourceSettings();

            // A null result keeps the settings that were already loaded instead of clearing them.
            if (dataSourceSettings != null)
            {
                this.Context.DataSourceSettings = dataSourceSettings;
            }
        }

        public virtual void LoadEngineData()
        {
            // Without an offline engine for this data source nothing is loaded.
            if (!OfflineManager.HasEngine(this))
            {
                return;
            }

            ConnectionEngine engine = this.Engine;
            // Offline-allowance checks are suspended for the whole load. The order is settings,
            // then security, then the connection cache.
            using (new AllowOfflineCheckDisabler(engine))
            {
                // Do not do a full refresh, it could kick in a server wakeup method since reading the server datasourcesettings and user is a bad idea prior to the full load.
                ConnectionManager.LoadDataSourceSettingsFromOfflineIfNotYetLoaded(engine);

                OfflineManager.LoadSecurity(engine);
                this.LoadConnectionCache(engine);
            }
        }

        public virtual void LoadUserOverrides()
        {
            // Overrides are loaded only for the primary instance, and from the legacy
            // ConnectionOverrides column.
            if (this.VaultMode != VaultMode.Normal)
            {
                return;
            }

            this.Context.UserOverride.ConnectionUserOverridesSaverString =
                this.Context.User.UserEntity?.UserAccount?.ConnectionOverrides;
        }


        public virtual void LockAccessRequest(Guid id)
        {

        }
        public virtual void LockVaultAccessRequest(Guid id)
        {

        }

        /// <summary>
        /// Logs the error, optionally without allowing the data source to go offline.
        /// </summary>
        public virtual bool LogError(Exception e,
                                     bool goOfflineDisabler = true)
        {
            // With true, the log call runs inside a GoOfflineDisabler scope, so the error being
            // logged cannot switch the data source offline.
            if (!goOfflineDisabler)
            {
                return LogManager.LogError(e);
            }

            using (new GoOfflineDisabler())
            {
                return LogManager.LogError(e);
            }
        }

        public virtual void Login()
        {
            this.IsLogged = true;
        }

        /// <summary>
        /// Logout of data source.
        /// </summary>
        public virtual void Logoff(bool resetCredentials = true, bool clearAuthContext = true)
        {
            // The connection cache is reset first, and the BeforeLogoff hook runs before the
            // authentication provider is logged off.
            this.ResetConnectionCache();
            this.BeforeLogoff();

            this.IsTwoFactorChecked = false;

            // Force reset Oauth Authentication Provider cache.            
            DataSourceAuthenticationManager.Logoff(this);

            // Login state is cleared before the engine's user is reset.
            this.IsLogged = false;
            this.Engine.ResetUser();
        }

        public virtual void Migrate()
        {
        }

        public virtual void OfflineCacheDirty(BaseConnectionDataSource original)
        {
            // No need to compare if already dirty.
            if (this.IsOfflineCacheDirty)
            {
                return;
            }

            // Set to dirty, if we pass through all this the IsOfflineCacheDirty value will be set back to false.
            this.IsOfflineCacheDirty = true;

            // The flag is raised first, and every early return below leaves it raised. It is
            // cleared only when none of the offline-relevant settings differ from the original.
            if (original.AlwaysAskForPassword != this.AlwaysAskForPassword)
            {
                return;
            }

            if (original.AlwaysAskForPassword != this.AlwaysAskForPassword)
            {
                return;
            }

            if (original.OfflineMode != this.OfflineMode)
            {
                return;
            }

            if (original.CachingMode != this.CachingMode)
            {
                return;
            }

            // OriginalCompare returns true when the two values differ, with null treated as empty.
            // A repository change therefore keeps the cache dirty.
            if (BaseConnectionDataSource.OriginalCompare(original.RepositoryID, this.RepositoryID))
            {
                return;
            }

            this.IsOfflineCacheDirty = false;
        }

        /// <summary>
        /// The PingOnline method provides means to test if a connection is up or not, use for auto offline and pre
        /// login test for connection up or not.
        /// <param name="forcePing">Forcing a ping will ignore the auto detect server reachable setting even if its
        /// true. That allows to avoid preventing the manual ping when the feature is enabled.</param>
        /// </summary>
        public virtual bool PingOnline(bool forcePing = false)
        {

            return true;
        }

        public virtual void PrepareGetUserEditable()
        {
        }

        public virtual string[] PrepareIndexRebuild()
        {
            return null;
        }

        public virtual bool PreValidateImportedIDsForMoveVaultViolations(
            ConnectionEngine engine,
            List<Guid> items,
            bool isAdmin)
        {
            return true;
        }

        /// <summary>
        /// Status to know if to force a 2FA or not when going offline.
        /// </summary>
        public virtual bool PromptForTwoFactorBeforeGoingOffline()
        {
            return true;
        }

        public virtual void RemoveDuplicateFolders()
        {
        }

        public virtual void ReportAnIssue(Issue issue, Connection connection)
        {
        }

        /// <summary>
        /// Re-saves all the connections in the data source (Used to propagate the change of ConnectionID in
        /// browserUI)
        /// </summary>
        public virtual bool ReSaveConnections(Connection[] connections, DataSourceSettings dataSourceSettings)
        {
            return this.SaveConnections(connections);
        }

        /// <summary>
        /// Resets the connection cache of the specified engine, or of this data source's engine.
        /// </summary>
        public virtual void ResetConnectionCache(ConnectionEngine engine = null)
        {
            (engine ?? this.Engine).ResetCache();
        }

        public virtual void ResetCredentialCache(bool clearAuthContext = true)
        {
        }

        /// <summary>
        /// Clears the connection password.
        /// </summary>
        public void ResetOfflinePassword()
        {
            // The next OfflinePassword read derives the key again from the current options.
            this.connectionPassword = null;
        }

        public virtual void ResetPromptResults()
        {
            // Clears both stored prompt answers so that the version and removal prompts can appear
            // again.
            this.Engine.VersionManagementPromptResult = default;
            this.isRemovedMessagePromptResult         = false;
        }

        /// <summary>
        /// When called, clears the server information cache if <see cref="ConnectionEngine.DataSource"/> is an
        /// <see cref="AdvancedConnectionDataSource"/> (the only one so far that *has* a server info cache).
        ///
        /// <para>The <see cref="ServerInfo"/> data is only cached elsewhere in derived classes of
        /// <see cref="AdvancedConnectionDataSource"/>.
        /// </para>
        /// </summary>
        public virtual void ResetServerInfoCache()
        {
        }

        public virtual void ResetUserCache()
        {
            this.Security?.ResetUserCache();
        }

        public virtual string ResolvePassword(string password)
        {
            return password;
        }

        public virtual string ResolvePasswordHistory(Connection connection, PasswordHistory passwordHistory)
        {
            // If password is store locally, decrypt it
            return passwordHistory.Password;
        }

        public virtual void ResolvePasswords(Connection connection)
        {
        }

        public virtual void ResolvePasswords(Connection connection, AttachmentItem attachmentItem)
        {
        }

        public virtual string ResolveSensitive(string sensitiveValue)
        {
            return sensitiveValue;
        }

        public virtual string ResolveSensitiveHistory(
            Connection connection,
            PasswordHistory passwordHistory)
        {
            // If password is store locally, decrypt it
            return passwordHistory.Password;
        }

        public virtual void ResolveSensitives(Connection connection)
        {
        }

        public virtual bool? RestoreConnections(Connection[] connections)
        {
            return false;
        }

        public virtual bool? SaveConnectionFromMessage(Connection connection, Guid repositoryID)
        {
            return null;
        }

        public virtual void SaveConnectionOverrides(string content)
        {
        }

        public virtual void SaveConnectionOverridesLegacy(string content)
        {
        }

        public virtual bool SaveConnections(Connection[] connections)
        {
            // Null input fails. An empty array succeeds. The first save that returns null stops
            // the loop, and earlier saves are not undone.
            if (connections == null)
            {
                return false;
            }

            foreach (Connection c in connections)
            {
                if (!this.SaveConnection(c, null).HasValue)
                {
                    return false;
                }
            }

            return true;
        }

        public virtual Guid[] SaveConnectionsBatch(Connection[] connectionBatch, Connection[] allConnectionsToSave)
        {
            return Array.Empty<Guid>();
        }

        public virtual bool SaveConnectionsFromMessage(Connection[] connections,
                                                       Guid repositoryID,
                                                       DataSourceMessage message,
                                                       string selectedGroupName,
                                                       ConnectionEngine engine)
        {

            // Same rules as SaveConnections: stops at the first null result, and an empty array
            // returns true.
            if (connections == null)
            {
                return false;
            }

            foreach (Connection c in connections)
            {
                if (!this.SaveConnectionFromMessage(c, repositoryID).HasValue)
                {
                    return false;
                }
            }

            return true;
        }

        public virtual void SaveDataSourceSettings(DataSourceSettings dataSourceSettings)
        {
        }

        /// <summary>
        /// Saves the current PasswordConfiguration
        /// </summary>
        public virtual string SavePasswordTemplate(PasswordConfiguration passwordConfiguration, bool add)
        {
            DataSourceSettings dss = this.GetEditDataSourceSettings();
            // Templates are matched by Name. Saving one that already exists replaces it and moves
            // it to the end of the list, and the returned ID is the one on the passed object.
            int index = dss.PasswordConfigurationTemplates.FindIndex(
                template => template.Name == passwordConfiguration.Name
            );
            if (index >= 0)
            {
                dss.PasswordConfigurationTemplates.RemoveAt(index);
            }

            dss.PasswordConfigurationTemplates.Add(passwordConfiguration);

            this.SaveDataSourceSettings(dss);

            // Save data source settings changed in the current session to avoid overwrite when save triggered asynchronously (RDM-12888)
            ConnectionManager.RefreshDataSourceSettings();

            return passwordConfiguration.ID;
        }

        public virtual void SavePermissions(IPermissionsProvider permissionsProvider)
        {
            DataSourceSettings datasourceSettings = this.GetEditDataSourceSettings();

            datasourceSettings.Permissions = permissionsProvider.Permissions;

            // The permissions are applied to the security sub data source before the settings are
            // persisted.
            this.Security?.ApplyPermissions(datasourceSettings.Permissions);
            this.SaveDataSourceSettings(datasourceSettings);

            // Save data source settings changed in the current session to avoid overwrite when save triggered asynchronously (RDM-12888)
            ConnectionManager.RefreshDataSourceSettings();
        }

        public virtual bool SaveSharedSettings(UserProfileEntity userProfileEntity)
        {
            return false;
        }

        public virtual bool SaveUsageProfile(UsageProfile usageProfile)
        {
            return false;
        }

        public virtual void SaveUserRoamingSettings(UserRoamingSettingType settingType, string cacheId, string data)
        {
        }

        public virtual bool SendConnectionApprovalConfirmationRequest(
            ConnectionApprovalConfirmationType approvalType,
            string code,
            Connection connection)
        {
            return false;
        }

        /// <summary>
        /// Set default settings currently available for each data source type.
        /// </summary>
        public virtual void SetDefaultSettings()
        {
        }

        public virtual void SetOfflineValues(List<string> values)
        {
        }

        /// <summary>
        /// The three Allow* flags are never written on their own. They are persisted only through
        /// the combined OfflineMode property and rebuilt from it by its setter on load.
        /// </summary>
        public bool ShouldSerializeAllowOfflineCaching()
        {
            return false;
        }

        public bool ShouldSerializeAllowOfflineEdit()
        {
            return false;
        }

        public bool ShouldSerializeAllowOfflineMode()
        {
            return false;
        }

        public virtual bool ShouldSerializeAutoRefreshInterval()
        {
            // Zero means auto refresh is off and is not written.
            return this.AutoRefreshInterval != 0;
        }

        /// <summary>
        /// Distributed is the initializer value, so it is omitted from the XML and restored by
        /// default on load.
        /// </summary>
        public virtual bool ShouldSerializeCachingMode()
        {
            return this.CachingMode != CachingMode.Distributed;
        }

        public bool ShouldSerializeDBID()
        {
            return !string.IsNullOrEmpty(this.dbID);
        }

        public bool ShouldSerializeFilters()
        {
            // Filters are written only when they hold departments or filter rules.
            return this.Filters != null && (this.Filters.HasDepartments || this.Filters.HasFilters);
        }

        /// <summary>
        /// OfflineEdit is the value InitializeVirtuals sets at construction, so it is omitted from
        /// the XML. Any other mode is written so that it survives a reload.
        /// </summary>
        public virtual bool ShouldSerializeOfflineMode()
        {
            return this.OfflineMode != OfflineMode.OfflineEdit;
        }

        public bool ShouldSerializePrivateVaultPromptForMasterKeyPassword()
        {
            // Written only when it differs from the default true and applies, which means the
            // OnlineDrive private vault type.
            return this.PrivateVaultPromptForMasterKeyPassword == false
                && this.PrivateVaultConnectionType == PrivateVaultConnectionType.OnlineDrive;
        }

        public bool ShouldSerializeRepositoryID()
        {
            // A user-vault instance never writes its repository ID, because that ID was set from
            // the user ID by ConfigureVaultMode.
            return !this.UserVaultMode && !string.IsNullOrEmpty(this.repositoryId);
        }

        public bool ShouldSerializeSessionCachingType()
        {
            return false;
        }

        public virtual bool ShouldSerializeTwoFactorInfo()
        {
            // Two-factor info is omitted when missing or empty.
            return this.TwoFactorInfo != null && !this.TwoFactorInfo.IsEmpty;
        }

        public bool ShouldSerializeVPN()
        {
            // The VPN block is persisted only when its mode is DataSource.
            return this.VPN != null && this.VPN.Mode == VPNMode.DataSource;
        }

        public virtual void Tick()
        {
        }

        public override string ToString()
        {
            // The vault suffix comes before the offline label, for example "Name - User Vault
            // (Offline)". Description and DisplayText reuse this.
            string result = this.Name.NullToEmpty();

            switch (this.VaultMode)
            {
                case VaultMode.User:
                    result = result + " - User Vault";
                    break;
                case VaultMode.Global:
                    result = result + " - Global Vault";
                    break;
            }

            if (this.IsOffline)
            {
                return result + " (" + UIResources.lblOffline + ")";
            }

            return result;
        }

        public virtual void UnlockAccessRequest(Guid id)
        {

        }

        public virtual void UnlockVaultAccessRequest(Guid id)
        {

        }

        /// <summary>
        /// Provides the implementation of unsealing a connection
        /// </summary>
        /// <param name="connection">The connection to unseal</param>
        public virtual bool UnsealConnection(Connection connection)
        {
            return false;
        }

        public virtual void UpdateAccessRequestStatus(Guid id, AccessRequestStatus status)
        {

        }

        public virtual void UpdateVaultAccessRequestStatus(Guid id, RepositoryAccessRequestEntity request)
        {

        }

        public virtual bool ValidateAuthentication()
        {
            return true;
        }

        public virtual bool ValidateToken()
        {
            return true;
        }

        /// <summary>
        /// The OAuth access token the data source signed in with; null for those that sign in without one.
        /// </summary>
        public virtual string GetOAuthToken()
        {
            return null;
        }

        internal virtual ISecurityProvider CreateDefaultPrivateVaultSecurityProvider(string defaultPassphrase)
        {
            return NoSecurityProvider.Empty;
        }

        internal virtual void LoadConnectionCache(ConnectionEngine engine)
        {
            if (engine == null)
            {
                engine = this.Engine;
            }

            // The offline cache is adopted only while the engine is still at MinVersion, that is,
            // before any connection data has been loaded. Once the engine has a real version this
            // does nothing.
            if (!engine.VersionEqual(ConnectionEngine.MinVersion))
            {
                return;
            }

            // We don't want to use the cache in the current connectionEngine if it is out of date.
            if (engine.AllowOffline(OfflineMode.AllowOffline, true))
            {
                // The offline cache is skipped if it is missing, has an empty cache ID or has
                // expired. In each of these cases the engine keeps MinVersion and does a full
                // load.
                BaseOfflineEngine offlineEngine = engine.OfflineEngine;
                if (offlineEngine == null)
                {
                    return;
                }

                if (offlineEngine.CacheID == Guid.Empty)
                {
                    return;
                }

                if (offlineEngine.IsExpired)
                {
                    return;
                }

                // The cache ID and version are copied before PreloadRoot, so the preload and the
                // next server comparison see the cached version.
                engine.ConnectionCacheID = offlineEngine.CacheID.ToString();
                engine.ConnectionCacheVersion = offlineEngine.Version;

                offlineEngine.PreloadRoot();
            }
        }

        protected static void DoAdd(List<Connection> list, Connection connection)
        {
            if (list == null)
            {
                return;
            }

            if (connection == null)
            {
                return;
            }

            list.Add(connection);
        }

        protected static void DoChangeRepository(RepositoryEntity repo)
        {
            // Both IDs are captured before the push, so the queued work does not depend on which
            // data source is active when it runs.
            Guid repoID = repo.ID;
            Guid dataSourceID = ConnectionManager.DataSource.ID;

            ThreadManager.Push(
                () =>
                {
                    // The persisted options copy, found by ID, is the one updated, not this
                    // instance. If the data source was removed in the meantime, nothing happens.
                    var dataSource = OptionManager.OptionSensitive.DataSources.FirstOrDefault(
                        d => d.ID == dataSourceID
                    );
                    if (dataSource == null)
                    {
                        return;
                    }

                    dataSource.RepositoryID = repoID.ToString();

                    OptionManager.SaveOptionsSensitive();
                    RepositoryManager.ChangeRepository(repoID);

                    UIManager.FrmMain.RefreshRepositories();
                    UIManager.RefreshView();
                },
                PushThreadOrigin.ActionButton
            );
        }

        protected static bool DoRemove(List<Connection> list, Connection connection)
        {
            if (list == null)
            {
                return false;
            }

            if (connection == null)
            {
                return false;
            }

            // Removes every entry that shares the connection's ID, not just one reference.
            return list.RemoveAll(i => i.ID == connection.ID) > 0;
        }

        protected static bool OriginalCompare(string original, string saved)
        {
            // This returns true on inequality, not on equality. Callers use it as "has changed".
            // Null and empty are treated as equal.
            return (original ?? string.Empty) != (saved ?? string.Empty);
        }

        protected static bool OriginalCompare(SecureString original, SecureString saved)
        {
            return OriginalCompare(original.FromSecureString(), saved.FromSecureString());
        }

        /// <summary>
        /// This is called before the <see cref="DataSourceAuthenticationManager.Logoff"/>
        /// </summary>
        protected virtual void BeforeLogoff()
        {
        }

        protected virtual BaseConnectionDataSource Create()
        {
            // Activator requires the concrete type to have a public parameterless constructor,
            // otherwise this throws instead of returning null.
            return Activator.CreateInstance(this.GetType()) as BaseConnectionDataSource;
        }

        protected virtual AttachmentSubDataSource CreateAttachmentSubDataSource()
        {
            return new AttachmentSubDataSource();
        }

        protected virtual ConnectionOverrideSubDataSource CreateConnectionOverrideSubDataSource()
        {
            return new ConnectionOverrideSubDataSource();
        }

        protected virtual ContextSubDataSource CreateContextSubDataSource()
        {
            return new ContextSubDataSource();
        }

        protected virtual CustomImageSubDataSource CreateCustomImageSubDataSource()
        {
            return new CustomImageSubDataSource();
        }

        protected virtual DashboardSubDataSource CreateDashboardSubDataSource()
        {
            return new DashboardSubDataSource();
        }

        protected virtual DatabaseUpdater CreateDatabaseUpdater()
        {
            return null;
        }

        protected virtual DaldevelGatewaySubDataSource CreateDaldevelGatewaySubDataSource()
        {
            return new DaldevelGatewaySubDataSource();
        }

        protected virtual DynamicSubDataSource CreateDynamicSubDataSource()
        {
            return new DynamicSubDataSource();
        }

        protected virtual HandbookSubDataSource CreateHandbookSubDataSource()
        {
            return new HandbookSubDataSource();
        }

        protected virtual InformationSubDataSource CreateInformationSubDataSource()
        {
            return new InformationSubDataSource();
        }

        protected virtual LogSubDataSource CreateLogSubDataSource()
        {
            return new LogSubDataSource();
        }

        protected virtual MessageSubDataSource CreateMessageSubDataSource()
        {
            return new MessageSubDataSource();
        }

        protected virtual MigrateDataSourceSubDataSource CreateMigrationSubDataSource()
        {
            return new MigrateDataSourceSubDataSource();
        }

        protected virtual SELROVIASubDataSource CreateSELROVIASubDataSource()
        {
            return new SELROVIASubDataSource();
        }

        protected virtual OfflineSubDataSource CreateOfflineSubDataSource()
        {
            return new OfflineSubDataSource();
        }
        protected virtual PamAnyIdentityTemplateSubDataSource CreatePamAnyIdentityTemplateSubDataSource()
        {
            return new PamAnyIdentityTemplateSubDataSource();
        }

        protected virtual PamPropagationScriptsSubDataSource CreatePamPropagationScriptsSubDataSource()
        {
            return new PamPropagationScriptsSubDataSource();
        }

        protected virtual PamSubDataSource CreatePamSubDataSource()
        {
            return new PamSubDataSource();
        }

        protected virtual PasswordHistorySubDataSource CreatePasswordHistorySubDataSource()
        {
            return new PasswordHistorySubDataSource();
        }

        protected virtual SecuritySubDataSource CreateSecuritySubDataSource()
        {
            return new SecuritySubDataSource();
        }

        protected virtual StateSubDataSource CreateStateSubDataSource()
        {
            return new StateSubDataSource();
        }

        protected virtual TemplateSubDataSource CreateTemplateSubDataSource()
        {
            return new TemplateSubDataSource();
        }

        protected virtual TodoSubDataSource CreateTodoSubDataSource()
        {
            return new TodoSubDataSource();
        }

        protected virtual bool GetIsLogged()
        {
            return this.isLogged;
        }

        /// <summary>
        /// Called when <see cref="BaseConnectionDataSource.IsOffline" /> has changed.
        /// </summary>
        protected virtual void OfflineChanged()
        {
        }

        protected virtual BaseResultEntity SaveLicense(DataSourceLicense[] licenses)
        {
            return new SaveInfoEntity(SaveResult.NotSupported);
        }

        /// <summary>
        /// The setter is virtual, paired with GetIsLogged, so derived types can store login state
        /// elsewhere.
        /// </summary>
        protected virtual void SetIsLogged(bool value)
        {
            this.isLogged = value;
        }

        /// <summary>
        /// Returns the byte length of the serialized settings, not a character count.
        /// </summary>
        private static long GetDataSourceSettingSize()
        {
            // This measures the serialized byte size of the active engine's settings. It uses
            // EngineCurrencyManager.DataSourceEngine, not this instance.
            byte[] dataSourceSettingsArray =
                SerializationManager.SaveObjectToBytes(
                    EngineCurrencyManager.DataSourceEngine.DataSourceSettings
                );

            return dataSourceSettingsArray.Length;
        }

        private static long GetDataSourceSize()
        {
            // Sensitive values and passwords are not resolved, so the size reflects the stored
            // form and no secrets are decrypted for the measurement.
            ConnectionExportSettings exportSettings = new ConnectionExportSettings();
            exportSettings.ResolveSensitivesAndPasswords = false;
            string result = ImportExportManager.ExportToRDMString(
                ConnectionManager.Connections,
                exportSettings,
                false
            );

            if (string.IsNullOrEmpty(result))
            {
                return 0;
            }

            // The size is given in UTF-8 bytes, so non-ASCII text counts for more than its
            // character length.
            return Encoding.UTF8.GetBytes(result).Length;
        }

        private static int GetRTFNoteCount()
        {
            int count = 0;
            foreach (Connection connection in ConnectionManager.Connections)
            {
                // Each connection is counted at most once. An RTF description takes priority over
                // a documentation secure note on the same entry.
                if (!string.IsNullOrEmpty(connection.DescriptionRtf))
                {
                    count++;
                }
                else if (connection.ConnectionType == ConnectionType.DatabaseEntry
                    && connection.DataEntry.HasType(DataEntryConnectionType.SecureNotes)
                    && connection.DataEntry.SecureNoteType == SecureNoteType.Documentation
                    && !string.IsNullOrEmpty(connection.DataEntry.SecureNoteRtf))
                {
                    count++;
                }
            }

            return count;
        }

        private static string Key()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// These virtual factories run from the base constructor, before any derived constructor
        /// body. An override must not depend on fields that the derived constructor assigns. A
        /// factory may return null to leave that sub data source absent, and every created one gets
        /// Parent set to this instance.
        /// </summary>
        private void CreateSubDataSource()
        {
            this.Attachment = this.CreateAttachmentSubDataSource();
            if (this.Attachment != null)
            {
                this.Attachment.Parent = this;
            }

            // The field is used rather than the Context property, because the property forwards to
            // the parent outside Normal mode and would not return this instance's own context.
            this.context = this.CreateContextSubDataSource();
            if (this.context != null)
            {
                this.context.Parent = this;
            }

            this.CustomImage = this.CreateCustomImageSubDataSource();
            if (this.CustomImage != null)
            {
                this.CustomImage.Parent = this;
            }

            this.Dynamic = this.CreateDynamicSubDataSource();
            if (this.Dynamic != null)
            {
                this.Dynamic.Parent = this;
            }

            this.Information = this.CreateInformationSubDataSource();
            if (this.Information != null)
            {
                this.Information.Parent = this;
            }

            this.Log = this.CreateLogSubDataSource();
            if (this.Log != null)
            {
                this.Log.Parent = this;
            }

            this.Security = this.CreateSecuritySubDataSource();
            if (this.Security != null)
            {
                this.Security.Parent = this;
            }

            this.State = this.CreateStateSubDataSource();
            if (this.State != null)
            {
                this.State.Parent = this;
            }

            this.Template = this.CreateTemplateSubDataSource();
            if (this.Template != null)
            {
                this.Template.Parent = this;
            }

            this.Todo = this.CreateTodoSubDataSource();
            if (this.Todo != null)
            {
                this.Todo.Parent = this;
            }

            this.Handbook = this.CreateHandbookSubDataSource();
            if (this.Handbook != null)
            {
                this.Handbook.Parent = this;
            }

            this.Dashboard = this.CreateDashboardSubDataSource();
            if (this.Dashboard != null)
            {
                this.Dashboard.Parent = this;
            }

            this.SELROVIA = this.CreateSELROVIASubDataSource();
            if (this.SELROVIA != null)
            {
                this.SELROVIA.Parent = this;
            }

            this.PasswordHistory = this.CreatePasswordHistorySubDataSource();
            if (this.PasswordHistory != null)
            {
                this.PasswordHistory.Parent = this;
            }

            this.Offline = this.CreateOfflineSubDataSource();
            if (this.Offline != null)
            {
                this.Offline.Parent = this;
            }

            this.ConnectionOverride = this.CreateConnectionOverrideSubDataSource();
            if (this.ConnectionOverride != null)
            {
                this.ConnectionOverride.Parent = this;
            }

            this.Message = this.CreateMessageSubDataSource();
            if (this.Message != null)
            {
                this.Message.Parent = this;
            }

            this.DaldevelGateway = this.CreateDaldevelGatewaySubDataSource();
            if (this.DaldevelGateway != null)
            {
                this.DaldevelGateway.Parent = this;
            }

            // SupportDataSourceMigration is read during construction, so an override of it must
            // return a constant that does not depend on derived state. When it is false,
            // MigrateDataSource stays null.
            if (this.SupportDataSourceMigration)
            {
                this.MigrateDataSource = this.CreateMigrationSubDataSource();
                if (this.MigrateDataSource != null)
                {
                    this.MigrateDataSource.Parent = this;
                }
            }

            this.Pam = this.CreatePamSubDataSource();
            if (this.Pam != null)
            {
                this.Pam.Parent = this;
            }

            this.PamAnyIdentityTemplate = this.CreatePamAnyIdentityTemplateSubDataSource();
            if (this.PamAnyIdentityTemplate != null)
            {
                this.PamAnyIdentityTemplate.Parent = this;
            }

            this.PamPropagationScripts = this.CreatePamPropagationScriptsSubDataSource();
            if (this.PamPropagationScripts != null)
            {
                this.PamPropagationScripts.Parent = this;
            }

            // The feature sub data source is created last, after all the others.
            this.Feature = this.CreateFeatureSubDataSource();
            if (this.Feature != null)
            {
                this.Feature.Parent = this;
            }
        }

        private int GetCustomImageCount(bool legacy)
        {
            if (!legacy)
            {
                // Reading GlobalVaultDataSource may build and load the global clone, so this line
                // can be expensive the first time.
                return this.GlobalVaultDataSource.Engine.GlobalCustomImages.Length;
            }

            return ConnectionManager.Connections.Count(connection => connection.HasImage);
        }

        private string GetExceptionMessage(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            // Non-aggregate exceptions give their message directly. Aggregates are flattened
            // recursively.
            if (exception is not AggregateException aggregateException)
            {
                return exception.Message;
            }

            List<string> messages = new List<string>();
            foreach (Exception innerException in aggregateException.InnerExceptions)
            {
                string message = this.GetExceptionMessage(innerException);
                if (!string.IsNullOrEmpty(message))
                {
                    messages.Add(message);
                }
            }

            // An aggregate whose inner exceptions all have empty messages gives null instead of an
            // empty string.
            if (messages.IsNullOrEmpty<string>())
            {
                return null;
            }

            // Messages are joined with Environment.NewLine, for example two inner failures give
            // "A" + newline + "B".
            return messages.Aggregate((p, n) => p + Environment.NewLine + n);
        }

        private long GetUserSpecificSettingSize()
        {
            // A null override string counts as zero bytes. An empty string still goes through
            // serialization and may report a non-zero size.
            string userSpecificSettingsDatabase = this.Context.UserOverride.ConnectionUserOverridesSaverString;

            if (userSpecificSettingsDatabase == null)
            {
                return 0;
            }

            byte[] userSpecificSettingsArray =
                SerializationManager.SaveObjectToBytes(userSpecificSettingsDatabase);

            return userSpecificSettingsArray.Length;
        }

        private void InitializeVirtuals()
        {
            this.DBID = string.Empty;
            this.OfflineMode = OfflineMode.OfflineEdit;
        }

        private static readonly Guid dodPrivateVaultRepositoryID = new Guid("D0DD0DD0-DD0D-D0DD-0DD0-DD0DD0DD0DD0");
        private static readonly Guid xmlPrivateVaultRepositoryID = new Guid("76C544E0-EB10-420D-886A-5DDC552EC62B");

        // Read and written by the macOS editors (Client.Scaffolds models).
        public string AuthAnvilHost { get; set; }
        public string AuthAnvilSiteId { get; set; }
        public bool AuthenticationWithAzureAD { get; set; }
        public bool BackupEnabled { get; set; }
        public bool CachingEnabled { get; set; }
        public string ConnectionCacheID { get; set; }
        public bool PrivateVaultMode { get; set; }
        public virtual bool SupportRemoteCommandsThroughDataSource => false;
        public virtual bool SupportVirtualFolders => false;
    }
}
