using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's OneDrive settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class SkyDriveConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.SkyDriveConnection _skyDriveConnection;

		public SkyDriveConnectionModel(IntPtr handle) : base(handle)
		{
			_skyDriveConnection = new Daldevel.RemoteDesktopManager.Business.SkyDriveConnection();
		}

		public SkyDriveConnectionModel(Daldevel.RemoteDesktopManager.Business.SkyDriveConnection skyDriveConnection)
		{
			_skyDriveConnection = skyDriveConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("refreshToken")]
		public string RefreshToken
		{
			get => _skyDriveConnection == null ? null : _skyDriveConnection.RefreshToken ?? string.Empty;
			set
			{
				if (_skyDriveConnection.RefreshToken != value)
				{
					WillChangeValue("refreshToken");
					_skyDriveConnection.RefreshToken = value;
					DidChangeValue("refreshToken");
					OnPropertyChanged("RefreshToken");
				}
			}
		}
	}
}
