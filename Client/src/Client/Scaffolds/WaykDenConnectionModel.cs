/*
 * Wraps a WaykDenConnection so Cocoa bindings can use its Host under the key-value coding key
 * "host". When Host is set, the model sends manual KVO will/did-change notifications and then
 * raises the .NET PropertyChanged event, since automatic KVO notification is turned off for that
 * key.
 */
using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using System.ComponentModel;

namespace Client.Scaffolds
{
    public class WaykDenConnectionModel : NSObject
    {
        readonly WaykDenConnection waykDenConnection;
        
        /// <summary>
        /// Used when the object is created from a native handle; a new connection is made here, so
        /// that connection is never null.
        /// </summary>
        public WaykDenConnectionModel (IntPtr handle) : base (handle)
        {
            this.waykDenConnection = new WaykDenConnection();
        }
        
        public WaykDenConnectionModel(WaykDenConnection waykDenConnection)
        {
            this.waykDenConnection = waykDenConnection;
        }

        public event PropertyChangedEventHandler PropertyChanged;
   
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        [Export("host")]
        public string Host
        {
            get
            {
                // Returns null only when there is no connection; a null Host is reported as an
                // empty string.
                if (waykDenConnection == null)
                {
                    return null;
                }
                if (waykDenConnection.Host == null)
                    return string.Empty;
                return waykDenConnection.Host;
            }
            set
            {
                // Notifications fire only on a real change, with WillChangeValue before the
                // assignment and DidChangeValue after it.
                if (waykDenConnection.Host != value)
                {
                    WillChangeValue("host");
                    waykDenConnection.Host = value;
                    DidChangeValue("host");
                    this.OnPropertyChanged("host");
                }
            }
        }

        /// <summary>
        /// This list is empty, so only the "host" check below turns automatic notification off.
        /// </summary>
        private static readonly string[] _keysAffectingValue = { };

        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (null != _keysAffectingValue)
            {
                if (_keysAffectingValue.Contains(key))
                {
                    return false;
                }
            }
            // Automatic notification is disabled here because the setter already sends the
            // notifications by hand, which would otherwise be sent twice.
            if (key == "host")
            {
                return false;
            }
            return true;
        }
    }
}
