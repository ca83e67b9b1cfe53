/*
 * Wraps a ScriptConnection business object in an NSObject so that Cocoa bindings can read and
 * write its fields through key-value coding and observe them through key-value observing. Each
 * property is exported under a lowercase key and forwards straight to the wrapped object. String
 * getters turn a null field into an empty string. Setters act only when the value differs, bracket
 * the write with WillChangeValue and DidChangeValue, then raise PropertyChanged.
 * AutomaticallyNotifiesObserversForKey switches off automatic notifications for every exported
 * key, so these manual calls are the only key-value observing notifications sent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Foundation;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class ScriptConnectionModel : NSObject
    {
        /// <summary>
        /// Every property read and write goes directly to this object, so the model keeps no values
        /// of its own.
        /// </summary>
        private Daldevel.RemoteDesktopManager.Business.ScriptConnection _scriptConnection;

        /// <summary>
        /// Used by the Xamarin.Mac runtime when it creates the managed object for an existing
        /// native handle; it starts with a new, empty ScriptConnection.
        /// </summary>
        public ScriptConnectionModel(IntPtr handle) : base(handle)
        {
            _scriptConnection = new Daldevel.RemoteDesktopManager.Business.ScriptConnection();
        }

        /// <summary>
        /// Keeps the passed reference, so edits made through the model change that same instance
        /// for everyone holding it; a null argument makes every getter return its default.
        /// </summary>
        public ScriptConnectionModel(Daldevel.RemoteDesktopManager.Business.ScriptConnection scriptConnection)
        {
            _scriptConnection = scriptConnection;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event with the C# property name, such as "Arguments", not the lowercase
        /// exported key. Copying the delegate to a local first means a subscriber removed between
        /// the null check and the call cannot cause a NullReferenceException.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        [Export("arguments")]
        public string Arguments
        {
            // With no wrapped object this returns null; otherwise a null Arguments is returned as
            // an empty string, so bound controls get text rather than nil.
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.Arguments ?? string.Empty;
            }
            set
            {
                // Compares by string value, and equal values return without any notification. The
                // comparison uses the raw field, not the getter: if the field is null and "" is
                // assigned, the getter shows "" both before and after, yet this counts as a change
                // and notifications fire.
                if (_scriptConnection.Arguments != value)
                {
                    // WillChangeValue must come before the write and DidChangeValue after it, so
                    // observers can receive the old and the new value; since automatic
                    // notification is off for this key, this pair is what tells observers.
                    WillChangeValue("arguments");
                    _scriptConnection.Arguments = value;
                    DidChangeValue("arguments");
                    // Raised after the key-value observing pair, so .NET listeners see the value
                    // already stored.
                    OnPropertyChanged("Arguments");
                }
            }
        }

        [Export("domain")]
        public string Domain
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.Domain ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.Domain != value)
                {
                    WillChangeValue("domain");
                    _scriptConnection.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }

        [Export("embeddedScript")]
        public string EmbeddedScript
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.EmbeddedScript ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.EmbeddedScript != value)
                {
                    WillChangeValue("embeddedScript");
                    _scriptConnection.EmbeddedScript = value;
                    DidChangeValue("embeddedScript");
                    OnPropertyChanged("EmbeddedScript");
                }
            }
        }

        [Export("fileName")]
        public string FileName
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.FileName ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.FileName != value)
                {
                    WillChangeValue("fileName");
                    _scriptConnection.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged("FileName");
                }
            }
        }

        [Export("host")]
        public string Host
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.Host ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.Host != value)
                {
                    WillChangeValue("host");
                    _scriptConnection.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }

        /// <summary>
        /// Boolean properties follow the same notify-on-change pattern as the string ones, with no
        /// null-to-empty mapping.
        /// </summary>
        [Export("isEmbeddedScript")]
        public bool IsEmbeddedScript
        {
            get
            {
                // False is returned when there is no wrapped object.
                if (_scriptConnection == null)
                    return default(Boolean);
                return _scriptConnection.IsEmbeddedScript;
            }
            set
            {
                if (_scriptConnection.IsEmbeddedScript != value)
                {
                    WillChangeValue("isEmbeddedScript");
                    _scriptConnection.IsEmbeddedScript = value;
                    DidChangeValue("isEmbeddedScript");
                    OnPropertyChanged("IsEmbeddedScript");
                }
            }
        }

        /// <summary>
        /// Password and SafePassword are separate keys backed by separate fields; setting one
        /// neither reads nor changes the other.
        /// </summary>
        [Export("password")]
        public string Password
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.Password ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.Password != value)
                {
                    WillChangeValue("password");
                    _scriptConnection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// The exported key "run64BitsMode" keeps the property's spelling, including "Bits", and
        /// must match the string used in the setter and in the switch below.
        /// </summary>
        [Export("run64BitsMode")]
        public bool Run64BitsMode
        {
            get
            {
                if (_scriptConnection == null)
                    return default(Boolean);
                return _scriptConnection.Run64BitsMode;
            }
            set
            {
                if (_scriptConnection.Run64BitsMode != value)
                {
                    WillChangeValue("run64BitsMode");
                    _scriptConnection.Run64BitsMode = value;
                    DidChangeValue("run64BitsMode");
                    OnPropertyChanged("Run64BitsMode");
                }
            }
        }

        [Export("runAsAdministrator")]
        public bool RunAsAdministrator
        {
            get
            {
                if (_scriptConnection == null)
                    return default(Boolean);
                return _scriptConnection.RunAsAdministrator;
            }
            set
            {
                if (_scriptConnection.RunAsAdministrator != value)
                {
                    WillChangeValue("runAsAdministrator");
                    _scriptConnection.RunAsAdministrator = value;
                    DidChangeValue("runAsAdministrator");
                    OnPropertyChanged("RunAsAdministrator");
                }
            }
        }

        /// <summary>
        /// Same notify-on-change pattern as Password, writing only to SafePassword.
        /// </summary>
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.SafePassword ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    _scriptConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        /// <summary>
        /// Last exported key; any property added after it needs the same Export name, the same
        /// manual notification pair and a matching case in the switch below.
        /// </summary>
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (_scriptConnection == null)
                    return default(String);
                return _scriptConnection.UserName ?? string.Empty;
            }
            set
            {
                if (_scriptConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    _scriptConnection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        private static readonly string[] _automaticallyNotifiesObserversPropertyNames = null;

        /// <summary>
        /// The Objective-C runtime calls this on the class to decide whether setting a key sends
        /// key-value observing notifications automatically. Returning false for the exported keys
        /// stops a duplicate notification alongside the setters' own WillChangeValue and
        /// DidChangeValue calls.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (_automaticallyNotifiesObserversPropertyNames != null)
                if (_automaticallyNotifiesObserversPropertyNames.Contains(key))
                    return false;

            // Keys are matched case-sensitively and must equal the Export names exactly; an
            // exported key missing here would fall through to true and get automatic notifications
            // on top of the manual ones.
            switch (key)
            {
                case "arguments":
                case "domain":
                case "embeddedScript":
                case "fileName":
                case "host":
                case "isEmbeddedScript":
                case "password":
                case "run64BitsMode":
                case "runAsAdministrator":
                case "safePassword":
                case "userName":
                    return false;
            }

            // Any other key, including those of the NSObject base, keeps the default automatic
            // behaviour.
            return true;
        }
    }
}
