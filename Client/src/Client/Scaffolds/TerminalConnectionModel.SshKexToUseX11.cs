/*
 * Exposes SSH, gateway and terminal settings held in the object cd086811d5d8f7c62d7377123c5ff2e40
 * as Cocoa key-value coded properties, so AppKit bindings and .NET listeners can both read and
 * edit them. Each property forwards straight to the same-named member of that object. The two
 * exceptions are AlwaysAskForSSHGatewayPassword and AlwaysAskForSSHGatewayPrivateKey, which alias
 * other flags. Getters return a neutral value when the object is missing, and setters write
 * through only when the value really changes. Each setter that writes raises Cocoa change
 * notifications around the assignment, then a .NET property-changed notification.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel
	{
		/// <summary>
		/// The Export key is the name Cocoa bindings and key paths use, and it must match the
		/// string passed to WillChangeValue and DidChangeValue below. If they differ, observers
		/// bound to the key never hear about changes.
		/// </summary>
		[Export("sshAlgorithmKexList")]
		public string SshAlgorithmKexList
		{
			get
			{
				// A missing backing object yields null, while a missing list yields an empty
				// string, so a caller can tell "no model loaded" apart from "no value set".
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmKexList == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmKexList;
			}
			set
			{
				// The setter dereferences the backing object without a check, so
				// cd086811d5d8f7c62d7377123c5ff2e40 must be assigned before any property here is
				// set. String != compares contents, so assigning an equal string skips every
				// notification.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmKexList != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it.
					// This lets key-value observers capture the old value and then the new one;
					// swapping or dropping either call leaves observers with inconsistent change
					// data.
					WillChangeValue("sshAlgorithmKexList");
					cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmKexList = value;
					DidChangeValue("sshAlgorithmKexList");
					// This second notification uses the C# property name rather than the Export
					// key, so .NET listeners and Cocoa observers each get the name they expect.
					OnPropertyChanged("SshAlgorithmKexList");
				}
			}
		}

		/// <summary>
		/// Same pass-through pattern as the key exchange list, applied to the MAC algorithm list.
		/// </summary>
		[Export("sshAlgorithmMacList")]
		public string SshAlgorithmMacList
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    // For example, if the backing object holds null, a bound text field receives ""
			    // rather than nil.
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmMacList == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmMacList;
			}
			set
			{
				// Because the getter maps a stored null to "", assigning "" here still counts as a
				// change ("" != null). It stores "" and fires all three notifications, even though
				// readers already saw "".
				if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmMacList != value)
				{
					WillChangeValue("sshAlgorithmMacList");
					cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmMacList = value;
					DidChangeValue("sshAlgorithmMacList");
					OnPropertyChanged("SshAlgorithmMacList");
				}
			}
		}

		/// <summary>
		/// Export keys lower only the first character of the C# name.
		/// SSHGatewayCredentialConnectionGroup becomes "sSHGatewayCredentialConnectionGroup",
		/// keeping the rest of the "SSH" prefix in capitals.
		/// </summary>
		[Export("sSHGatewayCredentialConnectionGroup")]
		public string SSHGatewayCredentialConnectionGroup
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionGroup == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionGroup;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionGroup != value)
				{
					WillChangeValue("sSHGatewayCredentialConnectionGroup");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionGroup = value;
					DidChangeValue("sSHGatewayCredentialConnectionGroup");
					OnPropertyChanged("SSHGatewayCredentialConnectionGroup");
				}
			}
		}

		/// <summary>
		/// The value is stored exactly as given, with no format or existence check, and null is
		/// accepted and later read back as "".
		/// </summary>
		[Export("sSHGatewayCredentialConnectionID")]
		public string SSHGatewayCredentialConnectionID
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionID == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionID;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionID != value)
				{
					WillChangeValue("sSHGatewayCredentialConnectionID");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialConnectionID = value;
					DidChangeValue("sSHGatewayCredentialConnectionID");
					OnPropertyChanged("SSHGatewayCredentialConnectionID");
				}
			}
		}

		/// <summary>
		/// Pass-through for the gateway credential's dynamic description, paired with the dynamic
		/// value property below.
		/// </summary>
		[Export("sSHGatewayCredentialDynamicDescription")]
		public string SSHGatewayCredentialDynamicDescription
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicDescription == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicDescription;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicDescription != value)
				{
					WillChangeValue("sSHGatewayCredentialDynamicDescription");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicDescription = value;
					DidChangeValue("sSHGatewayCredentialDynamicDescription");
					OnPropertyChanged("SSHGatewayCredentialDynamicDescription");
				}
			}
		}

		/// <summary>
		/// Same null-to-empty mapping on read and change-only write as the description above.
		/// </summary>
		[Export("sSHGatewayCredentialDynamicValue")]
		public string SSHGatewayCredentialDynamicValue
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicValue == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicValue;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicValue != value)
				{
					WillChangeValue("sSHGatewayCredentialDynamicValue");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayCredentialDynamicValue = value;
					DidChangeValue("sSHGatewayCredentialDynamicValue");
					OnPropertyChanged("SSHGatewayCredentialDynamicValue");
				}
			}
		}

		/// <summary>
		/// The host text is not trimmed or validated here, so whatever the UI binds is written to
		/// the backing object unchanged.
		/// </summary>
		[Export("sSHGatewayHost")]
		public string SSHGatewayHost
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayHost == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayHost;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayHost != value)
				{
					WillChangeValue("sSHGatewayHost");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayHost = value;
					DidChangeValue("sSHGatewayHost");
					OnPropertyChanged("SSHGatewayHost");
				}
			}
		}

		/// <summary>
		/// The getter returns the stored text as is, and "" when none is stored, so bound fields
		/// show an empty password instead of nil.
		/// </summary>
		[Export("sSHGatewayPassword")]
		public string SSHGatewayPassword
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPassword == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPassword;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPassword != value)
				{
					WillChangeValue("sSHGatewayPassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPassword = value;
					DidChangeValue("sSHGatewayPassword");
					OnPropertyChanged("SSHGatewayPassword");
				}
			}
		}

		/// <summary>
		/// Value-typed properties have no empty-string case. The getter only needs the
		/// missing-object guard.
		/// </summary>
		[Export("sSHGatewayPort")]
		public int SSHGatewayPort
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// Zero here is indistinguishable from a stored port of 0, so callers cannot
					// use this value alone to tell a missing model from an unset port.
					return 0;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPort;
			}
			set
			{
				// No range check is made, so any int, for example -1 or 70000, is stored and
				// announced.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPort != value)
				{
					WillChangeValue("sSHGatewayPort");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPort = value;
					DidChangeValue("sSHGatewayPort");
					OnPropertyChanged("SSHGatewayPort");
				}
			}
		}

		/// <summary>
		/// Follows the shared string pattern; setting null stores null, which the getter then
		/// reports as "".
		/// </summary>
		[Export("sSHGatewayPrivateKeyConnectionID")]
		public string SSHGatewayPrivateKeyConnectionID
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyConnectionID == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyConnectionID;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyConnectionID != value)
				{
					WillChangeValue("sSHGatewayPrivateKeyConnectionID");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyConnectionID = value;
					DidChangeValue("sSHGatewayPrivateKeyConnectionID");
					OnPropertyChanged("SSHGatewayPrivateKeyConnectionID");
				}
			}
		}

		/// <summary>
		/// The key data passes through unchanged in both directions, with only the null-to-empty
		/// mapping on read.
		/// </summary>
		[Export("sSHGatewayPrivateKeyData")]
		public string SSHGatewayPrivateKeyData
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyData == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyData;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyData != value)
				{
					WillChangeValue("sSHGatewayPrivateKeyData");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyData = value;
					DidChangeValue("sSHGatewayPrivateKeyData");
					OnPropertyChanged("SSHGatewayPrivateKeyData");
				}
			}
		}

		/// <summary>
		/// The file name is stored as given; nothing here checks that the file exists.
		/// </summary>
		[Export("sSHGatewayPrivateKeyFileName")]
		public string SSHGatewayPrivateKeyFileName
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyFileName == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyFileName;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyFileName != value)
				{
					WillChangeValue("sSHGatewayPrivateKeyFileName");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyFileName = value;
					DidChangeValue("sSHGatewayPrivateKeyFileName");
					OnPropertyChanged("SSHGatewayPrivateKeyFileName");
				}
			}
		}

		/// <summary>
		/// Same write-on-change rule: reassigning the current pass phrase raises no notifications.
		/// </summary>
		[Export("sSHGatewayPrivateKeyPassPhrase")]
		public string SSHGatewayPrivateKeyPassPhrase
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPassPhrase == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPassPhrase;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPassPhrase != value)
				{
					WillChangeValue("sSHGatewayPrivateKeyPassPhrase");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPassPhrase = value;
					DidChangeValue("sSHGatewayPrivateKeyPassPhrase");
					OnPropertyChanged("SSHGatewayPrivateKeyPassPhrase");
				}
			}
		}

		/// <summary>
		/// This flag is also read and written through AlwaysAskForSSHGatewayPrivateKey, so both
		/// properties always report the same value.
		/// </summary>
		[Export("sSHGatewayPrivateKeyPromptForPassPhrase")]
		public bool SSHGatewayPrivateKeyPromptForPassPhrase
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// A missing backing object reads as false, the same as an explicit false.
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase != value)
				{
					WillChangeValue("sSHGatewayPrivateKeyPromptForPassPhrase");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase = value;
					DidChangeValue("sSHGatewayPrivateKeyPromptForPassPhrase");
					OnPropertyChanged("SSHGatewayPrivateKeyPromptForPassPhrase");
				}
			}
		}

		[Export("sSHGatewayPrivateVaultString")]
		public string SSHGatewayPrivateVaultString
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateVaultString == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateVaultString;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateVaultString != value)
				{
					WillChangeValue("sSHGatewayPrivateVaultString");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateVaultString = value;
					DidChangeValue("sSHGatewayPrivateVaultString");
					OnPropertyChanged("SSHGatewayPrivateVaultString");
				}
			}
		}

		/// <summary>
		/// Shares its stored flag with AlwaysAskForSSHGatewayPassword further down.
		/// </summary>
		[Export("sSHGatewayPromptForCredentials")]
		public bool SSHGatewayPromptForCredentials
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials != value)
				{
					WillChangeValue("sSHGatewayPromptForCredentials");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials = value;
					DidChangeValue("sSHGatewayPromptForCredentials");
					OnPropertyChanged("SSHGatewayPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// An alias with no storage of its own: it reads and writes SSHGatewayPromptForCredentials.
		/// Its Export key keeps a capital first letter, unlike the other keys here, so bindings
		/// must use "AlwaysAskForSSHGatewayPassword" exactly.
		/// </summary>
		[Export("AlwaysAskForSSHGatewayPassword")]
		public bool AlwaysAskForSSHGatewayPassword
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials;
			}
			set
			{
				// The comparison is against the shared flag, so if SSHGatewayPromptForCredentials
				// already equals the value, nothing is written or announced.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials != value)
				{
					WillChangeValue("AlwaysAskForSSHGatewayPassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPromptForCredentials = value;
					DidChangeValue("AlwaysAskForSSHGatewayPassword");
					OnPropertyChanged("SSHGatewayPromptForCredentials");
				}
			}
		}

		/// <summary>
		/// An alias for SSHGatewayPrivateKeyPromptForPassPhrase, with the same capital-letter
		/// Export key style as the password alias above.
		/// </summary>
		[Export("AlwaysAskForSSHGatewayPrivateKey")]
		public bool AlwaysAskForSSHGatewayPrivateKey
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase != value)
				{
					WillChangeValue("AlwaysAskForSSHGatewayPrivateKey");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPrivateKeyPromptForPassPhrase = value;
					DidChangeValue("AlwaysAskForSSHGatewayPrivateKey");
					OnPropertyChanged("SSHGatewayPrivateKeyPromptForPassPhrase");
				}
			}
		}

		/// <summary>
		/// Plain string pass-through using the shared null guard and change check.
		/// </summary>
		[Export("sSHGatewayPublicKeyComment")]
		public string SSHGatewayPublicKeyComment
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyComment == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyComment;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyComment != value)
				{
					WillChangeValue("sSHGatewayPublicKeyComment");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyComment = value;
					DidChangeValue("sSHGatewayPublicKeyComment");
					OnPropertyChanged("SSHGatewayPublicKeyComment");
				}
			}
		}

		/// <summary>
		/// The public key text is neither derived from nor checked against the private key
		/// properties; each is stored independently.
		/// </summary>
		[Export("sSHGatewayPublicKeyValue")]
		public string SSHGatewayPublicKeyValue
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyValue == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyValue;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyValue != value)
				{
					WillChangeValue("sSHGatewayPublicKeyValue");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayPublicKeyValue = value;
					DidChangeValue("sSHGatewayPublicKeyValue");
					OnPropertyChanged("SSHGatewayPublicKeyValue");
				}
			}
		}

		/// <summary>
		/// A separate member from Username below, so the gateway login and the main login can
		/// differ.
		/// </summary>
		[Export("sSHGatewayUsername")]
		public string SSHGatewayUsername
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayUsername == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayUsername;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayUsername != value)
				{
					WillChangeValue("sSHGatewayUsername");
					cd086811d5d8f7c62d7377123c5ff2e40.SSHGatewayUsername = value;
					DidChangeValue("sSHGatewayUsername");
					OnPropertyChanged("SSHGatewayUsername");
				}
			}
		}

		/// <summary>
		/// An int with the same 0-on-missing-model rule as the gateway port. The setter accepts any
		/// value, including negatives.
		/// </summary>
		[Export("tCPKeepaliveInterval")]
		public int TCPKeepaliveInterval
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return 0;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.TCPKeepaliveInterval;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.TCPKeepaliveInterval != value)
				{
					WillChangeValue("tCPKeepaliveInterval");
					cd086811d5d8f7c62d7377123c5ff2e40.TCPKeepaliveInterval = value;
					DidChangeValue("tCPKeepaliveInterval");
					OnPropertyChanged("TCPKeepaliveInterval");
				}
			}
		}

		/// <summary>
		/// Write-on-change for a bool: toggling to the current value raises nothing.
		/// </summary>
		[Export("tryAgent")]
		public bool TryAgent
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.TryAgent;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.TryAgent != value)
				{
					WillChangeValue("tryAgent");
					cd086811d5d8f7c62d7377123c5ff2e40.TryAgent = value;
					DidChangeValue("tryAgent");
					OnPropertyChanged("TryAgent");
				}
			}
		}

		/// <summary>
		/// The main connection's user name, kept apart from SSHGatewayUsername; the null and empty
		/// mapping matches the other strings.
		/// </summary>
		[Export("username")]
		public string Username
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}
			    if (cd086811d5d8f7c62d7377123c5ff2e40.Username == null)
				{
					return string.Empty;
				}
				return cd086811d5d8f7c62d7377123c5ff2e40.Username;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.Username != value)
				{
					WillChangeValue("username");
					cd086811d5d8f7c62d7377123c5ff2e40.Username = value;
					DidChangeValue("username");
					OnPropertyChanged("Username");
				}
			}
		}

		/// <summary>
		/// The bool pattern again: false when the model is missing, and notifications only on a
		/// real change.
		/// </summary>
		[Export("useServerWindowTitle")]
		public bool UseServerWindowTitle
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.UseServerWindowTitle;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.UseServerWindowTitle != value)
				{
					WillChangeValue("useServerWindowTitle");
					cd086811d5d8f7c62d7377123c5ff2e40.UseServerWindowTitle = value;
					DidChangeValue("useServerWindowTitle");
					OnPropertyChanged("UseServerWindowTitle");
				}
			}
		}

		/// <summary>
		/// Follows the same bool pattern; flipping this flag changes only this member of the
		/// backing object.
		/// </summary>
		[Export("useSftpForFileTransfer")]
		public bool UseSftpForFileTransfer
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.UseSftpForFileTransfer;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.UseSftpForFileTransfer != value)
				{
					WillChangeValue("useSftpForFileTransfer");
					cd086811d5d8f7c62d7377123c5ff2e40.UseSftpForFileTransfer = value;
					DidChangeValue("useSftpForFileTransfer");
					OnPropertyChanged("UseSftpForFileTransfer");
				}
			}
		}

		/// <summary>
		/// Setting this flag does not clear or alter any key or password property; each member is
		/// stored on its own.
		/// </summary>
		[Export("useSmartcard")]
		public bool UseSmartcard
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.UseSmartcard;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.UseSmartcard != value)
				{
					WillChangeValue("useSmartcard");
					cd086811d5d8f7c62d7377123c5ff2e40.UseSmartcard = value;
					DidChangeValue("useSmartcard");
					OnPropertyChanged("UseSmartcard");
				}
			}
		}

		/// <summary>
		/// Turning the gateway off only stores false; the gateway host, port and credential values
		/// above stay in the backing object untouched.
		/// </summary>
		[Export("useSSHGateway")]
		public bool UseSSHGateway
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.UseSSHGateway;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.UseSSHGateway != value)
				{
					WillChangeValue("useSSHGateway");
					cd086811d5d8f7c62d7377123c5ff2e40.UseSSHGateway = value;
					DidChangeValue("useSSHGateway");
					OnPropertyChanged("UseSSHGateway");
				}
			}
		}

		/// <summary>
		/// The last of the forwarded flags, with the same missing-model default of false and
		/// change-only notifications.
		/// </summary>
		[Export("useX11Forwarding")]
		public bool UseX11Forwarding
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
			    return cd086811d5d8f7c62d7377123c5ff2e40.UseX11Forwarding;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.UseX11Forwarding != value)
				{
					WillChangeValue("useX11Forwarding");
					cd086811d5d8f7c62d7377123c5ff2e40.UseX11Forwarding = value;
					DidChangeValue("useX11Forwarding");
					OnPropertyChanged("UseX11Forwarding");
				}
			}
		}
	}
}
