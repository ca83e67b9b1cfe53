/*
 * Wraps a business SSHGateway so its fields can be bound through Cocoa key-value coding and also
 * observed from .NET code. Each exported property reads through to the wrapped gateway. When no
 * gateway is held, getters return null for strings and the type default for values; when a gateway
 * is held, a null string comes back as an empty string. Setters compare against the current value
 * and, only on a real change, bracket the write with WillChangeValue and DidChangeValue, then
 * raise PropertyChanged. AutomaticallyNotifiesObserversForKey switches off automatic KVO for those
 * keys, so the manual calls are the only notifications sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Scaffolds
{
    /// <summary>
    /// Exposed to the native side as an NSObject so bindings can reach its properties through the
    /// keys given in the Export attributes.
    /// </summary>
    public class SSHGatewayModel : NSObject
    {
        /// <summary>
        /// The wrapped gateway, set only by the constructors and never replaced afterwards. Getters
        /// check it for null, but setters dereference it directly, so a setter call needs a
        /// non-null gateway.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.SSHGateway _SSHGateway;

        /// <summary>
        /// The IntPtr handle constructor is the one the Xamarin runtime calls when the native side
        /// creates the object. It starts with a fresh, empty gateway so getters and setters have an
        /// instance to work on.
        /// </summary>
        public SSHGatewayModel(IntPtr handle) : base(handle)
        {
            _SSHGateway = new Daldevel.RemoteDesktopManager.Business.SSHGateway();
        }

        /// <summary>
        /// Keeps the caller's gateway instance rather than a copy, so edits made through this model
        /// show up on that object. Passing null leaves every getter returning null or a default.
        /// </summary>
        public SSHGatewayModel(Daldevel.RemoteDesktopManager.Business.SSHGateway sSHGateway)
        {
            _SSHGateway = sSHGateway;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the .NET PropertyChanged event with the PascalCase property name. The setters
        /// call this only after DidChangeValue, so KVO observers are told first.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var e = PropertyChanged;
            if (e != null)
                e(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The exported key must match the strings passed to WillChangeValue and DidChangeValue
        /// below, and the case in AutomaticallyNotifiesObserversForKey. Otherwise manual
        /// notifications go out under a key that observers do not watch.
        /// </summary>
        [Export("credentialConnectionGroup")]
        public string CredentialConnectionGroup
        {
            get
            {
                // Two distinct results are possible: null means no gateway is held, while an empty
                // string means a gateway is held but this field is unset.
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.CredentialConnectionGroup ?? string.Empty;
            }
            set
            {
                // String inequality compares by value, so assigning an equal string posts no
                // notification. Assigning null over a null field also does nothing.
                if (_SSHGateway.CredentialConnectionGroup != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it. This
                    // lets KVO observers that ask for the old value receive the value from before
                    // the assignment.
                    WillChangeValue("credentialConnectionGroup");
                    _SSHGateway.CredentialConnectionGroup = value;
                    DidChangeValue("credentialConnectionGroup");
                    // The .NET event uses the PascalCase property name, while KVO uses the
                    // camelCase exported key. Listeners must match the form for their side.
                    OnPropertyChanged("CredentialConnectionGroup");
                }
            }
        }

        /// <summary>
        /// Follows the same getter and setter pattern as CredentialConnectionGroup, under its own
        /// exported key.
        /// </summary>
        [Export("credentialConnectionID")]
        public string CredentialConnectionID
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.CredentialConnectionID ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.CredentialConnectionID != value)
                {
                    WillChangeValue("credentialConnectionID");
                    _SSHGateway.CredentialConnectionID = value;
                    DidChangeValue("credentialConnectionID");
                    OnPropertyChanged("CredentialConnectionID");
                }
            }
        }

        [Export("credentialDynamicDescription")]
        public string CredentialDynamicDescription
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.CredentialDynamicDescription ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.CredentialDynamicDescription != value)
                {
                    WillChangeValue("credentialDynamicDescription");
                    _SSHGateway.CredentialDynamicDescription = value;
                    DidChangeValue("credentialDynamicDescription");
                    OnPropertyChanged("CredentialDynamicDescription");
                }
            }
        }
        
        /// <summary>
        /// Same pattern as the other credential fields: null is mapped to empty on read, and
        /// notifications are sent only when the value actually changes.
        /// </summary>
        [Export("credentialDynamicValue")]
        public string CredentialDynamicValue
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.CredentialDynamicValue ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.CredentialDynamicValue != value)
                {
                    WillChangeValue("credentialDynamicValue");
                    _SSHGateway.CredentialDynamicValue = value;
                    DidChangeValue("credentialDynamicValue");
                    OnPropertyChanged("CredentialDynamicValue");
                }
            }
        }


        /// <summary>
        /// Changes to Host notify only under "host". Nothing here is derived from it.
        /// </summary>
        [Export("host")]
        public string Host
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.Host ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.Host != value)
                {
                    WillChangeValue("host");
                    _SSHGateway.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }


        /// <summary>
        /// The exported key is "iD", and that exact string is used for the manual KVO calls and in
        /// the switch below. The .NET event uses "ID".
        /// </summary>
        [Export("iD")]
        public string ID
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.ID ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.ID != value)
                {
                    WillChangeValue("iD");
                    _SSHGateway.ID = value;
                    DidChangeValue("iD");
                    OnPropertyChanged("ID");
                }
            }
        }


        /// <summary>
        /// Reads and writes go straight to the gateway's Password. No transformation is applied
        /// here beyond mapping null to empty on read.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.Password ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.Password != value)
                {
                    WillChangeValue("password");
                    _SSHGateway.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }


        /// <summary>
        /// With no gateway held, Port reads as 0, the same value that PortLabel treats as unset.
        /// </summary>
        [Export("port")]
        public int Port
        {
            get
            {
                if (_SSHGateway == null)
                    return default(int);

                return _SSHGateway.Port;
            }
            set
            {
                // The setter compares integers, so writing the current port again sends no
                // notifications.
                if (_SSHGateway.Port != value)
                {
                    // Only the "port" key is notified here. Observers bound to "portString" or
                    // "portLabel" get no change notification from this setter in the shown code.
                    WillChangeValue("port");
                    _SSHGateway.Port = value;
                    DidChangeValue("port");
                    OnPropertyChanged("Port");
                }
            }
        }


        /// <summary>
        /// PortString is read-only and comes from the gateway's own PortString, not from PortLabel.
        /// With no setter, nothing in this model posts KVO notifications for it.
        /// </summary>
        [Export("portString")]
        public string PortString
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PortString ?? string.Empty;
            }
        }


        /// <summary>
        /// Same read-through pattern as the other string properties, with null mapped to empty on
        /// read.
        /// </summary>
        [Export("privateKeyConnectionID")]
        public string PrivateKeyConnectionID
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateKeyConnectionID ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateKeyConnectionID != value)
                {
                    WillChangeValue("privateKeyConnectionID");
                    _SSHGateway.PrivateKeyConnectionID = value;
                    DidChangeValue("privateKeyConnectionID");
                    OnPropertyChanged("PrivateKeyConnectionID");
                }
            }
        }


        /// <summary>
        /// The value is passed through as a string unchanged in both directions.
        /// </summary>
        [Export("privateKeyData")]
        public string PrivateKeyData
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateKeyData ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateKeyData != value)
                {
                    WillChangeValue("privateKeyData");
                    _SSHGateway.PrivateKeyData = value;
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
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateKeyFileName ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateKeyFileName != value)
                {
                    WillChangeValue("privateKeyFileName");
                    _SSHGateway.PrivateKeyFileName = value;
                    DidChangeValue("privateKeyFileName");
                    OnPropertyChanged("PrivateKeyFileName");
                }
            }
        }


        /// <summary>
        /// Same pattern as PrivateKeyData, under the "privateKeyPassPhrase" key.
        /// </summary>
        [Export("privateKeyPassPhrase")]
        public string PrivateKeyPassPhrase
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateKeyPassPhrase ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateKeyPassPhrase != value)
                {
                    WillChangeValue("privateKeyPassPhrase");
                    _SSHGateway.PrivateKeyPassPhrase = value;
                    DidChangeValue("privateKeyPassPhrase");
                    OnPropertyChanged("PrivateKeyPassPhrase");
                }
            }
        }


        [Export("privateKeyPrivateVaultString")]
        public string PrivateKeyPrivateVaultString
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateKeyPrivateVaultString ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateKeyPrivateVaultString != value)
                {
                    WillChangeValue("privateKeyPrivateVaultString");
                    _SSHGateway.PrivateKeyPrivateVaultString = value;
                    DidChangeValue("privateKeyPrivateVaultString");
                    OnPropertyChanged("PrivateKeyPrivateVaultString");
                }
            }
        }


        /// <summary>
        /// Boolean property: with no gateway held it reads false, and the setter notifies only when
        /// the flag actually flips.
        /// </summary>
        [Export("privateKeyPromptForPassPhrase")]
        public bool PrivateKeyPromptForPassPhrase
        {
            get
            {
                if (_SSHGateway == null)
                    return default(bool);

                return _SSHGateway.PrivateKeyPromptForPassPhrase;
            }
            set
            {
                if (_SSHGateway.PrivateKeyPromptForPassPhrase != value)
                {
                    WillChangeValue("privateKeyPromptForPassPhrase");
                    _SSHGateway.PrivateKeyPromptForPassPhrase = value;
                    DidChangeValue("privateKeyPromptForPassPhrase");
                    OnPropertyChanged("PrivateKeyPromptForPassPhrase");
                }
            }
        }


        [Export("privateVaultString")]
        public string PrivateVaultString
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PrivateVaultString ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PrivateVaultString != value)
                {
                    WillChangeValue("privateVaultString");
                    _SSHGateway.PrivateVaultString = value;
                    DidChangeValue("privateVaultString");
                    OnPropertyChanged("PrivateVaultString");
                }
            }
        }


        /// <summary>
        /// Follows the same boolean pattern as PrivateKeyPromptForPassPhrase.
        /// </summary>
        [Export("promptForCredentials")]
        public bool PromptForCredentials
        {
            get
            {
                if (_SSHGateway == null)
                    return default(bool);

                return _SSHGateway.PromptForCredentials;
            }
            set
            {
                if (_SSHGateway.PromptForCredentials != value)
                {
                    WillChangeValue("promptForCredentials");
                    _SSHGateway.PromptForCredentials = value;
                    DidChangeValue("promptForCredentials");
                    OnPropertyChanged("PromptForCredentials");
                }
            }
        }


        [Export("publicKeyComment")]
        public string PublicKeyComment
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PublicKeyComment ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PublicKeyComment != value)
                {
                    WillChangeValue("publicKeyComment");
                    _SSHGateway.PublicKeyComment = value;
                    DidChangeValue("publicKeyComment");
                    OnPropertyChanged("PublicKeyComment");
                }
            }
        }


        /// <summary>
        /// PublicKeyValue and PublicKeyComment are independent properties. Setting one sends no
        /// notification for the other.
        /// </summary>
        [Export("publicKeyValue")]
        public string PublicKeyValue
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.PublicKeyValue ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.PublicKeyValue != value)
                {
                    WillChangeValue("publicKeyValue");
                    _SSHGateway.PublicKeyValue = value;
                    DidChangeValue("publicKeyValue");
                    OnPropertyChanged("PublicKeyValue");
                }
            }
        }


        /// <summary>
        /// SafePassword is stored separately from Password on the gateway. Each has its own key and
        /// notifications, and this model does not link them.
        /// </summary>
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.SafePassword ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    _SSHGateway.SafePassword = value;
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
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.SafePrivateKeyData ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.SafePrivateKeyData != value)
                {
                    WillChangeValue("safePrivateKeyData");
                    _SSHGateway.SafePrivateKeyData = value;
                    DidChangeValue("safePrivateKeyData");
                    OnPropertyChanged("SafePrivateKeyData");
                }
            }
        }


        [Export("safePrivateKeyPassPhrase")]
        public string SafePrivateKeyPassPhrase
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.SafePrivateKeyPassPhrase ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.SafePrivateKeyPassPhrase != value)
                {
                    WillChangeValue("safePrivateKeyPassPhrase");
                    _SSHGateway.SafePrivateKeyPassPhrase = value;
                    DidChangeValue("safePrivateKeyPassPhrase");
                    OnPropertyChanged("SafePrivateKeyPassPhrase");
                }
            }
        }


        /// <summary>
        /// Last of the read-write string properties. Its key "username" is also listed in the
        /// switch of AutomaticallyNotifiesObserversForKey.
        /// </summary>
        [Export("username")]
        public string Username
        {
            get
            {
                if (_SSHGateway == null)
                    return null;

                return _SSHGateway.Username ?? string.Empty;
            }
            set
            {
                if (_SSHGateway.Username != value)
                {
                    WillChangeValue("username");
                    _SSHGateway.Username = value;
                    DidChangeValue("username");
                    OnPropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Exported as the class method that KVO consults for each key. Returning false stops the
        /// runtime from sending its own will/did notifications, so the manual calls in the setters
        /// are not doubled. Any new settable property needs its key added below.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The list holds "ID" in PascalCase, which differs from the exported key "iD" that is
            // handled in the switch. Example: "ID" returns false here, while "iD" passes this
            // check and returns false from the switch.
            List<string> manualList = new List<string>{"ID"};


            if (manualList != null && manualList.Contains(key))
                return false;

            // Each case matches a key whose setter sends manual notifications. The keys must stay
            // identical to the Export strings for opting out to take effect.
            switch (key)
            {
                case "credentialConnectionGroup":
                case "credentialConnectionID":
                case "credentialDynamicDescription":
                case "credentialDynamicValue":
                case "host":
                case "iD":
                case "password":
                case "port":
                case "privateKeyConnectionID":
                case "privateKeyData":
                case "privateKeyFileName":
                case "privateKeyPassPhrase":
                case "privateKeyPrivateVaultString":
                case "privateKeyPromptForPassPhrase":
                case "privateVaultString":
                case "promptForCredentials":
                case "publicKeyComment":
                case "publicKeyValue":
                case "safePassword":
                case "safePrivateKeyData":
                case "safePrivateKeyPassPhrase":
                case "username":
                    // Every listed key falls through to this single false.
                    return false;
                default:
                    break;
            }

            // Keys not listed, such as "portString", "portLabel" or any inherited key, keep
            // automatic notification.
            return true;
        }

        /// <summary>
        /// Exposes the same gateway instance the properties wrap. Changes made directly on it
        /// bypass the setters, so no KVO or PropertyChanged notification is sent.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.SSHGateway SSHGateway
        {
            get { return _SSHGateway; }
        }

        /// <summary>
        /// PortLabel is a display string derived from Port. For example, Port 2222 yields "2222",
        /// while Port 0 yields the lblDefault resource followed by " (22)". With no gateway held,
        /// Port reads 0, so the default label is shown.
        /// </summary>
        [Export("portLabel")]
        public string PortLabel
        {
            get
            {
                // Reads the Port property rather than the field, so the null-gateway guard in
                // Port's getter applies here as well.
                if (Port != 0)
                    return Port.ToString();
                else
                    return UIResources.lblDefault + " (22)";
            }
        }

    }
}
