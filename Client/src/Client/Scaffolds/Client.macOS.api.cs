/*
 * Wraps a RemoteDesktopManager credential record in an NSObject so Cocoa code can read and write
 * its fields through key-value coding and bindings, and .NET code can listen through a
 * PropertyChanged event. Each exported property reads or writes one field of the single wrapped
 * CredentialInfo. Getters return defaults when that record, or one of its string fields, is null.
 * Setters bracket each write with WillChangeValue and DidChangeValue under the exported key, then
 * raise PropertyChanged under the C# name. AutomaticallyNotifiesObserversForKey turns off Cocoa's
 * automatic notification for the settable keys, so only these manual calls report changes.
 */
using System;
using System.Linq;
using Foundation;
using CoreGraphics;
using AppKit;
using Newtonsoft.Json;
using System.ComponentModel;

using Daldevel.Cloud.Wrapper;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.TeamPass;
using RemoteDesktopManager.AddOn.Keys;
using Daldevel.Platform;
using RemoteDesktopManager.AddOn.OnePassword;
using passman.macos;
using System.Security.Cryptography;
using Client.Scaffolds;

namespace Client.Scaffolds
{
    /// <summary>
    /// The wrapped record is the only state, and every exported property is a thin view onto one of
    /// its fields. Two models built on the same CredentialInfo therefore see each other's writes,
    /// but only the model whose setter ran raises notifications.
    /// </summary>
    public class CredentialInfoModel : NSObject
    {
        /// <summary>
        /// Null only when the second constructor receives null. Getters handle that case by
        /// returning null, false or 0. Setters read this field without a null check, so they need a
        /// record to be present.
        /// </summary>
        private global::RemoteDesktopManager.AddOn.CredentialInfo _credentialInfo;
        
        /// <summary>
        /// Raised after the Cocoa KVO notifications. It carries the C# property name, such as
        /// Domain or CredentialInfoDescription, not the exported key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Holds C# property names produced by nameof, such as UPN and OTPKey. Each one differs in
        /// the case of its first letter from its exported key (uPN, oTPKey), and
        /// AutomaticallyNotifiesObserversForKey compares case-sensitively, so this list and the
        /// switch there match different spellings of the same properties.
        /// </summary>
        private static readonly string[] __propertyExclusionKeys = new string[] 
        {
			nameof(AssociatedEmail),
			nameof(CanCopyPassword),
			nameof(CanUseInsecure),
			nameof(CanUsePassword),
			nameof(CanViewPassword),
			nameof(CredentialInfoDescription),
			nameof(Domain),
			nameof(IsEmpty),
			nameof(OTPAccountName),
			nameof(OTPApplicationName),
			nameof(OTPCodeSize),
			nameof(OTPHashAlgorithm),
			nameof(OTPKey),
			nameof(OTPTimeStep),
			nameof(Password),
			nameof(PrivateKeyConnectionID),
			nameof(PrivateKeyData),
			nameof(PrivateKeyFileName),
			nameof(PrivateKeyOverrideDomain),
			nameof(PrivateKeyOverridePassword),
			nameof(PrivateKeyOverrideUsername),
			nameof(PrivateKeyPassPhrase),
			nameof(PrivateKeyPromptForPassPhrase),
			nameof(PrivateKeyType),
			nameof(UPN),
			nameof(UserName),		
        };

        /// <summary>
        /// Used when the Objective-C runtime needs a managed peer for an existing native object.
        /// </summary>
        public CredentialInfoModel(IntPtr handle)
            : base(handle)
        {
            // A fresh CredentialInfo gives the setters a record to write into, so a model created
            // from native code never holds null.
            _credentialInfo = new global::RemoteDesktopManager.AddOn.CredentialInfo();
        }

        /// <summary>
        /// Stores the caller's object by reference, so every setter writes directly into that
        /// CredentialInfo. Passing null gives a model whose getters return only defaults.
        /// </summary>
        public CredentialInfoModel(global::RemoteDesktopManager.AddOn.CredentialInfo credentialInfo)
        {
            _credentialInfo = credentialInfo;
        }

