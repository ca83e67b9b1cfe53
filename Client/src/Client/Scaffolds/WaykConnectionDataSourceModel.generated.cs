/*
 * Wraps one connection data source object in an NSObject so that Cocoa bindings and Key-Value
 * Observing can read and write its settings by key. Getters read the wrapped object live and
 * substitute false, 0, null or an empty string when the object or a string value is missing.
 * Setters compare the new value with the stored one, then bracket the write with WillChangeValue
 * and DidChangeValue, and finally raise the .NET PropertyChanged event. The static
 * AutomaticallyNotifiesObserversForKey method turns off Foundation's automatic notification for
 * the keys whose setters announce themselves, so each real change reaches observers once. All
 * properties share one private field, which is assigned only in the constructors.
 */
using System.ComponentModel;
using AppKit;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.macOS.DataModels;
using Daldevel.RemoteDesktopManager.Business;
using System;
using RemoteDesktopManager.macOS.Tools;

namespace Client.Scaffolds
{
	// @interface WaykConnectionDataSourceModel : NSObject
	public class WaykConnectionDataSourceModel : NSObject
	{
        /// <summary>
        /// Used by the Objective-C runtime when it creates or revives the managed peer from a
        /// native handle. A fresh data source is attached so that every getter and setter has an
        /// object to read and write. Settings held by an earlier managed instance are not carried
        /// over.
        /// </summary>
        public WaykConnectionDataSourceModel(IntPtr handle) :
					base(handle)
		{
            // Without this assignment the getters would return their empty defaults and every
            // setter would dereference null.
            _waykConnectionDataSource = new Daldevel.RemoteDesktopManager.Business.DataSources.WaykConnectionDataSource();
        }

        /// <summary>
        /// Wraps an existing data source. The reference is kept rather than copied, so each setter
        /// writes straight into the caller's object and the caller sees the change at once. If null
        /// is passed, the getters fall back to false, 0 or null.
        /// </summary>
        public WaykConnectionDataSourceModel(Daldevel.RemoteDesktopManager.Business.DataSources.WaykConnectionDataSource waykConnectionDataSource) :
            base()
        {
            // Ownership stays with the caller. This model never replaces or releases the wrapped
            // object.
            _waykConnectionDataSource = waykConnectionDataSource;
        }

        /// <summary>
        /// Read-only keys like this one have no setter, so this model raises no notification for
        /// them. A screen bound to them only picks up a new value when it reads the key again.
        /// </summary>
        [Export("allowCustomImageDefaultValue")]
        public bool AllowCustomImageDefaultValue
        {
            // With no data source, boolean keys read as false. A bound checkbox then shows
            // unchecked instead of failing.
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				// The value is read fresh on each call and nothing is cached here. A change made
				// elsewhere to the wrapped object shows on the next read, but no observer of this
				// model is told about it.
				return _waykConnectionDataSource.AllowCustomImageDefaultValue;
			}
        }

