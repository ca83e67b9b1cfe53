/*
 * Wraps one RDMOConnectionDataSource in an NSObject so that Cocoa bindings and KVC can read and
 * edit it by string keys, and .NET code can listen through PropertyChanged. Read-only keys pass
 * values straight through. Without a source they fall back to false, 0 or null, and strings held
 * as null come back as "". Editable keys compare first, then bracket the write with
 * WillChangeValue and DidChangeValue, then raise PropertyChanged. The static
 * AutomaticallyNotifiesObserversForKey turns off automatic KVO for those keys so the manual
 * notices stand alone. Enum pickers get lazily built option lists plus write-only selection keys
 * that store a fallback member for bad input. All state lives in the single wrapped-source field.
 */
using System;
using Foundation;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
    /// <summary>
    /// This class exposes one RDMOConnectionDataSource to Cocoa bindings through exported KVC keys.
    /// It reports edits both through KVO and through PropertyChanged.
    /// </summary>
    public class RDMOConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
    {
        /// <summary>
        /// Xamarin.Mac calls the IntPtr constructor when the native side creates the managed
        /// object. A fresh RDMOConnectionDataSource is made here because the setters dereference
        /// the field without null checks.
        /// </summary>
        public RDMOConnectionDataSourceModel(IntPtr handle) : base(handle)
        {
            // The new source exists only inside this model, so other code can reach it only
            // through DataSource or RDMOConnectionDataSource. Every getter then reflects this
            // fresh object's values rather than the no-source fallbacks.
            _rdmoConnectionDataSource = new RDMOConnectionDataSource();
        }

        /// <summary>
        /// The given source is wrapped by reference, so edits through this model change that object
        /// directly. Null is accepted. With a null source, getters return false, 0 or null, but
        /// every setter and every member without ?. throws a NullReferenceException.
        /// </summary>
        public RDMOConnectionDataSourceModel(RDMOConnectionDataSource rDMOConnectionDataSource)
        {
            // Because the reference is stored and not cloned, the caller and this model share one
            // object. Changes the caller makes on it directly reach bindings only when a key is
            // read again, since no notice is sent for them.
            _rdmoConnectionDataSource = rDMOConnectionDataSource;
        }

        /// <summary>
        /// This is the backing delegate for PropertyChanged. The explicit add and remove accessors
        /// store handlers here so OnPropertyChanged can invoke them.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Handlers receive this model as the sender, not the wrapped data source, so a listener
        /// that needs the source must read DataSource from the sender.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Delegate += builds a new combined delegate, so subscribing the same handler twice
            // makes it run twice per change. Adding null leaves the invocation list as it was.
            add { _propertyChanged += value; }
            // -= removes only the last matching occurrence of the handler. Removing a handler that
            // was never added does nothing and does not throw.
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// The argument is the C# property name from nameof, such as "AllowOfflineCaching", while
        /// KVO observers receive the exported key "allowOfflineCaching". Each listener must use the
        /// naming of its own channel. ?.Invoke reads the delegate once, so having no subscribers is
        /// fine.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // A fresh PropertyChangedEventArgs is built for each call. Handlers run synchronously
            // on the calling thread, in subscription order, after DidChangeValue has already
            // reached the KVO observers.
            _propertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// Read-only values mirror the source and fall back to false, 0 or null when no source is
        /// set. This model raises no notices for them, so a change made on the source shows only
        /// when a binding re-reads the key.
        /// </summary>
        [Export("allowCustomImageDefaultValue")]
        public bool AllowCustomImageDefaultValue => _rdmoConnectionDataSource?.AllowCustomImageDefaultValue ?? false;

        /// <summary>
        /// Each read goes to the source at that moment and nothing is cached in this model, so two
        /// reads can differ if the source changed between them.
        /// </summary>
        [Export("allowDataSourceSettingsHistory")]
        public bool AllowDataSourceSettingsHistory => _rdmoConnectionDataSource?.AllowDataSourceSettingsHistory ?? false;

        /// <summary>
        /// Every read/write property below follows this pattern. An equal value is skipped, so
        /// writing the same value again raises nothing. WillChangeValue runs before the write and
        /// DidChangeValue after it, so KVO observers see both the old and new values.
        /// PropertyChanged then runs for .NET listeners. The key string must match the Export name
        /// and the entry in AutomaticallyNotifiesObserversForKey.
        /// </summary>
        [Export("allowOfflineCaching")]
        public bool AllowOfflineCaching
        {
            // ?. short-circuits to a null bool?, which ?? turns into false, so a bound checkbox
            // shows off both when the flag is false and when there is no source at all.
            get { return _rdmoConnectionDataSource?.AllowOfflineCaching ?? false; }
            set
            {
                // Unlike the getter, this line has no ?. on the source. With no source the
                // NullReferenceException is thrown before WillChangeValue, so no KVO change is
                // left open by that failure.
                if (_rdmoConnectionDataSource.AllowOfflineCaching != value)
                {
                    // The literal must equal the Export key exactly, because KVO pairs
                    // WillChangeValue and DidChangeValue by key. A different spelling would
                    // announce a key that allowOfflineCaching observers never watch.
                    WillChangeValue("allowOfflineCaching");
                    // If the source's own setter throws here, control leaves between
                    // WillChangeValue and DidChangeValue, and PropertyChanged is not raised for
                    // this write.
                    _rdmoConnectionDataSource.AllowOfflineCaching = value;
                    DidChangeValue("allowOfflineCaching");
                    // nameof produces "AllowOfflineCaching" at compile time, so renaming the
                    // property updates this string. The KVO literals above have to be changed by
                    // hand to match the Export key.
                    OnPropertyChanged(nameof(AllowOfflineCaching));
                }
            }
        }

        [Export("allowOfflineEdit")]
        public bool AllowOfflineEdit
        {
            get { return _rdmoConnectionDataSource?.AllowOfflineEdit ?? false; }
            set
            {
                // AllowOfflineEdit is compared and notified on its own. Writing it sends nothing
                // for allowOfflineCaching or allowOfflineMode, so a view that depends on several
                // of these flags must observe each one.
                if (_rdmoConnectionDataSource.AllowOfflineEdit != value)
                {
                    WillChangeValue("allowOfflineEdit");
                    _rdmoConnectionDataSource.AllowOfflineEdit = value;
                    DidChangeValue("allowOfflineEdit");
                    OnPropertyChanged(nameof(AllowOfflineEdit));
                }
            }
        }

        [Export("allowOfflineMode")]
        public bool AllowOfflineMode
        {
            // Only allowOfflineMode and AllowOfflineMode are announced by this setter. Keys such
            // as isOffline or availableOfflineModes receive no notice from it.
            get { return _rdmoConnectionDataSource?.AllowOfflineMode ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.AllowOfflineMode != value)
                {
                    WillChangeValue("allowOfflineMode");
                    _rdmoConnectionDataSource.AllowOfflineMode = value;
                    DidChangeValue("allowOfflineMode");
                    OnPropertyChanged(nameof(AllowOfflineMode));
                }
            }
        }

        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            // Worked case: a checkbox flips this from false to true. The stored false is read,
            // WillChangeValue runs, true is written, DidChangeValue runs, and then PropertyChanged
            // fires with "AlwaysAskForPassword", once each.
            get { return _rdmoConnectionDataSource?.AlwaysAskForPassword ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.AlwaysAskForPassword != value)
                {
                    WillChangeValue("alwaysAskForPassword");
                    _rdmoConnectionDataSource.AlwaysAskForPassword = value;
                    DidChangeValue("alwaysAskForPassword");
                    OnPropertyChanged(nameof(AlwaysAskForPassword));
                }
            }
        }

        /// <summary>
        /// String getters turn a stored null into "" but return null when there is no source, while
        /// the setter compares against the raw stored value. For example, if the stored value is
        /// null, the field shows "". When a binding writes "" back, null != "" holds, so "" is
        /// stored and both notices fire once. After that, equal writes are skipped.
        /// </summary>
        [Export("applicationPassword")]
        public string ApplicationPassword
        {
            // ?? binds tighter than ?:, so this reads as source == null ? null : (stored ?? ""). A
            // missing source gives null, while a source holding null gives "".
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.ApplicationPassword ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.ApplicationPassword != value)
                {
                    WillChangeValue("applicationPassword");
                    // The text is stored exactly as given, including null, empty or padded text.
                    // No trimming or validation happens in this model.
                    _rdmoConnectionDataSource.ApplicationPassword = value;
                    DidChangeValue("applicationPassword");
                    OnPropertyChanged(nameof(ApplicationPassword));
                }
            }
        }

        [Export("attachmentHistorySupported")]
        public bool AttachmentHistorySupported => _rdmoConnectionDataSource?.AttachmentHistorySupported ?? false;

        [Export("authAnvilHost")]
        public string AuthAnvilHost
        {
            // Worked case: stored "a" and a binding writes "b". Since "a" != "b", both notices
            // fire and the getter then returns "b". Writing "b" again compares equal by content
            // and is skipped.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.AuthAnvilHost ?? string.Empty; }
            set
            {
                // String != compares contents ordinally and case-sensitively. Changing only letter
                // case, such as "host" to "Host", therefore counts as a change and notifies.
                if (_rdmoConnectionDataSource.AuthAnvilHost != value)
                {
                    WillChangeValue("authAnvilHost");
                    _rdmoConnectionDataSource.AuthAnvilHost = value;
                    DidChangeValue("authAnvilHost");
                    OnPropertyChanged(nameof(AuthAnvilHost));
                }
            }
        }

        [Export("authAnvilSiteId")]
        public string AuthAnvilSiteId
        {
            // Reverse of the null-to-"" case: stored "" and a write of null differ, so null is
            // stored and the notices fire. The getter still shows "" afterward.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.AuthAnvilSiteId ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.AuthAnvilSiteId != value)
                {
                    WillChangeValue("authAnvilSiteId");
                    _rdmoConnectionDataSource.AuthAnvilSiteId = value;
                    DidChangeValue("authAnvilSiteId");
                    OnPropertyChanged(nameof(AuthAnvilSiteId));
                }
            }
        }

        /// <summary>
        /// Each authentication flag is read from the source separately on every access. This model
        /// derives neither flag from the other.
        /// </summary>
        [Export("authenticationWithActiveDirectory")]
        public bool AuthenticationWithActiveDirectory => _rdmoConnectionDataSource?.AuthenticationWithActiveDirectory ?? false;

        [Export("authenticationWithAzureAD")]
        public bool AuthenticationWithAzureAD => _rdmoConnectionDataSource?.AuthenticationWithAzureAD ?? false;

        [Export("autoDetectServerReachability")]
        public bool AutoDetectServerReachability
        {
            // Observers of autoDetectServerReachability get manual notices only, because the key
            // appears in the AutomaticallyNotifiesObserversForKey switch that returns false.
            get { return _rdmoConnectionDataSource?.AutoDetectServerReachability ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.AutoDetectServerReachability != value)
                {
                    WillChangeValue("autoDetectServerReachability");
                    _rdmoConnectionDataSource.AutoDetectServerReachability = value;
                    DidChangeValue("autoDetectServerReachability");
                    OnPropertyChanged(nameof(AutoDetectServerReachability));
                }
            }
        }

        [Export("autoGoOffline")]
        public bool AutoGoOffline
        {
            // This setter touches only AutoGoOffline on the source and announces only its own key.
            // Any effect on isOffline would have to come from the source, and this model would not
            // announce it.
            get { return _rdmoConnectionDataSource?.AutoGoOffline ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.AutoGoOffline != value)
                {
                    WillChangeValue("autoGoOffline");
                    _rdmoConnectionDataSource.AutoGoOffline = value;
                    DidChangeValue("autoGoOffline");
                    OnPropertyChanged(nameof(AutoGoOffline));
                }
            }
        }

        [Export("autoRefreshInterval")]
        public int AutoRefreshInterval
        {
            // Without a source the interval reads 0, which a bound field cannot tell apart from a
            // stored 0.
            get { return _rdmoConnectionDataSource?.AutoRefreshInterval ?? 0; }
            set
            {
                // Any int passes, including 0, negatives and int.MaxValue, because the only test
                // is inequality. Example: with 30 stored, writing 30 is skipped, while writing 60
                // sends both KVO notices and PropertyChanged.
                if (_rdmoConnectionDataSource.AutoRefreshInterval != value)
                {
                    WillChangeValue("autoRefreshInterval");
                    _rdmoConnectionDataSource.AutoRefreshInterval = value;
                    DidChangeValue("autoRefreshInterval");
                    OnPropertyChanged(nameof(AutoRefreshInterval));
                }
            }
        }

        /// <summary>
        /// The offline modes offered depend on the subscription tier. Unknown, EssentialsUpgrade
        /// and any tier not named here get Disabled plus CacheOnly. Essentials, Premium and
        /// Enterprise get Disabled alone. Each list is built on first use and kept in its own
        /// field, so a tier change picks the other list without rebuilding anything.
        /// SubscriptionType is read without a null check, so this throws when there is no data
        /// source.
        /// </summary>
        [Export("availableOfflineModes")]
        public NSArray AvailableOfflineModes
        {
            get
            {
                // SubscriptionType is read on each access rather than remembered, so the current
                // tier picks which stored array is returned every time the key is read.
                switch (_rdmoConnectionDataSource.SubscriptionType)
                {
                    // Unknown and EssentialsUpgrade share the default branch. So does any number
                    // cast to the enum that names no member, and all of these receive the list
                    // that includes CacheOnly.
                    case RDMOSubscriptionType.Unknown:
                    case RDMOSubscriptionType.EssentialsUpgrade:
                    default:
                        // The assignment inside ?? runs only while the field is null. The first
                        // read in this group builds the array and stores it, and later reads
                        // return that same NSArray object.
                        return availableOfflineModes_with_CacheOnly ?? (availableOfflineModes_with_CacheOnly = UIHelper.GetEnumValues<OfflineMode>(new[] { OfflineMode.Disabled, OfflineMode.CacheOnly }, null));
                    case RDMOSubscriptionType.Essentials:
                    case RDMOSubscriptionType.Premium:
                    case RDMOSubscriptionType.Enterprise:
                        // Example: with tier Premium, the first read builds a one-item list
                        // holding Disabled. If the tier then becomes Unknown, the other field's
                        // two-item list is returned, built on its own first use.
                        return availableOfflineModes_without_CacheOnly ?? (availableOfflineModes_without_CacheOnly = UIHelper.GetEnumValues<OfflineMode>(new[] { OfflineMode.Disabled }, null));
                }
            }
        }

        /// <summary>
        /// Only Ping and Tcp are offered. Unknown, which PingOnlineMethodValue stores for invalid
        /// input, never appears in this list. The list is built once per instance.
        /// </summary>
        [Export("availablePingOnlineMethods")]
        public NSArray AvailablePingOnlineMethods => _availablePingOnlineMethods ?? (_availablePingOnlineMethods = UIHelper.GetEnumValues<PingOnlineMethod>(new[] { PingOnlineMethod.Ping, PingOnlineMethod.Tcp }, null));

        /// <summary>
        /// Intelligent is the only caching type offered. None, the setter's fallback, is not
        /// listed.
        /// </summary>
        [Export("availableSessionCachingTypes")]
        public NSArray AvailableSessionCachingTypes => _availableSessionCachingTypes ?? (_availableSessionCachingTypes = UIHelper.GetEnumValues<SessionCachingType>(new[] { SessionCachingType.Intelligent }, null));

        [Export("backupConfirmed")]
        public bool BackupConfirmed
        {
            get { return _rdmoConnectionDataSource?.BackupConfirmed ?? false; }
            set
            {
                // Only backupConfirmed and BackupConfirmed are announced by this setter. A view
                // showing backupEnabled is not refreshed by it.
                if (_rdmoConnectionDataSource.BackupConfirmed != value)
                {
                    WillChangeValue("backupConfirmed");
                    _rdmoConnectionDataSource.BackupConfirmed = value;
                    DidChangeValue("backupConfirmed");
                    OnPropertyChanged(nameof(BackupConfirmed));
                }
            }
        }

        [Export("backupDirectory")]
        public string BackupDirectory
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BackupDirectory ?? string.Empty; }
            set
            {
                // The path is compared as raw text without normalizing. "dir/" and "dir" are
                // therefore different values, and switching between them notifies.
                if (_rdmoConnectionDataSource.BackupDirectory != value)
                {
                    WillChangeValue("backupDirectory");
                    _rdmoConnectionDataSource.BackupDirectory = value;
                    DidChangeValue("backupDirectory");
                    OnPropertyChanged(nameof(BackupDirectory));
                }
            }
        }

        /// <summary>
        /// Read-only: enabling backup cannot happen through this key. The value comes from the
        /// source on each read.
        /// </summary>
        [Export("backupEnabled")]
        public bool BackupEnabled => _rdmoConnectionDataSource?.BackupEnabled ?? false;

        [Export("backupFileName")]
        public string BackupFileName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BackupFileName ?? string.Empty; }
            set
            {
                // As with the other string keys, a null source makes this setter throw while the
                // getter returns null. A field bound here can display without a source but cannot
                // commit an edit.
                if (_rdmoConnectionDataSource.BackupFileName != value)
                {
                    WillChangeValue("backupFileName");
                    _rdmoConnectionDataSource.BackupFileName = value;
                    DidChangeValue("backupFileName");
                    OnPropertyChanged(nameof(BackupFileName));
                }
            }
        }

        [Export("backupMasterkey")]
        public string BackupMasterkey
        {
            // The stored text is returned as is. No masking or transformation happens in this
            // model, so whatever a binding displays is exactly what the source holds.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BackupMasterkey ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.BackupMasterkey != value)
                {
                    WillChangeValue("backupMasterkey");
                    _rdmoConnectionDataSource.BackupMasterkey = value;
                    DidChangeValue("backupMasterkey");
                    OnPropertyChanged(nameof(BackupMasterkey));
                }
            }
        }

        [Export("beforeConnectVPNDomain")]
        public string BeforeConnectVPNDomain
        {
            // The BeforeConnectVPN text keys and the override flag are separate KVO keys. Writing
            // one announces only that key.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BeforeConnectVPNDomain ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.BeforeConnectVPNDomain != value)
                {
                    WillChangeValue("beforeConnectVPNDomain");
                    _rdmoConnectionDataSource.BeforeConnectVPNDomain = value;
                    DidChangeValue("beforeConnectVPNDomain");
                    OnPropertyChanged(nameof(BeforeConnectVPNDomain));
                }
            }
        }

        [Export("beforeConnectVPNFileName")]
        public string BeforeConnectVPNFileName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BeforeConnectVPNFileName ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.BeforeConnectVPNFileName != value)
                {
                    WillChangeValue("beforeConnectVPNFileName");
                    _rdmoConnectionDataSource.BeforeConnectVPNFileName = value;
                    DidChangeValue("beforeConnectVPNFileName");
                    OnPropertyChanged(nameof(BeforeConnectVPNFileName));
                }
            }
        }

        [Export("beforeConnectVPNOverrideCredentials")]
        public bool BeforeConnectVPNOverrideCredentials
        {
            // Toggling this flag does not clear or alter BeforeConnectVPNUsername or
            // BeforeConnectVPNPassword in this model. They keep whatever was last stored.
            get { return _rdmoConnectionDataSource?.BeforeConnectVPNOverrideCredentials ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
                {
                    WillChangeValue("beforeConnectVPNOverrideCredentials");
                    _rdmoConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
                    DidChangeValue("beforeConnectVPNOverrideCredentials");
                    OnPropertyChanged(nameof(BeforeConnectVPNOverrideCredentials));
                }
            }
        }

        [Export("beforeConnectVPNPassword")]
        public string BeforeConnectVPNPassword
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.BeforeConnectVPNPassword != value)
                {
                    WillChangeValue("beforeConnectVPNPassword");
                    _rdmoConnectionDataSource.BeforeConnectVPNPassword = value;
                    DidChangeValue("beforeConnectVPNPassword");
                    OnPropertyChanged(nameof(BeforeConnectVPNPassword));
                }
            }
        }

        [Export("beforeConnectVPNUsername")]
        public string BeforeConnectVPNUsername
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.BeforeConnectVPNUsername ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.BeforeConnectVPNUsername != value)
                {
                    WillChangeValue("beforeConnectVPNUsername");
                    _rdmoConnectionDataSource.BeforeConnectVPNUsername = value;
                    DidChangeValue("beforeConnectVPNUsername");
                    OnPropertyChanged(nameof(BeforeConnectVPNUsername));
                }
            }
        }

        /// <summary>
        /// Read-only caching flag. It is evaluated independently of AllowOfflineCaching, and this
        /// model ties the two together in neither direction.
        /// </summary>
        [Export("cachingEnabled")]
        public bool CachingEnabled => _rdmoConnectionDataSource?.CachingEnabled ?? false;

        [Export("connectionCacheID")]
        public string ConnectionCacheID
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.ConnectionCacheID ?? string.Empty; }
            set
            {
                // IDs are compared as plain text, so a change of letter case alone counts as a new
                // value and is announced.
                if (_rdmoConnectionDataSource.ConnectionCacheID != value)
                {
                    WillChangeValue("connectionCacheID");
                    _rdmoConnectionDataSource.ConnectionCacheID = value;
                    DidChangeValue("connectionCacheID");
                    OnPropertyChanged(nameof(ConnectionCacheID));
                }
            }
        }

        /// <summary>
        /// Falls back to 0 without a source. Like the other read-only keys, it is read from the
        /// source on every access.
        /// </summary>
        [Export("databaseVersion")]
        public int DatabaseVersion => _rdmoConnectionDataSource?.DatabaseVersion ?? 0;

        [Export("dataSourceID")]
        public string DataSourceID
        {
            // dataSourceID is the one key named by
            // keyPathsForValuesAffectingAvailableOfflineModes. After its DidChangeValue, KVO also
            // tells observers of availableOfflineModes to re-read that list.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DataSourceID ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.DataSourceID != value)
                {
                    WillChangeValue("dataSourceID");
                    _rdmoConnectionDataSource.DataSourceID = value;
                    DidChangeValue("dataSourceID");
                    OnPropertyChanged(nameof(DataSourceID));
                }
            }
        }

        [Export("dataSourceName")]
        public string DataSourceName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DataSourceName ?? string.Empty; }
            set
            {
                // DataSourceName is a separate key from name. Writing it sends nothing for
                // displayName or displayText.
                if (_rdmoConnectionDataSource.DataSourceName != value)
                {
                    WillChangeValue("dataSourceName");
                    _rdmoConnectionDataSource.DataSourceName = value;
                    DidChangeValue("dataSourceName");
                    OnPropertyChanged(nameof(DataSourceName));
                }
            }
        }

        /// <summary>
        /// Read-only text: null without a source, "" when the source holds null, otherwise the
        /// stored text.
        /// </summary>
        [Export("dBID")]
        public string DBID => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DBID ?? string.Empty;

        [Export("defaultPrivateVaultSecurityProvider")]
        public string DefaultPrivateVaultSecurityProvider => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DefaultPrivateVaultSecurityProvider ?? string.Empty;

        /// <summary>
        /// Read-only flag with the usual fallback of false when no source is set.
        /// </summary>
        [Export("defaultSettingsRequired")]
        public bool DefaultSettingsRequired => _rdmoConnectionDataSource?.DefaultSettingsRequired ?? false;

        /// <summary>
        /// This is exported as "description", the selector NSObject uses for an object's text form,
        /// so %@ formatting shows the data source's Description. The C# name differs because
        /// NSObject already binds Description to that selector.
        /// </summary>
        [Export("description")]
        public string RDMOConnectionDataSourceDescription => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.Description ?? string.Empty;

        [Export("disableLock")]
        public bool DisableLock
        {
            get { return _rdmoConnectionDataSource?.DisableLock ?? false; }
            set
            {
                // The lock flag is stored and announced like any other flag. No other accessor in
                // this model reads it.
                if (_rdmoConnectionDataSource.DisableLock != value)
                {
                    WillChangeValue("disableLock");
                    _rdmoConnectionDataSource.DisableLock = value;
                    DidChangeValue("disableLock");
                    OnPropertyChanged(nameof(DisableLock));
                }
            }
        }

        [Export("disableRevealPassword")]
        public bool DisableRevealPassword
        {
            get { return _rdmoConnectionDataSource?.DisableRevealPassword ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.DisableRevealPassword != value)
                {
                    WillChangeValue("disableRevealPassword");
                    _rdmoConnectionDataSource.DisableRevealPassword = value;
                    DidChangeValue("disableRevealPassword");
                    OnPropertyChanged(nameof(DisableRevealPassword));
                }
            }
        }

        /// <summary>
        /// displayName is not announced when Name or DataSourceName is set through this model,
        /// because neither setter names this key. Bound views pick up a new display name only on
        /// their next read.
        /// </summary>
        [Export("displayName")]
        public string DisplayName => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DisplayName ?? string.Empty;

        [Export("displayText")]
        public string DisplayText => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DisplayText ?? string.Empty;

        [Export("duo")]
        public string Duo
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.Duo ?? string.Empty; }
            set
            {
                // The Duo text keys follow the shared string pattern. Each setter announces only
                // its own key, so a view that combines several of them must observe each one.
                if (_rdmoConnectionDataSource.Duo != value)
                {
                    WillChangeValue("duo");
                    _rdmoConnectionDataSource.Duo = value;
                    DidChangeValue("duo");
                    OnPropertyChanged(nameof(Duo));
                }
            }
        }

        [Export("duoApiHostname")]
        public string DuoApiHostname
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DuoApiHostname ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.DuoApiHostname != value)
                {
                    WillChangeValue("duoApiHostname");
                    _rdmoConnectionDataSource.DuoApiHostname = value;
                    DidChangeValue("duoApiHostname");
                    OnPropertyChanged(nameof(DuoApiHostname));
                }
            }
        }

        [Export("duoIntegrationKey")]
        public string DuoIntegrationKey
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DuoIntegrationKey ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.DuoIntegrationKey != value)
                {
                    WillChangeValue("duoIntegrationKey");
                    _rdmoConnectionDataSource.DuoIntegrationKey = value;
                    DidChangeValue("duoIntegrationKey");
                    OnPropertyChanged(nameof(DuoIntegrationKey));
                }
            }
        }

        [Export("duoSecretKey")]
        public string DuoSecretKey
        {
            // Worked case: stored null, and a binding writes null. null != null is false, so
            // nothing fires. Writing "" instead stores "" and fires once.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DuoSecretKey ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.DuoSecretKey != value)
                {
                    WillChangeValue("duoSecretKey");
                    _rdmoConnectionDataSource.DuoSecretKey = value;
                    DidChangeValue("duoSecretKey");
                    OnPropertyChanged(nameof(DuoSecretKey));
                }
            }
        }

        [Export("duoUsername")]
        public string DuoUsername
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.DuoUsername ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.DuoUsername != value)
                {
                    WillChangeValue("duoUsername");
                    _rdmoConnectionDataSource.DuoUsername = value;
                    DidChangeValue("duoUsername");
                    // nameof on the qualified member still yields "DuoUsername".
                    OnPropertyChanged(nameof(RDMOConnectionDataSourceModel.DuoUsername));
                }
            }
        }

        [Export("fileName")]
        public string FileName
        {
            // The file name is text only. This model neither opens nor checks the file, and it
            // compares names case-sensitively.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.FileName ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.FileName != value)
                {
                    WillChangeValue("fileName");
                    _rdmoConnectionDataSource.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }

        [Export("forceSecureFieldsWhenAvailable")]
        public bool ForceSecureFieldsWhenAvailable => _rdmoConnectionDataSource?.ForceSecureFieldsWhenAvailable ?? false;

        [Export("googleAuthenticator")]
        public string GoogleAuthenticator
        {
            // Stored and compared as text like the other two-factor keys. Changing this value does
            // not change hasTwoFactorConfigured, which has no setter here.
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.GoogleAuthenticator ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.GoogleAuthenticator != value)
                {
                    WillChangeValue("googleAuthenticator");
                    _rdmoConnectionDataSource.GoogleAuthenticator = value;
                    DidChangeValue("googleAuthenticator");
                    OnPropertyChanged(nameof(GoogleAuthenticator));
                }
            }
        }

        [Export("hasPromptedForMasterKey")]
        public bool HasPromptedForMasterKey
        {
            get { return _rdmoConnectionDataSource?.HasPromptedForMasterKey ?? false; }
            set
            {
                // Only a real transition, false to true or true to false, is announced. Setting
                // true twice in a row produces a single notice pair.
                if (_rdmoConnectionDataSource.HasPromptedForMasterKey != value)
                {
                    WillChangeValue("hasPromptedForMasterKey");
                    _rdmoConnectionDataSource.HasPromptedForMasterKey = value;
                    DidChangeValue("hasPromptedForMasterKey");
                    OnPropertyChanged(nameof(HasPromptedForMasterKey));
                }
            }
        }

        [Export("hasTwoFactorConfigured")]
        public bool HasTwoFactorConfigured => _rdmoConnectionDataSource?.HasTwoFactorConfigured ?? false;

        [Export("hasVerifiedPromptForOfflineMode")]
        public bool HasVerifiedPromptForOfflineMode
        {
            get { return _rdmoConnectionDataSource?.HasVerifiedPromptForOfflineMode ?? false; }
            set
            {
                // This flag is set independently of promptForOfflineMode, and neither setter
                // announces the other key.
                if (_rdmoConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
                {
                    WillChangeValue("hasVerifiedPromptForOfflineMode");
                    _rdmoConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
                    DidChangeValue("hasVerifiedPromptForOfflineMode");
                    OnPropertyChanged(nameof(HasVerifiedPromptForOfflineMode));
                }
            }
        }

        /// <summary>
        /// Like the string properties, this returns null when the source is null. The text is
        /// upper-cased, so comparisons against it must use upper case or ignore case.
        /// </summary>
        [Export("id")]
        public string ID => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.ID.ToString().ToUpper();

        /// <summary>
        /// These read-only flags keep automatic KVO, since AutomaticallyNotifiesObserversForKey
        /// returns true for them. Automatic notices come from KVC setters, though, and these keys
        /// export only getters.
        /// </summary>
        [Export("isAccessRequestReady")]
        public bool IsAccessRequestReady => _rdmoConnectionDataSource?.IsAccessRequestReady ?? false;

        [Export("isAccessRequestSupported")]
        public bool IsAccessRequestSupported => _rdmoConnectionDataSource?.IsAccessRequestSupported ?? false;

        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource => _rdmoConnectionDataSource?.IsAdvancedDataSource ?? false;

        [Export("isAuthenticated")]
        public bool IsAuthenticated => _rdmoConnectionDataSource?.IsAuthenticated ?? false;

        [Export("isAuthenticateSupported")]
        public bool IsAuthenticateSupported => _rdmoConnectionDataSource?.IsAuthenticateSupported ?? false;

        [Export("isAutoRefreshSupported")]
        public bool IsAutoRefreshSupported => _rdmoConnectionDataSource?.IsAutoRefreshSupported ?? false;

        [Export("isConnectionDataSource")]
        public bool IsConnectionDataSource => _rdmoConnectionDataSource?.IsConnectionDataSource ?? false;

        [Export("isCustomOffline")]
        public bool IsCustomOffline => _rdmoConnectionDataSource?.IsCustomOffline ?? false;

        [Export("isCustomOfflineModeAvailable")]
        public bool IsCustomOfflineModeAvailable => _rdmoConnectionDataSource?.IsCustomOfflineModeAvailable ?? false;

        [Export("isDataSourceSettingsSupported")]
        public bool IsDataSourceSettingsSupported => _rdmoConnectionDataSource?.IsDataSourceSettingsSupported ?? false;

        [Export("isDefault")]
        public bool IsDefault
        {
            get { return _rdmoConnectionDataSource?.IsDefault ?? false; }
            set
            {
                // Setting isDefault changes only this model's source and announces only to this
                // model's observers. Other models wrapping other sources are not told anything.
                if (_rdmoConnectionDataSource.IsDefault != value)
                {
                    WillChangeValue("isDefault");
                    _rdmoConnectionDataSource.IsDefault = value;
                    DidChangeValue("isDefault");
                    OnPropertyChanged(nameof(IsDefault));
                }
            }
        }

        [Export("isDeprecated")]
        public bool IsDeprecated => _rdmoConnectionDataSource?.IsDeprecated ?? false;

        [Export("isDisableSqlUserManagementSupported")]
        public bool IsDisableSqlUserManagementSupported => _rdmoConnectionDataSource?.IsDisableSqlUserManagementSupported ?? false;

        /// <summary>
        /// Reads the source's disposed flag through ?., so a model with no source reports false
        /// here, the same as an undisposed one.
        /// </summary>
        [Export("isDisposed")]
        public bool IsDisposed => _rdmoConnectionDataSource?.IsDisposed ?? false;

        [Export("isDuplicateFolderRemovalSupported")]
        public bool IsDuplicateFolderRemovalSupported => _rdmoConnectionDataSource?.IsDuplicateFolderRemovalSupported ?? false;

        [Export("isEnterpriseDataSource")]
        public bool IsEnterpriseDataSource => _rdmoConnectionDataSource?.IsEnterpriseDataSource ?? false;

        [Export("isExpired")]
        public bool IsExpired => _rdmoConnectionDataSource?.IsExpired ?? false;

        [Export("isGoingOnline")]
        public bool IsGoingOnline
        {
            get { return _rdmoConnectionDataSource?.IsGoingOnline ?? false; }
            set
            {
                // isGoingOnline and isOffline are separate keys. Setting one sends no notice for
                // the other.
                if (_rdmoConnectionDataSource.IsGoingOnline != value)
                {
                    WillChangeValue("isGoingOnline");
                    _rdmoConnectionDataSource.IsGoingOnline = value;
                    DidChangeValue("isGoingOnline");
                    OnPropertyChanged(nameof(IsGoingOnline));
                }
            }
        }

        [Export("isInBatch")]
        public bool IsInBatch => _rdmoConnectionDataSource?.IsInBatch ?? false;

        [Export("isIndexRebuildSupported")]
        public bool IsIndexRebuildSupported => _rdmoConnectionDataSource?.IsIndexRebuildSupported ?? false;

        [Export("isInternal")]
        public bool IsInternal => _rdmoConnectionDataSource?.IsInternal ?? false;

        [Export("isLimitedMode")]
        public bool IsLimitedMode => _rdmoConnectionDataSource?.IsLimitedMode ?? false;

        [Export("isLive")]
        public bool IsLive => _rdmoConnectionDataSource?.IsLive ?? false;

        [Export("isLogged")]
        public bool IsLogged
        {
            get { return _rdmoConnectionDataSource?.IsLogged ?? false; }
            set
            {
                // Stored and announced like the other editable flags. The read-only
                // isAuthenticated key is not announced when this changes.
                if (_rdmoConnectionDataSource.IsLogged != value)
                {
                    WillChangeValue("isLogged");
                    _rdmoConnectionDataSource.IsLogged = value;
                    DidChangeValue("isLogged");
                    OnPropertyChanged(nameof(IsLogged));
                }
            }
        }

        [Export("isOffline")]
        public bool IsOffline
        {
            get { return _rdmoConnectionDataSource?.IsOffline ?? false; }
            set
            {
                // Worked case: true over true is skipped. false over true stores false, then
                // announces isOffline to KVO and IsOffline to PropertyChanged.
                if (_rdmoConnectionDataSource.IsOffline != value)
                {
                    WillChangeValue("isOffline");
                    _rdmoConnectionDataSource.IsOffline = value;
                    DidChangeValue("isOffline");
                    OnPropertyChanged(nameof(IsOffline));
                }
            }
        }

        [Export("isOfflineCacheDirty")]
        public bool IsOfflineCacheDirty
        {
            get { return _rdmoConnectionDataSource?.IsOfflineCacheDirty ?? false; }
            set
            {
                // Worked case: false to true notifies once, a second true is skipped, and true to
                // false notifies again, so observers see one pair per real transition.
                if (_rdmoConnectionDataSource.IsOfflineCacheDirty != value)
                {
                    WillChangeValue("isOfflineCacheDirty");
                    _rdmoConnectionDataSource.IsOfflineCacheDirty = value;
                    DidChangeValue("isOfflineCacheDirty");
                    OnPropertyChanged(nameof(IsOfflineCacheDirty));
                }
            }
        }

        [Export("isOfflineInitialized")]
        public bool IsOfflineInitialized
        {
            get { return _rdmoConnectionDataSource?.IsOfflineInitialized ?? false; }
            set
            {
                // Stored only on the source. This model runs no initialization when the flag
                // becomes true.
                if (_rdmoConnectionDataSource.IsOfflineInitialized != value)
                {
                    WillChangeValue("isOfflineInitialized");
                    _rdmoConnectionDataSource.IsOfflineInitialized = value;
                    DidChangeValue("isOfflineInitialized");
                    OnPropertyChanged(nameof(IsOfflineInitialized));
                }
            }
        }

        [Export("isPrivateVaultFavoritesSupported")]
        public bool IsPrivateVaultFavoritesSupported => _rdmoConnectionDataSource?.IsPrivateVaultFavoritesSupported ?? false;

        [Export("isPrivateVaultMigrationSupported")]
        public bool IsPrivateVaultMigrationSupported => _rdmoConnectionDataSource?.IsPrivateVaultMigrationSupported ?? false;

        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get { return _rdmoConnectionDataSource?.IsReadOnly ?? false; }
            set
            {
                // No other accessor in this model reads IsReadOnly. It is stored and announced
                // like any other flag.
                if (_rdmoConnectionDataSource.IsReadOnly != value)
                {
                    WillChangeValue("isReadOnly");
                    _rdmoConnectionDataSource.IsReadOnly = value;
                    DidChangeValue("isReadOnly");
                    OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }

        [Export("isReady")]
        public bool IsReady
        {
            get { return _rdmoConnectionDataSource?.IsReady ?? false; }
            set
            {
                // Like the other editable flags, isReady is stored on the source and announced
                // only under its own key.
                if (_rdmoConnectionDataSource.IsReady != value)
                {
                    WillChangeValue("isReady");
                    _rdmoConnectionDataSource.IsReady = value;
                    DidChangeValue("isReady");
                    OnPropertyChanged(nameof(IsReady));
                }
            }
        }

        [Export("isSecuritySupported")]
        public bool IsSecuritySupported => _rdmoConnectionDataSource?.IsSecuritySupported ?? false;

        [Export("isServerBackupSupported")]
        public bool IsServerBackupSupported => _rdmoConnectionDataSource?.IsServerBackupSupported ?? false;

        [Export("isTwoFactorAvailable")]
        public bool IsTwoFactorAvailable => _rdmoConnectionDataSource?.IsTwoFactorAvailable ?? false;

        [Export("isTwoFactorLocked")]
        public bool IsTwoFactorLocked => _rdmoConnectionDataSource?.IsTwoFactorLocked ?? false;

        [Export("lastSystemMessage")]
        public string LastSystemMessage
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.LastSystemMessage ?? string.Empty; }
            set
            {
                // A message equal to the stored one is not announced again. Posting the same text
                // twice in a row gives one notice, not two.
                if (_rdmoConnectionDataSource.LastSystemMessage != value)
                {
                    WillChangeValue("lastSystemMessage");
                    _rdmoConnectionDataSource.LastSystemMessage = value;
                    DidChangeValue("lastSystemMessage");
                    OnPropertyChanged(nameof(LastSystemMessage));
                }
            }
        }

        [Export("lockUICode")]
        public string LockUICode
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.LockUICode ?? string.Empty; }
            set
            {
                // The code is compared and stored as text. "0123" and "123" are different values
                // here.
                if (_rdmoConnectionDataSource.LockUICode != value)
                {
                    WillChangeValue("lockUICode");
                    _rdmoConnectionDataSource.LockUICode = value;
                    DidChangeValue("lockUICode");
                    OnPropertyChanged(nameof(LockUICode));
                }
            }
        }

        [Export("masterPasswordEnabled")]
        public bool MasterPasswordEnabled => _rdmoConnectionDataSource?.MasterPasswordEnabled ?? false;

        [Export("mustFetchBadges")]
        public bool MustFetchBadges => _rdmoConnectionDataSource?.MustFetchBadges ?? false;

        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties => _rdmoConnectionDataSource?.MustResolveSensitiveProperties ?? false;

        [Export("name")]
        public string Name
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.Name ?? string.Empty; }
            set
            {
                // name is compared case-sensitively. Renaming "Vault" to "vault" counts as a
                // change and sends both notices.
                if (_rdmoConnectionDataSource.Name != value)
                {
                    WillChangeValue("name");
                    _rdmoConnectionDataSource.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// Read-only text: null without a source, otherwise the stored value or "" for null.
        /// </summary>
        [Export("nameID")]
        public string NameID => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.NameID ?? string.Empty;

        /// <summary>
        /// This is a write-only key for the offline-mode picker. A null item, or a number that
        /// OfflineMode has no member for, stores OfflineMode.Unknown. The setter always sends
        /// WillChangeValue and DidChangeValue, even when the value is unchanged, and never raises
        /// PropertyChanged.
        /// </summary>
        [Export("offlineMode")]
        public EnumValueModel OfflineModeValue
        {
            set
            {
                // WillChangeValue runs before any check, so even a null item opens a change that
                // the DidChangeValue below closes.
                WillChangeValue("offlineMode");
                // The check comes before the cast because casting an undefined int to the enum
                // succeeds quietly and would store a value that no member names.
                if (value == null || !System.Enum.IsDefined(typeof(OfflineMode), value.Value))
                {
                    // Unknown also covers a null item, for example when a picker passes no
                    // selection.
                    _rdmoConnectionDataSource.OfflineMode = OfflineMode.Unknown;
                }
                else
                {
                    // The cast keeps the item's number as the stored enum value.
                    // IsSelectedOfflineMode compares items against that same number.
                    _rdmoConnectionDataSource.OfflineMode = (OfflineMode)value.Value;
                }
                // Both branches reach this line, so the KVO pair stays balanced for null,
                // undefined and valid items alike.
                DidChangeValue("offlineMode");
            }
        }

        [Export("offlineVersion")]
        public int OfflineVersion
        {
            get { return _rdmoConnectionDataSource?.OfflineVersion ?? 0; }
            set
            {
                // Example: stored 3, writing 3 is skipped, and writing 4 sends both notices and
                // PropertyChanged. Any int passes, since no range check is made.
                if (_rdmoConnectionDataSource.OfflineVersion != value)
                {
                    WillChangeValue("offlineVersion");
                    _rdmoConnectionDataSource.OfflineVersion = value;
                    DidChangeValue("offlineVersion");
                    OnPropertyChanged(nameof(OfflineVersion));
                }
            }
        }

        [Export("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.OnlineBackupDataSourceName ?? string.Empty; }
            set
            {
                // Stored and announced like the other string keys, independently of dataSourceName
                // and name.
                if (_rdmoConnectionDataSource.OnlineBackupDataSourceName != value)
                {
                    WillChangeValue("onlineBackupDataSourceName");
                    _rdmoConnectionDataSource.OnlineBackupDataSourceName = value;
                    DidChangeValue("onlineBackupDataSourceName");
                    OnPropertyChanged(nameof(OnlineBackupDataSourceName));
                }
            }
        }

        /// <summary>
        /// This follows the same contract as offlineMode: a null item or an undefined number stores
        /// PingOnlineMethod.Unknown, and only KVO is notified.
        /// </summary>
        [Export("pingOnlineMethod")]
        public EnumValueModel PingOnlineMethodValue
        {
            set
            {
                // Same order as offlineMode: the change is opened first, the item is then checked,
                // and the change is closed below.
                WillChangeValue("pingOnlineMethod");
                if (value == null || !System.Enum.IsDefined(typeof(PingOnlineMethod), value.Value))
                {
                    // Storing Unknown replaces any earlier Ping or Tcp choice on the source.
                    _rdmoConnectionDataSource.PingOnlineMethod = PingOnlineMethod.Unknown;
                }
                else
                {
                    // Any defined PingOnlineMethod member is accepted here, even one that
                    // AvailablePingOnlineMethods does not offer, as long as the item's number
                    // names it.
                    _rdmoConnectionDataSource.PingOnlineMethod = (PingOnlineMethod)value.Value;
                }
                DidChangeValue("pingOnlineMethod");
            }
        }

        /// <summary>
        /// Both properties return the same wrapped instance. Writes made through them bypass this
        /// model's KVO and PropertyChanged notices.
        /// </summary>
        public BaseConnectionDataSource DataSource => _rdmoConnectionDataSource;

        /// <summary>
        /// Typed as the concrete class, unlike DataSource. Both return the field itself, so both
        /// are null when the model was built with a null source.
        /// </summary>
        public RDMOConnectionDataSource RDMOConnectionDataSource => _rdmoConnectionDataSource;

        /// <summary>
        /// The property is private in C#, but Export still exposes it to KVC and bindings under
        /// this key. The setter stores any int cast straight to PrivateVaultConnectionType, does
        /// not compare it to the old value, and sends only KVO notices. Both accessors need a
        /// non-null data source.
        /// </summary>
        [Export("privateVaultConnectionType")]
        private int privateVaultConnectionType
        {
            // Casting to int lets KVC box the value as a number, so a binding sees the enum's
            // underlying number.
            get { return (int)_rdmoConnectionDataSource.PrivateVaultConnectionType; }
            set
            {
                WillChangeValue("privateVaultConnectionType");
                // Round trip: writing 7 stores (PrivateVaultConnectionType)7, and the getter
                // returns 7 again whether or not a member has that value.
                _rdmoConnectionDataSource.PrivateVaultConnectionType = (PrivateVaultConnectionType)value;
                DidChangeValue("privateVaultConnectionType");
            }
        }

        [Export("privateVaultFileName")]
        public string PrivateVaultFileName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.PrivateVaultFileName ?? string.Empty; }
            set
            {
                // A change here does not touch privateVaultMode, which is read-only and is not
                // announced by this setter.
                if (_rdmoConnectionDataSource.PrivateVaultFileName != value)
                {
                    WillChangeValue("privateVaultFileName");
                    _rdmoConnectionDataSource.PrivateVaultFileName = value;
                    DidChangeValue("privateVaultFileName");
                    OnPropertyChanged(nameof(PrivateVaultFileName));
                }
            }
        }

        [Export("privateVaultMasterKeyPassword")]
        public string PrivateVaultMasterKeyPassword
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.PrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.PrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultMasterKeyPassword");
                    _rdmoConnectionDataSource.PrivateVaultMasterKeyPassword = value;
                    DidChangeValue("privateVaultMasterKeyPassword");
                    OnPropertyChanged(nameof(PrivateVaultMasterKeyPassword));
                }
            }
        }

        [Export("privateVaultMode")]
        public bool PrivateVaultMode => _rdmoConnectionDataSource?.PrivateVaultMode ?? false;

        /// <summary>
        /// Editable flag. It is stored and announced separately from privateVaultMasterKeyPassword,
        /// and neither setter affects the other key.
        /// </summary>
        [Export("privateVaultPromptForMasterKeyPassword")]
        public bool PrivateVaultPromptForMasterKeyPassword
        {
            get { return _rdmoConnectionDataSource?.PrivateVaultPromptForMasterKeyPassword ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
                {
                    WillChangeValue("privateVaultPromptForMasterKeyPassword");
                    _rdmoConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
                    DidChangeValue("privateVaultPromptForMasterKeyPassword");
                    OnPropertyChanged(nameof(PrivateVaultPromptForMasterKeyPassword));
                }
            }
        }

        [Export("promptForOfflineMode")]
        public bool PromptForOfflineMode
        {
            get { return _rdmoConnectionDataSource?.PromptForOfflineMode ?? false; }
            set
            {
                if (_rdmoConnectionDataSource.PromptForOfflineMode != value)
                {
                    WillChangeValue("promptForOfflineMode");
                    _rdmoConnectionDataSource.PromptForOfflineMode = value;
                    DidChangeValue("promptForOfflineMode");
                    OnPropertyChanged(nameof(PromptForOfflineMode));
                }
            }
        }

        [Export("protectWithFingerprint")]
        public bool ProtectWithFingerprint
        {
            get { return _rdmoConnectionDataSource?.ProtectWithFingerprint ?? false; }
            set
            {
                // Only the flag is stored. Nothing in this model prompts for or checks a
                // fingerprint when it changes.
                if (_rdmoConnectionDataSource.ProtectWithFingerprint != value)
                {
                    WillChangeValue("protectWithFingerprint");
                    _rdmoConnectionDataSource.ProtectWithFingerprint = value;
                    DidChangeValue("protectWithFingerprint");
                    OnPropertyChanged(nameof(ProtectWithFingerprint));
                }
            }
        }

        [Export("repositoryID")]
        public string RepositoryID
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.RepositoryID ?? string.Empty; }
            set
            {
                // Compared as text, so a change of letter case alone is treated as a new
                // repository ID.
                if (_rdmoConnectionDataSource.RepositoryID != value)
                {
                    WillChangeValue("repositoryID");
                    _rdmoConnectionDataSource.RepositoryID = value;
                    DidChangeValue("repositoryID");
                    OnPropertyChanged(nameof(RepositoryID));
                }
            }
        }

        /// <summary>
        /// Read-only requirement flag with the usual fallback of false when no source is set.
        /// </summary>
        [Export("requiresCloudAuthentication")]
        public bool RequiresCloudAuthentication => _rdmoConnectionDataSource?.RequiresCloudAuthentication ?? false;

        [Export("safeApplicationPassword")]
        public string SafeApplicationPassword
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafeApplicationPassword ?? string.Empty; }
            set
            {
                // Each Safe... key is its own KVO key. This setter announces only
                // safeApplicationPassword, and observers of applicationPassword hear nothing from
                // this model even if the source links the two values.
                if (_rdmoConnectionDataSource.SafeApplicationPassword != value)
                {
                    WillChangeValue("safeApplicationPassword");
                    _rdmoConnectionDataSource.SafeApplicationPassword = value;
                    DidChangeValue("safeApplicationPassword");
                    OnPropertyChanged(nameof(SafeApplicationPassword));
                }
            }
        }

        [Export("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafeBackupMasterkey ?? string.Empty; }
            set
            {
                // Same pattern: announced under safeBackupMasterkey only, with no notice for
                // backupMasterkey.
                if (_rdmoConnectionDataSource.SafeBackupMasterkey != value)
                {
                    WillChangeValue("safeBackupMasterkey");
                    _rdmoConnectionDataSource.SafeBackupMasterkey = value;
                    DidChangeValue("safeBackupMasterkey");
                    OnPropertyChanged(nameof(SafeBackupMasterkey));
                }
            }
        }

        [Export("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafeBeforeConnectVPNPassword ?? string.Empty; }
            set
            {
                // Same pattern: announced under safeBeforeConnectVPNPassword only, with no notice
                // for beforeConnectVPNPassword.
                if (_rdmoConnectionDataSource.SafeBeforeConnectVPNPassword != value)
                {
                    WillChangeValue("safeBeforeConnectVPNPassword");
                    _rdmoConnectionDataSource.SafeBeforeConnectVPNPassword = value;
                    DidChangeValue("safeBeforeConnectVPNPassword");
                    OnPropertyChanged(nameof(SafeBeforeConnectVPNPassword));
                }
            }
        }

        [Export("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafeDuoIntegrationKey ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.SafeDuoIntegrationKey != value)
                {
                    WillChangeValue("safeDuoIntegrationKey");
                    _rdmoConnectionDataSource.SafeDuoIntegrationKey = value;
                    DidChangeValue("safeDuoIntegrationKey");
                    OnPropertyChanged(nameof(SafeDuoIntegrationKey));
                }
            }
        }

        [Export("safeDuoSecretKey")]
        public string SafeDuoSecretKey
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafeDuoSecretKey ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.SafeDuoSecretKey != value)
                {
                    WillChangeValue("safeDuoSecretKey");
                    _rdmoConnectionDataSource.SafeDuoSecretKey = value;
                    DidChangeValue("safeDuoSecretKey");
                    OnPropertyChanged(nameof(SafeDuoSecretKey));
                }
            }
        }

        [Export("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SafePrivateVaultMasterKeyPassword ?? string.Empty; }
            set
            {
                if (_rdmoConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue("safePrivateVaultMasterKeyPassword");
                    _rdmoConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
                    DidChangeValue("safePrivateVaultMasterKeyPassword");
                    OnPropertyChanged(nameof(SafePrivateVaultMasterKeyPassword));
                }
            }
        }

        [Export("server")]
        public string Server
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.Server ?? string.Empty; }
            set
            {
                // Worked case: stored "srv1" and a write of "srv2" announce the change. A later
                // write of "srv2" is skipped, and "SRV2" would count as a change.
                if (_rdmoConnectionDataSource.Server != value)
                {
                    WillChangeValue("server");
                    _rdmoConnectionDataSource.Server = value;
                    DidChangeValue("server");
                    OnPropertyChanged(nameof(Server));
                }
            }
        }

        /// <summary>
        /// This follows the same contract as offlineMode, but the fallback is
        /// SessionCachingType.None, not Unknown. The inner braces only open a scope and change
        /// nothing.
        /// </summary>
        [Export("sessionCachingType")]
        public EnumValueModel SessionCachingTypeValue
        {
            set
            {
                // Same sequence as offlineMode: open the change, choose None or the cast value,
                // then close it inside the inner block.
                WillChangeValue("sessionCachingType");
                {
                    if (value == null || !System.Enum.IsDefined(typeof(SessionCachingType), value.Value))
                    {
                        // Only Intelligent is offered. A picker fed from
                        // AvailableSessionCachingTypes therefore yields Intelligent for its item,
                        // or None when no item is passed.
                        _rdmoConnectionDataSource.SessionCachingType = SessionCachingType.None;
                    }
                    else
                    {
                        _rdmoConnectionDataSource.SessionCachingType = (SessionCachingType)value.Value;
                    }
                    // Reached after both branches, so the pair is balanced whichever value was
                    // stored.
                    DidChangeValue("sessionCachingType");
                }
            }
        }

        /// <summary>
        /// There is no equality check and no PropertyChanged here, so every write notifies KVO
        /// only. AvailableOfflineModes reads this value on each call, so the offered modes follow
        /// the new tier the next time they are read.
        /// </summary>
        [Export("subscriptionType")]
        public RDMOSubscriptionType SubscriptionType
        {
            // This getter has no null check, unlike the bool and string getters, so reading
            // subscriptionType without a source throws.
            get { return _rdmoConnectionDataSource.SubscriptionType; }
            set
            {
                WillChangeValue("subscriptionType");
                // The value arrives already typed as the enum, so no IsDefined check is made. A
                // number cast to the enum elsewhere is stored as is, and AvailableOfflineModes
                // then sends it to the default list.
                _rdmoConnectionDataSource.SubscriptionType = value;
                DidChangeValue("subscriptionType");
            }
        }

        /// <summary>
        /// Read-only text with the usual null-source and null-value fallbacks.
        /// </summary>
        [Export("subTypeValue")]
        public string SubTypeValue => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SubTypeValue ?? string.Empty;

        /// <summary>
        /// The Support... flags from here on are read-only pass-throughs. Each falls back to false
        /// without a source, so a control enabled by one of them stays disabled until a source is
        /// attached.
        /// </summary>
        [Export("supportBackup")]
        public bool SupportBackup => _rdmoConnectionDataSource?.SupportBackup ?? false;

        [Export("supportDatabaseDiagnostic")]
        public bool SupportDatabaseDiagnostic => _rdmoConnectionDataSource?.SupportDatabaseDiagnostic ?? false;

        [Export("supportDataSourceInfoHtml")]
        public bool SupportDataSourceInfoHtml => _rdmoConnectionDataSource?.SupportDataSourceInfoHtml ?? false;

        [Export("supportDisablingDefaultTemplateEditing")]
        public bool SupportDisablingDefaultTemplateEditing => _rdmoConnectionDataSource?.SupportDisablingDefaultTemplateEditing ?? false;

        [Export("supportDocumentationTabVisibility")]
        public bool SupportDocumentationTabVisibility => _rdmoConnectionDataSource?.SupportDocumentationTabVisibility ?? false;

        [Export("supportDynamicRootCreation")]
        public bool SupportDynamicRootCreation => _rdmoConnectionDataSource?.SupportDynamicRootCreation ?? false;

        [Export("supportEntryExpiringNotification")]
        public bool SupportEntryExpiringNotification => _rdmoConnectionDataSource?.SupportEntryExpiringNotification ?? false;

        [Export("supportHandbookPageSummaries")]
        public bool SupportHandbookPageSummaries => _rdmoConnectionDataSource?.SupportHandbookPageSummaries ?? false;

        /// <summary>
        /// AvailableSessionCachingTypes offers Intelligent whatever this flag returns.
        /// </summary>
        [Export("supportIntelligentCaching")]
        public bool SupportIntelligentCaching => _rdmoConnectionDataSource?.SupportIntelligentCaching ?? false;

        [Export("supportLastUsageLogs")]
        public bool SupportLastUsageLogs => _rdmoConnectionDataSource?.SupportLastUsageLogs ?? false;

        [Export("supportLogOff")]
        public bool SupportLogOff => _rdmoConnectionDataSource?.SupportLogOff ?? false;

        [Export("supportMasterKey")]
        public bool SupportMasterKey => _rdmoConnectionDataSource?.SupportMasterKey ?? false;

        [Export("supportMultiVaultSearch")]
        public bool SupportMultiVaultSearch => _rdmoConnectionDataSource?.SupportMultiVaultSearch ?? false;

        /// <summary>
        /// AvailableOfflineModes does not read this flag. The offered modes depend only on
        /// SubscriptionType.
        /// </summary>
        [Export("supportOfflineMode")]
        public bool SupportOfflineMode => _rdmoConnectionDataSource?.SupportOfflineMode ?? false;

        [Export("supportOverrideConnectionCredentialsWithPAM")]
        public bool SupportOverrideConnectionCredentialsWithPAM => _rdmoConnectionDataSource?.SupportOverrideConnectionCredentialsWithPAM ?? false;

        [Export("supportPackDataSource")]
        public bool SupportPackDataSource => _rdmoConnectionDataSource?.SupportPackDataSource ?? false;

        [Export("supportPAM")]
        public bool SupportPAM => _rdmoConnectionDataSource?.SupportPAM ?? false;

        [Export("supportPAMApproval")]
        public bool SupportPAMApproval => _rdmoConnectionDataSource?.SupportPAMApproval ?? false;

        /// <summary>
        /// AvailablePingOnlineMethods does not read this flag. Both methods are offered whatever it
        /// returns.
        /// </summary>
        [Export("supportPingOnline")]
        public bool SupportPingOnline => _rdmoConnectionDataSource?.SupportPingOnline ?? false;

        [Export("supportRecordingServer")]
        public bool SupportRecordingServer => _rdmoConnectionDataSource?.SupportRecordingServer ?? false;

        [Export("supportRemoteCommandsThroughDataSource")]
        public bool SupportRemoteCommandsThroughDataSource => _rdmoConnectionDataSource?.SupportRemoteCommandsThroughDataSource ?? false;

        [Export("supportRemoteTRPRecording")]
        public bool SupportRemoteTRPRecording => _rdmoConnectionDataSource?.SupportRemoteTRPRecording ?? false;

        [Export("supportReports")]
        public bool SupportReports => _rdmoConnectionDataSource?.SupportReports ?? false;

        [Export("supportRoamingSettings")]
        public bool SupportRoamingSettings => _rdmoConnectionDataSource?.SupportRoamingSettings ?? false;

        [Export("supportsChildGroupRename")]
        public bool SupportsChildGroupRename => _rdmoConnectionDataSource?.SupportsChildGroupRename ?? false;

        [Export("supportServerCacheReset")]
        public bool SupportServerCacheReset => _rdmoConnectionDataSource?.SupportServerCacheReset ?? false;

        [Export("supportTemplatePermissions")]
        public bool SupportTemplatePermissions => _rdmoConnectionDataSource?.SupportTemplatePermissions ?? false;

        [Export("supportTimeBasedAccess")]
        public bool SupportTimeBasedAccess => _rdmoConnectionDataSource?.SupportTimeBasedAccess ?? false;

        [Export("supportUserTimeBasedAccess")]
        public bool SupportUserTimeBasedAccess => _rdmoConnectionDataSource?.SupportUserTimeBasedAccess ?? false;

        [Export("supportValidateToken")]
        public bool SupportValidateToken => _rdmoConnectionDataSource?.SupportValidateToken ?? false;

        [Export("supportVirtualFolders")]
        public bool SupportVirtualFolders => _rdmoConnectionDataSource?.SupportVirtualFolders ?? false;

        /// <summary>
        /// Read-only text with the usual null-source and null-value fallbacks.
        /// </summary>
        [Export("svgName")]
        public string SvgName => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.SvgName ?? string.Empty;

        [Export("typeName")]
        public string TypeName => _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.TypeName ?? string.Empty;

        [Export("userCancelled")]
        public bool UserCancelled
        {
            get { return _rdmoConnectionDataSource?.UserCancelled ?? false; }
            set
            {
                // Stored on the source and announced under userCancelled only. Nothing else in
                // this model reacts to a cancellation.
                if (_rdmoConnectionDataSource.UserCancelled != value)
                {
                    WillChangeValue("userCancelled");
                    _rdmoConnectionDataSource.UserCancelled = value;
                    DidChangeValue("userCancelled");
                    OnPropertyChanged(nameof(UserCancelled));
                }
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.UserName ?? string.Empty; }
            set
            {
                // userName is compared case-sensitively, so "Admin" over "admin" counts as a
                // change and notifies.
                if (_rdmoConnectionDataSource.UserName != value)
                {
                    WillChangeValue("userName");
                    _rdmoConnectionDataSource.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }

        [Export("versionStamp")]
        public string VersionStamp
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.VersionStamp ?? string.Empty; }
            set
            {
                // Stamps are compared as text, so "2" and "02" count as different values and a
                // switch between them notifies.
                if (_rdmoConnectionDataSource.VersionStamp != value)
                {
                    WillChangeValue("versionStamp");
                    _rdmoConnectionDataSource.VersionStamp = value;
                    DidChangeValue("versionStamp");
                    OnPropertyChanged(nameof(VersionStamp));
                }
            }
        }

        [Export("yubikey")]
        public string Yubikey
        {
            get { return _rdmoConnectionDataSource == null ? null : _rdmoConnectionDataSource.Yubikey ?? string.Empty; }
            set
            {
                // Stored and compared as text like the other two-factor keys. No format check
                // happens here.
                if (_rdmoConnectionDataSource.Yubikey != value)
                {
                    WillChangeValue("yubikey");
                    _rdmoConnectionDataSource.Yubikey = value;
                    DidChangeValue("yubikey");
                    OnPropertyChanged(nameof(Yubikey));
                }
            }
        }

        /// <summary>
        /// KVO calls this class method to ask whether it should post change notices for a key on
        /// its own. It answers false for keys in excludedKeys and for every key whose setter
        /// already calls WillChangeValue and DidChangeValue, so for those keys the manual notices
        /// are the only ones. A new property with a manual-notice setter belongs in this list,
        /// spelled exactly as the string passed to WillChangeValue.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The excluded list is checked first. Contains from System.Linq uses default string
            // equality, which is ordinal and case-sensitive.
            if (excludedKeys != null && excludedKeys.Contains(key))
                return false;

            // The switch on a string matches just as exactly: "name" returns false below, while
            // "Name" falls through and returns true.
            switch (key)
            {
                case "allowOfflineCaching":
                case "allowOfflineEdit":
                case "allowOfflineMode":
                case "alwaysAskForPassword":
                case "applicationPassword":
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
                case "dataSourceID":
                case "dataSourceName":
                case "disableLock":
                case "disableRevealPassword":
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
                case "isReadOnly":
                case "isReady":
                case "lastSystemMessage":
                case "lockUICode":
                case "name":
                case "offlineVersion":
                case "onlineBackupDataSourceName":
                case "privateVaultFileName":
                case "privateVaultMasterKeyPassword":
                case "privateVaultPromptForMasterKeyPassword":
                case "promptForOfflineMode":
                case "protectWithFingerprint":
                case "repositoryID":
                case "safeApplicationPassword":
                case "safeBackupMasterkey":
                case "safeBeforeConnectVPNPassword":
                case "safeDuoIntegrationKey":
                case "safeDuoSecretKey":
                case "safePrivateVaultMasterKeyPassword":
                case "server":
                case "userCancelled":
                case "userName":
                case "versionStamp":
                case "yubikey":
                    // False makes KVO rely on the setter's own WillChangeValue and DidChangeValue.
                    // With automatic notices left on, an observed KVC write would be announced by
                    // the automatic wrapper as well as by the manual pair.
                    return false;
            }

            // Every key not matched above keeps automatic notification. That includes offlineMode,
            // pingOnlineMethod, sessionCachingType and subscriptionType.
            return true;
        }

        /// <summary>
        /// KVO finds this method through the keyPathsForValuesAffecting&lt;Key&gt; naming rule, so
        /// observers of availableOfflineModes are told to re-read it whenever dataSourceID changes.
        /// KVO matches the Export string, not the C# method name.
        /// </summary>
        [Export("keyPathsForValuesAffectingAvailableOfflineModes")]
        public static NSSet KeyPathForValuesAffectingAvailableOfflineModes()
        {
            // A new NSSet is built on each call. Its string must match the exported dataSourceID
            // key, because KVO resolves it as a key path on this object.
            return new NSSet("dataSourceID");
        }

        /// <summary>
        /// The option lists are built lazily, with one offline-mode list per tier group. Once set,
        /// each is reused for the life of this instance.
        /// </summary>
        NSArray availableOfflineModes_with_CacheOnly;
        /// <summary>
        /// Used by the Essentials, Premium and Enterprise group. It is independent of the CacheOnly
        /// list, so both may exist at once.
        /// </summary>
        NSArray availableOfflineModes_without_CacheOnly;
        /// <summary>
        /// Filled on first read of AvailablePingOnlineMethods and never reset, so the same NSArray
        /// is returned each time.
        /// </summary>
        NSArray _availablePingOnlineMethods;

        /// <summary>
        /// Automatic KVO notices for these keys are turned off before the switch below is reached.
        /// The list holds the three computed option lists and privateVaultConnectionType, whose
        /// setter notifies manually.
        /// </summary>
        static readonly string[] excludedKeys = {

                "availableOfflineModes",
                "availablePingOnlineMethods",
                "availableSessionCachingTypes",
                "privateVaultConnectionType",
            };

        /// <summary>
        /// Cache for AvailableSessionCachingTypes. It is filled on first read in the same way as
        /// the other lists and kept for the life of the instance.
        /// </summary>
        NSArray _availableSessionCachingTypes;

        /// <summary>
        /// This is the only state. Every property reads and writes through it.
        /// </summary>
        Daldevel.RemoteDesktopManager.Business.DataSources.RDMOConnectionDataSource _rdmoConnectionDataSource;

        /// <summary>
        /// These three helpers return true when the item's Value equals the int of the current enum
        /// setting. enumValue must not be null.
        /// </summary>
        bool IsSelectedOfflineMode(EnumValueModel enumValue) => enumValue.Value == (int)_rdmoConnectionDataSource.OfflineMode;

        /// <summary>
        /// Example: if the stored method is Tcp, only an item whose Value equals
        /// (int)PingOnlineMethod.Tcp returns true.
        /// </summary>
        bool IsSelectedPingOnlineMethod(EnumValueModel enumValue) => enumValue.Value == (int)_rdmoConnectionDataSource.PingOnlineMethod;

        /// <summary>
        /// An item can be tested against None even though None is never offered, because the
        /// comparison is purely numeric.
        /// </summary>
        bool IsSelectedSessionCachingType(EnumValueModel enumValue) => enumValue.Value == (int)_rdmoConnectionDataSource.SessionCachingType;
    }
}
