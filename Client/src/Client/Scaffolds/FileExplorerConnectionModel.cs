/*
 * Wraps a FileExplorerConnection business object in an NSObject so that AppKit bindings and .NET
 * listeners can read and edit its settings through exported key names. The string and bool setters
 * compare the new value with the stored one. Only on a change do they bracket the write with
 * WillChangeValue and DidChangeValue, then raise PropertyChanged with the C# property name.
 * AutomaticallyNotifiesObserversForKey turns off automatic key-value notification for these keys,
 * so the manual calls are the only ones sent. The view style is exposed as a cached list of enum
 * entries plus a write-only selection.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using System.Linq;
using System.ComponentModel;
using Services;

namespace Client.Scaffolds
{
	public class FileExplorerConnectionModel : NSObject
	{
		/// <summary>
		/// Keys listed here are reported as not automatically notified, and this check runs before
		/// the switch below. The array is empty, so for now only the switch decides.
		/// </summary>
		static readonly string[] _forbiddenKeys = new string[] {
		};
		/// <summary>
		/// The getters guard against this being null, but the setters and the view-style members
		/// dereference it directly, so they need a non-null object.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.FileExplorerConnection _fileExplorerConnection;
		
		/// <summary>
		/// Used when the Objective-C runtime creates the managed wrapper from a native handle; a
		/// new empty connection is created so the properties have an object to read and write.
		/// </summary>
		public FileExplorerConnectionModel(IntPtr handle) : base(handle)
		{
			_fileExplorerConnection = new Daldevel.RemoteDesktopManager.Business.FileExplorerConnection();
		}

		/// <summary>
		/// Edits go straight into the given object, since it is stored by reference. If null is
		/// passed, the getters return null or false.
		/// </summary>
		public FileExplorerConnectionModel(Daldevel.RemoteDesktopManager.Business.FileExplorerConnection fileExplorerConnection) : base()
		{
			_fileExplorerConnection = fileExplorerConnection;
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		protected void OnPropertyChanged(string name)
		{
			// Copying the delegate to a local first means a handler removed after the null check
			// cannot make the invocation fail.
			var propertyChangedDelegate = PropertyChanged;
			if (propertyChangedDelegate != null)
			{
				propertyChangedDelegate(this, new PropertyChangedEventArgs(name));
			}
		}
		
		[Export("closeSessionIfCannotNavigate")]
		public bool CloseSessionIfCannotNavigate
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return false;
                }

				return _fileExplorerConnection.CloseSessionIfCannotNavigate;
			}

			set
			{
				// Assumes _fileExplorerConnection is set. Writing the value it already holds sends
				// no notification at all.
				if (_fileExplorerConnection.CloseSessionIfCannotNavigate != value)
				{
					// Key-value observers need the will-change call before the write and the
					// did-change call after it, so they see the old value and then the new one.
					// PropertyChanged is raised last, once the stored value is final.
					WillChangeValue("closeSessionIfCannotNavigate");
					_fileExplorerConnection.CloseSessionIfCannotNavigate = value;
					DidChangeValue("closeSessionIfCannotNavigate");
					OnPropertyChanged("CloseSessionIfCannotNavigate");
				}
			}
		}
		
		[Export("domain")]
		public string Domain
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				// A stored null reads as an empty string, while a missing connection reads as
				// null. For example, Domain null gives "", and no connection gives null.
				return _fileExplorerConnection.Domain ?? string.Empty;
			}

			set
			{
				// The comparison uses the raw field, not the getter. Setting "" while the field is
				// null counts as a change and sends notifications, even though the getter returned
				// "" both before and after.
				if (_fileExplorerConnection.Domain != value)
				{
					WillChangeValue("domain");
					_fileExplorerConnection.Domain = value;
					DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}
		
		[Export("folder")]
		public string Folder
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				return _fileExplorerConnection.Folder ?? string.Empty;
			}

			set
			{
				if (_fileExplorerConnection.Folder != value)
				{
					WillChangeValue("folder");
					_fileExplorerConnection.Folder = value;
					DidChangeValue("folder");
					OnPropertyChanged("Folder");
				}
			}
		}
		
		[Export("hideNavigationPane")]
		public bool HideNavigationPane
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return false;
                }

				return _fileExplorerConnection.HideNavigationPane;
			}

			set
			{
				if (_fileExplorerConnection.HideNavigationPane != value)
				{
					WillChangeValue("hideNavigationPane");
					_fileExplorerConnection.HideNavigationPane = value;
					DidChangeValue("hideNavigationPane");
					OnPropertyChanged("HideNavigationPane");
				}
			}
		}
		
		[Export("host")]
		public string Host
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				return _fileExplorerConnection.Host ?? string.Empty;
			}

			set
			{
				if (_fileExplorerConnection.Host != value)
				{
					WillChangeValue("host");
					_fileExplorerConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}
		
		[Export("password")]
		public string Password
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				return _fileExplorerConnection.Password ?? string.Empty;
			}

			set
			{
				if (_fileExplorerConnection.Password != value)
				{
					WillChangeValue("password");
					_fileExplorerConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}
		
		[Export("runAsAdmin")]
		public bool RunAsAdmin
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return false;
                }

				return _fileExplorerConnection.RunAsAdmin;
			}

			set
			{
				if (_fileExplorerConnection.RunAsAdmin != value)
				{
					WillChangeValue("runAsAdmin");
					_fileExplorerConnection.RunAsAdmin = value;
					DidChangeValue("runAsAdmin");
					OnPropertyChanged("RunAsAdmin");
				}
			}
		}
		
		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				return _fileExplorerConnection.SafePassword ?? string.Empty;
			}

			set
			{
				if (_fileExplorerConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					_fileExplorerConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}
		
		[Export("showHiddenFiles")]
		public bool ShowHiddenFiles
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return false;
                }

				return _fileExplorerConnection.ShowHiddenFiles;
			}

			set
			{
				if (_fileExplorerConnection.ShowHiddenFiles != value)
				{
					WillChangeValue("showHiddenFiles");
					_fileExplorerConnection.ShowHiddenFiles = value;
					DidChangeValue("showHiddenFiles");
					OnPropertyChanged("ShowHiddenFiles");
				}
			}
		}
		
		[Export("useRemote")]
		public bool UseRemote
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return false;
                }

				return _fileExplorerConnection.UseRemote;
			}

			set
			{
				if (_fileExplorerConnection.UseRemote != value)
				{
					WillChangeValue("useRemote");
					_fileExplorerConnection.UseRemote = value;
					DidChangeValue("useRemote");
					OnPropertyChanged("UseRemote");
				}
			}
		}
		
		[Export("userName")]
		public string UserName
		{
			get
			{
			    if (_fileExplorerConnection == null)
                {
                    return null;
                }

				return _fileExplorerConnection.UserName ?? string.Empty;
			}

			set
			{
				if (_fileExplorerConnection.UserName != value)
				{
					WillChangeValue("userName");
					_fileExplorerConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged("UserName");
				}
			}
		}
		
		/// <summary>
		/// Cocoa calls this class method to decide whether to send notifications itself. Returning
		/// false for the keys whose setters call WillChangeValue and DidChangeValue avoids a
		/// second, automatic notification for each change. Any other key gets true.
		/// </summary>
		[Export ("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			if (_forbiddenKeys != null && _forbiddenKeys.Contains(key))
			{
				return false;
			}

		    switch (key)
		    {
		        case "closeSessionIfCannotNavigate":
		        case "domain":
		        case "folder":
		        case "hideNavigationPane":
		        case "host":
		        case "password":
		        case "runAsAdmin":
		        case "safePassword":
		        case "showHiddenFiles":
		        case "useRemote":
		        case "userName":
		        case "viewStyleValue":
		            return false;
		    }
			
			return true;
		}
		
		NSArray _availableFileViewStyles;
		[Export("availableFileViewStyles")]
		public NSArray AvailableFileViewStyles
		{
			get
			{
				// Built on the first read and then reused for the life of this instance.
				if (_availableFileViewStyles == null)
				{
					_availableFileViewStyles = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.FileViewStyle>(null);
				}
				
				return _availableFileViewStyles;
			}
		}
		
		[Export("viewStyleValue")]
		public EnumValueModel ViewStyleValue
		{
			// Write-only: a null value is ignored with no notification. Unlike the other setters,
			// it does not compare with the current style, and it raises no PropertyChanged.
			set
			{
				if (value == null)
				{
					return;
				}

				WillChangeValue("viewStyleValue");
				// The integer Value is cast straight to FileViewStyle. A C# enum cast does not
				// check range, so a number outside the enum is still stored.
				_fileExplorerConnection.ViewStyle = (Daldevel.RemoteDesktopManager.FileViewStyle)value.Value;
				DidChangeValue("viewStyleValue");
			}
		}

		/// <summary>
		/// True only for the entry whose integer value equals the stored view style. For example,
		/// an entry with Value 2 matches when the style cast to int is 2.
		/// </summary>
		bool IsCurrentViewStyle(EnumValueModel enumValue)
		{
			return enumValue.Value == (int)_fileExplorerConnection.ViewStyle;
		}
	}
}
