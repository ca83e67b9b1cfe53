/*
 * Wraps a WindowsExplorerConfiguration object in an NSObject so Cocoa bindings can read and write
 * its fields through exported key-value coding keys. The string and bool setters compare the new
 * value with the stored one. Only on a real change do they bracket the write with
 * WillChangeValue/DidChangeValue and then raise the .NET PropertyChanged event, so Cocoa observers
 * and .NET listeners both hear of it. AutomaticallyNotifiesObserversForKey turns off Cocoa's
 * automatic notices for those keys so the manual ones are not doubled. The view style is exposed
 * as an EnumValueModel picked from a list of FileViewStyle values that is built once, and ToXml
 * hands serialization to the wrapped object.
 */
using System.ComponentModel;
using Foundation;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public class WindowsExplorerConfigurationModel: NSObject
    {
        /// <summary>
        /// Getters return false or null when this is null, but the setters and ToXml use it
        /// directly, so it must be set before any write or serialization.
        /// </summary>
        private WindowsExplorerConfiguration _windowsExplorerConfiguration; 

        /// <summary>
        /// Used when the Objective-C runtime creates the managed peer for a native object; it
        /// starts from a new, empty configuration.
        /// </summary>
        public WindowsExplorerConfigurationModel (IntPtr handle) : base (handle)
        {
			_windowsExplorerConfiguration = new WindowsExplorerConfiguration();
        }

		/// <summary>
		/// Keeps the passed object itself, so writes through this model land on the caller's
		/// configuration; passing null leaves the getters returning defaults.
		/// </summary>
		public WindowsExplorerConfigurationModel (WindowsExplorerConfiguration windowsExplorerConfiguration)
		{
			_windowsExplorerConfiguration = windowsExplorerConfiguration;
		}

		/// <summary>
		/// Raised with the C# property name, unlike the camelCase KVO key, and only by the string
		/// and bool setters.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a handler removed between the check and
			// the call cannot cause a null invoke.
			var handler = PropertyChanged;
			if (handler != null)
			{
                handler(this, new PropertyChangedEventArgs(name));
			}
		}

		#region exposed

		[Export("closeSessionIfCannotNavigate")]
		public bool CloseSessionIfCannotNavigate
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return false;

				return _windowsExplorerConfiguration.CloseSessionIfCannotNavigate;
			}
			set
			{
				// An unchanged value returns here without any KVO notice or PropertyChanged event.
				if (_windowsExplorerConfiguration.CloseSessionIfCannotNavigate != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// observers can see both the old and the new value.
					this.WillChangeValue("closeSessionIfCannotNavigate");

					_windowsExplorerConfiguration.CloseSessionIfCannotNavigate = value;

					this.DidChangeValue("closeSessionIfCannotNavigate");
					OnPropertyChanged("CloseSessionIfCannotNavigate");
				}
			}
		}

		[Export("domain")]
		public string Domain
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				// A stored null is shown as an empty string, so bound text fields get "" rather
				// than nil; only a missing configuration yields null.
				return _windowsExplorerConfiguration.Domain != null ? _windowsExplorerConfiguration.Domain : string.Empty;
			}
			set
			{
				// String != compares text, so setting "abc" over "abc" raises nothing, but setting
				// "" over a stored null counts as a change even though the getter returned "" both
				// times.
				if (_windowsExplorerConfiguration.Domain != value)
				{
					this.WillChangeValue("domain");

					_windowsExplorerConfiguration.Domain = value;

					this.DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}

		[Export("folder")]
		public string Folder
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				return _windowsExplorerConfiguration.Folder != null ? _windowsExplorerConfiguration.Folder : string.Empty;
			}
			set
			{
				if (_windowsExplorerConfiguration.Folder != value)
				{
					this.WillChangeValue("folder");

					_windowsExplorerConfiguration.Folder = value;

					this.DidChangeValue("folder");
					OnPropertyChanged("Folder");
				}
			}
		}

		[Export("hideNavigationPane")]
		public bool HideNavigationPane
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return false;

				return _windowsExplorerConfiguration.HideNavigationPane;
			}
			set
			{
				if (_windowsExplorerConfiguration.HideNavigationPane != value)
				{
					this.WillChangeValue("hideNavigationPane");

					_windowsExplorerConfiguration.HideNavigationPane = value;

					this.DidChangeValue("hideNavigationPane");
					OnPropertyChanged("HideNavigationPane");
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				return _windowsExplorerConfiguration.Host != null ? _windowsExplorerConfiguration.Host : string.Empty;
			}
			set
			{
				if (_windowsExplorerConfiguration.Host != value)
				{
					this.WillChangeValue("host");

					_windowsExplorerConfiguration.Host = value;

					this.DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				return _windowsExplorerConfiguration.Password != null ? _windowsExplorerConfiguration.Password : string.Empty;
			}
			set
			{
				if (_windowsExplorerConfiguration.Password != value)
				{
					this.WillChangeValue("password");

					_windowsExplorerConfiguration.Password = value;

					this.DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("runAsAdmin")]
		public bool RunAsAdmin
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return false;

				return _windowsExplorerConfiguration.RunAsAdmin;
			}
			set
			{
				if (_windowsExplorerConfiguration.RunAsAdmin != value)
				{
					this.WillChangeValue("runAsAdmin");

					_windowsExplorerConfiguration.RunAsAdmin = value;

					this.DidChangeValue("runAsAdmin");
					OnPropertyChanged("RunAsAdmin");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				return _windowsExplorerConfiguration.SafePassword != null ? _windowsExplorerConfiguration.SafePassword : string.Empty;
			}
			set
			{
				if (_windowsExplorerConfiguration.SafePassword != value)
				{
					this.WillChangeValue("safePassword");

					_windowsExplorerConfiguration.SafePassword = value;

					this.DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		[Export("showHiddenFiles")]
		public bool ShowHiddenFiles
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return false;

				return _windowsExplorerConfiguration.ShowHiddenFiles;
			}
			set
			{
				if (_windowsExplorerConfiguration.ShowHiddenFiles != value)
				{
					this.WillChangeValue("showHiddenFiles");

					_windowsExplorerConfiguration.ShowHiddenFiles = value;

					this.DidChangeValue("showHiddenFiles");
					OnPropertyChanged("ShowHiddenFiles");
				}
			}
		}

		[Export("useRemote")]
		public bool UseRemote
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return false;

				return _windowsExplorerConfiguration.UseRemote;
			}
			set
			{
				if (_windowsExplorerConfiguration.UseRemote != value)
				{
					this.WillChangeValue("useRemote");

					_windowsExplorerConfiguration.UseRemote = value;

					this.DidChangeValue("useRemote");
					OnPropertyChanged("UseRemote");
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				return _windowsExplorerConfiguration.UserName != null ? _windowsExplorerConfiguration.UserName : string.Empty;
			}
			set
			{
				if (_windowsExplorerConfiguration.UserName != value)
				{
					this.WillChangeValue("userName");

					_windowsExplorerConfiguration.UserName = value;

					this.DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}

		/// <summary>
		/// Turns off Cocoa's automatic key-value notifications for every key whose setter calls
		/// WillChangeValue/DidChangeValue itself, so observers get one notice per change, not two.
		/// Any key not listed still gets automatic notices on top of the
		/// manual ones.
		/// </summary>
		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey(string key)
		{
			// This list matches the exported setters plus viewStyleValue; a new property whose
			// setter calls WillChangeValue itself needs its key added here.
			if (key == "closeSessionIfCannotNavigate") 
			{
				return false;
			}
			if (key == "domain") 
			{
				return false;
			}
			if (key == "folder") 
			{
				return false;
			}
			if (key == "hideNavigationPane") 
			{
				return false;
			}
			if (key == "host") 
			{
				return false;
			}
			if (key == "password") 
			{
				return false;
			}
			if (key == "runAsAdmin") 
			{
				return false;
			}
			if (key == "safePassword") 
			{
				return false;
			}
			if (key == "showHiddenFiles") 
			{
				return false;
			}
			if (key == "useRemote") 
			{
				return false;
			}
			if (key == "userName") 
			{
				return false;
			}
			if (key == "viewStyleValue")
			{
				return false;
			}
			// Keys such as availableFileViewStyles fall through to here and keep Cocoa's automatic
			// notices.
			return true;
		}
		#endregion

		#region Business Method

		/// <summary>
		/// Cache for the list of style choices, filled on first read and reused after that.
		/// </summary>
		NSArray _availableFileViewStyles;
		[Export("availableFileViewStyles")]
		public NSArray AvailableFileViewStyles
		{
			get 
			{ 
				if (_availableFileViewStyles == null)
				{
					// Built on first access only, so every later read returns the same NSArray
					// that ViewStyleValue searches.
					_availableFileViewStyles = UIHelper.GetEnumValues<FileViewStyle>();
				}
				return _availableFileViewStyles;
			}
		}

		[Export("viewStyleValue")]
		public EnumValueModel ViewStyleValue
		{
			get
			{
				if (_windowsExplorerConfiguration == null)
					return null;

				// Converts the cached array to managed EnumValueModels and returns the first whose
				// Value equals the stored style as an int; for example, a style whose int value is
				// 2 selects the entry with Value 2, and no match gives null.
				return AvailableFileViewStyles.ToManagedArray<EnumValueModel>().FirstOrDefault(c => c.Value == (int)_windowsExplorerConfiguration.ViewStyle);
			}
			set
			{
				// This setter writes on every call, even with an equal value, and raises no
				// PropertyChanged. A null value leaves the stored style unchanged.
				if (value == null)
				{
					return;
				}

				this.WillChangeValue("viewStyleValue");
				// The int in value.Value is cast straight back to FileViewStyle, the reverse of
				// the getter's lookup.
				_windowsExplorerConfiguration.ViewStyle = (FileViewStyle)value.Value;
				this.DidChangeValue("viewStyleValue");
			}
		}

		public string ToXml()
		{
			// Serializes the wrapped configuration, so edits made through the bound properties
			// above appear in the output.
			return _windowsExplorerConfiguration.ToXml();
		}

		#endregion


	}
}
