/*
 * Wraps a VMRCConnection business object as an NSObject so Cocoa bindings can read and edit it
 * through key-value coding under the exported keys. Each settable property forwards to the wrapped
 * connection and guards against null on read. When a value really changes, the setter sends manual
 * KVO notices around the write and then raises the .NET PropertyChanged event.
 * AutomaticallyNotifiesObserversForKey switches off Cocoa's automatic notices for those keys, so
 * changes are not announced twice. The console type is exposed as a write-only EnumValueModel plus
 * a cached array of choices built by UIHelper.GetEnumValues.
 */
#region Using Directives

using Foundation;

using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;

#endregion

namespace Client.Scaffolds
{
    /// <summary>
    /// The connection is fixed by the constructor, and every exported property reads or writes that
    /// one VMRCConnection instance.
    /// </summary>
    public class VMRCConnectionModel : NSObject
    {
        /// <summary>
        /// Backing delegate for the PropertyChanged event; the custom add and remove accessors
        /// update it without a lock.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// The wrapped connection object; when it comes from the second constructor, the caller
		/// holds the same reference and sees every edit made here.
		/// </summary>
		private VMRCConnection _vMRCConnection;
		/// <summary>
		/// Lazily built list of console choices; filled on the first read of AvailableConsoleTypes
		/// and reused for every later read.
		/// </summary>
		private NSArray _availableConsoleTypes;

		/// <summary>
		/// Used when the native runtime creates the object from a handle; it starts with a fresh
		/// VMRCConnection so setters have something to write to.
		/// </summary>
		public VMRCConnectionModel(IntPtr handle)
			: base(handle)
		{
			this._vMRCConnection = new VMRCConnection();
		}

