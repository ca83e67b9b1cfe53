using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;

namespace Client.Scaffolds
{
	/// <summary>
	/// Key-value-coding wrapper over one FtpConnection for Cocoa bindings. Each exported key is the
	/// property name with its first letter lowered. Setters write straight through to the wrapped
	/// connection and post notifications themselves, which is why
	/// AutomaticallyNotifiesObserversForKey turns automatic notification off for those keys.
	/// </summary>
	public class FtpConnectionModel : NSObject
	{
		/// <summary>
		/// Every accessor reads and writes this one object, and it is the only connection state the
		/// model holds. The cached Available arrays are separate and never derive from it, so
		/// replacing or mutating the connection leaves them unchanged.
		/// </summary>
		FtpConnection _ftpConnection;

		/// <summary>
		/// Used by the runtime when it creates the managed peer for a native object. A fresh
		/// FtpConnection is created so the accessors always have a target.
		/// </summary>
		public FtpConnectionModel (IntPtr handle) : base (handle)
		{
			// Nothing in this class returns the field. Edits made through a model built this way
			// therefore stay in this private connection unless other code reaches it some other
			// way.
			this._ftpConnection = new FtpConnection ();
		}

		/// <summary>
		/// The connection is kept by reference. Every setter writes directly into it, so edits are
		/// visible to anything else holding the same object. Only the plain getters tolerate null.
		/// Setters, the enum setters and the derived properties dereference the field directly.
		/// </summary>
		public FtpConnectionModel (FtpConnection ftpConnection)
		{
			// The argument is stored as given, with no null check and no copy. The implicit
			// parameterless base constructor runs before this line.
			this._ftpConnection = ftpConnection;
		}

		/// <summary>
		/// Raised only by setters whose value actually changed. The enum selection setters and the
		/// private key radio booleans post key-value notifications only.
		/// </summary>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Listeners receive the C# property name from nameof, e.g. "AllowCopy", while key-value
		/// observers see the exported key "allowCopy". Code that subscribes to both must match on
		/// different spellings.
		/// </summary>
		protected void OnPropertyChanged (string name)
		{
			// The null-conditional reads the delegate once. With no subscribers the call does
			// nothing, and no event-args object is allocated.
			this.PropertyChanged?.Invoke (this, new System.ComponentModel.PropertyChangedEventArgs (name));
		}

		/// <summary>
		/// Consulted before the switch below. A key found here disables automatic notification.
		/// </summary>
		static readonly string [] _automaticallyNotifiesObserversForKeyExceptions = { "allowedSuite", "application", "availableAllowedSuites", "availableApplications", "availableEncryptions", "availablePrivateKeyTypes", "availableProxyAuthenticationTypes", "availableSecurityTypes", "availableServerTypes", "isSession", "isWinSCP", "privateKeyType", "proxyAuthentication", "proxyType", "securityType", "selectedEncryption", "selectedProtocol", "serverType", "noPrivateKey", "privateKeyFile", "usePrivateKeyData", };

		/// <summary>
		/// This is exported on a static method, so it answers the class-level selector that Cocoa
		/// consults per key when deciding whether to wrap setters with its own change
		/// notifications.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// The exceptions array is initialised inline and is never reassigned, because it is
			// readonly. Any key found in it returns false before the switch is tried.
			if (_automaticallyNotifiesObserversForKeyExceptions != null) {
				// Contains uses the default string comparer, which is ordinal and case-sensitive.
				// "isSession" matches, but "IsSession" would fall through to the switch and then
				// to true. The list mixes write-only enum keys, cached list keys, derived
				// read-only keys and the three private-key radio booleans.
				if (_automaticallyNotifiesObserversForKeyExceptions.Contains (key)) {
					return false;
				}
			}

			// Every key listed here has a setter that calls WillChangeValue and DidChangeValue
			// itself. Returning false stops Cocoa from also sending its automatic notification,
			// which would otherwise reach observers twice for each change. A new manually
			// notifying property needs its exported key added here, spelled exactly as in its
			// Export attribute.
			switch (key) {
			// Each label must equal its Export string character for character. "sSL", "tLS",
			// "SSHPassword", "ProxyEnabled" and "HasProxy" keep the exact capitalisation used in
			// their attributes.
			case "allowCopy":
			case "alwaysAskForPassword":
			case "anonymous":
			case "certificatePath":
			case "clearCommandChannel":
			case "commandReplyLogEnabled":
			case "directory":
			case "ftpSshAlwaysAskForPassword":
			case "ftpSshHost":
			case "ftpSshPassword":
			// This is the alias key over FtpSshPassword. It is listed separately because Cocoa
			// asks about each exported key by its own name.
			case "SSHPassword":
			case "ftpSshPort":
			case "ftpSshUserName":
			case "host":
			case "localPath":
			case "logPath":
			case "logToFile":
			case "maxDownloadSpeed":
			case "maxUploadSpeed":
			case "modeZ":
			case "otherParams":
			case "passiveMode":
			case "password":
			case "port":
			case "privateKeyData":
			case "privateKeyFileName":
			case "privateKeyOverridePassword":
			case "privateKeyOverrideUsername":
			case "privateKeyPassPhrase":
			case "privateKeyPromptForPassPhrase":
			case "proxyAlwaysAskForPassword":
			case "proxyBypassOnLocal":
			case "proxyDomain":
			case "proxyPassword":
			case "proxyPort":
			case "proxyUrl":
			case "proxyUserName":
			case "safeFtpSshPassword":
			case "safePassword":
			case "safePrivateKeyData":
			case "safePrivateKeyOverridePassword":
			case "safePrivateKeyPassPhrase":
			case "safeProxyPassword":
			case "scpPort":
			case "secureTransfers":
			case "selectedApplication":
			case "serverCommand":
			case "sessionName":
			case "showFilesInTreeView":
			case "showHiddenFiles":
			case "showLocalFiles":
			case "sshAlgorithmCipherList":
			case "sshAlgorithmHostKeyList":
			case "sshAlgorithmKexList":
			case "sshAlgorithmMacList":
			case "sSL":
			case "timeout":
			case "tLS":
			case "useFtpOverSsh":
			case "useLargeBuffers":
			case "useProxy":
			// ProxyEnabled and HasProxy are extra keys over UseProxy. Each needs its own entry, or
			// Cocoa would add automatic notifications on top of the manual ones in their setters.
			case "ProxyEnabled":
			case "HasProxy":
			case "userName":
			case "useSshAuthenticationAgent":
			case "useSSHGateway":
			case "verboseLevel":
				// A key found in either place returns false. Putting a key in both lists is
				// harmless, and the earlier list simply answers first.
				return false;
			}

			// Keys not listed keep Cocoa's default of automatic notification.
			return true;
		}

		#region FtpConnection

		[Export ("allowCopy")]
		public bool AllowCopy {
			// Boolean getters give false when the connection is null. Observers cannot tell that
			// apart from a stored false.
			get { return this._ftpConnection == null ? false : this._ftpConnection.AllowCopy; }
			set {
				// Pattern shared by every scalar setter below. Writing an equal value does nothing
				// and sends no notification. WillChangeValue must come before the write, so
				// observers asking for the prior value get the old one, and DidChangeValue must
				// come after it. PropertyChanged is raised last, once the stored value and
				// observers agree.
				if (this._ftpConnection.AllowCopy != value) {
				    this.WillChangeValue ("allowCopy");

					this._ftpConnection.AllowCopy = value;

					this.DidChangeValue ("allowCopy");
					this.OnPropertyChanged (nameof(AllowCopy));
				}
			}
		}

