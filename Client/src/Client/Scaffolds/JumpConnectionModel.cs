using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's jump host settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class JumpConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.JumpConnection _jumpConnection;

		public JumpConnectionModel(IntPtr handle) : base(handle)
		{
			_jumpConnection = new Daldevel.RemoteDesktopManager.Business.JumpConnection();
		}

		public JumpConnectionModel(Daldevel.RemoteDesktopManager.Business.JumpConnection jumpConnection)
		{
			_jumpConnection = jumpConnection;
		}

		/// <summary>The wrapped settings.</summary>
		public Daldevel.RemoteDesktopManager.Business.JumpConnection JumpConnection => _jumpConnection;

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("connectionID")]
		public Guid ConnectionID
		{
			get => _jumpConnection == null ? default(Guid) : _jumpConnection.ConnectionID;
			set
			{
				if (_jumpConnection.ConnectionID != value)
				{
					WillChangeValue("connectionID");
					_jumpConnection.ConnectionID = value;
					DidChangeValue("connectionID");
					OnPropertyChanged("ConnectionID");
				}
			}
		}

		[Export("filterIsJumpHost")]
		public bool FilterIsJumpHost
		{
			get => _jumpConnection == null ? default(bool) : _jumpConnection.FilterIsJumpHost;
			set
			{
				if (_jumpConnection.FilterIsJumpHost != value)
				{
					WillChangeValue("filterIsJumpHost");
					_jumpConnection.FilterIsJumpHost = value;
					DidChangeValue("filterIsJumpHost");
					OnPropertyChanged("FilterIsJumpHost");
				}
			}
		}

		[Export("jumpType")]
		public JumpType JumpType
		{
			get => _jumpConnection == null ? default(JumpType) : _jumpConnection.JumpType;
			set
			{
				if (_jumpConnection.JumpType != value)
				{
					WillChangeValue("jumpType");
					_jumpConnection.JumpType = value;
					DidChangeValue("jumpType");
					OnPropertyChanged("JumpType");
				}
			}
		}

		[Export("privateVaultSearchString")]
		public string PrivateVaultSearchString
		{
			get => _jumpConnection == null ? null : _jumpConnection.PrivateVaultSearchString ?? string.Empty;
			set
			{
				if (_jumpConnection.PrivateVaultSearchString != value)
				{
					WillChangeValue("privateVaultSearchString");
					_jumpConnection.PrivateVaultSearchString = value;
					DidChangeValue("privateVaultSearchString");
					OnPropertyChanged("PrivateVaultSearchString");
				}
			}
		}
	}
}
