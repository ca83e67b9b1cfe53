using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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

		private HandbookTemplateModel[] handbookTemplates;

		/// <summary>
		/// The root's handbook templates wrapped for the template popups (read once); the editors store the templates
		/// on the settings object themselves and then set the new wrappers here, which tells the observers.
		/// </summary>
		[Export("handbookTemplates")]
		public HandbookTemplateModel[] HandbookTemplates
		{
			get => handbookTemplates ??= _rootConnection?.HandbookTemplates?.Select(template => new HandbookTemplateModel(template)).ToArray();
			set
			{
				WillChangeValue("handbookTemplates");
				handbookTemplates = value;
				DidChangeValue("handbookTemplates");
				OnPropertyChanged("HandbookTemplates");
			}
		}

		[Export("Password")]
		public string Password
		{
			get => _rootConnection == null ? null : _rootConnection.Password ?? string.Empty;
			set
			{
				if (_rootConnection.Password != value)
				{
					WillChangeValue("Password");
					_rootConnection.Password = value;
					DidChangeValue("Password");
					OnPropertyChanged("Password");
				}
			}
		}
	}
}
