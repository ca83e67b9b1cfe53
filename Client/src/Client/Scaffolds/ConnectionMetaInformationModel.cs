using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	/// <summary>
	/// The editor model of an entry's information (asset, contact, server) settings. Each property reads and writes the settings object directly
	/// (no copy is kept); a getter with no settings object answers null, false or 0, and a setter that changes the value
	/// tells key-value observers, then PropertyChanged listeners.
	/// </summary>
	public partial class ConnectionMetaInformationModel : NSObject
	{
		private Daldevel.RemoteDesktopManager.Business.ConnectionMetaInformation _connectionMetaInformation;

		public ConnectionMetaInformationModel(IntPtr handle) : base(handle)
		{
			_connectionMetaInformation = new Daldevel.RemoteDesktopManager.Business.ConnectionMetaInformation();
		}

		public ConnectionMetaInformationModel(Daldevel.RemoteDesktopManager.Business.ConnectionMetaInformation connectionMetaInformation)
		{
			_connectionMetaInformation = connectionMetaInformation;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		[Export("company")]
		public string Company
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Company ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Company != value)
				{
					WillChangeValue("company");
					_connectionMetaInformation.Company = value;
					DidChangeValue("company");
					OnPropertyChanged("Company");
				}
			}
		}

		[Export("connectionSubType")]
		public string ConnectionSubType
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ConnectionSubType ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ConnectionSubType != value)
				{
					WillChangeValue("connectionSubType");
					_connectionMetaInformation.ConnectionSubType = value;
					DidChangeValue("connectionSubType");
					OnPropertyChanged("ConnectionSubType");
				}
			}
		}

		[Export("contactType")]
		public ContactConnectionType ContactType
		{
			get => _connectionMetaInformation == null ? default(ContactConnectionType) : _connectionMetaInformation.ContactType;
			set
			{
				if (_connectionMetaInformation.ContactType != value)
				{
					WillChangeValue("contactType");
					_connectionMetaInformation.ContactType = value;
					DidChangeValue("contactType");
					OnPropertyChanged("ContactType");
				}
			}
		}

		[Export("email")]
		public string Email
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Email ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Email != value)
				{
					WillChangeValue("email");
					_connectionMetaInformation.Email = value;
					DidChangeValue("email");
					OnPropertyChanged("Email");
				}
			}
		}

		[Export("expiration")]
		public NSDate Expiration
		{
			get => _connectionMetaInformation?.Expiration?.ToNSDate();
			set
			{
				var date = value?.ToDateTime();
				if (_connectionMetaInformation.Expiration != date)
				{
					WillChangeValue("expiration");
					_connectionMetaInformation.Expiration = date;
					DidChangeValue("expiration");
					OnPropertyChanged("Expiration");
				}
			}
		}

		[Export("firstName")]
		public string FirstName
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.FirstName ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.FirstName != value)
				{
					WillChangeValue("firstName");
					_connectionMetaInformation.FirstName = value;
					DidChangeValue("firstName");
					OnPropertyChanged("FirstName");
				}
			}
		}

		[Export("isHyperVServer")]
		public bool IsHyperVServer
		{
			get => _connectionMetaInformation == null ? default(bool) : _connectionMetaInformation.IsHyperVServer;
			set
			{
				if (_connectionMetaInformation.IsHyperVServer != value)
				{
					WillChangeValue("isHyperVServer");
					_connectionMetaInformation.IsHyperVServer = value;
					DidChangeValue("isHyperVServer");
					OnPropertyChanged("IsHyperVServer");
				}
			}
		}

		[Export("isTerminalServer")]
		public bool IsTerminalServer
		{
			get => _connectionMetaInformation == null ? default(bool) : _connectionMetaInformation.IsTerminalServer;
			set
			{
				if (_connectionMetaInformation.IsTerminalServer != value)
				{
					WillChangeValue("isTerminalServer");
					_connectionMetaInformation.IsTerminalServer = value;
					DidChangeValue("isTerminalServer");
					OnPropertyChanged("IsTerminalServer");
				}
			}
		}

		[Export("isVMwareServer")]
		public bool IsVMwareServer
		{
			get => _connectionMetaInformation == null ? default(bool) : _connectionMetaInformation.IsVMwareServer;
			set
			{
				if (_connectionMetaInformation.IsVMwareServer != value)
				{
					WillChangeValue("isVMwareServer");
					_connectionMetaInformation.IsVMwareServer = value;
					DidChangeValue("isVMwareServer");
					OnPropertyChanged("IsVMwareServer");
				}
			}
		}

		[Export("isXenServer")]
		public bool IsXenServer
		{
			get => _connectionMetaInformation == null ? default(bool) : _connectionMetaInformation.IsXenServer;
			set
			{
				if (_connectionMetaInformation.IsXenServer != value)
				{
					WillChangeValue("isXenServer");
					_connectionMetaInformation.IsXenServer = value;
					DidChangeValue("isXenServer");
					OnPropertyChanged("IsXenServer");
				}
			}
		}

		[Export("keywords")]
		public string Keywords
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Keywords ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Keywords != value)
				{
					WillChangeValue("keywords");
					_connectionMetaInformation.Keywords = value;
					DidChangeValue("keywords");
					OnPropertyChanged("Keywords");
				}
			}
		}

		[Export("lastName")]
		public string LastName
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.LastName ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.LastName != value)
				{
					WillChangeValue("lastName");
					_connectionMetaInformation.LastName = value;
					DidChangeValue("lastName");
					OnPropertyChanged("LastName");
				}
			}
		}

		[Export("mAC")]
		public string MAC
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.MAC ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.MAC != value)
				{
					WillChangeValue("mAC");
					_connectionMetaInformation.MAC = value;
					DidChangeValue("mAC");
					OnPropertyChanged("MAC");
				}
			}
		}

		[Export("machineName")]
		public string MachineName
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.MachineName ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.MachineName != value)
				{
					WillChangeValue("machineName");
					_connectionMetaInformation.MachineName = value;
					DidChangeValue("machineName");
					OnPropertyChanged("MachineName");
				}
			}
		}

		[Export("serverHomePageUrl")]
		public string ServerHomePageUrl
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ServerHomePageUrl ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ServerHomePageUrl != value)
				{
					WillChangeValue("serverHomePageUrl");
					_connectionMetaInformation.ServerHomePageUrl = value;
					DidChangeValue("serverHomePageUrl");
					OnPropertyChanged("ServerHomePageUrl");
				}
			}
		}

		[Export("site")]
		public string Site
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Site ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Site != value)
				{
					WillChangeValue("site");
					_connectionMetaInformation.Site = value;
					DidChangeValue("site");
					OnPropertyChanged("Site");
				}
			}
		}

		[Export("siteLinkID")]
		public string SiteLinkID
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.SiteLinkID ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.SiteLinkID != value)
				{
					WillChangeValue("siteLinkID");
					_connectionMetaInformation.SiteLinkID = value;
					DidChangeValue("siteLinkID");
					OnPropertyChanged("SiteLinkID");
				}
			}
		}

		[Export("skype")]
		public string Skype
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Skype ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Skype != value)
				{
					WillChangeValue("skype");
					_connectionMetaInformation.Skype = value;
					DidChangeValue("skype");
					OnPropertyChanged("Skype");
				}
			}
		}

		[Export("website")]
		public string Website
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Website ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Website != value)
				{
					WillChangeValue("website");
					_connectionMetaInformation.Website = value;
					DidChangeValue("website");
					OnPropertyChanged("Website");
				}
			}
		}

		[Export("contactLinkID")]
		public string ContactLinkID
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ContactLinkID ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ContactLinkID != value)
				{
					WillChangeValue("contactLinkID");
					_connectionMetaInformation.ContactLinkID = value;
					DidChangeValue("contactLinkID");
					OnPropertyChanged("ContactLinkID");
				}
			}
		}

		[Export("customField1Title")]
		public string CustomField1Title
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.CustomField1Title ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.CustomField1Title != value)
				{
					WillChangeValue("customField1Title");
					_connectionMetaInformation.CustomField1Title = value;
					DidChangeValue("customField1Title");
					OnPropertyChanged("CustomField1Title");
				}
			}
		}

		[Export("customField2Title")]
		public string CustomField2Title
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.CustomField2Title ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.CustomField2Title != value)
				{
					WillChangeValue("customField2Title");
					_connectionMetaInformation.CustomField2Title = value;
					DidChangeValue("customField2Title");
					OnPropertyChanged("CustomField2Title");
				}
			}
		}

		[Export("customField3Title")]
		public string CustomField3Title
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.CustomField3Title ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.CustomField3Title != value)
				{
					WillChangeValue("customField3Title");
					_connectionMetaInformation.CustomField3Title = value;
					DidChangeValue("customField3Title");
					OnPropertyChanged("CustomField3Title");
				}
			}
		}

		[Export("customField4Title")]
		public string CustomField4Title
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.CustomField4Title ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.CustomField4Title != value)
				{
					WillChangeValue("customField4Title");
					_connectionMetaInformation.CustomField4Title = value;
					DidChangeValue("customField4Title");
					OnPropertyChanged("CustomField4Title");
				}
			}
		}

		[Export("customField5Title")]
		public string CustomField5Title
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.CustomField5Title ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.CustomField5Title != value)
				{
					WillChangeValue("customField5Title");
					_connectionMetaInformation.CustomField5Title = value;
					DidChangeValue("customField5Title");
					OnPropertyChanged("CustomField5Title");
				}
			}
		}

		[Export("address")]
		public string Address
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.Address ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.Address != value)
				{
					WillChangeValue("address");
					_connectionMetaInformation.Address = value;
					DidChangeValue("address");
					OnPropertyChanged("Address");
				}
			}
		}

		[Export("city")]
		public string City
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.City ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.City != value)
				{
					WillChangeValue("city");
					_connectionMetaInformation.City = value;
					DidChangeValue("city");
					OnPropertyChanged("City");
				}
			}
		}

		[Export("contactDomain")]
		public string ContactDomain
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ContactDomain ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ContactDomain != value)
				{
					WillChangeValue("contactDomain");
					_connectionMetaInformation.ContactDomain = value;
					DidChangeValue("contactDomain");
					OnPropertyChanged("ContactDomain");
				}
			}
		}

		[Export("contactPassword")]
		public string ContactPassword
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ContactPassword ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ContactPassword != value)
				{
					WillChangeValue("contactPassword");
					_connectionMetaInformation.ContactPassword = value;
					DidChangeValue("contactPassword");
					OnPropertyChanged("ContactPassword");
				}
			}
		}

		[Export("contactUsername")]
		public string ContactUsername
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ContactUsername ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ContactUsername != value)
				{
					WillChangeValue("contactUsername");
					_connectionMetaInformation.ContactUsername = value;
					DidChangeValue("contactUsername");
					OnPropertyChanged("ContactUsername");
				}
			}
		}

		[Export("zipCode")]
		public string ZipCode
		{
			get => _connectionMetaInformation == null ? null : _connectionMetaInformation.ZipCode ?? string.Empty;
			set
			{
				if (_connectionMetaInformation.ZipCode != value)
				{
					WillChangeValue("zipCode");
					_connectionMetaInformation.ZipCode = value;
					DidChangeValue("zipCode");
					OnPropertyChanged("ZipCode");
				}
			}
		}
	}
}
