/*
 * Wraps one hub personal connection data source so that Cocoa bindings and .NET listeners can read
 * and edit its settings by key. Reads go straight through exported getters, which return false, 0,
 * null or an empty string when no data source is wrapped or a stored string is null. A write
 * arrives through an exported setter and is dropped when it equals the stored value. Otherwise it
 * runs WillChangeValue, the store, DidChangeValue and PropertyChanged, in that order. The static
 * automaticallyNotifiesObserversForKey: method turns off Cocoa's own notifications for exactly the
 * keys whose setters send them by hand, so each change is announced once. The wrapped data source
 * is the only shared state, and the constructor chosen decides which instance that is.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;
namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes one hub personal data source to Cocoa bindings through the KVC keys declared with
	/// Export, and to .NET code through PropertyChanged. Every value is read from and written to
	/// the wrapped data source. This class keeps no copy of any value, so the data source is the
	/// only place the state lives. Settable keys report their changes by hand, with a Will/Did pair
	/// and then the .NET event. Read-only keys never report a change from here.
	/// </summary>
	public class HubPersonalConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// Raised once per effective change, after the KVO pair has completed. The name passed is
		/// the exported KVC key, not the C# property name: changing BackupFileName raises
		/// "backupFileName". A listener that compares against nameof(BackupFileName) will never
		/// match.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Carries only the key, never the old or new value. Listeners read the current value back
		/// through the property.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// The delegate is copied to a local first. That way, if the last handler is removed on
			// another thread between the null test and the call, the invoke still runs on a
			// non-null delegate.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			// A null handler means no .NET listener is attached. The change is then visible only
			// to KVO observers, and every setter in this class has already notified them through
			// DidChangeValue before it calls this method.
			if (handler != null)
			{
				// The sender is this model, not the wrapped data source.
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Set once by a constructor and never reassigned in this class. The getters cope with a
		/// null here, but the setters dereference it directly. Writing any property therefore
		/// requires a non-null data source.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.DataSources.HubPersonalConnectionDataSource hubPersonalConnectionDataSource;

		/// <summary>
		/// The Xamarin.Mac runtime calls the IntPtr constructor when it needs a managed peer for an
		/// existing native object, so no caller is there to hand in a data source.
		/// </summary>
		public HubPersonalConnectionDataSourceModel(IntPtr handle) : base(handle)
		{
			// A new default data source is created so that every getter and setter has an object
			// to work on. Values held by any other model or data source are not carried over.
			this.hubPersonalConnectionDataSource = new Daldevel.RemoteDesktopManager.Business.DataSources.HubPersonalConnectionDataSource();
		}

		/// <summary>
		/// Wraps the caller's instance by reference; nothing is copied. Later changes the caller
		/// makes on that object show up through the getters here, but they raise no KVO or
		/// PropertyChanged notification. A null argument is accepted, and the getters then return
		/// false, 0 or null.
		/// </summary>
		public HubPersonalConnectionDataSourceModel(HubPersonalConnectionDataSource hubPersonalConnectionDataSource)
		{
			// The implicit base() call creates a new native object for this managed instance,
			// unlike the IntPtr constructor, which attaches to one that already exists. The
			// argument is stored without a null check. The assignment sends no KVO or
			// PropertyChanged notification, because nothing can be observing the object before the
			// constructor returns.
			this.hubPersonalConnectionDataSource = hubPersonalConnectionDataSource;
		}

		/// <summary>
		/// Returns the same wrapped object, typed as the base class. Writes made through it bypass
		/// the setters below, so bound views are not told about them. Use this model's properties
		/// when a view must refresh.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource
		{
			// This property has no Export attribute, so .NET code can reach it but KVC and
			// bindings cannot. It returns whatever the constructor stored, which is null when the
			// data source constructor was given null.
			get { return this.hubPersonalConnectionDataSource; }
		}

		/// <summary>
		/// Read-only flag pattern, shared by every getter-only bool below: false when there is no
		/// data source. It has no setter and no case in AutomaticallyNotifiesObserversForKey, and
		/// nothing here signals a change. A bound view keeps showing the value read at binding time
		/// until the key is read again.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{ 
			// Each read goes to the data source and nothing is cached, so two reads in a row can
			// differ if the data source changed in between. KVC boxes the bool in an NSNumber
			// before handing it to a binding.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AllowCustomImageDefaultValue; }
		}

		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{ 
			// A false reading covers two cases: a stored false and a missing data source. Code
			// that must tell them apart should test DataSource for null first. The same holds for
			// every getter-only bool in this class.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AllowDataSourceSettingsHistory; }
		}

		/// <summary>
		/// Settable bool pattern, repeated for every settable key below. The setter announces only
		/// its own key. Any other key whose value depends on this one is not announced from here.
		/// </summary>
		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			// The exported name gives the KVC getter selector allowOfflineCaching and the setter
			// selector setAllowOfflineCaching:. A bound checkbox that writes this key therefore
			// reaches the set block below through setValue:forKey:.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AllowOfflineCaching; }
			// Observers and PropertyChanged handlers are called synchronously from inside this
			// block, on the caller's thread. Nothing here moves the work to the main thread, so
			// any write that drives bound AppKit views has to be made there.
			set
			{
				// Writing the value already held does nothing: no store and no notification. A
				// bound control that echoes the current state back therefore causes no extra
				// change.
				if (hubPersonalConnectionDataSource.AllowOfflineCaching != value)
				{
					// WillChangeValue must come before the store and DidChangeValue after it, as a
					// pair with the same key. This lets KVO observers get the old value from the
					// first call and the new one from the second. The key string must match the
					// Export name exactly.
					WillChangeValue("allowOfflineCaching"); 
					// KVO captures the old value by calling the getter above from inside
					// WillChangeValue, and the new value by calling it again inside
					// DidChangeValue. The getter and this store must therefore point at the same
					// data source property, or observers would receive values that do not match
					// what was stored.
					hubPersonalConnectionDataSource.AllowOfflineCaching = value;
					// The .NET event comes last, once the native observers have been told and the
					// new value is already readable.
					DidChangeValue("allowOfflineCaching");
					// This event is raised only after DidChangeValue returns. If a KVO observer
					// writes a different value to this property from inside its callback, the
					// nested write runs its own pair and event first. The outer event follows with
					// the same key, and handlers of both events read back the final value.
					OnPropertyChanged("allowOfflineCaching");
				}
			}
		}

		/// <summary>
		/// Its setter selector is setAllowOfflineEdit:. Its case in
		/// AutomaticallyNotifiesObserversForKey is what stops Cocoa from wrapping that setter in a
		/// second, automatic Will/Did pair when a binding calls it.
		/// </summary>
		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AllowOfflineEdit; }
			set
			{
				// The bool guard compares the stored flag with the incoming one. Toggling a
				// checkbox true, false, true gives three Will/Did pairs and three events, while
				// writing true twice in a row gives one of each.
				if (hubPersonalConnectionDataSource.AllowOfflineEdit != value)
				{
					WillChangeValue("allowOfflineEdit"); 
					hubPersonalConnectionDataSource.AllowOfflineEdit = value;
					DidChangeValue("allowOfflineEdit");
					OnPropertyChanged("allowOfflineEdit");
				}
			}
		}

		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			// allowOfflineMode, autoGoOffline and isOffline are stored separately. Setting
			// allowOfflineMode to false leaves isOffline as it was, and no code in this class
			// forces the three flags to agree.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AllowOfflineMode; }
			set
			{
				if (hubPersonalConnectionDataSource.AllowOfflineMode != value)
				{
					WillChangeValue("allowOfflineMode"); 
					hubPersonalConnectionDataSource.AllowOfflineMode = value;
					DidChangeValue("allowOfflineMode");
					OnPropertyChanged("allowOfflineMode");
				}
			}
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			// The setter only stores and announces the flag. It neither prompts for anything nor
			// touches any stored password text when the flag changes.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AlwaysAskForPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.AlwaysAskForPassword != value)
				{
					WillChangeValue("alwaysAskForPassword"); 
					hubPersonalConnectionDataSource.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("alwaysAskForPassword");
				}
			}
		}

		/// <summary>
		/// Getter-only, so this class has no setter selector for a KVC write to
		/// attachmentHistorySupported. Bind it only to read-only attributes such as enabled or
		/// hidden.
		/// </summary>
		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AttachmentHistorySupported; }
		}

		/// <summary>
		/// Settable string pattern, repeated for every settable string key below.
		/// </summary>
		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			// Read as: no data source gives null; a stored null gives ""; otherwise the stored
			// text. A bound text field therefore shows an empty string, not nil, for an unset
			// value.
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.AuthAnvilHost == null ? string.Empty : hubPersonalConnectionDataSource.AuthAnvilHost; }
			set
			{
				// The guard compares the raw stored value with ordinal string equality, not the
				// value the getter returns. Example: with null stored, the getter reads "", yet
				// setting "" still counts as a change, stores "" and notifies, though the bound
				// text looks the same. Setting null over a stored "" behaves the same way in
				// reverse. "Host" over "host" is also a change.
				if (hubPersonalConnectionDataSource.AuthAnvilHost != value)
				{
					WillChangeValue("authAnvilHost"); 
					hubPersonalConnectionDataSource.AuthAnvilHost = value;
					// Because the guard ran on the raw value, a null written here is stored as
					// null. Observers that asked for the new value still receive what the getter
					// returns in DidChangeValue, which is "" in that case, not nil.
					DidChangeValue("authAnvilHost");
					OnPropertyChanged("authAnvilHost");
				}
			}
		}

		/// <summary>
		/// The site id is held as text. Any string, including an empty one or one made only of
		/// spaces, is passed to the data source without a format check.
		/// </summary>
		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.AuthAnvilSiteId == null ? string.Empty : hubPersonalConnectionDataSource.AuthAnvilSiteId; }
			set
			{
				if (hubPersonalConnectionDataSource.AuthAnvilSiteId != value)
				{
					WillChangeValue("authAnvilSiteId"); 
					hubPersonalConnectionDataSource.AuthAnvilSiteId = value;
					DidChangeValue("authAnvilSiteId");
					OnPropertyChanged("authAnvilSiteId");
				}
			}
		}

		/// <summary>
		/// authenticationWithActiveDirectory and authenticationWithAzureAD are read separately from
		/// the data source. This class does not keep them exclusive, so both can read true, or both
		/// false.
		/// </summary>
		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AuthenticationWithActiveDirectory; }
		}

		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AuthenticationWithAzureAD; }
		}

		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			// The setter only stores and announces the flag. It starts or stops no reachability
			// check of its own.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AutoDetectServerReachability; }
			set
			{
				if (hubPersonalConnectionDataSource.AutoDetectServerReachability != value)
				{
					WillChangeValue("autoDetectServerReachability"); 
					hubPersonalConnectionDataSource.AutoDetectServerReachability = value;
					DidChangeValue("autoDetectServerReachability");
					OnPropertyChanged("autoDetectServerReachability");
				}
			}
		}

		/// <summary>
		/// Storing true here writes only AutoGoOffline. isOffline and isGoingOnline keep their
		/// current values, and observers of those keys hear nothing from this write.
		/// </summary>
		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.AutoGoOffline; }
			set
			{
				if (hubPersonalConnectionDataSource.AutoGoOffline != value)
				{
					WillChangeValue("autoGoOffline"); 
					hubPersonalConnectionDataSource.AutoGoOffline = value;
					DidChangeValue("autoGoOffline");
					OnPropertyChanged("autoGoOffline");
				}
			}
		}

		/// <summary>
		/// Int pattern: 0 when there is no data source. Setting 5 over a stored 5 raises nothing.
		/// Going from 5 to 6 raises one Will/Did pair and one event for "autoRefreshInterval". Any
		/// int, including 0 or a negative value, is passed to the data source as given.
		/// </summary>
		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get { return hubPersonalConnectionDataSource == null ? 0 : hubPersonalConnectionDataSource.AutoRefreshInterval; }
			set
			{
				if (hubPersonalConnectionDataSource.AutoRefreshInterval != value)
				{
					WillChangeValue("autoRefreshInterval"); 
					hubPersonalConnectionDataSource.AutoRefreshInterval = value;
					DidChangeValue("autoRefreshInterval");
					OnPropertyChanged("autoRefreshInterval");
				}
			}
		}

		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			// The confirmation flag is not cleared here when backupDirectory or backupFileName
			// changes. It can therefore still read true after the backup target has been edited.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.BackupConfirmed; }
			set
			{
				if (hubPersonalConnectionDataSource.BackupConfirmed != value)
				{
					WillChangeValue("backupConfirmed"); 
					hubPersonalConnectionDataSource.BackupConfirmed = value;
					DidChangeValue("backupConfirmed");
					OnPropertyChanged("backupConfirmed");
				}
			}
		}

		/// <summary>
		/// A path is stored as given, with no trimming, normalising, or check that the directory
		/// exists. "/tmp" and "/tmp/" count as different values, so each write between them
		/// notifies.
		/// </summary>
		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BackupDirectory == null ? string.Empty : hubPersonalConnectionDataSource.BackupDirectory; }
			set
			{
				if (hubPersonalConnectionDataSource.BackupDirectory != value)
				{
					WillChangeValue("backupDirectory"); 
					hubPersonalConnectionDataSource.BackupDirectory = value;
					DidChangeValue("backupDirectory");
					OnPropertyChanged("backupDirectory");
				}
			}
		}

		/// <summary>
		/// backupEnabled is read-only here, even though the backup directory, file name and
		/// confirmation around it are settable. A view cannot switch backup on through this key,
		/// and writes to those other keys do not announce it.
		/// </summary>
		[Export("backupEnabled")]
		public bool BackupEnabled
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.BackupEnabled; }
		}

		[Export("backupFileName")]
		public string BackupFileName
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BackupFileName == null ? string.Empty : hubPersonalConnectionDataSource.BackupFileName; }
			set
			{
				if (hubPersonalConnectionDataSource.BackupFileName != value)
				{
					WillChangeValue("backupFileName"); 
					hubPersonalConnectionDataSource.BackupFileName = value;
					DidChangeValue("backupFileName");
					OnPropertyChanged("backupFileName");
				}
			}
		}

		/// <summary>
		/// backupMasterkey and safeBackupMasterkey are separate keys with separate guards and
		/// notifications. A write to one neither stores into nor announces the other from here, so
		/// a view bound to both can show values that disagree.
		/// </summary>
		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BackupMasterkey == null ? string.Empty : hubPersonalConnectionDataSource.BackupMasterkey; }
			set
			{
				if (hubPersonalConnectionDataSource.BackupMasterkey != value)
				{
					WillChangeValue("backupMasterkey"); 
					hubPersonalConnectionDataSource.BackupMasterkey = value;
					DidChangeValue("backupMasterkey");
					OnPropertyChanged("backupMasterkey");
				}
			}
		}

		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BeforeConnectVPNDomain == null ? string.Empty : hubPersonalConnectionDataSource.BeforeConnectVPNDomain; }
			set
			{
				if (hubPersonalConnectionDataSource.BeforeConnectVPNDomain != value)
				{
					WillChangeValue("beforeConnectVPNDomain"); 
					hubPersonalConnectionDataSource.BeforeConnectVPNDomain = value;
					DidChangeValue("beforeConnectVPNDomain");
					OnPropertyChanged("beforeConnectVPNDomain");
				}
			}
		}

		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BeforeConnectVPNFileName == null ? string.Empty : hubPersonalConnectionDataSource.BeforeConnectVPNFileName; }
			set
			{
				if (hubPersonalConnectionDataSource.BeforeConnectVPNFileName != value)
				{
					WillChangeValue("beforeConnectVPNFileName"); 
					hubPersonalConnectionDataSource.BeforeConnectVPNFileName = value;
					DidChangeValue("beforeConnectVPNFileName");
					OnPropertyChanged("beforeConnectVPNFileName");
				}
			}
		}

		/// <summary>
		/// Turning this flag off leaves the stored VPN user name and password in place. Nothing in
		/// this class clears beforeConnectVPNUsername or beforeConnectVPNPassword when it changes.
		/// </summary>
		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.BeforeConnectVPNOverrideCredentials; }
			set
			{
				if (hubPersonalConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
				{
					WillChangeValue("beforeConnectVPNOverrideCredentials"); 
					hubPersonalConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue("beforeConnectVPNOverrideCredentials");
					OnPropertyChanged("beforeConnectVPNOverrideCredentials");
				}
			}
		}

		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BeforeConnectVPNPassword == null ? string.Empty : hubPersonalConnectionDataSource.BeforeConnectVPNPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.BeforeConnectVPNPassword != value)
				{
					WillChangeValue("beforeConnectVPNPassword"); 
					hubPersonalConnectionDataSource.BeforeConnectVPNPassword = value;
					DidChangeValue("beforeConnectVPNPassword");
					OnPropertyChanged("beforeConnectVPNPassword");
				}
			}
		}

		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.BeforeConnectVPNUsername == null ? string.Empty : hubPersonalConnectionDataSource.BeforeConnectVPNUsername; }
			set
			{
				if (hubPersonalConnectionDataSource.BeforeConnectVPNUsername != value)
				{
					WillChangeValue("beforeConnectVPNUsername"); 
					hubPersonalConnectionDataSource.BeforeConnectVPNUsername = value;
					DidChangeValue("beforeConnectVPNUsername");
					OnPropertyChanged("beforeConnectVPNUsername");
				}
			}
		}

		/// <summary>
		/// cachingEnabled is read-only and is a different key from the settable
		/// allowOfflineCaching. Writing allowOfflineCaching raises no notification for
		/// cachingEnabled, so a view bound here is not refreshed by that write.
		/// </summary>
		[Export("cachingEnabled")]
		public bool CachingEnabled
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.CachingEnabled; }
		}

		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			// The setter overwrites the previous cache ID without keeping it anywhere in this
			// class, and it announces only connectionCacheID, not cachingEnabled or
			// allowOfflineCaching.
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.ConnectionCacheID == null ? string.Empty : hubPersonalConnectionDataSource.ConnectionCacheID; }
			set
			{
				if (hubPersonalConnectionDataSource.ConnectionCacheID != value)
				{
					WillChangeValue("connectionCacheID"); 
					hubPersonalConnectionDataSource.ConnectionCacheID = value;
					DidChangeValue("connectionCacheID");
					OnPropertyChanged("connectionCacheID");
				}
			}
		}

		/// <summary>
		/// Read-only int. 0 stands for a missing data source as well as a stored 0, and this class
		/// sends no change for databaseVersion.
		/// </summary>
		[Export("databaseVersion")]
		public int DatabaseVersion
		{ 
			get { return hubPersonalConnectionDataSource == null ? 0 : hubPersonalConnectionDataSource.DatabaseVersion; }
		}

		/// <summary>
		/// The key is "dBID" with a lower-case d. KVC keys are case-sensitive, so bindings,
		/// observers and the matching case in AutomaticallyNotifiesObserversForKey must all use
		/// this exact spelling.
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DBID == null ? string.Empty : hubPersonalConnectionDataSource.DBID; }
			set
			{
				if (hubPersonalConnectionDataSource.DBID != value)
				{
					WillChangeValue("dBID"); 
					hubPersonalConnectionDataSource.DBID = value;
					DidChangeValue("dBID");
					OnPropertyChanged("dBID");
				}
			}
		}

		/// <summary>
		/// Getter-only string pattern: null with no data source, "" for a stored null, otherwise
		/// the stored text. Nothing here announces a change.
		/// </summary>
		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DefaultPrivateVaultSecurityProvider == null ? string.Empty : hubPersonalConnectionDataSource.DefaultPrivateVaultSecurityProvider; }
		}

		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.DefaultSettingsRequired; }
		}

		/// <summary>
		/// Exported as "description", which replaces the Objective-C description of this object.
		/// Anything that prints the native object as text, such as NSLog with %@, gets this value.
		/// The C# name is longer because NSObject already has a Description member.
		/// </summary>
		[Export("description")]
		public string HubPersonalConnectionDataSourceDescription
		{ 
			// With no data source wrapped this returns null, so description yields nil instead of
			// NSObject's default text. With a stored null it yields "".
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.Description == null ? string.Empty : hubPersonalConnectionDataSource.Description; }
		}

		[Export("disableLock")]
		public bool DisableLock
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.DisableLock; }
			set
			{
				if (hubPersonalConnectionDataSource.DisableLock != value)
				{
					WillChangeValue("disableLock"); 
					hubPersonalConnectionDataSource.DisableLock = value;
					DidChangeValue("disableLock");
					OnPropertyChanged("disableLock");
				}
			}
		}

		/// <summary>
		/// Only the flag is stored and announced. This class hides or reveals no field itself when
		/// it changes; that is left to whatever observes disableRevealPassword.
		/// </summary>
		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.DisableRevealPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.DisableRevealPassword != value)
				{
					WillChangeValue("disableRevealPassword"); 
					hubPersonalConnectionDataSource.DisableRevealPassword = value;
					DidChangeValue("disableRevealPassword");
					OnPropertyChanged("disableRevealPassword");
				}
			}
		}

		/// <summary>
		/// displayName and displayText are read-only. A rename through the name key announces only
		/// name, so views bound to these two keep their old text until they read the keys again.
		/// </summary>
		[Export("displayName")]
		public string DisplayName
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DisplayName == null ? string.Empty : hubPersonalConnectionDataSource.DisplayName; }
		}

		[Export("displayText")]
		public string DisplayText
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DisplayText == null ? string.Empty : hubPersonalConnectionDataSource.DisplayText; }
		}

		[Export("duo")]
		public string Duo
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.Duo == null ? string.Empty : hubPersonalConnectionDataSource.Duo; }
			set
			{
				if (hubPersonalConnectionDataSource.Duo != value)
				{
					WillChangeValue("duo"); 
					hubPersonalConnectionDataSource.Duo = value;
					DidChangeValue("duo");
					OnPropertyChanged("duo");
				}
			}
		}

		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DuoApiHostname == null ? string.Empty : hubPersonalConnectionDataSource.DuoApiHostname; }
			set
			{
				if (hubPersonalConnectionDataSource.DuoApiHostname != value)
				{
					WillChangeValue("duoApiHostname"); 
					hubPersonalConnectionDataSource.DuoApiHostname = value;
					DidChangeValue("duoApiHostname");
					OnPropertyChanged("duoApiHostname");
				}
			}
		}

		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DuoIntegrationKey == null ? string.Empty : hubPersonalConnectionDataSource.DuoIntegrationKey; }
			set
			{
				if (hubPersonalConnectionDataSource.DuoIntegrationKey != value)
				{
					WillChangeValue("duoIntegrationKey"); 
					hubPersonalConnectionDataSource.DuoIntegrationKey = value;
					DidChangeValue("duoIntegrationKey");
					OnPropertyChanged("duoIntegrationKey");
				}
			}
		}

		[Export("duoSecretKey")]
		public string DuoSecretKey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DuoSecretKey == null ? string.Empty : hubPersonalConnectionDataSource.DuoSecretKey; }
			set
			{
				if (hubPersonalConnectionDataSource.DuoSecretKey != value)
				{
					WillChangeValue("duoSecretKey"); 
					hubPersonalConnectionDataSource.DuoSecretKey = value;
					DidChangeValue("duoSecretKey");
					OnPropertyChanged("duoSecretKey");
				}
			}
		}

		[Export("duoUsername")]
		public string DuoUsername
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.DuoUsername == null ? string.Empty : hubPersonalConnectionDataSource.DuoUsername; }
			set
			{
				if (hubPersonalConnectionDataSource.DuoUsername != value)
				{
					WillChangeValue("duoUsername"); 
					hubPersonalConnectionDataSource.DuoUsername = value;
					DidChangeValue("duoUsername");
					OnPropertyChanged("duoUsername");
				}
			}
		}

		/// <summary>
		/// Read-only. No setter in this class consults it, so string keys are written the same way
		/// whether it reads true or false.
		/// </summary>
		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.ForceSecureFieldsWhenAvailable; }
		}

		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.GoogleAuthenticator == null ? string.Empty : hubPersonalConnectionDataSource.GoogleAuthenticator; }
			set
			{
				if (hubPersonalConnectionDataSource.GoogleAuthenticator != value)
				{
					WillChangeValue("googleAuthenticator"); 
					hubPersonalConnectionDataSource.GoogleAuthenticator = value;
					DidChangeValue("googleAuthenticator");
					OnPropertyChanged("googleAuthenticator");
				}
			}
		}

		/// <summary>
		/// A plain flag: the setter stores it and announces hasPromptedForMasterKey. No code in
		/// this class sets it by itself when a prompt is shown or answered.
		/// </summary>
		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.HasPromptedForMasterKey; }
			set
			{
				if (hubPersonalConnectionDataSource.HasPromptedForMasterKey != value)
				{
					WillChangeValue("hasPromptedForMasterKey"); 
					hubPersonalConnectionDataSource.HasPromptedForMasterKey = value;
					DidChangeValue("hasPromptedForMasterKey");
					OnPropertyChanged("hasPromptedForMasterKey");
				}
			}
		}

		/// <summary>
		/// Read-only. It is not announced when the duo, googleAuthenticator or yubikey strings
		/// change, because those setters notify only their own keys.
		/// </summary>
		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.HasTwoFactorConfigured; }
		}

		/// <summary>
		/// This key is separate from promptForOfflineMode. Writing either one leaves the other
		/// untouched and unannounced.
		/// </summary>
		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.HasVerifiedPromptForOfflineMode; }
			set
			{
				if (hubPersonalConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
				{
					WillChangeValue("hasVerifiedPromptForOfflineMode"); 
					hubPersonalConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue("hasVerifiedPromptForOfflineMode");
					OnPropertyChanged("hasVerifiedPromptForOfflineMode");
				}
			}
		}

		/// <summary>
		/// The JSON is passed through as plain text and not parsed here. An unset value reads as
		/// "", so code that parses the result must treat "" as having no content.
		/// </summary>
		[Export("hubContextJson")]
		public string HubContextJson
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.HubContextJson == null ? string.Empty : hubPersonalConnectionDataSource.HubContextJson; }
			set
			{
				// The guard compares the JSON as text. The same content written with different
				// spacing or key order counts as a change and notifies, while a byte-identical
				// string raises nothing.
				if (hubPersonalConnectionDataSource.HubContextJson != value)
				{
					WillChangeValue("hubContextJson"); 
					hubPersonalConnectionDataSource.HubContextJson = value;
					DidChangeValue("hubContextJson");
					OnPropertyChanged("hubContextJson");
				}
			}
		}

		/// <summary>
		/// This getter returns null when there is no data source, and otherwise upper-case text. An ID whose ToString()
		/// gives "a1b2-c3" comes back as "A1B2-C3". ToUpper() follows the current culture's casing
		/// rules, so compare against upper-cased or case-insensitive values.
		/// </summary>
		[Export("id")]
		public string ID
		{
			// Unlike the other string getters, no step maps null to "". When a data source is
			// present the result is the upper-cased ToString() text. There is no setter, so the id
			// cannot be changed through KVC.
			get { return this.hubPersonalConnectionDataSource == null ? null : this.hubPersonalConnectionDataSource.ID.ToString().ToUpper(); }
		}

		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAccessRequestReady; }
		}

		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAccessRequestSupported; }
		}

		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAdvancedDataSource; }
		}

		[Export("isAuthenticated")]
		public bool IsAuthenticated
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAuthenticated; }
		}

		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAuthenticateSupported; }
		}

		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsAutoRefreshSupported; }
		}

		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsConnectionDataSource; }
		}

		[Export("isCustomOffline")]
		public bool IsCustomOffline
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsCustomOffline; }
		}

		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsCustomOfflineModeAvailable; }
		}

		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDataSourceSettingsSupported; }
		}

		[Export("isDefault")]
		public bool IsDefault
		{
			// This setter touches only the wrapped data source. Setting isDefault to true here
			// changes no other model, and no other model's observers are told.
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDefault; }
			set
			{
				if (hubPersonalConnectionDataSource.IsDefault != value)
				{
					WillChangeValue("isDefault"); 
					hubPersonalConnectionDataSource.IsDefault = value;
					DidChangeValue("isDefault");
					OnPropertyChanged("isDefault");
				}
			}
		}

		[Export("isDeprecated")]
		public bool IsDeprecated
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDeprecated; }
		}

		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDisableSqlUserManagementSupported; }
		}

		/// <summary>
		/// Nothing in this class checks IsDisposed before it reads or writes the data source.
		/// </summary>
		[Export("isDisposed")]
		public bool IsDisposed
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDisposed; }
		}

		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsDuplicateFolderRemovalSupported; }
		}

		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsEnterpriseDataSource; }
		}

		[Export("isExpired")]
		public bool IsExpired
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsExpired; }
		}

		/// <summary>
		/// IsGoingOnline and IsOffline below are separate keys. Setting one neither changes nor
		/// announces the other here, so anything that shows connection state must observe both.
		/// </summary>
		[Export("isGoingOnline")]
		public bool IsGoingOnline
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsGoingOnline; }
			set
			{
				if (hubPersonalConnectionDataSource.IsGoingOnline != value)
				{
					WillChangeValue("isGoingOnline"); 
					hubPersonalConnectionDataSource.IsGoingOnline = value;
					DidChangeValue("isGoingOnline");
					OnPropertyChanged("isGoingOnline");
				}
			}
		}

		/// <summary>
		/// Read-only. The setters here do not look at it, so each write stores and notifies at
		/// once, even while this reads true.
		/// </summary>
		[Export("isInBatch")]
		public bool IsInBatch
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsInBatch; }
		}

		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsIndexRebuildSupported; }
		}

		[Export("isInternal")]
		public bool IsInternal
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsInternal; }
		}

		[Export("isLimitedMode")]
		public bool IsLimitedMode
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsLimitedMode; }
		}

		[Export("isLive")]
		public bool IsLive
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsLive; }
		}

		[Export("isLogged")]
		public bool IsLogged
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsLogged; }
		}

		/// <summary>
		/// Writing false stores false and announces isOffline only. Going back online as
		/// isGoingOnline true, then isOffline false, then isGoingOnline false takes three writes
		/// and yields three separate pairs and events.
		/// </summary>
		[Export("isOffline")]
		public bool IsOffline
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsOffline; }
			set
			{
				if (hubPersonalConnectionDataSource.IsOffline != value)
				{
					WillChangeValue("isOffline"); 
					hubPersonalConnectionDataSource.IsOffline = value;
					DidChangeValue("isOffline");
					OnPropertyChanged("isOffline");
				}
			}
		}

		/// <summary>
		/// Clearing a flag that already reads false stores nothing and raises nothing. Only a real
		/// true-to-false or false-to-true step produces a pair and an event.
		/// </summary>
		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsOfflineCacheDirty; }
			set
			{
				if (hubPersonalConnectionDataSource.IsOfflineCacheDirty != value)
				{
					WillChangeValue("isOfflineCacheDirty"); 
					hubPersonalConnectionDataSource.IsOfflineCacheDirty = value;
					DidChangeValue("isOfflineCacheDirty");
					OnPropertyChanged("isOfflineCacheDirty");
				}
			}
		}

		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsOfflineInitialized; }
			set
			{
				if (hubPersonalConnectionDataSource.IsOfflineInitialized != value)
				{
					WillChangeValue("isOfflineInitialized"); 
					hubPersonalConnectionDataSource.IsOfflineInitialized = value;
					DidChangeValue("isOfflineInitialized");
					OnPropertyChanged("isOfflineInitialized");
				}
			}
		}

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsPrivateVaultFavoritesSupported; }
		}

		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsPrivateVaultMigrationSupported; }
		}

		/// <summary>
		/// Setting this only stores and announces the flag. None of the setters in this class check
		/// it, so they still accept writes while it is true.
		/// </summary>
		[Export("isReadOnly")]
		public bool IsReadOnly
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsReadOnly; }
			set
			{
				if (hubPersonalConnectionDataSource.IsReadOnly != value)
				{
					WillChangeValue("isReadOnly"); 
					hubPersonalConnectionDataSource.IsReadOnly = value;
					DidChangeValue("isReadOnly");
					OnPropertyChanged("isReadOnly");
				}
			}
		}

		/// <summary>
		/// Two writes of true in a row produce one notification. An observer waiting for readiness
		/// sees only the first false-to-true transition.
		/// </summary>
		[Export("isReady")]
		public bool IsReady
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsReady; }
			set
			{
				if (hubPersonalConnectionDataSource.IsReady != value)
				{
					WillChangeValue("isReady"); 
					hubPersonalConnectionDataSource.IsReady = value;
					DidChangeValue("isReady");
					OnPropertyChanged("isReady");
				}
			}
		}

		[Export("isSecuritySupported")]
		public bool IsSecuritySupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsSecuritySupported; }
		}

		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsServerBackupSupported; }
		}

		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsTwoFactorAvailable; }
		}

		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.IsTwoFactorLocked; }
		}

		[Export("lastSystemMessage")]
		public string LastSystemMessage
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.LastSystemMessage == null ? string.Empty : hubPersonalConnectionDataSource.LastSystemMessage; }
			set
			{
				// Writing the same message text again raises nothing. A listener that shows each
				// message on its change event will not show an identical message a second time.
				if (hubPersonalConnectionDataSource.LastSystemMessage != value)
				{
					WillChangeValue("lastSystemMessage"); 
					hubPersonalConnectionDataSource.LastSystemMessage = value;
					DidChangeValue("lastSystemMessage");
					OnPropertyChanged("lastSystemMessage");
				}
			}
		}

		[Export("lockUICode")]
		public string LockUICode
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.LockUICode == null ? string.Empty : hubPersonalConnectionDataSource.LockUICode; }
			set
			{
				if (hubPersonalConnectionDataSource.LockUICode != value)
				{
					WillChangeValue("lockUICode"); 
					hubPersonalConnectionDataSource.LockUICode = value;
					DidChangeValue("lockUICode");
					OnPropertyChanged("lockUICode");
				}
			}
		}

		[Export("lucidEncryptionContextJson")]
		public string LucidEncryptionContextJson
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.LucidEncryptionContextJson == null ? string.Empty : hubPersonalConnectionDataSource.LucidEncryptionContextJson; }
			set
			{
				if (hubPersonalConnectionDataSource.LucidEncryptionContextJson != value)
				{
					WillChangeValue("lucidEncryptionContextJson"); 
					hubPersonalConnectionDataSource.LucidEncryptionContextJson = value;
					DidChangeValue("lucidEncryptionContextJson");
					OnPropertyChanged("lucidEncryptionContextJson");
				}
			}
		}

		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.MasterPasswordEnabled; }
		}

		[Export("mustFetchBadges")]
		public bool MustFetchBadges
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.MustFetchBadges; }
		}

		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.MustResolveSensitiveProperties; }
		}

		[Export("name")]
		public string Name
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.Name == null ? string.Empty : hubPersonalConnectionDataSource.Name; }
			set
			{
				if (hubPersonalConnectionDataSource.Name != value)
				{
					WillChangeValue("name"); 
					hubPersonalConnectionDataSource.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("name");
				}
			}
		}

		/// <summary>
		/// Read-only. A rename through the name key announces nothing for nameID, so a view bound
		/// here is not refreshed by that write.
		/// </summary>
		[Export("nameID")]
		public string NameID
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.NameID == null ? string.Empty : hubPersonalConnectionDataSource.NameID; }
		}

		/// <summary>
		/// 0 is also what a missing data source returns, so a reading of 0 cannot tell the two
		/// cases apart.
		/// </summary>
		[Export("offlineVersion")]
		public int OfflineVersion
		{
			get { return hubPersonalConnectionDataSource == null ? 0 : hubPersonalConnectionDataSource.OfflineVersion; }
			set
			{
				// Versions are compared as ints. Going from 3 to 4 raises one pair and one event,
				// and writing 4 again raises nothing. Lower values are accepted too, so a step
				// from 4 back to 3 is just another change.
				if (hubPersonalConnectionDataSource.OfflineVersion != value)
				{
					WillChangeValue("offlineVersion"); 
					hubPersonalConnectionDataSource.OfflineVersion = value;
					DidChangeValue("offlineVersion");
					OnPropertyChanged("offlineVersion");
				}
			}
		}

		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.OnlineBackupDataSourceName == null ? string.Empty : hubPersonalConnectionDataSource.OnlineBackupDataSourceName; }
			set
			{
				if (hubPersonalConnectionDataSource.OnlineBackupDataSourceName != value)
				{
					WillChangeValue("onlineBackupDataSourceName"); 
					hubPersonalConnectionDataSource.OnlineBackupDataSourceName = value;
					DidChangeValue("onlineBackupDataSourceName");
					OnPropertyChanged("onlineBackupDataSourceName");
				}
			}
		}

		[Export("privateVaultFileName")]
		public string PrivateVaultFileName
		{
			// Like backupFileName, the file name is stored exactly as given. Writing it does not
			// announce privateVaultMode or any other vault key.
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.PrivateVaultFileName == null ? string.Empty : hubPersonalConnectionDataSource.PrivateVaultFileName; }
			set
			{
				if (hubPersonalConnectionDataSource.PrivateVaultFileName != value)
				{
					WillChangeValue("privateVaultFileName"); 
					hubPersonalConnectionDataSource.PrivateVaultFileName = value;
					DidChangeValue("privateVaultFileName");
					OnPropertyChanged("privateVaultFileName");
				}
			}
		}

		/// <summary>
		/// The password is stored and returned exactly as given. PropertyChanged carries only the
		/// key, but KVO observers that registered for old and new values receive the text itself in
		/// the change dictionary.
		/// </summary>
		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.PrivateVaultMasterKeyPassword == null ? string.Empty : hubPersonalConnectionDataSource.PrivateVaultMasterKeyPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.PrivateVaultMasterKeyPassword != value)
				{
					WillChangeValue("privateVaultMasterKeyPassword"); 
					hubPersonalConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					DidChangeValue("privateVaultMasterKeyPassword");
					OnPropertyChanged("privateVaultMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// Read-only, while the privateVault keys around it are settable. Setting
		/// privateVaultFileName or the master key password does not announce privateVaultMode.
		/// </summary>
		[Export("privateVaultMode")]
		public bool PrivateVaultMode
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.PrivateVaultMode; }
		}

		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.PrivateVaultPromptForMasterKeyPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
				{
					WillChangeValue("privateVaultPromptForMasterKeyPassword"); 
					hubPersonalConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue("privateVaultPromptForMasterKeyPassword");
					OnPropertyChanged("privateVaultPromptForMasterKeyPassword");
				}
			}
		}

		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.PromptForOfflineMode; }
			set
			{
				if (hubPersonalConnectionDataSource.PromptForOfflineMode != value)
				{
					WillChangeValue("promptForOfflineMode"); 
					hubPersonalConnectionDataSource.PromptForOfflineMode = value;
					DidChangeValue("promptForOfflineMode");
					OnPropertyChanged("promptForOfflineMode");
				}
			}
		}

		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.ProtectWithFingerprint; }
			set
			{
				if (hubPersonalConnectionDataSource.ProtectWithFingerprint != value)
				{
					WillChangeValue("protectWithFingerprint"); 
					hubPersonalConnectionDataSource.ProtectWithFingerprint = value;
					DidChangeValue("protectWithFingerprint");
					OnPropertyChanged("protectWithFingerprint");
				}
			}
		}

		/// <summary>
		/// Stored as text with no format check. Unlike the id key, the value is not upper-cased, so
		/// "abc" is read back as "abc".
		/// </summary>
		[Export("repositoryID")]
		public string RepositoryID
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.RepositoryID == null ? string.Empty : hubPersonalConnectionDataSource.RepositoryID; }
			set
			{
				if (hubPersonalConnectionDataSource.RepositoryID != value)
				{
					WillChangeValue("repositoryID"); 
					hubPersonalConnectionDataSource.RepositoryID = value;
					DidChangeValue("repositoryID");
					OnPropertyChanged("repositoryID");
				}
			}
		}

		[Export("requiresCloudAuthentication")]
		public bool RequiresCloudAuthentication
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.RequiresCloudAuthentication; }
		}

		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SafeBackupMasterkey == null ? string.Empty : hubPersonalConnectionDataSource.SafeBackupMasterkey; }
			set
			{
				if (hubPersonalConnectionDataSource.SafeBackupMasterkey != value)
				{
					WillChangeValue("safeBackupMasterkey"); 
					hubPersonalConnectionDataSource.SafeBackupMasterkey = value;
					DidChangeValue("safeBackupMasterkey");
					OnPropertyChanged("safeBackupMasterkey");
				}
			}
		}

		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SafeBeforeConnectVPNPassword == null ? string.Empty : hubPersonalConnectionDataSource.SafeBeforeConnectVPNPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.SafeBeforeConnectVPNPassword != value)
				{
					WillChangeValue("safeBeforeConnectVPNPassword"); 
					hubPersonalConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					DidChangeValue("safeBeforeConnectVPNPassword");
					OnPropertyChanged("safeBeforeConnectVPNPassword");
				}
			}
		}

		[Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SafeDuoIntegrationKey == null ? string.Empty : hubPersonalConnectionDataSource.SafeDuoIntegrationKey; }
			set
			{
				if (hubPersonalConnectionDataSource.SafeDuoIntegrationKey != value)
				{
					WillChangeValue("safeDuoIntegrationKey"); 
					hubPersonalConnectionDataSource.SafeDuoIntegrationKey = value;
					DidChangeValue("safeDuoIntegrationKey");
					OnPropertyChanged("safeDuoIntegrationKey");
				}
			}
		}

		[Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SafeDuoSecretKey == null ? string.Empty : hubPersonalConnectionDataSource.SafeDuoSecretKey; }
			set
			{
				if (hubPersonalConnectionDataSource.SafeDuoSecretKey != value)
				{
					WillChangeValue("safeDuoSecretKey"); 
					hubPersonalConnectionDataSource.SafeDuoSecretKey = value;
					DidChangeValue("safeDuoSecretKey");
					OnPropertyChanged("safeDuoSecretKey");
				}
			}
		}

		[Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SafePrivateVaultMasterKeyPassword == null ? string.Empty : hubPersonalConnectionDataSource.SafePrivateVaultMasterKeyPassword; }
			set
			{
				if (hubPersonalConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
				{
					WillChangeValue("safePrivateVaultMasterKeyPassword"); 
					hubPersonalConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					DidChangeValue("safePrivateVaultMasterKeyPassword");
					OnPropertyChanged("safePrivateVaultMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// The server value is passed through exactly as written. Nothing here trims it, checks a
		/// scheme or lower-cases it, so " host" with a leading space is a different value from
		/// "host" and notifies.
		/// </summary>
		[Export("server")]
		public string Server
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.Server == null ? string.Empty : hubPersonalConnectionDataSource.Server; }
			set
			{
				if (hubPersonalConnectionDataSource.Server != value)
				{
					WillChangeValue("server"); 
					hubPersonalConnectionDataSource.Server = value;
					DidChangeValue("server");
					OnPropertyChanged("server");
				}
			}
		}

		[Export("subTypeValue")]
		public string SubTypeValue
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SubTypeValue == null ? string.Empty : hubPersonalConnectionDataSource.SubTypeValue; }
		}

		/// <summary>
		/// The support keys from here on are read-only capability flags. Each is read live from the
		/// data source, and none of them gates any setter in this class.
		/// </summary>
		[Export("supportBackup")]
		public bool SupportBackup
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportBackup; }
		}

		[Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportDatabaseDiagnostic; }
		}

		[Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportDataSourceInfoHtml; }
		}

		[Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportDisablingDefaultTemplateEditing; }
		}

		[Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportDocumentationTabVisibility; }
		}

		[Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportDynamicRootCreation; }
		}

		[Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportEntryExpiringNotification; }
		}

		[Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportHandbookPageSummaries; }
		}

		[Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportIntelligentCaching; }
		}

		[Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportLastUsageLogs; }
		}

		[Export("supportLogOff")]
		public bool SupportLogOff
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportLogOff; }
		}

		[Export("supportMasterKey")]
		public bool SupportMasterKey
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportMasterKey; }
		}

		[Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportMultiVaultSearch; }
		}

		[Export("supportOfflineMode")]
		public bool SupportOfflineMode
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportOfflineMode; }
		}

		[Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM; }
		}

		[Export("supportPackDataSource")]
		public bool SupportPackDataSource
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportPackDataSource; }
		}

		[Export("supportPAM")]
		public bool SupportPAM
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportPAM; }
		}

		[Export("supportPAMApproval")]
		public bool SupportPAMApproval
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportPAMApproval; }
		}

		[Export("supportPingOnline")]
		public bool SupportPingOnline
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportPingOnline; }
		}

		[Export("supportRecordingServer")]
		public bool SupportRecordingServer
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportRecordingServer; }
		}

		[Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportRemoteCommandsThroughDataSource; }
		}

		[Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportRemoteTRPRecording; }
		}

		[Export("supportReports")]
		public bool SupportReports
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportReports; }
		}

		[Export("supportRoamingSettings")]
		public bool SupportRoamingSettings
		{ 
			// The data source reports roaming support as an enum, which is reduced here to a bool:
			// None gives false and any other value gives true. Bindings therefore see only whether
			// there is any roaming support, not which kind.
			get { return hubPersonalConnectionDataSource == null ? false : (hubPersonalConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None); }
		}

		/// <summary>
		/// The key is supportsChildGroupRename, with an s after support, unlike its neighbours. A
		/// binding written as supportChildGroupRename names no key in this class.
		/// </summary>
		[Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportsChildGroupRename; }
		}

		[Export("supportServerCacheReset")]
		public bool SupportServerCacheReset
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportServerCacheReset; }
		}

		[Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportTemplatePermissions; }
		}

		[Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportTimeBasedAccess; }
		}

		[Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportUserTimeBasedAccess; }
		}

		[Export("supportValidateToken")]
		public bool SupportValidateToken
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportValidateToken; }
		}

		[Export("supportVirtualFolders")]
		public bool SupportVirtualFolders
		{ 
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.SupportVirtualFolders; }
		}

		/// <summary>
		/// Read-only text, handed to bindings as is. It reads "" when unset, so an image lookup
		/// keyed on it must handle an empty name.
		/// </summary>
		[Export("svgName")]
		public string SvgName
		{ 
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.SvgName == null ? string.Empty : hubPersonalConnectionDataSource.SvgName; }
		}

		[Export("typeName")]
		public string TypeName
		{ 
			// typeName and subTypeValue are read-only. No setter in this class writes either of
			// them.
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.TypeName == null ? string.Empty : hubPersonalConnectionDataSource.TypeName; }
		}

		[Export("userCancelled")]
		public bool UserCancelled
		{
			get { return hubPersonalConnectionDataSource == null ? false : hubPersonalConnectionDataSource.UserCancelled; }
			set
			{
				// Clearing the flag when it already reads false raises nothing. After a true, a
				// single false write gives exactly one pair and one event.
				if (hubPersonalConnectionDataSource.UserCancelled != value)
				{
					WillChangeValue("userCancelled"); 
					hubPersonalConnectionDataSource.UserCancelled = value;
					DidChangeValue("userCancelled");
					OnPropertyChanged("userCancelled");
				}
			}
		}

		/// <summary>
		/// userName and name are different keys. The capital N in userName must be kept in
		/// bindings, in the manual pair and in the switch below.
		/// </summary>
		[Export("userName")]
		public string UserName
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.UserName == null ? string.Empty : hubPersonalConnectionDataSource.UserName; }
			set
			{
				if (hubPersonalConnectionDataSource.UserName != value)
				{
					WillChangeValue("userName"); 
					hubPersonalConnectionDataSource.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("userName");
				}
			}
		}

		[Export("versionStamp")]
		public string VersionStamp
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.VersionStamp == null ? string.Empty : hubPersonalConnectionDataSource.VersionStamp; }
			set
			{
				// The stamp is compared as text, not as a number. "10" over "9" is a change, and
				// so is "9.0" over "9".
				if (hubPersonalConnectionDataSource.VersionStamp != value)
				{
					WillChangeValue("versionStamp"); 
					hubPersonalConnectionDataSource.VersionStamp = value;
					DidChangeValue("versionStamp");
					OnPropertyChanged("versionStamp");
				}
			}
		}

		/// <summary>
		/// The key is all lower case, yubikey, in the Export, in the manual pair and in the switch
		/// case, and its setter selector is setYubikey:.
		/// </summary>
		[Export("yubikey")]
		public string Yubikey
		{
			get { return hubPersonalConnectionDataSource == null ? null : hubPersonalConnectionDataSource.Yubikey == null ? string.Empty : hubPersonalConnectionDataSource.Yubikey; }
			set
			{
				if (hubPersonalConnectionDataSource.Yubikey != value)
				{
					WillChangeValue("yubikey"); 
					hubPersonalConnectionDataSource.Yubikey = value;
					DidChangeValue("yubikey");
					OnPropertyChanged("yubikey");
				}
			}
		}

		/// <summary>
		/// Cocoa calls this class method per key to decide whether to send KVO notifications
		/// automatically when the key is set. Returning false for the settable keys leaves the
		/// setters' Will/Did pairs as the only notifications. Observers then get one pair per real
		/// change and none when the value is unchanged.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			string[] notifiableProperties = {};
			if (notifiableProperties != null && notifiableProperties.Contains(key))
				return false;
			// Every key that has a manual Will/Did pair in a setter above has a case here, spelled
			// exactly as in its Export. When adding a settable property, add its key here too.
			// Removing a case hands that key back to automatic notification.
			switch(key)
			{
				// The 60 cases follow the same alphabetical order as the settable properties
				// above, one per setter. A missing or misspelt key is easier to spot when the two
				// lists are compared side by side.
				case "allowOfflineCaching": return false;
				case "allowOfflineEdit": return false;
				case "allowOfflineMode": return false;
				case "alwaysAskForPassword": return false;
				case "authAnvilHost": return false;
				case "authAnvilSiteId": return false;
				case "autoDetectServerReachability": return false;
				case "autoGoOffline": return false;
				case "autoRefreshInterval": return false;
				case "backupConfirmed": return false;
				case "backupDirectory": return false;
				case "backupFileName": return false;
				case "backupMasterkey": return false;
				case "beforeConnectVPNDomain": return false;
				case "beforeConnectVPNFileName": return false;
				case "beforeConnectVPNOverrideCredentials": return false;
				case "beforeConnectVPNPassword": return false;
				case "beforeConnectVPNUsername": return false;
				case "connectionCacheID": return false;
				// A case spelled "DBID" would not match the key Cocoa passes. Automatic
				// notification would then come back for that key, and observers would get two
				// nested pairs for each change.
				case "dBID": return false;
				case "disableLock": return false;
				case "disableRevealPassword": return false;
				case "duo": return false;
				case "duoApiHostname": return false;
				case "duoIntegrationKey": return false;
				case "duoSecretKey": return false;
				case "duoUsername": return false;
				case "googleAuthenticator": return false;
				case "hasPromptedForMasterKey": return false;
				case "hasVerifiedPromptForOfflineMode": return false;
				case "hubContextJson": return false;
				case "isDefault": return false;
				case "isGoingOnline": return false;
				case "isOffline": return false;
				case "isOfflineCacheDirty": return false;
				case "isOfflineInitialized": return false;
				case "isReadOnly": return false;
				case "isReady": return false;
				case "lastSystemMessage": return false;
				case "lockUICode": return false;
				case "lucidEncryptionContextJson": return false;
				case "name": return false;
				case "offlineVersion": return false;
				case "onlineBackupDataSourceName": return false;
				case "privateVaultFileName": return false;
				case "privateVaultMasterKeyPassword": return false;
				case "privateVaultPromptForMasterKeyPassword": return false;
				case "promptForOfflineMode": return false;
				case "protectWithFingerprint": return false;
				case "repositoryID": return false;
				case "safeBackupMasterkey": return false;
				case "safeBeforeConnectVPNPassword": return false;
				case "safeDuoIntegrationKey": return false;
				case "safeDuoSecretKey": return false;
				case "safePrivateVaultMasterKeyPassword": return false;
				case "server": return false;
				case "userCancelled": return false;
				case "userName": return false;
				case "versionStamp": return false;
				case "yubikey": return false;
			}
			// Every other key, including the read-only ones and unknown keys, keeps the default of
			// automatic notification. The read-only keys have no exported setter, so this class
			// sends no change for them.
			return true;
		}
	}
}
