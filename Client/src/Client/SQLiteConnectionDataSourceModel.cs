/*
 * Adapts one wrapped connection data-source object for Objective-C key-value coding and key-value
 * observing, so native bindings can read and edit its settings by string key. Every exported
 * property forwards to the single wrapped field. Getters fall back to null, an empty string, zero
 * or false, and most setters that change a value send WillChangeValue, assign, send
 * DidChangeValue, then raise the managed PropertyChanged event with the same key. The static
 * AutomaticallyNotifiesObserversForKey answers false for each key that has a setter, so key-value
 * observing does not add its own automatic notifications on top of the manual ones. Read-only keys
 * fall through to true.
 */
using System;

using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using System.Linq;

namespace Client
{
	namespace Scaffolds
	{
		/// <summary>
		/// Serves two kinds of caller with one instance. Managed code can take the wrapped object
		/// from DataSource or SQLiteConnectionDataSource, while native code goes through the
		/// exported keys. Apart from the PropertyChanged subscribers, its only state is the
		/// reference to the wrapped object: every value shown is read from that object and every
		/// write goes to it.
		/// </summary>
		public class SQLiteConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
		{
			/// <summary>
			/// The wrapped object that every exported property reads and writes. Only the
			/// constructors assign it and nothing replaces it afterwards, so the object passed in
			/// stays the live backing store. Because it is held by reference, a change made through
			/// this model is visible to any other code holding the same object.
			/// </summary>
			private SQLiteConnectionDataSource sQLiteConnectionDataSource;

			/// <summary>
			/// Native-handle constructor, the form the runtime uses when it builds a managed peer
			/// for an existing native object. No wrapped object can be passed this way, so it
			/// creates a default one, and a model made by this path never starts with a null field.
			/// </summary>
			public SQLiteConnectionDataSourceModel(IntPtr handle) : base(handle) {
				// Created here rather than left null, so that setters, ID, sessionCaching and
				// backupConnectionType, which read the field without a null check, have an object
				// to use.
				sQLiteConnectionDataSource = new SQLiteConnectionDataSource();

			}


			/// <summary>
			/// Wraps an existing object without copying it. The argument may be null: the guarded
			/// getters then return null, false or zero, while DataSource and
			/// SQLiteConnectionDataSource return null.
			/// </summary>
			public SQLiteConnectionDataSourceModel(SQLiteConnectionDataSource sQLiteConnectionDataSource)
			{
				// The caller keeps sharing this object, so edits made through the model land in
				// the caller's instance as well.
				this.sQLiteConnectionDataSource = sQLiteConnectionDataSource;

			}

			/// <summary>
			/// Managed change notification, raised after each write that passes a setter's equality
			/// test. The argument carries the exported key, such as advancedParameters, not the C#
			/// name AdvancedParameters, so listeners must match on the lower-camel-case key. The
			/// sessionCaching and backupConnectionType setters never raise it.
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Raises PropertyChanged for one key and does nothing when no handler is attached.
			/// Setters that compare before writing call it last, after the native DidChangeValue,
			/// so managed listeners that read the property see the updated value.
			/// </summary>
			protected void OnPropertyChanged(string name)
			{
				// Copying the delegate to a local first means that a handler removed on another
				// thread between the null test and the call cannot leave a null delegate to be
				// invoked.
				var changed = PropertyChanged;
				if (changed != null)
					changed(this, new PropertyChangedEventArgs(name));
			}

			/// <summary>
			/// The string in Export is the key that native bindings use. The same literal is
			/// repeated in WillChangeValue, DidChangeValue, OnPropertyChanged and both notification
			/// lists below, so renaming a key means changing every copy, or observers stop getting
			/// its notifications.
			/// </summary>
			[Export("advancedParameters")]
			public string AdvancedParameters
			{
				get
				{
					// Two different empty results exist. With no wrapped object the getter returns
					// null, while a wrapped object that holds null yields an empty string. For
					// example, a model built with a null argument reads null, but a model whose
					// wrapped AdvancedParameters is null reads "".
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.AdvancedParameters ?? (string.Empty);

				}
				// Setter shape shared by most writable properties: compare, send will-change,
				// assign, send did-change, then raise PropertyChanged. Unlike the getter, it reads
				// the wrapped object with no null check, so it needs a wrapped object to be
				// present.
				set
				{
					// String != compares contents, so writing the text already stored sends no
					// notification. Null and empty count as different, though. The getter shows ""
					// for a stored null, yet writing "" over that null passes this test, stores ""
					// and notifies, even though the getter returns "" both before and after.
					if (sQLiteConnectionDataSource.AdvancedParameters != value)
					{
						// WillChangeValue must come before the assignment so that key-value
						// observers asking for the old value receive the value still stored.
						// Calling it after the assignment would report the new value as the old
						// one.
						WillChangeValue("advancedParameters");
						sQLiteConnectionDataSource.AdvancedParameters = value;
						// Closes the pair opened above. Key-value observing expects each
						// will-change call to be matched by a did-change call for the same key
						// before it delivers the notification.
						DidChangeValue("advancedParameters");
						OnPropertyChanged("advancedParameters");
					}

				}

			}

			/// <summary>
			/// Boolean properties follow the same shape. With no wrapped object the getter returns
			/// false, which observers cannot tell apart from a stored false.
			/// </summary>
			[Export("allowBetaDatabaseUpgrade")]
			public bool AllowBetaDatabaseUpgrade
			{
				get
				{
					// The false returned here with no wrapped object is a fallback, not a value
					// read from anywhere.
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowBetaDatabaseUpgrade;

				}
				set
				{
					if (sQLiteConnectionDataSource.AllowBetaDatabaseUpgrade != value)
					{
						WillChangeValue("allowBetaDatabaseUpgrade");
						sQLiteConnectionDataSource.AllowBetaDatabaseUpgrade = value;
						DidChangeValue("allowBetaDatabaseUpgrade");
						OnPropertyChanged("allowBetaDatabaseUpgrade");
					}

				}

			}

			/// <summary>
			/// Read-only key. It has no setter and appears in neither notification list, so
			/// AutomaticallyNotifiesObserversForKey returns true for it. Nothing in this class
			/// writes it, so a change made directly on the wrapped object reaches neither key-value
			/// observers nor PropertyChanged listeners through this class.
			/// </summary>
			[Export("allowCustomImageDefaultValue")]
			public bool AllowCustomImageDefaultValue
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowCustomImageDefaultValue;

				}

			}

