/*
 * Exposes credential settings held on the cc23c438bf8fd003014b7bcac03830f33 object as
 * key-value-coding properties, so Cocoa bindings and .NET listeners can read and edit them through
 * one model. Each getter reads straight through to that object. It returns null, false or 0 when
 * the object itself is null, and turns a null string value into an empty string. Each setter
 * writes only when the new value differs from the stored one, wraps the write in WillChangeValue
 * and DidChangeValue under the exported key, and then raises OnPropertyChanged with the .NET
 * property name. No copy of any value is held here, so every property reflects the current
 * contents of that shared object.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds {
    public partial class CredentialsConnectionModel : NSObject {

        /// <summary>
        /// The Export name is the key that key-value coding and Cocoa bindings use to reach this
        /// property. It must match the key string the setter passes to WillChangeValue and
        /// DidChangeValue, or observers of "topicusSafeApplicationID" would not be told of changes.
        /// </summary>
        [Export("topicusSafeApplicationID")]
        public string TopicusSafeApplicationID
        {
            // Two kinds of empty are kept apart. A null backing object yields null, while an
            // existing object whose TopicusSafeApplicationID is null yields "", so callers only
            // ever see null when there is no object at all.
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.TopicusSafeApplicationID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TopicusSafeApplicationID;
            }
            set
            {
                // The comparison uses the raw stored value, not the value the getter normalizes.
                // If the stored value is null and "" is assigned, null != "" is true, so "" is
                // written and both notifications fire, even though the getter returned "" before
                // and after.
                if (cc23c438bf8fd003014b7bcac03830f33.TopicusSafeApplicationID != value)
                {
                    var key = "topicusSafeApplicationID";
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // as a matched pair on the same key. Key-value observing takes the old value
                    // at the first call and the new value at the second, so reordering or dropping
                    // either call leaves observers with stale or unbalanced notifications.
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TopicusSafeApplicationID = value;
                    DidChangeValue(key);
                    // OnPropertyChanged receives the PascalCase .NET name, while the key-value
                    // calls above receive the camelCase exported key. The two strings differ for
                    // every property, so renaming a property means updating the Export attribute,
                    // the key string and this name together.
                    OnPropertyChanged("TopicusSafeApplicationID");
                }
            }
        }
        [Export("topicusServerUrl")]
        public string TopicusServerUrl
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                // No URL parsing or trimming happens here. Whatever string is stored comes back
                // unchanged, including malformed text, and only a null value becomes "".
                return cc23c438bf8fd003014b7bcac03830f33.TopicusServerUrl == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TopicusServerUrl;
            }
            set
            {
                // Assigning null when the stored value is already null compares equal, so nothing
                // is written and no notification of either kind is raised.
                if (cc23c438bf8fd003014b7bcac03830f33.TopicusServerUrl != value)
                {
                    var key = "topicusServerUrl";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TopicusServerUrl = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TopicusServerUrl");
                }
            }
        }
        [Export("trueKeyAccountID")]
        public string TrueKeyAccountID
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                // Follows the same null-to-empty rule. For example, an unset TrueKeyAccountID
                // reads as "" through the "trueKeyAccountID" key, not as null.
                return cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountID;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountID != value)
                {
                    var key = "trueKeyAccountID";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountID = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TrueKeyAccountID");
                }
            }
        }
        [Export("trueKeyAccountTitle")]
        public string TrueKeyAccountTitle
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountTitle == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountTitle;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountTitle != value)
                {
                    var key = "trueKeyAccountTitle";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TrueKeyAccountTitle = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TrueKeyAccountTitle");
                }
            }
        }
        /// <summary>
        /// Boolean properties have no extra normalization. A null backing object reads as false,
        /// which callers cannot tell apart from a stored false.
        /// </summary>
        [Export("trueKeyAlwaysPromptWithList")]
        public bool TrueKeyAlwaysPromptWithList
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;

                return cc23c438bf8fd003014b7bcac03830f33.TrueKeyAlwaysPromptWithList;
            }
            set
            {
                // Plain value equality decides the write. Assigning true when true is already
                // stored raises no WillChangeValue, DidChangeValue or OnPropertyChanged.
                if (cc23c438bf8fd003014b7bcac03830f33.TrueKeyAlwaysPromptWithList != value)
                {
                    var key = "trueKeyAlwaysPromptWithList";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TrueKeyAlwaysPromptWithList = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TrueKeyAlwaysPromptWithList");
                }
            }
        }
        [Export("trueKeyEmail")]
        public string TrueKeyEmail
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.TrueKeyEmail == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TrueKeyEmail;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.TrueKeyEmail != value)
                {
                    var key = "trueKeyEmail";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TrueKeyEmail = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TrueKeyEmail");
                }
            }
        }
        [Export("trueKeyPassword")]
        public string TrueKeyPassword
        {
            get
            {
                // Returns the stored string exactly as held, with only the same null-to-empty rule
                // applied; nothing in this getter masks or transforms the value.
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.TrueKeyPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.TrueKeyPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.TrueKeyPassword != value)
                {
                    var key = "trueKeyPassword";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.TrueKeyPassword = value;
                    DidChangeValue(key);
                    OnPropertyChanged("TrueKeyPassword");
                }
            }
        }
        /// <summary>
        /// UseMyAccountSettings and UseMyAccountSettingsForHost are stored as separate values.
        /// Setting one raises notifications only under its own key, never for the other.
        /// </summary>
        [Export("useMyAccountSettings")]
        public bool UseMyAccountSettings
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;

                return cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettings;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettings != value)
                {
                    var key = "useMyAccountSettings";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettings = value;
                    DidChangeValue(key);
                    OnPropertyChanged("UseMyAccountSettings");
                }
            }
        }
        [Export("useMyAccountSettingsForHost")]
        public bool UseMyAccountSettingsForHost
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;

                return cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettingsForHost;
            }
            set
            {
                // Changes only UseMyAccountSettingsForHost. Any dependency between this flag and
                // UseMyAccountSettings is not enforced by these setters.
                if (cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettingsForHost != value)
                {
                    var key = "useMyAccountSettingsForHost";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.UseMyAccountSettingsForHost = value;
                    DidChangeValue(key);
                    OnPropertyChanged("UseMyAccountSettingsForHost");
                }
            }
        }
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.UserName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.UserName;
            }
            set
            {
                // String != in C# compares ordinally and is case-sensitive. With "admin" stored,
                // assigning "admin" does nothing, while assigning "Admin" writes the new value and
                // fires all three notifications.
                if (cc23c438bf8fd003014b7bcac03830f33.UserName != value)
                {
                    var key = "userName";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.UserName = value;
                    DidChangeValue(key);
                    OnPropertyChanged("UserName");
                }
            }
        }
        /// <summary>
        /// Unlike the string properties, this one has no empty state. A null backing object and a
        /// stored port of 0 both read as 0.
        /// </summary>
        [Export("webFillerPort")]
        public int WebFillerPort
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return 0;

                return cc23c438bf8fd003014b7bcac03830f33.WebFillerPort;
            }
            set
            {
                // No range check is applied here, so any int, including negative values or values
                // above 65535, is written and announced unchanged.
                if (cc23c438bf8fd003014b7bcac03830f33.WebFillerPort != value)
                {
                    var key = "webFillerPort";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.WebFillerPort = value;
                    DidChangeValue(key);
                    OnPropertyChanged("WebFillerPort");
                }
            }
        }
        [Export("zohoVaultAccountID")]
        public string ZohoVaultAccountID
        {
            get
            {
                // ZohoVaultAccountID and ZohoVaultAccountName are independent stored strings.
                // Updating one neither clears nor notifies the other, so keeping them consistent
                // is up to whoever sets them.
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountID;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountID != value)
                {
                    var key = "zohoVaultAccountID";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountID = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultAccountID");
                }
            }
        }
        [Export("zohoVaultAccountName")]
        public string ZohoVaultAccountName
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountName;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountName != value)
                {
                    var key = "zohoVaultAccountName";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAccountName = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultAccountName");
                }
            }
        }
        /// <summary>
        /// ZohoVaultAlwaysPromptForPassword and ZohoVaultAlwaysPromptWithList are separate flags.
        /// Both may be true at the same time, because nothing here makes them exclusive.
        /// </summary>
        [Export("zohoVaultAlwaysPromptForPassword")]
        public bool ZohoVaultAlwaysPromptForPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptForPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptForPassword != value)
                {
                    var key = "zohoVaultAlwaysPromptForPassword";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptForPassword = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultAlwaysPromptForPassword");
                }
            }
        }
        [Export("zohoVaultAlwaysPromptWithList")]
        public bool ZohoVaultAlwaysPromptWithList
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return false;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptWithList;
            }
            set
            {
                // Like the other setters, this one assumes cc23c438bf8fd003014b7bcac03830f33 is
                // set. The getter's null check has no counterpart in the setter.
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptWithList != value)
                {
                    var key = "zohoVaultAlwaysPromptWithList";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultAlwaysPromptWithList = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultAlwaysPromptWithList");
                }
            }
        }
        [Export("zohoVaultPassphrase")]
        public string ZohoVaultPassphrase
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                // ZohoVaultPassphrase and ZohoVaultPassword below are stored separately. Each
                // reads as "" when its own stored value is null, whatever the other one holds.
                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassphrase == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassphrase;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassphrase != value)
                {
                    var key = "zohoVaultPassphrase";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassphrase = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultPassphrase");
                }
            }
        }
        [Export("zohoVaultPassword")]
        public string ZohoVaultPassword
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassword;
            }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassword != value)
                {
                    var key = "zohoVaultPassword";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultPassword = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultPassword");
                }
            }
        }
        /// <summary>
        /// This property and UserName are different stored values with different keys,
        /// "zohoVaultUsername" and "userName". Editing one raises notifications only for itself and
        /// leaves the other untouched.
        /// </summary>
        [Export("zohoVaultUsername")]
        public string ZohoVaultUsername
        {
            get
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null) return null;

                return cc23c438bf8fd003014b7bcac03830f33.ZohoVaultUsername == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ZohoVaultUsername;
            }
            set
            {
                // The same ordinal comparison as UserName applies here, so a case-only change such
                // as "user" to "User" counts as a change and is written.
                if (cc23c438bf8fd003014b7bcac03830f33.ZohoVaultUsername != value)
                {
                    var key = "zohoVaultUsername";
                    WillChangeValue(key);
                    cc23c438bf8fd003014b7bcac03830f33.ZohoVaultUsername = value;
                    DidChangeValue(key);
                    OnPropertyChanged("ZohoVaultUsername");
                }
            }
        }

    }
}
