/*
 * Wraps a ProxyTunnelConnection business object as an NSObject so that Cocoa key-value coding and
 * bindings can read and write its fields under the exported key names. Each setter compares the
 * new value with the wrapped one. Only on a change does it bracket the write with WillChangeValue
 * and DidChangeValue, then raise PropertyChanged with the C# property name, so Cocoa observers and
 * .NET listeners both hear it. Automatic KVO notification is turned off for these keys, so the
 * setters' manual calls are the only announcements. String getters turn a null field into an empty
 * string, and getters answer null, 0 or false when no connection is wrapped.
 */
using System;

using Foundation;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public class ProxyTunnelConnectionModel : NSObject
	{
		/// <summary>
		/// Every property reads and writes through this object. The getters check it for null, but
		/// the setters dereference it directly.
		/// </summary>
		Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnection m_proxyTunnelConnection;

		/// <summary>
		/// Used when the native runtime creates the object from a handle. It gets a fresh
		/// connection so that the setters always have a target.
		/// </summary>
		public ProxyTunnelConnectionModel (IntPtr handle) : base(handle)
		{
			m_proxyTunnelConnection = new Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnection();
		}

		/// <summary>
		/// Stores the caller's instance by reference, so edits made through this model appear on
		/// the caller's object.
		/// </summary>
		public ProxyTunnelConnectionModel(Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnection proxyTunnelConnection)
		{
			m_proxyTunnelConnection = proxyTunnelConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Does nothing when no handler is subscribed.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		[Export ("host")]
		public string Host 
		{ 
			get
			{
				// Keeps "no connection" (null) apart from "connection with no host" (empty
				// string), which a bound text field can show as blank.
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.Host == null)
					return string.Empty;

				return m_proxyTunnelConnection.Host;
			}
			set
			{
				// Setting the value the field already holds raises no KVO or PropertyChanged
				// notification at all.
				if (m_proxyTunnelConnection.Host != value)
				{
					// The KVO key must match the Export name, which is camelCase, while
					// OnPropertyChanged below uses the PascalCase C# name. WillChangeValue must
					// come before the write so observers can still read the old value.
					WillChangeValue(@"host");
					m_proxyTunnelConnection.Host = value;
					DidChangeValue(@"host");
					OnPropertyChanged(@"Host");
				}
			}
		}

		[Export ("localHost")]
		public string LocalHost 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.LocalHost == null)
					return string.Empty;

				return m_proxyTunnelConnection.LocalHost;
			}
			set
			{
				if (m_proxyTunnelConnection.LocalHost != value)
				{
					WillChangeValue(@"localHost");
					m_proxyTunnelConnection.LocalHost = value;
					DidChangeValue(@"localHost");
					OnPropertyChanged(@"LocalHost");
				}
			}
		}

		[Export ("localPort")]
		public int LocalPort 
		{ 
			get
			{
				// With no connection wrapped this returns 0, which looks the same as a stored port
				// of 0.
				if (m_proxyTunnelConnection == null)
					return (int) 0;

				return m_proxyTunnelConnection.LocalPort;
			}
			set
			{
				if (m_proxyTunnelConnection.LocalPort != value)
				{
					WillChangeValue(@"localPort");
					m_proxyTunnelConnection.LocalPort = value;
					DidChangeValue(@"localPort");
					OnPropertyChanged(@"LocalPort");
				}
			}
		}

		[Export ("password")]
		public string Password 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.Password == null)
					return string.Empty;

				return m_proxyTunnelConnection.Password;
			}
			set
			{
				if (m_proxyTunnelConnection.Password != value)
				{
					WillChangeValue(@"password");
					m_proxyTunnelConnection.Password = value;
					DidChangeValue(@"password");
					OnPropertyChanged(@"Password");
				}
			}
		}

		[Export ("port")]
		public int Port 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (int) 0;

				return m_proxyTunnelConnection.Port;
			}
			set
			{
				if (m_proxyTunnelConnection.Port != value)
				{
					WillChangeValue(@"port");
					m_proxyTunnelConnection.Port = value;
					DidChangeValue(@"port");
					OnPropertyChanged(@"Port");
				}
			}
		}

		[Export ("proxyHost")]
		public string ProxyHost 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.ProxyHost == null)
					return string.Empty;

				return m_proxyTunnelConnection.ProxyHost;
			}
			set
			{
				if (m_proxyTunnelConnection.ProxyHost != value)
				{
					WillChangeValue(@"proxyHost");
					m_proxyTunnelConnection.ProxyHost = value;
					DidChangeValue(@"proxyHost");
					OnPropertyChanged(@"ProxyHost");
				}
			}
		}

		[Export ("proxyPort")]
		public int ProxyPort 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (int) 0;

				return m_proxyTunnelConnection.ProxyPort;
			}
			set
			{
				if (m_proxyTunnelConnection.ProxyPort != value)
				{
					WillChangeValue(@"proxyPort");
					m_proxyTunnelConnection.ProxyPort = value;
					DidChangeValue(@"proxyPort");
					OnPropertyChanged(@"ProxyPort");
				}
			}
		}

		[Export ("safePassword")]
		public string SafePassword 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.SafePassword == null)
					return string.Empty;

				return m_proxyTunnelConnection.SafePassword;
			}
			set
			{
				if (m_proxyTunnelConnection.SafePassword != value)
				{
					WillChangeValue(@"safePassword");
					m_proxyTunnelConnection.SafePassword = value;
					DidChangeValue(@"safePassword");
					OnPropertyChanged(@"SafePassword");
				}
			}
		}

		[Export ("usedAsProxyWithSSHShell")]
		public bool UsedAsProxyWithSSHShell 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (bool) false;

				return m_proxyTunnelConnection.UsedAsProxyWithSSHShell;
			}
			set
			{
				if (m_proxyTunnelConnection.UsedAsProxyWithSSHShell != value)
				{
					WillChangeValue(@"usedAsProxyWithSSHShell");
					m_proxyTunnelConnection.UsedAsProxyWithSSHShell = value;
					DidChangeValue(@"usedAsProxyWithSSHShell");
					OnPropertyChanged(@"UsedAsProxyWithSSHShell");
				}
			}
		}

		[Export ("username")]
		public string Username 
		{ 
			get
			{
				if (m_proxyTunnelConnection == null)
					return (string) null;

				if (m_proxyTunnelConnection.Username == null)
					return string.Empty;

				return m_proxyTunnelConnection.Username;
			}
			set
			{
				if (m_proxyTunnelConnection.Username != value)
				{
					WillChangeValue(@"username");
					m_proxyTunnelConnection.Username = value;
					DidChangeValue(@"username");
					OnPropertyChanged(@"Username");
				}
			}
		}

		[Export("automaticallyNotifiesObserversForKey:")]
		new public static bool AutomaticallyNotifiesObserversForKey (string key)
		{
			// Returning false for these keys stops the runtime from sending its own change
			// notifications, leaving only the setters' Will/Did calls. If a key were removed from
			// this list, observers would be notified twice for each change. Any key not listed,
			// such as availableProxyTypes, keeps automatic notification.
			var excludedKeys = new string[] { @"host", @"localHost",@"localPort",@"password",@"port",@"proxyHost",@"proxyPort",@"safePassword",@"usedAsProxyWithSSHShell",@"username",@"proxyType" };
			if (excludedKeys != null)
			{
				if (excludedKeys.Contains<string>(key))
				{
					return false;
				}
			}
			return true;
		}

		NSArray m_availableProxyTypes;
		[Export ("availableProxyTypes")]
		public NSArray AvailableProxyTypes 
		{
			get
			{
				// Built on first read and then cached for the lifetime of this model, so later
				// reads return the same NSArray.
				if (m_availableProxyTypes == null)
					m_availableProxyTypes = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.ProxyTunnelType>(null);

				return m_availableProxyTypes;
			}
		}

		public Daldevel.RemoteDesktopManager.Business.ProxyTunnelConnection ProxyTunnelConnection
		{
			get
			{
				return m_proxyTunnelConnection;
			}
		}
		
		/// <summary>
		/// The property is write-only. A null value, or one whose Value is not a defined
		/// ProxyTunnelType member, falls back to Local. For example, if the integer in Value has no
		/// matching enum member, the connection is set to Local.
		/// </summary>
		[Export ("proxyType")]
		public EnumValueModel ProxyType
		{
			set 
			{
				if (value == null || !Enum.IsDefined (typeof (Daldevel.RemoteDesktopManager.ProxyTunnelType), value.Value))
				{
					SetProxyType(Daldevel.RemoteDesktopManager.ProxyTunnelType.Local);	
					return;				
				}
				
				SetProxyType((Daldevel.RemoteDesktopManager.ProxyTunnelType) value.Value);
			}
		}

		/// <summary>
		/// Unlike the other setters, this sends the proxyType KVO notification even when the type
		/// is unchanged, and it raises no PropertyChanged event.
		/// </summary>
		public void SetProxyType (Daldevel.RemoteDesktopManager.ProxyTunnelType type)
		{
			WillChangeValue ("proxyType");
			m_proxyTunnelConnection.ProxyType = type;
			DidChangeValue ("proxyType");
		}

		/// <summary>
		/// Matches by comparing the model's integer Value with the current type cast to int.
		/// </summary>
		private bool FindProxyType(EnumValueModel model)
		{
			return (model.Value == (int)m_proxyTunnelConnection.ProxyType);
		}
	}
}
