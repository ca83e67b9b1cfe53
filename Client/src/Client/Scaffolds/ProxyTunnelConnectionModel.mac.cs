/*
 * Wraps a ProxyTunnelConnectionMac so Cocoa bindings and .NET listeners can edit its host, port,
 * credential, local endpoint and proxy fields through key-value coding. Each property getter reads
 * straight from the wrapped object, and each setter writes to it only when the value differs,
 * bracketing the write with WillChangeValue/DidChangeValue and then raising PropertyChanged.
 * AutomaticallyNotifiesObserversForKey turns off automatic notification for these keys, so the
 * manual bracketing is the only notification observers get. The proxy type is exposed as an
 * EnumValueModel chosen from a cached list of enum entries and mapped back to ProxyTunnelType on
 * write.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ModelFramework;

namespace Client.Scaffolds
{
    /// <summary>
    /// Derives from NSObject so that the Export attributes make each property reachable by its
    /// camelCase key from Objective-C bindings.
    /// </summary>
    public class ProxyTunnelConnectionMacModel : NSObject
    {
        /// <summary>
        /// Raised with the PascalCase C# property name, while KVO observers receive the camelCase
        /// exported key for the same change.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every property reads and writes this instance; the ProxyTunnelConnectionMac property
        /// hands the same reference back to callers.
        /// </summary>
        private ProxyTunnelConnectionMac proxyTunnelConnectionMac;

        private static readonly string[] manualNotificationKeys;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    
        /// <summary>
        /// Used when the Objective-C side creates the managed object from a native handle; it
        /// starts with a new, empty connection so that the getters have something to read.
        /// </summary>
        public ProxyTunnelConnectionMacModel(nint handle)
            : base(handle)
        {
            proxyTunnelConnectionMac = new ProxyTunnelConnectionMac();
        }

        /// <summary>
        /// Wraps a connection supplied by the caller, and all later edits are written into that
        /// instance.
        /// </summary>
        public ProxyTunnelConnectionMacModel(ProxyTunnelConnectionMac proxyTunnelConnectionMac)
        {
            this.proxyTunnelConnectionMac = proxyTunnelConnectionMac;
        }

        [Export("host")]
        public string Host
        {
            // A missing wrapped object yields null, while a missing Host yields an empty string,
            // so a bound text field receives "" rather than nil for an unset value.
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.Host == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.Host;
            }
            set
            {
                // An unchanged value returns without notifying, so assigning the same host twice
                // produces no KVO or PropertyChanged traffic.
                if (this.proxyTunnelConnectionMac.Host != value)
                {
                    // Observers get the will-change call while the old value is still stored and
                    // the did-change call after the new one is in place; PropertyChanged comes
                    // last.
                    WillChangeValue("host");
                    this.proxyTunnelConnectionMac.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged("Host");
                }
            }
        }
        
        [Export("localHost")]
        public string LocalHost
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.LocalHost == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.LocalHost;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.LocalHost != value)
                {
                    WillChangeValue("localHost");
                    this.proxyTunnelConnectionMac.LocalHost = value;
                    DidChangeValue("localHost");
                    OnPropertyChanged("LocalHost");
                }
            }
        }
        
        [Export("localPort")]
        public int LocalPort
        {
            // Numeric getters fall back to 0 and the boolean getter falls back to false when there
            // is no wrapped object, because these types have no null.
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return 0;

                return this.proxyTunnelConnectionMac.LocalPort;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.LocalPort != value)
                {
                    WillChangeValue("localPort");
                    this.proxyTunnelConnectionMac.LocalPort = value;
                    DidChangeValue("localPort");
                    OnPropertyChanged("LocalPort");
                }
            }
        }

        [Export("password")]
        public string Password
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.Password == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.Password;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.Password != value)
                {
                    WillChangeValue("password");
                    this.proxyTunnelConnectionMac.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }
        
        [Export("port")]
        public int Port
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return 0;

                return this.proxyTunnelConnectionMac.Port;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.Port != value)
                {
                    WillChangeValue("port");
                    this.proxyTunnelConnectionMac.Port = value;
                    DidChangeValue("port");
                    OnPropertyChanged("Port");
                }
            }
        }

        [Export("proxyHost")]
        public string ProxyHost
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.ProxyHost == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.ProxyHost;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.ProxyHost != value)
                {
                    WillChangeValue("proxyHost");
                    this.proxyTunnelConnectionMac.ProxyHost = value;
                    DidChangeValue("proxyHost");
                    OnPropertyChanged("ProxyHost");
                }
            }
        }
        
        [Export("proxyPort")]
        public int ProxyPort
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return 0;

                return this.proxyTunnelConnectionMac.ProxyPort;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.ProxyPort != value)
                {
                    WillChangeValue("proxyPort");
                    this.proxyTunnelConnectionMac.ProxyPort = value;
                    DidChangeValue("proxyPort");
                    OnPropertyChanged("ProxyPort");
                }
            }
        }

        /// <summary>
        /// Follows the same empty-string-for-null and change-only-on-difference pattern as
        /// Password, under its own key.
        /// </summary>
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.SafePassword == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.SafePassword;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    this.proxyTunnelConnectionMac.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        [Export("usedAsProxyWithSSHShell")]
        public bool UsedAsProxyWithSSHShell
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return false;

                return this.proxyTunnelConnectionMac.UsedAsProxyWithSSHShell;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.UsedAsProxyWithSSHShell != value)
                {
                    WillChangeValue("usedAsProxyWithSSHShell");
                    this.proxyTunnelConnectionMac.UsedAsProxyWithSSHShell = value;
                    DidChangeValue("usedAsProxyWithSSHShell");
                    OnPropertyChanged("UsedAsProxyWithSSHShell");
                }
            }
        }
        
        [Export("username")]
        public string Username
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                if (this.proxyTunnelConnectionMac.Username == null)
                    return String.Empty;

                return this.proxyTunnelConnectionMac.Username;
            }
            set
            {
                if (this.proxyTunnelConnectionMac.Username != value)
                {
                    WillChangeValue("username");
                    this.proxyTunnelConnectionMac.Username = value;
                    DidChangeValue("username");
                    OnPropertyChanged("Username");
                }
            }
        }

        /// <summary>
        /// Cocoa asks this per key; returning false for a key means the runtime adds no
        /// notifications of its own, leaving only the setters' WillChangeValue/DidChangeValue
        /// pairs.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (manualNotificationKeys != null && manualNotificationKeys.Contains(key))
            {
                return false;
            }

            // Lists every exported settable key, including proxyType, which is changed only
            // through SetProxyType. Keys outside the list, such as availableProxyTypes, keep
            // automatic notification.
            if (new string[] { "host",
                               "localHost", "localPort",
                               "password",
                               "port",
                               "proxyHost", "proxyPort",
                               "proxyType",
                               "safePassword",
                               "usedAsProxyWithSSHShell",
                               "username"}.Contains(key))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Built lazily on first access and then reused.
        /// </summary>
        private NSArray availableProxyTypes = null;

        [Export("availableProxyTypes")]
        public NSArray AvailableProxyTypes
        {
            get
            {
                // Caching means every read returns the same NSArray, so the item returned by
                // ProxyType is always an element of this array.
                if (this.availableProxyTypes == null)
                {
                    this.availableProxyTypes = UIHelper.GetEnumValues<ProxyTunnelType>(null);
                }

                return this.availableProxyTypes;
            }
        }

        public ProxyTunnelConnectionMac ProxyTunnelConnectionMac { get { return this.proxyTunnelConnectionMac; } }

        /// <summary>
        /// Presents the wrapped enum value as one of the EnumValueModel entries in
        /// AvailableProxyTypes.
        /// </summary>
        [Export("proxyType")]
        public EnumValueModel ProxyType
        {
            get
            {
                if (this.proxyTunnelConnectionMac == null)
                    return null;

                // Linear scan over the cached entries: the first entry whose Value equals the
                // enum's integer is returned, null entries are skipped, and null is returned when
                // nothing matches.
                for (nuint i = 0; i < this.AvailableProxyTypes.Count; i++)
                {
                    EnumValueModel item = this.AvailableProxyTypes.GetItem<EnumValueModel>(i);
                    if (item != null && this.FindProxyType(item))
                        return item;
                }

                return null;
            }
            // A null selection, or an integer that is not a defined ProxyTunnelType (for example
            // 99), stores ProxyTunnelType.None; otherwise the integer is cast back to the enum.
            set { if (value == null || !Enum.IsDefined(typeof(ProxyTunnelType), value.Value))
                     this.SetProxyType(ProxyTunnelType.None);
                  else
                     this.SetProxyType((ProxyTunnelType)value.Value); }
        }

        /// <summary>
        /// Unlike the other setters, this method has no equality check and raises no
        /// PropertyChanged, so each call sends one KVO will/did pair for proxyType even when the
        /// type does not change.
        /// </summary>
        public void SetProxyType(ProxyTunnelType type)
        {
            WillChangeValue("proxyType");
            this.proxyTunnelConnectionMac.ProxyType = type;
            DidChangeValue("proxyType");
        }

        /// <summary>
        /// Compares the entry's integer Value with the wrapped enum cast to int, so an entry
        /// matches only when it carries that enum's numeric value.
        /// </summary>
        private bool FindProxyType(EnumValueModel val)
        {
            return val.Value == (int)this.proxyTunnelConnectionMac.ProxyType;
        }
    }
}
