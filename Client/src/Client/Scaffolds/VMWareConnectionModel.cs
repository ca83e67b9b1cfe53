using System;
using System.Linq;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Attributes;
using Daldevel.Utils.Mac;

namespace Client.Scaffolds
{
    /// <summary>
    /// Model class that wraps VMWareConnection and exposes bindable properties
    /// that can be used with AppKit's bindings.
    /// </summary>
    public class VMWareConnectionModel : NSObject
    {
        /// <summary>
        /// Value changed notifier.
        /// </summary>
        /// <value>The property changed.</value>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The wrapped connection.
        /// </summary>
        VMWareConnection Connection;

        /// <summary>
        /// Keys that never notify observers automatically.
        /// </summary>
        static readonly string[] KeysToExclude;

        /// <summary>
        /// Gets a value indicating whether <see cref="T:Client.Scaffolds.VMWareConnectionModel"/> always ask for password.
        /// </summary>
        /// <value><c>true</c> if always ask for password; otherwise, <c>false</c>.</value>
        [Export("alwaysAskForPassword")]
        public bool AlwaysAskForPassword
        {
            get
            {
                // With no connection, boolean getters report false and string getters report null.
                if (Connection == null)
                {
                    return false;
                }

                return Connection.AlwaysAskForPassword;
            }

            set
            {
                // Writing the value it already has sends no notification to either kind of
                // observer. This setter reads Connection without the null check that the getter
                // does.
                if (Connection.AlwaysAskForPassword != value)
                {
                    // WillChangeValue must come before the assignment and DidChangeValue after it,
                    // so observers see the old value and then the new one. The key is the exported
                    // camelCase name, while OnPropertyChanged gets the .NET property name.
                    WillChangeValue("alwaysAskForPassword");
                    Connection.AlwaysAskForPassword = value;
                    DidChangeValue("alwaysAskForPassword");
                    OnPropertyChanged("AlwaysAskForPassword");
                }
            }
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        [Export("domain")]
        public string Domain
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                // A connection field that is null is shown as an empty string, so a bound text
                // field gets "" rather than nil. For example, a Domain of null reads back as "".
                if (Connection.Domain == null)
                {
                    return string.Empty;
                }
                return Connection.Domain;
            }

            set
            {
                // The comparison is ordinal string equality, so null and "" count as different.
                // Setting "" over a stored null still notifies and stores "".
                if (Connection.Domain != value)
                {
                    WillChangeValue("domain");
                    Connection.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged("Domain");
                }
            }
        }

