/*
 * Wraps one FtpConnectionDataSource in an NSObject so Cocoa bindings and key-value coding can read
 * and write its settings under exported camelCase keys. Most getters read straight from the
 * wrapped source and turn a missing source into null, false or 0. Every setter compares the new
 * value with the stored one and acts only on a change: it posts WillChangeValue, assigns, posts
 * DidChangeValue and then raises PropertyChanged with the same key.
 * AutomaticallyNotifiesObserversForKey switches automatic KVO off for exactly those settable keys,
 * so the manual calls are the only notices observers get. The wrapped source is shared with
 * whoever supplied it and is handed back through DataSource. FtpConnection builds one nested model
 * over the source's FTP connection on first read and then reuses it.
 */
namespace Client.Scaffolds {
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Foundation;
	using AppKit;
	using Daldevel.RemoteDesktopManager.Business.DataSources;

	/// <summary>
	/// Exposes an FtpConnectionDataSource to Cocoa bindings through exported KVC keys. It raises
	/// both KVO notices and INotifyPropertyChanged for every value changed through its own setters.
	/// Changes made directly on the wrapped source, for example through DataSource, reach neither
	/// kind of observer.
	/// </summary>
	public class FtpConnectionDataSourceModel : NSObject, IConnectionDataSourceModel {
		/// <summary>
		/// Holds the handlers behind the PropertyChanged event; it is null while nobody is
		/// subscribed.
		/// </summary>
		PropertyChangedEventHandler propertyChanged;

		/// <summary>
		/// The one source every property reads from and writes to. Getters treat null as "no
		/// source"; setters, ID and FtpConnection require it to be set.
		/// </summary>
		FtpConnectionDataSource ftpConnectionDataSource;

		/// <summary>
		/// Keys listed here are excluded from automatic KVO notification.
		/// </summary>
		static readonly string[] nonNotifyingKeys;

		/// <summary>
		/// The constructor used when the native side creates or revives the object from a handle.
		/// It gives the wrapper a fresh, empty data source so the unchecked members have something
		/// to work on.
		/// </summary>
		public FtpConnectionDataSourceModel (IntPtr handle) : base (handle)
		{
			// The field is never reassigned after construction. Any value a bound control writes
			// into a handle-created instance therefore stays in this default source for the life
			// of the wrapper.
			this.ftpConnectionDataSource = new FtpConnectionDataSource();
		}

		/// <summary>
		/// Wraps the caller's source directly, so changes made through this model are visible to
		/// every other holder of that source. Passing null leaves getters returning null, empty,
		/// false or 0, but setters, ID and FtpConnection then throw.
		/// </summary>
		public FtpConnectionDataSourceModel (FtpConnectionDataSource ftpConnectionDataSource)
		{
			// The field is set only in the constructors, so this model stays bound to this one
			// source for its whole life. To show a different source, build a new model rather than
			// trying to repoint this one. The FtpConnection cache starts empty, so its first read
			// builds the nested wrapper from this source.
			this.ftpConnectionDataSource = ftpConnectionDataSource;
		}

		//
		// add, remove PropertyChange handlers
		//
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Delegate.Combine chains handlers, so the same handler added twice is called twice.
			add => propertyChanged = (PropertyChangedEventHandler) System.Delegate.Combine(propertyChanged, value);
			// Delegate.Remove drops the last matching entry, and removing a handler that was never
			// added leaves the list unchanged.
			remove=> propertyChanged = (PropertyChangedEventHandler) System.Delegate.Remove(propertyChanged, value);
		}

		/// <summary>
		/// Protected so a derived class can raise the same .NET notice. It posts no KVO notice
		/// itself, so a caller that wants both kinds of observer told must also call
		/// WillChangeValue and DidChangeValue around the change, as each setter here does.
		/// </summary>
		protected void OnPropertyChanged (string name)
		{
			// Reads the field once so a handler removed on another thread between the check and
			// the call cannot turn the invoke into a null call.
			var changedEvent = propertyChanged;
			// Null when nobody has subscribed; in that case the change is only reported through
			// KVO.
			if (changedEvent != null)
				changedEvent (this, new PropertyChangedEventArgs (name));
		}

