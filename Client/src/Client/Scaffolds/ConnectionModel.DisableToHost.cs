/*
 * Exposes connection settings held by the object in c776a41b8682456bb5342249892ced939 as
 * properties that Cocoa key-value coding and bindings can reach, each under the key given in its
 * Export attribute. Every getter checks that field first and returns a default (false, 0 or null)
 * when it is null. Otherwise it forwards the read, and string getters turn a null value into an
 * empty string. Writable properties forward assignments only when the value differs, and they wrap
 * the write in WillChangeValue and DidChangeValue before calling OnPropertyChanged with the same
 * key. Setters do not check the field for null, so a backing object must be assigned before any
 * property is written.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	public partial class ConnectionModel : NSObject
	{
		#region Object Property
		/// <summary>
		/// The key passed to the change notifications in the setter must match this Export name
		/// exactly, or key-value observers of "disableThemes" will not be told about the change.
		/// </summary>
		[Export("disableThemes")]
		public bool DisableThemes {
			get {
				// Returning false here lets a binding read the property before any backing object
				// is attached, without throwing.
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.DisableThemes;
			}
			set {
                // Unlike the getter, the setter dereferences the field with no null guard, so a
                // write while it is null throws a NullReferenceException. The equality check keeps
                // observers quiet when a bound control writes back the value it just read.
                if (c776a41b8682456bb5342249892ced939.DisableThemes != value) {
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // so key-value observing can capture both the old and the new value. Swapping
                    // or dropping either call leaves observers with stale or unbalanced change
                    // state.
                    WillChangeValue("disableThemes");
                    c776a41b8682456bb5342249892ced939.DisableThemes = value;
                    DidChangeValue("disableThemes");
                    // OnPropertyChanged runs only after the Cocoa notification is complete, so its
                    // listeners see the stored new value. It shares the exported key rather than
                    // the C# property name, for example "disableThemes" and not "DisableThemes".
                    OnPropertyChanged("disableThemes");
                }
			}
		}

		/// <summary>
		/// Uses the same guarded getter and notify-on-change setter as DisableThemes, under the key
		/// "disableUserSpecificSettings".
		/// </summary>
		[Export("disableUserSpecificSettings")]
		public bool DisableUserSpecificSettings {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.DisableUserSpecificSettings;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.DisableUserSpecificSettings != value) {
                    WillChangeValue("disableUserSpecificSettings");
                    c776a41b8682456bb5342249892ced939.DisableUserSpecificSettings = value;
                    DidChangeValue("disableUserSpecificSettings");
                    OnPropertyChanged("disableUserSpecificSettings");
                }
			}
		}

		/// <summary>
		/// Boolean pass-through with default false when no backing object is set.
		/// </summary>
		[Export("disableWallpaper")]
		public bool DisableWallpaper {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.DisableWallpaper;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.DisableWallpaper != value) {
                    WillChangeValue("disableWallpaper");
                    c776a41b8682456bb5342249892ced939.DisableWallpaper = value;
                    DidChangeValue("disableWallpaper");
                    OnPropertyChanged("disableWallpaper");
                }
			}
		}

		/// <summary>
		/// Same boolean pattern, keyed "displayConnectionBar" for observers.
		/// </summary>
		[Export("displayConnectionBar")]
		public bool DisplayConnectionBar {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.DisplayConnectionBar;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.DisplayConnectionBar != value) {
                    WillChangeValue("displayConnectionBar");
                    c776a41b8682456bb5342249892ced939.DisplayConnectionBar = value;
                    DidChangeValue("displayConnectionBar");
                    OnPropertyChanged("displayConnectionBar");
                }
			}
		}

		/// <summary>
		/// The string properties give three distinct getter results: null when there is no backing
		/// object, an empty string when the backing value is null, and the stored text otherwise. A
		/// binding can therefore tell "no connection" from "empty field".
		/// </summary>
		[Export("documentationTitle")]
		public string DocumentationTitle {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				// The ?? operator maps a null stored title to "", so a bound text field shows
				// blank text instead of receiving nil.
				return c776a41b8682456bb5342249892ced939.DocumentationTitle ?? "";
			}
			set {
                // The comparison uses the raw stored value, not the getter's coalesced one. If the
                // stored title is null and a control writes "", then null != "" is true, so the
                // empty string is stored and all three notifications fire, even though the getter
                // showed "" both before and after.
                if (c776a41b8682456bb5342249892ced939.DocumentationTitle != value) {
                    WillChangeValue("documentationTitle");
                    c776a41b8682456bb5342249892ced939.DocumentationTitle = value;
                    DidChangeValue("documentationTitle");
                    OnPropertyChanged("documentationTitle");
                }
			}
		}

		/// <summary>
		/// Follows the same string pattern as DocumentationTitle, including the null versus
		/// empty-string distinction in the setter comparison.
		/// </summary>
		[Export("documentLinkConnectionID")]
		public string DocumentLinkConnectionID {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.DocumentLinkConnectionID ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.DocumentLinkConnectionID != value) {
                    WillChangeValue("documentLinkConnectionID");
                    c776a41b8682456bb5342249892ced939.DocumentLinkConnectionID = value;
                    DidChangeValue("documentLinkConnectionID");
                    OnPropertyChanged("documentLinkConnectionID");
                }
			}
		}

		/// <summary>
		/// Boolean pattern keyed "domainHostOverride"; the write goes straight to the backing
		/// object with no further checks.
		/// </summary>
		[Export("domainHostOverride")]
		public bool DomainHostOverride {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.DomainHostOverride;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.DomainHostOverride != value) {
                    WillChangeValue("domainHostOverride");
                    c776a41b8682456bb5342249892ced939.DomainHostOverride = value;
                    DidChangeValue("domainHostOverride");
                    OnPropertyChanged("domainHostOverride");
                }
			}
		}

		/// <summary>
		/// Read-only, so no change notifications come from this class for "dynamicPort". A missing
		/// backing object yields 0, which callers cannot tell apart from a stored value of 0.
		/// </summary>
		[Export("dynamicPort")]
		public int DynamicPort {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return 0;
				return c776a41b8682456bb5342249892ced939.DynamicPort;
			}
		}

		/// <summary>
		/// Boolean pass-through keyed "embedded32DebugMode".
		/// </summary>
		[Export("embedded32DebugMode")]
		public bool Embedded32DebugMode {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.Embedded32DebugMode;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.Embedded32DebugMode != value) {
                    WillChangeValue("embedded32DebugMode");
                    c776a41b8682456bb5342249892ced939.Embedded32DebugMode = value;
                    DidChangeValue("embedded32DebugMode");
                    OnPropertyChanged("embedded32DebugMode");
                }
			}
		}

		/// <summary>
		/// Boolean pass-through keyed "encrypt"; assigning the current value does nothing.
		/// </summary>
		[Export("encrypt")]
		public bool Encrypt {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.Encrypt;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.Encrypt != value) {
                    WillChangeValue("encrypt");
                    c776a41b8682456bb5342249892ced939.Encrypt = value;
                    DidChangeValue("encrypt");
                    OnPropertyChanged("encrypt");
                }
			}
		}

		/// <summary>
		/// Boolean pass-through keyed "excludeFromNotifications".
		/// </summary>
		[Export("excludeFromNotifications")]
		public bool ExcludeFromNotifications {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.ExcludeFromNotifications;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.ExcludeFromNotifications != value) {
                    WillChangeValue("excludeFromNotifications");
                    c776a41b8682456bb5342249892ced939.ExcludeFromNotifications = value;
                    DidChangeValue("excludeFromNotifications");
                    OnPropertyChanged("excludeFromNotifications");
                }
			}
		}

		/// <summary>
		/// The Export key "exludeFromOpenedSession" and the notification keys in the setter are
		/// spelled identically, which key-value observing requires.
		/// </summary>
		[Export("exludeFromOpenedSession")]
		public bool ExludeFromOpenedSession {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.ExludeFromOpenedSession;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.ExludeFromOpenedSession != value) {
                    WillChangeValue("exludeFromOpenedSession");
                    c776a41b8682456bb5342249892ced939.ExludeFromOpenedSession = value;
                    DidChangeValue("exludeFromOpenedSession");
                    OnPropertyChanged("exludeFromOpenedSession");
                }
			}
		}

		/// <summary>
		/// Read-only string. It returns null without a backing object and "" when the stored text
		/// is null; this class sends no notifications for it.
		/// </summary>
		[Export("expirationText")]
		public string ExpirationText {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.ExpirationText ?? "";
			}
		}

		/// <summary>
		/// Boolean pass-through keyed "fontSmoothing".
		/// </summary>
		[Export("fontSmoothing")]
		public bool FontSmoothing {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.FontSmoothing;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.FontSmoothing != value) {
                    WillChangeValue("fontSmoothing");
                    c776a41b8682456bb5342249892ced939.FontSmoothing = value;
                    DidChangeValue("fontSmoothing");
                    OnPropertyChanged("fontSmoothing");
                }
			}
		}

		/// <summary>
		/// The color is exposed as a string and passed through without parsing or validation. Any
		/// text, including null, is stored whenever it differs from the current stored value.
		/// </summary>
		[Export("foreColor")]
		public string ForeColor {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.ForeColor ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.ForeColor != value) {
                    WillChangeValue("foreColor");
                    c776a41b8682456bb5342249892ced939.ForeColor = value;
                    DidChangeValue("foreColor");
                    OnPropertyChanged("foreColor");
                }
			}
		}

		/// <summary>
		/// Boolean pass-through keyed "goOfflineOnConnect".
		/// </summary>
		[Export("goOfflineOnConnect")]
		public bool GoOfflineOnConnect {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.GoOfflineOnConnect;
			}
			set {
                if (c776a41b8682456bb5342249892ced939.GoOfflineOnConnect != value) {
                    WillChangeValue("goOfflineOnConnect");
                    c776a41b8682456bb5342249892ced939.GoOfflineOnConnect = value;
                    DidChangeValue("goOfflineOnConnect");
                    OnPropertyChanged("goOfflineOnConnect");
                }
			}
		}

		/// <summary>
		/// String pass-through keyed "group". Assigning null when the stored value is non-null
		/// counts as a change and is stored as null, after which the getter reports "".
		/// </summary>
		[Export("group")]
		public string Group {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.Group ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.Group != value) {
                    WillChangeValue("group");
                    c776a41b8682456bb5342249892ced939.Group = value;
                    DidChangeValue("group");
                    OnPropertyChanged("group");
                }
			}
		}

		/// <summary>
		/// String pass-through keyed "groupCredentialPrompt", with the same null handling as Group.
		/// </summary>
		[Export("groupCredentialPrompt")]
		public string GroupCredentialPrompt {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.GroupCredentialPrompt ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.GroupCredentialPrompt != value) {
                    WillChangeValue("groupCredentialPrompt");
                    c776a41b8682456bb5342249892ced939.GroupCredentialPrompt = value;
                    DidChangeValue("groupCredentialPrompt");
                    OnPropertyChanged("groupCredentialPrompt");
                }
			}
		}

		/// <summary>
		/// String pass-through keyed "groupMain".
		/// </summary>
		[Export("groupMain")]
		public string GroupMain {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.GroupMain ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.GroupMain != value) {
                    WillChangeValue("groupMain");
                    c776a41b8682456bb5342249892ced939.GroupMain = value;
                    DidChangeValue("groupMain");
                    OnPropertyChanged("groupMain");
                }
			}
		}

		/// <summary>
		/// Read-only. Even when a write to GroupMain changes what the backing object returns here,
		/// this class raises no notification under "groupMainWithParent".
		/// </summary>
		[Export("groupMainWithParent")]
		public string GroupMainWithParent {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.GroupMainWithParent ?? "";
			}
		}

		/// <summary>
		/// Read-only formatted group name; same null and empty rules as the other read-only
		/// strings.
		/// </summary>
		[Export("groupNameFormatted")]
		public string GroupNameFormatted {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.GroupNameFormatted ?? "";
			}
		}

		/// <summary>
		/// String pass-through keyed "groupTab".
		/// </summary>
		[Export("groupTab")]
		public string GroupTab {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.GroupTab ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.GroupTab != value) {
                    WillChangeValue("groupTab");
                    c776a41b8682456bb5342249892ced939.GroupTab = value;
                    DidChangeValue("groupTab");
                    OnPropertyChanged("groupTab");
                }
			}
		}

		/// <summary>
		/// Read-only label text, exposed with the usual null and "" defaults.
		/// </summary>
		[Export("handbookCountLabel")]
		public string HandbookCountLabel {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HandbookCountLabel ?? "";
			}
		}

		/// <summary>
		/// The Has… properties from here to HasVPN are read-only flags. Each returns false when no
		/// backing object is set and otherwise reports the backing object's value; none raises
		/// change notifications from this class.
		/// </summary>
		[Export("hasContact")]
		public bool HasContact {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasContact;
			}
		}

		/// <summary>
		/// Read-only flag, false without a backing object.
		/// </summary>
		[Export("hasCredentials")]
		public bool HasCredentials {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasCredentials;
			}
		}

		[Export("hasDataEntry")]
		public bool HasDataEntry {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasDataEntry;
			}
		}

		[Export("hasImage")]
		public bool HasImage {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasImage;
			}
		}

		[Export("hasMetaInformation")]
		public bool HasMetaInformation {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasMetaInformation;
			}
		}

		/// <summary>
		/// Read-only flag keyed "hasOTP".
		/// </summary>
		[Export("hasOTP")]
		public bool HasOTP {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasOTP;
			}
		}

		[Export("hasSecurityQuestions")]
		public bool HasSecurityQuestions {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasSecurityQuestions;
			}
		}

		/// <summary>
		/// Read-only flag keyed "hasVPN", the last of the Has… group.
		/// </summary>
		[Export("hasVPN")]
		public bool HasVPN {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HasVPN;
			}
		}

		/// <summary>
		/// String pass-through keyed "host". Writes here notify only "host", even if related
		/// read-only properties such as HostFull or HostLabel change in the backing object.
		/// </summary>
		[Export("host")]
		public string Host {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.Host ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.Host != value) {
                    WillChangeValue("host");
                    c776a41b8682456bb5342249892ced939.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("host");
                }
			}
		}

		/// <summary>
		/// String pass-through keyed "hostConnectionID", stored as given without format checks.
		/// </summary>
		[Export("hostConnectionID")]
		public string HostConnectionID {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostConnectionID ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostConnectionID != value) {
                    WillChangeValue("hostConnectionID");
                    c776a41b8682456bb5342249892ced939.HostConnectionID = value;
                    DidChangeValue("hostConnectionID");
                    OnPropertyChanged("hostConnectionID");
                }
			}
		}

		/// <summary>
		/// String pass-through keyed "hostConnectionSavedPath".
		/// </summary>
		[Export("hostConnectionSavedPath")]
		public string HostConnectionSavedPath {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostConnectionSavedPath ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostConnectionSavedPath != value) {
                    WillChangeValue("hostConnectionSavedPath");
                    c776a41b8682456bb5342249892ced939.HostConnectionSavedPath = value;
                    DidChangeValue("hostConnectionSavedPath");
                    OnPropertyChanged("hostConnectionSavedPath");
                }
			}
		}

		/// <summary>
		/// Writable domain string. HostDomainValue further down is read-only, and writing here
		/// raises no notification for that key.
		/// </summary>
		[Export("hostDomain")]
		public string HostDomain {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostDomain ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostDomain != value) {
                    WillChangeValue("hostDomain");
                    c776a41b8682456bb5342249892ced939.HostDomain = value;
                    DidChangeValue("hostDomain");
                    OnPropertyChanged("hostDomain");
                }
			}
		}

		/// <summary>
		/// Read-only; no notifications from this class under "hostDomainValue".
		/// </summary>
		[Export("hostDomainValue")]
		public string HostDomainValue {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostDomainValue ?? "";
			}
		}

		/// <summary>
		/// Read-only; it returns the backing object's HostExpanded, or "" when that is null.
		/// </summary>
		[Export("hostExpanded")]
		public string HostExpanded {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostExpanded ?? "";
			}
		}

		/// <summary>
		/// Read-only, same null and empty defaults.
		/// </summary>
		[Export("hostExtended")]
		public string HostExtended {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostExtended ?? "";
			}
		}

		/// <summary>
		/// Writable here, unlike HostExpanded and HostExtended; it notifies only under "hostFull".
		/// </summary>
		[Export("hostFull")]
		public string HostFull {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostFull ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostFull != value) {
                    WillChangeValue("hostFull");
                    c776a41b8682456bb5342249892ced939.HostFull = value;
                    DidChangeValue("hostFull");
                    OnPropertyChanged("hostFull");
                }
			}
		}

		/// <summary>
		/// Read-only flag; false when no backing object is attached.
		/// </summary>
		[Export("hostHasPromptForCredentials")]
		public bool HostHasPromptForCredentials {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return false;
				return c776a41b8682456bb5342249892ced939.HostHasPromptForCredentials;
			}
		}

		/// <summary>
		/// Read-only address string; empty when the stored value is null.
		/// </summary>
		[Export("hostIP")]
		public string HostIP {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostIP ?? "";
			}
		}

		/// <summary>
		/// Read-only label string; no notifications from this class.
		/// </summary>
		[Export("hostLabel")]
		public string HostLabel {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostLabel ?? "";
			}
		}

		/// <summary>
		/// String pass-through keyed "hostNetworkInterfaceMac", with no format checks before
		/// storing.
		/// </summary>
		[Export("hostNetworkInterfaceMac")]
		public string HostNetworkInterfaceMac {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostNetworkInterfaceMac ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostNetworkInterfaceMac != value) {
                    WillChangeValue("hostNetworkInterfaceMac");
                    c776a41b8682456bb5342249892ced939.HostNetworkInterfaceMac = value;
                    DidChangeValue("hostNetworkInterfaceMac");
                    OnPropertyChanged("hostNetworkInterfaceMac");
                }
			}
		}

		/// <summary>
		/// Passes the stored password text through both ways. Reads return "" when it is null, and
		/// writes follow the same change-check and notification sequence as every other setter.
		/// </summary>
		[Export("hostPassword")]
		public string HostPassword {
			get {
				if(c776a41b8682456bb5342249892ced939 == null) return null;
				return c776a41b8682456bb5342249892ced939.HostPassword ?? "";
			}
			set {
                if (c776a41b8682456bb5342249892ced939.HostPassword != value) {
                    WillChangeValue("hostPassword");
                    c776a41b8682456bb5342249892ced939.HostPassword = value;
                    DidChangeValue("hostPassword");
                    OnPropertyChanged("hostPassword");
                }
			}
		}
		#endregion
	}
}