		[Export ("alwaysAskForPassword")]
		public bool AlwaysAskForPassword {
			get { return this._ftpConnection == null ? false : this._ftpConnection.AlwaysAskForPassword; }
			set {
				// Like the other scalar setters, this dereferences the connection before anything
				// else. With a null connection it throws NullReferenceException before any
				// notification is posted.
				if (this._ftpConnection.AlwaysAskForPassword != value) {
				    this.WillChangeValue ("alwaysAskForPassword");

					this._ftpConnection.AlwaysAskForPassword = value;

					this.DidChangeValue ("alwaysAskForPassword");
					this.OnPropertyChanged (nameof(AlwaysAskForPassword));
				}
			}
		}

		[Export ("anonymous")]
		public bool Anonymous {
			// Anonymous is stored independently of UserName and Password. This class does not
			// clear or fill either of them when it changes.
			get { return this._ftpConnection == null ? false : this._ftpConnection.Anonymous; }
			set {
				if (this._ftpConnection.Anonymous != value) {
				    this.WillChangeValue ("anonymous");

					this._ftpConnection.Anonymous = value;

					this.DidChangeValue ("anonymous");
					this.OnPropertyChanged (nameof(Anonymous));
				}
			}
		}

		/// <summary>
		/// Write-only. A null model, or a number that is not a defined FtpAllowedSuite member,
		/// stores default(FtpAllowedSuite), the value 0. Will/Did fire on every write, even when
		/// nothing changes, and PropertyChanged is not raised.
		/// </summary>
		[Export ("allowedSuite")]
		public EnumValueModel AllowedSuite {
			// Only a setter exists. The current choice cannot be read back through this key, and a
			// bound pop-up gets no stored selection from it.
			set { 
				this.WillChangeValue ("allowedSuite");

				// The null test comes first and the operator short-circuits, so value.Value is
				// never read from a null model.
				if (value == null || !Enum.IsDefined (typeof (FtpAllowedSuite), value.Value)) {
					this._ftpConnection.AllowedSuite = default (FtpAllowedSuite);
				} else {
					// This branch runs only after IsDefined accepted the number, so here the
					// stored enum always holds a declared member.
					this._ftpConnection.AllowedSuite = (FtpAllowedSuite) value.Value;
				}

				this.DidChangeValue ("allowedSuite");
			}
		}

		/// <summary>
		/// No setter exists and the key appears in neither notification list. For example, Protocol
		/// Ftp reads true, while Ftps or Sftp read false.
		/// </summary>
		[Export ("allowEncryption")]
		public bool AllowEncryption {
			// Derived from Protocol on each read: true for every protocol except Ftps and Sftp. No
			// dependent keys are declared for it here.
			get { return this._ftpConnection.Protocol != FtpProtocol.Ftps && this._ftpConnection.Protocol != FtpProtocol.Sftp; }
		}

		/// <summary>
		/// Not exported, so Cocoa bindings cannot reach it. Writes raise no notification of either
		/// kind.
		/// </summary>
		public FtpApplication Application {
			// The getter has no null check, unlike the scalar getters, so a null connection throws
			// here.
			get { return this._ftpConnection.Application; }
			// Writing here bypasses selectedApplication. Observers of that key and of isWinSCP are
			// not told of the change.
			set { this._ftpConnection.Application = value; }
		}

		[Export ("availableAllowedSuites")]
		public NSArray AvailableAllowedSuites {
			// Built on first read and cached for the object's lifetime, so bindings keep receiving
			// the same array instance. The other Available lists below follow the same rule.
			get {
				// The null test is the only cache check, and nothing in this class resets the
				// field. Later reads return the array built by the first read.
				if (this._availableAllowedSuites == null)
					this._availableAllowedSuites = UIHelper.GetEnumValues<FtpAllowedSuite> ();
				
				return this._availableAllowedSuites;
			}
		}

		/// <summary>
		/// Backing field for availableAllowedSuites. It stays null until the first read of that
		/// key.
		/// </summary>
		NSArray _availableAllowedSuites = null;

		[Export ("availableApplications")]
		public NSArray AvailableApplications {
			get {
				// Same lazy pattern as the other lists, but the array is built from an explicit
				// two-element selection rather than every member of the enum.
				if (this._availableApplications == null) {
					// Only Default and Integrated are offered. A stored value such as WinSCP,
					// which IsWinSCP tests for, has no entry in this list.
					this._availableApplications = UIHelper.GetEnumValues (new FtpApplication [] { FtpApplication.Default, FtpApplication.Integrated });
				}

				return this._availableApplications;
			}
		}

		/// <summary>
		/// Backing field for availableApplications, filled on first read.
		/// </summary>
		NSArray _availableApplications = null;

		/// <summary>
		/// The stored application as one of AvailableApplications (the same object, so a pop-up
		/// bound to both selects it), or as its own value when the list doesn't offer it. Null
		/// stores Default.
		/// </summary>
		[Export ("selectedApplication")]
		public EnumValueModel SelectedApplication {
			get {
				// The cached list is converted to a managed array and searched for an entry whose
				// Value equals the stored application as an int. For example, Integrated returns
				// the same object held in the list. WinSCP finds no match, so the second branch
				// builds a new one-value list on every such read and returns its first element,
				// which is never the same instance twice.
				return this.AvailableApplications.ToManagedArray<EnumValueModel> ().FirstOrDefault (v => v.Value == (int) this._ftpConnection.Application)
					?? UIHelper.GetEnumValuesIncluded (new [] { this._ftpConnection.Application }).ToManagedArray<EnumValueModel> ().FirstOrDefault ();
			}
			set {
				// This notifies unconditionally, even when the pop-up re-selects the current
				// entry. PropertyChanged is not raised for this key.
				this.WillChangeValue ("selectedApplication");
				// Unlike allowedSuite, there is no IsDefined check, so any number is cast as it
				// stands. Null stores Default. isWinSCP observers are not notified by this write.
				this._ftpConnection.Application = value == null ? FtpApplication.Default : (FtpApplication) value.Value;
				this.DidChangeValue ("selectedApplication");
			}
		}

		[Export ("availableEncryptions")]
		public NSArray AvailableEncryptions {
			get {
				if (this._availableEncryptions == null) {
					// Lists every value UIHelper returns for FtpEncryption. selectedEncryption
					// casts whichever entry is chosen back to that enum.
					this._availableEncryptions = UIHelper.GetEnumValues<FtpEncryption> ();
				}

				return this._availableEncryptions;
			}
		}

		/// <summary>
		/// Backing field for availableEncryptions.
		/// </summary>
		NSArray _availableEncryptions = null;

		[Export ("availablePrivateKeyTypes")]
		public NSArray AvailablePrivateKeyTypes {
			get {
				if (this._availablePrivateKeyTypes == null) {
					// Entries here feed privateKeyType, whose setter writes PrivateKeyType. That
					// in turn decides which of the three radio booleans reads true.
					this._availablePrivateKeyTypes = UIHelper.GetEnumValues<PrivateKeyType> ();
				}

				return this._availablePrivateKeyTypes;
			}
		}

		/// <summary>
		/// Backing field for availablePrivateKeyTypes.
		/// </summary>
		NSArray _availablePrivateKeyTypes = null;

		[Export ("availableProxyAuthenticationTypes")]
		public NSArray AvailableProxyAuthenticationTypes {
			get {
				// The backing field carries the name ProxyAccessTypes, but the exported key is
				// availableProxyAuthenticationTypes. Renaming the field does not affect bindings,
				// while changing the Export string does.
				if (this._availableProxyAccessTypes == null) {
					this._availableProxyAccessTypes = UIHelper.GetEnumValues<ProxyAuthenticationType> ();
				}

				return this._availableProxyAccessTypes;
			}
		}

		/// <summary>
		/// Backing field for availableProxyAuthenticationTypes, filled on first read.
		/// </summary>
		NSArray _availableProxyAccessTypes = null;

