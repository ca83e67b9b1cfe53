/*
 * Exposes settings of the wrapped object held in c06ed4042f4c1392e64e2e84dcedc2639 as Objective-C
 * properties, so Cocoa bindings and key-value coding can read and edit them through the exported
 * keys. Each getter forwards to the wrapped object. With no wrapped object, a getter returns null,
 * false or 0. A string getter turns a null value on the wrapped object into an empty string. Each
 * setter writes only when the value differs, then raises Cocoa key-value observing notifications
 * followed by OnPropertyChanged, so both Cocoa observers and .NET listeners learn of the change.
 * Some properties have only a getter and cannot be written through this class.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DirectoryAccess;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class SQLServerConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// The Export key is the name Cocoa bindings use, so it must match the binding's key path
		/// exactly. The getter tells two cases apart: null means there is no wrapped object, and ""
		/// means the wrapped object has no file name set.
		/// </summary>
		[Export("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNFileName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNFileName;
			}
			// Unlike the getter, the setter reads the wrapped object without a null check, so a
			// wrapped object must be assigned before anything writes this property.
			set
			{
				// For strings, != compares values. Writing "a" over "a" is skipped and sends no
				// notifications. Writing null over "" is not skipped, because the stored value is
				// compared, not the value the getter shows.
				if (c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNFileName != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it.
					// Observers can then read the old value and then the new one, and the key
					// string must be the same as the Export key.
					WillChangeValue("beforeConnectVPNFileName");
					c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNFileName = value;
					DidChangeValue("beforeConnectVPNFileName");
					OnPropertyChanged("BeforeConnectVPNFileName");
				}
			}
		}

		/// <summary>
		/// Returns false both when there is no wrapped object and when the flag is off, so callers
		/// cannot tell the two apart.
		/// </summary>
		[Export("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNOverrideCredentials;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNOverrideCredentials != value)
				{
					WillChangeValue("beforeConnectVPNOverrideCredentials");
					c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue("beforeConnectVPNOverrideCredentials");
					OnPropertyChanged("BeforeConnectVPNOverrideCredentials");
				}
			}
		}

		/// <summary>
		/// The password passes as a plain string in both directions, and changes notify the same
		/// observers as any other key.
		/// </summary>
		[Export("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNPassword == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNPassword;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNPassword != value)
				{
					WillChangeValue("beforeConnectVPNPassword");
					c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNPassword = value;
					DidChangeValue("beforeConnectVPNPassword");
					OnPropertyChanged("BeforeConnectVPNPassword");
				}
			}
		}

		[Export("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNUsername == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNUsername;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNUsername != value)
				{
					WillChangeValue("beforeConnectVPNUsername");
					c06ed4042f4c1392e64e2e84dcedc2639.BeforeConnectVPNUsername = value;
					DidChangeValue("beforeConnectVPNUsername");
					OnPropertyChanged("BeforeConnectVPNUsername");
				}
			}
		}

		/// <summary>
		/// Read-only here, with no setter and no notifications from this class. Changes made to the
		/// wrapped object elsewhere do not reach Cocoa observers through this property.
		/// </summary>
		[Export("cacheFieldName")]
		public string CacheFieldName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.CacheFieldName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.CacheFieldName;
			}
		}

		[Export("cachingEnabled")]
		public bool CachingEnabled
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.CachingEnabled;
			}
		}

		/// <summary>
		/// Returns 0 when there is no wrapped object, which looks the same as a stored timeout of
		/// 0.
		/// </summary>
		[Export("commandTimeout")]
		public int CommandTimeout
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return 0;
				return c06ed4042f4c1392e64e2e84dcedc2639.CommandTimeout;
			}
			set
			{
				// No range check is done, so any int, negative ones included, is written to the
				// wrapped object and announced.
				if (c06ed4042f4c1392e64e2e84dcedc2639.CommandTimeout != value)
				{
					WillChangeValue("commandTimeout");
					c06ed4042f4c1392e64e2e84dcedc2639.CommandTimeout = value;
					DidChangeValue("commandTimeout");
					OnPropertyChanged("CommandTimeout");
				}
			}
		}

		/// <summary>
		/// Follows the same null-to-empty pattern, so a cleared ID reads back as "" while a wrapped
		/// object exists.
		/// </summary>
		[Export("connectionCacheID")]
		public string ConnectionCacheID
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.ConnectionCacheID == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.ConnectionCacheID;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.ConnectionCacheID != value)
				{
					WillChangeValue("connectionCacheID");
					c06ed4042f4c1392e64e2e84dcedc2639.ConnectionCacheID = value;
					DidChangeValue("connectionCacheID");
					OnPropertyChanged("ConnectionCacheID");
				}
			}
		}

		[Export("connectionDomain")]
		public string ConnectionDomain
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.ConnectionDomain == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.ConnectionDomain;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.ConnectionDomain != value)
				{
					WillChangeValue("connectionDomain");
					c06ed4042f4c1392e64e2e84dcedc2639.ConnectionDomain = value;
					DidChangeValue("connectionDomain");
					OnPropertyChanged("ConnectionDomain");
				}
			}
		}

		/// <summary>
		/// Read-only, so the connection string can be shown but not edited through this key.
		/// </summary>
		[Export("connectionString")]
		public string ConnectionString
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.ConnectionString == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.ConnectionString;
			}
		}

		[Export("connectionUserName")]
		public string ConnectionUserName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.ConnectionUserName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.ConnectionUserName;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.ConnectionUserName != value)
				{
					WillChangeValue("connectionUserName");
					c06ed4042f4c1392e64e2e84dcedc2639.ConnectionUserName = value;
					DidChangeValue("connectionUserName");
					OnPropertyChanged("ConnectionUserName");
				}
			}
		}

		/// <summary>
		/// Read-only, and no change notifications are sent for it from this class.
		/// </summary>
		[Export("currentLoggedUserName")]
		public string CurrentLoggedUserName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.CurrentLoggedUserName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.CurrentLoggedUserName;
			}
		}

		[Export("database")]
		public string Database
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.Database == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.Database;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.Database != value)
				{
					WillChangeValue("database");
					c06ed4042f4c1392e64e2e84dcedc2639.Database = value;
					DidChangeValue("database");
					OnPropertyChanged("Database");
				}
			}
		}

		/// <summary>
		/// Read-only. It returns 0 when there is no wrapped object, the same value as a stored
		/// version of 0.
		/// </summary>
		[Export("databaseVersion")]
		public int DatabaseVersion
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return 0;
				return c06ed4042f4c1392e64e2e84dcedc2639.DatabaseVersion;
			}
		}

		/// <summary>
		/// The key keeps the property's capitals after the first letter ("dBID"), so a binding
		/// written as "dbid" would not match.
		/// </summary>
		[Export("dBID")]
		public string DBID
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DBID == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DBID;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DBID != value)
				{
					WillChangeValue("dBID");
					c06ed4042f4c1392e64e2e84dcedc2639.DBID = value;
					DidChangeValue("dBID");
					OnPropertyChanged("DBID");
				}
			}
		}

		/// <summary>
		/// The login password follows the same setter rule as the other strings: it is written and
		/// announced only when it differs from the stored value.
		/// </summary>
		[Export("dBLoginPassword")]
		public string DBLoginPassword
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DBLoginPassword == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DBLoginPassword;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DBLoginPassword != value)
				{
					WillChangeValue("dBLoginPassword");
					c06ed4042f4c1392e64e2e84dcedc2639.DBLoginPassword = value;
					DidChangeValue("dBLoginPassword");
					OnPropertyChanged("DBLoginPassword");
				}
			}
		}

		[Export("dBLoginUserName")]
		public string DBLoginUserName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DBLoginUserName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DBLoginUserName;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DBLoginUserName != value)
				{
					WillChangeValue("dBLoginUserName");
					c06ed4042f4c1392e64e2e84dcedc2639.DBLoginUserName = value;
					DidChangeValue("dBLoginUserName");
					OnPropertyChanged("DBLoginUserName");
				}
			}
		}

		/// <summary>
		/// Read-only string. It is null when there is no wrapped object and "" when the wrapped
		/// object has no value.
		/// </summary>
		[Export("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DefaultPrivateVaultSecurityProvider == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DefaultPrivateVaultSecurityProvider;
			}
		}

		/// <summary>
		/// Read-only flag that returns false when there is no wrapped object.
		/// </summary>
		[Export("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.DefaultSettingsRequired;
			}
		}

		/// <summary>
		/// The C# name differs from the exported key "description". Objective-C callers asking this
		/// object for its description get this string, "" when the wrapped object has none or null
		/// when there is no wrapped object.
		/// </summary>
		[Export("description")]
		public string SQLServerConnectionDataSourceDescription
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.Description == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.Description;
			}
		}

		/// <summary>
		/// Settable flag. OnPropertyChanged receives the C# name "DisableLock", while KVO gets the
		/// lower-camel key "disableLock".
		/// </summary>
		[Export("disableLock")]
		public bool DisableLock
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.DisableLock;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DisableLock != value)
				{
					WillChangeValue("disableLock");
					c06ed4042f4c1392e64e2e84dcedc2639.DisableLock = value;
					DidChangeValue("disableLock");
					OnPropertyChanged("DisableLock");
				}
			}
		}

		/// <summary>
		/// Same pattern as DisableLock. A write of the current value is ignored and sends no
		/// notifications.
		/// </summary>
		[Export("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return false;
				return c06ed4042f4c1392e64e2e84dcedc2639.DisableRevealPassword;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DisableRevealPassword != value)
				{
					WillChangeValue("disableRevealPassword");
					c06ed4042f4c1392e64e2e84dcedc2639.DisableRevealPassword = value;
					DidChangeValue("disableRevealPassword");
					OnPropertyChanged("DisableRevealPassword");
				}
			}
		}

		/// <summary>
		/// DisplayName and DisplayText below are both read-only and pass through unchanged, except
		/// that null becomes "".
		/// </summary>
		[Export("displayName")]
		public string DisplayName
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DisplayName == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DisplayName;
			}
		}

		[Export("displayText")]
		public string DisplayText
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DisplayText == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DisplayText;
			}
		}

		/// <summary>
		/// Domain is a separate key from connectionDomain above and reads and writes its own value
		/// on the wrapped object.
		/// </summary>
		[Export("domain")]
		public string Domain
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.Domain == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.Domain;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.Domain != value)
				{
					WillChangeValue("domain");
					c06ed4042f4c1392e64e2e84dcedc2639.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		/// <summary>
		/// The string is stored on the wrapped object as given, with no parsing or checks.
		/// </summary>
		[Export("duo")]
		public string Duo
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.Duo == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.Duo;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.Duo != value)
				{
					WillChangeValue("duo");
					c06ed4042f4c1392e64e2e84dcedc2639.Duo = value;
					DidChangeValue("duo");
					OnPropertyChanged("Duo");
				}
			}
		}

		/// <summary>
		/// Changes raise "duoApiHostname" for KVO and "DuoApiHostname" for OnPropertyChanged, in
		/// that order.
		/// </summary>
		[Export("duoApiHostname")]
		public string DuoApiHostname
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DuoApiHostname == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DuoApiHostname;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DuoApiHostname != value)
				{
					WillChangeValue("duoApiHostname");
					c06ed4042f4c1392e64e2e84dcedc2639.DuoApiHostname = value;
					DidChangeValue("duoApiHostname");
					OnPropertyChanged("DuoApiHostname");
				}
			}
		}

		/// <summary>
		/// The last property in this part follows the same read, compare, notify pattern, and needs
		/// a wrapped object before any write.
		/// </summary>
		[Export("duoIntegrationKey")]
		public string DuoIntegrationKey
		{
			get
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639 == null) return null;
				return c06ed4042f4c1392e64e2e84dcedc2639.DuoIntegrationKey == null ? string.Empty : c06ed4042f4c1392e64e2e84dcedc2639.DuoIntegrationKey;
			}
			set
			{
				if (c06ed4042f4c1392e64e2e84dcedc2639.DuoIntegrationKey != value)
				{
					WillChangeValue("duoIntegrationKey");
					c06ed4042f4c1392e64e2e84dcedc2639.DuoIntegrationKey = value;
					DidChangeValue("duoIntegrationKey");
					OnPropertyChanged("DuoIntegrationKey");
				}
			}
		}
	}
}
