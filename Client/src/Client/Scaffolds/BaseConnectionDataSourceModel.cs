/*
 * Wraps one BaseConnectionDataSource so Cocoa bindings and other Objective-C code can read and
 * write its settings by key-value coding, one exported key per setting. Getters forward to the
 * wrapped object. Most of them turn a missing object into false, 0 or null, and a null string into
 * an empty one. Setters skip unchanged values, bracket the assignment with WillChangeValue and
 * DidChangeValue, then raise the .NET PropertyChanged event. AutomaticallyNotifiesObserversForKey
 * turns off automatic KVO for exactly the settable keys, so that manual pair is the only
 * announcement. State is the wrapped object, set by a constructor or subclass, plus a two-factor
 * wrapper built on first read.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Graphics;

namespace Client.Scaffolds
{
    /// <summary>
    /// Exposes a BaseConnectionDataSource to Cocoa bindings through key-value coding, with one
    /// exported key per setting. Keys that have a setter raise their own KVO notifications and a
    /// .NET PropertyChanged event. Keys without a setter are read-only from the interface's side.
    /// </summary>
    public class BaseConnectionDataSourceModel : NSObject
    {
        /// <summary>
        /// Every member shares this object: getters read it, setters write into it, and the
        /// two-factor wrapper is built from it. It can be null after any constructor. The getters
        /// that check it fall back to defaults. The setters and the last four getters (usage text,
        /// both images, two-factor info) dereference it directly and throw NullReferenceException
        /// while it is null.
        /// </summary>
        BaseConnectionDataSource _base;

        /// <summary>
        /// Used when the native side creates the instance from its handle. The data source then
        /// comes from the factory registered in App.CurrentApp.Classes for
        /// BaseConnectionDataSource. The as cast leaves _base null if that factory returns an
        /// object of another type.
        /// </summary>
        public BaseConnectionDataSourceModel(IntPtr handle) : base(handle)
        {                  
            // The factory delegate registered under typeof(BaseConnectionDataSource) is fetched
            // and invoked at once, a single call for each model built this way. That factory
            // decides whether each model gets a fresh data source or a shared one, so two models
            // created from native handles are not guaranteed to be independent of each other.
            _base = FactoryResolver.Classes[typeof(BaseConnectionDataSource)]()
                as BaseConnectionDataSource;
        }

		/// <summary>
		/// Wraps a data source supplied by the caller. The reference is stored as given, so every
		/// setter changes that same object and the caller sees the changes.
		/// </summary>
		public BaseConnectionDataSourceModel(BaseConnectionDataSource baseConnectionDataSource)
		{
            // No argument check is made here. Passing null gives a model whose null-checked
            // getters return defaults, so it can still be displayed. Its setters, however, throw
            // as soon as a binding writes any value.
            _base = baseConnectionDataSource;
		}

		/// <summary>
		/// For subclasses that set the data source themselves, through baseConnectionDataSource.
		/// </summary>
		protected BaseConnectionDataSourceModel()
		{
		}

		/// <summary>
		/// Replacing the wrapped object here sends no KVO notification for any key, so bound
		/// controls keep showing values from the old object until they read each key again. The
		/// cached two-factor wrapper is also kept. If TwoFactorInfo was read before the swap, it
		/// still wraps the old object's info.
		/// </summary>
		protected BaseConnectionDataSource baseConnectionDataSource { get => _base; set => _base = value; }

		/// <summary>
		/// Serves .NET listeners and is separate from Objective-C key-value observing. Only the
		/// setters in this class raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Each setter calls this last, after DidChangeValue. A .NET handler therefore runs after
		/// Cocoa observers have been told, and reads the new value when it queries the data source.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// The delegate is copied to a local first. A handler removed on another thread between
			// the null check and the call then cannot leave a null delegate to invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
				// The sender is this model, not the wrapped data source, so a handler that casts
				// sender must cast to BaseConnectionDataSourceModel. A new
				// PropertyChangedEventArgs is created on every raise, and handlers run
				// synchronously on the thread that called the setter.
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

        /// <summary>
        /// Returns false for every key whose setter below calls WillChangeValue and DidChangeValue
        /// itself. If one of those keys were left automatic, KVO could announce each change twice:
        /// once on its own and once from the manual pair. Every new settable property must be added
        /// to this switch under its exact Export key. The match is case-sensitive, for example
        /// "dBID" rather than "dbid".
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
			// A key placed in this array is reported as manual before the switch is consulted.
			// While the array is empty, Contains is always false and only the switch decides.
			var exludeKeys = new string[] {};
			if (exludeKeys != null && exludeKeys.Contains(key)) return false;

            // Exported as a class method because KVO asks the class, not an instance, whether a
            // key notifies automatically. It is declared new because it hides the NSObject member
            // of the same name. A C# string switch compares ordinally, so only an exact
            // character-for-character match reaches the false branch.
            switch (key)
            {			
				// Each label must equal three strings: the key in that property's Export
				// attribute, and the key passed to both WillChangeValue and DidChangeValue in its
				// setter. Checked against the setters below, the labels match the settable
				// properties one for one. No read-only key appears here.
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
				case "duo":
				case "duoApiHostname":
				case "duoIntegrationKey":
				case "duoSecretKey":
				case "duoUsername":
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
				// The five safe keys are listed next to their plain counterparts but are separate
				// keys. Nothing in this switch links a safe key to its plain one, so each is
				// notified only by its own setter.
				case "safeBackupMasterkey":
				case "safeBeforeConnectVPNPassword":
				case "safeDuoIntegrationKey":
				case "safeDuoSecretKey":
				case "safePrivateVaultMasterKeyPassword":
				case "userCancelled":
				case "versionStamp":
				case "yubikey":
					// Returning false means KVO does not wrap the setter with its own
					// notifications. Observers hear about a change to these keys only when the
					// setter runs its manual pair. A value written straight into the data source,
					// bypassing this model, stays unannounced.
					return false;
                default:
					// Keys not listed keep the NSObject default of automatic notification, and so
					// does any unknown key. That includes every read-only key in this class. This
					// class never announces read-only keys, so a change made inside the data
					// source only shows up when a binding reads the key again.
					return true;
            }
        }

		/// <summary>
		/// Gives direct access to the wrapped object. Changes made through it bypass this model, so
		/// no KVO notification and no PropertyChanged event is sent for them.
		/// </summary>
		public BaseConnectionDataSource DataSource
		{
			get
			{
				// Returns the very reference held in _base, null included, so callers share state
				// with this model rather than getting a copy.
				return _base;
			}
		}

		/// <summary>
		/// Only a getter is exported for this key, so KVC has no setter selector to call for it.
		/// The same holds for every key in this class that has no set accessor. Controls bound to
		/// such keys should not try to write them back.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{
			get
			{
				// Every getter that checks _base returns a default when it is null: false for
				// flags, 0 for numbers and null for strings. A model around a null data source can
				// therefore be read and displayed without throwing from these getters.
				if (_base == null)
				{
					// false stands both for a missing data source and for a data source whose flag
					// is false. A binding on this key alone cannot tell the two cases apart, and
					// neither can any other null-checked bool key in this class.
					return false;
				}

				return _base.AllowCustomImageDefaultValue;
			}
		}

		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AllowDataSourceSettingsHistory;
			}
		}

		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AllowOfflineCaching;
			}
            // Setters read _base before anything else. They are meant for a model that wraps a
            // data source.
            set
            {
				// Because of this inequality check, assigning the value already stored sends no
				// KVO notification and no PropertyChanged event.
				if (_base.AllowOfflineCaching != value)
				{				
					// The order matters. WillChangeValue must run before the assignment so
					// observers that ask for the old value get it. DidChangeValue must run after
					// it so they read the new one. Every setter in this class follows the same
					// three steps.
					WillChangeValue("allowOfflineCaching");
					_base.AllowOfflineCaching = value;
					// Observers are notified at this call, and a bound control redraws here.
					// Without it, the earlier WillChangeValue would have no matching end, and
					// observers would never receive the new value for this key.
					DidChangeValue("allowOfflineCaching");
					// The event name is "_base.AllowOfflineCaching", not the Export key and not
					// the C# property name. Listeners that filter on the property name have to
					// match this prefixed form, and every setter follows the same pattern.
					OnPropertyChanged("_base.AllowOfflineCaching");
				}
            }
		}

		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AllowOfflineEdit;
			}
            set
            {
				// Example: the stored value is false and a binding writes true. The check passes,
				// observers asking for old and new values get false and true boxed as NSNumber,
				// and PropertyChanged then fires with "_base.AllowOfflineEdit". A second write of
				// true stops at this check.
				if (_base.AllowOfflineEdit != value)
				{				
					WillChangeValue("allowOfflineEdit");
					_base.AllowOfflineEdit = value;
					DidChangeValue("allowOfflineEdit");
					OnPropertyChanged("_base.AllowOfflineEdit");
				}
            }
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AllowOfflineMode;
			}
            set
            {
				// A binding that pushes nil into this scalar key goes to setValue:forKey:'s nil
				// handling. That path calls setNilValueForKey:, whose NSObject default raises an
				// exception instead of reaching this setter. This class does not override it, so
				// the same holds for every bool and int key here.
				if (_base.AllowOfflineMode != value)
				{				
					WillChangeValue("allowOfflineMode");
					_base.AllowOfflineMode = value;
					DidChangeValue("allowOfflineMode");
					OnPropertyChanged("_base.AllowOfflineMode");
				}
            }
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AlwaysAskForPassword;
			}
            set
            {
				// No cross-field check is made in any bool setter. This flag can be set whatever
				// the values of allowOfflineMode or any other key, and any rules between settings
				// are left to the data source or the caller.
				if (_base.AlwaysAskForPassword != value)
				{				
					WillChangeValue("alwaysAskForPassword");
					_base.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("_base.AlwaysAskForPassword");
				}
            }
		}

		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AttachmentHistorySupported;
			}
		}

		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				// There are two different empty results. With no data source the getter returns
				// null. With a data source whose value is null it returns an empty string.
				// Bindings therefore see "" rather than nil whenever a data source exists.
				return _base.AuthAnvilHost ?? string.Empty;
			}
            set
            {
				// The comparison is against the raw stored value, not the getter's result. For
				// example, if AuthAnvilHost is null, setting null does nothing. Setting "" stores
				// "" and raises both notifications, even though the getter returned "" before and
				// after.
				if (_base.AuthAnvilHost != value)
				{				
					WillChangeValue("authAnvilHost");
					_base.AuthAnvilHost = value;
					DidChangeValue("authAnvilHost");
					OnPropertyChanged("_base.AuthAnvilHost");
				}
            }
		}

		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				// Example: the stored value is null, so the getter gives "". A binding writes
				// "abc", the check null != "abc" passes, and observers see the key go from "" to
				// "abc". The old value is read through this getter at WillChangeValue time.
				return _base.AuthAnvilSiteId ?? string.Empty;
			}
            set
            {
				// String != compares ordinally and is case-sensitive. Changing "site" to "Site"
				// counts as a change and is announced, while re-entering identical text sends
				// nothing.
				if (_base.AuthAnvilSiteId != value)
				{				
					WillChangeValue("authAnvilSiteId");
					_base.AuthAnvilSiteId = value;
					DidChangeValue("authAnvilSiteId");
					OnPropertyChanged("_base.AuthAnvilSiteId");
				}
            }
		}

		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AuthenticationWithActiveDirectory;
			}
		}

		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AuthenticationWithAzureAD;
			}
		}

		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AutoDetectServerReachability;
			}
            set
            {
				// Example: a checkbox bound to autoDetectServerReachability is switched off. KVC
				// calls this setter with false, the check sees true != false, and the three steps
				// run once. The checkbox then reads false back through the getter.
				if (_base.AutoDetectServerReachability != value)
				{				
					WillChangeValue("autoDetectServerReachability");
					_base.AutoDetectServerReachability = value;
					DidChangeValue("autoDetectServerReachability");
					OnPropertyChanged("_base.AutoDetectServerReachability");
				}
            }
		}

		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.AutoGoOffline;
			}
            set
            {
				if (_base.AutoGoOffline != value)
				{				
					WillChangeValue("autoGoOffline");
					_base.AutoGoOffline = value;
					DidChangeValue("autoGoOffline");
					OnPropertyChanged("_base.AutoGoOffline");
				}
            }
		}

		/// <summary>
		/// Returns 0 when there is no data source. The setter checks no range, so any int,
		/// including negatives, reaches the data source unchanged.
		/// </summary>
		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get
			{
				if (_base == null)
				{
					return 0;
				}

				return _base.AutoRefreshInterval;
			}
            set
            {
				// KVC hands this int to bindings boxed in an NSNumber. Example: the stored value
				// is 30. A write of 30 does nothing, while a write of 0 is announced. 0 is also
				// what the getter returns without a data source, so a bound field looks the same
				// in both cases.
				if (_base.AutoRefreshInterval != value)
				{				
					WillChangeValue("autoRefreshInterval");
					_base.AutoRefreshInterval = value;
					DidChangeValue("autoRefreshInterval");
					OnPropertyChanged("_base.AutoRefreshInterval");
				}
            }
		}

		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.BackupConfirmed;
			}
            set
            {
				if (_base.BackupConfirmed != value)
				{				
					WillChangeValue("backupConfirmed");
					_base.BackupConfirmed = value;
					DidChangeValue("backupConfirmed");
					OnPropertyChanged("_base.BackupConfirmed");
				}
            }
		}

		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BackupDirectory ?? string.Empty;
			}
            set
            {
				// Clearing a bound text field may send nil or "". Nil stores null and the getter
				// then reports "". An empty string stores "" and the getter reports the same, so
				// the interface looks identical either way, though the stored values differ.
				if (_base.BackupDirectory != value)
				{				
					WillChangeValue("backupDirectory");
					_base.BackupDirectory = value;
					DidChangeValue("backupDirectory");
					OnPropertyChanged("_base.BackupDirectory");
				}
            }
		}

		[Export("backupEnabled")]
		public bool BackupEnabled
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.BackupEnabled;
			}
		}

		[Export("backupFileName")]
		public string BackupFileName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BackupFileName ?? string.Empty;
			}
            set
            {
				// No path or name check is made on backupFileName or backupDirectory. Any string,
				// including relative names, separators or empty text, is stored exactly as given.
				if (_base.BackupFileName != value)
				{				
					WillChangeValue("backupFileName");
					_base.BackupFileName = value;
					DidChangeValue("backupFileName");
					OnPropertyChanged("_base.BackupFileName");
				}
            }
		}

		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BackupMasterkey ?? string.Empty;
			}
            set
            {
				if (_base.BackupMasterkey != value)
				{				
					WillChangeValue("backupMasterkey");
					_base.BackupMasterkey = value;
					DidChangeValue("backupMasterkey");
					OnPropertyChanged("_base.BackupMasterkey");
				}
            }
		}

		/// <summary>
		/// The five keys starting with beforeConnectVPN are independent. Each setter announces only
		/// its own key, so a form bound to all of them updates field by field as each one is
		/// written.
		/// </summary>
		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BeforeConnectVPNDomain ?? string.Empty;
			}
            set
            {
				if (_base.BeforeConnectVPNDomain != value)
				{				
					WillChangeValue("beforeConnectVPNDomain");
					_base.BeforeConnectVPNDomain = value;
					DidChangeValue("beforeConnectVPNDomain");
					OnPropertyChanged("_base.BeforeConnectVPNDomain");
				}
            }
		}

		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BeforeConnectVPNFileName ?? string.Empty;
			}
            set
            {
				if (_base.BeforeConnectVPNFileName != value)
				{				
					WillChangeValue("beforeConnectVPNFileName");
					_base.BeforeConnectVPNFileName = value;
					DidChangeValue("beforeConnectVPNFileName");
					OnPropertyChanged("_base.BeforeConnectVPNFileName");
				}
            }
		}

		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.BeforeConnectVPNOverrideCredentials;
			}
            set
            {
				if (_base.BeforeConnectVPNOverrideCredentials != value)
				{				
					WillChangeValue("beforeConnectVPNOverrideCredentials");
					_base.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue("beforeConnectVPNOverrideCredentials");
					OnPropertyChanged("_base.BeforeConnectVPNOverrideCredentials");
				}
            }
		}

		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BeforeConnectVPNPassword ?? string.Empty;
			}
            set
            {
				if (_base.BeforeConnectVPNPassword != value)
				{				
					WillChangeValue("beforeConnectVPNPassword");
					_base.BeforeConnectVPNPassword = value;
					DidChangeValue("beforeConnectVPNPassword");
					OnPropertyChanged("_base.BeforeConnectVPNPassword");
				}
            }
		}

		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.BeforeConnectVPNUsername ?? string.Empty;
			}
            set
            {
				if (_base.BeforeConnectVPNUsername != value)
				{				
					WillChangeValue("beforeConnectVPNUsername");
					_base.BeforeConnectVPNUsername = value;
					DidChangeValue("beforeConnectVPNUsername");
					OnPropertyChanged("_base.BeforeConnectVPNUsername");
				}
            }
		}

		[Export("cachingEnabled")]
		public bool CachingEnabled
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.CachingEnabled;
			}
		}

		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.ConnectionCacheID ?? string.Empty;
			}
            set
            {
				if (_base.ConnectionCacheID != value)
				{				
					WillChangeValue("connectionCacheID");
					_base.ConnectionCacheID = value;
					DidChangeValue("connectionCacheID");
					OnPropertyChanged("_base.ConnectionCacheID");
				}
            }
		}

		[Export("databaseVersion")]
		public int DatabaseVersion
		{
			get
			{
				if (_base == null)
				{
					return 0;
				}

				// Read-only int. 0 is returned both when there is no data source and when the data
				// source reports 0, so a bound field cannot separate the two.
				return _base.DatabaseVersion;
			}
		}

		/// <summary>
		/// The Export key "dBID" has the same casing as its entry in
		/// AutomaticallyNotifiesObserversForKey. Renaming one without the other brings back
		/// automatic notification for this key.
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DBID ?? string.Empty;
			}
            set
            {
				if (_base.DBID != value)
				{				
					WillChangeValue("dBID");
					_base.DBID = value;
					DidChangeValue("dBID");
					OnPropertyChanged("_base.DBID");
				}
            }
		}

		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DefaultPrivateVaultSecurityProvider ?? string.Empty;
			}
		}

		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.DefaultSettingsRequired;
			}
		}

		/// <summary>
		/// Exported under the selector NSObject uses for its textual description. Objective-C code
		/// that formats this object therefore gets the data source's Description. The C# name
		/// differs so that it does not clash with NSObject.Description.
		/// </summary>
		[Export("description")]
		public string BaseConnectionDataSourceDescription
		{
			get
			{
				if (_base == null)
				{
					// With no data source this returns null, so description yields nil instead of
					// NSObject's usual class-and-address text. With a data source whose
					// Description is null it yields an empty string.
					return null;
				}

				return _base.Description ?? string.Empty;
			}
		}

		[Export("disableLock")]
		public bool DisableLock
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.DisableLock;
			}
            set
            {
				if (_base.DisableLock != value)
				{				
					WillChangeValue("disableLock");
					_base.DisableLock = value;
					DidChangeValue("disableLock");
					OnPropertyChanged("_base.DisableLock");
				}
            }
		}

		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.DisableRevealPassword;
			}
            set
            {
				if (_base.DisableRevealPassword != value)
				{				
					WillChangeValue("disableRevealPassword");
					_base.DisableRevealPassword = value;
					DidChangeValue("disableRevealPassword");
					OnPropertyChanged("_base.DisableRevealPassword");
				}
            }
		}

		[Export("displayName")]
		public string DisplayName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				// Even if DisplayName depends on name, the name setter announces only the name
				// key. A binding to displayName is therefore not refreshed by that write and shows
				// the new text only when read again.
				return _base.DisplayName ?? string.Empty;
			}
		}

		[Export("displayText")]
		public string DisplayText
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DisplayText ?? string.Empty;
			}
		}

		/// <summary>
		/// The duo keys are stored as separate strings. Their setters check no format or emptiness,
		/// so "", whitespace or any other text reaches the data source unchanged, compared only for
		/// exact equality with the stored value.
		/// </summary>
		[Export("duo")]
		public string Duo
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.Duo ?? string.Empty;
			}
            set
            {
				if (_base.Duo != value)
				{				
					WillChangeValue("duo");
					_base.Duo = value;
					DidChangeValue("duo");
					OnPropertyChanged("_base.Duo");
				}
            }
		}

		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DuoApiHostname ?? string.Empty;
			}
            set
            {
				if (_base.DuoApiHostname != value)
				{				
					WillChangeValue("duoApiHostname");
					_base.DuoApiHostname = value;
					DidChangeValue("duoApiHostname");
					OnPropertyChanged("_base.DuoApiHostname");
				}
            }
		}

		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DuoIntegrationKey ?? string.Empty;
			}
            set
            {
				if (_base.DuoIntegrationKey != value)
				{				
					WillChangeValue("duoIntegrationKey");
					_base.DuoIntegrationKey = value;
					DidChangeValue("duoIntegrationKey");
					OnPropertyChanged("_base.DuoIntegrationKey");
				}
            }
		}

		[Export("duoSecretKey")]
		public string DuoSecretKey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DuoSecretKey ?? string.Empty;
			}
            set
            {
				if (_base.DuoSecretKey != value)
				{				
					WillChangeValue("duoSecretKey");
					_base.DuoSecretKey = value;
					DidChangeValue("duoSecretKey");
					OnPropertyChanged("_base.DuoSecretKey");
				}
            }
		}

		[Export("duoUsername")]
		public string DuoUsername
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.DuoUsername ?? string.Empty;
			}
            set
            {
				if (_base.DuoUsername != value)
				{				
					WillChangeValue("duoUsername");
					_base.DuoUsername = value;
					DidChangeValue("duoUsername");
					OnPropertyChanged("_base.DuoUsername");
				}
            }
		}

		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.ForceSecureFieldsWhenAvailable;
			}
		}

		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.GoogleAuthenticator ?? string.Empty;
			}
            set
            {
				if (_base.GoogleAuthenticator != value)
				{				
					WillChangeValue("googleAuthenticator");
					_base.GoogleAuthenticator = value;
					DidChangeValue("googleAuthenticator");
					OnPropertyChanged("_base.GoogleAuthenticator");
				}
            }
		}

		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.HasPromptedForMasterKey;
			}
            set
            {
				if (_base.HasPromptedForMasterKey != value)
				{				
					WillChangeValue("hasPromptedForMasterKey");
					_base.HasPromptedForMasterKey = value;
					DidChangeValue("hasPromptedForMasterKey");
					OnPropertyChanged("_base.HasPromptedForMasterKey");
				}
            }
		}

		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.HasTwoFactorConfigured;
			}
		}

		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.HasVerifiedPromptForOfflineMode;
			}
            set
            {
				if (_base.HasVerifiedPromptForOfflineMode != value)
				{				
					WillChangeValue("hasVerifiedPromptForOfflineMode");
					_base.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue("hasVerifiedPromptForOfflineMode");
					OnPropertyChanged("_base.HasVerifiedPromptForOfflineMode");
				}
            }
		}

		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAccessRequestReady;
			}
		}

		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAccessRequestSupported;
			}
		}

		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAdvancedDataSource;
			}
		}

		[Export("isAuthenticated")]
		public bool IsAuthenticated
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAuthenticated;
			}
		}

		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAuthenticateSupported;
			}
		}

		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsAutoRefreshSupported;
			}
		}

		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsConnectionDataSource;
			}
		}

		[Export("isCustomOffline")]
		public bool IsCustomOffline
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsCustomOffline;
			}
		}

		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsCustomOfflineModeAvailable;
			}
		}

		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDataSourceSettingsSupported;
			}
		}

		[Export("isDefault")]
		public bool IsDefault
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDefault;
			}
            set
            {
				// Only this data source's flag changes. Nothing here clears IsDefault on other
				// data sources or models, so keeping a single default, if one is wanted, is left
				// to the caller.
				if (_base.IsDefault != value)
				{				
					WillChangeValue("isDefault");
					_base.IsDefault = value;
					DidChangeValue("isDefault");
					OnPropertyChanged("_base.IsDefault");
				}
            }
		}

		[Export("isDeprecated")]
		public bool IsDeprecated
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDeprecated;
			}
		}

		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDisableSqlUserManagementSupported;
			}
		}

		/// <summary>
		/// false is also returned when there is no data source. A false here does not show that a
		/// data source exists and is still in use.
		/// </summary>
		[Export("isDisposed")]
		public bool IsDisposed
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDisposed;
			}
		}

		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsDuplicateFolderRemovalSupported;
			}
		}

		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsEnterpriseDataSource;
			}
		}

		[Export("isExpired")]
		public bool IsExpired
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsExpired;
			}
		}

		[Export("isGoingOnline")]
		public bool IsGoingOnline
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsGoingOnline;
			}
            set
            {
				// The isOffline setter does not touch this key. A caller moving through both
				// states writes the two keys separately, and observers get one announcement for
				// each key.
				if (_base.IsGoingOnline != value)
				{				
					WillChangeValue("isGoingOnline");
					_base.IsGoingOnline = value;
					DidChangeValue("isGoingOnline");
					OnPropertyChanged("_base.IsGoingOnline");
				}
            }
		}

		[Export("isInBatch")]
		public bool IsInBatch
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsInBatch;
			}
		}

		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsIndexRebuildSupported;
			}
		}

		[Export("isInternal")]
		public bool IsInternal
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsInternal;
			}
		}

		[Export("isLimitedMode")]
		public bool IsLimitedMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsLimitedMode;
			}
		}

		[Export("isLive")]
		public bool IsLive
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsLive;
			}
		}

		[Export("isLogged")]
		public bool IsLogged
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsLogged;
			}
            set
            {
				if (_base.IsLogged != value)
				{				
					WillChangeValue("isLogged");
					_base.IsLogged = value;
					DidChangeValue("isLogged");
					OnPropertyChanged("_base.IsLogged");
				}
            }
		}

		[Export("isOffline")]
		public bool IsOffline
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsOffline;
			}
            set
            {
				// Announces only isOffline. isGoingOnline, isOfflineInitialized and the other
				// offline flags have their own keys and are not announced here, even if the data
				// source updates them together.
				if (_base.IsOffline != value)
				{				
					WillChangeValue("isOffline");
					_base.IsOffline = value;
					DidChangeValue("isOffline");
					OnPropertyChanged("_base.IsOffline");
				}
            }
		}

		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsOfflineCacheDirty;
			}
            set
            {
				if (_base.IsOfflineCacheDirty != value)
				{				
					WillChangeValue("isOfflineCacheDirty");
					_base.IsOfflineCacheDirty = value;
					DidChangeValue("isOfflineCacheDirty");
					OnPropertyChanged("_base.IsOfflineCacheDirty");
				}
            }
		}

		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsOfflineInitialized;
			}
            set
            {
				if (_base.IsOfflineInitialized != value)
				{				
					WillChangeValue("isOfflineInitialized");
					_base.IsOfflineInitialized = value;
					DidChangeValue("isOfflineInitialized");
					OnPropertyChanged("_base.IsOfflineInitialized");
				}
            }
		}

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsPrivateVaultFavoritesSupported;
			}
		}

		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsPrivateVaultMigrationSupported;
			}
		}

		[Export("isReadOnly")]
		public bool IsReadOnly
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsReadOnly;
			}
            set
            {
				// This setter only changes the stored flag. Nothing in this class checks
				// IsReadOnly before other setters run, so writes through this model still go
				// through while it is true.
				if (_base.IsReadOnly != value)
				{				
					WillChangeValue("isReadOnly");
					_base.IsReadOnly = value;
					DidChangeValue("isReadOnly");
					OnPropertyChanged("_base.IsReadOnly");
				}
            }
		}

		[Export("isReady")]
		public bool IsReady
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsReady;
			}
            set
            {
				if (_base.IsReady != value)
				{				
					WillChangeValue("isReady");
					_base.IsReady = value;
					DidChangeValue("isReady");
					OnPropertyChanged("_base.IsReady");
				}
            }
		}

		[Export("isSecuritySupported")]
		public bool IsSecuritySupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsSecuritySupported;
			}
		}

		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsServerBackupSupported;
			}
		}

		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsTwoFactorAvailable;
			}
		}

		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.IsTwoFactorLocked;
			}
		}

		[Export("lastSystemMessage")]
		public string LastSystemMessage
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.LastSystemMessage ?? string.Empty;
			}
            set
            {
				// Example: the stored value is "Connected" and the same text written again sends
				// nothing. Writing null stores null, observers see the key go from "Connected" to
				// "", and the getter then keeps reporting "".
				if (_base.LastSystemMessage != value)
				{				
					WillChangeValue("lastSystemMessage");
					_base.LastSystemMessage = value;
					DidChangeValue("lastSystemMessage");
					OnPropertyChanged("_base.LastSystemMessage");
				}
            }
		}

		[Export("lockUICode")]
		public string LockUICode
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.LockUICode ?? string.Empty;
			}
            set
            {
				if (_base.LockUICode != value)
				{				
					WillChangeValue("lockUICode");
					_base.LockUICode = value;
					DidChangeValue("lockUICode");
					OnPropertyChanged("_base.LockUICode");
				}
            }
		}

		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.MasterPasswordEnabled;
			}
		}

		[Export("mustFetchBadges")]
		public bool MustFetchBadges
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.MustFetchBadges;
			}
		}

		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.MustResolveSensitiveProperties;
			}
		}

		[Export("name")]
		public string Name
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.Name ?? string.Empty;
			}
            set
            {
				// Example: the stored value is "Main" and a binding writes "main". Ordinal != sees
				// a difference, so the value is stored and announced. No trimming is done either,
				// so "Main " is also a distinct value.
				if (_base.Name != value)
				{				
					WillChangeValue("name");
					_base.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("_base.Name");
				}
            }
		}

		[Export("nameID")]
		public string NameID
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.NameID ?? string.Empty;
			}
		}

		[Export("offlineVersion")]
		public int OfflineVersion
		{
			get
			{
				if (_base == null)
				{
					return 0;
				}

				return _base.OfflineVersion;
			}
            set
            {
				// Example: the stored value is 3. A write of 4 is announced and a write of 3 is
				// dropped. Any int passes through without a range check, so the value can move
				// backwards or go negative if a caller writes one.
				if (_base.OfflineVersion != value)
				{				
					WillChangeValue("offlineVersion");
					_base.OfflineVersion = value;
					DidChangeValue("offlineVersion");
					OnPropertyChanged("_base.OfflineVersion");
				}
            }
		}

		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.OnlineBackupDataSourceName ?? string.Empty;
			}
            set
            {
				if (_base.OnlineBackupDataSourceName != value)
				{				
					WillChangeValue("onlineBackupDataSourceName");
					_base.OnlineBackupDataSourceName = value;
					DidChangeValue("onlineBackupDataSourceName");
					OnPropertyChanged("_base.OnlineBackupDataSourceName");
				}
            }
		}

		[Export("privateVaultFileName")]
		public string PrivateVaultFileName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.PrivateVaultFileName ?? string.Empty;
			}
            set
            {
				if (_base.PrivateVaultFileName != value)
				{				
					WillChangeValue("privateVaultFileName");
					_base.PrivateVaultFileName = value;
					DidChangeValue("privateVaultFileName");
					OnPropertyChanged("_base.PrivateVaultFileName");
				}
            }
		}

		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.PrivateVaultMasterKeyPassword ?? string.Empty;
			}
            set
            {
				if (_base.PrivateVaultMasterKeyPassword != value)
				{				
					WillChangeValue("privateVaultMasterKeyPassword");
					_base.PrivateVaultMasterKeyPassword = value;
					DidChangeValue("privateVaultMasterKeyPassword");
					OnPropertyChanged("_base.PrivateVaultMasterKeyPassword");
				}
            }
		}

		[Export("privateVaultMode")]
		public bool PrivateVaultMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.PrivateVaultMode;
			}
		}

		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.PrivateVaultPromptForMasterKeyPassword;
			}
            set
            {
				if (_base.PrivateVaultPromptForMasterKeyPassword != value)
				{				
					WillChangeValue("privateVaultPromptForMasterKeyPassword");
					_base.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue("privateVaultPromptForMasterKeyPassword");
					OnPropertyChanged("_base.PrivateVaultPromptForMasterKeyPassword");
				}
            }
		}

		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.PromptForOfflineMode;
			}
            set
            {
				if (_base.PromptForOfflineMode != value)
				{				
					WillChangeValue("promptForOfflineMode");
					_base.PromptForOfflineMode = value;
					DidChangeValue("promptForOfflineMode");
					OnPropertyChanged("_base.PromptForOfflineMode");
				}
            }
		}

		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.ProtectWithFingerprint;
			}
            set
            {
				if (_base.ProtectWithFingerprint != value)
				{				
					WillChangeValue("protectWithFingerprint");
					_base.ProtectWithFingerprint = value;
					DidChangeValue("protectWithFingerprint");
					OnPropertyChanged("_base.ProtectWithFingerprint");
				}
            }
		}

		/// <summary>
		/// No format check is made. Any string, including "" or text that does not look like an
		/// identifier, is stored, and the comparison is still by exact text.
		/// </summary>
		[Export("repositoryID")]
		public string RepositoryID
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.RepositoryID ?? string.Empty;
			}
            set
            {
				if (_base.RepositoryID != value)
				{				
					WillChangeValue("repositoryID");
					_base.RepositoryID = value;
					DidChangeValue("repositoryID");
					OnPropertyChanged("_base.RepositoryID");
				}
            }
		}

		/// <summary>
		/// Only this key is announced. Observers bound to backupMasterkey are not told, whatever
		/// the data source does between the two values internally. The other safe keys work the
		/// same way.
		/// </summary>
		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SafeBackupMasterkey ?? string.Empty;
			}
            set
            {
				if (_base.SafeBackupMasterkey != value)
				{				
					WillChangeValue("safeBackupMasterkey");
					_base.SafeBackupMasterkey = value;
					DidChangeValue("safeBackupMasterkey");
					OnPropertyChanged("_base.SafeBackupMasterkey");
				}
            }
		}

		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SafeBeforeConnectVPNPassword ?? string.Empty;
			}
            set
            {
				if (_base.SafeBeforeConnectVPNPassword != value)
				{				
					WillChangeValue("safeBeforeConnectVPNPassword");
					_base.SafeBeforeConnectVPNPassword = value;
					DidChangeValue("safeBeforeConnectVPNPassword");
					OnPropertyChanged("_base.SafeBeforeConnectVPNPassword");
				}
            }
		}

		[Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SafeDuoIntegrationKey ?? string.Empty;
			}
            set
            {
				if (_base.SafeDuoIntegrationKey != value)
				{				
					WillChangeValue("safeDuoIntegrationKey");
					_base.SafeDuoIntegrationKey = value;
					DidChangeValue("safeDuoIntegrationKey");
					OnPropertyChanged("_base.SafeDuoIntegrationKey");
				}
            }
		}

		[Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SafeDuoSecretKey ?? string.Empty;
			}
            set
            {
				if (_base.SafeDuoSecretKey != value)
				{				
					WillChangeValue("safeDuoSecretKey");
					_base.SafeDuoSecretKey = value;
					DidChangeValue("safeDuoSecretKey");
					OnPropertyChanged("_base.SafeDuoSecretKey");
				}
            }
		}

		[Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SafePrivateVaultMasterKeyPassword ?? string.Empty;
			}
            set
            {
				if (_base.SafePrivateVaultMasterKeyPassword != value)
				{				
					WillChangeValue("safePrivateVaultMasterKeyPassword");
					_base.SafePrivateVaultMasterKeyPassword = value;
					DidChangeValue("safePrivateVaultMasterKeyPassword");
					OnPropertyChanged("_base.SafePrivateVaultMasterKeyPassword");
				}
            }
		}

		/// <summary>
		/// The read-only string keys here follow one pattern: null with no data source, and "" when
		/// the stored value is null. A binding with a null placeholder therefore shows it only when
		/// there is no data source at all.
		/// </summary>
		[Export("subTypeValue")]
		public string SubTypeValue
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SubTypeValue ?? string.Empty;
			}
		}

		/// <summary>
		/// The capability keys from supportBackup on are read-only and never announced by this
		/// class. Bindings on them show the value read when the binding is set up, or whenever the
		/// key is read again.
		/// </summary>
		[Export("supportBackup")]
		public bool SupportBackup
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportBackup;
			}
		}

		[Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportDatabaseDiagnostic;
			}
		}

		[Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportDataSourceInfoHtml;
			}
		}

		[Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportDisablingDefaultTemplateEditing;
			}
		}

		[Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportDocumentationTabVisibility;
			}
		}

		[Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportDynamicRootCreation;
			}
		}

		[Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportEntryExpiringNotification;
			}
		}

		[Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportHandbookPageSummaries;
			}
		}

		[Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportIntelligentCaching;
			}
		}

		[Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportLastUsageLogs;
			}
		}

		[Export("supportLogOff")]
		public bool SupportLogOff
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportLogOff;
			}
		}

		[Export("supportMasterKey")]
		public bool SupportMasterKey
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportMasterKey;
			}
		}

		[Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportMultiVaultSearch;
			}
		}

		[Export("supportOfflineMode")]
		public bool SupportOfflineMode
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportOfflineMode;
			}
		}

		[Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportOverrideConnectionCredentialsWithPAM;
			}
		}

		[Export("supportPackDataSource")]
		public bool SupportPackDataSource
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportPackDataSource;
			}
		}

		[Export("supportPAM")]
		public bool SupportPAM
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportPAM;
			}
		}

		[Export("supportPAMApproval")]
		public bool SupportPAMApproval
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportPAMApproval;
			}
		}

		[Export("supportPingOnline")]
		public bool SupportPingOnline
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportPingOnline;
			}
		}

		[Export("supportRecordingServer")]
		public bool SupportRecordingServer
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportRecordingServer;
			}
		}

		[Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportRemoteCommandsThroughDataSource;
			}
		}

		[Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportRemoteTRPRecording;
			}
		}

		[Export("supportReports")]
		public bool SupportReports
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportReports;
			}
		}

		[Export("supportRoamingSettings")]
		public bool SupportRoamingSettings
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				// The enum is collapsed to a flag: None gives false and any other value gives
				// true. Bindings never learn which value it was, and false is also returned when
				// there is no data source.
				return _base.SupportRoamingSettings != SupportRoamingSetting.None;
			}
		}

		[Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				// The key is spelled supportsChildGroupRename, with an s, unlike the other support
				// keys. A binding must use this exact spelling, because KVC key matching is case-
				// and character-exact.
				return _base.SupportsChildGroupRename;
			}
		}

		[Export("supportServerCacheReset")]
		public bool SupportServerCacheReset
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportServerCacheReset;
			}
		}

		[Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportTemplatePermissions;
			}
		}

		[Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportTimeBasedAccess;
			}
		}

		[Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportUserTimeBasedAccess;
			}
		}

		[Export("supportValidateToken")]
		public bool SupportValidateToken
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportValidateToken;
			}
		}

		[Export("supportVirtualFolders")]
		public bool SupportVirtualFolders
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.SupportVirtualFolders;
			}
		}

		[Export("svgName")]
		public string SvgName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.SvgName ?? string.Empty;
			}
		}

		[Export("typeName")]
		public string TypeName
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.TypeName ?? string.Empty;
			}
		}

		[Export("userCancelled")]
		public bool UserCancelled
		{
			get
			{
				if (_base == null)
				{
					return false;
				}

				return _base.UserCancelled;
			}
            // Listed in the manual-notification switch like every settable key, so the pair of
            // calls below is the only KVO announcement observers receive.
            set
            {
				if (_base.UserCancelled != value)
				{				
					WillChangeValue("userCancelled");
					_base.UserCancelled = value;
					DidChangeValue("userCancelled");
					OnPropertyChanged("_base.UserCancelled");
				}
            }
		}

		[Export("versionStamp")]
		public string VersionStamp
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.VersionStamp ?? string.Empty;
			}
            set
            {
				// versionStamp is compared as plain text. "1.0" and "1.00" are different values
				// here, and writing either one is announced whenever it differs from the stored
				// string.
				if (_base.VersionStamp != value)
				{				
					WillChangeValue("versionStamp");
					_base.VersionStamp = value;
					DidChangeValue("versionStamp");
					OnPropertyChanged("_base.VersionStamp");
				}
            }
		}

		[Export("yubikey")]
		public string Yubikey
		{
			get
			{
				if (_base == null)
				{
					return null;
				}

				return _base.Yubikey ?? string.Empty;
			}
            set
            {
				if (_base.Yubikey != value)
				{				
					WillChangeValue("yubikey");
					_base.Yubikey = value;
					DidChangeValue("yubikey");
					OnPropertyChanged("_base.Yubikey");
				}
            }
		}
		/// <summary>
		/// This property has no null check, so it requires _base to be set. The text is the enum
		/// member name from ToString and is not localized.
		/// </summary>
		[Export("dataSourceUsageText")]
		public string DataSourceUsageText
        {
			// The result is text, not the enum value, so bindings receive an NSString. No KVO
			// notice is sent when the usage or the type changes, and the key is only current when
			// read again.
			get
			{
				// A DaldevelOnline data source always reports UserConfiguration, whatever its
				// own DataSourceUsage holds.
				if (_base.DataSourceType == DataSourceType.DaldevelOnline)
				{
					// Example: a DaldevelOnline data source whose DataSourceUsage holds some other
					// member still yields the text "UserConfiguration". Its own usage value is
					// never consulted.
					return DataSourceUsage.UserConfiguration.ToString();
				}

				// Enum ToString gives the member name for a defined value. For a value with no
				// named member it gives the number as digits, and that text reaches the interface
				// as is.
				return _base.DataSourceUsage.ToString();
            }
        }
		/// <summary>
		/// Unlike most getters here, this one has no null check, so reading it with _base null
		/// throws NullReferenceException. Each read calls ToNSImage again on the current
		/// _base.ImageLarge. A changed image therefore appears on the next read, though no KVO
		/// notice is sent for it.
		/// </summary>
		[Export("imageLarge")]
		public NSImage ImageLarge
		{
			get
			{
				// The data source's image as an AppKit image; null when it has none.
				return _base.ImageLarge.ToNSImage();
			}
        }

		/// <summary>
		/// Converted separately from ImageLarge. The two keys are read and converted independently,
		/// and neither read caches its result, so each binding refresh converts the image again.
		/// </summary>
		[Export("imageSmall")]
		public NSImage ImageSmall
		{
			get
			{
				// As ImageLarge, for _base.ImageSmall.
				return _base.ImageSmall.ToNSImage();
			}
        }

		/// <summary>
		/// Stays null until TwoFactorInfo is first read and holds the wrapper after that.
		/// </summary>
		TwoFactorInfoModel _twoFactorInfo;

		/// <summary>
		/// If _base is null, the constructor argument throws before any assignment, so
		/// _twoFactorInfo stays null and the next read tries again. Once built, the wrapper is
		/// returned to every caller, and no KVO notice is sent when it is first created.
		/// </summary>
		[Export("twoFactorInfo")] 
		public TwoFactorInfoModel TwoFactorInfo 
		{ 
			get 
			{ 
				// The wrapper is built from _base.TwoFactorInfo on first access and reused after
				// that. If the data source later replaces its TwoFactorInfo object, this property
				// keeps returning the wrapper built from the earlier one.
				return _twoFactorInfo ?? (_twoFactorInfo = new TwoFactorInfoModel(_base.TwoFactorInfo)); 
			} 
		} 
    }
}
