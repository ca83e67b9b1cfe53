/*
 * Exposes the settings of a terminal connection to Cocoa key-value coding by forwarding each
 * exported property to the backing object in cd086811d5d8f7c62d7377123c5ff2e40. When that object
 * is absent, getters return false, 0 or null; when a stored string is null, string getters return
 * an empty string. Each setter writes only when the new value differs from the stored one. It
 * wraps the write in WillChangeValue and DidChangeValue under the exported key, then calls
 * OnPropertyChanged. TelnetProxyPort and AlwaysAskForProxyPassword are extra keys over the same
 * stored values as ProxyHostPort and ProxyPromptForPassword.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
	public partial class TerminalConnectionModel : NSObject
	{
		/// <summary>
		/// Export registers the property with the Objective-C runtime under this exact key. The
		/// Will/DidChangeValue strings in the setter must spell it the same way, so a rename has to
		/// touch the attribute and both calls together.
		/// </summary>
		[Export("locallyManagedTCPKeepalive")]
		public bool LocallyManagedTCPKeepalive
		{
			get
			{
				// Returning false with no backing object lets a binding read the key before a
				// connection is attached instead of throwing.
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.LocallyManagedTCPKeepalive;
			}
			set
			{
				// The setter reads the backing object without a null check, so one must be
				// attached before any write. Writing back the value just read fails this test and
				// raises no notifications, so bindings that echo values do not loop.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.LocallyManagedTCPKeepalive != value)
				{
					// WillChangeValue has to come before the assignment so observers can capture
					// the old value. DidChangeValue after it publishes the new one; an unpaired
					// call leaves key-value observing inconsistent.
					this.WillChangeValue("locallyManagedTCPKeepalive");
					this.cd086811d5d8f7c62d7377123c5ff2e40.LocallyManagedTCPKeepalive = value;
					this.DidChangeValue("locallyManagedTCPKeepalive");
					// The two notification paths use different spellings: the lowerCamel exported
					// key above and the C# property name here. Renaming one means updating its
					// matching string by hand.
					this.OnPropertyChanged("LocallyManagedTCPKeepalive");
				}
			}
		}

		[Export("logFilename")]
		public string LogFilename
		{
			get
			{
				// A missing backing object yields null, while an attached object with no file name
				// yields an empty string. A caller can tell the two cases apart this way.
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // Example: the stored LogFilename is null, so the getter returns "". If a bound
                // text field pushes "" back, the setter compares null != "", which is true. It
                // then stores "" and fires both notifications, so the stored value becomes empty
                // without a real edit.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogFilename == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.LogFilename;
			}
			set
			{
				// String != compares characters rather than references. A different string
				// instance with the same text therefore counts as unchanged and is not written.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogFilename != value)
				{
					this.WillChangeValue("logFilename");
					this.cd086811d5d8f7c62d7377123c5ff2e40.LogFilename = value;
					this.DidChangeValue("logFilename");
					this.OnPropertyChanged("LogFilename");
				}
			}
		}

		[Export("logPath")]
		public string LogPath
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // This uses the same null-to-empty mapping as LogFilename, so a field bound to
                // logPath never receives null while a backing object exists.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogPath == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.LogPath;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogPath != value)
				{
					this.WillChangeValue("logPath");
					this.cd086811d5d8f7c62d7377123c5ff2e40.LogPath = value;
					this.DidChangeValue("logPath");
					this.OnPropertyChanged("LogPath");
				}
			}
		}

		/// <summary>
		/// LogPathSFTP is stored and announced separately from LogPath. Changing one raises no
		/// notification for the other.
		/// </summary>
		[Export("logPathSFTP")]
		public string LogPathSFTP
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogPathSFTP == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.LogPathSFTP;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogPathSFTP != value)
				{
					this.WillChangeValue("logPathSFTP");
					this.cd086811d5d8f7c62d7377123c5ff2e40.LogPathSFTP = value;
					this.DidChangeValue("logPathSFTP");
					this.OnPropertyChanged("LogPathSFTP");
				}
			}
		}

		[Export("logToFileSFTP")]
		public bool LogToFileSFTP
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// With no backing object the SFTP logging flag reads as off.
					return false;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.LogToFileSFTP;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.LogToFileSFTP != value)
				{
					this.WillChangeValue("logToFileSFTP");
					this.cd086811d5d8f7c62d7377123c5ff2e40.LogToFileSFTP = value;
					this.DidChangeValue("logToFileSFTP");
					this.OnPropertyChanged("LogToFileSFTP");
				}
			}
		}

		[Export("maxScrollbackLines")]
		public int MaxScrollbackLines
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// Zero is returned both when no backing object exists and when zero is stored.
					// A reader cannot tell these cases apart through this getter.
					return 0;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.MaxScrollbackLines;
			}
			set
			{
				// This setter applies no range check: negative or very large counts pass straight
				// to the backing object.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.MaxScrollbackLines != value)
				{
					this.WillChangeValue("maxScrollbackLines");
					this.cd086811d5d8f7c62d7377123c5ff2e40.MaxScrollbackLines = value;
					this.DidChangeValue("maxScrollbackLines");
					this.OnPropertyChanged("MaxScrollbackLines");
				}
			}
		}

		[Export("minimumDiffieHellmanKeySizeValue")]
		public int MinimumDiffieHellmanKeySizeValue
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// As with the other int keys, a missing backing object reads as 0.
					return 0;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.MinimumDiffieHellmanKeySizeValue;
			}
			set
			{
				// The key size is stored exactly as given. This setter neither validates nor
				// rounds it.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.MinimumDiffieHellmanKeySizeValue != value)
				{
					this.WillChangeValue("minimumDiffieHellmanKeySizeValue");
					this.cd086811d5d8f7c62d7377123c5ff2e40.MinimumDiffieHellmanKeySizeValue = value;
					this.DidChangeValue("minimumDiffieHellmanKeySizeValue");
					this.OnPropertyChanged("MinimumDiffieHellmanKeySizeValue");
				}
			}
		}

		[Export("noShell")]
		public bool NoShell
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// A missing backing object reads as false, the same as a stored false.
					return false;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.NoShell;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.NoShell != value)
				{
					this.WillChangeValue("noShell");
					this.cd086811d5d8f7c62d7377123c5ff2e40.NoShell = value;
					this.DidChangeValue("noShell");
					this.OnPropertyChanged("NoShell");
				}
			}
		}

		[Export("overrideTerminalName")]
		public string OverrideTerminalName
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // An unset override reads as an empty string, so bindings see "" rather than null
                // while a connection is attached.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.OverrideTerminalName == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.OverrideTerminalName;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.OverrideTerminalName != value)
				{
					this.WillChangeValue("overrideTerminalName");
					this.cd086811d5d8f7c62d7377123c5ff2e40.OverrideTerminalName = value;
					this.DidChangeValue("overrideTerminalName");
					this.OnPropertyChanged("OverrideTerminalName");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // A stored null password reads as "", the same as a stored empty password. Writing
                // "" back through the setter then replaces the null with "".
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.Password == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.Password;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.Password != value)
				{
					this.WillChangeValue("password");
					this.cd086811d5d8f7c62d7377123c5ff2e40.Password = value;
					this.DidChangeValue("password");
					this.OnPropertyChanged("Password");
				}
			}
		}

		[Export("passwordDelay")]
		public int PasswordDelay
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// A missing backing object gives a delay of 0, indistinguishable from a stored
					// zero delay.
					return 0;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PasswordDelay;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PasswordDelay != value)
				{
					this.WillChangeValue("passwordDelay");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PasswordDelay = value;
					this.DidChangeValue("passwordDelay");
					this.OnPropertyChanged("PasswordDelay");
				}
			}
		}

		[Export("pasteDelay")]
		public int PasteDelay
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return 0;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PasteDelay;
			}
			set
			{
				// The delay value passes through unchanged; no unit conversion or clamping happens
				// here.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PasteDelay != value)
				{
					this.WillChangeValue("pasteDelay");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PasteDelay = value;
					this.DidChangeValue("pasteDelay");
					this.OnPropertyChanged("PasteDelay");
				}
			}
		}

		[Export("pingCharacter")]
		public string PingCharacter
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // The getter returns whatever string is stored and does not restrict it to one
                // character. Only null is mapped, to "".
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.PingCharacter == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PingCharacter;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PingCharacter != value)
				{
					this.WillChangeValue("pingCharacter");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PingCharacter = value;
					this.DidChangeValue("pingCharacter");
					this.OnPropertyChanged("PingCharacter");
				}
			}
		}

		[Export("privateKeyData")]
		public string PrivateKeyData
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // PrivateKeyData and PrivateKeyFileName are independent stored values. Setting one
                // here neither clears nor notifies the other.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyData == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyData;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyData != value)
				{
					this.WillChangeValue("privateKeyData");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyData = value;
					this.DidChangeValue("privateKeyData");
					this.OnPropertyChanged("PrivateKeyData");
				}
			}
		}

		[Export("privateKeyFileName")]
		public string PrivateKeyFileName
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // An unset file name reads as "", so an empty string does not show whether key
                // data is stored instead.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyFileName == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyFileName;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyFileName != value)
				{
					this.WillChangeValue("privateKeyFileName");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyFileName = value;
					this.DidChangeValue("privateKeyFileName");
					this.OnPropertyChanged("PrivateKeyFileName");
				}
			}
		}

		[Export("privateKeyPassPhrase")]
		public string PrivateKeyPassPhrase
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // A null pass phrase reads as "". Writing that "" back changes the stored value
                // from null to empty.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhrase == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhrase;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhrase != value)
				{
					this.WillChangeValue("privateKeyPassPhrase");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhrase = value;
					this.DidChangeValue("privateKeyPassPhrase");
					this.OnPropertyChanged("PrivateKeyPassPhrase");
				}
			}
		}

		[Export("privateKeyPassPhraseDelay")]
		public int PrivateKeyPassPhraseDelay
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return 0;
				}
				// The delay reads as 0 when no backing object exists.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhraseDelay;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhraseDelay != value)
				{
					this.WillChangeValue("privateKeyPassPhraseDelay");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPassPhraseDelay = value;
					this.DidChangeValue("privateKeyPassPhraseDelay");
					this.OnPropertyChanged("PrivateKeyPassPhraseDelay");
				}
			}
		}

		[Export("privateKeyPromptForPassPhrase")]
		public bool PrivateKeyPromptForPassPhrase
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					// A missing backing object reads as false, so prompting appears off until a
					// connection is attached.
					return false;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPromptForPassPhrase;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPromptForPassPhrase != value)
				{
					this.WillChangeValue("privateKeyPromptForPassPhrase");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PrivateKeyPromptForPassPhrase = value;
					this.DidChangeValue("privateKeyPromptForPassPhrase");
					this.OnPropertyChanged("PrivateKeyPromptForPassPhrase");
				}
			}
		}

		[Export("promptForCommandLine")]
		public bool PromptForCommandLine
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				// This passes the stored flag through, with false as the fallback when no backing
				// object exists.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.PromptForCommandLine;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.PromptForCommandLine != value)
				{
					this.WillChangeValue("promptForCommandLine");
					this.cd086811d5d8f7c62d7377123c5ff2e40.PromptForCommandLine = value;
					this.DidChangeValue("promptForCommandLine");
					this.OnPropertyChanged("PromptForCommandLine");
				}
			}
		}

		[Export("proxyCredentialConnectionID")]
		public string ProxyCredentialConnectionID
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // The identifier is held as a plain string. Neither accessor checks its format or
                // whether it refers to anything.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyCredentialConnectionID == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyCredentialConnectionID;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyCredentialConnectionID != value)
				{
					this.WillChangeValue("proxyCredentialConnectionID");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyCredentialConnectionID = value;
					this.DidChangeValue("proxyCredentialConnectionID");
					this.OnPropertyChanged("ProxyCredentialConnectionID");
				}
			}
		}

		[Export("proxyExcludedHosts")]
		public string ProxyExcludedHosts
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // The excluded-host list travels as one unparsed string. Any splitting or matching
                // happens outside these accessors.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyExcludedHosts == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyExcludedHosts;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyExcludedHosts != value)
				{
					this.WillChangeValue("proxyExcludedHosts");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyExcludedHosts = value;
					this.DidChangeValue("proxyExcludedHosts");
					this.OnPropertyChanged("ProxyExcludedHosts");
				}
			}
		}

		[Export("proxyHost")]
		public string ProxyHost
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // An unset proxy host reads as "" while a backing object exists, and as null
                // without one.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHost == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHost;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHost != value)
				{
					this.WillChangeValue("proxyHost");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHost = value;
					this.DidChangeValue("proxyHost");
					this.OnPropertyChanged("ProxyHost");
				}
			}
		}

		[Export("proxyHostPort")]
		public int ProxyHostPort
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return 0;
				}
				// This reads the same stored value that TelnetProxyPort reads.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort;
			}
			set
			{
				// Only the proxyHostPort key is announced here. Observers registered on proxyPort
				// are notified only when the write goes through TelnetProxyPort.
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort != value)
				{
					this.WillChangeValue("proxyHostPort");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort = value;
					this.DidChangeValue("proxyHostPort");
					this.OnPropertyChanged("ProxyHostPort");
				}
			}
		}

		/// <summary>
		/// This second key, proxyPort, reads and writes the stored ProxyHostPort. Example: setting
		/// proxyPort to 8080 stores 8080 in ProxyHostPort and fires key-value notifications for
		/// proxyPort. ProxyHostPort then also returns 8080.
		/// </summary>
		[Export("proxyPort")]
		public int TelnetProxyPort
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return 0;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort != value)
				{
					this.WillChangeValue("proxyPort");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyHostPort = value;
					this.DidChangeValue("proxyPort");
					// OnPropertyChanged receives ProxyHostPort, not TelnetProxyPort, so listeners
					// on that path see the change under the stored value's name.
					this.OnPropertyChanged("ProxyHostPort");
				}
			}
		}

		[Export("proxyLocalHostConnections")]
		public bool ProxyLocalHostConnections
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				// The flag passes through as stored, with false when no backing object exists.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyLocalHostConnections;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyLocalHostConnections != value)
				{
					this.WillChangeValue("proxyLocalHostConnections");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyLocalHostConnections = value;
					this.DidChangeValue("proxyLocalHostConnections");
					this.OnPropertyChanged("ProxyLocalHostConnections");
				}
			}
		}

		[Export("proxyPassword")]
		public string ProxyPassword
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // A null proxy password reads as "", so a bound secure field never receives null
                // while a connection is attached.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPassword == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPassword;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPassword != value)
				{
					this.WillChangeValue("proxyPassword");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPassword = value;
					this.DidChangeValue("proxyPassword");
					this.OnPropertyChanged("ProxyPassword");
				}
			}
		}

		[Export("proxyPromptForPassword")]
		public bool ProxyPromptForPassword
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				// This reads the same stored flag as AlwaysAskForProxyPassword.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword != value)
				{
					this.WillChangeValue("proxyPromptForPassword");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword = value;
					this.DidChangeValue("proxyPromptForPassword");
					this.OnPropertyChanged("ProxyPromptForPassword");
				}
			}
		}

		/// <summary>
		/// The exported key starts with an uppercase letter, unlike the other keys, and bindings
		/// must use that exact spelling. The property reads and writes the stored
		/// ProxyPromptForPassword, so it always mirrors proxyPromptForPassword.
		/// </summary>
		[Export("AlwaysAskForProxyPassword")]
		public bool AlwaysAskForProxyPassword
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword != value)
				{
					this.WillChangeValue("AlwaysAskForProxyPassword");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyPromptForPassword = value;
					this.DidChangeValue("AlwaysAskForProxyPassword");
					// The name passed here is ProxyPromptForPassword, so listeners on this path
					// cannot tell which of the two keys made the change.
					this.OnPropertyChanged("ProxyPromptForPassword");
				}
			}
		}

		[Export("proxyTelnetCommand")]
		public string ProxyTelnetCommand
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // An unset command reads as "". The text is returned exactly as stored, without
                // trimming.
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyTelnetCommand == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyTelnetCommand;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyTelnetCommand != value)
				{
					this.WillChangeValue("proxyTelnetCommand");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyTelnetCommand = value;
					this.DidChangeValue("proxyTelnetCommand");
					this.OnPropertyChanged("ProxyTelnetCommand");
				}
			}
		}

		[Export("proxyUseCredentialRepository")]
		public bool ProxyUseCredentialRepository
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return false;
				}
				// The flag is stored on its own. This setter does not clear the proxy user name or
				// password when it is turned on.
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUseCredentialRepository;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUseCredentialRepository != value)
				{
					this.WillChangeValue("proxyUseCredentialRepository");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUseCredentialRepository = value;
					this.DidChangeValue("proxyUseCredentialRepository");
					this.OnPropertyChanged("ProxyUseCredentialRepository");
				}
			}
		}

		[Export("proxyUsername")]
		public string ProxyUsername
		{
			get
			{
				if(this.cd086811d5d8f7c62d7377123c5ff2e40 == null)
				{
					return null;
				}

                // An unset user name reads as "" and a missing backing object as null. The setter
                // stores whatever the binding supplies, including "".
                if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUsername == null)
                {
                    return string.Empty;
                }
                
				return this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUsername;
			}
			set
			{
				if (this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUsername != value)
				{
					this.WillChangeValue("proxyUsername");
					this.cd086811d5d8f7c62d7377123c5ff2e40.ProxyUsername = value;
					this.DidChangeValue("proxyUsername");
					this.OnPropertyChanged("ProxyUsername");
				}
			}
		}
	}
}
