/*
 * Exposes a RemoteShare business object to Cocoa bindings through key-value coding, with each
 * field as an exported property that reads from and writes to the wrapped instance. Getters return
 * null, false or zero when there is no instance, and turn a null text field into an empty string.
 * Setters skip writes that change nothing. Otherwise they wrap the write in WillChangeValue and
 * DidChangeValue and then raise PropertyChanged. Automatic notification is turned off for these
 * keys, so the manual calls are the only ones Cocoa observers receive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Foundation;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class RemoteShareModel : NSObject
    {
        /// <summary>
        /// Every exported property reads and writes this instance directly, so edits show up in
        /// whatever object the RemoteShare property hands out.
        /// </summary>
        private RemoteShare _ds;

        /// <summary>
        /// Called with a native handle when the object is created from the Objective-C side; it
        /// starts with a new, empty RemoteShare so the setters have something to write to.
        /// </summary>
        public RemoteShareModel(IntPtr handle) : base(handle)
        {
            _ds = new RemoteShare();
        }

        /// <summary>
        /// Keeps the caller's reference, so edits made through this model change the caller's
        /// object.
        /// </summary>
        public RemoteShareModel(RemoteShare remoteShare)
        {
            _ds = remoteShare;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local first so the null check and the call see the same
        /// delegate.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        [Export("allowMaximum")]
        public bool AllowMaximum
        {
            get
            {
                return _ds?.AllowMaximum == true;
            }
            set
            {
                // Assigning the current value sends no notification at all.
                if (_ds.AllowMaximum != value)
                {
                    // The will/did pair must surround the write. Automatic notification is off for
                    // this key, so without it Cocoa observers would not be told of the change.
                    WillChangeValue("allowMaximum");
                    _ds.AllowMaximum = value;
                    DidChangeValue("allowMaximum");
                    OnPropertyChanged(nameof(this.AllowMaximum));
                }
            }
        }

        [Export("caption")]
        public string Caption
        {
            get
            {
                // Without an object this gives null, but a null Caption on an existing object
                // gives "".
                return _ds == null ? null : (_ds.Caption ?? string.Empty);
            }
            set
            {
                if (_ds.Caption != value)
                {
                    WillChangeValue("caption");
                    _ds.Caption = value;
                    DidChangeValue("caption");
                    OnPropertyChanged(nameof(this.Caption));
                }
            }
        }

        /// <summary>
        /// The key is description while the C# name is RemoteShareDescription: the will/did calls
        /// use the key and PropertyChanged uses the C# name.
        /// </summary>
        [Export("description")]
        public string RemoteShareDescription
        {
            get
            {
                return _ds == null ? null : (_ds.Description ?? string.Empty);
            }
            set
            {
                if (_ds.Description != value)
                {
                    WillChangeValue("description");
                    _ds.Description = value;
                    DidChangeValue("description");
                    OnPropertyChanged(nameof(this.RemoteShareDescription));
                }
            }
        }

        [Export("maximumAllowed")]
        public uint MaximumAllowed
        {
            get
            {
                return _ds?.MaximumAllowed ?? 0;
            }
            set
            {
                if (_ds.MaximumAllowed != value)
                {
                    WillChangeValue("maximumAllowed");
                    _ds.MaximumAllowed = value;
                    DidChangeValue("maximumAllowed");
                    OnPropertyChanged(nameof(this.MaximumAllowed));
                }
            }
        }

        [Export("name")]
        public string Name
        {
            get
            {
                return _ds == null ? null : (_ds.Name ?? string.Empty);
            }
            set
            {
                if (_ds.Name != value)
                {
                    WillChangeValue("name");
                    _ds.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged(nameof(this.Name));
                }
            }
        }

        [Export("path")]
        public string Path
        {
            get
            {
                return _ds == null ? null : (_ds.Path ?? string.Empty);
            }
            set
            {
                if (_ds.Path != value)
                {
                    WillChangeValue("path");
                    _ds.Path = value;
                    DidChangeValue("path");
                    OnPropertyChanged(nameof(this.Path));
                }
            }
        }

        [Export("status")]
        public string Status
        {
            get
            {
                return _ds == null ? null : (_ds.Status ?? string.Empty);
            }
            set
            {
                if (_ds.Status != value)
                {
                    WillChangeValue("status");
                    _ds.Status = value;
                    DidChangeValue("status");
                    OnPropertyChanged(nameof(this.Status));
                }
            }
        }

        [Export("type")]
        public string Type
        {
            get
            {
                return _ds == null ? null : (_ds.Type ?? string.Empty);
            }
            set
            {
                if (_ds.Type != value)
                {
                    WillChangeValue("type");
                    _ds.Type = value;
                    DidChangeValue("type");
                    OnPropertyChanged(nameof(this.Type));
                }
            }
        }

        /// <summary>
        /// Returning false for the eight wrapped keys leaves only the setters' explicit
        /// WillChangeValue/DidChangeValue calls, so each change is reported once; any other key
        /// keeps automatic notification.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            List<string> dynamic_properties = null;

            if (dynamic_properties != null && dynamic_properties.Contains(key))
            {
                return false;
            }

            switch (key)
            {
                case "allowMaximum":
                case "caption":
                case "description":
                case "maximumAllowed":
                case "name":
                case "path":
                case "status":
                case "type":
                    return false;
            }

            return true;
        }

        public RemoteShare RemoteShare
        {
            get { return _ds; }
        }
    }
}
