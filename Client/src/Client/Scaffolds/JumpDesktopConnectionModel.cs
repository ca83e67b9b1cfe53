using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's Jump Desktop settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class JumpDesktopConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.JumpDesktopConnection _jumpDesktopConnection;

		public JumpDesktopConnectionModel(IntPtr handle) : base(handle)
		{
			_jumpDesktopConnection = new Daldevel.RemoteDesktopManager.Business.JumpDesktopConnection();
		}

		public JumpDesktopConnectionModel(Daldevel.RemoteDesktopManager.Business.JumpDesktopConnection jumpDesktopConnection)
		{
			_jumpDesktopConnection = jumpDesktopConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("host")]
		public string Host
		{
			get => _jumpDesktopConnection == null ? null : _jumpDesktopConnection.Host ?? string.Empty;
			set
			{
				if (_jumpDesktopConnection.Host != value)
				{
					WillChangeValue("host");
					_jumpDesktopConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get => _jumpDesktopConnection == null ? null : _jumpDesktopConnection.Password ?? string.Empty;
			set
			{
				if (_jumpDesktopConnection.Password != value)
				{
					WillChangeValue("password");
					_jumpDesktopConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}

		[Export("port")]
		public int Port
		{
			get => _jumpDesktopConnection == null ? default(int) : _jumpDesktopConnection.Port;
			set
			{
				if (_jumpDesktopConnection.Port != value)
				{
					WillChangeValue("port");
					_jumpDesktopConnection.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
				}
			}
		}
	}
}
