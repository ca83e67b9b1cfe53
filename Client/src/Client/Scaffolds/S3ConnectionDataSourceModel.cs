/*
 * Exposes one S3 connection data source to Cocoa key-value coding and bindings, and to .NET
 * PropertyChanged listeners, through one exported property per value. A constructor stores the
 * data source reference, and every accessor reads or writes through it; the only other state is
 * the static exclusion list. Each guarded getter maps a missing data source to null, false or 0,
 * and each string getter also maps a stored null to an empty string. Each setter compares against
 * the stored value, then posts WillChangeValue, assigns, posts DidChangeValue and raises
 * PropertyChanged, in that order. AutomaticallyNotifiesObserversForKey switches off Cocoa's own
 * notification for the keys whose setters are listed in its switch.
 */
using System;
using System.Linq;
using ObjCRuntime;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value coding wrapper around one S3ConnectionDataSource, so Cocoa bindings can read and
	/// edit it by exported key. Every guarded getter tolerates a missing data source and returns
	/// null, false or 0. Every setter writes straight through to the wrapped object, then posts a
	/// Cocoa change notification under the camelCase key and a PropertyChanged event under the C#
	/// name. Each observer sees one notification per change only while automatic notification stays
	/// off for the settable keys.
	/// </summary>
	public class S3ConnectionDataSourceModel: NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// The wrapped object. This model keeps no copies of its values, so reads always reflect
		/// the object's current state and writes land on it at once. Only the constructors assign
		/// this field.
		/// </summary>
		private S3ConnectionDataSource s3ConnectionDataSource;

		/// <summary>
		/// This is static because AutomaticallyNotifiesObserversForKey is a class-level method and
		/// has no instance to consult, so one list serves every model. Any key it holds makes that
		/// method return false before the switch is reached. Such a key then gets no automatic
		/// Cocoa notification and has to be announced by hand if anything is to observe it.
		/// </summary>
		private static readonly string[] automaticallyNotifiesObserversForKeyExclusion;

		/// <summary>
		/// Used when the runtime wraps an existing native instance by its handle. A fresh data
		/// source is created so the setters and the ID getter have an object to work on. All values
		/// start at whatever S3ConnectionDataSource's parameterless constructor sets.
		/// </summary>
		public S3ConnectionDataSourceModel(IntPtr handle) : base(handle)
		{
			// No change notification is posted for these starting values, because nothing can be
			// observing the object while it is being built. The first observer simply reads
			// whatever this fresh object holds.
			this.s3ConnectionDataSource = new S3ConnectionDataSource();
		}

		/// <summary>
		/// Wraps the given instance by reference. Edits made through this model change the caller's
		/// object, and the caller's own later edits show up here without any notification. A null
		/// argument is accepted: the guarded getters then return null, false or 0, but every setter
		/// and the ID getter throw a NullReferenceException.
		/// </summary>
		public S3ConnectionDataSourceModel(S3ConnectionDataSource s3ConnectionDataSource)
		{
			// The parameterless NSObject base constructor runs first and allocates a new native
			// object. Two models built from the same data source therefore have separate
			// Objective-C identities. An observer attached to one of them is not told about
			// changes made through the other, even though both read the same values.
			this.s3ConnectionDataSource = s3ConnectionDataSource;
		}

		/// <summary>
		/// Hands out the same reference the properties read and write, typed as the base class.
		/// Changes made through it bypass this model and post no notifications.
		/// </summary>
		public BaseConnectionDataSource DataSource
		{
			get
			{
				// This is null when the second constructor received null. A caller can cast the
				// result back to S3ConnectionDataSource and get the very instance this model
				// edits.
				return this.s3ConnectionDataSource;
			}
		}

		/// <summary>
		/// This key is read-only, so it is absent from the switch in
		/// AutomaticallyNotifiesObserversForKey and falls to the default. This model never assigns
		/// the ID, so a binding on "id" keeps the value it first read until it reads again.
		/// </summary>
		[Export("id")]
		public string ID
		{
			// Like every other getter, ID returns null when no data source is wrapped.
			get
			{
				// The text form is upper-cased, so an ID whose text is "ab12-cd" is exported as
				// "AB12-CD". Compare values from this key without regard to case, or upper-case
				// the other side as well.
				return this.s3ConnectionDataSource == null ? null : this.s3ConnectionDataSource.ID.ToString().ToUpper();
			}
		}

		/// <summary>
		/// This key is settable and appears in the switch in AutomaticallyNotifiesObserversForKey,
		/// which stops Cocoa from wrapping this setter in a second pair of notifications.
		/// </summary>
		[Export("accessKeyId")]
		public string AccessKeyId
		{
			get
			{
				// Two different empty results are possible here. Null means no data source is
				// wrapped. An unset value on an existing data source comes back as string.Empty,
				// so a bound text field shows an empty string rather than nil. Every string getter
				// below follows the same rule.
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.AccessKeyId == null)
				{
					return string.Empty;
				}
				// For example, a stored "abc" is returned as is. String getters never trim or
				// change case; only the ID getter upper-cases.
				return this.s3ConnectionDataSource.AccessKeyId;
			}
			set
			{
				// This setter has no null guard, unlike the getter, so a data source must be
				// wrapped before any setter runs. The comparison is against the raw stored value,
				// not the getter's result. With a stored null, setting string.Empty therefore
				// counts as a change and notifies, even though the getter returns "" before and
				// after. Equal text is skipped, so re-entering the same value posts nothing. The
				// same rules hold for every setter below.
				if (this.s3ConnectionDataSource.AccessKeyId != value)
				{
					// WillChangeValue has to come before the assignment so that observers asking
					// for the old value still get it, and DidChangeValue has to come after it. The
					// two must be paired with the same key string, or observers are not told of
					// the change.
					base.WillChangeValue("accessKeyId");
					// The assignment goes through the data source's own property setter. Anything
					// that setter does runs between the two notifications, so an observer reading
					// the key during DidChangeValue sees what was actually stored.
					this.s3ConnectionDataSource.AccessKeyId = value;
					base.DidChangeValue("accessKeyId");
					// The Cocoa key is camelCase, but PropertyChanged receives the C# property
					// name. Renaming a property means changing both strings here, and the key must
					// also change in the Export attribute and in the switch in
					// AutomaticallyNotifiesObserversForKey.
					this.OnPropertyChanged("AccessKeyId");
				}
			}
		}

		/// <summary>
		/// Read-only keys like this one never post a change notification from this class. A bound
		/// control sees a new value only when it reads the key again.
		/// </summary>
		[Export("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue
		{
			get
			{
				// A missing data source reads as false, which a bound checkbox cannot tell apart
				// from an option that is off. All bool getters below behave the same way.
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AllowCustomImageDefaultValue;
			}
		}

		/// <summary>
		/// This flag is read-only here and not listed in the switch, so the default keeps automatic
		/// notification, though this class has no setter that could trigger it.
		/// </summary>
		[Export("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AllowDataSourceSettingsHistory;
			}
		}

		/// <summary>
		/// For example, with false stored, setting true posts will/did for "allowOfflineCaching"
		/// and then PropertyChanged "AllowOfflineCaching". Setting true a second time posts
		/// nothing.
		/// </summary>
		[Export("allowOfflineCaching")]
		public bool AllowOfflineCaching
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AllowOfflineCaching;
			}
			set
			{
				// For a bool the != test is exact, so only a real flip from false to true, or
				// back, reaches the notification calls.
				if (this.s3ConnectionDataSource.AllowOfflineCaching != value)
				{
					base.WillChangeValue("allowOfflineCaching");
					this.s3ConnectionDataSource.AllowOfflineCaching = value;
					base.DidChangeValue("allowOfflineCaching");
					this.OnPropertyChanged("AllowOfflineCaching");
				}
			}
		}

		/// <summary>
		/// This setting is stored apart from "allowOfflineCaching" and "allowOfflineMode". Setting
		/// it neither reads nor changes either of them.
		/// </summary>
		[Export("allowOfflineEdit")]
		public bool AllowOfflineEdit
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AllowOfflineEdit;
			}
			set
			{
				if (this.s3ConnectionDataSource.AllowOfflineEdit != value)
				{
					base.WillChangeValue("allowOfflineEdit");
					this.s3ConnectionDataSource.AllowOfflineEdit = value;
					base.DidChangeValue("allowOfflineEdit");
					this.OnPropertyChanged("AllowOfflineEdit");
				}
			}
		}

		/// <summary>
		/// This stored setting is separate from the read-only "supportOfflineMode" key. Nothing in
		/// this class compares the two, so this flag can be set to true while that key reads false.
		/// </summary>
		[Export("allowOfflineMode")]
		public bool AllowOfflineMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AllowOfflineMode;
			}
			set
			{
				if (this.s3ConnectionDataSource.AllowOfflineMode != value)
				{
					base.WillChangeValue("allowOfflineMode");
					this.s3ConnectionDataSource.AllowOfflineMode = value;
					base.DidChangeValue("allowOfflineMode");
					this.OnPropertyChanged("AllowOfflineMode");
				}
			}
		}

		/// <summary>
		/// This key is settable and listed in the switch. Changing it from false to true raises
		/// exactly one Cocoa change for "alwaysAskForPassword" and one PropertyChanged for
		/// "AlwaysAskForPassword".
		/// </summary>
		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AlwaysAskForPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.AlwaysAskForPassword != value)
				{
					base.WillChangeValue("alwaysAskForPassword");
					this.s3ConnectionDataSource.AlwaysAskForPassword = value;
					base.DidChangeValue("alwaysAskForPassword");
					this.OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}

		/// <summary>
		/// The value is fetched from the data source on every read and nothing here caches it, so
		/// two reads can differ if the data source changes between them.
		/// </summary>
		[Export("attachmentHistorySupported")]
		public bool AttachmentHistorySupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AttachmentHistorySupported;
			}
		}

		[Export("authAnvilHost")]
		public string AuthAnvilHost
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.AuthAnvilHost == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.AuthAnvilHost;
			}
			set
			{
				// String != compares ordinally and is case-sensitive. For example, with "host-a"
				// stored, setting "Host-A" counts as a change and notifies.
				if (this.s3ConnectionDataSource.AuthAnvilHost != value)
				{
					base.WillChangeValue("authAnvilHost");
					this.s3ConnectionDataSource.AuthAnvilHost = value;
					base.DidChangeValue("authAnvilHost");
					this.OnPropertyChanged("AuthAnvilHost");
				}
			}
		}

		[Export("authAnvilSiteId")]
		public string AuthAnvilSiteId
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.AuthAnvilSiteId == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.AuthAnvilSiteId;
			}
			set
			{
				if (this.s3ConnectionDataSource.AuthAnvilSiteId != value)
				{
					base.WillChangeValue("authAnvilSiteId");
					this.s3ConnectionDataSource.AuthAnvilSiteId = value;
					base.DidChangeValue("authAnvilSiteId");
					this.OnPropertyChanged("AuthAnvilSiteId");
				}
			}
		}

		/// <summary>
		/// This class applies no rule between this flag and the next one. Each is read on its own,
		/// and both may read true at once.
		/// </summary>
		[Export("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AuthenticationWithActiveDirectory;
			}
		}

		[Export("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AuthenticationWithAzureAD;
			}
		}

		/// <summary>
		/// This is a settable flag. Its value is stored as given; nothing here starts or stops any
		/// reachability check when it changes.
		/// </summary>
		[Export("autoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AutoDetectServerReachability;
			}
			set
			{
				if (this.s3ConnectionDataSource.AutoDetectServerReachability != value)
				{
					base.WillChangeValue("autoDetectServerReachability");
					this.s3ConnectionDataSource.AutoDetectServerReachability = value;
					base.DidChangeValue("autoDetectServerReachability");
					this.OnPropertyChanged("AutoDetectServerReachability");
				}
			}
		}

		/// <summary>
		/// Storing true here does not change "isOffline", which moves only through its own setter.
		/// </summary>
		[Export("autoGoOffline")]
		public bool AutoGoOffline
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.AutoGoOffline;
			}
			set
			{
				if (this.s3ConnectionDataSource.AutoGoOffline != value)
				{
					base.WillChangeValue("autoGoOffline");
					this.s3ConnectionDataSource.AutoGoOffline = value;
					base.DidChangeValue("autoGoOffline");
					this.OnPropertyChanged("AutoGoOffline");
				}
			}
		}

		/// <summary>
		/// For example, with 0 stored, setting 15 announces "autoRefreshInterval" and then raises
		/// PropertyChanged "AutoRefreshInterval". Setting 15 again posts nothing.
		/// </summary>
		[Export("autoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get
			{
				// A missing data source reads as 0, which cannot be told apart from a stored 0.
				if (this.s3ConnectionDataSource == null)
				{
					return 0;
				}
				return this.s3ConnectionDataSource.AutoRefreshInterval;
			}
			set
			{
				// There is no range check: zero, negative or any other int is passed to the data
				// source unchanged and announced like any other change.
				if (this.s3ConnectionDataSource.AutoRefreshInterval != value)
				{
					base.WillChangeValue("autoRefreshInterval");
					this.s3ConnectionDataSource.AutoRefreshInterval = value;
					base.DidChangeValue("autoRefreshInterval");
					this.OnPropertyChanged("AutoRefreshInterval");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. It is stored apart from the backup directory, file name and
		/// master key, and setting it checks none of them.
		/// </summary>
		[Export("backupConfirmed")]
		public bool BackupConfirmed
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.BackupConfirmed;
			}
			set
			{
				if (this.s3ConnectionDataSource.BackupConfirmed != value)
				{
					base.WillChangeValue("backupConfirmed");
					this.s3ConnectionDataSource.BackupConfirmed = value;
					base.DidChangeValue("backupConfirmed");
					this.OnPropertyChanged("BackupConfirmed");
				}
			}
		}

		/// <summary>
		/// The text is stored without trimming or path checks. For example, "docs/" and "docs" are
		/// different values, and switching between them notifies.
		/// </summary>
		[Export("backupDirectory")]
		public string BackupDirectory
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BackupDirectory == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BackupDirectory;
			}
			set
			{
				if (this.s3ConnectionDataSource.BackupDirectory != value)
				{
					base.WillChangeValue("backupDirectory");
					this.s3ConnectionDataSource.BackupDirectory = value;
					base.DidChangeValue("backupDirectory");
					this.OnPropertyChanged("BackupDirectory");
				}
			}
		}

		/// <summary>
		/// This key is read-only even though the backup directory, file name and confirmation are
		/// settable. Setting those posts nothing for "backupEnabled", so a binding on this key
		/// refreshes only when it reads again.
		/// </summary>
		[Export("backupEnabled")]
		public bool BackupEnabled
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.BackupEnabled;
			}
		}

		/// <summary>
		/// Any text is accepted, including "" and names without an extension. Only a change in the
		/// exact text notifies.
		/// </summary>
		[Export("backupFileName")]
		public string BackupFileName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BackupFileName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BackupFileName;
			}
			set
			{
				if (this.s3ConnectionDataSource.BackupFileName != value)
				{
					base.WillChangeValue("backupFileName");
					this.s3ConnectionDataSource.BackupFileName = value;
					base.DidChangeValue("backupFileName");
					this.OnPropertyChanged("BackupFileName");
				}
			}
		}

		/// <summary>
		/// This key and "safeBackupMasterkey" are written by separate setters. A change to one
		/// posts nothing for the other.
		/// </summary>
		[Export("backupMasterkey")]
		public string BackupMasterkey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BackupMasterkey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BackupMasterkey;
			}
			set
			{
				if (this.s3ConnectionDataSource.BackupMasterkey != value)
				{
					base.WillChangeValue("backupMasterkey");
					this.s3ConnectionDataSource.BackupMasterkey = value;
					base.DidChangeValue("backupMasterkey");
					this.OnPropertyChanged("BackupMasterkey");
				}
			}
		}

		/// <summary>
		/// This is one of four settable VPN text keys. Each setter stores and announces its own
		/// value only, so they can be filled in any order.
		/// </summary>
		[Export("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BeforeConnectVPNDomain == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BeforeConnectVPNDomain;
			}
			set
			{
				if (this.s3ConnectionDataSource.BeforeConnectVPNDomain != value)
				{
					base.WillChangeValue("beforeConnectVPNDomain");
					this.s3ConnectionDataSource.BeforeConnectVPNDomain = value;
					base.DidChangeValue("beforeConnectVPNDomain");
					this.OnPropertyChanged("BeforeConnectVPNDomain");
				}
			}
		}

		/// <summary>
		/// The file name is stored as given. This class never checks that the file exists.
		/// </summary>
		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BeforeConnectVPNFileName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BeforeConnectVPNFileName;
			}
			set
			{
				if (this.s3ConnectionDataSource.BeforeConnectVPNFileName != value)
				{
					base.WillChangeValue("beforeConnectVPNFileName");
					this.s3ConnectionDataSource.BeforeConnectVPNFileName = value;
					base.DidChangeValue("beforeConnectVPNFileName");
					this.OnPropertyChanged("BeforeConnectVPNFileName");
				}
			}
		}

		/// <summary>
		/// Only this flag is stored. Flipping it does not clear or keep the VPN username, password
		/// or domain; those change only through their own setters.
		/// </summary>
		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.BeforeConnectVPNOverrideCredentials;
			}
			set
			{
				if (this.s3ConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
				{
					base.WillChangeValue("beforeConnectVPNOverrideCredentials");
					this.s3ConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					base.DidChangeValue("beforeConnectVPNOverrideCredentials");
					this.OnPropertyChanged("BeforeConnectVPNOverrideCredentials");
				}
			}
		}

		/// <summary>
		/// The plain key and "safeBeforeConnectVPNPassword" are separate values with separate
		/// notifications. Setting one leaves a binding on the other unrefreshed.
		/// </summary>
		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BeforeConnectVPNPassword == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BeforeConnectVPNPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.BeforeConnectVPNPassword != value)
				{
					base.WillChangeValue("beforeConnectVPNPassword");
					this.s3ConnectionDataSource.BeforeConnectVPNPassword = value;
					base.DidChangeValue("beforeConnectVPNPassword");
					this.OnPropertyChanged("BeforeConnectVPNPassword");
				}
			}
		}

		/// <summary>
		/// This is settable text. An unset username reads as "" on an existing data source and as
		/// null when none is wrapped.
		/// </summary>
		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BeforeConnectVPNUsername == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BeforeConnectVPNUsername;
			}
			set
			{
				if (this.s3ConnectionDataSource.BeforeConnectVPNUsername != value)
				{
					base.WillChangeValue("beforeConnectVPNUsername");
					this.s3ConnectionDataSource.BeforeConnectVPNUsername = value;
					base.DidChangeValue("beforeConnectVPNUsername");
					this.OnPropertyChanged("BeforeConnectVPNUsername");
				}
			}
		}

		/// <summary>
		/// For example, with "backups" stored, setting "Backups" is a change under the ordinal
		/// comparison and notifies, and the next read returns "Backups".
		/// </summary>
		[Export("bucketName")]
		public string BucketName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.BucketName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.BucketName;
			}
			set
			{
				if (this.s3ConnectionDataSource.BucketName != value)
				{
					base.WillChangeValue("bucketName");
					this.s3ConnectionDataSource.BucketName = value;
					base.DidChangeValue("bucketName");
					this.OnPropertyChanged("BucketName");
				}
			}
		}

		/// <summary>
		/// This key is read-only and distinct from the settable "allowOfflineCaching". Setting that
		/// flag posts nothing for "cachingEnabled".
		/// </summary>
		[Export("cachingEnabled")]
		public bool CachingEnabled
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.CachingEnabled;
			}
		}

		/// <summary>
		/// This is settable text. The model does not derive it from, or compare it with, the data
		/// source ID or the "dBID" key.
		/// </summary>
		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.ConnectionCacheID == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.ConnectionCacheID;
			}
			set
			{
				if (this.s3ConnectionDataSource.ConnectionCacheID != value)
				{
					base.WillChangeValue("connectionCacheID");
					this.s3ConnectionDataSource.ConnectionCacheID = value;
					base.DidChangeValue("connectionCacheID");
					this.OnPropertyChanged("ConnectionCacheID");
				}
			}
		}

		/// <summary>
		/// This key is read-only. A stored 0 and a missing data source both read 0, so a binding
		/// cannot tell them apart.
		/// </summary>
		[Export("databaseVersion")]
		public int DatabaseVersion
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return 0;
				}
				return this.s3ConnectionDataSource.DatabaseVersion;
			}
		}

		/// <summary>
		/// The exported key is spelt "dBID", with a lower-case d then an upper-case B. Bindings
		/// must use that exact spelling, while PropertyChanged reports "DBID".
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DBID == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DBID;
			}
			set
			{
				if (this.s3ConnectionDataSource.DBID != value)
				{
					base.WillChangeValue("dBID");
					this.s3ConnectionDataSource.DBID = value;
					base.DidChangeValue("dBID");
					this.OnPropertyChanged("DBID");
				}
			}
		}

		/// <summary>
		/// This is a read-only string. An unset value reads as "" and a missing data source as
		/// null, so only the null result shows that nothing is wrapped.
		/// </summary>
		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DefaultPrivateVaultSecurityProvider == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DefaultPrivateVaultSecurityProvider;
			}
		}

		/// <summary>
		/// This is a read-only flag with no setter in this class. A binding picks up a new value
		/// only by reading the key again.
		/// </summary>
		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.DefaultSettingsRequired;
			}
		}

		/// <summary>
		/// NSObject already has a Description property, hence the different C# name. Exporting the
		/// "description" selector replaces the object's Objective-C description, so printing this
		/// object on the native side shows the data source description. It shows an empty string
		/// when the description is unset, and null when no data source is wrapped. There is no
		/// setter, so changes are never announced.
		/// </summary>
		[Export("description")]
		public string S3ConnectionDataSourceDescription
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.Description == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.Description;
			}
		}

		/// <summary>
		/// This flag is stored apart from "lockUICode". This class does not clear the code when the
		/// flag is set, nor the flag when the code changes.
		/// </summary>
		[Export("disableLock")]
		public bool DisableLock
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.DisableLock;
			}
			set
			{
				if (this.s3ConnectionDataSource.DisableLock != value)
				{
					base.WillChangeValue("disableLock");
					this.s3ConnectionDataSource.DisableLock = value;
					base.DidChangeValue("disableLock");
					this.OnPropertyChanged("DisableLock");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. Nothing in this model checks it, and the password keys can
		/// still be read through their getters whatever its value.
		/// </summary>
		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.DisableRevealPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.DisableRevealPassword != value)
				{
					base.WillChangeValue("disableRevealPassword");
					this.s3ConnectionDataSource.DisableRevealPassword = value;
					base.DidChangeValue("disableRevealPassword");
					this.OnPropertyChanged("DisableRevealPassword");
				}
			}
		}

		/// <summary>
		/// This key is read-only. Setting "name" announces only "name", so if the data source
		/// builds this value from the name, a binding on "displayName" is not told.
		/// </summary>
		[Export("displayName")]
		public string DisplayName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DisplayName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DisplayName;
			}
		}

		/// <summary>
		/// This is read-only text fetched fresh on every read. It is never announced by this class,
		/// so a bound label refreshes only when it reads again.
		/// </summary>
		[Export("displayText")]
		public string DisplayText
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DisplayText == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DisplayText;
			}
		}

		/// <summary>
		/// This is settable text under the short key "duo". The PropertyChanged name "Duo" differs
		/// only in its first letter.
		/// </summary>
		[Export("duo")]
		public string Duo
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.Duo == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.Duo;
			}
			set
			{
				if (this.s3ConnectionDataSource.Duo != value)
				{
					base.WillChangeValue("duo");
					this.s3ConnectionDataSource.Duo = value;
					base.DidChangeValue("duo");
					this.OnPropertyChanged("Duo");
				}
			}
		}

		/// <summary>
		/// The host name is stored as typed. No format check is made, so "" or any text is accepted
		/// and announced if it differs.
		/// </summary>
		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DuoApiHostname == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DuoApiHostname;
			}
			set
			{
				if (this.s3ConnectionDataSource.DuoApiHostname != value)
				{
					base.WillChangeValue("duoApiHostname");
					this.s3ConnectionDataSource.DuoApiHostname = value;
					base.DidChangeValue("duoApiHostname");
					this.OnPropertyChanged("DuoApiHostname");
				}
			}
		}

		/// <summary>
		/// This key and "safeDuoIntegrationKey" are stored and announced separately. Setting one
		/// posts nothing for the other.
		/// </summary>
		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DuoIntegrationKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DuoIntegrationKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.DuoIntegrationKey != value)
				{
					base.WillChangeValue("duoIntegrationKey");
					this.s3ConnectionDataSource.DuoIntegrationKey = value;
					base.DidChangeValue("duoIntegrationKey");
					this.OnPropertyChanged("DuoIntegrationKey");
				}
			}
		}

		/// <summary>
		/// This key and "safeDuoSecretKey" are separate values. Each setter announces only its own
		/// key.
		/// </summary>
		[Export("duoSecretKey")]
		public string DuoSecretKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DuoSecretKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DuoSecretKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.DuoSecretKey != value)
				{
					base.WillChangeValue("duoSecretKey");
					this.s3ConnectionDataSource.DuoSecretKey = value;
					base.DidChangeValue("duoSecretKey");
					this.OnPropertyChanged("DuoSecretKey");
				}
			}
		}

		/// <summary>
		/// This is settable text. A change here posts nothing for "hasTwoFactorConfigured", which
		/// is read-only in this class.
		/// </summary>
		[Export("duoUsername")]
		public string DuoUsername
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.DuoUsername == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.DuoUsername;
			}
			set
			{
				if (this.s3ConnectionDataSource.DuoUsername != value)
				{
					base.WillChangeValue("duoUsername");
					this.s3ConnectionDataSource.DuoUsername = value;
					base.DidChangeValue("duoUsername");
					this.OnPropertyChanged("DuoUsername");
				}
			}
		}

		/// <summary>
		/// This is a read-only flag. This class never applies it to any other key it exposes.
		/// </summary>
		[Export("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.ForceSecureFieldsWhenAvailable;
			}
		}

		/// <summary>
		/// This is settable text. Setting the same text again posts nothing; only a different
		/// string, compared ordinally, is announced.
		/// </summary>
		[Export("googleAuthenticator")]
		public string GoogleAuthenticator
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.GoogleAuthenticator == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.GoogleAuthenticator;
			}
			set
			{
				if (this.s3ConnectionDataSource.GoogleAuthenticator != value)
				{
					base.WillChangeValue("googleAuthenticator");
					this.s3ConnectionDataSource.GoogleAuthenticator = value;
					base.DidChangeValue("googleAuthenticator");
					this.OnPropertyChanged("GoogleAuthenticator");
				}
			}
		}

		/// <summary>
		/// This is a settable flag stored apart from the read-only "supportMasterKey". Setting it
		/// true does not require that key to be true.
		/// </summary>
		[Export("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.HasPromptedForMasterKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.HasPromptedForMasterKey != value)
				{
					base.WillChangeValue("hasPromptedForMasterKey");
					this.s3ConnectionDataSource.HasPromptedForMasterKey = value;
					base.DidChangeValue("hasPromptedForMasterKey");
					this.OnPropertyChanged("HasPromptedForMasterKey");
				}
			}
		}

		/// <summary>
		/// This key is read-only. Setting the "duo", "googleAuthenticator" or "yubikey" strings
		/// through this model posts nothing for "hasTwoFactorConfigured", so a binding on it keeps
		/// its old value until it reads again.
		/// </summary>
		[Export("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.HasTwoFactorConfigured;
			}
		}

		/// <summary>
		/// This is a settable flag. Setting it does not change or announce "promptForOfflineMode".
		/// </summary>
		[Export("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.HasVerifiedPromptForOfflineMode;
			}
			set
			{
				if (this.s3ConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
				{
					base.WillChangeValue("hasVerifiedPromptForOfflineMode");
					this.s3ConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					base.DidChangeValue("hasVerifiedPromptForOfflineMode");
					this.OnPropertyChanged("HasVerifiedPromptForOfflineMode");
				}
			}
		}

		/// <summary>
		/// This is a read-only flag. A missing data source reads false here, just like a data
		/// source that is not ready for access requests.
		/// </summary>
		[Export("isAccessRequestReady")]
		public bool IsAccessRequestReady
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAccessRequestReady;
			}
		}

		[Export("isAccessRequestSupported")]
		public bool IsAccessRequestSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAccessRequestSupported;
			}
		}

		/// <summary>
		/// This is a read-only flag passed straight through from the data source.
		/// </summary>
		[Export("isAdvancedDataSource")]
		public bool IsAdvancedDataSource
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAdvancedDataSource;
			}
		}

		/// <summary>
		/// This key is read-only and never announced by this class. A binding sees the state change
		/// only when it reads again.
		/// </summary>
		[Export("isAuthenticated")]
		public bool IsAuthenticated
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAuthenticated;
			}
		}

		[Export("isAuthenticateSupported")]
		public bool IsAuthenticateSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAuthenticateSupported;
			}
		}

		/// <summary>
		/// This is read-only. It is stored apart from the settable "autoRefreshInterval", so a
		/// nonzero interval can be set even while this reads false.
		/// </summary>
		[Export("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsAutoRefreshSupported;
			}
		}

		[Export("isConnectionDataSource")]
		public bool IsConnectionDataSource
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsConnectionDataSource;
			}
		}

		[Export("isCustomOffline")]
		public bool IsCustomOffline
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsCustomOffline;
			}
		}

		[Export("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsCustomOfflineModeAvailable;
			}
		}

		[Export("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDataSourceSettingsSupported;
			}
		}

		/// <summary>
		/// The flag is stored on this one data source only. This class does not clear "isDefault"
		/// on any other model, so two data sources can both read true if both are set.
		/// </summary>
		[Export("isDefault")]
		public bool IsDefault
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDefault;
			}
			set
			{
				if (this.s3ConnectionDataSource.IsDefault != value)
				{
					base.WillChangeValue("isDefault");
					this.s3ConnectionDataSource.IsDefault = value;
					base.DidChangeValue("isDefault");
					this.OnPropertyChanged("IsDefault");
				}
			}
		}

		/// <summary>
		/// This is a read-only flag passed straight through from the data source.
		/// </summary>
		[Export("isDeprecated")]
		public bool IsDeprecated
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDeprecated;
			}
		}

		[Export("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDisableSqlUserManagementSupported;
			}
		}

		/// <summary>
		/// With no data source wrapped this reads false, the same as a live one, so it cannot
		/// reveal a model built with null.
		/// </summary>
		[Export("isDisposed")]
		public bool IsDisposed
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDisposed;
			}
		}

		[Export("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsDuplicateFolderRemovalSupported;
			}
		}

		[Export("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsEnterpriseDataSource;
			}
		}

		[Export("isExpired")]
		public bool IsExpired
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsExpired;
			}
		}

		/// <summary>
		/// This is a settable flag. Setting it changes neither "isOffline" nor "isLive"; each key
		/// moves only through its own accessor.
		/// </summary>
		[Export("isGoingOnline")]
		public bool IsGoingOnline
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsGoingOnline;
			}
			set
			{
				if (this.s3ConnectionDataSource.IsGoingOnline != value)
				{
					base.WillChangeValue("isGoingOnline");
					this.s3ConnectionDataSource.IsGoingOnline = value;
					base.DidChangeValue("isGoingOnline");
					this.OnPropertyChanged("IsGoingOnline");
				}
			}
		}

		/// <summary>
		/// This key is read-only and never announced by this class, even while setters run.
		/// </summary>
		[Export("isInBatch")]
		public bool IsInBatch
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsInBatch;
			}
		}

		[Export("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsIndexRebuildSupported;
			}
		}

		[Export("isInternal")]
		public bool IsInternal
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsInternal;
			}
		}

		[Export("isLimitedMode")]
		public bool IsLimitedMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsLimitedMode;
			}
		}

		/// <summary>
		/// This is read-only. Setting "isOffline" or "isGoingOnline" posts nothing for "isLive".
		/// </summary>
		[Export("isLive")]
		public bool IsLive
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsLive;
			}
		}

		[Export("isLogged")]
		public bool IsLogged
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsLogged;
			}
		}

		[Export("isOffline")]
		public bool IsOffline
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsOffline;
			}
			// Each flag is stored and announced on its own. No setter here changes or announces
			// any other key, so related offline flags read through this model can disagree until
			// each one is set.
			set
			{
				if (this.s3ConnectionDataSource.IsOffline != value)
				{
					base.WillChangeValue("isOffline");
					this.s3ConnectionDataSource.IsOffline = value;
					base.DidChangeValue("isOffline");
					this.OnPropertyChanged("IsOffline");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. Clearing it only stores false and announces the key; no cache
		/// work runs here.
		/// </summary>
		[Export("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsOfflineCacheDirty;
			}
			set
			{
				if (this.s3ConnectionDataSource.IsOfflineCacheDirty != value)
				{
					base.WillChangeValue("isOfflineCacheDirty");
					this.s3ConnectionDataSource.IsOfflineCacheDirty = value;
					base.DidChangeValue("isOfflineCacheDirty");
					this.OnPropertyChanged("IsOfflineCacheDirty");
				}
			}
		}

		/// <summary>
		/// This is a settable flag with the same compare, notify and store order as every other
		/// setter.
		/// </summary>
		[Export("isOfflineInitialized")]
		public bool IsOfflineInitialized
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsOfflineInitialized;
			}
			set
			{
				if (this.s3ConnectionDataSource.IsOfflineInitialized != value)
				{
					base.WillChangeValue("isOfflineInitialized");
					this.s3ConnectionDataSource.IsOfflineInitialized = value;
					base.DidChangeValue("isOfflineInitialized");
					this.OnPropertyChanged("IsOfflineInitialized");
				}
			}
		}

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsPrivateVaultFavoritesSupported;
			}
		}

		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsPrivateVaultMigrationSupported;
			}
		}

		[Export("isReadOnly")]
		public bool IsReadOnly
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsReadOnly;
			}
			set
			{
				// This setter only stores and announces the flag. Nothing in this class checks it,
				// and every other setter still writes whatever its value.
				if (this.s3ConnectionDataSource.IsReadOnly != value)
				{
					base.WillChangeValue("isReadOnly");
					this.s3ConnectionDataSource.IsReadOnly = value;
					base.DidChangeValue("isReadOnly");
					this.OnPropertyChanged("IsReadOnly");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. For example, setting true twice in a row posts one notification
		/// pair and one PropertyChanged, not two.
		/// </summary>
		[Export("isReady")]
		public bool IsReady
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsReady;
			}
			set
			{
				if (this.s3ConnectionDataSource.IsReady != value)
				{
					base.WillChangeValue("isReady");
					this.s3ConnectionDataSource.IsReady = value;
					base.DidChangeValue("isReady");
					this.OnPropertyChanged("IsReady");
				}
			}
		}

		/// <summary>
		/// This is a read-only flag passed straight through from the data source.
		/// </summary>
		[Export("isSecuritySupported")]
		public bool IsSecuritySupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsSecuritySupported;
			}
		}

		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsServerBackupSupported;
			}
		}

		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsTwoFactorAvailable;
			}
		}

		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.IsTwoFactorLocked;
			}
		}

		/// <summary>
		/// This is settable text. For example, with null stored, setting "key1" announces
		/// "keyName", and later reads return "key1".
		/// </summary>
		[Export("keyName")]
		public string KeyName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.KeyName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.KeyName;
			}
			set
			{
				if (this.s3ConnectionDataSource.KeyName != value)
				{
					base.WillChangeValue("keyName");
					this.s3ConnectionDataSource.KeyName = value;
					base.DidChangeValue("keyName");
					this.OnPropertyChanged("KeyName");
				}
			}
		}

		/// <summary>
		/// Because equal text is skipped, setting the same message twice posts only once, so an
		/// observer cannot count repeats through this key.
		/// </summary>
		[Export("lastSystemMessage")]
		public string LastSystemMessage
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.LastSystemMessage == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.LastSystemMessage;
			}
			set
			{
				if (this.s3ConnectionDataSource.LastSystemMessage != value)
				{
					base.WillChangeValue("lastSystemMessage");
					this.s3ConnectionDataSource.LastSystemMessage = value;
					base.DidChangeValue("lastSystemMessage");
					this.OnPropertyChanged("LastSystemMessage");
				}
			}
		}

		/// <summary>
		/// This is settable text. An unset code reads as "", the same as a code set to "", so a
		/// binding cannot tell those two apart.
		/// </summary>
		[Export("lockUICode")]
		public string LockUICode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.LockUICode == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.LockUICode;
			}
			set
			{
				if (this.s3ConnectionDataSource.LockUICode != value)
				{
					base.WillChangeValue("lockUICode");
					this.s3ConnectionDataSource.LockUICode = value;
					base.DidChangeValue("lockUICode");
					this.OnPropertyChanged("LockUICode");
				}
			}
		}

		/// <summary>
		/// This key is read-only and separate from the settable master key password keys. Setting
		/// those posts nothing here.
		/// </summary>
		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.MasterPasswordEnabled;
			}
		}

		[Export("mustFetchBadges")]
		public bool MustFetchBadges
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.MustFetchBadges;
			}
		}

		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.MustResolveSensitiveProperties;
			}
		}

		/// <summary>
		/// Setting "name" announces only "name". Bindings on "displayName" or "nameID" are not
		/// told, whatever the data source derives from it.
		/// </summary>
		[Export("name")]
		public string Name
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.Name == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.Name;
			}
			set
			{
				if (this.s3ConnectionDataSource.Name != value)
				{
					base.WillChangeValue("name");
					this.s3ConnectionDataSource.Name = value;
					base.DidChangeValue("name");
					this.OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// This is a read-only string fetched fresh on each read and never announced by this class.
		/// </summary>
		[Export("nameID")]
		public string NameID
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.NameID == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.NameID;
			}
		}

		/// <summary>
		/// For example, with 3 stored, setting 4 announces "offlineVersion". There is no check that
		/// the number only grows, so setting 2 afterwards is stored and announced as well.
		/// </summary>
		[Export("offlineVersion")]
		public int OfflineVersion
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return 0;
				}
				return this.s3ConnectionDataSource.OfflineVersion;
			}
			set
			{
				if (this.s3ConnectionDataSource.OfflineVersion != value)
				{
					base.WillChangeValue("offlineVersion");
					this.s3ConnectionDataSource.OfflineVersion = value;
					base.DidChangeValue("offlineVersion");
					this.OnPropertyChanged("OfflineVersion");
				}
			}
		}

		/// <summary>
		/// This is settable text. The name is stored without checking that any data source by that
		/// name exists.
		/// </summary>
		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.OnlineBackupDataSourceName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.OnlineBackupDataSourceName;
			}
			set
			{
				if (this.s3ConnectionDataSource.OnlineBackupDataSourceName != value)
				{
					base.WillChangeValue("onlineBackupDataSourceName");
					this.s3ConnectionDataSource.OnlineBackupDataSourceName = value;
					base.DidChangeValue("onlineBackupDataSourceName");
					this.OnPropertyChanged("OnlineBackupDataSourceName");
				}
			}
		}

		/// <summary>
		/// This is settable text. The file name is stored as given, and no file is opened or
		/// created here.
		/// </summary>
		[Export("privateVaultFileName")]
		public string PrivateVaultFileName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.PrivateVaultFileName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.PrivateVaultFileName;
			}
			set
			{
				if (this.s3ConnectionDataSource.PrivateVaultFileName != value)
				{
					base.WillChangeValue("privateVaultFileName");
					this.s3ConnectionDataSource.PrivateVaultFileName = value;
					base.DidChangeValue("privateVaultFileName");
					this.OnPropertyChanged("PrivateVaultFileName");
				}
			}
		}

		/// <summary>
		/// This key and "safePrivateVaultMasterKeyPassword" are set and announced separately. A
		/// binding on one is not refreshed by a change to the other.
		/// </summary>
		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.PrivateVaultMasterKeyPassword == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.PrivateVaultMasterKeyPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.PrivateVaultMasterKeyPassword != value)
				{
					base.WillChangeValue("privateVaultMasterKeyPassword");
					this.s3ConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					base.DidChangeValue("privateVaultMasterKeyPassword");
					this.OnPropertyChanged("PrivateVaultMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// This key is read-only. Setting the private vault file name or password keys posts
		/// nothing for "privateVaultMode".
		/// </summary>
		[Export("privateVaultMode")]
		public bool PrivateVaultMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.PrivateVaultMode;
			}
		}

		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.PrivateVaultPromptForMasterKeyPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
				{
					base.WillChangeValue("privateVaultPromptForMasterKeyPassword");
					this.s3ConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					base.DidChangeValue("privateVaultPromptForMasterKeyPassword");
					this.OnPropertyChanged("PrivateVaultPromptForMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. Setting it leaves "hasVerifiedPromptForOfflineMode" unchanged
		/// and unannounced.
		/// </summary>
		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.PromptForOfflineMode;
			}
			set
			{
				if (this.s3ConnectionDataSource.PromptForOfflineMode != value)
				{
					base.WillChangeValue("promptForOfflineMode");
					this.s3ConnectionDataSource.PromptForOfflineMode = value;
					base.DidChangeValue("promptForOfflineMode");
					this.OnPropertyChanged("PromptForOfflineMode");
				}
			}
		}

		/// <summary>
		/// This is a settable flag. Only the stored value changes; nothing here checks whether any
		/// hardware is present.
		/// </summary>
		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.ProtectWithFingerprint;
			}
			set
			{
				if (this.s3ConnectionDataSource.ProtectWithFingerprint != value)
				{
					base.WillChangeValue("protectWithFingerprint");
					this.s3ConnectionDataSource.ProtectWithFingerprint = value;
					base.DidChangeValue("protectWithFingerprint");
					this.OnPropertyChanged("ProtectWithFingerprint");
				}
			}
		}

		/// <summary>
		/// This is settable text, compared ordinally before it is stored.
		/// </summary>
		[Export("repositoryID")]
		public string RepositoryID
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.RepositoryID == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.RepositoryID;
			}
			set
			{
				if (this.s3ConnectionDataSource.RepositoryID != value)
				{
					base.WillChangeValue("repositoryID");
					this.s3ConnectionDataSource.RepositoryID = value;
					base.DidChangeValue("repositoryID");
					this.OnPropertyChanged("RepositoryID");
				}
			}
		}

		/// <summary>
		/// This is the counterpart of "backupMasterkey". Its setter posts notifications only for
		/// "safeBackupMasterkey".
		/// </summary>
		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafeBackupMasterkey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafeBackupMasterkey;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafeBackupMasterkey != value)
				{
					base.WillChangeValue("safeBackupMasterkey");
					this.s3ConnectionDataSource.SafeBackupMasterkey = value;
					base.DidChangeValue("safeBackupMasterkey");
					this.OnPropertyChanged("SafeBackupMasterkey");
				}
			}
		}

		/// <summary>
		/// This is the counterpart of "beforeConnectVPNPassword". Setting it posts nothing for the
		/// plain key.
		/// </summary>
		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafeBeforeConnectVPNPassword == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafeBeforeConnectVPNPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafeBeforeConnectVPNPassword != value)
				{
					base.WillChangeValue("safeBeforeConnectVPNPassword");
					this.s3ConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					base.DidChangeValue("safeBeforeConnectVPNPassword");
					this.OnPropertyChanged("SafeBeforeConnectVPNPassword");
				}
			}
		}

		/// <summary>
		/// This is the counterpart of "duoIntegrationKey". Each of the two keys is announced only
		/// by its own setter.
		/// </summary>
		[Export("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafeDuoIntegrationKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafeDuoIntegrationKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafeDuoIntegrationKey != value)
				{
					base.WillChangeValue("safeDuoIntegrationKey");
					this.s3ConnectionDataSource.SafeDuoIntegrationKey = value;
					base.DidChangeValue("safeDuoIntegrationKey");
					this.OnPropertyChanged("SafeDuoIntegrationKey");
				}
			}
		}

		/// <summary>
		/// This is the counterpart of "duoSecretKey". Setting this one leaves the plain key
		/// unchanged and unannounced.
		/// </summary>
		[Export("safeDuoSecretKey")]
		public string SafeDuoSecretKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafeDuoSecretKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafeDuoSecretKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafeDuoSecretKey != value)
				{
					base.WillChangeValue("safeDuoSecretKey");
					this.s3ConnectionDataSource.SafeDuoSecretKey = value;
					base.DidChangeValue("safeDuoSecretKey");
					this.OnPropertyChanged("SafeDuoSecretKey");
				}
			}
		}

		/// <summary>
		/// This is the counterpart of "privateVaultMasterKeyPassword". Its setter posts only
		/// "safePrivateVaultMasterKeyPassword".
		/// </summary>
		[Export("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafePrivateVaultMasterKeyPassword == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafePrivateVaultMasterKeyPassword;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
				{
					base.WillChangeValue("safePrivateVaultMasterKeyPassword");
					this.s3ConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					base.DidChangeValue("safePrivateVaultMasterKeyPassword");
					this.OnPropertyChanged("SafePrivateVaultMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// This key and "secretAccessKey" have separate setters and separate notifications. Setting
		/// one announces only its own key, so a binding on the other key is not refreshed by that
		/// change.
		/// </summary>
		[Export("safeSecretAccessKey")]
		public string SafeSecretAccessKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SafeSecretAccessKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SafeSecretAccessKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.SafeSecretAccessKey != value)
				{
					base.WillChangeValue("safeSecretAccessKey");
					this.s3ConnectionDataSource.SafeSecretAccessKey = value;
					base.DidChangeValue("safeSecretAccessKey");
					this.OnPropertyChanged("SafeSecretAccessKey");
				}
			}
		}

		/// <summary>
		/// This is settable text. A change here announces only "secretAccessKey", and reads of
		/// "safeSecretAccessKey" come from their own stored value.
		/// </summary>
		[Export("secretAccessKey")]
		public string SecretAccessKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SecretAccessKey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SecretAccessKey;
			}
			set
			{
				if (this.s3ConnectionDataSource.SecretAccessKey != value)
				{
					base.WillChangeValue("secretAccessKey");
					this.s3ConnectionDataSource.SecretAccessKey = value;
					base.DidChangeValue("secretAccessKey");
					this.OnPropertyChanged("SecretAccessKey");
				}
			}
		}

		/// <summary>
		/// There is no URL parsing. Any string, including "" or text that is not a URL, is stored
		/// and announced if it differs.
		/// </summary>
		[Export("serviceURL")]
		public string ServiceURL
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.ServiceURL == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.ServiceURL;
			}
			set
			{
				if (this.s3ConnectionDataSource.ServiceURL != value)
				{
					base.WillChangeValue("serviceURL");
					this.s3ConnectionDataSource.ServiceURL = value;
					base.DidChangeValue("serviceURL");
					this.OnPropertyChanged("ServiceURL");
				}
			}
		}

		/// <summary>
		/// This is a read-only string. An unset value reads as "".
		/// </summary>
		[Export("subTypeValue")]
		public string SubTypeValue
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SubTypeValue == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SubTypeValue;
			}
		}

		/// <summary>
		/// This is a read-only capability flag. A missing data source reads false, the same as an
		/// unsupported feature.
		/// </summary>
		[Export("supportBackup")]
		public bool SupportBackup
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportBackup;
			}
		}

		/// <summary>
		/// This is a read-only capability flag passed straight through.
		/// </summary>
		[Export("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportDatabaseDiagnostic;
			}
		}

		[Export("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportDataSourceInfoHtml;
			}
		}

		[Export("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportDisablingDefaultTemplateEditing;
			}
		}

		[Export("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportDocumentationTabVisibility;
			}
		}

		[Export("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportDynamicRootCreation;
			}
		}

		[Export("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportEntryExpiringNotification;
			}
		}

		[Export("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportHandbookPageSummaries;
			}
		}

		/// <summary>
		/// This is read-only and stored apart from the settable offline flags, which never announce
		/// this key.
		/// </summary>
		[Export("supportIntelligentCaching")]
		public bool SupportIntelligentCaching
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportIntelligentCaching;
			}
		}

		[Export("supportLastUsageLogs")]
		public bool SupportLastUsageLogs
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportLastUsageLogs;
			}
		}

		/// <summary>
		/// This is a read-only capability flag passed straight through.
		/// </summary>
		[Export("supportLogOff")]
		public bool SupportLogOff
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportLogOff;
			}
		}

		[Export("supportMasterKey")]
		public bool SupportMasterKey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportMasterKey;
			}
		}

		[Export("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportMultiVaultSearch;
			}
		}

		/// <summary>
		/// This is read-only. The settable "allowOfflineMode" is never checked against it here.
		/// </summary>
		[Export("supportOfflineMode")]
		public bool SupportOfflineMode
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportOfflineMode;
			}
		}

		[Export("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM;
			}
		}

		[Export("supportPackDataSource")]
		public bool SupportPackDataSource
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportPackDataSource;
			}
		}

		/// <summary>
		/// This is a read-only capability flag passed straight through.
		/// </summary>
		[Export("supportPAM")]
		public bool SupportPAM
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportPAM;
			}
		}

		[Export("supportPAMApproval")]
		public bool SupportPAMApproval
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportPAMApproval;
			}
		}

		[Export("supportPingOnline")]
		public bool SupportPingOnline
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportPingOnline;
			}
		}

		[Export("supportRecordingServer")]
		public bool SupportRecordingServer
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportRecordingServer;
			}
		}

		[Export("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportRemoteCommandsThroughDataSource;
			}
		}

		[Export("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportRemoteTRPRecording;
			}
		}

		[Export("supportReports")]
		public bool SupportReports
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportReports;
			}
		}

		/// <summary>
		/// The data source holds an enumeration that this key reduces to a bool.
		/// </summary>
		[Export("supportRoamingSettings")]
		public bool SupportRoamingSettings
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				// For example, None gives false and any other member gives true, so a binding
				// learns only whether roaming is supported, not which member is set.
				return (this.s3ConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None);
			}
		}

		[Export("supportsChildGroupRename")]
		public bool SupportsChildGroupRename
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportsChildGroupRename;
			}
		}

		[Export("supportServerCacheReset")]
		public bool SupportServerCacheReset
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportServerCacheReset;
			}
		}

		[Export("supportTemplatePermissions")]
		public bool SupportTemplatePermissions
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportTemplatePermissions;
			}
		}

		[Export("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportTimeBasedAccess;
			}
		}

		[Export("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportUserTimeBasedAccess;
			}
		}

		[Export("supportValidateToken")]
		public bool SupportValidateToken
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportValidateToken;
			}
		}

		[Export("supportVirtualFolders")]
		public bool SupportVirtualFolders
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.SupportVirtualFolders;
			}
		}

		/// <summary>
		/// This is a read-only string fetched fresh on each read. An unset value reads as "".
		/// </summary>
		[Export("svgName")]
		public string SvgName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.SvgName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.SvgName;
			}
		}

		/// <summary>
		/// This is a read-only string. A missing data source gives null, not "".
		/// </summary>
		[Export("typeName")]
		public string TypeName
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.TypeName == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.TypeName;
			}
		}

		/// <summary>
		/// This is a settable flag. Nothing here resets it, so it stays true until a setter call
		/// stores false.
		/// </summary>
		[Export("userCancelled")]
		public bool UserCancelled
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return false;
				}
				return this.s3ConnectionDataSource.UserCancelled;
			}
			set
			{
				if (this.s3ConnectionDataSource.UserCancelled != value)
				{
					base.WillChangeValue("userCancelled");
					this.s3ConnectionDataSource.UserCancelled = value;
					base.DidChangeValue("userCancelled");
					this.OnPropertyChanged("UserCancelled");
				}
			}
		}

		/// <summary>
		/// The stamp is compared as plain text. For example, "2" and "02" differ, so switching
		/// between them notifies.
		/// </summary>
		[Export("versionStamp")]
		public string VersionStamp
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.VersionStamp == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.VersionStamp;
			}
			set
			{
				if (this.s3ConnectionDataSource.VersionStamp != value)
				{
					base.WillChangeValue("versionStamp");
					this.s3ConnectionDataSource.VersionStamp = value;
					base.DidChangeValue("versionStamp");
					this.OnPropertyChanged("VersionStamp");
				}
			}
		}

		/// <summary>
		/// This is settable text. A change here is not reflected in "hasTwoFactorConfigured"
		/// notifications.
		/// </summary>
		[Export("yubikey")]
		public string Yubikey
		{
			get
			{
				if (this.s3ConnectionDataSource == null)
				{
					return null;
				}
				if (this.s3ConnectionDataSource.Yubikey == null)
				{
					return string.Empty;
				}
				return this.s3ConnectionDataSource.Yubikey;
			}
			set
			{
				if (this.s3ConnectionDataSource.Yubikey != value)
				{
					base.WillChangeValue("yubikey");
					this.s3ConnectionDataSource.Yubikey = value;
					base.DidChangeValue("yubikey");
					this.OnPropertyChanged("Yubikey");
				}
			}
		}

		/// <summary>
		/// Raised after the Cocoa DidChangeValue for the same change, carrying the C# property
		/// name. Read-only properties never raise it.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// This method takes the C# property name. Passing the camelCase Cocoa key instead would
		/// make handlers that compare against property names miss the change.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// Nothing is raised when no handler is attached. Handlers run synchronously on the
			// thread that called the setter, before the setter returns.
			if (this.PropertyChanged != null)
			{
				// The sender is this model, not the wrapped data source, so a handler reading the
				// value through the model gets the getter's mapping of null to "".
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Cocoa asks this once per key to decide whether to wrap that key's setter with its own
		/// will/did change notifications. Every key in the switch below has a setter that already
		/// posts WillChangeValue and DidChangeValue by hand. Returning true for any of them would
		/// report each change to observers twice. Keys with only a getter fall to the default and
		/// keep automatic notification, although this class never posts a change for them.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// The exclusion list is checked before the switch, so it can turn off automatic
			// notification even for keys that would reach the default. A null list is skipped, and
			// the switch alone decides.
			if (S3ConnectionDataSourceModel.automaticallyNotifiesObserversForKeyExclusion != null && Enumerable.Contains(S3ConnectionDataSourceModel.automaticallyNotifiesObserversForKeyExclusion, key))
			{
				// An excluded key gets false here even if it is read-only and absent from the
				// switch, so no automatic notification is posted for it.
				return false;
			}
			// This list must match the exported keys that have setters, spelt exactly as in their
			// Export attributes ("dBID", not "DBID"). A settable key left out of it gets duplicate
			// notifications. A key kept in it whose setter stops calling WillChangeValue and
			// DidChangeValue gets no notification at all.
			switch (key)
			{
				// This first case begins the run of settable keys that all fall through to the
				// single return false.
				case "accessKeyId":
				case "allowOfflineCaching":
				case "allowOfflineEdit":
				case "allowOfflineMode":
				case "alwaysAskForPassword":
				case "authAnvilHost":
				case "authAnvilSiteId":
				case "autoDetectServerReachability":
				case "autoGoOffline":
				// This is the only int key in the list with a setter besides "offlineVersion"; the
				// same false result applies whatever the property type.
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
				case "bucketName":
				case "connectionCacheID":
				// This case must match the Export spelling exactly, because the key arrives here
				// as the native string, and C# string matching in a switch is case-sensitive.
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
				case "isOffline":
				case "isOfflineCacheDirty":
				case "isOfflineInitialized":
				case "isReadOnly":
				case "isReady":
				case "keyName":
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
				case "safeBackupMasterkey":
				case "safeBeforeConnectVPNPassword":
				case "safeDuoIntegrationKey":
				case "safeDuoSecretKey":
				case "safePrivateVaultMasterKeyPassword":
				case "safeSecretAccessKey":
				// Both "secretAccessKey" and "safeSecretAccessKey" appear in the list, since each
				// has its own hand-written setter notifications.
				case "secretAccessKey":
				case "serviceURL":
				case "userCancelled":
				case "versionStamp":
				case "yubikey":
					// A false result means Cocoa posts nothing of its own when this key's setter
					// runs, so observers rely on the setter's own WillChangeValue and
					// DidChangeValue calls.
					return false;
				// Read-only keys and any key this class does not export, including those NSObject
				// inherits, keep automatic notification.
				default:
					// A true result leaves notification to Cocoa. For the read-only keys here, no
					// setter exists for it to wrap.
					return true;
			}
		}
	}
}
