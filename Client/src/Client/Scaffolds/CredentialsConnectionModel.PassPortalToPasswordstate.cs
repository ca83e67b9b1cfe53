/*
 * Exposes connection-credential settings to Objective-C key-value coding by wrapping members of
 * the object held in cc23c438bf8fd003014b7bcac03830f33. Each getter reads its matching member
 * directly. When that object is absent, getters return null, false or 0, and string getters turn a
 * null member into an empty string. Each setter writes only when the new value differs, wraps the
 * write in WillChangeValue and DidChangeValue under its Export key, and then calls
 * OnPropertyChanged. Only the getters check the backing object for null, so it must be assigned
 * before any value is written.
 */
using Foundation;

namespace Client.Scaffolds
{
    public partial class CredentialsConnectionModel : NSObject
    {
        /// <summary>
        /// The Export name is the key Objective-C bindings use. It must match the strings passed to
        /// WillChangeValue and DidChangeValue in the setter, or observers of this key hear nothing
        /// when it changes.
        /// </summary>
        [Export("passPortalPasswordCredentialName")]
        public string PassPortalPasswordCredentialName
        {
            get 
            {
				// This null is distinct from the empty string returned below, so callers can tell
				// a missing backing object apart from an unset name.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordCredentialName == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordCredentialName;
            }
            set
            {
                // String != compares contents, so assigning the same text again fires no
                // notifications. Because the getter maps a null member to "", setting "" on a null
                // member still counts as a change: null != "" is true, so the member becomes ""
                // and a full round of notifications runs.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordCredentialName != value)
                {
                    // KVO captures the old value at WillChangeValue and the new one at
                    // DidChangeValue, so the assignment must sit between the two calls, and the
                    // calls must stay paired.
                    WillChangeValue("passPortalPasswordCredentialName");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordCredentialName = value;
                    DidChangeValue("passPortalPasswordCredentialName");
                    // OnPropertyChanged runs last, after KVO observers have seen the new value,
                    // and receives the camel-case key rather than the C# property name.
                    OnPropertyChanged("passPortalPasswordCredentialName");
                }
            }
        }

        [Export("passPortalPasswordDescription")]
        public string PassPortalPasswordDescription
        {
            get 
            {
				// Same three-way result as the other string getters: null without a backing
				// object, "" for a null member, otherwise the stored text.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordDescription == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordDescription;
            }
            set
            {
                // Any text is accepted as is. Nothing is trimmed or length-checked, so "a" and "a
                // " count as different values and both trigger notifications.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordDescription != value)
                {
                    WillChangeValue("passPortalPasswordDescription");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordDescription = value;
                    DidChangeValue("passPortalPasswordDescription");
                    OnPropertyChanged("passPortalPasswordDescription");
                }
            }
        }

        /// <summary>
        /// Despite the ID name, this value is held and compared as text. "007" and "7" are
        /// therefore different values, and no parsing takes place, unlike PassPortalPasswordID
        /// below.
        /// </summary>
        [Export("passPortalPasswordFolderID")]
        public string PassPortalPasswordFolderID
        {
            get 
            {
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordFolderID == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordFolderID;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordFolderID != value)
                {
                    WillChangeValue("passPortalPasswordFolderID");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordFolderID = value;
                    DidChangeValue("passPortalPasswordFolderID");
                    OnPropertyChanged("passPortalPasswordFolderID");
                }
            }
        }

        [Export("passPortalPasswordID")]
        public string PassPortalPasswordID
        {
            get 
            {
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                // A member with no value shows as an empty string. Any number, including -1 stored
                // after a failed parse, shows as its decimal text.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordID == null)
                    return string.Empty;

                // ToString turns the stored number into text; for example, 42 becomes "42".
                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordID.ToString();
            }
            set
            {
                // The comparison is done on text, so work is skipped only when the new text equals
                // the stored number's text exactly. After storing 42, setting "42" does nothing,
                // but setting "042" or " 42" passes this test, fires notifications, and still
                // stores 42.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordID.ToString() != value)
                {
                    WillChangeValue("passPortalPasswordID");
                    // int.TryParse accepts an optional sign and surrounding white space. Anything
                    // else, including null, "" or a value outside the int range such as
                    // "3000000000", stores -1. Clearing the field therefore stores -1, and the
                    // getter then shows "-1", not "". With -1 stored, setting "abc" still
                    // notifies, because "-1" != "abc", yet the value stays -1.
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordID = int.TryParse(value, out var passwordID) ? passwordID : -1;
                    DidChangeValue("passPortalPasswordID");
                    OnPropertyChanged("passPortalPasswordID");
                }
            }
        }