		[Export ("availableSecurityTypes")]
		public NSArray AvailableSecurityTypes {
			get {
				if (this._availableSecurityTypes == null) {
					// The list offered to the securityType pop-up. A chosen entry outside the
					// defined members would be reset to the default by that setter.
					this._availableSecurityTypes = UIHelper.GetEnumValues<FtpSecurityType> ();
				}

				return this._availableSecurityTypes;
			}
		}

		/// <summary>
		/// Backing field for availableSecurityTypes.
		/// </summary>
		NSArray _availableSecurityTypes = null;

		[Export ("availableServerTypes")]
		public NSArray AvailableServerTypes {
			get {
				if (this._availableServerTypes == null) {
					// The list offered to the serverType pop-up. Its setter applies the same
					// IsDefined fallback.
					this._availableServerTypes = UIHelper.GetEnumValues<ProtocolsServerType> ();
				}

				return this._availableServerTypes;
			}
		}

		/// <summary>
		/// Backing field for availableServerTypes.
		/// </summary>
		NSArray _availableServerTypes = null;

		[Export ("certificatePath")]
		public string CertificatePath {
			// Rule shared by the string properties. With no connection the getter yields null, but
			// a stored null is shown as an empty string. The setter compares against the raw
			// stored value, so writing "" over a stored null counts as a change: it notifies and
			// stores "", although the getter returned "" both before and after.
			get { return this._ftpConnection == null ? null : this._ftpConnection.CertificatePath ?? string.Empty; }
			set {
				// The != operator on strings compares contents ordinally, so "/Certs" written over
				// "/certs" counts as a change and notifies.
				if (this._ftpConnection.CertificatePath != value) {
				    this.WillChangeValue ("certificatePath");

					this._ftpConnection.CertificatePath = value;

					this.DidChangeValue ("certificatePath");
					this.OnPropertyChanged (nameof(CertificatePath));
				}
			}
		}

