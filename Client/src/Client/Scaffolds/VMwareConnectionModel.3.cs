/*
 * Wraps a VMWareConnection as an NSObject so its fields can be bound through key-value coding and
 * also observed through INotifyPropertyChanged. Each exported getter reads through to the wrapped
 * connection and substitutes false or an empty string for missing values. Each setter writes only
 * when the value differs, wraps the write in WillChangeValue/DidChangeValue, and then raises
 * PropertyChanged. Automatic key-value notification is turned off for these keys, so observers are
 * notified once, by the setters. The console category is exposed as an EnumValueModel chosen from
 * a list of enum values that is built once and cached.
 */
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public class VMwareConnectionModel : NSObject
	{
		/// <summary>
		/// Backing delegate for PropertyChanged, changed only by the compare-exchange loops in add
		/// and remove.
		/// </summary>
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Getters tolerate a null connection here, but setters write straight to it.
		/// </summary>
		private VMWareConnection _vmwareConnection;

		/// <summary>
		/// Built on the first read of AvailableConsoleCategories and reused afterwards.
		/// </summary>
		private NSArray consoleCategories;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				var a = _propertyChanged;
				PropertyChangedEventHandler h;

				// CompareExchange stores h2 only if the field still holds h. If another thread
				// changed it meanwhile, the call returns that newer value into a, and the loop
				// retries by combining with it, so no concurrent subscription is lost.
				do
				{
					h = a;
					var h2 = (PropertyChangedEventHandler)Delegate.Combine(h, value);
					a = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, h2, h);
				}
				while (a != h);
			}

			remove
			{
				var a = _propertyChanged;
				PropertyChangedEventHandler h;
				// Same retry loop as add. Delegate.Remove returns the list unchanged when value is
				// not subscribed.
				do
				{
					h = a;
					var h2 = (PropertyChangedEventHandler)Delegate.Remove(h, value);
					a = System.Threading.Interlocked.CompareExchange(ref _propertyChanged, h2, h);
				}
				while (a != h);
			}
		}

		protected void OnPropertyChanged(string name)
		{
			// Copying to a local keeps a concurrent remove from nulling the field between the null
			// check and the call.
			var changed = _propertyChanged;

			if (changed != null)
				changed(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Used when the runtime creates the managed object from a native handle; it starts with a
		/// fresh connection.
		/// </summary>
		public VMwareConnectionModel(IntPtr handle) : base(handle) { this._vmwareConnection = new VMWareConnection(); }

		/// <summary>
		/// Stores the caller's instance itself, so edits made through this model change that
		/// object. A null argument makes the getters return null or false.
		/// </summary>
		public VMwareConnectionModel(VMWareConnection vMwareConnection) { this._vmwareConnection = vMwareConnection; }

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			// A null connection reads as false.
			get { return this._vmwareConnection?.AlwaysAskForPassword ?? false; }
			set
			{
				if (this._vmwareConnection.AlwaysAskForPassword != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// key-value observers see the old and the new value. PropertyChanged then
					// fires last.
					WillChangeValue("alwaysAskForPassword");
					this._vmwareConnection.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged(nameof(AlwaysAskForPassword));
				}
			}
		}

		[Export("domain")]
		public string Domain
		{
			// A null connection gives null, while a null Domain on an existing connection gives an
			// empty string.
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.Domain ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.Domain != value)
				{
					WillChangeValue("domain");
					this._vmwareConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged(nameof(Domain));
				}
			}
		}

		[Export("fileName")]
		public string FileName
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.FileName ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.FileName != value)
				{
					WillChangeValue("fileName");
					this._vmwareConnection.FileName = value;
					DidChangeValue("fileName");
					OnPropertyChanged(nameof(FileName));
				}
			}
		}

		[Export("fullscreen")]
		public bool Fullscreen
		{
			get { return this._vmwareConnection?.Fullscreen ?? false; }
			set
			{
				if (this._vmwareConnection.Fullscreen != value)
				{
					WillChangeValue("fullscreen");
					this._vmwareConnection.Fullscreen = value;
					DidChangeValue("fullscreen");
					OnPropertyChanged(nameof(Fullscreen));
				}
			}
		}

		[Export("otherParams")]
		public string OtherParams
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.OtherParams ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.OtherParams != value)
				{
					WillChangeValue("otherParams");
					this._vmwareConnection.OtherParams = value;
					DidChangeValue("otherParams");
					OnPropertyChanged(nameof(OtherParams));
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.Password ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.Password != value)
				{
					WillChangeValue("password");
					this._vmwareConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged(nameof(Password));
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.SafePassword ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					this._vmwareConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged(nameof(SafePassword));
				}
			}
		}

		[Export("server")]
		public string Server
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.Server ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.Server != value)
				{
					WillChangeValue("server");
					this._vmwareConnection.Server = value;
					DidChangeValue("server");
					OnPropertyChanged(nameof(Server));
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get { return this._vmwareConnection == null ? null : this._vmwareConnection.UserName ?? string.Empty; }
			set
			{
				if (this._vmwareConnection.UserName != value)
				{
					WillChangeValue("userName");
					this._vmwareConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged(nameof(UserName));
				}
			}
		}

		[Export("useWindowsCredential")]
		public bool UseWindowsCredential
		{
			get { return this._vmwareConnection?.UseWindowsCredential ?? false; }
			set
			{
				if (this._vmwareConnection.UseWindowsCredential != value)
				{
					WillChangeValue("useWindowsCredential");
					this._vmwareConnection.UseWindowsCredential = value;
					DidChangeValue("useWindowsCredential");
					OnPropertyChanged(nameof(UseWindowsCredential));
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public static new bool AutomaticallyNotifiesObserversForKey(String key)
		{
			// These keys return false because their setters send change notifications themselves;
			// leaving them automatic would notify observers twice. Any other key keeps automatic
			// notification.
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

			return true;
		}

		[Export("availableConsoleCategories")]
		public NSArray AvailableConsoleCategories
		{
			get
			{
				if (this.consoleCategories == null)
				{
					// Holds one EnumValueModel per VMWareConsoleCategory value, and
					// ConsoleCategory searches it.
					this.consoleCategories = UIHelper.GetEnumValues<VMWareConsoleCategory>();
				}

				return this.consoleCategories;
			}
		}

		[Export("consoleCategory")]
		public EnumValueModel ConsoleCategory
		{
			get
			{
				// Returns the list entry whose Value equals the stored category cast to int, or
				// null if no entry matches.
				return this._vmwareConnection == null ? null : this.AvailableConsoleCategories.ToManagedArray<EnumValueModel>().FirstOrDefault(i => i.Value == (int)this._vmwareConnection.VMWareCategory);
			}
			set
			{
				// Unlike the other setters, this one has no equality check and does not raise
				// PropertyChanged, so key-value observers are notified even when the category is
				// unchanged.
				WillChangeValue("consoleCategory");
				// A null value, or an integer that is not a defined VMWareConsoleCategory such as
				// 99, is stored as NonUpdatable.
				if (value == null || !Enum.IsDefined(typeof(VMWareConsoleCategory), value.Value))
				{
					this._vmwareConnection.VMWareCategory = VMWareConsoleCategory.NonUpdatable;
				}
				else
				{
					this._vmwareConnection.VMWareCategory = (VMWareConsoleCategory)value.Value;
				}
				DidChangeValue("consoleCategory");
			}
		}
	}
}
