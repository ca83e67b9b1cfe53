/*
 * Wraps a WebConnection business object as an NSObject so Cocoa bindings can read and edit its
 * settings by key, and managed code can listen through PropertyChanged. Each exported property
 * forwards to the wrapped connection. Getters fall back to false, 0, null or an empty string. Each
 * plain setter skips equal values, brackets the write with WillChangeValue and DidChangeValue, and
 * then raises PropertyChanged. AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic
 * notifications for those keys so each change is reported once, and
 * KeyPathsForValuesAffectingValueForKey makes the derived authentication flags follow
 * authenticationMode. The authentication mode and the page profile are chosen through
 * EnumValueModel entries taken from NSArrays built on first use, and the profile choice stays on
 * this model rather than on the connection.
 */
using System;
using AppKit;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Foundation;
using System.Linq;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

// Unused usings are being used inside the .tt template, DO NOT REMOVE!
// .tt Attributes : Parameter1=UseNSType

namespace Client.Scaffolds
{
    // Class Header
    public class WebConnectionModel : NSObject
    {
        /// <summary>
        /// Every setter reports a change on two channels: Cocoa key-value observing for bound
        /// views, then this event for managed listeners. The event carries the C# property name,
        /// while KVO uses the lower-camel Export key, for example OTPKey versus "oTPKey".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Getters tolerate a null connection and return defaults. The setters, AuthenticationMode,
        /// UseFormAuthentication and AuthenticationModeIsSelected dereference it without a check,
        /// so they require a non-null connection.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Business.WebConnection _WebConnection;

        // Constructor
        public WebConnectionModel(IntPtr handle) : base(handle)
        {
                // The Xamarin.Mac runtime uses this constructor to wrap an existing native
                // instance. A fresh WebConnection is created so the setters have an object to
                // write into.
                _WebConnection = new Daldevel.RemoteDesktopManager.Business.WebConnection();
        }

        /// <summary>
        /// Setters write through to the connection passed in. A null argument is accepted here:
        /// getters then return false, 0 or null, and any setter throws NullReferenceException.
        /// </summary>
        public WebConnectionModel(Daldevel.RemoteDesktopManager.Business.WebConnection webConnection)
        {
                // The reference is kept as it is, so the caller and this model share one
                // connection object. An edit made through either one is visible to the other, but
                // only edits made through this model's setters are announced to observers.
                _WebConnection = webConnection;
        }


