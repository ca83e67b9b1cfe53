using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The entry model's choices: the linked credential entries and the enum settings that the editors show in lists,
	/// each list built on first read and kept, each choice matched to the entry's value by the Is... matchers.
	/// </summary>
	public partial class ConnectionModel
	{
		// The values that CredentialConnectionID holds for a credential taken from elsewhere than a credential entry.
		public const string INHERITED_CREDENTIAL = ConnectionGuid.CredLinkedInherit;

		public const string NO_CREDENTIAL = ConnectionGuid.CredNone;

		public const string PERSONAL_CREDENTIAL = ConnectionGuid.CredPersonalCredentials;

		// The user's private vault, searched with the entry's CredentialPrivateVaultSearchString.
		public const string PRIVATE_VAULT_SEARCH_CREDENTIAL = ConnectionGuid.CredLinkedPersonalCredentials;

		private NSArray _availableCredentials;

		[Export("availableCredentials")]
		public NSArray AvailableCredentials => _availableCredentials ??= UIHelper.GetAvailableCredentials();

		[Export("CredentialConnection")]
		public ConnectionModel CredentialConnection
		{
			get
			{
				var entries = AvailableCredentials.ToManagedArray<ConnectionModel>();
				return entries.FirstOrDefault(IsCredentialConnectionID) ?? entries.FirstOrDefault(IsCredentialConnectionSavedPath);
			}
			set
			{
				WillChangeValue("CredentialConnection");
				_connection.CredentialConnectionID = value?.ID ?? string.Empty;
				_connection.CredentialConnectionSavedPath = value?.FullName ?? string.Empty;
				DidChangeValue("CredentialConnection");
				OnPropertyChanged("CredentialConnection");
			}
		}

		private NSArray _availablePersonalCredentials;

		[Export("availablePersonalCredentials")]
		public NSArray AvailablePersonalCredentials => _availablePersonalCredentials ??= UIHelper.GetAvailablePersonalCredentials();

		[Export("personalCredentialConnection")]
		public ConnectionModel PersonalCredentialConnection
		{
			get
			{
				var entries = AvailablePersonalCredentials.ToManagedArray<ConnectionModel>();
				return entries.FirstOrDefault(IsPersonalConnectionID);
			}
			set
			{
				WillChangeValue("personalCredentialConnection");
				_connection.PersonalConnectionID = value?.ID ?? string.Empty;
				DidChangeValue("personalCredentialConnection");
				OnPropertyChanged("PersonalCredentialConnection");
			}
		}

		private NSArray _availableDisplayModes;

		[Export("availableDisplayModes")]
		public NSArray AvailableDisplayModes => _availableDisplayModes ??= UIHelper.GetEnumValues<ConnectionDisplayMode>();

		/// <summary>The choice of AvailableDisplayModes that holds the entry's DisplayMode; an unknown or null choice stores Default.</summary>
		[Export("displayModeValue")]
		public EnumValueModel DisplayModeValue
		{
			get => AvailableDisplayModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsDisplayMode);
			set
			{
				WillChangeValue("displayModeValue");
				_connection.DisplayMode = value == null || !Enum.IsDefined(typeof(ConnectionDisplayMode), value.Value) ? ConnectionDisplayMode.Default : (ConnectionDisplayMode)value.Value;
				DidChangeValue("displayModeValue");
				OnPropertyChanged("DisplayModeValue");
			}
		}

		private NSArray _availableScreenSizes;

		[Export("availableScreenSizes")]
		public NSArray AvailableScreenSizes => _availableScreenSizes ??= UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.ScreenSize>();

		/// <summary>The choice of AvailableScreenSizes that holds the entry's ScreenSize; an unknown or null choice stores Default.</summary>
		[Export("screenSizeValue")]
		public EnumValueModel ScreenSizeValue
		{
			get => AvailableScreenSizes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsScreenSize);
			set
			{
				WillChangeValue("screenSizeValue");
				_connection.ScreenSize = value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.ScreenSize), value.Value) ? Daldevel.Hub.Interoperability.Common.ScreenSize.Default : (Daldevel.Hub.Interoperability.Common.ScreenSize)value.Value;
				DidChangeValue("screenSizeValue");
				OnPropertyChanged("ScreenSizeValue");
			}
		}

		private NSArray _availableScreenColors;

		[Export("availableScreenColors")]
		public NSArray AvailableScreenColors => _availableScreenColors ??= UIHelper.GetEnumValues<Daldevel.Hub.Interoperability.Common.ScreenColor>();

		/// <summary>The choice of AvailableScreenColors that holds the entry's ScreenColor; an unknown or null choice stores the first color depth.</summary>
		[Export("screenColorValue")]
		public EnumValueModel ScreenColorValue
		{
			get => AvailableScreenColors.ToManagedArray<EnumValueModel>().FirstOrDefault(IsScreenColor);
			set
			{
				WillChangeValue("screenColorValue");
				_connection.ScreenColor = value == null || !Enum.IsDefined(typeof(Daldevel.Hub.Interoperability.Common.ScreenColor), value.Value) ? default : (Daldevel.Hub.Interoperability.Common.ScreenColor)value.Value;
				DidChangeValue("screenColorValue");
				OnPropertyChanged("ScreenColorValue");
			}
		}

		private NSArray _availableWebBrowserApplications;

		[Export("availableWebBrowserApplications")]
		public NSArray AvailableWebBrowserApplications => _availableWebBrowserApplications ??= UIHelper.GetEnumValues<WebBrowserApplication>();

		/// <summary>The choice of AvailableWebBrowserApplications that holds the entry's WebBrowserApplication; an unknown or null choice stores Default.</summary>
		[Export("webBrowserApplicationValue")]
		public EnumValueModel WebBrowserApplicationValue
		{
			get => AvailableWebBrowserApplications.ToManagedArray<EnumValueModel>().FirstOrDefault(IsWebBrowserApplication);
			set
			{
				WillChangeValue("webBrowserApplicationValue");
				_connection.WebBrowserApplication = value == null || !Enum.IsDefined(typeof(WebBrowserApplication), value.Value) ? WebBrowserApplication.Default : (WebBrowserApplication)value.Value;
				DidChangeValue("webBrowserApplicationValue");
				OnPropertyChanged("WebBrowserApplicationValue");
			}
		}

		/// <summary>True when the entry opens embedded (in a tab of the main window).</summary>
		[Export("embeddedMode")]
		public bool EmbeddedMode => _connection != null && _connection.DisplayMode == ConnectionDisplayMode.Embedded;

		// Settings models that need the engine the entry was opened with.
		[Export("cyberArkDashboard")]
		public CyberArkDashboardConnectionModel CyberArkDashboard => _cyberArkDashboardModel ??= new CyberArkDashboardConnectionModel(_engine, _connection.CyberArkDashboard);

		[Export("pamProvider")]
		public PamProviderConnectionModel PamProvider => _pamProviderModel ??= new PamProviderConnectionModel(_engine, _connection.PAMProvider);

		[Export("powershell")]
		public PowerShellConnectionModel Powershell => _powerShellModel ??= new PowerShellConnectionModel(_engine, _connection.PowerShell);

		[Export("azureBastion")]
		public AzureBastionConnectionModel AzureBastion => _azureBastionModel ??= new AzureBastionConnectionModel(_engine, _connection.AzureBastion);

		[Export("activeDirectoryConsole")]
		public ActiveDirectoryConsoleConnectionModel ActiveDirectoryConsole => _activeDirectoryConsoleModel ??= new ActiveDirectoryConsoleConnectionModel(_engine, _connection.ActiveDirectoryConsole);

		private AzureBastionConnectionModel _azureBastionModel;

		private ActiveDirectoryConsoleConnectionModel _activeDirectoryConsoleModel;

		private CyberArkDashboardConnectionModel _cyberArkDashboardModel;

		private PamProviderConnectionModel _pamProviderModel;

		private PowerShellConnectionModel _powerShellModel;

		/// <summary>The contact entries of the engine the entry was opened with (the current one when none).</summary>
		public ConnectionModel[] ContactEntries => (_engine ?? EngineCurrencyManager.CurrentUIEngine).Contacts.Select(c => new ConnectionModel(c)).ToArray();

		/// <summary>
		/// The contact the entry's information links to (MetaInformation.ContactLinkID), or null. Setting it links
		/// another contact; observers of ContactInformation are told too.
		/// </summary>
		[Export("contactEntry")]
		public ConnectionModel ContactEntry
		{
			get => ContactEntries.FirstOrDefault(IsMetaInformationContactConnectionID);
			set
			{
				WillChangeValue("contactEntry");
				WillChangeValue("contactInformation");
				MetaInformation.ContactLinkID = value?.ID ?? string.Empty;
				DidChangeValue("contactInformation");
				DidChangeValue("contactEntry");
				OnPropertyChanged("ContactEntry");
			}
		}

		[Export("contactInformation")]
		public ConnectionModel ContactInformation => ContactEntry;

		private string _rdpHost;

		private int? _rdpPort;

		/// <summary>
		/// The Remote Desktop editor's host field: the entry's address without its port until edited. The editor merges
		/// it and RDPPort back into the address when it saves.
		/// </summary>
		[Export("RDPHost")]
		public string RDPHost
		{
			get => _rdpHost ??= BusinessHelper.TrimPort(_connection?.Url ?? string.Empty);
			set
			{
				WillChangeValue("RDPHost");
				_rdpHost = value;
				DidChangeValue("RDPHost");
				OnPropertyChanged("RDPHost");
			}
		}

		/// <summary>The editor's port field: the port written in the entry's address, -1 when there is none.</summary>
		[Export("RDPPort")]
		public int RDPPort
		{
			get => _rdpPort ??= BusinessHelper.ExtractPort(_connection?.Url ?? string.Empty, -1);
			set
			{
				WillChangeValue("RDPPort");
				_rdpPort = value;
				DidChangeValue("RDPPort");
				OnPropertyChanged("RDPPort");
			}
		}

		/// <summary>The document data the entry embeds.</summary>
		[Export("embeddedDataInfo")]
		public global::RemoteDesktopManager.AddOn.EmbeddedDataInfo EmbeddedDataInfo
		{
			get => _connection?.EmbeddedDataInfo;
			set
			{
				WillChangeValue("embeddedDataInfo");
				_connection.EmbeddedDataInfo = value;
				DidChangeValue("embeddedDataInfo");
				OnPropertyChanged("EmbeddedDataInfo");
			}
		}
	}
}
