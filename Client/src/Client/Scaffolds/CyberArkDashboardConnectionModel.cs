/*
 * Adapts a CyberArkDashboardConnection business object to Cocoa key-value coding so AppKit
 * controls can bind to its settings by key. The wrapped object lives in the inherited
 * baseConnection field and is reached through a typed protected property. Every exported property
 * reads and writes straight through to that object. The string and boolean setters post manual
 * will/did-change notifications and then a managed OnPropertyChanged call, and the static
 * AutomaticallyNotifiesObserversForKey override switches off automatic notification for those same
 * keys. Enum-backed settings pair lazily built NSArray option lists with EnumValueModel properties
 * that map a selected entry back onto the connection.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
    /// <summary>
    /// The exported key names must stay identical to the strings passed to WillChangeValue and
    /// DidChangeValue and to the cases in AutomaticallyNotifiesObserversForKey. Renaming one
    /// without the others leaves that key either silent or notified by the wrong mechanism.
    /// </summary>
    public class CyberArkDashboardConnectionModel : BaseConnectionModel
    {
        /// <summary>
        /// Casts the inherited baseConnection on every read. If the base field ever held a
        /// different connection type, the cast would throw InvalidCastException, so only
        /// CyberArkDashboardConnection instances should be stored there.
        /// </summary>
        protected CyberArkDashboardConnection cyberArkDashboardConnection
        {
            get => (CyberArkDashboardConnection)baseConnection;
            set => baseConnection = value;
        }

        /// <summary>
        /// Assigned only by the engine constructor; the other two constructors leave it at its
        /// default.
        /// </summary>
        private readonly ConnectionEngine engine;

        /// <summary>
        /// Extra keys to exclude from automatic notification. While it stays null, the Contains
        /// lookup in AutomaticallyNotifiesObserversForKey is skipped entirely.
        /// </summary>
        private static readonly string[] KeysIgnoringAutoNotification = null;

        /// <summary>
        /// Option lists for the pickers. Each is built on first access by its Available* getter and
        /// then reused for the life of the model.
        /// </summary>
        private NSArray availableCyberArkApiVersions;
        private NSArray availableCyberArkAuthenticationModes;
        private NSArray availableCyberArkDashboardAuthenticationModes;
        private NSArray availableCyberArkDomainFields;
        private NSArray availableDomainSearchMethods;
        private NSArray availableUserNameFormats;

        /// <summary>
        /// Runs when the Objective-C runtime creates the managed peer for an existing native
        /// object. A fresh, empty connection is attached so the bindings have an object to read and
        /// write from the start.
        /// </summary>
        public CyberArkDashboardConnectionModel(NativeHandle handle) : base (handle)
        {
            this.cyberArkDashboardConnection = new CyberArkDashboardConnection();
        }

        /// <summary>
        /// Stores the caller's connection object as the backing store rather than creating one, and
        /// keeps the engine for later use by the model.
        /// </summary>
        public CyberArkDashboardConnectionModel(ConnectionEngine engine, CyberArkDashboardConnection cyberArkDashboardConnection)
        {
            this.cyberArkDashboardConnection = cyberArkDashboardConnection;
            this.engine = engine;
        }

        /// <summary>
        /// Assigns no connection itself, so the getters depend on whatever base() leaves in
        /// baseConnection. With nothing attached, the string getters return null and the boolean
        /// getters return false.
        /// </summary>
        protected CyberArkDashboardConnectionModel() : base()
        {

        }


        /// <summary>
        /// Property AAMUserVaultSearchString Binding
        /// </summary>
        [Export("aAMUserVaultSearchString")]
        public string AAMUserVaultSearchString {
            // Returns null only when no connection is attached. Once one exists, a stored null is
            // turned into an empty string, so bound controls receive "" rather than null.
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.AAMUserVaultSearchString ?? string.Empty;
            }
            // The setters dereference the connection without a null check, so a connection must be
            // attached before any value is written through a binding.
            set {
                // Compares against the raw stored value, not the getter's result. With a stored
                // null, assigning "" counts as a change and notifies, while assigning null again
                // does nothing.
                if (cyberArkDashboardConnection.AAMUserVaultSearchString != value) {
                    // The will/did pair brackets the assignment so observers can see the old value
                    // before and the new value after. These keys are excluded from automatic
                    // notification, so without this pair bound views would get no update.
                    WillChangeValue("aAMUserVaultSearchString");
                    cyberArkDashboardConnection.AAMUserVaultSearchString = value;
                    DidChangeValue("aAMUserVaultSearchString");
					// Raises the managed change event using the C# property name, which differs in
					// case from the key used for Cocoa observers.
					OnPropertyChanged("AAMUserVaultSearchString");
				}
            }
        }
        /// <summary>
        /// Property AllowConnectHost Binding
        /// </summary>
        [Export("allowConnectHost")]
        public bool AllowConnectHost {
            get {
                // Boolean getters fall back to false when no connection is attached, the same
                // value the connection would report for an unset flag of its own type default.
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AllowConnectHost;
            }
            set {
                // Equal values return early, so writing true over a stored true posts no Cocoa
                // notification and no OnPropertyChanged.
                if (cyberArkDashboardConnection.AllowConnectHost != value) {
                    // The key is the property name with only its first letter lowercased, so
                    // AllowConnectHost becomes allowConnectHost. It must match the Export
                    // attribute exactly.
                    WillChangeValue("allowConnectHost");
                    cyberArkDashboardConnection.AllowConnectHost = value;
                    DidChangeValue("allowConnectHost");
					OnPropertyChanged("AllowConnectHost");
				}
            }
        }
        /// <summary>
        /// Property AllowConnectPSM Binding
        /// </summary>
        [Export("allowConnectPSM")]
        public bool AllowConnectPSM {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AllowConnectPSM;
            }
            set {
                // Same order as the other pass-through setters: compare, will-change, assign,
                // did-change, then the managed event. Managed listeners therefore only ever see
                // the value after it has been stored.
                if (cyberArkDashboardConnection.AllowConnectPSM != value) {
                    WillChangeValue("allowConnectPSM");
                    cyberArkDashboardConnection.AllowConnectPSM = value;
                    DidChangeValue("allowConnectPSM");
					OnPropertyChanged("AllowConnectPSM");
				}
            }
        }
        /// <summary>
        /// Property AllowConnectPVWA Binding
        /// </summary>
        [Export("allowConnectPVWA")]
        public bool AllowConnectPVWA {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AllowConnectPVWA;
            }
            set {
                if (cyberArkDashboardConnection.AllowConnectPVWA != value) {
                    WillChangeValue("allowConnectPVWA");
                    cyberArkDashboardConnection.AllowConnectPVWA = value;
                    DidChangeValue("allowConnectPVWA");
					OnPropertyChanged("AllowConnectPVWA");
				}
            }
        }
        /// <summary>
        /// Property AlwaysAskPassword Binding
        /// </summary>
        [Export("alwaysAskPassword")]
        public bool AlwaysAskPassword {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AlwaysAskPassword;
            }
            set {
                if (cyberArkDashboardConnection.AlwaysAskPassword != value) {
                    WillChangeValue("alwaysAskPassword");
                    cyberArkDashboardConnection.AlwaysAskPassword = value;
                    DidChangeValue("alwaysAskPassword");
					OnPropertyChanged("AlwaysAskPassword");
				}
            }
        }
        /// <summary>
        /// Property AskForReason Binding
        /// </summary>
        [Export("askForReason")]
        public bool AskForReason {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AskForReason;
            }
            set {
                // Flags like this one are plain pass-throughs; the model attaches no behaviour to
                // them beyond storing the value and announcing the change.
                if (cyberArkDashboardConnection.AskForReason != value) {
                    WillChangeValue("askForReason");
                    cyberArkDashboardConnection.AskForReason = value;
                    DidChangeValue("askForReason");
					OnPropertyChanged("AskForReason");
				}
            }
        }
        /// <summary>
        /// Property AskForTicket Binding
        /// </summary>
        [Export("askForTicket")]
        public bool AskForTicket {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AskForTicket;
            }
            set {
                if (cyberArkDashboardConnection.AskForTicket != value) {
                    WillChangeValue("askForTicket");
                    cyberArkDashboardConnection.AskForTicket = value;
                    DidChangeValue("askForTicket");
					OnPropertyChanged("AskForTicket");
				}
            }
        }
        /// <summary>
        /// Property AutoRefresh Binding
        /// </summary>
        [Export("autoRefresh")]
        public bool AutoRefresh {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.AutoRefresh;
            }
            set {
                if (cyberArkDashboardConnection.AutoRefresh != value) {
                    WillChangeValue("autoRefresh");
                    cyberArkDashboardConnection.AutoRefresh = value;
                    DidChangeValue("autoRefresh");
					OnPropertyChanged("AutoRefresh");
				}
            }
        }
        /// <summary>
        /// Property CyberArkAAMConnectionID Binding
        /// </summary>
        [Export("cyberArkAAMConnectionID")]
        public string CyberArkAAMConnectionID {
            // Identifier strings follow the same null-to-empty rule in the getter, so a missing ID
            // reads as "" while a connection is attached.
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.CyberArkAAMConnectionID ?? string.Empty;
            }
            set {
                // Stored verbatim with no trimming or validation, so whitespace typed into a bound
                // field is kept in the connection.
                if (cyberArkDashboardConnection.CyberArkAAMConnectionID != value) {
                    WillChangeValue("cyberArkAAMConnectionID");
                    cyberArkDashboardConnection.CyberArkAAMConnectionID = value;
                    DidChangeValue("cyberArkAAMConnectionID");
					OnPropertyChanged("CyberArkAAMConnectionID");
				}
            }
        }
        /// <summary>
        /// Property CyberArkAppendRSASecurIDCodeToPassword Binding
        /// </summary>
        [Export("cyberArkAppendRSASecurIDCodeToPassword")]
        public bool CyberArkAppendRSASecurIDCodeToPassword {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.CyberArkAppendRSASecurIDCodeToPassword;
            }
            set {
                // Exported key and C# name keep the full CyberArk prefix here, unlike shorter keys
                // such as host; the switch below lists it under the same prefixed key.
                if (cyberArkDashboardConnection.CyberArkAppendRSASecurIDCodeToPassword != value) {
                    WillChangeValue("cyberArkAppendRSASecurIDCodeToPassword");
                    cyberArkDashboardConnection.CyberArkAppendRSASecurIDCodeToPassword = value;
                    DidChangeValue("cyberArkAppendRSASecurIDCodeToPassword");
					OnPropertyChanged("CyberArkAppendRSASecurIDCodeToPassword");
				}
            }
        }
        /// <summary>
        /// Property CyberArkDomainCustomField Binding
        /// </summary>
        [Export("cyberArkDomainCustomField")]
        public string CyberArkDomainCustomField {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.CyberArkDomainCustomField ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.CyberArkDomainCustomField != value) {
                    WillChangeValue("cyberArkDomainCustomField");
                    cyberArkDashboardConnection.CyberArkDomainCustomField = value;
                    DidChangeValue("cyberArkDomainCustomField");
					OnPropertyChanged("CyberArkDomainCustomField");
				}
            }
        }
        /// <summary>
        /// Property CyberArkRSASecurIDConnectionID Binding
        /// </summary>
        [Export("cyberArkRSASecurIDConnectionID")]
        public string CyberArkRSASecurIDConnectionID {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.CyberArkRSASecurIDConnectionID ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.CyberArkRSASecurIDConnectionID != value) {
                    WillChangeValue("cyberArkRSASecurIDConnectionID");
                    cyberArkDashboardConnection.CyberArkRSASecurIDConnectionID = value;
                    DidChangeValue("cyberArkRSASecurIDConnectionID");
					OnPropertyChanged("CyberArkRSASecurIDConnectionID");
				}
            }
        }
        /// <summary>
        /// Property DefaultSafe Binding
        /// </summary>
        [Export("defaultSafe")]
        public string DefaultSafe {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.DefaultSafe ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.DefaultSafe != value) {
                    WillChangeValue("defaultSafe");
                    cyberArkDashboardConnection.DefaultSafe = value;
                    DidChangeValue("defaultSafe");
					OnPropertyChanged("DefaultSafe");
				}
            }
        }
        /// <summary>
        /// Property Host Binding
        /// </summary>
        [Export("host")]
        public string Host {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.Host ?? string.Empty;
            }
            set {
                // Host is written as given; any parsing or combination with VirtualDirectory is
                // left to the connection object.
                if (cyberArkDashboardConnection.Host != value) {
                    WillChangeValue("host");
                    cyberArkDashboardConnection.Host = value;
                    DidChangeValue("host");
					OnPropertyChanged("Host");
				}
            }
        }
        /// <summary>
        /// Property IdPSignInURL Binding
        /// </summary>
        [Export("idPSignInURL")]
        public string IdPSignInURL {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.IdPSignInURL ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.IdPSignInURL != value) {
                    WillChangeValue("idPSignInURL");
                    cyberArkDashboardConnection.IdPSignInURL = value;
                    DidChangeValue("idPSignInURL");
					OnPropertyChanged("IdPSignInURL");
				}
            }
        }
        /// <summary>
        /// Property LoadFavoritesByDefault Binding
        /// </summary>
        [Export("loadFavoritesByDefault")]
        public bool LoadFavoritesByDefault {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.LoadFavoritesByDefault;
            }
            set {
                if (cyberArkDashboardConnection.LoadFavoritesByDefault != value) {
                    WillChangeValue("loadFavoritesByDefault");
                    cyberArkDashboardConnection.LoadFavoritesByDefault = value;
                    DidChangeValue("loadFavoritesByDefault");
					OnPropertyChanged("LoadFavoritesByDefault");
				}
            }
        }
        /// <summary>
        /// Property MFADelimiter Binding
        /// </summary>
        [Export("mFADelimiter")]
        public string MFADelimiter {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.MFADelimiter ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.MFADelimiter != value) {
                    WillChangeValue("mFADelimiter");
                    cyberArkDashboardConnection.MFADelimiter = value;
                    DidChangeValue("mFADelimiter");
					OnPropertyChanged("MFADelimiter");
				}
            }
        }
        /// <summary>
        /// Property OpenSessionsExternally Binding
        /// </summary>
        [Export("openSessionsExternally")]
        public bool OpenSessionsExternally {
            get {
                if (cyberArkDashboardConnection == null)
                    return false;
                return cyberArkDashboardConnection.OpenSessionsExternally;
            }
            set {
                if (cyberArkDashboardConnection.OpenSessionsExternally != value) {
                    WillChangeValue("openSessionsExternally");
                    cyberArkDashboardConnection.OpenSessionsExternally = value;
                    DidChangeValue("openSessionsExternally");
					OnPropertyChanged("OpenSessionsExternally");
				}
            }
        }
        /// <summary>
        /// Property Password Binding
        /// </summary>
        [Export("password")]
        public string Password {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.Password ?? string.Empty;
            }
            set {
                // Written straight into the connection like any other string; this setter applies
                // no encoding or masking of its own.
                if (cyberArkDashboardConnection.Password != value) {
                    WillChangeValue("password");
                    cyberArkDashboardConnection.Password = value;
                    DidChangeValue("password");
					OnPropertyChanged("Password");
				}
            }
        }
        /// <summary>
        /// Property PSMServerConnectionID Binding
        /// </summary>
        [Export("pSMServerConnectionID")]
        public string PSMServerConnectionID {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.PSMServerConnectionID ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.PSMServerConnectionID != value) {
                    WillChangeValue("pSMServerConnectionID");
                    cyberArkDashboardConnection.PSMServerConnectionID = value;
                    DidChangeValue("pSMServerConnectionID");
					OnPropertyChanged("PSMServerConnectionID");
				}
            }
        }
        /// <summary>
        /// Property PSMServerConnectionName Binding
        /// </summary>
        [Export("pSMServerConnectionName")]
        public string PSMServerConnectionName {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.PSMServerConnectionName ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.PSMServerConnectionName != value) {
                    WillChangeValue("pSMServerConnectionName");
                    cyberArkDashboardConnection.PSMServerConnectionName = value;
                    DidChangeValue("pSMServerConnectionName");
					OnPropertyChanged("PSMServerConnectionName");
				}
            }
        }
        /// <summary>
        /// Property RSASecurIDUserVaultSearchString Binding
        /// </summary>
        [Export("rSASecurIDUserVaultSearchString")]
        public string RSASecurIDUserVaultSearchString {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.RSASecurIDUserVaultSearchString ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.RSASecurIDUserVaultSearchString != value) {
                    WillChangeValue("rSASecurIDUserVaultSearchString");
                    cyberArkDashboardConnection.RSASecurIDUserVaultSearchString = value;
                    DidChangeValue("rSASecurIDUserVaultSearchString");
					OnPropertyChanged("RSASecurIDUserVaultSearchString");
				}
            }
        }
        /// <summary>
        /// Property SafePassword Binding
        /// </summary>
        [Export("safePassword")]
        public string SafePassword {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.SafePassword ?? string.Empty;
            }
            set {
                // Follows exactly the same change check as Password, so an unchanged value
                // produces no notifications.
                if (cyberArkDashboardConnection.SafePassword != value) {
                    WillChangeValue("safePassword");
                    cyberArkDashboardConnection.SafePassword = value;
                    DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
            }
        }
        /// <summary>
        /// Property TicketingSystem Binding
        /// </summary>
        [Export("ticketingSystem")]
        public string TicketingSystem {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.TicketingSystem ?? string.Empty;
            }
            set {
                if (cyberArkDashboardConnection.TicketingSystem != value) {
                    WillChangeValue("ticketingSystem");
                    cyberArkDashboardConnection.TicketingSystem = value;
                    DidChangeValue("ticketingSystem");
					OnPropertyChanged("TicketingSystem");
				}
            }
        }
        /// <summary>
        /// Property Username Binding
        /// </summary>
        [Export("username")]
        public string Username {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.Username ?? string.Empty;
            }
            set {
                // String != is an ordinal comparison, so changing only the letter case, e.g. admin
                // to Admin, counts as a change and notifies.
                if (cyberArkDashboardConnection.Username != value) {
                    WillChangeValue("username");
                    cyberArkDashboardConnection.Username = value;
                    DidChangeValue("username");
					OnPropertyChanged("Username");
				}
            }
        }
        /// <summary>
        /// Property VirtualDirectory Binding
        /// </summary>
        [Export("virtualDirectory")]
        public string VirtualDirectory {
            get {
                if (cyberArkDashboardConnection == null)
                    return null;
                return cyberArkDashboardConnection.VirtualDirectory ?? string.Empty;
            }
            set {
                // Last of the pass-through bindings. Every key these setters use also appears in
                // the switch below, and a new binding must be added there too to stay manual.
                if (cyberArkDashboardConnection.VirtualDirectory != value) {
                    WillChangeValue("virtualDirectory");
                    cyberArkDashboardConnection.VirtualDirectory = value;
                    DidChangeValue("virtualDirectory");
					OnPropertyChanged("VirtualDirectory");
				}
            }
        }


        /// <summary>
        /// The KVO runtime asks this per key whether to wrap setters with automatic notifications.
        /// Because it is static, the answer is the same for every instance.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// Defers first to NSObject's default answer. If the base already declines automatic
			// notification, the key stays manual whatever the list below says.
			if (!NSObject.AutomaticallyNotifiesObserversForKey(key))
				return false;

			// Checked before the switch so an extra key can be made manual without editing the
			// case list.
			if (KeysIgnoringAutoNotification != null && KeysIgnoringAutoNotification.Contains(key))
				return false;
				
			// Keys listed here return false because their setters post will/did-change themselves;
			// leaving one on automatic would risk observers being told twice. Unlisted keys, such
			// as the available* option lists, keep automatic notification.
			switch (key)
			{
			case "aAMUserVaultSearchString":
            case "allowConnectHost":
            case "allowConnectPSM":
            case "allowConnectPVWA":
            case "alwaysAskPassword":
            case "askForReason":
            case "askForTicket":
            case "autoRefresh":
            case "cyberArkAAMConnectionID":
            case "cyberArkAppendRSASecurIDCodeToPassword":
            case "cyberArkDomainCustomField":
            case "cyberArkRSASecurIDConnectionID":
            case "defaultSafe":
            case "host":
            case "idPSignInURL":
            case "loadFavoritesByDefault":
            case "mFADelimiter":
            case "openSessionsExternally":
            case "password":
            case "pSMServerConnectionID":
            case "pSMServerConnectionName":
            case "rSASecurIDUserVaultSearchString":
            case "safePassword":
            case "ticketingSystem":
            case "username":
            case "virtualDirectory":
            // The enum-backed keys are manual as well; their setters below call will/did-change on
            // every assignment.
            case "cyberArkApiVersion":
            case "cyberArkAuthenticationMode":
            case "cyberArkDashboardAuthenticationMode":
            case "cyberArkDomainFields":
            case "cyberArkDomainSearchMethods":
            case "cyberArkUserNameFormat":
				return false;
	            default:
	                return true;
			}
		}

        /// <summary>
        /// Unlike the other option lists, this one is built from two explicit versions in this
        /// order, RestV10 then RestV9, not from every enum value. Other members, Invalid among
        /// them, are never offered.
        /// </summary>
        [Export("availableCyberArkApiVersions")]
        public NSArray AvailableCyberArkApiVersions
        {
            get
            {
                // Built on first read and cached. Later reads return the same NSArray instance, so
                // the picker contents do not change while this model exists.
                if (availableCyberArkApiVersions == null)
                    availableCyberArkApiVersions = UIHelper.GetEnumValues(new CyberArkApiVersion[] {
                                                                   CyberArkApiVersion.RestV10,
                                                                   CyberArkApiVersion.RestV9});
               return availableCyberArkApiVersions;

            }
        }


        [Export("availableCyberArkAuthenticationModes")]
        public NSArray AvailableCyberArkAuthenticationModes
        {
            get
            {
                // Lists the values of CyberArkAuthenticationMode as UIHelper.GetEnumValues
                // produces them. The CyberArkAuthenticationModeValue getter searches this same
                // cached array.
                if (availableCyberArkAuthenticationModes == null)
                    availableCyberArkAuthenticationModes = UIHelper.GetEnumValues<CyberArkAuthenticationMode>();

                return availableCyberArkAuthenticationModes;
            }
        }

        [Export("availableCyberArkDashboardAuthenticationModes")]
        public NSArray AvailableCyberArkDashboardAuthenticationModes
        {
            get
            {
                // Cached on first read like the other option lists and never rebuilt afterwards.
                if (availableCyberArkDashboardAuthenticationModes == null)
                    availableCyberArkDashboardAuthenticationModes = UIHelper.GetEnumValues<CyberArkDashboardAuthenticationMode>();

                return availableCyberArkDashboardAuthenticationModes;
            }
        }

        [Export("availableCyberArkDomainFields")]
        public NSArray AvailableCyberArkDomainFields
        {
            get
            {
                // Source list for the cyberArkDomainFields selection setter further down.
                if (availableCyberArkDomainFields == null)
                    availableCyberArkDomainFields = UIHelper.GetEnumValues<CyberArkDomainField>();

                return availableCyberArkDomainFields;
            }
        }

        [Export("availableDomainSearchMethods")]
        public NSArray AvailableDomainSearchMethods
        {
            get
            {
                // Source list for the cyberArkDomainSearchMethods setter; note the option key and
                // the setter key differ in their prefix.
                if (availableDomainSearchMethods == null)
                    availableDomainSearchMethods = UIHelper.GetEnumValues<CyberArkDomainSearchMethod>();

                return availableDomainSearchMethods;
            }
        }

        [Export("availableUserNameFormats")]
        public NSArray AvailableUserNameFormats
        {
            get
            {
                // Source list for the cyberArkUserNameFormat setter, drawn from the shared
                // ConnectionUserNameFormat enum.
                if (availableUserNameFormats == null)
                    availableUserNameFormats = UIHelper.GetEnumValues<ConnectionUserNameFormat>();

                return availableUserNameFormats;
            }
        }



        /// <summary>
        /// Write-only binding: with no getter, the selected version is pushed into the connection
        /// but cannot be read back through this key.
        /// </summary>
        [Export("cyberArkApiVersion")]
        public EnumValueModel CyberArkApiVersionValue
        {
            set
            {
                // Notifies unconditionally, even when the chosen version equals the current one.
                // Unlike the pass-through setters, it raises no OnPropertyChanged.
                WillChangeValue("cyberArkApiVersion");

                // A cleared selection or an integer that names no member of the enum stores
                // Invalid. For example, an entry whose Value matches no CyberArkApiVersion member
                // never reaches the cast below.
                if (value == null || !Enum.IsDefined(typeof(CyberArkApiVersion), value.Value))
                {
                    cyberArkDashboardConnection.Version = CyberArkApiVersion.Invalid;
                }
                else
                {
                    // The cast only runs after IsDefined has confirmed that the integer names a
                    // member.
                    cyberArkDashboardConnection.Version = (CyberArkApiVersion)value.Value;
                }

                DidChangeValue("cyberArkApiVersion");
            }
        }



        [Export("cyberArkAuthenticationMode")]
        public EnumValueModel CyberArkAuthenticationModeValue
        {
            // The only enum binding with a getter. It converts the cached option array to a
            // managed array on each read, then returns the first entry whose Value equals the
            // connection's current AuthenticationMode as an int. FirstOrDefault yields null when
            // no entry matches.
            get => AvailableCyberArkAuthenticationModes.ToManagedArray<EnumValueModel>().FirstOrDefault(MatchesAuthenticationModeValue);

            set
            {
                // Posting will-change before the write lets observers see the getter above return
                // the old selection first and the new one after did-change.
                WillChangeValue("cyberArkAuthenticationMode");

                if (value == null || !Enum.IsDefined(typeof(CyberArkAuthenticationMode), value.Value))
                {
                    cyberArkDashboardConnection.AuthenticationMode = CyberArkAuthenticationMode.Invalid;
                }
                else
                {
                    cyberArkDashboardConnection.AuthenticationMode = (CyberArkAuthenticationMode)value.Value;
                }

                DidChangeValue("cyberArkAuthenticationMode");
            }
        }

        [Export("cyberArkDashboardAuthenticationMode")]
        public EnumValueModel CyberArkDashboardAuthenticationModeValue
        {
            set
            {
                WillChangeValue("cyberArkDashboardAuthenticationMode");

                // Same validation as the other enum setters: null or an undefined integer becomes
                // CyberArkDashboardAuthenticationMode.Invalid.
                if (value == null || !Enum.IsDefined(typeof(CyberArkDashboardAuthenticationMode), value.Value))
                {
                    cyberArkDashboardConnection.DashboardAuthenticationMode = CyberArkDashboardAuthenticationMode.Invalid;
                }
                else
                {
                    cyberArkDashboardConnection.DashboardAuthenticationMode = (CyberArkDashboardAuthenticationMode)value.Value;
                }

                DidChangeValue("cyberArkDashboardAuthenticationMode");
            }
        }

        /// <summary>
        /// Plain managed accessor with no Export attribute, so C# callers can reach the wrapped
        /// connection but Cocoa bindings cannot read it by key.
        /// </summary>
        public CyberArkDashboardConnection CyberArkDashboardConnection
        {
            get
            {
                return this.cyberArkDashboardConnection;
            }
        }

        /// <summary>
        /// The exported key is plural, cyberArkDomainFields, while the connection property it sets
        /// is the singular CyberArkDomainField. The switch above uses the plural key.
        /// </summary>
        [Export("cyberArkDomainFields")]
        public EnumValueModel CyberArkDomainFields
        {
            set
            {
                WillChangeValue("cyberArkDomainFields");

                // A null selection and an undefined integer are treated alike and both store
                // CyberArkDomainField.Invalid.
                if (value == null || !Enum.IsDefined(typeof(CyberArkDomainField), value.Value))
                {
                    cyberArkDashboardConnection.CyberArkDomainField = CyberArkDomainField.Invalid;
                }
                else
                {
                    cyberArkDashboardConnection.CyberArkDomainField = (CyberArkDomainField)value.Value;
                }

                DidChangeValue("cyberArkDomainFields");
            }
        }

        [Export("cyberArkDomainSearchMethods")]
        public EnumValueModel CyberArkDomainSearchMethods
        {
            set
            {
                WillChangeValue("cyberArkDomainSearchMethods");

                // Falls back to CyberArkDomainSearchMethod.Invalid on a cleared or unknown
                // selection, keeping the stored value within the defined members.
                if (value == null || !Enum.IsDefined(typeof(CyberArkDomainSearchMethod), value.Value))
                {
                    cyberArkDashboardConnection.CyberArkDomainSearchMethod = CyberArkDomainSearchMethod.Invalid;
                }
                else
                {
                    cyberArkDashboardConnection.CyberArkDomainSearchMethod = (CyberArkDomainSearchMethod)value.Value;
                }

                DidChangeValue("cyberArkDomainSearchMethods");
            }
        }

        /// <summary>
        /// Sets the connection's UserNameFormat; the entries offered for it come from
        /// AvailableUserNameFormats.
        /// </summary>
        [Export("cyberArkUserNameFormat")]
        public EnumValueModel CyberArkUserNameFormat
        {
            set
            {
                WillChangeValue("cyberArkUserNameFormat");

                // Checks definition against ConnectionUserNameFormat, the same enum the option
                // list is built from, so any entry taken from that list passes.
                if (value == null || !Enum.IsDefined(typeof(ConnectionUserNameFormat), value.Value))
                {
                    cyberArkDashboardConnection.UserNameFormat = ConnectionUserNameFormat.Invalid;
                }
                else
                {
                    cyberArkDashboardConnection.UserNameFormat = (ConnectionUserNameFormat)value.Value;
                }

                DidChangeValue("cyberArkUserNameFormat");
            }
        }

        /// <summary>
        /// Predicates for FirstOrDefault over the option arrays. Each compares an entry's integer
        /// Value with the matching connection field cast to int, and each reads the connection
        /// without a null check.
        /// </summary>
        private bool MatchesAuthenticationMode(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.AuthenticationMode;

        /// <summary>
        /// Used by the CyberArkAuthenticationModeValue getter. For example, if the connection's
        /// mode has integer value 2, the entry whose Value is 2 is the one returned.
        /// </summary>
        private bool MatchesAuthenticationModeValue(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.AuthenticationMode;

        /// <summary>
        /// Compares against DashboardAuthenticationMode, the field written by the
        /// cyberArkDashboardAuthenticationMode setter.
        /// </summary>
        private bool MatchesDashboardAuthenticationMode(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.DashboardAuthenticationMode;

        /// <summary>
        /// Compares against the singular CyberArkDomainField that the plural cyberArkDomainFields
        /// key writes.
        /// </summary>
        private bool MatchesDomainField(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.CyberArkDomainField;

        private bool MatchesDomainSearchMethod(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.CyberArkDomainSearchMethod;

        /// <summary>
        /// Compares against UserNameFormat, the field set through the cyberArkUserNameFormat key.
        /// </summary>
        private bool MatchesUserNameFormat(EnumValueModel val) => val.Value == (int)cyberArkDashboardConnection.UserNameFormat;
    }
}
