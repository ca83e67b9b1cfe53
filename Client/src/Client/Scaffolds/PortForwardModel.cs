/*
 * Wraps a PortForward rule in an NSObject so that Cocoa key-value bindings can read and edit it.
 * Each exported getter reads from the wrapped rule, giving null or 0 when there is no rule and an
 * empty string for null text. Each setter acts only when the value changes: it brackets the write
 * with WillChangeValue and DidChangeValue under the exported key, then raises PropertyChanged with
 * the C# property name. Mode is shown as one entry of a cached list of enum entries, matched by
 * integer value.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;
namespace Client.Scaffolds
{
    public class PortForwardModel : NSObject
    {
        /// <summary>
        /// Backing delegate for PropertyChanged; the public event's add and remove forward here so
        /// that OnPropertyChanged can read it.
        /// </summary>
        event PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// The rule that every property reads and writes; edits go straight into this instance.
        /// </summary>
        PortForward portForward;
        private static readonly string[] excludedPropertyNames;

        private NSArray _availableModes;

        /// <summary>
        /// Used when the native runtime creates the object from a handle; it starts with a new,
        /// empty rule.
        /// </summary>
        public PortForwardModel(IntPtr handle) : base(handle)
        {
            portForward = new PortForward();
        }

        /// <summary>
        /// Keeps a reference to the caller's rule, so the caller sees every change made through the
        /// bindings.
        /// </summary>
        public PortForwardModel(PortForward portForward)
        {
            this.portForward = portForward;
        }

        // "description" is already defined, but we need to shadow again.
        [Export("description")]
        public string PortForwardDescription
        {
            get
            {
                if (portForward == null)
                {
                    return null;
                }

                return portForward.Description ?? string.Empty;
            }
            set
            {
                // An equal value returns without any notification. WillChangeValue comes before
                // the write and DidChangeValue after it, so observers get the old value and then
                // the new one.
                if (portForward.Description != value)
                {
                    WillChangeValue("description");
                    portForward.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged("PortForwardDescription");
                }
            }
        }

        #region Destination

        [Export("destination")]
        public string Destination
        {
            get
            {
                if (portForward == null)
                {
                    return null;
                }

                return portForward.Destination ?? string.Empty;
            }
            set
            {
                if (portForward.Destination != value)
                {
                    WillChangeValue("destination");
                    portForward.Destination = value;
                    DidChangeValue("destination");
                    OnPropertyChanged("Destination");
                }
            }
        }

        #endregion

        #region Destination port

        [Export("destinationPort")]
        public int DestinationPort
        {
            get
            {
                if (portForward == null)
                {
                    return 0;
                }
                return portForward.DestinationPort;
            }
            set
            {
                if (portForward.DestinationPort != value)
                {
                    WillChangeValue("destinationPort");
                    portForward.DestinationPort = value;
                    DidChangeValue("destinationPort");
                    OnPropertyChanged("DestinationPort");
                }
            }
        }

        #endregion

        #region ID

        /// <summary>
        /// The key is "iD", not "id", and the same string must appear in the export, in
        /// Will/DidChangeValue and in AutomaticallyNotifiesObserversForKey.
        /// </summary>
        [Export("iD")]
        public string ID
        {
            get
            {
                if (portForward == null)
                {
                    return null;
                }

                return portForward.ID ?? string.Empty;
            }
            set
            {
                if (portForward.ID != value)
                {
                    WillChangeValue("iD");
                    portForward.ID = value;
                    DidChangeValue("iD");
                    OnPropertyChanged("ID");
                }
            }
        }

        #endregion

        #region Source

        [Export("source")]
        public string Source
        {
            get
            {
                if (portForward == null)
                {
                    return null;
                }

                return portForward.Source ?? string.Empty;
            }
            set
            {
                if (portForward.Source != value)
                {
                    WillChangeValue("source");
                    portForward.Source = value;
                    DidChangeValue("source");
                    OnPropertyChanged("Source");
                }
            }
        }

        #endregion

        #region Source port

        [Export("sourcePort")]
        public int SourcePort
        {
            get
            {
                if (portForward == null)
                {
                    return 0;
                }
                return portForward.SourcePort;
            }
            set
            {
                if (portForward.SourcePort != value)
                {
                    WillChangeValue("sourcePort");
                    portForward.SourcePort = value;
                    DidChangeValue("sourcePort");
                    OnPropertyChanged("SourcePort");
                }
            }
        }

        #endregion

        #region Observing notifications

        /// <summary>
        /// Tells Cocoa which keys it should notify for on its own. The six keys whose setters call
        /// Will/DidChangeValue return false, so those manual calls drive their notifications. Any
        /// other key, such as "mode", returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // The exclusion list is checked first; when it is null, this check is skipped.
            if (excludedPropertyNames != null && excludedPropertyNames.Contains(key))
            {
                return false;
            }

            if (key == "description"
                || key == "destination"
                || key == "destinationPort"
                || key == "iD"
                || key == "source"
                || key == "sourcePort")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this.propertyChanged += value;
            }
            remove
            {
                this.propertyChanged -= value;
            }
        }

        /// <summary>
        /// Copies the delegate to a local first, so that the null test and the call use the same
        /// handler.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region Scaffolding

        [Export("availableModes")]
        public NSArray AvailableModes
        {
            get
            {
                // Built on the first read and cached, so later reads, including each Mode lookup,
                // return the same array.
                if (_availableModes == null)
                {
                    _availableModes = UIHelper.GetEnumValues<PortForwardMode>(null);
                }
                return _availableModes;
            }
        }

        [Export("isLocal")]
        public bool IsLocal
        {
            get
            {
                // True only when the rule's mode is Local.
                return portForward.Mode == PortForwardMode.Local;
            }
        }

        [Export("mode")]
        public EnumValueModel Mode
        {
            // Turns AvailableModes into a managed sequence on every read and returns null if no
            // entry matches.
            get
            {
                // The entry of AvailableModes that holds the rule's mode.
                return System.Linq.Enumerable.FirstOrDefault(NSArray.FromArray<EnumValueModel>(AvailableModes), IsCurrentMode);
            }
            set
            {
                WillChangeValue("mode");
                // A null entry, or an integer that is not a defined PortForwardMode such as an
                // out-of-range value, falls back to Local. This setter writes with no equality
                // check and raises no PropertyChanged event.
                if (value != null && Enum.IsDefined(typeof(PortForwardMode), value.Value))
                {
                    portForward.Mode = (PortForwardMode)value.Value;
                }
                else
                {
                    portForward.Mode = PortForwardMode.Local;
                }
                DidChangeValue("mode");
            }
        }

        /// <summary>
        /// Returns the wrapped rule itself, not a copy, so callers read the values the bindings
        /// edited.
        /// </summary>
        public PortForward PortForward
        {
            get
            {
                return portForward;
            }
        }

        /// <summary>
        /// The predicate for FirstOrDefault in Mode: it compares each entry's integer Value with
        /// the rule's mode cast to int.
        /// </summary>
        private bool IsCurrentMode(EnumValueModel mode)
        {
            return mode.Value == (int)portForward.Mode;
        }

        #endregion
    }
}
