using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's Putty (SSH, Telnet, raw) session settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class PuttyConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.PuttyConnection _puttyConnection;

		public PuttyConnectionModel(IntPtr handle) : base(handle)
		{
			_puttyConnection = new Daldevel.RemoteDesktopManager.Business.PuttyConnection();
		}

		public PuttyConnectionModel(Daldevel.RemoteDesktopManager.Business.PuttyConnection puttyConnection)
		{
			_puttyConnection = puttyConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("alwaysAskForPassword")]
		public bool AlwaysAskForPassword
		{
			get => _puttyConnection == null ? default(bool) : _puttyConnection.AlwaysAskForPassword;
			set
			{
				if (_puttyConnection.AlwaysAskForPassword != value)
				{
					WillChangeValue("alwaysAskForPassword");
					_puttyConnection.AlwaysAskForPassword = value;
					DidChangeValue("alwaysAskForPassword");
					OnPropertyChanged("AlwaysAskForPassword");
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get => _puttyConnection == null ? null : _puttyConnection.Host ?? string.Empty;
			set
			{
				if (_puttyConnection.Host != value)
				{
					WillChangeValue("host");
					_puttyConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("loginIdString")]
		public string LoginIdString
		{
			get => _puttyConnection == null ? null : _puttyConnection.LoginIdString ?? string.Empty;
			set
			{
				if (_puttyConnection.LoginIdString != value)
				{
					WillChangeValue("loginIdString");
					_puttyConnection.LoginIdString = value;
					DidChangeValue("loginIdString");
					OnPropertyChanged("LoginIdString");
				}
			}
		}

		[Export("loginName")]
		public string LoginName
		{
			get => _puttyConnection == null ? null : _puttyConnection.LoginName ?? string.Empty;
			set
			{
				if (_puttyConnection.LoginName != value)
				{
					WillChangeValue("loginName");
					_puttyConnection.LoginName = value;
					DidChangeValue("loginName");
					OnPropertyChanged("LoginName");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get => _puttyConnection == null ? null : _puttyConnection.Password ?? string.Empty;
			set
			{
				if (_puttyConnection.Password != value)
				{
					WillChangeValue("password");
					_puttyConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("passwordIdString")]
		public string PasswordIdString
		{
			get => _puttyConnection == null ? null : _puttyConnection.PasswordIdString ?? string.Empty;
			set
			{
				if (_puttyConnection.PasswordIdString != value)
				{
					WillChangeValue("passwordIdString");
					_puttyConnection.PasswordIdString = value;
					DidChangeValue("passwordIdString");
					OnPropertyChanged("PasswordIdString");
				}
			}
		}

		[Export("port")]
		public int Port
		{
			get => _puttyConnection == null ? default(int) : _puttyConnection.Port;
			set
			{
				if (_puttyConnection.Port != value)
				{
					WillChangeValue("port");
					_puttyConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
				}
			}
		}

		[Export("privateKeyData")]
		public string PrivateKeyData
		{
			get => _puttyConnection == null ? null : _puttyConnection.PrivateKeyData ?? string.Empty;
			set
			{
				if (_puttyConnection.PrivateKeyData != value)
				{
					WillChangeValue("privateKeyData");
					_puttyConnection.PrivateKeyData = value;
					DidChangeValue("privateKeyData");
					OnPropertyChanged("PrivateKeyData");
				}
			}
		}

		[Export("privateKeyFileName")]
		public string PrivateKeyFileName
		{
			get => _puttyConnection == null ? null : _puttyConnection.PrivateKeyFileName ?? string.Empty;
			set
			{
				if (_puttyConnection.PrivateKeyFileName != value)
				{
					WillChangeValue("privateKeyFileName");
					_puttyConnection.PrivateKeyFileName = value;
					DidChangeValue("privateKeyFileName");
					OnPropertyChanged("PrivateKeyFileName");
				}
			}
		}

		[Export("privateKeyPassPhrase")]
		public string PrivateKeyPassPhrase
		{
			get => _puttyConnection == null ? null : _puttyConnection.PrivateKeyPassPhrase ?? string.Empty;
			set
			{
				if (_puttyConnection.PrivateKeyPassPhrase != value)
				{
					WillChangeValue("privateKeyPassPhrase");
					_puttyConnection.PrivateKeyPassPhrase = value;
					DidChangeValue("privateKeyPassPhrase");
					OnPropertyChanged("PrivateKeyPassPhrase");
				}
			}
		}

		[Export("privateKeyType")]
		public PrivateKeyType PrivateKeyType
		{
			get => _puttyConnection == null ? default(PrivateKeyType) : _puttyConnection.PrivateKeyType;
			set
			{
				if (_puttyConnection.PrivateKeyType != value)
				{
					WillChangeValue("privateKeyType");
					_puttyConnection.PrivateKeyType = value;
					DidChangeValue("privateKeyType");
					OnPropertyChanged("PrivateKeyType");
				}
			}
		}

		[Export("safePassword")]
		public string SafePassword
		{
			get => _puttyConnection == null ? null : _puttyConnection.SafePassword ?? string.Empty;
			set
			{
				if (_puttyConnection.SafePassword != value)
				{
					WillChangeValue("safePassword");
					_puttyConnection.SafePassword = value;
					DidChangeValue("safePassword");
					OnPropertyChanged("SafePassword");
				}
			}
		}

		private CommandString[] _scripting;

		/// <summary>
		/// The commands as the commands tab lists them (its table binds to these objects); the tab loads them from the
		/// entry's Scripting and writes them back to it when the entry is saved.
		/// </summary>
		[Export("scripting")]
		public CommandString[] Scripting
		{
			get => _scripting;
			set
			{
				WillChangeValue("scripting");
				_scripting = value;
				DidChangeValue("scripting");
				OnPropertyChanged("Scripting");
			}
		}

		[Export("sessionName")]
		public string SessionName
		{
			get => _puttyConnection == null ? null : _puttyConnection.SessionName ?? string.Empty;
			set
			{
				if (_puttyConnection.SessionName != value)
				{
					WillChangeValue("sessionName");
					_puttyConnection.SessionName = value;
					DidChangeValue("sessionName");
					OnPropertyChanged("SessionName");
				}
			}
		}

		[Export("sessionPort")]
		public int SessionPort
		{
			get => _puttyConnection == null ? default(int) : _puttyConnection.SessionPort;
			set
			{
				if (_puttyConnection.SessionPort != value)
				{
					WillChangeValue("sessionPort");
					_puttyConnection.SessionPort = value;
					DidChangeValue("sessionPort");
					OnPropertyChanged("SessionPort");
				}
			}
		}

		[Export("sshLocalPort")]
		public int SshLocalPort
		{
			get => _puttyConnection == null ? default(int) : _puttyConnection.SshLocalPort;
			set
			{
				if (_puttyConnection.SshLocalPort != value)
				{
					WillChangeValue("sshLocalPort");
					_puttyConnection.SshLocalPort = value;
					DidChangeValue("sshLocalPort");
					OnPropertyChanged("SshLocalPort");
				}
			}
		}

		[Export("sshRemotePort")]
		public int SshRemotePort
		{
			get => _puttyConnection == null ? default(int) : _puttyConnection.SshRemotePort;
			set
			{
				if (_puttyConnection.SshRemotePort != value)
				{
					WillChangeValue("sshRemotePort");
					_puttyConnection.SshRemotePort = value;
					DidChangeValue("sshRemotePort");
					OnPropertyChanged("SshRemotePort");
				}
			}
		}

		[Export("useEmbeddedSession")]
		public bool UseEmbeddedSession
		{
			get => _puttyConnection == null ? default(bool) : _puttyConnection.UseEmbeddedSession;
			set
			{
				if (_puttyConnection.UseEmbeddedSession != value)
				{
					WillChangeValue("useEmbeddedSession");
					_puttyConnection.UseEmbeddedSession = value;
					DidChangeValue("useEmbeddedSession");
					OnPropertyChanged("UseEmbeddedSession");
				}
			}
		}

		[Export("useSession")]
		public bool UseSession
		{
			get => _puttyConnection == null ? default(bool) : _puttyConnection.UseSession;
			set
			{
				if (_puttyConnection.UseSession != value)
				{
					WillChangeValue("useSession");
					_puttyConnection.UseSession = value;
					DidChangeValue("useSession");
					OnPropertyChanged("UseSession");
				}
			}
		}

		/// <summary>
		/// True when the session uses the settings of this entry rather than a saved or embedded PuTTY session; setting
		/// it true turns both of those off.
		/// </summary>
		[Export("useTheseSettings")]
		public bool UseTheseSettings
		{
			get => _puttyConnection != null && !_puttyConnection.UseSession && !_puttyConnection.UseEmbeddedSession;
			set
			{
				if (UseTheseSettings != value)
				{
					WillChangeValue("useTheseSettings");
					_puttyConnection.UseSession = !value;
					if (value)
						_puttyConnection.UseEmbeddedSession = false;
					DidChangeValue("useTheseSettings");
					OnPropertyChanged("UseTheseSettings");
				}
			}
		}

		private bool _protocolSupported;

		/// <summary>Editor state: whether the entry's protocol has the settings the view shows.</summary>
		[Export("protocolSupported")]
		public bool ProtocolSupported
		{
			get => _protocolSupported;
			set
			{
				WillChangeValue("protocolSupported");
				_protocolSupported = value;
				DidChangeValue("protocolSupported");
				OnPropertyChanged("ProtocolSupported");
			}
		}
	}
}