		/// <summary>
		/// Wraps an existing connection without copying it.
		/// </summary>
		public VMRCConnectionModel(VMRCConnection vMRCConnection)
		{
			this._vMRCConnection = vMRCConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
                // Standard lock-free subscribe: read the field, build the combined delegate, and
                // swap it in only if the field still holds what was read.
                PropertyChangedEventHandler current = this._propertyChanged; PropertyChangedEventHandler original;
				do {
					// If CompareExchange returns a different delegate, another thread subscribed
					// or unsubscribed in between, so the loop retries with that newer value and no
					// handler is lost.
					original = current; PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(original, value); current = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, combined, original);
				} while ((object)current != (object)original)
				;
			}
			remove
			{
                // Same compare-and-swap loop as add, but with Delegate.Remove; removing a handler
                // that is not subscribed leaves the list unchanged.
                PropertyChangedEventHandler current = this._propertyChanged; PropertyChangedEventHandler original;
				do {
					original = current; PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(original, value); current = System.Threading.Interlocked.CompareExchange(ref this._propertyChanged, reduced, original);
				} while ((object)current != (object)original)
				;
			}
		}

		/// <summary>
		/// Raises the .NET PropertyChanged event; it is separate from the KVO notices that Cocoa
		/// bindings observe.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
            // Copies the field to a local so that a concurrent unsubscribe cannot make it null
            // between the check and the call.
            PropertyChangedEventHandler handler = this._propertyChanged;

			if (handler != null)
            {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}


        #region Public Properties

        /// <summary>
        /// Exported under a KVO key that Cocoa bindings address by name, so the key string must
        /// match the one used in WillChangeValue, DidChangeValue and the switch below.
        /// </summary>
        [Export("authPassthrough")]
        public bool AuthPassthrough { 
            get 
            {
				// A null connection yields false instead of throwing, so a binding can still read
				// the key.
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.AuthPassthrough;
            } 
            set 
            {
                // Comparing first means that writing the current value sends no KVO notice and no
                // PropertyChanged event.
                if (this._vMRCConnection.AuthPassthrough != value)
                {
                    // Manual notice is required because automatic notification is off for this
                    // key; without the Will/Did pair, observers would never see the change.
                    WillChangeValue("authPassthrough");
                    this._vMRCConnection.AuthPassthrough = value;
                    DidChangeValue("authPassthrough");
                    // The .NET event uses its own name, which need not match the KVO key, so
                    // listeners must subscribe by that name.
                    this.OnPropertyChanged("AccessString");
                }
            } 
        }

        [Export("domain")]
        public string Domain { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                // A null string on the connection is returned as an empty string, so bound
                // controls get text rather than null; the setter still stores whatever it is
                // given, null included.
                if (_vMRCConnection.Domain == null)
                    return string.Empty;

                return _vMRCConnection.Domain;
            } 
            set 
            {
                if (this._vMRCConnection.Domain != value)
                {
                    WillChangeValue("domain");
                    this._vMRCConnection.Domain = value;
                    DidChangeValue("domain");
                    this.OnPropertyChanged("DomainString");
                }
            } 
        }

        [Export("forceUSLayout")]
        public bool ForceUSLayout { 
            get 
            {
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.ForceUSLayout;
            } 
            set 
            {
                if (this._vMRCConnection.ForceUSLayout != value)
                {
                    WillChangeValue("forceUSLayout");
                    this._vMRCConnection.ForceUSLayout = value;
                    DidChangeValue("forceUSLayout");
                    this.OnPropertyChanged("ForceUSLayoutString");
                }
            } 
        }

        [Export("fullsreen")]
        public bool Fullsreen { 
            get 
            {
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.Fullsreen;
            } 
            set 
            {
                if (this._vMRCConnection.Fullsreen != value)
                {
                    WillChangeValue("fullsreen");
                    this._vMRCConnection.Fullsreen = value;
                    DidChangeValue("fullsreen");
                    this.OnPropertyChanged("FullsreenString");
                }
            } 
        }

        /// <summary>
        /// Read-only and derived by VMRCConnection, so it keeps automatic notification, and no
        /// setter in this class sends a change notice under this key.
        /// </summary>
        [Export("hasPort")]
        public bool HasPort { 
            get 
            {
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.HasPort;
            }
        }

        [Export("hostname")]
        public string Hostname { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.Hostname == null)
                    return string.Empty;

                return _vMRCConnection.Hostname;
            } 
            set 
            {
                if (this._vMRCConnection.Hostname != value)
                {
                    WillChangeValue("hostname");
                    this._vMRCConnection.Hostname = value;
                    DidChangeValue("hostname");
                    this.OnPropertyChanged("HostnameString");
                }
            } 
        }

        /// <summary>
        /// Read-only value taken from the connection, with null mapped to an empty string like the
        /// other string keys.
        /// </summary>
        [Export("hostWithoutPort")]
        public string HostWithoutPort { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.HostWithoutPort == null)
                    return string.Empty;

                return _vMRCConnection.HostWithoutPort;
            }
        }

        [Export("password")]
        public string Password { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.Password == null)
                    return string.Empty;

                return _vMRCConnection.Password;
            } 
            set 
            {
                if (this._vMRCConnection.Password != value)
                {
                    WillChangeValue("password");
                    this._vMRCConnection.Password = value;
                    DidChangeValue("password");
                    this.OnPropertyChanged("PasswordString");
                }
            } 
        }

        /// <summary>
        /// Read-only; returns 0 when there is no connection.
        /// </summary>
        [Export("port")]
        public int Port { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.Int32);

                return _vMRCConnection.Port;
            }
        }

        [Export("promptForVMName")]
        public bool PromptForVMName { 
            get 
            {
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.PromptForVMName;
            } 
            set 
            {
                if (this._vMRCConnection.PromptForVMName != value)
                {
                    WillChangeValue("promptForVMName");
                    this._vMRCConnection.PromptForVMName = value;
                    DidChangeValue("promptForVMName");
                    this.OnPropertyChanged("PromptForVMNameString");
                }
            } 
        }

        /// <summary>
        /// Follows the same pattern as Password but reads and writes the separate SafePassword
        /// member of the connection.
        /// </summary>
        [Export("safePassword")]
        public string SafePassword { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.SafePassword == null)
                    return string.Empty;

                return _vMRCConnection.SafePassword;
            } 
            set 
            {
                if (this._vMRCConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    this._vMRCConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    this.OnPropertyChanged("SafePasswordString");
                }
            } 
        }

        [Export("userName")]
        public string UserName { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.UserName == null)
                    return string.Empty;

                return _vMRCConnection.UserName;
            } 
            set 
            {
                if (this._vMRCConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    this._vMRCConnection.UserName = value;
                    DidChangeValue("userName");
                    this.OnPropertyChanged("UserNameString");
                }
            } 
        }

        [Export("useVMPlayer")]
        public bool UseVMPlayer { 
            get 
            {
				if (_vMRCConnection == null)
					return default(bool);

                return _vMRCConnection.UseVMPlayer;
            } 
            set 
            {
                if (this._vMRCConnection.UseVMPlayer != value)
                {
                    WillChangeValue("useVMPlayer");
                    this._vMRCConnection.UseVMPlayer = value;
                    DidChangeValue("useVMPlayer");
                    this.OnPropertyChanged("UseVMPlayerString");
                }
            } 
        }

        [Export("vMid")]
        public string VMid { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.VMid == null)
                    return string.Empty;

                return _vMRCConnection.VMid;
            } 
            set 
            {
                if (this._vMRCConnection.VMid != value)
                {
                    WillChangeValue("vMid");
                    this._vMRCConnection.VMid = value;
                    DidChangeValue("vMid");
                    this.OnPropertyChanged("VMidString");
                }
            } 
        }

        [Export("vMName")]
        public string VMName { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.VMName == null)
                    return string.Empty;

                return _vMRCConnection.VMName;
            } 
            set 
            {
                if (this._vMRCConnection.VMName != value)
                {
                    WillChangeValue("vMName");
                    this._vMRCConnection.VMName = value;
                    DidChangeValue("vMName");
                    this.OnPropertyChanged("VMNameString");
                }
            } 
        }

        [Export("vMPathAndFile")]
        public string VMPathAndFile { 
            get 
            {
				if (_vMRCConnection == null)
					return default(System.String);

                if (_vMRCConnection.VMPathAndFile == null)
                    return string.Empty;

                return _vMRCConnection.VMPathAndFile;
            } 
            set 
            {
                if (this._vMRCConnection.VMPathAndFile != value)
                {
                    WillChangeValue("vMPathAndFile");
                    this._vMRCConnection.VMPathAndFile = value;
                    DidChangeValue("vMPathAndFile");
                    // The event name here is passed exactly as written; listeners must use this
                    // string, not the property name.
                    this.OnPropertyChanged("VM_x2F_PathAndFileString");
                }
            } 
        }
        #endregion

        #region Bindings
        /// <summary>
        /// Optional extra keys for which automatic KVO is switched off; when it is null, only the
        /// switch below decides.
        /// </summary>
        private static readonly string[] __bindingKeys;

        /// <summary>
        /// Cocoa asks this for each key; returning false means observers are told only through the
        /// manual WillChangeValue/DidChangeValue calls in the setters.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            if (__bindingKeys != null)
            {
                // A key listed here returns false even when the switch would return true.
                if (__bindingKeys.Contains(key)) 
                {
                    return false;
                }
            }

            // These fourteen keys are exactly the ones whose setters notify manually; a new
            // settable key must be added here, or observers would get both automatic and manual
            // notices.
            switch (key)
            {
            case "authPassthrough": return false;
            case "domain": return false;
            case "forceUSLayout": return false;
            case "fullsreen": return false;
            case "hostname": return false;
            case "password": return false;
            case "promptForVMName": return false;
            case "safePassword": return false;
            case "userName": return false;
            case "useVMPlayer": return false;
            case "vMid": return false;
            case "vMName": return false;
            case "vMPathAndFile": return false;
            case "consoleType": return false;
            }
            // Any key not listed, such as the read-only keys, keeps Cocoa's
            // automatic notification.
            return true;
        }
        #endregion

        #region Enums
        /// <summary>
        /// Console type choices for a bound list control, built once from the console type the
        /// connection has at the moment of first read.
        /// </summary>
        [Export("availableConsoleTypes")]
        public NSArray AvailableConsoleTypes
        {
            get 
            {
                // Once built, the array is not rebuilt, even after ConsoleTypeValue changes the
                // connection's console type.
                if (_availableConsoleTypes == null)
                {
                    // If the current console type is in DeprecatedConsoleTypes, the list is built
                    // from HiddenConsoleTypes; otherwise it is built from DeprecatedConsoleTypes.
                    if (VMwareVmrcConnectionTypeDescriptor.DeprecatedConsoleTypes.Contains(this._vMRCConnection.VMWareConsole))
                    {
                        _availableConsoleTypes = UIHelper.GetEnumValues(VMwareVmrcConnectionTypeDescriptor.HiddenConsoleTypes, null);
                    }
                    else
                    {
                        _availableConsoleTypes = UIHelper.GetEnumValues(VMwareVmrcConnectionTypeDescriptor.DeprecatedConsoleTypes, null);
                    } 
                }
                return _availableConsoleTypes;
            }
        }

        /// <summary>
        /// Write-only binding target for the selected console type; it converts an EnumValueModel
        /// back to VMWareConsoleType.
        /// </summary>
        [Export("consoleType")]
        public EnumValueModel ConsoleTypeValue {
            set {
                // The notice brackets the whole branch, so observers are told even when the value
                // falls back to the default.
                this.WillChangeValue("consoleType");
                // Enum.IsDefined rejects integers with no matching VMWareConsoleType member; for
                // example, a value of 999 with no such member takes the else branch.
                if (value != null && Enum.IsDefined(typeof(VMWareConsoleType), value.Value))
                {
                    this._vMRCConnection.VMWareConsole = (VMWareConsoleType)value.Value;
                }
                else
                {
                    // Null or undefined input resets the console to the enum's default value
                    // instead of storing an out-of-range integer.
                    this._vMRCConnection.VMWareConsole = default(VMWareConsoleType);
                }
                this.DidChangeValue("consoleType");
            }
        }

        /// <summary>
        /// Matches a choice against the connection's console type by comparing the integer value
        /// with the enum cast to int; a null argument would throw.
        /// </summary>
        private bool IsSelectedConsoleType(EnumValueModel consoleType)
        {
            return consoleType.Value == (int)this._vMRCConnection.VMWareConsole;
        }
        #endregion

    }
}
