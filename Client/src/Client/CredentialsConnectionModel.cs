/*
 * Exposes settings held on the object in cc23c438bf8fd003014b7bcac03830f33 as properties that are
 * exported to the Objective-C runtime, so AppKit key-value coding and bindings can read and write
 * them by key. Each property forwards to a member of the same or a similar name on that object.
 * Getters tolerate a null object, answering null for strings and false for booleans, and turn a
 * null string member into string.Empty. Setters write only when the incoming value differs from
 * the stored one, and wrap the write in WillChangeValue and DidChangeValue before calling
 * OnPropertyChanged, all with the C# property name.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Client
{
	namespace Scaffolds
	{
		
		public partial class CredentialsConnectionModel : NSObject
		{
            /// <summary>
            /// Export registers this property with the Objective-C runtime under the key
            /// hashiCorpVaultToken, and that key is what key-value coding looks up. Renaming the C#
            /// property leaves the key unchanged, but the notification names below come from
            /// nameof, so they follow the rename.
            /// </summary>
            [Export("hashiCorpVaultToken")]
            public string HashiCorpVaultToken
            {
                // Null handling has two layers. A missing wrapped object gives null, while a
                // wrapped object whose HashiCorpVaultToken is null gives string.Empty. A caller
                // can therefore tell "no object" (null) apart from "object with no token" (empty).
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultToken == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultToken;
                }
                // The comparison is made against the stored value, not the normalized getter
                // result. If the stored token is null and value is "", then null != "" is true, so
                // "" is written and every notification fires, even though the getter returned ""
                // both before and after.
                set
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultToken != value)
                    {
                        // The assignment sits between WillChangeValue and DidChangeValue so that
                        // observers are told a change is coming, then that it is done. Moving the
                        // write outside this pair would let observers read a value that disagrees
                        // with the notification they received.
                        WillChangeValue(nameof(HashiCorpVaultToken));
                        cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultToken = value;
                        DidChangeValue(nameof(HashiCorpVaultToken));
                        // OnPropertyChanged runs last, after DidChangeValue, so the stored value
                        // is already updated by the time it is called with the same name.
                        OnPropertyChanged(nameof(HashiCorpVaultToken));
                    }
                }
            }

            /// <summary>
            /// This is the boolean form of the same pattern, exported as
            /// hashiCorpVaultUseMyAccountSettings. No empty-string mapping applies here.
            /// </summary>
            [Export("hashiCorpVaultUseMyAccountSettings")]
            public bool HashiCorpVaultUseMyAccountSettings
            {
                get
                {
                    // With no wrapped object, reads return false, which is the same default every
                    // boolean getter in this class uses.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUseMyAccountSettings;
                }
                set
                {
                    // Booleans compare by value. Assigning true when the stored value is already
                    // true does nothing: there is no write and no notification of any kind.
                    if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUseMyAccountSettings != value)
                    {
                        WillChangeValue(nameof(HashiCorpVaultUseMyAccountSettings));
                        cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUseMyAccountSettings = value;
                        DidChangeValue(nameof(HashiCorpVaultUseMyAccountSettings));
                        OnPropertyChanged(nameof(HashiCorpVaultUseMyAccountSettings));
                    }
                }
            }
            
            /// <summary>
            /// The exported key hashiCorpVaultUsername differs from the C# name only in its first
            /// letter's case. Key-value coding keys are case sensitive, so bindings must use this
            /// exact spelling.
            /// </summary>
            [Export("hashiCorpVaultUsername")]
            public string HashiCorpVaultUsername
            {
                get
                {
                    // This follows the same mapping as the token getter: a null object gives null,
                    // a null username gives string.Empty, and any other string is returned
                    // unchanged. For example, "admin" comes back as "admin".
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUsername == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUsername;
                }
                set
                {
                    // The string != operator compares contents, not references. Assigning an equal
                    // string built elsewhere, such as "ab" produced by concatenation, counts as no
                    // change and raises nothing.
                    if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUsername != value)
                    {
                        WillChangeValue(nameof(HashiCorpVaultUsername));
                        cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultUsername = value;
                        DidChangeValue(nameof(HashiCorpVaultUsername));
                        OnPropertyChanged(nameof(HashiCorpVaultUsername));
                    }
                }
            }

            /// <summary>
            /// IsAuthenticatorPush is exported as isAuthenticatorPush and stores straight through
            /// to the wrapped object's member of the same name.
            /// </summary>
            [Export("isAuthenticatorPush")]
            public bool IsAuthenticatorPush
            {
                get
                {
                    // A null wrapped object reads as false here, just as it does for the other
                    // booleans.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.IsAuthenticatorPush;
                }
                set
                {
                    // Every setter in this class keeps the same order: compare, WillChangeValue,
                    // assign, DidChangeValue, then OnPropertyChanged. Reordering any one setter
                    // would make it report changes differently from its neighbours.
                    if (cc23c438bf8fd003014b7bcac03830f33.IsAuthenticatorPush != value)
                    {
                        WillChangeValue(nameof(IsAuthenticatorPush));
                        cc23c438bf8fd003014b7bcac03830f33.IsAuthenticatorPush = value;
                        DidChangeValue(nameof(IsAuthenticatorPush));
                        OnPropertyChanged(nameof(IsAuthenticatorPush));
                    }
                }
            }

            /// <summary>
            /// This property is read-only to callers. There is no setter, so this model offers no
            /// way to change the value.
            /// </summary>
            [Export("isEmptyEmbeddedCredentials")]
            public bool IsEmptyEmbeddedCredentials
            {
                get
                {
                    // Nothing in this class raises change notifications for
                    // isEmptyEmbeddedCredentials. Observers learn of a new value only when they
                    // read it again or when something outside this property reports the change.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.IsEmptyEmbeddedCredentials;
                }
            }

            /// <summary>
            /// This boolean is exported as iTGlueAlwaysPromptPasswordWithList, with a lower-case i
            /// in the key while the C# name starts with ITGlue.
            /// </summary>
            [Export("iTGlueAlwaysPromptPasswordWithList")]
            public bool ITGlueAlwaysPromptPasswordWithList
            {
                get
                {
                    // A null wrapped object gives false; otherwise the stored flag is returned as
                    // it is.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGlueAlwaysPromptPasswordWithList;
                }
                set
                {
                    // The setter writes only a real change, so toggling the flag true then true
                    // again produces a single set of notifications.
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGlueAlwaysPromptPasswordWithList != value)
                    {
                        WillChangeValue(nameof(ITGlueAlwaysPromptPasswordWithList));
                        cc23c438bf8fd003014b7bcac03830f33.ITGlueAlwaysPromptPasswordWithList = value;
                        DidChangeValue(nameof(ITGlueAlwaysPromptPasswordWithList));
                        OnPropertyChanged(nameof(ITGlueAlwaysPromptPasswordWithList));
                    }
                }
            }

            /// <summary>
            /// This string is exported as iTGlueApiKey and forwards to the wrapped member
            /// ITGlueApiKey, unlike ITGlueSafeApiKey further down.
            /// </summary>
            [Export("iTGlueApiKey")]
            public string ITGlueApiKey
            {
                get
                {
                    // A null object gives null and a null key gives string.Empty, so text bound to
                    // this key shows empty rather than receiving nil whenever a wrapped object
                    // exists.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGlueApiKey == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ITGlueApiKey;
                }
                set
                {
                    // Writing null when the stored key is "" counts as a change, because "" !=
                    // null. The stored value then becomes null, while the getter still reports
                    // string.Empty.
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGlueApiKey != value)
                    {
                        WillChangeValue(nameof(ITGlueApiKey));
                        cc23c438bf8fd003014b7bcac03830f33.ITGlueApiKey = value;
                        DidChangeValue(nameof(ITGlueApiKey));
                        OnPropertyChanged(nameof(ITGlueApiKey));
                    }
                }
            }

            /// <summary>
            /// The organization ID is held as a string, not a number, so the not-equal check
            /// compares text. For example, "012" and "12" count as different values.
            /// </summary>
            [Export("iTGlueOrganizationID")]
            public string ITGlueOrganizationID
            {
                get
                {
                    // The same two-level null mapping applies: null object gives null, null ID
                    // gives string.Empty.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationID;
                }
                set
                {
                    // The guard compares against the stored ID, so repeating the current value
                    // causes no assignment and no notification.
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationID != value)
                    {
                        WillChangeValue(nameof(ITGlueOrganizationID));
                        cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationID = value;
                        DidChangeValue(nameof(ITGlueOrganizationID));
                        OnPropertyChanged(nameof(ITGlueOrganizationID));
                    }
                }
            }

            /// <summary>
            /// ITGlueOrganizationName is exported as iTGlueOrganizationName and is stored
            /// independently of ITGlueOrganizationID. Changing one here does not touch or notify
            /// the other.
            /// </summary>
            [Export("iTGlueOrganizationName")]
            public string ITGlueOrganizationName
            {
                get
                {
                    // A null organization name is normalized to string.Empty only when the wrapped
                    // object exists.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationName;
                }
                set
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationName != value)
                    {
                        WillChangeValue(nameof(ITGlueOrganizationName));
                        cc23c438bf8fd003014b7bcac03830f33.ITGlueOrganizationName = value;
                        DidChangeValue(nameof(ITGlueOrganizationName));
                        OnPropertyChanged(nameof(ITGlueOrganizationName));
                    }
                }
            }

            /// <summary>
            /// The password ID is a string key exported as iTGluePasswordID. Like the organization
            /// ID, it is compared as text.
            /// </summary>
            [Export("iTGluePasswordID")]
            public string ITGluePasswordID
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordID;
                }
                set
                {
                    // When the stored ID is null, any non-null assignment, even "", is treated as
                    // a change.
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordID != value)
                    {
                        WillChangeValue(nameof(ITGluePasswordID));
                        cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordID = value;
                        DidChangeValue(nameof(ITGluePasswordID));
                        OnPropertyChanged(nameof(ITGluePasswordID));
                    }
                }
            }

            /// <summary>
            /// ITGluePasswordName is kept alongside ITGluePasswordID without any link between them
            /// in this class. Each one notifies only under its own name.
            /// </summary>
            [Export("iTGluePasswordName")]
            public string ITGluePasswordName
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordName;
                }
                set
                {
                    // The four calls below all pass nameof(ITGluePasswordName), so the will, did
                    // and property-changed notifications share one name.
                    if (cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordName != value)
                    {
                        WillChangeValue(nameof(ITGluePasswordName));
                        cc23c438bf8fd003014b7bcac03830f33.ITGluePasswordName = value;
                        DidChangeValue(nameof(ITGluePasswordName));
                        OnPropertyChanged(nameof(ITGluePasswordName));
                    }
                }
            }

            /// <summary>
            /// The C# name and the wrapped member place Safe differently: ITGlueSafeApiKey reads
            /// and writes SafeITGlueApiKey, while ITGlueApiKey above forwards to ITGlueApiKey. A
            /// rename of either member must keep this pairing.
            /// </summary>
            [Export("iTGlueSafeApiKey")]
            public string ITGlueSafeApiKey
            {
                get
                {
                    // The getter normalizes a null SafeITGlueApiKey to string.Empty, just as the
                    // other string getters do.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.SafeITGlueApiKey == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.SafeITGlueApiKey;
                }
                set
                {
                    // The notifications use nameof(ITGlueSafeApiKey), which is the name of this
                    // property, not of the wrapped SafeITGlueApiKey member.
                    if (cc23c438bf8fd003014b7bcac03830f33.SafeITGlueApiKey != value)
                    {
                        WillChangeValue(nameof(ITGlueSafeApiKey));
                        cc23c438bf8fd003014b7bcac03830f33.SafeITGlueApiKey = value;
                        DidChangeValue(nameof(ITGlueSafeApiKey));
                        OnPropertyChanged(nameof(ITGlueSafeApiKey));
                    }
                }
            }

            /// <summary>
            /// KasperskyAccountID is exported as kasperskyAccountID and forwards to the wrapped
            /// member of the same name.
            /// </summary>
            [Export("kasperskyAccountID")]
            public string KasperskyAccountID
            {
                get
                {
                    // For example, a wrapped object whose KasperskyAccountID is null returns "",
                    // while no wrapped object at all returns null.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountID;
                }
                set
                {
                    // Only a differing value passes this check, so re-setting the same ID from the
                    // user interface does not re-notify observers.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountID != value)
                    {
                        WillChangeValue(nameof(KasperskyAccountID));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountID = value;
                        DidChangeValue(nameof(KasperskyAccountID));
                        OnPropertyChanged(nameof(KasperskyAccountID));
                    }
                }
            }

            /// <summary>
            /// KasperskyAccountName is exported as kasperskyAccountName. It is stored separately
            /// from KasperskyAccountID, and this class does not keep the two consistent.
            /// </summary>
            [Export("kasperskyAccountName")]
            public string KasperskyAccountName
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountName;
                }
                set
                {
                    // The string comparison here is ordinal by content and case sensitive.
                    // Changing only the letter case, for example "Acme" to "acme", counts as a
                    // change.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountName != value)
                    {
                        WillChangeValue(nameof(KasperskyAccountName));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyAccountName = value;
                        DidChangeValue(nameof(KasperskyAccountName));
                        OnPropertyChanged(nameof(KasperskyAccountName));
                    }
                }
            }

            /// <summary>
            /// This boolean is exported as kasperskyAlwaysPromptForMasterPassword. It is
            /// independent of KasperskyAlwaysPromptForPassword below, and setting one leaves the
            /// other as it is.
            /// </summary>
            [Export("kasperskyAlwaysPromptForMasterPassword")]
            public bool KasperskyAlwaysPromptForMasterPassword
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForMasterPassword;
                }
                set
                {
                    // The unchanged-value guard means an unchanged flag triggers no
                    // WillChangeValue, so observers never see a will-change without a matching
                    // did-change.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForMasterPassword != value)
                    {
                        WillChangeValue(nameof(KasperskyAlwaysPromptForMasterPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForMasterPassword = value;
                        DidChangeValue(nameof(KasperskyAlwaysPromptForMasterPassword));
                        OnPropertyChanged(nameof(KasperskyAlwaysPromptForMasterPassword));
                    }
                }
            }

            /// <summary>
            /// KasperskyAlwaysPromptForPassword is exported as kasperskyAlwaysPromptForPassword and
            /// defaults to false when there is no wrapped object.
            /// </summary>
            [Export("kasperskyAlwaysPromptForPassword")]
            public bool KasperskyAlwaysPromptForPassword
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForPassword;
                }
                set
                {
                    // Each boolean setter notifies under its own key only, so changing this flag
                    // does not tell observers of the master-password flag anything.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForPassword != value)
                    {
                        WillChangeValue(nameof(KasperskyAlwaysPromptForPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptForPassword = value;
                        DidChangeValue(nameof(KasperskyAlwaysPromptForPassword));
                        OnPropertyChanged(nameof(KasperskyAlwaysPromptForPassword));
                    }
                }
            }

            /// <summary>
            /// This flag is exported as kasperskyAlwaysPromptWithList and follows the same read and
            /// write path as the other booleans.
            /// </summary>
            [Export("kasperskyAlwaysPromptWithList")]
            public bool KasperskyAlwaysPromptWithList
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptWithList;
                }
                set
                {
                    // The sequence matches the other setters: a guarded write bracketed by
                    // will-change and did-change, then OnPropertyChanged.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptWithList != value)
                    {
                        WillChangeValue(nameof(KasperskyAlwaysPromptWithList));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyAlwaysPromptWithList = value;
                        DidChangeValue(nameof(KasperskyAlwaysPromptWithList));
                        OnPropertyChanged(nameof(KasperskyAlwaysPromptWithList));
                    }
                }
            }

            /// <summary>
            /// KasperskyCredentialID is exported as kasperskyCredentialID and, like the other IDs
            /// here, is a string compared by content.
            /// </summary>
            [Export("kasperskyCredentialID")]
            public string KasperskyCredentialID
            {
                get
                {
                    // A null credential ID reads as string.Empty whenever the wrapped object is
                    // present.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyCredentialID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyCredentialID;
                }
                set
                {
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyCredentialID != value)
                    {
                        WillChangeValue(nameof(KasperskyCredentialID));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyCredentialID = value;
                        DidChangeValue(nameof(KasperskyCredentialID));
                        OnPropertyChanged(nameof(KasperskyCredentialID));
                    }
                }
            }

            /// <summary>
            /// KasperskyEmail is passed through unchanged. This class does no trimming or format
            /// checking, so " a@b " is stored with its spaces.
            /// </summary>
            [Export("kasperskyEmail")]
            public string KasperskyEmail
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyEmail == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyEmail;
                }
                set
                {
                    // An email differing only in letter case is treated as a new value and is
                    // written.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyEmail != value)
                    {
                        WillChangeValue(nameof(KasperskyEmail));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyEmail = value;
                        DidChangeValue(nameof(KasperskyEmail));
                        OnPropertyChanged(nameof(KasperskyEmail));
                    }
                }
            }

            /// <summary>
            /// KasperskyMasterPassword is exported as kasperskyMasterPassword. The getter hands out
            /// whatever string is stored, with only the null-to-empty mapping applied.
            /// </summary>
            [Export("kasperskyMasterPassword")]
            public string KasperskyMasterPassword
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyMasterPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyMasterPassword;
                }
                set
                {
                    // The comparison is against the stored password, so assigning the same text
                    // twice causes one write at most.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyMasterPassword != value)
                    {
                        WillChangeValue(nameof(KasperskyMasterPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyMasterPassword = value;
                        DidChangeValue(nameof(KasperskyMasterPassword));
                        OnPropertyChanged(nameof(KasperskyMasterPassword));
                    }
                }
            }

            /// <summary>
            /// KasperskyPassword is exported as kasperskyPassword and kept separately from
            /// KasperskyMasterPassword. Each has its own notifications.
            /// </summary>
            [Export("kasperskyPassword")]
            public string KasperskyPassword
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KasperskyPassword;
                }
                set
                {
                    // Setting "" over a stored null is a change, so clearing an already empty
                    // field still writes "" and notifies.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyPassword != value)
                    {
                        WillChangeValue(nameof(KasperskyPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyPassword = value;
                        DidChangeValue(nameof(KasperskyPassword));
                        OnPropertyChanged(nameof(KasperskyPassword));
                    }
                }
            }

            /// <summary>
            /// KasperskyUseMyAccountSettings is exported as kasperskyUseMyAccountSettings. It is a
            /// plain flag here, and this class does not clear or disable the other Kaspersky values
            /// when it changes.
            /// </summary>
            [Export("kasperskyUseMyAccountSettings")]
            public bool KasperskyUseMyAccountSettings
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KasperskyUseMyAccountSettings;
                }
                set
                {
                    // A write happens only when the flag actually flips, for example from false to
                    // true.
                    if (cc23c438bf8fd003014b7bcac03830f33.KasperskyUseMyAccountSettings != value)
                    {
                        WillChangeValue(nameof(KasperskyUseMyAccountSettings));
                        cc23c438bf8fd003014b7bcac03830f33.KasperskyUseMyAccountSettings = value;
                        DidChangeValue(nameof(KasperskyUseMyAccountSettings));
                        OnPropertyChanged(nameof(KasperskyUseMyAccountSettings));
                    }
                }
            }

            /// <summary>
            /// The exported key keePassAlwaysAskPassword uses "keePass", while the keys below such
            /// as keepassDatabase use "keepass". Bindings must match each spelling exactly.
            /// </summary>
            [Export("keePassAlwaysAskPassword")]
            public bool KeePassAlwaysAskPassword
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeePassAlwaysAskPassword;
                }
                set
                {
                    // As in every setter, the C# property name, not the exported key, is passed to
                    // WillChangeValue and DidChangeValue.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeePassAlwaysAskPassword != value)
                    {
                        WillChangeValue(nameof(KeePassAlwaysAskPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KeePassAlwaysAskPassword = value;
                        DidChangeValue(nameof(KeePassAlwaysAskPassword));
                        OnPropertyChanged(nameof(KeePassAlwaysAskPassword));
                    }
                }
            }

            /// <summary>
            /// KeepassDatabase is stored as given, with no path checks in this class. For example,
            /// "" and null are distinct stored values that both read back as "".
            /// </summary>
            [Export("keepassDatabase")]
            public string KeepassDatabase
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeepassDatabase == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KeepassDatabase;
                }
                set
                {
                    // A database value equal by content to the stored one leaves everything
                    // untouched.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeepassDatabase != value)
                    {
                        WillChangeValue(nameof(KeepassDatabase));
                        cc23c438bf8fd003014b7bcac03830f33.KeepassDatabase = value;
                        DidChangeValue(nameof(KeepassDatabase));
                        OnPropertyChanged(nameof(KeepassDatabase));
                    }
                }
            }

            /// <summary>
            /// KeepassFilter is exported as keepassFilter. A null filter reads as string.Empty when
            /// a wrapped object exists.
            /// </summary>
            [Export("keepassFilter")]
            public string KeepassFilter
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeepassFilter == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KeepassFilter;
                }
                set
                {
                    // Filters compare case sensitively, so "Web" replacing "web" is written and
                    // notified.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeepassFilter != value)
                    {
                        WillChangeValue(nameof(KeepassFilter));
                        cc23c438bf8fd003014b7bcac03830f33.KeepassFilter = value;
                        DidChangeValue(nameof(KeepassFilter));
                        OnPropertyChanged(nameof(KeepassFilter));
                    }
                }
            }

            /// <summary>
            /// KeepassKeyfile is exported as keepassKeyfile and kept independently of
            /// KeepassDatabase. Changing the database does not touch the key file here.
            /// </summary>
            [Export("keepassKeyfile")]
            public string KeepassKeyfile
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeepassKeyfile == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KeepassKeyfile;
                }
                set
                {
                    // The unchanged-value guard skips redundant writes of the same key-file
                    // string.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeepassKeyfile != value)
                    {
                        WillChangeValue(nameof(KeepassKeyfile));
                        cc23c438bf8fd003014b7bcac03830f33.KeepassKeyfile = value;
                        DidChangeValue(nameof(KeepassKeyfile));
                        OnPropertyChanged(nameof(KeepassKeyfile));
                    }
                }
            }

            /// <summary>
            /// KeepassName is exported as keepassName and follows the standard string mapping.
            /// </summary>
            [Export("keepassName")]
            public string KeepassName
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeepassName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KeepassName;
                }
                set
                {
                    // Only a differing name passes this check to be written and announced.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeepassName != value)
                    {
                        WillChangeValue(nameof(KeepassName));
                        cc23c438bf8fd003014b7bcac03830f33.KeepassName = value;
                        DidChangeValue(nameof(KeepassName));
                        OnPropertyChanged(nameof(KeepassName));
                    }
                }
            }

            /// <summary>
            /// KeepassOpenFromUrl is exported as keepassOpenFromUrl. This class does not relate it
            /// to KeepassDatabase.
            /// </summary>
            [Export("keepassOpenFromUrl")]
            public bool KeepassOpenFromUrl
            {
                get
                {
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return false;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeepassOpenFromUrl;
                }
                set
                {
                    // The flag is written only when it differs from the stored value, and the
                    // notifications follow the write in the fixed order.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeepassOpenFromUrl != value)
                    {
                        WillChangeValue(nameof(KeepassOpenFromUrl));
                        cc23c438bf8fd003014b7bcac03830f33.KeepassOpenFromUrl = value;
                        DidChangeValue(nameof(KeepassOpenFromUrl));
                        OnPropertyChanged(nameof(KeepassOpenFromUrl));
                    }
                }
            }

            /// <summary>
            /// KeePassPassword is exported as keePassPassword, matching the keePass spelling of
            /// keePassAlwaysAskPassword rather than the keepass keys.
            /// </summary>
            [Export("keePassPassword")]
            public string KeePassPassword
            {
                get
                {
                    // A null stored password reads as string.Empty, and a missing wrapped object
                    // reads as null.
                    if (cc23c438bf8fd003014b7bcac03830f33 == null)
                        return null;
                    else
                        return cc23c438bf8fd003014b7bcac03830f33.KeePassPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.KeePassPassword;
                }
                set
                {
                    // This is the last setter, with the same guard and notification order as the
                    // rest. Assigning the already stored password causes nothing to happen.
                    if (cc23c438bf8fd003014b7bcac03830f33.KeePassPassword != value)
                    {
                        WillChangeValue(nameof(KeePassPassword));
                        cc23c438bf8fd003014b7bcac03830f33.KeePassPassword = value;
                        DidChangeValue(nameof(KeePassPassword));
                        OnPropertyChanged(nameof(KeePassPassword));
                    }
                }
            }
        }
    }
}
