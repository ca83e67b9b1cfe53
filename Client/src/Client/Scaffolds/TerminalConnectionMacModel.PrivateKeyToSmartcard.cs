/*
 * Exposes a run of terminal-connection settings to Cocoa key-value coding and bindings by
 * forwarding each exported property to the field of the same name on the object held in
 * cd6640f1485045441103803d73dbb1d19. Every getter first checks whether that object is null and, if
 * so, returns a default: false for flags, 0 for numbers and null for text. When the object exists
 * but one of its text fields is null, the getter reports an empty string instead. Every setter
 * compares the new value with the object's stored value and acts only when they differ. It
 * brackets the assignment with WillChangeValue and DidChangeValue under the exported key, then
 * calls OnPropertyChanged with the C# property name. This part keeps no copy of any value, so
 * reads and writes go straight through to the shared object.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using AppKit;

namespace Client.Scaffolds
{
    public partial class TerminalConnectionMacModel : NSObject
    {
        /// <summary>
        /// The Export name is the Objective-C key that bindings observe. It must match the string
        /// passed to WillChangeValue and DidChangeValue in the setter, or observers bound to this
        /// key would not see the change.
        /// </summary>
        [Export("privateKeyPromptForPassPhrase")]
        public bool PrivateKeyPromptForPassPhrase
        {
            // With no object assigned the flag reads false instead of dereferencing null, so a
            // bound control can be displayed before the object is set.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return false; } return cd6640f1485045441103803d73dbb1d19.PrivateKeyPromptForPassPhrase; }
            // The setter reads the object's current value before any check, so the object must be
            // assigned before any write. WillChangeValue comes before the assignment so key-value
            // observers can capture the old value, and DidChangeValue follows it.
            // OnPropertyChanged runs last and uses the C# name, not the exported key.
            set { if (cd6640f1485045441103803d73dbb1d19.PrivateKeyPromptForPassPhrase != value) { WillChangeValue("privateKeyPromptForPassPhrase"); cd6640f1485045441103803d73dbb1d19.PrivateKeyPromptForPassPhrase = value; DidChangeValue("privateKeyPromptForPassPhrase"); OnPropertyChanged("PrivateKeyPromptForPassPhrase"); } }
        }   

        [Export("privateKeySearchString")]
        public string PrivateKeySearchString
        {
            // Text getters separate two cases: null when no object is assigned, and an empty
            // string when the object exists but its field is null. Example: with the object
            // present and PrivateKeySearchString null, the getter gives ""; with no object, it
            // gives null.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.PrivateKeySearchString == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.PrivateKeySearchString; } }
            // The comparison uses the stored value, not the getter's result. Example: if the
            // stored value is null, the getter shows "", yet writing "" still counts as a change.
            // The stored value becomes "" and both notifications and OnPropertyChanged fire,
            // although the displayed text is the same.
            set { if (cd6640f1485045441103803d73dbb1d19.PrivateKeySearchString != value) { WillChangeValue("privateKeySearchString"); cd6640f1485045441103803d73dbb1d19.PrivateKeySearchString = value; DidChangeValue("privateKeySearchString"); OnPropertyChanged("PrivateKeySearchString"); } }
        }   

        [Export("promptForCommandLine")]
        public bool PromptForCommandLine
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return false; } return cd6640f1485045441103803d73dbb1d19.PromptForCommandLine; }
            set { if (cd6640f1485045441103803d73dbb1d19.PromptForCommandLine != value) { WillChangeValue("promptForCommandLine"); cd6640f1485045441103803d73dbb1d19.PromptForCommandLine = value; DidChangeValue("promptForCommandLine"); OnPropertyChanged("PromptForCommandLine"); } }
        }   

        [Export("proxyCredentialConnectionID")]
        public string ProxyCredentialConnectionID
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyCredentialConnectionID == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyCredentialConnectionID; } }
            // String != compares text by ordinal value, so writing identical text again raises no
            // notifications, while a change in letter case does.
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyCredentialConnectionID != value) { WillChangeValue("proxyCredentialConnectionID"); cd6640f1485045441103803d73dbb1d19.ProxyCredentialConnectionID = value; DidChangeValue("proxyCredentialConnectionID"); OnPropertyChanged("ProxyCredentialConnectionID"); } }
        }   

        [Export("proxyExcludedHosts")]
        public string ProxyExcludedHosts
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyExcludedHosts == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyExcludedHosts; } }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyExcludedHosts != value) { WillChangeValue("proxyExcludedHosts"); cd6640f1485045441103803d73dbb1d19.ProxyExcludedHosts = value; DidChangeValue("proxyExcludedHosts"); OnPropertyChanged("ProxyExcludedHosts"); } }
        }   

        [Export("proxyHost")]
        public string ProxyHost
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyHost == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyHost; } }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyHost != value) { WillChangeValue("proxyHost"); cd6640f1485045441103803d73dbb1d19.ProxyHost = value; DidChangeValue("proxyHost"); OnPropertyChanged("ProxyHost"); } }
        }   

        [Export("proxyHostPort")]
        public int ProxyHostPort
        {
            // Numbers read 0 when no object is assigned, so a ProxyHostPort of 0 can mean either a
            // stored zero or a missing object. Code that must tell these apart has to check the
            // object directly.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return 0; } return cd6640f1485045441103803d73dbb1d19.ProxyHostPort; }
            // Any int is passed through unchanged. No range check is made here, so a negative
            // value or one above 65535 is stored as given.
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyHostPort != value) { WillChangeValue("proxyHostPort"); cd6640f1485045441103803d73dbb1d19.ProxyHostPort = value; DidChangeValue("proxyHostPort"); OnPropertyChanged("ProxyHostPort"); } }
        }   

        [Export("proxyLocalHostConnections")]
        public bool ProxyLocalHostConnections
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return false; } return cd6640f1485045441103803d73dbb1d19.ProxyLocalHostConnections; }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyLocalHostConnections != value) { WillChangeValue("proxyLocalHostConnections"); cd6640f1485045441103803d73dbb1d19.ProxyLocalHostConnections = value; DidChangeValue("proxyLocalHostConnections"); OnPropertyChanged("ProxyLocalHostConnections"); } }
        }   

        [Export("proxyPassword")]
        public string ProxyPassword
        {
            // The password is returned as a plain string under the same null and empty-string
            // rules as the other text properties. Anything bound to the proxyPassword key can read
            // it.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyPassword == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyPassword; } }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyPassword != value) { WillChangeValue("proxyPassword"); cd6640f1485045441103803d73dbb1d19.ProxyPassword = value; DidChangeValue("proxyPassword"); OnPropertyChanged("ProxyPassword"); } }
        }   

        [Export("proxyPromptForPassword")]
        public bool ProxyPromptForPassword
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return false; } return cd6640f1485045441103803d73dbb1d19.ProxyPromptForPassword; }
            // Each property stands alone: setting this flag does not touch ProxyPassword or raise
            // notifications for any other key, so dependent controls must observe this key
            // themselves.
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyPromptForPassword != value) { WillChangeValue("proxyPromptForPassword"); cd6640f1485045441103803d73dbb1d19.ProxyPromptForPassword = value; DidChangeValue("proxyPromptForPassword"); OnPropertyChanged("ProxyPromptForPassword"); } }
        }   

        [Export("proxyTelnetCommand")]
        public string ProxyTelnetCommand
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyTelnetCommand == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyTelnetCommand; } }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyTelnetCommand != value) { WillChangeValue("proxyTelnetCommand"); cd6640f1485045441103803d73dbb1d19.ProxyTelnetCommand = value; DidChangeValue("proxyTelnetCommand"); OnPropertyChanged("ProxyTelnetCommand"); } }
        }   

        [Export("proxyUseCredentialRepository")]
        public bool ProxyUseCredentialRepository
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return false; } return cd6640f1485045441103803d73dbb1d19.ProxyUseCredentialRepository; }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyUseCredentialRepository != value) { WillChangeValue("proxyUseCredentialRepository"); cd6640f1485045441103803d73dbb1d19.ProxyUseCredentialRepository = value; DidChangeValue("proxyUseCredentialRepository"); OnPropertyChanged("ProxyUseCredentialRepository"); } }
        }   

        [Export("proxyUsername")]
        public string ProxyUsername
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.ProxyUsername == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.ProxyUsername; } }
            set { if (cd6640f1485045441103803d73dbb1d19.ProxyUsername != value) { WillChangeValue("proxyUsername"); cd6640f1485045441103803d73dbb1d19.ProxyUsername = value; DidChangeValue("proxyUsername"); OnPropertyChanged("ProxyUsername"); } }
        }   

        [Export("publicKeyComment")]
        public string PublicKeyComment
        {
            // An empty string returned here cannot be told apart from a stored empty comment,
            // because a null field is also reported as "".
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.PublicKeyComment == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.PublicKeyComment; } }
            set { if (cd6640f1485045441103803d73dbb1d19.PublicKeyComment != value) { WillChangeValue("publicKeyComment"); cd6640f1485045441103803d73dbb1d19.PublicKeyComment = value; DidChangeValue("publicKeyComment"); OnPropertyChanged("PublicKeyComment"); } }
        }   

        [Export("publicKeyValue")]
        public string PublicKeyValue
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.PublicKeyValue == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.PublicKeyValue; } }
            set { if (cd6640f1485045441103803d73dbb1d19.PublicKeyValue != value) { WillChangeValue("publicKeyValue"); cd6640f1485045441103803d73dbb1d19.PublicKeyValue = value; DidChangeValue("publicKeyValue"); OnPropertyChanged("PublicKeyValue"); } }
        }   

        [Export("reconnectDelay")]
        public int ReconnectDelay
        {
            // As with ProxyHostPort, a missing object and a stored zero both read 0, and no bounds
            // are applied when writing.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return 0; } return cd6640f1485045441103803d73dbb1d19.ReconnectDelay; }
            set { if (cd6640f1485045441103803d73dbb1d19.ReconnectDelay != value) { WillChangeValue("reconnectDelay"); cd6640f1485045441103803d73dbb1d19.ReconnectDelay = value; DidChangeValue("reconnectDelay"); OnPropertyChanged("ReconnectDelay"); } }
        }   

        [Export("remoteCommand")]
        public string RemoteCommand
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.RemoteCommand == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.RemoteCommand; } }
            set { if (cd6640f1485045441103803d73dbb1d19.RemoteCommand != value) { WillChangeValue("remoteCommand"); cd6640f1485045441103803d73dbb1d19.RemoteCommand = value; DidChangeValue("remoteCommand"); OnPropertyChanged("RemoteCommand"); } }
        }   

        [Export("remoteMonitoringInterval")]
        public int RemoteMonitoringInterval
        {
            // The interval is stored exactly as given, including zero or negative values; nothing
            // here converts units or clamps it.
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return 0; } return cd6640f1485045441103803d73dbb1d19.RemoteMonitoringInterval; }
            set { if (cd6640f1485045441103803d73dbb1d19.RemoteMonitoringInterval != value) { WillChangeValue("remoteMonitoringInterval"); cd6640f1485045441103803d73dbb1d19.RemoteMonitoringInterval = value; DidChangeValue("remoteMonitoringInterval"); OnPropertyChanged("RemoteMonitoringInterval"); } }
        }   

        [Export("safePassword")]
        public string SafePassword
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafePassword == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafePassword; } }
            // Properties whose names begin with Safe follow the same pattern as the others.
            // Nothing here transforms, encodes or checks their contents on the way in or out.
            set { if (cd6640f1485045441103803d73dbb1d19.SafePassword != value) { WillChangeValue("safePassword"); cd6640f1485045441103803d73dbb1d19.SafePassword = value; DidChangeValue("safePassword"); OnPropertyChanged("SafePassword"); } }
        }   

        [Export("safePrivateKeyData")]
        public string SafePrivateKeyData
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafePrivateKeyData == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafePrivateKeyData; } }
            // Private key data passes through as one string, compared in full on each write, so an
            // edit of any length triggers the same single pair of notifications.
            set { if (cd6640f1485045441103803d73dbb1d19.SafePrivateKeyData != value) { WillChangeValue("safePrivateKeyData"); cd6640f1485045441103803d73dbb1d19.SafePrivateKeyData = value; DidChangeValue("safePrivateKeyData"); OnPropertyChanged("SafePrivateKeyData"); } }
        }   

        [Export("safePrivateKeyPassPhrase")]
        public string SafePrivateKeyPassPhrase
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafePrivateKeyPassPhrase == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafePrivateKeyPassPhrase; } }
            set { if (cd6640f1485045441103803d73dbb1d19.SafePrivateKeyPassPhrase != value) { WillChangeValue("safePrivateKeyPassPhrase"); cd6640f1485045441103803d73dbb1d19.SafePrivateKeyPassPhrase = value; DidChangeValue("safePrivateKeyPassPhrase"); OnPropertyChanged("SafePrivateKeyPassPhrase"); } }
        }   

        [Export("safeProxyPassword")]
        public string SafeProxyPassword
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafeProxyPassword == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafeProxyPassword; } }
            set { if (cd6640f1485045441103803d73dbb1d19.SafeProxyPassword != value) { WillChangeValue("safeProxyPassword"); cd6640f1485045441103803d73dbb1d19.SafeProxyPassword = value; DidChangeValue("safeProxyPassword"); OnPropertyChanged("SafeProxyPassword"); } }
        }   

        [Export("safePublicKeyValue")]
        public string SafePublicKeyValue
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafePublicKeyValue == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafePublicKeyValue; } }
            set { if (cd6640f1485045441103803d73dbb1d19.SafePublicKeyValue != value) { WillChangeValue("safePublicKeyValue"); cd6640f1485045441103803d73dbb1d19.SafePublicKeyValue = value; DidChangeValue("safePublicKeyValue"); OnPropertyChanged("SafePublicKeyValue"); } }
        }   

        /// <summary>
        /// In each property the key string appears three times, in Export, WillChangeValue and
        /// DidChangeValue, and the C# name appears once in OnPropertyChanged. Renaming one without
        /// the others would leave key-value observers and property-changed listeners out of step.
        /// </summary>
        [Export("safeSmartcardPin")]
        public string SafeSmartcardPin
        {
            get { if (cd6640f1485045441103803d73dbb1d19 == null) { return null; } if (cd6640f1485045441103803d73dbb1d19.SafeSmartcardPin == null) { return string.Empty; } else { return cd6640f1485045441103803d73dbb1d19.SafeSmartcardPin; } }
            // As in every setter here, a change to the PIN is written to the shared object right
            // away. Any other holder of that object sees the new value without a separate save
            // step in this class.
            set { if (cd6640f1485045441103803d73dbb1d19.SafeSmartcardPin != value) { WillChangeValue("safeSmartcardPin"); cd6640f1485045441103803d73dbb1d19.SafeSmartcardPin = value; DidChangeValue("safeSmartcardPin"); OnPropertyChanged("SafeSmartcardPin"); } }
        }   
	}
}