        /// <summary>
        /// This key is separate from passPortalUsername further down. The two differ only in the
        /// capital N, and KVO keys are case-sensitive, so bindings must use the exact spelling.
        /// </summary>
        [Export("passPortalPasswordUserName")]
        public string PassPortalPasswordUserName
        {
            get 
            {
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordUserName == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordUserName;
            }
            set
            {
                // Writes and notifies only on a real change in text; null and "" count as
                // different.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordUserName != value)
                {
                    WillChangeValue("passPortalPasswordUserName");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPasswordUserName = value;
                    DidChangeValue("passPortalPasswordUserName");
                    OnPropertyChanged("passPortalPasswordUserName");
                }
            }
        }

        [Export("passPortalPromptForOrganizationPassphrase")]
        public bool PassPortalPromptForOrganizationPassphrase
        {
            get 
            {
				// With no backing object the flag reads as false, the same as an explicit false,
				// so this getter cannot tell the two cases apart.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return false;
				
                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptForOrganizationPassphrase;
            }
            set
            {
                // For booleans the test lets only a real flip through: setting true twice in a row
                // notifies once.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptForOrganizationPassphrase != value)
                {
                    WillChangeValue("passPortalPromptForOrganizationPassphrase");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptForOrganizationPassphrase = value;
                    DidChangeValue("passPortalPromptForOrganizationPassphrase");
                    OnPropertyChanged("passPortalPromptForOrganizationPassphrase");
                }
            }
        }

        [Export("passPortalPromptWithPasswordList")]
        public bool PassPortalPromptWithPasswordList
        {
            get 
            {
				// Reads false when no backing object is present.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return false;
				
                return cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptWithPasswordList;
            }
            set
            {
                // Only a flip between true and false reaches the notification calls below.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptWithPasswordList != value)
                {
                    WillChangeValue("passPortalPromptWithPasswordList");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalPromptWithPasswordList = value;
                    DidChangeValue("passPortalPromptWithPasswordList");
                    OnPropertyChanged("passPortalPromptWithPasswordList");
                }
            }
        }

        [Export("passPortalUrl")]
        public string PassPortalUrl
        {
            get 
            {
				// A missing backing object gives null; a missing URL gives "".
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalUrl == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalUrl;
            }
            set
            {
                // The URL is stored as given, with no trimming or format check. Both "" and null
                // are accepted, and spellings that differ only in letter case or a trailing slash
                // count as changes.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalUrl != value)
                {
                    WillChangeValue("passPortalUrl");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalUrl = value;
                    DidChangeValue("passPortalUrl");
                    OnPropertyChanged("passPortalUrl");
                }
            }
        }

        [Export("passPortalUseMyAccountSettings")]
        public bool PassPortalUseMyAccountSettings
        {
            get 
            {
				// Reads false when no backing object is present, matching the other flag
				// properties.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return false;
				
                return cc23c438bf8fd003014b7bcac03830f33.PassPortalUseMyAccountSettings;
            }
            set
            {
                // The setter's own value test is the only guard against repeated notifications for
                // the same flag.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalUseMyAccountSettings != value)
                {
                    WillChangeValue("passPortalUseMyAccountSettings");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalUseMyAccountSettings = value;
                    DidChangeValue("passPortalUseMyAccountSettings");
                    OnPropertyChanged("passPortalUseMyAccountSettings");
                }
            }
        }

        [Export("passPortalUsername")]
        public string PassPortalUsername
        {
            get 
            {
				// Distinct from PassPortalPasswordUserName above; each reads and writes its own
				// member.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalUsername == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PassPortalUsername;
            }
            set
            {
                // Notifications go out under "passPortalUsername" with a lower-case n, matching
                // this property's Export key.
                if (cc23c438bf8fd003014b7bcac03830f33.PassPortalUsername != value)
                {
                    WillChangeValue("passPortalUsername");
                    cc23c438bf8fd003014b7bcac03830f33.PassPortalUsername = value;
                    DidChangeValue("passPortalUsername");
                    OnPropertyChanged("passPortalUsername");
                }
            }
        }

