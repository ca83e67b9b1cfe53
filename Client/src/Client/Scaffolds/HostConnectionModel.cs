/*
 * Wraps a HostConnection so that Cocoa bindings, through the exported key names, and .NET
 * PropertyChanged listeners can read and edit its fields. Getters read through to the wrapped
 * object. Each setter writes only when the value differs, brackets the write with
 * WillChangeValue/DidChangeValue and then raises PropertyChanged. Automatic key-value notification
 * is switched off for those keys, so the manual calls are what observers receive. Template
 * selection ties the double-click action to the template ID list, and every list change rebuilds a
 * count message for display.
 */
using System;
using System.Linq;
using Foundation;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Scaffolds
{
    public class HostConnectionModel : NSObject
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler prop = PropertyChanged;
            if (prop != null)
                prop(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The Objective-C runtime uses this constructor when it creates the managed peer for an
        /// existing native object; it starts from a new, empty HostConnection.
        /// </summary>
        public HostConnectionModel(IntPtr handle) : base(handle)
        {
            _hostConnection = new HostConnection();
        }

        /// <summary>
        /// Edits made through the properties are written to the instance passed here.
        /// </summary>
        public HostConnectionModel(HostConnection hostConnection)
        {
            _hostConnection = hostConnection;
        }

        /// <summary>
        /// This is null only when the second constructor was given null; the getters then return
        /// null or false.
        /// </summary>
        HostConnection _hostConnection;

        [Export("domain")]
        public string Domain
        {
            // A stored null is shown as an empty string, so a bound text field always receives a
            // string; only a missing connection yields null.
            get { return _hostConnection == null ? null : ((_hostConnection.Domain == null) ? string.Empty : _hostConnection.Domain); }
            set
            {
                // The comparison is against the raw stored value, not the getter's result. If the
                // stored value is null, the getter shows "", and a binding that writes "" back
                // counts as a change: the stored value becomes "" and notifications fire.
                if (_hostConnection.Domain != value)
                {
                    // WillChangeValue must come before the write so that observers can capture the
                    // old value; DidChangeValue after it delivers the new one.
                    WillChangeValue("domain");
                    _hostConnection.Domain = value;
                    DidChangeValue("domain");
                    // PropertyChanged carries the .NET property name, while the KVO calls use the
                    // exported key, which can differ in case ("domain" vs "Domain", "iP" vs "IP").
                    OnPropertyChanged("Domain");
                }
            }
        }

        [Export("host")]
        public string Host
        {
            get { return _hostConnection == null ? null : ((_hostConnection.Host == null) ? string.Empty : _hostConnection.Host); ; }
            set
            {
                if (_hostConnection.Host != value)
                {
                    WillChangeValue("host");
                    _hostConnection.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }

        [Export("iP")]
        public string IP
        {
            get { return _hostConnection == null ? null : ((_hostConnection.IP == null) ? string.Empty : _hostConnection.IP); ; }
            set
            {
                if (_hostConnection.IP != value)
                {
                    WillChangeValue("iP");
                    _hostConnection.IP = value;
                    DidChangeValue("iP");
                    OnPropertyChanged("IP");
                }
            }
        }

        [Export("password")]
        public string Password
        {
            get { return _hostConnection == null ? null : ((_hostConnection.Password == null) ? string.Empty : _hostConnection.Password); ; }
            set
            {
                if (_hostConnection.Password != value)
                {
                    WillChangeValue("password");
                    _hostConnection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        [Export("promptForHost")]
        public bool PromptForHost
        {
            get { return _hostConnection == null ? false : _hostConnection.PromptForHost; }
            set
            {
                if (_hostConnection.PromptForHost != value)
                {
                    WillChangeValue("promptForHost");
                    _hostConnection.PromptForHost = value;
                    DidChangeValue("promptForHost");
                    OnPropertyChanged("PromptForHost");
                }
            }
        }

        [Export("safePassword")]
        public string SafePassword
        {
            get { return _hostConnection == null ? null : ((_hostConnection.SafePassword == null) ? string.Empty : _hostConnection.SafePassword); ; }
            set
            {
                if (_hostConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    _hostConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        [Export("subConnectionToLaunch")]
        public string SubConnectionToLaunch
        {
            // Guid.Empty stands for "none" and is shown as an empty string. Any other ID uses
            // Guid's default text form of 32 hex digits in hyphenated groups.
            get { return _hostConnection == null ? null : (_hostConnection.SubConnectionToLaunch == Guid.Empty ? string.Empty : _hostConnection.SubConnectionToLaunch.ToString()); }
            set
            {
                // The entry stores the sub-connection's ID as a Guid; blank or unreadable text clears it.
                var id = Guid.TryParse(value, out var parsed) ? parsed : Guid.Empty;
                // Values are compared as parsed Guids, so retyping the same ID in upper case
                // parses to an equal value and raises no notification.
                if (_hostConnection.SubConnectionToLaunch != id)
                {
                    WillChangeValue("subConnectionToLaunch");
                    _hostConnection.SubConnectionToLaunch = id;
                    DidChangeValue("subConnectionToLaunch");
                    OnPropertyChanged("SubConnectionToLaunch");
                }
            }
        }

        [Export("userName")]
        public string UserName
        {
            get { return _hostConnection == null ? null : ((_hostConnection.UserName == null) ? string.Empty : _hostConnection.UserName); ; }
            set
            {
                if (_hostConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    _hostConnection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        [Export("useTemplateCredentials")]
        public bool UseTemplateCredentials
        {
            get { return _hostConnection == null ? false : _hostConnection.UseTemplateCredentials; }
            set
            {
                if (_hostConnection.UseTemplateCredentials != value)
                {
                    WillChangeValue("useTemplateCredentials");
                    _hostConnection.UseTemplateCredentials = value;
                    DidChangeValue("useTemplateCredentials");
                    OnPropertyChanged("UseTemplateCredentials");
                }
            }
        }

        [Export("useTemplateHost")]
        public bool UseTemplateHost
        {
            get { return _hostConnection == null ? false : _hostConnection.UseTemplateHost; }
            set
            {
                if (_hostConnection.UseTemplateHost != value)
                {
                    WillChangeValue("useTemplateHost");
                    _hostConnection.UseTemplateHost = value;
                    DidChangeValue("useTemplateHost");
                    OnPropertyChanged("UseTemplateHost");
                }
            }
        }

        [Export("useTemplateInformation")]
        public bool UseTemplateInformation
        {
            get { return _hostConnection == null ? false : _hostConnection.UseTemplateInformation; }
            set
            {
                if (_hostConnection.UseTemplateInformation != value)
                {
                    WillChangeValue("useTemplateInformation");
                    _hostConnection.UseTemplateInformation = value;
                    DidChangeValue("useTemplateInformation");
                    OnPropertyChanged("UseTemplateInformation");
                }
            }
        }


        private static readonly string[] _automaticNotifications = null;

        /// <summary>
        /// Cocoa asks this class method once per key. Returning false stops automatic notification,
        /// so the setters' own Will/Did calls are the only ones sent for these keys. Any key not
        /// listed, including selectTemplate and templatesNumberMessage, returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        new public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if ((_automaticNotifications != null) && _automaticNotifications.Contains(key))
            {
                return false;
            }

            switch (key)
            {
                case "domain":
                case "host":
                case "iP":
                case "password":
                case "promptForHost":
                case "safePassword":
                case "subConnectionToLaunch":
                case "userName":
                case "useTemplateCredentials":
                case "useTemplateHost":
                case "useTemplateInformation":
                    return false;
            }

            return true;
        }

        [Export("selectTemplate")]
        public bool SelectTemplate
        {
            // This reads true only for ReconnectWithSelectedTemplate; every other double-click
            // action reads false.
            get { return _hostConnection.DoubleClickAction == DoubleClickActions.ReconnectWithSelectedTemplate ? true : false; }
            set
            {
                // This setter has no equality check, so every write notifies, even when the value
                // is unchanged.
                WillChangeValue("selectTemplate");

                if (value)
                {
                    _hostConnection.DoubleClickAction = DoubleClickActions.ReconnectWithSelectedTemplate;
                }
                else
                {
                    // Turning selection off switches the double-click action back to the form.
                    _hostConnection.DoubleClickAction = DoubleClickActions.ReconnectWithForm;
                    // The cleared list goes through the TemplateIDList setter, so the message
                    // switches to the no-template text at the same time.
                    TemplateIDList = new Guid[0];
                }

                DidChangeValue("selectTemplate");
            }
        }

        /// <summary>
        /// This property is not exported. Bindings see only its effect on TemplatesNumberMessage,
        /// which each assignment here recomputes from the stored array's length.
        /// </summary>
        public Guid[] TemplateIDList
        {
            get { return _hostConnection.TemplateIDList; }
            set
            {
                _hostConnection.TemplateIDList = value;
                // The count is read back from the stored array after assignment. For example,
                // three IDs give Length 3 and the plural message.
                SetTemplatesNumber(_hostConnection.TemplateIDList.Length);
            }
        }

        private string _templatesNumberMessage;
        [Export("templatesNumberMessage")]
        public string TemplatesNumberMessage
        {
            get { return _templatesNumberMessage; }
            set
            {
                // The message has a manual setter with KVO calls so that a label bound to
                // templatesNumberMessage refreshes whenever the count changes.
                WillChangeValue("templatesNumberMessage");
                _templatesNumberMessage = value;
                DidChangeValue("templatesNumberMessage");                
            }
        }

        /// <summary>
        /// This picks a resource string by count: 0 gives the no-template text, 1 gives the
        /// singular text, and any other value is put into the plural format. For example, 4 fills
        /// the format's placeholder with 4, and a negative number also takes the plural branch.
        /// </summary>
        public void SetTemplatesNumber(int number)
        {
            if (number == 0)
            {
                TemplatesNumberMessage = MsgResources.ThereIsNoTemplateSelectedFromThisHost;
            }
            else if (number == 1)
            {
                TemplatesNumberMessage = MsgResources.ThereIsOneTemplateSelectedFromThisHost;
            }
            else
            {
                TemplatesNumberMessage = string.Format(MsgResources.ThereIsXTemplateSelectedForThisHost, number);
            }
        }
    }
}
