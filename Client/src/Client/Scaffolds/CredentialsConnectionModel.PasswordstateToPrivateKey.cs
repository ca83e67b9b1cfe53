/*
 * Mirrors fields of the object held in cc23c438bf8fd003014b7bcac03830f33 as exported Objective-C
 * properties, so Cocoa bindings and key-value observing can read and edit those fields by key.
 * Each getter first checks that object for null and falls back to a neutral value: false for bool,
 * 0 for int, and null for string. A string field that is itself null reads as an empty string.
 * Each setter compares the incoming value with the stored one and, only when they differ, wraps
 * the write in WillChangeValue and DidChangeValue under the exported key and then calls
 * OnPropertyChanged with the C# property name.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class CredentialsConnectionModel : NSObject
    {
        /// <summary>
        /// Export publishes this property to the Objective-C runtime under the given key, with the
        /// setter under the matching set-prefixed selector. Both Export and the WillChangeValue and
        /// DidChangeValue calls used in every setter rely on the class deriving from NSObject.
        /// </summary>
        [Export("passwordStateSendAPIKeyThroughHeader")]
        public bool PasswordStateSendAPIKeyThroughHeader
        {
            get
            {
                // A missing object is treated as an unset value rather than an error, so a binding
                // can read this property before the object is attached.
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PasswordStateSendAPIKeyThroughHeader;
                }

                // This false cannot be told apart from a stored false; the return value alone does
                // not show whether an object is held.
                return false;
            }

            set
            {
                // Unlike the getter, this line reads the object without a null check, so assigning
                // a value needs the object to be present. Comparing first means that assigning
                // true over a stored true writes nothing and raises no notification.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordStateSendAPIKeyThroughHeader != value)
                {
                    // The will/did pair must wrap the write. Key-value observing records the old
                    // value at WillChangeValue and delivers the change at DidChangeValue. If the
                    // assignment ran before WillChangeValue, observers asking for the old value
                    // would receive the new one.
                    WillChangeValue("passwordStateSendAPIKeyThroughHeader");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordStateSendAPIKeyThroughHeader = value;
                    // The key string here must match the Export key exactly, including case. A
                    // mismatch would notify observers of a key that nothing is bound to.
                    DidChangeValue("passwordStateSendAPIKeyThroughHeader");

                    // OnPropertyChanged gets the C# property name, not the exported key. The two
                    // notification paths therefore use different spellings of the same property: a
                    // lowercase first letter for Cocoa and the C# name here.
                    OnPropertyChanged("PasswordStateSendAPIKeyThroughHeader");
                }
            }
        }

        /// <summary>
        /// This follows the same bool pattern: it returns false when no object is held and notifies
        /// only when the stored flag actually flips.
        /// </summary>
        [Export("passwordStateUseDefaultCredentials")]
        public bool PasswordStateUseDefaultCredentials
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PasswordStateUseDefaultCredentials;
                }

                return false;
            }

            set
            {
                // A flip from false to true runs WillChangeValue, the write, DidChangeValue and
                // then OnPropertyChanged, in that order. Assigning the same value again runs none
                // of them.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordStateUseDefaultCredentials != value)
                {
                    WillChangeValue("passwordStateUseDefaultCredentials");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordStateUseDefaultCredentials = value;
                    DidChangeValue("passwordStateUseDefaultCredentials");

                    OnPropertyChanged("PasswordStateUseDefaultCredentials");
                }
            }
        }

        /// <summary>
        /// The exported key here is passwordstateUseMyAccountSettings, with a lowercase s, while
        /// the two keys above use passwordState. Keys are case-sensitive, so a binding written with
        /// the other spelling finds nothing.
        /// </summary>
        [Export("passwordstateUseMyAccountSettings")]
        public bool PasswordstateUseMyAccountSettings
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PasswordstateUseMyAccountSettings;
                }

                return false;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateUseMyAccountSettings != value)
                {
                    WillChangeValue("passwordstateUseMyAccountSettings");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateUseMyAccountSettings = value;
                    DidChangeValue("passwordstateUseMyAccountSettings");

                    OnPropertyChanged("PasswordstateUseMyAccountSettings");
                }
            }
        }

        /// <summary>
        /// This is the first string property. Its getter has three outcomes instead of two, because
        /// the string field can itself be null.
        /// </summary>
        [Export("passwordstateUsername")]
        public string PasswordstateUsername
        {
            get
            {
                // Traced cases: with no object held, the getter returns null; with the field null,
                // it returns an empty string; with the field set to "admin", it returns "admin". A
                // binding therefore sees nil only while the object is absent.
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateUsername == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PasswordstateUsername;
                }

                // Returning null here, rather than an empty string, is the only signal in this
                // getter's result that no object is held.
                return null;
            }

            set
            {
                // String != compares contents, not references, so a new string equal to the stored
                // one is ignored. A stored null and an incoming empty string do differ. Assigning
                // "" over null writes "" and sends all three notifications, even though the getter
                // returned "" both before and after.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateUsername != value)
                {
                    WillChangeValue("passwordstateUsername");
                    // The value is stored exactly as given, with no trimming or validation, and
                    // null is accepted. After a null is stored, the getter again reports an empty
                    // string.
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateUsername = value;
                    DidChangeValue("passwordstateUsername");

                    OnPropertyChanged("PasswordstateUsername");
                }
            }
        }

        [Export("passwordstateWebUrl")]
        public string PasswordstateWebUrl
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateWebUrl == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PasswordstateWebUrl;
                }

                return null;
            }

            set
            {
                // String comparison here is ordinal and case-sensitive. Changing only the letter
                // case of the stored text counts as a change, so it is written and notified.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateWebUrl != value)
                {
                    WillChangeValue("passwordstateWebUrl");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateWebUrl = value;
                    DidChangeValue("passwordstateWebUrl");

                    OnPropertyChanged("PasswordstateWebUrl");
                }
            }
        }

        /// <summary>
        /// This flag is read straight from the held object each time. Nothing is cached in this
        /// class, so a read always reflects the object's current state.
        /// </summary>
        [Export("passwordVaultManagerAlwaysPromptWithList")]
        public bool PasswordVaultManagerAlwaysPromptWithList
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAlwaysPromptWithList;
                }

                return false;
            }

            set
            {
                // If no object is held, this comparison throws a NullReferenceException before
                // WillChangeValue runs. Observers therefore never receive a WillChangeValue
                // without its matching DidChangeValue.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAlwaysPromptWithList != value)
                {
                    WillChangeValue("passwordVaultManagerAlwaysPromptWithList");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAlwaysPromptWithList = value;
                    DidChangeValue("passwordVaultManagerAlwaysPromptWithList");

                    OnPropertyChanged("PasswordVaultManagerAlwaysPromptWithList");
                }
            }
        }

        /// <summary>
        /// A change made directly on the held object, rather than through this setter, is read back
        /// by the getter but raises no notification. Notifications come only from the setters in
        /// this class.
        /// </summary>
        [Export("passwordVaultManagerAutoClose")]
        public bool PasswordVaultManagerAutoClose
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAutoClose;
                }

                return false;
            }

            set
            {
                // The write goes straight through to the held object. This class keeps no copy, so
                // the object is the single place the flag lives.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAutoClose != value)
                {
                    WillChangeValue("passwordVaultManagerAutoClose");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerAutoClose = value;
                    DidChangeValue("passwordVaultManagerAutoClose");

                    OnPropertyChanged("PasswordVaultManagerAutoClose");
                }
            }
        }

        /// <summary>
        /// When the object is absent, the getter's null reaches a Cocoa binding as nil. When the
        /// object is present but the field is null, the binding receives an empty string.
        /// </summary>
        [Export("passwordVaultManagerName")]
        public string PasswordVaultManagerName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerName;
                }

                return null;
            }

            set
            {
                // Assigning null over a stored "" is also a change, the reverse of the earlier
                // example. The field becomes null and notifications fire, while the getter keeps
                // returning "".
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerName != value)
                {
                    WillChangeValue("passwordVaultManagerName");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerName = value;
                    DidChangeValue("passwordVaultManagerName");

                    OnPropertyChanged("PasswordVaultManagerName");
                }
            }
        }

        /// <summary>
        /// This identifier is held as an ordinary string. Nothing here parses or checks its format,
        /// so any text, including an empty string, is stored.
        /// </summary>
        [Export("passwordVaultManagerUuid")]
        public string PasswordVaultManagerUuid
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerUuid == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerUuid;
                }

                return null;
            }

            set
            {
                // Assigning the same identifier text again, even as a newly built string, matches
                // the stored value and triggers nothing.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerUuid != value)
                {
                    WillChangeValue("passwordVaultManagerUuid");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordVaultManagerUuid = value;
                    DidChangeValue("passwordVaultManagerUuid");

                    OnPropertyChanged("PasswordVaultManagerUuid");
                }
            }
        }

        /// <summary>
        /// Because the getter substitutes an empty string for null, a caller cannot tell an unset
        /// identifier from one explicitly set to "".
        /// </summary>
        [Export("pleasantPasswordServerCredentialID")]
        public string PleasantPasswordServerCredentialID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialID == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialID;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialID != value)
                {
                    WillChangeValue("pleasantPasswordServerCredentialID");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialID = value;
                    DidChangeValue("pleasantPasswordServerCredentialID");

                    OnPropertyChanged("PleasantPasswordServerCredentialID");
                }
            }
        }

        /// <summary>
        /// This name field follows the three-way getter: null without an object, an empty string
        /// for a null field, and otherwise the stored name.
        /// </summary>
        [Export("pleasantPasswordServerCredentialName")]
        public string PleasantPasswordServerCredentialName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialName;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialName != value)
                {
                    WillChangeValue("pleasantPasswordServerCredentialName");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialName = value;
                    DidChangeValue("pleasantPasswordServerCredentialName");

                    OnPropertyChanged("PleasantPasswordServerCredentialName");
                }
            }
        }

        /// <summary>
        /// This text is read and written like every other string here. The getter returns the
        /// stored text unchanged and the setter stores it unchanged, with no masking or
        /// transformation.
        /// </summary>
        [Export("pleasantPasswordServerPassword")]
        public string PleasantPasswordServerPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPassword == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPassword;
                }

                return null;
            }

            set
            {
                // Re-entering exactly the same text matches under string != and sends no
                // notifications. Any single changed character leads to a write and all three
                // notifications.
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPassword != value)
                {
                    WillChangeValue("pleasantPasswordServerPassword");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPassword = value;
                    DidChangeValue("pleasantPasswordServerPassword");

                    OnPropertyChanged("PleasantPasswordServerPassword");
                }
            }
        }

        /// <summary>
        /// This entry identifier is mirrored the same way as the identifiers above. An empty string
        /// read from it may mean either an unset field or a stored empty value.
        /// </summary>
        [Export("pleasantPasswordServerSpecificEntryID")]
        public string PleasantPasswordServerSpecificEntryID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificEntryID == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificEntryID;
                }

                return null;
            }

            set
            {
                // The comparison runs before any notification, so an observer watching this key is
                // told only about real changes, never about repeated assignments.
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificEntryID != value)
                {
                    WillChangeValue("pleasantPasswordServerSpecificEntryID");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificEntryID = value;
                    DidChangeValue("pleasantPasswordServerSpecificEntryID");

                    OnPropertyChanged("PleasantPasswordServerSpecificEntryID");
                }
            }
        }

        /// <summary>
        /// This folder identifier uses the same pattern. The getter never returns null while an
        /// object is held, so bound text fields get either "" or the stored text.
        /// </summary>
        [Export("pleasantPasswordServerSpecificFolderID")]
        public string PleasantPasswordServerSpecificFolderID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificFolderID == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificFolderID;
                }

                return null;
            }

            set
            {
                // WillChangeValue and DidChangeValue use this property's own exported key, so only
                // observers of this key are told. Other properties on the same object are not
                // announced.
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificFolderID != value)
                {
                    WillChangeValue("pleasantPasswordServerSpecificFolderID");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerSpecificFolderID = value;
                    DidChangeValue("pleasantPasswordServerSpecificFolderID");

                    OnPropertyChanged("PleasantPasswordServerSpecificFolderID");
                }
            }
        }

        /// <summary>
        /// This user name string falls back to null without an object and to "" when its field is
        /// null.
        /// </summary>
        [Export("pleasantPasswordServerUserName")]
        public string PleasantPasswordServerUserName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerUserName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerUserName;
                }

                return null;
            }

            set
            {
                // Assigning "" over a stored "bob" writes "" and notifies. Assigning "" again
                // afterwards is ignored, because the stored value now matches.
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerUserName != value)
                {
                    WillChangeValue("pleasantPasswordServerUserName");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerUserName = value;
                    DidChangeValue("pleasantPasswordServerUserName");

                    OnPropertyChanged("PleasantPasswordServerUserName");
                }
            }
        }

        /// <summary>
        /// This address text is kept exactly as entered. Differences such as a trailing slash or
        /// letter case count as changes, as traced for the earlier address property.
        /// </summary>
        [Export("pleasantPasswordServerWebUrl")]
        public string PleasantPasswordServerWebUrl
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerWebUrl == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerWebUrl;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerWebUrl != value)
                {
                    WillChangeValue("pleasantPasswordServerWebUrl");
                    cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerWebUrl = value;
                    DidChangeValue("pleasantPasswordServerWebUrl");

                    OnPropertyChanged("PleasantPasswordServerWebUrl");
                }
            }
        }

        /// <summary>
        /// The exported key begins with pMPro: it is the C# name with only the first letter
        /// lowered, so the second capital stays. Bindings must use that exact key.
        /// </summary>
        [Export("pMProAccountID")]
        public string PMProAccountID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProAccountID == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProAccountID;
                }

                return null;
            }

            set
            {
                // When the incoming text differs, the write happens between WillChangeValue and
                // DidChangeValue for pMProAccountID, followed by OnPropertyChanged for
                // PMProAccountID.
                if (cc23c438bf8fd003014b7bcac03830f33.PMProAccountID != value)
                {
                    WillChangeValue("pMProAccountID");
                    cc23c438bf8fd003014b7bcac03830f33.PMProAccountID = value;
                    DidChangeValue("pMProAccountID");

                    OnPropertyChanged("PMProAccountID");
                }
            }
        }

        /// <summary>
        /// This account name string follows the same null and empty rules as every other string
        /// here.
        /// </summary>
        [Export("pMProAccountName")]
        public string PMProAccountName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProAccountName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProAccountName;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProAccountName != value)
                {
                    WillChangeValue("pMProAccountName");
                    cc23c438bf8fd003014b7bcac03830f33.PMProAccountName = value;
                    DidChangeValue("pMProAccountName");

                    OnPropertyChanged("PMProAccountName");
                }
            }
        }

        /// <summary>
        /// This token text is returned and stored unchanged, like the other strings. The getter's
        /// empty-string substitution applies when the field is null.
        /// </summary>
        [Export("pMProAuthToken")]
        public string PMProAuthToken
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProAuthToken == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProAuthToken;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProAuthToken != value)
                {
                    WillChangeValue("pMProAuthToken");
                    cc23c438bf8fd003014b7bcac03830f33.PMProAuthToken = value;
                    DidChangeValue("pMProAuthToken");

                    OnPropertyChanged("PMProAuthToken");
                }
            }
        }

        /// <summary>
        /// An override value that was never set reads as "" while an object is held. To a caller,
        /// that is the same as an override explicitly cleared to "".
        /// </summary>
        [Export("pMProDomainOverride")]
        public string PMProDomainOverride
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProDomainOverride == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProDomainOverride;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProDomainOverride != value)
                {
                    WillChangeValue("pMProDomainOverride");
                    cc23c438bf8fd003014b7bcac03830f33.PMProDomainOverride = value;
                    DidChangeValue("pMProDomainOverride");

                    OnPropertyChanged("PMProDomainOverride");
                }
            }
        }

        /// <summary>
        /// This is the only int-typed property in this class. It falls back to 0 when no object is
        /// held, so a read of 0 means either no object or a stored 0.
        /// </summary>
        [Export("pMProPort")]
        public int PMProPort
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    // No range check is made on read or write, so negative or out-of-range numbers
                    // pass through unchanged.
                    return cc23c438bf8fd003014b7bcac03830f33.PMProPort;
                }

                return 0;
            }

            set
            {
                // This is a plain integer comparison. Setting 3389 over 3389 does nothing; setting
                // 22 over 3389 writes 22 and sends the notifications.
                if (cc23c438bf8fd003014b7bcac03830f33.PMProPort != value)
                {
                    WillChangeValue("pMProPort");
                    cc23c438bf8fd003014b7bcac03830f33.PMProPort = value;
                    DidChangeValue("pMProPort");

                    OnPropertyChanged("PMProPort");
                }
            }
        }

        /// <summary>
        /// This resource identifier is stored as free text, with no parsing, under the three-way
        /// string getter.
        /// </summary>
        [Export("pMProResourceID")]
        public string PMProResourceID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProResourceID == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProResourceID;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProResourceID != value)
                {
                    WillChangeValue("pMProResourceID");
                    cc23c438bf8fd003014b7bcac03830f33.PMProResourceID = value;
                    DidChangeValue("pMProResourceID");

                    OnPropertyChanged("PMProResourceID");
                }
            }
        }

        /// <summary>
        /// The resource name mirrors the identifier above it. The two are separate fields, and
        /// nothing here keeps them consistent with each other.
        /// </summary>
        [Export("pMProResourceName")]
        public string PMProResourceName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProResourceName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProResourceName;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProResourceName != value)
                {
                    WillChangeValue("pMProResourceName");
                    cc23c438bf8fd003014b7bcac03830f33.PMProResourceName = value;
                    DidChangeValue("pMProResourceName");

                    OnPropertyChanged("PMProResourceName");
                }
            }
        }

        /// <summary>
        /// The getter returns false without an object. Because the setter dereferences the object
        /// first, setting this with no object present throws before anything is written or
        /// notified.
        /// </summary>
        [Export("pMProUseMyAccountSettings")]
        public bool PMProUseMyAccountSettings
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PMProUseMyAccountSettings;
                }

                return false;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProUseMyAccountSettings != value)
                {
                    WillChangeValue("pMProUseMyAccountSettings");
                    cc23c438bf8fd003014b7bcac03830f33.PMProUseMyAccountSettings = value;
                    DidChangeValue("pMProUseMyAccountSettings");

                    OnPropertyChanged("PMProUseMyAccountSettings");
                }
            }
        }

        /// <summary>
        /// This address is stored as entered and compared ordinally, so a change in letter case
        /// alone is written and notified.
        /// </summary>
        [Export("pMProWebUrl")]
        public string PMProWebUrl
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PMProWebUrl == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PMProWebUrl;
                }

                return null;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PMProWebUrl != value)
                {
                    WillChangeValue("pMProWebUrl");
                    cc23c438bf8fd003014b7bcac03830f33.PMProWebUrl = value;
                    DidChangeValue("pMProWebUrl");

                    OnPropertyChanged("PMProWebUrl");
                }
            }
        }

        /// <summary>
        /// This is the last bool-typed property here. It reads false with no object held, and its
        /// setter writes only when the flag actually flips.
        /// </summary>
        [Export("privateKeyAutomaticallyLoadToKeyAgent")]
        public bool PrivateKeyAutomaticallyLoadToKeyAgent
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyAutomaticallyLoadToKeyAgent;
                }

                return false;
            }

            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyAutomaticallyLoadToKeyAgent != value)
                {
                    WillChangeValue("privateKeyAutomaticallyLoadToKeyAgent");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyAutomaticallyLoadToKeyAgent = value;
                    DidChangeValue("privateKeyAutomaticallyLoadToKeyAgent");

                    OnPropertyChanged("PrivateKeyAutomaticallyLoadToKeyAgent");
                }
            }

        }

        /// <summary>
        /// This text field is returned and stored whole as one string. The getter yields it in
        /// full, or "" when the field is null, or null when no object is held.
        /// </summary>
        [Export("privateKeyData")]
        public string PrivateKeyData
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyData == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyData;
                }

                return null;
            }

            set
            {
                // An incoming text equal to the stored one is compared in full before the write is
                // skipped. Texts of different length differ, so they are always written and
                // notified.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyData != value)
                {
                    WillChangeValue("privateKeyData");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyData = value;
                    DidChangeValue("privateKeyData");

                    OnPropertyChanged("PrivateKeyData");
                }
            }
        }

        /// <summary>
        /// The file name is kept as plain text. Nothing here resolves it, checks that the file
        /// exists, or reads the file.
        /// </summary>
        [Export("privateKeyFileName")]
        public string PrivateKeyFileName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 != null)
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyFileName == null)
                    {
                        return string.Empty;
                    }

                    return cc23c438bf8fd003014b7bcac03830f33.PrivateKeyFileName;
                }

                return null;
            }

            set
            {
                // As with every setter here, nothing is written or notified unless the new text
                // differs. When it does, the order is WillChangeValue, the write, DidChangeValue,
                // then OnPropertyChanged.
                if (cc23c438bf8fd003014b7bcac03830f33.PrivateKeyFileName != value)
                {
                    WillChangeValue("privateKeyFileName");
                    cc23c438bf8fd003014b7bcac03830f33.PrivateKeyFileName = value;
                    DidChangeValue("privateKeyFileName");

                    OnPropertyChanged("PrivateKeyFileName");
                }
            }
        }
    }
}
