/*
 * Exposes the settings of one WebDavConnection to Cocoa bindings through key-value coding, and
 * every exported property reads and writes that single wrapped object. Each setter ignores a value
 * equal to the stored one. Otherwise it wraps the write in WillChangeValue and DidChangeValue and
 * then raises the .NET PropertyChanged event, so both Cocoa observers and .NET listeners hear of
 * the change. AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notification for
 * the keys whose setters announce changes themselves. Two enum-backed keys take EnumValueModel
 * items, offered by lazily built option arrays, and store the matching enum member, or the enum
 * default when the input is unknown.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Attention: The Export attribute maps are important for KVC.
	/// It will fail silently if you get one of them wrong.
	/// </summary>
	public class WebDavConnectionModel : NSObject
	{
		#region Fields

		/// <summary>
		/// The connection every property delegates to. The native-handle constructor creates a
		/// fresh one, while the other constructor keeps the caller's reference, so writes go
		/// straight to the caller's object. Getters cope with null here, but setters need it to be
		/// non-null.
		/// </summary>
		private WebDavConnection _webDavConnection;

		/// <summary>
		/// Extra keys for which AutomaticallyNotifiesObserversForKey returns false. The method
		/// checks it for null before use, so leaving it unset only skips that extra lookup.
		/// </summary>
		private static readonly string[] AutomaticallyNotifiedKeys;

		#endregion


		#region CocoaProperties

		/// <summary>
		/// Native-handle constructor for instances created from the Objective-C side, for example
		/// by a binding or a nib.
		/// </summary>
		public WebDavConnectionModel(IntPtr handle) : base(handle)
		{
			// Without this default object, every setter on a natively created instance would fail
			// on a null connection.
			_webDavConnection = new WebDavConnection();
		}

		/// <summary>
		/// Wraps an existing connection without copying it. Passing null leaves the getters
		/// returning false, 0 or null, and any setter would then throw NullReferenceException.
		/// </summary>
		public WebDavConnectionModel(WebDavConnection webDavConnection)
		{
			_webDavConnection = webDavConnection;
		}

		/// <summary>
		/// Raised after each real change with the C# property name, such as "Host". This is
		/// separate from the KVO notifications, which use the exported key, such as "host". The
		/// enum-backed setters never raise it.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The null-conditional invoke reads the delegate once, so a change with no subscribers
			// does nothing and never calls through a null delegate.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Cocoa calls this per key to decide whether to send KVO notifications around setter calls
		/// by itself. Returning false leaves only the manual WillChangeValue and DidChangeValue
		/// calls in the setters, so observers hear of each real change once and of no change when a
		/// setter finds an equal value.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Checked first, so a key in the optional array returns false even if the switch below
			// does not list it.
			if (AutomaticallyNotifiedKeys != null && AutomaticallyNotifiedKeys.Contains(key))
			{
				return false;
			}

			// Each case label must match an Export name exactly. A misspelled or missing key falls
			// through to true, which leaves Cocoa's automatic notification on for that key.
			switch (key)
			{
				case "allowCopy":
				case "alwaysAskForPassword":
				case "anonymous":
				case "certificatePath":
				case "clearCommandChannel":
				case "commandReplyLogEnabled":
				case "directory":
				case "homeDirectory":
				case "host":
				case "localPath":
				case "logPath":
				case "logToFile":
				case "otherParams":
				case "password":
				case "port":
				case "privateKeyData":
				case "privateKeyFileName":
				case "privateKeyOverridePassword":
				case "privateKeyOverrideUsername":
				case "privateKeyPassPhrase":
				case "privateKeyPromptForPassPhrase":
				case "privateKeyUsernameOverride":
				case "proxyBypassOnLocal":
				case "proxyDomain":
				case "proxyHost":
				case "proxyPassword":
				case "proxyPort":
				case "proxyUserName":
				case "safePassword":
				case "safePrivateKeyData":
				case "safePrivateKeyOverridePassword":
				case "safePrivateKeyPassPhrase":
				case "safeProxyPassword":
				case "safeSshPassword":
				case "secureTransfers":
				case "showFilesInTreeView":
				case "showLocalFiles":
				case "sshAlgorithmCipherList":
				case "sshAlgorithmHostKeyList":
				case "sshAlgorithmKexList":
				case "sshAlgorithmMacList":
				case "sshAlwaysAskForPassword":
				case "sshHost":
				case "sshPassword":
				case "sshPort":
				case "sshUserName":
				case "useProxy":
				case "userName":
				case "useSshAuthenticationAgent":
				case "useSsl":
				case "useWebDavOverSsh":
				case "verboseLevel":
					return false;
			}

			// The default for every unlisted key, such as privateKeyType, proxyType and the two
			// option arrays.
			return true;
		}

		[Export("allowCopy")]
		public bool AllowCopy
		{
			get
			{
				// Bool getters return false when no connection is wrapped, so a binding that reads
				// before setup gets a value instead of an exception.
				return _webDavConnection?.AllowCopy ?? false;
			}
			set
			{
				// This equality test stops redundant notifications: setting AllowCopy to true
				// twice notifies only on the first call.
				if (_webDavConnection.AllowCopy != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it,
					// because KVO records the old value in the first call and the new value in the
					// second. Both key strings must equal the Export name.
					WillChangeValue("allowCopy");
					_webDavConnection.AllowCopy = value;
					DidChangeValue("allowCopy");
					// The .NET event comes last and uses the PascalCase property name, not the KVC
					// key.
					OnPropertyChanged("AllowCopy");
				}
			}
		}

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get
			{
				return _webDavConnection?.AlwaysAskForPassword ?? false;
			}
			set
			{
				if (_webDavConnection.AlwaysAskForPassword != value)
				{
					WillChangeValue("alwaysAskForPassword");
					_webDavConnection.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}

		[Export("anonymous")]
		public bool Anonymous
		{
			get
			{
				return _webDavConnection?.Anonymous ?? false;
			}
			set
			{
				if (_webDavConnection.Anonymous != value)
				{
					WillChangeValue("anonymous");
					_webDavConnection.Anonymous = value;
					DidChangeValue("anonymous");
					OnPropertyChanged("Anonymous");
				}
			}
		}

		[Export("certificatePath")]
		public string CertificatePath
		{
			get
			{
				// String getters have three outcomes: null when no connection is wrapped, an empty
				// string when the stored value is null, and otherwise the stored value.
				return _webDavConnection == null ? null : _webDavConnection.CertificatePath ?? string.Empty;
			}
			set
			{
				// The comparison uses the raw stored value, not the getter's result. With
				// CertificatePath null, assigning "" counts as a change (null != "") and stores
				// "", while assigning null again does nothing.
				if (_webDavConnection.CertificatePath != value)
				{
					WillChangeValue("certificatePath");
					_webDavConnection.CertificatePath = value;
					DidChangeValue("certificatePath");
					OnPropertyChanged("CertificatePath");
				}
			}
		}

		[Export("clearCommandChannel")]
		public bool ClearCommandChannel
		{
			get
			{
				return _webDavConnection?.ClearCommandChannel ?? false;
			}
			set
			{
				if (_webDavConnection.ClearCommandChannel != value)
				{
					WillChangeValue("clearCommandChannel");
					_webDavConnection.ClearCommandChannel = value;
					DidChangeValue("clearCommandChannel");
					OnPropertyChanged("ClearCommandChannel");
				}
			}
		}

		[Export("commandReplyLogEnabled")]
		public bool CommandReplyLogEnabled
		{
			get
			{
				return _webDavConnection?.CommandReplyLogEnabled ?? false;
			}
			set
			{
				if (_webDavConnection.CommandReplyLogEnabled != value)
				{
					WillChangeValue("commandReplyLogEnabled");
					_webDavConnection.CommandReplyLogEnabled = value;
					DidChangeValue("commandReplyLogEnabled");
					OnPropertyChanged("CommandReplyLogEnabled");
				}
			}
		}

		[Export("directory")]
		public string Directory
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.Directory ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.Directory != value)
				{
					WillChangeValue("directory");
					_webDavConnection.Directory = value;
					DidChangeValue("directory");
					OnPropertyChanged("Directory");
				}
			}
		}

		[Export("homeDirectory")]
		public string HomeDirectory
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.HomeDirectory ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.HomeDirectory != value)
				{
					WillChangeValue("homeDirectory");
					_webDavConnection.HomeDirectory = value;
					DidChangeValue("homeDirectory");
					OnPropertyChanged("HomeDirectory");
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.Host ?? string.Empty;
			}
			set
			{
				// String != is an ordinal, case-sensitive comparison, so changing "Server" to
				// "server" is a real change and notifies.
				if (_webDavConnection.Host != value)
				{
					WillChangeValue("host");
					_webDavConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("localPath")]
		public string LocalPath
		{
			get
			{
				// The path is stored as given; this model neither checks that it exists nor
				// normalizes it.
				return _webDavConnection == null ? null : _webDavConnection.LocalPath ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.LocalPath != value)
				{
					WillChangeValue("localPath");
					_webDavConnection.LocalPath = value;
					DidChangeValue("localPath");
					OnPropertyChanged("LocalPath");
				}
			}
		}

		[Export("logPath")]
		public string LogPath
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.LogPath ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.LogPath != value)
				{
					WillChangeValue("logPath");
					_webDavConnection.LogPath = value;
					DidChangeValue("logPath");
					OnPropertyChanged("LogPath");
				}
			}
		}

		[Export("logToFile")]
		public bool LogToFile
		{
			get
			{
				return _webDavConnection?.LogToFile ?? false;
			}
			set
			{
				if (_webDavConnection.LogToFile != value)
				{
					WillChangeValue("logToFile");
					_webDavConnection.LogToFile = value;
					DidChangeValue("logToFile");
					OnPropertyChanged("LogToFile");
				}
			}
		}

		[Export("otherParams")]
		public string OtherParams
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.OtherParams ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.OtherParams != value)
				{
					WillChangeValue("otherParams");
					_webDavConnection.OtherParams = value;
					DidChangeValue("otherParams");
					OnPropertyChanged("OtherParams");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				// Returned exactly as stored. This model does not mask or transform Password,
				// PrivateKeyData or the Safe strings.
				return _webDavConnection == null ? null : _webDavConnection.Password ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.Password != value)
				{
					WillChangeValue("password");
					_webDavConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("port")]
		public int Port
		{
			get
			{
				// Int getters fall back to 0 when no connection is wrapped. The setter passes any
				// int, negative or very large, to the connection with no range check in this
				// model.
				return _webDavConnection?.Port ?? 0;
			}
			set
			{
				if (_webDavConnection.Port != value)
				{
					WillChangeValue("port");
					_webDavConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
				}
			}
		}

		[Export("privateKeyData")]
		public string PrivateKeyData
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyData ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyData != value)
				{
					WillChangeValue("privateKeyData");
					_webDavConnection.PrivateKeyData = value;
					DidChangeValue("privateKeyData");
					OnPropertyChanged("PrivateKeyData");
				}
			}
		}

		[Export("privateKeyFileName")]
		public string PrivateKeyFileName
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyFileName ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyFileName != value)
				{
					WillChangeValue("privateKeyFileName");
					_webDavConnection.PrivateKeyFileName = value;
					DidChangeValue("privateKeyFileName");
					OnPropertyChanged("PrivateKeyFileName");
				}
			}
		}

		[Export("privateKeyOverridePassword")]
		public string PrivateKeyOverridePassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyOverridePassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyOverridePassword != value)
				{
					WillChangeValue("privateKeyOverridePassword");
					_webDavConnection.PrivateKeyOverridePassword = value;
					DidChangeValue("privateKeyOverridePassword");
					OnPropertyChanged("PrivateKeyOverridePassword");
				}
			}
		}

		[Export("privateKeyOverrideUsername")]
		public string PrivateKeyOverrideUsername
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyOverrideUsername ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyOverrideUsername != value)
				{
					WillChangeValue("privateKeyOverrideUsername");
					_webDavConnection.PrivateKeyOverrideUsername = value;
					DidChangeValue("privateKeyOverrideUsername");
					OnPropertyChanged("PrivateKeyOverrideUsername");
				}
			}
		}

		[Export("privateKeyPassPhrase")]
		public string PrivateKeyPassPhrase
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyPassPhrase != value)
				{
					WillChangeValue("privateKeyPassPhrase");
					_webDavConnection.PrivateKeyPassPhrase = value;
					DidChangeValue("privateKeyPassPhrase");
					OnPropertyChanged("PrivateKeyPassPhrase");
				}
			}
		}

		[Export("privateKeyPromptForPassPhrase")]
		public bool PrivateKeyPromptForPassPhrase
		{
			get
			{
				return _webDavConnection?.PrivateKeyPromptForPassPhrase ?? false;
			}
			set
			{
				if (_webDavConnection.PrivateKeyPromptForPassPhrase != value)
				{
					WillChangeValue("privateKeyPromptForPassPhrase");
					_webDavConnection.PrivateKeyPromptForPassPhrase = value;
					DidChangeValue("privateKeyPromptForPassPhrase");
					OnPropertyChanged("PrivateKeyPromptForPassPhrase");
				}
			}
		}

		[Export("privateKeyUsernameOverride")]
		public string PrivateKeyUsernameOverride
		{
			get
			{
				// This key and its storage are separate from PrivateKeyOverrideUsername above, so
				// changing one never notifies observers of the other.
				return _webDavConnection == null ? null : _webDavConnection.PrivateKeyUsernameOverride ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.PrivateKeyUsernameOverride != value)
				{
					WillChangeValue("privateKeyUsernameOverride");
					_webDavConnection.PrivateKeyUsernameOverride = value;
					DidChangeValue("privateKeyUsernameOverride");
					OnPropertyChanged("PrivateKeyUsernameOverride");
				}
			}
		}

		[Export("proxyBypassOnLocal")]
		public bool ProxyBypassOnLocal
		{
			get
			{
				return _webDavConnection?.ProxyBypassOnLocal ?? false;
			}
			set
			{
				if (_webDavConnection.ProxyBypassOnLocal != value)
				{
					WillChangeValue("proxyBypassOnLocal");
					_webDavConnection.ProxyBypassOnLocal = value;
					DidChangeValue("proxyBypassOnLocal");
					OnPropertyChanged("ProxyBypassOnLocal");
				}
			}
		}

		[Export("proxyDomain")]
		public string ProxyDomain
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.ProxyDomain ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.ProxyDomain != value)
				{
					WillChangeValue("proxyDomain");
					_webDavConnection.ProxyDomain = value;
					DidChangeValue("proxyDomain");
					OnPropertyChanged("ProxyDomain");
				}
			}
		}

		[Export("proxyHost")]
		public string ProxyHost
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.ProxyHost ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.ProxyHost != value)
				{
					WillChangeValue("proxyHost");
					_webDavConnection.ProxyHost = value;
					DidChangeValue("proxyHost");
					OnPropertyChanged("ProxyHost");
				}
			}
		}

		[Export("proxyPassword")]
		public string ProxyPassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.ProxyPassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.ProxyPassword != value)
				{
					WillChangeValue("proxyPassword");
					_webDavConnection.ProxyPassword = value;
					DidChangeValue("proxyPassword");
					OnPropertyChanged("ProxyPassword");
				}
			}
		}

		[Export("proxyPort")]
		public int ProxyPort
		{
			get
			{
				return _webDavConnection?.ProxyPort ?? 0;
			}
			set
			{
				if (_webDavConnection.ProxyPort != value)
				{
					WillChangeValue("proxyPort");
					_webDavConnection.ProxyPort = value;
					DidChangeValue("proxyPort");
					OnPropertyChanged("ProxyPort");
				}
			}
		}

		[Export("proxyUserName")]
		public string ProxyUserName
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.ProxyUserName ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.ProxyUserName != value)
				{
					WillChangeValue("proxyUserName");
					_webDavConnection.ProxyUserName = value;
					DidChangeValue("proxyUserName");
					OnPropertyChanged("ProxyUserName");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				// Read and written independently of Password; this model keeps no link between the
				// two values.
				return _webDavConnection == null ? null : _webDavConnection.SafePassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					_webDavConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("safePrivateKeyData")]
		public string SafePrivateKeyData
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SafePrivateKeyData ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafePrivateKeyData != value)
				{
					WillChangeValue("safePrivateKeyData");
					_webDavConnection.SafePrivateKeyData = value;
					DidChangeValue("safePrivateKeyData");
					OnPropertyChanged("SafePrivateKeyData");
				}
			}
		}

		[Export("safePrivateKeyOverridePassword")]
		public string SafePrivateKeyOverridePassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SafePrivateKeyOverridePassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafePrivateKeyOverridePassword != value)
				{
					WillChangeValue("safePrivateKeyOverridePassword");
					_webDavConnection.SafePrivateKeyOverridePassword = value;
					DidChangeValue("safePrivateKeyOverridePassword");
					OnPropertyChanged("SafePrivateKeyOverridePassword");
				}
			}
		}

		[Export("safePrivateKeyPassPhrase")]
		public string SafePrivateKeyPassPhrase
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SafePrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafePrivateKeyPassPhrase != value)
				{
					WillChangeValue("safePrivateKeyPassPhrase");
					_webDavConnection.SafePrivateKeyPassPhrase = value;
					DidChangeValue("safePrivateKeyPassPhrase");
					OnPropertyChanged("SafePrivateKeyPassPhrase");
				}
			}
		}

		[Export("safeProxyPassword")]
		public string SafeProxyPassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SafeProxyPassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafeProxyPassword != value)
				{
					WillChangeValue("safeProxyPassword");
					_webDavConnection.SafeProxyPassword = value;
					DidChangeValue("safeProxyPassword");
					OnPropertyChanged("SafeProxyPassword");
				}
			}
		}

		[Export("safeSshPassword")]
		public string SafeSshPassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SafeSshPassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SafeSshPassword != value)
				{
					WillChangeValue("safeSshPassword");
					_webDavConnection.SafeSshPassword = value;
					DidChangeValue("safeSshPassword");
					OnPropertyChanged("SafeSshPassword");
				}
			}
		}

		[Export("secureTransfers")]
		public bool SecureTransfers
		{
			get
			{
				return _webDavConnection?.SecureTransfers ?? false;
			}
			set
			{
				if (_webDavConnection.SecureTransfers != value)
				{
					WillChangeValue("secureTransfers");
					_webDavConnection.SecureTransfers = value;
					DidChangeValue("secureTransfers");
					OnPropertyChanged("SecureTransfers");
				}
			}
		}

		[Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView
		{
			get
			{
				return _webDavConnection?.ShowFilesInTreeView ?? false;
			}
			set
			{
				if (_webDavConnection.ShowFilesInTreeView != value)
				{
					WillChangeValue("showFilesInTreeView");
					_webDavConnection.ShowFilesInTreeView = value;
					DidChangeValue("showFilesInTreeView");
					OnPropertyChanged("ShowFilesInTreeView");
				}
			}
		}

		[Export("showLocalFiles")]
		public bool ShowLocalFiles
		{
			get
			{
				return _webDavConnection?.ShowLocalFiles ?? false;
			}
			set
			{
				if (_webDavConnection.ShowLocalFiles != value)
				{
					WillChangeValue("showLocalFiles");
					_webDavConnection.ShowLocalFiles = value;
					DidChangeValue("showLocalFiles");
					OnPropertyChanged("ShowLocalFiles");
				}
			}
		}

		[Export("sshAlgorithmCipherList")]
		public string SshAlgorithmCipherList
		{
			get
			{
				// The list is held as one opaque string, which this model neither splits nor
				// validates.
				return _webDavConnection == null ? null : _webDavConnection.SshAlgorithmCipherList ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshAlgorithmCipherList != value)
				{
					WillChangeValue("sshAlgorithmCipherList");
					_webDavConnection.SshAlgorithmCipherList = value;
					DidChangeValue("sshAlgorithmCipherList");
					OnPropertyChanged("SshAlgorithmCipherList");
				}
			}
		}

		[Export("sshAlgorithmHostKeyList")]
		public string SshAlgorithmHostKeyList
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SshAlgorithmHostKeyList ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshAlgorithmHostKeyList != value)
				{
					WillChangeValue("sshAlgorithmHostKeyList");
					_webDavConnection.SshAlgorithmHostKeyList = value;
					DidChangeValue("sshAlgorithmHostKeyList");
					OnPropertyChanged("SshAlgorithmHostKeyList");
				}
			}
		}

		[Export("sshAlgorithmKexList")]
		public string SshAlgorithmKexList
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SshAlgorithmKexList ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshAlgorithmKexList != value)
				{
					WillChangeValue("sshAlgorithmKexList");
					_webDavConnection.SshAlgorithmKexList = value;
					DidChangeValue("sshAlgorithmKexList");
					OnPropertyChanged("SshAlgorithmKexList");
				}
			}
		}

		[Export("sshAlgorithmMacList")]
		public string SshAlgorithmMacList
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SshAlgorithmMacList ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshAlgorithmMacList != value)
				{
					WillChangeValue("sshAlgorithmMacList");
					_webDavConnection.SshAlgorithmMacList = value;
					DidChangeValue("sshAlgorithmMacList");
					OnPropertyChanged("SshAlgorithmMacList");
				}
			}
		}

		[Export("sshAlwaysAskForPassword")]
		public bool SshAlwaysAskForPassword
		{
			get
			{
				return _webDavConnection?.SshAlwaysAskForPassword ?? false;
			}
			set
			{
				if (_webDavConnection.SshAlwaysAskForPassword != value)
				{
					WillChangeValue("sshAlwaysAskForPassword");
					_webDavConnection.SshAlwaysAskForPassword = value;
					DidChangeValue("sshAlwaysAskForPassword");
					OnPropertyChanged("SshAlwaysAskForPassword");
				}
			}
		}

		[Export("sshHost")]
		public string SshHost
		{
			get
			{
				// Independent of Host: setting either one never updates or notifies the other.
				return _webDavConnection == null ? null : _webDavConnection.SshHost ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshHost != value)
				{
					WillChangeValue("sshHost");
					_webDavConnection.SshHost = value;
					DidChangeValue("sshHost");
					OnPropertyChanged("SshHost");
				}
			}
		}

		[Export("sshPassword")]
		public string SshPassword
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SshPassword ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshPassword != value)
				{
					WillChangeValue("sshPassword");
					_webDavConnection.SshPassword = value;
					DidChangeValue("sshPassword");
					OnPropertyChanged("SshPassword");
				}
			}
		}

		[Export("sshPort")]
		public int SshPort
		{
			get
			{
				return _webDavConnection?.SshPort ?? 0;
			}
			set
			{
				if (_webDavConnection.SshPort != value)
				{
					WillChangeValue("sshPort");
					_webDavConnection.SshPort = value;
					DidChangeValue("sshPort");
					OnPropertyChanged("SshPort");
				}
			}
		}

		[Export("sshUserName")]
		public string SshUserName
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.SshUserName ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.SshUserName != value)
				{
					WillChangeValue("sshUserName");
					_webDavConnection.SshUserName = value;
					DidChangeValue("sshUserName");
					OnPropertyChanged("SshUserName");
				}
			}
		}

		[Export("useProxy")]
		public bool UseProxy
		{
			get
			{
				return _webDavConnection?.UseProxy ?? false;
			}
			set
			{
				if (_webDavConnection.UseProxy != value)
				{
					WillChangeValue("useProxy");
					_webDavConnection.UseProxy = value;
					DidChangeValue("useProxy");
					OnPropertyChanged("UseProxy");
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				return _webDavConnection == null ? null : _webDavConnection.UserName ?? string.Empty;
			}
			set
			{
				if (_webDavConnection.UserName != value)
				{
					WillChangeValue("userName");
					_webDavConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}

		[Export("useSshAuthenticationAgent")]
		public bool UseSshAuthenticationAgent
		{
			get
			{
				return _webDavConnection?.UseSshAuthenticationAgent ?? false;
			}
			set
			{
				if (_webDavConnection.UseSshAuthenticationAgent != value)
				{
					WillChangeValue("useSshAuthenticationAgent");
					_webDavConnection.UseSshAuthenticationAgent = value;
					DidChangeValue("useSshAuthenticationAgent");
					OnPropertyChanged("UseSshAuthenticationAgent");
				}
			}
		}

		[Export("useSsl")]
		public bool UseSsl
		{
			get
			{
				return _webDavConnection?.UseSsl ?? false;
			}
			set
			{
				if (_webDavConnection.UseSsl != value)
				{
					WillChangeValue("useSsl");
					_webDavConnection.UseSsl = value;
					DidChangeValue("useSsl");
					OnPropertyChanged("UseSsl");
				}
			}
		}

		[Export("useWebDavOverSsh")]
		public bool UseWebDavOverSsh
		{
			get
			{
				return _webDavConnection?.UseWebDavOverSsh ?? false;
			}
			set
			{
				// Changing this notifies only useWebDavOverSsh. No dependent key, such as sshHost
				// or sshPort, gets a notification from this setter.
				if (_webDavConnection.UseWebDavOverSsh != value)
				{
					WillChangeValue("useWebDavOverSsh");
					_webDavConnection.UseWebDavOverSsh = value;
					DidChangeValue("useWebDavOverSsh");
					OnPropertyChanged("UseWebDavOverSsh");
				}
			}
		}

		[Export("verboseLevel")]
		public int VerboseLevel
		{
			get
			{
				// As with the other int keys, 0 is read both when no connection is wrapped and
				// when 0 is stored, and callers cannot tell the two apart.
				return _webDavConnection?.VerboseLevel ?? 0;
			}
			set
			{
				if (_webDavConnection.VerboseLevel != value)
				{
					WillChangeValue("verboseLevel");
					_webDavConnection.VerboseLevel = value;
					DidChangeValue("verboseLevel");
					OnPropertyChanged("VerboseLevel");
				}
			}
		}

		#endregion

		#region EnumsOptionItems

		/// <summary>
		/// Per-instance caches for the option lists. Each is filled on the first read of its
		/// property and reused once the helper has returned a non-null array.
		/// </summary>
		private NSArray _availablePrivateKeyTypes;
		private NSArray _availableProxyTypes;

		[Export("availablePrivateKeyTypes")]
		public NSArray AvailablePrivateKeyTypes
		{
			get
			{
				if (_availablePrivateKeyTypes == null)
				{
					// The content and order of the items come from UIHelper.GetEnumValues; this
					// class only caches the result.
					_availablePrivateKeyTypes = UIHelper.GetEnumValues<PrivateKeyType>();
				}

				return _availablePrivateKeyTypes;
			}
		}

		[Export("availableProxyTypes")]
		public NSArray AvailableProxyTypes
		{
			get
			{
				if (_availableProxyTypes == null)
				{
					// Built the same way for ProxyTunnelType and held in its own cache,
					// independent of the private key list.
					_availableProxyTypes = UIHelper.GetEnumValues<ProxyTunnelType>();
				}

				return _availableProxyTypes;
			}
		}

		#endregion

		#region EnumsValue

		/// <summary>
		/// A write-only key whose C# name, PrivateKeyTypeValue, differs from the Cocoa key
		/// "privateKeyType", so bindings must use the exported key. It has no getter and raises no
		/// PropertyChanged event.
		/// </summary>
		[Export("privateKeyType")]
		public EnumValueModel PrivateKeyTypeValue
		{
			set
			{
				// This setter has no equality check, unlike the scalar setters, so observers are
				// notified even when the same option is chosen again.
				WillChangeValue("privateKeyType");

				// A null item and an int that names no PrivateKeyType member both reset the type
				// to default(PrivateKeyType), which is the value 0. For example, value.Value = 999
				// stores that default rather than an undefined enum value.
				if (value != null 
					&& Enum.IsDefined(typeof(PrivateKeyType), value.Value))
				{
					_webDavConnection.PrivateKeyType = (PrivateKeyType)value.Value;
				}
				else
				{
					_webDavConnection.PrivateKeyType = default(PrivateKeyType);
				}

				DidChangeValue("privateKeyType");
			}
		}

		/// <summary>
		/// Same contract as privateKeyType, with the test inverted so that the invalid case comes
		/// first. Here the C# name and the KVC key agree.
		/// </summary>
		[Export("proxyType")]
		public EnumValueModel ProxyType
		{
			set
			{
				WillChangeValue("proxyType");

				// Because || short-circuits, value.Value is never read when value is null, so a
				// null item resets to the default instead of throwing.
				if (value == null || !Enum.IsDefined(typeof(ProxyTunnelType), value.Value))
				{
					_webDavConnection.ProxyType = default(ProxyTunnelType);
				}
				else
				{
					_webDavConnection.ProxyType = (ProxyTunnelType)value.Value;
				}

				DidChangeValue("proxyType");
			}
		}

		#endregion

		#region IsSelectedProperties

		/// <summary>
		/// Checks whether an option item matches the stored PrivateKeyType by comparing its Value
		/// with the enum's int value. enumValue must not be null. After an invalid assignment has
		/// reset the type, the item whose Value is 0 is the one that matches.
		/// </summary>
		private bool _isSelectedPrivateKeyType(EnumValueModel enumValue)
		{
			return enumValue.Value == (int)_webDavConnection.PrivateKeyType;
		}

		/// <summary>
		/// The same comparison for ProxyType. Both helpers read the live connection, so they also
		/// reflect writes made directly to the wrapped object outside this model.
		/// </summary>
		private bool _isSelectedProxyType(EnumValueModel enumValue)
		{
			return enumValue.Value == (int)_webDavConnection.ProxyType;

		}

		#endregion
	}
}
