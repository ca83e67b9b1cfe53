/*
 * Exposes fields of the backing credentials object _credsConnection to Cocoa key-value coding
 * through [Export] properties, so Objective-C bindings can read and write them by key. Every
 * string getter returns null when no backing object is set and maps a null stored value to an
 * empty string. Each bool getter returns false in that case. Each setter writes straight through
 * to _credsConnection only when the value differs, wraps the write in WillChangeValue and
 * DidChangeValue for the exported key, and then calls OnPropertyChanged with the C# property name.
 * No state is kept here beyond the shared _credsConnection field.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class CredentialsConnectionModel : NSObject
    {
        /// <summary>
        /// The exported key is the name Objective-C code and bindings use. It must stay identical
        /// to the strings passed to WillChangeValue and DidChangeValue below, or observers of this
        /// key are never told about changes.
        /// </summary>
        [Export("centrifyPassword")]
        public string CentrifyPassword
        {
            // The two empty states are returned differently. Null means there is no backing object
            // at all, while an empty string means the object exists but holds no value, so a
            // caller can tell the two cases apart.
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CentrifyPassword == null) ? string.Empty : _credsConnection.CentrifyPassword;
            }

            // The setter reads _credsConnection without a null test, so it assumes a backing
            // object has been assigned before any value is written. Only the getter handles the
            // case where no object is set.
            set
            {
                // String inequality here is an ordinal value comparison, so writing the current
                // text again does nothing and sends no notifications. Because the getter turns
                // null into an empty string, a stored null and an incoming empty string still
                // differ. With CentrifyPassword null, setting "" stores "" and fires all three
                // notifications, even though the getter returned "" before and after.
                if (_credsConnection.CentrifyPassword != value)
                {
                    // WillChangeValue has to run before the assignment so key-value observers can
                    // capture the old value. Run after the write, observers asking for the old
                    // value would receive the new one.
                    WillChangeValue("centrifyPassword");

                    _credsConnection.CentrifyPassword = value;

                    // DidChangeValue closes the pair opened above for the same key. Every
                    // WillChangeValue needs a matching DidChangeValue, so an early return between
                    // them would leave the observation unbalanced.
                    DidChangeValue("centrifyPassword");
                    // OnPropertyChanged receives the PascalCase C# property name, not the
                    // camelCase exported key, so the two notification channels identify the same
                    // value by different strings.
                    OnPropertyChanged("CentrifyPassword");
                }
            }
        }

        /// <summary>
        /// This property follows the same pass-through pattern as CentrifyPassword, with its own
        /// key. Renaming it means updating the Export string, both KVO calls and the
        /// OnPropertyChanged name together.
        /// </summary>
        [Export("centrifySafePassword")]
        public string CentrifySafePassword
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CentrifySafePassword == null) ? string.Empty : _credsConnection.CentrifySafePassword;
            }

            set
            {
                // Only this key is announced. A change here does not notify observers of
                // centrifyPassword, even though both values live on the same backing object.
                if (_credsConnection.CentrifySafePassword != value)
                {
                    WillChangeValue("centrifySafePassword");

                    _credsConnection.CentrifySafePassword = value;

                    DidChangeValue("centrifySafePassword");
                    OnPropertyChanged("CentrifySafePassword");
                }
            }
        }

        [Export("centrifyTenantURL")]
        public string CentrifyTenantURL
        {
            get
            {
                // The null test is written without parentheses, but the result matches the other
                // getters: null without a backing object, otherwise the stored URL or an empty
                // string. No trimming or URL validation happens on either read or write.
                if (_credsConnection == null)
                    return null;
                else
                    return _credsConnection.CentrifyTenantURL == null ? string.Empty : _credsConnection.CentrifyTenantURL;
            }

            set
            {
                if (_credsConnection.CentrifyTenantURL != value)
                {
                    WillChangeValue("centrifyTenantURL");

                    _credsConnection.CentrifyTenantURL = value;

                    DidChangeValue("centrifyTenantURL");
                    OnPropertyChanged("CentrifyTenantURL");
                }
            }
        }

        /// <summary>
        /// Unlike the string properties, a bool has no null-to-empty mapping, and the value is
        /// passed straight to and from the backing object.
        /// </summary>
        [Export("centrifyUseMyAccountSettings")]
        public bool CentrifyUseMyAccountSettings
        {
            get
            {
                // With no backing object the getter reports false, so callers cannot tell a
                // missing object from one whose setting is false.
                if (_credsConnection == null)
                    return false;
                return _credsConnection.CentrifyUseMyAccountSettings;
            }

            set
            {
                // This is a value-type comparison. Assigning the current flag again, for example
                // true over true, does nothing, while flipping true to false stores false and
                // sends one will/did pair and one OnPropertyChanged call.
                if (_credsConnection.CentrifyUseMyAccountSettings != value)
                {
                    WillChangeValue("centrifyUseMyAccountSettings");

                    _credsConnection.CentrifyUseMyAccountSettings = value;

                    DidChangeValue("centrifyUseMyAccountSettings");
                    OnPropertyChanged("CentrifyUseMyAccountSettings");
                }
            }
        }

        [Export("centrifyUsername")]
        public string CentrifyUsername
        {
            get
            {
                // The getter returns null only when _credsConnection is null; an unset username
                // reads back as an empty string.
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CentrifyUsername == null) ? string.Empty : _credsConnection.CentrifyUsername;
            }

            set
            {
                if (_credsConnection.CentrifyUsername != value)
                {
                    WillChangeValue("centrifyUsername");

                    _credsConnection.CentrifyUsername = value;

                    DidChangeValue("centrifyUsername");
                    OnPropertyChanged("CentrifyUsername");
                }
            }
        }

        /// <summary>
        /// This property exposes the backing object's ClearTextConnectionString as its own key,
        /// separate from connectionString below.
        /// </summary>
        [Export("clearTextConnectionString")]
        public string ClearTextConnectionString
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ClearTextConnectionString == null) ? string.Empty : _credsConnection.ClearTextConnectionString;
            }

            set
            {
                // This setter only announces clearTextConnectionString. Observers of
                // connectionString receive no notification from it, whatever the backing object
                // does with the value.
                if (_credsConnection.ClearTextConnectionString != value)
                {
                    WillChangeValue("clearTextConnectionString");

                    _credsConnection.ClearTextConnectionString = value;

                    DidChangeValue("clearTextConnectionString");
                    OnPropertyChanged("ClearTextConnectionString");
                }
            }
        }

        /// <summary>
        /// The space before the parentheses in the attribute is ordinary C# syntax and does not
        /// change the exported key.
        /// </summary>
        [Export ("clientID")]
        public string ClientID
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ClientID == null) ? string.Empty : _credsConnection.ClientID;
            }

            set
            {
                // The comparison runs against the raw stored value, not the getter's result. That
                // is why a null stored ID and an incoming empty string count as a change.
                if (_credsConnection.ClientID != value)
                {
                    WillChangeValue("clientID");

                    _credsConnection.ClientID = value;

                    DidChangeValue("clientID");
                    OnPropertyChanged("ClientID");
                }
            }
        }

        /// <summary>
        /// The secret passes through unchanged in both directions. The getter substitutes an empty
        /// string only when the stored value is null.
        /// </summary>
        [Export ("clientSecret")]
        public string ClientSecret
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ClientSecret == null) ? string.Empty : _credsConnection.ClientSecret;
            }

            set
            {
                if (_credsConnection.ClientSecret != value)
                {
                    WillChangeValue("clientSecret");

                    _credsConnection.ClientSecret = value;

                    DidChangeValue("clientSecret");
                    OnPropertyChanged("ClientSecret");
                }
            }
        }

        /// <summary>
        /// This key is separate from clearTextConnectionString, and the setter writes only
        /// ConnectionString on the backing object.
        /// </summary>
        [Export("connectionString")]
        public string ConnectionString
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ConnectionString == null) ? string.Empty : _credsConnection.ConnectionString;
            }

            set
            {
                if (_credsConnection.ConnectionString != value)
                {
                    WillChangeValue("connectionString");

                    _credsConnection.ConnectionString = value;

                    DidChangeValue("connectionString");
                    OnPropertyChanged("ConnectionString");
                }
            }
        }

        /// <summary>
        /// The advanced parameters are held as a single string. Neither accessor parses them or
        /// merges them with connectionString.
        /// </summary>
        [Export("connectionStringAdvancedParameters")]
        public string ConnectionStringAdvancedParameters
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ConnectionStringAdvancedParameters == null) ? string.Empty : _credsConnection.ConnectionStringAdvancedParameters;
            }

            set
            {
                if (_credsConnection.ConnectionStringAdvancedParameters != value)
                {
                    WillChangeValue("connectionStringAdvancedParameters");

                    _credsConnection.ConnectionStringAdvancedParameters = value;

                    DidChangeValue("connectionStringAdvancedParameters");
                    OnPropertyChanged("ConnectionStringAdvancedParameters");
                }
            }
        }

        /// <summary>
        /// The subtype is a free string here. Any value, including an empty one, is stored as given
        /// when it differs from the current one.
        /// </summary>
        [Export ("connectionSubType")]
        public string ConnectionSubType
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.ConnectionSubType == null) ? string.Empty : _credsConnection.ConnectionSubType;
            }

            set
            {
                if (_credsConnection.ConnectionSubType != value)
                {
                    WillChangeValue("connectionSubType");

                    _credsConnection.ConnectionSubType = value;

                    DidChangeValue("connectionSubType");
                    OnPropertyChanged("ConnectionSubType");
                }
            }
        }

        /// <summary>
        /// The null handling is the same as for the other strings: null for no backing object, and
        /// an empty string for an unset entry.
        /// </summary>
        [Export ("credentialManagerEntry")]
        public string CredentialManagerEntry
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CredentialManagerEntry == null) ? string.Empty : _credsConnection.CredentialManagerEntry;
            }

            set
            {
                if (_credsConnection.CredentialManagerEntry != value)
                {
                    WillChangeValue("credentialManagerEntry");

                    _credsConnection.CredentialManagerEntry = value;

                    DidChangeValue("credentialManagerEntry");
                    OnPropertyChanged("CredentialManagerEntry");
                }
            }
        }

        /// <summary>
        /// The link ID is held as plain text, and no format check is applied before it is written
        /// to the backing object.
        /// </summary>
        [Export("customCredentialLinkID")]
        public string CustomCredentialLinkID
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomCredentialLinkID == null) ? string.Empty : _credsConnection.CustomCredentialLinkID;
            }

            set
            {
                if (_credsConnection.CustomCredentialLinkID != value)
                {
                    WillChangeValue("customCredentialLinkID");

                    _credsConnection.CustomCredentialLinkID = value;

                    DidChangeValue("customCredentialLinkID");
                    OnPropertyChanged("CustomCredentialLinkID");
                }
            }
        }

        /// <summary>
        /// Changing the script does not reset or notify the five numbered parameter keys that
        /// follow; each one is set and observed on its own.
        /// </summary>
        [Export("customScript")]
        public string CustomScript
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScript == null) ? string.Empty : _credsConnection.CustomScript;
            }

            set
            {
                if (_credsConnection.CustomScript != value)
                {
                    WillChangeValue("customScript");

                    _credsConnection.CustomScript = value;

                    DidChangeValue("customScript");
                    OnPropertyChanged("CustomScript");
                }
            }
        }

        /// <summary>
        /// Parameters 1 to 5 are independent keys, each with its own Export name, notification pair
        /// and OnPropertyChanged name. Adding a sixth means repeating the whole block with matching
        /// strings.
        /// </summary>
        [Export("customScriptParameter1")]
        public string CustomScriptParameter1
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScriptParameter1 == null) ? string.Empty : _credsConnection.CustomScriptParameter1;
            }

            set
            {
                if (_credsConnection.CustomScriptParameter1 != value)
                {
                    WillChangeValue("customScriptParameter1");

                    _credsConnection.CustomScriptParameter1 = value;

                    DidChangeValue("customScriptParameter1");
                    OnPropertyChanged("CustomScriptParameter1");
                }
            }
        }

        [Export("customScriptParameter2")]
        public string CustomScriptParameter2
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScriptParameter2 == null) ? string.Empty : _credsConnection.CustomScriptParameter2;
            }

            set
            {
                if (_credsConnection.CustomScriptParameter2 != value)
                {
                    WillChangeValue("customScriptParameter2");

                    _credsConnection.CustomScriptParameter2 = value;

                    DidChangeValue("customScriptParameter2");
                    OnPropertyChanged("CustomScriptParameter2");
                }
            }
        }

        [Export("customScriptParameter3")]
        public string CustomScriptParameter3
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScriptParameter3 == null) ? string.Empty : _credsConnection.CustomScriptParameter3;
            }

            set
            {
                // As with the other parameters, assigning an identical value skips the
                // notifications entirely.
                if (_credsConnection.CustomScriptParameter3 != value)
                {
                    WillChangeValue("customScriptParameter3");

                    _credsConnection.CustomScriptParameter3 = value;

                    DidChangeValue("customScriptParameter3");
                    OnPropertyChanged("CustomScriptParameter3");
                }
            }
        }

        [Export("customScriptParameter4")]
        public string CustomScriptParameter4
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScriptParameter4 == null) ? string.Empty : _credsConnection.CustomScriptParameter4;
            }

            set
            {
                if (_credsConnection.CustomScriptParameter4 != value)
                {
                    WillChangeValue("customScriptParameter4");

                    _credsConnection.CustomScriptParameter4 = value;

                    DidChangeValue("customScriptParameter4");
                    OnPropertyChanged("CustomScriptParameter4");
                }
            }
        }

        /// <summary>
        /// This is the last of the numbered parameters, and its key string differs from the others
        /// only by the final digit. A copy-paste slip in any one of its three name strings would
        /// leave bindings out of sync without a compile error.
        /// </summary>
        [Export("customScriptParameter5")]
        public string CustomScriptParameter5
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CustomScriptParameter5 == null) ? string.Empty : _credsConnection.CustomScriptParameter5;
            }

            set
            {
                if (_credsConnection.CustomScriptParameter5 != value)
                {
                    WillChangeValue("customScriptParameter5");

                    _credsConnection.CustomScriptParameter5 = value;

                    DidChangeValue("customScriptParameter5");
                    OnPropertyChanged("CustomScriptParameter5");
                }
            }
        }

        /// <summary>
        /// The string keys for the CyberArk fields start here. Each one follows the same
        /// null-to-empty read and compare-before-write pattern.
        /// </summary>
        [Export("cyberArkAAMConnectionID")]
        public string CyberArkAAMConnectionID
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAAMConnectionID == null) ? string.Empty : _credsConnection.CyberArkAAMConnectionID;
            }

            set
            {
                if (_credsConnection.CyberArkAAMConnectionID != value)
                {
                    WillChangeValue("cyberArkAAMConnectionID");

                    _credsConnection.CyberArkAAMConnectionID = value;

                    DidChangeValue("cyberArkAAMConnectionID");
                    OnPropertyChanged("CyberArkAAMConnectionID");
                }
            }
        }

        [Export("cyberArkAccountID")]
        public string CyberArkAccountID
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAccountID == null) ? string.Empty : _credsConnection.CyberArkAccountID;
            }

            set
            {
                if (_credsConnection.CyberArkAccountID != value)
                {
                    WillChangeValue("cyberArkAccountID");

                    _credsConnection.CyberArkAccountID = value;

                    DidChangeValue("cyberArkAccountID");
                    OnPropertyChanged("CyberArkAccountID");
                }
            }
        }

        [Export("cyberArkAimApplicationId")]
        public string CyberArkAimApplicationId
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimApplicationId == null) ? string.Empty : _credsConnection.CyberArkAimApplicationId;
            }

            set
            {
                if (_credsConnection.CyberArkAimApplicationId != value)
                {
                    WillChangeValue("cyberArkAimApplicationId");

                    _credsConnection.CyberArkAimApplicationId = value;

                    DidChangeValue("cyberArkAimApplicationId");
                    OnPropertyChanged("CyberArkAimApplicationId");
                }
            }
        }

        /// <summary>
        /// The thumbprint is stored exactly as entered; neither accessor changes its case or strips
        /// spaces.
        /// </summary>
        [Export("cyberArkAimCertificateThumbprint")]
        public string CyberArkAimCertificateThumbprint
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimCertificateThumbprint == null) ? string.Empty : _credsConnection.CyberArkAimCertificateThumbprint;
            }

            set
            {
                if (_credsConnection.CyberArkAimCertificateThumbprint != value)
                {
                    WillChangeValue("cyberArkAimCertificateThumbprint");

                    _credsConnection.CyberArkAimCertificateThumbprint = value;

                    DidChangeValue("cyberArkAimCertificateThumbprint");
                    OnPropertyChanged("CyberArkAimCertificateThumbprint");
                }
            }
        }

        [Export("cyberArkAimFolder")]
        public string CyberArkAimFolder
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimFolder == null) ? string.Empty : _credsConnection.CyberArkAimFolder;
            }

            set
            {
                if (_credsConnection.CyberArkAimFolder != value)
                {
                    WillChangeValue("cyberArkAimFolder");

                    _credsConnection.CyberArkAimFolder = value;

                    DidChangeValue("cyberArkAimFolder");
                    OnPropertyChanged("CyberArkAimFolder");
                }
            }
        }

        /// <summary>
        /// Folder and object are kept as two separate keys. A binding that edits both sends two
        /// independent notification sequences, one per setter call.
        /// </summary>
        [Export("cyberArkAimObject")]
        public string CyberArkAimObject
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimObject == null) ? string.Empty : _credsConnection.CyberArkAimObject;
            }

            set
            {
                if (_credsConnection.CyberArkAimObject != value)
                {
                    WillChangeValue("cyberArkAimObject");

                    _credsConnection.CyberArkAimObject = value;

                    DidChangeValue("cyberArkAimObject");
                    OnPropertyChanged("CyberArkAimObject");
                }
            }
        }

        [Export("cyberArkAimPromptForReason")]
        public bool CyberArkAimPromptForReason
        {
            get
            {
                // As with CentrifyUseMyAccountSettings, the getter gives false when there is no
                // backing object and otherwise returns the stored flag.
                if (_credsConnection == null)
                    return false;
                return _credsConnection.CyberArkAimPromptForReason;
            }

            set
            {
                // Assigning the current flag is ignored. Only a real change raises the will/did
                // pair and OnPropertyChanged.
                if (_credsConnection.CyberArkAimPromptForReason != value)
                {
                    WillChangeValue("cyberArkAimPromptForReason");

                    _credsConnection.CyberArkAimPromptForReason = value;

                    DidChangeValue("cyberArkAimPromptForReason");
                    OnPropertyChanged("CyberArkAimPromptForReason");
                }
            }
        }

        /// <summary>
        /// This application ID is a different key from cyberArkAimApplicationId above; the two are
        /// stored and announced separately.
        /// </summary>
        [Export("cyberArkAimSafeApplicationId")]
        public string CyberArkAimSafeApplicationId
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimSafeApplicationId == null) ? string.Empty : _credsConnection.CyberArkAimSafeApplicationId;
            }

            set
            {
                if (_credsConnection.CyberArkAimSafeApplicationId != value)
                {
                    WillChangeValue("cyberArkAimSafeApplicationId");

                    _credsConnection.CyberArkAimSafeApplicationId = value;

                    DidChangeValue("cyberArkAimSafeApplicationId");
                    OnPropertyChanged("CyberArkAimSafeApplicationId");
                }
            }
        }

        [Export("cyberArkAimSafeName")]
        public string CyberArkAimSafeName
        {
            get
            {
                if (_credsConnection == null)
                    return null;
                else
                    return (_credsConnection.CyberArkAimSafeName == null) ? string.Empty : _credsConnection.CyberArkAimSafeName;
            }

            set
            {
                if (_credsConnection.CyberArkAimSafeName != value)
                {
                    WillChangeValue("cyberArkAimSafeName");

                    _credsConnection.CyberArkAimSafeName = value;

                    DidChangeValue("cyberArkAimSafeName");
                    // The C# name and the exported key differ only in the case of the first
                    // letter, the same convention every property here follows.
                    OnPropertyChanged("CyberArkAimSafeName");
                }
            }
        }
    }
}