			[Export("allowDataSourceSettingsHistory")]
			public bool AllowDataSourceSettingsHistory
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowDataSourceSettingsHistory;

				}

			}

			[Export("allowNonUpgradedDataSource")]
			public bool AllowNonUpgradedDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowNonUpgradedDataSource;

				}

			}

			/// <summary>
			/// allowOfflineCaching, allowOfflineEdit and allowOfflineMode are separate keys.
			/// Setting one sends notifications for that key only, even when the wrapped object
			/// links them.
			/// </summary>
			[Export("allowOfflineCaching")]
			public bool AllowOfflineCaching
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowOfflineCaching;

				}
				set
				{
					if (sQLiteConnectionDataSource.AllowOfflineCaching != value)
					{
						WillChangeValue("allowOfflineCaching");
						sQLiteConnectionDataSource.AllowOfflineCaching = value;
						DidChangeValue("allowOfflineCaching");
						OnPropertyChanged("allowOfflineCaching");
					}

				}

			}

			[Export("allowOfflineEdit")]
			public bool AllowOfflineEdit
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowOfflineEdit;

				}
				set
				{
					if (sQLiteConnectionDataSource.AllowOfflineEdit != value)
					{
						WillChangeValue("allowOfflineEdit");
						sQLiteConnectionDataSource.AllowOfflineEdit = value;
						DidChangeValue("allowOfflineEdit");
						OnPropertyChanged("allowOfflineEdit");
					}

				}

			}

			/// <summary>
			/// allowOfflineMode appears in the switch of AutomaticallyNotifiesObserversForKey but
			/// not in the blacklist array. It still resolves to false, because the switch returns
			/// false once the array lookup misses.
			/// </summary>
			[Export("allowOfflineMode")]
			public bool AllowOfflineMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AllowOfflineMode;

				}
				set
				{
					if (sQLiteConnectionDataSource.AllowOfflineMode != value)
					{
						WillChangeValue("allowOfflineMode");
						sQLiteConnectionDataSource.AllowOfflineMode = value;
						DidChangeValue("allowOfflineMode");
						OnPropertyChanged("allowOfflineMode");
					}

				}

			}

			[Export("alwaysAskForPassword")]
			public bool AlwaysAskForPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AlwaysAskForPassword;

				}
				set
				{
					if (sQLiteConnectionDataSource.AlwaysAskForPassword != value)
					{
						WillChangeValue("alwaysAskForPassword");
						sQLiteConnectionDataSource.AlwaysAskForPassword = value;
						DidChangeValue("alwaysAskForPassword");
						OnPropertyChanged("alwaysAskForPassword");
					}

				}

			}

			[Export("attachmentHistorySupported")]
			public bool AttachmentHistorySupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AttachmentHistorySupported;

				}

			}

			[Export("authAnvilHost")]
			public string AuthAnvilHost
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.AuthAnvilHost ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.AuthAnvilHost != value)
					{
						WillChangeValue("authAnvilHost");
						sQLiteConnectionDataSource.AuthAnvilHost = value;
						DidChangeValue("authAnvilHost");
						OnPropertyChanged("authAnvilHost");
					}

				}

			}

			[Export("authAnvilSiteId")]
			public string AuthAnvilSiteId
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.AuthAnvilSiteId ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.AuthAnvilSiteId != value)
					{
						WillChangeValue("authAnvilSiteId");
						sQLiteConnectionDataSource.AuthAnvilSiteId = value;
						DidChangeValue("authAnvilSiteId");
						OnPropertyChanged("authAnvilSiteId");
					}

				}

			}

			[Export("authenticationWithActiveDirectory")]
			public bool AuthenticationWithActiveDirectory
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AuthenticationWithActiveDirectory;

				}

			}

			[Export("authenticationWithAzureAD")]
			public bool AuthenticationWithAzureAD
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AuthenticationWithAzureAD;

				}

			}

			[Export("autoDetectServerReachability")]
			public bool AutoDetectServerReachability
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AutoDetectServerReachability;

				}
				set
				{
					if (sQLiteConnectionDataSource.AutoDetectServerReachability != value)
					{
						WillChangeValue("autoDetectServerReachability");
						sQLiteConnectionDataSource.AutoDetectServerReachability = value;
						DidChangeValue("autoDetectServerReachability");
						OnPropertyChanged("autoDetectServerReachability");
					}

				}

			}

			[Export("autoGoOffline")]
			public bool AutoGoOffline
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.AutoGoOffline;

				}
				set
				{
					if (sQLiteConnectionDataSource.AutoGoOffline != value)
					{
						WillChangeValue("autoGoOffline");
						sQLiteConnectionDataSource.AutoGoOffline = value;
						DidChangeValue("autoGoOffline");
						OnPropertyChanged("autoGoOffline");
					}

				}

			}

			/// <summary>
			/// Integer properties read 0 when there is no wrapped object, so a stored 0 and a
			/// missing object look alike to callers. The setter compares with != before writing, so
			/// assigning the current number, for example 30 over a stored 30, raises nothing.
			/// </summary>
			[Export("autoRefreshInterval")]
			public int AutoRefreshInterval
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.AutoRefreshInterval;

				}
				set
				{
					// The value is handed to the wrapped object unvalidated, so zero or negative
					// numbers are stored as given.
					if (sQLiteConnectionDataSource.AutoRefreshInterval != value)
					{
						WillChangeValue("autoRefreshInterval");
						sQLiteConnectionDataSource.AutoRefreshInterval = value;
						DidChangeValue("autoRefreshInterval");
						OnPropertyChanged("autoRefreshInterval");
					}

				}

			}

			[Export("backupConfirmed")]
			public bool BackupConfirmed
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.BackupConfirmed;

				}
				set
				{
					if (sQLiteConnectionDataSource.BackupConfirmed != value)
					{
						WillChangeValue("backupConfirmed");
						sQLiteConnectionDataSource.BackupConfirmed = value;
						DidChangeValue("backupConfirmed");
						OnPropertyChanged("backupConfirmed");
					}

				}

			}

			/// <summary>
			/// Path strings pass through untouched. This class neither expands nor checks them, and
			/// an empty string is stored as empty.
			/// </summary>
			[Export("backupDirectory")]
			public string BackupDirectory
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BackupDirectory ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BackupDirectory != value)
					{
						WillChangeValue("backupDirectory");
						sQLiteConnectionDataSource.BackupDirectory = value;
						DidChangeValue("backupDirectory");
						OnPropertyChanged("backupDirectory");
					}

				}

			}

			[Export("backupEnabled")]
			public bool BackupEnabled
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.BackupEnabled;

				}

			}

			[Export("backupFileName")]
			public string BackupFileName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BackupFileName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BackupFileName != value)
					{
						WillChangeValue("backupFileName");
						sQLiteConnectionDataSource.BackupFileName = value;
						DidChangeValue("backupFileName");
						OnPropertyChanged("backupFileName");
					}

				}

			}

			[Export("backupMasterkey")]
			public string BackupMasterkey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BackupMasterkey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BackupMasterkey != value)
					{
						WillChangeValue("backupMasterkey");
						sQLiteConnectionDataSource.BackupMasterkey = value;
						DidChangeValue("backupMasterkey");
						OnPropertyChanged("backupMasterkey");
					}

				}

			}

			/// <summary>
			/// Exposes the backup connection type to native bindings as a plain int. The C# member
			/// has no access modifier and is therefore private to managed code, but native callers
			/// still reach it through the exported key.
			/// </summary>
			[Export("backupConnectionType")]
			int backupConnectionType
			{
				get
				{

					// Unlike most getters, this read has no null check and needs a wrapped object.
					// The enum is returned as its underlying integer value.
					return (int)sQLiteConnectionDataSource.BackupConnectionType;


				}
				set
				{

					// This setter writes without comparing and raises no PropertyChanged. Every
					// assignment, even of the stored value, sends a will/did pair to key-value
					// observers, while managed listeners hear nothing.
					WillChangeValue("backupConnectionType");
					// The int is cast straight to the enum. C# accepts any integer in such a cast,
					// so a number with no named member is stored as it is, not rejected.
					sQLiteConnectionDataSource.BackupConnectionType = ((Daldevel.RemoteDesktopManager.BackupConnectionType)value);;
					DidChangeValue("backupConnectionType");

				}

			}

			[Export("beforeConnectVPNDomain")]
			public string BeforeConnectVPNDomain
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BeforeConnectVPNDomain ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BeforeConnectVPNDomain != value)
					{
						WillChangeValue("beforeConnectVPNDomain");
						sQLiteConnectionDataSource.BeforeConnectVPNDomain = value;
						DidChangeValue("beforeConnectVPNDomain");
						OnPropertyChanged("beforeConnectVPNDomain");
					}

				}

			}

			[Export("beforeConnectVPNFileName")]
			public string BeforeConnectVPNFileName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BeforeConnectVPNFileName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BeforeConnectVPNFileName != value)
					{
						WillChangeValue("beforeConnectVPNFileName");
						sQLiteConnectionDataSource.BeforeConnectVPNFileName = value;
						DidChangeValue("beforeConnectVPNFileName");
						OnPropertyChanged("beforeConnectVPNFileName");
					}

				}

			}

			[Export("beforeConnectVPNOverrideCredentials")]
			public bool BeforeConnectVPNOverrideCredentials
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.BeforeConnectVPNOverrideCredentials;

				}
				set
				{
					if (sQLiteConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
					{
						WillChangeValue("beforeConnectVPNOverrideCredentials");
						sQLiteConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
						DidChangeValue("beforeConnectVPNOverrideCredentials");
						OnPropertyChanged("beforeConnectVPNOverrideCredentials");
					}

				}

			}

			[Export("beforeConnectVPNPassword")]
			public string BeforeConnectVPNPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BeforeConnectVPNPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BeforeConnectVPNPassword != value)
					{
						WillChangeValue("beforeConnectVPNPassword");
						sQLiteConnectionDataSource.BeforeConnectVPNPassword = value;
						DidChangeValue("beforeConnectVPNPassword");
						OnPropertyChanged("beforeConnectVPNPassword");
					}

				}

			}

			[Export("beforeConnectVPNUsername")]
			public string BeforeConnectVPNUsername
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.BeforeConnectVPNUsername ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.BeforeConnectVPNUsername != value)
					{
						WillChangeValue("beforeConnectVPNUsername");
						sQLiteConnectionDataSource.BeforeConnectVPNUsername = value;
						DidChangeValue("beforeConnectVPNUsername");
						OnPropertyChanged("beforeConnectVPNUsername");
					}

				}

			}

			/// <summary>
			/// Read-only string with the same two empty results as the writable ones: null without
			/// a wrapped object, "" for a stored null.
			/// </summary>
			[Export("cacheFieldName")]
			public string CacheFieldName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.CacheFieldName ?? (string.Empty);

				}

			}

			[Export("cachingEnabled")]
			public bool CachingEnabled
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.CachingEnabled;

				}

			}

			/// <summary>
			/// Same integer pattern as autoRefreshInterval. A fallback of 0 and a stored timeout of
			/// 0 are indistinguishable to a binding.
			/// </summary>
			[Export("commandTimeout")]
			public int CommandTimeout
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.CommandTimeout;

				}
				set
				{
					if (sQLiteConnectionDataSource.CommandTimeout != value)
					{
						WillChangeValue("commandTimeout");
						sQLiteConnectionDataSource.CommandTimeout = value;
						DidChangeValue("commandTimeout");
						OnPropertyChanged("commandTimeout");
					}

				}

			}

			[Export("connectionCacheID")]
			public string ConnectionCacheID
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.ConnectionCacheID ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.ConnectionCacheID != value)
					{
						WillChangeValue("connectionCacheID");
						sQLiteConnectionDataSource.ConnectionCacheID = value;
						DidChangeValue("connectionCacheID");
						OnPropertyChanged("connectionCacheID");
					}

				}

			}

			[Export("connectionDomain")]
			public string ConnectionDomain
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.ConnectionDomain ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.ConnectionDomain != value)
					{
						WillChangeValue("connectionDomain");
						sQLiteConnectionDataSource.ConnectionDomain = value;
						DidChangeValue("connectionDomain");
						OnPropertyChanged("connectionDomain");
					}

				}

			}

			/// <summary>
			/// Read-only. The same wrapped ConnectionString is also exported under
			/// sqliteConnectionString further down, so the two keys return equal strings in every
			/// case, and neither key has a setter.
			/// </summary>
			[Export("connectionString")]
			public string ConnectionString
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.ConnectionString ?? (string.Empty);

				}

			}

			[Export("connectionUserName")]
			public string ConnectionUserName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.ConnectionUserName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.ConnectionUserName != value)
					{
						WillChangeValue("connectionUserName");
						sQLiteConnectionDataSource.ConnectionUserName = value;
						DidChangeValue("connectionUserName");
						OnPropertyChanged("connectionUserName");
					}

				}

			}

			[Export("currentLoggedUserName")]
			public string CurrentLoggedUserName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.CurrentLoggedUserName ?? (string.Empty);

				}

			}

			/// <summary>
			/// Stored as given. This class does no path handling; any expanded form comes from the
			/// wrapped object's DatabasePathExpanded, which is exported separately and read-only.
			/// </summary>
			[Export("database")]
			public string Database
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Database ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.Database != value)
					{
						WillChangeValue("database");
						sQLiteConnectionDataSource.Database = value;
						DidChangeValue("database");
						OnPropertyChanged("database");
					}

				}

			}

			[Export("databasePathExpanded")]
			public string DatabasePathExpanded
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DatabasePathExpanded ?? (string.Empty);

				}

			}

			/// <summary>
			/// Read-only version number. A result of 0 stands both for a missing wrapped object and
			/// for a stored 0.
			/// </summary>
			[Export("databaseVersion")]
			public int DatabaseVersion
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.DatabaseVersion;

				}

			}

			/// <summary>
			/// Export keys lower-case only the first letter of the C# name, so DBID becomes dBID
			/// and DBLoginPassword becomes dBLoginPassword. Bindings must use that exact case,
			/// because key-value coding and both notification lists compare keys as exact strings.
			/// </summary>
			[Export("dBID")]
			public string DBID
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DBID ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DBID != value)
					{
						WillChangeValue("dBID");
						sQLiteConnectionDataSource.DBID = value;
						DidChangeValue("dBID");
						OnPropertyChanged("dBID");
					}

				}

			}

			[Export("dBLoginPassword")]
			public string DBLoginPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DBLoginPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DBLoginPassword != value)
					{
						WillChangeValue("dBLoginPassword");
						sQLiteConnectionDataSource.DBLoginPassword = value;
						DidChangeValue("dBLoginPassword");
						OnPropertyChanged("dBLoginPassword");
					}

				}

			}

			[Export("dBLoginUserName")]
			public string DBLoginUserName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DBLoginUserName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DBLoginUserName != value)
					{
						WillChangeValue("dBLoginUserName");
						sQLiteConnectionDataSource.DBLoginUserName = value;
						DidChangeValue("dBLoginUserName");
						OnPropertyChanged("dBLoginUserName");
					}

				}

			}

			[Export("defaultPrivateVaultSecurityProvider")]
			public string DefaultPrivateVaultSecurityProvider
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DefaultPrivateVaultSecurityProvider ?? (string.Empty);

				}

			}

			[Export("defaultSettingsRequired")]
			public bool DefaultSettingsRequired
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.DefaultSettingsRequired;

				}

			}

			/// <summary>
			/// The exported key is description, while the C# name is
			/// SQLiteConnectionDataSourceDescription, which keeps it apart from the Description
			/// member NSObject already has. It forwards the wrapped object's Description, with the
			/// usual null and "" fallbacks.
			/// </summary>
			[Export("description")]
			public string SQLiteConnectionDataSourceDescription
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Description ?? (string.Empty);

				}

			}

			[Export("disableLock")]
			public bool DisableLock
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.DisableLock;

				}
				set
				{
					if (sQLiteConnectionDataSource.DisableLock != value)
					{
						WillChangeValue("disableLock");
						sQLiteConnectionDataSource.DisableLock = value;
						DidChangeValue("disableLock");
						OnPropertyChanged("disableLock");
					}

				}

			}

			[Export("disableRevealPassword")]
			public bool DisableRevealPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.DisableRevealPassword;

				}
				set
				{
					if (sQLiteConnectionDataSource.DisableRevealPassword != value)
					{
						WillChangeValue("disableRevealPassword");
						sQLiteConnectionDataSource.DisableRevealPassword = value;
						DidChangeValue("disableRevealPassword");
						OnPropertyChanged("disableRevealPassword");
					}

				}

			}

			[Export("displayName")]
			public string DisplayName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DisplayName ?? (string.Empty);

				}

			}

			[Export("displayText")]
			public string DisplayText
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DisplayText ?? (string.Empty);

				}

			}

			[Export("duo")]
			public string Duo
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Duo ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.Duo != value)
					{
						WillChangeValue("duo");
						sQLiteConnectionDataSource.Duo = value;
						DidChangeValue("duo");
						OnPropertyChanged("duo");
					}

				}

			}

			[Export("duoApiHostname")]
			public string DuoApiHostname
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DuoApiHostname ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DuoApiHostname != value)
					{
						WillChangeValue("duoApiHostname");
						sQLiteConnectionDataSource.DuoApiHostname = value;
						DidChangeValue("duoApiHostname");
						OnPropertyChanged("duoApiHostname");
					}

				}

			}

			[Export("duoIntegrationKey")]
			public string DuoIntegrationKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DuoIntegrationKey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DuoIntegrationKey != value)
					{
						WillChangeValue("duoIntegrationKey");
						sQLiteConnectionDataSource.DuoIntegrationKey = value;
						DidChangeValue("duoIntegrationKey");
						OnPropertyChanged("duoIntegrationKey");
					}

				}

			}

			[Export("duoSecretKey")]
			public string DuoSecretKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DuoSecretKey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DuoSecretKey != value)
					{
						WillChangeValue("duoSecretKey");
						sQLiteConnectionDataSource.DuoSecretKey = value;
						DidChangeValue("duoSecretKey");
						OnPropertyChanged("duoSecretKey");
					}

				}

			}

			[Export("duoUsername")]
			public string DuoUsername
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.DuoUsername ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.DuoUsername != value)
					{
						WillChangeValue("duoUsername");
						sQLiteConnectionDataSource.DuoUsername = value;
						DidChangeValue("duoUsername");
						OnPropertyChanged("duoUsername");
					}

				}

			}

			[Export("forceSecureFieldsWhenAvailable")]
			public bool ForceSecureFieldsWhenAvailable
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.ForceSecureFieldsWhenAvailable;

				}

			}

			/// <summary>
			/// Managed-only accessor that hands out the wrapped object typed as its base class. It
			/// has no Export, so native bindings cannot see it. It returns the field unchanged,
			/// which is null when the model was built with a null argument.
			/// </summary>
			public BaseConnectionDataSource DataSource
			{
				get
				{
					return sQLiteConnectionDataSource;

				}

			}

			[Export("googleAuthenticator")]
			public string GoogleAuthenticator
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.GoogleAuthenticator ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.GoogleAuthenticator != value)
					{
						WillChangeValue("googleAuthenticator");
						sQLiteConnectionDataSource.GoogleAuthenticator = value;
						DidChangeValue("googleAuthenticator");
						OnPropertyChanged("googleAuthenticator");
					}

				}

			}

			/// <summary>
			/// Writable flag stored on the wrapped object. Setting it through this model sends the
			/// native will/did pair and then PropertyChanged, but only when the value actually
			/// flips.
			/// </summary>
			[Export("hasPromptedForMasterKey")]
			public bool HasPromptedForMasterKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.HasPromptedForMasterKey;

				}
				set
				{
					if (sQLiteConnectionDataSource.HasPromptedForMasterKey != value)
					{
						WillChangeValue("hasPromptedForMasterKey");
						sQLiteConnectionDataSource.HasPromptedForMasterKey = value;
						DidChangeValue("hasPromptedForMasterKey");
						OnPropertyChanged("hasPromptedForMasterKey");
					}

				}

			}

			[Export("hasTwoFactorConfigured")]
			public bool HasTwoFactorConfigured
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.HasTwoFactorConfigured;

				}

			}

			[Export("hasVerifiedPromptForOfflineMode")]
			public bool HasVerifiedPromptForOfflineMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.HasVerifiedPromptForOfflineMode;

				}
				set
				{
					if (sQLiteConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
					{
						WillChangeValue("hasVerifiedPromptForOfflineMode");
						sQLiteConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
						DidChangeValue("hasVerifiedPromptForOfflineMode");
						OnPropertyChanged("hasVerifiedPromptForOfflineMode");
					}

				}

			}

			/// <summary>
			/// Formats the wrapped object's ID with ToString and upper-cases the result.
			/// Parameterless ToUpper follows the current culture's casing rules. There is no null
			/// guard here, unlike the neighbouring getters, so this read needs a wrapped object.
			/// </summary>
			[Export("id")]
			public string ID
			{
				get
				{

					return sQLiteConnectionDataSource.ID.ToString().ToUpper();


				}

			}

			[Export("isAccessRequestReady")]
			public bool IsAccessRequestReady
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAccessRequestReady;

				}

			}

			[Export("isAccessRequestSupported")]
			public bool IsAccessRequestSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAccessRequestSupported;

				}

			}

			[Export("isAdministrator")]
			public bool IsAdministrator
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAdministrator;

				}

			}

			[Export("isAdvancedDataSource")]
			public bool IsAdvancedDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAdvancedDataSource;

				}

			}

			[Export("isAuthenticated")]
			public bool IsAuthenticated
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAuthenticated;

				}

			}

			[Export("isAuthenticateSupported")]
			public bool IsAuthenticateSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAuthenticateSupported;

				}

			}

			[Export("isAutoRefreshSupported")]
			public bool IsAutoRefreshSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsAutoRefreshSupported;

				}

			}

			[Export("isConnectionDataSource")]
			public bool IsConnectionDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsConnectionDataSource;

				}

			}

			[Export("isControlKeyPressed")]
			public bool IsControlKeyPressed
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsControlKeyPressed;

				}

			}

			[Export("isCustomOffline")]
			public bool IsCustomOffline
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsCustomOffline;

				}

			}

			[Export("isCustomOfflineModeAvailable")]
			public bool IsCustomOfflineModeAvailable
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsCustomOfflineModeAvailable;

				}

			}

			[Export("isDataSourceSettingsSupported")]
			public bool IsDataSourceSettingsSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDataSourceSettingsSupported;

				}

			}

			[Export("isDebug")]
			public bool IsDebug
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDebug;

				}

			}

			/// <summary>
			/// isDefault is listed in both the blacklist array and the switch. The array lookup
			/// already returns false for it, so its switch case is never reached.
			/// </summary>
			[Export("isDefault")]
			public bool IsDefault
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDefault;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsDefault != value)
					{
						WillChangeValue("isDefault");
						sQLiteConnectionDataSource.IsDefault = value;
						DidChangeValue("isDefault");
						OnPropertyChanged("isDefault");
					}

				}

			}

			[Export("isDeprecated")]
			public bool IsDeprecated
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDeprecated;

				}

			}

			[Export("isDevelopmentComputer")]
			public bool IsDevelopmentComputer
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDevelopmentComputer;

				}

			}

			[Export("isDisableSqlUserManagementSupported")]
			public bool IsDisableSqlUserManagementSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDisableSqlUserManagementSupported;

				}

			}

			[Export("isDisposed")]
			public bool IsDisposed
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDisposed;

				}

			}

			[Export("isDuplicateFolderRemovalSupported")]
			public bool IsDuplicateFolderRemovalSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsDuplicateFolderRemovalSupported;

				}

			}

			[Export("isEnterpriseDataSource")]
			public bool IsEnterpriseDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsEnterpriseDataSource;

				}

			}

			[Export("isExpired")]
			public bool IsExpired
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsExpired;

				}

			}

			[Export("isGoingOnline")]
			public bool IsGoingOnline
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsGoingOnline;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsGoingOnline != value)
					{
						WillChangeValue("isGoingOnline");
						sQLiteConnectionDataSource.IsGoingOnline = value;
						DidChangeValue("isGoingOnline");
						OnPropertyChanged("isGoingOnline");
					}

				}

			}

			[Export("isInBatch")]
			public bool IsInBatch
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsInBatch;

				}

			}

			[Export("isIndexRebuildSupported")]
			public bool IsIndexRebuildSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsIndexRebuildSupported;

				}

			}

			[Export("isInternal")]
			public bool IsInternal
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsInternal;

				}

			}

			[Export("isLimitedMode")]
			public bool IsLimitedMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsLimitedMode;

				}

			}

			[Export("isLive")]
			public bool IsLive
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsLive;

				}

			}

			/// <summary>
			/// A stored flag like the others. The setter only records the value and notifies;
			/// nothing in this class acts on it.
			/// </summary>
			[Export("isLogged")]
			public bool IsLogged
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsLogged;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsLogged != value)
					{
						WillChangeValue("isLogged");
						sQLiteConnectionDataSource.IsLogged = value;
						DidChangeValue("isLogged");
						OnPropertyChanged("isLogged");
					}

				}

			}

			/// <summary>
			/// isOffline, isOfflineCacheDirty, isOfflineInitialized and isGoingOnline are
			/// independent here. Writing one notifies only that key, so observers of a related key
			/// see no change unless it is written too.
			/// </summary>
			[Export("isOffline")]
			public bool IsOffline
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsOffline;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsOffline != value)
					{
						WillChangeValue("isOffline");
						sQLiteConnectionDataSource.IsOffline = value;
						DidChangeValue("isOffline");
						OnPropertyChanged("isOffline");
					}

				}

			}

			[Export("isOfflineCacheDirty")]
			public bool IsOfflineCacheDirty
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsOfflineCacheDirty;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsOfflineCacheDirty != value)
					{
						WillChangeValue("isOfflineCacheDirty");
						sQLiteConnectionDataSource.IsOfflineCacheDirty = value;
						DidChangeValue("isOfflineCacheDirty");
						OnPropertyChanged("isOfflineCacheDirty");
					}

				}

			}

			[Export("isOfflineInitialized")]
			public bool IsOfflineInitialized
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsOfflineInitialized;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsOfflineInitialized != value)
					{
						WillChangeValue("isOfflineInitialized");
						sQLiteConnectionDataSource.IsOfflineInitialized = value;
						DidChangeValue("isOfflineInitialized");
						OnPropertyChanged("isOfflineInitialized");
					}

				}

			}

			[Export("isOriginalRepositoryIDSupported")]
			public bool IsOriginalRepositoryIDSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsOriginalRepositoryIDSupported;

				}

			}

			[Export("isPrivateVaultFavoritesSupported")]
			public bool IsPrivateVaultFavoritesSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsPrivateVaultFavoritesSupported;

				}

			}

			[Export("isPrivateVaultMigrationSupported")]
			public bool IsPrivateVaultMigrationSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsPrivateVaultMigrationSupported;

				}

			}

			/// <summary>
			/// Writable through this model, so a binding can flip it. As with other flags, writing
			/// the same value twice sends notifications only the first time.
			/// </summary>
			[Export("isReadOnly")]
			public bool IsReadOnly
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsReadOnly;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsReadOnly != value)
					{
						WillChangeValue("isReadOnly");
						sQLiteConnectionDataSource.IsReadOnly = value;
						DidChangeValue("isReadOnly");
						OnPropertyChanged("isReadOnly");
					}

				}

			}

			[Export("isReady")]
			public bool IsReady
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsReady;

				}
				set
				{
					if (sQLiteConnectionDataSource.IsReady != value)
					{
						WillChangeValue("isReady");
						sQLiteConnectionDataSource.IsReady = value;
						DidChangeValue("isReady");
						OnPropertyChanged("isReady");
					}

				}

			}

			[Export("isSecuritySupported")]
			public bool IsSecuritySupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsSecuritySupported;

				}

			}

			[Export("isServerBackupSupported")]
			public bool IsServerBackupSupported
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsServerBackupSupported;

				}

			}

			[Export("isSystemAdministrator")]
			public bool IsSystemAdministrator
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsSystemAdministrator;

				}

			}

			[Export("isTwoFactorAvailable")]
			public bool IsTwoFactorAvailable
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsTwoFactorAvailable;

				}

			}

			[Export("isTwoFactorLocked")]
			public bool IsTwoFactorLocked
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.IsTwoFactorLocked;

				}

			}

			[Export("lastSystemMessage")]
			public string LastSystemMessage
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.LastSystemMessage ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.LastSystemMessage != value)
					{
						WillChangeValue("lastSystemMessage");
						sQLiteConnectionDataSource.LastSystemMessage = value;
						DidChangeValue("lastSystemMessage");
						OnPropertyChanged("lastSystemMessage");
					}

				}

			}

			[Export("lockUICode")]
			public string LockUICode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.LockUICode ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.LockUICode != value)
					{
						WillChangeValue("lockUICode");
						sQLiteConnectionDataSource.LockUICode = value;
						DidChangeValue("lockUICode");
						OnPropertyChanged("lockUICode");
					}

				}

			}

			[Export("masterPasswordEnabled")]
			public bool MasterPasswordEnabled
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.MasterPasswordEnabled;

				}

			}

			/// <summary>
			/// Read-only count with no setter. A 0 from this getter may mean either a stored 0 or a
			/// missing wrapped object.
			/// </summary>
			[Export("maxUpgradeRetry")]
			public int MaxUpgradeRetry
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.MaxUpgradeRetry;

				}

			}

			[Export("mustFetchBadges")]
			public bool MustFetchBadges
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.MustFetchBadges;

				}

			}

			[Export("mustResolveSensitiveProperties")]
			public bool MustResolveSensitiveProperties
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.MustResolveSensitiveProperties;

				}

			}

			/// <summary>
			/// Names compare by exact content, so changing only the letter case, such as Main to
			/// main, counts as a change and notifies.
			/// </summary>
			[Export("name")]
			public string Name
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Name ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.Name != value)
					{
						WillChangeValue("name");
						sQLiteConnectionDataSource.Name = value;
						DidChangeValue("name");
						OnPropertyChanged("name");
					}

				}

			}

			[Export("nameID")]
			public string NameID
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.NameID ?? (string.Empty);

				}

			}

			/// <summary>
			/// Writable integer. The equality test skips notifications when the same number is
			/// written again.
			/// </summary>
			[Export("offlineVersion")]
			public int OfflineVersion
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.OfflineVersion;

				}
				set
				{
					if (sQLiteConnectionDataSource.OfflineVersion != value)
					{
						WillChangeValue("offlineVersion");
						sQLiteConnectionDataSource.OfflineVersion = value;
						DidChangeValue("offlineVersion");
						OnPropertyChanged("offlineVersion");
					}

				}

			}

			[Export("onlineBackupDataSourceName")]
			public string OnlineBackupDataSourceName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.OnlineBackupDataSourceName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.OnlineBackupDataSourceName != value)
					{
						WillChangeValue("onlineBackupDataSourceName");
						sQLiteConnectionDataSource.OnlineBackupDataSourceName = value;
						DidChangeValue("onlineBackupDataSourceName");
						OnPropertyChanged("onlineBackupDataSourceName");
					}

				}

			}

			/// <summary>
			/// Returned exactly as the wrapped object stores it. This class applies no masking or
			/// transformation in either direction.
			/// </summary>
			[Export("password")]
			public string Password
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Password ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.Password != value)
					{
						WillChangeValue("password");
						sQLiteConnectionDataSource.Password = value;
						DidChangeValue("password");
						OnPropertyChanged("password");
					}

				}

			}

			[Export("privateVaultFileName")]
			public string PrivateVaultFileName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.PrivateVaultFileName ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.PrivateVaultFileName != value)
					{
						WillChangeValue("privateVaultFileName");
						sQLiteConnectionDataSource.PrivateVaultFileName = value;
						DidChangeValue("privateVaultFileName");
						OnPropertyChanged("privateVaultFileName");
					}

				}

			}

			[Export("privateVaultMasterKeyPassword")]
			public string PrivateVaultMasterKeyPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.PrivateVaultMasterKeyPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.PrivateVaultMasterKeyPassword != value)
					{
						WillChangeValue("privateVaultMasterKeyPassword");
						sQLiteConnectionDataSource.PrivateVaultMasterKeyPassword = value;
						DidChangeValue("privateVaultMasterKeyPassword");
						OnPropertyChanged("privateVaultMasterKeyPassword");
					}

				}

			}

			[Export("privateVaultMode")]
			public bool PrivateVaultMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.PrivateVaultMode;

				}

			}

			[Export("privateVaultPromptForMasterKeyPassword")]
			public bool PrivateVaultPromptForMasterKeyPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.PrivateVaultPromptForMasterKeyPassword;

				}
				set
				{
					if (sQLiteConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
					{
						WillChangeValue("privateVaultPromptForMasterKeyPassword");
						sQLiteConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
						DidChangeValue("privateVaultPromptForMasterKeyPassword");
						OnPropertyChanged("privateVaultPromptForMasterKeyPassword");
					}

				}

			}

			[Export("promptForOfflineMode")]
			public bool PromptForOfflineMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.PromptForOfflineMode;

				}
				set
				{
					if (sQLiteConnectionDataSource.PromptForOfflineMode != value)
					{
						WillChangeValue("promptForOfflineMode");
						sQLiteConnectionDataSource.PromptForOfflineMode = value;
						DidChangeValue("promptForOfflineMode");
						OnPropertyChanged("promptForOfflineMode");
					}

				}

			}

			[Export("protectWithFingerprint")]
			public bool ProtectWithFingerprint
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.ProtectWithFingerprint;

				}
				set
				{
					if (sQLiteConnectionDataSource.ProtectWithFingerprint != value)
					{
						WillChangeValue("protectWithFingerprint");
						sQLiteConnectionDataSource.ProtectWithFingerprint = value;
						DidChangeValue("protectWithFingerprint");
						OnPropertyChanged("protectWithFingerprint");
					}

				}

			}

			/// <summary>
			/// Typed accessor for the same object DataSource returns, with no Export and therefore
			/// managed-only. It gives members of the concrete class without a cast.
			/// </summary>
			public SQLiteConnectionDataSource SQLiteConnectionDataSource
			{
				get
				{
					return sQLiteConnectionDataSource;

				}

			}

			[Export("repositoryID")]
			public string RepositoryID
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.RepositoryID ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.RepositoryID != value)
					{
						WillChangeValue("repositoryID");
						sQLiteConnectionDataSource.RepositoryID = value;
						DidChangeValue("repositoryID");
						OnPropertyChanged("repositoryID");
					}

				}

			}

			[Export("requiresPassword")]
			public bool RequiresPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.RequiresPassword;

				}
				set
				{
					if (sQLiteConnectionDataSource.RequiresPassword != value)
					{
						WillChangeValue("requiresPassword");
						sQLiteConnectionDataSource.RequiresPassword = value;
						DidChangeValue("requiresPassword");
						OnPropertyChanged("requiresPassword");
					}

				}

			}

			/// <summary>
			/// Each plain key and its safe-prefixed counterpart, such as password and safePassword,
			/// are separate properties with separate notifications. Writing one notifies only its
			/// own key, so observers of the other are not told by this class even if the wrapped
			/// object derives one value from the other.
			/// </summary>
			[Export("safeBackupMasterkey")]
			public string SafeBackupMasterkey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafeBackupMasterkey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafeBackupMasterkey != value)
					{
						WillChangeValue("safeBackupMasterkey");
						sQLiteConnectionDataSource.SafeBackupMasterkey = value;
						DidChangeValue("safeBackupMasterkey");
						OnPropertyChanged("safeBackupMasterkey");
					}

				}

			}

			[Export("safeBeforeConnectVPNPassword")]
			public string SafeBeforeConnectVPNPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafeBeforeConnectVPNPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafeBeforeConnectVPNPassword != value)
					{
						WillChangeValue("safeBeforeConnectVPNPassword");
						sQLiteConnectionDataSource.SafeBeforeConnectVPNPassword = value;
						DidChangeValue("safeBeforeConnectVPNPassword");
						OnPropertyChanged("safeBeforeConnectVPNPassword");
					}

				}

			}

			[Export("safeDBLoginPassword")]
			public string SafeDBLoginPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafeDBLoginPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafeDBLoginPassword != value)
					{
						WillChangeValue("safeDBLoginPassword");
						sQLiteConnectionDataSource.SafeDBLoginPassword = value;
						DidChangeValue("safeDBLoginPassword");
						OnPropertyChanged("safeDBLoginPassword");
					}

				}

			}

			[Export("safeDuoIntegrationKey")]
			public string SafeDuoIntegrationKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafeDuoIntegrationKey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafeDuoIntegrationKey != value)
					{
						WillChangeValue("safeDuoIntegrationKey");
						sQLiteConnectionDataSource.SafeDuoIntegrationKey = value;
						DidChangeValue("safeDuoIntegrationKey");
						OnPropertyChanged("safeDuoIntegrationKey");
					}

				}

			}

			[Export("safeDuoSecretKey")]
			public string SafeDuoSecretKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafeDuoSecretKey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafeDuoSecretKey != value)
					{
						WillChangeValue("safeDuoSecretKey");
						sQLiteConnectionDataSource.SafeDuoSecretKey = value;
						DidChangeValue("safeDuoSecretKey");
						OnPropertyChanged("safeDuoSecretKey");
					}

				}

			}

			[Export("safePassword")]
			public string SafePassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafePassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafePassword != value)
					{
						WillChangeValue("safePassword");
						sQLiteConnectionDataSource.SafePassword = value;
						DidChangeValue("safePassword");
						OnPropertyChanged("safePassword");
					}

				}

			}

			[Export("safePrivateVaultMasterKeyPassword")]
			public string SafePrivateVaultMasterKeyPassword
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SafePrivateVaultMasterKeyPassword ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
					{
						WillChangeValue("safePrivateVaultMasterKeyPassword");
						sQLiteConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
						DidChangeValue("safePrivateVaultMasterKeyPassword");
						OnPropertyChanged("safePrivateVaultMasterKeyPassword");
					}

				}

			}

			/// <summary>
			/// Presents the wrapped SessionCachingType enum as a bool. Neither accessor has a null
			/// guard, and the setter neither compares nor raises PropertyChanged, so each write
			/// sends a will/did pair even when nothing changes.
			/// </summary>
			[Export("sessionCaching")]
			public bool SessionCaching
			{
				get
				{

					// True only for UseHostPolicy. Any other stored value reads as false, not just
					// LeaveSessionOpen.
					return sQLiteConnectionDataSource.SessionCachingType == SessionCachingType.UseHostPolicy;


				}
				set
				{
					WillChangeValue("sessionCaching");
					// Worked trace: writing true stores UseHostPolicy and reads back true, and
					// writing false stores LeaveSessionOpen. If something other than UseHostPolicy
					// was stored, reading gives false, and writing that false back replaces it
					// with LeaveSessionOpen.
					sQLiteConnectionDataSource.SessionCachingType = value ? SessionCachingType.UseHostPolicy : SessionCachingType.LeaveSessionOpen ;
					DidChangeValue("sessionCaching");
				}

			}

			[Export("silentUpdate")]
			public bool SilentUpdate
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SilentUpdate;

				}
				set
				{
					if (sQLiteConnectionDataSource.SilentUpdate != value)
					{
						WillChangeValue("silentUpdate");
						sQLiteConnectionDataSource.SilentUpdate = value;
						DidChangeValue("silentUpdate");
						OnPropertyChanged("silentUpdate");
					}

				}

			}

			/// <summary>
			/// Second key for the same data. It returns exactly what the connectionString key
			/// returns, including null without a wrapped object and "" for a stored null.
			/// </summary>
			[Export("sqliteConnectionString")]
			public string SqliteConnectionString
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;

					// This version's SQLite source builds one connection string, ConnectionString.
					return sQLiteConnectionDataSource.ConnectionString ?? (string.Empty);

				}

			}

			[Export("sQLTablePrefix")]
			public string SQLTablePrefix
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SQLTablePrefix ?? (string.Empty);

				}

			}

			/// <summary>
			/// Plain integer pass-through. It returns 0 without a wrapped object and stores any
			/// number written without checking its range.
			/// </summary>
			[Export("stopAtStep")]
			public int StopAtStep
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return 0;


					return sQLiteConnectionDataSource.StopAtStep;

				}
				set
				{
					if (sQLiteConnectionDataSource.StopAtStep != value)
					{
						WillChangeValue("stopAtStep");
						sQLiteConnectionDataSource.StopAtStep = value;
						DidChangeValue("stopAtStep");
						OnPropertyChanged("stopAtStep");
					}

				}

			}

			[Export("subTypeValue")]
			public string SubTypeValue
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SubTypeValue ?? (string.Empty);

				}

			}

			[Export("supportBackup")]
			public bool SupportBackup
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportBackup;

				}

			}

			[Export("supportDatabaseDiagnostic")]
			public bool SupportDatabaseDiagnostic
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportDatabaseDiagnostic;

				}

			}

			[Export("supportDataSourceInfoHtml")]
			public bool SupportDataSourceInfoHtml
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportDataSourceInfoHtml;

				}

			}

			[Export("supportDisablingDefaultTemplateEditing")]
			public bool SupportDisablingDefaultTemplateEditing
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportDisablingDefaultTemplateEditing;

				}

			}

			[Export("supportDocumentationTabVisibility")]
			public bool SupportDocumentationTabVisibility
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportDocumentationTabVisibility;

				}

			}

			[Export("supportDynamicRootCreation")]
			public bool SupportDynamicRootCreation
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportDynamicRootCreation;

				}

			}

			[Export("supportEntryExpiringNotification")]
			public bool SupportEntryExpiringNotification
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportEntryExpiringNotification;

				}

			}

			[Export("supportHandbookPageSummaries")]
			public bool SupportHandbookPageSummaries
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportHandbookPageSummaries;

				}

			}

			[Export("supportIntelligentCaching")]
			public bool SupportIntelligentCaching
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportIntelligentCaching;

				}

			}

			[Export("supportLastUsageLogs")]
			public bool SupportLastUsageLogs
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportLastUsageLogs;

				}

			}

			[Export("supportLogOff")]
			public bool SupportLogOff
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportLogOff;

				}

			}

			[Export("supportMasterKey")]
			public bool SupportMasterKey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportMasterKey;

				}

			}

			[Export("supportMultiVaultSearch")]
			public bool SupportMultiVaultSearch
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportMultiVaultSearch;

				}

			}

			[Export("supportOfflineMode")]
			public bool SupportOfflineMode
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportOfflineMode;

				}

			}

			[Export("supportOverrideConnectionCredentialsWithPAM")]
			public bool SupportOverrideConnectionCredentialsWithPAM
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM;

				}

			}

			[Export("supportPackDataSource")]
			public bool SupportPackDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportPackDataSource;

				}

			}

			[Export("supportPAM")]
			public bool SupportPAM
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportPAM;

				}

			}

			[Export("supportPAMApproval")]
			public bool SupportPAMApproval
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportPAMApproval;

				}

			}

			[Export("supportPingOnline")]
			public bool SupportPingOnline
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportPingOnline;

				}

			}

			[Export("supportRecordingServer")]
			public bool SupportRecordingServer
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportRecordingServer;

				}

			}

			[Export("supportRemoteCommandsThroughDataSource")]
			public bool SupportRemoteCommandsThroughDataSource
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportRemoteCommandsThroughDataSource;

				}

			}

			[Export("supportRemoteTRPRecording")]
			public bool SupportRemoteTRPRecording
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportRemoteTRPRecording;

				}

			}

			[Export("supportReports")]
			public bool SupportReports
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportReports;

				}

			}

			[Export("supportResetConnectionHistorySQL")]
			public bool SupportResetConnectionHistorySQL
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportResetConnectionHistorySQL;

				}

			}

			[Export("supportRoamingSettings")]
			public bool SupportRoamingSettings
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					// Flattens the wrapped enum to a bool: None gives false and every other value
					// gives true, so a binding cannot tell the non-None values apart.
					return (sQLiteConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None);

				}

			}

			[Export("supportsChildGroupRename")]
			public bool SupportsChildGroupRename
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportsChildGroupRename;

				}

			}

			[Export("supportServerCacheReset")]
			public bool SupportServerCacheReset
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportServerCacheReset;

				}

			}

			[Export("supportStoredDataSourceSettings")]
			public bool SupportStoredDataSourceSettings
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportStoredDataSourceSettings;

				}

			}

			[Export("supportTemplatePermissions")]
			public bool SupportTemplatePermissions
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportTemplatePermissions;

				}

			}

			[Export("supportTimeBasedAccess")]
			public bool SupportTimeBasedAccess
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportTimeBasedAccess;

				}

			}

			[Export("supportUserTimeBasedAccess")]
			public bool SupportUserTimeBasedAccess
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportUserTimeBasedAccess;

				}

			}

			[Export("supportValidateToken")]
			public bool SupportValidateToken
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportValidateToken;

				}

			}

			[Export("supportVirtualFolders")]
			public bool SupportVirtualFolders
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.SupportVirtualFolders;

				}

			}

			[Export("svgName")]
			public string SvgName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.SvgName ?? (string.Empty);

				}

			}

			[Export("typeName")]
			public string TypeName
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.TypeName ?? (string.Empty);

				}

			}

			/// <summary>
			/// Writable flag with the standard compare, notify and assign sequence.
			/// </summary>
			[Export("useDBLogin")]
			public bool UseDBLogin
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.UseDBLogin;

				}
				set
				{
					if (sQLiteConnectionDataSource.UseDBLogin != value)
					{
						WillChangeValue("useDBLogin");
						sQLiteConnectionDataSource.UseDBLogin = value;
						DidChangeValue("useDBLogin");
						OnPropertyChanged("useDBLogin");
					}

				}

			}

			[Export("userCancelled")]
			public bool UserCancelled
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.UserCancelled;

				}
				set
				{
					if (sQLiteConnectionDataSource.UserCancelled != value)
					{
						WillChangeValue("userCancelled");
						sQLiteConnectionDataSource.UserCancelled = value;
						DidChangeValue("userCancelled");
						OnPropertyChanged("userCancelled");
					}

				}

			}

			/// <summary>
			/// Writable through this model. The flag is only stored and announced here, and
			/// whatever effect it has depends on code outside this class.
			/// </summary>
			[Export("userNameEditable")]
			public bool UserNameEditable
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return false;


					return sQLiteConnectionDataSource.UserNameEditable;

				}
				set
				{
					if (sQLiteConnectionDataSource.UserNameEditable != value)
					{
						WillChangeValue("userNameEditable");
						sQLiteConnectionDataSource.UserNameEditable = value;
						DidChangeValue("userNameEditable");
						OnPropertyChanged("userNameEditable");
					}

				}

			}

			/// <summary>
			/// Compared by string content before writing. A stored null reads as "", but writing ""
			/// over it still notifies.
			/// </summary>
			[Export("versionStamp")]
			public string VersionStamp
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.VersionStamp ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.VersionStamp != value)
					{
						WillChangeValue("versionStamp");
						sQLiteConnectionDataSource.VersionStamp = value;
						DidChangeValue("versionStamp");
						OnPropertyChanged("versionStamp");
					}

				}

			}

			/// <summary>
			/// Last of the writable string keys. Like the others, it needs a wrapped object when
			/// written and appears in the blacklist array.
			/// </summary>
			[Export("yubikey")]
			public string Yubikey
			{
				get
				{
					if (sQLiteConnectionDataSource == null) return null;


					return sQLiteConnectionDataSource.Yubikey ?? (string.Empty);

				}
				set
				{
					if (sQLiteConnectionDataSource.Yubikey != value)
					{
						WillChangeValue("yubikey");
						sQLiteConnectionDataSource.Yubikey = value;
						DidChangeValue("yubikey");
						OnPropertyChanged("yubikey");
					}

				}

			}

		    /// <summary>
		    /// Keys for which automatic key-value notification is switched off, because their
		    /// setters send WillChangeValue and DidChangeValue themselves.
		    /// AutomaticallyNotifiesObserversForKey checks this array before its switch. The array
		    /// differs from the switch by holding sessionCaching and backupConnectionType and
		    /// lacking allowOfflineMode, and a key only needs to appear in one of the two to get
		    /// false. A new writable key must be added to one of them to keep its notifications
		    /// single.
		    /// </summary>
		    private static readonly string[] __AutomaticallyNotifiesObserversBlacklist = {
		        		"advancedParameters",
		"allowBetaDatabaseUpgrade",
		"allowOfflineCaching",
		"allowOfflineEdit",
		"alwaysAskForPassword",
		"authAnvilHost",
		"authAnvilSiteId",
		"autoDetectServerReachability",
		"autoGoOffline",
		"autoRefreshInterval",
		"backupConfirmed",
		"backupDirectory",
		"backupFileName",
		"backupMasterkey",
		"beforeConnectVPNDomain",
		"beforeConnectVPNFileName",
		"beforeConnectVPNOverrideCredentials",
		"beforeConnectVPNPassword",
		"beforeConnectVPNUsername",
		"commandTimeout",
		"connectionCacheID",
		"connectionDomain",
		"connectionUserName",
		"database",
		"dBID",
		"dBLoginPassword",
		"dBLoginUserName",
		"disableLock",
		"disableRevealPassword",
		"duo",
		"duoApiHostname",
		"duoIntegrationKey",
		"duoSecretKey",
		"duoUsername",
		"googleAuthenticator",
		"hasPromptedForMasterKey",
		"hasVerifiedPromptForOfflineMode",
		"isGoingOnline",
		"isLogged",
		"isOffline",
		"isOfflineCacheDirty",
		"isOfflineInitialized",
		"isReadOnly",
		"isReady",
		"lastSystemMessage",
		"lockUICode",
		"name",
		"offlineVersion",
		"onlineBackupDataSourceName",
		"password",
		"privateVaultFileName",
		"privateVaultMasterKeyPassword",
		"privateVaultPromptForMasterKeyPassword",
		"promptForOfflineMode",
		"protectWithFingerprint",
		"repositoryID",
		"requiresPassword",
		"safeBackupMasterkey",
		"safeBeforeConnectVPNPassword",
		"safeDBLoginPassword",
		"safeDuoIntegrationKey",
		"safeDuoSecretKey",
		"safePassword",
		"safePrivateVaultMasterKeyPassword",
		"silentUpdate",
		"stopAtStep",
		"useDBLogin",
		"userCancelled",
		"userNameEditable",
		"versionStamp",
		"yubikey",
		"sessionCaching",
		"backupConnectionType",
		"isDefault"
		    };

		    /// <summary>
		    /// Class-level key-value observing hook, exported so the native runtime can ask it
		    /// about each key, and new hides NSObject's own static version. It returns false for
		    /// every key that has a setter in this class and true for the rest, which here are all
		    /// read-only keys or keys this class does not define.
		    /// </summary>
		    [Export("automaticallyNotifiesObserversForKey:")]
		    public static new bool AutomaticallyNotifiesObserversForKey(string key)
		    {


		        if(__AutomaticallyNotifiesObserversBlacklist != null)
		        {

		            // Contains is the LINQ extension over the array and uses default string
		            // equality, which is ordinal and case-sensitive. For example, name returns
		            // false here, while Name misses the array, misses the switch and returns true.
		            if(__AutomaticallyNotifiesObserversBlacklist.Contains(key))
		            {
		            return false;
		            } 

		        }

		        // Second lookup, for keys the array did not catch. Only allowOfflineMode is caught
		        // here and nowhere earlier; every other case below also appears in the array.
		        switch (key)
		        {

		            // The cases all fall through to a single return false.
		            case @"advancedParameters":
		case @"allowBetaDatabaseUpgrade":
		case @"allowOfflineCaching":
		case @"allowOfflineEdit":
		case @"allowOfflineMode":
		case @"alwaysAskForPassword":
		case @"authAnvilHost":
		case @"authAnvilSiteId":
		case @"autoDetectServerReachability":
		case @"autoGoOffline":
		case @"autoRefreshInterval":
		case @"backupConfirmed":
		case @"backupDirectory":
		case @"backupFileName":
		case @"backupMasterkey":
		case @"beforeConnectVPNDomain":
		case @"beforeConnectVPNFileName":
		case @"beforeConnectVPNOverrideCredentials":
		case @"beforeConnectVPNPassword":
		case @"beforeConnectVPNUsername":
		case @"commandTimeout":
		case @"connectionCacheID":
		case @"connectionDomain":
		case @"connectionUserName":
		case @"database":
		case @"dBID":
		case @"dBLoginPassword":
		case @"dBLoginUserName":
		case @"disableLock":
		case @"disableRevealPassword":
		case @"duo":
		case @"duoApiHostname":
		case @"duoIntegrationKey":
		case @"duoSecretKey":
		case @"duoUsername":
		case @"googleAuthenticator":
		case @"hasPromptedForMasterKey":
		case @"hasVerifiedPromptForOfflineMode":
		case @"isGoingOnline":
		case @"isLogged":
		case @"isOffline":
		case @"isOfflineCacheDirty":
		case @"isOfflineInitialized":
		case @"isReadOnly":
		case @"isReady":
		case @"lastSystemMessage":
		case @"lockUICode":
		case @"name":
		case @"offlineVersion":
		case @"onlineBackupDataSourceName":
		case @"password":
		case @"privateVaultFileName":
		case @"privateVaultMasterKeyPassword":
		case @"privateVaultPromptForMasterKeyPassword":
		case @"promptForOfflineMode":
		case @"protectWithFingerprint":
		case @"repositoryID":
		case @"requiresPassword":
		case @"safeBackupMasterkey":
		case @"safeBeforeConnectVPNPassword":
		case @"safeDBLoginPassword":
		case @"safeDuoIntegrationKey":
		case @"safeDuoSecretKey":
		case @"safePassword":
		case @"safePrivateVaultMasterKeyPassword":
		case @"silentUpdate":
		case @"stopAtStep":
		case @"useDBLogin":
		case @"userCancelled":
		case @"userNameEditable":
		case @"versionStamp":
		case @"yubikey":
		case @"isDefault":
		        return false;
		}

		        // Reached for any key in neither list, such as databaseVersion or isAdministrator,
		        // which have no setter here, and for unknown keys. Key-value observing may then
		        // notify for them automatically.
		        return true;

		    }
        }
	}
}
