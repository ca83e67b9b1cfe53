/*
 * Exposes connection settings stored on the object in cd6640f1485045441103803d73dbb1d19 as
 * exported properties of TerminalConnectionMacModel, so AppKit bindings and key-value observing
 * can read and write them by key. Every property follows one pattern. The getter reads the
 * same-named member of that object. When the object is null it returns null for strings, 0 for
 * ints and false for bools, and it turns a stored null string into an empty one. The setter
 * compares first, writes between WillChangeValue and DidChangeValue using the exported key, then
 * calls OnPropertyChanged with the C# property name.
 */
using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
        /// <summary>
        /// The Export attribute publishes the property to the Objective-C runtime under this key.
        /// The same literal must be passed to WillChangeValue and DidChangeValue below, or
        /// observers bound to the key never hear about the change.
        /// </summary>
        [Export("safeSSHGatewayPassword")]
        public string SafeSSHGatewayPassword
        {
            get
            {
                // A null wrapped object yields null rather than an empty string, so callers can
                // tell "no object" apart from "object with no value". For example, a null object
                // gives null, while an object whose SafeSSHGatewayPassword is null gives "".
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPassword ?? string.Empty;
            }
            set
            {
                // The setter reads the wrapped object without a null check, so writes require
                // cd6640f1485045441103803d73dbb1d19 to be set. The comparison skips notifications
                // when nothing changes. Because the getter reports a stored null as "", a binding
                // that writes that "" back still counts as a change: null becomes "" and both
                // notifications fire.
                if ((cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPassword != value))
                {
                    // The will/did pair must bracket the assignment. KVO observers asking for the
                    // old value get it during WillChangeValue, and the new value once
                    // DidChangeValue runs; moving the assignment outside the pair would report the
                    // same value twice.
                    WillChangeValue("safeSSHGatewayPassword");
                    cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPassword = value;
                    DidChangeValue("safeSSHGatewayPassword");
                    // This second notification uses the PascalCase C# name, not the camelCase KVO
                    // key. Listeners on this channel must match "SafeSSHGatewayPassword" exactly.
                    OnPropertyChanged("SafeSSHGatewayPassword");
                }
            }
        }
        [Export("safeSSHGatewayPrivateKeyData")]
        public string SafeSSHGatewayPrivateKeyData
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The private key data is passed through as a string without any conversion. Only
                // the null-to-empty coalescing happens here.
                return cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyData ?? string.Empty;
            }
            set
            {
                // String != compares contents, not references. Assigning a different string
                // instance with the same characters is therefore treated as no change and raises
                // no notification.
                if ((cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyData != value))
                {
                    WillChangeValue("safeSSHGatewayPrivateKeyData");
                    cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyData = value;
                    DidChangeValue("safeSSHGatewayPrivateKeyData");
                    OnPropertyChanged("SafeSSHGatewayPrivateKeyData");
                }
            }
        }
        [Export("safeSSHGatewayPrivateKeyPassPhrase")]
        public string SafeSSHGatewayPrivateKeyPassPhrase
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The passphrase getter behaves like the other string getters: it returns null
                // with no object, "" for a stored null, and otherwise the stored text unchanged.
                return cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyPassPhrase ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyPassPhrase != value))
                {
                    WillChangeValue("safeSSHGatewayPrivateKeyPassPhrase");
                    cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPrivateKeyPassPhrase = value;
                    DidChangeValue("safeSSHGatewayPrivateKeyPassPhrase");
                    OnPropertyChanged("SafeSSHGatewayPrivateKeyPassPhrase");
                }
            }
        }
        [Export("safeSSHGatewayPublicKeyValue")]
        public string SafeSSHGatewayPublicKeyValue
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // Reads straight through on every access; no copy of the public key value is
                // cached in this class, so a change made directly on the wrapped object shows up
                // on the next read.
                return cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPublicKeyValue ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPublicKeyValue != value))
                {
                    WillChangeValue("safeSSHGatewayPublicKeyValue");
                    cd6640f1485045441103803d73dbb1d19.SafeSSHGatewayPublicKeyValue = value;
                    DidChangeValue("safeSSHGatewayPublicKeyValue");
                    OnPropertyChanged("SafeSSHGatewayPublicKeyValue");
                }
            }
        }
        [Export("serialDataBits")]
        public int SerialDataBits
        {
            get
            {
                // Int properties have no null state to report, so a missing wrapped object reads
                // as 0. A bound field therefore cannot distinguish "no object" from a stored value
                // of 0.
                if (cd6640f1485045441103803d73dbb1d19 == null) return 0;
                return cd6640f1485045441103803d73dbb1d19.SerialDataBits;
            }
            set
            {
                // Ints compare by value. Writing 8 when 8 is already stored does nothing, while
                // writing 7 fires both KVO notifications and OnPropertyChanged.
                if ((cd6640f1485045441103803d73dbb1d19.SerialDataBits != value))
                {
                    WillChangeValue("serialDataBits");
                    cd6640f1485045441103803d73dbb1d19.SerialDataBits = value;
                    DidChangeValue("serialDataBits");
                    OnPropertyChanged("SerialDataBits");
                }
            }
        }
        [Export("serialLine")]
        public string SerialLine
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // Worked cases: with no object the result is null. If SerialLine is stored as null
                // the result is "". If it is stored as "abc" the result is "abc".
                return cd6640f1485045441103803d73dbb1d19.SerialLine ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SerialLine != value))
                {
                    WillChangeValue("serialLine");
                    cd6640f1485045441103803d73dbb1d19.SerialLine = value;
                    DidChangeValue("serialLine");
                    OnPropertyChanged("SerialLine");
                }
            }
        }
        /// <summary>
        /// No range is checked at this layer. Any int handed in, including 0 or a negative number,
        /// is stored as given once it differs from the current value.
        /// </summary>
        [Export("serialSpeed")]
        public int SerialSpeed
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return 0;
                return cd6640f1485045441103803d73dbb1d19.SerialSpeed;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SerialSpeed != value))
                {
                    WillChangeValue("serialSpeed");
                    cd6640f1485045441103803d73dbb1d19.SerialSpeed = value;
                    DidChangeValue("serialSpeed");
                    OnPropertyChanged("SerialSpeed");
                }
            }
        }
        [Export("serialStopBits")]
        public int SerialStopBits
        {
            get
            {
                // Like the other ints, this returns 0 when the wrapped object is null.
                if (cd6640f1485045441103803d73dbb1d19 == null) return 0;
                return cd6640f1485045441103803d73dbb1d19.SerialStopBits;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SerialStopBits != value))
                {
                    WillChangeValue("serialStopBits");
                    cd6640f1485045441103803d73dbb1d19.SerialStopBits = value;
                    DidChangeValue("serialStopBits");
                    OnPropertyChanged("SerialStopBits");
                }
            }
        }
        /// <summary>
        /// The KVO key lowercases only the first character of the C# name, giving
        /// "sFTPStartingLocation". Binding paths must use this exact spelling rather than
        /// "sftpStartingLocation".
        /// </summary>
        [Export("sFTPStartingLocation")]
        public string SFTPStartingLocation
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SFTPStartingLocation ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SFTPStartingLocation != value))
                {
                    WillChangeValue("sFTPStartingLocation");
                    cd6640f1485045441103803d73dbb1d19.SFTPStartingLocation = value;
                    DidChangeValue("sFTPStartingLocation");
                    OnPropertyChanged("SFTPStartingLocation");
                }
            }
        }
        [Export("showFilesInTreeView")]
        public bool ShowFilesInTreeView
        {
            get
            {
                // Bool properties report false when the wrapped object is null, so a checkbox
                // bound here shows unchecked both for a missing object and for a stored false.
                if (cd6640f1485045441103803d73dbb1d19 == null) return false;
                return cd6640f1485045441103803d73dbb1d19.ShowFilesInTreeView;
            }
            set
            {
                // Because a bool has only two values, any accepted write is a flip. A checkbox
                // click that toggles the state always passes this check and notifies.
                if ((cd6640f1485045441103803d73dbb1d19.ShowFilesInTreeView != value))
                {
                    WillChangeValue("showFilesInTreeView");
                    cd6640f1485045441103803d73dbb1d19.ShowFilesInTreeView = value;
                    DidChangeValue("showFilesInTreeView");
                    OnPropertyChanged("ShowFilesInTreeView");
                }
            }
        }
        [Export("showHiddenFiles")]
        public bool ShowHiddenFiles
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return false;
                return cd6640f1485045441103803d73dbb1d19.ShowHiddenFiles;
            }
            set
            {
                // The comparison stops redundant notifications if the same state is assigned
                // twice, for example once by a binding and once by code.
                if ((cd6640f1485045441103803d73dbb1d19.ShowHiddenFiles != value))
                {
                    WillChangeValue("showHiddenFiles");
                    cd6640f1485045441103803d73dbb1d19.ShowHiddenFiles = value;
                    DidChangeValue("showHiddenFiles");
                    OnPropertyChanged("ShowHiddenFiles");
                }
            }
        }
        [Export("showLogs")]
        public bool ShowLogs
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return false;
                return cd6640f1485045441103803d73dbb1d19.ShowLogs;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.ShowLogs != value))
                {
                    // WillChangeValue is called while the old value is still stored, so observers
                    // that requested prior values receive the previous ShowLogs state.
                    WillChangeValue("showLogs");
                    cd6640f1485045441103803d73dbb1d19.ShowLogs = value;
                    DidChangeValue("showLogs");
                    OnPropertyChanged("ShowLogs");
                }
            }
        }
        [Export("silentMode")]
        public bool SilentMode
        {
            get
            {
                // Returns false when there is no wrapped object; otherwise it returns the stored
                // SilentMode flag directly.
                if (cd6640f1485045441103803d73dbb1d19 == null) return false;
                return cd6640f1485045441103803d73dbb1d19.SilentMode;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SilentMode != value))
                {
                    WillChangeValue("silentMode");
                    cd6640f1485045441103803d73dbb1d19.SilentMode = value;
                    DidChangeValue("silentMode");
                    OnPropertyChanged("SilentMode");
                }
            }
        }
        [Export("skipEnvironmentVariableSetup")]
        public bool SkipEnvironmentVariableSetup
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return false;
                return cd6640f1485045441103803d73dbb1d19.SkipEnvironmentVariableSetup;
            }
            set
            {
                // Ordering here is the same as in every setter: compare, WillChangeValue, assign,
                // DidChangeValue, then OnPropertyChanged. Observers on both channels see the new
                // value already in place.
                if ((cd6640f1485045441103803d73dbb1d19.SkipEnvironmentVariableSetup != value))
                {
                    WillChangeValue("skipEnvironmentVariableSetup");
                    cd6640f1485045441103803d73dbb1d19.SkipEnvironmentVariableSetup = value;
                    DidChangeValue("skipEnvironmentVariableSetup");
                    OnPropertyChanged("SkipEnvironmentVariableSetup");
                }
            }
        }
        [Export("smartcardPin")]
        public string SmartcardPin
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The PIN string is returned as stored, with only the null-to-empty coalescing
                // applied.
                return cd6640f1485045441103803d73dbb1d19.SmartcardPin ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SmartcardPin != value))
                {
                    WillChangeValue("smartcardPin");
                    cd6640f1485045441103803d73dbb1d19.SmartcardPin = value;
                    DidChangeValue("smartcardPin");
                    OnPropertyChanged("SmartcardPin");
                }
            }
        }
        [Export("sshAlgorithmCipherList")]
        public string SshAlgorithmCipherList
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The algorithm list is kept as one opaque string. No splitting or validation
                // happens here, so whatever a bound text field produces is what gets stored.
                return cd6640f1485045441103803d73dbb1d19.SshAlgorithmCipherList ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SshAlgorithmCipherList != value))
                {
                    WillChangeValue("sshAlgorithmCipherList");
                    // The assignment passes the value straight to the wrapped object's property.
                    // Any normalisation would happen in that property, not in this model.
                    cd6640f1485045441103803d73dbb1d19.SshAlgorithmCipherList = value;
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
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SshAlgorithmHostKeyList ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SshAlgorithmHostKeyList != value))
                {
                    WillChangeValue("sshAlgorithmHostKeyList");
                    cd6640f1485045441103803d73dbb1d19.SshAlgorithmHostKeyList = value;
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
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // Follows the same null handling as the other algorithm lists: null with no
                // object, and "" when the list itself is null.
                return cd6640f1485045441103803d73dbb1d19.SshAlgorithmKexList ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SshAlgorithmKexList != value))
                {
                    WillChangeValue("sshAlgorithmKexList");
                    cd6640f1485045441103803d73dbb1d19.SshAlgorithmKexList = value;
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
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SshAlgorithmMacList ?? string.Empty;
            }
            set
            {
                // The comparison uses the raw stored value, not the coalesced getter result. A
                // stored null and an incoming "" therefore differ.
                if ((cd6640f1485045441103803d73dbb1d19.SshAlgorithmMacList != value))
                {
                    WillChangeValue("sshAlgorithmMacList");
                    cd6640f1485045441103803d73dbb1d19.SshAlgorithmMacList = value;
                    DidChangeValue("sshAlgorithmMacList");
                    OnPropertyChanged("SshAlgorithmMacList");
                }
            }
        }
        /// <summary>
        /// The key again lowercases only the leading letter, giving
        /// "sSHGatewayCredentialConnectionGroup". It must match the literals in the setter below
        /// character for character.
        /// </summary>
        [Export("sSHGatewayCredentialConnectionGroup")]
        public string SSHGatewayCredentialConnectionGroup
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionGroup ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionGroup != value))
                {
                    WillChangeValue("sSHGatewayCredentialConnectionGroup");
                    cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionGroup = value;
                    DidChangeValue("sSHGatewayCredentialConnectionGroup");
                    OnPropertyChanged("SSHGatewayCredentialConnectionGroup");
                }
            }
        }
        [Export("sSHGatewayCredentialConnectionID")]
        public string SSHGatewayCredentialConnectionID
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The ID is handled as a plain string. An empty result means either a stored null
                // or a stored empty string; the two cannot be told apart from this getter.
                return cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionID ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionID != value))
                {
                    WillChangeValue("sSHGatewayCredentialConnectionID");
                    cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialConnectionID = value;
                    DidChangeValue("sSHGatewayCredentialConnectionID");
                    OnPropertyChanged("SSHGatewayCredentialConnectionID");
                }
            }
        }
        [Export("sSHGatewayCredentialDynamicDescription")]
        public string SSHGatewayCredentialDynamicDescription
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                return cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicDescription ?? string.Empty;
            }
            set
            {
                // The setter skips the update when the incoming description equals the stored one.
                // Re-entrant writes from KVO observers that assign the same value back therefore
                // stop here instead of looping.
                if ((cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicDescription != value))
                {
                    WillChangeValue("sSHGatewayCredentialDynamicDescription");
                    cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicDescription = value;
                    DidChangeValue("sSHGatewayCredentialDynamicDescription");
                    OnPropertyChanged("SSHGatewayCredentialDynamicDescription");
                }
            }
        }
        [Export("sSHGatewayCredentialDynamicValue")]
        public string SSHGatewayCredentialDynamicValue
        {
            get
            {
                if (cd6640f1485045441103803d73dbb1d19 == null) return null;
                // The last property has the same getter semantics as the others: null without an
                // object, "" for a stored null.
                return cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicValue ?? string.Empty;
            }
            set
            {
                if ((cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicValue != value))
                {
                    WillChangeValue("sSHGatewayCredentialDynamicValue");
                    cd6640f1485045441103803d73dbb1d19.SSHGatewayCredentialDynamicValue = value;
                    DidChangeValue("sSHGatewayCredentialDynamicValue");
                    // This property also ends with OnPropertyChanged under its C# name, after
                    // DidChangeValue. Property-change listeners always run after KVO observers
                    // have been told.
                    OnPropertyChanged("SSHGatewayCredentialDynamicValue");
                }
            }
        }
    }
}