		/// <summary>
		/// Answers the KVO runtime's per-key question of whether it should post change notices on
		/// its own. Every key with a setter in this class returns false, because those setters
		/// already call WillChangeValue and DidChangeValue themselves. A true answer for those keys
		/// would give observers two notices per change.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// A key found in nonNotifyingKeys opts out before the switch is consulted. The null
			// check lets the array be absent without throwing.
			if (nonNotifyingKeys != null && nonNotifyingKeys.Contains (key)) {
				// False means KVO relies entirely on manual WillChangeValue and DidChangeValue
				// calls for that key. A key placed here without such calls in its setter would
				// never be announced to KVO observers at all.
				return false;
			}
			// The keys must match the Export names exactly, including case, such as "dBID",
			// "backupMasterkey" and "filename". A key spelled differently here falls through to
			// true and gets the duplicate notices described above. Any new settable property needs
			// its exported key added to this list.
			switch (key) {
			// All labels share one return, so their order has no effect on the result. The 65 keys
			// run in the same order as the setters further down, which makes it easy to compare
			// the two lists and spot a key that is missing.
			case "name":
			case "versionStamp":
			case "dBID":
			case "repositoryID":
			case "isOfflineInitialized":
			case "isOffline":
			case "hasPromptedForMasterKey":
			case "masterKeyPassword":
			// Each safe key is listed right beside its plain counterpart because both have their
			// own setters. If one of the pair were dropped from this list, that key alone would
			// get doubled notices while its partner stayed correct.
			case "safeMasterKeyPassword":
			case "promptForMasterKeyPassword":
			case "backupConfirmed":
			case "backupFileName":
			case "backupDirectory":
			case "backupMasterkey":
			case "safeBackupMasterkey":
			case "onlineBackupDataSourceName":
			case "lastSystemMessage":
			case "authAnvilHost":
			case "authAnvilSiteId":
			case "beforeConnectVPNDomain":
			case "beforeConnectVPNFileName":
			case "beforeConnectVPNUsername":
			case "beforeConnectVPNPassword":
			case "safeBeforeConnectVPNPassword":
			case "beforeConnectVPNOverrideCredentials":
			case "googleAuthenticator":
			case "duo":
			case "duoIntegrationKey":
			case "safeDuoIntegrationKey":
			case "duoSecretKey":
			case "safeDuoSecretKey":
			case "duoApiHostname":
			case "yubikey":
			case "duoUsername":
			case "connectionCacheID":
			case "offlineVersion":
			case "autoRefreshInterval":
			case "autoDetectServerReachability":
			case "disableRevealPassword":
			case "isReady":
			case "privateVaultFileName":
			case "privateVaultMasterKeyPassword":
			case "safePrivateVaultMasterKeyPassword":
			case "privateVaultPromptForMasterKeyPassword":
			// Keys such as "filename" and "yubikey" are all lower case even though their C# names
			// contain capitals. A string switch compares ordinally and is case-sensitive, so a
			// query for "fileName" would miss this label and get true.
			case "filename":
			case "isLogged":
			case "allowOfflineMode":
			case "isGoingOnline":
			case "allowOfflineCaching":
			case "allowOfflineEdit":
			case "hasVerifiedPromptForOfflineMode":
			case "promptForOfflineMode":
			case "autoGoOffline":
			case "isOfflineCacheDirty":
			case "lockUICode":
			case "disableLock":
			case "alwaysAskForPassword":
			case "protectWithFingerprint":
			case "isReadOnly":
			case "logEnabled":
			case "logPath":
			case "verbose":
			case "userCancelled":
			case "isDefault":
			case "compressContent":
				// False tells the runtime not to wrap the setter with notices of its own. The key
				// can still be observed, and each real change produces exactly one will and one
				// did notice, coming from the setter's own calls.
				return false;
			}
			// Read-only keys such as "displayText" or "supportBackup" reach this line. They have
			// no setter, so automatic notification only matters if something sets them through
			// KVC.
			return true;
		}

		/// <summary>
		/// The "id" key, like the other getters, answers null when ftpConnectionDataSource is
		/// null.
		/// </summary>
		[Export ("id")]
		public string ID {
			// "id" has no setter and no switch entry, so the runtime's default true answer applies
			// to it. Nothing in this class ever changes the ID, so no notice is posted for this
			// key.
			get { 
				// The text form is upper-cased before it is handed out, so "ab12" comes back as
				// "AB12". Callers comparing IDs should compare against upper-case text.
				return ftpConnectionDataSource == null ? null : ftpConnectionDataSource.ID.ToString().ToUpper();
			}
		}

		/// <summary>
		/// String getters in this class follow one rule. A missing source gives null, and a source
		/// whose value is null gives an empty string. A bound field can therefore tell "no source"
		/// apart from "no value".
		/// </summary>
		[Export ("displayText")]
		public string DisplayText {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				// The source's DisplayText is read here for the test and read again on the return
				// line. If the source computes the text rather than storing it, a non-null value
				// is computed twice per read.
				if (ftpConnectionDataSource.DisplayText == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DisplayText;
				}
			}
		}

		/// <summary>
		/// Exported as "description", which is also the selector NSObject uses for an object's
		/// textual description. Objective-C code that logs or prints this object gets this text, or
		/// null when there is no source.
		/// </summary>
		[Export ("description")]
		public string FtpConnectionDataSourceDescription {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.Description == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.Description;
				}
			}
		}

		/// <summary>
		/// The "name" key is read and written by bindings. The getter normalises null to an empty
		/// string, but the setter passes null through to the source unchanged.
		/// </summary>
		[Export ("name")]
		public string Name {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.Name == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.Name;
				}
			}

			// Unlike the getter, the setter does not check for a missing source. Assigning while
			// ftpConnectionDataSource is null throws a NullReferenceException. The same holds for
			// every setter in this class.
			set {
				// Every setter compares against the raw value stored on the source, not the
				// normalised value the getter returns. Example: with a stored null, assigning ""
				// counts as a change, stores "" and notifies. Assigning null again does nothing.
				// Assigning the same text twice notifies only once.
				if (ftpConnectionDataSource.Name != value) {
					// The order is WillChangeValue, then the assignment, then DidChangeValue. KVO
					// observers that ask for the old value receive the pre-change value, and
					// DidChangeValue sees the new one. This pattern is repeated in every setter
					// below.
					WillChangeValue ("name");
					ftpConnectionDataSource.Name = value;
					DidChangeValue ("name");
					// .NET listeners are told last, after the KVO round is complete. They receive
					// the camelCase KVC key, not the C# property name.
					OnPropertyChanged ("name");
				}
			}
		}

		/// <summary>
		/// Read-only number; 0 stands in for a missing source, so 0 alone does not show whether a
		/// source is present.
		/// </summary>
		[Export ("databaseVersion")]
		public int DatabaseVersion {
			get { 
				if (ftpConnectionDataSource == null) {
					return 0;
				}
				return ftpConnectionDataSource.DatabaseVersion;
			}
		}

		/// <summary>
		/// "versionStamp" is settable from bindings as plain text. The setter makes no format
		/// check, so any string, including "" and null, is stored exactly as given.
		/// </summary>
		[Export ("versionStamp")]
		public string VersionStamp {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.VersionStamp == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.VersionStamp;
				}
			}

			// Same compare, notify and assign sequence as Name; see the notes on that setter.
			set {
				if (ftpConnectionDataSource.VersionStamp != value) {
					WillChangeValue ("versionStamp");
					ftpConnectionDataSource.VersionStamp = value;
					DidChangeValue ("versionStamp");
					OnPropertyChanged ("versionStamp");
				}
			}
		}

		/// <summary>
		/// A binding path spelled "dbID" or "DBID" matches no export, because KVC keys are
		/// case-sensitive and only "dBID" is exported for this property.
		/// </summary>
		[Export ("dBID")]
		public string DBID {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DBID == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DBID;
				}
			}

			set {
				if (ftpConnectionDataSource.DBID != value) {
					WillChangeValue ("dBID");
					ftpConnectionDataSource.DBID = value;
					DidChangeValue ("dBID");
					OnPropertyChanged ("dBID");
				}
			}
		}

		/// <summary>
		/// Read-only and absent from the switch. No exported setter exists for "subTypeValue", so a
		/// KVC write to this key has no accessor to reach.
		/// </summary>
		[Export ("subTypeValue")]
		public string SubTypeValue {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SubTypeValue == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SubTypeValue;
				}
			}
		}

		/// <summary>
		/// The != test on strings is ordinal value equality. Example: with "Repo" stored, assigning
		/// "repo" counts as a change, so it stores the new text and notifies observers. Assigning
		/// "repo" a second time compares equal and raises nothing.
		/// </summary>
		[Export ("repositoryID")]
		public string RepositoryID {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.RepositoryID == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.RepositoryID;
				}
			}

			set {
				if (ftpConnectionDataSource.RepositoryID != value) {
					WillChangeValue ("repositoryID");
					ftpConnectionDataSource.RepositoryID = value;
					DidChangeValue ("repositoryID");
					OnPropertyChanged ("repositoryID");
				}
			}
		}

		/// <summary>
		/// Boolean getters report false when there is no source, so false from a missing source
		/// cannot be told apart from a real false.
		/// </summary>
		[Export ("isOfflineInitialized")]
		public bool IsOfflineInitialized {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsOfflineInitialized;
			}

			// The compare skips the notices when the flag already holds the requested value, so
			// bound checkboxes that push the same state back do not loop.
			set {
				if (ftpConnectionDataSource.IsOfflineInitialized != value) {
					WillChangeValue ("isOfflineInitialized");
					ftpConnectionDataSource.IsOfflineInitialized = value;
					DidChangeValue ("isOfflineInitialized");
					OnPropertyChanged ("isOfflineInitialized");
				}
			}
		}

		/// <summary>
		/// "isOffline" and "isOfflineInitialized" are independent keys. Setting one posts nothing
		/// for the other, so a view that derives its state from both has to observe both.
		/// </summary>
		[Export ("isOffline")]
		public bool IsOffline {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsOffline;
			}

			set {
				if (ftpConnectionDataSource.IsOffline != value) {
					WillChangeValue ("isOffline");
					ftpConnectionDataSource.IsOffline = value;
					DidChangeValue ("isOffline");
					OnPropertyChanged ("isOffline");
				}
			}
		}

		[Export ("typeName")]
		public string TypeName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.TypeName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.TypeName;
				}
			}
		}

		/// <summary>
		/// Example: with false stored, assigning true posts willChange, stores true, posts
		/// didChange and raises PropertyChanged("hasPromptedForMasterKey"). Assigning true again
		/// finds the two values equal and raises nothing.
		/// </summary>
		[Export ("hasPromptedForMasterKey")]
		public bool HasPromptedForMasterKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.HasPromptedForMasterKey;
			}

			set {
				if (ftpConnectionDataSource.HasPromptedForMasterKey != value) {
					WillChangeValue ("hasPromptedForMasterKey");
					ftpConnectionDataSource.HasPromptedForMasterKey = value;
					DidChangeValue ("hasPromptedForMasterKey");
					OnPropertyChanged ("hasPromptedForMasterKey");
				}
			}
		}

		/// <summary>
		/// The password passes through as plain text in both directions. Because the getter turns a
		/// stored null into "", a bound field cannot tell a null password from an empty one, but
		/// the setter still stores whichever of the two it is given.
		/// </summary>
		[Export ("masterKeyPassword")]
		public string MasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.MasterKeyPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.MasterKeyPassword;
				}
			}

			set {
				if (ftpConnectionDataSource.MasterKeyPassword != value) {
					WillChangeValue ("masterKeyPassword");
					ftpConnectionDataSource.MasterKeyPassword = value;
					DidChangeValue ("masterKeyPassword");
					OnPropertyChanged ("masterKeyPassword");
				}
			}
		}

		/// <summary>
		/// Read-only. No setter means no notice is ever raised for this key, so a bound control
		/// keeps its first value if the source changes this flag later.
		/// </summary>
		[Export ("masterPasswordEnabled")]
		public bool MasterPasswordEnabled {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.MasterPasswordEnabled;
			}
		}

		/// <summary>
		/// This key and "masterKeyPassword" are separate keys. Each setter notifies only its own
		/// key and no dependent keys are declared, so an observer of one is not told when the other
		/// is set.
		/// </summary>
		[Export ("safeMasterKeyPassword")]
		public string SafeMasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafeMasterKeyPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafeMasterKeyPassword;
				}
			}

			// Same compare, notify and assign sequence as Name. An empty string and null count as
			// different values here.
			set {
				if (ftpConnectionDataSource.SafeMasterKeyPassword != value) {
					WillChangeValue ("safeMasterKeyPassword");
					ftpConnectionDataSource.SafeMasterKeyPassword = value;
					DidChangeValue ("safeMasterKeyPassword");
					OnPropertyChanged ("safeMasterKeyPassword");
				}
			}
		}

		/// <summary>
		/// SupportMasterKey, MasterPasswordEnabled and PromptForMasterKeyPassword each read a
		/// separate source property. This model neither combines them nor checks them against each
		/// other, so any rule that links them lives in the source or in the caller.
		/// </summary>
		[Export ("supportMasterKey")]
		public bool SupportMasterKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportMasterKey;
			}
		}

		[Export ("promptForMasterKeyPassword")]
		public bool PromptForMasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.PromptForMasterKeyPassword;
			}

			set {
				if (ftpConnectionDataSource.PromptForMasterKeyPassword != value) {
					WillChangeValue ("promptForMasterKeyPassword");
					ftpConnectionDataSource.PromptForMasterKeyPassword = value;
					DidChangeValue ("promptForMasterKeyPassword");
					OnPropertyChanged ("promptForMasterKeyPassword");
				}
			}
		}

		[Export ("backupConfirmed")]
		public bool BackupConfirmed {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.BackupConfirmed;
			}

			set {
				if (ftpConnectionDataSource.BackupConfirmed != value) {
					WillChangeValue ("backupConfirmed");
					ftpConnectionDataSource.BackupConfirmed = value;
					DidChangeValue ("backupConfirmed");
					OnPropertyChanged ("backupConfirmed");
				}
			}
		}

		/// <summary>
		/// The backup file name and backup directory are two separate keys. This model never joins
		/// them, so any full path built from them has to be built by the caller, and changing one
		/// does not announce the other.
		/// </summary>
		[Export ("backupFileName")]
		public string BackupFileName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BackupFileName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BackupFileName;
				}
			}

			set {
				if (ftpConnectionDataSource.BackupFileName != value) {
					WillChangeValue ("backupFileName");
					ftpConnectionDataSource.BackupFileName = value;
					DidChangeValue ("backupFileName");
					OnPropertyChanged ("backupFileName");
				}
			}
		}

		[Export ("backupDirectory")]
		public string BackupDirectory {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BackupDirectory == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BackupDirectory;
				}
			}

			set {
				if (ftpConnectionDataSource.BackupDirectory != value) {
					WillChangeValue ("backupDirectory");
					ftpConnectionDataSource.BackupDirectory = value;
					DidChangeValue ("backupDirectory");
					OnPropertyChanged ("backupDirectory");
				}
			}
		}

		/// <summary>
		/// Read-only. Setting BackupFileName, BackupDirectory or BackupConfirmed here posts nothing
		/// for "backupEnabled", even if the source derives this flag from those values.
		/// </summary>
		[Export ("backupEnabled")]
		public bool BackupEnabled {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.BackupEnabled;
			}
		}

		/// <summary>
		/// The key keeps its lower-case "k" ("backupMasterkey"). Binding paths and the switch above
		/// must use that exact spelling.
		/// </summary>
		[Export ("backupMasterkey")]
		public string BackupMasterkey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BackupMasterkey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BackupMasterkey;
				}
			}

			set {
				if (ftpConnectionDataSource.BackupMasterkey != value) {
					WillChangeValue ("backupMasterkey");
					ftpConnectionDataSource.BackupMasterkey = value;
					DidChangeValue ("backupMasterkey");
					OnPropertyChanged ("backupMasterkey");
				}
			}
		}

		/// <summary>
		/// Like the other "safe" keys, this one is notified independently of its counterpart
		/// "backupMasterkey".
		/// </summary>
		[Export ("safeBackupMasterkey")]
		public string SafeBackupMasterkey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafeBackupMasterkey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafeBackupMasterkey;
				}
			}

			set {
				if (ftpConnectionDataSource.SafeBackupMasterkey != value) {
					WillChangeValue ("safeBackupMasterkey");
					ftpConnectionDataSource.SafeBackupMasterkey = value;
					DidChangeValue ("safeBackupMasterkey");
					OnPropertyChanged ("safeBackupMasterkey");
				}
			}
		}

		[Export ("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.OnlineBackupDataSourceName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.OnlineBackupDataSourceName;
				}
			}

			set {
				if (ftpConnectionDataSource.OnlineBackupDataSourceName != value) {
					WillChangeValue ("onlineBackupDataSourceName");
					ftpConnectionDataSource.OnlineBackupDataSourceName = value;
					DidChangeValue ("onlineBackupDataSourceName");
					OnPropertyChanged ("onlineBackupDataSourceName");
				}
			}
		}

		[Export ("supportBackup")]
		public bool SupportBackup {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportBackup;
			}
		}

		[Export ("isServerBackupSupported")]
		public bool IsServerBackupSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsServerBackupSupported;
			}
		}

		/// <summary>
		/// Settable, so a writer here triggers both KVO and PropertyChanged for
		/// "lastSystemMessage". A message changed on the source directly does not.
		/// </summary>
		[Export ("lastSystemMessage")]
		public string LastSystemMessage {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.LastSystemMessage == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.LastSystemMessage;
				}
			}

			set {
				if (ftpConnectionDataSource.LastSystemMessage != value) {
					WillChangeValue ("lastSystemMessage");
					ftpConnectionDataSource.LastSystemMessage = value;
					DidChangeValue ("lastSystemMessage");
					OnPropertyChanged ("lastSystemMessage");
				}
			}
		}

		/// <summary>
		/// Host and site id are separate string keys, and neither setter checks format or
		/// emptiness. An empty host is stored as "" and is announced like any other change.
		/// </summary>
		[Export ("authAnvilHost")]
		public string AuthAnvilHost {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.AuthAnvilHost == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.AuthAnvilHost;
				}
			}

			set {
				if (ftpConnectionDataSource.AuthAnvilHost != value) {
					WillChangeValue ("authAnvilHost");
					ftpConnectionDataSource.AuthAnvilHost = value;
					DidChangeValue ("authAnvilHost");
					OnPropertyChanged ("authAnvilHost");
				}
			}
		}

		[Export ("authAnvilSiteId")]
		public string AuthAnvilSiteId {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.AuthAnvilSiteId == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.AuthAnvilSiteId;
				}
			}

			set {
				if (ftpConnectionDataSource.AuthAnvilSiteId != value) {
					WillChangeValue ("authAnvilSiteId");
					ftpConnectionDataSource.AuthAnvilSiteId = value;
					DidChangeValue ("authAnvilSiteId");
					OnPropertyChanged ("authAnvilSiteId");
				}
			}
		}

		/// <summary>
		/// The VPN domain, file name, username and password, the safe password and the override
		/// flag each notify only their own key. An editor bound to all of them gets one notice for
		/// each field that actually changed, and none for the fields that were written with their
		/// current value.
		/// </summary>
		[Export ("beforeConnectVPNDomain")]
		public string BeforeConnectVPNDomain {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BeforeConnectVPNDomain == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BeforeConnectVPNDomain;
				}
			}

			set {
				if (ftpConnectionDataSource.BeforeConnectVPNDomain != value) {
					WillChangeValue ("beforeConnectVPNDomain");
					ftpConnectionDataSource.BeforeConnectVPNDomain = value;
					DidChangeValue ("beforeConnectVPNDomain");
					OnPropertyChanged ("beforeConnectVPNDomain");
				}
			}
		}

		[Export ("beforeConnectVPNFileName")]
		public string BeforeConnectVPNFileName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BeforeConnectVPNFileName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BeforeConnectVPNFileName;
				}
			}

			set {
				if (ftpConnectionDataSource.BeforeConnectVPNFileName != value) {
					WillChangeValue ("beforeConnectVPNFileName");
					ftpConnectionDataSource.BeforeConnectVPNFileName = value;
					DidChangeValue ("beforeConnectVPNFileName");
					OnPropertyChanged ("beforeConnectVPNFileName");
				}
			}
		}

		[Export ("beforeConnectVPNUsername")]
		public string BeforeConnectVPNUsername {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BeforeConnectVPNUsername == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BeforeConnectVPNUsername;
				}
			}

			set {
				if (ftpConnectionDataSource.BeforeConnectVPNUsername != value) {
					WillChangeValue ("beforeConnectVPNUsername");
					ftpConnectionDataSource.BeforeConnectVPNUsername = value;
					DidChangeValue ("beforeConnectVPNUsername");
					OnPropertyChanged ("beforeConnectVPNUsername");
				}
			}
		}

		[Export ("beforeConnectVPNPassword")]
		public string BeforeConnectVPNPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.BeforeConnectVPNPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.BeforeConnectVPNPassword;
				}
			}

			set {
				if (ftpConnectionDataSource.BeforeConnectVPNPassword != value) {
					WillChangeValue ("beforeConnectVPNPassword");
					ftpConnectionDataSource.BeforeConnectVPNPassword = value;
					DidChangeValue ("beforeConnectVPNPassword");
					OnPropertyChanged ("beforeConnectVPNPassword");
				}
			}
		}

		[Export ("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafeBeforeConnectVPNPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafeBeforeConnectVPNPassword;
				}
			}

			set {
				if (ftpConnectionDataSource.SafeBeforeConnectVPNPassword != value) {
					WillChangeValue ("safeBeforeConnectVPNPassword");
					ftpConnectionDataSource.SafeBeforeConnectVPNPassword = value;
					DidChangeValue ("safeBeforeConnectVPNPassword");
					OnPropertyChanged ("safeBeforeConnectVPNPassword");
				}
			}
		}

		/// <summary>
		/// Boolean setter with the same notify sequence; writing the current value raises nothing.
		/// </summary>
		[Export ("beforeConnectVPNOverrideCredentials")]
		public bool BeforeConnectVPNOverrideCredentials {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.BeforeConnectVPNOverrideCredentials;
			}

			set {
				if (ftpConnectionDataSource.BeforeConnectVPNOverrideCredentials != value) {
					WillChangeValue ("beforeConnectVPNOverrideCredentials");
					ftpConnectionDataSource.BeforeConnectVPNOverrideCredentials = value;
					DidChangeValue ("beforeConnectVPNOverrideCredentials");
					OnPropertyChanged ("beforeConnectVPNOverrideCredentials");
				}
			}
		}

		[Export ("svgName")]
		public string SvgName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SvgName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SvgName;
				}
			}
		}

		/// <summary>
		/// Typed as string, as are "duo" and "yubikey" beside it. All three are free text that this
		/// model neither parses nor validates.
		/// </summary>
		[Export ("googleAuthenticator")]
		public string GoogleAuthenticator {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.GoogleAuthenticator == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.GoogleAuthenticator;
				}
			}

			set {
				if (ftpConnectionDataSource.GoogleAuthenticator != value) {
					WillChangeValue ("googleAuthenticator");
					ftpConnectionDataSource.GoogleAuthenticator = value;
					DidChangeValue ("googleAuthenticator");
					OnPropertyChanged ("googleAuthenticator");
				}
			}
		}

		/// <summary>
		/// The Duo settings are spread over "duo", "duoIntegrationKey", "duoSecretKey",
		/// "duoApiHostname", "duoUsername" and two safe keys. Each setter writes only its own
		/// field, so a partial edit leaves the other fields as they were.
		/// </summary>
		[Export ("duo")]
		public string Duo {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.Duo == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.Duo;
				}
			}

			set {
				if (ftpConnectionDataSource.Duo != value) {
					WillChangeValue ("duo");
					ftpConnectionDataSource.Duo = value;
					DidChangeValue ("duo");
					OnPropertyChanged ("duo");
				}
			}
		}

		[Export ("duoIntegrationKey")]
		public string DuoIntegrationKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DuoIntegrationKey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DuoIntegrationKey;
				}
			}

			set {
				if (ftpConnectionDataSource.DuoIntegrationKey != value) {
					WillChangeValue ("duoIntegrationKey");
					ftpConnectionDataSource.DuoIntegrationKey = value;
					DidChangeValue ("duoIntegrationKey");
					OnPropertyChanged ("duoIntegrationKey");
				}
			}
		}

		[Export ("safeDuoIntegrationKey")]
		public string SafeDuoIntegrationKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafeDuoIntegrationKey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafeDuoIntegrationKey;
				}
			}

			set {
				if (ftpConnectionDataSource.SafeDuoIntegrationKey != value) {
					WillChangeValue ("safeDuoIntegrationKey");
					ftpConnectionDataSource.SafeDuoIntegrationKey = value;
					DidChangeValue ("safeDuoIntegrationKey");
					OnPropertyChanged ("safeDuoIntegrationKey");
				}
			}
		}

		[Export ("duoSecretKey")]
		public string DuoSecretKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DuoSecretKey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DuoSecretKey;
				}
			}

			set {
				if (ftpConnectionDataSource.DuoSecretKey != value) {
					WillChangeValue ("duoSecretKey");
					ftpConnectionDataSource.DuoSecretKey = value;
					DidChangeValue ("duoSecretKey");
					OnPropertyChanged ("duoSecretKey");
				}
			}
		}

		/// <summary>
		/// Example: setting DuoSecretKey to "s1" posts notices only for "duoSecretKey". An observer
		/// of "safeDuoSecretKey" hears nothing unless this key is set as well.
		/// </summary>
		[Export ("safeDuoSecretKey")]
		public string SafeDuoSecretKey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafeDuoSecretKey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafeDuoSecretKey;
				}
			}

			set {
				if (ftpConnectionDataSource.SafeDuoSecretKey != value) {
					WillChangeValue ("safeDuoSecretKey");
					ftpConnectionDataSource.SafeDuoSecretKey = value;
					DidChangeValue ("safeDuoSecretKey");
					OnPropertyChanged ("safeDuoSecretKey");
				}
			}
		}

		[Export ("duoApiHostname")]
		public string DuoApiHostname {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DuoApiHostname == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DuoApiHostname;
				}
			}

			set {
				if (ftpConnectionDataSource.DuoApiHostname != value) {
					WillChangeValue ("duoApiHostname");
					ftpConnectionDataSource.DuoApiHostname = value;
					DidChangeValue ("duoApiHostname");
					OnPropertyChanged ("duoApiHostname");
				}
			}
		}

		[Export ("yubikey")]
		public string Yubikey {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.Yubikey == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.Yubikey;
				}
			}

			set {
				if (ftpConnectionDataSource.Yubikey != value) {
					WillChangeValue ("yubikey");
					ftpConnectionDataSource.Yubikey = value;
					DidChangeValue ("yubikey");
					OnPropertyChanged ("yubikey");
				}
			}
		}

		[Export ("duoUsername")]
		public string DuoUsername {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DuoUsername == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DuoUsername;
				}
			}

			set {
				if (ftpConnectionDataSource.DuoUsername != value) {
					WillChangeValue ("duoUsername");
					ftpConnectionDataSource.DuoUsername = value;
					DidChangeValue ("duoUsername");
					OnPropertyChanged ("duoUsername");
				}
			}
		}

		/// <summary>
		/// Reduces the source's SupportRoamingSetting value to a bool: None gives false and every
		/// other value gives true. A caller that needs to know which kind of roaming is supported
		/// has to ask the source itself.
		/// </summary>
		[Export ("supportRoamingSettings")]
		public bool SupportRoamingSettings {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return (ftpConnectionDataSource.SupportRoamingSettings != Daldevel.RemoteDesktopManager.SupportRoamingSetting.None);
			}
		}

		/// <summary>
		/// Read-only. It has no tie in this class to "connectionCacheID", which has its own setter
		/// and notices, so changing the cache ID posts nothing for this flag.
		/// </summary>
		[Export ("cachingEnabled")]
		public bool CachingEnabled {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.CachingEnabled;
			}
		}

		[Export ("connectionCacheID")]
		public string ConnectionCacheID {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.ConnectionCacheID == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.ConnectionCacheID;
				}
			}

			set {
				if (ftpConnectionDataSource.ConnectionCacheID != value) {
					WillChangeValue ("connectionCacheID");
					ftpConnectionDataSource.ConnectionCacheID = value;
					DidChangeValue ("connectionCacheID");
					OnPropertyChanged ("connectionCacheID");
				}
			}
		}

		/// <summary>
		/// Integer getters return 0 for a missing source.
		/// </summary>
		[Export ("offlineVersion")]
		public int OfflineVersion {
			get { 
				if (ftpConnectionDataSource == null) {
					return 0;
				}
				return ftpConnectionDataSource.OfflineVersion;
			}

			// Any int is accepted with no range check, including negatives, and is stored as
			// given.
			set {
				if (ftpConnectionDataSource.OfflineVersion != value) {
					WillChangeValue ("offlineVersion");
					ftpConnectionDataSource.OfflineVersion = value;
					DidChangeValue ("offlineVersion");
					OnPropertyChanged ("offlineVersion");
				}
			}
		}

		[Export ("autoRefreshInterval")]
		public int AutoRefreshInterval {
			get { 
				if (ftpConnectionDataSource == null) {
					return 0;
				}
				return ftpConnectionDataSource.AutoRefreshInterval;
			}

			// No range check is made here either, so whatever the bound control sends, including 0
			// or a negative number, is passed to the source.
			set {
				if (ftpConnectionDataSource.AutoRefreshInterval != value) {
					WillChangeValue ("autoRefreshInterval");
					ftpConnectionDataSource.AutoRefreshInterval = value;
					DidChangeValue ("autoRefreshInterval");
					OnPropertyChanged ("autoRefreshInterval");
				}
			}
		}

		[Export ("autoDetectServerReachability")]
		public bool AutoDetectServerReachability {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AutoDetectServerReachability;
			}

			set {
				if (ftpConnectionDataSource.AutoDetectServerReachability != value) {
					WillChangeValue ("autoDetectServerReachability");
					ftpConnectionDataSource.AutoDetectServerReachability = value;
					DidChangeValue ("autoDetectServerReachability");
					OnPropertyChanged ("autoDetectServerReachability");
				}
			}
		}

		/// <summary>
		/// Only the flag is exposed here. No getter in this class hides or withholds a password
		/// based on it, so the password keys return their text whatever this flag holds.
		/// </summary>
		[Export ("disableRevealPassword")]
		public bool DisableRevealPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.DisableRevealPassword;
			}

			set {
				if (ftpConnectionDataSource.DisableRevealPassword != value) {
					WillChangeValue ("disableRevealPassword");
					ftpConnectionDataSource.DisableRevealPassword = value;
					DidChangeValue ("disableRevealPassword");
					OnPropertyChanged ("disableRevealPassword");
				}
			}
		}

		[Export ("supportReports")]
		public bool SupportReports {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportReports;
			}
		}

		/// <summary>
		/// The "isReady" key is settable from bindings as well as by the source. Only writes
		/// through this setter are announced.
		/// </summary>
		[Export ("isReady")]
		public bool IsReady {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsReady;
			}

			set {
				if (ftpConnectionDataSource.IsReady != value) {
					WillChangeValue ("isReady");
					ftpConnectionDataSource.IsReady = value;
					DidChangeValue ("isReady");
					OnPropertyChanged ("isReady");
				}
			}
		}

		[Export ("mustFetchBadges")]
		public bool MustFetchBadges {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.MustFetchBadges;
			}
		}

		[Export ("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.MustResolveSensitiveProperties;
			}
		}

		/// <summary>
		/// The private vault keys (file name, master key password, its safe counterpart and the
		/// prompt flag) mirror the main master key keys above. They are stored and announced
		/// separately from those keys.
		/// </summary>
		[Export ("privateVaultFileName")]
		public string PrivateVaultFileName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.PrivateVaultFileName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.PrivateVaultFileName;
				}
			}

			set {
				if (ftpConnectionDataSource.PrivateVaultFileName != value) {
					WillChangeValue ("privateVaultFileName");
					ftpConnectionDataSource.PrivateVaultFileName = value;
					DidChangeValue ("privateVaultFileName");
					OnPropertyChanged ("privateVaultFileName");
				}
			}
		}

		/// <summary>
		/// Read-only. Setting "privateVaultFileName" posts no notice for this flag, even if the
		/// source derives the flag from the file name.
		/// </summary>
		[Export ("privateVaultMode")]
		public bool PrivateVaultMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.PrivateVaultMode;
			}
		}

		[Export ("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.PrivateVaultMasterKeyPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.PrivateVaultMasterKeyPassword;
				}
			}

			set {
				if (ftpConnectionDataSource.PrivateVaultMasterKeyPassword != value) {
					WillChangeValue ("privateVaultMasterKeyPassword");
					ftpConnectionDataSource.PrivateVaultMasterKeyPassword = value;
					DidChangeValue ("privateVaultMasterKeyPassword");
					OnPropertyChanged ("privateVaultMasterKeyPassword");
				}
			}
		}

		[Export ("safePrivateVaultMasterKeyPassword")]
		public string SafePrivateVaultMasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.SafePrivateVaultMasterKeyPassword == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.SafePrivateVaultMasterKeyPassword;
				}
			}

			set {
				if (ftpConnectionDataSource.SafePrivateVaultMasterKeyPassword != value) {
					WillChangeValue ("safePrivateVaultMasterKeyPassword");
					ftpConnectionDataSource.SafePrivateVaultMasterKeyPassword = value;
					DidChangeValue ("safePrivateVaultMasterKeyPassword");
					OnPropertyChanged ("safePrivateVaultMasterKeyPassword");
				}
			}
		}

		[Export ("defaultPrivateVaultSecurityProvider")]
		public string DefaultPrivateVaultSecurityProvider {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DefaultPrivateVaultSecurityProvider == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DefaultPrivateVaultSecurityProvider;
				}
			}
		}

		/// <summary>
		/// Separate from "promptForMasterKeyPassword". Each prompt flag has its own setter and its
		/// own notice, and setting one leaves the other unchanged.
		/// </summary>
		[Export ("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.PrivateVaultPromptForMasterKeyPassword;
			}

			set {
				if (ftpConnectionDataSource.PrivateVaultPromptForMasterKeyPassword != value) {
					WillChangeValue ("privateVaultPromptForMasterKeyPassword");
					ftpConnectionDataSource.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue ("privateVaultPromptForMasterKeyPassword");
					OnPropertyChanged ("privateVaultPromptForMasterKeyPassword");
				}
			}
		}

		[Export ("supportTemplatePermissions")]
		public bool SupportTemplatePermissions {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportTemplatePermissions;
			}
		}

		[Export ("supportVirtualFolders")]
		public bool SupportVirtualFolders {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportVirtualFolders;
			}
		}

		[Export ("supportPAM")]
		public bool SupportPAM {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportPAM;
			}
		}

		/// <summary>
		/// "displayName" and "displayText" read two different source properties. Neither is
		/// settable and neither is derived from "name" here, so setting Name posts no notice for
		/// either of them.
		/// </summary>
		[Export ("displayName")]
		public string DisplayName {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.DisplayName == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.DisplayName;
				}
			}
		}

		[Export ("supportLogOff")]
		public bool SupportLogOff {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportLogOff;
			}
		}

		/// <summary>
		/// The key is "filename" with a lower-case "n", matching the entry in the switch above.
		/// </summary>
		[Export ("filename")]
		public string Filename {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.Filename == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.Filename;
				}
			}

			set {
				if (ftpConnectionDataSource.Filename != value) {
					WillChangeValue ("filename");
					ftpConnectionDataSource.Filename = value;
					DidChangeValue ("filename");
					OnPropertyChanged ("filename");
				}
			}
		}

		[Export ("isLogged")]
		public bool IsLogged {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsLogged;
			}

			set {
				if (ftpConnectionDataSource.IsLogged != value) {
					WillChangeValue ("isLogged");
					ftpConnectionDataSource.IsLogged = value;
					DidChangeValue ("isLogged");
					OnPropertyChanged ("isLogged");
				}
			}
		}

		/// <summary>
		/// This flag and the other Support flags through "supportPingOnline" are read-only
		/// capability answers from the source. No setter's notices cover them, so a view has to
		/// read them again after the source changes.
		/// </summary>
		[Export ("supportDataSourceInfoHtml")]
		public bool SupportDataSourceInfoHtml {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportDataSourceInfoHtml;
			}
		}

		[Export ("supportRecordingServer")]
		public bool SupportRecordingServer {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportRecordingServer;
			}
		}

		[Export ("supportPAMApproval")]
		public bool SupportPAMApproval {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportPAMApproval;
			}
		}

		[Export ("supportHandbookPageSummaries")]
		public bool SupportHandbookPageSummaries {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportHandbookPageSummaries;
			}
		}

		[Export ("supportDatabaseDiagnostic")]
		public bool SupportDatabaseDiagnostic {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportDatabaseDiagnostic;
			}
		}

		[Export ("supportOverrideConnectionCredentialsWithPAM")]
		public bool SupportOverrideConnectionCredentialsWithPAM {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportOverrideConnectionCredentialsWithPAM;
			}
		}

		[Export ("supportPingOnline")]
		public bool SupportPingOnline {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportPingOnline;
			}
		}

		/// <summary>
		/// The offline settings (allowOfflineMode, isGoingOnline, allowOfflineCaching,
		/// allowOfflineEdit, hasVerifiedPromptForOfflineMode, promptForOfflineMode, autoGoOffline
		/// and isOfflineCacheDirty) are independent flags here. Setting one never changes or
		/// announces another, so any rule that ties them together must be applied by the caller.
		/// </summary>
		[Export ("allowOfflineMode")]
		public bool AllowOfflineMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AllowOfflineMode;
			}

			set {
				if (ftpConnectionDataSource.AllowOfflineMode != value) {
					WillChangeValue ("allowOfflineMode");
					ftpConnectionDataSource.AllowOfflineMode = value;
					DidChangeValue ("allowOfflineMode");
					OnPropertyChanged ("allowOfflineMode");
				}
			}
		}

		[Export ("isGoingOnline")]
		public bool IsGoingOnline {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsGoingOnline;
			}

			set {
				if (ftpConnectionDataSource.IsGoingOnline != value) {
					WillChangeValue ("isGoingOnline");
					ftpConnectionDataSource.IsGoingOnline = value;
					DidChangeValue ("isGoingOnline");
					OnPropertyChanged ("isGoingOnline");
				}
			}
		}

		[Export ("allowOfflineCaching")]
		public bool AllowOfflineCaching {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AllowOfflineCaching;
			}

			set {
				if (ftpConnectionDataSource.AllowOfflineCaching != value) {
					WillChangeValue ("allowOfflineCaching");
					ftpConnectionDataSource.AllowOfflineCaching = value;
					DidChangeValue ("allowOfflineCaching");
					OnPropertyChanged ("allowOfflineCaching");
				}
			}
		}

		[Export ("allowOfflineEdit")]
		public bool AllowOfflineEdit {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AllowOfflineEdit;
			}

			set {
				if (ftpConnectionDataSource.AllowOfflineEdit != value) {
					WillChangeValue ("allowOfflineEdit");
					ftpConnectionDataSource.AllowOfflineEdit = value;
					DidChangeValue ("allowOfflineEdit");
					OnPropertyChanged ("allowOfflineEdit");
				}
			}
		}

		[Export ("hasVerifiedPromptForOfflineMode")]
		public bool HasVerifiedPromptForOfflineMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.HasVerifiedPromptForOfflineMode;
			}

			set {
				if (ftpConnectionDataSource.HasVerifiedPromptForOfflineMode != value) {
					WillChangeValue ("hasVerifiedPromptForOfflineMode");
					ftpConnectionDataSource.HasVerifiedPromptForOfflineMode = value;
					DidChangeValue ("hasVerifiedPromptForOfflineMode");
					OnPropertyChanged ("hasVerifiedPromptForOfflineMode");
				}
			}
		}

		[Export ("promptForOfflineMode")]
		public bool PromptForOfflineMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.PromptForOfflineMode;
			}

			set {
				if (ftpConnectionDataSource.PromptForOfflineMode != value) {
					WillChangeValue ("promptForOfflineMode");
					ftpConnectionDataSource.PromptForOfflineMode = value;
					DidChangeValue ("promptForOfflineMode");
					OnPropertyChanged ("promptForOfflineMode");
				}
			}
		}

		[Export ("autoGoOffline")]
		public bool AutoGoOffline {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AutoGoOffline;
			}

			set {
				if (ftpConnectionDataSource.AutoGoOffline != value) {
					WillChangeValue ("autoGoOffline");
					ftpConnectionDataSource.AutoGoOffline = value;
					DidChangeValue ("autoGoOffline");
					OnPropertyChanged ("autoGoOffline");
				}
			}
		}

		/// <summary>
		/// Settable from the interface like the other offline flags. Clearing it here only changes
		/// the stored flag and starts nothing else in this class.
		/// </summary>
		[Export ("isOfflineCacheDirty")]
		public bool IsOfflineCacheDirty {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsOfflineCacheDirty;
			}

			set {
				if (ftpConnectionDataSource.IsOfflineCacheDirty != value) {
					WillChangeValue ("isOfflineCacheDirty");
					ftpConnectionDataSource.IsOfflineCacheDirty = value;
					DidChangeValue ("isOfflineCacheDirty");
					OnPropertyChanged ("isOfflineCacheDirty");
				}
			}
		}

		/// <summary>
		/// Stored as text, with no check on length or content. Because the compare is ordinal,
		/// "0123" and "123" are different codes, and switching between them notifies every time.
		/// </summary>
		[Export ("lockUICode")]
		public string LockUICode {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.LockUICode == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.LockUICode;
				}
			}

			set {
				if (ftpConnectionDataSource.LockUICode != value) {
					WillChangeValue ("lockUICode");
					ftpConnectionDataSource.LockUICode = value;
					DidChangeValue ("lockUICode");
					OnPropertyChanged ("lockUICode");
				}
			}
		}

		[Export ("disableLock")]
		public bool DisableLock {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.DisableLock;
			}

			set {
				if (ftpConnectionDataSource.DisableLock != value) {
					WillChangeValue ("disableLock");
					ftpConnectionDataSource.DisableLock = value;
					DidChangeValue ("disableLock");
					OnPropertyChanged ("disableLock");
				}
			}
		}

		[Export ("supportMultiVaultSearch")]
		public bool SupportMultiVaultSearch {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportMultiVaultSearch;
			}
		}

		/// <summary>
		/// Only reported here. MasterKeyPassword and the other password getters return their text
		/// no matter what this flag holds.
		/// </summary>
		[Export ("forceSecureFieldsWhenAvailable")]
		public bool ForceSecureFieldsWhenAvailable {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.ForceSecureFieldsWhenAvailable;
			}
		}

		[Export ("supportTimeBasedAccess")]
		public bool SupportTimeBasedAccess {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportTimeBasedAccess;
			}
		}

		[Export ("supportUserTimeBasedAccess")]
		public bool SupportUserTimeBasedAccess {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportUserTimeBasedAccess;
			}
		}

		[Export ("supportEntryExpiringNotification")]
		public bool SupportEntryExpiringNotification {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportEntryExpiringNotification;
			}
		}

		[Export ("isAuthenticateSupported")]
		public bool IsAuthenticateSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAuthenticateSupported;
			}
		}

		/// <summary>
		/// IsAuthenticateSupported and IsAuthenticated are both read-only. A false from either one
		/// can mean no source, no support or not signed in, and nothing here tells these cases
		/// apart.
		/// </summary>
		[Export ("isAuthenticated")]
		public bool IsAuthenticated {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAuthenticated;
			}
		}

		[Export ("alwaysAskForPassword")]
		public bool AlwaysAskForPassword {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AlwaysAskForPassword;
			}

			set {
				if (ftpConnectionDataSource.AlwaysAskForPassword != value) {
					WillChangeValue ("alwaysAskForPassword");
					ftpConnectionDataSource.AlwaysAskForPassword = value;
					DidChangeValue ("alwaysAskForPassword");
					OnPropertyChanged ("alwaysAskForPassword");
				}
			}
		}

		[Export ("supportRemoteTRPRecording")]
		public bool SupportRemoteTRPRecording {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportRemoteTRPRecording;
			}
		}

		[Export ("protectWithFingerprint")]
		public bool ProtectWithFingerprint {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.ProtectWithFingerprint;
			}

			set {
				if (ftpConnectionDataSource.ProtectWithFingerprint != value) {
					WillChangeValue ("protectWithFingerprint");
					ftpConnectionDataSource.ProtectWithFingerprint = value;
					DidChangeValue ("protectWithFingerprint");
					OnPropertyChanged ("protectWithFingerprint");
				}
			}
		}

		/// <summary>
		/// This flag is itself settable. No setter in this class checks it before writing, so every
		/// setter still stores and notifies while it is true.
		/// </summary>
		[Export ("isReadOnly")]
		public bool IsReadOnly {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsReadOnly;
			}

			set {
				if (ftpConnectionDataSource.IsReadOnly != value) {
					WillChangeValue ("isReadOnly");
					ftpConnectionDataSource.IsReadOnly = value;
					DidChangeValue ("isReadOnly");
					OnPropertyChanged ("isReadOnly");
				}
			}
		}

		[Export ("attachmentHistorySupported")]
		public bool AttachmentHistorySupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AttachmentHistorySupported;
			}
		}

		[Export ("allowDataSourceSettingsHistory")]
		public bool AllowDataSourceSettingsHistory {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AllowDataSourceSettingsHistory;
			}
		}

		[Export ("isDataSourceSettingsSupported")]
		public bool IsDataSourceSettingsSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDataSourceSettingsSupported;
			}
		}

		/// <summary>
		/// LogEnabled and LogPath are set independently. The path setter makes no directory check,
		/// and turning logging on through "logEnabled" does not require a path to be set first.
		/// </summary>
		[Export ("logEnabled")]
		public bool LogEnabled {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.LogEnabled;
			}

			set {
				if (ftpConnectionDataSource.LogEnabled != value) {
					WillChangeValue ("logEnabled");
					ftpConnectionDataSource.LogEnabled = value;
					DidChangeValue ("logEnabled");
					OnPropertyChanged ("logEnabled");
				}
			}
		}

		[Export ("logPath")]
		public string LogPath {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.LogPath == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.LogPath;
				}
			}

			set {
				if (ftpConnectionDataSource.LogPath != value) {
					WillChangeValue ("logPath");
					ftpConnectionDataSource.LogPath = value;
					DidChangeValue ("logPath");
					OnPropertyChanged ("logPath");
				}
			}
		}

		/// <summary>
		/// An int rather than a flag. Since 0 is also what the getter returns for a missing source,
		/// a stored level of 0 looks the same as no source at all.
		/// </summary>
		[Export ("verbose")]
		public int Verbose {
			get { 
				if (ftpConnectionDataSource == null) {
					return 0;
				}
				return ftpConnectionDataSource.Verbose;
			}

			// Integer setter; the compare uses the stored value, so assigning the current level
			// raises no notice.
			set {
				if (ftpConnectionDataSource.Verbose != value) {
					WillChangeValue ("verbose");
					ftpConnectionDataSource.Verbose = value;
					DidChangeValue ("verbose");
					OnPropertyChanged ("verbose");
				}
			}
		}

		[Export ("isDuplicateFolderRemovalSupported")]
		public bool IsDuplicateFolderRemovalSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDuplicateFolderRemovalSupported;
			}
		}

		[Export ("isLimitedMode")]
		public bool IsLimitedMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsLimitedMode;
			}
		}

		[Export ("isIndexRebuildSupported")]
		public bool IsIndexRebuildSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsIndexRebuildSupported;
			}
		}

		[Export ("isDisableSqlUserManagementSupported")]
		public bool IsDisableSqlUserManagementSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDisableSqlUserManagementSupported;
			}
		}

		/// <summary>
		/// Reports the source's own flag only. No getter or setter here checks it, so this model
		/// keeps reading from and writing to a source that reports itself disposed.
		/// </summary>
		[Export ("isDisposed")]
		public bool IsDisposed {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDisposed;
			}
		}

		[Export ("isExpired")]
		public bool IsExpired {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsExpired;
			}
		}

		[Export ("supportLastUsageLogs")]
		public bool SupportLastUsageLogs {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportLastUsageLogs;
			}
		}

		[Export ("isAccessRequestReady")]
		public bool IsAccessRequestReady {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAccessRequestReady;
			}
		}

		[Export ("isAccessRequestSupported")]
		public bool IsAccessRequestSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAccessRequestSupported;
			}
		}

		/// <summary>
		/// Settable flag. A write here notifies observers of "userCancelled", but a change made by
		/// the source itself does not.
		/// </summary>
		[Export ("userCancelled")]
		public bool UserCancelled {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.UserCancelled;
			}

			set {
				if (ftpConnectionDataSource.UserCancelled != value) {
					WillChangeValue ("userCancelled");
					ftpConnectionDataSource.UserCancelled = value;
					DidChangeValue ("userCancelled");
					OnPropertyChanged ("userCancelled");
				}
			}
		}

		[Export ("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsPrivateVaultMigrationSupported;
			}
		}

		[Export ("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsPrivateVaultFavoritesSupported;
			}
		}

		[Export ("supportsChildGroupRename")]
		public bool SupportsChildGroupRename {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportsChildGroupRename;
			}
		}

		[Export ("supportDynamicRootCreation")]
		public bool SupportDynamicRootCreation {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportDynamicRootCreation;
			}
		}

		[Export ("authenticationWithActiveDirectory")]
		public bool AuthenticationWithActiveDirectory {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AuthenticationWithActiveDirectory;
			}
		}

		[Export ("authenticationWithAzureAD")]
		public bool AuthenticationWithAzureAD {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AuthenticationWithAzureAD;
			}
		}

		/// <summary>
		/// Read-only. The setters do not consult it, so each write still notifies straight away
		/// while the source reports that it is in a batch.
		/// </summary>
		[Export ("isInBatch")]
		public bool IsInBatch {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsInBatch;
			}
		}

		/// <summary>
		/// isTwoFactorAvailable, isTwoFactorLocked and hasTwoFactorConfigured are three separate
		/// read-only flags. None of them is derived from the Duo, Yubikey or Google Authenticator
		/// strings in this class.
		/// </summary>
		[Export ("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsTwoFactorAvailable;
			}
		}

		[Export ("isTwoFactorLocked")]
		public bool IsTwoFactorLocked {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsTwoFactorLocked;
			}
		}

		[Export ("hasTwoFactorConfigured")]
		public bool HasTwoFactorConfigured {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.HasTwoFactorConfigured;
			}
		}

		[Export ("supportValidateToken")]
		public bool SupportValidateToken {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportValidateToken;
			}
		}

		[Export ("supportPackDataSource")]
		public bool SupportPackDataSource {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportPackDataSource;
			}
		}

		/// <summary>
		/// The "isDefault" key is settable and in the non-notifying list, so it is announced only
		/// through this setter.
		/// </summary>
		[Export ("isDefault")]
		public bool IsDefault {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDefault;
			}

			set {
				if (ftpConnectionDataSource.IsDefault != value) {
					WillChangeValue ("isDefault");
					ftpConnectionDataSource.IsDefault = value;
					DidChangeValue ("isDefault");
					OnPropertyChanged ("isDefault");
				}
			}
		}

		[Export ("supportDisablingDefaultTemplateEditing")]
		public bool SupportDisablingDefaultTemplateEditing {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportDisablingDefaultTemplateEditing;
			}
		}

		[Export ("defaultSettingsRequired")]
		public bool DefaultSettingsRequired {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.DefaultSettingsRequired;
			}
		}

		/// <summary>
		/// Separate from "isOffline". Setting IsOffline here posts nothing for "isCustomOffline".
		/// </summary>
		[Export ("isCustomOffline")]
		public bool IsCustomOffline {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsCustomOffline;
			}
		}

		[Export ("isCustomOfflineModeAvailable")]
		public bool IsCustomOfflineModeAvailable {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsCustomOfflineModeAvailable;
			}
		}

		[Export ("isConnectionDataSource")]
		public bool IsConnectionDataSource {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsConnectionDataSource;
			}
		}

		[Export ("isAdvancedDataSource")]
		public bool IsAdvancedDataSource {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAdvancedDataSource;
			}
		}

		[Export ("isInternal")]
		public bool IsInternal {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsInternal;
			}
		}

		[Export ("isEnterpriseDataSource")]
		public bool IsEnterpriseDataSource {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsEnterpriseDataSource;
			}
		}

		[Export ("allowCustomImageDefaultValue")]
		public bool AllowCustomImageDefaultValue {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.AllowCustomImageDefaultValue;
			}
		}

		/// <summary>
		/// The last settable key. Any settable key added after this one must also be added to the
		/// switch in AutomaticallyNotifiesObserversForKey.
		/// </summary>
		[Export ("compressContent")]
		public bool CompressContent {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.CompressContent;
			}

			set {
				if (ftpConnectionDataSource.CompressContent != value) {
					WillChangeValue ("compressContent");
					ftpConnectionDataSource.CompressContent = value;
					DidChangeValue ("compressContent");
					OnPropertyChanged ("compressContent");
				}
			}
		}

		/// <summary>
		/// Read-only. The AutoRefreshInterval setter does not consult it, so an interval can be
		/// stored even while this reports false.
		/// </summary>
		[Export ("isAutoRefreshSupported")]
		public bool IsAutoRefreshSupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsAutoRefreshSupported;
			}
		}

		[Export ("isDeprecated")]
		public bool IsDeprecated {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsDeprecated;
			}
		}

		[Export ("isLive")]
		public bool IsLive {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsLive;
			}
		}

		[Export ("isSecuritySupported")]
		public bool IsSecuritySupported {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.IsSecuritySupported;
			}
		}

		/// <summary>
		/// Read-only and separate from "name". Setting Name posts no notice for "nameID".
		/// </summary>
		[Export ("nameID")]
		public string NameID {
			get { 
				if (ftpConnectionDataSource == null) {
					return null;
				}
				if (ftpConnectionDataSource.NameID == null) {
					return string.Empty;
				}
				else {
					return ftpConnectionDataSource.NameID;
				}
			}
		}

		[Export ("supportDocumentationTabVisibility")]
		public bool SupportDocumentationTabVisibility {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportDocumentationTabVisibility;
			}
		}

		[Export ("supportIntelligentCaching")]
		public bool SupportIntelligentCaching {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportIntelligentCaching;
			}
		}

		/// <summary>
		/// Read-only. The AllowOfflineMode setter does not check it, so "allowOfflineMode" can be
		/// set to true even while this reports false.
		/// </summary>
		[Export ("supportOfflineMode")]
		public bool SupportOfflineMode {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportOfflineMode;
			}
		}

		[Export ("supportRemoteCommandsThroughDataSource")]
		public bool SupportRemoteCommandsThroughDataSource {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportRemoteCommandsThroughDataSource;
			}
		}

		[Export ("supportServerCacheReset")]
		public bool SupportServerCacheReset {
			get { 
				if (ftpConnectionDataSource == null) {
					return false;
				}
				return ftpConnectionDataSource.SupportServerCacheReset;
			}
		}

		/// <summary>
		/// Hands out the wrapped source itself, not a copy. Edits made through it bypass every
		/// setter here, so no KVO or PropertyChanged notice is raised for them.
		/// </summary>
		public BaseConnectionDataSource DataSource {
			// Not exported, so KVC and bindings cannot reach it and only C# callers use it. It is
			// typed as the base class, so FTP-specific members need a cast, and it returns null
			// when the model was built around a null source.
			get { 
				return ftpConnectionDataSource;
			}
		}

		/// <summary>
		/// Cached wrapper for the source's FTP connection, created on first use.
		/// </summary>
		private FtpConnectionModel ftpConnection;

		/// <summary>
		/// Exported as "ftpConnection" so bindings can reach nested key paths such as
		/// "ftpConnection.&lt;key&gt;".
		/// </summary>
		[Export ("ftpConnection")]
		public FtpConnectionModel FtpConnection {
			// "ftpConnection" has no setter, so building the wrapper on first read posts no KVO
			// notice. Observers see the nested model as if it had been there from the start.
			get {
				// The nested model is built once and then reused. It wraps the object the source
				// held at first access, so replacing the source's FtpConnection later is not
				// reflected here.
				if (this.ftpConnection == null) {
					// Dereferences the source without a null check, so this throws if the model
					// was built around a null source.
					this.ftpConnection = new FtpConnectionModel (this.ftpConnectionDataSource.FtpConnection);
				}

				// Later reads return this same instance. Bindings on "ftpConnection." key paths
				// therefore keep observing one object for the life of this model.
				return this.ftpConnection;
			}
		}

	}
}
