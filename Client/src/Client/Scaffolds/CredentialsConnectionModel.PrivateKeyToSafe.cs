/*
 * Exposes credential fields of the wrapped cc23c438bf8fd003014b7bcac03830f33 object to Cocoa
 * key-value coding, so bound controls can read and edit them. Each property forwards to the member
 * with the same name on that field. Getters turn a missing field into null or false, and turn a
 * null string into an empty string. Setters write only when the value differs, bracket the write
 * with WillChangeValue and DidChangeValue using the exported key, and then raise OnPropertyChanged
 * with the C# name, so both Cocoa observers and .NET listeners see one change. The field must be
 * assigned before any setter runs, because setters dereference it without a check.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
    public partial class CredentialsConnectionModel : NSObject
    {
        /// <summary>
        /// The Export attribute registers this property with the Objective-C runtime under the key
        /// privateKeyOverridePassword. Cocoa bindings and key-value coding look it up by that exact
        /// string, so it must match the strings passed to WillChangeValue and DidChangeValue in the
        /// setter.
        /// </summary>
        [Export("privateKeyOverridePassword")]
        public string PrivateKeyOverridePassword
        {
            get
            {
                // With no wrapped object there is nothing to read, so null is returned rather than
                // an empty string. A caller can tell a missing model (null) apart from a model
                // whose password is unset (empty).
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverridePassword == null)
                {
                    // A null stored value is reported as string.Empty, so a text field bound to
                    // this key shows a blank entry instead of receiving nil.
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverridePassword;
            }
            // Unlike the getter, the setter has no null test on the wrapped object, so the field
            // must be assigned before any value is written through this property.
            set
            {
                // C# string != compares contents, so writing the same text again does nothing and
                // raises no notification. Example: the stored value is null, the getter shows "",
                // and the control writes "" back. Because "" != null is true, "" is stored and
                // observers are told.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverridePassword != value)
                {
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // because key-value observers take the old value at the first call and the new
                    // value at the second. Reversing or dropping either call leaves observers with
                    // a wrong or missing change.
                    WillChangeValue("privateKeyOverridePassword");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverridePassword = value;
                    DidChangeValue("privateKeyOverridePassword");

                    // OnPropertyChanged runs after the Cocoa pair and receives the C# name rather
                    // than the exported key, so .NET listeners match on
                    // PrivateKeyOverridePassword.
                    OnPropertyChanged("PrivateKeyOverridePassword");
                }
            }
        }


        /// <summary>
        /// Same pattern under the key privateKeyOverrideUsername. That string appears three times
        /// in this property, and all three must stay equal to the Export name.
        /// </summary>
        [Export("privateKeyOverrideUsername")]
        public string PrivateKeyOverrideUsername
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // Example: with the wrapped object present and its username unset, this branch
                // returns "" rather than null.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverrideUsername == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverrideUsername;
            }
            set
            {
                // Assigning null when the stored value is already null is a no-op, since null !=
                // null is false. Assigning null over "" does store null, and the getter later
                // reports it as "" again.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverrideUsername != value)
                {
                    WillChangeValue("privateKeyOverrideUsername");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyOverrideUsername = value;
                    DidChangeValue("privateKeyOverrideUsername");

                    // A listener receives this name only when the stored username actually
                    // changed. Repeated writes of equal text produce no event.
                    OnPropertyChanged("PrivateKeyOverrideUsername");
                }
            }
        }


        /// <summary>
        /// Exported as privateKeyPassPhrase. Only the first letter of the C# name is lowered, so
        /// the capital P of PassPhrase stays in the key.
        /// </summary>
        [Export("privateKeyPassPhrase")]
        public string PrivateKeyPassPhrase
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    // The null result for a missing wrapped object matches every other string
                    // property in this class.
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPassPhrase == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPassPhrase;
            }
            set
            {
                // Each distinct value produces exactly one Will/Did pair and one
                // OnPropertyChanged, in that order.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPassPhrase != value)
                {
                    WillChangeValue("privateKeyPassPhrase");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPassPhrase = value;
                    DidChangeValue("privateKeyPassPhrase");

                    OnPropertyChanged("PrivateKeyPassPhrase");
                }
            }
        }

        /// <summary>
        /// Boolean properties follow the same shape with a single fallback: a missing wrapped
        /// object reads as false.
        /// </summary>
        [Export("privateKeyPromptForPassPhrase")]
        public bool PrivateKeyPromptForPassPhrase
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    // False is also what a cleared flag reads as, so a bound checkbox shows
                    // unchecked both with no wrapped object and with the flag off.
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPromptForPassPhrase;
            }
            set
            {
                // Because the test is a plain bool comparison, toggling true then back to false
                // sends two full notification rounds, while re-sending the current state sends
                // none.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPromptForPassPhrase != value)
                {
                    WillChangeValue("privateKeyPromptForPassPhrase");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyPromptForPassPhrase = value;
                    DidChangeValue("privateKeyPromptForPassPhrase");

                    OnPropertyChanged("PrivateKeyPromptForPassPhrase");
                }
            }
        }

        /// <summary>
        /// Exported as promptForCredential. There is no separate null branch here because the
        /// member is a bool and cannot be null.
        /// </summary>
        [Export("promptForCredential")]
        public bool PromptForCredential
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PromptForCredential;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PromptForCredential != value)
                {
                    // The key passed here is the exported camel-case name, not the C# property
                    // name. Observers bound to promptForCredential would not react to a
                    // notification sent under any other spelling.
                    WillChangeValue("promptForCredential");
                    cc23c438bf8fd003014b7bcac03830f33.PromptForCredential = value;
                    DidChangeValue("promptForCredential");

                    OnPropertyChanged("PromptForCredential");
                }
            }
        }

        /// <summary>
        /// Reads and writes the flag with the same name on the wrapped object, using the same false
        /// fallback and change test as the flag above.
        /// </summary>
        [Export("promptForPassword")]
        public bool PromptForPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.PromptForPassword;
            }
            set
            {
                // Example: the stored value is true and the control writes false. Since true !=
                // false, the flag becomes false between the Will and Did calls, and then
                // PromptForPassword is reported.
                if (cc23c438bf8fd003014b7bcac03830f33.PromptForPassword != value)
                {
                    WillChangeValue("promptForPassword");
                    cc23c438bf8fd003014b7bcac03830f33.PromptForPassword = value;
                    DidChangeValue("promptForPassword");

                    OnPropertyChanged("PromptForPassword");
                }
            }
        }

        /// <summary>
        /// The string properties from here on repeat the two-level fallback: null without a wrapped
        /// object, empty text for an unset value, and the stored text otherwise.
        /// </summary>
        [Export("roboFormAccountName")]
        public string RoboFormAccountName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // Example: a stored null gives "", and a stored "abc" gives "abc" unchanged.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormAccountName == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormAccountName;
            }
            set
            {
                // No trimming or validation happens before the comparison, so "abc " and "abc"
                // count as different values and both are stored as written.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormAccountName != value)
                {
                    WillChangeValue("roboFormAccountName");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormAccountName = value;
                    DidChangeValue("roboFormAccountName");

                    OnPropertyChanged("RoboFormAccountName");
                }
            }
        }

        /// <summary>
        /// Exported with a lower-case first letter, while the name passed to OnPropertyChanged at
        /// the end keeps its upper-case first letter.
        /// </summary>
        [Export("roboFormAlwaysPromptForPassword")]
        public bool RoboFormAlwaysPromptForPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptForPassword;
            }
            set
            {
                // A missing wrapped object is not guarded here as it is in the getter, so writes
                // depend on the field being set.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptForPassword != value)
                {
                    WillChangeValue("roboFormAlwaysPromptForPassword");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptForPassword = value;
                    DidChangeValue("roboFormAlwaysPromptForPassword");

                    OnPropertyChanged("RoboFormAlwaysPromptForPassword");
                }
            }
        }


        /// <summary>
        /// Flag properties do no validation. Any true or false written by a binding is stored as
        /// given once it differs from the current value.
        /// </summary>
        [Export("roboFormAlwaysPromptWithList")]
        public bool RoboFormAlwaysPromptWithList
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptWithList;
            }
            set
            {
                // The old value is read once for the comparison. The assignment then happens
                // strictly between the two key-value calls.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptWithList != value)
                {
                    WillChangeValue("roboFormAlwaysPromptWithList");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormAlwaysPromptWithList = value;
                    DidChangeValue("roboFormAlwaysPromptWithList");

                    OnPropertyChanged("RoboFormAlwaysPromptWithList");
                }
            }
        }
        
        /// <summary>
        /// The exported key and the two notification keys are plain string literals, so a rename of
        /// the C# property does not update them.
        /// </summary>
        [Export("roboFormDomainKey")]
        public string RoboFormDomainKey
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // Only null is mapped to empty here. A stored "" passes through the final return
                // unchanged, so both cases look alike to the caller.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormDomainKey == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormDomainKey;
            }
            set
            {
                // An empty string and null count as different values, so clearing the field
                // through the UI stores "" even though the getter already showed "" for null.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormDomainKey != value)
                {
                    WillChangeValue("roboFormDomainKey");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormDomainKey = value;
                    DidChangeValue("roboFormDomainKey");

                    OnPropertyChanged("RoboFormDomainKey");
                }
            }
        }


        /// <summary>
        /// Same forwarding property. Its key keeps only the first letter lowered, matching the rule
        /// used for every Export in this class.
        /// </summary>
        [Export("roboFormEmail")]
        public string RoboFormEmail
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // Example: the wrapped object exists but holds no email, so this returns "" and a
                // bound field shows it empty.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormEmail == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormEmail;
            }
            set
            {
                // Equal text skips all three notifications, which keeps bindings from re-entering
                // this setter in a loop when they echo the value back.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormEmail != value)
                {
                    WillChangeValue("roboFormEmail");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormEmail = value;
                    DidChangeValue("roboFormEmail");

                    OnPropertyChanged("RoboFormEmail");
                }
            }
        }

        /// <summary>
        /// A password is handled exactly like the other strings: passed through as text with no
        /// transformation in either direction.
        /// </summary>
        [Export("roboFormPassword")]
        public string RoboFormPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // While the wrapped object exists, reading an unset password yields "" and never
                // null. Only a missing wrapped object yields null.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormPassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormPassword;
            }
            set
            {
                // After this comparison succeeds, the new text replaces the old one on the wrapped
                // object with no intermediate copy held in this property.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormPassword != value)
                {
                    WillChangeValue("roboFormPassword");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormPassword = value;
                    DidChangeValue("roboFormPassword");

                    OnPropertyChanged("RoboFormPassword");
                }
            }
        }

        /// <summary>
        /// Key string properties use the same null-to-empty mapping. A caller that needs to know
        /// whether a value was ever set cannot learn it from this getter.
        /// </summary>
        [Export("roboFormPasswordKey")]
        public string RoboFormPasswordKey
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormPasswordKey == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormPasswordKey;
            }
            set
            {
                // Example: the stored value is "k1" and the control writes "k1", so the setter
                // does nothing. Writing "k2" changes it and notifies observers under the exported
                // key and then the C# name.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormPasswordKey != value)
                {
                    WillChangeValue("roboFormPasswordKey");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormPasswordKey = value;
                    DidChangeValue("roboFormPasswordKey");

                    OnPropertyChanged("RoboFormPasswordKey");
                }
            }
        }

        /// <summary>
        /// The last of this group follows the same getter fallbacks and setter order as the key
        /// property just above.
        /// </summary>
        [Export("roboFormUsernameKey")]
        public string RoboFormUsernameKey
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormUsernameKey == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RoboFormUsernameKey;
            }
            set
            {
                // Observers registered for this key see a change only after DidChangeValue, by
                // which point the wrapped object already holds the new value.
                if (cc23c438bf8fd003014b7bcac03830f33.RoboFormUsernameKey != value)
                {
                    WillChangeValue("roboFormUsernameKey");
                    cc23c438bf8fd003014b7bcac03830f33.RoboFormUsernameKey = value;
                    DidChangeValue("roboFormUsernameKey");

                    OnPropertyChanged("RoboFormUsernameKey");
                }
            }
        }

        /// <summary>
        /// The exported key lowers only the first letter of the C# name and leaves the following
        /// capitals of the acronym as they are, so bindings must use that exact spelling.
        /// </summary>
        [Export("rSASecurIDPin")]
        public string RSASecurIDPin
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                // A PIN is kept as a string, so leading zeros survive and an unset PIN reads as
                // "".
                if (cc23c438bf8fd003014b7bcac03830f33.RSASecurIDPin == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RSASecurIDPin;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.RSASecurIDPin != value)
                {
                    WillChangeValue("rSASecurIDPin");
                    cc23c438bf8fd003014b7bcac03830f33.RSASecurIDPin = value;
                    DidChangeValue("rSASecurIDPin");

                    OnPropertyChanged("RSASecurIDPin");
                }
            }
        }

        /// <summary>
        /// A flag in the same group. It defaults to false both when the wrapped object is missing
        /// and when the flag is cleared.
        /// </summary>
        [Export("rSASecurIDUseMyAccountSettings")]
        public bool RSASecurIDUseMyAccountSettings
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return false;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUseMyAccountSettings;
            }
            set
            {
                // Only a real flip between true and false reaches the notification calls.
                if (cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUseMyAccountSettings != value)
                {
                    WillChangeValue("rSASecurIDUseMyAccountSettings");
                    cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUseMyAccountSettings = value;
                    DidChangeValue("rSASecurIDUseMyAccountSettings");

                    OnPropertyChanged("RSASecurIDUseMyAccountSettings");
                }
            }
        }

        /// <summary>
        /// Username in the same group, with the string fallbacks described for the other properties
        /// here.
        /// </summary>
        [Export("rSASecurIDUsername")]
        public string RSASecurIDUsername
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUsername == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUsername;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUsername != value)
                {
                    WillChangeValue("rSASecurIDUsername");
                    cc23c438bf8fd003014b7bcac03830f33.RSASecurIDUsername = value;
                    DidChangeValue("rSASecurIDUsername");

                    OnPropertyChanged("RSASecurIDUsername");
                }
            }
        }

        /// <summary>
        /// Exported as safeAPIKey, with API still in capitals after the first letter is lowered.
        /// </summary>
        [Export("safeAPIKey")]
        public string SafeAPIKey
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeAPIKey == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeAPIKey;
            }
            set
            {
                // The key value is compared and stored as opaque text. Nothing here checks its
                // format or length.
                if (cc23c438bf8fd003014b7bcac03830f33.SafeAPIKey != value)
                {
                    WillChangeValue("safeAPIKey");
                    cc23c438bf8fd003014b7bcac03830f33.SafeAPIKey = value;
                    DidChangeValue("safeAPIKey");

                    OnPropertyChanged("SafeAPIKey");
                }
            }
        }

        /// <summary>
        /// A secret for a key-vault connection, forwarded with the same null and empty handling as
        /// the other strings.
        /// </summary>
        [Export("safeAzureKeyVaultClientSecret")]
        public string SafeAzureKeyVaultClientSecret
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeAzureKeyVaultClientSecret == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeAzureKeyVaultClientSecret;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeAzureKeyVaultClientSecret != value)
                {
                    WillChangeValue("safeAzureKeyVaultClientSecret");
                    cc23c438bf8fd003014b7bcac03830f33.SafeAzureKeyVaultClientSecret = value;
                    DidChangeValue("safeAzureKeyVaultClientSecret");

                    OnPropertyChanged("SafeAzureKeyVaultClientSecret");
                }
            }
        }

        /// <summary>
        /// Password property whose getter and setter follow the pattern of SafeAPIKey above.
        /// </summary>
        [Export("safeBitwardenPassword")]
        public string SafeBitwardenPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeBitwardenPassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeBitwardenPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeBitwardenPassword != value)
                {
                    WillChangeValue("safeBitwardenPassword");
                    cc23c438bf8fd003014b7bcac03830f33.SafeBitwardenPassword = value;
                    DidChangeValue("safeBitwardenPassword");

                    OnPropertyChanged("SafeBitwardenPassword");
                }
            }
        }

        /// <summary>
        /// Client secret forwarded unchanged. A stored null is reported as "", and a write of ""
        /// over null is stored.
        /// </summary>
        [Export("safeClientSecret")]
        public string SafeClientSecret
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeClientSecret == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeClientSecret;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeClientSecret != value)
                {
                    WillChangeValue("safeClientSecret");
                    cc23c438bf8fd003014b7bcac03830f33.SafeClientSecret = value;
                    DidChangeValue("safeClientSecret");

                    OnPropertyChanged("SafeClientSecret");
                }
            }
        }

        /// <summary>
        /// The connection string is returned as stored and is not parsed or checked by this class.
        /// </summary>
        [Export("safeConnectionString")]
        public string SafeConnectionString
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeConnectionString == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeConnectionString;
            }
            set
            {
                // Example: the stored value is "a=1" and the control writes "a=1;". The strings
                // differ, so the longer text is stored and both notification styles fire.
                if (cc23c438bf8fd003014b7bcac03830f33.SafeConnectionString != value)
                {
                    WillChangeValue("safeConnectionString");
                    cc23c438bf8fd003014b7bcac03830f33.SafeConnectionString = value;
                    DidChangeValue("safeConnectionString");

                    OnPropertyChanged("SafeConnectionString");
                }
            }
        }

        /// <summary>
        /// Password property in the same pattern. Its exported key differs from the C# name only in
        /// the first letter.
        /// </summary>
        [Export("safeDashlanePassword")]
        public string SafeDashlanePassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeDashlanePassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeDashlanePassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeDashlanePassword != value)
                {
                    WillChangeValue("safeDashlanePassword");
                    cc23c438bf8fd003014b7bcac03830f33.SafeDashlanePassword = value;
                    DidChangeValue("safeDashlanePassword");

                    OnPropertyChanged("SafeDashlanePassword");
                }
            }
        }

        /// <summary>
        /// Another string member passed through with the same fallbacks. Its suffix is used here
        /// exactly as the wrapped object names it.
        /// </summary>
        [Export("safeDashlaneUKI")]
        public string SafeDashlaneUKI
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeDashlaneUKI == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeDashlaneUKI;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeDashlaneUKI != value)
                {
                    WillChangeValue("safeDashlaneUKI");
                    cc23c438bf8fd003014b7bcac03830f33.SafeDashlaneUKI = value;
                    DidChangeValue("safeDashlaneUKI");

                    OnPropertyChanged("SafeDashlaneUKI");
                }
            }
        }

        /// <summary>
        /// A vault password forwarded like the other secrets, with null mapped to "" on read.
        /// </summary>
        [Export("safeHashiCorpVaultPassword")]
        public string SafeHashiCorpVaultPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultPassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultPassword != value)
                {
                    WillChangeValue("safeHashiCorpVaultPassword");
                    cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultPassword = value;
                    DidChangeValue("safeHashiCorpVaultPassword");

                    OnPropertyChanged("SafeHashiCorpVaultPassword");
                }
            }
        }

        /// <summary>
        /// The token is handled as plain text. An empty token and an unset token both read as "".
        /// </summary>
        [Export("safeHashiCorpVaultToken")]
        public string SafeHashiCorpVaultToken
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultToken == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultToken;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultToken != value)
                {
                    WillChangeValue("safeHashiCorpVaultToken");
                    cc23c438bf8fd003014b7bcac03830f33.SafeHashiCorpVaultToken = value;
                    DidChangeValue("safeHashiCorpVaultToken");

                    OnPropertyChanged("SafeHashiCorpVaultToken");
                }
            }
        }

        /// <summary>
        /// Master password property. Its setter keeps the compare, Will, assign, Did,
        /// OnPropertyChanged order used throughout this class.
        /// </summary>
        [Export("safeKasperskyMasterPassword")]
        public string SafeKasperskyMasterPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyMasterPassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyMasterPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyMasterPassword != value)
                {
                    WillChangeValue("safeKasperskyMasterPassword");
                    cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyMasterPassword = value;
                    DidChangeValue("safeKasperskyMasterPassword");

                    OnPropertyChanged("SafeKasperskyMasterPassword");
                }
            }
        }

        /// <summary>
        /// The last exported property follows the same getter fallbacks as every string above.
        /// </summary>
        [Export("safeKasperskyPassword")]
        public string SafeKasperskyPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                {
                    return null;
                }

                if (cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyPassword == null)
                {
                    return string.Empty;
                }

                return cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyPassword != value)
                {
                    WillChangeValue("safeKasperskyPassword");
                    cc23c438bf8fd003014b7bcac03830f33.SafeKasperskyPassword = value;
                    DidChangeValue("safeKasperskyPassword");

                    // The final OnPropertyChanged fires only after the Cocoa DidChangeValue, so
                    // Cocoa observers have already been told of the new value when .NET listeners
                    // react.
                    OnPropertyChanged("SafeKasperskyPassword");
                }
            }
        }
    }
}
