/*
 * Exposes one Dropbox connection data source to Cocoa key-value coding and bindings through a long
 * run of exported properties that all go through the same held object. Each getter first checks
 * whether an object is held. Without one it returns a fixed fallback; with one it reads the value
 * on every call and turns a null string into an empty one. Each standard setter compares the new
 * value with the current one, stores it between a WillChangeValue and DidChangeValue pair for its
 * exported key, and then raises PropertyChanged. The static AutomaticallyNotifiesObserversForKey
 * lists those settable keys so that Cocoa leaves their notifications to the setters. Mode and
 * offlineMode follow their own rules at the end.
 */
using System;
using System.ComponentModel;
using System.Linq;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager;

using Foundation;


namespace Client.Scaffolds
{
	/// <summary>
	/// Wraps one DropBoxConnectionDataSource for the macOS interface. Every setting is exposed both
	/// as a C# property and under an exported key used by key-value coding and bindings. Reads fall
	/// back to false, 0 or null when no data source is held. Writes report a real change to Cocoa
	/// observers first and then through PropertyChanged.
	/// </summary>
	public class DropBoxConnectionDataSourceModel : NSObject, IConnectionDataSourceModel {
		/// <summary>
		/// Every exported property reads from and writes to this one object. It is assigned only in
		/// the constructors, and no member of this class replaces it afterwards.
		/// </summary>
		private DropBoxConnectionDataSource dropBoxConnectionDataSource;
		/// <summary>
		/// AutomaticallyNotifiesObserversForKey consults this array before its switch. When the
		/// array is non-null, any key it contains makes the method return false, whether or not the
		/// switch lists that key. Because the array is static, its contents apply to every instance
		/// of the class at once.
		/// </summary>
		private static readonly string[] _excludedProperties;

		/// <summary>
		/// The runtime uses this constructor when it needs a managed object for an existing native
		/// one. A fresh DropBoxConnectionDataSource is created so that such an instance starts with
		/// that type's defaults rather than with no data source.
		/// </summary>
		public DropBoxConnectionDataSourceModel (IntPtr handle) : base (handle)
		{
			// After this line the field is non-null. An instance built from a native handle
			// therefore reaches a real object in both its getters and its setters, and never sees
			// the false, 0 or null fallbacks.
			this.dropBoxConnectionDataSource = new DropBoxConnectionDataSource ();
		}

		/// <summary>
		/// Wraps the caller's data source instead of creating one, so writes through this class
		/// change that same object. null is accepted, and every getter then returns its fallback
		/// value.
		/// </summary>
		public DropBoxConnectionDataSourceModel(DropBoxConnectionDataSource dropBoxConnectionDataSource)
		{
			// The reference is stored as given, so this model and the caller share one object. A
			// change the caller makes later through its own reference shows up on this model's
			// next read, but this class sends no notification for it.
			this.dropBoxConnectionDataSource = dropBoxConnectionDataSource;
		}

