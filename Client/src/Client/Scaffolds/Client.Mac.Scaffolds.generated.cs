/*
 * Exposes the settings of a wrapped connection data source object, held in the field
 * c6d9326312e8a5e9e7858000a041ed4e0, as properties exported to the Objective-C runtime so AppKit
 * code can read and observe them by key. Each getter reads through to the wrapped object and
 * substitutes a default when that object is null, and each string getter also turns a null value
 * into an empty string. Each setter writes through only when the value differs. It brackets the
 * write with WillChangeValue and DidChangeValue for key-value observing, then raises
 * OnPropertyChanged for .NET listeners. Properties without a setter are read-only from this side.
 */
using AppKit;
using CoreAnimation;
using CoreFoundation;
using Foundation;
using ObjCRuntime;


namespace Client.Scaffolds
{
	public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		/// <summary>
		/// The Export attribute registers the property under the given Objective-C key. The
		/// property holds no value of its own, so every read and write goes straight to the wrapped
		/// object.
		/// </summary>
		[Export ("beforeConnectSSHUsername")]
		public string BeforeConnectSSHUsername
		{
			// The two null cases give different results. With no wrapped object the getter returns
			// null, while a wrapped object whose BeforeConnectSSHUsername is null yields "", so
			// callers can tell a missing object from an empty value.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectSSHUsername == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectSSHUsername; }
			// The setter reads the wrapped object directly without a null test, so the wrapped
			// object must be set before any assignment.
			set
			{
				// This is C# string equality on values, so assigning the same text again changes
				// nothing and sends no notification. The test compares against the raw stored
				// value, not the getter's result. Assigning "" over a stored null therefore counts
				// as a change: it writes "" and notifies, even though the getter returned ""
				// before and after.
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectSSHUsername != value) {
					// The will-change call must come before the assignment and the matching
					// did-change call after it, with the same argument. That lets observers
					// capture the old value and then read the new one. Dropping either half breaks
					// the pairing that key-value observing expects.
					WillChangeValue (L.S(363868));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectSSHUsername = value;
					DidChangeValue (L.S(363868));
					// OnPropertyChanged runs last, after the observation bracket is closed, and
					// takes a different L.S argument from the one passed to the key-value calls.
					OnPropertyChanged (L.S(363917));
				}
			}
		}

		[Export ("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNDomain == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNDomain; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNDomain != value) {
					WillChangeValue (L.S(245627));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNDomain = value;
					DidChangeValue (L.S(245627));
					OnPropertyChanged (L.S(245672));
				}
			}
		}

		[Export ("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNFileName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNFileName; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNFileName != value) {
					WillChangeValue (L.S(31746));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNFileName = value;
					DidChangeValue (L.S(31746));
					OnPropertyChanged (L.S(245717));
				}
			}
		}

		[Export ("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials
		{
			// For bool properties a null wrapped object yields false, so a missing object reads
			// the same as an explicitly stored false.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNOverrideCredentials; }
			set
			{
				// Booleans compare by value, so setting true over a stored true returns early with
				// no notifications.
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNOverrideCredentials != value) {
					WillChangeValue (L.S(245766));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue (L.S(245766));
					OnPropertyChanged (L.S(245837));
				}
			}
		}

		[Export ("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNPassword == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNPassword; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNPassword != value) {
					WillChangeValue (L.S(245908));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNPassword = value;
					DidChangeValue (L.S(245908));
					OnPropertyChanged (L.S(245957));
				}
			}
		}

		[Export ("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNUsername == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNUsername; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNUsername != value) {
					WillChangeValue (L.S(246006));
					c6d9326312e8a5e9e7858000a041ed4e0.BeforeConnectVPNUsername = value;
					DidChangeValue (L.S(246006));
					OnPropertyChanged (L.S(246055));
				}
			}
		}

		/// <summary>
		/// Read-only, with no setter, so this value changes only on the wrapped object itself, and
		/// this property raises no notification of its own when it does.
		/// </summary>
		[Export ("cacheFieldName")]
		public string CacheFieldName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.CacheFieldName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.CacheFieldName; }
		}

		[Export ("cachingEnabled")]
		public bool CachingEnabled
		{
			// Same read-only pattern for a bool, falling back to false when there is no wrapped
			// object.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.CachingEnabled; }
		}

		[Export ("commandTimeout")]
		public int CommandTimeout
		{
			// A null wrapped object gives 0, which cannot be told apart from a stored value of 0.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? 0 : c6d9326312e8a5e9e7858000a041ed4e0.CommandTimeout; }
			set
			{
				// Integers compare by value, so setting 30 when 30 is already stored exits without
				// calling WillChangeValue, DidChangeValue or OnPropertyChanged.
				if (c6d9326312e8a5e9e7858000a041ed4e0.CommandTimeout != value) {
					WillChangeValue (L.S(363966));
					c6d9326312e8a5e9e7858000a041ed4e0.CommandTimeout = value;
					DidChangeValue (L.S(363966));
					OnPropertyChanged (L.S(363995));
				}
			}
		}

		[Export ("connectionCacheID")]
		public string ConnectionCacheID
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionCacheID == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionCacheID; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.ConnectionCacheID != value) {
					WillChangeValue (L.S(246104));
					c6d9326312e8a5e9e7858000a041ed4e0.ConnectionCacheID = value;
					DidChangeValue (L.S(246104));
					OnPropertyChanged (L.S(246139));
				}
			}
		}

		[Export ("connectionDomain")]
		public string ConnectionDomain
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionDomain == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionDomain; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.ConnectionDomain != value) {
					WillChangeValue (L.S(364024));
					c6d9326312e8a5e9e7858000a041ed4e0.ConnectionDomain = value;
					DidChangeValue (L.S(364024));
					OnPropertyChanged (L.S(364057));
				}
			}
		}

		/// <summary>
		/// Read-only like CacheFieldName; the value is fetched from the wrapped object on every
		/// read rather than held here.
		/// </summary>
		[Export ("connectionString")]
		public string ConnectionString
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionString == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionString; }
		}

		[Export ("connectionUserName")]
		public string ConnectionUserName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionUserName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.ConnectionUserName; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.ConnectionUserName != value) {
					WillChangeValue (L.S(364090));
					c6d9326312e8a5e9e7858000a041ed4e0.ConnectionUserName = value;
					DidChangeValue (L.S(364090));
					OnPropertyChanged (L.S(364127));
				}
			}
		}

		[Export ("connectViaSSH")]
		public bool ConnectViaSSH
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.ConnectViaSSH; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.ConnectViaSSH != value) {
					WillChangeValue (L.S(364164));
					c6d9326312e8a5e9e7858000a041ed4e0.ConnectViaSSH = value;
					DidChangeValue (L.S(364164));
					OnPropertyChanged (L.S(364191));
				}
			}
		}

		[Export ("currentLoggedUserName")]
		public string CurrentLoggedUserName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.CurrentLoggedUserName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.CurrentLoggedUserName; }
		}

		[Export ("database")]
		public string Database
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.Database == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.Database; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.Database != value) {
					WillChangeValue (L.S(22735));
					c6d9326312e8a5e9e7858000a041ed4e0.Database = value;
					DidChangeValue (L.S(22735));
					OnPropertyChanged (L.S(132871));
				}
			}
		}

		[Export ("databaseVersion")]
		public int DatabaseVersion
		{
			// Read-only int that reports 0 when there is no wrapped object.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? 0 : c6d9326312e8a5e9e7858000a041ed4e0.DatabaseVersion; }
		}

		/// <summary>
		/// The export key starts with a lowercase letter like the other keys. Key lookups are case
		/// sensitive, so observers must use this exact spelling.
		/// </summary>
		[Export ("dBID")]
		public string DBID
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DBID == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DBID; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.DBID != value) {
					WillChangeValue (L.S(246174));
					c6d9326312e8a5e9e7858000a041ed4e0.DBID = value;
					DidChangeValue (L.S(246174));
					OnPropertyChanged (L.S(246183));
				}
			}
		}

		[Export ("dBLoginPassword")]
		public string DBLoginPassword
		{
			// The stored password text is returned as is, under the same null rules as the other
			// strings, to anyone reading or observing this key.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DBLoginPassword == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DBLoginPassword; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.DBLoginPassword != value) {
					// As with every setter here, the change is only reported to observers after
					// passing the inequality test, so re-entering the same password is silent.
					WillChangeValue (L.S(364218));
					c6d9326312e8a5e9e7858000a041ed4e0.DBLoginPassword = value;
					DidChangeValue (L.S(364218));
					OnPropertyChanged (L.S(364249));
				}
			}
		}

		[Export ("dBLoginUserName")]
		public string DBLoginUserName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DBLoginUserName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DBLoginUserName; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.DBLoginUserName != value) {
					WillChangeValue (L.S(26091));
					c6d9326312e8a5e9e7858000a041ed4e0.DBLoginUserName = value;
					DidChangeValue (L.S(26091));
					OnPropertyChanged (L.S(364280));
				}
			}
		}

		[Export ("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DefaultPrivateVaultSecurityProvider == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DefaultPrivateVaultSecurityProvider; }
		}

		[Export ("defaultSettingsRequired")]
		public bool DefaultSettingsRequired
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.DefaultSettingsRequired; }
		}

		/// <summary>
		/// Exported under "description", the key NSObject uses for an object's text description.
		/// Objective-C callers asking this object for its description therefore get the wrapped
		/// object's Description, or "" when that is null, or null when there is no wrapped object.
		/// </summary>
		[Export ("description")]
		public string MySQLConnectionDataSourceDescription
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.Description == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.Description; }
		}

		[Export ("disableLock")]
		public bool DisableLock
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.DisableLock; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.DisableLock != value) {
					WillChangeValue (L.S(246192));
					c6d9326312e8a5e9e7858000a041ed4e0.DisableLock = value;
					DidChangeValue (L.S(246192));
					OnPropertyChanged (L.S(246215));
				}
			}
		}

		[Export ("disableRevealPassword")]
		public bool DisableRevealPassword
		{
			// Same bool pattern as DisableLock: false without a wrapped object, and notifications
			// only when the stored flag actually flips.
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? false : c6d9326312e8a5e9e7858000a041ed4e0.DisableRevealPassword; }
			set
			{
				if (c6d9326312e8a5e9e7858000a041ed4e0.DisableRevealPassword != value) {
					WillChangeValue (L.S(246238));
					c6d9326312e8a5e9e7858000a041ed4e0.DisableRevealPassword = value;
					DidChangeValue (L.S(246238));
					OnPropertyChanged (L.S(246281));
				}
			}
		}

		[Export ("displayName")]
		public string DisplayName
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DisplayName == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DisplayName; }
		}

		[Export ("displayText")]
		public string DisplayText
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.DisplayText == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.DisplayText; }
		}

		[Export ("duo")]
		public string Duo
		{
			get { return c6d9326312e8a5e9e7858000a041ed4e0 == null ? null : c6d9326312e8a5e9e7858000a041ed4e0.Duo == null ? "" : c6d9326312e8a5e9e7858000a041ed4e0.Duo; }
			set
			{
				// Duo follows the same write-through pattern as the other string setters and
				// likewise needs the wrapped object to be non-null.
				if (c6d9326312e8a5e9e7858000a041ed4e0.Duo != value) {
					WillChangeValue (L.S(246324));
					c6d9326312e8a5e9e7858000a041ed4e0.Duo = value;
					DidChangeValue (L.S(246324));
					OnPropertyChanged (L.S(246331));
				}
			}
		}
	}
}
