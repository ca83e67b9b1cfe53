/*
 * Wraps a PasswordComplexity business object in an NSObject so Cocoa bindings and key-value
 * observing can read and edit it through exported keys. Each exported getter reads from the
 * wrapped object and falls back to a default when that object is null. Each setter writes through
 * to the wrapped object and then notifies twice: once through the Cocoa Will/Did change calls and
 * once through the .NET PropertyChanged event. AutomaticallyNotifiesObserversForKey turns off
 * Cocoa's automatic notices for the keys whose setters send their own.
 */
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.ComponentModel;
using System.Linq;

namespace Client.Scaffolds
{
    public class PasswordComplexityModel : NSObject
    {
        #region Protected Methods

        /// <summary>
        /// Passes the C# property name, not the exported key, so .NET listeners get
        /// "MinimumLengthCount" while Cocoa observers get "minimumLengthCount" for the same change.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Any key listed here is reported as not auto-notified before the switch is consulted; the
        /// list is empty, so the switch decides every key.
        /// </summary>
        private static readonly string[] _privatedynamicProperties = { };
        /// <summary>
        /// The object behind every exported property; reads and writes go straight through to it.
        /// </summary>
        private PasswordComplexity _privatepasswordComplexity;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Constructor taking a native handle, used when the Objective-C side creates the object;
        /// it starts with a new PasswordComplexity, so the wrapped object is not null.
        /// </summary>
        public PasswordComplexityModel(IntPtr handle) : base(handle)
        {
            this._privatepasswordComplexity = new PasswordComplexity();
        }

        /// <summary>
        /// Wraps the caller's instance, so edits made through this model show up on that instance.
        /// </summary>
        public PasswordComplexityModel(PasswordComplexity passwordComplexity)
        {
            _privatepasswordComplexity = passwordComplexity;
        }

        #endregion

        #region Public Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Properties

        [Export("iD")]
        public string ID
        {
            get
            {
                // A null wrapped object reads as null, but a null ID reads as an empty string, so
                // callers only see null when nothing is wrapped.
                return _privatepasswordComplexity == null ? null : (_privatepasswordComplexity.ID == null ? string.Empty : _privatepasswordComplexity.ID);
            }
            set
            {
                // Compares against the stored ID, not the getter's result: if the stored ID is
                // null and the value is "", this counts as a change even though the getter already
                // returned "".
                if (_privatepasswordComplexity.ID != value)
                {
                    // Will and Did bracket the write so observers can get the old and new values;
                    // this manual pair is needed because the key's automatic notification is
                    // turned off.
                    WillChangeValue("iD");
                    _privatepasswordComplexity.ID = value;
                    DidChangeValue("iD");
                    this.OnPropertyChanged("ID");
                }
            }
        }
        /// <summary>
        /// Read-only, so this class never raises a change notice for length.
        /// </summary>
        [Export("length")]
        public int Length
        {
            get
            {
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.Length;
            }
        }
        [Export("minimumLengthCount")]
        public int MinimumLengthCount
        {
            get
            {
                // Like the other counts, this reads as 0 when nothing is wrapped; the setter below
                // follows the same compare, notify and raise order as ID.
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.MinimumLengthCount;
            }
            set
            {
                if (_privatepasswordComplexity.MinimumLengthCount != value)
                {
                    WillChangeValue("minimumLengthCount");
                    _privatepasswordComplexity.MinimumLengthCount = value;
                    DidChangeValue("minimumLengthCount");
                    this.OnPropertyChanged("MinimumLengthCount");
                }
            }
        }
        [Export("minimumLowerCaseCount")]
        public int MinimumLowerCaseCount
        {
            get
            {
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.MinimumLowerCaseCount;
            }
            set
            {
                if (_privatepasswordComplexity.MinimumLowerCaseCount != value)
                {
                    WillChangeValue("minimumLowerCaseCount");
                    _privatepasswordComplexity.MinimumLowerCaseCount = value;
                    DidChangeValue("minimumLowerCaseCount");
                    this.OnPropertyChanged("MinimumLowerCaseCount");
                }
            }
        }
        [Export("minimumNumericCount")]
        public int MinimumNumericCount
        {
            get
            {
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.MinimumNumericCount;
            }
            set
            {
                if (_privatepasswordComplexity.MinimumNumericCount != value)
                {
                    WillChangeValue("minimumNumericCount");
                    _privatepasswordComplexity.MinimumNumericCount = value;
                    DidChangeValue("minimumNumericCount");
                    this.OnPropertyChanged("MinimumNumericCount");
                }
            }
        }
        [Export("minimumSymbolCount")]
        public int MinimumSymbolCount
        {
            get
            {
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.MinimumSymbolCount;
            }
            set
            {
                if (_privatepasswordComplexity.MinimumSymbolCount != value)
                {
                    WillChangeValue("minimumSymbolCount");
                    _privatepasswordComplexity.MinimumSymbolCount = value;
                    DidChangeValue("minimumSymbolCount");
                    this.OnPropertyChanged("MinimumSymbolCount");
                }
            }
        }
        [Export("minimumUpperCaseCount")]
        public int MinimumUpperCaseCount
        {
            get
            {
                return _privatepasswordComplexity == null ? 0 : _privatepasswordComplexity.MinimumUpperCaseCount;
            }
            set
            {
                if (_privatepasswordComplexity.MinimumUpperCaseCount != value)
                {
                    WillChangeValue("minimumUpperCaseCount");
                    _privatepasswordComplexity.MinimumUpperCaseCount = value;
                    DidChangeValue("minimumUpperCaseCount");
                    this.OnPropertyChanged("MinimumUpperCaseCount");
                }
            }
        }
        [Export("name")]
        public string Name
        {
            get
            {
                // Uses the same null mapping as ID: an empty string for a null name, and null only
                // when nothing is wrapped.
                return _privatepasswordComplexity == null ? null : (_privatepasswordComplexity.Name == null ? string.Empty : _privatepasswordComplexity.Name);
            }
            set
            {
                if (_privatepasswordComplexity.Name != value)
                {
                    WillChangeValue("name");
                    _privatepasswordComplexity.Name = value;
                    DidChangeValue("name");
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Cocoa asks this once per key. Returning false for the seven keys that have setters stops
        /// the runtime from sending its own change notices on top of the manual Will/Did calls. For
        /// example, "name" returns false, while "length" or any unlisted key falls to the default
        /// and returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Every branch below overwrites this starting value.
            bool automatic = false;

            if (_privatedynamicProperties != null && _privatedynamicProperties.Contains(key))
            {
                automatic = false;
            }
            else
            {
                switch (key)
                {
                    case "iD":
                    case "minimumLengthCount":
                    case "minimumLowerCaseCount":
                    case "minimumNumericCount":
                    case "minimumSymbolCount":
                    case "minimumUpperCaseCount":
                    case "name":
                        automatic = false;
                        break;
                    default:
                        automatic = true;
                        break;
                }
            }

            return automatic;
        }
        
        /// <summary>
        /// Gives direct access to the wrapped object; writes made through it skip both notification
        /// paths, so neither observers nor PropertyChanged listeners hear about them.
        /// </summary>
        public PasswordComplexity PasswordComplexity
        {
            get
            {
                return _privatepasswordComplexity;
            }
        }

        #endregion
    }
}