		/// <summary>
		/// Raised after a setting changes through one of the property setters, carrying the same
		/// key string as the Cocoa notification. Mode and the offlineMode flag never raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every standard setter calls this method with the C# property name, such as
		/// AllowOfflineCaching. The Cocoa calls in the same setter use the exported key, such as
		/// allowOfflineCaching. So .NET listeners and Cocoa observers see names that differ in the
		/// case of the first letter.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			// The delegate is copied to a local first. A listener removing itself on another
			// thread between the null test and the call then cannot leave the call with nothing to
			// invoke.
			PropertyChangedEventHandler handler = PropertyChanged;
			// If no listener is attached, nothing else happens. The setter that called this method
			// has already stored the value and sent its Cocoa pair either way.
			if (handler != null) {
				// Listeners run synchronously on the setter's thread, in the order they
				// subscribed. If one throws, the exception leaves the setter after the new value
				// is stored and DidChangeValue has run, and any listeners after it in the list do
				// not run.
				handler(this, new PropertyChangedEventArgs(name));
			} 
		}
			/// <summary>
			/// Every getter below follows this pattern. With no data source, a flag reads false, a
			/// number reads 0 and a string reads null. For flags and numbers, that is
			/// indistinguishable from a data source whose flag is off or whose value is zero.
			/// </summary>
			[Export("allowCustomImageDefaultValue")]
			public Boolean AllowCustomImageDefaultValue {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					// No copy is cached on this model. A value changed directly on the data source
					// therefore shows up on the next read, even though no notification announced
					// it.
					return dropBoxConnectionDataSource.AllowCustomImageDefaultValue;
				}
			}

			/// <summary>
			/// A property with only a getter, like this one, cannot be written through this class.
			/// Its key serves for display only.
			/// </summary>
			[Export("allowDataSourceSettingsHistory")]
			public Boolean AllowDataSourceSettingsHistory {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					// No setter is declared here. A binding can observe this key, but nothing in
					// this class can change it or send a change notification for it.
					return dropBoxConnectionDataSource.AllowDataSourceSettingsHistory;
				}
			}

			/// <summary>
			/// Every writable property below follows this setter pattern. When the value changes,
			/// the steps run in a fixed order: Cocoa "will change", store, Cocoa "did change", then
			/// the .NET event. Each property passes its own key string to both Cocoa calls and to
			/// the event.
			/// </summary>
			[Export("allowOfflineCaching")]
			public Boolean AllowOfflineCaching {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AllowOfflineCaching;
				}
				set {
					// An equal value ends the setter here. A binding that writes back the value it
					// just read sends no notification and fires no event.
					if (dropBoxConnectionDataSource.AllowOfflineCaching != value) {
						// WillChangeValue must come before the assignment and DidChangeValue after
						// it. Observers that ask for the old value capture it at the first call,
						// and the two calls must stay balanced. If the assignment throws, neither
						// DidChangeValue nor PropertyChanged runs, and the Will call is left
						// unmatched.
						WillChangeValue ("allowOfflineCaching");
						dropBoxConnectionDataSource.AllowOfflineCaching = value;
						DidChangeValue ("allowOfflineCaching");
						// PropertyChanged goes out last, after Cocoa observers have been told. By
						// then the new value is already stored, so .NET listeners that read it
						// back see the updated setting.
						OnPropertyChanged ("AllowOfflineCaching");
					}
				}
			}

			/// <summary>
			/// The exported key is the C# name with its first letter lowered, the same rule the
			/// other standard properties follow. The switch in AutomaticallyNotifiesObserversForKey
			/// lists both spellings.
			/// </summary>
			[Export("allowOfflineEdit")]
			public Boolean AllowOfflineEdit {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AllowOfflineEdit;
				}
				set {
					// Worked case: the data source holds false and a checkbox writes true. The
					// test passes, then WillChangeValue("allowOfflineEdit"), the store and
					// DidChangeValue("allowOfflineEdit") run, followed by PropertyChanged with
					// AllowOfflineEdit. A second write of true stops at this test.
					if (dropBoxConnectionDataSource.AllowOfflineEdit != value) {
						WillChangeValue ("allowOfflineEdit");
						dropBoxConnectionDataSource.AllowOfflineEdit = value;
						DidChangeValue ("allowOfflineEdit");
						OnPropertyChanged ("AllowOfflineEdit");
					}
				}
			}

			[Export("allowOfflineMode")]
			public Boolean AllowOfflineMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AllowOfflineMode;
				}
				set {
					// This stored flag is separate from the OfflineMode value behind the
					// offlineMode key at the end of the class. Writing one through this class
					// sends no notification for the other's key.
					if (dropBoxConnectionDataSource.AllowOfflineMode != value) {
						WillChangeValue ("allowOfflineMode");
						dropBoxConnectionDataSource.AllowOfflineMode = value;
						DidChangeValue ("allowOfflineMode");
						OnPropertyChanged ("AllowOfflineMode");
					}
				}
			}

			[Export("allowRetry")]
			public Boolean AllowRetry {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AllowRetry;
				}
				set {
					// A Boolean comparison: only a real flip from true to false or back reaches
					// the notifications. Repeated writes of the same value are silent.
					if (dropBoxConnectionDataSource.AllowRetry != value) {
						WillChangeValue ("allowRetry");
						dropBoxConnectionDataSource.AllowRetry = value;
						DidChangeValue ("allowRetry");
						OnPropertyChanged ("AllowRetry");
					}
				}
			}

			[Export("alwaysAskForPassword")]
			public Boolean AlwaysAskForPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AlwaysAskForPassword;
				}
				set {
					// Same order as the other setters. Observers of alwaysAskForPassword get the
					// old value at the Will call and the new one after the store.
					if (dropBoxConnectionDataSource.AlwaysAskForPassword != value) {
						WillChangeValue ("alwaysAskForPassword");
						dropBoxConnectionDataSource.AlwaysAskForPassword = value;
						DidChangeValue ("alwaysAskForPassword");
						OnPropertyChanged ("AlwaysAskForPassword");
					}
				}
			}

			/// <summary>
			/// Read-only, and its key is missing from the switch in
			/// AutomaticallyNotifiesObserversForKey, so that method answers true for
			/// attachmentHistorySupported.
			/// </summary>
			[Export("attachmentHistorySupported")]
			public Boolean AttachmentHistorySupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AttachmentHistorySupported;
				}
			}

			/// <summary>
			/// String getters keep two cases apart. null means no data source is held. An empty
			/// string means the data source holds null for this setting. A bound control therefore
			/// gets a non-null string whenever a data source is present.
			/// </summary>
			[Export("authAnvilHost")]
			public string AuthAnvilHost {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.AuthAnvilHost==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.AuthAnvilHost;
				}
				set {
					// This is ordinal string equality, so "Host" and "host" count as different and
					// both notifications fire. A stored null and an empty string also differ. The
					// getter shows a stored null as "", so writing that "" back replaces the null
					// with "" and notifies.
					if (dropBoxConnectionDataSource.AuthAnvilHost != value) {
						WillChangeValue ("authAnvilHost");
						dropBoxConnectionDataSource.AuthAnvilHost = value;
						DidChangeValue ("authAnvilHost");
						OnPropertyChanged ("AuthAnvilHost");
					}
				}
			}

			[Export("authAnvilSiteId")]
			public string AuthAnvilSiteId {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.AuthAnvilSiteId==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.AuthAnvilSiteId;
				}
				set {
					// The comparison does no trimming or case folding. With "42" stored, writing
					// "42" is silent, but writing " 42" or "042" counts as a change. The setter
					// stores the new text exactly as given and notifies.
					if (dropBoxConnectionDataSource.AuthAnvilSiteId != value) {
						WillChangeValue ("authAnvilSiteId");
						dropBoxConnectionDataSource.AuthAnvilSiteId = value;
						DidChangeValue ("authAnvilSiteId");
						OnPropertyChanged ("AuthAnvilSiteId");
					}
				}
			}

			/// <summary>
			/// Read-only. This class offers no way to switch this authentication flag, and it sends
			/// no notification for the key from here.
			/// </summary>
			[Export("authenticationWithActiveDirectory")]
			public Boolean AuthenticationWithActiveDirectory {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AuthenticationWithActiveDirectory;
				}
			}

			/// <summary>
			/// Like the flag above, this one is only read. Without a data source it reads false,
			/// the same as a data source that reports the option as off.
			/// </summary>
			[Export("authenticationWithAzureAD")]
			public Boolean AuthenticationWithAzureAD {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AuthenticationWithAzureAD;
				}
			}

			[Export("autoDetectServerReachability")]
			public Boolean AutoDetectServerReachability {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AutoDetectServerReachability;
				}
				set {
					// A real change sends the pair for autoDetectServerReachability, then
					// PropertyChanged with AutoDetectServerReachability. Both spellings appear in
					// the switch further down.
					if (dropBoxConnectionDataSource.AutoDetectServerReachability != value) {
						WillChangeValue ("autoDetectServerReachability");
						dropBoxConnectionDataSource.AutoDetectServerReachability = value;
						DidChangeValue ("autoDetectServerReachability");
						OnPropertyChanged ("AutoDetectServerReachability");
					}
				}
			}

			[Export("autoGoOffline")]
			public Boolean AutoGoOffline {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.AutoGoOffline;
				}
				set {
					// Worked case: the stored value is true and false is written. The setter sends
					// Will, stores false and sends Did for autoGoOffline, then raises
					// PropertyChanged. A later write of false changes nothing and notifies no one.
					if (dropBoxConnectionDataSource.AutoGoOffline != value) {
						WillChangeValue ("autoGoOffline");
						dropBoxConnectionDataSource.AutoGoOffline = value;
						DidChangeValue ("autoGoOffline");
						OnPropertyChanged ("AutoGoOffline");
					}
				}
			}

			/// <summary>
			/// 0 is both the fallback when no data source is held and a value the data source can
			/// store. The getter alone cannot tell those two cases apart.
			/// </summary>
			[Export("autoRefreshInterval")]
			public Int32 AutoRefreshInterval {
				get {
					if (dropBoxConnectionDataSource == null) {
						return 0;
					}

					return dropBoxConnectionDataSource.AutoRefreshInterval;
				}
				set {
					// This class applies no range check, so any Int32 is handed to the data
					// source. For example, with 0 stored, writing -1 or Int32.MaxValue passes this
					// test and is stored and announced like any other change.
					if (dropBoxConnectionDataSource.AutoRefreshInterval != value) {
						WillChangeValue ("autoRefreshInterval");
						dropBoxConnectionDataSource.AutoRefreshInterval = value;
						DidChangeValue ("autoRefreshInterval");
						OnPropertyChanged ("AutoRefreshInterval");
					}
				}
			}

			[Export("backupConfirmed")]
			public Boolean BackupConfirmed {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.BackupConfirmed;
				}
				set {
					// Only a change of the stored flag notifies. A binding that writes back the
					// value it just read sends nothing.
					if (dropBoxConnectionDataSource.BackupConfirmed != value) {
						WillChangeValue ("backupConfirmed");
						dropBoxConnectionDataSource.BackupConfirmed = value;
						DidChangeValue ("backupConfirmed");
						OnPropertyChanged ("BackupConfirmed");
					}
				}
			}

			[Export("backupDirectory")]
			public string BackupDirectory {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BackupDirectory==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BackupDirectory;
				}
				set {
					// Paths are compared as plain strings, with no normalising. With "/tmp"
					// stored, writing "/tmp/" counts as a change, is stored as given and sends
					// both notifications.
					if (dropBoxConnectionDataSource.BackupDirectory != value) {
						WillChangeValue ("backupDirectory");
						dropBoxConnectionDataSource.BackupDirectory = value;
						DidChangeValue ("backupDirectory");
						OnPropertyChanged ("BackupDirectory");
					}
				}
			}

			/// <summary>
			/// Read-only, unlike the neighbouring backup directory and file name. Its key therefore
			/// keeps Cocoa's automatic notification.
			/// </summary>
			[Export("backupEnabled")]
			public Boolean BackupEnabled {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.BackupEnabled;
				}
			}

			[Export("backupFileName")]
			public string BackupFileName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BackupFileName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BackupFileName;
				}
				set {
					// The file name is kept separate from FileName and PrivateVaultFileName. Each
					// of the three has its own key, and writing one notifies only that key.
					if (dropBoxConnectionDataSource.BackupFileName != value) {
						WillChangeValue ("backupFileName");
						dropBoxConnectionDataSource.BackupFileName = value;
						DidChangeValue ("backupFileName");
						OnPropertyChanged ("BackupFileName");
					}
				}
			}

			/// <summary>
			/// The key is backupMasterkey, with a lower-case k. Both switch entries use that
			/// spelling, and "backupMasterKey" would not match any case there.
			/// </summary>
			[Export("backupMasterkey")]
			public string BackupMasterkey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BackupMasterkey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BackupMasterkey;
				}
				set {
					// A change here notifies only backupMasterkey. The separate
					// SafeBackupMasterkey property has its own key and gets no notification from
					// this write.
					if (dropBoxConnectionDataSource.BackupMasterkey != value) {
						WillChangeValue ("backupMasterkey");
						dropBoxConnectionDataSource.BackupMasterkey = value;
						DidChangeValue ("backupMasterkey");
						OnPropertyChanged ("BackupMasterkey");
					}
				}
			}

			[Export("beforeConnectVPNDomain")]
			public string BeforeConnectVPNDomain {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BeforeConnectVPNDomain==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BeforeConnectVPNDomain;
				}
				set {
					// The exported key keeps VPN in upper case, giving beforeConnectVPNDomain.
					// Bindings and the switch entry must use that exact string.
					if (dropBoxConnectionDataSource.BeforeConnectVPNDomain != value) {
						WillChangeValue ("beforeConnectVPNDomain");
						dropBoxConnectionDataSource.BeforeConnectVPNDomain = value;
						DidChangeValue ("beforeConnectVPNDomain");
						OnPropertyChanged ("BeforeConnectVPNDomain");
					}
				}
			}

			[Export("beforeConnectVPNFileName")]
			public string BeforeConnectVPNFileName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BeforeConnectVPNFileName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BeforeConnectVPNFileName;
				}
				set {
					// Same ordinal comparison as the other string setters. Writing "" where the
					// getter showed "" for a stored null still counts as a change.
					if (dropBoxConnectionDataSource.BeforeConnectVPNFileName != value) {
						WillChangeValue ("beforeConnectVPNFileName");
						dropBoxConnectionDataSource.BeforeConnectVPNFileName = value;
						DidChangeValue ("beforeConnectVPNFileName");
						OnPropertyChanged ("BeforeConnectVPNFileName");
					}
				}
			}

			[Export("beforeConnectVPNOverrideCredentials")]
			public Boolean BeforeConnectVPNOverrideCredentials {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.BeforeConnectVPNOverrideCredentials;
				}
				set {
					// Flag setter using the beforeConnectVPNOverrideCredentials key. The same
					// spelling appears in the switch, so Cocoa adds no notification of its own
					// here.
					if (dropBoxConnectionDataSource.BeforeConnectVPNOverrideCredentials != value) {
						WillChangeValue ("beforeConnectVPNOverrideCredentials");
						dropBoxConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
						DidChangeValue ("beforeConnectVPNOverrideCredentials");
						OnPropertyChanged ("BeforeConnectVPNOverrideCredentials");
					}
				}
			}

			[Export("beforeConnectVPNPassword")]
			public string BeforeConnectVPNPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BeforeConnectVPNPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BeforeConnectVPNPassword;
				}
				set {
					// This property and SafeBeforeConnectVPNPassword are separate members with
					// separate keys. A write to one sends notifications only for that one's key.
					if (dropBoxConnectionDataSource.BeforeConnectVPNPassword != value) {
						WillChangeValue ("beforeConnectVPNPassword");
						dropBoxConnectionDataSource.BeforeConnectVPNPassword = value;
						DidChangeValue ("beforeConnectVPNPassword");
						OnPropertyChanged ("BeforeConnectVPNPassword");
					}
				}
			}

			[Export("beforeConnectVPNUsername")]
			public string BeforeConnectVPNUsername {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.BeforeConnectVPNUsername==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.BeforeConnectVPNUsername;
				}
				set {
					// With no stored name, the getter shows "". Writing "" back replaces the null
					// and notifies, because null and "" differ in the comparison above.
					if (dropBoxConnectionDataSource.BeforeConnectVPNUsername != value) {
						WillChangeValue ("beforeConnectVPNUsername");
						dropBoxConnectionDataSource.BeforeConnectVPNUsername = value;
						DidChangeValue ("beforeConnectVPNUsername");
						OnPropertyChanged ("BeforeConnectVPNUsername");
					}
				}
			}

			/// <summary>
			/// Read-only. It sits beside the writable AllowOfflineCaching but has its own key, and
			/// this class never announces it.
			/// </summary>
			[Export("cachingEnabled")]
			public Boolean CachingEnabled {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.CachingEnabled;
				}
			}

			[Export("compressContent")]
			public Boolean CompressContent {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.CompressContent;
				}
				set {
					// Flag setter for compressContent. The usual order applies: Will, store, Did,
					// then PropertyChanged with CompressContent.
					if (dropBoxConnectionDataSource.CompressContent != value) {
						WillChangeValue ("compressContent");
						dropBoxConnectionDataSource.CompressContent = value;
						DidChangeValue ("compressContent");
						OnPropertyChanged ("CompressContent");
					}
				}
			}

			[Export("connectionCacheID")]
			public string ConnectionCacheID {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.ConnectionCacheID==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.ConnectionCacheID;
				}
				set {
					// The identifier is stored exactly as written. "abc" and "ABC" differ in the
					// comparison and both count as changes.
					if (dropBoxConnectionDataSource.ConnectionCacheID != value) {
						WillChangeValue ("connectionCacheID");
						dropBoxConnectionDataSource.ConnectionCacheID = value;
						DidChangeValue ("connectionCacheID");
						OnPropertyChanged ("ConnectionCacheID");
					}
				}
			}

			/// <summary>
			/// 0 is returned both without a data source and when the data source reports version 0.
			/// </summary>
			[Export("databaseVersion")]
			public Int32 DatabaseVersion {
				get {
					if (dropBoxConnectionDataSource == null) {
						return 0;
					}

					return dropBoxConnectionDataSource.DatabaseVersion;
				}
			}

			/// <summary>
			/// The exported key lowers only the first letter, giving dBID. The switch lists both
			/// dBID and DBID, and a binding that uses "dbid" matches neither entry.
			/// </summary>
			[Export("dBID")]
			public string DBID {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DBID==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DBID;
				}
				set {
					// Worked case: "x1" is stored and "x1" is written, so nothing happens. Writing
					// "x2" sends Will and Did for dBID, then PropertyChanged with DBID.
					if (dropBoxConnectionDataSource.DBID != value) {
						WillChangeValue ("dBID");
						dropBoxConnectionDataSource.DBID = value;
						DidChangeValue ("dBID");
						OnPropertyChanged ("DBID");
					}
				}
			}

			/// <summary>
			/// Read-only string. It still follows the string rule: null without a data source, ""
			/// when the data source holds null.
			/// </summary>
			[Export("defaultPrivateVaultSecurityProvider")]
			public string DefaultPrivateVaultSecurityProvider {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DefaultPrivateVaultSecurityProvider==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DefaultPrivateVaultSecurityProvider;
				}
			}

			/// <summary>
			/// Read-only. Without a data source it reads false, the same as a data source that
			/// requires no default settings.
			/// </summary>
			[Export("defaultSettingsRequired")]
			public Boolean DefaultSettingsRequired {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.DefaultSettingsRequired;
				}
			}

			/// <summary>
			/// The C# name avoids clashing with NSObject's own Description member, while the
			/// exported key stays description. When no data source is held this returns null. When
			/// the data source holds a null description it returns an empty string.
			/// </summary>
			[Export("description")]
			public string DropBoxConnectionDataSourceDescription {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Description==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Description;
				}
			}

			/// <summary>
			/// The C# name Directory and the key directory are both listed in the switch. A change
			/// here notifies under directory and then under Directory.
			/// </summary>
			[Export("directory")]
			public string Directory {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Directory==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Directory;
				}
				set {
					if (dropBoxConnectionDataSource.Directory != value) {
						WillChangeValue ("directory");
						dropBoxConnectionDataSource.Directory = value;
						DidChangeValue ("directory");
						OnPropertyChanged ("Directory");
					}
				}
			}

			[Export("disableLock")]
			public Boolean DisableLock {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.DisableLock;
				}
				set {
					// Flag setter for disableLock. Writing the current value is silent.
					if (dropBoxConnectionDataSource.DisableLock != value) {
						WillChangeValue ("disableLock");
						dropBoxConnectionDataSource.DisableLock = value;
						DidChangeValue ("disableLock");
						OnPropertyChanged ("DisableLock");
					}
				}
			}

			[Export("disableRevealPassword")]
			public Boolean DisableRevealPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.DisableRevealPassword;
				}
				set {
					// A flip of disableRevealPassword notifies Cocoa first, then .NET listeners.
					// By the time either side hears of it, the new value is already stored.
					if (dropBoxConnectionDataSource.DisableRevealPassword != value) {
						WillChangeValue ("disableRevealPassword");
						dropBoxConnectionDataSource.DisableRevealPassword = value;
						DidChangeValue ("disableRevealPassword");
						OnPropertyChanged ("DisableRevealPassword");
					}
				}
			}

			/// <summary>
			/// Read-only display string, with the usual null-to-empty rule. The key is not in the
			/// switch, so Cocoa's automatic handling applies.
			/// </summary>
			[Export("displayName")]
			public string DisplayName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DisplayName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DisplayName;
				}
			}

			/// <summary>
			/// Read-only as well. When a data source is held, a bound label gets "" rather than nil
			/// for a null value.
			/// </summary>
			[Export("displayText")]
			public string DisplayText {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DisplayText==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DisplayText;
				}
			}

			/// <summary>
			/// The key is the bare word duo. Its C# name Duo and that key both appear in the
			/// switch.
			/// </summary>
			[Export("duo")]
			public string Duo {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Duo==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Duo;
				}
				set {
					if (dropBoxConnectionDataSource.Duo != value) {
						WillChangeValue ("duo");
						dropBoxConnectionDataSource.Duo = value;
						DidChangeValue ("duo");
						OnPropertyChanged ("Duo");
					}
				}
			}

			[Export("duoApiHostname")]
			public string DuoApiHostname {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DuoApiHostname==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DuoApiHostname;
				}
				set {
					// Hostnames are compared as written. A trailing dot or a case change counts as
					// a different value and notifies.
					if (dropBoxConnectionDataSource.DuoApiHostname != value) {
						WillChangeValue ("duoApiHostname");
						dropBoxConnectionDataSource.DuoApiHostname = value;
						DidChangeValue ("duoApiHostname");
						OnPropertyChanged ("DuoApiHostname");
					}
				}
			}

			[Export("duoIntegrationKey")]
			public string DuoIntegrationKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DuoIntegrationKey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DuoIntegrationKey;
				}
				set {
					// This property and SafeDuoIntegrationKey are separate properties. Neither
					// setter notifies the other's key.
					if (dropBoxConnectionDataSource.DuoIntegrationKey != value) {
						WillChangeValue ("duoIntegrationKey");
						dropBoxConnectionDataSource.DuoIntegrationKey = value;
						DidChangeValue ("duoIntegrationKey");
						OnPropertyChanged ("DuoIntegrationKey");
					}
				}
			}

			[Export("duoSecretKey")]
			public string DuoSecretKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DuoSecretKey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DuoSecretKey;
				}
				set {
					// Same separation as the integration key: SafeDuoSecretKey has its own key and
					// its own notifications.
					if (dropBoxConnectionDataSource.DuoSecretKey != value) {
						WillChangeValue ("duoSecretKey");
						dropBoxConnectionDataSource.DuoSecretKey = value;
						DidChangeValue ("duoSecretKey");
						OnPropertyChanged ("DuoSecretKey");
					}
				}
			}

			[Export("duoUsername")]
			public string DuoUsername {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.DuoUsername==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.DuoUsername;
				}
				set {
					// A change notifies duoUsername and then raises PropertyChanged with
					// DuoUsername.
					if (dropBoxConnectionDataSource.DuoUsername != value) {
						WillChangeValue ("duoUsername");
						dropBoxConnectionDataSource.DuoUsername = value;
						DidChangeValue ("duoUsername");
						OnPropertyChanged ("DuoUsername");
					}
				}
			}

			[Export("email")]
			public string Email {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Email==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Email;
				}
				set {
					// No format check is made in this class. Any string, including "" or null,
					// passes to the data source when it differs from the stored value.
					if (dropBoxConnectionDataSource.Email != value) {
						WillChangeValue ("email");
						dropBoxConnectionDataSource.Email = value;
						DidChangeValue ("email");
						OnPropertyChanged ("Email");
					}
				}
			}

			[Export("fileName")]
			public string FileName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.FileName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.FileName;
				}
				set {
					// The comparison and notification affect only fileName. BackupFileName and
					// PrivateVaultFileName are untouched.
					if (dropBoxConnectionDataSource.FileName != value) {
						WillChangeValue ("fileName");
						dropBoxConnectionDataSource.FileName = value;
						DidChangeValue ("fileName");
						OnPropertyChanged ("FileName");
					}
				}
			}

			/// <summary>
			/// Read-only, so no write through this class can change it. Without a data source it
			/// reads false.
			/// </summary>
			[Export("forceSecureFieldsWhenAvailable")]
			public Boolean ForceSecureFieldsWhenAvailable {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.ForceSecureFieldsWhenAvailable;
				}
			}

			[Export("forceSsl3")]
			public Boolean ForceSsl3 {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.ForceSsl3;
				}
				set {
					// Flag setter for forceSsl3, following the Will, store, Did, PropertyChanged
					// order.
					if (dropBoxConnectionDataSource.ForceSsl3 != value) {
						WillChangeValue ("forceSsl3");
						dropBoxConnectionDataSource.ForceSsl3 = value;
						DidChangeValue ("forceSsl3");
						OnPropertyChanged ("ForceSsl3");
					}
				}
			}

			[Export("googleAuthenticator")]
			public string GoogleAuthenticator {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.GoogleAuthenticator==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.GoogleAuthenticator;
				}
				set {
					// String setter for googleAuthenticator, with the same ordinal comparison and
					// key pairing as the other string settings.
					if (dropBoxConnectionDataSource.GoogleAuthenticator != value) {
						WillChangeValue ("googleAuthenticator");
						dropBoxConnectionDataSource.GoogleAuthenticator = value;
						DidChangeValue ("googleAuthenticator");
						OnPropertyChanged ("GoogleAuthenticator");
					}
				}
			}

			[Export("hasPromptedForMasterKey")]
			public Boolean HasPromptedForMasterKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.HasPromptedForMasterKey;
				}
				set {
					// A flip notifies hasPromptedForMasterKey. Repeating the current value sends
					// nothing.
					if (dropBoxConnectionDataSource.HasPromptedForMasterKey != value) {
						WillChangeValue ("hasPromptedForMasterKey");
						dropBoxConnectionDataSource.HasPromptedForMasterKey = value;
						DidChangeValue ("hasPromptedForMasterKey");
						OnPropertyChanged ("HasPromptedForMasterKey");
					}
				}
			}

			/// <summary>
			/// Read-only. Without a data source it reads false, the same as a data source with no
			/// two-factor setup.
			/// </summary>
			[Export("hasTwoFactorConfigured")]
			public Boolean HasTwoFactorConfigured {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.HasTwoFactorConfigured;
				}
			}

			[Export("hasVerifiedPromptForOfflineMode")]
			public Boolean HasVerifiedPromptForOfflineMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.HasVerifiedPromptForOfflineMode;
				}
				set {
					// Flag setter for hasVerifiedPromptForOfflineMode. The same string appears in
					// the switch.
					if (dropBoxConnectionDataSource.HasVerifiedPromptForOfflineMode != value) {
						WillChangeValue ("hasVerifiedPromptForOfflineMode");
						dropBoxConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
						DidChangeValue ("hasVerifiedPromptForOfflineMode");
						OnPropertyChanged ("HasVerifiedPromptForOfflineMode");
					}
				}
			}

			/// <summary>
			/// Read-only, like the other access-request and capability flags that follow. None of
			/// them is in the switch.
			/// </summary>
			[Export("isAccessRequestReady")]
			public Boolean IsAccessRequestReady {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAccessRequestReady;
				}
			}

			[Export("isAccessRequestSupported")]
			public Boolean IsAccessRequestSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAccessRequestSupported;
				}
			}

			[Export("isAdvancedDataSource")]
			public Boolean IsAdvancedDataSource {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAdvancedDataSource;
				}
			}

			/// <summary>
			/// Reads false with no data source, so a missing connection looks the same as an
			/// unauthenticated one.
			/// </summary>
			[Export("isAuthenticated")]
			public Boolean IsAuthenticated {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAuthenticated;
				}
			}

			[Export("isAuthenticateSupported")]
			public Boolean IsAuthenticateSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAuthenticateSupported;
				}
			}

			[Export("isAutoRefreshSupported")]
			public Boolean IsAutoRefreshSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsAutoRefreshSupported;
				}
			}

			[Export("isConnectionDataSource")]
			public Boolean IsConnectionDataSource {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsConnectionDataSource;
				}
			}

			/// <summary>
			/// Read-only. It is separate from IsOffline and from the offlineMode flag, each of
			/// which has its own key.
			/// </summary>
			[Export("isCustomOffline")]
			public Boolean IsCustomOffline {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsCustomOffline;
				}
			}

			[Export("isCustomOfflineModeAvailable")]
			public Boolean IsCustomOfflineModeAvailable {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsCustomOfflineModeAvailable;
				}
			}

			[Export("isDataSourceSettingsSupported")]
			public Boolean IsDataSourceSettingsSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDataSourceSettingsSupported;
				}
			}

			[Export("isDefault")]
			public Boolean IsDefault {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDefault;
				}
				set {
					// Worked case: true is stored and false is written. The setter sends Will and
					// Did for isDefault, then PropertyChanged with IsDefault. Writing false again
					// does nothing.
					if (dropBoxConnectionDataSource.IsDefault != value) {
						WillChangeValue ("isDefault");
						dropBoxConnectionDataSource.IsDefault = value;
						DidChangeValue ("isDefault");
						OnPropertyChanged ("IsDefault");
					}
				}
			}

			[Export("isDeprecated")]
			public Boolean IsDeprecated {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDeprecated;
				}
			}

			[Export("isDisableSqlUserManagementSupported")]
			public Boolean IsDisableSqlUserManagementSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDisableSqlUserManagementSupported;
				}
			}

			/// <summary>
			/// Reads false with no data source, so a missing connection is reported as not
			/// disposed.
			/// </summary>
			[Export("isDisposed")]
			public Boolean IsDisposed {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDisposed;
				}
			}

			[Export("isDuplicateFolderRemovalSupported")]
			public Boolean IsDuplicateFolderRemovalSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsDuplicateFolderRemovalSupported;
				}
			}

			[Export("isEnterpriseDataSource")]
			public Boolean IsEnterpriseDataSource {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsEnterpriseDataSource;
				}
			}

			[Export("isExpired")]
			public Boolean IsExpired {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsExpired;
				}
			}

			[Export("isGoingOnline")]
			public Boolean IsGoingOnline {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsGoingOnline;
				}
				set {
					// Flag setter for isGoingOnline. This class does not link it to IsOffline, so
					// writing one sends no notification for the other.
					if (dropBoxConnectionDataSource.IsGoingOnline != value) {
						WillChangeValue ("isGoingOnline");
						dropBoxConnectionDataSource.IsGoingOnline = value;
						DidChangeValue ("isGoingOnline");
						OnPropertyChanged ("IsGoingOnline");
					}
				}
			}

			[Export("isInBatch")]
			public Boolean IsInBatch {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsInBatch;
				}
			}

			[Export("isIndexRebuildSupported")]
			public Boolean IsIndexRebuildSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsIndexRebuildSupported;
				}
			}

			[Export("isInternal")]
			public Boolean IsInternal {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsInternal;
				}
			}

			[Export("isLimitedMode")]
			public Boolean IsLimitedMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsLimitedMode;
				}
			}

			[Export("isLive")]
			public Boolean IsLive {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsLive;
				}
			}

			[Export("isLogged")]
			public Boolean IsLogged {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsLogged;
				}
				set {
					// Flag setter for isLogged, following the same order as the other standard
					// setters.
					if (dropBoxConnectionDataSource.IsLogged != value) {
						WillChangeValue ("isLogged");
						dropBoxConnectionDataSource.IsLogged = value;
						DidChangeValue ("isLogged");
						OnPropertyChanged ("IsLogged");
					}
				}
			}

			/// <summary>
			/// Reads false with no data source, which looks the same as a connection that is
			/// online. The notifications sent here use the key IsOffline, not the OfflineMode key
			/// used by the offlineMode flag further down.
			/// </summary>
			[Export("isOffline")]
			public Boolean IsOffline {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsOffline;
				}
				set {
					// Changing this flag here does not send offlineMode notifications, and the
					// offlineMode setter does not send isOffline ones. Observers of both keys must
					// watch each key.
					if (dropBoxConnectionDataSource.IsOffline != value) {
						WillChangeValue ("isOffline");
						dropBoxConnectionDataSource.IsOffline = value;
						DidChangeValue ("isOffline");
						OnPropertyChanged ("IsOffline");
					}
				}
			}

			[Export("isOfflineCacheDirty")]
			public Boolean IsOfflineCacheDirty {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsOfflineCacheDirty;
				}
				set {
					// Flag setter for isOfflineCacheDirty. Only a real flip notifies.
					if (dropBoxConnectionDataSource.IsOfflineCacheDirty != value) {
						WillChangeValue ("isOfflineCacheDirty");
						dropBoxConnectionDataSource.IsOfflineCacheDirty = value;
						DidChangeValue ("isOfflineCacheDirty");
						OnPropertyChanged ("IsOfflineCacheDirty");
					}
				}
			}

			[Export("isOfflineInitialized")]
			public Boolean IsOfflineInitialized {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsOfflineInitialized;
				}
				set {
					// Flag setter for isOfflineInitialized. Writing the stored value is silent.
					if (dropBoxConnectionDataSource.IsOfflineInitialized != value) {
						WillChangeValue ("isOfflineInitialized");
						dropBoxConnectionDataSource.IsOfflineInitialized = value;
						DidChangeValue ("isOfflineInitialized");
						OnPropertyChanged ("IsOfflineInitialized");
					}
				}
			}

			[Export("isPrivateVaultFavoritesSupported")]
			public Boolean IsPrivateVaultFavoritesSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsPrivateVaultFavoritesSupported;
				}
			}

			[Export("isPrivateVaultMigrationSupported")]
			public Boolean IsPrivateVaultMigrationSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsPrivateVaultMigrationSupported;
				}
			}

			/// <summary>
			/// Reads false with no data source, so a missing connection shows as writable to
			/// anything bound to this key.
			/// </summary>
			[Export("isReadOnly")]
			public Boolean IsReadOnly {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsReadOnly;
				}
				set {
					// No other setter in this class checks this flag. Writes to the other settings
					// go through whatever its value is.
					if (dropBoxConnectionDataSource.IsReadOnly != value) {
						WillChangeValue ("isReadOnly");
						dropBoxConnectionDataSource.IsReadOnly = value;
						DidChangeValue ("isReadOnly");
						OnPropertyChanged ("IsReadOnly");
					}
				}
			}

			[Export("isReady")]
			public Boolean IsReady {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsReady;
				}
				set {
					// Flag setter for isReady. Cocoa observers hear of a change before .NET
					// listeners do.
					if (dropBoxConnectionDataSource.IsReady != value) {
						WillChangeValue ("isReady");
						dropBoxConnectionDataSource.IsReady = value;
						DidChangeValue ("isReady");
						OnPropertyChanged ("IsReady");
					}
				}
			}

			[Export("isSecuritySupported")]
			public Boolean IsSecuritySupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsSecuritySupported;
				}
			}

			[Export("isServerBackupSupported")]
			public Boolean IsServerBackupSupported {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsServerBackupSupported;
				}
			}

			[Export("isTwoFactorAvailable")]
			public Boolean IsTwoFactorAvailable {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsTwoFactorAvailable;
				}
			}

			[Export("isTwoFactorLocked")]
			public Boolean IsTwoFactorLocked {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.IsTwoFactorLocked;
				}
			}

			[Export("lastSystemMessage")]
			public string LastSystemMessage {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.LastSystemMessage==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.LastSystemMessage;
				}
				set {
					// Message text is compared ordinally. Resending an identical message is
					// silent, while any difference in wording or case notifies.
					if (dropBoxConnectionDataSource.LastSystemMessage != value) {
						WillChangeValue ("lastSystemMessage");
						dropBoxConnectionDataSource.LastSystemMessage = value;
						DidChangeValue ("lastSystemMessage");
						OnPropertyChanged ("LastSystemMessage");
					}
				}
			}

			[Export("localPath")]
			public string LocalPath {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.LocalPath==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.LocalPath;
				}
				set {
					// Paths are compared without normalising. "a/b" and "a//b" count as different
					// values.
					if (dropBoxConnectionDataSource.LocalPath != value) {
						WillChangeValue ("localPath");
						dropBoxConnectionDataSource.LocalPath = value;
						DidChangeValue ("localPath");
						OnPropertyChanged ("LocalPath");
					}
				}
			}

			[Export("lockUICode")]
			public string LockUICode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.LockUICode==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.LockUICode;
				}
				set {
					// String setter for lockUICode, with the usual ordinal comparison and
					// notification order.
					if (dropBoxConnectionDataSource.LockUICode != value) {
						WillChangeValue ("lockUICode");
						dropBoxConnectionDataSource.LockUICode = value;
						DidChangeValue ("lockUICode");
						OnPropertyChanged ("LockUICode");
					}
				}
			}

			[Export("manualAuthentication")]
			public Boolean ManualAuthentication {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.ManualAuthentication;
				}
				set {
					// Flag setter for manualAuthentication.
					if (dropBoxConnectionDataSource.ManualAuthentication != value) {
						WillChangeValue ("manualAuthentication");
						dropBoxConnectionDataSource.ManualAuthentication = value;
						DidChangeValue ("manualAuthentication");
						OnPropertyChanged ("ManualAuthentication");
					}
				}
			}

			[Export("masterKeyPassword")]
			public string MasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.MasterKeyPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.MasterKeyPassword;
				}
				set {
					// This property and SafeMasterKeyPassword are separate members. Each notifies
					// only its own key.
					if (dropBoxConnectionDataSource.MasterKeyPassword != value) {
						WillChangeValue ("masterKeyPassword");
						dropBoxConnectionDataSource.MasterKeyPassword = value;
						DidChangeValue ("masterKeyPassword");
						OnPropertyChanged ("MasterKeyPassword");
					}
				}
			}

			/// <summary>
			/// Read-only. Without a data source it reads false, the same as a data source with the
			/// master password off.
			/// </summary>
			[Export("masterPasswordEnabled")]
			public Boolean MasterPasswordEnabled {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.MasterPasswordEnabled;
				}
			}

			[Export("mustFetchBadges")]
			public Boolean MustFetchBadges {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.MustFetchBadges;
				}
			}

			/// <summary>
			/// Read-only. The key keeps Cocoa's automatic notification, since the switch does not
			/// list it.
			/// </summary>
			[Export("mustResolveSensitiveProperties")]
			public Boolean MustResolveSensitiveProperties {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.MustResolveSensitiveProperties;
				}
			}

			[Export("name")]
			public string Name {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Name==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Name;
				}
				set {
					// The key name is the plain word name, and the switch lists both name and
					// Name. A change notifies both kinds of observer in the usual order.
					if (dropBoxConnectionDataSource.Name != value) {
						WillChangeValue ("name");
						dropBoxConnectionDataSource.Name = value;
						DidChangeValue ("name");
						OnPropertyChanged ("Name");
					}
				}
			}

			/// <summary>
			/// Read-only string with the usual null-to-empty rule. It is separate from the writable
			/// Name property.
			/// </summary>
			[Export("nameID")]
			public string NameID {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.NameID==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.NameID;
				}
			}

			[Export("offlineVersion")]
			public Int32 OfflineVersion {
				get {
					if (dropBoxConnectionDataSource == null) {
						return 0;
					}

					return dropBoxConnectionDataSource.OfflineVersion;
				}
				set {
					// Int32 comparison. With 3 stored, writing 3 is silent and writing 4 notifies
					// offlineVersion and OfflineVersion. No bounds are applied here.
					if (dropBoxConnectionDataSource.OfflineVersion != value) {
						WillChangeValue ("offlineVersion");
						dropBoxConnectionDataSource.OfflineVersion = value;
						DidChangeValue ("offlineVersion");
						OnPropertyChanged ("OfflineVersion");
					}
				}
			}

			[Export("onlineBackupDataSourceName")]
			public string OnlineBackupDataSourceName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.OnlineBackupDataSourceName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.OnlineBackupDataSourceName;
				}
				set {
					// String setter for onlineBackupDataSourceName.
					if (dropBoxConnectionDataSource.OnlineBackupDataSourceName != value) {
						WillChangeValue ("onlineBackupDataSourceName");
						dropBoxConnectionDataSource.OnlineBackupDataSourceName = value;
						DidChangeValue ("onlineBackupDataSourceName");
						OnPropertyChanged ("OnlineBackupDataSourceName");
					}
				}
			}

			[Export("password")]
			public string Password {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Password==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Password;
				}
				set {
					// This property and SafePassword are separate members with separate keys. A
					// write notifies only the key of the property written.
					if (dropBoxConnectionDataSource.Password != value) {
						WillChangeValue ("password");
						dropBoxConnectionDataSource.Password = value;
						DidChangeValue ("password");
						OnPropertyChanged ("Password");
					}
				}
			}

			[Export("privateVaultFileName")]
			public string PrivateVaultFileName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.PrivateVaultFileName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.PrivateVaultFileName;
				}
				set {
					// String setter for privateVaultFileName, kept separate from the other
					// file-name settings.
					if (dropBoxConnectionDataSource.PrivateVaultFileName != value) {
						WillChangeValue ("privateVaultFileName");
						dropBoxConnectionDataSource.PrivateVaultFileName = value;
						DidChangeValue ("privateVaultFileName");
						OnPropertyChanged ("PrivateVaultFileName");
					}
				}
			}

			[Export("privateVaultMasterKeyPassword")]
			public string PrivateVaultMasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.PrivateVaultMasterKeyPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.PrivateVaultMasterKeyPassword;
				}
				set {
					// The matching Safe-prefixed property is a separate member with its own key
					// and notifications.
					if (dropBoxConnectionDataSource.PrivateVaultMasterKeyPassword != value) {
						WillChangeValue ("privateVaultMasterKeyPassword");
						dropBoxConnectionDataSource.PrivateVaultMasterKeyPassword = value;
						DidChangeValue ("privateVaultMasterKeyPassword");
						OnPropertyChanged ("PrivateVaultMasterKeyPassword");
					}
				}
			}

			/// <summary>
			/// Read-only flag. Its key is missing from the switch, so Cocoa's automatic handling
			/// applies.
			/// </summary>
			[Export("privateVaultMode")]
			public Boolean PrivateVaultMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.PrivateVaultMode;
				}
			}

			[Export("privateVaultPromptForMasterKeyPassword")]
			public Boolean PrivateVaultPromptForMasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.PrivateVaultPromptForMasterKeyPassword;
				}
				set {
					// This is separate from PromptForMasterKeyPassword below. Each has its own
					// key, and writing one does not notify the other.
					if (dropBoxConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value) {
						WillChangeValue ("privateVaultPromptForMasterKeyPassword");
						dropBoxConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
						DidChangeValue ("privateVaultPromptForMasterKeyPassword");
						OnPropertyChanged ("PrivateVaultPromptForMasterKeyPassword");
					}
				}
			}

			[Export("promptForMasterKeyPassword")]
			public Boolean PromptForMasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.PromptForMasterKeyPassword;
				}
				set {
					// Flag setter for promptForMasterKeyPassword.
					if (dropBoxConnectionDataSource.PromptForMasterKeyPassword != value) {
						WillChangeValue ("promptForMasterKeyPassword");
						dropBoxConnectionDataSource.PromptForMasterKeyPassword = value;
						DidChangeValue ("promptForMasterKeyPassword");
						OnPropertyChanged ("PromptForMasterKeyPassword");
					}
				}
			}

			[Export("promptForOfflineMode")]
			public Boolean PromptForOfflineMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.PromptForOfflineMode;
				}
				set {
					// Flag setter for promptForOfflineMode. It is not linked in this class to
					// HasVerifiedPromptForOfflineMode or to the offlineMode flag.
					if (dropBoxConnectionDataSource.PromptForOfflineMode != value) {
						WillChangeValue ("promptForOfflineMode");
						dropBoxConnectionDataSource.PromptForOfflineMode = value;
						DidChangeValue ("promptForOfflineMode");
						OnPropertyChanged ("PromptForOfflineMode");
					}
				}
			}

			[Export("protectWithFingerprint")]
			public Boolean ProtectWithFingerprint {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.ProtectWithFingerprint;
				}
				set {
					// Flag setter for protectWithFingerprint.
					if (dropBoxConnectionDataSource.ProtectWithFingerprint != value) {
						WillChangeValue ("protectWithFingerprint");
						dropBoxConnectionDataSource.ProtectWithFingerprint = value;
						DidChangeValue ("protectWithFingerprint");
						OnPropertyChanged ("ProtectWithFingerprint");
					}
				}
			}

			[Export("repositoryID")]
			public string RepositoryID {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.RepositoryID==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.RepositoryID;
				}
				set {
					// Identifier setter for repositoryID, compared ordinally and stored as given.
					if (dropBoxConnectionDataSource.RepositoryID != value) {
						WillChangeValue ("repositoryID");
						dropBoxConnectionDataSource.RepositoryID = value;
						DidChangeValue ("repositoryID");
						OnPropertyChanged ("RepositoryID");
					}
				}
			}

			[Export("safeBackupMasterkey")]
			public string SafeBackupMasterkey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeBackupMasterkey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeBackupMasterkey;
				}
				set {
					// The Safe-prefixed string properties from here to SafeUserToken all use the
					// standard string getter and setter, each under its own key.
					if (dropBoxConnectionDataSource.SafeBackupMasterkey != value) {
						WillChangeValue ("safeBackupMasterkey");
						dropBoxConnectionDataSource.SafeBackupMasterkey = value;
						DidChangeValue ("safeBackupMasterkey");
						OnPropertyChanged ("SafeBackupMasterkey");
					}
				}
			}

			[Export("safeBeforeConnectVPNPassword")]
			public string SafeBeforeConnectVPNPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeBeforeConnectVPNPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeBeforeConnectVPNPassword;
				}
				set {
					if (dropBoxConnectionDataSource.SafeBeforeConnectVPNPassword != value) {
						WillChangeValue ("safeBeforeConnectVPNPassword");
						dropBoxConnectionDataSource.SafeBeforeConnectVPNPassword = value;
						DidChangeValue ("safeBeforeConnectVPNPassword");
						OnPropertyChanged ("SafeBeforeConnectVPNPassword");
					}
				}
			}

			[Export("safeDuoIntegrationKey")]
			public string SafeDuoIntegrationKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeDuoIntegrationKey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeDuoIntegrationKey;
				}
				set {
					if (dropBoxConnectionDataSource.SafeDuoIntegrationKey != value) {
						WillChangeValue ("safeDuoIntegrationKey");
						dropBoxConnectionDataSource.SafeDuoIntegrationKey = value;
						DidChangeValue ("safeDuoIntegrationKey");
						OnPropertyChanged ("SafeDuoIntegrationKey");
					}
				}
			}

			[Export("safeDuoSecretKey")]
			public string SafeDuoSecretKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeDuoSecretKey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeDuoSecretKey;
				}
				set {
					// Only safeDuoSecretKey is notified here. The plain DuoSecretKey property is
					// not notified.
					if (dropBoxConnectionDataSource.SafeDuoSecretKey != value) {
						WillChangeValue ("safeDuoSecretKey");
						dropBoxConnectionDataSource.SafeDuoSecretKey = value;
						DidChangeValue ("safeDuoSecretKey");
						OnPropertyChanged ("SafeDuoSecretKey");
					}
				}
			}

			[Export("safeMasterKeyPassword")]
			public string SafeMasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeMasterKeyPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeMasterKeyPassword;
				}
				set {
					if (dropBoxConnectionDataSource.SafeMasterKeyPassword != value) {
						WillChangeValue ("safeMasterKeyPassword");
						dropBoxConnectionDataSource.SafeMasterKeyPassword = value;
						DidChangeValue ("safeMasterKeyPassword");
						OnPropertyChanged ("SafeMasterKeyPassword");
					}
				}
			}

			[Export("safePassword")]
			public string SafePassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafePassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafePassword;
				}
				set {
					// Only safePassword and SafePassword are notified. The plain Password key is
					// not.
					if (dropBoxConnectionDataSource.SafePassword != value) {
						WillChangeValue ("safePassword");
						dropBoxConnectionDataSource.SafePassword = value;
						DidChangeValue ("safePassword");
						OnPropertyChanged ("SafePassword");
					}
				}
			}

			[Export("safePrivateVaultMasterKeyPassword")]
			public string SafePrivateVaultMasterKeyPassword {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafePrivateVaultMasterKeyPassword==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafePrivateVaultMasterKeyPassword;
				}
				set {
					if (dropBoxConnectionDataSource.SafePrivateVaultMasterKeyPassword != value) {
						WillChangeValue ("safePrivateVaultMasterKeyPassword");
						dropBoxConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
						DidChangeValue ("safePrivateVaultMasterKeyPassword");
						OnPropertyChanged ("SafePrivateVaultMasterKeyPassword");
					}
				}
			}

			[Export("safeUserSecret")]
			public string SafeUserSecret {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeUserSecret==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeUserSecret;
				}
				set {
					// String setter for safeUserSecret, separate from UserSecret below.
					if (dropBoxConnectionDataSource.SafeUserSecret != value) {
						WillChangeValue ("safeUserSecret");
						dropBoxConnectionDataSource.SafeUserSecret = value;
						DidChangeValue ("safeUserSecret");
						OnPropertyChanged ("SafeUserSecret");
					}
				}
			}

			[Export("safeUserToken")]
			public string SafeUserToken {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SafeUserToken==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SafeUserToken;
				}
				set {
					// String setter for safeUserToken, separate from UserToken below.
					if (dropBoxConnectionDataSource.SafeUserToken != value) {
						WillChangeValue ("safeUserToken");
						dropBoxConnectionDataSource.SafeUserToken = value;
						DidChangeValue ("safeUserToken");
						OnPropertyChanged ("SafeUserToken");
					}
				}
			}

			/// <summary>
			/// Read-only string with the usual null-to-empty rule. Its key is not in the switch.
			/// </summary>
			[Export("subTypeValue")]
			public string SubTypeValue {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SubTypeValue==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SubTypeValue;
				}
			}

			/// <summary>
			/// The Support* capability flags are all read-only. Without a data source, every one of
			/// them reads false, so every capability appears unsupported.
			/// </summary>
			[Export("supportBackup")]
			public Boolean SupportBackup {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportBackup;
				}
			}

			/// <summary>
			/// Read-only capability flag, like every Support entry that follows.
			/// </summary>
			[Export("supportDatabaseDiagnostic")]
			public Boolean SupportDatabaseDiagnostic {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportDatabaseDiagnostic;
				}
			}

			[Export("supportDataSourceInfoHtml")]
			public Boolean SupportDataSourceInfoHtml {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportDataSourceInfoHtml;
				}
			}

			[Export("supportDisablingDefaultTemplateEditing")]
			public Boolean SupportDisablingDefaultTemplateEditing {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportDisablingDefaultTemplateEditing;
				}
			}

			[Export("supportDocumentationTabVisibility")]
			public Boolean SupportDocumentationTabVisibility {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportDocumentationTabVisibility;
				}
			}

			[Export("supportDynamicRootCreation")]
			public Boolean SupportDynamicRootCreation {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportDynamicRootCreation;
				}
			}

			[Export("supportEntryExpiringNotification")]
			public Boolean SupportEntryExpiringNotification {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportEntryExpiringNotification;
				}
			}

			[Export("supportHandbookPageSummaries")]
			public Boolean SupportHandbookPageSummaries {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportHandbookPageSummaries;
				}
			}

			[Export("supportIntelligentCaching")]
			public Boolean SupportIntelligentCaching {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportIntelligentCaching;
				}
			}

			[Export("supportLastUsageLogs")]
			public Boolean SupportLastUsageLogs {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportLastUsageLogs;
				}
			}

			[Export("supportLocal")]
			public Boolean SupportLocal {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					// The capital D makes this name refer to the type, not the field, so the value
					// comes from a static member and is the same for every instance. The null test
					// above still makes it read false when no data source is held.
					return DropBoxConnectionDataSource.SupportLocal;
				}
			}

			[Export("supportLogOff")]
			public Boolean SupportLogOff {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportLogOff;
				}
			}

			[Export("supportMasterKey")]
			public Boolean SupportMasterKey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportMasterKey;
				}
			}

			[Export("supportMultiVaultSearch")]
			public Boolean SupportMultiVaultSearch {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportMultiVaultSearch;
				}
			}

			[Export("supportOfflineMode")]
			public Boolean SupportOfflineMode {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportOfflineMode;
				}
			}

			[Export("supportOverrideConnectionCredentialsWithPAM")]
			public Boolean SupportOverrideConnectionCredentialsWithPAM {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM;
				}
			}

			[Export("supportPackDataSource")]
			public Boolean SupportPackDataSource {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportPackDataSource;
				}
			}

			[Export("supportPAM")]
			public Boolean SupportPAM {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportPAM;
				}
			}

			[Export("supportPAMApproval")]
			public Boolean SupportPAMApproval {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportPAMApproval;
				}
			}

			[Export("supportPingOnline")]
			public Boolean SupportPingOnline {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportPingOnline;
				}
			}

			[Export("supportRecordingServer")]
			public Boolean SupportRecordingServer {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportRecordingServer;
				}
			}

			[Export("supportRemoteCommandsThroughDataSource")]
			public Boolean SupportRemoteCommandsThroughDataSource {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportRemoteCommandsThroughDataSource;
				}
			}

			[Export("supportRemoteTRPRecording")]
			public Boolean SupportRemoteTRPRecording {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportRemoteTRPRecording;
				}
			}

			[Export("supportReports")]
			public Boolean SupportReports {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportReports;
				}
			}

			[Export("supportRoamingSettings")]
			public Boolean SupportRoamingSettings {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					// An enum is reduced to a flag here: any member other than None reads true. So
					// a data source reporting None gives false, and every other member gives true.
					// Which member it was cannot be recovered from this property.
					return (dropBoxConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None);
				}
			}

			/// <summary>
			/// Unlike its neighbours, this key has an s after support, giving
			/// supportsChildGroupRename. Bindings must use that exact spelling.
			/// </summary>
			[Export("supportsChildGroupRename")]
			public Boolean SupportsChildGroupRename {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportsChildGroupRename;
				}
			}

			[Export("supportServerCacheReset")]
			public Boolean SupportServerCacheReset {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportServerCacheReset;
				}
			}

			[Export("supportTemplatePermissions")]
			public Boolean SupportTemplatePermissions {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportTemplatePermissions;
				}
			}

			[Export("supportTimeBasedAccess")]
			public Boolean SupportTimeBasedAccess {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportTimeBasedAccess;
				}
			}

			[Export("supportUserTimeBasedAccess")]
			public Boolean SupportUserTimeBasedAccess {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportUserTimeBasedAccess;
				}
			}

			[Export("supportValidateToken")]
			public Boolean SupportValidateToken {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportValidateToken;
				}
			}

			[Export("supportVirtualFolders")]
			public Boolean SupportVirtualFolders {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.SupportVirtualFolders;
				}
			}

			/// <summary>
			/// Read-only string. When a data source is held, a bound image lookup gets "" rather
			/// than nil for a null name.
			/// </summary>
			[Export("svgName")]
			public string SvgName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.SvgName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.SvgName;
				}
			}

			/// <summary>
			/// Read-only string with the usual null-to-empty rule.
			/// </summary>
			[Export("typeName")]
			public string TypeName {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.TypeName==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.TypeName;
				}
			}

			[Export("useCurrentDropBoxSession")]
			public Boolean UseCurrentDropBoxSession {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.UseCurrentDropBoxSession;
				}
				set {
					// Flag setter for useCurrentDropBoxSession. The lower-case d in the key
					// follows the C# name, and the switch uses the same spelling.
					if (dropBoxConnectionDataSource.UseCurrentDropBoxSession != value) {
						WillChangeValue ("useCurrentDropBoxSession");
						dropBoxConnectionDataSource.UseCurrentDropBoxSession = value;
						DidChangeValue ("useCurrentDropBoxSession");
						OnPropertyChanged ("UseCurrentDropBoxSession");
					}
				}
			}

			[Export("useExpect100Continue")]
			public Boolean UseExpect100Continue {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.UseExpect100Continue;
				}
				set {
					// Flag setter for useExpect100Continue.
					if (dropBoxConnectionDataSource.UseExpect100Continue != value) {
						WillChangeValue ("useExpect100Continue");
						dropBoxConnectionDataSource.UseExpect100Continue = value;
						DidChangeValue ("useExpect100Continue");
						OnPropertyChanged ("UseExpect100Continue");
					}
				}
			}

			[Export("userCancelled")]
			public Boolean UserCancelled {
				get {
					if (dropBoxConnectionDataSource == null) {
						return false;
					}

					return dropBoxConnectionDataSource.UserCancelled;
				}
				set {
					// Flag setter for userCancelled. Writing the stored value is silent.
					if (dropBoxConnectionDataSource.UserCancelled != value) {
						WillChangeValue ("userCancelled");
						dropBoxConnectionDataSource.UserCancelled = value;
						DidChangeValue ("userCancelled");
						OnPropertyChanged ("UserCancelled");
					}
				}
			}

			[Export("userSecret")]
			public string UserSecret {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.UserSecret==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.UserSecret;
				}
				set {
					// String setter for userSecret, separate from SafeUserSecret.
					if (dropBoxConnectionDataSource.UserSecret != value) {
						WillChangeValue ("userSecret");
						dropBoxConnectionDataSource.UserSecret = value;
						DidChangeValue ("userSecret");
						OnPropertyChanged ("UserSecret");
					}
				}
			}

			[Export("userToken")]
			public string UserToken {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.UserToken==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.UserToken;
				}
				set {
					// String setter for userToken, separate from SafeUserToken.
					if (dropBoxConnectionDataSource.UserToken != value) {
						WillChangeValue ("userToken");
						dropBoxConnectionDataSource.UserToken = value;
						DidChangeValue ("userToken");
						OnPropertyChanged ("UserToken");
					}
				}
			}

			[Export("versionStamp")]
			public string VersionStamp {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.VersionStamp==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.VersionStamp;
				}
				set {
					// Version stamps are compared as plain strings. "1.0" and "1.00" count as
					// different values.
					if (dropBoxConnectionDataSource.VersionStamp != value) {
						WillChangeValue ("versionStamp");
						dropBoxConnectionDataSource.VersionStamp = value;
						DidChangeValue ("versionStamp");
						OnPropertyChanged ("VersionStamp");
					}
				}
			}

			[Export("yubikey")]
			public string Yubikey {
				get {
					if (dropBoxConnectionDataSource == null) {
						return null;
					}

					if(dropBoxConnectionDataSource.Yubikey==null)
					{
						return string.Empty;
					}
					return dropBoxConnectionDataSource.Yubikey;
				}
				set {
					// The key is yubikey, all in lower case. The switch lists yubikey and Yubikey.
					if (dropBoxConnectionDataSource.Yubikey != value) {
						WillChangeValue ("yubikey");
						dropBoxConnectionDataSource.Yubikey = value;
						DidChangeValue ("yubikey");
						OnPropertyChanged ("Yubikey");
					}
				}
			}

			/// <summary>
			/// Cocoa calls this class method once per key to ask whether it should send change
			/// notifications for that key itself. The `new` modifier hides NSObject's version, and
			/// the Export makes this one the method the runtime sees under that selector. Because
			/// the method is static, the answer for a key is the same for every instance and cannot
			/// depend on which data source an object holds.
			/// </summary>
			[Export ("automaticallyNotifiesObserversForKey:")]
			public new static bool AutomaticallyNotifiesObserversForKey (string key)
			{
				// This array check runs first. A key found in it returns false even when the
				// switch below would not list it. Enumerable.Contains uses ordinal string equality
				// here.
				if (_excludedProperties != null && _excludedProperties.Contains (key)) {
					return false;
				}

				// Each key listed here is one whose setter above already wraps its write in
				// WillChangeValue and DidChangeValue. Returning false tells Cocoa the class
				// announces these keys by hand, so Cocoa adds no notifications of its own. Any new
				// writable property needs its key added here. Spell it exactly as its setter's key
				// string, because the switch compares strings ordinally and case matters.
				switch (key) {
					// The first block spells each setting by its C# name, which is also the name
					// passed to OnPropertyChanged. The second block, from allowOfflineCaching on,
					// spells the exported keys passed to WillChangeValue and DidChangeValue. Every
					// setter that follows the standard pattern appears in both blocks.
					case "AllowOfflineCaching": return false;
					case "AllowOfflineEdit": return false;
					case "AllowOfflineMode": return false;
					case "AllowRetry": return false;
					case "AlwaysAskForPassword": return false;
					case "AuthAnvilHost": return false;
					case "AuthAnvilSiteId": return false;
					case "AutoDetectServerReachability": return false;
					case "AutoGoOffline": return false;
					case "AutoRefreshInterval": return false;
					case "BackupConfirmed": return false;
					case "BackupDirectory": return false;
					case "BackupFileName": return false;
					case "BackupMasterkey": return false;
					case "BeforeConnectVPNDomain": return false;
					case "BeforeConnectVPNFileName": return false;
					case "BeforeConnectVPNOverrideCredentials": return false;
					case "BeforeConnectVPNPassword": return false;
					case "BeforeConnectVPNUsername": return false;
					case "CompressContent": return false;
					case "ConnectionCacheID": return false;
					case "DBID": return false;
					case "Directory": return false;
					case "DisableLock": return false;
					case "DisableRevealPassword": return false;
					case "Duo": return false;
					case "DuoApiHostname": return false;
					case "DuoIntegrationKey": return false;
					case "DuoSecretKey": return false;
					case "DuoUsername": return false;
					case "Email": return false;
					case "FileName": return false;
					case "ForceSsl3": return false;
					case "GoogleAuthenticator": return false;
					case "HasPromptedForMasterKey": return false;
					case "HasVerifiedPromptForOfflineMode": return false;
					case "IsDefault": return false;
					case "IsGoingOnline": return false;
					case "IsLogged": return false;
					case "IsOffline": return false;
					case "IsOfflineCacheDirty": return false;
					case "IsOfflineInitialized": return false;
					case "IsReadOnly": return false;
					case "IsReady": return false;
					case "LastSystemMessage": return false;
					case "LocalPath": return false;
					case "LockUICode": return false;
					case "ManualAuthentication": return false;
					case "MasterKeyPassword": return false;
					case "Name": return false;
					case "OfflineVersion": return false;
					case "OnlineBackupDataSourceName": return false;
					case "Password": return false;
					case "PrivateVaultFileName": return false;
					case "PrivateVaultMasterKeyPassword": return false;
					case "PrivateVaultPromptForMasterKeyPassword": return false;
					case "PromptForMasterKeyPassword": return false;
					case "PromptForOfflineMode": return false;
					case "ProtectWithFingerprint": return false;
					case "RepositoryID": return false;
					case "SafeBackupMasterkey": return false;
					case "SafeBeforeConnectVPNPassword": return false;
					case "SafeDuoIntegrationKey": return false;
					case "SafeDuoSecretKey": return false;
					case "SafeMasterKeyPassword": return false;
					case "SafePassword": return false;
					case "SafePrivateVaultMasterKeyPassword": return false;
					case "SafeUserSecret": return false;
					case "SafeUserToken": return false;
					case "UseCurrentDropBoxSession": return false;
					case "UseExpect100Continue": return false;
					case "UserCancelled": return false;
					case "UserSecret": return false;
					case "UserToken": return false;
					case "VersionStamp": return false;
					case "Yubikey": return false;
					// These are the camelCase keys that the setters actually pass to
					// WillChangeValue and DidChangeValue. Neither mode nor offlineMode appears in
					// either block.
					case "allowOfflineCaching": return false;
					case "allowOfflineEdit": return false;
					case "allowOfflineMode": return false;
					case "allowRetry": return false;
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
					case "compressContent": return false;
					case "connectionCacheID": return false;
					case "dBID": return false;
					case "directory": return false;
					case "disableLock": return false;
					case "disableRevealPassword": return false;
					case "duo": return false;
					case "duoApiHostname": return false;
					case "duoIntegrationKey": return false;
					case "duoSecretKey": return false;
					case "duoUsername": return false;
					case "email": return false;
					case "fileName": return false;
					case "forceSsl3": return false;
					case "googleAuthenticator": return false;
					case "hasPromptedForMasterKey": return false;
					case "hasVerifiedPromptForOfflineMode": return false;
					case "isDefault": return false;
					case "isGoingOnline": return false;
					case "isLogged": return false;
					case "isOffline": return false;
					case "isOfflineCacheDirty": return false;
					case "isOfflineInitialized": return false;
					case "isReadOnly": return false;
					case "isReady": return false;
					case "lastSystemMessage": return false;
					case "localPath": return false;
					case "lockUICode": return false;
					case "manualAuthentication": return false;
					case "masterKeyPassword": return false;
					case "name": return false;
					case "offlineVersion": return false;
					case "onlineBackupDataSourceName": return false;
					case "password": return false;
					case "privateVaultFileName": return false;
					case "privateVaultMasterKeyPassword": return false;
					case "privateVaultPromptForMasterKeyPassword": return false;
					case "promptForMasterKeyPassword": return false;
					case "promptForOfflineMode": return false;
					case "protectWithFingerprint": return false;
					case "repositoryID": return false;
					case "safeBackupMasterkey": return false;
					case "safeBeforeConnectVPNPassword": return false;
					case "safeDuoIntegrationKey": return false;
					case "safeDuoSecretKey": return false;
					case "safeMasterKeyPassword": return false;
					case "safePassword": return false;
					case "safePrivateVaultMasterKeyPassword": return false;
					case "safeUserSecret": return false;
					case "safeUserToken": return false;
					case "useCurrentDropBoxSession": return false;
					case "useExpect100Continue": return false;
					case "userCancelled": return false;
					case "userSecret": return false;
					case "userToken": return false;
					case "versionStamp": return false;
					case "yubikey": return false;
						
				}
				// All other keys keep Cocoa's automatic notification. That includes every
				// read-only property, which has no setter in this class to announce a change from.
				return true;
			}


		/// <summary>
		/// Returns the wrapped data source under its base type. Changes made directly on that
		/// object bypass this class, so it raises neither the Cocoa notification pair nor
		/// PropertyChanged for them.
		/// </summary>
		public BaseConnectionDataSource DataSource {
			// The field is returned as it is. For a model built with a null data source this is
			// null, and for one built from a handle it is the object that constructor created.
			get { return this.dropBoxConnectionDataSource; }
		}

		/// <summary>
		/// Read-only, and id is not in the switch, so AutomaticallyNotifiesObserversForKey returns
		/// true for it.
		/// </summary>
		[Export("id")]
		public string ID {
			// Without a data source this returns null, not an empty string. That differs from the
			// other string getters only in the case where a data source is held but its ID is
			// null.
			get {
				// The ID's text form is upper-cased before it is returned. For example, "ab12-cd"
				// comes back as "AB12-CD".
				return this.dropBoxConnectionDataSource == null ? null : this.dropBoxConnectionDataSource.ID.ToString ().ToUpper ();
			}
		}

		/// <summary>
		/// The value passes straight through, stored without an equality check and without either
		/// kind of change notification. The settings above behave differently on both counts.
		/// </summary>
		[Export("mode")]
		public Daldevel.RemoteDesktopManager.DropboxMode Mode {
			get {
				if (dropBoxConnectionDataSource == null) {
					// Unknown is the fallback, so no data source and a data source whose mode is
					// Unknown read the same here.
					return Daldevel.RemoteDesktopManager.DropboxMode.Unknown;
				}

				return this.dropBoxConnectionDataSource.Mode;
			}
			set {
				// The mode key is not listed in the switch, so
				// AutomaticallyNotifiesObserversForKey returns true for it.
				this.dropBoxConnectionDataSource.Mode = value;
			}
		}

		/// <summary>
		/// Presents the data source's OfflineMode enum as a single flag, as this version's Dropbox
		/// settings view does. Reading gives true only for OfflineMode.Enabled, and every other
		/// member reads false. Writing false always stores Online. So a stored value other than
		/// Enabled or Online becomes Online if it is read as false and written back.
		/// </summary>
		[Export("offlineMode")]
		public Boolean OfflineModeValue {
			get {
				if (dropBoxConnectionDataSource == null) {
					return false;
				}

				// Worked case: Enabled reads true and Online reads false, and any other member
				// also reads false. A checkbox bound here cannot show which of those false cases
				// applies.
				return this.dropBoxConnectionDataSource.OfflineMode == Daldevel.RemoteDesktopManager.OfflineMode.Enabled;
			}
			set {
				// There is no equality check here. The Will/Did pair fires on every write, even
				// when the mode is unchanged, and PropertyChanged is not raised. WillChangeValue
				// comes before the assignment so observers can capture the previous mode.
				this.WillChangeValue("offlineMode");
				// true stores Enabled and false stores Online. Nothing else can be written through
				// this property.
				this.dropBoxConnectionDataSource.OfflineMode = value ? Daldevel.RemoteDesktopManager.OfflineMode.Enabled : Daldevel.RemoteDesktopManager.OfflineMode.Online;
				// DidChangeValue runs after the store, so observers reading offlineMode in
				// response already see the new mode. The key matches the Export string, and it
				// does not appear in the switch of AutomaticallyNotifiesObserversForKey.
				this.DidChangeValue("offlineMode");
			}
		}
	}
}
