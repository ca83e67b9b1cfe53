using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's smart folder settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class SmartFolderConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.SmartFolderConnection _smartFolderConnection;

		public SmartFolderConnectionModel(IntPtr handle) : base(handle)
		{
			_smartFolderConnection = new Daldevel.RemoteDesktopManager.Business.SmartFolderConnection();
		}

		public SmartFolderConnectionModel(Daldevel.RemoteDesktopManager.Business.SmartFolderConnection smartFolderConnection)
		{
			_smartFolderConnection = smartFolderConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("tagsToSearch")]
		public string TagsToSearch
		{
			get => _smartFolderConnection == null ? null : _smartFolderConnection.TagsToSearch ?? string.Empty;
			set
			{
				if (_smartFolderConnection.TagsToSearch != value)
				{
					WillChangeValue("tagsToSearch");
					_smartFolderConnection.TagsToSearch = value;
					DidChangeValue("tagsToSearch");
					OnPropertyChanged("TagsToSearch");
				}
			}
		}
	}
}
