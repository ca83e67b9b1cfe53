/*
 * Wraps one BeyondTrustPasswordSafeConsoleAccount in an NSObject so Cocoa key-value coding can
 * read and write its fields under lowercase keys. Each getter maps a missing backing object to
 * null, 0 or false, and maps a null string field to an empty string. Each setter returns without
 * doing anything when there is no backing object or the value is unchanged. Otherwise it writes
 * the field between manual WillChangeValue and DidChangeValue calls, then raises the .NET
 * PropertyChanged event. AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notices
 * for every exported key, so the manual calls are the only change notices sent.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Web;
using AppKit;
using System.Linq;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Client.Scaffolds
{
    /// <summary>
    /// Holds no data of its own; every exported property reads and writes the wrapped account, so
    /// changes made here are visible to any other code holding the same account object.
    /// </summary>
    public class BeyondTrustPasswordSafeConsoleAccountModel : NSObject 
    {
        /// <summary>
        /// The backing account, which is shared rather than copied; it is null only when the
        /// account constructor is given null, and then all getters return defaults and all setters
        /// do nothing.
        /// </summary>
        private BeyondTrustPasswordSafeConsoleAccount beyondTrustPasswordSafeConsoleAccount;

        /// <summary>
        /// Takes a native object handle; it starts with a new, empty account, so string getters
        /// return empty strings rather than null until fields are set.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleAccountModel (IntPtr handle) : base (handle)
        {
             beyondTrustPasswordSafeConsoleAccount = new BeyondTrustPasswordSafeConsoleAccount();
          
        }
        
        /// <summary>
        /// The given account becomes the backing object. Reads and writes go to it, and it may be
        /// null; writes are then dropped.
        /// </summary>
        public BeyondTrustPasswordSafeConsoleAccountModel(BeyondTrustPasswordSafeConsoleAccount beyondTrustPasswordSafeConsoleAccount)
        {
            // Stores the reference as given, without copying or checking it for null.
            this.beyondTrustPasswordSafeConsoleAccount = beyondTrustPasswordSafeConsoleAccount;
        }
            
        /// <summary>
        /// Raised after a field is written, with the .NET property name, such as "Account", not the
        /// lowercase Cocoa key.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;   
        
        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        
        /// <summary>
        /// Exported under the key "account", which is also the key passed to WillChangeValue and
        /// DidChangeValue and listed in AutomaticallyNotifiesObserversForKey; all three must stay
        /// the same.
        /// </summary>
        [Export ("account")]
        public String Account    
        {
            get
            {
               // Null here means there is no backing account, while an empty string means the
               // account exists but its Account field is null; callers can tell these cases apart.
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.Account == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.Account;
            }        
            set         
            {
                // String inequality compares text, so assigning the same text does nothing and
                // sends no notice; assigning null to an empty field counts as a change.
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.Account != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it, so
                    // observers can read both the old and the new value around the change.
                    WillChangeValue ("account");     
                    beyondTrustPasswordSafeConsoleAccount.Account = value;
                    DidChangeValue ("account");     
                    // Raised after the Cocoa notices, with the C# property name, not the key.
                    OnPropertyChanged ("Account");
                }                
            }
        }        
        /// <summary>
        /// Same null and empty-string mapping as Account; the key "accountID" keeps the capital ID,
        /// so it differs from "requestId" in case.
        /// </summary>
        [Export ("accountID")]
        public String AccountID    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.AccountID == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.AccountID;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.AccountID != value)
                {
                    WillChangeValue ("accountID");     
                    beyondTrustPasswordSafeConsoleAccount.AccountID = value;
                    DidChangeValue ("accountID");     
                    OnPropertyChanged ("AccountID");
                }                
            }
        }        
        /// <summary>
        /// Works like Account; the value is passed through as text, with no check that it is a
        /// known access type.
        /// </summary>
        [Export ("defaultAccessType")]
        public String DefaultAccessType    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.DefaultAccessType == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.DefaultAccessType;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.DefaultAccessType != value)
                {
                    WillChangeValue ("defaultAccessType");     
                    beyondTrustPasswordSafeConsoleAccount.DefaultAccessType = value;
                    DidChangeValue ("defaultAccessType");     
                    OnPropertyChanged ("DefaultAccessType");
                }                
            }
        }        
        /// <summary>
        /// A value type, so there is no empty-string step; the getter falls back to 0 only when no
        /// account is attached.
        /// </summary>
        [Export ("defaultReleaseDuration")]
        public Int32 DefaultReleaseDuration    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return 0;
                               
               return beyondTrustPasswordSafeConsoleAccount.DefaultReleaseDuration;
            }        
            set         
            {
                // Integer comparison; for example, setting 30 when the field already holds 30
                // skips both the write and the notices.
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.DefaultReleaseDuration != value)
                {
                    WillChangeValue ("defaultReleaseDuration");     
                    beyondTrustPasswordSafeConsoleAccount.DefaultReleaseDuration = value;
                    DidChangeValue ("defaultReleaseDuration");     
                    OnPropertyChanged ("DefaultReleaseDuration");
                }                
            }
        }        
        /// <summary>
        /// Same pattern as Account, using the key "domain".
        /// </summary>
        [Export ("domain")]
        public String Domain    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.Domain == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.Domain;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.Domain != value)
                {
                    WillChangeValue ("domain");     
                    beyondTrustPasswordSafeConsoleAccount.Domain = value;
                    DidChangeValue ("domain");     
                    OnPropertyChanged ("Domain");
                }                
            }
        }        
        /// <summary>
        /// The key is "iSA", the property name with only its first letter lowercased; bindings must
        /// use this exact spelling.
        /// </summary>
        [Export ("iSA")]
        public Boolean ISA    
        {
            get
            {
               // False is returned both when no account is attached and when the field itself is
               // false; callers cannot tell these apart.
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return false;
                               
               return beyondTrustPasswordSafeConsoleAccount.ISA;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.ISA != value)
                {
                    WillChangeValue ("iSA");     
                    beyondTrustPasswordSafeConsoleAccount.ISA = value;
                    DidChangeValue ("iSA");     
                    OnPropertyChanged ("ISA");
                }                
            }
        }        
        /// <summary>
        /// Same pattern as Account, using the key "platform".
        /// </summary>
        [Export ("platform")]
        public String Platform    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.Platform == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.Platform;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.Platform != value)
                {
                    WillChangeValue ("platform");     
                    beyondTrustPasswordSafeConsoleAccount.Platform = value;
                    DidChangeValue ("platform");     
                    OnPropertyChanged ("Platform");
                }                
            }
        }        
        /// <summary>
        /// Like DefaultReleaseDuration, this returns 0 when no account is attached, so 0 cannot be
        /// told apart from a stored port of 0.
        /// </summary>
        [Export ("port")]
        public Int32 Port    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return 0;
                               
               return beyondTrustPasswordSafeConsoleAccount.Port;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.Port != value)
                {
                    WillChangeValue ("port");     
                    beyondTrustPasswordSafeConsoleAccount.Port = value;
                    DidChangeValue ("port");     
                    OnPropertyChanged ("Port");
                }                
            }
        }        
        /// <summary>
        /// Kept separately from RequestAccessTypeString; writing one of them does not update the
        /// other or send a notice for it.
        /// </summary>
        [Export ("requestAccessType")]
        public String RequestAccessType    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.RequestAccessType == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.RequestAccessType;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.RequestAccessType != value)
                {
                    WillChangeValue ("requestAccessType");     
                    beyondTrustPasswordSafeConsoleAccount.RequestAccessType = value;
                    DidChangeValue ("requestAccessType");     
                    OnPropertyChanged ("RequestAccessType");
                }                
            }
        }        
        /// <summary>
        /// Has its own key and notices, and goes through the same null and unchanged checks as the
        /// other string properties.
        /// </summary>
        [Export ("requestAccessTypeString")]
        public String RequestAccessTypeString    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.RequestAccessTypeString == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.RequestAccessTypeString;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.RequestAccessTypeString != value)
                {
                    WillChangeValue ("requestAccessTypeString");     
                    beyondTrustPasswordSafeConsoleAccount.RequestAccessTypeString = value;
                    DidChangeValue ("requestAccessTypeString");     
                    OnPropertyChanged ("RequestAccessTypeString");
                }                
            }
        }        
        /// <summary>
        /// The key "requestId" uses a lowercase "d", unlike "accountID" and "systemID".
        /// </summary>
        [Export ("requestId")]
        public String RequestId    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.RequestId == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.RequestId;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.RequestId != value)
                {
                    WillChangeValue ("requestId");     
                    beyondTrustPasswordSafeConsoleAccount.RequestId = value;
                    DidChangeValue ("requestId");     
                    OnPropertyChanged ("RequestId");
                }                
            }
        }        
        /// <summary>
        /// Same pattern as Account; the status text is stored exactly as given.
        /// </summary>
        [Export ("requestStatus")]
        public String RequestStatus    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.RequestStatus == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.RequestStatus;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.RequestStatus != value)
                {
                    WillChangeValue ("requestStatus");     
                    beyondTrustPasswordSafeConsoleAccount.RequestStatus = value;
                    DidChangeValue ("requestStatus");     
                    OnPropertyChanged ("RequestStatus");
                }                
            }
        }        
        /// <summary>
        /// The key "system" and the event name "System" both map to the account's SystemName field,
        /// not to a field named System.
        /// </summary>
        [Export ("system")]
        public String System    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                // Checks SystemName, the field this property reads and writes.
                if(beyondTrustPasswordSafeConsoleAccount.SystemName == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.SystemName;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.SystemName != value)
                {
                    WillChangeValue ("system");     
                    beyondTrustPasswordSafeConsoleAccount.SystemName = value;
                    DidChangeValue ("system");     
                    OnPropertyChanged ("System");
                }                
            }
        }        
        /// <summary>
        /// Same pattern as Account, using the key "systemID".
        /// </summary>
        [Export ("systemID")]
        public String SystemID    
        {
            get
            {
               if(beyondTrustPasswordSafeConsoleAccount == null)   
                   return null;
                
                if(beyondTrustPasswordSafeConsoleAccount.SystemID == null)   
                    return string.Empty;
                
               return beyondTrustPasswordSafeConsoleAccount.SystemID;
            }        
            set         
            {
                if(beyondTrustPasswordSafeConsoleAccount != null && beyondTrustPasswordSafeConsoleAccount.SystemID != value)
                {
                    WillChangeValue ("systemID");     
                    beyondTrustPasswordSafeConsoleAccount.SystemID = value;
                    DidChangeValue ("systemID");     
                    OnPropertyChanged ("SystemID");
                }                
            }
        }        
        /// <summary>
        /// Cocoa calls this class-level method for each key to decide whether to send change
        /// notices by itself when a property is set.
        /// </summary>
        [Export ("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey (string key)
        {
#pragma warning disable 219
            string[] excluded = new string[]{  };
            if((excluded != null) && excluded.Contains(key))
                return false;
            
            // Every exported key returns false, because each setter already sends WillChangeValue
            // and DidChangeValue; leaving automatic notices on would tell observers twice. A new
            // exported property with manual notices needs its key added here.
            switch (key) {
            case "account":
            case "accountID":
            case "defaultAccessType":
            case "defaultReleaseDuration":
            case "domain":
            case "iSA":
            case "platform":
            case "port":
            case "requestAccessType":
            case "requestAccessTypeString":
            case "requestId":
            case "requestStatus":
            case "system":
            case "systemID":
                return false;
            }            
            // Keys not exported by this class keep Cocoa's default of automatic notices.
            return true;
#pragma warning restore 219          
        }
    }    
}
