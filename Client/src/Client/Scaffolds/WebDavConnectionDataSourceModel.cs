/*
 * Exposes one WebDAV connection data source object to Objective-C key-value coding and to .NET
 * listeners. Each exported property reads from or writes to the single store held in a field.
 * Getters tolerate a missing store by answering false, 0 or null. Setters act only on a real
 * change: they bracket the store assignment with WillChangeValue and DidChangeValue, then raise
 * PropertyChanged with the same key. AutomaticallyNotifiesObserversForKey turns off Cocoa's
 * automatic notifications for exactly those settable keys, so observers hear about each change
 * once.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;

namespace Client.Scaffolds
{
    /// <summary>
    /// Objective-C code reaches each property through the string in its Export attribute, not
    /// through the C# name. Bindings, valueForKey: calls and observers must therefore use those
    /// exact lower-camel-case keys, and case matters: "filename" and "fileName" are two different
    /// properties here. .NET code can use the public C# properties directly, and both routes run
    /// the same getters and setters.
    /// </summary>
    public class WebDavConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        /// <summary>
        /// Only the constructors assign this field, so one wrapper keeps one store for its whole
        /// life, and DataSource hands that same instance to .NET callers. Every getter checks it
        /// for null before use, but the setters read it without a check.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource WebDavConnectionDataSource;

        /// <summary>
        /// Extra keys whose automatic KVO notification is switched off before the switch in
        /// AutomaticallyNotifiesObserversForKey is consulted. While this array is null, that method
        /// skips the lookup entirely and relies on the switch alone.
        /// </summary>
        private static readonly string[] ExcludedKeys;

        /// <summary>
        /// Used when the Objective-C side hands an existing native object to managed code. The
        /// wrapper then gets a brand-new store of its own, so every property starts from that store
        /// type's defaults rather than from any store held elsewhere.
        /// </summary>
        public WebDavConnectionDataSourceModel(IntPtr handle) : base(handle)
        {
            WebDavConnectionDataSource = new Daldevel.RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource();
        }

        /// <summary>
        /// Wraps a store the caller already holds, keeping a reference rather than a copy. Later
        /// changes made directly on that object show up in these getters, but only writes through
        /// this wrapper's setters send notifications. The implicit base call creates a fresh native
        /// object. A null argument is accepted: getters then answer false, 0 or null, while the
        /// setters still need a real store.
        /// </summary>
        public WebDavConnectionDataSourceModel(Daldevel.RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource webDavConnectionDataSource)
        {
            WebDavConnectionDataSource = webDavConnectionDataSource;
        }

        /// <summary>
        /// Raised at the end of every setter, after the KVO notifications. The PropertyName it
        /// carries is the Objective-C key, such as "allowOfflineCaching", not the C# property name,
        /// so .NET listeners must compare against the key strings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call reads the delegate once. With no subscribers nothing happens,
        /// and a handler removed on another thread between the check and the call cannot cause a
        /// null dereference.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }


        #region Properties

        /// <summary>
        /// Read-only keys like this one pass the store's current value through on every read;
        /// nothing is cached in the wrapper. With no setter here, the wrapper never notifies
        /// observers about this key.
        /// </summary>
        [Export("allowCustomImageDefaultValue")]
        public bool AllowCustomImageDefaultValue
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AllowCustomImageDefaultValue; }
        }


        /// <summary>
        /// With no store, &amp;&amp; stops before the member access and the result is false, so a
        /// caller cannot tell a missing store from a store that answers false.
        /// </summary>
        [Export("allowDataSourceSettingsHistory")]
        public bool AllowDataSourceSettingsHistory
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AllowDataSourceSettingsHistory; }
        }


        /// <summary>
        /// All settable keys share this shape. The getter is null-guarded, and the setter writes
        /// through to the store only when the new value differs. A real change is announced first
        /// to KVO observers and then to PropertyChanged subscribers.
        /// </summary>
        [Export("allowOfflineCaching")]
        public bool AllowOfflineCaching
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AllowOfflineCaching; }
            // Writing requires a store: the comparison below reads the field directly, without the
            // null guard the getter uses.
            set
            {
                // Equal values stop here with no notification at all. Setting true when the store
                // already holds true calls none of WillChangeValue, DidChangeValue or
                // OnPropertyChanged, so a binding that writes back an unchanged value triggers
                // nothing.
                if (WebDavConnectionDataSource.AllowOfflineCaching != value)
                {
                    // WillChangeValue must come before the write so observers that ask for the old
                    // value receive the previous flag; DidChangeValue after the write supplies the
                    // new one. Both calls must use the same string as the Export attribute, or
                    // observers of allowOfflineCaching are never told.
                    WillChangeValue("allowOfflineCaching");
                    WebDavConnectionDataSource.AllowOfflineCaching = value;
                    DidChangeValue("allowOfflineCaching");
                    // Runs last, after KVO observers have been told, and passes the key string
                    // rather than the C# name AllowOfflineCaching.
                    OnPropertyChanged("allowOfflineCaching");
                }
            }
        }


        [Export("allowOfflineEdit")]
        public bool AllowOfflineEdit
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AllowOfflineEdit; }
            set
            {
                // Compares with the store's present value, not with anything the wrapper
                // remembers. A change made directly on the store since the last read therefore
                // decides whether this write notifies.
                if (WebDavConnectionDataSource.AllowOfflineEdit != value)
                {
                    WillChangeValue("allowOfflineEdit");
                    WebDavConnectionDataSource.AllowOfflineEdit = value;
                    DidChangeValue("allowOfflineEdit");
                    OnPropertyChanged("allowOfflineEdit");
                }
            }
        }


        [Export("allowOfflineMode")]
        public bool AllowOfflineMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AllowOfflineMode; }
            set
            {
                if (WebDavConnectionDataSource.AllowOfflineMode != value)
                {
                    WillChangeValue("allowOfflineMode");
                    WebDavConnectionDataSource.AllowOfflineMode = value;
                    DidChangeValue("allowOfflineMode");
                    // A PropertyChanged handler that reads AllowOfflineMode at this point already
                    // sees the new value, because the store was written before either notification
                    // went out.
                    OnPropertyChanged("allowOfflineMode");
                }
            }
        }


        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AlwaysAskForPassword; }
            set
            {
                if (WebDavConnectionDataSource.AlwaysAskForPassword != value)
                {
                    WillChangeValue("alwaysAskForPassword");
                    WebDavConnectionDataSource.AlwaysAskForPassword = value;
                    DidChangeValue("alwaysAskForPassword");
                    OnPropertyChanged("alwaysAskForPassword");
                }
            }
        }


        /// <summary>
        /// Read-only capability flag taken straight from the store. Its key is not in the switch of
        /// AutomaticallyNotifiesObserversForKey, so that method answers true for it.
        /// </summary>
        [Export("attachmentHistorySupported")]
        public bool AttachmentHistorySupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AttachmentHistorySupported; }
        }


        /// <summary>
        /// String keys distinguish two kinds of emptiness: null means the wrapper has no store,
        /// while an empty string means a store exists but holds null or an empty value.
        /// </summary>
        [Export("authAnvilHost")]
        public string AuthAnvilHost
        {
            // ?? binds tighter than ?:, so this reads as store == null ? null : (AuthAnvilHost ??
            // ""). A store whose AuthAnvilHost is null yields "", and only a missing store yields
            // null.
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.AuthAnvilHost ?? string.Empty; }
            set
            {
                // The comparison uses the raw stored string, not the coalesced one the getter
                // shows. With null stored, assigning "" counts as a change and fires all three
                // notifications, even though the getter returns "" both before and after.
                if (WebDavConnectionDataSource.AuthAnvilHost != value)
                {
                    WillChangeValue("authAnvilHost");
                    WebDavConnectionDataSource.AuthAnvilHost = value;
                    DidChangeValue("authAnvilHost");
                    OnPropertyChanged("authAnvilHost");
                }
            }
        }


        [Export("authAnvilSiteId")]
        public string AuthAnvilSiteId
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.AuthAnvilSiteId ?? string.Empty; }
            set
            {
                // String != is ordinal, case-sensitive value equality. Changing only the letter
                // case, for example "abc" to "ABC", counts as a change, stores the new text and
                // notifies.
                if (WebDavConnectionDataSource.AuthAnvilSiteId != value)
                {
                    WillChangeValue("authAnvilSiteId");
                    WebDavConnectionDataSource.AuthAnvilSiteId = value;
                    DidChangeValue("authAnvilSiteId");
                    OnPropertyChanged("authAnvilSiteId");
                }
            }
        }


        /// <summary>
        /// Read-only: the wrapper only reports this flag and offers no way to change it through
        /// key-value coding.
        /// </summary>
        [Export("authenticationWithActiveDirectory")]
        public bool AuthenticationWithActiveDirectory
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AuthenticationWithActiveDirectory; }
        }


        /// <summary>
        /// Read separately from authenticationWithActiveDirectory above; this wrapper combines
        /// neither flag with the other or with any other value.
        /// </summary>
        [Export("authenticationWithAzureAD")]
        public bool AuthenticationWithAzureAD
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AuthenticationWithAzureAD; }
        }


        [Export("autoDetectServerReachability")]
        public bool AutoDetectServerReachability
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AutoDetectServerReachability; }
            set
            {
                if (WebDavConnectionDataSource.AutoDetectServerReachability != value)
                {
                    WillChangeValue("autoDetectServerReachability");
                    WebDavConnectionDataSource.AutoDetectServerReachability = value;
                    DidChangeValue("autoDetectServerReachability");
                    OnPropertyChanged("autoDetectServerReachability");
                }
            }
        }


        [Export("autoGoOffline")]
        public bool AutoGoOffline
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.AutoGoOffline; }
            set
            {
                if (WebDavConnectionDataSource.AutoGoOffline != value)
                {
                    WillChangeValue("autoGoOffline");
                    WebDavConnectionDataSource.AutoGoOffline = value;
                    DidChangeValue("autoGoOffline");
                    OnPropertyChanged("autoGoOffline");
                }
            }
        }


        [Export("autoRefreshInterval")]
        public Int32 AutoRefreshInterval
        {
            // Int32 keys use ?. followed by ?? 0. A missing store turns the lifted result into
            // null and then into 0, so 0 stands both for no store and for a stored zero.
            get { return WebDavConnectionDataSource?.AutoRefreshInterval ?? 0; }
            set
            {
                // Any different integer passes straight to the store, including zero and negative
                // numbers; the wrapper applies no range rule before writing.
                if (WebDavConnectionDataSource.AutoRefreshInterval != value)
                {
                    WillChangeValue("autoRefreshInterval");
                    WebDavConnectionDataSource.AutoRefreshInterval = value;
                    DidChangeValue("autoRefreshInterval");
                    OnPropertyChanged("autoRefreshInterval");
                }
            }
        }


        [Export("backupConfirmed")]
        public bool BackupConfirmed
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.BackupConfirmed; }
            set
            {
                if (WebDavConnectionDataSource.BackupConfirmed != value)
                {
                    WillChangeValue("backupConfirmed");
                    WebDavConnectionDataSource.BackupConfirmed = value;
                    DidChangeValue("backupConfirmed");
                    OnPropertyChanged("backupConfirmed");
                }
            }
        }


        [Export("backupDirectory")]
        public string BackupDirectory
        {
            // The path text is passed through untouched, with no trimming, normalising or
            // existence check. While a store exists, an unset directory reads back as "" rather
            // than null.
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BackupDirectory ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BackupDirectory != value)
                {
                    WillChangeValue("backupDirectory");
                    WebDavConnectionDataSource.BackupDirectory = value;
                    DidChangeValue("backupDirectory");
                    OnPropertyChanged("backupDirectory");
                }
            }
        }


        [Export("backupEnabled")]
        public bool BackupEnabled
        {
            // Read-only, although neighbouring backup keys are settable. Writing backupDirectory
            // or backupFileName here notifies only that key, never backupEnabled.
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.BackupEnabled; }
        }


        [Export("backupFileName")]
        public string BackupFileName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BackupFileName ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BackupFileName != value)
                {
                    WillChangeValue("backupFileName");
                    WebDavConnectionDataSource.BackupFileName = value;
                    DidChangeValue("backupFileName");
                    OnPropertyChanged("backupFileName");
                }
            }
        }


        /// <summary>
        /// The key is spelled "backupMasterkey" with a lower-case k, unlike keys such as
        /// "masterKeyPassword". KVC matching is case-sensitive, so "backupMasterKey" would not
        /// reach this property.
        /// </summary>
        [Export("backupMasterkey")]
        public string BackupMasterkey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BackupMasterkey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BackupMasterkey != value)
                {
                    WillChangeValue("backupMasterkey");
                    WebDavConnectionDataSource.BackupMasterkey = value;
                    DidChangeValue("backupMasterkey");
                    OnPropertyChanged("backupMasterkey");
                }
            }
        }


        /// <summary>
        /// The beforeConnectVPN keys are independent store properties. Setting one sends
        /// notifications for that key only and none for its siblings.
        /// </summary>
        [Export("beforeConnectVPNDomain")]
        public string BeforeConnectVPNDomain
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BeforeConnectVPNDomain ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BeforeConnectVPNDomain != value)
                {
                    WillChangeValue("beforeConnectVPNDomain");
                    WebDavConnectionDataSource.BeforeConnectVPNDomain = value;
                    DidChangeValue("beforeConnectVPNDomain");
                    OnPropertyChanged("beforeConnectVPNDomain");
                }
            }
        }


        [Export("beforeConnectVPNFileName")]
        public string BeforeConnectVPNFileName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BeforeConnectVPNFileName ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BeforeConnectVPNFileName != value)
                {
                    WillChangeValue("beforeConnectVPNFileName");
                    WebDavConnectionDataSource.BeforeConnectVPNFileName = value;
                    DidChangeValue("beforeConnectVPNFileName");
                    OnPropertyChanged("beforeConnectVPNFileName");
                }
            }
        }


        /// <summary>
        /// The only Boolean among the beforeConnectVPN keys, so it follows the Boolean pattern: a
        /// missing store reads as false rather than null.
        /// </summary>
        [Export("beforeConnectVPNOverrideCredentials")]
        public bool BeforeConnectVPNOverrideCredentials
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.BeforeConnectVPNOverrideCredentials; }
            set
            {
                if (WebDavConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
                {
                    WillChangeValue("beforeConnectVPNOverrideCredentials");
                    WebDavConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
                    DidChangeValue("beforeConnectVPNOverrideCredentials");
                    OnPropertyChanged("beforeConnectVPNOverrideCredentials");
                }
            }
        }


        [Export("beforeConnectVPNPassword")]
        public string BeforeConnectVPNPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BeforeConnectVPNPassword != value)
                {
                    WillChangeValue("beforeConnectVPNPassword");
                    WebDavConnectionDataSource.BeforeConnectVPNPassword = value;
                    DidChangeValue("beforeConnectVPNPassword");
                    OnPropertyChanged("beforeConnectVPNPassword");
                }
            }
        }


        [Export("beforeConnectVPNUsername")]
        public string BeforeConnectVPNUsername
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.BeforeConnectVPNUsername ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.BeforeConnectVPNUsername != value)
                {
                    WillChangeValue("beforeConnectVPNUsername");
                    WebDavConnectionDataSource.BeforeConnectVPNUsername = value;
                    DidChangeValue("beforeConnectVPNUsername");
                    OnPropertyChanged("beforeConnectVPNUsername");
                }
            }
        }


        /// <summary>
        /// Read-only and separate from the settable allowOfflineCaching key. Setting that key sends
        /// no notification for cachingEnabled from this wrapper.
        /// </summary>
        [Export("cachingEnabled")]
        public bool CachingEnabled
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.CachingEnabled; }
        }


        [Export("commandReplyLogEnabled")]
        public bool CommandReplyLogEnabled
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.CommandReplyLogEnabled; }
            set
            {
                if (WebDavConnectionDataSource.CommandReplyLogEnabled != value)
                {
                    WillChangeValue("commandReplyLogEnabled");
                    WebDavConnectionDataSource.CommandReplyLogEnabled = value;
                    DidChangeValue("commandReplyLogEnabled");
                    OnPropertyChanged("commandReplyLogEnabled");
                }
            }
        }


        [Export("compressContent")]
        public bool CompressContent
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.CompressContent; }
            set
            {
                if (WebDavConnectionDataSource.CompressContent != value)
                {
                    WillChangeValue("compressContent");
                    WebDavConnectionDataSource.CompressContent = value;
                    DidChangeValue("compressContent");
                    OnPropertyChanged("compressContent");
                }
            }
        }


        /// <summary>
        /// The key ends in upper-case "ID". A binding spelled "connectionCacheId" would not match
        /// this property.
        /// </summary>
        [Export("connectionCacheID")]
        public string ConnectionCacheID
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.ConnectionCacheID ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.ConnectionCacheID != value)
                {
                    WillChangeValue("connectionCacheID");
                    WebDavConnectionDataSource.ConnectionCacheID = value;
                    DidChangeValue("connectionCacheID");
                    OnPropertyChanged("connectionCacheID");
                }
            }
        }


        /// <summary>
        /// Read-only integer: 0 without a store, otherwise the store's value at the moment of
        /// reading. With no setter, the wrapper never announces changes to it.
        /// </summary>
        [Export("databaseVersion")]
        public Int32 DatabaseVersion
        {
            get { return WebDavConnectionDataSource?.DatabaseVersion ?? 0; }
        }


        /// <summary>
        /// The key is "dBID": only the first letter of the C# name DBID is lowered. The setter's
        /// Will/DidChangeValue calls and the entry in the notification switch use that same
        /// spelling.
        /// </summary>
        [Export("dBID")]
        public string DBID
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DBID ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.DBID != value)
                {
                    WillChangeValue("dBID");
                    WebDavConnectionDataSource.DBID = value;
                    DidChangeValue("dBID");
                    OnPropertyChanged("dBID");
                }
            }
        }


        /// <summary>
        /// Read-only string: null without a store, otherwise the store's value with null turned
        /// into "".
        /// </summary>
        [Export("defaultPrivateVaultSecurityProvider")]
        public string DefaultPrivateVaultSecurityProvider
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DefaultPrivateVaultSecurityProvider ?? string.Empty; }
        }


        [Export("defaultSettingsRequired")]
        public bool DefaultSettingsRequired
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.DefaultSettingsRequired; }
        }


        /// <summary>
        /// The key "description" is also the selector Objective-C uses for an object's text
        /// description, and NSObject already has a Description member. This property therefore
        /// carries a different C# name while still reading the store's Description.
        /// </summary>
        [Export("description")]
        public string WebDavConnectionDataSourceDescription
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Description ?? string.Empty; }
        }


        [Export("directory")]
        public string Directory
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Directory ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Directory != value)
                {
                    WillChangeValue("directory");
                    WebDavConnectionDataSource.Directory = value;
                    DidChangeValue("directory");
                    OnPropertyChanged("directory");
                }
            }
        }


        [Export("disableLock")]
        public bool DisableLock
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.DisableLock; }
            set
            {
                if (WebDavConnectionDataSource.DisableLock != value)
                {
                    WillChangeValue("disableLock");
                    WebDavConnectionDataSource.DisableLock = value;
                    DidChangeValue("disableLock");
                    OnPropertyChanged("disableLock");
                }
            }
        }


        [Export("disableRevealPassword")]
        public bool DisableRevealPassword
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.DisableRevealPassword; }
            set
            {
                if (WebDavConnectionDataSource.DisableRevealPassword != value)
                {
                    WillChangeValue("disableRevealPassword");
                    WebDavConnectionDataSource.DisableRevealPassword = value;
                    DidChangeValue("disableRevealPassword");
                    OnPropertyChanged("disableRevealPassword");
                }
            }
        }


        /// <summary>
        /// Read-only text fetched from the store on every access. Setters such as the one for name
        /// notify only their own key, so observers of displayName get no notification from this
        /// wrapper when those values change.
        /// </summary>
        [Export("displayName")]
        public string DisplayName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DisplayName ?? string.Empty; }
        }


        [Export("displayText")]
        public string DisplayText
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DisplayText ?? string.Empty; }
        }


        [Export("downloadPath")]
        public string DownloadPath
        {
            // DownloadPath is read through the type, not through the instance, so one value is
            // shared by every store. The instance null check still applies: a wrapper without a
            // store answers null even though the shared value exists.
            get { return WebDavConnectionDataSource == null ? null : Daldevel.RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource.DownloadPath ?? string.Empty; }
        }


        /// <summary>
        /// The plain duo key and the four duo-prefixed keys below are separate store properties,
        /// each with its own comparison and its own notifications.
        /// </summary>
        [Export("duo")]
        public string Duo
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Duo ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Duo != value)
                {
                    WillChangeValue("duo");
                    WebDavConnectionDataSource.Duo = value;
                    DidChangeValue("duo");
                    OnPropertyChanged("duo");
                }
            }
        }


        [Export("duoApiHostname")]
        public string DuoApiHostname
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DuoApiHostname ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.DuoApiHostname != value)
                {
                    WillChangeValue("duoApiHostname");
                    WebDavConnectionDataSource.DuoApiHostname = value;
                    DidChangeValue("duoApiHostname");
                    OnPropertyChanged("duoApiHostname");
                }
            }
        }


        [Export("duoIntegrationKey")]
        public string DuoIntegrationKey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DuoIntegrationKey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.DuoIntegrationKey != value)
                {
                    WillChangeValue("duoIntegrationKey");
                    WebDavConnectionDataSource.DuoIntegrationKey = value;
                    DidChangeValue("duoIntegrationKey");
                    OnPropertyChanged("duoIntegrationKey");
                }
            }
        }


        [Export("duoSecretKey")]
        public string DuoSecretKey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DuoSecretKey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.DuoSecretKey != value)
                {
                    WillChangeValue("duoSecretKey");
                    WebDavConnectionDataSource.DuoSecretKey = value;
                    DidChangeValue("duoSecretKey");
                    OnPropertyChanged("duoSecretKey");
                }
            }
        }


        [Export("duoUsername")]
        public string DuoUsername
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.DuoUsername ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.DuoUsername != value)
                {
                    WillChangeValue("duoUsername");
                    WebDavConnectionDataSource.DuoUsername = value;
                    DidChangeValue("duoUsername");
                    OnPropertyChanged("duoUsername");
                }
            }
        }


        /// <summary>
        /// "filename" here and "fileName" below are distinct keys backed by two different store
        /// members, Filename and FileName. Setting one neither changes nor notifies the other.
        /// </summary>
        [Export("filename")]
        public string Filename
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Filename ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Filename != value)
                {
                    WillChangeValue("filename");
                    WebDavConnectionDataSource.Filename = value;
                    DidChangeValue("filename");
                    OnPropertyChanged("filename");
                }
            }
        }


        /// <summary>
        /// Counterpart of "filename" above. KVC resolves this key only when the capital N matches
        /// exactly.
        /// </summary>
        [Export("fileName")]
        public string FileName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.FileName ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.FileName != value)
                {
                    WillChangeValue("fileName");
                    WebDavConnectionDataSource.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged("fileName");
                }
            }
        }


        [Export("forceSecureFieldsWhenAvailable")]
        public bool ForceSecureFieldsWhenAvailable
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.ForceSecureFieldsWhenAvailable; }
        }


        [Export("googleAuthenticator")]
        public string GoogleAuthenticator
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.GoogleAuthenticator ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.GoogleAuthenticator != value)
                {
                    WillChangeValue("googleAuthenticator");
                    WebDavConnectionDataSource.GoogleAuthenticator = value;
                    DidChangeValue("googleAuthenticator");
                    OnPropertyChanged("googleAuthenticator");
                }
            }
        }


        /// <summary>
        /// Settable flag that notifies only when the value actually flips, for example false to
        /// true; assigning true a second time is silent.
        /// </summary>
        [Export("hasPromptedForMasterKey")]
        public bool HasPromptedForMasterKey
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.HasPromptedForMasterKey; }
            set
            {
                if (WebDavConnectionDataSource.HasPromptedForMasterKey != value)
                {
                    WillChangeValue("hasPromptedForMasterKey");
                    WebDavConnectionDataSource.HasPromptedForMasterKey = value;
                    DidChangeValue("hasPromptedForMasterKey");
                    OnPropertyChanged("hasPromptedForMasterKey");
                }
            }
        }


        /// <summary>
        /// Read-only. The settable two-factor keys (duo, googleAuthenticator, yubikey and the
        /// duo-prefixed keys) notify only for themselves, so writing them sends nothing for this
        /// flag.
        /// </summary>
        [Export("hasTwoFactorConfigured")]
        public bool HasTwoFactorConfigured
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.HasTwoFactorConfigured; }
        }


        [Export("hasVerifiedPromptForOfflineMode")]
        public bool HasVerifiedPromptForOfflineMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.HasVerifiedPromptForOfflineMode; }
            set
            {
                if (WebDavConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
                {
                    WillChangeValue("hasVerifiedPromptForOfflineMode");
                    WebDavConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
                    DidChangeValue("hasVerifiedPromptForOfflineMode");
                    OnPropertyChanged("hasVerifiedPromptForOfflineMode");
                }
            }
        }


        /// <summary>
        /// Host and port are separate keys: setting host leaves port untouched and notifies for
        /// host alone.
        /// </summary>
        [Export("host")]
        public string Host
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Host ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Host != value)
                {
                    WillChangeValue("host");
                    WebDavConnectionDataSource.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("host");
                }
            }
        }


        [Export("isAccessRequestReady")]
        public bool IsAccessRequestReady
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAccessRequestReady; }
        }


        [Export("isAccessRequestSupported")]
        public bool IsAccessRequestSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAccessRequestSupported; }
        }


        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAdvancedDataSource; }
        }


        /// <summary>
        /// Read-only value reflecting the store's state at the moment of the read; the wrapper
        /// keeps no history of it.
        /// </summary>
        [Export("isAuthenticated")]
        public bool IsAuthenticated
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAuthenticated; }
        }


        [Export("isAuthenticateSupported")]
        public bool IsAuthenticateSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAuthenticateSupported; }
        }


        [Export("isAutoRefreshSupported")]
        public bool IsAutoRefreshSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsAutoRefreshSupported; }
        }


        [Export("isConnectionDataSource")]
        public bool IsConnectionDataSource
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsConnectionDataSource; }
        }


        /// <summary>
        /// Read-only, whereas isOffline below is settable. Writing isOffline through this wrapper
        /// sends no notification for isCustomOffline.
        /// </summary>
        [Export("isCustomOffline")]
        public bool IsCustomOffline
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsCustomOffline; }
        }


        [Export("isCustomOfflineModeAvailable")]
        public bool IsCustomOfflineModeAvailable
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsCustomOfflineModeAvailable; }
        }


        [Export("isDataSourceSettingsSupported")]
        public bool IsDataSourceSettingsSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDataSourceSettingsSupported; }
        }


        /// <summary>
        /// Settable on this wrapper only. Nothing here clears the flag on any other data source
        /// when it is set to true.
        /// </summary>
        [Export("isDefault")]
        public bool IsDefault
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDefault; }
            set
            {
                if (WebDavConnectionDataSource.IsDefault != value)
                {
                    WillChangeValue("isDefault");
                    WebDavConnectionDataSource.IsDefault = value;
                    DidChangeValue("isDefault");
                    OnPropertyChanged("isDefault");
                }
            }
        }


        [Export("isDeprecated")]
        public bool IsDeprecated
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDeprecated; }
        }


        [Export("isDisableSqlUserManagementSupported")]
        public bool IsDisableSqlUserManagementSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDisableSqlUserManagementSupported; }
        }


        /// <summary>
        /// Reports the store's own flag, not whether this NSObject wrapper has been disposed. With
        /// no store it reads false.
        /// </summary>
        [Export("isDisposed")]
        public bool IsDisposed
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDisposed; }
        }


        [Export("isDuplicateFolderRemovalSupported")]
        public bool IsDuplicateFolderRemovalSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsDuplicateFolderRemovalSupported; }
        }


        [Export("isEnterpriseDataSource")]
        public bool IsEnterpriseDataSource
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsEnterpriseDataSource; }
        }


        [Export("isExpired")]
        public bool IsExpired
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsExpired; }
        }


        [Export("isGoingOnline")]
        public bool IsGoingOnline
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsGoingOnline; }
            set
            {
                if (WebDavConnectionDataSource.IsGoingOnline != value)
                {
                    WillChangeValue("isGoingOnline");
                    WebDavConnectionDataSource.IsGoingOnline = value;
                    DidChangeValue("isGoingOnline");
                    OnPropertyChanged("isGoingOnline");
                }
            }
        }


        [Export("isInBatch")]
        public bool IsInBatch
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsInBatch; }
        }


        [Export("isIndexRebuildSupported")]
        public bool IsIndexRebuildSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsIndexRebuildSupported; }
        }


        [Export("isInternal")]
        public bool IsInternal
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsInternal; }
        }


        [Export("isLimitedMode")]
        public bool IsLimitedMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsLimitedMode; }
        }


        [Export("isLive")]
        public bool IsLive
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsLive; }
        }


        [Export("isLogged")]
        public bool IsLogged
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsLogged; }
            set
            {
                if (WebDavConnectionDataSource.IsLogged != value)
                {
                    WillChangeValue("isLogged");
                    WebDavConnectionDataSource.IsLogged = value;
                    DidChangeValue("isLogged");
                    OnPropertyChanged("isLogged");
                }
            }
        }


        /// <summary>
        /// Writing this key notifies observers of "isOffline" only. Related read-only keys such as
        /// isLive or isCustomOffline are not announced by this setter.
        /// </summary>
        [Export("isOffline")]
        public bool IsOffline
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsOffline; }
            set
            {
                if (WebDavConnectionDataSource.IsOffline != value)
                {
                    WillChangeValue("isOffline");
                    WebDavConnectionDataSource.IsOffline = value;
                    DidChangeValue("isOffline");
                    OnPropertyChanged("isOffline");
                }
            }
        }


        /// <summary>
        /// Only writes through this setter notify observers. If the store changes the flag by other
        /// means, observers see the new value only when they read again.
        /// </summary>
        [Export("isOfflineCacheDirty")]
        public bool IsOfflineCacheDirty
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsOfflineCacheDirty; }
            set
            {
                if (WebDavConnectionDataSource.IsOfflineCacheDirty != value)
                {
                    WillChangeValue("isOfflineCacheDirty");
                    WebDavConnectionDataSource.IsOfflineCacheDirty = value;
                    DidChangeValue("isOfflineCacheDirty");
                    OnPropertyChanged("isOfflineCacheDirty");
                }
            }
        }


        [Export("isOfflineInitialized")]
        public bool IsOfflineInitialized
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsOfflineInitialized; }
            set
            {
                if (WebDavConnectionDataSource.IsOfflineInitialized != value)
                {
                    WillChangeValue("isOfflineInitialized");
                    WebDavConnectionDataSource.IsOfflineInitialized = value;
                    DidChangeValue("isOfflineInitialized");
                    OnPropertyChanged("isOfflineInitialized");
                }
            }
        }


        [Export("isPrivateVaultFavoritesSupported")]
        public bool IsPrivateVaultFavoritesSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsPrivateVaultFavoritesSupported; }
        }


        [Export("isPrivateVaultMigrationSupported")]
        public bool IsPrivateVaultMigrationSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsPrivateVaultMigrationSupported; }
        }


        /// <summary>
        /// Despite its name, this is a settable key. The wrapper enforces nothing based on it:
        /// every other setter here still writes whatever the flag holds.
        /// </summary>
        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsReadOnly; }
            set
            {
                if (WebDavConnectionDataSource.IsReadOnly != value)
                {
                    WillChangeValue("isReadOnly");
                    WebDavConnectionDataSource.IsReadOnly = value;
                    DidChangeValue("isReadOnly");
                    OnPropertyChanged("isReadOnly");
                }
            }
        }


        [Export("isReady")]
        public bool IsReady
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsReady; }
            set
            {
                if (WebDavConnectionDataSource.IsReady != value)
                {
                    WillChangeValue("isReady");
                    WebDavConnectionDataSource.IsReady = value;
                    DidChangeValue("isReady");
                    OnPropertyChanged("isReady");
                }
            }
        }


        [Export("isSecuritySupported")]
        public bool IsSecuritySupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsSecuritySupported; }
        }


        [Export("isServerBackupSupported")]
        public bool IsServerBackupSupported
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsServerBackupSupported; }
        }


        [Export("isTwoFactorAvailable")]
        public bool IsTwoFactorAvailable
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsTwoFactorAvailable; }
        }


        [Export("isTwoFactorLocked")]
        public bool IsTwoFactorLocked
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.IsTwoFactorLocked; }
        }


        /// <summary>
        /// Writable message text. Writing the same text twice sends notifications only the first
        /// time, because the second write finds it equal.
        /// </summary>
        [Export("lastSystemMessage")]
        public string LastSystemMessage
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.LastSystemMessage ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.LastSystemMessage != value)
                {
                    WillChangeValue("lastSystemMessage");
                    WebDavConnectionDataSource.LastSystemMessage = value;
                    DidChangeValue("lastSystemMessage");
                    OnPropertyChanged("lastSystemMessage");
                }
            }
        }


        [Export("lockUICode")]
        public string LockUICode
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.LockUICode ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.LockUICode != value)
                {
                    WillChangeValue("lockUICode");
                    WebDavConnectionDataSource.LockUICode = value;
                    DidChangeValue("lockUICode");
                    OnPropertyChanged("lockUICode");
                }
            }
        }


        /// <summary>
        /// logEnabled, logPath, commandReplyLogEnabled, verbose and verboseLevel are separate keys,
        /// and no setter among them adjusts another.
        /// </summary>
        [Export("logEnabled")]
        public bool LogEnabled
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.LogEnabled; }
            set
            {
                if (WebDavConnectionDataSource.LogEnabled != value)
                {
                    WillChangeValue("logEnabled");
                    WebDavConnectionDataSource.LogEnabled = value;
                    DidChangeValue("logEnabled");
                    OnPropertyChanged("logEnabled");
                }
            }
        }


        [Export("logPath")]
        public string LogPath
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.LogPath ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.LogPath != value)
                {
                    WillChangeValue("logPath");
                    WebDavConnectionDataSource.LogPath = value;
                    DidChangeValue("logPath");
                    OnPropertyChanged("logPath");
                }
            }
        }


        /// <summary>
        /// masterKeyPassword and the safe-prefixed safeMasterKeyPassword further down are separate
        /// keys. Each setter notifies only the key it belongs to.
        /// </summary>
        [Export("masterKeyPassword")]
        public string MasterKeyPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.MasterKeyPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.MasterKeyPassword != value)
                {
                    WillChangeValue("masterKeyPassword");
                    WebDavConnectionDataSource.MasterKeyPassword = value;
                    DidChangeValue("masterKeyPassword");
                    OnPropertyChanged("masterKeyPassword");
                }
            }
        }


        /// <summary>
        /// Read-only. Setting masterKeyPassword or promptForMasterKeyPassword through this wrapper
        /// sends no notification for masterPasswordEnabled.
        /// </summary>
        [Export("masterPasswordEnabled")]
        public bool MasterPasswordEnabled
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.MasterPasswordEnabled; }
        }


        [Export("mustFetchBadges")]
        public bool MustFetchBadges
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.MustFetchBadges; }
        }


        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.MustResolveSensitiveProperties; }
        }


        /// <summary>
        /// Empty names are accepted as given, with no validation here. While a store exists and
        /// holds null, the getter shows "".
        /// </summary>
        [Export("name")]
        public string Name
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Name ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Name != value)
                {
                    WillChangeValue("name");
                    WebDavConnectionDataSource.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("name");
                }
            }
        }


        /// <summary>
        /// Read-only counterpart to name: the setter for name notifies only "name", so nameID
        /// observers hear nothing from it.
        /// </summary>
        [Export("nameID")]
        public string NameID
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.NameID ?? string.Empty; }
        }


        /// <summary>
        /// Settable integer: any Int32 the caller gives, such as -1, is stored without bounds
        /// checks, and a missing store still reads as 0.
        /// </summary>
        [Export("offlineVersion")]
        public Int32 OfflineVersion
        {
            get { return WebDavConnectionDataSource?.OfflineVersion ?? 0; }
            set
            {
                if (WebDavConnectionDataSource.OfflineVersion != value)
                {
                    WillChangeValue("offlineVersion");
                    WebDavConnectionDataSource.OfflineVersion = value;
                    DidChangeValue("offlineVersion");
                    OnPropertyChanged("offlineVersion");
                }
            }
        }


        [Export("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.OnlineBackupDataSourceName ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.OnlineBackupDataSourceName != value)
                {
                    WillChangeValue("onlineBackupDataSourceName");
                    WebDavConnectionDataSource.OnlineBackupDataSourceName = value;
                    DidChangeValue("onlineBackupDataSourceName");
                    OnPropertyChanged("onlineBackupDataSourceName");
                }
            }
        }


        [Export("password")]
        public string Password
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Password ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Password != value)
                {
                    WillChangeValue("password");
                    WebDavConnectionDataSource.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("password");
                }
            }
        }


        /// <summary>
        /// Stored exactly as given. Setting 0 on a store holding 443 fires notifications and stores
        /// 0, and with no store the getter answers 0 as well.
        /// </summary>
        [Export("port")]
        public Int32 Port
        {
            get { return WebDavConnectionDataSource?.Port ?? 0; }
            set
            {
                if (WebDavConnectionDataSource.Port != value)
                {
                    WillChangeValue("port");
                    WebDavConnectionDataSource.Port = value;
                    DidChangeValue("port");
                    OnPropertyChanged("port");
                }
            }
        }


        [Export("privateVaultFileName")]
        public string PrivateVaultFileName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.PrivateVaultFileName ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.PrivateVaultFileName != value)
                {
                    WillChangeValue("privateVaultFileName");
                    WebDavConnectionDataSource.PrivateVaultFileName = value;
                    DidChangeValue("privateVaultFileName");
                    OnPropertyChanged("privateVaultFileName");
                }
            }
        }


        [Export("privateVaultMasterKeyPassword")]
        public string PrivateVaultMasterKeyPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.PrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.PrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultMasterKeyPassword");
                    WebDavConnectionDataSource.PrivateVaultMasterKeyPassword = value;
                    DidChangeValue("privateVaultMasterKeyPassword");
                    OnPropertyChanged("privateVaultMasterKeyPassword");
                }
            }
        }


        [Export("privateVaultMode")]
        public bool PrivateVaultMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.PrivateVaultMode; }
        }


        /// <summary>
        /// Separate from promptForMasterKeyPassword below: each of the two flags has its own store
        /// member and its own notifications.
        /// </summary>
        [Export("privateVaultPromptForMasterKeyPassword")]
        public bool PrivateVaultPromptForMasterKeyPassword
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.PrivateVaultPromptForMasterKeyPassword; }
            set
            {
                if (WebDavConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultPromptForMasterKeyPassword");
                    WebDavConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
                    DidChangeValue("privateVaultPromptForMasterKeyPassword");
                    OnPropertyChanged("privateVaultPromptForMasterKeyPassword");
                }
            }
        }


        [Export("promptForMasterKeyPassword")]
        public bool PromptForMasterKeyPassword
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.PromptForMasterKeyPassword; }
            set
            {
                if (WebDavConnectionDataSource.PromptForMasterKeyPassword != value)
                {
                    WillChangeValue("promptForMasterKeyPassword");
                    WebDavConnectionDataSource.PromptForMasterKeyPassword = value;
                    DidChangeValue("promptForMasterKeyPassword");
                    OnPropertyChanged("promptForMasterKeyPassword");
                }
            }
        }


        [Export("promptForOfflineMode")]
        public bool PromptForOfflineMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.PromptForOfflineMode; }
            set
            {
                if (WebDavConnectionDataSource.PromptForOfflineMode != value)
                {
                    WillChangeValue("promptForOfflineMode");
                    WebDavConnectionDataSource.PromptForOfflineMode = value;
                    DidChangeValue("promptForOfflineMode");
                    OnPropertyChanged("promptForOfflineMode");
                }
            }
        }


        [Export("protectWithFingerprint")]
        public bool ProtectWithFingerprint
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.ProtectWithFingerprint; }
            set
            {
                if (WebDavConnectionDataSource.ProtectWithFingerprint != value)
                {
                    WillChangeValue("protectWithFingerprint");
                    WebDavConnectionDataSource.ProtectWithFingerprint = value;
                    DidChangeValue("protectWithFingerprint");
                    OnPropertyChanged("protectWithFingerprint");
                }
            }
        }


        [Export("repositoryID")]
        public string RepositoryID
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.RepositoryID ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.RepositoryID != value)
                {
                    WillChangeValue("repositoryID");
                    WebDavConnectionDataSource.RepositoryID = value;
                    DidChangeValue("repositoryID");
                    OnPropertyChanged("repositoryID");
                }
            }
        }


        /// <summary>
        /// Each safe-prefixed key is its own store property. Its setter notifies only its own key;
        /// it sends nothing for the unprefixed key of similar name.
        /// </summary>
        [Export("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafeBackupMasterkey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafeBackupMasterkey != value)
                {
                    WillChangeValue("safeBackupMasterkey");
                    WebDavConnectionDataSource.SafeBackupMasterkey = value;
                    DidChangeValue("safeBackupMasterkey");
                    OnPropertyChanged("safeBackupMasterkey");
                }
            }
        }


        [Export("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafeBeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafeBeforeConnectVPNPassword != value)
                {
                    WillChangeValue("safeBeforeConnectVPNPassword");
                    WebDavConnectionDataSource.SafeBeforeConnectVPNPassword = value;
                    DidChangeValue("safeBeforeConnectVPNPassword");
                    OnPropertyChanged("safeBeforeConnectVPNPassword");
                }
            }
        }


        [Export("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafeDuoIntegrationKey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafeDuoIntegrationKey != value)
                {
                    WillChangeValue("safeDuoIntegrationKey");
                    WebDavConnectionDataSource.SafeDuoIntegrationKey = value;
                    DidChangeValue("safeDuoIntegrationKey");
                    OnPropertyChanged("safeDuoIntegrationKey");
                }
            }
        }


        [Export("safeDuoSecretKey")]
        public string SafeDuoSecretKey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafeDuoSecretKey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafeDuoSecretKey != value)
                {
                    WillChangeValue("safeDuoSecretKey");
                    WebDavConnectionDataSource.SafeDuoSecretKey = value;
                    DidChangeValue("safeDuoSecretKey");
                    OnPropertyChanged("safeDuoSecretKey");
                }
            }
        }


        [Export("safeMasterKeyPassword")]
        public string SafeMasterKeyPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafeMasterKeyPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafeMasterKeyPassword != value)
                {
                    WillChangeValue("safeMasterKeyPassword");
                    WebDavConnectionDataSource.SafeMasterKeyPassword = value;
                    DidChangeValue("safeMasterKeyPassword");
                    OnPropertyChanged("safeMasterKeyPassword");
                }
            }
        }


        [Export("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SafePrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("safePrivateVaultMasterKeyPassword");
                    WebDavConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
                    DidChangeValue("safePrivateVaultMasterKeyPassword");
                    OnPropertyChanged("safePrivateVaultMasterKeyPassword");
                }
            }
        }


        /// <summary>
        /// Read-only string: null without a store, otherwise "" when the store holds null.
        /// </summary>
        [Export("subTypeValue")]
        public string SubTypeValue
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SubTypeValue ?? string.Empty; }
        }


        /// <summary>
        /// Read-only capability flag, distinct from backupEnabled. Both come straight from the
        /// store, and neither depends on the other here.
        /// </summary>
        [Export("supportBackup")]
        public bool SupportBackup
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportBackup; }
        }


        [Export("supportDatabaseDiagnostic")]
        public bool SupportDatabaseDiagnostic
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportDatabaseDiagnostic; }
        }


        [Export("supportDataSourceInfoHtml")]
        public bool SupportDataSourceInfoHtml
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportDataSourceInfoHtml; }
        }


        [Export("supportDisablingDefaultTemplateEditing")]
        public bool SupportDisablingDefaultTemplateEditing
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportDisablingDefaultTemplateEditing; }
        }


        [Export("supportDocumentationTabVisibility")]
        public bool SupportDocumentationTabVisibility
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportDocumentationTabVisibility; }
        }


        [Export("supportDynamicRootCreation")]
        public bool SupportDynamicRootCreation
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportDynamicRootCreation; }
        }


        [Export("supportEntryExpiringNotification")]
        public bool SupportEntryExpiringNotification
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportEntryExpiringNotification; }
        }


        [Export("supportHandbookPageSummaries")]
        public bool SupportHandbookPageSummaries
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportHandbookPageSummaries; }
        }


        [Export("supportIntelligentCaching")]
        public bool SupportIntelligentCaching
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportIntelligentCaching; }
        }


        [Export("supportLastUsageLogs")]
        public bool SupportLastUsageLogs
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportLastUsageLogs; }
        }


        [Export("supportLogOff")]
        public bool SupportLogOff
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportLogOff; }
        }


        [Export("supportMasterKey")]
        public bool SupportMasterKey
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportMasterKey; }
        }


        [Export("supportMultiVaultSearch")]
        public bool SupportMultiVaultSearch
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportMultiVaultSearch; }
        }


        [Export("supportOfflineMode")]
        public bool SupportOfflineMode
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportOfflineMode; }
        }


        [Export("supportOverrideConnectionCredentialsWithPAM")]
        public bool SupportOverrideConnectionCredentialsWithPAM
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM; }
        }


        [Export("supportPackDataSource")]
        public bool SupportPackDataSource
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportPackDataSource; }
        }


        [Export("supportPAM")]
        public bool SupportPAM
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportPAM; }
        }


        [Export("supportPAMApproval")]
        public bool SupportPAMApproval
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportPAMApproval; }
        }


        [Export("supportPingOnline")]
        public bool SupportPingOnline
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportPingOnline; }
        }


        [Export("supportRecordingServer")]
        public bool SupportRecordingServer
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportRecordingServer; }
        }


        [Export("supportRemoteCommandsThroughDataSource")]
        public bool SupportRemoteCommandsThroughDataSource
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportRemoteCommandsThroughDataSource; }
        }


        [Export("supportRemoteTRPRecording")]
        public bool SupportRemoteTRPRecording
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportRemoteTRPRecording; }
        }


        [Export("supportReports")]
        public bool SupportReports
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportReports; }
        }


        [Export("supportRoamingSettings")]
        public bool SupportRoamingSettings
        {
            // The store exposes an enumeration here, collapsed to a Boolean. Any value other than
            // SupportRoamingSetting.None gives true, and a missing store gives false because &&
            // stops before the comparison.
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None; }
        }


        [Export("supportsChildGroupRename")]
        public bool SupportsChildGroupRename
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportsChildGroupRename; }
        }


        [Export("supportServerCacheReset")]
        public bool SupportServerCacheReset
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportServerCacheReset; }
        }


        [Export("supportTemplatePermissions")]
        public bool SupportTemplatePermissions
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportTemplatePermissions; }
        }


        [Export("supportTimeBasedAccess")]
        public bool SupportTimeBasedAccess
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportTimeBasedAccess; }
        }


        [Export("supportUserTimeBasedAccess")]
        public bool SupportUserTimeBasedAccess
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportUserTimeBasedAccess; }
        }


        [Export("supportValidateToken")]
        public bool SupportValidateToken
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportValidateToken; }
        }


        [Export("supportVirtualFolders")]
        public bool SupportVirtualFolders
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.SupportVirtualFolders; }
        }


        /// <summary>
        /// Read-only text passed through from the store, with null turned into "" while a store
        /// exists.
        /// </summary>
        [Export("svgName")]
        public string SvgName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.SvgName ?? string.Empty; }
        }


        [Export("typeName")]
        public string TypeName
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.TypeName ?? string.Empty; }
        }


        /// <summary>
        /// A settable flag that callers can both raise and clear through KVC. The wrapper never
        /// resets it on its own, for example after it is read.
        /// </summary>
        [Export("userCancelled")]
        public bool UserCancelled
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.UserCancelled; }
            set
            {
                if (WebDavConnectionDataSource.UserCancelled != value)
                {
                    WillChangeValue("userCancelled");
                    WebDavConnectionDataSource.UserCancelled = value;
                    DidChangeValue("userCancelled");
                    OnPropertyChanged("userCancelled");
                }
            }
        }


        [Export("username")]
        public string Username
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Username ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Username != value)
                {
                    WillChangeValue("username");
                    WebDavConnectionDataSource.Username = value;
                    DidChangeValue("username");
                    OnPropertyChanged("username");
                }
            }
        }


        [Export("useSsl")]
        public bool UseSsl
        {
            get { return WebDavConnectionDataSource != null && WebDavConnectionDataSource.UseSsl; }
            set
            {
                if (WebDavConnectionDataSource.UseSsl != value)
                {
                    WillChangeValue("useSsl");
                    WebDavConnectionDataSource.UseSsl = value;
                    DidChangeValue("useSsl");
                    OnPropertyChanged("useSsl");
                }
            }
        }


        /// <summary>
        /// Verbose and VerboseLevel below are two unrelated integer keys. Setting one leaves the
        /// other and its observers untouched.
        /// </summary>
        [Export("verbose")]
        public Int32 Verbose
        {
            get { return WebDavConnectionDataSource?.Verbose ?? 0; }
            set
            {
                if (WebDavConnectionDataSource.Verbose != value)
                {
                    WillChangeValue("verbose");
                    WebDavConnectionDataSource.Verbose = value;
                    DidChangeValue("verbose");
                    OnPropertyChanged("verbose");
                }
            }
        }


        [Export("verboseLevel")]
        public Int32 VerboseLevel
        {
            get { return WebDavConnectionDataSource?.VerboseLevel ?? 0; }
            set
            {
                if (WebDavConnectionDataSource.VerboseLevel != value)
                {
                    WillChangeValue("verboseLevel");
                    WebDavConnectionDataSource.VerboseLevel = value;
                    DidChangeValue("verboseLevel");
                    OnPropertyChanged("verboseLevel");
                }
            }
        }


        /// <summary>
        /// Treated as opaque text: the setter compares it with != and stores it unchanged, never
        /// parsing or incrementing it.
        /// </summary>
        [Export("versionStamp")]
        public string VersionStamp
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.VersionStamp ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.VersionStamp != value)
                {
                    WillChangeValue("versionStamp");
                    WebDavConnectionDataSource.VersionStamp = value;
                    DidChangeValue("versionStamp");
                    OnPropertyChanged("versionStamp");
                }
            }
        }


        /// <summary>
        /// The last settable key. Its name also appears in the notification switch below, like
        /// every other key with a setter.
        /// </summary>
        [Export("yubikey")]
        public string Yubikey
        {
            get { return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.Yubikey ?? string.Empty; }
            set
            {
                if (WebDavConnectionDataSource.Yubikey != value)
                {
                    WillChangeValue("yubikey");
                    WebDavConnectionDataSource.Yubikey = value;
                    DidChangeValue("yubikey");
                    OnPropertyChanged("yubikey");
                }
            }
        }

        /// <summary>
        /// Static with Export, so it is registered as a class method, which is the form Cocoa uses
        /// to ask whether a key gets automatic notifications. The new modifier hides NSObject's own
        /// version for .NET callers.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Checked before the switch, so a key in ExcludedKeys is refused even if the switch
            // does not list it. Contains is the LINQ extension over the array and uses ordinal
            // string equality.
            if (ExcludedKeys != null && ExcludedKeys.Contains(key)) return false;

            // Every key listed here has a setter above that calls WillChangeValue and
            // DidChangeValue itself. Answering false stops Cocoa from adding automatic
            // notifications around those setters, which would otherwise reach observers twice per
            // change. Any new settable key must be added here as well.
            switch (key)
            {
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
                case "commandReplyLogEnabled":
                case "compressContent":
                case "connectionCacheID":
                case "dBID":
                case "directory":
                case "disableLock":
                case "disableRevealPassword":
                case "duo":
                case "duoApiHostname":
                case "duoIntegrationKey":
                case "duoSecretKey":
                case "duoUsername":
                case "filename":
                case "fileName":
                case "googleAuthenticator":
                case "hasPromptedForMasterKey":
                case "hasVerifiedPromptForOfflineMode":
                case "host":
                case "isDefault":
                case "isGoingOnline":
                case "isLogged":
                case "isOffline":
                case "isOfflineCacheDirty":
                case "isOfflineInitialized":
                case "isReadOnly":
                case "isReady":
                case "lastSystemMessage":
                case "lockUICode":
                case "logEnabled":
                case "logPath":
                case "masterKeyPassword":
                case "name":
                case "offlineVersion":
                case "onlineBackupDataSourceName":
                case "password":
                case "port":
                case "privateVaultFileName":
                case "privateVaultMasterKeyPassword":
                case "privateVaultPromptForMasterKeyPassword":
                case "promptForMasterKeyPassword":
                case "promptForOfflineMode":
                case "protectWithFingerprint":
                case "repositoryID":
                case "safeBackupMasterkey":
                case "safeBeforeConnectVPNPassword":
                case "safeDuoIntegrationKey":
                case "safeDuoSecretKey":
                case "safeMasterKeyPassword":
                case "safePrivateVaultMasterKeyPassword":
                case "userCancelled":
                case "username":
                case "useSsl":
                case "verbose":
                case "verboseLevel":
                case "versionStamp":
                case "yubikey":
                    return false;
            }

            // Read-only keys such as "isAuthenticated", and any key not listed at all, keep the
            // answer true; none of them has a setter here that notifies manually.
            return true;
        }
        #endregion

        /// <summary>
        /// Not exported, so only .NET code sees it. It returns the very store these properties
        /// wrap, typed as its BaseConnectionDataSource base. Writes made through it bypass the
        /// setters above and raise neither KVO nor PropertyChanged notifications.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource
        {
            get
            {
                // Null when the wrapper was built around a null store; otherwise the same object
                // the exported getters read.
                return WebDavConnectionDataSource;
            }
        }

        /// <summary>
        /// Read-only and absent from the notification switch, so it keeps the default
        /// automatic-notification answer. The text is rebuilt from the store's ID on every read.
        /// </summary>
        [Export("id")]
        public string ID
        {
            // Like the other string getters, this one returns null when there is no store.
            get
            {
                // Unlike the other string getters, there is no ?? "" here. The ID's text form is
                // upper-cased using the current culture's casing rules, so a value rendering as
                // "ab12" is returned as "AB12".
                return WebDavConnectionDataSource == null ? null : WebDavConnectionDataSource.ID.ToString().ToUpper();
            }
        }
    }
}