        /// <summary>
        /// Read-only boolean key with no entry in the switch at the end of the class, so
        /// AutomaticallyNotifiesObserversForKey answers true for it. Its value can only change
        /// through the wrapped object.
        /// </summary>
        [Export("allowDataSourceSettingsHistory")]
        public bool AllowDataSourceSettingsHistory
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				// Passed through unchanged. Only the missing-object case above is given a
				// substitute value.
				return _waykConnectionDataSource.AllowDataSourceSettingsHistory;
			}
        }

        /// <summary>
        /// Writable boolean key. The setter below follows the pattern shared by every writable key
        /// in this class: compare, announce, assign, confirm, then raise the .NET event.
        /// </summary>
        [Export("allowOfflineCaching")]
        public bool AllowOfflineCaching
        {
            // Returns false when no data source is attached, matching the read-only keys.
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AllowOfflineCaching;
			}
			// Unlike the getter, the setter has no null guard. On a model built around a null data
			// source, the comparison below throws NullReferenceException before any notification
			// is sent or any value is written.
			set
            {
				// Equal values return early. Re-binding a control to its current value then raises
				// no Key-Value Observing or PropertyChanged traffic, and so cannot start an
				// observer feedback loop.
				if(_waykConnectionDataSource.AllowOfflineCaching != value)
                {
					// WillChangeValue must run before the assignment so that observers asking for
					// the old value receive the value that is about to be replaced.
					WillChangeValue("allowOfflineCaching");
					// The write goes straight to the wrapped data source. This model keeps no
					// copy, so the next getter call reflects it immediately.
					_waykConnectionDataSource.AllowOfflineCaching = value;
					// DidChangeValue must pair with the WillChangeValue above and use the same
					// key, or Key-Value Observing reports an unbalanced change. The key string
					// must equal the Export name exactly, including case.
					DidChangeValue("allowOfflineCaching");
					// Raised after the Key-Value Observing pair so .NET listeners see the new
					// value when they read it back. The event name is the Export key, not the C#
					// property name.
					OnPropertyChanged("allowOfflineCaching");
				}
			}
        }

        /// <summary>
        /// Writable boolean key that has a case in the switch at the end of the class. Observers
        /// therefore hear about its changes only through the WillChangeValue and DidChangeValue
        /// calls in this setter.
        /// </summary>
        [Export("allowOfflineEdit")]
        public bool AllowOfflineEdit
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AllowOfflineEdit;
			}
			set
            {
				// Example: with false stored, setting true passes this test and raises one
				// will/did pair and one PropertyChanged named "allowOfflineEdit". Setting true a
				// second time stops here and raises nothing.
				if(_waykConnectionDataSource.AllowOfflineEdit != value)
                {
					WillChangeValue("allowOfflineEdit");
					_waykConnectionDataSource.AllowOfflineEdit = value;
					DidChangeValue("allowOfflineEdit");
					OnPropertyChanged("allowOfflineEdit");
				}
			}
        }

        /// <summary>
        /// Stored and announced on its own, apart from the two allowOffline keys above. Setting it
        /// raises no notification for either of them.
        /// </summary>
        [Export("allowOfflineMode")]
        public bool AllowOfflineMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AllowOfflineMode;
			}
			set
            {
				if(_waykConnectionDataSource.AllowOfflineMode != value)
                {
					WillChangeValue("allowOfflineMode");
					_waykConnectionDataSource.AllowOfflineMode = value;
					DidChangeValue("allowOfflineMode");
					// OnPropertyChanged invokes its handlers synchronously, so every .NET listener
					// has run before control returns to whatever called the setter.
					OnPropertyChanged("allowOfflineMode");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. It follows the compare, will, assign, did, event order shared by
        /// all setters in this class.
        /// </summary>
        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AlwaysAskForPassword;
			}
			set
            {
				// Boolean equality is exact, so only an actual flip from false to true, or from
				// true to false, gets past this test.
				if(_waykConnectionDataSource.AlwaysAskForPassword != value)
                {
					WillChangeValue("alwaysAskForPassword");
					_waykConnectionDataSource.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("alwaysAskForPassword");
				}
			}
        }

        /// <summary>
        /// Read-only key with no setter and no switch entry. A binding can show it but cannot write
        /// it through this model.
        /// </summary>
        [Export("attachmentHistorySupported")]
        public bool AttachmentHistorySupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AttachmentHistorySupported;
			}
        }

        /// <summary>
        /// Writable string key. The getter tells two cases apart: a missing data source yields
        /// null, while a missing value yields an empty string.
        /// </summary>
        [Export("authAnvilHost")]
        public string AuthAnvilHost
        {
			get
            {
				// Null here means there is no data source at all, not an empty setting.
				if (_waykConnectionDataSource == null)
					return null;
				// A null value is turned into an empty string so a bound text field shows nothing
				// instead of a placeholder or an error. For example, an unset host reads as "".
				if (_waykConnectionDataSource.AuthAnvilHost == null)
					return String.Empty;
				// This line runs only when both the data source and the value are non-null. The
				// stored string is returned exactly as held, with no trimming or other change.
				return _waykConnectionDataSource.AuthAnvilHost;
			}
			set
            {
				// String inequality compares by value. Writing "" over a stored null counts as a
				// change: notifications fire and "" is stored, even though the getter already
				// showed "".
				if(_waykConnectionDataSource.AuthAnvilHost != value)
                {
					// Example: with "a" stored and "b" assigned, this call, the assignment, the
					// matching DidChangeValue and then OnPropertyChanged run in that order.
					// Assigning "b" again skips the whole block.
					WillChangeValue("authAnvilHost");
					// Null can be written through this setter and is stored as null, yet the
					// getter still reports it as "".
					_waykConnectionDataSource.AuthAnvilHost = value;
					DidChangeValue("authAnvilHost");
					OnPropertyChanged("authAnvilHost");
				}
			}
        }

        /// <summary>
        /// String key with the same read rules as authAnvilHost: a null data source reads as null,
        /// and a null stored value reads as an empty string.
        /// </summary>
        [Export("authAnvilSiteId")]
        public string AuthAnvilSiteId
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.AuthAnvilSiteId == null)
					return String.Empty;
				return _waykConnectionDataSource.AuthAnvilSiteId;
			}
			set
            {
				// Writing null over a stored "" also passes this test, because null and "" are
				// unequal under string inequality. Notifications fire even though the getter shows
				// "" both before and after.
				if(_waykConnectionDataSource.AuthAnvilSiteId != value)
                {
					WillChangeValue("authAnvilSiteId");
					_waykConnectionDataSource.AuthAnvilSiteId = value;
					DidChangeValue("authAnvilSiteId");
					OnPropertyChanged("authAnvilSiteId");
				}
			}
        }

        /// <summary>
        /// Read-only boolean with no setter here. Any change happens inside the wrapped object and
        /// is not announced by this model.
        /// </summary>
        [Export("authenticationWithActiveDirectory")]
        public bool AuthenticationWithActiveDirectory
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AuthenticationWithActiveDirectory;
			}
        }

        /// <summary>
        /// Read-only boolean. Reads return false both when the wrapped flag is false and when no
        /// data source is attached.
        /// </summary>
        [Export("authenticationWithAzureAD")]
        public bool AuthenticationWithAzureAD
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AuthenticationWithAzureAD;
			}
        }

        /// <summary>
        /// Writable boolean key listed in the switch. Its setter is the only place in this class
        /// that writes the matching field of the wrapped object.
        /// </summary>
        [Export("autoDetectServerReachability")]
        public bool AutoDetectServerReachability
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AutoDetectServerReachability;
			}
			set
            {
				// Comparing first keeps a binding that pushes back the value it just read from
				// raising a will/did pair.
				if(_waykConnectionDataSource.AutoDetectServerReachability != value)
                {
					WillChangeValue("autoDetectServerReachability");
					_waykConnectionDataSource.AutoDetectServerReachability = value;
					DidChangeValue("autoDetectServerReachability");
					OnPropertyChanged("autoDetectServerReachability");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. Its setter raises exactly one Key-Value Observing pair and one
        /// PropertyChanged per real change.
        /// </summary>
        [Export("autoGoOffline")]
        public bool AutoGoOffline
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.AutoGoOffline;
			}
			set
            {
				if(_waykConnectionDataSource.AutoGoOffline != value)
                {
					WillChangeValue("autoGoOffline");
					_waykConnectionDataSource.AutoGoOffline = value;
					DidChangeValue("autoGoOffline");
					OnPropertyChanged("autoGoOffline");
				}
			}
        }

        /// <summary>
        /// Integer key. With no data source it reads as 0, the same as an interval actually set to
        /// 0, so the two cannot be told apart from here.
        /// </summary>
        [Export("autoRefreshInterval")]
        public int AutoRefreshInterval
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return 0;
				// The integer is returned as stored, with no clamping. Zero and negative values
				// reach the binding unchanged.
				return _waykConnectionDataSource.AutoRefreshInterval;
			}
			set
            {
				// Integer comparison. Setting 30 while 30 is stored changes nothing and raises
				// nothing.
				if(_waykConnectionDataSource.AutoRefreshInterval != value)
                {
					WillChangeValue("autoRefreshInterval");
					// Any int is accepted. For example, -5 or 0 is written as given, because the
					// setter checks only inequality and applies no range.
					_waykConnectionDataSource.AutoRefreshInterval = value;
					DidChangeValue("autoRefreshInterval");
					OnPropertyChanged("autoRefreshInterval");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. Its setter only stores the flag and raises notifications; nothing
        /// else in this class reacts to it.
        /// </summary>
        [Export("backupConfirmed")]
        public bool BackupConfirmed
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.BackupConfirmed;
			}
			set
            {
				if(_waykConnectionDataSource.BackupConfirmed != value)
                {
					WillChangeValue("backupConfirmed");
					_waykConnectionDataSource.BackupConfirmed = value;
					DidChangeValue("backupConfirmed");
					OnPropertyChanged("backupConfirmed");
				}
			}
        }

        /// <summary>
        /// Writable string key holding a path-like text. The value is stored exactly as given, with
        /// no normalisation or existence check in this model.
        /// </summary>
        [Export("backupDirectory")]
        public string BackupDirectory
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BackupDirectory == null)
					return String.Empty;
				return _waykConnectionDataSource.BackupDirectory;
			}
			set
            {
				// Compares by string value, so a path that differs only in letter case, such as
				// "/A" against "/a", counts as a change and is announced.
				if(_waykConnectionDataSource.BackupDirectory != value)
                {
					WillChangeValue("backupDirectory");
					_waykConnectionDataSource.BackupDirectory = value;
					DidChangeValue("backupDirectory");
					OnPropertyChanged("backupDirectory");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. No setter is exported for it here, and it has no switch entry.
        /// </summary>
        [Export("backupEnabled")]
        public bool BackupEnabled
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.BackupEnabled;
			}
        }

        /// <summary>
        /// Writable string key. On a read, a null stored name is shown to bindings as "".
        /// </summary>
        [Export("backupFileName")]
        public string BackupFileName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BackupFileName == null)
					return String.Empty;
				return _waykConnectionDataSource.BackupFileName;
			}
			set
            {
				// Value comparison means that assigning an equal but separate string instance
				// raises nothing.
				if(_waykConnectionDataSource.BackupFileName != value)
                {
					WillChangeValue("backupFileName");
					_waykConnectionDataSource.BackupFileName = value;
					DidChangeValue("backupFileName");
					OnPropertyChanged("backupFileName");
				}
			}
        }

        /// <summary>
        /// Holds secret material. It passes through unchanged in both directions, and each change
        /// is announced with its key name only, never its value.
        /// </summary>
        [Export("backupMasterkey")]
        public string BackupMasterkey
        {
			// As with every string getter here, a stored null comes back as "". Callers using this
			// key cannot tell an unset value from an empty one.
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BackupMasterkey == null)
					return String.Empty;
				return _waykConnectionDataSource.BackupMasterkey;
			}
			set
            {
				// The notification strings below carry only the key name; the old and new values
				// are fetched by observers through the getter, if they ask for them.
				if(_waykConnectionDataSource.BackupMasterkey != value)
                {
					WillChangeValue("backupMasterkey");
					_waykConnectionDataSource.BackupMasterkey = value;
					DidChangeValue("backupMasterkey");
					OnPropertyChanged("backupMasterkey");
				}
			}
        }

        /// <summary>
        /// Writable string key, one of several keys whose names begin with beforeConnectVPN. Each
        /// of them is stored and announced separately.
        /// </summary>
        [Export("beforeConnectVPNDomain")]
        public string BeforeConnectVPNDomain
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BeforeConnectVPNDomain == null)
					return String.Empty;
				return _waykConnectionDataSource.BeforeConnectVPNDomain;
			}
			set
            {
				if(_waykConnectionDataSource.BeforeConnectVPNDomain != value)
                {
					WillChangeValue("beforeConnectVPNDomain");
					_waykConnectionDataSource.BeforeConnectVPNDomain = value;
					DidChangeValue("beforeConnectVPNDomain");
					OnPropertyChanged("beforeConnectVPNDomain");
				}
			}
        }

        /// <summary>
        /// Writable string key. The getter and setter treat it as opaque text, with no parsing.
        /// </summary>
        [Export("beforeConnectVPNFileName")]
        public string BeforeConnectVPNFileName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BeforeConnectVPNFileName == null)
					return String.Empty;
				return _waykConnectionDataSource.BeforeConnectVPNFileName;
			}
			set
            {
				if(_waykConnectionDataSource.BeforeConnectVPNFileName != value)
                {
					WillChangeValue("beforeConnectVPNFileName");
					_waykConnectionDataSource.BeforeConnectVPNFileName = value;
					DidChangeValue("beforeConnectVPNFileName");
					OnPropertyChanged("beforeConnectVPNFileName");
				}
			}
        }

        /// <summary>
        /// Writable boolean key among the beforeConnectVPN keys. Changing it raises no notification
        /// for the string keys next to it.
        /// </summary>
        [Export("beforeConnectVPNOverrideCredentials")]
        public bool BeforeConnectVPNOverrideCredentials
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.BeforeConnectVPNOverrideCredentials;
			}
			set
            {
				if(_waykConnectionDataSource.BeforeConnectVPNOverrideCredentials != value)
                {
					WillChangeValue("beforeConnectVPNOverrideCredentials");
					_waykConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue("beforeConnectVPNOverrideCredentials");
					OnPropertyChanged("beforeConnectVPNOverrideCredentials");
				}
			}
        }

        /// <summary>
        /// Secret values are read and written as plain strings, exactly like the other string keys.
        /// </summary>
        [Export("beforeConnectVPNPassword")]
        public string BeforeConnectVPNPassword
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BeforeConnectVPNPassword == null)
					return String.Empty;
				return _waykConnectionDataSource.BeforeConnectVPNPassword;
			}
			set
            {
				// Only a real change in the stored text gets through. An unchanged value raises
				// nothing, so repeated writes of the same value stay silent.
				if(_waykConnectionDataSource.BeforeConnectVPNPassword != value)
                {
					WillChangeValue("beforeConnectVPNPassword");
					_waykConnectionDataSource.BeforeConnectVPNPassword = value;
					DidChangeValue("beforeConnectVPNPassword");
					OnPropertyChanged("beforeConnectVPNPassword");
				}
			}
        }

        /// <summary>
        /// Writable string key, and the last of the beforeConnectVPN group. It has its own switch
        /// case like the others.
        /// </summary>
        [Export("beforeConnectVPNUsername")]
        public string BeforeConnectVPNUsername
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.BeforeConnectVPNUsername == null)
					return String.Empty;
				return _waykConnectionDataSource.BeforeConnectVPNUsername;
			}
			set
            {
				if(_waykConnectionDataSource.BeforeConnectVPNUsername != value)
                {
					WillChangeValue("beforeConnectVPNUsername");
					_waykConnectionDataSource.BeforeConnectVPNUsername = value;
					DidChangeValue("beforeConnectVPNUsername");
					OnPropertyChanged("beforeConnectVPNUsername");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. It is not listed in the switch, so the class method's default answer
        /// applies.
        /// </summary>
        [Export("cachingEnabled")]
        public bool CachingEnabled
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.CachingEnabled;
			}
        }

        /// <summary>
        /// Writable string key. The identifier text is stored verbatim and compared by ordinal
        /// value before any notification.
        /// </summary>
        [Export("connectionCacheID")]
        public string ConnectionCacheID
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.ConnectionCacheID == null)
					return String.Empty;
				return _waykConnectionDataSource.ConnectionCacheID;
			}
			set
            {
				if(_waykConnectionDataSource.ConnectionCacheID != value)
                {
					WillChangeValue("connectionCacheID");
					_waykConnectionDataSource.ConnectionCacheID = value;
					DidChangeValue("connectionCacheID");
					OnPropertyChanged("connectionCacheID");
				}
			}
        }

        /// <summary>
        /// Read-only integer key. It returns 0 when no data source is attached.
        /// </summary>
        [Export("databaseVersion")]
        public int DatabaseVersion
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return 0;
				// Returned without conversion. A genuine 0 and a missing data source give the same
				// result, as the summary notes for integer keys.
				return _waykConnectionDataSource.DatabaseVersion;
			}
        }

        /// <summary>
        /// The key is spelled "dBID", with a lowercase d and an uppercase B. Bindings and the
        /// notification strings below must use this exact casing.
        /// </summary>
        [Export("dBID")]
        public string DBID
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DBID == null)
					return String.Empty;
				return _waykConnectionDataSource.DBID;
			}
			set
            {
				// The comparison and the assignment use the C# member DBID, while the three
				// notification calls use the key string. Only the strings need the special casing.
				if(_waykConnectionDataSource.DBID != value)
                {
					// Must match the Export key "dBID" character for character.
					WillChangeValue("dBID");
					_waykConnectionDataSource.DBID = value;
					DidChangeValue("dBID");
					OnPropertyChanged("dBID");
				}
			}
        }

        /// <summary>
        /// Read-only string key. No setter exists, so nothing in this class announces changes to
        /// it.
        /// </summary>
        [Export("defaultPrivateVaultSecurityProvider")]
        public string DefaultPrivateVaultSecurityProvider
        {
			// Read-only string key. It follows the same null and empty rules as the writable
			// string keys.
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DefaultPrivateVaultSecurityProvider == null)
					return String.Empty;
				return _waykConnectionDataSource.DefaultPrivateVaultSecurityProvider;
			}
        }

        /// <summary>
        /// Read-only boolean. This model gives no way to change it and never announces it.
        /// </summary>
        [Export("defaultSettingsRequired")]
        public bool DefaultSettingsRequired
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.DefaultSettingsRequired;
			}
        }

        /// <summary>
        /// The key is "description", but the C# name differs so it does not clash with NSObject's
        /// own Description member. Exporting this key replaces the NSObject description that
        /// Objective-C callers receive for this object.
        /// </summary>
        [Export("description")]
        public string WaykConnectionDataSourceDescription
        {
			get
            {
				// Returns null without a data source and "" for a missing description, the same
				// rule as the other string keys.
				if (_waykConnectionDataSource == null)
					return null;
				// Reads the wrapped object's Description member, not this model's NSObject
				// Description. The exported key is served by this property instead.
				if (_waykConnectionDataSource.Description == null)
					return String.Empty;
				return _waykConnectionDataSource.Description;
			}
        }

        /// <summary>
        /// Writable boolean key. Its setter uses the same guard and notification order as
        /// allowOfflineCaching.
        /// </summary>
        [Export("disableLock")]
        public bool DisableLock
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.DisableLock;
			}
			set
            {
				if(_waykConnectionDataSource.DisableLock != value)
                {
					WillChangeValue("disableLock");
					_waykConnectionDataSource.DisableLock = value;
					DidChangeValue("disableLock");
					OnPropertyChanged("disableLock");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. This model only stores it; nothing in this class reads it to
        /// decide anything.
        /// </summary>
        [Export("disableRevealPassword")]
        public bool DisableRevealPassword
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.DisableRevealPassword;
			}
			set
            {
				if(_waykConnectionDataSource.DisableRevealPassword != value)
                {
					WillChangeValue("disableRevealPassword");
					_waykConnectionDataSource.DisableRevealPassword = value;
					DidChangeValue("disableRevealPassword");
					OnPropertyChanged("disableRevealPassword");
				}
			}
        }

        /// <summary>
        /// Read-only string key. It is computed or held by the wrapped object, and this model can
        /// only read it.
        /// </summary>
        [Export("displayName")]
        public string DisplayName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DisplayName == null)
					return String.Empty;
				return _waykConnectionDataSource.DisplayName;
			}
        }

        /// <summary>
        /// Read-only string key with no switch entry. It reads as "" when the wrapped value is
        /// null.
        /// </summary>
        [Export("displayText")]
        public string DisplayText
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DisplayText == null)
					return String.Empty;
				return _waykConnectionDataSource.DisplayText;
			}
        }

        /// <summary>
        /// Writable string key. The four keys directly after it use the same getter and setter
        /// pattern, and each has its own entry in the switch.
        /// </summary>
        [Export("duo")]
        public string Duo
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.Duo == null)
					return String.Empty;
				return _waykConnectionDataSource.Duo;
			}
			set
            {
				if(_waykConnectionDataSource.Duo != value)
                {
					WillChangeValue("duo");
					_waykConnectionDataSource.Duo = value;
					DidChangeValue("duo");
					OnPropertyChanged("duo");
				}
			}
        }

        /// <summary>
        /// Writable string key. Its text is passed through unchanged in both directions.
        /// </summary>
        [Export("duoApiHostname")]
        public string DuoApiHostname
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DuoApiHostname == null)
					return String.Empty;
				return _waykConnectionDataSource.DuoApiHostname;
			}
			set
            {
				if(_waykConnectionDataSource.DuoApiHostname != value)
                {
					WillChangeValue("duoApiHostname");
					_waykConnectionDataSource.DuoApiHostname = value;
					DidChangeValue("duoApiHostname");
					OnPropertyChanged("duoApiHostname");
				}
			}
        }

        /// <summary>
        /// Writable string key. It is stored separately from safeDuoIntegrationKey, which has its
        /// own setter and notifications further down.
        /// </summary>
        [Export("duoIntegrationKey")]
        public string DuoIntegrationKey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DuoIntegrationKey == null)
					return String.Empty;
				return _waykConnectionDataSource.DuoIntegrationKey;
			}
			set
            {
				if(_waykConnectionDataSource.DuoIntegrationKey != value)
                {
					WillChangeValue("duoIntegrationKey");
					_waykConnectionDataSource.DuoIntegrationKey = value;
					DidChangeValue("duoIntegrationKey");
					OnPropertyChanged("duoIntegrationKey");
				}
			}
        }

        /// <summary>
        /// Setting this key raises no notification for safeDuoSecretKey, whatever the wrapped
        /// object does internally with the two values.
        /// </summary>
        [Export("duoSecretKey")]
        public string DuoSecretKey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DuoSecretKey == null)
					return String.Empty;
				return _waykConnectionDataSource.DuoSecretKey;
			}
			set
            {
				if(_waykConnectionDataSource.DuoSecretKey != value)
                {
					WillChangeValue("duoSecretKey");
					_waykConnectionDataSource.DuoSecretKey = value;
					DidChangeValue("duoSecretKey");
					OnPropertyChanged("duoSecretKey");
				}
			}
        }

        /// <summary>
        /// Writable string key, and the last of the group of five that starts at duo.
        /// </summary>
        [Export("duoUsername")]
        public string DuoUsername
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.DuoUsername == null)
					return String.Empty;
				return _waykConnectionDataSource.DuoUsername;
			}
			set
            {
				if(_waykConnectionDataSource.DuoUsername != value)
                {
					WillChangeValue("duoUsername");
					_waykConnectionDataSource.DuoUsername = value;
					DidChangeValue("duoUsername");
					OnPropertyChanged("duoUsername");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. This model neither changes it nor announces changes to it.
        /// </summary>
        [Export("forceSecureFieldsWhenAvailable")]
        public bool ForceSecureFieldsWhenAvailable
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.ForceSecureFieldsWhenAvailable;
			}
        }

        /// <summary>
        /// Writable string key. It reads as "" when unset and as null when no data source is
        /// attached.
        /// </summary>
        [Export("googleAuthenticator")]
        public string GoogleAuthenticator
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.GoogleAuthenticator == null)
					return String.Empty;
				return _waykConnectionDataSource.GoogleAuthenticator;
			}
			set
            {
				if(_waykConnectionDataSource.GoogleAuthenticator != value)
                {
					WillChangeValue("googleAuthenticator");
					_waykConnectionDataSource.GoogleAuthenticator = value;
					DidChangeValue("googleAuthenticator");
					OnPropertyChanged("googleAuthenticator");
				}
			}
        }

        /// <summary>
        /// Writable state flag. It goes through the same compare-and-notify setter as the settings
        /// keys.
        /// </summary>
        [Export("hasPromptedForMasterKey")]
        public bool HasPromptedForMasterKey
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.HasPromptedForMasterKey;
			}
			set
            {
				// Example: after a prompt sets true, a later write of true raises nothing. Only
				// resetting to false raises the next will/did pair.
				if(_waykConnectionDataSource.HasPromptedForMasterKey != value)
                {
					WillChangeValue("hasPromptedForMasterKey");
					_waykConnectionDataSource.HasPromptedForMasterKey = value;
					DidChangeValue("hasPromptedForMasterKey");
					OnPropertyChanged("hasPromptedForMasterKey");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. Any change to it happens inside the wrapped object and is not
        /// announced by this model.
        /// </summary>
        [Export("hasTwoFactorConfigured")]
        public bool HasTwoFactorConfigured
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.HasTwoFactorConfigured;
			}
        }

        /// <summary>
        /// Writable boolean key with a switch entry. Its changes are announced by hand in the
        /// setter below.
        /// </summary>
        [Export("hasVerifiedPromptForOfflineMode")]
        public bool HasVerifiedPromptForOfflineMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.HasVerifiedPromptForOfflineMode;
			}
			set
            {
				if(_waykConnectionDataSource.HasVerifiedPromptForOfflineMode != value)
                {
					WillChangeValue("hasVerifiedPromptForOfflineMode");
					_waykConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue("hasVerifiedPromptForOfflineMode");
					OnPropertyChanged("hasVerifiedPromptForOfflineMode");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. Like all getters here, it returns false when no data source is
        /// attached.
        /// </summary>
        [Export("isAccessRequestReady")]
        public bool IsAccessRequestReady
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAccessRequestReady;
			}
        }

        [Export("isAccessRequestSupported")]
        public bool IsAccessRequestSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAccessRequestSupported;
			}
        }

        /// <summary>
        /// Read-only boolean with no switch entry, so the default answer of the class method
        /// applies to it.
        /// </summary>
        [Export("isAdvancedDataSource")]
        public bool IsAdvancedDataSource
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAdvancedDataSource;
			}
        }

        [Export("isAuthenticated")]
        public bool IsAuthenticated
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAuthenticated;
			}
        }

        [Export("isAuthenticateSupported")]
        public bool IsAuthenticateSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAuthenticateSupported;
			}
        }

        /// <summary>
        /// Read-only capability flag. This model never consults it before allowing writes to other
        /// keys.
        /// </summary>
        [Export("isAutoRefreshSupported")]
        public bool IsAutoRefreshSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsAutoRefreshSupported;
			}
        }

        /// <summary>
        /// Read-only boolean passed straight through from the wrapped object.
        /// </summary>
        [Export("isConnectionDataSource")]
        public bool IsConnectionDataSource
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsConnectionDataSource;
			}
        }

        [Export("isCustomOffline")]
        public bool IsCustomOffline
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsCustomOffline;
			}
        }

        [Export("isCustomOfflineModeAvailable")]
        public bool IsCustomOfflineModeAvailable
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsCustomOfflineModeAvailable;
			}
        }

        [Export("isDataSourceSettingsSupported")]
        public bool IsDataSourceSettingsSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDataSourceSettingsSupported;
			}
        }

        /// <summary>
        /// Writable boolean key with a switch entry. Its getter follows the same false-on-missing
        /// rule as the other booleans.
        /// </summary>
        [Export("isDefault")]
        public bool IsDefault
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDefault;
			}
			// Changing this flag writes straight to the shared data source, so any other holder of
			// that object sees the new value.
			set
            {
				// Example: with true stored, assigning true returns here. Assigning false raises
				// one pair and one PropertyChanged named "isDefault".
				if(_waykConnectionDataSource.IsDefault != value)
                {
					WillChangeValue("isDefault");
					_waykConnectionDataSource.IsDefault = value;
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
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDeprecated;
			}
        }

        [Export("isDisableSqlUserManagementSupported")]
        public bool IsDisableSqlUserManagementSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDisableSqlUserManagementSupported;
			}
        }

        /// <summary>
        /// Only forwards the wrapped flag. This model keeps no disposal state of its own and still
        /// forwards every read and write whatever this returns.
        /// </summary>
        [Export("isDisposed")]
        public bool IsDisposed
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDisposed;
			}
        }

        [Export("isDuplicateFolderRemovalSupported")]
        public bool IsDuplicateFolderRemovalSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsDuplicateFolderRemovalSupported;
			}
        }

        [Export("isEnterpriseDataSource")]
        public bool IsEnterpriseDataSource
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsEnterpriseDataSource;
			}
        }

        [Export("isExpired")]
        public bool IsExpired
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsExpired;
			}
        }

        /// <summary>
        /// Writable boolean key. Its getter reads the wrapped flag live, the same as the others.
        /// </summary>
        [Export("isGoingOnline")]
        public bool IsGoingOnline
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsGoingOnline;
			}
			// Each assignment through this setter raises one notification per change, because
			// automatic notification is turned off for this key below.
			set
            {
				if(_waykConnectionDataSource.IsGoingOnline != value)
                {
					WillChangeValue("isGoingOnline");
					_waykConnectionDataSource.IsGoingOnline = value;
					DidChangeValue("isGoingOnline");
					OnPropertyChanged("isGoingOnline");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. No setter in this class checks it before writing.
        /// </summary>
        [Export("isInBatch")]
        public bool IsInBatch
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsInBatch;
			}
        }

        [Export("isIndexRebuildSupported")]
        public bool IsIndexRebuildSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsIndexRebuildSupported;
			}
        }

        /// <summary>
        /// Read-only boolean with no setter and no switch entry.
        /// </summary>
        [Export("isInternal")]
        public bool IsInternal
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsInternal;
			}
        }

        [Export("isLimitedMode")]
        public bool IsLimitedMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsLimitedMode;
			}
        }

        [Export("isLive")]
        public bool IsLive
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsLive;
			}
        }

        /// <summary>
        /// Writable boolean key. The setter below announces each flip once, through both the
        /// Key-Value Observing pair and the .NET event.
        /// </summary>
        [Export("isLogged")]
        public bool IsLogged
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsLogged;
			}
			set
            {
				if(_waykConnectionDataSource.IsLogged != value)
                {
					// Wrapping the write in the will/did pair lets observers that ask for old and
					// new values get false and true, or true and false, around a flip.
					WillChangeValue("isLogged");
					_waykConnectionDataSource.IsLogged = value;
					DidChangeValue("isLogged");
					OnPropertyChanged("isLogged");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. A missing data source reads as false, which a bound control shows
        /// the same way as a real false.
        /// </summary>
        [Export("isOffline")]
        public bool IsOffline
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsOffline;
			}
			// Offline state is written straight through. Observers of "isOffline" are told only
			// when the value actually flips.
			set
            {
				if(_waykConnectionDataSource.IsOffline != value)
                {
					WillChangeValue("isOffline");
					_waykConnectionDataSource.IsOffline = value;
					DidChangeValue("isOffline");
					OnPropertyChanged("isOffline");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. Writing the value it already has raises nothing.
        /// </summary>
        [Export("isOfflineCacheDirty")]
        public bool IsOfflineCacheDirty
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsOfflineCacheDirty;
			}
			set
            {
				if(_waykConnectionDataSource.IsOfflineCacheDirty != value)
                {
					WillChangeValue("isOfflineCacheDirty");
					_waykConnectionDataSource.IsOfflineCacheDirty = value;
					DidChangeValue("isOfflineCacheDirty");
					OnPropertyChanged("isOfflineCacheDirty");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. It is stored and announced apart from isOffline and
        /// isOfflineCacheDirty.
        /// </summary>
        [Export("isOfflineInitialized")]
        public bool IsOfflineInitialized
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsOfflineInitialized;
			}
			set
            {
				if(_waykConnectionDataSource.IsOfflineInitialized != value)
                {
					WillChangeValue("isOfflineInitialized");
					_waykConnectionDataSource.IsOfflineInitialized = value;
					DidChangeValue("isOfflineInitialized");
					OnPropertyChanged("isOfflineInitialized");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. It is forwarded from the wrapped object with no substitute value
        /// other than false for a missing object.
        /// </summary>
        [Export("isPrivateVaultFavoritesSupported")]
        public bool IsPrivateVaultFavoritesSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsPrivateVaultFavoritesSupported;
			}
        }

        [Export("isPrivateVaultMigrationSupported")]
        public bool IsPrivateVaultMigrationSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsPrivateVaultMigrationSupported;
			}
        }

        /// <summary>
        /// Only reports the wrapped flag. The setters in this class do not consult it, so writes
        /// through them go ahead whatever it returns.
        /// </summary>
        [Export("isReadOnly")]
        public bool IsReadOnly
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsReadOnly;
			}
        }

        /// <summary>
        /// Writable boolean key with its own switch case, announced only by the setter below.
        /// </summary>
        [Export("isReady")]
        public bool IsReady
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsReady;
			}
			set
            {
				// Example: if two writes of true arrive in a row, only the first is announced and
				// the second stops at this comparison.
				if(_waykConnectionDataSource.IsReady != value)
                {
					WillChangeValue("isReady");
					_waykConnectionDataSource.IsReady = value;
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
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsSecuritySupported;
			}
        }

        [Export("isServerBackupSupported")]
        public bool IsServerBackupSupported
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsServerBackupSupported;
			}
        }

        /// <summary>
        /// Read-only boolean. A missing data source reads as false here, the same as a real false.
        /// </summary>
        [Export("isTwoFactorAvailable")]
        public bool IsTwoFactorAvailable
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsTwoFactorAvailable;
			}
        }

        [Export("isTwoFactorLocked")]
        public bool IsTwoFactorLocked
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.IsTwoFactorLocked;
			}
        }

        /// <summary>
        /// Writable string key. A null message reads back as "", so a bound label is left empty
        /// rather than showing null.
        /// </summary>
        [Export("lastSystemMessage")]
        public string LastSystemMessage
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.LastSystemMessage == null)
					return String.Empty;
				return _waykConnectionDataSource.LastSystemMessage;
			}
			set
            {
				// A message that repeats the stored text exactly is not announced again, even if
				// it was assigned anew.
				if(_waykConnectionDataSource.LastSystemMessage != value)
                {
					WillChangeValue("lastSystemMessage");
					_waykConnectionDataSource.LastSystemMessage = value;
					DidChangeValue("lastSystemMessage");
					OnPropertyChanged("lastSystemMessage");
				}
			}
        }

        /// <summary>
        /// Writable string key. It is compared and stored exactly as given, including letter case.
        /// </summary>
        [Export("lockUICode")]
        public string LockUICode
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.LockUICode == null)
					return String.Empty;
				return _waykConnectionDataSource.LockUICode;
			}
			set
            {
				if(_waykConnectionDataSource.LockUICode != value)
                {
					WillChangeValue("lockUICode");
					_waykConnectionDataSource.LockUICode = value;
					DidChangeValue("lockUICode");
					OnPropertyChanged("lockUICode");
				}
			}
        }

        /// <summary>
        /// Read-only boolean passed through from the wrapped object.
        /// </summary>
        [Export("masterPasswordEnabled")]
        public bool MasterPasswordEnabled
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.MasterPasswordEnabled;
			}
        }

        [Export("mustFetchBadges")]
        public bool MustFetchBadges
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.MustFetchBadges;
			}
        }

        /// <summary>
        /// Read-only boolean. This model does not act on it; it only reports it.
        /// </summary>
        [Export("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.MustResolveSensitiveProperties;
			}
        }

        /// <summary>
        /// Writable name key. The matching "name" entry in the switch below must stay in step with
        /// this setter.
        /// </summary>
        [Export("name")]
        public string Name
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.Name == null)
					return String.Empty;
				return _waykConnectionDataSource.Name;
			}
			set
            {
				// Example: renaming from "Main" to "Backup" raises a "name" pair and
				// PropertyChanged. Writing "Main" over "Main" raises nothing.
				if(_waykConnectionDataSource.Name != value)
                {
					WillChangeValue("name");
					_waykConnectionDataSource.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("name");
				}
			}
        }

        /// <summary>
        /// Read-only string key with no switch entry. It reads as "" when the wrapped value is
        /// null.
        /// </summary>
        [Export("nameID")]
        public string NameID
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.NameID == null)
					return String.Empty;
				return _waykConnectionDataSource.NameID;
			}
        }

        /// <summary>
        /// Writable integer key, compared by value before any notification is raised.
        /// </summary>
        [Export("offlineVersion")]
        public int OfflineVersion
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return 0;
				return _waykConnectionDataSource.OfflineVersion;
			}
			set
            {
				// Example: with 3 stored, writing 4 raises one pair and PropertyChanged named
				// "offlineVersion". Writing 3 leaves everything untouched.
				if(_waykConnectionDataSource.OfflineVersion != value)
                {
					WillChangeValue("offlineVersion");
					_waykConnectionDataSource.OfflineVersion = value;
					DidChangeValue("offlineVersion");
					OnPropertyChanged("offlineVersion");
				}
			}
        }

        /// <summary>
        /// Writable string key. It follows the null and empty rules shared by all string getters.
        /// </summary>
        [Export("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.OnlineBackupDataSourceName == null)
					return String.Empty;
				return _waykConnectionDataSource.OnlineBackupDataSourceName;
			}
			set
            {
				if(_waykConnectionDataSource.OnlineBackupDataSourceName != value)
                {
					WillChangeValue("onlineBackupDataSourceName");
					_waykConnectionDataSource.OnlineBackupDataSourceName = value;
					DidChangeValue("onlineBackupDataSourceName");
					OnPropertyChanged("onlineBackupDataSourceName");
				}
			}
        }

        /// <summary>
        /// Writable string key holding a file name. It is stored verbatim, with no path handling in
        /// this model.
        /// </summary>
        [Export("privateVaultFileName")]
        public string PrivateVaultFileName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.PrivateVaultFileName == null)
					return String.Empty;
				return _waykConnectionDataSource.PrivateVaultFileName;
			}
			set
            {
				if(_waykConnectionDataSource.PrivateVaultFileName != value)
                {
					WillChangeValue("privateVaultFileName");
					_waykConnectionDataSource.PrivateVaultFileName = value;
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
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.PrivateVaultMasterKeyPassword == null)
					return String.Empty;
				return _waykConnectionDataSource.PrivateVaultMasterKeyPassword;
			}
			set
            {
				// Compared by ordinal value, so a change in letter case alone counts as a change
				// and is announced.
				if(_waykConnectionDataSource.PrivateVaultMasterKeyPassword != value)
                {
					WillChangeValue("privateVaultMasterKeyPassword");
					_waykConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					DidChangeValue("privateVaultMasterKeyPassword");
					OnPropertyChanged("privateVaultMasterKeyPassword");
				}
			}
        }

        /// <summary>
        /// Read-only boolean. It is separate from the writable
        /// privateVaultPromptForMasterKeyPassword key below.
        /// </summary>
        [Export("privateVaultMode")]
        public bool PrivateVaultMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.PrivateVaultMode;
			}
        }

        /// <summary>
        /// Writable boolean key. Its switch case keeps its notifications limited to the setter's
        /// own pair.
        /// </summary>
        [Export("privateVaultPromptForMasterKeyPassword")]
        public bool PrivateVaultPromptForMasterKeyPassword
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.PrivateVaultPromptForMasterKeyPassword;
			}
			set
            {
				if(_waykConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value)
                {
					WillChangeValue("privateVaultPromptForMasterKeyPassword");
					_waykConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue("privateVaultPromptForMasterKeyPassword");
					OnPropertyChanged("privateVaultPromptForMasterKeyPassword");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. A real flip raises one pair and one PropertyChanged.
        /// </summary>
        [Export("promptForOfflineMode")]
        public bool PromptForOfflineMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.PromptForOfflineMode;
			}
			set
            {
				if(_waykConnectionDataSource.PromptForOfflineMode != value)
                {
					WillChangeValue("promptForOfflineMode");
					_waykConnectionDataSource.PromptForOfflineMode = value;
					DidChangeValue("promptForOfflineMode");
					OnPropertyChanged("promptForOfflineMode");
				}
			}
        }

        /// <summary>
        /// Writable boolean key. This model stores it and announces changes, with no further
        /// checks.
        /// </summary>
        [Export("protectWithFingerprint")]
        public bool ProtectWithFingerprint
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.ProtectWithFingerprint;
			}
			set
            {
				if(_waykConnectionDataSource.ProtectWithFingerprint != value)
                {
					WillChangeValue("protectWithFingerprint");
					_waykConnectionDataSource.ProtectWithFingerprint = value;
					DidChangeValue("protectWithFingerprint");
					OnPropertyChanged("protectWithFingerprint");
				}
			}
        }

        /// <summary>
        /// Writable string key. Its text is compared by value before anything is raised.
        /// </summary>
        [Export("repositoryID")]
        public string RepositoryID
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.RepositoryID == null)
					return String.Empty;
				return _waykConnectionDataSource.RepositoryID;
			}
			set
            {
				if(_waykConnectionDataSource.RepositoryID != value)
                {
					WillChangeValue("repositoryID");
					_waykConnectionDataSource.RepositoryID = value;
					DidChangeValue("repositoryID");
					OnPropertyChanged("repositoryID");
				}
			}
        }

        /// <summary>
        /// Paired with the key without the safe prefix. Each is stored, compared and announced on
        /// its own, and setting one raises no notification for the other.
        /// </summary>
        [Export("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SafeBackupMasterkey == null)
					return String.Empty;
				return _waykConnectionDataSource.SafeBackupMasterkey;
			}
			set
            {
				// A change to this key is announced only under "safeBackupMasterkey". Observers of
				// "backupMasterkey" are not told, even if the wrapped object links the two.
				if(_waykConnectionDataSource.SafeBackupMasterkey != value)
                {
					WillChangeValue("safeBackupMasterkey");
					_waykConnectionDataSource.SafeBackupMasterkey = value;
					DidChangeValue("safeBackupMasterkey");
					OnPropertyChanged("safeBackupMasterkey");
				}
			}
        }

        /// <summary>
        /// Writable string key. Its own switch case keeps automatic notification off for it, like
        /// its unprefixed partner.
        /// </summary>
        [Export("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SafeBeforeConnectVPNPassword == null)
					return String.Empty;
				return _waykConnectionDataSource.SafeBeforeConnectVPNPassword;
			}
			set
            {
				if(_waykConnectionDataSource.SafeBeforeConnectVPNPassword != value)
                {
					WillChangeValue("safeBeforeConnectVPNPassword");
					_waykConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					DidChangeValue("safeBeforeConnectVPNPassword");
					OnPropertyChanged("safeBeforeConnectVPNPassword");
				}
			}
        }

        /// <summary>
        /// Writable string key. It is compared, stored and announced apart from duoIntegrationKey.
        /// </summary>
        [Export("safeDuoIntegrationKey")]
        public string SafeDuoIntegrationKey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SafeDuoIntegrationKey == null)
					return String.Empty;
				return _waykConnectionDataSource.SafeDuoIntegrationKey;
			}
			set
            {
				if(_waykConnectionDataSource.SafeDuoIntegrationKey != value)
                {
					WillChangeValue("safeDuoIntegrationKey");
					_waykConnectionDataSource.SafeDuoIntegrationKey = value;
					DidChangeValue("safeDuoIntegrationKey");
					OnPropertyChanged("safeDuoIntegrationKey");
				}
			}
        }

        /// <summary>
        /// Writable string key. It reads as "" when unset and as null without a data source.
        /// </summary>
        [Export("safeDuoSecretKey")]
        public string SafeDuoSecretKey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SafeDuoSecretKey == null)
					return String.Empty;
				return _waykConnectionDataSource.SafeDuoSecretKey;
			}
			set
            {
				if(_waykConnectionDataSource.SafeDuoSecretKey != value)
                {
					WillChangeValue("safeDuoSecretKey");
					_waykConnectionDataSource.SafeDuoSecretKey = value;
					DidChangeValue("safeDuoSecretKey");
					OnPropertyChanged("safeDuoSecretKey");
				}
			}
        }

        /// <summary>
        /// Writable string key, the last of the keys whose names begin with safe. Each has its own
        /// case in the switch.
        /// </summary>
        [Export("safePrivateVaultMasterKeyPassword")]
        public string SafePrivateVaultMasterKeyPassword
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SafePrivateVaultMasterKeyPassword == null)
					return String.Empty;
				return _waykConnectionDataSource.SafePrivateVaultMasterKeyPassword;
			}
			set
            {
				if(_waykConnectionDataSource.SafePrivateVaultMasterKeyPassword != value)
                {
					WillChangeValue("safePrivateVaultMasterKeyPassword");
					_waykConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					DidChangeValue("safePrivateVaultMasterKeyPassword");
					OnPropertyChanged("safePrivateVaultMasterKeyPassword");
				}
			}
        }

        /// <summary>
        /// Read-only string key. With no setter here, it changes only inside the wrapped object.
        /// </summary>
        [Export("subTypeValue")]
        public string SubTypeValue
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SubTypeValue == null)
					return String.Empty;
				return _waykConnectionDataSource.SubTypeValue;
			}
        }

        /// <summary>
        /// First of a run of read-only boolean keys that ends at supportVirtualFolders. None of
        /// them has a setter or a switch entry, so the class method's default answer applies to
        /// each.
        /// </summary>
        [Export("supportBackup")]
        public bool SupportBackup
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportBackup;
			}
        }

        [Export("supportDatabaseDiagnostic")]
        public bool SupportDatabaseDiagnostic
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportDatabaseDiagnostic;
			}
        }

        [Export("supportDataSourceInfoHtml")]
        public bool SupportDataSourceInfoHtml
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportDataSourceInfoHtml;
			}
        }

        [Export("supportDisablingDefaultTemplateEditing")]
        public bool SupportDisablingDefaultTemplateEditing
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportDisablingDefaultTemplateEditing;
			}
        }

        [Export("supportDocumentationTabVisibility")]
        public bool SupportDocumentationTabVisibility
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportDocumentationTabVisibility;
			}
        }

        /// <summary>
        /// Read-only boolean in the support run. It returns false without a data source.
        /// </summary>
        [Export("supportDynamicRootCreation")]
        public bool SupportDynamicRootCreation
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportDynamicRootCreation;
			}
        }

        [Export("supportEntryExpiringNotification")]
        public bool SupportEntryExpiringNotification
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportEntryExpiringNotification;
			}
        }

        [Export("supportHandbookPageSummaries")]
        public bool SupportHandbookPageSummaries
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportHandbookPageSummaries;
			}
        }

        [Export("supportIntelligentCaching")]
        public bool SupportIntelligentCaching
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportIntelligentCaching;
			}
        }

        [Export("supportLastUsageLogs")]
        public bool SupportLastUsageLogs
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportLastUsageLogs;
			}
        }

        /// <summary>
        /// Read-only boolean. This model never acts on it; callers read it to decide for
        /// themselves.
        /// </summary>
        [Export("supportLogOff")]
        public bool SupportLogOff
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportLogOff;
			}
        }

        [Export("supportMasterKey")]
        public bool SupportMasterKey
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportMasterKey;
			}
        }

        [Export("supportMultiVaultSearch")]
        public bool SupportMultiVaultSearch
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportMultiVaultSearch;
			}
        }

        [Export("supportOfflineMode")]
        public bool SupportOfflineMode
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportOfflineMode;
			}
        }

        [Export("supportOverrideConnectionCredentialsWithPAM")]
        public bool SupportOverrideConnectionCredentialsWithPAM
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM;
			}
        }

        [Export("supportPackDataSource")]
        public bool SupportPackDataSource
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportPackDataSource;
			}
        }

        /// <summary>
        /// Read-only boolean, passed straight through with the same missing-object fallback as the
        /// rest.
        /// </summary>
        [Export("supportPAM")]
        public bool SupportPAM
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportPAM;
			}
        }

        [Export("supportPAMApproval")]
        public bool SupportPAMApproval
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportPAMApproval;
			}
        }

        [Export("supportPingOnline")]
        public bool SupportPingOnline
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportPingOnline;
			}
        }

        [Export("supportRecordingServer")]
        public bool SupportRecordingServer
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportRecordingServer;
			}
        }

        [Export("supportRemoteCommandsThroughDataSource")]
        public bool SupportRemoteCommandsThroughDataSource
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportRemoteCommandsThroughDataSource;
			}
        }

        [Export("supportRemoteTRPRecording")]
        public bool SupportRemoteTRPRecording
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportRemoteTRPRecording;
			}
        }

        [Export("supportReports")]
        public bool SupportReports
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportReports;
			}
        }

        [Export("supportRoamingSettings")]
        public bool SupportRoamingSettings
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportRoamingSettings;
			}
        }

        /// <summary>
        /// The key name here starts with "supports", not "support". Bindings must use this exact
        /// spelling.
        /// </summary>
        [Export("supportsChildGroupRename")]
        public bool SupportsChildGroupRename
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportsChildGroupRename;
			}
        }

        [Export("supportServerCacheReset")]
        public bool SupportServerCacheReset
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportServerCacheReset;
			}
        }

        [Export("supportTemplatePermissions")]
        public bool SupportTemplatePermissions
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportTemplatePermissions;
			}
        }

        [Export("supportTimeBasedAccess")]
        public bool SupportTimeBasedAccess
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportTimeBasedAccess;
			}
        }

        [Export("supportUserTimeBasedAccess")]
        public bool SupportUserTimeBasedAccess
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportUserTimeBasedAccess;
			}
        }

        [Export("supportValidateToken")]
        public bool SupportValidateToken
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.SupportValidateToken;
			}
        }

        [Export("supportVirtualFolders")]
        public bool SupportVirtualFolders
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				// Last key of the read-only support run. Its value comes only from the wrapped
				// object.
				return _waykConnectionDataSource.SupportVirtualFolders;
			}
        }

        /// <summary>
        /// Read-only string key. A missing value reads as "", while a missing data source reads as
        /// null.
        /// </summary>
        [Export("svgName")]
        public string SvgName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.SvgName == null)
					return String.Empty;
				return _waykConnectionDataSource.SvgName;
			}
        }

        /// <summary>
        /// Read-only string key. It reads as "" for a null value and as null without a data source.
        /// </summary>
        [Export("typeName")]
        public string TypeName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.TypeName == null)
					return String.Empty;
				return _waykConnectionDataSource.TypeName;
			}
        }

        /// <summary>
        /// Writable boolean key. Its setter announces a flip once and ignores writes of the current
        /// value.
        /// </summary>
        [Export("userCancelled")]
        public bool UserCancelled
        {
            get
            {
				if (_waykConnectionDataSource == null)
					return false;
				return _waykConnectionDataSource.UserCancelled;
			}
			set
            {
				if(_waykConnectionDataSource.UserCancelled != value)
                {
					WillChangeValue("userCancelled");
					_waykConnectionDataSource.UserCancelled = value;
					DidChangeValue("userCancelled");
					OnPropertyChanged("userCancelled");
				}
			}
        }

        /// <summary>
        /// Writable string key, following the same null-to-empty rule for reads and value
        /// comparison for writes.
        /// </summary>
        [Export("userName")]
        public string UserName
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.UserName == null)
					return String.Empty;
				return _waykConnectionDataSource.UserName;
			}
			set
            {
				// Example: replacing "alice" with "bob" announces "userName". Replacing "bob" with
				// "bob" returns without raising anything.
				if(_waykConnectionDataSource.UserName != value)
                {
					WillChangeValue("userName");
					_waykConnectionDataSource.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("userName");
				}
			}
        }

        /// <summary>
        /// Writable string key. A null stored stamp reads as "", which callers cannot tell apart
        /// from an empty stamp.
        /// </summary>
        [Export("versionStamp")]
        public string VersionStamp
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.VersionStamp == null)
					return String.Empty;
				return _waykConnectionDataSource.VersionStamp;
			}
			set
            {
				if(_waykConnectionDataSource.VersionStamp != value)
                {
					WillChangeValue("versionStamp");
					_waykConnectionDataSource.VersionStamp = value;
					DidChangeValue("versionStamp");
					OnPropertyChanged("versionStamp");
				}
			}
        }

        /// <summary>
        /// Writable string key. It is stored exactly as given, with no host validation in this
        /// model.
        /// </summary>
        [Export("waykHost")]
        public string WaykHost
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.WaykHost == null)
					return String.Empty;
				return _waykConnectionDataSource.WaykHost;
			}
			set
            {
				if(_waykConnectionDataSource.WaykHost != value)
                {
					WillChangeValue("waykHost");
					_waykConnectionDataSource.WaykHost = value;
					DidChangeValue("waykHost");
					OnPropertyChanged("waykHost");
				}
			}
        }

        /// <summary>
        /// Writable string key, the last writable key before the event and the notification switch.
        /// </summary>
        [Export("yubikey")]
        public string Yubikey
        {
			get
            {
				if (_waykConnectionDataSource == null)
					return null;
				if (_waykConnectionDataSource.Yubikey == null)
					return String.Empty;
				return _waykConnectionDataSource.Yubikey;
			}
			set
            {
				if(_waykConnectionDataSource.Yubikey != value)
                {
					WillChangeValue("yubikey");
					_waykConnectionDataSource.Yubikey = value;
					DidChangeValue("yubikey");
					OnPropertyChanged("yubikey");
				}
			}
        }

        /// <summary>
        /// The .NET change event, for managed listeners alongside Key-Value Observing. The event
        /// arguments carry the Objective-C key name, such as "userName", not the C# property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only from setters, and only after the value has been stored and DidChangeValue
        /// has run.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call makes this a no-op when nothing is subscribed. The event
            // fires on the thread that ran the setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Keys listed here are reported as not auto-notifying before the switch is consulted. When
        /// the field is null, only the switch decides.
        /// </summary>
        private static readonly string[] _automaticallyNotifiesObserversForKeyExcludeList;

        /// <summary>
        /// Foundation calls this class method for each observed key. Returning false stops
        /// automatic notifications, which are sent around setter calls. Keys whose setters call
        /// WillChangeValue and DidChangeValue themselves must return false, or observers receive
        /// every change twice.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The null check lets the exclusion list be absent without throwing.
            if (_automaticallyNotifiesObserversForKeyExcludeList != null)
            {
                // Linq Contains uses ordinal string equality here, so keys must match exactly.
                // "dbid" would not match "dBID".
                if (System.Linq.Enumerable.Contains(_automaticallyNotifiesObserversForKeyExcludeList, key))
                {
                    // Returning here skips the switch, so a listed key is reported as not
                    // auto-notifying even if it has no hand-written setter.
                    return false;
                }
            }

            // Every key with a hand-written notifying setter must appear in this switch. When a
            // writable key is added above, add its exact Export name here too, or its changes are
            // announced twice.
            switch (key)
            {
                // All the cases from here to yubikey fall through to one return false. Their order
                // has no effect; only exact spelling matters.
                case "allowOfflineCaching":
                case "allowOfflineEdit":
                case "allowOfflineMode":
                case "alwaysAskForPassword":
                // String keys are listed alongside boolean and integer ones, because the switch
                // decides by key name only, not by type.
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
                // Matches the unusual casing of the dBID export. An entry with any other casing
                // would leave automatic notification on for that key.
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
                // The writable state flags from isDefault to isReady are listed here, so their
                // setters remain the only source of notifications for them.
                case "isDefault":
                case "isGoingOnline":
                case "isLogged":
                case "isOffline":
                case "isOfflineCacheDirty":
                case "isOfflineInitialized":
                case "isReady":
                case "lastSystemMessage":
                case "lockUICode":
                // Must stay in step with the name property's setter. Removing it would make each
                // rename reach observers twice.
                case "name":
                case "offlineVersion":
                case "onlineBackupDataSourceName":
                case "privateVaultFileName":
                case "privateVaultMasterKeyPassword":
                case "privateVaultPromptForMasterKeyPassword":
                case "promptForOfflineMode":
                case "protectWithFingerprint":
                case "repositoryID":
                // Each of the five keys that begin with safe needs its own case. Listing the
                // unprefixed key does not cover its prefixed partner.
                case "safeBackupMasterkey":
                case "safeBeforeConnectVPNPassword":
                case "safeDuoIntegrationKey":
                case "safeDuoSecretKey":
                case "safePrivateVaultMasterKeyPassword":
                case "userCancelled":
                case "userName":
                case "versionStamp":
                case "waykHost":
                // The last writable key. A new writable key added above needs a case inserted
                // among these.
                case "yubikey":
					// These keys are announced manually by their setters, so automatic
					// notification is turned off for them.
					return false;
				// Read-only keys and any key not listed fall through to true, keeping Foundation's
				// default behaviour for them.
				default:
                    // Example: "isReadOnly" matches no case and reaches this line, so Foundation's
                    // default handling stays on for it, while "userName" has already returned
                    // false above.
                    return true;
            }
        }

		/// <summary>
		/// Exposes the same wrapped object typed as the base class, so callers can hand it on
		/// without knowing the concrete type. Changes made through it bypass this model and raise
		/// no notifications.
		/// </summary>
		public Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource DataSource
        {
            get
            {
				// Returns the field itself, not a copy. With a null data source this getter
				// returns null, because it has no guard.
				return _waykConnectionDataSource;
			}
        }

        /// <summary>
        /// The identifier, formatted for display. It has no setter and is not listed in the switch
        /// above.
        /// </summary>
        [Export("id")]
        public string ID
        {
			get
            {
				// The identifier is formatted and then upper-cased. For example,
				// 3f2504e0-4f89-11d3-9a0c-0305e82c3301 becomes
				// 3F2504E0-4F89-11D3-9A0C-0305E82C3301. Like the other getters, this one returns
				// null when there is no data source.
				return _waykConnectionDataSource == null ? null : _waykConnectionDataSource.ID.ToString().ToUpper();
			}
        }

        /// <summary>
        /// The single backing object for every key. All reads and writes pass through it, so its
        /// lifetime governs what this model shows.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.DataSources.WaykConnectionDataSource _waykConnectionDataSource;
    }
}
