/*
 * Exposes a WebCustomAutoFillHtmlItem business object as an NSObject, so Cocoa key-value coding
 * and bindings can read and edit its fields through the exported keys. Each getter reads through
 * to the wrapped item. Each setter writes to the item only when the new value differs, wraps the
 * write in WillChangeValue/DidChangeValue, and then raises the .NET PropertyChanged event.
 * Automatic KVO notification is switched off for every exported key, so these manual calls are the
 * only KVO notices observers get for them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{

    public class WebCustomAutoFillHtmlItemModel : NSObject
    {
        /// <summary>
        /// Called when the native runtime creates the object from a handle. It gets a fresh empty
        /// item because the setters write to the item without checking it for null.
        /// </summary>
        public WebCustomAutoFillHtmlItemModel(IntPtr handle) : base(handle)
        {
            _WebCustomAutoFillHtmlItem = new WebCustomAutoFillHtmlItem();
        }

        /// <summary>
        /// Wraps the caller's own instance, so edits made through the exported keys change that
        /// object directly. With a null item the getters return null or false, but the setters need
        /// an item.
        /// </summary>
        public WebCustomAutoFillHtmlItemModel(WebCustomAutoFillHtmlItem webCustomAutoFillHtmlItem)
        {
            _WebCustomAutoFillHtmlItem = webCustomAutoFillHtmlItem;
        }

        /// <summary>
        /// Explicit backing delegate, so OnPropertyChanged can take a local copy of it before
        /// invoking.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copying to a local first means a handler removed between the null test and the call
            // cannot turn the invocation into a null call.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The wrapped item that every exported property reads from and writes to.
        /// </summary>
        private WebCustomAutoFillHtmlItem _WebCustomAutoFillHtmlItem { get; set; }

        [Export("formID")]
        public string FormID
        {
            // Gives null only when there is no wrapped item, and an empty string when the item
            // exists but its FormID is null. Example: an item with FormID null yields "", while a
            // missing item yields null.
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.FormID == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.FormID;
            }
            set
            {
                // This is ordinal string equality, so assigning the same text again sends no
                // notifications. The getter shows null as "", but this comparison uses the raw
                // value, so assigning "" over a stored null counts as a change and notifies.
                if (_WebCustomAutoFillHtmlItem.FormID != value)
                {
                    // Will must come before the write and Did after it, so KVO can capture the old
                    // value and observers see the new one only after it is stored.
                    WillChangeValue("formID");
                    _WebCustomAutoFillHtmlItem.FormID = value;
                    DidChangeValue("formID");
                    // The .NET event uses the C# property name, while KVO uses the lower-camel
                    // exported key.
                    OnPropertyChanged("FormID");
                }
            }
        }

        [Export("htmlControlID")]
        public string HtmlControlID
        {
            // Same null-versus-empty mapping as FormID. The other string properties below follow
            // the same pattern.
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.HtmlControlID == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.HtmlControlID;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.HtmlControlID != value)
                {
                    WillChangeValue("htmlControlID");
                    _WebCustomAutoFillHtmlItem.HtmlControlID = value;
                    DidChangeValue("htmlControlID");
                    OnPropertyChanged("HtmlControlID");
                }
            }
        }

        [Export("inputType")]
        public string InputType
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.InputType == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.InputType;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.InputType != value)
                {
                    WillChangeValue("inputType");
                    _WebCustomAutoFillHtmlItem.InputType = value;
                    DidChangeValue("inputType");
                    OnPropertyChanged("InputType");
                }
            }
        }

        [Export("name")]
        public string Name
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.Name == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.Name;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.Name != value)
                {
                    WillChangeValue("name");
                    _WebCustomAutoFillHtmlItem.Name = value;
                    DidChangeValue("name");
                    OnPropertyChanged("Name");
                }
            }
        }

        [Export("prompt")]
        public bool Prompt
        {
            get
            {
                // With no wrapped item, bool properties report false rather than null.
                if (_WebCustomAutoFillHtmlItem == null)
                    return false;
                return _WebCustomAutoFillHtmlItem.Prompt;
            }
            set
            {
                // Same compare, notify and write sequence as the string properties, applied to a
                // bool.
                if (_WebCustomAutoFillHtmlItem.Prompt != value)
                {
                    WillChangeValue("prompt");
                    _WebCustomAutoFillHtmlItem.Prompt = value;
                    DidChangeValue("prompt");
                    OnPropertyChanged("Prompt");
                }
            }
        }

        [Export("secure")]
        public bool Secure
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return false;
                return _WebCustomAutoFillHtmlItem.Secure;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.Secure != value)
                {
                    WillChangeValue("secure");
                    _WebCustomAutoFillHtmlItem.Secure = value;
                    DidChangeValue("secure");
                    OnPropertyChanged("Secure");
                }
            }
        }

        /// <summary>
        /// Follows the same read-through and manual-notification pattern as the other string keys.
        /// The value passes through unchanged in both directions.
        /// </summary>
        [Export("secureSafeValue")]
        public string SecureSafeValue
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.SecureSafeValue == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.SecureSafeValue;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.SecureSafeValue != value)
                {
                    WillChangeValue("secureSafeValue");
                    _WebCustomAutoFillHtmlItem.SecureSafeValue = value;
                    DidChangeValue("secureSafeValue");
                    OnPropertyChanged("SecureSafeValue");
                }
            }
        }

        [Export("secureValue")]
        public string SecureValue
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.SecureValue == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.SecureValue;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.SecureValue != value)
                {
                    WillChangeValue("secureValue");
                    _WebCustomAutoFillHtmlItem.SecureValue = value;
                    DidChangeValue("secureValue");
                    OnPropertyChanged("SecureValue");
                }
            }
        }

        /// <summary>
        /// The KVO key "value" here is exported explicitly, and its setter sends the manual
        /// notifications like the other keys.
        /// </summary>
        [Export("value")]
        public string Value
        {
            get
            {
                if (_WebCustomAutoFillHtmlItem == null)
                    return null;
                if (_WebCustomAutoFillHtmlItem.Value == null)
                    return String.Empty;
                return _WebCustomAutoFillHtmlItem.Value;
            }
            set
            {
                if (_WebCustomAutoFillHtmlItem.Value != value)
                {
                    WillChangeValue("value");
                    _WebCustomAutoFillHtmlItem.Value = value;
                    DidChangeValue("value");
                    OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Keys listed here opt out of automatic notification before the switch runs. The list is
        /// empty, so the Contains check never matches.
        /// </summary>
        private static readonly string[] _toBeManuallyObserved = new string[] {
            };

        /// <summary>
        /// Exported as the class-level selector that KVO queries for each key, before deciding
        /// whether to send change notices on its own.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public new static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (_toBeManuallyObserved != null && _toBeManuallyObserved.Contains(key))
                return false;

            // All nine exported keys return false because their setters already call
            // WillChangeValue/DidChangeValue. Leaving automatic notification on would notify
            // observers twice per change.
            switch (key)
            {
                case "formID":
                case "htmlControlID":
                case "inputType":
                case "name":
                case "prompt":
                case "secure":
                case "secureSafeValue":
                case "secureValue":
                case "value":
                    return false;
            }

            // Any key not listed keeps the default automatic KVO behaviour.
            return true;
        }
    }
}
