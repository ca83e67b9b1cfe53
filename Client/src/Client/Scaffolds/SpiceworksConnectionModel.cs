/*
 * Wraps a SpiceworksConnection business object in an NSObject so AppKit bindings and key-value
 * observing can read and edit its settings through exported camelCase keys. Most properties follow
 * one path: the getter returns false, 0 or null when no connection is held, and returns
 * string.Empty for a null string field. The setter returns early when the value is unchanged.
 * Otherwise it wraps the store in WillChangeValue and DidChangeValue for the exported key, then
 * raises the .NET PropertyChanged event with the PascalCase name.
 * AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notification for exactly those
 * manually notified keys. Either constructor fills the single backing field before any setter
 * runs.
 */
using System;
using System.ComponentModel;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// Subclassing NSObject gives each instance a native Objective-C peer whose exported selectors
	/// Cocoa bindings and KVO can call. Every piece of state lives in the one wrapped connection
	/// field declared at the end of the class.
	/// </summary>
	public class SpiceworksConnectionModel : NSObject
	{
		/// <summary>
		/// Constructor the Xamarin runtime uses to build a managed peer for an existing native
		/// handle. Nothing else would fill the field on this path, so it creates a fresh, default
		/// SpiceworksConnection for the getters and setters to work on.
		/// </summary>
		public SpiceworksConnectionModel (IntPtr handle) : base (handle)
		{
			// Without this assignment the field would stay null. Getters would answer their
			// defaults, and the first setter would throw NullReferenceException when it reads the
			// field for its equality test.
			_SpiceworksConnection = new SpiceworksConnection();
		}

		/// <summary>
		/// Keeps the reference the caller passes instead of building its own, so every write made
		/// through this model lands on the caller's connection. A null argument gives a model whose
		/// getters return false, 0 or null and whose setters throw on their first field read.
		/// </summary>
		public SpiceworksConnectionModel (SpiceworksConnection spiceworksConnection)
		{
			_SpiceworksConnection = spiceworksConnection;
		}

        /// <summary>
        /// Plain pass-through under the key "mode". It has no null guard, no equality check and no
        /// manual Will/DidChangeValue or PropertyChanged call. "mode" is also absent from the
        /// switch below, so AutomaticallyNotifiesObserversForKey answers true for it.
        /// </summary>
        [Export("mode")]
        public SpiceworksMode Mode
        {
            get
            {
                return _SpiceworksConnection.Mode;
            }

            set
            {
                _SpiceworksConnection.Mode = value;
            }
        }

        #region INotifyPropertyChanged
        /// <summary>
        /// Raised as the last step of each notifying setter, carrying the C# property name for .NET
        /// listeners. Cocoa observers are told separately through the Will/DidChangeValue pair that
        /// comes before it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter with a change guard calls this only after DidChangeValue. Copying the
        /// delegate to a local first means a subscriber removed on another thread between the null
        /// test and the call cannot leave a null delegate being invoked.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The sender is this wrapper model rather than the wrapped connection. The name is
                // the PascalCase C# name, for example "ZoomFactor" rather than the KVO key
                // "zoomFactor".
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Any key listed here is answered false before the switch is consulted. As declared the
        /// array is empty, so the switch alone decides.
        /// </summary>
        private static readonly string[] automaticallyNotifiedProperties = new string[] {}; 

        /// <summary>
        /// Exported as the Objective-C class method that KVO consults before adding automatic
        /// change notification around a key's setter. The `new` hides NSObject's own static
        /// version. Answering false for keys whose setters already call WillChangeValue and
        /// DidChangeValue keeps observers from hearing about one change twice. Example:
        /// "zoomFactor" hits the switch and returns false, while "mode" falls through and returns
        /// true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Enumerable.Contains throws ArgumentNullException on a null source, so this test
            // keeps the lookup from throwing if the array were ever null.
            if (automaticallyNotifiedProperties != null)
            {
                if (automaticallyNotifiedProperties.Contains (key))
                    return false;
            }

            // The case labels are the exported camelCase keys, and a string switch compares them
            // case-sensitively. For example, "ZoomFactor" would miss every label and get true.
            switch (key)
            {
                case "alwaysLaunchOnProtocolRequest":
                case "autoFillDelay":
                case "autoFillLogin":
                case "automaticRefresh":
                case "automaticRefreshTime":
                case "autoSubmit":
                case "clearCache":
                case "customJavaScript":
                case "defaultDownloadPath":
                case "delayedRefreshTime":
                case "deviceId":
                case "deviceName":
                case "disableAutoFillOnNewTab":
                case "disableAutoSubmit":
                case "disableLoadingMessages":
                case "disableSameOriginPolicy":
                case "domain":
                case "domainControlId":
                case "enableAutoFillDelay":
                case "enableKeyboardShortcuts":
                case "enableWebBrowserExtension":
                case "equivalentURLs":
                case "force32Bit":
                case "forceHttps":
                case "formId":
                case "groupId":
                case "groupName":
                case "host":
                case "ignoreCertificateAuthentication":
                case "ignoreCertificateErrors":
                case "languageCode":
                case "mobileDomainControlId":
                case "mobileFormId":
                case "mobileOTPControlId":
                case "mobilePasswordControlId":
                case "mobileSubmitControlId":
                case "mobileUserNameControlId":
                case "noMerge":
                case "onlySendPasswordInPasswordField":
                case "openInNewWindow":
                case "oTPAccount":
                case "oTPApplication":
                case "oTPControlId":
                case "oTPCredentialId":
                case "oTPKey":
                case "oTPPrivateVaultSearchString":
                case "oTPTimeStep":
                case "overrideDefaultDownloadPath":
                case "password":
                case "passwordControlId":
                case "privateSession":
                case "promptForCredentials":
                case "proxyCredentialConnectionGroup":
                case "proxyCredentialConnectionID":
                case "proxyCredentialDynamicDescription":
                case "proxyCredentialDynamicValue":
                case "proxyDomain":
                case "proxyEnabled":
                case "proxyExcludedList":
                case "proxyPassword":
                case "proxyPort":
                case "proxyPromptForCredentials":
                case "proxyUrl":
                case "proxyUsername":
                case "regularExpression":
                case "resubmitTimeout":
                case "safeOTPKey":
                case "safePassword":
                case "safeProxyPassword":
                case "scriptErrorsSuppressed":
                case "showFavicon":
                case "showToolbar":
                case "showUrl":
                case "skipCredentialConfirmationBasicAuth":
                case "submitControlId":
                case "submitWithoutUserName":
                case "urlEncodeBasicAuthentication":
                case "useBasicAuthentication":
                case "useRegularExpression":
                case "userName":
                case "userNameControlId":
                case "zoomFactor":
                // This single return serves every label above. A new manually notified property
                // needs its Export key added here as well, or automatic and manual notifications
                // would both fire for it.
                return false;
            }

            // Any unlisted key keeps Cocoa's default automatic notification, including "mode" and
            // the read-only "canAutoFill".
            return true;
        }

        /// <summary>
        /// Bool key "alwaysLaunchOnProtocolRequest" and the first instance of the pattern most
        /// properties below repeat. With no connection held, the getter answers false, so a bound
        /// checkbox shows unchecked instead of failing.
        /// </summary>
        [Export("alwaysLaunchOnProtocolRequest")]
        public bool AlwaysLaunchOnProtocolRequest
        {
            get
            {
                // Only getters test the field for null. Setters read it straight away, so a
                // connection must be present before any write.
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.AlwaysLaunchOnProtocolRequest;
            }
            set
            {
                // Writing the current value skips the store and all three notifications. Example:
                // stored true, set true, nothing happens; stored false, set true, the block runs.
                if (_SpiceworksConnection.AlwaysLaunchOnProtocolRequest != value)
                {
                    // WillChangeValue has to precede the assignment so that observers asking for
                    // the old value still receive it. The key passed is the Export name, not the
                    // C# name.
                    WillChangeValue("alwaysLaunchOnProtocolRequest");
                    _SpiceworksConnection.AlwaysLaunchOnProtocolRequest = value;
                    // DidChangeValue after the store closes the pair opened above. KVO expects
                    // each Will call to be matched by a Did for the same key.
                    DidChangeValue("alwaysLaunchOnProtocolRequest");
                    // Runs only after Cocoa observers have been told, so .NET listeners that
                    // re-read the property see the new value.
                    OnPropertyChanged("AlwaysLaunchOnProtocolRequest");
                }
            }
        }

        /// <summary>
        /// Int key "autoFillDelay", read as 0 when no connection is held. Example: stored 0, set
        /// 500, the guard sees a difference, observers get "autoFillDelay" and PropertyChanged gets
        /// "AutoFillDelay". Setting 500 again does nothing.
        /// </summary>
        [Export("autoFillDelay")]
        public int AutoFillDelay
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.AutoFillDelay;
            }
            set
            {
                if (_SpiceworksConnection.AutoFillDelay != value)
                {
                    WillChangeValue("autoFillDelay");
                    _SpiceworksConnection.AutoFillDelay = value;
                    DidChangeValue("autoFillDelay");
                    OnPropertyChanged("AutoFillDelay");
                }
            }
        }

        /// <summary>
        /// Bool key "autoFillLogin" with the same guarded read and notifying write. A missing
        /// connection reads as false.
        /// </summary>
        [Export("autoFillLogin")]
        public bool AutoFillLogin
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.AutoFillLogin;
            }
            set
            {
                if (_SpiceworksConnection.AutoFillLogin != value)
                {
                    WillChangeValue("autoFillLogin");
                    _SpiceworksConnection.AutoFillLogin = value;
                    DidChangeValue("autoFillLogin");
                    OnPropertyChanged("AutoFillLogin");
                }
            }
        }

        /// <summary>
        /// Bool key "automaticRefresh". Its getter and setter follow the same guard-then-notify
        /// sequence as alwaysLaunchOnProtocolRequest.
        /// </summary>
        [Export("automaticRefresh")]
        public bool AutomaticRefresh
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.AutomaticRefresh;
            }
            set
            {
                if (_SpiceworksConnection.AutomaticRefresh != value)
                {
                    WillChangeValue("automaticRefresh");
                    _SpiceworksConnection.AutomaticRefresh = value;
                    DidChangeValue("automaticRefresh");
                    OnPropertyChanged("AutomaticRefresh");
                }
            }
        }

        /// <summary>
        /// Int key "automaticRefreshTime". The model passes any int through unchanged, so negative
        /// or zero values reach the connection as given.
        /// </summary>
        [Export("automaticRefreshTime")]
        public int AutomaticRefreshTime
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.AutomaticRefreshTime;
            }
            set
            {
                if (_SpiceworksConnection.AutomaticRefreshTime != value)
                {
                    WillChangeValue("automaticRefreshTime");
                    _SpiceworksConnection.AutomaticRefreshTime = value;
                    DidChangeValue("automaticRefreshTime");
                    OnPropertyChanged("AutomaticRefreshTime");
                }
            }
        }

        /// <summary>
        /// Bool key "autoSubmit". A change fires the KVO pair on "autoSubmit" and then
        /// PropertyChanged with "AutoSubmit".
        /// </summary>
        [Export("autoSubmit")]
        public bool AutoSubmit
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.AutoSubmit;
            }
            set
            {
                if (_SpiceworksConnection.AutoSubmit != value)
                {
                    WillChangeValue("autoSubmit");
                    _SpiceworksConnection.AutoSubmit = value;
                    DidChangeValue("autoSubmit");
                    OnPropertyChanged("AutoSubmit");
                }
            }
        }

        /// <summary>
        /// Read-only key "canAutoFill" with no setter, so this class never raises a notification
        /// for it. It is not in the switch, so the class method answers true for it.
        /// </summary>
        [Export("canAutoFill")]
        public bool CanAutoFill
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.CanAutoFill;
            }
        }

        /// <summary>
        /// Bool key "clearCache", read as false when no connection is held and written only when
        /// the value differs.
        /// </summary>
        [Export("clearCache")]
        public bool ClearCache
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ClearCache;
            }
            set
            {
                if (_SpiceworksConnection.ClearCache != value)
                {
                    WillChangeValue("clearCache");
                    _SpiceworksConnection.ClearCache = value;
                    DidChangeValue("clearCache");
                    OnPropertyChanged("ClearCache");
                }
            }
        }

        /// <summary>
        /// String key "customJavaScript" and the first of the string properties. The getter has two
        /// empty results: null when no connection is held, and string.Empty when the connection
        /// holds a null value.
        /// </summary>
        [Export("customJavaScript")]
        public string CustomJavaScript
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                // Example: stored null yields "", stored "a" yields "a". Bound text fields
                // therefore see an empty string rather than nil whenever a connection exists.
                return _SpiceworksConnection.CustomJavaScript !=  null ? _SpiceworksConnection.CustomJavaScript : string.Empty;
            }
            set
            {
                // The guard compares the raw stored value, not the getter's substitute. With null
                // stored, writing "" passes (null != "") and notifies even though the getter
                // showed "" both before and after. String != compares contents, so an equal string
                // held in a separate instance notifies nothing.
                if (_SpiceworksConnection.CustomJavaScript != value)
                {
                    WillChangeValue("customJavaScript");
                    _SpiceworksConnection.CustomJavaScript = value;
                    DidChangeValue("customJavaScript");
                    OnPropertyChanged("CustomJavaScript");
                }
            }
        }

        /// <summary>
        /// String key "defaultDownloadPath". The model neither validates nor normalises the path;
        /// whatever text is written is stored after the usual change guard.
        /// </summary>
        [Export("defaultDownloadPath")]
        public string DefaultDownloadPath
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.DefaultDownloadPath !=  null ? _SpiceworksConnection.DefaultDownloadPath : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.DefaultDownloadPath != value)
                {
                    WillChangeValue("defaultDownloadPath");
                    _SpiceworksConnection.DefaultDownloadPath = value;
                    DidChangeValue("defaultDownloadPath");
                    OnPropertyChanged("DefaultDownloadPath");
                }
            }
        }

        /// <summary>
        /// Int key "delayedRefreshTime", with 0 as the no-connection default and a notifying write
        /// only on a real change.
        /// </summary>
        [Export("delayedRefreshTime")]
        public int DelayedRefreshTime
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.DelayedRefreshTime;
            }
            set
            {
                if (_SpiceworksConnection.DelayedRefreshTime != value)
                {
                    WillChangeValue("delayedRefreshTime");
                    _SpiceworksConnection.DelayedRefreshTime = value;
                    DidChangeValue("delayedRefreshTime");
                    OnPropertyChanged("DelayedRefreshTime");
                }
            }
        }

        /// <summary>
        /// Int key "deviceId". A default-constructed model reads whatever the fresh connection
        /// holds, and reads 0 only when the field is null.
        /// </summary>
        [Export("deviceId")]
        public int DeviceId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.DeviceId;
            }
            set
            {
                if (_SpiceworksConnection.DeviceId != value)
                {
                    WillChangeValue("deviceId");
                    _SpiceworksConnection.DeviceId = value;
                    DidChangeValue("deviceId");
                    OnPropertyChanged("DeviceId");
                }
            }
        }

        /// <summary>
        /// String key "deviceName". The null-versus-empty getter rules from customJavaScript apply
        /// here too.
        /// </summary>
        [Export("deviceName")]
        public string DeviceName
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.DeviceName !=  null ? _SpiceworksConnection.DeviceName : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.DeviceName != value)
                {
                    WillChangeValue("deviceName");
                    _SpiceworksConnection.DeviceName = value;
                    DidChangeValue("deviceName");
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        /// <summary>
        /// Bool key "disableAutoFillOnNewTab". Nothing here links it to autoFillLogin; each key is
        /// stored and notified independently.
        /// </summary>
        [Export("disableAutoFillOnNewTab")]
        public bool DisableAutoFillOnNewTab
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.DisableAutoFillOnNewTab;
            }
            set
            {
                if (_SpiceworksConnection.DisableAutoFillOnNewTab != value)
                {
                    WillChangeValue("disableAutoFillOnNewTab");
                    _SpiceworksConnection.DisableAutoFillOnNewTab = value;
                    DidChangeValue("disableAutoFillOnNewTab");
                    OnPropertyChanged("DisableAutoFillOnNewTab");
                }
            }
        }

        /// <summary>
        /// Bool key "disableAutoSubmit", kept separate from "autoSubmit". The model does not stop
        /// both from being true.
        /// </summary>
        [Export("disableAutoSubmit")]
        public bool DisableAutoSubmit
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.DisableAutoSubmit;
            }
            set
            {
                if (_SpiceworksConnection.DisableAutoSubmit != value)
                {
                    WillChangeValue("disableAutoSubmit");
                    _SpiceworksConnection.DisableAutoSubmit = value;
                    DidChangeValue("disableAutoSubmit");
                    OnPropertyChanged("DisableAutoSubmit");
                }
            }
        }

        /// <summary>
        /// Bool key "disableLoadingMessages", using the standard guarded getter and notifying
        /// setter.
        /// </summary>
        [Export("disableLoadingMessages")]
        public bool DisableLoadingMessages
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.DisableLoadingMessages;
            }
            set
            {
                if (_SpiceworksConnection.DisableLoadingMessages != value)
                {
                    WillChangeValue("disableLoadingMessages");
                    _SpiceworksConnection.DisableLoadingMessages = value;
                    DidChangeValue("disableLoadingMessages");
                    OnPropertyChanged("DisableLoadingMessages");
                }
            }
        }

        /// <summary>
        /// Bool key "disableSameOriginPolicy". It is forwarded as is, and a change raises
        /// "disableSameOriginPolicy" then "DisableSameOriginPolicy".
        /// </summary>
        [Export("disableSameOriginPolicy")]
        public bool DisableSameOriginPolicy
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.DisableSameOriginPolicy;
            }
            set
            {
                if (_SpiceworksConnection.DisableSameOriginPolicy != value)
                {
                    WillChangeValue("disableSameOriginPolicy");
                    _SpiceworksConnection.DisableSameOriginPolicy = value;
                    DidChangeValue("disableSameOriginPolicy");
                    OnPropertyChanged("DisableSameOriginPolicy");
                }
            }
        }

        /// <summary>
        /// String key "domain". Writing null over a non-null value stores null, and the getter then
        /// reads it back as "".
        /// </summary>
        [Export("domain")]
        public string Domain
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.Domain !=  null ? _SpiceworksConnection.Domain : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.Domain != value)
                {
                    WillChangeValue("domain");
                    _SpiceworksConnection.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }

        /// <summary>
        /// String key "domainControlId". The same rule as every string here: null with no
        /// connection, "" for a null field.
        /// </summary>
        [Export("domainControlId")]
        public string DomainControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.DomainControlId !=  null ? _SpiceworksConnection.DomainControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.DomainControlId != value)
                {
                    WillChangeValue("domainControlId");
                    _SpiceworksConnection.DomainControlId = value;
                    DidChangeValue("domainControlId");
                    OnPropertyChanged("DomainControlId");
                }
            }
        }

        /// <summary>
        /// Bool key "enableAutoFillDelay". It is stored separately from the int autoFillDelay, and
        /// changing one raises no notification for the other.
        /// </summary>
        [Export("enableAutoFillDelay")]
        public bool EnableAutoFillDelay
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.EnableAutoFillDelay;
            }
            set
            {
                if (_SpiceworksConnection.EnableAutoFillDelay != value)
                {
                    WillChangeValue("enableAutoFillDelay");
                    _SpiceworksConnection.EnableAutoFillDelay = value;
                    DidChangeValue("enableAutoFillDelay");
                    OnPropertyChanged("EnableAutoFillDelay");
                }
            }
        }

        /// <summary>
        /// Bool key "enableKeyboardShortcuts", written only when it differs from the stored value.
        /// </summary>
        [Export("enableKeyboardShortcuts")]
        public bool EnableKeyboardShortcuts
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.EnableKeyboardShortcuts;
            }
            set
            {
                if (_SpiceworksConnection.EnableKeyboardShortcuts != value)
                {
                    WillChangeValue("enableKeyboardShortcuts");
                    _SpiceworksConnection.EnableKeyboardShortcuts = value;
                    DidChangeValue("enableKeyboardShortcuts");
                    OnPropertyChanged("EnableKeyboardShortcuts");
                }
            }
        }

        /// <summary>
        /// Bool key "enableWebBrowserExtension", following the same Will, store, Did,
        /// PropertyChanged order.
        /// </summary>
        [Export("enableWebBrowserExtension")]
        public bool EnableWebBrowserExtension
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.EnableWebBrowserExtension;
            }
            set
            {
                if (_SpiceworksConnection.EnableWebBrowserExtension != value)
                {
                    WillChangeValue("enableWebBrowserExtension");
                    _SpiceworksConnection.EnableWebBrowserExtension = value;
                    DidChangeValue("enableWebBrowserExtension");
                    OnPropertyChanged("EnableWebBrowserExtension");
                }
            }
        }

        /// <summary>
        /// String key "equivalentURLs". It is a single string and is stored exactly as written,
        /// without splitting or trimming here.
        /// </summary>
        [Export("equivalentURLs")]
        public string EquivalentURLs
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.EquivalentURLs !=  null ? _SpiceworksConnection.EquivalentURLs : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.EquivalentURLs != value)
                {
                    WillChangeValue("equivalentURLs");
                    _SpiceworksConnection.EquivalentURLs = value;
                    DidChangeValue("equivalentURLs");
                    OnPropertyChanged("EquivalentURLs");
                }
            }
        }

        /// <summary>
        /// Bool key "force32Bit". The key contains digits, and the switch label must match it
        /// character for character.
        /// </summary>
        [Export("force32Bit")]
        public bool Force32Bit
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.Force32Bit;
            }
            set
            {
                if (_SpiceworksConnection.Force32Bit != value)
                {
                    WillChangeValue("force32Bit");
                    _SpiceworksConnection.Force32Bit = value;
                    DidChangeValue("force32Bit");
                    OnPropertyChanged("Force32Bit");
                }
            }
        }

        /// <summary>
        /// Bool key "forceHttps". The stored flag changes only when the incoming value differs.
        /// </summary>
        [Export("forceHttps")]
        public bool ForceHttps
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ForceHttps;
            }
            set
            {
                if (_SpiceworksConnection.ForceHttps != value)
                {
                    WillChangeValue("forceHttps");
                    _SpiceworksConnection.ForceHttps = value;
                    DidChangeValue("forceHttps");
                    OnPropertyChanged("ForceHttps");
                }
            }
        }

        /// <summary>
        /// String key "formId". Example: stored "login", set "login", the guard sees equal contents
        /// and nothing fires.
        /// </summary>
        [Export("formId")]
        public string FormId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.FormId !=  null ? _SpiceworksConnection.FormId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.FormId != value)
                {
                    WillChangeValue("formId");
                    _SpiceworksConnection.FormId = value;
                    DidChangeValue("formId");
                    OnPropertyChanged("FormId");
                }
            }
        }

        /// <summary>
        /// Int key "groupId". It is independent of groupName; setting one does not touch or notify
        /// the other.
        /// </summary>
        [Export("groupId")]
        public int GroupId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.GroupId;
            }
            set
            {
                if (_SpiceworksConnection.GroupId != value)
                {
                    WillChangeValue("groupId");
                    _SpiceworksConnection.GroupId = value;
                    DidChangeValue("groupId");
                    OnPropertyChanged("GroupId");
                }
            }
        }

        /// <summary>
        /// String key "groupName", returned as "" when the connection's value is null.
        /// </summary>
        [Export("groupName")]
        public string GroupName
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.GroupName !=  null ? _SpiceworksConnection.GroupName : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.GroupName != value)
                {
                    WillChangeValue("groupName");
                    _SpiceworksConnection.GroupName = value;
                    DidChangeValue("groupName");
                    OnPropertyChanged("GroupName");
                }
            }
        }

        /// <summary>
        /// String key "host". The text is forwarded unparsed, so any string, including "", is
        /// accepted and stored.
        /// </summary>
        [Export("host")]
        public string Host
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.Host !=  null ? _SpiceworksConnection.Host : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.Host != value)
                {
                    WillChangeValue("host");
                    _SpiceworksConnection.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }

        /// <summary>
        /// Bool key "ignoreCertificateAuthentication". It is distinct from ignoreCertificateErrors
        /// below, and each has its own notifications.
        /// </summary>
        [Export("ignoreCertificateAuthentication")]
        public bool IgnoreCertificateAuthentication
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.IgnoreCertificateAuthentication;
            }
            set
            {
                if (_SpiceworksConnection.IgnoreCertificateAuthentication != value)
                {
                    WillChangeValue("ignoreCertificateAuthentication");
                    _SpiceworksConnection.IgnoreCertificateAuthentication = value;
                    DidChangeValue("ignoreCertificateAuthentication");
                    OnPropertyChanged("IgnoreCertificateAuthentication");
                }
            }
        }

        /// <summary>
        /// Bool key "ignoreCertificateErrors". It has the usual false default when no connection is
        /// held.
        /// </summary>
        [Export("ignoreCertificateErrors")]
        public bool IgnoreCertificateErrors
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.IgnoreCertificateErrors;
            }
            set
            {
                if (_SpiceworksConnection.IgnoreCertificateErrors != value)
                {
                    WillChangeValue("ignoreCertificateErrors");
                    _SpiceworksConnection.IgnoreCertificateErrors = value;
                    DidChangeValue("ignoreCertificateErrors");
                    OnPropertyChanged("IgnoreCertificateErrors");
                }
            }
        }

        /// <summary>
        /// String key "languageCode". The model does not check the format of the code.
        /// </summary>
        [Export("languageCode")]
        public string LanguageCode
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.LanguageCode !=  null ? _SpiceworksConnection.LanguageCode : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.LanguageCode != value)
                {
                    WillChangeValue("languageCode");
                    _SpiceworksConnection.LanguageCode = value;
                    DidChangeValue("languageCode");
                    OnPropertyChanged("LanguageCode");
                }
            }
        }

        /// <summary>
        /// String key "mobileDomainControlId", the mobile counterpart of domainControlId. The two
        /// are stored and notified separately.
        /// </summary>
        [Export("mobileDomainControlId")]
        public string MobileDomainControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobileDomainControlId !=  null ? _SpiceworksConnection.MobileDomainControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobileDomainControlId != value)
                {
                    WillChangeValue("mobileDomainControlId");
                    _SpiceworksConnection.MobileDomainControlId = value;
                    DidChangeValue("mobileDomainControlId");
                    OnPropertyChanged("MobileDomainControlId");
                }
            }
        }

        /// <summary>
        /// String key "mobileFormId". It is separate from formId, so each needs its own binding.
        /// </summary>
        [Export("mobileFormId")]
        public string MobileFormId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobileFormId !=  null ? _SpiceworksConnection.MobileFormId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobileFormId != value)
                {
                    WillChangeValue("mobileFormId");
                    _SpiceworksConnection.MobileFormId = value;
                    DidChangeValue("mobileFormId");
                    OnPropertyChanged("MobileFormId");
                }
            }
        }

        /// <summary>
        /// String key "mobileOTPControlId". Inside the word the key keeps "OTP" in capitals; only
        /// the initial "m" is lower case.
        /// </summary>
        [Export("mobileOTPControlId")]
        public string MobileOTPControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobileOTPControlId !=  null ? _SpiceworksConnection.MobileOTPControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobileOTPControlId != value)
                {
                    WillChangeValue("mobileOTPControlId");
                    _SpiceworksConnection.MobileOTPControlId = value;
                    DidChangeValue("mobileOTPControlId");
                    OnPropertyChanged("MobileOTPControlId");
                }
            }
        }

        /// <summary>
        /// String key "mobilePasswordControlId", with the standard string getter and change-guarded
        /// setter.
        /// </summary>
        [Export("mobilePasswordControlId")]
        public string MobilePasswordControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobilePasswordControlId !=  null ? _SpiceworksConnection.MobilePasswordControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobilePasswordControlId != value)
                {
                    WillChangeValue("mobilePasswordControlId");
                    _SpiceworksConnection.MobilePasswordControlId = value;
                    DidChangeValue("mobilePasswordControlId");
                    OnPropertyChanged("MobilePasswordControlId");
                }
            }
        }

        /// <summary>
        /// String key "mobileSubmitControlId". A null field reads as "".
        /// </summary>
        [Export("mobileSubmitControlId")]
        public string MobileSubmitControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobileSubmitControlId !=  null ? _SpiceworksConnection.MobileSubmitControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobileSubmitControlId != value)
                {
                    WillChangeValue("mobileSubmitControlId");
                    _SpiceworksConnection.MobileSubmitControlId = value;
                    DidChangeValue("mobileSubmitControlId");
                    OnPropertyChanged("MobileSubmitControlId");
                }
            }
        }

        /// <summary>
        /// String key "mobileUserNameControlId". The key spells "UserName" with a capital N,
        /// matching the C# name.
        /// </summary>
        [Export("mobileUserNameControlId")]
        public string MobileUserNameControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.MobileUserNameControlId !=  null ? _SpiceworksConnection.MobileUserNameControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.MobileUserNameControlId != value)
                {
                    WillChangeValue("mobileUserNameControlId");
                    _SpiceworksConnection.MobileUserNameControlId = value;
                    DidChangeValue("mobileUserNameControlId");
                    OnPropertyChanged("MobileUserNameControlId");
                }
            }
        }

        /// <summary>
        /// Bool key "noMerge", with the standard guarded bool pattern.
        /// </summary>
        [Export("noMerge")]
        public bool NoMerge
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.NoMerge;
            }
            set
            {
                if (_SpiceworksConnection.NoMerge != value)
                {
                    WillChangeValue("noMerge");
                    _SpiceworksConnection.NoMerge = value;
                    DidChangeValue("noMerge");
                    OnPropertyChanged("NoMerge");
                }
            }
        }

        /// <summary>
        /// Bool key "onlySendPasswordInPasswordField". This is the longest bool key, and the switch
        /// label above must match it exactly.
        /// </summary>
        [Export("onlySendPasswordInPasswordField")]
        public bool OnlySendPasswordInPasswordField
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.OnlySendPasswordInPasswordField;
            }
            set
            {
                if (_SpiceworksConnection.OnlySendPasswordInPasswordField != value)
                {
                    WillChangeValue("onlySendPasswordInPasswordField");
                    _SpiceworksConnection.OnlySendPasswordInPasswordField = value;
                    DidChangeValue("onlySendPasswordInPasswordField");
                    OnPropertyChanged("OnlySendPasswordInPasswordField");
                }
            }
        }

        /// <summary>
        /// Bool key "openInNewWindow". A change sends the KVO pair before PropertyChanged.
        /// </summary>
        [Export("openInNewWindow")]
        public bool OpenInNewWindow
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.OpenInNewWindow;
            }
            set
            {
                if (_SpiceworksConnection.OpenInNewWindow != value)
                {
                    WillChangeValue("openInNewWindow");
                    _SpiceworksConnection.OpenInNewWindow = value;
                    DidChangeValue("openInNewWindow");
                    OnPropertyChanged("OpenInNewWindow");
                }
            }
        }

        /// <summary>
        /// String key "oTPAccount". The key is the C# name with only its first letter lowered, so
        /// observers must use "oTPAccount", not "otpAccount".
        /// </summary>
        [Export("oTPAccount")]
        public string OTPAccount
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPAccount !=  null ? _SpiceworksConnection.OTPAccount : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPAccount != value)
                {
                    WillChangeValue("oTPAccount");
                    _SpiceworksConnection.OTPAccount = value;
                    DidChangeValue("oTPAccount");
                    OnPropertyChanged("OTPAccount");
                }
            }
        }

        /// <summary>
        /// String key "oTPApplication", which follows the same one-letter lowering rule as
        /// oTPAccount.
        /// </summary>
        [Export("oTPApplication")]
        public string OTPApplication
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPApplication !=  null ? _SpiceworksConnection.OTPApplication : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPApplication != value)
                {
                    WillChangeValue("oTPApplication");
                    _SpiceworksConnection.OTPApplication = value;
                    DidChangeValue("oTPApplication");
                    OnPropertyChanged("OTPApplication");
                }
            }
        }

        /// <summary>
        /// String key "oTPControlId". It is separate from mobileOTPControlId, which has its own
        /// key.
        /// </summary>
        [Export("oTPControlId")]
        public string OTPControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPControlId !=  null ? _SpiceworksConnection.OTPControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPControlId != value)
                {
                    WillChangeValue("oTPControlId");
                    _SpiceworksConnection.OTPControlId = value;
                    DidChangeValue("oTPControlId");
                    OnPropertyChanged("OTPControlId");
                }
            }
        }

        /// <summary>
        /// String key "oTPCredentialId". It is held as a string, not an int, so an empty value
        /// reads back as "" rather than 0.
        /// </summary>
        [Export("oTPCredentialId")]
        public string OTPCredentialId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPCredentialId !=  null ? _SpiceworksConnection.OTPCredentialId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPCredentialId != value)
                {
                    WillChangeValue("oTPCredentialId");
                    _SpiceworksConnection.OTPCredentialId = value;
                    DidChangeValue("oTPCredentialId");
                    OnPropertyChanged("OTPCredentialId");
                }
            }
        }

        /// <summary>
        /// String key "oTPKey". It is stored as written, with the usual null and empty handling on
        /// read.
        /// </summary>
        [Export("oTPKey")]
        public string OTPKey
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPKey !=  null ? _SpiceworksConnection.OTPKey : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPKey != value)
                {
                    WillChangeValue("oTPKey");
                    _SpiceworksConnection.OTPKey = value;
                    DidChangeValue("oTPKey");
                    OnPropertyChanged("OTPKey");
                }
            }
        }

        /// <summary>
        /// String key "oTPPrivateVaultSearchString", using the same guarded string pattern.
        /// </summary>
        [Export("oTPPrivateVaultSearchString")]
        public string OTPPrivateVaultSearchString
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.OTPPrivateVaultSearchString !=  null ? _SpiceworksConnection.OTPPrivateVaultSearchString : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.OTPPrivateVaultSearchString != value)
                {
                    WillChangeValue("oTPPrivateVaultSearchString");
                    _SpiceworksConnection.OTPPrivateVaultSearchString = value;
                    DidChangeValue("oTPPrivateVaultSearchString");
                    OnPropertyChanged("OTPPrivateVaultSearchString");
                }
            }
        }

        /// <summary>
        /// Int key "oTPTimeStep". Example: stored 30, set 60, both notifications fire. Any int,
        /// including 0 or a negative number, passes through unchecked.
        /// </summary>
        [Export("oTPTimeStep")]
        public int OTPTimeStep
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.OTPTimeStep;
            }
            set
            {
                if (_SpiceworksConnection.OTPTimeStep != value)
                {
                    WillChangeValue("oTPTimeStep");
                    _SpiceworksConnection.OTPTimeStep = value;
                    DidChangeValue("oTPTimeStep");
                    OnPropertyChanged("OTPTimeStep");
                }
            }
        }

        /// <summary>
        /// Bool key "overrideDefaultDownloadPath". Toggling it does not notify
        /// "defaultDownloadPath"; the two keys change independently.
        /// </summary>
        [Export("overrideDefaultDownloadPath")]
        public bool OverrideDefaultDownloadPath
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.OverrideDefaultDownloadPath;
            }
            set
            {
                if (_SpiceworksConnection.OverrideDefaultDownloadPath != value)
                {
                    WillChangeValue("overrideDefaultDownloadPath");
                    _SpiceworksConnection.OverrideDefaultDownloadPath = value;
                    DidChangeValue("overrideDefaultDownloadPath");
                    OnPropertyChanged("OverrideDefaultDownloadPath");
                }
            }
        }

        /// <summary>
        /// String key "password". The getter returns the stored text directly, and a null field
        /// reads as "".
        /// </summary>
        [Export("password")]
        public string Password
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.Password !=  null ? _SpiceworksConnection.Password : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.Password != value)
                {
                    WillChangeValue("password");
                    _SpiceworksConnection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// String key "passwordControlId", with the same null-versus-empty getter and
        /// content-compared setter.
        /// </summary>
        [Export("passwordControlId")]
        public string PasswordControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.PasswordControlId !=  null ? _SpiceworksConnection.PasswordControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.PasswordControlId != value)
                {
                    WillChangeValue("passwordControlId");
                    _SpiceworksConnection.PasswordControlId = value;
                    DidChangeValue("passwordControlId");
                    OnPropertyChanged("PasswordControlId");
                }
            }
        }

        /// <summary>
        /// Bool key "privateSession", read as false with no connection.
        /// </summary>
        [Export("privateSession")]
        public bool PrivateSession
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.PrivateSession;
            }
            set
            {
                if (_SpiceworksConnection.PrivateSession != value)
                {
                    WillChangeValue("privateSession");
                    _SpiceworksConnection.PrivateSession = value;
                    DidChangeValue("privateSession");
                    OnPropertyChanged("PrivateSession");
                }
            }
        }

        /// <summary>
        /// Bool key "promptForCredentials". It is independent of proxyPromptForCredentials, which
        /// has its own key.
        /// </summary>
        [Export("promptForCredentials")]
        public bool PromptForCredentials
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.PromptForCredentials;
            }
            set
            {
                if (_SpiceworksConnection.PromptForCredentials != value)
                {
                    WillChangeValue("promptForCredentials");
                    _SpiceworksConnection.PromptForCredentials = value;
                    DidChangeValue("promptForCredentials");
                    OnPropertyChanged("PromptForCredentials");
                }
            }
        }

        /// <summary>
        /// String key "proxyCredentialConnectionGroup", using the standard string handling.
        /// </summary>
        [Export("proxyCredentialConnectionGroup")]
        public string ProxyCredentialConnectionGroup
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyCredentialConnectionGroup !=  null ? _SpiceworksConnection.ProxyCredentialConnectionGroup : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyCredentialConnectionGroup != value)
                {
                    WillChangeValue("proxyCredentialConnectionGroup");
                    _SpiceworksConnection.ProxyCredentialConnectionGroup = value;
                    DidChangeValue("proxyCredentialConnectionGroup");
                    OnPropertyChanged("ProxyCredentialConnectionGroup");
                }
            }
        }

        /// <summary>
        /// String key "proxyCredentialConnectionID". It ends in capital "ID", unlike the "Id"
        /// endings elsewhere, so observers must match that case exactly.
        /// </summary>
        [Export("proxyCredentialConnectionID")]
        public string ProxyCredentialConnectionID
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyCredentialConnectionID !=  null ? _SpiceworksConnection.ProxyCredentialConnectionID : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyCredentialConnectionID != value)
                {
                    WillChangeValue("proxyCredentialConnectionID");
                    _SpiceworksConnection.ProxyCredentialConnectionID = value;
                    DidChangeValue("proxyCredentialConnectionID");
                    OnPropertyChanged("ProxyCredentialConnectionID");
                }
            }
        }

        /// <summary>
        /// String key "proxyCredentialDynamicDescription". It is stored and notified independently
        /// of proxyCredentialDynamicValue.
        /// </summary>
        [Export("proxyCredentialDynamicDescription")]
        public string ProxyCredentialDynamicDescription
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyCredentialDynamicDescription !=  null ? _SpiceworksConnection.ProxyCredentialDynamicDescription : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyCredentialDynamicDescription != value)
                {
                    WillChangeValue("proxyCredentialDynamicDescription");
                    _SpiceworksConnection.ProxyCredentialDynamicDescription = value;
                    DidChangeValue("proxyCredentialDynamicDescription");
                    OnPropertyChanged("ProxyCredentialDynamicDescription");
                }
            }
        }

        /// <summary>
        /// String key "proxyCredentialDynamicValue", with "" returned for a null stored value.
        /// </summary>
        [Export("proxyCredentialDynamicValue")]
        public string ProxyCredentialDynamicValue
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyCredentialDynamicValue !=  null ? _SpiceworksConnection.ProxyCredentialDynamicValue : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyCredentialDynamicValue != value)
                {
                    WillChangeValue("proxyCredentialDynamicValue");
                    _SpiceworksConnection.ProxyCredentialDynamicValue = value;
                    DidChangeValue("proxyCredentialDynamicValue");
                    OnPropertyChanged("ProxyCredentialDynamicValue");
                }
            }
        }

        /// <summary>
        /// String key "proxyDomain". It is separate from "domain", and a change to one leaves the
        /// other's observers silent.
        /// </summary>
        [Export("proxyDomain")]
        public string ProxyDomain
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyDomain !=  null ? _SpiceworksConnection.ProxyDomain : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyDomain != value)
                {
                    WillChangeValue("proxyDomain");
                    _SpiceworksConnection.ProxyDomain = value;
                    DidChangeValue("proxyDomain");
                    OnPropertyChanged("ProxyDomain");
                }
            }
        }

        /// <summary>
        /// Bool key "proxyEnabled". The other proxy keys are stored whatever this flag holds; the
        /// model applies no dependency between them.
        /// </summary>
        [Export("proxyEnabled")]
        public bool ProxyEnabled
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ProxyEnabled;
            }
            set
            {
                if (_SpiceworksConnection.ProxyEnabled != value)
                {
                    WillChangeValue("proxyEnabled");
                    _SpiceworksConnection.ProxyEnabled = value;
                    DidChangeValue("proxyEnabled");
                    OnPropertyChanged("ProxyEnabled");
                }
            }
        }

        /// <summary>
        /// String key "proxyExcludedList". It is kept as one string; no splitting happens in this
        /// class.
        /// </summary>
        [Export("proxyExcludedList")]
        public string ProxyExcludedList
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyExcludedList !=  null ? _SpiceworksConnection.ProxyExcludedList : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyExcludedList != value)
                {
                    WillChangeValue("proxyExcludedList");
                    _SpiceworksConnection.ProxyExcludedList = value;
                    DidChangeValue("proxyExcludedList");
                    OnPropertyChanged("ProxyExcludedList");
                }
            }
        }

        /// <summary>
        /// String key "proxyPassword", which follows the same rules as "password".
        /// </summary>
        [Export("proxyPassword")]
        public string ProxyPassword
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyPassword !=  null ? _SpiceworksConnection.ProxyPassword : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyPassword != value)
                {
                    WillChangeValue("proxyPassword");
                    _SpiceworksConnection.ProxyPassword = value;
                    DidChangeValue("proxyPassword");
                    OnPropertyChanged("ProxyPassword");
                }
            }
        }

        /// <summary>
        /// Int key "proxyPort". No range check is applied here, so values outside 0 to 65535 are
        /// stored as given.
        /// </summary>
        [Export("proxyPort")]
        public int ProxyPort
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.ProxyPort;
            }
            set
            {
                if (_SpiceworksConnection.ProxyPort != value)
                {
                    WillChangeValue("proxyPort");
                    _SpiceworksConnection.ProxyPort = value;
                    DidChangeValue("proxyPort");
                    OnPropertyChanged("ProxyPort");
                }
            }
        }

        /// <summary>
        /// Bool key "proxyPromptForCredentials", with the standard bool handling.
        /// </summary>
        [Export("proxyPromptForCredentials")]
        public bool ProxyPromptForCredentials
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ProxyPromptForCredentials;
            }
            set
            {
                if (_SpiceworksConnection.ProxyPromptForCredentials != value)
                {
                    WillChangeValue("proxyPromptForCredentials");
                    _SpiceworksConnection.ProxyPromptForCredentials = value;
                    DidChangeValue("proxyPromptForCredentials");
                    OnPropertyChanged("ProxyPromptForCredentials");
                }
            }
        }

        /// <summary>
        /// String key "proxyUrl". It is stored unparsed, with "" returned for a null field.
        /// </summary>
        [Export("proxyUrl")]
        public string ProxyUrl
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyUrl !=  null ? _SpiceworksConnection.ProxyUrl : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyUrl != value)
                {
                    WillChangeValue("proxyUrl");
                    _SpiceworksConnection.ProxyUrl = value;
                    DidChangeValue("proxyUrl");
                    OnPropertyChanged("ProxyUrl");
                }
            }
        }

        /// <summary>
        /// String key "proxyUsername". Note the lower-case "n" here, unlike "userName" below; the
        /// key and the PropertyChanged name both follow this spelling.
        /// </summary>
        [Export("proxyUsername")]
        public string ProxyUsername
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.ProxyUsername !=  null ? _SpiceworksConnection.ProxyUsername : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.ProxyUsername != value)
                {
                    WillChangeValue("proxyUsername");
                    _SpiceworksConnection.ProxyUsername = value;
                    DidChangeValue("proxyUsername");
                    OnPropertyChanged("ProxyUsername");
                }
            }
        }

        /// <summary>
        /// String key "regularExpression". It is not compiled or validated here, so an invalid
        /// pattern is stored as is.
        /// </summary>
        [Export("regularExpression")]
        public string RegularExpression
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.RegularExpression !=  null ? _SpiceworksConnection.RegularExpression : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.RegularExpression != value)
                {
                    WillChangeValue("regularExpression");
                    _SpiceworksConnection.RegularExpression = value;
                    DidChangeValue("regularExpression");
                    OnPropertyChanged("RegularExpression");
                }
            }
        }

        /// <summary>
        /// Int key "resubmitTimeout", read as 0 without a connection and forwarded unchanged.
        /// </summary>
        [Export("resubmitTimeout")]
        public int ResubmitTimeout
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.ResubmitTimeout;
            }
            set
            {
                if (_SpiceworksConnection.ResubmitTimeout != value)
                {
                    WillChangeValue("resubmitTimeout");
                    _SpiceworksConnection.ResubmitTimeout = value;
                    DidChangeValue("resubmitTimeout");
                    OnPropertyChanged("ResubmitTimeout");
                }
            }
        }

        /// <summary>
        /// String key "safeOTPKey". It is stored separately from "oTPKey"; this class keeps no link
        /// between the two.
        /// </summary>
        [Export("safeOTPKey")]
        public string SafeOTPKey
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.SafeOTPKey !=  null ? _SpiceworksConnection.SafeOTPKey : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.SafeOTPKey != value)
                {
                    WillChangeValue("safeOTPKey");
                    _SpiceworksConnection.SafeOTPKey = value;
                    DidChangeValue("safeOTPKey");
                    OnPropertyChanged("SafeOTPKey");
                }
            }
        }

        /// <summary>
        /// String key "safePassword". It is independent of "password" here, so writing one fires
        /// nothing for the other.
        /// </summary>
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.SafePassword !=  null ? _SpiceworksConnection.SafePassword : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    _SpiceworksConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        /// <summary>
        /// String key "safeProxyPassword", using the same independent string pattern.
        /// </summary>
        [Export("safeProxyPassword")]
        public string SafeProxyPassword
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.SafeProxyPassword !=  null ? _SpiceworksConnection.SafeProxyPassword : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.SafeProxyPassword != value)
                {
                    WillChangeValue("safeProxyPassword");
                    _SpiceworksConnection.SafeProxyPassword = value;
                    DidChangeValue("safeProxyPassword");
                    OnPropertyChanged("SafeProxyPassword");
                }
            }
        }

        /// <summary>
        /// Bool key "scriptErrorsSuppressed". A real change raises "scriptErrorsSuppressed" to KVO
        /// and "ScriptErrorsSuppressed" to .NET.
        /// </summary>
        [Export("scriptErrorsSuppressed")]
        public bool ScriptErrorsSuppressed
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ScriptErrorsSuppressed;
            }
            set
            {
                if (_SpiceworksConnection.ScriptErrorsSuppressed != value)
                {
                    WillChangeValue("scriptErrorsSuppressed");
                    _SpiceworksConnection.ScriptErrorsSuppressed = value;
                    DidChangeValue("scriptErrorsSuppressed");
                    OnPropertyChanged("ScriptErrorsSuppressed");
                }
            }
        }

        /// <summary>
        /// Bool key "showFavicon", with the standard guarded getter and setter.
        /// </summary>
        [Export("showFavicon")]
        public bool ShowFavicon
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ShowFavicon;
            }
            set
            {
                if (_SpiceworksConnection.ShowFavicon != value)
                {
                    WillChangeValue("showFavicon");
                    _SpiceworksConnection.ShowFavicon = value;
                    DidChangeValue("showFavicon");
                    OnPropertyChanged("ShowFavicon");
                }
            }
        }

        /// <summary>
        /// Bool key "showToolbar", read as false without a connection.
        /// </summary>
        [Export("showToolbar")]
        public bool ShowToolbar
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ShowToolbar;
            }
            set
            {
                if (_SpiceworksConnection.ShowToolbar != value)
                {
                    WillChangeValue("showToolbar");
                    _SpiceworksConnection.ShowToolbar = value;
                    DidChangeValue("showToolbar");
                    OnPropertyChanged("ShowToolbar");
                }
            }
        }

        /// <summary>
        /// Bool key "showUrl". The key spells "Url", not "URL" as in equivalentURLs.
        /// </summary>
        [Export("showUrl")]
        public bool ShowUrl
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.ShowUrl;
            }
            set
            {
                if (_SpiceworksConnection.ShowUrl != value)
                {
                    WillChangeValue("showUrl");
                    _SpiceworksConnection.ShowUrl = value;
                    DidChangeValue("showUrl");
                    OnPropertyChanged("ShowUrl");
                }
            }
        }

        /// <summary>
        /// Bool key "skipCredentialConfirmationBasicAuth". It is stored independently of
        /// useBasicAuthentication.
        /// </summary>
        [Export("skipCredentialConfirmationBasicAuth")]
        public bool SkipCredentialConfirmationBasicAuth
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.SkipCredentialConfirmationBasicAuth;
            }
            set
            {
                if (_SpiceworksConnection.SkipCredentialConfirmationBasicAuth != value)
                {
                    WillChangeValue("skipCredentialConfirmationBasicAuth");
                    _SpiceworksConnection.SkipCredentialConfirmationBasicAuth = value;
                    DidChangeValue("skipCredentialConfirmationBasicAuth");
                    OnPropertyChanged("SkipCredentialConfirmationBasicAuth");
                }
            }
        }

        /// <summary>
        /// String key "submitControlId". It is separate from mobileSubmitControlId.
        /// </summary>
        [Export("submitControlId")]
        public string SubmitControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.SubmitControlId !=  null ? _SpiceworksConnection.SubmitControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.SubmitControlId != value)
                {
                    WillChangeValue("submitControlId");
                    _SpiceworksConnection.SubmitControlId = value;
                    DidChangeValue("submitControlId");
                    OnPropertyChanged("SubmitControlId");
                }
            }
        }

        /// <summary>
        /// Bool key "submitWithoutUserName", written only when the value differs.
        /// </summary>
        [Export("submitWithoutUserName")]
        public bool SubmitWithoutUserName
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.SubmitWithoutUserName;
            }
            set
            {
                if (_SpiceworksConnection.SubmitWithoutUserName != value)
                {
                    WillChangeValue("submitWithoutUserName");
                    _SpiceworksConnection.SubmitWithoutUserName = value;
                    DidChangeValue("submitWithoutUserName");
                    OnPropertyChanged("SubmitWithoutUserName");
                }
            }
        }

        /// <summary>
        /// Bool key "urlEncodeBasicAuthentication", with the usual notifications on change.
        /// </summary>
        [Export("urlEncodeBasicAuthentication")]
        public bool UrlEncodeBasicAuthentication
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.UrlEncodeBasicAuthentication;
            }
            set
            {
                if (_SpiceworksConnection.UrlEncodeBasicAuthentication != value)
                {
                    WillChangeValue("urlEncodeBasicAuthentication");
                    _SpiceworksConnection.UrlEncodeBasicAuthentication = value;
                    DidChangeValue("urlEncodeBasicAuthentication");
                    OnPropertyChanged("UrlEncodeBasicAuthentication");
                }
            }
        }

        /// <summary>
        /// Bool key "useBasicAuthentication", using the standard bool pattern.
        /// </summary>
        [Export("useBasicAuthentication")]
        public bool UseBasicAuthentication
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.UseBasicAuthentication;
            }
            set
            {
                if (_SpiceworksConnection.UseBasicAuthentication != value)
                {
                    WillChangeValue("useBasicAuthentication");
                    _SpiceworksConnection.UseBasicAuthentication = value;
                    DidChangeValue("useBasicAuthentication");
                    OnPropertyChanged("UseBasicAuthentication");
                }
            }
        }

        /// <summary>
        /// Bool key "useRegularExpression". The regularExpression text is kept whether this is true
        /// or false.
        /// </summary>
        [Export("useRegularExpression")]
        public bool UseRegularExpression
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return false;
                return _SpiceworksConnection.UseRegularExpression;
            }
            set
            {
                if (_SpiceworksConnection.UseRegularExpression != value)
                {
                    WillChangeValue("useRegularExpression");
                    _SpiceworksConnection.UseRegularExpression = value;
                    DidChangeValue("useRegularExpression");
                    OnPropertyChanged("UseRegularExpression");
                }
            }
        }

        /// <summary>
        /// String key "userName" with a capital N. Example: field null reads "", and writing
        /// "admin" then fires "userName" and "UserName".
        /// </summary>
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.UserName !=  null ? _SpiceworksConnection.UserName : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    _SpiceworksConnection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// String key "userNameControlId", which follows the same string rules.
        /// </summary>
        [Export("userNameControlId")]
        public string UserNameControlId
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return null;
                return _SpiceworksConnection.UserNameControlId !=  null ? _SpiceworksConnection.UserNameControlId : string.Empty;
            }
            set
            {
                if (_SpiceworksConnection.UserNameControlId != value)
                {
                    WillChangeValue("userNameControlId");
                    _SpiceworksConnection.UserNameControlId = value;
                    DidChangeValue("userNameControlId");
                    OnPropertyChanged("UserNameControlId");
                }
            }
        }

        /// <summary>
        /// Int key "zoomFactor", the last manually notified key. Its getter defaults to 0.
        /// </summary>
        [Export("zoomFactor")]
        public int ZoomFactor
        {
            get
            {
                if (_SpiceworksConnection == null)
                    return 0;
                return _SpiceworksConnection.ZoomFactor;
            }
            set
            {
                // Example: stored 100, set 125, the guard passes and all three notifications fire.
                // Setting 125 again leaves everything untouched.
                if (_SpiceworksConnection.ZoomFactor != value)
                {
                    WillChangeValue("zoomFactor");
                    _SpiceworksConnection.ZoomFactor = value;
                    DidChangeValue("zoomFactor");
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }

		#endregion

		/// <summary>
		/// The single backing connection that every exported property reads and writes. It is set
		/// once by a constructor and never reassigned in this class.
		/// </summary>
		private SpiceworksConnection _SpiceworksConnection;
	}
}
