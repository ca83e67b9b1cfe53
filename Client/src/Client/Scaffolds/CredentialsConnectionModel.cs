/*
 * Exposes a business-layer credentials connection object to Cocoa key-value coding and to .NET
 * PropertyChanged listeners by forwarding each exported property to that wrapped object. Getters
 * read straight through: a null wrapped object yields null for strings or false for booleans, and
 * a null stored string becomes an empty string. Setters write only when the new value differs, and
 * they wrap the write in WillChangeValue/DidChangeValue for the exported key before raising
 * PropertyChanged with the C# property name. Subscriptions to PropertyChanged use a lock-free
 * compare-and-swap loop, and OnPropertyChanged reads a snapshot of the handler list, so handlers
 * can be added or removed from other threads.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class CredentialsConnectionModel : NSObject
    {
        /// <summary>
        /// Holds the combined PropertyChanged subscribers. The add and remove accessors replace it
        /// only through Interlocked.CompareExchange, and OnPropertyChanged reads it once into a
        /// local.
        /// </summary>
        private PropertyChangedEventHandler _propertyChangedEventHandler;
        /// <summary>
        /// Every exported property reads and writes through this object rather than keeping its own
        /// copy. When it is null, getters return null or false and setters do nothing.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.CredentialsConnection _credentialsConnection;
        private static readonly string[] _selectorArray;
        private NSArray _nsArray1;
        private NSArray _nsArray2;
        private NSArray _nsArray3;
        private NSArray _nsArray4;
        private NSArray _nsArray5;
        private NSArray _nsArray6;
        private NSArray _nsArray7;
        private NSArray _nsArray8;
        private NSArray _nsArray9;
        private NSArray _nsArray10;
        private NSArray _nsArray11;
        private NSArray _nsArray12;
        private NSArray _nsArray13;
        private NSArray _nsArray14;
        private NSArray _nsArray15;
        private NSArray _nsArray16;
        private NSArray _nsArray17;
        private NSArray _nsArray18;
        private NSArray _nsArray19;
        private NSArray _nsArray20;
        private NSArray _nsArray21;
        private NSArray _nsArray22;
        private NSArray _nsArray23;
        private NSArray _nsArray24;
        private bool _flag1;
        private bool _flag2;

        /// <summary>
        /// Runs when the native side creates the object from a handle. It supplies a fresh, empty
        /// connection so the properties reach the wrapped object instead of taking the null
        /// branches.
        /// </summary>
        public CredentialsConnectionModel (IntPtr handle) : base(handle){
            _credentialsConnection = new Daldevel.RemoteDesktopManager.Business.CredentialsConnection();
        }

        /// <summary>
        /// Keeps the caller's reference as given. Later property writes therefore change the
        /// caller's object directly. A null argument is accepted and leaves the model in the state
        /// where every getter returns null or false.
        /// </summary>
        public  CredentialsConnectionModel (Daldevel.RemoteDesktopManager.Business.CredentialsConnection credentialsConnection){
            _credentialsConnection = credentialsConnection;
        }

        /// <summary>
        /// The event uses explicit accessors so that concurrent subscribers are combined atomically
        /// instead of through a plain read-modify-write of the field.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged{
                add {
                    // Takes a snapshot of the current list, builds a new list from it and tries to
                    // publish that list only if the field still holds the snapshot.
                    PropertyChangedEventHandler handler = this._propertyChangedEventHandler;
                    PropertyChangedEventHandler previous = null;
                    while(true) {
                        previous = handler;
                        // CompareExchange returns the value the field held just before the call.
                        // Example: thread A snapshots list L, thread B publishes L+B, then A's
                        // exchange sees L+B and not L, so nothing is written and A retries with
                        // L+B, giving L+B+A.
                        handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChangedEventHandler, (PropertyChangedEventHandler) Delegate.Combine(previous, value), handler);
                        // Equality means the exchange stored the combined delegate; otherwise the
                        // loop retries against the newer list, so no subscriber is lost.
                        if (previous == handler) {
                            break;
                        }
                    }
                }
                remove {
                    // Mirrors the add loop, but removes the handler from the snapshot. A
                    // concurrent change between snapshot and exchange causes a retry rather than
                    // reinstating stale handlers.
                    PropertyChangedEventHandler handler = this._propertyChangedEventHandler;
                    PropertyChangedEventHandler previous = null;
                    while(true) {
                        previous = handler;
                        // Delegate.Remove returns the list unchanged when value is not subscribed.
                        // The exchange then stores the same list, and the loop exits on the first
                        // pass.
                        handler = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChangedEventHandler, (PropertyChangedEventHandler) Delegate.Remove(previous, value), handler);
                        if (previous == handler) {
                            break;
                        }
                    }
                }
        }

        protected void OnPropertyChanged(string name){
            // Copying into a local first means a concurrent remove that empties the field between
            // the null test and the call cannot turn into a null invocation.
            PropertyChangedEventHandler handler = this._propertyChangedEventHandler;
            if (handler != null) {
                // Handlers run synchronously on the setter's thread. An exception from a handler
                // reaches the setter's caller after the KVO notifications for that key have
                // already been sent.
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The exported name is the Objective-C key that bindings and KVO observers use. The string
        /// passed to WillChangeValue and DidChangeValue below must match it exactly, while
        /// PropertyChanged uses the C# name "APIID".
        /// </summary>
        [Export("aPIID")]
        public string APIID
        {
            get 
            {
                // A missing wrapped object gives null, which stays distinct from the empty string
                // returned for a missing value below.
                if (_credentialsConnection == null)
                    return null;
                    
                // Bound controls receive an empty string instead of nil when the value has never
                // been set.
                if(_credentialsConnection.APIID == null)
                    return string.Empty;
                        
                return _credentialsConnection.APIID;
            }
            set {
                // Uses string ordinal equality. Example: the stored value is null and the getter
                // shows "", and a binding writes "" back. Then null != "" holds, so the write goes
                // through, notifications fire, and the stored value becomes "".
                if(_credentialsConnection != null && _credentialsConnection.APIID != value) {
                    // The will/did pair must bracket the actual write for the same key, so
                    // observers see the change between the old and new values. Raising only
                    // PropertyChanged would leave key-value observers of "aPIID" unaware of the
                    // change.
                    WillChangeValue("aPIID");
                    _credentialsConnection.APIID = value;
                    DidChangeValue("aPIID");
                    // Fires last, after the wrapped object already holds the new value, so a .NET
                    // handler that reads APIID gets the updated string.
                    OnPropertyChanged("APIID");
                }
            }
        }
        
        /// <summary>
        /// Follows the same read-through and notify-on-change pattern as APIID, with the key
        /// "aPIKey".
        /// </summary>
        [Export("aPIKey")]
        public string APIKey
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.APIKey == null)
                    return string.Empty;
                        
                return _credentialsConnection.APIKey;
            }
            set {
                // A write of the same value sends no KVO or PropertyChanged notification, so
                // re-applying an unchanged value from a form does not trigger observers.
                if(_credentialsConnection != null && _credentialsConnection.APIKey != value) {
                    WillChangeValue("aPIKey");
                    _credentialsConnection.APIKey = value;
                    DidChangeValue("aPIKey");
                    OnPropertyChanged("APIKey");
                }
            }
        }
        
        /// <summary>
        /// Follows the same pattern, with the key "aPIUrl". A null stored URL is shown as an empty
        /// string.
        /// </summary>
        [Export("aPIUrl")]
        public string APIUrl
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.APIUrl == null)
                    return string.Empty;
                        
                return _credentialsConnection.APIUrl;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.APIUrl != value) {
                    WillChangeValue("aPIUrl");
                    _credentialsConnection.APIUrl = value;
                    DidChangeValue("aPIUrl");
                    OnPropertyChanged("APIUrl");
                }
            }
        }
        
        /// <summary>
        /// Boolean properties have no null mapping for the value itself. Only a missing wrapped
        /// object is covered, and it reads as false, so "not set" and "no object" look the same to
        /// bindings.
        /// </summary>
        [Export("azureKeyVaultAlwaysPromptWithList")]
        public bool AzureKeyVaultAlwaysPromptWithList
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.AzureKeyVaultAlwaysPromptWithList;
            }
            set {
                // Compares the boolean directly. Toggling true to false sends one will/did pair
                // and one PropertyChanged event, and setting false again sends nothing.
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultAlwaysPromptWithList != value) {
                    WillChangeValue("azureKeyVaultAlwaysPromptWithList");
                    _credentialsConnection.AzureKeyVaultAlwaysPromptWithList = value;
                    DidChangeValue("azureKeyVaultAlwaysPromptWithList");
                    OnPropertyChanged("AzureKeyVaultAlwaysPromptWithList");
                }
            }
        }
        
        /// <summary>
        /// The same string pattern as above. The key "azureKeyVaultClientID" is case-sensitive and
        /// must match the export exactly.
        /// </summary>
        [Export("azureKeyVaultClientID")]
        public string AzureKeyVaultClientID
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultClientID == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultClientID;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultClientID != value) {
                    WillChangeValue("azureKeyVaultClientID");
                    _credentialsConnection.AzureKeyVaultClientID = value;
                    DidChangeValue("azureKeyVaultClientID");
                    OnPropertyChanged("AzureKeyVaultClientID");
                }
            }
        }
        
        /// <summary>
        /// Forwards to the wrapped object's field of the same name with the same null-to-empty
        /// rule. The getter returns whatever string is stored.
        /// </summary>
        [Export("azureKeyVaultClientSecret")]
        public string AzureKeyVaultClientSecret
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultClientSecret == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultClientSecret;
            }
            set {
                // The write-through means the caller's connection object holds this new value as
                // soon as the setter returns.
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultClientSecret != value) {
                    WillChangeValue("azureKeyVaultClientSecret");
                    _credentialsConnection.AzureKeyVaultClientSecret = value;
                    DidChangeValue("azureKeyVaultClientSecret");
                    OnPropertyChanged("AzureKeyVaultClientSecret");
                }
            }
        }
        
        /// <summary>
        /// Same read-through and change-guarded setter, with the key "azureKeyVaultSecretName".
        /// </summary>
        [Export("azureKeyVaultSecretName")]
        public string AzureKeyVaultSecretName
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultSecretName == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultSecretName;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultSecretName != value) {
                    WillChangeValue("azureKeyVaultSecretName");
                    _credentialsConnection.AzureKeyVaultSecretName = value;
                    DidChangeValue("azureKeyVaultSecretName");
                    OnPropertyChanged("AzureKeyVaultSecretName");
                }
            }
        }
        
        /// <summary>
        /// Same pattern, with the key "azureKeyVaultTenantID".
        /// </summary>
        [Export("azureKeyVaultTenantID")]
        public string AzureKeyVaultTenantID
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultTenantID == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultTenantID;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultTenantID != value) {
                    WillChangeValue("azureKeyVaultTenantID");
                    _credentialsConnection.AzureKeyVaultTenantID = value;
                    DidChangeValue("azureKeyVaultTenantID");
                    OnPropertyChanged("AzureKeyVaultTenantID");
                }
            }
        }
        
        /// <summary>
        /// Same pattern. The key keeps the uppercase "URL" suffix of the C# name, unlike "aPIUrl"
        /// above.
        /// </summary>
        [Export("azureKeyVaultURL")]
        public string AzureKeyVaultURL
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultURL == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultURL;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultURL != value) {
                    WillChangeValue("azureKeyVaultURL");
                    _credentialsConnection.AzureKeyVaultURL = value;
                    DidChangeValue("azureKeyVaultURL");
                    OnPropertyChanged("AzureKeyVaultURL");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag with the same false-when-absent rule as the other boolean properties.
        /// </summary>
        [Export("azureKeyVaultUseMyAccountSettings")]
        public bool AzureKeyVaultUseMyAccountSettings
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.AzureKeyVaultUseMyAccountSettings;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultUseMyAccountSettings != value) {
                    WillChangeValue("azureKeyVaultUseMyAccountSettings");
                    _credentialsConnection.AzureKeyVaultUseMyAccountSettings = value;
                    DidChangeValue("azureKeyVaultUseMyAccountSettings");
                    OnPropertyChanged("AzureKeyVaultUseMyAccountSettings");
                }
            }
        }
        
        /// <summary>
        /// String property with the same null-to-empty mapping, with the key
        /// "azureKeyVaultUsername".
        /// </summary>
        [Export("azureKeyVaultUsername")]
        public string AzureKeyVaultUsername
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.AzureKeyVaultUsername == null)
                    return string.Empty;
                        
                return _credentialsConnection.AzureKeyVaultUsername;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.AzureKeyVaultUsername != value) {
                    WillChangeValue("azureKeyVaultUsername");
                    _credentialsConnection.AzureKeyVaultUsername = value;
                    DidChangeValue("azureKeyVaultUsername");
                    OnPropertyChanged("AzureKeyVaultUsername");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern, with the key "bitwardenAccountId".
        /// </summary>
        [Export("bitwardenAccountId")]
        public string BitwardenAccountId
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.BitwardenAccountId == null)
                    return string.Empty;
                        
                return _credentialsConnection.BitwardenAccountId;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenAccountId != value) {
                    WillChangeValue("bitwardenAccountId");
                    _credentialsConnection.BitwardenAccountId = value;
                    DidChangeValue("bitwardenAccountId");
                    OnPropertyChanged("BitwardenAccountId");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern, with the key "bitwardenAccountName".
        /// </summary>
        [Export("bitwardenAccountName")]
        public string BitwardenAccountName
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.BitwardenAccountName == null)
                    return string.Empty;
                        
                return _credentialsConnection.BitwardenAccountName;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenAccountName != value) {
                    WillChangeValue("bitwardenAccountName");
                    _credentialsConnection.BitwardenAccountName = value;
                    DidChangeValue("bitwardenAccountName");
                    OnPropertyChanged("BitwardenAccountName");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag forwarded unchanged. It reads as false when no wrapped object is present.
        /// </summary>
        [Export("bitwardenAlwaysPromptForPassword")]
        public bool BitwardenAlwaysPromptForPassword
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.BitwardenAlwaysPromptForPassword;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenAlwaysPromptForPassword != value) {
                    WillChangeValue("bitwardenAlwaysPromptForPassword");
                    _credentialsConnection.BitwardenAlwaysPromptForPassword = value;
                    DidChangeValue("bitwardenAlwaysPromptForPassword");
                    OnPropertyChanged("BitwardenAlwaysPromptForPassword");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag following the same pattern as the Azure and Centrify prompt-with-list
        /// flags.
        /// </summary>
        [Export("bitwardenAlwaysPromptWithList")]
        public bool BitwardenAlwaysPromptWithList
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.BitwardenAlwaysPromptWithList;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenAlwaysPromptWithList != value) {
                    WillChangeValue("bitwardenAlwaysPromptWithList");
                    _credentialsConnection.BitwardenAlwaysPromptWithList = value;
                    DidChangeValue("bitwardenAlwaysPromptWithList");
                    OnPropertyChanged("BitwardenAlwaysPromptWithList");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern. An unset URL is presented as an empty string.
        /// </summary>
        [Export("bitwardenCustomUrl")]
        public string BitwardenCustomUrl
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.BitwardenCustomUrl == null)
                    return string.Empty;
                        
                return _credentialsConnection.BitwardenCustomUrl;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenCustomUrl != value) {
                    WillChangeValue("bitwardenCustomUrl");
                    _credentialsConnection.BitwardenCustomUrl = value;
                    DidChangeValue("bitwardenCustomUrl");
                    OnPropertyChanged("BitwardenCustomUrl");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern, with the key "bitwardenEmail".
        /// </summary>
        [Export("bitwardenEmail")]
        public string BitwardenEmail
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.BitwardenEmail == null)
                    return string.Empty;
                        
                return _credentialsConnection.BitwardenEmail;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenEmail != value) {
                    WillChangeValue("bitwardenEmail");
                    _credentialsConnection.BitwardenEmail = value;
                    DidChangeValue("bitwardenEmail");
                    OnPropertyChanged("BitwardenEmail");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern. The getter returns the stored string as it is, and null becomes
        /// empty.
        /// </summary>
        [Export("bitwardenPassword")]
        public string BitwardenPassword
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.BitwardenPassword == null)
                    return string.Empty;
                        
                return _credentialsConnection.BitwardenPassword;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenPassword != value) {
                    WillChangeValue("bitwardenPassword");
                    _credentialsConnection.BitwardenPassword = value;
                    DidChangeValue("bitwardenPassword");
                    OnPropertyChanged("BitwardenPassword");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag with the same change guard and notification order as the others.
        /// </summary>
        [Export("bitwardenUseMyAccountSettings")]
        public bool BitwardenUseMyAccountSettings
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.BitwardenUseMyAccountSettings;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.BitwardenUseMyAccountSettings != value) {
                    WillChangeValue("bitwardenUseMyAccountSettings");
                    _credentialsConnection.BitwardenUseMyAccountSettings = value;
                    DidChangeValue("bitwardenUseMyAccountSettings");
                    OnPropertyChanged("BitwardenUseMyAccountSettings");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag forwarded to the wrapped object. The guard skips notifications when the
        /// value is unchanged.
        /// </summary>
        [Export("canCopyPassword")]
        public bool CanCopyPassword
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.CanCopyPassword;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.CanCopyPassword != value) {
                    WillChangeValue("canCopyPassword");
                    _credentialsConnection.CanCopyPassword = value;
                    DidChangeValue("canCopyPassword");
                    OnPropertyChanged("CanCopyPassword");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag with the same false-when-absent rule and notification sequence.
        /// </summary>
        [Export("canUseInsecure")]
        public bool CanUseInsecure
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.CanUseInsecure;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.CanUseInsecure != value) {
                    WillChangeValue("canUseInsecure");
                    _credentialsConnection.CanUseInsecure = value;
                    DidChangeValue("canUseInsecure");
                    OnPropertyChanged("CanUseInsecure");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern, with the key "centrifyAccountID".
        /// </summary>
        [Export("centrifyAccountID")]
        public string CentrifyAccountID
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.CentrifyAccountID == null)
                    return string.Empty;
                        
                return _credentialsConnection.CentrifyAccountID;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.CentrifyAccountID != value) {
                    WillChangeValue("centrifyAccountID");
                    _credentialsConnection.CentrifyAccountID = value;
                    DidChangeValue("centrifyAccountID");
                    OnPropertyChanged("CentrifyAccountID");
                }
            }
        }
        
        /// <summary>
        /// Same string pattern, with the key "centrifyAccountName".
        /// </summary>
        [Export("centrifyAccountName")]
        public string CentrifyAccountName
        {
            get 
            {
                if (_credentialsConnection == null)
                    return null;
                    
                if(_credentialsConnection.CentrifyAccountName == null)
                    return string.Empty;
                        
                return _credentialsConnection.CentrifyAccountName;
            }
            set {
                if(_credentialsConnection != null && _credentialsConnection.CentrifyAccountName != value) {
                    WillChangeValue("centrifyAccountName");
                    _credentialsConnection.CentrifyAccountName = value;
                    DidChangeValue("centrifyAccountName");
                    OnPropertyChanged("CentrifyAccountName");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag with the same pattern, with the key "centrifyAlwaysPromptWithList".
        /// </summary>
        [Export("centrifyAlwaysPromptWithList")]
        public bool CentrifyAlwaysPromptWithList
        {
            get 
            {
                if (_credentialsConnection == null)
                    return false;
                    
                return _credentialsConnection.CentrifyAlwaysPromptWithList;
            }
            set {
                // As in every setter, a null wrapped object makes this a no-op with no
                // notifications, because the null check comes before the comparison.
                if(_credentialsConnection != null && _credentialsConnection.CentrifyAlwaysPromptWithList != value) {
                    WillChangeValue("centrifyAlwaysPromptWithList");
                    _credentialsConnection.CentrifyAlwaysPromptWithList = value;
                    DidChangeValue("centrifyAlwaysPromptWithList");
                    OnPropertyChanged("CentrifyAlwaysPromptWithList");
                }
            }
        }
    }
}
