/*
 * Wraps one Google Drive connection settings object so that Cocoa key-value coding, key-value
 * observing and bindings can read and edit it, while .NET listeners follow the same edits through
 * a PropertyChanged event. Each exported property forwards to the wrapped object; getters return a
 * fallback when there is no wrapped object, and string getters also turn a stored null into an
 * empty string. Setters write only when the value differs, wrap the write in WillChangeValue and
 * DidChangeValue, and then raise PropertyChanged with the same camelCase key.
 * AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notifications for those keys,
 * so the setters alone report each change. The proxy type is written through an enum-value model
 * checked against ProxyTunnelType, and the list of choices for it is built lazily and cached.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Derives from NSObject so the Objective-C runtime can see the members marked with Export;
	/// bindings and observers use the keys given in those attributes, not the C# names.
	/// </summary>
	public class GoogleDriveConnectionModel : NSObject
	{
		/// <summary>
		/// The settings object that every property reads and writes. It is held by reference, so
		/// edits land directly on the instance handed to the second constructor. Getters return a
		/// fallback value when this is null.
		/// </summary>
		private Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection googleDriveConnection;

		/// <summary>
		/// Used when the native runtime creates the managed object for an existing Objective-C
		/// instance; it starts from a new, default-constructed connection rather than one supplied
		/// by a caller.
		/// </summary>
		public GoogleDriveConnectionModel (IntPtr handle) : base (handle)
		{
			this.googleDriveConnection = new Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection();
		}
		
		/// <summary>
		/// Wraps the given connection rather than copying it, so the caller and this model share
		/// one object. Passing null gives a model whose getters all return their fallback values.
		/// </summary>
		public GoogleDriveConnectionModel (Daldevel.RemoteDesktopManager.Business.GoogleDriveConnection googleDriveConnection) {
			this.googleDriveConnection = googleDriveConnection;
		}
		
	    /// <summary>
	    /// The new modifier hides an inherited member of the same name, so a subscriber must hold a
	    /// reference of this class's type to reach this event. Handlers receive the camelCase KVO
	    /// key, such as "proxyHost", not the C# property name.
	    /// </summary>
	    public new event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Setters call this after DidChangeValue, so when a .NET listener runs, KVO observers have
		/// already been told and the new value is already stored.
		/// </summary>
		protected void OnPropertyChanged(string name) {
			// Copies the delegate into a local first, so a handler removed on another thread
			// between the null test and the call cannot leave a null delegate to invoke.
			var temp = this.PropertyChanged;
			if (temp != null) {
				temp(this, new PropertyChangedEventArgs(name));
			}
		}
		
		/// <summary>
		/// Export publishes the property to Objective-C under the key "allowCopy". Boolean getters
		/// report false when no connection is wrapped, so a bound checkbox shows unchecked instead
		/// of failing.
		/// </summary>
		[Export("allowCopy")]
		public bool AllowCopy {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.AllowCopy;
			}
			set {
				// The equality test stops an assignment of the current value from sending KVO
				// notifications or PropertyChanged. For example, writing true when AllowCopy is
				// already true does nothing.
				if (this.googleDriveConnection.AllowCopy != value) {
					// WillChangeValue must run before the write so KVO can record the old value
					// for observers that ask for it; DidChangeValue after the write delivers the
					// change. This manual pair works only because
					// AutomaticallyNotifiesObserversForKey returns false for this key; otherwise
					// observers would get two notifications.
					this.WillChangeValue("allowCopy");
					this.googleDriveConnection.AllowCopy = value;
					this.DidChangeValue("allowCopy");
					this.OnPropertyChanged("allowCopy");
				}
			}
		}
		
		[Export("anonymous")]
		public bool Anonymous {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.Anonymous;
			}
			set {
				if (this.googleDriveConnection.Anonymous != value) {
					this.WillChangeValue("anonymous");
					this.googleDriveConnection.Anonymous = value;
					this.DidChangeValue("anonymous");
					this.OnPropertyChanged("anonymous");
				}
			}
		}
		
		/// <summary>
		/// String getters separate two cases. Null means there is no wrapped connection, while a
		/// connection whose stored value is null gives string.Empty, so text fields bound to the
		/// key receive an empty string instead of nil.
		/// </summary>
		[Export("certificatePath")]
		public string CertificatePath {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.CertificatePath == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.CertificatePath;
			}
			set {
				// C# string != compares contents, not references. Because the getter shows a
				// stored null as an empty string, assigning "" when the stored value is null still
				// counts as a change: null != "" is true, so "" is written and observers are
				// notified, even though the displayed text stays the same.
				if (this.googleDriveConnection.CertificatePath != value) {
					this.WillChangeValue("certificatePath");
					this.googleDriveConnection.CertificatePath = value;
					this.DidChangeValue("certificatePath");
					this.OnPropertyChanged("certificatePath");
				}
			}
		}
		
		[Export("clearCommandChannel")]
		public bool ClearCommandChannel {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.ClearCommandChannel;
			}
			set {
				if (this.googleDriveConnection.ClearCommandChannel != value) {
					this.WillChangeValue("clearCommandChannel");
					this.googleDriveConnection.ClearCommandChannel = value;
					this.DidChangeValue("clearCommandChannel");
					this.OnPropertyChanged("clearCommandChannel");
				}
			}
		}
		
		[Export("commandReplyLogEnabled")]
		public bool CommandReplyLogEnabled {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.CommandReplyLogEnabled;
			}
			set {
				if (this.googleDriveConnection.CommandReplyLogEnabled != value) {
					this.WillChangeValue("commandReplyLogEnabled");
					this.googleDriveConnection.CommandReplyLogEnabled = value;
					this.DidChangeValue("commandReplyLogEnabled");
					this.OnPropertyChanged("commandReplyLogEnabled");
				}
			}
		}
		
		[Export("directory")]
		public string Directory {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.Directory == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.Directory;
			}
			set {
				if (this.googleDriveConnection.Directory != value) {
					this.WillChangeValue("directory");
					this.googleDriveConnection.Directory = value;
					this.DidChangeValue("directory");
					this.OnPropertyChanged("directory");
				}
			}
		}
		
		[Export("firstSave")]
		public bool FirstSave {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.FirstSave;
			}
			set {
				if (this.googleDriveConnection.FirstSave != value) {
					this.WillChangeValue("firstSave");
					this.googleDriveConnection.FirstSave = value;
					this.DidChangeValue("firstSave");
					this.OnPropertyChanged("firstSave");
				}
			}
		}
		
		[Export("homeDirectory")]
		public string HomeDirectory {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.HomeDirectory == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.HomeDirectory;
			}
			set {
				if (this.googleDriveConnection.HomeDirectory != value) {
					this.WillChangeValue("homeDirectory");
					this.googleDriveConnection.HomeDirectory = value;
					this.DidChangeValue("homeDirectory");
					this.OnPropertyChanged("homeDirectory");
				}
			}
		}
		
		[Export("localPath")]
		public string LocalPath {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.LocalPath == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.LocalPath;
			}
			set {
				if (this.googleDriveConnection.LocalPath != value) {
					this.WillChangeValue("localPath");
					this.googleDriveConnection.LocalPath = value;
					this.DidChangeValue("localPath");
					this.OnPropertyChanged("localPath");
				}
			}
		}
		
		[Export("logPath")]
		public string LogPath {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.LogPath == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.LogPath;
			}
			set {
				if (this.googleDriveConnection.LogPath != value) {
					this.WillChangeValue("logPath");
					this.googleDriveConnection.LogPath = value;
					this.DidChangeValue("logPath");
					this.OnPropertyChanged("logPath");
				}
			}
		}
		
		[Export("logToFile")]
		public bool LogToFile {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.LogToFile;
			}
			set {
				if (this.googleDriveConnection.LogToFile != value) {
					this.WillChangeValue("logToFile");
					this.googleDriveConnection.LogToFile = value;
					this.DidChangeValue("logToFile");
					this.OnPropertyChanged("logToFile");
				}
			}
		}
		
		[Export("proxyBypassOnLocal")]
		public bool ProxyBypassOnLocal {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.ProxyBypassOnLocal;
			}
			set {
				if (this.googleDriveConnection.ProxyBypassOnLocal != value) {
					this.WillChangeValue("proxyBypassOnLocal");
					this.googleDriveConnection.ProxyBypassOnLocal = value;
					this.DidChangeValue("proxyBypassOnLocal");
					this.OnPropertyChanged("proxyBypassOnLocal");
				}
			}
		}
		
		[Export("proxyCredentialConnectionID")]
		public string ProxyCredentialConnectionID {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.ProxyCredentialConnectionID == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.ProxyCredentialConnectionID;
			}
			set {
				if (this.googleDriveConnection.ProxyCredentialConnectionID != value) {
					this.WillChangeValue("proxyCredentialConnectionID");
					this.googleDriveConnection.ProxyCredentialConnectionID = value;
					this.DidChangeValue("proxyCredentialConnectionID");
					this.OnPropertyChanged("proxyCredentialConnectionID");
				}
			}
		}
		
		[Export("proxyDomain")]
		public string ProxyDomain {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.ProxyDomain == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.ProxyDomain;
			}
			set {
				if (this.googleDriveConnection.ProxyDomain != value) {
					this.WillChangeValue("proxyDomain");
					this.googleDriveConnection.ProxyDomain = value;
					this.DidChangeValue("proxyDomain");
					this.OnPropertyChanged("proxyDomain");
				}
			}
		}
		
		[Export("proxyHost")]
		public string ProxyHost {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.ProxyHost == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.ProxyHost;
			}
			set {
				if (this.googleDriveConnection.ProxyHost != value) {
					this.WillChangeValue("proxyHost");
					this.googleDriveConnection.ProxyHost = value;
					this.DidChangeValue("proxyHost");
					this.OnPropertyChanged("proxyHost");
				}
			}
		}
		
		[Export("proxyPassword")]
		public string ProxyPassword {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.ProxyPassword == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.ProxyPassword;
			}
			set {
				if (this.googleDriveConnection.ProxyPassword != value) {
					this.WillChangeValue("proxyPassword");
					this.googleDriveConnection.ProxyPassword = value;
					this.DidChangeValue("proxyPassword");
					this.OnPropertyChanged("proxyPassword");
				}
			}
		}
		
		/// <summary>
		/// Integer getters fall back to 0 when no connection is wrapped. The setter stores the
		/// integer exactly as given and notifies only when it differs from the stored port.
		/// </summary>
		[Export("proxyPort")]
		public int ProxyPort {
			get {
 				if (this.googleDriveConnection == null) {
 					return 0;
 				}
				return this.googleDriveConnection.ProxyPort;
			}
			set {
				if (this.googleDriveConnection.ProxyPort != value) {
					this.WillChangeValue("proxyPort");
					this.googleDriveConnection.ProxyPort = value;
					this.DidChangeValue("proxyPort");
					this.OnPropertyChanged("proxyPort");
				}
			}
		}
		
		[Export("proxyUseCredentialRepository")]
		public bool ProxyUseCredentialRepository {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.ProxyUseCredentialRepository;
			}
			set {
				if (this.googleDriveConnection.ProxyUseCredentialRepository != value) {
					this.WillChangeValue("proxyUseCredentialRepository");
					this.googleDriveConnection.ProxyUseCredentialRepository = value;
					this.DidChangeValue("proxyUseCredentialRepository");
					this.OnPropertyChanged("proxyUseCredentialRepository");
				}
			}
		}
		
		[Export("proxyUserName")]
		public string ProxyUserName {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.ProxyUserName == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.ProxyUserName;
			}
			set {
				if (this.googleDriveConnection.ProxyUserName != value) {
					this.WillChangeValue("proxyUserName");
					this.googleDriveConnection.ProxyUserName = value;
					this.DidChangeValue("proxyUserName");
					this.OnPropertyChanged("proxyUserName");
				}
			}
		}
		
		[Export("refreshToken")]
		public string RefreshToken {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.RefreshToken == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.RefreshToken;
			}
			set {
				if (this.googleDriveConnection.RefreshToken != value) {
					this.WillChangeValue("refreshToken");
					this.googleDriveConnection.RefreshToken = value;
					this.DidChangeValue("refreshToken");
					this.OnPropertyChanged("refreshToken");
				}
			}
		}
		
		[Export("refreshTokenAndroid")]
		public string RefreshTokenAndroid {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.RefreshTokenAndroid == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.RefreshTokenAndroid;
			}
			set {
				if (this.googleDriveConnection.RefreshTokenAndroid != value) {
					this.WillChangeValue("refreshTokenAndroid");
					this.googleDriveConnection.RefreshTokenAndroid = value;
					this.DidChangeValue("refreshTokenAndroid");
					this.OnPropertyChanged("refreshTokenAndroid");
				}
			}
		}
		
		/// <summary>
		/// ProxyPassword and SafeProxyPassword are separate keys in this class. Setting one sends
		/// notifications only for its own key, and the same holds for RefreshToken and
		/// SafeRefreshToken and their Android variants.
		/// </summary>
		[Export("safeProxyPassword")]
		public string SafeProxyPassword {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.SafeProxyPassword == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.SafeProxyPassword;
			}
			set {
				if (this.googleDriveConnection.SafeProxyPassword != value) {
					this.WillChangeValue("safeProxyPassword");
					this.googleDriveConnection.SafeProxyPassword = value;
					this.DidChangeValue("safeProxyPassword");
					this.OnPropertyChanged("safeProxyPassword");
				}
			}
		}
		
		[Export("safeRefreshToken")]
		public string SafeRefreshToken {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.SafeRefreshToken == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.SafeRefreshToken;
			}
			set {
				if (this.googleDriveConnection.SafeRefreshToken != value) {
					this.WillChangeValue("safeRefreshToken");
					this.googleDriveConnection.SafeRefreshToken = value;
					this.DidChangeValue("safeRefreshToken");
					this.OnPropertyChanged("safeRefreshToken");
				}
			}
		}
		
		[Export("safeRefreshTokenAndroid")]
		public string SafeRefreshTokenAndroid {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.SafeRefreshTokenAndroid == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.SafeRefreshTokenAndroid;
			}
			set {
				if (this.googleDriveConnection.SafeRefreshTokenAndroid != value) {
					this.WillChangeValue("safeRefreshTokenAndroid");
					this.googleDriveConnection.SafeRefreshTokenAndroid = value;
					this.DidChangeValue("safeRefreshTokenAndroid");
					this.OnPropertyChanged("safeRefreshTokenAndroid");
				}
			}
		}
		
		[Export("secureTransfers")]
		public bool SecureTransfers {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.SecureTransfers;
			}
			set {
				if (this.googleDriveConnection.SecureTransfers != value) {
					this.WillChangeValue("secureTransfers");
					this.googleDriveConnection.SecureTransfers = value;
					this.DidChangeValue("secureTransfers");
					this.OnPropertyChanged("secureTransfers");
				}
			}
		}
		
		[Export("sharedWithMe")]
		public bool SharedWithMe {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.SharedWithMe;
			}
			set {
				if (this.googleDriveConnection.SharedWithMe != value) {
					this.WillChangeValue("sharedWithMe");
					this.googleDriveConnection.SharedWithMe = value;
					this.DidChangeValue("sharedWithMe");
					this.OnPropertyChanged("sharedWithMe");
				}
			}
		}
		
		[Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.ShowFilesInTreeView;
			}
			set {
				if (this.googleDriveConnection.ShowFilesInTreeView != value) {
					this.WillChangeValue("showFilesInTreeView");
					this.googleDriveConnection.ShowFilesInTreeView = value;
					this.DidChangeValue("showFilesInTreeView");
					this.OnPropertyChanged("showFilesInTreeView");
				}
			}
		}
		
		[Export("showLocalFiles")]
		public bool ShowLocalFiles {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.ShowLocalFiles;
			}
			set {
				if (this.googleDriveConnection.ShowLocalFiles != value) {
					this.WillChangeValue("showLocalFiles");
					this.googleDriveConnection.ShowLocalFiles = value;
					this.DidChangeValue("showLocalFiles");
					this.OnPropertyChanged("showLocalFiles");
				}
			}
		}
		
		[Export("useCredentialRepository")]
		public bool UseCredentialRepository {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.UseCredentialRepository;
			}
			set {
				if (this.googleDriveConnection.UseCredentialRepository != value) {
					this.WillChangeValue("useCredentialRepository");
					this.googleDriveConnection.UseCredentialRepository = value;
					this.DidChangeValue("useCredentialRepository");
					this.OnPropertyChanged("useCredentialRepository");
				}
			}
		}
		
		[Export("useMyAccountSettings")]
		public bool UseMyAccountSettings {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.UseMyAccountSettings;
			}
			set {
				if (this.googleDriveConnection.UseMyAccountSettings != value) {
					this.WillChangeValue("useMyAccountSettings");
					this.googleDriveConnection.UseMyAccountSettings = value;
					this.DidChangeValue("useMyAccountSettings");
					this.OnPropertyChanged("useMyAccountSettings");
				}
			}
		}
		
		/// <summary>
		/// Changing this flag sends notifications only for "useProxy". Observers of proxyHost,
		/// proxyPort and the other proxy keys are not told, because this class does not change
		/// their values here.
		/// </summary>
		[Export("useProxy")]
		public bool UseProxy {
			get {
 				if (this.googleDriveConnection == null) {
 					return false;
 				}
				return this.googleDriveConnection.UseProxy;
			}
			set {
				if (this.googleDriveConnection.UseProxy != value) {
					this.WillChangeValue("useProxy");
					this.googleDriveConnection.UseProxy = value;
					this.DidChangeValue("useProxy");
					this.OnPropertyChanged("useProxy");
				}
			}
		}
		
		[Export("userName")]
		public string UserName {
			get {
 				if (this.googleDriveConnection == null) {
 					return null;
 				}
 				if (this.googleDriveConnection.UserName == null) {
					return string.Empty;
				}
				return this.googleDriveConnection.UserName;
			}
			set {
				if (this.googleDriveConnection.UserName != value) {
					this.WillChangeValue("userName");
					this.googleDriveConnection.UserName = value;
					this.DidChangeValue("userName");
					this.OnPropertyChanged("userName");
				}
			}
		}
		
		/// <summary>
		/// Uses the same fallback of 0 as ProxyPort and passes the level to the connection as
		/// given.
		/// </summary>
		[Export("verboseLevel")]
		public int VerboseLevel {
			get {
 				if (this.googleDriveConnection == null) {
 					return 0;
 				}
				return this.googleDriveConnection.VerboseLevel;
			}
			set {
				if (this.googleDriveConnection.VerboseLevel != value) {
					this.WillChangeValue("verboseLevel");
					this.googleDriveConnection.VerboseLevel = value;
					this.DidChangeValue("verboseLevel");
					this.OnPropertyChanged("verboseLevel");
				}
			}
		}
		
		/// <summary>
		/// Keys listed here would also be kept out of automatic notification. The array is empty,
		/// so the Contains test never matches and the switch below decides every key.
		/// </summary>
		private static readonly string[] noAutomaticKvoKeys = new string[]{};
		/// <summary>
		/// Cocoa calls this class method to ask whether it should send KVO notifications by itself
		/// when a key is set. Returning false hands that job to the WillChangeValue and
		/// DidChangeValue calls in the setters and in SetProxyType.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key) {
			var hasKeyList = noAutomaticKvoKeys != null;
			if (hasKeyList && Enumerable.Contains(noAutomaticKvoKeys, key)) {
				return false;
			}

			// Every key whose setter calls WillChangeValue and DidChangeValue has to appear here.
			// A property of that kind added without its key would report each change twice. For
			// example, "proxyHost" hits a case and returns false.
			switch (key) {
				case "allowCopy":
				case "anonymous":
				case "certificatePath":
				case "clearCommandChannel":
				case "commandReplyLogEnabled":
				case "directory":
				case "firstSave":
				case "homeDirectory":
				case "localPath":
				case "logPath":
				case "logToFile":
				case "proxyBypassOnLocal":
				case "proxyCredentialConnectionID":
				case "proxyDomain":
				case "proxyHost":
				case "proxyPassword":
				case "proxyPort":
				// proxyType is listed because SetProxyType sends its own notification pair for
				// that key.
				case "proxyType":
				case "proxyUseCredentialRepository":
				case "proxyUserName":
				case "refreshToken":
				case "refreshTokenAndroid":
				case "safeProxyPassword":
				case "safeRefreshToken":
				case "safeRefreshTokenAndroid":
				case "secureTransfers":
				case "sharedWithMe":
				case "showFilesInTreeView":
				case "showLocalFiles":
				case "useCredentialRepository":
				case "useMyAccountSettings":
				case "useProxy":
				case "userName":
				case "verboseLevel":
					return false;
			}

			// Any key not listed keeps Cocoa's automatic notification. That includes
			// availableProxyTypes and any key inherited from NSObject.
			return true;
		}
		/// <summary>
		/// Cache for the proxy type choices; it stays null until AvailableProxyTypes is first read.
		/// </summary>
		protected NSArray availableProxyTypes;
		
		[Export("availableProxyTypes")]
		public NSArray AvailableProxyTypes {
			get { 
				// The array is built once, on first read, by UIHelper.GetEnumValues for
				// ProxyTunnelType with a null argument, and every later read returns the same
				// array. Nothing in this class resets it, so the list stays fixed for the life of
				// the model.
				if (this.availableProxyTypes == null) {
                    this.availableProxyTypes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ProxyTunnelType>(null);
				}
				return this.availableProxyTypes;
			}
		}
		
		/// <summary>
		/// Has only a setter, which turns the numeric Value of an enum-value model into a
		/// ProxyTunnelType stored on the connection.
		/// </summary>
		[Export("proxyType")]
		public EnumValueModel ProxyType {
			set {
				// A null model, or a Value that matches no defined ProxyTunnelType member, sets
				// the type to None rather than storing an unnamed enum value. For example, a model
				// whose Value is not one of the enum's defined numbers takes this branch, and the
				// connection ends up with None.
				if (value == null || !System.Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ProxyTunnelType), value.Value)) {
					this.SetProxyType(Daldevel.RemoteDesktopManager.ProxyTunnelType.None);
					return;
				}
				// This line runs only after IsDefined has accepted the number, so the cast always
				// yields a named member.
				this.SetProxyType((Daldevel.RemoteDesktopManager.ProxyTunnelType)value.Value);
			}
		}
		
		/// <summary>
		/// Public, so C# code can set the proxy type directly with the enum. Unlike the property
		/// setters it has no equality test, so every call sends the KVO pair, even for the current
		/// type. It does not raise PropertyChanged.
		/// </summary>
		public void SetProxyType(Daldevel.RemoteDesktopManager.ProxyTunnelType type) {
			this.WillChangeValue("proxyType");
			this.googleDriveConnection.ProxyType = type;
			this.DidChangeValue("proxyType");
		}

		/// <summary>
		/// Returns true when the model's Value equals the connection's current proxy type as an
		/// integer. It reads the connection directly, so it needs a wrapped connection and a
		/// non-null model.
		/// </summary>
		private bool IsCurrentProxyType(EnumValueModel model) {
			return model.Value == (int)this.googleDriveConnection.ProxyType;
		}
    }
}
