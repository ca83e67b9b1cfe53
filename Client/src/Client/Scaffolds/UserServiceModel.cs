/*
 * Exposes a UserService object to Cocoa key-value coding and observing under the keys email, name,
 * type, url and version. Each setter skips unchanged values, then brackets the write with manual
 * WillChangeValue and DidChangeValue calls using key strings from Esapi.UserService, and
 * afterwards raises the .NET PropertyChanged event. AutomaticallyNotifiesObserversForKey turns off
 * automatic notification for those keys, so observers get one notification per change rather than
 * two.
 */
using System;
using AppKit;
using Foundation;
using Daldevel.Cloud.ApiWrapper.Models;
using System.ComponentModel;
using System.Linq;
using Daldevel.Utils.Mac;

namespace Client.Scaffolds
{
    public class UserServiceModel : NSObject
    {
        /// <summary>
        /// Backing object that every exported property reads and writes; one of the two
        /// constructors assigns it.
        /// </summary>
        private UserService userService;
        private static readonly string[] excludedProps;

        [Export("email")]
        public string Email
        {
            // Returns null only when there is no wrapped object, and an empty string when its
            // Email is null. Name, Type and Url follow the same pattern.
            get => userService is null ? null : userService.Email == null ? string.Empty : userService.Email;
            set
            {
                if (userService.Email != value)
                {
                    // The assignment sits between WillChangeValue and DidChangeValue so that
                    // observers can see both the old value and the new one.
                    WillChangeValue(Esapi.UserService.Email);
                    userService.Email = value;
                    DidChangeValue(Esapi.UserService.Email);
                    // .NET listeners receive the name prefixed with "userService.", not the
                    // exported key.
                    OnPropertyChanged("userService.Email");
                }
            }
        }

        [Export("name")]
        public string Name
        {
            get => userService is null ? null : userService.Name == null ? string.Empty : userService.Name;
            set
            {
                if (userService.Name != value)
                {
                    WillChangeValue(Esapi.UserService.Name);
                    userService.Name = value;
                    DidChangeValue(Esapi.UserService.Name);
                    OnPropertyChanged("userService.Name");
                }
            }
        }

        [Export("type")]
        public string Type
        {
            get => userService is null ? null : userService.Type == null ? string.Empty : userService.Type;
            set
            {
                if (userService.Type != value)
                {
                    WillChangeValue(Esapi.UserService.Type);
                    userService.Type = value;
                    DidChangeValue(Esapi.UserService.Type);
                    OnPropertyChanged("userService.Type");
                }
            }
        }

        [Export("url")]
        public string Url
        {
            get => userService is null ? null : userService.Url == null ? string.Empty : userService.Url;
            set
            {
                if (userService.Url != value)
                {
                    WillChangeValue(Esapi.UserService.Url);
                    userService.Url = value;
                    DidChangeValue(Esapi.UserService.Url);
                    OnPropertyChanged("userService.Url");
                }
            }
        }

        [Export("version")]
        public int Version
        {
            // With no wrapped object, Version reads as 0.
            get => userService is null ? 0 : userService.Version;
            set
            {
                if (userService.Version != value)
                {
                    WillChangeValue(Esapi.UserService.Version);
                    userService.Version = value;
                    DidChangeValue(Esapi.UserService.Version);
                    OnPropertyChanged("userService.Version");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the handler to a local first means a subscriber removed after the null check
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The Objective-C runtime asks about each key. Returning false for the five property keys
        /// leaves notification to the setters' manual calls. Keys found in excludedProps also
        /// return false, and every other key returns true.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (excludedProps != null)
            {
                if (excludedProps.Contains(key))
                    return false;
            }

            if (key == Esapi.UserService.Email ||
                key == Esapi.UserService.Name ||
                key == Esapi.UserService.Type ||
                key == Esapi.UserService.Url ||
                key == Esapi.UserService.Version)
            {
                return false;
            }
            return true;
        }
        #region Constructors

        // Called when created from unmanaged code
        public UserServiceModel(IntPtr handle) : base(handle)
        {
            // A fresh UserService means the getters return empty strings rather than null.
            userService = new UserService();
        }

        public UserServiceModel(UserService userService)
        {
            this.userService = userService;
        }

        #endregion
    }
}
