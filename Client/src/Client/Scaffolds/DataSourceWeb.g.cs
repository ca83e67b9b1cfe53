using System;
using System.Linq;
using System.ComponentModel;

using Foundation;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
    public class WebConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        private PropertyChangedEventHandler _propertyChanged = null;
        private Daldevel.RemoteDesktopManager.Business.DataSources.WebConnectionDataSource _webConnectionDataSource;
        private static readonly string[] _excludedKeys;

        public WebConnectionDataSourceModel(nint handle) : base(handle)
        {
            _webConnectionDataSource = new Daldevel.RemoteDesktopManager.Business.DataSources.WebConnectionDataSource();
        }

        public WebConnectionDataSourceModel(Daldevel.RemoteDesktopManager.Business.DataSources.WebConnectionDataSource webConnectionDataSource)
        {
            _webConnectionDataSource = webConnectionDataSource;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; } 
        }

        protected void OnPropertyChanged(string name)
        {
            var handler = _propertyChanged;
            if (handler != null) 
                handler(this, new PropertyChangedEventArgs(name));
        }

        [Export("allowCustomImageDefaultValue")]
        public Boolean AllowCustomImageDefaultValue
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AllowCustomImageDefaultValue; }
        }

        [Export("allowDataSourceSettingsHistory")]
        public Boolean AllowDataSourceSettingsHistory
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AllowDataSourceSettingsHistory; }
        }

        [Export("allowOfflineCaching")]
        public Boolean AllowOfflineCaching
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AllowOfflineCaching; }
            set
            {
                if (_webConnectionDataSource.AllowOfflineCaching != value)
                {
                    WillChangeValue("allowOfflineCaching");
                    _webConnectionDataSource.AllowOfflineCaching = value;
                    DidChangeValue("allowOfflineCaching");
                    OnPropertyChanged("AllowOfflineCaching");
                }
            }
        }

        [Export("allowOfflineEdit")]
        public Boolean AllowOfflineEdit
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AllowOfflineEdit; }
            set
            {
                if (_webConnectionDataSource.AllowOfflineEdit != value)
                {
                    WillChangeValue("allowOfflineEdit");
                    _webConnectionDataSource.AllowOfflineEdit = value;
                    DidChangeValue("allowOfflineEdit");
                    OnPropertyChanged("AllowOfflineEdit");
                }
            }
        }

        [Export("allowOfflineMode")]
        public Boolean AllowOfflineMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AllowOfflineMode; }
            set
            {
                if (_webConnectionDataSource.AllowOfflineMode != value)
                {
                    WillChangeValue("allowOfflineMode");
                    _webConnectionDataSource.AllowOfflineMode = value;
                    DidChangeValue("allowOfflineMode");
                    OnPropertyChanged("AllowOfflineMode");
                }
            }
        }

        [Export("alwaysAskForPassword")]
        public Boolean AlwaysAskForPassword
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AlwaysAskForPassword; }
            set
            {
                if (_webConnectionDataSource.AlwaysAskForPassword != value)
                {
                    WillChangeValue("alwaysAskForPassword");
                    _webConnectionDataSource.AlwaysAskForPassword = value;
                    DidChangeValue("alwaysAskForPassword");
                    OnPropertyChanged("AlwaysAskForPassword");
                }
            }
        }

        [Export("attachmentHistorySupported")]
        public Boolean AttachmentHistorySupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AttachmentHistorySupported; }
        }

        [Export("authAnvilHost")]
        public string AuthAnvilHost
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.AuthAnvilHost == null ? string.Empty : _webConnectionDataSource.AuthAnvilHost; }
            set
            {
                if (_webConnectionDataSource.AuthAnvilHost != value)
                {
                    WillChangeValue("authAnvilHost");
                    _webConnectionDataSource.AuthAnvilHost = value;
                    DidChangeValue("authAnvilHost");
                    OnPropertyChanged("AuthAnvilHost");
                }
            }
        }

        [Export("authAnvilSiteId")]
        public string AuthAnvilSiteId
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.AuthAnvilSiteId == null ? string.Empty : _webConnectionDataSource.AuthAnvilSiteId; }
            set
            {
                if (_webConnectionDataSource.AuthAnvilSiteId != value)
                {
                    WillChangeValue("authAnvilSiteId");
                    _webConnectionDataSource.AuthAnvilSiteId = value;
                    DidChangeValue("authAnvilSiteId");
                    OnPropertyChanged("AuthAnvilSiteId");
                }
            }
        }

        [Export("authenticationWithActiveDirectory")]
        public Boolean AuthenticationWithActiveDirectory
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AuthenticationWithActiveDirectory; }
        }

        [Export("authenticationWithAzureAD")]
        public Boolean AuthenticationWithAzureAD
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AuthenticationWithAzureAD; }
        }

        [Export("autoDetectServerReachability")]
        public Boolean AutoDetectServerReachability
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AutoDetectServerReachability; }
            set
            {
                if (_webConnectionDataSource.AutoDetectServerReachability != value)
                {
                    WillChangeValue("autoDetectServerReachability");
                    _webConnectionDataSource.AutoDetectServerReachability = value;
                    DidChangeValue("autoDetectServerReachability");
                    OnPropertyChanged("AutoDetectServerReachability");
                }
            }
        }

        [Export("autoGoOffline")]
        public Boolean AutoGoOffline
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.AutoGoOffline; }
            set
            {
                if (_webConnectionDataSource.AutoGoOffline != value)
                {
                    WillChangeValue("autoGoOffline");
                    _webConnectionDataSource.AutoGoOffline = value;
                    DidChangeValue("autoGoOffline");
                    OnPropertyChanged("AutoGoOffline");
                }
            }
        }

        [Export("autoRefreshInterval")]
        public int AutoRefreshInterval
        {
            get { return (null == _webConnectionDataSource) ? default(int) : _webConnectionDataSource.AutoRefreshInterval; }
            set
            {
                if (_webConnectionDataSource.AutoRefreshInterval != value)
                {
                    WillChangeValue("autoRefreshInterval");
                    _webConnectionDataSource.AutoRefreshInterval = value;
                    DidChangeValue("autoRefreshInterval");
                    OnPropertyChanged("AutoRefreshInterval");
                }
            }
        }

        [Export("backupConfirmed")]
        public Boolean BackupConfirmed
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.BackupConfirmed; }
            set
            {
                if (_webConnectionDataSource.BackupConfirmed != value)
                {
                    WillChangeValue("backupConfirmed");
                    _webConnectionDataSource.BackupConfirmed = value;
                    DidChangeValue("backupConfirmed");
                    OnPropertyChanged("BackupConfirmed");
                }
            }
        }

        [Export("backupDirectory")]
        public string BackupDirectory
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BackupDirectory == null ? string.Empty : _webConnectionDataSource.BackupDirectory; }
            set
            {
                if (_webConnectionDataSource.BackupDirectory != value)
                {
                    WillChangeValue("backupDirectory");
                    _webConnectionDataSource.BackupDirectory = value;
                    DidChangeValue("backupDirectory");
                    OnPropertyChanged("BackupDirectory");
                }
            }
        }

        [Export("backupEnabled")]
        public Boolean BackupEnabled
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.BackupEnabled; }
        }

        [Export("backupFileName")]
        public string BackupFileName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BackupFileName == null ? string.Empty : _webConnectionDataSource.BackupFileName; }
            set
            {
                if (_webConnectionDataSource.BackupFileName != value)
                {
                    WillChangeValue("backupFileName");
                    _webConnectionDataSource.BackupFileName = value;
                    DidChangeValue("backupFileName");
                    OnPropertyChanged("BackupFileName");
                }
            }
        }

        [Export("backupMasterkey")]
        public string BackupMasterkey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BackupMasterkey == null ? string.Empty : _webConnectionDataSource.BackupMasterkey; }
            set
            {
                if (_webConnectionDataSource.BackupMasterkey != value)
                {
                    WillChangeValue("backupMasterkey");
                    _webConnectionDataSource.BackupMasterkey = value;
                    DidChangeValue("backupMasterkey");
                    OnPropertyChanged("BackupMasterkey");
                }
            }
        }

        [Export("beforeConnectVPNDomain")]
        public string BeforeConnectVPNDomain
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BeforeConnectVPNDomain == null ? string.Empty : _webConnectionDataSource.BeforeConnectVPNDomain; }
            set
            {
                if (_webConnectionDataSource.BeforeConnectVPNDomain != value)
                {
                    WillChangeValue("beforeConnectVPNDomain");
                    _webConnectionDataSource.BeforeConnectVPNDomain = value;
                    DidChangeValue("beforeConnectVPNDomain");
                    OnPropertyChanged("BeforeConnectVPNDomain");
                }
            }
        }

        [Export("beforeConnectVPNFileName")]
        public string BeforeConnectVPNFileName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BeforeConnectVPNFileName == null ? string.Empty : _webConnectionDataSource.BeforeConnectVPNFileName; }
            set
            {
                if (_webConnectionDataSource.BeforeConnectVPNFileName != value)
                {
                    WillChangeValue("beforeConnectVPNFileName");
                    _webConnectionDataSource.BeforeConnectVPNFileName = value;
                    DidChangeValue("beforeConnectVPNFileName");
                    OnPropertyChanged("BeforeConnectVPNFileName");
                }
            }
        }

        [Export("beforeConnectVPNOverrideCredentials")]
        public Boolean BeforeConnectVPNOverrideCredentials
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.BeforeConnectVPNOverrideCredentials; }
            set
            {
                if (_webConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
                {
                    WillChangeValue("beforeConnectVPNOverrideCredentials");
                    _webConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
                    DidChangeValue("beforeConnectVPNOverrideCredentials");
                    OnPropertyChanged("BeforeConnectVPNOverrideCredentials");
                }
            }
        }

        [Export("beforeConnectVPNPassword")]
        public string BeforeConnectVPNPassword
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BeforeConnectVPNPassword == null ? string.Empty : _webConnectionDataSource.BeforeConnectVPNPassword; }
            set
            {
                if (_webConnectionDataSource.BeforeConnectVPNPassword != value)
                {
                    WillChangeValue("beforeConnectVPNPassword");
                    _webConnectionDataSource.BeforeConnectVPNPassword = value;
                    DidChangeValue("beforeConnectVPNPassword");
                    OnPropertyChanged("BeforeConnectVPNPassword");
                }
            }
        }

        [Export("beforeConnectVPNUsername")]
        public string BeforeConnectVPNUsername
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.BeforeConnectVPNUsername == null ? string.Empty : _webConnectionDataSource.BeforeConnectVPNUsername; }
            set
            {
                if (_webConnectionDataSource.BeforeConnectVPNUsername != value)
                {
                    WillChangeValue("beforeConnectVPNUsername");
                    _webConnectionDataSource.BeforeConnectVPNUsername = value;
                    DidChangeValue("beforeConnectVPNUsername");
                    OnPropertyChanged("BeforeConnectVPNUsername");
                }
            }
        }

        [Export("cachingEnabled")]
        public Boolean CachingEnabled
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.CachingEnabled; }
        }

        [Export("connectionCacheID")]
        public string ConnectionCacheID
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.ConnectionCacheID == null ? string.Empty : _webConnectionDataSource.ConnectionCacheID; }
            set
            {
                if (_webConnectionDataSource.ConnectionCacheID != value)
                {
                    WillChangeValue("connectionCacheID");
                    _webConnectionDataSource.ConnectionCacheID = value;
                    DidChangeValue("connectionCacheID");
                    OnPropertyChanged("ConnectionCacheID");
                }
            }
        }

        public Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource
        {
            get { return _webConnectionDataSource; }
        }

        [Export("databaseVersion")]
        public int DatabaseVersion
        {
            get { return (null == _webConnectionDataSource) ? default(int) : _webConnectionDataSource.DatabaseVersion; }
        }

        [Export("dBID")]
        public string DBID
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DBID == null ? string.Empty : _webConnectionDataSource.DBID; }
            set
            {
                if (_webConnectionDataSource.DBID != value)
                {
                    WillChangeValue("dBID");
                    _webConnectionDataSource.DBID = value;
                    DidChangeValue("dBID");
                    OnPropertyChanged("DBID");
                }
            }
        }

        [Export("defaultPrivateVaultSecurityProvider")]
        public string DefaultPrivateVaultSecurityProvider
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DefaultPrivateVaultSecurityProvider == null ? string.Empty : _webConnectionDataSource.DefaultPrivateVaultSecurityProvider; }
        }

        [Export("defaultSettingsRequired")]
        public Boolean DefaultSettingsRequired
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.DefaultSettingsRequired; }
        }

        [Export("description")]
        public string WebConnectionDataSourceDescription
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Description == null ? string.Empty : _webConnectionDataSource.Description; }
        }

        [Export("disableLock")]
        public Boolean DisableLock
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.DisableLock; }
            set
            {
                if (_webConnectionDataSource.DisableLock != value)
                {
                    WillChangeValue("disableLock");
                    _webConnectionDataSource.DisableLock = value;
                    DidChangeValue("disableLock");
                    OnPropertyChanged("DisableLock");
                }
            }
        }

        [Export("disableRevealPassword")]
        public Boolean DisableRevealPassword
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.DisableRevealPassword; }
            set
            {
                if (_webConnectionDataSource.DisableRevealPassword != value)
                {
                    WillChangeValue("disableRevealPassword");
                    _webConnectionDataSource.DisableRevealPassword = value;
                    DidChangeValue("disableRevealPassword");
                    OnPropertyChanged("DisableRevealPassword");
                }
            }
        }

        [Export("displayName")]
        public string DisplayName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DisplayName == null ? string.Empty : _webConnectionDataSource.DisplayName; }
        }

        [Export("displayText")]
        public string DisplayText
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DisplayText == null ? string.Empty : _webConnectionDataSource.DisplayText; }
        }

        [Export("domain")]
        public string Domain
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Domain == null ? string.Empty : _webConnectionDataSource.Domain; }
            set
            {
                if (_webConnectionDataSource.Domain != value)
                {
                    WillChangeValue("domain");
                    _webConnectionDataSource.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }

        [Export("duo")]
        public string Duo
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Duo == null ? string.Empty : _webConnectionDataSource.Duo; }
            set
            {
                if (_webConnectionDataSource.Duo != value)
                {
                    WillChangeValue("duo");
                    _webConnectionDataSource.Duo = value;
                    DidChangeValue("duo");
                    OnPropertyChanged("Duo");
                }
            }
        }

        [Export("duoApiHostname")]
        public string DuoApiHostname
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DuoApiHostname == null ? string.Empty : _webConnectionDataSource.DuoApiHostname; }
            set
            {
                if (_webConnectionDataSource.DuoApiHostname != value)
                {
                    WillChangeValue("duoApiHostname");
                    _webConnectionDataSource.DuoApiHostname = value;
                    DidChangeValue("duoApiHostname");
                    OnPropertyChanged("DuoApiHostname");
                }
            }
        }

        [Export("duoIntegrationKey")]
        public string DuoIntegrationKey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DuoIntegrationKey == null ? string.Empty : _webConnectionDataSource.DuoIntegrationKey; }
            set
            {
                if (_webConnectionDataSource.DuoIntegrationKey != value)
                {
                    WillChangeValue("duoIntegrationKey");
                    _webConnectionDataSource.DuoIntegrationKey = value;
                    DidChangeValue("duoIntegrationKey");
                    OnPropertyChanged("DuoIntegrationKey");
                }
            }
        }

        [Export("duoSecretKey")]
        public string DuoSecretKey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DuoSecretKey == null ? string.Empty : _webConnectionDataSource.DuoSecretKey; }
            set
            {
                if (_webConnectionDataSource.DuoSecretKey != value)
                {
                    WillChangeValue("duoSecretKey");
                    _webConnectionDataSource.DuoSecretKey = value;
                    DidChangeValue("duoSecretKey");
                    OnPropertyChanged("DuoSecretKey");
                }
            }
        }

        [Export("duoUsername")]
        public string DuoUsername
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.DuoUsername == null ? string.Empty : _webConnectionDataSource.DuoUsername; }
            set
            {
                if (_webConnectionDataSource.DuoUsername != value)
                {
                    WillChangeValue("duoUsername");
                    _webConnectionDataSource.DuoUsername = value;
                    DidChangeValue("duoUsername");
                    OnPropertyChanged("DuoUsername");
                }
            }
        }

        [Export("fileName")]
        public string FileName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.FileName == null ? string.Empty : _webConnectionDataSource.FileName; }
            set
            {
                if (_webConnectionDataSource.FileName != value)
                {
                    WillChangeValue("fileName");
                    _webConnectionDataSource.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged("FileName");
                }
            }
        }

        [Export("forceSecureFieldsWhenAvailable")]
        public Boolean ForceSecureFieldsWhenAvailable
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.ForceSecureFieldsWhenAvailable; }
        }

        [Export("googleAuthenticator")]
        public string GoogleAuthenticator
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.GoogleAuthenticator == null ? string.Empty : _webConnectionDataSource.GoogleAuthenticator; }
            set
            {
                if (_webConnectionDataSource.GoogleAuthenticator != value)
                {
                    WillChangeValue("googleAuthenticator");
                    _webConnectionDataSource.GoogleAuthenticator = value;
                    DidChangeValue("googleAuthenticator");
                    OnPropertyChanged("GoogleAuthenticator");
                }
            }
        }

        [Export("hasPromptedForMasterKey")]
        public Boolean HasPromptedForMasterKey
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.HasPromptedForMasterKey; }
            set
            {
                if (_webConnectionDataSource.HasPromptedForMasterKey != value)
                {
                    WillChangeValue("hasPromptedForMasterKey");
                    _webConnectionDataSource.HasPromptedForMasterKey = value;
                    DidChangeValue("hasPromptedForMasterKey");
                    OnPropertyChanged("HasPromptedForMasterKey");
                }
            }
        }

        [Export("hasTwoFactorConfigured")]
        public Boolean HasTwoFactorConfigured
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.HasTwoFactorConfigured; }
        }

        [Export("hasVerifiedPromptForOfflineMode")]
        public Boolean HasVerifiedPromptForOfflineMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.HasVerifiedPromptForOfflineMode; }
            set
            {
                if (_webConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
                {
                    WillChangeValue("hasVerifiedPromptForOfflineMode");
                    _webConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
                    DidChangeValue("hasVerifiedPromptForOfflineMode");
                    OnPropertyChanged("HasVerifiedPromptForOfflineMode");
                }
            }
        }

        [Export("id")]
        public string ID
        {
            get { return _webConnectionDataSource.ID.ToString().ToUpper(); }
        }

        [Export("isAccessRequestReady")]
        public Boolean IsAccessRequestReady
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAccessRequestReady; }
        }

        [Export("isAccessRequestSupported")]
        public Boolean IsAccessRequestSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAccessRequestSupported; }
        }

        [Export("isAdvancedDataSource")]
        public Boolean IsAdvancedDataSource
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAdvancedDataSource; }
        }

        [Export("isAuthenticated")]
        public Boolean IsAuthenticated
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAuthenticated; }
        }

        [Export("isAuthenticateSupported")]
        public Boolean IsAuthenticateSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAuthenticateSupported; }
        }

        [Export("isAutoRefreshSupported")]
        public Boolean IsAutoRefreshSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsAutoRefreshSupported; }
        }

        [Export("isConnectionDataSource")]
        public Boolean IsConnectionDataSource
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsConnectionDataSource; }
        }

        [Export("isCustomOffline")]
        public Boolean IsCustomOffline
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsCustomOffline; }
        }

        [Export("isCustomOfflineModeAvailable")]
        public Boolean IsCustomOfflineModeAvailable
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsCustomOfflineModeAvailable; }
        }

        [Export("isDataSourceSettingsSupported")]
        public Boolean IsDataSourceSettingsSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDataSourceSettingsSupported; }
        }

        [Export("isDefault")]
        public Boolean IsDefault
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDefault; }
            set
            {
                if (_webConnectionDataSource.IsDefault != value)
                {
                    WillChangeValue("isDefault");
                    _webConnectionDataSource.IsDefault = value;
                    DidChangeValue("isDefault");
                    OnPropertyChanged("IsDefault");
                }
            }
        }

        [Export("isDeprecated")]
        public Boolean IsDeprecated
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDeprecated; }
        }

        [Export("isDisableSqlUserManagementSupported")]
        public Boolean IsDisableSqlUserManagementSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDisableSqlUserManagementSupported; }
        }

        [Export("isDisposed")]
        public Boolean IsDisposed
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDisposed; }
        }

        [Export("isDuplicateFolderRemovalSupported")]
        public Boolean IsDuplicateFolderRemovalSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsDuplicateFolderRemovalSupported; }
        }

        [Export("isEnterpriseDataSource")]
        public Boolean IsEnterpriseDataSource
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsEnterpriseDataSource; }
        }

        [Export("isExpired")]
        public Boolean IsExpired
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsExpired; }
        }

        [Export("isGoingOnline")]
        public Boolean IsGoingOnline
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsGoingOnline; }
            set
            {
                if (_webConnectionDataSource.IsGoingOnline != value)
                {
                    WillChangeValue("isGoingOnline");
                    _webConnectionDataSource.IsGoingOnline = value;
                    DidChangeValue("isGoingOnline");
                    OnPropertyChanged("IsGoingOnline");
                }
            }
        }

        [Export("isInBatch")]
        public Boolean IsInBatch
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsInBatch; }
        }

        [Export("isIndexRebuildSupported")]
        public Boolean IsIndexRebuildSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsIndexRebuildSupported; }
        }

        [Export("isInternal")]
        public Boolean IsInternal
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsInternal; }
        }

        [Export("isLimitedMode")]
        public Boolean IsLimitedMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsLimitedMode; }
        }

        [Export("isLive")]
        public Boolean IsLive
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsLive; }
        }

        [Export("isLogged")]
        public Boolean IsLogged
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsLogged; }
            set
            {
                if (_webConnectionDataSource.IsLogged != value)
                {
                    WillChangeValue("isLogged");
                    _webConnectionDataSource.IsLogged = value;
                    DidChangeValue("isLogged");
                    OnPropertyChanged("IsLogged");
                }
            }
        }

        [Export("isOffline")]
        public Boolean IsOffline
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsOffline; }
            set
            {
                if (_webConnectionDataSource.IsOffline != value)
                {
                    WillChangeValue("isOffline");
                    _webConnectionDataSource.IsOffline = value;
                    DidChangeValue("isOffline");
                    OnPropertyChanged("IsOffline");
                }
            }
        }

        [Export("isOfflineCacheDirty")]
        public Boolean IsOfflineCacheDirty
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsOfflineCacheDirty; }
            set
            {
                if (_webConnectionDataSource.IsOfflineCacheDirty != value)
                {
                    WillChangeValue("isOfflineCacheDirty");
                    _webConnectionDataSource.IsOfflineCacheDirty = value;
                    DidChangeValue("isOfflineCacheDirty");
                    OnPropertyChanged("IsOfflineCacheDirty");
                }
            }
        }

        [Export("isOfflineInitialized")]
        public Boolean IsOfflineInitialized
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsOfflineInitialized; }
            set
            {
                if (_webConnectionDataSource.IsOfflineInitialized != value)
                {
                    WillChangeValue("isOfflineInitialized");
                    _webConnectionDataSource.IsOfflineInitialized = value;
                    DidChangeValue("isOfflineInitialized");
                    OnPropertyChanged("IsOfflineInitialized");
                }
            }
        }

        [Export("isPrivateVaultFavoritesSupported")]
        public Boolean IsPrivateVaultFavoritesSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsPrivateVaultFavoritesSupported; }
        }

        [Export("isPrivateVaultMigrationSupported")]
        public Boolean IsPrivateVaultMigrationSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsPrivateVaultMigrationSupported; }
        }

        [Export("isReadOnly")]
        public Boolean IsReadOnly
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsReadOnly; }
        }

        [Export("isReady")]
        public Boolean IsReady
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsReady; }
            set
            {
                if (_webConnectionDataSource.IsReady != value)
                {
                    WillChangeValue("isReady");
                    _webConnectionDataSource.IsReady = value;
                    DidChangeValue("isReady");
                    OnPropertyChanged("IsReady");
                }
            }
        }

        [Export("isSecuritySupported")]
        public Boolean IsSecuritySupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsSecuritySupported; }
        }

        [Export("isServerBackupSupported")]
        public Boolean IsServerBackupSupported
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsServerBackupSupported; }
        }

        [Export("isTwoFactorAvailable")]
        public Boolean IsTwoFactorAvailable
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsTwoFactorAvailable; }
        }

        [Export("isTwoFactorLocked")]
        public Boolean IsTwoFactorLocked
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.IsTwoFactorLocked; }
        }

        [Export("lastSystemMessage")]
        public string LastSystemMessage
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.LastSystemMessage == null ? string.Empty : _webConnectionDataSource.LastSystemMessage; }
            set
            {
                if (_webConnectionDataSource.LastSystemMessage != value)
                {
                    WillChangeValue("lastSystemMessage");
                    _webConnectionDataSource.LastSystemMessage = value;
                    DidChangeValue("lastSystemMessage");
                    OnPropertyChanged("LastSystemMessage");
                }
            }
        }

        [Export("lockUICode")]
        public string LockUICode
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.LockUICode == null ? string.Empty : _webConnectionDataSource.LockUICode; }
            set
            {
                if (_webConnectionDataSource.LockUICode != value)
                {
                    WillChangeValue("lockUICode");
                    _webConnectionDataSource.LockUICode = value;
                    DidChangeValue("lockUICode");
                    OnPropertyChanged("LockUICode");
                }
            }
        }

        [Export("masterPasswordEnabled")]
        public Boolean MasterPasswordEnabled
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.MasterPasswordEnabled; }
        }

        [Export("mustFetchBadges")]
        public Boolean MustFetchBadges
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.MustFetchBadges; }
        }

        [Export("mustResolveSensitiveProperties")]
        public Boolean MustResolveSensitiveProperties
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.MustResolveSensitiveProperties; }
        }

        [Export("name")]
        public string Name
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Name == null ? string.Empty : _webConnectionDataSource.Name; }
            set
            {
                if (_webConnectionDataSource.Name != value)
                {
                    WillChangeValue("name");
                    _webConnectionDataSource.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");
                }
            }
        }

        [Export("nameID")]
        public string NameID
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.NameID == null ? string.Empty : _webConnectionDataSource.NameID; }
        }

        [Export("offlineVersion")]
        public int OfflineVersion
        {
            get { return (null == _webConnectionDataSource) ? default(int) : _webConnectionDataSource.OfflineVersion; }
            set
            {
                if (_webConnectionDataSource.OfflineVersion != value)
                {
                    WillChangeValue("offlineVersion");
                    _webConnectionDataSource.OfflineVersion = value;
                    DidChangeValue("offlineVersion");
                    OnPropertyChanged("OfflineVersion");
                }
            }
        }

        [Export("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.OnlineBackupDataSourceName == null ? string.Empty : _webConnectionDataSource.OnlineBackupDataSourceName; }
            set
            {
                if (_webConnectionDataSource.OnlineBackupDataSourceName != value)
                {
                    WillChangeValue("onlineBackupDataSourceName");
                    _webConnectionDataSource.OnlineBackupDataSourceName = value;
                    DidChangeValue("onlineBackupDataSourceName");
                    OnPropertyChanged("OnlineBackupDataSourceName");
                }
            }
        }

        [Export("password")]
        public string Password
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Password == null ? string.Empty : _webConnectionDataSource.Password; }
            set
            {
                if (_webConnectionDataSource.Password != value)
                {
                    WillChangeValue("password");
                    _webConnectionDataSource.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        [Export("privateVaultFileName")]
        public string PrivateVaultFileName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.PrivateVaultFileName == null ? string.Empty : _webConnectionDataSource.PrivateVaultFileName; }
            set
            {
                if (_webConnectionDataSource.PrivateVaultFileName != value)
                {
                    WillChangeValue("privateVaultFileName");
                    _webConnectionDataSource.PrivateVaultFileName = value;
                    DidChangeValue("privateVaultFileName");
                    OnPropertyChanged("PrivateVaultFileName");
                }
            }
        }

        [Export("privateVaultMasterKeyPassword")]
        public string PrivateVaultMasterKeyPassword
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.PrivateVaultMasterKeyPassword == null ? string.Empty : _webConnectionDataSource.PrivateVaultMasterKeyPassword; }
            set
            {
                if (_webConnectionDataSource.PrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultMasterKeyPassword");
                    _webConnectionDataSource.PrivateVaultMasterKeyPassword = value;
                    DidChangeValue("privateVaultMasterKeyPassword");
                    OnPropertyChanged("PrivateVaultMasterKeyPassword");
                }
            }
        }

        [Export("privateVaultMode")]
        public Boolean PrivateVaultMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.PrivateVaultMode; }
        }

        [Export("privateVaultPromptForMasterKeyPassword")]
        public Boolean PrivateVaultPromptForMasterKeyPassword
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.PrivateVaultPromptForMasterKeyPassword; }
            set
            {
                if (_webConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultPromptForMasterKeyPassword");
                    _webConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
                    DidChangeValue("privateVaultPromptForMasterKeyPassword");
                    OnPropertyChanged("PrivateVaultPromptForMasterKeyPassword");
                }
            }
        }

        [Export("promptForOfflineMode")]
        public Boolean PromptForOfflineMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.PromptForOfflineMode; }
            set
            {
                if (_webConnectionDataSource.PromptForOfflineMode != value)
                {
                    WillChangeValue("promptForOfflineMode");
                    _webConnectionDataSource.PromptForOfflineMode = value;
                    DidChangeValue("promptForOfflineMode");
                    OnPropertyChanged("PromptForOfflineMode");
                }
            }
        }

        [Export("protectWithFingerprint")]
        public Boolean ProtectWithFingerprint
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.ProtectWithFingerprint; }
            set
            {
                if (_webConnectionDataSource.ProtectWithFingerprint != value)
                {
                    WillChangeValue("protectWithFingerprint");
                    _webConnectionDataSource.ProtectWithFingerprint = value;
                    DidChangeValue("protectWithFingerprint");
                    OnPropertyChanged("ProtectWithFingerprint");
                }
            }
        }

        [Export("repositoryID")]
        public string RepositoryID
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.RepositoryID == null ? string.Empty : _webConnectionDataSource.RepositoryID; }
            set
            {
                if (_webConnectionDataSource.RepositoryID != value)
                {
                    WillChangeValue("repositoryID");
                    _webConnectionDataSource.RepositoryID = value;
                    DidChangeValue("repositoryID");
                    OnPropertyChanged("RepositoryID");
                }
            }
        }

        [Export("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafeBackupMasterkey == null ? string.Empty : _webConnectionDataSource.SafeBackupMasterkey; }
            set
            {
                if (_webConnectionDataSource.SafeBackupMasterkey != value)
                {
                    WillChangeValue("safeBackupMasterkey");
                    _webConnectionDataSource.SafeBackupMasterkey = value;
                    DidChangeValue("safeBackupMasterkey");
                    OnPropertyChanged("SafeBackupMasterkey");
                }
            }
        }

        [Export("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafeBeforeConnectVPNPassword == null ? string.Empty : _webConnectionDataSource.SafeBeforeConnectVPNPassword; }
            set
            {
                if (_webConnectionDataSource.SafeBeforeConnectVPNPassword != value)
                {
                    WillChangeValue("safeBeforeConnectVPNPassword");
                    _webConnectionDataSource.SafeBeforeConnectVPNPassword = value;
                    DidChangeValue("safeBeforeConnectVPNPassword");
                    OnPropertyChanged("SafeBeforeConnectVPNPassword");
                }
            }
        }

        [Export("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafeDuoIntegrationKey == null ? string.Empty : _webConnectionDataSource.SafeDuoIntegrationKey; }
            set
            {
                if (_webConnectionDataSource.SafeDuoIntegrationKey != value)
                {
                    WillChangeValue("safeDuoIntegrationKey");
                    _webConnectionDataSource.SafeDuoIntegrationKey = value;
                    DidChangeValue("safeDuoIntegrationKey");
                    OnPropertyChanged("SafeDuoIntegrationKey");
                }
            }
        }

        [Export("safeDuoSecretKey")]
        public string SafeDuoSecretKey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafeDuoSecretKey == null ? string.Empty : _webConnectionDataSource.SafeDuoSecretKey; }
            set
            {
                if (_webConnectionDataSource.SafeDuoSecretKey != value)
                {
                    WillChangeValue("safeDuoSecretKey");
                    _webConnectionDataSource.SafeDuoSecretKey = value;
                    DidChangeValue("safeDuoSecretKey");
                    OnPropertyChanged("SafeDuoSecretKey");
                }
            }
        }

        [Export("safePassword")]
        public string SafePassword
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafePassword == null ? string.Empty : _webConnectionDataSource.SafePassword; }
            set
            {
                if (_webConnectionDataSource.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    _webConnectionDataSource.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        [Export("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SafePrivateVaultMasterKeyPassword == null ? string.Empty : _webConnectionDataSource.SafePrivateVaultMasterKeyPassword; }
            set
            {
                if (_webConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("safePrivateVaultMasterKeyPassword");
                    _webConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
                    DidChangeValue("safePrivateVaultMasterKeyPassword");
                    OnPropertyChanged("SafePrivateVaultMasterKeyPassword");
                }
            }
        }

        [Export("subTypeValue")]
        public string SubTypeValue
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SubTypeValue == null ? string.Empty : _webConnectionDataSource.SubTypeValue; }
        }

        [Export("supportBackup")]
        public Boolean SupportBackup
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportBackup; }
        }

        [Export("supportDatabaseDiagnostic")]
        public Boolean SupportDatabaseDiagnostic
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportDatabaseDiagnostic; }
        }

        [Export("supportDataSourceInfoHtml")]
        public Boolean SupportDataSourceInfoHtml
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportDataSourceInfoHtml; }
        }

        [Export("supportDisablingDefaultTemplateEditing")]
        public Boolean SupportDisablingDefaultTemplateEditing
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportDisablingDefaultTemplateEditing; }
        }

        [Export("supportDocumentationTabVisibility")]
        public Boolean SupportDocumentationTabVisibility
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportDocumentationTabVisibility; }
        }

        [Export("supportDynamicRootCreation")]
        public Boolean SupportDynamicRootCreation
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportDynamicRootCreation; }
        }

        [Export("supportEntryExpiringNotification")]
        public Boolean SupportEntryExpiringNotification
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportEntryExpiringNotification; }
        }

        [Export("supportHandbookPageSummaries")]
        public Boolean SupportHandbookPageSummaries
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportHandbookPageSummaries; }
        }

        [Export("supportIntelligentCaching")]
        public Boolean SupportIntelligentCaching
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportIntelligentCaching; }
        }

        [Export("supportLastUsageLogs")]
        public Boolean SupportLastUsageLogs
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportLastUsageLogs; }
        }

        [Export("supportLogOff")]
        public Boolean SupportLogOff
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportLogOff; }
        }

        [Export("supportMasterKey")]
        public Boolean SupportMasterKey
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportMasterKey; }
        }

        [Export("supportMultiVaultSearch")]
        public Boolean SupportMultiVaultSearch
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportMultiVaultSearch; }
        }

        [Export("supportOfflineMode")]
        public Boolean SupportOfflineMode
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportOfflineMode; }
        }

        [Export("supportOverrideConnectionCredentialsWithPAM")]
        public Boolean SupportOverrideConnectionCredentialsWithPAM
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM; }
        }

        [Export("supportPackDataSource")]
        public Boolean SupportPackDataSource
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportPackDataSource; }
        }

        [Export("supportPAM")]
        public Boolean SupportPAM
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportPAM; }
        }

        [Export("supportPAMApproval")]
        public Boolean SupportPAMApproval
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportPAMApproval; }
        }

        [Export("supportPingOnline")]
        public Boolean SupportPingOnline
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportPingOnline; }
        }

        [Export("supportRecordingServer")]
        public Boolean SupportRecordingServer
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportRecordingServer; }
        }

        [Export("supportRemoteCommandsThroughDataSource")]
        public Boolean SupportRemoteCommandsThroughDataSource
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportRemoteCommandsThroughDataSource; }
        }

        [Export("supportRemoteTRPRecording")]
        public Boolean SupportRemoteTRPRecording
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportRemoteTRPRecording; }
        }

        [Export("supportReports")]
        public Boolean SupportReports
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportReports; }
        }

        [Export("supportRoamingSettings")]
        public Boolean SupportRoamingSettings
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : (_webConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None); }
        }

        [Export("supportsChildGroupRename")]
        public Boolean SupportsChildGroupRename
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportsChildGroupRename; }
        }

        [Export("supportServerCacheReset")]
        public Boolean SupportServerCacheReset
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportServerCacheReset; }
        }

        [Export("supportTemplatePermissions")]
        public Boolean SupportTemplatePermissions
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportTemplatePermissions; }
        }

        [Export("supportTimeBasedAccess")]
        public Boolean SupportTimeBasedAccess
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportTimeBasedAccess; }
        }

        [Export("supportUserTimeBasedAccess")]
        public Boolean SupportUserTimeBasedAccess
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportUserTimeBasedAccess; }
        }

        [Export("supportValidateToken")]
        public Boolean SupportValidateToken
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportValidateToken; }
        }

        [Export("supportVirtualFolders")]
        public Boolean SupportVirtualFolders
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.SupportVirtualFolders; }
        }

        [Export("svgName")]
        public string SvgName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.SvgName == null ? string.Empty : _webConnectionDataSource.SvgName; }
        }

        [Export("typeName")]
        public string TypeName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.TypeName == null ? string.Empty : _webConnectionDataSource.TypeName; }
        }

        [Export("userCancelled")]
        public Boolean UserCancelled
        {
            get { return (null == _webConnectionDataSource) ? default(Boolean) : _webConnectionDataSource.UserCancelled; }
            set
            {
                if (_webConnectionDataSource.UserCancelled != value)
                {
                    WillChangeValue("userCancelled");
                    _webConnectionDataSource.UserCancelled = value;
                    DidChangeValue("userCancelled");
                    OnPropertyChanged("UserCancelled");
                }
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.UserName == null ? string.Empty : _webConnectionDataSource.UserName; }
            set
            {
                if (_webConnectionDataSource.UserName != value)
                {
                    WillChangeValue("userName");
                    _webConnectionDataSource.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        [Export("versionStamp")]
        public string VersionStamp
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.VersionStamp == null ? string.Empty : _webConnectionDataSource.VersionStamp; }
            set
            {
                if (_webConnectionDataSource.VersionStamp != value)
                {
                    WillChangeValue("versionStamp");
                    _webConnectionDataSource.VersionStamp = value;
                    DidChangeValue("versionStamp");
                    OnPropertyChanged("VersionStamp");
                }
            }
        }

        [Export("yubikey")]
        public string Yubikey
        {
            get { return (null == _webConnectionDataSource) ? null : _webConnectionDataSource.Yubikey == null ? string.Empty : _webConnectionDataSource.Yubikey; }
            set
            {
                if (_webConnectionDataSource.Yubikey != value)
                {
                    WillChangeValue("yubikey");
                    _webConnectionDataSource.Yubikey = value;
                    DidChangeValue("yubikey");
                    OnPropertyChanged("Yubikey");
                }
            }
        }

        [Export("automaticallyNotifiesObserversForKey:")]
        public new static Boolean AutomaticallyNotifiesObserversForKey(string key)
        {
            if (_excludedKeys != null && _excludedKeys.Contains(key))
                return false;

            switch(key)
            {
                case "AllowOfflineCaching":
                case "AllowOfflineEdit":
                case "AllowOfflineMode":
                case "AlwaysAskForPassword":
                case "AuthAnvilHost":
                case "AuthAnvilSiteId":
                case "AutoDetectServerReachability":
                case "AutoGoOffline":
                case "AutoRefreshInterval":
                case "BackupConfirmed":
                case "BackupDirectory":
                case "BackupFileName":
                case "BackupMasterkey":
                case "BeforeConnectVPNDomain":
                case "BeforeConnectVPNFileName":
                case "BeforeConnectVPNOverrideCredentials":
                case "BeforeConnectVPNPassword":
                case "BeforeConnectVPNUsername":
                case "ConnectionCacheID":
                case "DBID":
                case "DisableLock":
                case "DisableRevealPassword":
                case "Domain":
                case "Duo":
                case "DuoApiHostname":
                case "DuoIntegrationKey":
                case "DuoSecretKey":
                case "DuoUsername":
                case "FileName":
                case "GoogleAuthenticator":
                case "HasPromptedForMasterKey":
                case "HasVerifiedPromptForOfflineMode":
                case "IsDefault":
                case "IsGoingOnline":
                case "IsLogged":
                case "IsOffline":
                case "IsOfflineCacheDirty":
                case "IsOfflineInitialized":
                case "IsReady":
                case "LastSystemMessage":
                case "LockUICode":
                case "Name":
                case "OfflineVersion":
                case "OnlineBackupDataSourceName":
                case "Password":
                case "PrivateVaultFileName":
                case "PrivateVaultMasterKeyPassword":
                case "PrivateVaultPromptForMasterKeyPassword":
                case "PromptForOfflineMode":
                case "ProtectWithFingerprint":
                case "RepositoryID":
                case "SafeBackupMasterkey":
                case "SafeBeforeConnectVPNPassword":
                case "SafeDuoIntegrationKey":
                case "SafeDuoSecretKey":
                case "SafePassword":
                case "SafePrivateVaultMasterKeyPassword":
                case "UserCancelled":
                case "UserName":
                case "VersionStamp":
                case "Yubikey":
                case "allowOfflineCaching":
                case "allowOfflineEdit":
                case "allowOfflineMode":
                case "alwaysAskForPassword":
                case "authAnvilHost":
                case "authAnvilSiteId":
                case "autoDetectServerReachability":
                case "autoGoOffline":
                case "autoRefreshInterval":
                case "backupConfirmed":
                case "backupDirectory":
                case "backupFileName":
                case "backupMasterkey":
                case "beforeConnectVPNDomain":
                case "beforeConnectVPNFileName":
                case "beforeConnectVPNOverrideCredentials":
                case "beforeConnectVPNPassword":
                case "beforeConnectVPNUsername":
                case "connectionCacheID":
                case "dBID":
                case "disableLock":
                case "disableRevealPassword":
                case "domain":
                case "duo":
                case "duoApiHostname":
                case "duoIntegrationKey":
                case "duoSecretKey":
                case "duoUsername":
                case "fileName":
                case "googleAuthenticator":
                case "hasPromptedForMasterKey":
                case "hasVerifiedPromptForOfflineMode":
                case "isDefault":
                case "isGoingOnline":
                case "isLogged":
                case "isOffline":
                case "isOfflineCacheDirty":
                case "isOfflineInitialized":
                case "isReady":
                case "lastSystemMessage":
                case "lockUICode":
                case "name":
                case "offlineVersion":
                case "onlineBackupDataSourceName":
                case "password":
                case "privateVaultFileName":
                case "privateVaultMasterKeyPassword":
                case "privateVaultPromptForMasterKeyPassword":
                case "promptForOfflineMode":
                case "protectWithFingerprint":
                case "repositoryID":
                case "safeBackupMasterkey":
                case "safeBeforeConnectVPNPassword":
                case "safeDuoIntegrationKey":
                case "safeDuoSecretKey":
                case "safePassword":
                case "safePrivateVaultMasterKeyPassword":
                case "userCancelled":
                case "userName":
                case "versionStamp":
                case "yubikey":
                    return false;

                default:
                    return true;
            }
        }
    }
}