        /// <summary>
        /// Within this class it is called only from the plain property setters, after
        /// DidChangeValue, with a name produced by nameof. The AuthenticationMode and Profile
        /// setters do not call it, so their changes reach KVO observers only.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // With no subscriber the event is null and nothing is raised. KVO observers have
            // already been notified by this point.
            if (PropertyChanged != null)
            {
                // Handlers run synchronously on the calling thread, in subscription order, before
                // the setter returns. By then the new value is already stored and KVO has been
                // told, so a handler that throws does not undo the change.
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        // Strongly Typed Property
        // NSType = AlwaysLaunchOnProtocolRequest:NSNumber,False,False,False,NSNumber
        [Export("alwaysLaunchOnProtocolRequest")]
        public bool AlwaysLaunchOnProtocolRequest { 
            get
            { 
                // A missing connection reads as false. The setter below has no such guard.
                if (_WebConnection == null)
                    return default(bool);
                
                // The value is read from the connection on every access. A value changed directly
                // on the connection therefore shows up on the next read, even though nothing
                // announced it.
                return _WebConnection.AlwaysLaunchOnProtocolRequest;
            }
            set
            {
                // An equal value returns without any notification, so a view writing back the
                // current value produces no change reports. Inside the block the order matters.
                // WillChangeValue comes before the write so Cocoa can capture the old value,
                // DidChangeValue comes after it, and PropertyChanged is raised last. Every setter
                // in this class follows this pattern.
                if(_WebConnection.AlwaysLaunchOnProtocolRequest != value)
                {
                    // The key must equal the Export name exactly. Automatic notification is off
                    // for it, so a different string would announce some other key and observers of
                    // this one would hear nothing.
                    WillChangeValue("alwaysLaunchOnProtocolRequest");
                    // Between the two KVO calls the new value is already on the connection. An
                    // observer that asks for the new value after DidChangeValue gets it through
                    // the getter above.
                    _WebConnection.AlwaysLaunchOnProtocolRequest = value;
                    DidChangeValue("alwaysLaunchOnProtocolRequest");
                    // The event name starts with an upper-case A, while the KVO key above starts
                    // with a lower-case a. A managed listener filtering by name has to use the C#
                    // spelling.
                    OnPropertyChanged(nameof(AlwaysLaunchOnProtocolRequest));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = AutoFillDelay:NSNumber,False,False,False,NSNumber
        [Export("autoFillDelay")]
        public int AutoFillDelay { 
            get
            { 
                // Integer getters read 0 when there is no connection.
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored delay of 500 is returned as 500. This model does no unit
                // conversion or clamping on the way out.
                return _WebConnection.AutoFillDelay;
            }
            set
            {
                // There is no range check here. Any int, including 0 or a negative number, is
                // stored as given and reported as a change.
                if(_WebConnection.AutoFillDelay != value)
                {
                    WillChangeValue("autoFillDelay");
                    // Trace: with 0 stored and 0 written, the block is skipped and nothing is
                    // announced. With 0 stored and 250 written, autoFillDelay is announced, 250 is
                    // stored, and PropertyChanged is raised with "AutoFillDelay".
                    _WebConnection.AutoFillDelay = value;
                    DidChangeValue("autoFillDelay");
                    OnPropertyChanged(nameof(AutoFillDelay));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = AutoFillLogin:NSNumber,False,False,False,NSNumber
        [Export("autoFillLogin")]
        public bool AutoFillLogin { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not link this flag to AutoSubmit or to the delay settings, so
                // each bound checkbox changes only its own value.
                return _WebConnection.AutoFillLogin;
            }
            set
            {
                // Writing true over false passes this test once. A second write of true is a no-op
                // and sends no notifications.
                if(_WebConnection.AutoFillLogin != value)
                {
                    WillChangeValue("autoFillLogin");
                    _WebConnection.AutoFillLogin = value;
                    DidChangeValue("autoFillLogin");
                    OnPropertyChanged(nameof(AutoFillLogin));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = AutomaticRefresh:NSNumber,False,False,False,NSNumber
        [Export("automaticRefresh")]
        public bool AutomaticRefresh { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not couple the flag to AutomaticRefreshTime. Turning it on
                // leaves the stored time as it was and sends no report for that key.
                return _WebConnection.AutomaticRefresh;
            }
            set
            {
                if(_WebConnection.AutomaticRefresh != value)
                {
                    WillChangeValue("automaticRefresh");
                    _WebConnection.AutomaticRefresh = value;
                    DidChangeValue("automaticRefresh");
                    OnPropertyChanged(nameof(AutomaticRefresh));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = AutomaticRefreshTime:NSNumber,False,False,False,NSNumber
        [Export("automaticRefreshTime")]
        public int AutomaticRefreshTime { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                return _WebConnection.AutomaticRefreshTime;
            }
            set
            {
                if(_WebConnection.AutomaticRefreshTime != value)
                {
                    WillChangeValue("automaticRefreshTime");
                    // Any int is accepted. For example, writing -1 over a stored 30 produces a
                    // full change report and stores -1.
                    _WebConnection.AutomaticRefreshTime = value;
                    DidChangeValue("automaticRefreshTime");
                    OnPropertyChanged(nameof(AutomaticRefreshTime));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = AutoSubmit:NSNumber,False,False,False,NSNumber
        [Export("autoSubmit")]
        public bool AutoSubmit { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // With no connection this reads false, even though the setter below would throw in
                // that state.
                return _WebConnection.AutoSubmit;
            }
            set
            {
                if(_WebConnection.AutoSubmit != value)
                {
                    WillChangeValue("autoSubmit");
                    // "autoSubmit" must also appear in the AutomaticallyNotifiesObserversForKey
                    // switch. Without it Cocoa would add its own report around these manual calls,
                    // and observers would hear of each change twice.
                    _WebConnection.AutoSubmit = value;
                    DidChangeValue("autoSubmit");
                    OnPropertyChanged(nameof(AutoSubmit));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = CanAutoFill:NSNumber,False,True,False,NSNumber
        [Export("canAutoFill")]
        public bool CanAutoFill { 
            // This property is read-only and not in the manual-notification switch. Nothing in
            // this class announces a change to it, so a bound view shows a new value only when it
            // reads the property again.
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // No key path dependency is declared for canAutoFill in
                // KeyPathsForValuesAffectingValueForKey. Changing other properties through this
                // model therefore does not prompt its observers to read it again.
                return _WebConnection.CanAutoFill;
            }
        }
            
        // Strongly Typed Property
        // NSType = ClearCache:NSNumber,False,False,False,NSNumber
        [Export("clearCache")]
        public bool ClearCache { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // The flag is returned exactly as the connection holds it. This model does nothing
                // when the flag is set, beyond storing it and sending the reports.
                return _WebConnection.ClearCache;
            }
            set
            {
                if(_WebConnection.ClearCache != value)
                {
                    WillChangeValue("clearCache");
                    // Storing true only records the setting. No cache operation is started from
                    // this class.
                    _WebConnection.ClearCache = value;
                    DidChangeValue("clearCache");
                    OnPropertyChanged(nameof(ClearCache));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = CustomJavaScript:NSString,False,False,False,String
        [Export("customJavaScript")]
        public string CustomJavaScript { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // A null stored string reads as string.Empty, so bound text fields receive ""
                // rather than nil. A missing connection still returns null, one line above.
                if (_WebConnection.CustomJavaScript == null)
                    return string.Empty;
                
                // A multi-line script is returned exactly as stored, with no trimming, escaping or
                // validation.
                return _WebConnection.CustomJavaScript;
            }
            set
            {
                // The comparison is made against the raw stored value, not the getter's result.
                // With a stored null, setting "" counts as a change: observers are notified and ""
                // is stored, even though the getter returned "" both before and after. Setting
                // null over null does nothing. String != compares content, so writing an equal
                // string is not a change.
                if(_WebConnection.CustomJavaScript != value)
                {
                    WillChangeValue("customJavaScript");
                    // The string is stored as given. Writing null later makes the getter report ""
                    // while the connection holds null.
                    _WebConnection.CustomJavaScript = value;
                    DidChangeValue("customJavaScript");
                    OnPropertyChanged(nameof(CustomJavaScript));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DefaultDownloadPath:NSString,False,False,False,String
        [Export("defaultDownloadPath")]
        public string DefaultDownloadPath { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // Because of this mapping, a bound text field never receives nil while a
                // connection exists. It only receives nil when the connection itself is missing.
                if (_WebConnection.DefaultDownloadPath == null)
                    return string.Empty;
                
                return _WebConnection.DefaultDownloadPath;
            }
            set
            {
                // This model does not check OverrideDefaultDownloadPath before accepting a path. A
                // path can therefore be stored while that flag is false, and the reverse.
                if(_WebConnection.DefaultDownloadPath != value)
                {
                    WillChangeValue("defaultDownloadPath");
                    _WebConnection.DefaultDownloadPath = value;
                    DidChangeValue("defaultDownloadPath");
                    OnPropertyChanged(nameof(DefaultDownloadPath));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DelayedRefreshTime:NSNumber,False,False,False,NSNumber
        [Export("delayedRefreshTime")]
        public int DelayedRefreshTime { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored 0 and a missing connection both read as 0, so a view cannot
                // tell them apart through this getter.
                return _WebConnection.DelayedRefreshTime;
            }
            set
            {
                if(_WebConnection.DelayedRefreshTime != value)
                {
                    WillChangeValue("delayedRefreshTime");
                    // Negative and zero values are stored without any check, and each distinct
                    // value produces one full change report.
                    _WebConnection.DelayedRefreshTime = value;
                    DidChangeValue("delayedRefreshTime");
                    OnPropertyChanged(nameof(DelayedRefreshTime));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DisableAutoFillOnNewTab:NSNumber,False,False,False,NSNumber
        [Export("disableAutoFillOnNewTab")]
        public bool DisableAutoFillOnNewTab { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is read independently of AutoFillLogin and the other auto-fill flags. Any
                // combination of them can be stored.
                return _WebConnection.DisableAutoFillOnNewTab;
            }
            set
            {
                if(_WebConnection.DisableAutoFillOnNewTab != value)
                {
                    WillChangeValue("disableAutoFillOnNewTab");
                    // The key string and the switch entry must stay spelled identically, including
                    // the capital letters in the middle of the name.
                    _WebConnection.DisableAutoFillOnNewTab = value;
                    DidChangeValue("disableAutoFillOnNewTab");
                    OnPropertyChanged(nameof(DisableAutoFillOnNewTab));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DisableAutoSubmit:NSNumber,False,False,False,NSNumber
        [Export("disableAutoSubmit")]
        public bool DisableAutoSubmit { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not relate this flag to AutoSubmit. Both can be true at once as
                // far as this class is concerned, and each is announced only under its own key.
                return _WebConnection.DisableAutoSubmit;
            }
            set
            {
                if(_WebConnection.DisableAutoSubmit != value)
                {
                    WillChangeValue("disableAutoSubmit");
                    // The write happens only after WillChangeValue has recorded the old value.
                    // Moving it above that call would make observers see the new value as both old
                    // and new.
                    _WebConnection.DisableAutoSubmit = value;
                    DidChangeValue("disableAutoSubmit");
                    OnPropertyChanged(nameof(DisableAutoSubmit));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DisableLoadingMessages:NSNumber,False,False,False,NSNumber
        [Export("disableLoadingMessages")]
        public bool DisableLoadingMessages { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // With no connection this reads false, so a bound checkbox shows unchecked rather
                // than failing.
                return _WebConnection.DisableLoadingMessages;
            }
            set
            {
                if(_WebConnection.DisableLoadingMessages != value)
                {
                    WillChangeValue("disableLoadingMessages");
                    // The flag is stored as given. This class does not act on it.
                    _WebConnection.DisableLoadingMessages = value;
                    DidChangeValue("disableLoadingMessages");
                    OnPropertyChanged(nameof(DisableLoadingMessages));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DisableSameOriginPolicy:NSNumber,False,False,False,NSNumber
        [Export("disableSameOriginPolicy")]
        public bool DisableSameOriginPolicy { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // The flag is returned exactly as the connection holds it. Nothing in this class
                // checks or changes it when it is read.
                return _WebConnection.DisableSameOriginPolicy;
            }
            set
            {
                if(_WebConnection.DisableSameOriginPolicy != value)
                {
                    WillChangeValue("disableSameOriginPolicy");
                    // This setter only records the flag and sends the reports. Any effect of the
                    // setting belongs to whatever later reads the connection.
                    _WebConnection.DisableSameOriginPolicy = value;
                    DidChangeValue("disableSameOriginPolicy");
                    OnPropertyChanged(nameof(DisableSameOriginPolicy));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = Domain:NSString,True,False,False,String
        [Export("domain")]
        public string Domain { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // Example: a connection whose Domain is null reads "", one whose Domain is "corp"
                // reads "corp", and a missing connection reads null.
                if (_WebConnection.Domain == null)
                    return string.Empty;
                
                return _WebConnection.Domain;
            }
            set
            {
                if(_WebConnection.Domain != value)
                {
                    WillChangeValue("domain");
                    // The comparison above is ordinal and case-sensitive, so replacing "corp" with
                    // "CORP" counts as a change and is announced.
                    _WebConnection.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged(nameof(Domain));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = DomainControlId:NSString,False,False,False,String
        [Export("domainControlId")]
        public string DomainControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is a separate value from MobileDomainControlId. Neither is copied into the
                // other by this model.
                if (_WebConnection.DomainControlId == null)
                    return string.Empty;
                
                return _WebConnection.DomainControlId;
            }
            set
            {
                if(_WebConnection.DomainControlId != value)
                {
                    WillChangeValue("domainControlId");
                    // The identifier is stored as raw text. Nothing here checks it against any
                    // page content.
                    _WebConnection.DomainControlId = value;
                    DidChangeValue("domainControlId");
                    OnPropertyChanged(nameof(DomainControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = EnableAutoFillDelay:NSNumber,False,False,False,NSNumber
        [Export("enableAutoFillDelay")]
        public bool EnableAutoFillDelay { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not tie the flag to AutoFillDelay. Turning it off leaves the
                // stored delay in place, and it reads back unchanged.
                return _WebConnection.EnableAutoFillDelay;
            }
            set
            {
                if(_WebConnection.EnableAutoFillDelay != value)
                {
                    WillChangeValue("enableAutoFillDelay");
                    // Each true/false flip yields exactly one WillChangeValue, one DidChangeValue
                    // and one PropertyChanged.
                    _WebConnection.EnableAutoFillDelay = value;
                    DidChangeValue("enableAutoFillDelay");
                    OnPropertyChanged(nameof(EnableAutoFillDelay));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = EnableKeyboardShortcuts:NSNumber,False,False,False,NSNumber
        [Export("enableKeyboardShortcuts")]
        public bool EnableKeyboardShortcuts { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // A missing connection reads false, the same as a connection with the flag off.
                return _WebConnection.EnableKeyboardShortcuts;
            }
            set
            {
                if(_WebConnection.EnableKeyboardShortcuts != value)
                {
                    WillChangeValue("enableKeyboardShortcuts");
                    // The key is a hard-coded string. Renaming the C# property alone changes the
                    // nameof argument below, but not this key or its Export name.
                    _WebConnection.EnableKeyboardShortcuts = value;
                    DidChangeValue("enableKeyboardShortcuts");
                    OnPropertyChanged(nameof(EnableKeyboardShortcuts));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = EnableWebBrowserExtension:NSNumber,False,False,False,NSNumber
        [Export("enableWebBrowserExtension")]
        public bool EnableWebBrowserExtension { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // The value comes straight from the connection with no caching in this model.
                return _WebConnection.EnableWebBrowserExtension;
            }
            set
            {
                if(_WebConnection.EnableWebBrowserExtension != value)
                {
                    WillChangeValue("enableWebBrowserExtension");
                    // The KVO key must stay identical to both the Export attribute and the switch
                    // entry, or observers of "enableWebBrowserExtension" will not hear about
                    // changes.
                    _WebConnection.EnableWebBrowserExtension = value;
                    DidChangeValue("enableWebBrowserExtension");
                    OnPropertyChanged(nameof(EnableWebBrowserExtension));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = EquivalentURLs:NSString,False,False,False,String
        [Export("equivalentURLs")]
        public string EquivalentURLs { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The list is kept as one string. This model does no splitting, trimming or URL
                // validation, so separators and spacing come back exactly as written.
                if (_WebConnection.EquivalentURLs == null)
                    return string.Empty;
                
                return _WebConnection.EquivalentURLs;
            }
            set
            {
                if(_WebConnection.EquivalentURLs != value)
                {
                    WillChangeValue("equivalentURLs");
                    // The whole string is replaced at once. Editing one entry inside it still
                    // reports a change to the whole equivalentURLs key.
                    _WebConnection.EquivalentURLs = value;
                    DidChangeValue("equivalentURLs");
                    OnPropertyChanged(nameof(EquivalentURLs));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = Force32Bit:NSNumber,False,False,False,NSNumber
        [Export("force32Bit")]
        public bool Force32Bit { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is a plain flag read. With no connection it is false.
                return _WebConnection.Force32Bit;
            }
            set
            {
                if(_WebConnection.Force32Bit != value)
                {
                    WillChangeValue("force32Bit");
                    // The flag is stored as given and announced once per actual change.
                    _WebConnection.Force32Bit = value;
                    DidChangeValue("force32Bit");
                    OnPropertyChanged(nameof(Force32Bit));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ForceHttps:NSNumber,False,False,False,NSNumber
        [Export("forceHttps")]
        public bool ForceHttps { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not rewrite any URL when the flag is read. It only returns the
                // stored value.
                return _WebConnection.ForceHttps;
            }
            set
            {
                if(_WebConnection.ForceHttps != value)
                {
                    WillChangeValue("forceHttps");
                    // Storing the flag has no side effect in this class beyond the three
                    // notifications.
                    _WebConnection.ForceHttps = value;
                    DidChangeValue("forceHttps");
                    OnPropertyChanged(nameof(ForceHttps));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = FormId:NSString,False,False,False,String
        [Export("formId")]
        public string FormId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                if (_WebConnection.FormId == null)
                    return string.Empty;
                
                // This is separate from MobileFormId. Each is stored and announced under its own
                // key.
                return _WebConnection.FormId;
            }
            set
            {
                if(_WebConnection.FormId != value)
                {
                    WillChangeValue("formId");
                    // An empty string and null are distinct here. Writing "" over a stored null is
                    // reported as a change.
                    _WebConnection.FormId = value;
                    DidChangeValue("formId");
                    OnPropertyChanged(nameof(FormId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = IgnoreCertificateAuthentication:NSNumber,False,False,False,NSNumber
        [Export("ignoreCertificateAuthentication")]
        public bool IgnoreCertificateAuthentication { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is stored independently of IgnoreCertificateErrors. This class does
                // not link them.
                return _WebConnection.IgnoreCertificateAuthentication;
            }
            set
            {
                if(_WebConnection.IgnoreCertificateAuthentication != value)
                {
                    WillChangeValue("ignoreCertificateAuthentication");
                    // The flag is written as given. This setter makes no other change on the
                    // connection.
                    _WebConnection.IgnoreCertificateAuthentication = value;
                    DidChangeValue("ignoreCertificateAuthentication");
                    OnPropertyChanged(nameof(IgnoreCertificateAuthentication));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = IgnoreCertificateErrors:NSNumber,False,False,False,NSNumber
        [Export("ignoreCertificateErrors")]
        public bool IgnoreCertificateErrors { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is returned exactly as stored. With no connection it reads false.
                return _WebConnection.IgnoreCertificateErrors;
            }
            set
            {
                if(_WebConnection.IgnoreCertificateErrors != value)
                {
                    WillChangeValue("ignoreCertificateErrors");
                    // Each real change produces one announcement under "ignoreCertificateErrors"
                    // and one PropertyChanged under the C# name.
                    _WebConnection.IgnoreCertificateErrors = value;
                    DidChangeValue("ignoreCertificateErrors");
                    OnPropertyChanged(nameof(IgnoreCertificateErrors));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = LanguageCode:NSString,False,False,False,String
        [Export("languageCode")]
        public string LanguageCode { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The code is returned as stored. This model does not normalize case or format.
                if (_WebConnection.LanguageCode == null)
                    return string.Empty;
                
                return _WebConnection.LanguageCode;
            }
            set
            {
                // The comparison is ordinal, so "EN" replacing "en" is treated as a change and
                // announced.
                if(_WebConnection.LanguageCode != value)
                {
                    WillChangeValue("languageCode");
                    _WebConnection.LanguageCode = value;
                    DidChangeValue("languageCode");
                    OnPropertyChanged(nameof(LanguageCode));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobileDomainControlId:NSString,False,False,False,String
        [Export("mobileDomainControlId")]
        public string MobileDomainControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is one of six mobile identifiers. Each one is stored and announced under
                // its own key, with no shared value between them.
                if (_WebConnection.MobileDomainControlId == null)
                    return string.Empty;
                
                return _WebConnection.MobileDomainControlId;
            }
            set
            {
                if(_WebConnection.MobileDomainControlId != value)
                {
                    WillChangeValue("mobileDomainControlId");
                    // The identifier is stored as raw text. No check is made that it is non-empty.
                    _WebConnection.MobileDomainControlId = value;
                    DidChangeValue("mobileDomainControlId");
                    OnPropertyChanged(nameof(MobileDomainControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobileFormId:NSString,False,False,False,String
        [Export("mobileFormId")]
        public string MobileFormId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // With no connection this returns null instead of "". Views bound here can receive
                // nil in that one case.
                if (_WebConnection.MobileFormId == null)
                    return string.Empty;
                
                return _WebConnection.MobileFormId;
            }
            set
            {
                if(_WebConnection.MobileFormId != value)
                {
                    WillChangeValue("mobileFormId");
                    // An equal string makes no announcement, so typing the same value back into a
                    // field is silent.
                    _WebConnection.MobileFormId = value;
                    DidChangeValue("mobileFormId");
                    OnPropertyChanged(nameof(MobileFormId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobileOTPControlId:NSString,False,False,False,String
        [Export("mobileOTPControlId")]
        public string MobileOTPControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is independent of OTPControlId. Each is stored and read separately.
                if (_WebConnection.MobileOTPControlId == null)
                    return string.Empty;
                
                return _WebConnection.MobileOTPControlId;
            }
            set
            {
                if(_WebConnection.MobileOTPControlId != value)
                {
                    WillChangeValue("mobileOTPControlId");
                    // This key keeps the lower-case m with an upper-case OTP in the middle, and
                    // the switch entry uses the same spelling.
                    _WebConnection.MobileOTPControlId = value;
                    DidChangeValue("mobileOTPControlId");
                    OnPropertyChanged(nameof(MobileOTPControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobilePasswordControlId:NSString,False,False,False,String
        [Export("mobilePasswordControlId")]
        public string MobilePasswordControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is independent of PasswordControlId. The two are not kept in step by this
                // model.
                if (_WebConnection.MobilePasswordControlId == null)
                    return string.Empty;
                
                return _WebConnection.MobilePasswordControlId;
            }
            set
            {
                if(_WebConnection.MobilePasswordControlId != value)
                {
                    WillChangeValue("mobilePasswordControlId");
                    // The identifier is written as given. Its stored null turns into "" only on
                    // the read side.
                    _WebConnection.MobilePasswordControlId = value;
                    DidChangeValue("mobilePasswordControlId");
                    OnPropertyChanged(nameof(MobilePasswordControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobileSubmitControlId:NSString,False,False,False,String
        [Export("mobileSubmitControlId")]
        public string MobileSubmitControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from SubmitControlId, with its own key and its own
                // announcements.
                if (_WebConnection.MobileSubmitControlId == null)
                    return string.Empty;
                
                return _WebConnection.MobileSubmitControlId;
            }
            set
            {
                if(_WebConnection.MobileSubmitControlId != value)
                {
                    WillChangeValue("mobileSubmitControlId");
                    // Writing null over "" counts as a change, and afterwards the getter still
                    // shows "".
                    _WebConnection.MobileSubmitControlId = value;
                    DidChangeValue("mobileSubmitControlId");
                    OnPropertyChanged(nameof(MobileSubmitControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = MobileUserNameControlId:NSString,False,False,False,String
        [Export("mobileUserNameControlId")]
        public string MobileUserNameControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from UserNameControlId. Neither value is copied into the other.
                if (_WebConnection.MobileUserNameControlId == null)
                    return string.Empty;
                
                return _WebConnection.MobileUserNameControlId;
            }
            set
            {
                if(_WebConnection.MobileUserNameControlId != value)
                {
                    WillChangeValue("mobileUserNameControlId");
                    // Each actual change produces exactly one KVO pair and one PropertyChanged.
                    _WebConnection.MobileUserNameControlId = value;
                    DidChangeValue("mobileUserNameControlId");
                    OnPropertyChanged(nameof(MobileUserNameControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = NoMerge:NSNumber,False,False,False,NSNumber
        [Export("noMerge")]
        public bool NoMerge { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // With no connection this reads false, the same as an unset flag.
                return _WebConnection.NoMerge;
            }
            set
            {
                if(_WebConnection.NoMerge != value)
                {
                    WillChangeValue("noMerge");
                    // The flag is stored as given. This class has no merge logic of its own.
                    _WebConnection.NoMerge = value;
                    DidChangeValue("noMerge");
                    OnPropertyChanged(nameof(NoMerge));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OnlySendPasswordInPasswordField:NSNumber,False,False,False,NSNumber
        [Export("onlySendPasswordInPasswordField")]
        public bool OnlySendPasswordInPasswordField { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of Password and PasswordControlId.
                return _WebConnection.OnlySendPasswordInPasswordField;
            }
            set
            {
                if(_WebConnection.OnlySendPasswordInPasswordField != value)
                {
                    WillChangeValue("onlySendPasswordInPasswordField");
                    // Storing the flag changes nothing else on the connection from this class.
                    _WebConnection.OnlySendPasswordInPasswordField = value;
                    DidChangeValue("onlySendPasswordInPasswordField");
                    OnPropertyChanged(nameof(OnlySendPasswordInPasswordField));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OpenInNewWindow:NSNumber,False,False,False,NSNumber
        [Export("openInNewWindow")]
        public bool OpenInNewWindow { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is a plain flag read straight from the connection on each access.
                return _WebConnection.OpenInNewWindow;
            }
            set
            {
                if(_WebConnection.OpenInNewWindow != value)
                {
                    WillChangeValue("openInNewWindow");
                    // The window behavior is only recorded here. Nothing in this class opens a
                    // window.
                    _WebConnection.OpenInNewWindow = value;
                    DidChangeValue("openInNewWindow");
                    OnPropertyChanged(nameof(OpenInNewWindow));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPAccount:NSString,False,False,False,String
        [Export("oTPAccount")]
        public string OTPAccount { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is one of several OTP strings, each stored and announced separately.
                // Changing one does not announce the others.
                if (_WebConnection.OTPAccount == null)
                    return string.Empty;
                
                return _WebConnection.OTPAccount;
            }
            set
            {
                if(_WebConnection.OTPAccount != value)
                {
                    WillChangeValue("oTPAccount");
                    // The KVO key begins with a lower-case o followed by upper-case TP, matching
                    // the Export name and the switch entry.
                    _WebConnection.OTPAccount = value;
                    DidChangeValue("oTPAccount");
                    OnPropertyChanged(nameof(OTPAccount));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPApplication:NSString,False,False,False,String
        [Export("oTPApplication")]
        public string OTPApplication { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // With a stored null this reads "". With no connection it reads null.
                if (_WebConnection.OTPApplication == null)
                    return string.Empty;
                
                return _WebConnection.OTPApplication;
            }
            set
            {
                if(_WebConnection.OTPApplication != value)
                {
                    WillChangeValue("oTPApplication");
                    // The text is stored as given, with no validation against any list of known
                    // applications.
                    _WebConnection.OTPApplication = value;
                    DidChangeValue("oTPApplication");
                    OnPropertyChanged(nameof(OTPApplication));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPControlId:NSString,False,False,False,String
        [Export("oTPControlId")]
        public string OTPControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from MobileOTPControlId. Each has its own key and
                // notifications.
                if (_WebConnection.OTPControlId == null)
                    return string.Empty;
                
                return _WebConnection.OTPControlId;
            }
            set
            {
                if(_WebConnection.OTPControlId != value)
                {
                    WillChangeValue("oTPControlId");
                    // An ordinal comparison decides whether a change happened, so case differences
                    // count.
                    _WebConnection.OTPControlId = value;
                    DidChangeValue("oTPControlId");
                    OnPropertyChanged(nameof(OTPControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPCredentialId:NSString,False,False,False,String
        [Export("oTPCredentialId")]
        public string OTPCredentialId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The identifier is stored as text. This model does not look up what it refers to.
                if (_WebConnection.OTPCredentialId == null)
                    return string.Empty;
                
                return _WebConnection.OTPCredentialId;
            }
            set
            {
                if(_WebConnection.OTPCredentialId != value)
                {
                    WillChangeValue("oTPCredentialId");
                    // Each distinct value written produces one full set of notifications.
                    _WebConnection.OTPCredentialId = value;
                    DidChangeValue("oTPCredentialId");
                    OnPropertyChanged(nameof(OTPCredentialId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPKey:NSString,False,False,False,String
        [Export("oTPKey")]
        public string OTPKey { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                if (_WebConnection.OTPKey == null)
                    return string.Empty;
                
                // The stored key text is returned unchanged. This model does no formatting or
                // masking.
                return _WebConnection.OTPKey;
            }
            set
            {
                // The key keeps the Export spelling "oTPKey" with a lower-case o. The switch in
                // AutomaticallyNotifiesObserversForKey uses the same spelling.
                if(_WebConnection.OTPKey != value)
                {
                    WillChangeValue("oTPKey");
                    _WebConnection.OTPKey = value;
                    DidChangeValue("oTPKey");
                    OnPropertyChanged(nameof(OTPKey));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPPrivateVaultSearchString:NSString,False,False,False,String
        [Export("oTPPrivateVaultSearchString")]
        public string OTPPrivateVaultSearchString { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The search string is stored as given. Nothing in this class runs the search.
                if (_WebConnection.OTPPrivateVaultSearchString == null)
                    return string.Empty;
                
                return _WebConnection.OTPPrivateVaultSearchString;
            }
            set
            {
                if(_WebConnection.OTPPrivateVaultSearchString != value)
                {
                    WillChangeValue("oTPPrivateVaultSearchString");
                    // An equal string makes no announcement, so rewriting the same search string
                    // is silent.
                    _WebConnection.OTPPrivateVaultSearchString = value;
                    DidChangeValue("oTPPrivateVaultSearchString");
                    OnPropertyChanged(nameof(OTPPrivateVaultSearchString));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OTPTimeStep:NSNumber,False,False,False,NSNumber
        [Export("oTPTimeStep")]
        public int OTPTimeStep { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored step of 30 reads 30, and a missing connection reads 0.
                return _WebConnection.OTPTimeStep;
            }
            set
            {
                // There is no range check here. 0 or a negative step is stored as given.
                if(_WebConnection.OTPTimeStep != value)
                {
                    WillChangeValue("oTPTimeStep");
                    // The int is written as given. Changing it does not recompute or announce any
                    // other OTP property here.
                    _WebConnection.OTPTimeStep = value;
                    DidChangeValue("oTPTimeStep");
                    OnPropertyChanged(nameof(OTPTimeStep));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = OverrideDefaultDownloadPath:NSNumber,False,False,False,NSNumber
        [Export("overrideDefaultDownloadPath")]
        public bool OverrideDefaultDownloadPath { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of DefaultDownloadPath, and the stored path is
                // not cleared when the flag is off.
                return _WebConnection.OverrideDefaultDownloadPath;
            }
            set
            {
                if(_WebConnection.OverrideDefaultDownloadPath != value)
                {
                    WillChangeValue("overrideDefaultDownloadPath");
                    // Storing the flag leaves DefaultDownloadPath as it was and sends no report
                    // for that key.
                    _WebConnection.OverrideDefaultDownloadPath = value;
                    DidChangeValue("overrideDefaultDownloadPath");
                    OnPropertyChanged(nameof(OverrideDefaultDownloadPath));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = Password:, False,False, False,NSString
        [Export("password")]
        public string Password { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // With a stored null this reads "". A view therefore shows an empty field rather
                // than nil while a connection exists.
                if (_WebConnection.Password == null)
                    return string.Empty;
                
                return _WebConnection.Password;
            }
            set
            {
                if(_WebConnection.Password != value)
                {
                    WillChangeValue("password");
                    // This model keeps no value of its own. The string goes directly onto the
                    // connection and is read back from it on the next access.
                    _WebConnection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged(nameof(Password));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = PasswordControlId:NSString,False,False,False,String
        [Export("passwordControlId")]
        public string PasswordControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from MobilePasswordControlId, with no syncing between the two.
                if (_WebConnection.PasswordControlId == null)
                    return string.Empty;
                
                return _WebConnection.PasswordControlId;
            }
            set
            {
                if(_WebConnection.PasswordControlId != value)
                {
                    WillChangeValue("passwordControlId");
                    // The identifier is stored as raw text with no format check.
                    _WebConnection.PasswordControlId = value;
                    DidChangeValue("passwordControlId");
                    OnPropertyChanged(nameof(PasswordControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = PrivateSession:NSNumber,False,False,False,NSNumber
        [Export("privateSession")]
        public bool PrivateSession { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is a plain flag read, false when there is no connection.
                return _WebConnection.PrivateSession;
            }
            set
            {
                if(_WebConnection.PrivateSession != value)
                {
                    WillChangeValue("privateSession");
                    // The flag is stored as given. This class starts or ends no session.
                    _WebConnection.PrivateSession = value;
                    DidChangeValue("privateSession");
                    OnPropertyChanged(nameof(PrivateSession));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = PromptForCredentials:NSNumber,False,False,False,NSNumber
        [Export("promptForCredentials")]
        public bool PromptForCredentials { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is read independently of ProxyPromptForCredentials, which has its own key.
                return _WebConnection.PromptForCredentials;
            }
            set
            {
                if(_WebConnection.PromptForCredentials != value)
                {
                    WillChangeValue("promptForCredentials");
                    // Each real change is announced once on each of the two channels.
                    _WebConnection.PromptForCredentials = value;
                    DidChangeValue("promptForCredentials");
                    OnPropertyChanged(nameof(PromptForCredentials));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyCredentialConnectionGroup:NSString,False,False,False,String
        [Export("proxyCredentialConnectionGroup")]
        public string ProxyCredentialConnectionGroup { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The four ProxyCredential strings are stored and announced separately. Changing
                // one does not announce the others.
                if (_WebConnection.ProxyCredentialConnectionGroup == null)
                    return string.Empty;
                
                return _WebConnection.ProxyCredentialConnectionGroup;
            }
            set
            {
                if(_WebConnection.ProxyCredentialConnectionGroup != value)
                {
                    WillChangeValue("proxyCredentialConnectionGroup");
                    // The group text is stored as given, with no lookup or validation in this
                    // class.
                    _WebConnection.ProxyCredentialConnectionGroup = value;
                    DidChangeValue("proxyCredentialConnectionGroup");
                    OnPropertyChanged(nameof(ProxyCredentialConnectionGroup));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyCredentialConnectionID:NSString,False,False,False,String
        [Export("proxyCredentialConnectionID")]
        public string ProxyCredentialConnectionID { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The identifier is kept as a plain string. This model does not parse it.
                if (_WebConnection.ProxyCredentialConnectionID == null)
                    return string.Empty;
                
                return _WebConnection.ProxyCredentialConnectionID;
            }
            set
            {
                if(_WebConnection.ProxyCredentialConnectionID != value)
                {
                    WillChangeValue("proxyCredentialConnectionID");
                    // Ordinal comparison: "ID1" and "id1" are different values, and replacing one
                    // with the other is announced.
                    _WebConnection.ProxyCredentialConnectionID = value;
                    DidChangeValue("proxyCredentialConnectionID");
                    OnPropertyChanged(nameof(ProxyCredentialConnectionID));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyCredentialDynamicDescription:NSString,False,False,False,String
        [Export("proxyCredentialDynamicDescription")]
        public string ProxyCredentialDynamicDescription { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // A stored null reads as "" like every other string property here.
                if (_WebConnection.ProxyCredentialDynamicDescription == null)
                    return string.Empty;
                
                return _WebConnection.ProxyCredentialDynamicDescription;
            }
            set
            {
                if(_WebConnection.ProxyCredentialDynamicDescription != value)
                {
                    WillChangeValue("proxyCredentialDynamicDescription");
                    // The description is written as given and announced once per change.
                    _WebConnection.ProxyCredentialDynamicDescription = value;
                    DidChangeValue("proxyCredentialDynamicDescription");
                    OnPropertyChanged(nameof(ProxyCredentialDynamicDescription));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyCredentialDynamicValue:NSString,False,False,False,String
        [Export("proxyCredentialDynamicValue")]
        public string ProxyCredentialDynamicValue { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is read independently of ProxyCredentialDynamicDescription.
                if (_WebConnection.ProxyCredentialDynamicValue == null)
                    return string.Empty;
                
                return _WebConnection.ProxyCredentialDynamicValue;
            }
            set
            {
                if(_WebConnection.ProxyCredentialDynamicValue != value)
                {
                    WillChangeValue("proxyCredentialDynamicValue");
                    // The value is stored as given. Nothing here evaluates it.
                    _WebConnection.ProxyCredentialDynamicValue = value;
                    DidChangeValue("proxyCredentialDynamicValue");
                    OnPropertyChanged(nameof(ProxyCredentialDynamicValue));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyDomain:NSString,False,False,False,String
        [Export("proxyDomain")]
        public string ProxyDomain { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from Domain. The proxy domain and the connection domain are not
                // linked by this model.
                if (_WebConnection.ProxyDomain == null)
                    return string.Empty;
                
                return _WebConnection.ProxyDomain;
            }
            set
            {
                if(_WebConnection.ProxyDomain != value)
                {
                    WillChangeValue("proxyDomain");
                    // The text is stored as given and announced under "proxyDomain".
                    _WebConnection.ProxyDomain = value;
                    DidChangeValue("proxyDomain");
                    OnPropertyChanged(nameof(ProxyDomain));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyEnabled:NSNumber,False,False,False,NSNumber
        [Export("proxyEnabled")]
        public bool ProxyEnabled { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // Turning this on does not check ProxyUrl or ProxyPort here. Any combination of
                // the three is stored.
                return _WebConnection.ProxyEnabled;
            }
            set
            {
                if(_WebConnection.ProxyEnabled != value)
                {
                    WillChangeValue("proxyEnabled");
                    // The flag alone is stored. The other proxy fields keep their values when it
                    // changes.
                    _WebConnection.ProxyEnabled = value;
                    DidChangeValue("proxyEnabled");
                    OnPropertyChanged(nameof(ProxyEnabled));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyExcludedList:NSString,False,False,False,String
        [Export("proxyExcludedList")]
        public string ProxyExcludedList { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The list is one string with no splitting or validation in this model.
                if (_WebConnection.ProxyExcludedList == null)
                    return string.Empty;
                
                return _WebConnection.ProxyExcludedList;
            }
            set
            {
                if(_WebConnection.ProxyExcludedList != value)
                {
                    WillChangeValue("proxyExcludedList");
                    // The whole list is replaced at once, and one change report covers the entire
                    // key.
                    _WebConnection.ProxyExcludedList = value;
                    DidChangeValue("proxyExcludedList");
                    OnPropertyChanged(nameof(ProxyExcludedList));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyPassword:NSString,False,False,False,String
        [Export("proxyPassword")]
        public string ProxyPassword { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from SafeProxyPassword. Each is read from its own property on
                // the connection.
                if (_WebConnection.ProxyPassword == null)
                    return string.Empty;
                
                return _WebConnection.ProxyPassword;
            }
            set
            {
                if(_WebConnection.ProxyPassword != value)
                {
                    WillChangeValue("proxyPassword");
                    // The string is written onto the connection as given. This model keeps no
                    // copy.
                    _WebConnection.ProxyPassword = value;
                    DidChangeValue("proxyPassword");
                    OnPropertyChanged(nameof(ProxyPassword));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyPort:NSNumber,False,False,False,NSNumber
        [Export("proxyPort")]
        public int ProxyPort { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored port of 8080 reads 8080, and a missing connection reads 0.
                return _WebConnection.ProxyPort;
            }
            set
            {
                // Any int passes through unchanged, including 0 and numbers outside the valid port
                // range.
                if(_WebConnection.ProxyPort != value)
                {
                    WillChangeValue("proxyPort");
                    // The port is written as given, and ProxyUrl is not updated to match.
                    _WebConnection.ProxyPort = value;
                    DidChangeValue("proxyPort");
                    OnPropertyChanged(nameof(ProxyPort));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyPromptForCredentials:NSNumber,False,False,False,NSNumber
        [Export("proxyPromptForCredentials")]
        public bool ProxyPromptForCredentials { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of PromptForCredentials.
                return _WebConnection.ProxyPromptForCredentials;
            }
            set
            {
                if(_WebConnection.ProxyPromptForCredentials != value)
                {
                    WillChangeValue("proxyPromptForCredentials");
                    // Each flip of the flag produces one KVO pair and one PropertyChanged.
                    _WebConnection.ProxyPromptForCredentials = value;
                    DidChangeValue("proxyPromptForCredentials");
                    OnPropertyChanged(nameof(ProxyPromptForCredentials));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyUrl:NSString,False,False,False,String
        [Export("proxyUrl")]
        public string ProxyUrl { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The URL is returned as stored, without parsing or normalization.
                if (_WebConnection.ProxyUrl == null)
                    return string.Empty;
                
                return _WebConnection.ProxyUrl;
            }
            set
            {
                if(_WebConnection.ProxyUrl != value)
                {
                    WillChangeValue("proxyUrl");
                    // The text is stored as given, so a malformed URL is accepted and read back
                    // unchanged.
                    _WebConnection.ProxyUrl = value;
                    DidChangeValue("proxyUrl");
                    OnPropertyChanged(nameof(ProxyUrl));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ProxyUsername:NSString,False,False,False,String
        [Export("proxyUsername")]
        public string ProxyUsername { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from UserName. Each is stored under its own property.
                if (_WebConnection.ProxyUsername == null)
                    return string.Empty;
                
                return _WebConnection.ProxyUsername;
            }
            set
            {
                if(_WebConnection.ProxyUsername != value)
                {
                    WillChangeValue("proxyUsername");
                    // An equal name makes no announcement, and a case change does.
                    _WebConnection.ProxyUsername = value;
                    DidChangeValue("proxyUsername");
                    OnPropertyChanged(nameof(ProxyUsername));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = RegularExpression:NSString,False,False,False,String
        [Export("regularExpression")]
        public string RegularExpression { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // The pattern is kept as text. Nothing here compiles it, so an invalid pattern
                // such as "(" is stored and read back unchanged.
                if (_WebConnection.RegularExpression == null)
                    return string.Empty;
                
                return _WebConnection.RegularExpression;
            }
            set
            {
                if(_WebConnection.RegularExpression != value)
                {
                    WillChangeValue("regularExpression");
                    // This model does not tie the pattern to UseRegularExpression, so a pattern
                    // can be stored while that flag is false.
                    _WebConnection.RegularExpression = value;
                    DidChangeValue("regularExpression");
                    OnPropertyChanged(nameof(RegularExpression));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ResubmitTimeout:NSNumber,False,False,False,NSNumber
        [Export("resubmitTimeout")]
        public int ResubmitTimeout { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored timeout of 10 reads 10, and a missing connection reads 0.
                return _WebConnection.ResubmitTimeout;
            }
            set
            {
                // There is no range check here. 0 or a negative timeout is stored as given.
                if(_WebConnection.ResubmitTimeout != value)
                {
                    WillChangeValue("resubmitTimeout");
                    // The int is written as given, with one announcement per distinct value.
                    _WebConnection.ResubmitTimeout = value;
                    DidChangeValue("resubmitTimeout");
                    OnPropertyChanged(nameof(ResubmitTimeout));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SafeOTPKey:NSString,False,True,False,String
        [Export("safeOTPKey")]
        public string SafeOTPKey { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This runs through the same path as OTPKey but under its own key. This model does
                // not link the pair, so a write to one is not announced under the other's key.
                if (_WebConnection.SafeOTPKey == null)
                    return string.Empty;
                
                return _WebConnection.SafeOTPKey;
            }
            set
            {
                if(_WebConnection.SafeOTPKey != value)
                {
                    WillChangeValue("safeOTPKey");
                    // The string is written to SafeOTPKey on the connection, with the same
                    // equality test and notification order as every other string setter here.
                    _WebConnection.SafeOTPKey = value;
                    DidChangeValue("safeOTPKey");
                    OnPropertyChanged(nameof(SafeOTPKey));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SafePassword:NSString,False,True,False,String
        [Export("safePassword")]
        public string SafePassword { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is read from SafePassword on the connection, separately from Password.
                if (_WebConnection.SafePassword == null)
                    return string.Empty;
                
                return _WebConnection.SafePassword;
            }
            set
            {
                if(_WebConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    // A change here is announced only as "safePassword". Observers of "password"
                    // get no report from this write.
                    _WebConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged(nameof(SafePassword));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SafeProxyPassword:NSString,False,True,False,String
        [Export("safeProxyPassword")]
        public string SafeProxyPassword { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is read from SafeProxyPassword on the connection, separately from
                // ProxyPassword.
                if (_WebConnection.SafeProxyPassword == null)
                    return string.Empty;
                
                return _WebConnection.SafeProxyPassword;
            }
            set
            {
                if(_WebConnection.SafeProxyPassword != value)
                {
                    WillChangeValue("safeProxyPassword");
                    // A change here is announced only as "safeProxyPassword".
                    _WebConnection.SafeProxyPassword = value;
                    DidChangeValue("safeProxyPassword");
                    OnPropertyChanged(nameof(SafeProxyPassword));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ScriptErrorsSuppressed:NSNumber,False,False,False,NSNumber
        [Export("scriptErrorsSuppressed")]
        public bool ScriptErrorsSuppressed { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is a plain flag read, false with no connection.
                return _WebConnection.ScriptErrorsSuppressed;
            }
            set
            {
                if(_WebConnection.ScriptErrorsSuppressed != value)
                {
                    WillChangeValue("scriptErrorsSuppressed");
                    // The flag is stored as given. No script handling happens in this class.
                    _WebConnection.ScriptErrorsSuppressed = value;
                    DidChangeValue("scriptErrorsSuppressed");
                    OnPropertyChanged(nameof(ScriptErrorsSuppressed));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ShowFavicon:NSNumber,False,False,False,NSNumber
        [Export("showFavicon")]
        public bool ShowFavicon { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This is one of three display flags, each independent here. Any combination can
                // be stored.
                return _WebConnection.ShowFavicon;
            }
            set
            {
                if(_WebConnection.ShowFavicon != value)
                {
                    WillChangeValue("showFavicon");
                    // The flag is written as given and announced once per change.
                    _WebConnection.ShowFavicon = value;
                    DidChangeValue("showFavicon");
                    OnPropertyChanged(nameof(ShowFavicon));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ShowToolbar:NSNumber,False,False,False,NSNumber
        [Export("showToolbar")]
        public bool ShowToolbar { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // With no connection this reads false.
                return _WebConnection.ShowToolbar;
            }
            set
            {
                if(_WebConnection.ShowToolbar != value)
                {
                    WillChangeValue("showToolbar");
                    // Each flip produces one KVO pair and one PropertyChanged under "ShowToolbar".
                    _WebConnection.ShowToolbar = value;
                    DidChangeValue("showToolbar");
                    OnPropertyChanged(nameof(ShowToolbar));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ShowUrl:NSNumber,False,False,False,NSNumber
        [Export("showUrl")]
        public bool ShowUrl { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of ShowToolbar.
                return _WebConnection.ShowUrl;
            }
            set
            {
                if(_WebConnection.ShowUrl != value)
                {
                    WillChangeValue("showUrl");
                    // The flag is stored as given. This class draws no interface elements.
                    _WebConnection.ShowUrl = value;
                    DidChangeValue("showUrl");
                    OnPropertyChanged(nameof(ShowUrl));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SkipCredentialConfirmationBasicAuth:NSNumber,False,False,False,NSNumber
        [Export("skipCredentialConfirmationBasicAuth")]
        public bool SkipCredentialConfirmationBasicAuth { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of UseBasicAuthentication.
                return _WebConnection.SkipCredentialConfirmationBasicAuth;
            }
            set
            {
                if(_WebConnection.SkipCredentialConfirmationBasicAuth != value)
                {
                    WillChangeValue("skipCredentialConfirmationBasicAuth");
                    // The flag is written as given and announced under its own key only.
                    _WebConnection.SkipCredentialConfirmationBasicAuth = value;
                    DidChangeValue("skipCredentialConfirmationBasicAuth");
                    OnPropertyChanged(nameof(SkipCredentialConfirmationBasicAuth));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SubmitControlId:NSString,False,False,False,String
        [Export("submitControlId")]
        public string SubmitControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                if (_WebConnection.SubmitControlId == null)
                    return string.Empty;
                
                // This is separate from MobileSubmitControlId, with no syncing between the two.
                return _WebConnection.SubmitControlId;
            }
            set
            {
                if(_WebConnection.SubmitControlId != value)
                {
                    WillChangeValue("submitControlId");
                    // The identifier is stored as raw text and announced once per change.
                    _WebConnection.SubmitControlId = value;
                    DidChangeValue("submitControlId");
                    OnPropertyChanged(nameof(SubmitControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = SubmitWithoutUserName:NSNumber,False,False,False,NSNumber
        [Export("submitWithoutUserName")]
        public bool SubmitWithoutUserName { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not check UserName when this flag is read.
                return _WebConnection.SubmitWithoutUserName;
            }
            set
            {
                if(_WebConnection.SubmitWithoutUserName != value)
                {
                    WillChangeValue("submitWithoutUserName");
                    // The flag is stored as given. No form is submitted from this class.
                    _WebConnection.SubmitWithoutUserName = value;
                    DidChangeValue("submitWithoutUserName");
                    OnPropertyChanged(nameof(SubmitWithoutUserName));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = UrlEncodeBasicAuthentication:NSNumber,False,False,False,NSNumber
        [Export("urlEncodeBasicAuthentication")]
        public bool UrlEncodeBasicAuthentication { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This flag is read independently of UseBasicAuthentication.
                return _WebConnection.UrlEncodeBasicAuthentication;
            }
            set
            {
                if(_WebConnection.UrlEncodeBasicAuthentication != value)
                {
                    WillChangeValue("urlEncodeBasicAuthentication");
                    // Each flip produces one KVO pair and one PropertyChanged.
                    _WebConnection.UrlEncodeBasicAuthentication = value;
                    DidChangeValue("urlEncodeBasicAuthentication");
                    OnPropertyChanged(nameof(UrlEncodeBasicAuthentication));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = UseBasicAuthentication:NSNumber,False,False,False,NSNumber
        [Export("useBasicAuthentication")]
        public bool UseBasicAuthentication { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // The flag comes straight from the connection. Because of the dependency on
                // authenticationMode, observers also read it again whenever the mode changes.
                return _WebConnection.UseBasicAuthentication;
            }
            set
            {
                // Setting this flag does not touch AuthenticationMode, so UseFormAuthentication
                // keeps its value and is not announced.
                if(_WebConnection.UseBasicAuthentication != value)
                {
                    WillChangeValue("useBasicAuthentication");
                    _WebConnection.UseBasicAuthentication = value;
                    DidChangeValue("useBasicAuthentication");
                    OnPropertyChanged(nameof(UseBasicAuthentication));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = UseRegularExpression:NSNumber,False,False,False,NSNumber
        [Export("useRegularExpression")]
        public bool UseRegularExpression { 
            get
            { 
                if (_WebConnection == null)
                    return default(bool);
                
                // This model does not tie the flag to RegularExpression, so enabling it with an
                // empty pattern is stored as is.
                return _WebConnection.UseRegularExpression;
            }
            set
            {
                if(_WebConnection.UseRegularExpression != value)
                {
                    WillChangeValue("useRegularExpression");
                    // The flag is written as given and announced once.
                    _WebConnection.UseRegularExpression = value;
                    DidChangeValue("useRegularExpression");
                    OnPropertyChanged(nameof(UseRegularExpression));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = UserName:NSString,False,True,False,String
        [Export("userName")]
        public string UserName { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // A stored null reads "", and a missing connection reads null.
                if (_WebConnection.UserName == null)
                    return string.Empty;
                
                return _WebConnection.UserName;
            }
            set
            {
                if(_WebConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    // An ordinal comparison decides whether a change happened, so "Admin"
                    // replacing "admin" is announced.
                    _WebConnection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = UserNameControlId:NSString,False,False,False,String
        [Export("userNameControlId")]
        public string UserNameControlId { 
            get
            { 
                if (_WebConnection == null)
                    return default(string);
                
                // This is separate from MobileUserNameControlId.
                if (_WebConnection.UserNameControlId == null)
                    return string.Empty;
                
                return _WebConnection.UserNameControlId;
            }
            set
            {
                if(_WebConnection.UserNameControlId != value)
                {
                    WillChangeValue("userNameControlId");
                    // The identifier is stored as raw text with no check.
                    _WebConnection.UserNameControlId = value;
                    DidChangeValue("userNameControlId");
                    OnPropertyChanged(nameof(UserNameControlId));
                }
            }
        }
            
        // Strongly Typed Property
        // NSType = ZoomFactor:NSNumber,False,False,False,NSNumber
        [Export("zoomFactor")]
        public int ZoomFactor { 
            get
            { 
                if (_WebConnection == null)
                    return default(int);
                
                // Example: a stored factor of 100 reads 100, and a missing connection reads 0.
                return _WebConnection.ZoomFactor;
            }
            set
            {
                // There is no range check here. 0 or a negative factor is stored as given.
                if(_WebConnection.ZoomFactor != value)
                {
                    WillChangeValue("zoomFactor");
                    // The int is written as given, with one announcement per distinct value.
                    _WebConnection.ZoomFactor = value;
                    DidChangeValue("zoomFactor");
                    OnPropertyChanged(nameof(ZoomFactor));
                }
            }
        }
            
        // NSType = AutomaticallyNotifiesObserversForKey:NSNumber,False,False,True,NSNumber
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Cocoa must not add automatic notifications for these four keys. The
            // authenticationMode and profile setters already call WillChangeValue and
            // DidChangeValue, so automatic notification would report each change twice. The two
            // list keys have no setters, so nothing here ever announces a change to them.
            var keysToBeFalsed = new []{"authenticationMode" , "availableAuthenticationModes" , "availableProfiles" , "profile"} ;
            // Contains uses ordinal, case-sensitive string equality, and this check runs before
            // the switch, so these keys return false whatever follows.
            if(keysToBeFalsed != null && keysToBeFalsed.Contains(key))
            {
                // Example: the key "profile" returns false here, before the switch is ever
                // reached.
                return false;
            }

            // Every key listed here has a setter that calls WillChangeValue and DidChangeValue
            // itself, so automatic notification is turned off to avoid a second report per change.
            // Each string must match its Export name exactly, including forms such as "oTPKey". A
            // misspelled key falls through to true and gets duplicate notifications. When adding a
            // property whose setter notifies by hand, add its key here too.
            switch(key)
            {
                // Example: "zoomFactor" falls through the stacked cases to return false.
                // "ZoomFactor" matches no case and reaches the final return true.
                case "alwaysLaunchOnProtocolRequest" : 
				case "autoFillDelay" : 
				case "autoFillLogin" : 
				case "automaticRefresh" : 
				case "automaticRefreshTime" : 
				case "autoSubmit" : 
				case "clearCache" : 
				case "customJavaScript" : 
				case "defaultDownloadPath" : 
				case "delayedRefreshTime" : 
				case "disableAutoFillOnNewTab" : 
				case "disableAutoSubmit" : 
				case "disableLoadingMessages" : 
				case "disableSameOriginPolicy" : 
				case "domain" : 
				case "domainControlId" : 
				case "enableAutoFillDelay" : 
				case "enableKeyboardShortcuts" : 
				case "enableWebBrowserExtension" : 
				case "equivalentURLs" : 
				case "force32Bit" : 
				case "forceHttps" : 
				case "formId" : 
				case "ignoreCertificateAuthentication" : 
				case "ignoreCertificateErrors" : 
				case "languageCode" : 
				case "mobileDomainControlId" : 
				case "mobileFormId" : 
				case "mobileOTPControlId" : 
				case "mobilePasswordControlId" : 
				case "mobileSubmitControlId" : 
				case "mobileUserNameControlId" : 
				case "noMerge" : 
				case "onlySendPasswordInPasswordField" : 
				case "openInNewWindow" : 
				case "oTPAccount" : 
				case "oTPApplication" : 
				case "oTPControlId" : 
				case "oTPCredentialId" : 
				case "oTPKey" : 
				case "oTPPrivateVaultSearchString" : 
				case "oTPTimeStep" : 
				case "overrideDefaultDownloadPath" : 
				case "password" : 
				case "passwordControlId" : 
				case "privateSession" : 
				case "promptForCredentials" : 
				case "proxyCredentialConnectionGroup" : 
				case "proxyCredentialConnectionID" : 
				case "proxyCredentialDynamicDescription" : 
				case "proxyCredentialDynamicValue" : 
				case "proxyDomain" : 
				case "proxyEnabled" : 
				case "proxyExcludedList" : 
				case "proxyPassword" : 
				case "proxyPort" : 
				case "proxyPromptForCredentials" : 
				case "proxyUrl" : 
				case "proxyUsername" : 
				case "regularExpression" : 
				case "resubmitTimeout" : 
				case "safeOTPKey" : 
				case "safePassword" : 
				case "safeProxyPassword" : 
				case "scriptErrorsSuppressed" : 
				case "showFavicon" : 
				case "showToolbar" : 
				case "showUrl" : 
				case "skipCredentialConfirmationBasicAuth" : 
				case "submitControlId" : 
				case "submitWithoutUserName" : 
				case "urlEncodeBasicAuthentication" : 
				case "useBasicAuthentication" : 
				case "useRegularExpression" : 
				case "userName" : 
				case "userNameControlId" : 
				case "zoomFactor" : 
					return false;
                // A null key also ends up here. Contains finds no null entry, and a switch on null
                // matches only default, so a null key returns true.
                default:
                    break;
            }

            // Keys not listed above keep Cocoa's automatic notification, for example canAutoFill
            // and useFormAuthentication. Neither has a setter. useFormAuthentication is refreshed
            // through its dependency on authenticationMode declared below.
            return true;
        }
            
        /// <summary>
        /// There is no getter in C#, only this setter. The stored mode is read back through
        /// UseFormAuthentication, or by comparing entries with AuthenticationModeIsSelected.
        /// </summary>
        [Export("authenticationMode")]
        public EnumValueModel AuthenticationMode { 
            set
            {
                WillChangeValue("authenticationMode");

                // A null entry or a number outside WebBrowserAuthenticationMode stores the enum
                // default instead of failing on the cast. UseFormAuthentication tests for that
                // same default, so clearing the selection reads back as form authentication in
                // use. WillChangeValue has already been called and no equality check is made, so
                // observers are notified even when the stored mode stays the same.
                if(value == null || !Enum.IsDefined(typeof(WebBrowserAuthenticationMode), value.Value))
                    _WebConnection.AuthenticationMode = default(WebBrowserAuthenticationMode);
                else
                    _WebConnection.AuthenticationMode = (WebBrowserAuthenticationMode)value.Value;
                
                // No PropertyChanged is raised for this property, so only KVO observers hear about
                // the new mode. Managed listeners get no event for it.
                DidChangeValue("authenticationMode");
            }
        }

        /// <summary>
        /// Bindings read this as the list of authentication choices. It is built from
        /// WebBrowserAuthenticationMode through UIHelper.GetEnumValues, with a one-element list
        /// holding UsesFormAuthentication passed alongside the type.
        /// </summary>
        [Export("availableAuthenticationModes")]
        public NSArray AvailableAuthenticationModes
        { 
            get 
            {
                // The array is built on first read and reused afterwards, so every later read
                // returns the same NSArray instance.
                if(_AvailableAuthenticationModes == null)
                   _AvailableAuthenticationModes = UIHelper.GetEnumValues<WebBrowserAuthenticationMode>(new List<WebBrowserAuthenticationMode>{ WebBrowserAuthenticationMode.UsesFormAuthentication });

                // Because the cached array is never rebuilt, its contents stay as they were on the
                // first read for the life of this model.
                return _AvailableAuthenticationModes;
            }
        }

        /// <summary>
        /// This holds the AvailableAuthenticationModes result. It is null until the first read and
        /// is never reset afterwards.
        /// </summary>
        private NSArray _AvailableAuthenticationModes;

        /// <summary>
        /// Entries match by integer value, so EnumValueModel.Value must hold the enum's underlying
        /// number. The argument is dereferenced without a null check.
        /// </summary>
        private bool AuthenticationModeIsSelected(EnumValueModel enumValue)
        {
            // Example: if the stored mode's underlying number is 2, only an entry whose Value is 2
            // returns true.
            return enumValue.Value == (int)_WebConnection.AuthenticationMode;
        }
        /// <summary>
        /// This holds the AvailableProfiles result. It is filled on the first read of that property
        /// or of Profile, since the Profile getter goes through AvailableProfiles.
        /// </summary>
        private NSArray _AvailableProfiles;

        /// <summary>
        /// Entries match by integer value against _Profile, not against the wrapped connection. The
        /// argument is dereferenced without a null check.
        /// </summary>
        private bool ProfileIsSelected(EnumValueModel enumValue)
        {
            // Example: with _Profile still at its default, the entry whose Value equals the
            // default's number is the one selected.
            return enumValue.Value == (int)_Profile;
        }
        /// <summary>
        /// Bindings read this as the list of profile choices, built from every
        /// WebBrowserHtmlProfile value through UIHelper.GetEnumValues.
        /// </summary>
        [Export("availableProfiles")]
        public NSArray AvailableProfiles
        { 
            get 
            {
                // The array is built on first read and reused afterwards, so every later read
                // returns the same NSArray instance.
                if(_AvailableProfiles == null)
                    _AvailableProfiles = UIHelper.GetEnumValues<WebBrowserHtmlProfile>();

                // Later reads return the cached array, so its contents stay as they were on the
                // first read.
                return _AvailableProfiles;
            }
        }

        /// <summary>
        /// This holds the selected page profile for this model only. It starts at the enum default
        /// until the Profile setter runs, and ProfileIsSelected compares against it.
        /// </summary>
        private WebBrowserHtmlProfile _Profile;
        [Export("profile")]
        public EnumValueModel Profile { 
            // Each read converts the cached array into a new managed array and returns the first
            // entry whose Value equals _Profile. It returns null when no entry matches.
            get => AvailableProfiles.ToManagedArray<EnumValueModel>().FirstOrDefault(ProfileIsSelected);
            set
            {
                WillChangeValue("profile");

                // This uses the same fallback as the authentication mode: null or an undefined
                // number stores the WebBrowserHtmlProfile default. The result goes to _Profile on
                // this model and is not written to the wrapped connection.
                if(value == null || !Enum.IsDefined(typeof(WebBrowserHtmlProfile), value.Value))
                        _Profile = default(WebBrowserHtmlProfile);
                else
                    _Profile = (WebBrowserHtmlProfile)value.Value;
                
                // As with AuthenticationMode, no PropertyChanged is raised here. The change
                // reaches KVO observers only, and the wrapped connection is not touched.
                DidChangeValue("profile");
            }
        }

        /// <summary>
        /// This is a derived, read-only flag. It has no backing field and is recomputed from the
        /// connection's stored mode on every read.
        /// </summary>
        [Export("useFormAuthentication")]
        public bool UseFormAuthentication
        { 
            get 
            {
                // This is true exactly when the stored mode equals the enum default, which is also
                // the value a null or undefined selection writes. Observers learn of changes only
                // through the authenticationMode dependency declared in
                // KeyPathsForValuesAffectingValueForKey.
                return _WebConnection.AuthenticationMode == default(WebBrowserAuthenticationMode);
            }
        }
        /// <summary>
        /// Returns the wrapped connection itself. Changes made directly on it bypass every
        /// WillChangeValue, DidChangeValue and PropertyChanged call in this class, so bound views
        /// and listeners are not told.
        /// </summary>
        public Daldevel.RemoteDesktopManager.Business.WebConnection WebConnection
		{
			// External code can use this to hand the edited connection on, for example to save it.
			// It holds every value written through this model's setters, but not the Profile
			// choice, which stays on the model.
			get
			{
				// The same instance given to the constructor is returned, or the one created by
				// the handle constructor.
				return _WebConnection;
			}
		}

		/// <summary>
		/// Declares computed dependencies. An observer of useFormAuthentication or
		/// useBasicAuthentication is notified again whenever authenticationMode is announced as
		/// changed. This keeps UseFormAuthentication current: it has no setter and reads the mode
		/// on every access, so this dependency is its only source of change notifications.
		/// </summary>
		[Export("keyPathsForValuesAffectingValueForKey:")]
		public static NSSet KeyPathsForValuesAffectingValueForKey(NSString key)
		{
			// Start from the base class result so any dependencies declared elsewhere for the same
			// key are kept and extended, not replaced.
			var keyPaths = new NSMutableSet(NSObject.GetKeyPathsForValuesAffecting(key));
            // Any other key, for example "profile", gets back only the base class's set,
            // unchanged.
            if(key == (NSString)"useFormAuthentication" || key ==  (NSString)"useBasicAuthentication")
            {
                // The same dependency is added for both keys. useBasicAuthentication is therefore
                // reported both by its own setter and on every authentication mode change.
                keyPaths.AddObjects((NSObject)((NSString)"authenticationMode"));
            }
			// The set is returned as a new NSMutableSet on each call. Adding to it does not change
			// what the base class returns next time.
			return keyPaths;
		}

    }

}