		/// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        [Export("fileName")]
        public string FileName
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.FileName == null)
                {
                    return string.Empty;
                }
                return Connection.FileName;
            }

            set
            {
                if (Connection.FileName != value)
                {
                    WillChangeValue("fileName");
                    Connection.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged("FileName");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the connection is fullscreen.
        /// </summary>
        /// <value><c>true</c> if fullscreen; otherwise, <c>false</c>.</value>
        [Export("fullscreen")]
        public bool Fullscreen
        {
            get
            {
                if (Connection == null)
                {
                    return false;
                }

                return Connection.Fullscreen;
            }

            set
            {
                if (Connection.Fullscreen != value)
                {
                    WillChangeValue("fullscreen");
                    Connection.Fullscreen = value;
                    DidChangeValue("fullscreen");
                    OnPropertyChanged("Fullscreen");
                }
            }
        }

        /// <summary>
        /// Gets other custom parameters
        /// </summary>
        /// <value>The other parameters.</value>
        [Export("otherParams")]
        public string OtherParams
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.OtherParams == null)
                {
                    return string.Empty;
                }
                return Connection.OtherParams;
            }

            set
            {
                if (Connection.OtherParams != value)
                {
                    WillChangeValue("otherParams");
                    Connection.OtherParams = value;
                    DidChangeValue("otherParams");
                    OnPropertyChanged("OtherParams");
                }
            }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>The password.</value>
        [Export("password")]
        public string Password
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.Password == null)
                {
                    return string.Empty;
                }
                return Connection.Password;
            }

            set
            {
                if (Connection.Password != value)
                {
                    WillChangeValue("password");
                    Connection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged("Password");
                }
            }
        }

        /// <summary>
        /// Gets the safe password.
        /// </summary>
        /// <value>The safe password.</value>
        [Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.SafePassword == null)
                {
                    return string.Empty;
                }
                return Connection.SafePassword;
            }

            set
            {
                if (Connection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    Connection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged("SafePassword");
                }
            }
        }

        /// <summary>
        /// Gets the server URI
        /// </summary>
        /// <value>The server.</value>
        [Export("server")]
        public string Server
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.Server == null)
                {
                    return string.Empty;
                }
                return Connection.Server;
            }

            set
            {
                if (Connection.Server != value)
                {
                    WillChangeValue("server");
                    Connection.Server = value;
                    DidChangeValue("server");
                    OnPropertyChanged("Server");
                }
            }
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        [Export("userName")]
        public string UserName
        {
            get
            {
                if (Connection == null)
                {
                    return null;
                }

                if (Connection.UserName == null)
                {
                    return string.Empty;
                }
                return Connection.UserName;
            }

            set
            {
                if (Connection.UserName != value)
                {
                    WillChangeValue("userName");
                    Connection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="Client.Scaffolds.VMWareConnectionModel"/> use windows credential
        /// </summary>
        /// <value><c>true</c> if use windows credential; otherwise, <c>false</c>.</value>
        [Export("useWindowsCredential")]
        public bool UseWindowsCredential
        {
            get
            {
                if (Connection == null)
                {
                    return false;
                }

                return Connection.UseWindowsCredential;
            }

            set
            {
                if (Connection.UseWindowsCredential != value)
                {
                    WillChangeValue("useWindowsCredential");
                    Connection.UseWindowsCredential = value;
                    DidChangeValue("useWindowsCredential");
                    OnPropertyChanged("UseWindowsCredential");
                }
            }
        }

		/// <summary>
		/// Tells whether observers of the given key are notified automatically.
		/// </summary>
		/// <returns><c>true</c>, if observers are notified automatically, <c>false</c> otherwise.</returns>
		/// <param name="key">Key.</param>
		[Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // Keys listed in KeysToExclude are turned off before the fixed list below is checked.
            // While that array is null, the check is skipped and only the switch decides.
            if (KeysToExclude != null)
            {
                if (Enumerable.Contains(KeysToExclude, key))
                {
                    return false;
                }
            }

            // Each key listed here is announced by hand in its setter with WillChangeValue and
            // DidChangeValue, so automatic notification is turned off for it. Any new exported
            // property that notifies by hand needs its key added here too.
            switch (key)
            {
                case "alwaysAskForPassword":
                case "domain":
                case "fileName":
                case "fullscreen":
                case "otherParams":
                case "password":
                case "safePassword":
                case "server":
                case "userName":
				case "useWindowsCredential":
                case "consoleCategory":
                    return false;
            }
            // Every other key keeps the default automatic
            // notification.
            return true;
        } 

        /// <summary>
        /// Represents AvailableConsoleCategories property
        /// </summary>        
        NSArray _availableConsoleCategories;

        /// <summary>
        /// Gets an array of console categories.
        /// </summary>
        /// <value>The console categories array.</value>
        [Export("availableConsoleCategories")]
        public NSArray AvailableConsoleCategories
        {
            get
            {
                // The list is built on the first read and cached for the life of the model. Later
                // reads return the same NSArray.
                if (_availableConsoleCategories == null)
                {
                    _availableConsoleCategories = UIHelper.GetEnumValues<VMWareConsoleCategory>(null);
                }
                return _availableConsoleCategories;   
            }
        }

        /// <summary>
        /// Returns true if the EnumValueModel item's value is the same as the model selected index value.
        /// </summary>
        /// <param name="item">Item.</param>
        bool IsCurrentConsoleCategory(EnumValueModel item)
        {
            // The comparison uses the integer value of the enum, so the item's Value must use the
            // same numbering as VMWareConsoleCategory.
            return item.Value == (int)Connection.VMWareCategory;
        }

        /// <summary>
        /// Sets the selected console category.
        /// </summary>
        /// <value>The console category.</value>
        [Export("consoleCategory")]
        public EnumValueModel ConsoleCategory
        {
            set 
            {
                // Unlike the other setters, this one does not compare old and new values, so
                // observers are notified even when the same category is set again.
                WillChangeValue("consoleCategory");
                // A null item, or one whose Value is not a defined VMWareConsoleCategory member,
                // falls back to RequiredLicensed. The stored category is never left outside the
                // enum.
                if (value == null || !Enum.IsDefined(typeof(VMWareConsoleCategory), value.Value))
                {
                    Connection.VMWareCategory = VMWareConsoleCategory.RequiredLicensed;
                }
                else
                {
                    Connection.VMWareCategory = (VMWareConsoleCategory)value.Value;
                }
                DidChangeValue("consoleCategory");
            }
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Client.Scaffolds.VMWareConnectionModel"/> class.
		/// </summary>
		/// <param name="handle">Handle.</param>
		public VMWareConnectionModel(nint handle) : base(handle)
        {
			// A model created from a native handle gets a new empty connection, so its getters and
			// setters have an object to work on.
			Connection = new VMWareConnection();
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="T:Client.Scaffolds.VMWareConnectionModel"/> class.
		/// </summary>
		/// <param name="vMWareConnection">The VMware connection.</param>
		public VMWareConnectionModel(VMWareConnection vMWareConnection)
		{
			// The passed connection is kept as is, and the setters write into it. If null is
			// passed, the getters return null or false, but the setters read Connection without
			// checking it.
			Connection = vMWareConnection;
		}

		/// <summary>
		/// Raises the property changed event.
		/// </summary>
		/// <param name="name">Name.</param>
		protected void OnPropertyChanged(string name)
        {
			// The delegate is copied to a local first, so a handler removed between the null check
			// and the call cannot make the call fail.
			var handler = PropertyChanged;
			if (handler != null)
			    handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