        /// <summary>
        /// Only the setters call this, and only after DidChangeValue, so handlers that read the
        /// property through its getter see the new value.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// This exported key is what KVC, KVO and bindings use. It must equal the string passed to
        /// WillChangeValue and DidChangeValue in the setter, or observers of the key will not hear
        /// about changes.
        /// </summary>
        [Export("associatedEmail")]
        public string AssociatedEmail
        {
            get
            {
                // With no record the getter returns null, but with a record whose email is unset
                // it returns an empty string, so callers can tell the two cases apart.
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.AssociatedEmail == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.AssociatedEmail;
            }
            set
            {
                // The comparison uses the raw stored value, not the getter's result. For example,
                // if the stored value is null the getter shows an empty string, yet assigning an
                // empty string counts as a change and fires all three notifications. Assigning the
                // same non-null text again fires nothing, because string != compares contents.
                if (_credentialInfo.AssociatedEmail != value)
                {
                    // WillChangeValue comes before the write so KVO can capture the old value for
                    // observers that ask for it. Each call must be paired with a DidChangeValue
                    // after the write.
                    WillChangeValue("associatedEmail");
                    _credentialInfo.AssociatedEmail = value;
                    DidChangeValue("associatedEmail");
                    // Raised last, so .NET listeners run after the value is stored and after Cocoa
                    // observers have been told.
                    OnPropertyChanged("AssociatedEmail");
                }
            }
        }

        /// <summary>
        /// Bool properties follow the string pattern, except that false is the default when no
        /// record is wrapped and there is no empty-string substitution.
        /// </summary>
        [Export("canCopyPassword")]
        public bool CanCopyPassword
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return false;
                }

