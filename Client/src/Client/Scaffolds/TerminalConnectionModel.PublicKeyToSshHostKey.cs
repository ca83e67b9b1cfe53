/*
 * Exposes the terminal connection settings held in the cd086811d5d8f7c62d7377123c5ff2e40 object as
 * key-value-coded properties, so AppKit bindings and managed code read and edit the same values
 * through one model. Each getter first checks that object for null and then falls back to a
 * default: null for strings, 0 for integers and false for booleans. Once the object exists, string
 * getters turn a stored null into an empty string. Each setter acts only when the new value
 * differs from the stored one: it brackets the assignment with WillChangeValue and DidChangeValue
 * under its export key, then calls OnPropertyChanged. Some properties are second names over one
 * stored member, such as dataBits over SerialDataBits, so an edit through either name changes the
 * same setting.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionModel : NSObject
    {
        /// <summary>
        /// The export string is the key that bindings and observers must use, and the setter passes
        /// that same string to WillChangeValue and DidChangeValue.
        /// </summary>
        [Export("publicKeyComment")]
        public string PublicKeyComment
		{
            get
            {
                // A null result means there is no backing object, which callers can tell apart
                // from an unset comment, since that comes back as an empty string. For example, if
                // the object is present with PublicKeyComment null, the getter returns ""; if
                // there is no object, it returns null.
                if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
                    return null;
                return cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyComment ?? string.Empty;
            }
            set
			{
				// The setter dereferences the backing object directly, so the object must be in
				// place before any value is written. String != compares by value, so writing the
				// same text again raises nothing. A stored null and a new "" still differ, so that
				// write notifies even though the getter showed "" before and after.
				if (cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyComment != value)
				{
					// WillChangeValue must come before the assignment and DidChangeValue after it,
					// so key-value observers that ask for the old value still see it and then
					// receive the new one as a matched pair.
					WillChangeValue("publicKeyComment");
					cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyComment = value;
					DidChangeValue("publicKeyComment");

					// Runs only after the Cocoa pair has finished, so managed listeners hear of
					// the change after key-value observers do. It receives the C# property name
					// rather than the camel-case export key.
					OnPropertyChanged(nameof(PublicKeyComment));
				}
			}
		}

		[Export("publicKeyValue")]
		public string PublicKeyValue
		{
			get
			{
				// This follows the same rule as PublicKeyComment: null only when there is no
				// backing object, and "" for a stored null.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyValue ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyValue != value)
				{
					WillChangeValue("publicKeyValue");
					cd086811d5d8f7c62d7377123c5ff2e40.PublicKeyValue = value;
					DidChangeValue("publicKeyValue");

					OnPropertyChanged(nameof(PublicKeyValue));
				}
			}
		}

		[Export("reconnectDelay")]
		public int ReconnectDelay
		{
			get
			{
				// Integer settings fall back to 0 when there is no backing object, so a reading of
				// 0 may mean a missing object or a stored zero.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.ReconnectDelay;
			}
			set
			{
				// Integers compare by value. Writing the current delay again skips both the Cocoa
				// pair and OnPropertyChanged.
				if (cd086811d5d8f7c62d7377123c5ff2e40.ReconnectDelay != value)
				{
					WillChangeValue("reconnectDelay");
					cd086811d5d8f7c62d7377123c5ff2e40.ReconnectDelay = value;
					DidChangeValue("reconnectDelay");

					OnPropertyChanged(nameof(ReconnectDelay));
				}
			}
		}

		[Export("remoteCommand")]
		public string RemoteCommand
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.RemoteCommand ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.RemoteCommand != value)
				{
					WillChangeValue("remoteCommand");
					cd086811d5d8f7c62d7377123c5ff2e40.RemoteCommand = value;
					DidChangeValue("remoteCommand");

					OnPropertyChanged(nameof(RemoteCommand));
				}
			}
		}

		[Export("remoteMonitoringInterval")]
		public int RemoteMonitoringInterval
		{
			get
			{
				// The same zero fallback as ReconnectDelay applies here, and the value passes
				// through without any range check in this model.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.RemoteMonitoringInterval;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.RemoteMonitoringInterval != value)
				{
					WillChangeValue("remoteMonitoringInterval");
					cd086811d5d8f7c62d7377123c5ff2e40.RemoteMonitoringInterval = value;
					DidChangeValue("remoteMonitoringInterval");

					OnPropertyChanged(nameof(RemoteMonitoringInterval));
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				// The getter returns the backing object's text as stored, apart from the
				// null-to-empty substitution; this property never alters the text itself.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafePassword ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafePassword != value)
				{
					WillChangeValue("safePassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SafePassword = value;
					DidChangeValue("safePassword");

					OnPropertyChanged(nameof(SafePassword));
				}
			}
		}

		/// <summary>
		/// From here through SafeSSHGatewayPublicKeyValue, each property maps one-to-one onto the
		/// like-named member of the backing object and notifies only under its own key.
		/// </summary>
		[Export("safePrivateKeyData")]
		public string SafePrivateKeyData
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyData ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyData != value)
				{
					WillChangeValue("safePrivateKeyData");
					cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyData = value;
					DidChangeValue("safePrivateKeyData");

					OnPropertyChanged(nameof(SafePrivateKeyData));
				}
			}
		}

		[Export("safePrivateKeyPassPhrase")]
		public string SafePrivateKeyPassPhrase
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyPassPhrase != value)
				{
					WillChangeValue("safePrivateKeyPassPhrase");
					cd086811d5d8f7c62d7377123c5ff2e40.SafePrivateKeyPassPhrase = value;
					DidChangeValue("safePrivateKeyPassPhrase");

					OnPropertyChanged(nameof(SafePrivateKeyPassPhrase));
				}
			}
		}

		[Export("safeProxyPassword")]
		public string SafeProxyPassword
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeProxyPassword ?? string.Empty;
			}
			set
			{
				// Any difference, including one in letter case, counts as a change, because string
				// != compares characters exactly.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeProxyPassword != value)
				{
					WillChangeValue("safeProxyPassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeProxyPassword = value;
					DidChangeValue("safeProxyPassword");

					OnPropertyChanged(nameof(SafeProxyPassword));
				}
			}
		}

		[Export("safePublicKeyValue")]
		public string SafePublicKeyValue
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafePublicKeyValue ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafePublicKeyValue != value)
				{
					WillChangeValue("safePublicKeyValue");
					cd086811d5d8f7c62d7377123c5ff2e40.SafePublicKeyValue = value;
					DidChangeValue("safePublicKeyValue");

					OnPropertyChanged(nameof(SafePublicKeyValue));
				}
			}
		}

		[Export("safeSmartcardPin")]
		public string SafeSmartcardPin
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeSmartcardPin ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeSmartcardPin != value)
				{
					WillChangeValue("safeSmartcardPin");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeSmartcardPin = value;
					DidChangeValue("safeSmartcardPin");

					OnPropertyChanged(nameof(SafeSmartcardPin));
				}
			}
		}

		[Export("safeSSHGatewayPassword")]
		public string SafeSSHGatewayPassword
		{
			get
			{
				// The gateway settings follow the same null and empty-string rules as the direct
				// connection settings above, but they are stored in separate members, so changing
				// one set leaves the other untouched.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPassword ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPassword != value)
				{
					WillChangeValue("safeSSHGatewayPassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPassword = value;
					DidChangeValue("safeSSHGatewayPassword");

					OnPropertyChanged(nameof(SafeSSHGatewayPassword));
				}
			}
		}

		[Export("safeSSHGatewayPrivateKeyData")]
		public string SafeSSHGatewayPrivateKeyData
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyData ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyData != value)
				{
					WillChangeValue("safeSSHGatewayPrivateKeyData");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyData = value;
					DidChangeValue("safeSSHGatewayPrivateKeyData");

					OnPropertyChanged(nameof(SafeSSHGatewayPrivateKeyData));
				}
			}
		}

		[Export("safeSSHGatewayPrivateKeyPassPhrase")]
		public string SafeSSHGatewayPrivateKeyPassPhrase
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyPassPhrase ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyPassPhrase != value)
				{
					WillChangeValue("safeSSHGatewayPrivateKeyPassPhrase");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPrivateKeyPassPhrase = value;
					DidChangeValue("safeSSHGatewayPrivateKeyPassPhrase");

					OnPropertyChanged(nameof(SafeSSHGatewayPrivateKeyPassPhrase));
				}
			}
		}

		[Export("safeSSHGatewayPublicKeyValue")]
		public string SafeSSHGatewayPublicKeyValue
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPublicKeyValue ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPublicKeyValue != value)
				{
					WillChangeValue("safeSSHGatewayPublicKeyValue");
					cd086811d5d8f7c62d7377123c5ff2e40.SafeSSHGatewayPublicKeyValue = value;
					DidChangeValue("safeSSHGatewayPublicKeyValue");

					OnPropertyChanged(nameof(SafeSSHGatewayPublicKeyValue));
				}
			}
		}

		/// <summary>
		/// SerialDataBits and DataBits read and write the same stored member. A write through this
		/// name notifies key-value observers of serialDataBits only.
		/// </summary>
		[Export("serialDataBits")]
		public int SerialDataBits
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits != value)
				{
					WillChangeValue("serialDataBits");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits = value;
					DidChangeValue("serialDataBits");

					OnPropertyChanged(nameof(SerialDataBits));
				}
			}
		}

		/// <summary>
		/// This is a second key over the stored SerialDataBits value, so both getters always return
		/// the same number.
		/// </summary>
		[Export("dataBits")]
		public int DataBits
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits;
			}
			set
			{
				// For example, with 8 stored and 7 written through dataBits, the check passes and
				// dataBits observers see 8 and then 7. Observers bound to serialDataBits get no
				// Cocoa notification from this path, yet SerialDataBits now reads 7.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits != value)
				{
					WillChangeValue("dataBits");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialDataBits = value;
					DidChangeValue("dataBits");

					// The change is reported under SerialDataBits, not DataBits, so managed
					// listeners get one name for the stored value whichever key was used.
					OnPropertyChanged(nameof(SerialDataBits));
				}
			}
		}

		[Export("serialLine")]
		public string SerialLine
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialLine ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialLine != value)
				{
					WillChangeValue("serialLine");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialLine = value;
					DidChangeValue("serialLine");

					OnPropertyChanged(nameof(SerialLine));
				}
			}
		}

		/// <summary>
		/// SerialSpeed and SpeedBaud below share the stored SerialSpeed member, so a speed written
		/// through either key is read back through both.
		/// </summary>
		[Export("serialSpeed")]
		public int SerialSpeed
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed != value)
				{
					WillChangeValue("serialSpeed");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed = value;
					DidChangeValue("serialSpeed");

					OnPropertyChanged(nameof(SerialSpeed));
				}
			}
		}

		/// <summary>
		/// This is a second key over SerialSpeed. Its Cocoa notifications use speedBaud, while
		/// OnPropertyChanged reports SerialSpeed.
		/// </summary>
		[Export("speedBaud")]
		public int SpeedBaud
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed != value)
				{
					WillChangeValue("speedBaud");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialSpeed = value;
					DidChangeValue("speedBaud");

					OnPropertyChanged(nameof(SerialSpeed));
				}
			}
		}

		/// <summary>
		/// SerialStopBits and StopBits below share one stored member, following the same pattern as
		/// the data-bits pair.
		/// </summary>
		[Export("serialStopBits")]
		public int SerialStopBits
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits != value)
				{
					WillChangeValue("serialStopBits");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits = value;
					DidChangeValue("serialStopBits");

					OnPropertyChanged(nameof(SerialStopBits));
				}
			}
		}

		/// <summary>
		/// This is a second key over SerialStopBits. Writing 2 here fires stopBits observers only,
		/// and managed listeners are told SerialStopBits.
		/// </summary>
		[Export("stopBits")]
		public int StopBits
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return 0;
				return cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits != value)
				{
					WillChangeValue("stopBits");
					cd086811d5d8f7c62d7377123c5ff2e40.SerialStopBits = value;
					DidChangeValue("stopBits");

					OnPropertyChanged(nameof(SerialStopBits));
				}
			}
		}

		/// <summary>
		/// The export key lowercases only the first letter of the property name, giving
		/// sFTPStartingLocation, and bindings must match that exact spelling.
		/// </summary>
		[Export("sFTPStartingLocation")]
		public string SFTPStartingLocation
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SFTPStartingLocation ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SFTPStartingLocation != value)
				{
					WillChangeValue("sFTPStartingLocation");
					cd086811d5d8f7c62d7377123c5ff2e40.SFTPStartingLocation = value;
					DidChangeValue("sFTPStartingLocation");

					OnPropertyChanged(nameof(SFTPStartingLocation));
				}
			}
		}

		[Export("showFilesInTreeView")]
		public bool ShowFilesInTreeView
		{
			get
			{
				// Boolean settings fall back to false when there is no backing object, so false
				// may mean a missing object or a stored false.
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return false;
				return cd086811d5d8f7c62d7377123c5ff2e40.ShowFilesInTreeView;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.ShowFilesInTreeView != value)
				{
					WillChangeValue("showFilesInTreeView");
					cd086811d5d8f7c62d7377123c5ff2e40.ShowFilesInTreeView = value;
					DidChangeValue("showFilesInTreeView");

					OnPropertyChanged(nameof(ShowFilesInTreeView));
				}
			}
		}

		[Export("showHiddenFiles")]
		public bool ShowHiddenFiles
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return false;
				return cd086811d5d8f7c62d7377123c5ff2e40.ShowHiddenFiles;
			}
			set
			{
				// Writing the current value raises nothing, so toggling a checkbox bound to this
				// key notifies only on a real change.
				if (cd086811d5d8f7c62d7377123c5ff2e40.ShowHiddenFiles != value)
				{
					WillChangeValue("showHiddenFiles");
					cd086811d5d8f7c62d7377123c5ff2e40.ShowHiddenFiles = value;
					DidChangeValue("showHiddenFiles");

					OnPropertyChanged(nameof(ShowHiddenFiles));
				}
			}
		}

		[Export("showLogs")]
		public bool ShowLogs
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return false;
				return cd086811d5d8f7c62d7377123c5ff2e40.ShowLogs;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.ShowLogs != value)
				{
					WillChangeValue("showLogs");
					cd086811d5d8f7c62d7377123c5ff2e40.ShowLogs = value;
					DidChangeValue("showLogs");

					OnPropertyChanged(nameof(ShowLogs));
				}
			}
		}

		[Export("silentMode")]
		public bool SilentMode
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return false;
				return cd086811d5d8f7c62d7377123c5ff2e40.SilentMode;
			}
			set
			{
				// This property is stored and notified like every other flag here; nothing in this
				// model reads it to change behaviour.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SilentMode != value)
				{
					WillChangeValue("silentMode");
					cd086811d5d8f7c62d7377123c5ff2e40.SilentMode = value;
					DidChangeValue("silentMode");

					OnPropertyChanged(nameof(SilentMode));
				}
			}
		}

		[Export("skipEnvironmentVariableSetup")]
		public bool SkipEnvironmentVariableSetup
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return false;
				return cd086811d5d8f7c62d7377123c5ff2e40.SkipEnvironmentVariableSetup;
			}
			set
			{
				// The flag passes straight through to the backing object with no dependency on
				// other properties in this file.
				if (cd086811d5d8f7c62d7377123c5ff2e40.SkipEnvironmentVariableSetup != value)
				{
					WillChangeValue("skipEnvironmentVariableSetup");
					cd086811d5d8f7c62d7377123c5ff2e40.SkipEnvironmentVariableSetup = value;
					DidChangeValue("skipEnvironmentVariableSetup");

					OnPropertyChanged(nameof(SkipEnvironmentVariableSetup));
				}
			}
		}

		/// <summary>
		/// SmartcardPin and SmartCardPassword below share the stored SmartcardPin member.
		/// </summary>
		[Export("smartcardPin")]
		public string SmartcardPin
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin != value)
				{
					WillChangeValue("smartcardPin");
					cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin = value;
					DidChangeValue("smartcardPin");

					OnPropertyChanged(nameof(SmartcardPin));
				}
			}
		}

		/// <summary>
		/// Unlike the other keys, this export key starts with a capital letter, so bindings must
		/// use SmartCardPassword exactly. It is a second name over SmartcardPin, not a separate
		/// value.
		/// </summary>
		[Export("SmartCardPassword")]
		public string SmartCardPassword
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin != value)
				{
					WillChangeValue("SmartCardPassword");
					cd086811d5d8f7c62d7377123c5ff2e40.SmartcardPin = value;
					DidChangeValue("SmartCardPassword");

					// The change is reported as SmartcardPin, so managed listeners see one name
					// whichever key wrote the PIN.
					OnPropertyChanged(nameof(SmartcardPin));
				}
			}
		}

		/// <summary>
		/// The cipher list is held as one string, and this model neither splits nor validates it;
		/// it only passes text to and from the backing object.
		/// </summary>
		[Export("sshAlgorithmCipherList")]
		public string SshAlgorithmCipherList
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmCipherList ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmCipherList != value)
				{
					WillChangeValue("sshAlgorithmCipherList");
					cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmCipherList = value;
					DidChangeValue("sshAlgorithmCipherList");

					OnPropertyChanged(nameof(SshAlgorithmCipherList));
				}
			}
		}

		/// <summary>
		/// The host key list follows the same rules as the cipher list: "" for a stored null, null
		/// when there is no backing object, and notifications only when the text differs.
		/// </summary>
		[Export("sshAlgorithmHostKeyList")]
		public string SshAlgorithmHostKeyList
		{
			get
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40 == null)
					return null;
				return cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmHostKeyList ?? string.Empty;
			}
			set
			{
				if (cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmHostKeyList != value)
				{
					WillChangeValue("sshAlgorithmHostKeyList");
					cd086811d5d8f7c62d7377123c5ff2e40.SshAlgorithmHostKeyList = value;
					DidChangeValue("sshAlgorithmHostKeyList");

					OnPropertyChanged(nameof(SshAlgorithmHostKeyList));
				}
			}
		}
	}
}
