using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's synchronizer settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class SyncConnectionModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.SyncConnection _syncConnection;

		public SyncConnectionModel(IntPtr handle) : base(handle)
		{
			_syncConnection = new Daldevel.RemoteDesktopManager.Business.SyncConnection();
		}

		public SyncConnectionModel(Daldevel.RemoteDesktopManager.Business.SyncConnection syncConnection)
		{
			_syncConnection = syncConnection;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("activeDirectoryIsLDAPS")]
		public bool ActiveDirectoryIsLDAPS
		{
			get => _syncConnection == null ? default(bool) : _syncConnection.ActiveDirectoryIsLDAPS;
			set
			{
				if (_syncConnection.ActiveDirectoryIsLDAPS != value)
				{
					WillChangeValue("activeDirectoryIsLDAPS");
					_syncConnection.ActiveDirectoryIsLDAPS = value;
					DidChangeValue("activeDirectoryIsLDAPS");
					OnPropertyChanged("ActiveDirectoryIsLDAPS");
				}
			}
		}

		[Export("activeDirectoryLDAPSCustomPort")]
		public int ActiveDirectoryLDAPSCustomPort
		{
			get => _syncConnection == null ? default(int) : _syncConnection.ActiveDirectoryLDAPSCustomPort;
			set
			{
				if (_syncConnection.ActiveDirectoryLDAPSCustomPort != value)
				{
					WillChangeValue("activeDirectoryLDAPSCustomPort");
					_syncConnection.ActiveDirectoryLDAPSCustomPort = value;
					DidChangeValue("activeDirectoryLDAPSCustomPort");
					OnPropertyChanged("ActiveDirectoryLDAPSCustomPort");
				}
			}
		}

		[Export("destinationGroup")]
		public string DestinationGroup
		{
			get => _syncConnection == null ? null : _syncConnection.DestinationGroup ?? string.Empty;
			set
			{
				if (_syncConnection.DestinationGroup != value)
				{
					WillChangeValue("destinationGroup");
					_syncConnection.DestinationGroup = value;
					DidChangeValue("destinationGroup");
					OnPropertyChanged("DestinationGroup");
				}
			}
		}

		private NSArray _availableEntryMismatchActions;

		[Export("availableEntryMismatchActions")]
		public NSArray AvailableEntryMismatchActions => _availableEntryMismatchActions ??= UIHelper.GetEnumValues<SyncActionEntryMismatch>();

		/// <summary>The choice of AvailableEntryMismatchActions that holds the setting; an unknown or null choice stores the first value.</summary>
		[Export("entryMismatchAction")]
		public EnumValueModel EntryMismatchAction
		{
			get => _syncConnection == null ? null : AvailableEntryMismatchActions.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)_syncConnection.EntryMismatchAction);
			set
			{
				WillChangeValue("entryMismatchAction");
				_syncConnection.EntryMismatchAction = value == null || !Enum.IsDefined(typeof(SyncActionEntryMismatch), value.Value) ? default : (SyncActionEntryMismatch)value.Value;
				DidChangeValue("entryMismatchAction");
				OnPropertyChanged("EntryMismatchAction");
			}
		}


		[Export("entryMismatchDestinationGroup")]
		public string EntryMismatchDestinationGroup
		{
			get => _syncConnection == null ? null : _syncConnection.EntryMismatchDestinationGroup ?? string.Empty;
			set
			{
				if (_syncConnection.EntryMismatchDestinationGroup != value)
				{
					WillChangeValue("entryMismatchDestinationGroup");
					_syncConnection.EntryMismatchDestinationGroup = value;
					DidChangeValue("entryMismatchDestinationGroup");
					OnPropertyChanged("EntryMismatchDestinationGroup");
				}
			}
		}

		[Export("groupTemplateID")]
		public string GroupTemplateID
		{
			get => _syncConnection == null ? null : _syncConnection.GroupTemplateID ?? string.Empty;
			set
			{
				if (_syncConnection.GroupTemplateID != value)
				{
					WillChangeValue("groupTemplateID");
					_syncConnection.GroupTemplateID = value;
					DidChangeValue("groupTemplateID");
					OnPropertyChanged("GroupTemplateID");
				}
			}
		}

		[Export("host")]
		public string Host
		{
			get => _syncConnection == null ? null : _syncConnection.Host ?? string.Empty;
			set
			{
				if (_syncConnection.Host != value)
				{
					WillChangeValue("host");
					_syncConnection.Host = value;
					DidChangeValue("host");
					OnPropertyChanged("Host");
				}
			}
		}

		[Export("organizationalUnit")]
		public string OrganizationalUnit
		{
			get => _syncConnection == null ? null : _syncConnection.OrganizationalUnit ?? string.Empty;
			set
			{
				if (_syncConnection.OrganizationalUnit != value)
				{
					WillChangeValue("organizationalUnit");
					_syncConnection.OrganizationalUnit = value;
					DidChangeValue("organizationalUnit");
					OnPropertyChanged("OrganizationalUnit");
				}
			}
		}

		[Export("region")]
		public string Region
		{
			get => _syncConnection == null ? null : _syncConnection.Region ?? string.Empty;
			set
			{
				if (_syncConnection.Region != value)
				{
					WillChangeValue("region");
					_syncConnection.Region = value;
					DidChangeValue("region");
					OnPropertyChanged("Region");
				}
			}
		}

		[Export("templateID")]
		public string TemplateID
		{
			get => _syncConnection == null ? null : _syncConnection.TemplateID ?? string.Empty;
			set
			{
				if (_syncConnection.TemplateID != value)
				{
					WillChangeValue("templateID");
					_syncConnection.TemplateID = value;
					DidChangeValue("templateID");
					OnPropertyChanged("TemplateID");
				}
			}
		}
	}
}
