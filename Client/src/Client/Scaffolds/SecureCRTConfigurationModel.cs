/*
 * Wraps a SecureCRTConfiguration in an NSObject so AppKit views can bind to its fields through
 * key-value coding, with each exported key mapped to one property of the wrapped object. Getters
 * read straight from the wrapped configuration, return a type default when none is held, and turn
 * a null string into an empty one. Setters write only when the value differs, bracket the write
 * with WillChangeValue and DidChangeValue on the exported key, and then raise PropertyChanged with
 * the C# property name, so both Cocoa observers and .NET listeners hear of the edit. Because those
 * calls are made by hand, AutomaticallyNotifiesObserversForKey turns automatic notification off
 * for the same keys. Edits made through this model land directly on the wrapped instance, and
 * ToXml serializes that instance as it stands.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.DotNet;
using RemoteDesktopManager.AddOn;

using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    public class SecureCRTConfigurationModel : NSObject
    {
        /// <summary>
        /// The wrapped configuration that every property reads and writes; only the constructors
        /// set it, and the getters allow it to be null while the setters require it to be non-null.
        /// </summary>
        private SecureCRTConfiguration _secureCRTConfiguration;

        /// <summary>
        /// Cache for the availableConnectModes key, filled on first read and reused afterwards.
        /// </summary>
        private NSArray _availableConnectModesValues;
        
        /// <summary>
        /// Raised after each write with the .NET property name rather than the lowercase key, for
        /// example "Host" where Cocoa observers see "host".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Called with a native handle when the Objective-C runtime creates the managed peer, for
        /// example when a nib instantiates this class; it starts from a fresh configuration.
        /// </summary>
        public SecureCRTConfigurationModel(System.IntPtr handle) : base(handle)
        {
            this._secureCRTConfiguration = new SecureCRTConfiguration();
        }

        /// <summary>
        /// Keeps the given configuration without copying it, so edits made through this model are
        /// visible to whoever passed it in; passing null leaves the getters returning defaults.
        /// </summary>
        public SecureCRTConfigurationModel(SecureCRTConfiguration secureCRTConfiguration)
        {
            this._secureCRTConfiguration = secureCRTConfiguration;
        }

        // Host
        [Export("host")]
        public string Host
        {
            get
            {
                // With no configuration the getter returns null, but with a configuration whose
                // Host is null it returns "", so bindings see an empty string for an unset field.
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.Host ?? String.Empty;
            }
            set
            {
                // Skipping equal values means observers get no change notification when the same
                // text is committed again.
                if (_secureCRTConfiguration.Host != value)
                {
                    // WillChangeValue comes before the write and DidChangeValue after it, so
                    // observers that ask for the old value during the will-change phase still
                    // receive it.
                    this.WillChangeValue("host");
                    _secureCRTConfiguration.Host = value;
                    this.DidChangeValue("host");

                    OnPropertyChanged("Host");
                }
            }
        }

        // NewTab
        [Export("newTab")]
        public bool NewTab
        {
            get
            {
                // Without a configuration, a bound checkbox reads as unchecked.
                if (_secureCRTConfiguration == null)
                    return false;
                return _secureCRTConfiguration.NewTab;
            }
            set
            {
                if (_secureCRTConfiguration.NewTab != value)
                {
                    this.WillChangeValue("newTab");
                    _secureCRTConfiguration.NewTab = value;
                    this.DidChangeValue("newTab");

                    OnPropertyChanged("NewTab");
                }
            }
        }

        // OtherParameters
        [Export("otherParameters")]
        public string OtherParameters
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.OtherParameters ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.OtherParameters != value)
                {
                    this.WillChangeValue("otherParameters");
                    _secureCRTConfiguration.OtherParameters = value;
                    this.DidChangeValue("otherParameters");

                    OnPropertyChanged("OtherParameters");
                }
            }
        }

        // Password
        [Export("password")]
        public string Password
        {
            get
            {
                // Same null-to-empty rule as Host: a stored null password reads as "", so the
                // getter cannot tell an unset password from an empty one.
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.Password ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.Password != value)
                {
                    this.WillChangeValue("password");
                    _secureCRTConfiguration.Password = value;
                    this.DidChangeValue("password");

                    OnPropertyChanged("Password");
                }
            }
        }

        // SafePassword
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.SafePassword ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.SafePassword != value)
                {
                    this.WillChangeValue("safePassword");
                    _secureCRTConfiguration.SafePassword = value;
                    this.DidChangeValue("safePassword");

                    OnPropertyChanged("SafePassword");
                }
            }
        }

        // SessionName
        [Export("sessionName")]
        public string SessionName
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.SessionName ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.SessionName != value)
                {
                    this.WillChangeValue("sessionName");
                    _secureCRTConfiguration.SessionName = value;
                    this.DidChangeValue("sessionName");

                    OnPropertyChanged("SessionName");
                }
            }
        }

        // SessionTabName
        [Export("sessionTabName")]
        public string SessionTabName
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.SessionTabName ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.SessionTabName != value)
                {
                    this.WillChangeValue("sessionTabName");
                    _secureCRTConfiguration.SessionTabName = value;
                    this.DidChangeValue("sessionTabName");

                    OnPropertyChanged("SessionTabName");
                }
            }
        }

        // SharedSessionsDirectory
        [Export("sharedSessionsDirectory")]
        public string SharedSessionsDirectory
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.SharedSessionsDirectory ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.SharedSessionsDirectory != value)
                {
                    this.WillChangeValue("sharedSessionsDirectory");
                    _secureCRTConfiguration.SharedSessionsDirectory = value;
                    this.DidChangeValue("sharedSessionsDirectory");

                    OnPropertyChanged("SharedSessionsDirectory");
                }
            }
        }

        // UserName
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (_secureCRTConfiguration == null)
                    return null;
                return _secureCRTConfiguration.UserName ?? String.Empty;
            }
            set
            {
                if (_secureCRTConfiguration.UserName != value)
                {
                    this.WillChangeValue("userName");
                    _secureCRTConfiguration.UserName = value;
                    this.DidChangeValue("userName");

                    OnPropertyChanged("UserName");
                }
            }
        }

        // WaitDelay
        [Export("waitDelay")]
        public int WaitDelay
        {
            get
            {
                // Returns 0 when no configuration is held, which is the same value a configuration
                // with a zero delay gives, so callers cannot tell the two cases apart.
                if (_secureCRTConfiguration == null)
                    return 0;
                return _secureCRTConfiguration.WaitDelay;
            }
            set
            {
                if (_secureCRTConfiguration.WaitDelay != value)
                {
                    this.WillChangeValue("waitDelay");
                    _secureCRTConfiguration.WaitDelay = value;
                    this.DidChangeValue("waitDelay");

                    OnPropertyChanged("WaitDelay");
                }
            }
        }
        
        /// <summary>
        /// Returns false for every key whose setter calls WillChangeValue and DidChangeValue
        /// itself, so observers get one notification per change rather than two. Any key not
        /// listed keeps automatic notification.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            string[] disableAutomaticNotification = null;

            if (disableAutomaticNotification != null && disableAutomaticNotification.Contains(key))
                return false;

            // Each label matches the key a setter passes to WillChangeValue and DidChangeValue,
            // including connectMode; a new hand-notifying property needs a case here too, or
            // observers would be notified twice.
            switch (key)
            {
                case "host":
                case "newTab":
                case "otherParameters":
                case "password":
                case "safePassword":
                case "sessionName":
                case "sessionTabName":
                case "sharedSessionsDirectory":
                case "userName":
                case "waitDelay":
                case "connectMode":
                    return false;
            }

            // Keys with no hand-written notification, such as availableConnectModes, fall through
            // to automatic notification.
            return true;
        }

        /// <summary>
        /// Exposes the wrapped instance itself, not a copy, so callers see every edit made through
        /// the bindings.
        /// </summary>
        public SecureCRTConfiguration SecureCRTConfiguration => _secureCRTConfiguration;

        /// <summary>
        /// Built by UIHelper.GetEnumValues on first access and then kept in the field, so every
        /// later read returns the same NSArray instance.
        /// </summary>
        [Export("availableConnectModes")]
        NSArray AvailableConnectModesArray => _availableConnectModesValues ?? (_availableConnectModesValues = UIHelper.GetEnumValues<SecureCRTConnectMode>());

        /// <summary>
        /// Has only a setter: a binding that picks an entry assigns it here, and the entry's Value
        /// is stored as the connect mode.
        /// </summary>
        [Export("connectMode")]
        EnumValueModel ConnectModeEnumValueModel
        {
            set
            {
                // Unlike the other setters, this one has no equality check, so every assignment
                // notifies observers even when the mode stays the same.
                WillChangeValue("connectMode");
                // A null entry, or a Value that matches no SecureCRTConnectMode member, stores the
                // enum value 0 instead of the entry's number.
                if (value != null && Enum.IsDefined(typeof(SecureCRTConnectMode), value.Value))
                    _secureCRTConfiguration.ConnectMode = (SecureCRTConnectMode)value.Value;
                else
                    _secureCRTConfiguration.ConnectMode = 0;    
                DidChangeValue("connectMode");

                // The name passed here is ConnectModeEnumValueModel, so .NET listeners must match
                // that name rather than ConnectMode or connectMode.
                OnPropertyChanged("ConnectModeEnumValueModel");
            }
        }

        /// <summary>
        /// Serializes the wrapped configuration in its current state, including every edit made
        /// through the setters; a configuration must be held.
        /// </summary>
        public string ToXml()
        {
            return _secureCRTConfiguration.ToXml();
        }
    }
}