        [Export("password")]
        public string Password
        {
            get 
            {
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                // An unset password reads as "". The text passes through unchanged in both
                // directions.
                if (cc23c438bf8fd003014b7bcac03830f33.Password == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.Password;
            }
            set
            {
                // Like every other setter here, this one reads the backing object without a null
                // check, so the object must already exist.
                if (cc23c438bf8fd003014b7bcac03830f33.Password != value)
                {
                    WillChangeValue("password");
                    cc23c438bf8fd003014b7bcac03830f33.Password = value;
                    DidChangeValue("password");
                    // Unlike the other setters, this one passes "credentials.password" to
                    // OnPropertyChanged while KVO uses "password". Listeners that match on the
                    // OnPropertyChanged name must use the dotted form.
                    OnPropertyChanged("credentials.password");
                }
            }
        }

        [Export("passwordListItemId")]
        public string PasswordListItemId
        {
            get 
            {
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                // Held as text, unlike PasswordstatePasswordListID, which is an int.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordListItemId == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordListItemId;
            }
            set
            {
                // An identifier written with different letter case counts as a new value and
                // notifies.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordListItemId != value)
                {
                    WillChangeValue("passwordListItemId");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordListItemId = value;
                    DidChangeValue("passwordListItemId");
                    OnPropertyChanged("passwordListItemId");
                }
            }
        }

        [Export("passwordSafeDatabase")]
        public string PasswordSafeDatabase
        {
            get 
            {
				// Returns the stored database text, "" when unset, and null with no backing
				// object.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeDatabase == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordSafeDatabase;
            }
            set
            {
                // The value is stored exactly as given; nothing here checks that it names
                // anything.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeDatabase != value)
                {
                    WillChangeValue("passwordSafeDatabase");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordSafeDatabase = value;
                    DidChangeValue("passwordSafeDatabase");
                    OnPropertyChanged("passwordSafeDatabase");
                }
            }
        }

        [Export("passwordSafeGroup")]
        public string PasswordSafeGroup
        {
            get 
            {
				// Same null and empty handling as the other string getters.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeGroup == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordSafeGroup;
            }
            set
            {
                // A change of group is announced under "passwordSafeGroup" only.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeGroup != value)
                {
                    WillChangeValue("passwordSafeGroup");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordSafeGroup = value;
                    DidChangeValue("passwordSafeGroup");
                    OnPropertyChanged("passwordSafeGroup");
                }
            }
        }

        [Export("passwordSafePassPhrase")]
        public string PasswordSafePassPhrase
        {
            get 
            {
				// The pass phrase is returned unchanged; "" means none is stored.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafePassPhrase == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordSafePassPhrase;
            }
            set
            {
                // The comparison is ordinal and case-sensitive, so any change of case counts as a
                // new pass phrase.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafePassPhrase != value)
                {
                    WillChangeValue("passwordSafePassPhrase");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordSafePassPhrase = value;
                    DidChangeValue("passwordSafePassPhrase");
                    OnPropertyChanged("passwordSafePassPhrase");
                }
            }
        }

        [Export("passwordSafeTitle")]
        public string PasswordSafeTitle
        {
            get 
            {
				// Null only when there is no backing object; otherwise at least "".
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeTitle == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordSafeTitle;
            }
            set
            {
                // Titles that differ only in surrounding spaces are treated as different.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeTitle != value)
                {
                    WillChangeValue("passwordSafeTitle");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordSafeTitle = value;
                    DidChangeValue("passwordSafeTitle");
                    OnPropertyChanged("passwordSafeTitle");
                }
            }
        }

        [Export("passwordSafeUuid")]
        public string PasswordSafeUuid
        {
            get 
            {
				// The value is returned as text and is not checked or parsed as a UUID.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeUuid == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordSafeUuid;
            }
            set
            {
                // No GUID parsing happens, so the same identifier written with different letter
                // case or with braces counts as a change.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordSafeUuid != value)
                {
                    WillChangeValue("passwordSafeUuid");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordSafeUuid = value;
                    DidChangeValue("passwordSafeUuid");
                    OnPropertyChanged("passwordSafeUuid");
                }
            }
        }

        [Export("passwordstateAPIKey")]
        public string PasswordstateAPIKey
        {
            get 
            {
				// Returns the key text as stored, or "" when none is set.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIKey == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIKey;
            }
            set
            {
                // The key is stored as given; an empty string is a valid value and differs from
                // null.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIKey != value)
                {
                    WillChangeValue("passwordstateAPIKey");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIKey = value;
                    DidChangeValue("passwordstateAPIKey");
                    OnPropertyChanged("passwordstateAPIKey");
                }
            }
        }

        [Export("passwordstateDomain")]
        public string PasswordstateDomain
        {
            get 
            {
				// Reads the stored domain text, "" if unset.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateDomain == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstateDomain;
            }
            set
            {
                // This setter stores the domain exactly as typed and announces the change under
                // its own key.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateDomain != value)
                {
                    WillChangeValue("passwordstateDomain");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateDomain = value;
                    DidChangeValue("passwordstateDomain");
                    OnPropertyChanged("passwordstateDomain");
                }
            }
        }

        [Export("passwordstateGetDomainFromGenericFields")]
        public bool PasswordstateGetDomainFromGenericFields
        {
            get 
            {
				// Reads false without a backing object, the same as an explicit false.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return false;
				
                return cc23c438bf8fd003014b7bcac03830f33.PasswordstateGetDomainFromGenericFields;
            }
            set
            {
                // Only a flip of the flag reaches the notification calls.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateGetDomainFromGenericFields != value)
                {
                    WillChangeValue("passwordstateGetDomainFromGenericFields");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateGetDomainFromGenericFields = value;
                    DidChangeValue("passwordstateGetDomainFromGenericFields");
                    OnPropertyChanged("passwordstateGetDomainFromGenericFields");
                }
            }
        }

        [Export("passwordstateIsSystemApiKey")]
        public bool PasswordstateIsSystemApiKey
        {
            get 
            {
				// False both when the flag is cleared and when no backing object exists.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return false;
				
                return cc23c438bf8fd003014b7bcac03830f33.PasswordstateIsSystemApiKey;
            }
            set
            {
                // Setting the same boolean again is ignored and fires no notifications.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstateIsSystemApiKey != value)
                {
                    WillChangeValue("passwordstateIsSystemApiKey");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstateIsSystemApiKey = value;
                    DidChangeValue("passwordstateIsSystemApiKey");
                    OnPropertyChanged("passwordstateIsSystemApiKey");
                }
            }
        }

        [Export("passwordstatePassword")]
        public string PasswordstatePassword
        {
            get 
            {
				// Returns "" for an unset password and null without a backing object.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePassword == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePassword;
            }
            set
            {
                // The password is compared and stored as plain string content.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePassword != value)
                {
                    WillChangeValue("passwordstatePassword");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePassword = value;
                    DidChangeValue("passwordstatePassword");
                    OnPropertyChanged("passwordstatePassword");
                }
            }
        }

        [Export("passwordstatePasswordID")]
        public int PasswordstatePasswordID
        {
            get 
            {
				// Reads 0 without a backing object, so a stored 0 cannot be told apart from a
				// missing object.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return 0;
				
                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordID;
            }
            set
            {
                // Plain integer comparison. Unlike PassPortalPasswordID, there is no text
                // conversion and no -1 fallback, so callers must already hold an int.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordID != value)
                {
                    WillChangeValue("passwordstatePasswordID");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordID = value;
                    DidChangeValue("passwordstatePasswordID");
                    OnPropertyChanged("passwordstatePasswordID");
                }
            }
        }

        [Export("passwordstatePasswordListCustomImage")]
        public string PasswordstatePasswordListCustomImage
        {
            get 
            {
				// Returns the stored image text unchanged, or "" when none is set.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListCustomImage == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListCustomImage;
            }
            set
            {
                // Any string is accepted; its content is not inspected here.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListCustomImage != value)
                {
                    WillChangeValue("passwordstatePasswordListCustomImage");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListCustomImage = value;
                    DidChangeValue("passwordstatePasswordListCustomImage");
                    OnPropertyChanged("passwordstatePasswordListCustomImage");
                }
            }
        }

        [Export("passwordstatePasswordListID")]
        public int PasswordstatePasswordListID
        {
            get 
            {
				// Like the other integer getters, this returns 0 when no backing object exists.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return 0;
				
                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListID;
            }
            set
            {
                // Integer comparison only; a value of 0 written over 0 fires nothing.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListID != value)
                {
                    WillChangeValue("passwordstatePasswordListID");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListID = value;
                    DidChangeValue("passwordstatePasswordListID");
                    OnPropertyChanged("passwordstatePasswordListID");
                }
            }
        }

        [Export("passwordstatePasswordListName")]
        public string PasswordstatePasswordListName
        {
            get 
            {
				// Returns null without a backing object and "" for an unset name.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListName == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListName;
            }
            set
            {
                // Names that differ only in letter case count as different values.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListName != value)
                {
                    WillChangeValue("passwordstatePasswordListName");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordListName = value;
                    DidChangeValue("passwordstatePasswordListName");
                    OnPropertyChanged("passwordstatePasswordListName");
                }
            }
        }

        [Export("passwordstatePasswordName")]
        public string PasswordstatePasswordName
        {
            get 
            {
				// Returns the stored name, "" if unset.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;
				
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordName == null)
                    return string.Empty;

                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordName;
            }
            set
            {
                // The name is stored verbatim after the change test.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordName != value)
                {
                    WillChangeValue("passwordstatePasswordName");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePasswordName = value;
                    DidChangeValue("passwordstatePasswordName");
                    OnPropertyChanged("passwordstatePasswordName");
                }
            }
        }

        [Export("passwordstatePort")]
        public int PasswordstatePort
        {
            get 
            {
				// Without a backing object, the port reads as 0.
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return 0;
				
                return cc23c438bf8fd003014b7bcac03830f33.PasswordstatePort;
            }
            set
            {
                // No range check is made: negative values or values above 65535 are stored and
                // announced like any other.
                if (cc23c438bf8fd003014b7bcac03830f33.PasswordstatePort != value)
                {
                    WillChangeValue("passwordstatePort");
                    cc23c438bf8fd003014b7bcac03830f33.PasswordstatePort = value;
                    DidChangeValue("passwordstatePort");
                    OnPropertyChanged("passwordstatePort");
                }
            }
        }
    }
}
