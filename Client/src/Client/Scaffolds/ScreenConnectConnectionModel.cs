/*
 * Adapts a ScreenConnectConnection business object for Cocoa Bindings by wrapping it in an
 * NSObject whose exported properties read and write the wrapped object's fields. Each exported
 * setter raises Key-Value Observing notifications by hand around the write, then raises a .NET
 * PropertyChanged event. AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic
 * notifications for those same keys. Enum-backed choices are exposed two ways: lazily built
 * NSArray lists for pickers, and write-only setters that map a picked EnumValueModel back onto the
 * connection with a fallback member. InvitationEmailFormatted converts between a comma-separated
 * display form and the semicolon-separated stored form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// Exposes one ScreenConnectConnection to Objective-C key paths through the Export names; all
    /// writes go straight into the wrapped connection held in _screenConnectConnection.
    /// </summary>
    public class ScreenConnectConnectionModel : NSObject
    {
        /// <summary>
        /// Backing delegate for the public PropertyChanged event; it stays null until the first
        /// handler is added, and OnPropertyChanged checks for that.
        /// </summary>
        private event PropertyChangedEventHandler _PropertyChanged;
        /// <summary>
        /// Wrapped business object that every exported property reads and writes; the getters treat
        /// a null value here as "no data" rather than throwing.
        /// </summary>
        private ScreenConnectConnection _screenConnectConnection;

        /// <summary>
        /// Constructor the native runtime uses when it creates the managed peer from an existing
        /// Objective-C handle; it starts the model on a new, empty ScreenConnectConnection so the
        /// getters have an object to read.
        /// </summary>
        public ScreenConnectConnectionModel(IntPtr handle) : base(handle) => _screenConnectConnection = new ScreenConnectConnection();

        /// <summary>
        /// Wraps an existing connection, so edits made through the bindings change that object
        /// directly rather than a separate one.
        /// </summary>
        public ScreenConnectConnectionModel(ScreenConnectConnection screenConnectConnection) => _screenConnectConnection = screenConnectConnection;

        #region INotifyPropertyChanged Implementation
        /// <summary>
        /// Explicit add/remove accessors route subscriptions to the private _PropertyChanged
        /// delegate, which OnPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add { this._PropertyChanged += value; }
            remove { this._PropertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged with the .NET (PascalCase) property name, while the KVO calls in
        /// the setters use the camelCase Export key.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // Without this check, raising the event with no subscribers would dereference a null
            // delegate.
            if (this._PropertyChanged != null)
                this._PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Exposing Properties
        /// <summary>
        /// Every bool property follows this pattern: the getter returns false when there is no
        /// wrapped connection, and the setter only notifies when the value actually changes.
        /// </summary>
        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword {
            get
            {
                // Returning default (false) keeps a binding from throwing while no connection is
                // attached.
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.AlwaysAskForPassword;
            }
            set
            {
                // Skipping equal values means that setting the current value again sends no KVO or
                // PropertyChanged notification.
                if (this._screenConnectConnection.AlwaysAskForPassword != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it, so
                    // that observers can capture both the old and the new value; automatic
                    // notification for this key is off, so these calls are the only ones observers
                    // receive.
                    this.WillChangeValue("alwaysAskForPassword");
                    this._screenConnectConnection.AlwaysAskForPassword = value;
                    this.DidChangeValue("alwaysAskForPassword");
                    // Raised after the KVO pair, so .NET listeners see the value already stored.
                    this.OnPropertyChanged("AlwaysAskForPassword");
                }
            }
        }

        [Export("alwaysAskForSession")]
        public bool AlwaysAskForSession {
            get
            {
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.AlwaysAskForSession;
            }
            set
            {
                if (this._screenConnectConnection.AlwaysAskForSession != value)
                {
                    this.WillChangeValue("alwaysAskForSession");
                    this._screenConnectConnection.AlwaysAskForSession = value;
                    this.DidChangeValue("alwaysAskForSession");
                    this.OnPropertyChanged("AlwaysAskForSession");
                }
            }
        }

        [Export("autoCreateSession")]
        public bool AutoCreateSession {
            get
            {
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.AutoCreateSession;
            }
            set
            {
                if (this._screenConnectConnection.AutoCreateSession != value)
                {
                    this.WillChangeValue("autoCreateSession");
                    this._screenConnectConnection.AutoCreateSession = value;
                    this.DidChangeValue("autoCreateSession");
                    this.OnPropertyChanged("AutoCreateSession");
                }
            }
        }

        /// <summary>
        /// Every string property follows this pattern: null when there is no wrapped connection, an
        /// empty string when the stored field is null, and otherwise the stored text.
        /// </summary>
        [Export("groupFilter")]
        public string GroupFilter {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                // Mapping a stored null to "" gives text-field bindings an empty string instead of
                // nil.
                if (this._screenConnectConnection.GroupFilter == null)
                    return string.Empty;
                return this._screenConnectConnection.GroupFilter;
            }
            set
            {
                // The comparison uses the raw stored value rather than the getter's result. If the
                // field is null and "" is assigned, the values differ, so "" is stored and
                // notifications fire, although the getter already showed "".
                if (this._screenConnectConnection.GroupFilter != value)
                {
                    this.WillChangeValue("groupFilter");
                    this._screenConnectConnection.GroupFilter = value;
                    this.DidChangeValue("groupFilter");
                    this.OnPropertyChanged("GroupFilter");
                }
            }
        }

        [Export("host")]
        public string Host {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.Host == null)
                    return string.Empty;
                return this._screenConnectConnection.Host;
            }
            set
            {
                if (this._screenConnectConnection.Host != value)
                {
                    this.WillChangeValue("host");
                    this._screenConnectConnection.Host = value;
                    this.DidChangeValue("host");
                    this.OnPropertyChanged("Host");
                }
            }
        }

        [Export("invitationEmail")]
        public string InvitationEmail {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.InvitationEmail == null)
                    return string.Empty;
                return this._screenConnectConnection.InvitationEmail;
            }
            set
            {
                if (this._screenConnectConnection.InvitationEmail != value)
                {
                    this.WillChangeValue("invitationEmail");
                    this._screenConnectConnection.InvitationEmail = value;
                    this.DidChangeValue("invitationEmail");
                    this.OnPropertyChanged("InvitationEmail");
                }
            }
        }

        /// <summary>
        /// The password is exposed under its own key, like the other text fields, so a bound field
        /// reads and writes the wrapped connection's Password directly.
        /// </summary>
        [Export("password")]
        public string Password {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.Password == null)
                    return string.Empty;
                return this._screenConnectConnection.Password;
            }
            set
            {
                if (this._screenConnectConnection.Password != value)
                {
                    this.WillChangeValue("password");
                    this._screenConnectConnection.Password = value;
                    this.DidChangeValue("password");
                    this.OnPropertyChanged("Password");
                }
            }
        }

        [Export("safePassword")]
        public string SafePassword {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.SafePassword == null)
                    return string.Empty;
                return this._screenConnectConnection.SafePassword;
            }
            set
            {
                if (this._screenConnectConnection.SafePassword != value)
                {
                    this.WillChangeValue("safePassword");
                    this._screenConnectConnection.SafePassword = value;
                    this.DidChangeValue("safePassword");
                    this.OnPropertyChanged("SafePassword");
                }
            }
        }

        [Export("secureCode")]
        public string SecureCode {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.SecureCode == null)
                    return string.Empty;
                return this._screenConnectConnection.SecureCode;
            }
            set
            {
                if (this._screenConnectConnection.SecureCode != value)
                {
                    this.WillChangeValue("secureCode");
                    this._screenConnectConnection.SecureCode = value;
                    this.DidChangeValue("secureCode");
                    this.OnPropertyChanged("SecureCode");
                }
            }
        }

        [Export("sessionMachineName")]
        public string SessionMachineName {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.SessionMachineName == null)
                    return string.Empty;
                return this._screenConnectConnection.SessionMachineName;
            }
            set
            {
                if (this._screenConnectConnection.SessionMachineName != value)
                {
                    this.WillChangeValue("sessionMachineName");
                    this._screenConnectConnection.SessionMachineName = value;
                    this.DidChangeValue("sessionMachineName");
                    this.OnPropertyChanged("SessionMachineName");
                }
            }
        }

        /// <summary>
        /// Same bool pattern as AlwaysAskForPassword: false without a wrapped connection, and
        /// notifications only when the value changes.
        /// </summary>
        [Export("sessionNameAsFilter")]
        public bool SessionNameAsFilter {
            get
            {
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.SessionNameAsFilter;
            }
            set
            {
                if (this._screenConnectConnection.SessionNameAsFilter != value)
                {
                    this.WillChangeValue("sessionNameAsFilter");
                    this._screenConnectConnection.SessionNameAsFilter = value;
                    this.DidChangeValue("sessionNameAsFilter");
                    this.OnPropertyChanged("SessionNameAsFilter");
                }
            }
        }

        [Export("trustThisDevice")]
        public bool TrustThisDevice {
            get
            {
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.TrustThisDevice;
            }
            set
            {
                if (this._screenConnectConnection.TrustThisDevice != value)
                {
                    this.WillChangeValue("trustThisDevice");
                    this._screenConnectConnection.TrustThisDevice = value;
                    this.DidChangeValue("trustThisDevice");
                    this.OnPropertyChanged("TrustThisDevice");
                }
            }
        }

        [Export("useOneTimePassword")]
        public bool UseOneTimePassword {
            get
            {
                if (this._screenConnectConnection == null)
                    return default;
                return this._screenConnectConnection.UseOneTimePassword;
            }
            set
            {
                if (this._screenConnectConnection.UseOneTimePassword != value)
                {
                    this.WillChangeValue("useOneTimePassword");
                    this._screenConnectConnection.UseOneTimePassword = value;
                    this.DidChangeValue("useOneTimePassword");
                    this.OnPropertyChanged("UseOneTimePassword");
                }
            }
        }

        /// <summary>
        /// Same string pattern as GroupFilter: a stored null appears as "", and notifications fire
        /// only when the value changes.
        /// </summary>
        [Export("userName")]
        public string UserName {
            get
            {
                if (this._screenConnectConnection == null)
                    return null;
                if (this._screenConnectConnection.UserName == null)
                    return string.Empty;
                return this._screenConnectConnection.UserName;
            }
            set
            {
                if (this._screenConnectConnection.UserName != value)
                {
                    this.WillChangeValue("userName");
                    this._screenConnectConnection.UserName = value;
                    this.DidChangeValue("userName");
                    this.OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Keys whose setters send their own KVO notifications;
        /// AutomaticallyNotifiesObserversForKey answers false for each of them.
        /// </summary>
        private static readonly string[] _excludedKeys = new string[] { "alwaysAskForPassword", "alwaysAskForSession", "autoCreateSession", "groupFilter", "host", "invitationEmail", "password", "safePassword", "secureCode", "sessionMachineName", "sessionNameAsFilter", "trustThisDevice", "useOneTimePassword", "userName" };

        /// <summary>
        /// Cocoa calls this class method to ask whether it should send KVO notifications itself for
        /// a key. Answering false for the manually notified keys prevents a second notification for
        /// the same change. Any other key, such as availableVersions or connectAction, gets true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // For example, "host" is in the array and returns false here; "version" is not in it
            // and falls through to the switch.
            if (_excludedKeys != null && _excludedKeys.Contains(key))
                return false;

            // The cases listed here match the contents of _excludedKeys, so a key is excluded by
            // either check; a key added to one list should also be added to the other, because
            // either check alone returns false.
            switch (key)
            {
                case "alwaysAskForPassword":
                case "alwaysAskForSession":
                case "autoCreateSession":
                case "groupFilter":
                case "host":
                case "invitationEmail":
                case "password":
                case "safePassword":
                case "secureCode":
                case "sessionMachineName":
                case "sessionNameAsFilter":
                case "trustThisDevice":
                case "useOneTimePassword":
                case "userName":
                    return false;
                default:
                    return true;
            }
        }
        #endregion

        #region Exposing Enumeration Properties
        #region Exposing AvailableConnectActions
        /// <summary>
        /// Cache for the picker list of ScreenConnectAction values; it is built on first read and
        /// then reused for the life of this instance.
        /// </summary>
        NSArray _availableConnectActions;

        [Export("availableConnectActions")]
        public NSArray AvailableConnectActions {
            get
            {
                // Built lazily, so each model instance creates the list at most once, and only if
                // something reads it.
                if (this._availableConnectActions == null)
                    this._availableConnectActions = UIHelper.GetEnumValues<ScreenConnectAction>();
                return this._availableConnectActions;
            }
        }
        #endregion

        #region Exposing AvailableConnectionTypes
        NSArray _availableConnectionTypes;

        [Export("availableConnectionTypes")]
        public NSArray AvailableConnectionTypes {
            get
            {
                // Unlike the plain calls, this one passes an array holding
                // default(ScreenConnectConnectionType) to GetEnumValues; how that argument shapes
                // the list is decided inside UIHelper.
                if (this._availableConnectionTypes == null)
                    this._availableConnectionTypes = UIHelper.GetEnumValues<ScreenConnectConnectionType>(new [] { default(ScreenConnectConnectionType) });
                return this._availableConnectionTypes;
            }
        }
        #endregion

        #region Exposing AvailableSessionGroups
        NSArray _availableSessionGroups;

        [Export("availableSessionGroups")]
        public NSArray AvailableSessionGroups {
            get
            {
                // Passes an array holding ScreenConnectSessionGroup.Unattended to GetEnumValues,
                // in the same way AvailableConnectionTypes passes its default member.
                if (this._availableSessionGroups == null)
                    this._availableSessionGroups = UIHelper.GetEnumValues<ScreenConnectSessionGroup>(new [] { ScreenConnectSessionGroup.Unattended });
                return this._availableSessionGroups;
            }
        }
        #endregion

        #region Exposing AvailableSessionTypes
        NSArray _availableSessionTypes;

        [Export("availableSessionTypes")]
        public NSArray AvailableSessionTypes {
            get
            {
                if (this._availableSessionTypes == null)
                    this._availableSessionTypes = UIHelper.GetEnumValues<ScreenConnectSessionType>();
                return this._availableSessionTypes;
            }
        }
        #endregion

        #region Exposing AvailableUserDisplayNames
        NSArray _availableUserDisplayNames;

        [Export("availableUserDisplayNames")]
        public NSArray AvailableUserDisplayNames {
            get
            {
                if (this._availableUserDisplayNames == null)
                    this._availableUserDisplayNames = UIHelper.GetEnumValues<ScreenConnectUserDisplayName>();
                return this._availableUserDisplayNames;
            }
        }
        #endregion

        #region Exposing AvailableVersions
        NSArray _availableVersions;

        [Export("availableVersions")]
        public NSArray AvailableVersions {
            get
            {
                if (this._availableVersions == null)
                    this._availableVersions = UIHelper.GetEnumValues<ScreenConnectVersion>();
                return this._availableVersions;
            }
        }
        #endregion

        #region Exposing ConnectAction
        /// <summary>
        /// Write-only binding target for the selected action; it stores the chosen enum member on
        /// the wrapped connection and has no getter.
        /// </summary>
        [Export("connectAction")]
        public EnumValueModel ConnectActionValue {
            set
            {
                this.WillChangeValue("connectActionValue");

                // A null selection, or a number that is not a defined ScreenConnectAction member,
                // falls back to Prompt, so the connection always ends up holding a defined action.
                if (value == null || !Enum.IsDefined(typeof(ScreenConnectAction), value.Value))
                    this._screenConnectConnection.Action = ScreenConnectAction.Prompt;
                else
                    this._screenConnectConnection.Action = (ScreenConnectAction)value.Value;

                this.DidChangeValue("connectActionValue");
            }
        }
        #endregion

        #region Exposing ConnectionType
        /// <summary>
        /// Write-only target for the connection type; it uses the same validate-or-fallback pattern
        /// as ConnectActionValue, with Sessions as the fallback.
        /// </summary>
        [Export("connectionType")]
        public EnumValueModel ConnectionTypeValue {
            set
            {
                this.WillChangeValue("connectionTypeValue");

                // For example, a selection whose Value is not declared in
                // ScreenConnectConnectionType stores Sessions instead of an undefined number.
                if (value == null || !Enum.IsDefined(typeof(ScreenConnectConnectionType), value.Value))
                    this._screenConnectConnection.ConnectionType = ScreenConnectConnectionType.Sessions;
                else
                    this._screenConnectConnection.ConnectionType = (ScreenConnectConnectionType)value.Value;

                this.DidChangeValue("connectionTypeValue");
            }
        }
        #endregion

        #region Exposing InvitationEmailFormatted
        /// <summary>
        /// Shows the stored invitation list, which is separated by semicolons, as a comma-separated
        /// string for editing, and normalizes edited text back into the stored form.
        /// </summary>
        [Export("invitationEmailFormatted")]
        public string InvitationEmailFormatted
        {
            get {
                return this.InvitationEmail.Replace(";", ",");
            }
            set {
                this.WillChangeValue("invitationEmailFormatted");
                // Null, empty or whitespace-only input clears the stored list. DidChangeValue is
                // called before the early return so that the Will/Did pair stays balanced.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.InvitationEmail = string.Empty;
                    this.DidChangeValue("invitationEmailFormatted");
                    return;
                }

                string v = string.Empty;
                // RemoveEmptyEntries drops entries that are fully empty, such as the one between
                // ",,", but an entry of spaces, such as the one in ", ,", survives the split.
                foreach (string x in value.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    string r = x.Trim();
                    if (!string.IsNullOrEmpty(r))
                    {
                        // A separator is added only between kept entries, so the result never
                        // starts or ends with ";".
                        if (!string.IsNullOrEmpty(v))
                            v += ";";
                        v += r;
                    }
                }

                // Assigning through the InvitationEmail setter, not the field, also fires the
                // invitationEmail KVO and PropertyChanged notifications, nested inside this
                // property's Will/Did pair. If the normalized text equals the stored text, only
                // the outer pair fires.
                this.InvitationEmail = v;
                this.DidChangeValue("invitationEmailFormatted");
            }
        }
        #endregion

        #region Exposing SessionGroup
        /// <summary>
        /// Write-only target for the session group; a null or undefined selection stores
        /// ScreenConnectSessionGroup.None.
        /// </summary>
        [Export("sessionGroup")]
        public EnumValueModel SessionGroupValue {
            set
            {
                this.WillChangeValue("sessionGroupValue");

                if (value == null || !Enum.IsDefined(typeof(ScreenConnectSessionGroup), value.Value))
                    this._screenConnectConnection.SessionGroup = ScreenConnectSessionGroup.None;
                else
                    this._screenConnectConnection.SessionGroup = (ScreenConnectSessionGroup)value.Value;

                this.DidChangeValue("sessionGroupValue");
            }
        }
        #endregion

        #region Exposing SessionType
        /// <summary>
        /// Write-only target for the session type; a null or undefined selection stores Support.
        /// </summary>
        [Export("sessionType")]
        public EnumValueModel SessionTypeValue {
            set
            {
                this.WillChangeValue("sessionTypeValue");

                if (value == null || !Enum.IsDefined(typeof(ScreenConnectSessionType), value.Value))
                    this._screenConnectConnection.SessionType = ScreenConnectSessionType.Support;
                else
                    this._screenConnectConnection.SessionType = (ScreenConnectSessionType)value.Value;

                this.DidChangeValue("sessionTypeValue");
            }
        }
        #endregion

        #region Exposing UserDisplayName
        /// <summary>
        /// Write-only target for how the user name is displayed; a null or undefined selection
        /// stores DisplayName.
        /// </summary>
        [Export("userDisplayName")]
        public EnumValueModel UserDisplayName {
            set
            {
                this.WillChangeValue("userDisplayNameValue");

                if (value == null || !Enum.IsDefined(typeof(ScreenConnectUserDisplayName), value.Value))
                    this._screenConnectConnection.UserDisplayName = ScreenConnectUserDisplayName.DisplayName;
                else
                    this._screenConnectConnection.UserDisplayName = (ScreenConnectUserDisplayName)value.Value;

                this.DidChangeValue("userDisplayNameValue");
            }
        }
        #endregion

        #region Exposing Version
        /// <summary>
        /// Write-only target for the version; a null or undefined selection stores Unknown, the
        /// same validate-or-fallback pattern as the other enum setters.
        /// </summary>
        [Export("version")]
        public EnumValueModel VersionValue {
            set
            {
                this.WillChangeValue("versionValue");

                if (value == null || !Enum.IsDefined(typeof(ScreenConnectVersion), value.Value))
                    this._screenConnectConnection.Version = ScreenConnectVersion.Unknown;
                else
                    this._screenConnectConnection.Version = (ScreenConnectVersion)value.Value;

                this.DidChangeValue("versionValue");
            }
        }
        #endregion
        #endregion
    }
}
