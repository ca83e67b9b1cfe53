using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's iDRAC settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class IDracConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.IDracConnection _iDracConnection;

		public IDracConnectionModel(IntPtr handle) : base(handle)
		{
			_iDracConnection = new Daldevel.RemoteDesktopManager.Business.IDracConnection();
		}

		public IDracConnectionModel(Daldevel.RemoteDesktopManager.Business.IDracConnection iDracConnection)
		{
			_iDracConnection = iDracConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("autoFillLogin")]
		public bool AutoFillLogin
		{
			get => _iDracConnection == null ? false : _iDracConnection.AutoFillLogin;
			set
			{
				if (_iDracConnection.AutoFillLogin != value)
				{
					WillChangeValue("autoFillLogin");
					_iDracConnection.AutoFillLogin = value;
					DidChangeValue("autoFillLogin");
					OnPropertyChanged("AutoFillLogin");
				}
			}
		}

		[Export("autoSubmit")]
		public bool AutoSubmit
		{
			get => _iDracConnection == null ? false : _iDracConnection.AutoSubmit;
			set
			{
				if (_iDracConnection.AutoSubmit != value)
				{
					WillChangeValue("autoSubmit");
					_iDracConnection.AutoSubmit = value;
					DidChangeValue("autoSubmit");
					OnPropertyChanged("AutoSubmit");
				}
			}
		}

		[Export("password")]
		public string Password
		{
			get => _iDracConnection == null ? null : _iDracConnection.Password ?? string.Empty;
			set
			{
				if (_iDracConnection.Password != value)
				{
					WillChangeValue("password");
					_iDracConnection.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}
	}
}