                return _credentialInfo.CanCopyPassword;
            }
            set
            {
                // For value types, != is a plain value comparison, so writing true over true, or
                // false over false, raises no notifications.
                if (_credentialInfo.CanCopyPassword != value)
                {
                    WillChangeValue("canCopyPassword");
                    _credentialInfo.CanCopyPassword = value;
                    DidChangeValue("canCopyPassword");
                    OnPropertyChanged("CanCopyPassword");
                }
            }
        }

        [Export("canUseInsecure")]
        public bool CanUseInsecure
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return false;
                }

                return _credentialInfo.CanUseInsecure;
            }
            set
            {
                if (_credentialInfo.CanUseInsecure != value)
                {
                    WillChangeValue("canUseInsecure");
                    _credentialInfo.CanUseInsecure = value;
                    DidChangeValue("canUseInsecure");
                    OnPropertyChanged("CanUseInsecure");
                }
            }
        }

        [Export("canUsePassword")]
        public bool CanUsePassword
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return false;
                }

                return _credentialInfo.CanUsePassword;
            }
            set
            {
                if (_credentialInfo.CanUsePassword != value)
                {
                    WillChangeValue("canUsePassword");
                    _credentialInfo.CanUsePassword = value;
                    DidChangeValue("canUsePassword");
                    OnPropertyChanged("CanUsePassword");
                }
            }
        }

        [Export("canViewPassword")]
        public bool CanViewPassword
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return false;
                }

                return _credentialInfo.CanViewPassword;
            }
            set
            {
                if (_credentialInfo.CanViewPassword != value)
                {
                    WillChangeValue("canViewPassword");
                    _credentialInfo.CanViewPassword = value;
                    DidChangeValue("canViewPassword");
                    OnPropertyChanged("CanViewPassword");
                }
            }
        }

        /// <summary>
        /// Exported as description, not as a lower-cased form of the C# name. So the setter uses
        /// description for KVO and CredentialInfoDescription for PropertyChanged, and the switch in
        /// AutomaticallyNotifiesObserversForKey lists description.
        /// </summary>
        [Export("description")]
        public string CredentialInfoDescription
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.Description == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.Description;
            }
            set
            {
                // The string != comparison has the same null versus empty-string behaviour as
                // AssociatedEmail: the raw stored value is compared, not the getter's output.
                if (_credentialInfo.Description != value)
                {
                    WillChangeValue("description");
                    _credentialInfo.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("CredentialInfoDescription");
                }
            }
        }

        [Export("domain")]
        public string Domain
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.Domain == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.Domain;
            }
            set
            {
                if (_credentialInfo.Domain != value)
                {
                    WillChangeValue("domain");
                    _credentialInfo.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }

        /// <summary>
        /// Read-only, so it raises no notifications of its own. Its key isEmpty is not in the
        /// switch below, so AutomaticallyNotifiesObserversForKey returns true for it.
        /// </summary>
        [Export("isEmpty")]
        public bool IsEmpty
        {
            get
            {
                if (_credentialInfo == null)
                {
                    // With no record this reports false, the same default every bool getter uses,
                    // so it does not signal that the record is missing.
                    return false;
                }

                return _credentialInfo.IsEmpty;
            }
        }

        /// <summary>
        /// Exported keys lower-case only the first character of the C# name, giving oTPAccountName
        /// here and uPN for UPN. Bindings must use exactly these spellings to match.
        /// </summary>
        [Export("oTPAccountName")]
        public string OTPAccountName
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.OTPAccountName == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.OTPAccountName;
            }
            set
            {
                if (_credentialInfo.OTPAccountName != value)
                {
                    // The OTP keys share this spelling rule, so the key strings in every OTP
                    // setter must stay identical to their Export attributes.
                    WillChangeValue("oTPAccountName");
                    _credentialInfo.OTPAccountName = value;
                    DidChangeValue("oTPAccountName");
                    OnPropertyChanged("OTPAccountName");
                }
            }
        }

        [Export("oTPApplicationName")]
        public string OTPApplicationName
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.OTPApplicationName == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.OTPApplicationName;
            }
            set
            {
                if (_credentialInfo.OTPApplicationName != value)
                {
                    WillChangeValue("oTPApplicationName");
                    _credentialInfo.OTPApplicationName = value;
                    DidChangeValue("oTPApplicationName");
                    OnPropertyChanged("OTPApplicationName");
                }
            }
        }

        /// <summary>
        /// Int properties return 0 when no record is wrapped, which looks the same as a stored 0.
        /// </summary>
        [Export("oTPCodeSize")]
        public int OTPCodeSize
        {
            get
            {
                if (_credentialInfo == null)
                {
                    // A model with no record shows 0 here, just as a record whose code size is 0
                    // does.
                    return 0;
                }

                return _credentialInfo.OTPCodeSize;
            }
            set
            {
                // Setting 6 when 6 is stored fires nothing; setting 8 fires willChange, the write,
                // didChange, then PropertyChanged.
                if (_credentialInfo.OTPCodeSize != value)
                {
                    WillChangeValue("oTPCodeSize");
                    _credentialInfo.OTPCodeSize = value;
                    DidChangeValue("oTPCodeSize");
                    OnPropertyChanged("OTPCodeSize");
                }
            }
        }

        [Export("oTPHashAlgorithm")]
        public string OTPHashAlgorithm
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.OTPHashAlgorithm == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.OTPHashAlgorithm;
            }
            set
            {
                if (_credentialInfo.OTPHashAlgorithm != value)
                {
                    WillChangeValue("oTPHashAlgorithm");
                    _credentialInfo.OTPHashAlgorithm = value;
                    DidChangeValue("oTPHashAlgorithm");
                    OnPropertyChanged("OTPHashAlgorithm");
                }
            }
        }

        /// <summary>
        /// The getter returns the stored text and the setter stores whatever string it receives;
        /// this model neither decodes nor validates it.
        /// </summary>
        [Export("oTPKey")]
        public string OTPKey
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.OTPKey == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.OTPKey;
            }
            set
            {
                if (_credentialInfo.OTPKey != value)
                {
                    WillChangeValue("oTPKey");
                    _credentialInfo.OTPKey = value;
                    DidChangeValue("oTPKey");
                    OnPropertyChanged("OTPKey");
                }
            }
        }

        [Export("oTPTimeStep")]
        public int OTPTimeStep
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return 0;
                }

                return _credentialInfo.OTPTimeStep;
            }
            set
            {
                if (_credentialInfo.OTPTimeStep != value)
                {
                    WillChangeValue("oTPTimeStep");
                    _credentialInfo.OTPTimeStep = value;
                    DidChangeValue("oTPTimeStep");
                    OnPropertyChanged("OTPTimeStep");
                }
            }
        }

        /// <summary>
        /// Secret values such as this one follow the same pattern as the other strings, so KVO
        /// observers and PropertyChanged handlers can read the new value like any other property.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.Password == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.Password;
            }
            set
            {
                // Raw comparison again: replacing a null password with an empty string counts as a
                // change.
                if (_credentialInfo.Password != value)
                {
                    WillChangeValue("password");
                    _credentialInfo.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Like the other string fields, this maps an unset value to an empty string and a missing
        /// record to null.
        /// </summary>
        [Export("privateKeyConnectionID")]
        public string PrivateKeyConnectionID
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyConnectionID == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyConnectionID;
            }
            set
            {
                if (_credentialInfo.PrivateKeyConnectionID != value)
                {
                    WillChangeValue("privateKeyConnectionID");
                    _credentialInfo.PrivateKeyConnectionID = value;
                    DidChangeValue("privateKeyConnectionID");
                    OnPropertyChanged("PrivateKeyConnectionID");
                }
            }
        }

        [Export("privateKeyData")]
        public string PrivateKeyData
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyData == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyData;
            }
            set
            {
                if (_credentialInfo.PrivateKeyData != value)
                {
                    WillChangeValue("privateKeyData");
                    _credentialInfo.PrivateKeyData = value;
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
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyFileName == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyFileName;
            }
            set
            {
                if (_credentialInfo.PrivateKeyFileName != value)
                {
                    WillChangeValue("privateKeyFileName");
                    _credentialInfo.PrivateKeyFileName = value;
                    DidChangeValue("privateKeyFileName");
                    OnPropertyChanged("PrivateKeyFileName");
                }
            }
        }

        [Export("privateKeyOverrideDomain")]
        public string PrivateKeyOverrideDomain
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyOverrideDomain == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyOverrideDomain;
            }
            set
            {
                if (_credentialInfo.PrivateKeyOverrideDomain != value)
                {
                    WillChangeValue("privateKeyOverrideDomain");
                    _credentialInfo.PrivateKeyOverrideDomain = value;
                    DidChangeValue("privateKeyOverrideDomain");
                    OnPropertyChanged("PrivateKeyOverrideDomain");
                }
            }
        }

        [Export("privateKeyOverridePassword")]
        public string PrivateKeyOverridePassword
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyOverridePassword == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyOverridePassword;
            }
            set
            {
                if (_credentialInfo.PrivateKeyOverridePassword != value)
                {
                    WillChangeValue("privateKeyOverridePassword");
                    _credentialInfo.PrivateKeyOverridePassword = value;
                    DidChangeValue("privateKeyOverridePassword");
                    OnPropertyChanged("PrivateKeyOverridePassword");
                }
            }
        }

        [Export("privateKeyOverrideUsername")]
        public string PrivateKeyOverrideUsername
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyOverrideUsername == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyOverrideUsername;
            }
            set
            {
                if (_credentialInfo.PrivateKeyOverrideUsername != value)
                {
                    WillChangeValue("privateKeyOverrideUsername");
                    _credentialInfo.PrivateKeyOverrideUsername = value;
                    DidChangeValue("privateKeyOverrideUsername");
                    OnPropertyChanged("PrivateKeyOverrideUsername");
                }
            }
        }

        [Export("privateKeyPassPhrase")]
        public string PrivateKeyPassPhrase
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.PrivateKeyPassPhrase == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.PrivateKeyPassPhrase;
            }
            set
            {
                if (_credentialInfo.PrivateKeyPassPhrase != value)
                {
                    WillChangeValue("privateKeyPassPhrase");
                    _credentialInfo.PrivateKeyPassPhrase = value;
                    DidChangeValue("privateKeyPassPhrase");
                    OnPropertyChanged("PrivateKeyPassPhrase");
                }
            }
        }

        [Export("privateKeyPromptForPassPhrase")]
        public bool PrivateKeyPromptForPassPhrase
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return false;
                }

                return _credentialInfo.PrivateKeyPromptForPassPhrase;
            }
            set
            {
                if (_credentialInfo.PrivateKeyPromptForPassPhrase != value)
                {
                    WillChangeValue("privateKeyPromptForPassPhrase");
                    _credentialInfo.PrivateKeyPromptForPassPhrase = value;
                    DidChangeValue("privateKeyPromptForPassPhrase");
                    OnPropertyChanged("PrivateKeyPromptForPassPhrase");
                }
            }
        }

        /// <summary>
        /// Exposed as a plain int; the model passes the number through and gives no meaning to
        /// particular values.
        /// </summary>
        [Export("privateKeyType")]
        public int PrivateKeyType
        {
            get
            {
                if (_credentialInfo == null)
                {
                    // Returns 0 when no record is wrapped, the same as a stored 0.
                    return 0;
                }

                return _credentialInfo.PrivateKeyType;
            }
            set
            {
                if (_credentialInfo.PrivateKeyType != value)
                {
                    WillChangeValue("privateKeyType");
                    _credentialInfo.PrivateKeyType = value;
                    DidChangeValue("privateKeyType");
                    OnPropertyChanged("PrivateKeyType");
                }
            }
        }

        /// <summary>
        /// The exported key is uPN, because only the first letter of the C# name is lower-cased.
        /// </summary>
        [Export("uPN")]
        public string UPN
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.UPN == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.UPN;
            }
            set
            {
                if (_credentialInfo.UPN != value)
                {
                    WillChangeValue("uPN");
                    _credentialInfo.UPN = value;
                    DidChangeValue("uPN");
                    OnPropertyChanged("UPN");
                }
            }
        }

        /// <summary>
        /// The last exported property. Its key userName is also listed in the switch below, as
        /// every settable key is.
        /// </summary>
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (_credentialInfo == null)
                {
                    return null;
                }

                if (_credentialInfo.UserName == null)
                {
                    return string.Empty;
                }

                return _credentialInfo.UserName;
            }
            set
            {
                if (_credentialInfo.UserName != value)
                {
                    WillChangeValue("userName");
                    _credentialInfo.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Static and exported so the Objective-C runtime asks this class, for each key, whether to
        /// send KVO notifications automatically around setter calls. It is declared new because
        /// NSObject already has a member of this name. Returning false leaves notification entirely
        /// to the manual WillChangeValue and DidChangeValue pairs.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {            
            // First check: the C# names from the exclusion array. Since the runtime passes
            // exported keys such as domain, this only matches when a caller passes the C#
            // spelling, such as Domain.
            if (__propertyExclusionKeys != null && __propertyExclusionKeys.Contains(key))
            {
                return false;
            }

            // Second check: every exported key that has a setter. A new settable property needs
            // its key added here, or Cocoa may add its own automatic notification on top of the
            // manual one.
            switch (key)
            {
                case "associatedEmail":
                case "canCopyPassword":
                case "canUseInsecure":
                case "canUsePassword":
                case "canViewPassword":
                case "description":
                case "domain":
                case "oTPAccountName":
                case "oTPApplicationName":
                case "oTPCodeSize":
                case "oTPHashAlgorithm":
                case "oTPKey":
                case "oTPTimeStep":
                case "password":
                case "privateKeyConnectionID":
                case "privateKeyData":
                case "privateKeyFileName":
                case "privateKeyOverrideDomain":
                case "privateKeyOverridePassword":
                case "privateKeyOverrideUsername":
                case "privateKeyPassPhrase":
                case "privateKeyPromptForPassPhrase":
                case "privateKeyType":
                case "uPN":
                case "userName":
    
                    // All listed keys share this branch. A key with different capitalisation, such
                    // as Username, does not match and falls through to true.
                    return false;
            }

            // Reached for isEmpty and for any unlisted key, such as keys inherited from NSObject;
            // these keep Cocoa's automatic notification.
            return true;
        }
    }
}