		[Export ("clearCommandChannel")]
		public bool ClearCommandChannel {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ClearCommandChannel; }
			set {
				// Stored as a separate flag from SSL, TLS and SecureTransfers. No setter in this
				// class changes any of them together.
				if (this._ftpConnection.ClearCommandChannel != value) {
				    this.WillChangeValue ("clearCommandChannel");

					this._ftpConnection.ClearCommandChannel = value;

					this.DidChangeValue ("clearCommandChannel");
					this.OnPropertyChanged (nameof(ClearCommandChannel));
				}
			}
		}

		[Export ("commandReplyLogEnabled")]
		public bool CommandReplyLogEnabled {
			get { return this._ftpConnection == null ? false : this._ftpConnection.CommandReplyLogEnabled; }
			set {
				if (this._ftpConnection.CommandReplyLogEnabled != value) {
				    this.WillChangeValue ("commandReplyLogEnabled");

					this._ftpConnection.CommandReplyLogEnabled = value;

					this.DidChangeValue ("commandReplyLogEnabled");
					this.OnPropertyChanged (nameof(CommandReplyLogEnabled));
				}
			}
		}

		[Export ("directory")]
		public string Directory {
			get { return this._ftpConnection == null ? null : this._ftpConnection.Directory ?? string.Empty; }
			set {
				// A value identical to the stored one, including null over null, returns early
				// with no notifications.
				if (this._ftpConnection.Directory != value) {
				    this.WillChangeValue ("directory");

					this._ftpConnection.Directory = value;

					this.DidChangeValue ("directory");
					this.OnPropertyChanged (nameof(Directory));
				}
			}
		}

		[Export ("ftpSshAlwaysAskForPassword")]
		public bool FtpSshAlwaysAskForPassword {
			get { return this._ftpConnection == null ? false : this._ftpConnection.FtpSshAlwaysAskForPassword; }
			set {
				if (this._ftpConnection.FtpSshAlwaysAskForPassword != value) {
				    this.WillChangeValue ("ftpSshAlwaysAskForPassword");

					this._ftpConnection.FtpSshAlwaysAskForPassword = value;

					this.DidChangeValue ("ftpSshAlwaysAskForPassword");
					this.OnPropertyChanged (nameof(FtpSshAlwaysAskForPassword));
				}
			}
		}

		[Export ("ftpSshHost")]
		public string FtpSshHost {
			get { return this._ftpConnection == null ? null : this._ftpConnection.FtpSshHost ?? string.Empty; }
			set {
				// The host is stored exactly as typed. No trimming or validation happens here, so
				// surrounding spaces reach the connection.
				if (this._ftpConnection.FtpSshHost != value) {
				    this.WillChangeValue ("ftpSshHost");

					this._ftpConnection.FtpSshHost = value;

					this.DidChangeValue ("ftpSshHost");
					this.OnPropertyChanged (nameof(FtpSshHost));
				}
			}
		}

		[Export ("ftpSshPassword")]
		public string FtpSshPassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.FtpSshPassword ?? string.Empty; }
			set {
				// This setter and the SSHPassword setter write the same member. Each posts only
				// its own key, and no dependent keys link them, so a field bound to one is not
				// refreshed by an edit through the other.
				if (this._ftpConnection.FtpSshPassword != value) {
				    this.WillChangeValue ("ftpSshPassword");

					this._ftpConnection.FtpSshPassword = value;

					this.DidChangeValue ("ftpSshPassword");
					this.OnPropertyChanged (nameof(FtpSshPassword));
				}
			}
		}

		/// <summary>
		/// This is a second key over FtpSshPassword. The getter returns the same value as
		/// ftpSshPassword, including "" for a stored null.
		/// </summary>
		[Export ("SSHPassword")]
		public string SSHPassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.FtpSshPassword ?? string.Empty; }
			set {
				if (this._ftpConnection.FtpSshPassword != value) {
				    this.WillChangeValue ("SSHPassword");

					this._ftpConnection.FtpSshPassword = value;

					this.DidChangeValue ("SSHPassword");
					// PropertyChanged carries "FtpSshPassword" here, not "SSHPassword". Event
					// listeners see the same name whichever key was written, while key-value
					// observers see different keys.
					this.OnPropertyChanged (nameof(FtpSshPassword));
				}
			}
		}

		[Export ("ftpSshPort")]
		public int FtpSshPort {
			// Numeric getters return 0 when there is no connection.
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.FtpSshPort; }
			set {
				// As with Port, no range is enforced, so 0 or a negative number is stored
				// unchanged.
				if (this._ftpConnection.FtpSshPort != value) {
				    this.WillChangeValue ("ftpSshPort");

					this._ftpConnection.FtpSshPort = value;

					this.DidChangeValue ("ftpSshPort");
					this.OnPropertyChanged (nameof(FtpSshPort));
				}
			}
		}

		[Export ("ftpSshUserName")]
		public string FtpSshUserName {
			get { return this._ftpConnection == null ? null : this._ftpConnection.FtpSshUserName ?? string.Empty; }
			set {
				if (this._ftpConnection.FtpSshUserName != value) {
				    this.WillChangeValue ("ftpSshUserName");

					this._ftpConnection.FtpSshUserName = value;

					this.DidChangeValue ("ftpSshUserName");
					this.OnPropertyChanged (nameof(FtpSshUserName));
				}
			}
		}

		[Export ("host")]
		public string Host {
			get { return this._ftpConnection == null ? null : this._ftpConnection.Host ?? string.Empty; }
			set {
				// Will and Did use "host", exactly the exported key. A mismatch would notify
				// observers of a key nobody is bound to.
				if (this._ftpConnection.Host != value) {
				    this.WillChangeValue ("host");

					this._ftpConnection.Host = value;

					this.DidChangeValue ("host");
					this.OnPropertyChanged (nameof(Host));
				}
			}
		}

		[Export ("isSession")]
		public bool IsSession {
			// isSession and isWinSCP are derived on each read and read the connection without a
			// null check. No notification is posted for them when Protocol or Application changes.
			get { return this._ftpConnection.Protocol == FtpProtocol.SessionFtp; }
		}

		[Export ("isWinSCP")]
		public bool IsWinSCP {
			// The getter has no null check. It compares against WinSCP, a value that
			// AvailableApplications never lists.
			get { return this._ftpConnection.Application == FtpApplication.WinSCP; }
		}

		[Export ("localPath")]
		public string LocalPath {
			get { return this._ftpConnection == null ? null : this._ftpConnection.LocalPath ?? string.Empty; }
			set {
				// Writing "" over a stored null counts as a change here, as it does for the other
				// string properties.
				if (this._ftpConnection.LocalPath != value) {
				    this.WillChangeValue ("localPath");

					this._ftpConnection.LocalPath = value;

					this.DidChangeValue ("localPath");
					this.OnPropertyChanged (nameof(LocalPath));
				}
			}
		}

		[Export ("logPath")]
		public string LogPath {
			get { return this._ftpConnection == null ? null : this._ftpConnection.LogPath ?? string.Empty; }
			set {
				if (this._ftpConnection.LogPath != value) {
				    this.WillChangeValue ("logPath");

					this._ftpConnection.LogPath = value;

					this.DidChangeValue ("logPath");
					this.OnPropertyChanged (nameof(LogPath));
				}
			}
		}

		[Export ("logToFile")]
		public bool LogToFile {
			get { return this._ftpConnection == null ? false : this._ftpConnection.LogToFile; }
			set {
				// The flag is independent of LogPath, so a path can be set while logging stays
				// off, and the other way round.
				if (this._ftpConnection.LogToFile != value) {
				    this.WillChangeValue ("logToFile");

					this._ftpConnection.LogToFile = value;

					this.DidChangeValue ("logToFile");
					this.OnPropertyChanged (nameof(LogToFile));
				}
			}
		}

		[Export ("maxDownloadSpeed")]
		public int MaxDownloadSpeed {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.MaxDownloadSpeed; }
			set {
				// Any int is accepted, including 0 and negative numbers. This class attaches no
				// meaning to them.
				if (this._ftpConnection.MaxDownloadSpeed != value) {
				    this.WillChangeValue ("maxDownloadSpeed");

					this._ftpConnection.MaxDownloadSpeed = value;

					this.DidChangeValue ("maxDownloadSpeed");
					this.OnPropertyChanged (nameof(MaxDownloadSpeed));
				}
			}
		}

		[Export ("maxUploadSpeed")]
		public int MaxUploadSpeed {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.MaxUploadSpeed; }
			set {
				if (this._ftpConnection.MaxUploadSpeed != value) {
				    this.WillChangeValue ("maxUploadSpeed");

					this._ftpConnection.MaxUploadSpeed = value;

					this.DidChangeValue ("maxUploadSpeed");
					this.OnPropertyChanged (nameof(MaxUploadSpeed));
				}
			}
		}

		[Export ("modeZ")]
		public bool ModeZ {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ModeZ; }
			set {
				// Same scalar pattern. An equal value returns before WillChangeValue, so the
				// automatic-notification opt-out never causes a missed notification.
				if (this._ftpConnection.ModeZ != value) {
				    this.WillChangeValue ("modeZ");

					this._ftpConnection.ModeZ = value;

					this.DidChangeValue ("modeZ");
					this.OnPropertyChanged (nameof(ModeZ));
				}
			}
		}

		/// <summary>
		/// Radio-style boolean over PrivateKeyType, together with privateKeyFile and
		/// usePrivateKeyData. Setting true selects None. Setting false writes nothing, because the
		/// sibling being switched on writes its own type. Will/Did fire on every write, even false
		/// or unchanged ones, and PropertyChanged is never raised.
		/// </summary>
		[Export ("noPrivateKey")]
		public bool NoPrivateKey {
			// Unlike the plain getters, this one has no null check.
			get { return this._ftpConnection.PrivateKeyType == PrivateKeyType.None; }
			set {
				this.WillChangeValue ("noPrivateKey");

				// When one radio button turns on, its sibling may be told false as well. Because
				// false writes nothing, the order in which those two writes arrive does not
				// matter. The true write decides the stored type.
				if (value) {
					this._ftpConnection.PrivateKeyType = PrivateKeyType.None;
				}

				this.DidChangeValue ("noPrivateKey");
			}
		}

		[Export ("noSecurity")]
		public bool NoSecurity {
			// For example, SecurityType None reads true, and any other type reads false. Observers
			// are refreshed through the securityType dependency declared near the end of this
			// class.
			get { return this._ftpConnection.SecurityType == FtpSecurityType.None; }
		}

		[Export ("otherParams")]
		public string OtherParams {
			get { return this._ftpConnection == null ? null : this._ftpConnection.OtherParams ?? string.Empty; }
			set {
				// OtherParams is stored as one string, with no parsing or splitting here.
				if (this._ftpConnection.OtherParams != value) {
				    this.WillChangeValue ("otherParams");

					this._ftpConnection.OtherParams = value;

					this.DidChangeValue ("otherParams");
					this.OnPropertyChanged (nameof(OtherParams));
				}
			}
		}

		[Export ("passiveMode")]
		public bool PassiveMode {
			get { return this._ftpConnection == null ? false : this._ftpConnection.PassiveMode; }
			set {
				if (this._ftpConnection.PassiveMode != value) {
				    this.WillChangeValue ("passiveMode");

					this._ftpConnection.PassiveMode = value;

					this.DidChangeValue ("passiveMode");
					this.OnPropertyChanged (nameof(PassiveMode));
				}
			}
		}

		[Export ("password")]
		public string Password {
			get { return this._ftpConnection == null ? null : this._ftpConnection.Password ?? string.Empty; }
			set {
				// Password and SafePassword are separate members of the connection. This setter
				// posts only "password", so a field bound to safePassword is not refreshed by this
				// write.
				if (this._ftpConnection.Password != value) {
				    this.WillChangeValue ("password");

					this._ftpConnection.Password = value;

					this.DidChangeValue ("password");
					this.OnPropertyChanged (nameof(Password));
				}
			}
		}

		/// <summary>
		/// Any int is stored unchanged. No port range is enforced in this class, so 0 or negative
		/// values pass through.
		/// </summary>
		[Export ("port")]
		public int Port {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.Port; }
			set {
				// For example, writing 21 over a stored 22 posts Will and Did for "port" and then
				// raises PropertyChanged "Port". Writing 22 again does nothing.
				if (this._ftpConnection.Port != value) {
				    this.WillChangeValue ("port");

					this._ftpConnection.Port = value;

					this.DidChangeValue ("port");
					this.OnPropertyChanged (nameof(Port));
				}
			}
		}

		[Export ("privateKeyData")]
		public string PrivateKeyData {
			get { return this._ftpConnection == null ? null : this._ftpConnection.PrivateKeyData ?? string.Empty; }
			set {
				// The key text is stored as a plain string. Setting it does not switch
				// PrivateKeyType to Data; only usePrivateKeyData or privateKeyType do that.
				if (this._ftpConnection.PrivateKeyData != value) {
				    this.WillChangeValue ("privateKeyData");

					this._ftpConnection.PrivateKeyData = value;

					this.DidChangeValue ("privateKeyData");
					this.OnPropertyChanged (nameof(PrivateKeyData));
				}
			}
		}

		[Export ("privateKeyFile")]
		public bool PrivateKeyFile {
			// Same radio rule: true selects Path, false leaves the type alone.
			get { return this._ftpConnection.PrivateKeyType == PrivateKeyType.Path; }
			// Like the other radio booleans, this setter notifies even when the value is unchanged
			// or false.
			set {
				this.WillChangeValue ("privateKeyFile");

				// Choosing a file source leaves PrivateKeyFileName as it is. An empty name can be
				// stored alongside the Path type.
				if (value) {
					this._ftpConnection.PrivateKeyType = PrivateKeyType.Path;
				}

				this.DidChangeValue ("privateKeyFile");
			}
		}

		[Export ("privateKeyFileName")]
		public string PrivateKeyFileName {
			get { return this._ftpConnection == null ? null : this._ftpConnection.PrivateKeyFileName ?? string.Empty; }
			set {
				// The file name is kept separately from PrivateKeyData, and switching between
				// sources clears neither.
				if (this._ftpConnection.PrivateKeyFileName != value) {
				    this.WillChangeValue ("privateKeyFileName");

					this._ftpConnection.PrivateKeyFileName = value;

					this.DidChangeValue ("privateKeyFileName");
					this.OnPropertyChanged (nameof(PrivateKeyFileName));
				}
			}
		}

		[Export ("privateKeyOverridePassword")]
		public string PrivateKeyOverridePassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.PrivateKeyOverridePassword ?? string.Empty; }
			set {
				if (this._ftpConnection.PrivateKeyOverridePassword != value) {
				    this.WillChangeValue ("privateKeyOverridePassword");

					this._ftpConnection.PrivateKeyOverridePassword = value;

					this.DidChangeValue ("privateKeyOverridePassword");
					this.OnPropertyChanged (nameof(PrivateKeyOverridePassword));
				}
			}
		}

		[Export ("privateKeyOverrideUsername")]
		public string PrivateKeyOverrideUsername {
			get { return this._ftpConnection == null ? null : this._ftpConnection.PrivateKeyOverrideUsername ?? string.Empty; }
			set {
				if (this._ftpConnection.PrivateKeyOverrideUsername != value) {
				    this.WillChangeValue ("privateKeyOverrideUsername");

					this._ftpConnection.PrivateKeyOverrideUsername = value;

					this.DidChangeValue ("privateKeyOverrideUsername");
					this.OnPropertyChanged (nameof(PrivateKeyOverrideUsername));
				}
			}
		}

		[Export ("privateKeyPassPhrase")]
		public string PrivateKeyPassPhrase {
			get { return this._ftpConnection == null ? null : this._ftpConnection.PrivateKeyPassPhrase ?? string.Empty; }
			set {
				// The passphrase is stored regardless of PrivateKeyPromptForPassPhrase. This class
				// enforces no rule between the two.
				if (this._ftpConnection.PrivateKeyPassPhrase != value) {
				    this.WillChangeValue ("privateKeyPassPhrase");

					this._ftpConnection.PrivateKeyPassPhrase = value;

					this.DidChangeValue ("privateKeyPassPhrase");
					this.OnPropertyChanged (nameof(PrivateKeyPassPhrase));
				}
			}
		}

		[Export ("privateKeyPromptForPassPhrase")]
		public bool PrivateKeyPromptForPassPhrase {
			get { return this._ftpConnection == null ? false : this._ftpConnection.PrivateKeyPromptForPassPhrase; }
			set {
				if (this._ftpConnection.PrivateKeyPromptForPassPhrase != value) {
				    this.WillChangeValue ("privateKeyPromptForPassPhrase");

					this._ftpConnection.PrivateKeyPromptForPassPhrase = value;

					this.DidChangeValue ("privateKeyPromptForPassPhrase");
					this.OnPropertyChanged (nameof(PrivateKeyPromptForPassPhrase));
				}
			}
		}

		/// <summary>
		/// Null selects PrivateKeyType.None. Any other number is cast to PrivateKeyType as it is,
		/// with no Enum.IsDefined check.
		/// </summary>
		[Export ("privateKeyType")]
		public EnumValueModel PrivateKeyTypeValue {
			set {
				this.WillChangeValue ("privateKeyType");

				if (value != null) {
					// For example, a model whose Value names none of PrivateKeyType's members is
					// stored anyway, and then none of the three radio booleans reads true.
					// privateKeyType is not among their dependent keys, so their observers are not
					// refreshed by this write.
					this._ftpConnection.PrivateKeyType = (PrivateKeyType) value.Value;
				} else {
					this._ftpConnection.PrivateKeyType = PrivateKeyType.None;
				}
				
				this.DidChangeValue ("privateKeyType");
			}
		}

		[Export ("proxyAlwaysAskForPassword")]
		public bool ProxyAlwaysAskForPassword {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ProxyAlwaysAskForPassword; }
			set {
				if (this._ftpConnection.ProxyAlwaysAskForPassword != value) {
				    this.WillChangeValue ("proxyAlwaysAskForPassword");

					this._ftpConnection.ProxyAlwaysAskForPassword = value;

					this.DidChangeValue ("proxyAlwaysAskForPassword");
					this.OnPropertyChanged (nameof(ProxyAlwaysAskForPassword));
				}
			}
		}

		/// <summary>
		/// Same fallback as allowedSuite: null or an undefined number stores
		/// default(ProxyAuthenticationType).
		/// </summary>
		[Export ("proxyAuthentication")]
		public EnumValueModel ProxyAuthentication {
			set {
				this.WillChangeValue ("proxyAuthentication");

				// Same short-circuit order as allowedSuite: null never reaches value.Value, and
				// undefined numbers fall back to 0.
				if (value == null || !Enum.IsDefined (typeof (ProxyAuthenticationType), value.Value)) {
					this._ftpConnection.ProxyAuthentication = default (ProxyAuthenticationType);
				} else {
					this._ftpConnection.ProxyAuthentication = (ProxyAuthenticationType) value.Value;
				}

				this.DidChangeValue ("proxyAuthentication");
			}
		}

		[Export ("proxyBypassOnLocal")]
		public bool ProxyBypassOnLocal {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ProxyBypassOnLocal; }
			set {
				// Stored regardless of UseProxy. The flag stays in place while the proxy is
				// switched off.
				if (this._ftpConnection.ProxyBypassOnLocal != value) {
				    this.WillChangeValue ("proxyBypassOnLocal");

					this._ftpConnection.ProxyBypassOnLocal = value;

					this.DidChangeValue ("proxyBypassOnLocal");
					this.OnPropertyChanged (nameof(ProxyBypassOnLocal));
				}
			}
		}

		[Export ("proxyDomain")]
		public string ProxyDomain {
			get { return this._ftpConnection == null ? null : this._ftpConnection.ProxyDomain ?? string.Empty; }
			set {
				if (this._ftpConnection.ProxyDomain != value) {
				    this.WillChangeValue ("proxyDomain");

					this._ftpConnection.ProxyDomain = value;

					this.DidChangeValue ("proxyDomain");
					this.OnPropertyChanged (nameof(ProxyDomain));
				}
			}
		}

		[Export ("proxyPassword")]
		public string ProxyPassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.ProxyPassword ?? string.Empty; }
			set {
				if (this._ftpConnection.ProxyPassword != value) {
				    this.WillChangeValue ("proxyPassword");

					this._ftpConnection.ProxyPassword = value;

					this.DidChangeValue ("proxyPassword");
					this.OnPropertyChanged (nameof(ProxyPassword));
				}
			}
		}

		[Export ("proxyPort")]
		public int ProxyPort {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.ProxyPort; }
			set {
				// Any int is stored unchanged, and there is no coupling to ProxyType.
				if (this._ftpConnection.ProxyPort != value) {
				    this.WillChangeValue ("proxyPort");

					this._ftpConnection.ProxyPort = value;

					this.DidChangeValue ("proxyPort");
					this.OnPropertyChanged (nameof(ProxyPort));
				}
			}
		}

		/// <summary>
		/// Same fallback as allowedSuite, using default(FtpProxyType).
		/// </summary>
		[Export ("proxyType")]
		public EnumValueModel ProxyType {
			set {
				this.WillChangeValue ("proxyType");

				// The null or undefined fallback stores default(FtpProxyType). Will and Did still
				// fire when the stored value does not change.
				if (value == null || !Enum.IsDefined (typeof (FtpProxyType), value.Value)) {
					this._ftpConnection.ProxyType = default (FtpProxyType);
				} else {
					this._ftpConnection.ProxyType = (FtpProxyType) value.Value;
				}

				this.DidChangeValue ("proxyType");
			}
		}

		[Export ("proxyUrl")]
		public string ProxyUrl {
			get { return this._ftpConnection == null ? null : this._ftpConnection.ProxyUrl ?? string.Empty; }
			set {
				if (this._ftpConnection.ProxyUrl != value) {
				    this.WillChangeValue ("proxyUrl");

					this._ftpConnection.ProxyUrl = value;

					this.DidChangeValue ("proxyUrl");
					this.OnPropertyChanged (nameof(ProxyUrl));
				}
			}
		}

		[Export ("proxyUserName")]
		public string ProxyUserName {
			get { return this._ftpConnection == null ? null : this._ftpConnection.ProxyUserName ?? string.Empty; }
			set {
				if (this._ftpConnection.ProxyUserName != value) {
				    this.WillChangeValue ("proxyUserName");

					this._ftpConnection.ProxyUserName = value;

					this.DidChangeValue ("proxyUserName");
					this.OnPropertyChanged (nameof(ProxyUserName));
				}
			}
		}

		[Export ("safeFtpSshPassword")]
		public string SafeFtpSshPassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafeFtpSshPassword ?? string.Empty; }
			set {
				// Reads and writes the connection's SafeFtpSshPassword, a member distinct from
				// FtpSshPassword. Any link between the two lies in FtpConnection, and this setter
				// notifies only "safeFtpSshPassword".
				if (this._ftpConnection.SafeFtpSshPassword != value) {
				    this.WillChangeValue ("safeFtpSshPassword");

					this._ftpConnection.SafeFtpSshPassword = value;

					this.DidChangeValue ("safeFtpSshPassword");
					this.OnPropertyChanged (nameof(SafeFtpSshPassword));
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafePassword ?? string.Empty; }
			set {
				if (this._ftpConnection.SafePassword != value) {
				    this.WillChangeValue ("safePassword");

					this._ftpConnection.SafePassword = value;

					this.DidChangeValue ("safePassword");
					this.OnPropertyChanged (nameof(SafePassword));
				}
			}
		}

		[Export ("safePrivateKeyData")]
		public string SafePrivateKeyData {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafePrivateKeyData ?? string.Empty; }
			set {
				// Distinct from PrivateKeyData in the same way. Writing one notifies observers of
				// that key alone.
				if (this._ftpConnection.SafePrivateKeyData != value) {
				    this.WillChangeValue ("safePrivateKeyData");

					this._ftpConnection.SafePrivateKeyData = value;

					this.DidChangeValue ("safePrivateKeyData");
					this.OnPropertyChanged (nameof(SafePrivateKeyData));
				}
			}
		}

		[Export ("safePrivateKeyOverridePassword")]
		public string SafePrivateKeyOverridePassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafePrivateKeyOverridePassword ?? string.Empty; }
			set {
				if (this._ftpConnection.SafePrivateKeyOverridePassword != value) {
				    this.WillChangeValue ("safePrivateKeyOverridePassword");

					this._ftpConnection.SafePrivateKeyOverridePassword = value;

					this.DidChangeValue ("safePrivateKeyOverridePassword");
					this.OnPropertyChanged (nameof(SafePrivateKeyOverridePassword));
				}
			}
		}

		[Export ("safePrivateKeyPassPhrase")]
		public string SafePrivateKeyPassPhrase {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafePrivateKeyPassPhrase ?? string.Empty; }
			set {
				if (this._ftpConnection.SafePrivateKeyPassPhrase != value) {
				    this.WillChangeValue ("safePrivateKeyPassPhrase");

					this._ftpConnection.SafePrivateKeyPassPhrase = value;

					this.DidChangeValue ("safePrivateKeyPassPhrase");
					this.OnPropertyChanged (nameof(SafePrivateKeyPassPhrase));
				}
			}
		}

		[Export ("safeProxyPassword")]
		public string SafeProxyPassword {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SafeProxyPassword ?? string.Empty; }
			set {
				if (this._ftpConnection.SafeProxyPassword != value) {
				    this.WillChangeValue ("safeProxyPassword");

					this._ftpConnection.SafeProxyPassword = value;

					this.DidChangeValue ("safeProxyPassword");
					this.OnPropertyChanged (nameof(SafeProxyPassword));
				}
			}
		}

		[Export ("scpPort")]
		public int ScpPort {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.ScpPort; }
			set {
				// ScpPort is independent of Port, and neither setter touches the other value.
				if (this._ftpConnection.ScpPort != value) {
				    this.WillChangeValue ("scpPort");

					this._ftpConnection.ScpPort = value;

					this.DidChangeValue ("scpPort");
					this.OnPropertyChanged (nameof(ScpPort));
				}
			}
		}

		[Export ("secureTransfers")]
		public bool SecureTransfers {
			get { return this._ftpConnection == null ? false : this._ftpConnection.SecureTransfers; }
			set {
				if (this._ftpConnection.SecureTransfers != value) {
				    this.WillChangeValue ("secureTransfers");

					this._ftpConnection.SecureTransfers = value;

					this.DidChangeValue ("secureTransfers");
					this.OnPropertyChanged (nameof(SecureTransfers));
				}
			}
		}

		[Export ("securityType")]
		public EnumValueModel SecurityType {
			set {
				this.WillChangeValue ("securityType");

				if (value == null || !Enum.IsDefined (typeof (FtpSecurityType), value.Value)) {
					this._ftpConnection.SecurityType = default (FtpSecurityType);
				} else {
					this._ftpConnection.SecurityType = (FtpSecurityType) value.Value;
				}

				this.DidChangeValue ("securityType");
			}
		}

		[Export ("selectedEncryption")]
		public EnumValueModel SelectedEncryption {
			set {
				this.WillChangeValue ("selectedEncryption");
				// Null stores default(FtpEncryption). A non-null value is cast without checking
				// that it names a member.
				this._ftpConnection.Encryption = value == null ? default (FtpEncryption) : (FtpEncryption) value.Value;
				// Unlike most enum setters, this one has no IsDefined fallback, as noted above.
				// The allowEncryption key does not depend on this value.
				this.DidChangeValue ("selectedEncryption");
			}
		}

		/// <summary>
		/// Read-only position of the current protocol in a fixed order: Ftp 0, Ftps 1, Sftp 2, Scp
		/// 3, LocalShell 4. Every other protocol maps to 5; for example, SessionFtp gives 5.
		/// Changing these numbers changes what any bound index selects.
		/// </summary>
		[Export ("selectedProtocol")]
		public int SelectedProtocol {
			get {
				// This reads the connection without a null check. No setter exists, and no
				// dependent keys are declared, so bound controls see a new index only when they
				// re-read the key.
				switch (this._ftpConnection.Protocol) {
				case FtpProtocol.Ftp:
					return 0;
				case FtpProtocol.Ftps:
					return 1;
				case FtpProtocol.Sftp:
					return 2;
				case FtpProtocol.Scp:
					return 3;
				case FtpProtocol.LocalShell:
					return 4;
				default:
					// The default branch gathers every remaining protocol. Any protocol added to
					// the enum later also reads as 5 unless it gets a case of its own.
					return 5;
				}
			}
		}

		[Export ("serverCommand")]
		public string ServerCommand {
			get { return this._ftpConnection == null ? null : this._ftpConnection.ServerCommand ?? string.Empty; }
			set {
				if (this._ftpConnection.ServerCommand != value) {
				    this.WillChangeValue ("serverCommand");

					this._ftpConnection.ServerCommand = value;

					this.DidChangeValue ("serverCommand");
					this.OnPropertyChanged (nameof(ServerCommand));
				}
			}
		}

		/// <summary>
		/// Same fallback as allowedSuite, using default(ProtocolsServerType).
		/// </summary>
		[Export ("serverType")]
		public EnumValueModel ServerTypeValue {
			set {
				this.WillChangeValue ("serverType");

				// Same fallback as the other checked enum setters: a rejected or null model stores
				// default(ProtocolsServerType).
				if (value == null || !Enum.IsDefined (typeof (ProtocolsServerType), value.Value)) {
					this._ftpConnection.ServerType = default (ProtocolsServerType);
				} else {
					this._ftpConnection.ServerType = (ProtocolsServerType) value.Value;
				}

				this.DidChangeValue ("serverType");
			}
		}

		[Export ("sessionName")]
		public string SessionName {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SessionName ?? string.Empty; }
			set {
				// SessionName is stored whatever the protocol. IsSession reads Protocol, not this
				// string.
				if (this._ftpConnection.SessionName != value) {
				    this.WillChangeValue ("sessionName");

					this._ftpConnection.SessionName = value;

					this.DidChangeValue ("sessionName");
					this.OnPropertyChanged (nameof(SessionName));
				}
			}
		}

		[Export ("showFilesInTreeView")]
		public bool ShowFilesInTreeView {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ShowFilesInTreeView; }
			set {
				if (this._ftpConnection.ShowFilesInTreeView != value) {
				    this.WillChangeValue ("showFilesInTreeView");

					this._ftpConnection.ShowFilesInTreeView = value;

					this.DidChangeValue ("showFilesInTreeView");
					this.OnPropertyChanged (nameof(ShowFilesInTreeView));
				}
			}
		}

		[Export ("showHiddenFiles")]
		public bool ShowHiddenFiles {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ShowHiddenFiles; }
			set {
				if (this._ftpConnection.ShowHiddenFiles != value) {
				    this.WillChangeValue ("showHiddenFiles");

					this._ftpConnection.ShowHiddenFiles = value;

					this.DidChangeValue ("showHiddenFiles");
					this.OnPropertyChanged (nameof(ShowHiddenFiles));
				}
			}
		}

		[Export ("showLocalFiles")]
		public bool ShowLocalFiles {
			get { return this._ftpConnection == null ? false : this._ftpConnection.ShowLocalFiles; }
			set {
				if (this._ftpConnection.ShowLocalFiles != value) {
				    this.WillChangeValue ("showLocalFiles");

					this._ftpConnection.ShowLocalFiles = value;

					this.DidChangeValue ("showLocalFiles");
					this.OnPropertyChanged (nameof(ShowLocalFiles));
				}
			}
		}

		[Export ("sshAlgorithmCipherList")]
		public string SshAlgorithmCipherList {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SshAlgorithmCipherList ?? string.Empty; }
			set {
				if (this._ftpConnection.SshAlgorithmCipherList != value) {
				    this.WillChangeValue ("sshAlgorithmCipherList");

					this._ftpConnection.SshAlgorithmCipherList = value;

					this.DidChangeValue ("sshAlgorithmCipherList");
					this.OnPropertyChanged (nameof(SshAlgorithmCipherList));
				}
			}
		}

		[Export ("sshAlgorithmHostKeyList")]
		public string SshAlgorithmHostKeyList {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SshAlgorithmHostKeyList ?? string.Empty; }
			set {
				if (this._ftpConnection.SshAlgorithmHostKeyList != value) {
				    this.WillChangeValue ("sshAlgorithmHostKeyList");

					this._ftpConnection.SshAlgorithmHostKeyList = value;

					this.DidChangeValue ("sshAlgorithmHostKeyList");
					this.OnPropertyChanged (nameof(SshAlgorithmHostKeyList));
				}
			}
		}

		[Export ("sshAlgorithmKexList")]
		public string SshAlgorithmKexList {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SshAlgorithmKexList ?? string.Empty; }
			set {
				if (this._ftpConnection.SshAlgorithmKexList != value) {
				    this.WillChangeValue ("sshAlgorithmKexList");

					this._ftpConnection.SshAlgorithmKexList = value;

					this.DidChangeValue ("sshAlgorithmKexList");
					this.OnPropertyChanged (nameof(SshAlgorithmKexList));
				}
			}
		}

		[Export ("sshAlgorithmMacList")]
		public string SshAlgorithmMacList {
			get { return this._ftpConnection == null ? null : this._ftpConnection.SshAlgorithmMacList ?? string.Empty; }
			set {
				if (this._ftpConnection.SshAlgorithmMacList != value) {
				    this.WillChangeValue ("sshAlgorithmMacList");

					this._ftpConnection.SshAlgorithmMacList = value;

					this.DidChangeValue ("sshAlgorithmMacList");
					this.OnPropertyChanged (nameof(SshAlgorithmMacList));
				}
			}
		}

		/// <summary>
		/// The exported key is "sSL", and "tLS" below follows the same form. Bindings must use
		/// exactly this spelling, and it must match the entry in
		/// AutomaticallyNotifiesObserversForKey.
		/// </summary>
		[Export ("sSL")]
		public bool SSL {
			get { return this._ftpConnection == null ? false : this._ftpConnection.SSL; }
			set {
				// SSL and TLS are separate flags. Setting one leaves the other as it was.
				if (this._ftpConnection.SSL != value) {
				    this.WillChangeValue ("sSL");

					this._ftpConnection.SSL = value;

					this.DidChangeValue ("sSL");
					this.OnPropertyChanged (nameof(SSL));
				}
			}
		}

		[Export ("timeout")]
		public int Timeout {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.Timeout; }
			set {
				// Any int, including 0 or a negative number, is stored as given.
				if (this._ftpConnection.Timeout != value) {
				    this.WillChangeValue ("timeout");

					this._ftpConnection.Timeout = value;

					this.DidChangeValue ("timeout");
					this.OnPropertyChanged (nameof(Timeout));
				}
			}
		}

		[Export ("tLS")]
		public bool TLS {
			get { return this._ftpConnection == null ? false : this._ftpConnection.TLS; }
			set {
				if (this._ftpConnection.TLS != value) {
				    this.WillChangeValue ("tLS");

					this._ftpConnection.TLS = value;

					this.DidChangeValue ("tLS");
					this.OnPropertyChanged (nameof(TLS));
				}
			}
		}

		[Export ("useFtpOverSsh")]
		public bool UseFtpOverSsh {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseFtpOverSsh; }
			set {
				if (this._ftpConnection.UseFtpOverSsh != value) {
				    this.WillChangeValue ("useFtpOverSsh");

					this._ftpConnection.UseFtpOverSsh = value;

					this.DidChangeValue ("useFtpOverSsh");
					this.OnPropertyChanged (nameof(UseFtpOverSsh));
				}
			}
		}

		[Export ("usePrivateKeyData")]
		public bool UsePrivateKeyData {
			// Same radio rule: true selects Data, false leaves the type alone.
			get { return this._ftpConnection.PrivateKeyType == PrivateKeyType.Data; }
			set {
				this.WillChangeValue ("usePrivateKeyData");

				// Choosing Data leaves PrivateKeyFileName and the key text untouched. Only the
				// type selects which source applies.
				if (value) {
					this._ftpConnection.PrivateKeyType = PrivateKeyType.Data;
				}

				this.DidChangeValue ("usePrivateKeyData");
			}
		}

		[Export ("useLargeBuffers")]
		public bool UseLargeBuffers {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseLargeBuffers; }
			set {
				if (this._ftpConnection.UseLargeBuffers != value) {
				    this.WillChangeValue ("useLargeBuffers");

					this._ftpConnection.UseLargeBuffers = value;

					this.DidChangeValue ("useLargeBuffers");
					this.OnPropertyChanged (nameof(UseLargeBuffers));
				}
			}
		}

		[Export ("useProxy")]
		public bool UseProxy {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseProxy; }
			set {
				// Writing this key notifies only "useProxy". Fields bound to ProxyEnabled or
				// HasProxy over the same flag are not refreshed.
				if (this._ftpConnection.UseProxy != value) {
				    this.WillChangeValue ("useProxy");

					this._ftpConnection.UseProxy = value;

					this.DidChangeValue ("useProxy");
					this.OnPropertyChanged (nameof(UseProxy));
				}
			}
		}

		[Export ("ProxyEnabled")]
		public bool ProxyEnabled {
			// Reads the same UseProxy member as useProxy and HasProxy, with the same false for a
			// null connection.
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseProxy; }
			set {
				// Comparing against UseProxy means that if the flag is already true through
				// another key, writing true here does nothing.
				if (this._ftpConnection.UseProxy != value) {
				    this.WillChangeValue ("ProxyEnabled");

					this._ftpConnection.UseProxy = value;

					this.DidChangeValue ("ProxyEnabled");
					// PropertyChanged names "UseProxy" rather than "ProxyEnabled", so event
					// listeners cannot tell which of the three keys was written.
					this.OnPropertyChanged (nameof(UseProxy));
				}
			}
		}

		[Export ("HasProxy")]
		public bool HasProxy {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseProxy; }
			set {
				if (this._ftpConnection.UseProxy != value) {
				    this.WillChangeValue ("HasProxy");

					// For example, setting HasProxy to true over false stores true, posts
					// "HasProxy" and raises "UseProxy". Observers of useProxy and ProxyEnabled get
					// no key-value notification.
					this._ftpConnection.UseProxy = value;

					this.DidChangeValue ("HasProxy");
					this.OnPropertyChanged (nameof(UseProxy));
				}
			}
		}

		[Export ("userName")]
		public string UserName {
			get { return this._ftpConnection == null ? null : this._ftpConnection.UserName ?? string.Empty; }
			set {
				// A stored null and "" differ here, as for every string setter, while the getter
				// shows both as "".
				if (this._ftpConnection.UserName != value) {
				    this.WillChangeValue ("userName");

					this._ftpConnection.UserName = value;

					this.DidChangeValue ("userName");
					this.OnPropertyChanged (nameof(UserName));
				}
			}
		}

		[Export ("useSshAuthenticationAgent")]
		public bool UseSshAuthenticationAgent {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseSshAuthenticationAgent; }
			set {
				if (this._ftpConnection.UseSshAuthenticationAgent != value) {
				    this.WillChangeValue ("useSshAuthenticationAgent");

					this._ftpConnection.UseSshAuthenticationAgent = value;

					this.DidChangeValue ("useSshAuthenticationAgent");
					this.OnPropertyChanged (nameof(UseSshAuthenticationAgent));
				}
			}
		}

		[Export ("useSSHGateway")]
		public bool UseSSHGateway {
			get { return this._ftpConnection == null ? false : this._ftpConnection.UseSSHGateway; }
			set {
				if (this._ftpConnection.UseSSHGateway != value) {
				    this.WillChangeValue ("useSSHGateway");

					this._ftpConnection.UseSSHGateway = value;

					this.DidChangeValue ("useSSHGateway");
					this.OnPropertyChanged (nameof(UseSSHGateway));
				}
			}
		}

		[Export ("verboseLevel")]
		public int VerboseLevel {
			get { return this._ftpConnection == null ? 0 : this._ftpConnection.VerboseLevel; }
			set {
				// No range is enforced. The number is stored as given and used by whatever reads
				// the connection.
				if (this._ftpConnection.VerboseLevel != value) {
				    this.WillChangeValue ("verboseLevel");

					this._ftpConnection.VerboseLevel = value;

					this.DidChangeValue ("verboseLevel");
					this.OnPropertyChanged (nameof(VerboseLevel));
				}
			}
		}

		/// <summary>
		/// Dependent keys for noPrivateKey. Cocoa looks up the exported selector, so the C# method
		/// name has no effect. The three private key booleans form one radio group. Whenever
		/// privateKeyFile or usePrivateKeyData posts a change, observers of noPrivateKey re-read it
		/// and see the new PrivateKeyType.
		/// </summary>
		[Export ("keyPathsForValuesAffectingNoPrivateKey")]
		public static NSSet GetKeyPathsForValuesAffectingAskToShareDisplay ()
		{
			// The set holds the two sibling keys as strings. Their Did notifications are what make
			// Cocoa re-read noPrivateKey.
			return new NSSet ("privateKeyFile", "usePrivateKeyData");
		}

		[Export ("keyPathsForValuesAffectingNoSecurity")]
		public static NSSet GetKeyPathsForValuesAffectingNoSecurity ()
		{
			return new NSSet ("securityType");
		}

		/// <summary>
		/// Dependent keys for privateKeyFile: the other two members of the radio group.
		/// </summary>
		[Export ("keyPathsForValuesAffectingPrivateKeyFile")]
		public static NSSet GetKeyPathsForValuesAffectingShareDisplay ()
		{
			// The C# name of this method has no effect. Only the exported selector links it to
			// privateKeyFile.
			return new NSSet ("noPrivateKey", "usePrivateKeyData");
		}

		/// <summary>
		/// Dependent keys for usePrivateKeyData. With the two declarations above, a change to any
		/// member refreshes all three.
		/// </summary>
		[Export ("keyPathsForValuesAffectingUsePrivateKeyData")]
		public static NSSet GetKeyPathsForValuesAffectingVirtualDisplay ()
		{
			// For example, turning on privateKeyFile posts its own change. Cocoa then re-reads
			// noPrivateKey and usePrivateKeyData, which now read false.
			return new NSSet ("noPrivateKey", "privateKeyFile");
		}

		/// <summary>
		/// Match predicate: true when the model's number, cast to FtpAllowedSuite, equals the
		/// stored value. enumValue must not be null. The other _test methods apply the same
		/// comparison to their own field.
		/// </summary>
		bool _allowedSuite_test (EnumValueModel enumValue)
		{
			// The cast has no IsDefined check. For example, a model with Value 0 matches a
			// connection still holding default(FtpAllowedSuite), since that default is 0.
			return (FtpAllowedSuite) enumValue.Value == this._ftpConnection.AllowedSuite;
		}

		bool _privateKeyType_test (EnumValueModel enumValue)
		{
			// The same comparison against PrivateKeyType. A null model throws here.
			return (PrivateKeyType) enumValue.Value == this._ftpConnection.PrivateKeyType;
		}

		bool _proxyAccessType_test (EnumValueModel enumValue)
		{
			// Compares against the connection's ProxyAuthentication, whose list field uses the
			// ProxyAccessTypes name.
			return (ProxyAuthenticationType) enumValue.Value == this._ftpConnection.ProxyAuthentication;
		}

		bool _proxyType_test (EnumValueModel enumValue)
		{
			// The same cast-and-compare, here against ProxyType.
			return (FtpProxyType) enumValue.Value == this._ftpConnection.ProxyType;
		}

		bool _securityType_test (EnumValueModel enumValue)
		{
			// The same comparison, here against SecurityType.
			return (FtpSecurityType) enumValue.Value == this._ftpConnection.SecurityType;
		}

		bool _application_test (EnumValueModel enumValue)
		{
			// For a stored WinSCP, no entry of AvailableApplications passes this test, because
			// that list offers only Default and Integrated.
			return (FtpApplication) enumValue.Value == this._ftpConnection.Application;
		}

		bool _encryption_test (EnumValueModel enumValue)
		{
			// Compares against Encryption, which selectedEncryption may have set to an undeclared
			// number.
			return (FtpEncryption) enumValue.Value == this._ftpConnection.Encryption;
		}

		bool _serverType_test (EnumValueModel enumValue)
		{
			// The same cast-and-compare, here against ServerType.
			return (ProtocolsServerType) enumValue.Value == this._ftpConnection.ServerType;
		}

		#endregion

	}
}
