/*
 * Exposes connection settings of the object held in cd6640f1485045441103803d73dbb1d19 as
 * Objective-C visible properties, so Cocoa bindings and key-value observing can read and edit
 * them: SSH gateway host, credentials and keys, plus keepalive, agent, username, window title,
 * SFTP, smartcard, X11 forwarding and verbosity. The properties hold no values of their own; every
 * one reads and writes through that shared field. Getters fall back to null, 0 or false when the
 * field is null, and turn a stored null string into an empty string. Setters write only when the
 * value differs, bracketing the write with WillChangeValue and DidChangeValue under the exported
 * key, then calling OnPropertyChanged with the C# property name, so both Cocoa observers and .NET
 * listeners hear each change.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionMacModel : NSObject
	{
		/// <summary>
		/// The Export name is the key that bindings and observers use, and each notification below
		/// repeats it exactly. If one string is renamed without the others, observers of that key
		/// stop being told about changes.
		/// </summary>
		[Export ("sSHGatewayHost")]
		public string SSHGatewayHost {
			// The ?? binds tighter than ?:, so this reads as field == null ? null : (Host ?? "").
			// A null result therefore means there is no backing object at all, while an empty
			// string means the object exists but holds no host.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayHost ?? string.Empty ; }
			set {
				// Unlike the getter, the setter reads the backing object with no null check, so
				// assigning requires the field to be set. The comparison uses string value
				// equality. A stored null compared with "" counts as a change even though the
				// getter already showed "", so the empty string is stored and notifications still
				// fire.
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayHost != value)
				{
					// WillChangeValue must run before the assignment and DidChangeValue after it.
					// Key-value observing reads the old value between the two calls, so reordering
					// them would report wrong old or new values to observers.
					this.WillChangeValue("sSHGatewayHost");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayHost = value;
					this.DidChangeValue("sSHGatewayHost");
					// OnPropertyChanged is raised after the Cocoa notifications and uses the C#
					// name (SSHGatewayHost), not the lower-camel Export key (sSHGatewayHost).
					// Cocoa observers and .NET listeners therefore subscribe under different
					// names.
					OnPropertyChanged(nameof(SSHGatewayHost));
				}
			}
		}
			
		[Export ("sSHGatewayPassword")]
		public string SSHGatewayPassword {
			// Follows the same null-versus-empty rule as the host. The password string is returned
			// as stored, without any transformation here.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPassword ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPassword != value)
				{
					this.WillChangeValue("sSHGatewayPassword");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPassword = value;
					this.DidChangeValue("sSHGatewayPassword");
					OnPropertyChanged(nameof(SSHGatewayPassword));
				}
			}
		}
			
		[Export ("sSHGatewayPort")]
		public int SSHGatewayPort {
			// For int properties, a missing backing object yields 0, which cannot be told apart
			// from a stored port of 0.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? 0 : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPort; }
			set {
				// Ints compare by value, so assigning the current port again raises no
				// notification. Any int value, including a negative one, is stored as given.
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPort != value)
				{
					this.WillChangeValue("sSHGatewayPort");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPort = value;
					this.DidChangeValue("sSHGatewayPort");
					OnPropertyChanged(nameof(SSHGatewayPort));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateKeyConnectionID")]
		public string SSHGatewayPrivateKeyConnectionID {
			// Returns "" rather than null when the backing object exists but no connection ID is
			// stored.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyConnectionID ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyConnectionID != value)
				{
					this.WillChangeValue("sSHGatewayPrivateKeyConnectionID");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyConnectionID = value;
					this.DidChangeValue("sSHGatewayPrivateKeyConnectionID");
					OnPropertyChanged(nameof(SSHGatewayPrivateKeyConnectionID));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateKeyData")]
		public string SSHGatewayPrivateKeyData {
			// The key data passes through unchanged as a string. Only null is replaced, with "".
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyData ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyData != value)
				{
					this.WillChangeValue("sSHGatewayPrivateKeyData");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyData = value;
					this.DidChangeValue("sSHGatewayPrivateKeyData");
					OnPropertyChanged(nameof(SSHGatewayPrivateKeyData));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateKeyFileName")]
		public string SSHGatewayPrivateKeyFileName {
			// As with the other strings, the empty-string fallback applies only when the backing
			// object is present.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyFileName ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyFileName != value)
				{
					this.WillChangeValue("sSHGatewayPrivateKeyFileName");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyFileName = value;
					this.DidChangeValue("sSHGatewayPrivateKeyFileName");
					OnPropertyChanged(nameof(SSHGatewayPrivateKeyFileName));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateKeyPassPhrase")]
		public string SSHGatewayPrivateKeyPassPhrase {
			// The pass phrase follows the shared string pattern. A null stored value reads back as
			// "".
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPassPhrase ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPassPhrase != value)
				{
					this.WillChangeValue("sSHGatewayPrivateKeyPassPhrase");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPassPhrase = value;
					this.DidChangeValue("sSHGatewayPrivateKeyPassPhrase");
					OnPropertyChanged(nameof(SSHGatewayPrivateKeyPassPhrase));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateKeyPromptForPassPhrase")]
		public bool SSHGatewayPrivateKeyPromptForPassPhrase {
			// For bool properties, a missing backing object reads as false, the same as an
			// explicit false.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPromptForPassPhrase; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPromptForPassPhrase != value)
				{
					this.WillChangeValue("sSHGatewayPrivateKeyPromptForPassPhrase");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateKeyPromptForPassPhrase = value;
					this.DidChangeValue("sSHGatewayPrivateKeyPromptForPassPhrase");
					OnPropertyChanged(nameof(SSHGatewayPrivateKeyPromptForPassPhrase));
				}
			}
		}
			
		[Export ("sSHGatewayPrivateVaultString")]
		public string SSHGatewayPrivateVaultString {
			// Follows the same string pattern: null with no backing object, otherwise the stored
			// value or "".
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateVaultString ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateVaultString != value)
				{
					this.WillChangeValue("sSHGatewayPrivateVaultString");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPrivateVaultString = value;
					this.DidChangeValue("sSHGatewayPrivateVaultString");
					OnPropertyChanged(nameof(SSHGatewayPrivateVaultString));
				}
			}
		}
			
		[Export ("sSHGatewayPromptForCredentials")]
		public bool SSHGatewayPromptForCredentials {
			// Returns false with no backing object; otherwise the stored flag, unchanged.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPromptForCredentials; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPromptForCredentials != value)
				{
					this.WillChangeValue("sSHGatewayPromptForCredentials");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPromptForCredentials = value;
					this.DidChangeValue("sSHGatewayPromptForCredentials");
					OnPropertyChanged(nameof(SSHGatewayPromptForCredentials));
				}
			}
		}
			
		[Export ("sSHGatewayPublicKeyComment")]
		public string SSHGatewayPublicKeyComment {
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyComment ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyComment != value)
				{
					this.WillChangeValue("sSHGatewayPublicKeyComment");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyComment = value;
					this.DidChangeValue("sSHGatewayPublicKeyComment");
					OnPropertyChanged(nameof(SSHGatewayPublicKeyComment));
				}
			}
		}
			
		[Export ("sSHGatewayPublicKeyValue")]
		public string SSHGatewayPublicKeyValue {
			// The public key value is read through the same null-to-empty fallback as the other
			// gateway strings.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyValue ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyValue != value)
				{
					this.WillChangeValue("sSHGatewayPublicKeyValue");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayPublicKeyValue = value;
					this.DidChangeValue("sSHGatewayPublicKeyValue");
					OnPropertyChanged(nameof(SSHGatewayPublicKeyValue));
				}
			}
		}
			
		[Export ("sSHGatewayUsername")]
		public string SSHGatewayUsername {
			// The gateway user name is kept in its own field, separate from Username further down,
			// and each raises its own notifications.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.SSHGatewayUsername ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.SSHGatewayUsername != value)
				{
					this.WillChangeValue("sSHGatewayUsername");
					cd6640f1485045441103803d73dbb1d19.SSHGatewayUsername = value;
					this.DidChangeValue("sSHGatewayUsername");
					OnPropertyChanged(nameof(SSHGatewayUsername));
				}
			}
		}
			
		[Export ("tCPKeepaliveInterval")]
		public int TCPKeepaliveInterval {
			// The keepalive interval reads as 0 both when the backing object is missing and when 0
			// is stored. No unit or range is applied here.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? 0 : this.cd6640f1485045441103803d73dbb1d19.TCPKeepaliveInterval; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.TCPKeepaliveInterval != value)
				{
					this.WillChangeValue("tCPKeepaliveInterval");
					cd6640f1485045441103803d73dbb1d19.TCPKeepaliveInterval = value;
					this.DidChangeValue("tCPKeepaliveInterval");
					OnPropertyChanged(nameof(TCPKeepaliveInterval));
				}
			}
		}
			
		[Export ("tryAgent")]
		public bool TryAgent {
			// Reads false without a backing object.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.TryAgent; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.TryAgent != value)
				{
					this.WillChangeValue("tryAgent");
					cd6640f1485045441103803d73dbb1d19.TryAgent = value;
					this.DidChangeValue("tryAgent");
					OnPropertyChanged(nameof(TryAgent));
				}
			}
		}
			
		[Export ("username")]
		public string Username {
			// This is the connection's own user name, distinct from SSHGatewayUsername. A null
			// stored value reads back as "".
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.Username ?? string.Empty ; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.Username != value)
				{
					this.WillChangeValue("username");
					cd6640f1485045441103803d73dbb1d19.Username = value;
					this.DidChangeValue("username");
					OnPropertyChanged(nameof(Username));
				}
			}
		}
			
		[Export ("useServerWindowTitle")]
		public bool UseServerWindowTitle {
			// Reads false without a backing object. Setting it to its current value does nothing.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.UseServerWindowTitle; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.UseServerWindowTitle != value)
				{
					this.WillChangeValue("useServerWindowTitle");
					cd6640f1485045441103803d73dbb1d19.UseServerWindowTitle = value;
					this.DidChangeValue("useServerWindowTitle");
					OnPropertyChanged(nameof(UseServerWindowTitle));
				}
			}
		}
			
		[Export ("useSftpForFileTransfer")]
		public bool UseSftpForFileTransfer {
			// Same bool pattern; an unchanged value raises no notifications.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.UseSftpForFileTransfer; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.UseSftpForFileTransfer != value)
				{
					this.WillChangeValue("useSftpForFileTransfer");
					cd6640f1485045441103803d73dbb1d19.UseSftpForFileTransfer = value;
					this.DidChangeValue("useSftpForFileTransfer");
					OnPropertyChanged(nameof(UseSftpForFileTransfer));
				}
			}
		}
			
		[Export ("useSmartcard")]
		public bool UseSmartcard {
			// Reads false without a backing object.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.UseSmartcard; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.UseSmartcard != value)
				{
					this.WillChangeValue("useSmartcard");
					cd6640f1485045441103803d73dbb1d19.UseSmartcard = value;
					this.DidChangeValue("useSmartcard");
					OnPropertyChanged(nameof(UseSmartcard));
				}
			}
		}
			
		[Export ("useSSHGateway")]
		public bool UseSSHGateway {
			// Reads false without a backing object. The gateway string and int properties above
			// are stored whatever this flag holds; nothing here links them.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.UseSSHGateway; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.UseSSHGateway != value)
				{
					this.WillChangeValue("useSSHGateway");
					cd6640f1485045441103803d73dbb1d19.UseSSHGateway = value;
					this.DidChangeValue("useSSHGateway");
					OnPropertyChanged(nameof(UseSSHGateway));
				}
			}
		}
			
		[Export ("useX11Forwarding")]
		public bool UseX11Forwarding {
			// Same bool pattern. X11AuthorityFilePath is stored independently of this flag.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? false : this.cd6640f1485045441103803d73dbb1d19.UseX11Forwarding; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.UseX11Forwarding != value)
				{
					this.WillChangeValue("useX11Forwarding");
					cd6640f1485045441103803d73dbb1d19.UseX11Forwarding = value;
					this.DidChangeValue("useX11Forwarding");
					OnPropertyChanged(nameof(UseX11Forwarding));
				}
			}
		}
			
		[Export ("verboseLevel")]
		public int VerboseLevel {
			// Reads 0 without a backing object. The level is passed through as an int with no
			// clamping.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? 0 : this.cd6640f1485045441103803d73dbb1d19.VerboseLevel; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.VerboseLevel != value)
				{
					this.WillChangeValue("verboseLevel");
					cd6640f1485045441103803d73dbb1d19.VerboseLevel = value;
					this.DidChangeValue("verboseLevel");
					OnPropertyChanged(nameof(VerboseLevel));
				}
			}
		}
			
		[Export ("verboseSFTP")]
		public int VerboseSFTP {
			// Independent of VerboseLevel; each has its own key and its own notifications.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? 0 : this.cd6640f1485045441103803d73dbb1d19.VerboseSFTP; }
			set {
				if (cd6640f1485045441103803d73dbb1d19.VerboseSFTP != value)
				{
					this.WillChangeValue("verboseSFTP");
					cd6640f1485045441103803d73dbb1d19.VerboseSFTP = value;
					this.DidChangeValue("verboseSFTP");
					OnPropertyChanged(nameof(VerboseSFTP));
				}
			}
		}
			
		[Export ("x11AuthorityFilePath")]
		public string X11AuthorityFilePath {
			// Returns null only when the backing object is missing, and "" when it exists but the
			// path is unset.
			get { return (this.cd6640f1485045441103803d73dbb1d19 == null) ? null : this.cd6640f1485045441103803d73dbb1d19.X11AuthorityFilePath ?? string.Empty ; }
			set {
				// As in every setter here, a stored null and an assigned "" compare unequal, so
				// this write goes through and notifies even though the getter's result does not
				// change.
				if (cd6640f1485045441103803d73dbb1d19.X11AuthorityFilePath != value)
				{
					this.WillChangeValue("x11AuthorityFilePath");
					cd6640f1485045441103803d73dbb1d19.X11AuthorityFilePath = value;
					this.DidChangeValue("x11AuthorityFilePath");
					OnPropertyChanged(nameof(X11AuthorityFilePath));
				}
			}
		}
	}
}
