/*
 * Exposes settings held on the cc23c438bf8fd003014b7bcac03830f33 object as key-value-observable
 * properties of an NSObject, so Cocoa bindings and managed code can read and edit them through one
 * wrapper. Every property follows the same pattern. The getter reads through to that object and
 * substitutes a default when the object, or a stored string, is null. The setter compares the new
 * value with the stored one and, only on a change, wraps the write in WillChangeValue and
 * DidChangeValue, then calls OnPropertyChanged. That object is state shared by all the accessors
 * here, and it must be assigned before any setter runs, because setters dereference it without a
 * null check.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
   public partial class CredentialsConnectionModel : NSObject
	{
        /// <summary>
        /// The Export name is the key Objective-C sees, and it must match the strings passed to
        /// WillChangeValue and DidChangeValue in the setter exactly. If it does not, observers
        /// bound to this key never hear about the change.
        /// </summary>
        [Export ("cyberArkAimUrl")]
        public string CyberArkAimUrl 
        {
            // Two null cases are kept apart here. A missing backing object yields null, while an
            // object whose stored value is null yields an empty string, so a bound text field
            // shows blank instead of receiving nil for an unset value.
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUrl == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUrl;
	        }
            // Compares against the raw stored value, not the getter's output. For example, with
            // null stored and "" assigned, null != "" is true, so "" is written and all three
            // notifications fire; assigning "" again then compares equal and does nothing.
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUrl != value)
                {
                    // WillChangeValue must come before the assignment so KVO can capture the old
                    // value, and DidChangeValue must follow it. Reversing or dropping either one
                    // leaves observers with stale or mismatched values.
                    WillChangeValue("cyberArkAimUrl");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUrl = value;
                    DidChangeValue("cyberArkAimUrl");
			        // Called after the KVO pair with the C# property name rather than the
			        // camelCase exported key, so each notification path gets the name form it
			        // uses.
			        OnPropertyChanged("CyberArkAimUrl");
                }
            }
        }

        /// <summary>
        /// Boolean properties have only one fallback: with no backing object the getter reports
        /// false, which cannot be told apart from a stored false.
        /// </summary>
        [Export ("cyberArkAimUseMyAccountSettings")]
        public Boolean CyberArkAimUseMyAccountSettings 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUseMyAccountSettings;
	        }
            set
            {
                // Because of the equality guard, assigning the current value raises no KVO or
                // OnPropertyChanged notification. A flip from true to false, or back, raises
                // exactly one of each.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUseMyAccountSettings != value)
                {
                    WillChangeValue("cyberArkAimUseMyAccountSettings");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkAimUseMyAccountSettings = value;
                    DidChangeValue("cyberArkAimUseMyAccountSettings");
			        OnPropertyChanged("CyberArkAimUseMyAccountSettings");
                }
            }
        }

        /// <summary>
        /// The value can never be null since it is a Boolean, so the only fallback is false when
        /// the backing object itself is null.
        /// </summary>
        [Export ("cyberArkAlwaysPromptWithList")]
        public Boolean CyberArkAlwaysPromptWithList 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAlwaysPromptWithList;
	        }
            set
            {
                // A checkbox toggled back to its stored state after a change still notifies,
                // because each write is compared with what is stored at that moment; sending the
                // same state twice does not.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAlwaysPromptWithList != value)
                {
                    WillChangeValue("cyberArkAlwaysPromptWithList");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkAlwaysPromptWithList = value;
                    DidChangeValue("cyberArkAlwaysPromptWithList");
			        OnPropertyChanged("CyberArkAlwaysPromptWithList");
                }
            }
        }

        /// <summary>
        /// Reported as false while no backing object is set, so a control bound to it appears
        /// unchecked rather than failing on read.
        /// </summary>
        [Export ("cyberArkAppendRSASecurIDCodeToPassword")]
        public Boolean CyberArkAppendRSASecurIDCodeToPassword 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAppendRSASecurIDCodeToPassword;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAppendRSASecurIDCodeToPassword != value)
                {
                    // The assignment sits between the two KVO calls so that an observer reading
                    // this key inside its change callback already sees the new value.
                    WillChangeValue("cyberArkAppendRSASecurIDCodeToPassword");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkAppendRSASecurIDCodeToPassword = value;
                    DidChangeValue("cyberArkAppendRSASecurIDCodeToPassword");
			        OnPropertyChanged("CyberArkAppendRSASecurIDCodeToPassword");
                }
            }
        }

        /// <summary>
        /// Falls back to false for a missing object, and the setter below uses the same guard, so
        /// assigning false to a flag that is already false notifies nobody.
        /// </summary>
        [Export ("cyberArkAskForReason")]
        public Boolean CyberArkAskForReason 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForReason;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForReason != value)
                {
                    WillChangeValue("cyberArkAskForReason");
                    cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForReason = value;
                    DidChangeValue("cyberArkAskForReason");
			        OnPropertyChanged("CyberArkAskForReason");
                }
            }
        }

        [Export ("cyberArkAskForTicket")]
        public Boolean CyberArkAskForTicket 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForTicket;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForTicket != value)
                {
                    WillChangeValue("cyberArkAskForTicket");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkAskForTicket = value;
                    DidChangeValue("cyberArkAskForTicket");
			        OnPropertyChanged("CyberArkAskForTicket");
                }
            }
        }

        /// <summary>
        /// A read returns null only when the backing object is absent. Once the object exists, an
        /// unset field reads as "", so a plain null check is enough to detect a missing object.
        /// </summary>
        [Export ("cyberArkDomainCustomField")]
        public string CyberArkDomainCustomField 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainCustomField == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainCustomField;
	        }
            set
            {
                // Null is accepted and stored as given. For example, with "abc" stored and null
                // assigned, "abc" != null is true, so null is written and observers are notified,
                // yet the getter afterwards reports "" rather than null.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainCustomField != value)
                {
                    WillChangeValue("cyberArkDomainCustomField");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainCustomField = value;
                    DidChangeValue("cyberArkDomainCustomField");
			        OnPropertyChanged("CyberArkDomainCustomField");
                }
            }
        }

        /// <summary>
        /// The null-to-empty substitution happens on read only and does not write back, so the
        /// backing object may still hold null after this getter has returned "".
        /// </summary>
        [Export ("cyberArkKeywords")]
        public string CyberArkKeywords 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkKeywords == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkKeywords;
	        }
            set
            {
                // The != operator on strings compares by value in C#, so assigning a different
                // string instance with the same characters is not a change and notifies nobody.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkKeywords != value)
                {
                    WillChangeValue("cyberArkKeywords");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkKeywords = value;
                    DidChangeValue("cyberArkKeywords");
			        OnPropertyChanged("CyberArkKeywords");
                }
            }
        }

        /// <summary>
        /// The string passes through unchanged in both directions; the getter applies no
        /// transformation beyond the null-to-empty default.
        /// </summary>
        [Export ("cyberArkPassword")]
        public string CyberArkPassword 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkPassword == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkPassword;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkPassword != value)
                {
                    WillChangeValue("cyberArkPassword");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkPassword = value;
                    DidChangeValue("cyberArkPassword");
			        OnPropertyChanged("CyberArkPassword");
                }
            }
        }

        /// <summary>
        /// Same two-level fallback: null for no backing object, "" for an unset value, and
        /// otherwise the stored string exactly as held.
        /// </summary>
        [Export ("cyberArkRSASecurIDConnectionID")]
        public string CyberArkRSASecurIDConnectionID 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkRSASecurIDConnectionID == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkRSASecurIDConnectionID;
	        }
            set
            {
                // The guard checks the stored value, not the getter's "" fallback. Clearing an
                // unset field to "" therefore still counts as a change and fires the notifications
                // once.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkRSASecurIDConnectionID != value)
                {
                    WillChangeValue("cyberArkRSASecurIDConnectionID");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkRSASecurIDConnectionID = value;
                    DidChangeValue("cyberArkRSASecurIDConnectionID");
			        OnPropertyChanged("CyberArkRSASecurIDConnectionID");
                }
            }
        }

        /// <summary>
        /// When adding a property next to this one, keep four names in step: the Export key, the
        /// two KVO key strings, and the OnPropertyChanged argument, which matches the C# property
        /// name.
        /// </summary>
        [Export ("cyberArkSafeName")]
        public string CyberArkSafeName 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkSafeName == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkSafeName;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkSafeName != value)
                {
                    // A mismatch between this key and the Export key would notify observers of a
                    // key nothing binds to, while the bound key would miss the update.
                    WillChangeValue("cyberArkSafeName");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkSafeName = value;
                    DidChangeValue("cyberArkSafeName");
			        OnPropertyChanged("CyberArkSafeName");
                }
            }
        }

        /// <summary>
        /// An empty stored string and a null stored string both read back as "", so this getter
        /// cannot distinguish the two.
        /// </summary>
        [Export ("cyberArkSafePassword")]
        public string CyberArkSafePassword 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkSafePassword == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkSafePassword;
	        }
            set
            {
                // Setting the same text twice in a row notifies only on the first call, because
                // the second comparison finds the values equal.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkSafePassword != value)
                {
                    WillChangeValue("cyberArkSafePassword");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkSafePassword = value;
                    DidChangeValue("cyberArkSafePassword");
			        OnPropertyChanged("CyberArkSafePassword");
                }
            }
        }

        /// <summary>
        /// Unlike the Boolean flags, this getter has two fallbacks and can return null, so bound
        /// code must handle null as well as "".
        /// </summary>
        [Export ("cyberArkTicketingSystem")]
        public string CyberArkTicketingSystem 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkTicketingSystem == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkTicketingSystem;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkTicketingSystem != value)
                {
                    // KVO observers are called synchronously inside WillChangeValue and
                    // DidChangeValue, so they run before this setter returns.
                    WillChangeValue("cyberArkTicketingSystem");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkTicketingSystem = value;
                    DidChangeValue("cyberArkTicketingSystem");
			        OnPropertyChanged("CyberArkTicketingSystem");
                }
            }
        }

        /// <summary>
        /// Worked through the getter: no backing object gives null, an object holding null gives
        /// "", and an object holding "x" gives "x".
        /// </summary>
        [Export ("cyberArkUrl")]
        public string CyberArkUrl 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkUrl == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkUrl;
	        }
            set
            {
                // Writes only on a real change, so repeated pushes of an unchanged value from the
                // UI produce no extra OnPropertyChanged calls.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkUrl != value)
                {
                    WillChangeValue("cyberArkUrl");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkUrl = value;
                    DidChangeValue("cyberArkUrl");
			        OnPropertyChanged("CyberArkUrl");
                }
            }
        }

        /// <summary>
        /// Falls back to false without a backing object, as does every Boolean property in this
        /// part of the class.
        /// </summary>
        [Export ("cyberArkUseMyAccountSettings")]
        public Boolean CyberArkUseMyAccountSettings 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkUseMyAccountSettings;
	        }
            set
            {
                // The comparison is on plain bool values, so only a real change of state reaches
                // the notification calls.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkUseMyAccountSettings != value)
                {
                    WillChangeValue("cyberArkUseMyAccountSettings");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkUseMyAccountSettings = value;
                    DidChangeValue("cyberArkUseMyAccountSettings");
			        OnPropertyChanged("CyberArkUseMyAccountSettings");
                }
            }
        }

        [Export ("cyberArkUsername")]
        public string CyberArkUsername 
        {
            get 
            {
                // The backing-object check must come first; testing the field before it would
                // dereference a null object and throw instead of returning null.
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkUsername == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkUsername;
	        }
            set
            {
                // Stores the value exactly as given, with no trimming or validation, so whitespace
                // and empty input reach the backing object unchanged.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkUsername != value)
                {
                    WillChangeValue("cyberArkUsername");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkUsername = value;
                    DidChangeValue("cyberArkUsername");
			        OnPropertyChanged("CyberArkUsername");
                }
            }
        }

        /// <summary>
        /// The Export attribute registers this getter and setter with the Objective-C runtime under
        /// the given key; without it, bindings could not find the property by that key.
        /// </summary>
        [Export ("cyberArkVirtualDirectoryName")]
        public string CyberArkVirtualDirectoryName 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkVirtualDirectoryName == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.CyberArkVirtualDirectoryName;
	        }
            set
            {
                // Assigning null over a stored null compares equal, since null != null is false,
                // so the write is skipped and nobody is notified.
                if (cc23c438bf8fd003014b7bcac03830f33.CyberArkVirtualDirectoryName != value)
                {
                    WillChangeValue("cyberArkVirtualDirectoryName");
			        cc23c438bf8fd003014b7bcac03830f33.CyberArkVirtualDirectoryName = value;
                    DidChangeValue("cyberArkVirtualDirectoryName");
			        OnPropertyChanged("CyberArkVirtualDirectoryName");
                }
            }
        }

        /// <summary>
        /// The identifier is treated as opaque text: the getter only substitutes "" for null, and
        /// neither path checks its format.
        /// </summary>
        [Export ("dashlaneAccountID")]
        public string DashlaneAccountID 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountID == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountID;
	        }
            set
            {
                // For example, with "a1" stored and "a2" assigned, the values differ. Observers
                // are told the key will change, the stored value becomes "a2", observers are told
                // it did change, and then OnPropertyChanged("DashlaneAccountID") runs.
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountID != value)
                {
                    WillChangeValue("dashlaneAccountID");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountID = value;
                    DidChangeValue("dashlaneAccountID");
			        OnPropertyChanged("DashlaneAccountID");
                }
            }
        }

        [Export ("dashlaneAccountName")]
        public string DashlaneAccountName 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountName == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountName;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountName != value)
                {
                    WillChangeValue("dashlaneAccountName");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneAccountName = value;
                    DidChangeValue("dashlaneAccountName");
			        OnPropertyChanged("DashlaneAccountName");
                }
            }
        }

        /// <summary>
        /// With no backing object this reads false, which a bound control shows as off; the setter
        /// has no matching fallback and expects the object to exist.
        /// </summary>
        [Export ("dashlaneAlwaysPromptWithList")]
        public Boolean DashlaneAlwaysPromptWithList 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneAlwaysPromptWithList;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneAlwaysPromptWithList != value)
                {
                    WillChangeValue("dashlaneAlwaysPromptWithList");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneAlwaysPromptWithList = value;
                    DidChangeValue("dashlaneAlwaysPromptWithList");
			        OnPropertyChanged("DashlaneAlwaysPromptWithList");
                }
            }
        }

        /// <summary>
        /// Stored text passes through as is; only a null stored value is replaced, and only by "".
        /// </summary>
        [Export ("dashlanePassword")]
        public string DashlanePassword 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DashlanePassword == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlanePassword;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DashlanePassword != value)
                {
                    WillChangeValue("dashlanePassword");
			        cc23c438bf8fd003014b7bcac03830f33.DashlanePassword = value;
                    DidChangeValue("dashlanePassword");
			        OnPropertyChanged("DashlanePassword");
                }
            }
        }

        /// <summary>
        /// Both accessors treat this value as an opaque string, applying nothing beyond the null
        /// defaults and the equality guard.
        /// </summary>
        [Export ("dashlaneUKI")]
        public string DashlaneUKI 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneUKI == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneUKI;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneUKI != value)
                {
                    WillChangeValue("dashlaneUKI");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneUKI = value;
                    DidChangeValue("dashlaneUKI");
			        OnPropertyChanged("DashlaneUKI");
                }
            }
        }

        /// <summary>
        /// Another false-by-default flag; a control bound to this key shows off until a backing
        /// object holding true is present.
        /// </summary>
        [Export ("dashlaneUseMyAccountSettings")]
        public Boolean DashlaneUseMyAccountSettings 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneUseMyAccountSettings;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneUseMyAccountSettings != value)
                {
                    WillChangeValue("dashlaneUseMyAccountSettings");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneUseMyAccountSettings = value;
                    DidChangeValue("dashlaneUseMyAccountSettings");
			        OnPropertyChanged("DashlaneUseMyAccountSettings");
                }
            }
        }

        [Export ("dashlaneUsername")]
        public string DashlaneUsername 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneUsername == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DashlaneUsername;
	        }
            set
            {
                // A null-to-text or text-to-null assignment counts as a change, because != treats
                // null and any string as different.
                if (cc23c438bf8fd003014b7bcac03830f33.DashlaneUsername != value)
                {
                    WillChangeValue("dashlaneUsername");
			        cc23c438bf8fd003014b7bcac03830f33.DashlaneUsername = value;
                    DidChangeValue("dashlaneUsername");
			        OnPropertyChanged("DashlaneUsername");
                }
            }
        }

        /// <summary>
        /// Daldevel Hub properties follow the same getter and setter rules as the Dashlane ones
        /// above.
        /// </summary>
        [Export ("daldevelHubAlwaysPromptWithList")]
        public Boolean DaldevelHubAlwaysPromptWithList 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return false;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubAlwaysPromptWithList;
	        }
            set
            {
                // For example, with true stored and false assigned, the flags differ, so both KVO
                // calls and OnPropertyChanged run once; assigning false again then does nothing.
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubAlwaysPromptWithList != value)
                {
                    WillChangeValue("daldevelHubAlwaysPromptWithList");
			        cc23c438bf8fd003014b7bcac03830f33.DaldevelHubAlwaysPromptWithList = value;
                    DidChangeValue("daldevelHubAlwaysPromptWithList");
			        OnPropertyChanged("DaldevelHubAlwaysPromptWithList");
                }
            }
        }

        /// <summary>
        /// The entry identifier is read as opaque text, with null reported when no backing object
        /// exists and "" when none is stored.
        /// </summary>
        [Export ("daldevelHubEntryID")]
        public string DaldevelHubEntryID 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryID == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryID;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryID != value)
                {
                    WillChangeValue("daldevelHubEntryID");
			        cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryID = value;
                    DidChangeValue("daldevelHubEntryID");
			        OnPropertyChanged("DaldevelHubEntryID");
                }
            }
        }

        /// <summary>
        /// The name follows the same read rules as the identifier above, so the two can be bound
        /// side by side with identical null handling.
        /// </summary>
        [Export ("daldevelHubEntryName")]
        public string DaldevelHubEntryName 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryName == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryName;
	        }
            set
            {
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryName != value)
                {
                    WillChangeValue("daldevelHubEntryName");
			        cc23c438bf8fd003014b7bcac03830f33.DaldevelHubEntryName = value;
                    DidChangeValue("daldevelHubEntryName");
			        OnPropertyChanged("DaldevelHubEntryName");
                }
            }
        }

        /// <summary>
        /// Reads fall back to null or "" as elsewhere, and writes notify under the key
        /// daldevelHubServer and then the name DaldevelHubServer.
        /// </summary>
        [Export ("daldevelHubServer")]
        public string DaldevelHubServer 
        {
            get 
            {
                if (cc23c438bf8fd003014b7bcac03830f33 == null)
                    return null;
                
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubServer == null)
                    return string.Empty;
                
			    return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubServer;
	        }
            set
            {
                // An assignment that differs only in letter case counts as a change, since string
                // != is an ordinal comparison and ignores no differences.
                if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubServer != value)
                {
                    WillChangeValue("daldevelHubServer");
			        cc23c438bf8fd003014b7bcac03830f33.DaldevelHubServer = value;
                    DidChangeValue("daldevelHubServer");
			        OnPropertyChanged("DaldevelHubServer");
                }
            }
        }
    }
}
