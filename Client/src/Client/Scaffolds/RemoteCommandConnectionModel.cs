using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's remote command settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class RemoteCommandConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.RemoteCommandConnection _remoteCommandConnection;

		public RemoteCommandConnectionModel(IntPtr handle) : base(handle)
		{
			_remoteCommandConnection = new Daldevel.RemoteDesktopManager.Business.RemoteCommandConnection();
		}

		public RemoteCommandConnectionModel(Daldevel.RemoteDesktopManager.Business.RemoteCommandConnection remoteCommandConnection)
		{
			_remoteCommandConnection = remoteCommandConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}
}
