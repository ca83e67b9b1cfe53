/*
 * Wraps a ProxySettings object as an NSObject so that Cocoa bindings and key-value observing can
 * read and edit it by key, and it also raises a .NET PropertyChanged event for the same edits.
 * Each exported property reads through to the wrapped object. A missing wrapped object reads as
 * null, false or zero, and a null string reads as an empty string. Setters compare first, then
 * wrap the assignment in WillChangeValue and DidChangeValue, then raise PropertyChanged. Automatic
 * KVO notification is switched off for the exported keys, so these manual calls do the notifying.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;

namespace Client.Scaffolds
{
	public class ProxySettingsModel : NSObject
	{
		private ProxySettings proxySettings;

		/// <summary>
		/// Used when the runtime creates the object from a native handle; it starts with a fresh
		/// ProxySettings so the setters have an object to write into.
		/// </summary>
		public ProxySettingsModel (nint handle) : base (handle)
		{
			proxySettings = new ProxySettings();
		}

		/// <summary>
		/// Keeps the caller's object rather than a copy, so edits made here change that object
		/// directly. The getters allow null here, but the setters dereference proxySettings and so
		/// need a non-null object.
		/// </summary>
		public ProxySettingsModel(ProxySettings proxySettings)
		{
			this.proxySettings = proxySettings;
		}

		#region Observer

		public event  System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Receives the C# property name, such as "Address", not the lower-case KVO key.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		#endregion

		#region Scaffolding methods

		/// <summary>
		/// Keys whose change notifications are sent by hand; it also lists proxySettingsType and
		/// proxySettings, which the switch below does not.
		/// </summary>
		static readonly string[] __mt_notification_exceptions = {
			"address",
			"bypassList",
			"proxySettingsType",
			"bypassOnLocal",
			"domain",
			"password",
			"port",
			"safePassword",
			"userName",
			"useSpecificCredential",
			"proxySettings"
		};

		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// A listed key such as "port" returns false here. A key not in the array, such as
			// "availableProxySettingTypes", goes on and ends up returning true, so the runtime
			// notifies for it automatically.
			if (__mt_notification_exceptions != null && System.Linq.Enumerable.Contains(__mt_notification_exceptions, key))
				return false;

			switch (key) {
			case "address":
			case "bypassList":
			case "bypassOnLocal":
			case "domain":
			case "password":
			case "port":
			case "safePassword":
			case "userName":
			case "useSpecificCredential":
				return false;
			}

			return true;
		}
		#endregion

		Foundation.NSArray _availableProxySettingTypes;

		#region "Bindings Type"

		[Export ("availableProxySettingTypes")]
		public Foundation.NSArray AvailableProxySettingTypes
		{
			get
			{
				// Built on the first read and cached for every later read.
				if (this._availableProxySettingTypes == null)
					this._availableProxySettingTypes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ProxySettingType>(new Daldevel.RemoteDesktopManager.ProxySettingType[1], null);
				return this._availableProxySettingTypes;
			}
		}

		[Export ("proxySettingsType")]
		public EnumValueModel ProxySettingsTypeValue
		{
			set
			{
				// This setter notifies on every assignment, even when the type does not change,
				// because it makes no comparison first.
				this.WillChangeValue("proxySettingsType");
				// A null value, or an integer that is not a defined ProxySettingType member, is
				// stored as None rather than being rejected.
				if (value == null || !Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.ProxySettingType), value.Value))
					this.proxySettings.ProxySettingType = Daldevel.RemoteDesktopManager.ProxySettingType.None;
				else
					this.proxySettings.ProxySettingType = (Daldevel.RemoteDesktopManager.ProxySettingType)value.Value;
				this.DidChangeValue("proxySettingsType");
			}
		}

		#endregion

		#region Property

		private bool IsProxySettingTypeSelected(EnumValueModel enumValueModel)
		{
			// Matches by integer, so a model whose Value equals the current type cast to int
			// counts as selected.
			return enumValueModel.Value == (int)this.proxySettings.ProxySettingType;
		}

		#endregion

		#region "Bindings"

		[Export ("address")]
		public string Address
		{
			get
			{
				// A missing wrapped object gives null, while a null Address gives an empty string.
				if (proxySettings == null)
					return null;

				if (proxySettings.Address == null)
					return String.Empty;
				return proxySettings.Address;
			}
			set
			{
				// String != compares by value, so assigning the same text again sends no
				// notification and raises no event.
				if (this.proxySettings.Address != value)
				{
					this.WillChangeValue("address");
					this.proxySettings.Address = value;
					this.DidChangeValue("address");
					// Raised after DidChangeValue, so KVO observers have already seen the new
					// value.
					OnPropertyChanged("Address");
				}

			}
		}

		[Export ("bypassList")]
		public string BypassList
		{
			get
			{
				if (proxySettings == null)
					return null;

				if (proxySettings.BypassList == null)
					return String.Empty;
				return proxySettings.BypassList;
			}
			set
			{
				if (this.proxySettings.BypassList != value)
				{
					this.WillChangeValue("bypassList");
					this.proxySettings.BypassList = value;
					this.DidChangeValue("bypassList");
					OnPropertyChanged("BypassList");
				}

			}
		}

		[Export ("bypassOnLocal")]
		public bool BypassOnLocal
		{
			get
			{
				if (proxySettings == null)
					return false;
				return proxySettings.BypassOnLocal;
			}
			set
			{
				// As with the string setters, an unchanged bool is ignored.
				if (this.proxySettings.BypassOnLocal != value)
				{
					this.WillChangeValue("bypassOnLocal");
					this.proxySettings.BypassOnLocal = value;
					this.DidChangeValue("bypassOnLocal");
					OnPropertyChanged("BypassOnLocal");
				}
			}
		}

		[Export ("domain")]
		public string Domain
		{
			get
			{
				if (proxySettings == null)
					return null;

				if (proxySettings.Domain == null)
					return String.Empty;
				return proxySettings.Domain;
			}
			set
			{
				if (this.proxySettings.Domain != value)
				{
					this.WillChangeValue("domain");
					this.proxySettings.Domain = value;
					this.DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}

			}
		}

		[Export ("password")]
		public string Password
		{
			get
			{
				if (proxySettings == null)
					return null;

				if (proxySettings.Password == null)
					return String.Empty;
				return proxySettings.Password;
			}
			set
			{
				if (this.proxySettings.Password != value)
				{
					this.WillChangeValue("password");
					this.proxySettings.Password = value;
					this.DidChangeValue("password");
					OnPropertyChanged("Password");
				}

			}
		}

		[Export ("port")]
		public int Port
		{
			get
			{
				// Reads as 0 with no wrapped object; the setter stores any int without a range
				// check.
				if (proxySettings == null)
					return 0;

				return proxySettings.Port;
			}
			set
			{
				if (this.proxySettings.Port != value)
				{
					this.WillChangeValue("port");
					this.proxySettings.Port = value;
					this.DidChangeValue("port");
					OnPropertyChanged("Port");
				}

			}
		}

		[Export ("safePassword")]
		public string SafePassword
		{
			get
			{
				if (proxySettings == null)
					return null;

				// Follows the same null-to-empty rule as Password, kept as a separate key.
				if (proxySettings.SafePassword == null)
					return String.Empty;

				return proxySettings.SafePassword;
			}
			set
			{
				if (this.proxySettings.SafePassword != value)
				{
					this.WillChangeValue("safePassword");
					this.proxySettings.SafePassword = value;
					this.DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export ("userName")]
		public string UserName
		{
			get 
			{ 
				if (proxySettings == null)
					return null;
				
				if (proxySettings.UserName == null)
					return String.Empty;
				return proxySettings.UserName; 
			}
			set
			{ 
				if (this.proxySettings.UserName != value)
				{
					this.WillChangeValue("userName");
					this.proxySettings.UserName = value; 
					this.DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}

			}
		}

		[Export ("useSpecificCredential")]
		public bool UseSpecificCredential
		{
			get
			{
				if (proxySettings == null)
					return false;
				return proxySettings.UseSpecificCredential;
			}
			set
			{
				// Only a real change flips the flag and notifies.
				if (this.proxySettings.UseSpecificCredential != value)
				{
					this.WillChangeValue("useSpecificCredential");
					this.proxySettings.UseSpecificCredential = value;
					this.DidChangeValue("useSpecificCredential");
					OnPropertyChanged("UseSpecificCredential");
				}
			}
		}

		#endregion
	}
}
