using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's root folder settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class RootConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.RootConnection _rootConnection;

		public RootConnectionModel(IntPtr handle) : base(handle)
		{
			_rootConnection = new Daldevel.RemoteDesktopManager.Business.RootConnection();
		}

		public RootConnectionModel(Daldevel.RemoteDesktopManager.Business.RootConnection rootConnection)
		{
			_rootConnection = rootConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("handbookTemplates")]
		public HandbookTemplate[] HandbookTemplates
		{
			get => _rootConnection == null ? default(HandbookTemplate[]) : _rootConnection.HandbookTemplates;
			set
			{
				if (_rootConnection.HandbookTemplates != value)
				{
					WillChangeValue("handbookTemplates");
					_rootConnection.HandbookTemplates = value;
					DidChangeValue("handbookTemplates");
					OnPropertyChanged("HandbookTemplates");
				}
			}
		}
	}
}
