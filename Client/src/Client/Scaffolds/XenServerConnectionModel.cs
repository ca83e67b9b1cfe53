/*
 * Exposes a XenServerConnection to Cocoa bindings as key-value-coded properties for host, port,
 * user name and both password fields, following the same pattern as WorkspaceModel. Each setter
 * ignores unchanged values, announces the key by hand around the write and then raises
 * PropertyChanged. AutomaticallyNotifiesObserversForKey disables automatic notification for
 * exactly those keys.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DataSources;

namespace Client.Scaffolds
{
	public class XenServerConnectionModel : NSObject
	{
		public event PropertyChangedEventHandler PropertyChanged;

		private readonly XenServerConnection xenServerConnection;
		/// <summary>
		/// Extra keys to exclude from automatic notification; it is empty, so only the explicit key
		/// list below decides.
		/// </summary>
		private static readonly string[] doNotObserve = new string[] { };

		/// <summary>
		/// Called by the Objective-C runtime with a native handle; a fresh XenServerConnection
		/// gives the setters an object to write to.
		/// </summary>
		public XenServerConnectionModel(IntPtr handle) : base(handle)
		{
			this.xenServerConnection = new XenServerConnection();
		}

		public XenServerConnectionModel(XenServerConnection xenServerConnection)
		{
			this.xenServerConnection = xenServerConnection;
		}

		protected void OnPropertyChanged(string name)
		{
			var p = this.PropertyChanged;

			if (p != null)
				p(this, new PropertyChangedEventArgs(name));
		}

		[Export("host")]
		public string Host
		{
			get
			{
				// A missing connection reads as null, and a null Host reads as an empty string so
				// bound fields get text.
				if (this.xenServerConnection == null)
					return default(string);
				return this.xenServerConnection.Host ?? String.Empty;
			}
			set
			{
				if (this.xenServerConnection.Host != value)
				{
					WillChangeValue("host");
					this.xenServerConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged ("host");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get
			{
				if (this.xenServerConnection == null)
					return default(string);
				return this.xenServerConnection.Password ?? String.Empty;
			}
			set
			{
				if (this.xenServerConnection.Password != value)
				{
					WillChangeValue("password");
					this.xenServerConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged ("password");
				}
			}
		}

		[Export("port")]
		public int Port
		{
			get
			{
				// Port has no null form, so a missing connection reads as 0.
				if (this.xenServerConnection == null)
					return default(int);
				return this.xenServerConnection.Port;
			}
			set
			{
				// Comparing first means assigning the current port again sends neither KVO nor
				// PropertyChanged notifications.
				if (this.xenServerConnection.Port != value)
				{
					WillChangeValue("port");
					this.xenServerConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged ("port");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get
			{
				if (this.xenServerConnection == null)
					return default(string);
				return this.xenServerConnection.SafePassword ?? String.Empty;
			}
			set
			{
				if (this.xenServerConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					this.xenServerConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged ("safePassword");
				}
			}
		}

		[Export("userName")]
		public string UserName
		{
			get
			{
				if (this.xenServerConnection == null)
					return default(string);
				return this.xenServerConnection.UserName ?? String.Empty;
			}
			set
			{
				if (this.xenServerConnection.UserName != value)
				{
					WillChangeValue("userName");
					this.xenServerConnection.UserName = value;
					DidChangeValue("userName");
					OnPropertyChanged ("userName");
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// Returning false leaves notification of these keys to the setters' own
			// WillChangeValue/DidChangeValue calls, so bound controls see one change per
			// assignment instead of two.
			if ((doNotObserve != null) && doNotObserve.Contains(key))
				return false;
			
			// manual ui events observing to clean notify methods
			if (key == "host" || key == "password" || key == "port" || key == "safePassword" || key == "userName")
				return false;
			
			return true;
		}
	}
}
