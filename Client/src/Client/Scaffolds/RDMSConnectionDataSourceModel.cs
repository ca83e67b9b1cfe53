using System;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes one Daldevel Server data source to Cocoa bindings (the general and advanced tabs of its editor).
	/// Reads and writes go straight to the wrapped data source.
	/// </summary>
	public class RDMSConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		private readonly RDMSConnectionDataSource rdmsConnectionDataSource;
		private NSArray availableSessionCachingType;
		private NSArray availableReachableMethod;

		public RDMSConnectionDataSourceModel(RDMSConnectionDataSource rdmsConnectionDataSource)
		{
			this.rdmsConnectionDataSource = rdmsConnectionDataSource;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Sets a value, telling the KVO observers of its key and the PropertyChanged listeners.</summary>
		private void ChangeValue(string key, Action set)
		{
			WillChangeValue(key);
			set();
			DidChangeValue(key);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key));
		}

		[Export("dataSource")]
		public RDMSConnectionDataSource DataSource => rdmsConnectionDataSource;

		BaseConnectionDataSource IConnectionDataSourceModel.DataSource => rdmsConnectionDataSource;

		[Export("Name")]
		public string Name
		{
			get => rdmsConnectionDataSource?.Name;
			set => ChangeValue("Name", () => rdmsConnectionDataSource.Name = value);
		}

		[Export("Server")]
		public string Server
		{
			get => rdmsConnectionDataSource?.Server;
			set => ChangeValue("Server", () => rdmsConnectionDataSource.Server = value);
		}

		[Export("UserName")]
		public string UserName
		{
			get => rdmsConnectionDataSource?.UserName;
			set => ChangeValue("UserName", () => rdmsConnectionDataSource.UserName = value);
		}

		[Export("Password")]
		public string Password
		{
			get => rdmsConnectionDataSource?.Password;
			set => ChangeValue("Password", () => rdmsConnectionDataSource.Password = value);
		}

		/// <summary>"Prompt for credentials": the user name (and so the password) is asked at each sign-in.</summary>
		[Export("PromptForPassword")]
		public bool PromptForPassword
		{
			get => rdmsConnectionDataSource?.AlwaysAskUsername ?? false;
			set => ChangeValue("PromptForPassword", () => rdmsConnectionDataSource.AlwaysAskUsername = value);
		}

		/// <summary>"Always ask for password": no password is kept, so the password field is off.</summary>
		[Export("HasSetLocalCredentialsToUse")]
		public bool HasSetLocalCredentialsToUse
		{
			get => rdmsConnectionDataSource?.AlwaysAskForPassword ?? false;
			set => ChangeValue("HasSetLocalCredentialsToUse", () => rdmsConnectionDataSource.AlwaysAskForPassword = value);
		}

		[Export("UseAzureADAuthentication")]
		public bool UseAzureADAuthentication
		{
			get => rdmsConnectionDataSource?.AuthenticationWithAzureAD ?? false;
			set => ChangeValue("UseAzureADAuthentication", () => rdmsConnectionDataSource.AuthenticationWithAzureAD = value);
		}

		/// <summary>
		/// True when the data source is set by a managed interface, which makes the general tab read-only. This version
		/// sets no data source that way, so it is false.
		/// </summary>
		[Export("HasInterface")]
		public bool HasInterface => false;

		/// <summary>The advanced settings are shown while true; nothing in this version turns them off.</summary>
		[Export("Enabled")]
		public bool Enabled => true;

		[Export("AvailableSessionCachingType")]
		public NSArray AvailableSessionCachingType => availableSessionCachingType ??= UIHelper.GetEnumValues<SessionCachingType>();

		[Export("sessionCachingTypeValue")]
		public EnumValueModel SessionCachingTypeValue
		{
			get => rdmsConnectionDataSource == null ? null : AvailableSessionCachingType.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)rdmsConnectionDataSource.SessionCachingType);
			set => ChangeValue("sessionCachingTypeValue", () =>
			{
				rdmsConnectionDataSource.SessionCachingType = value == null || !Enum.IsDefined(typeof(SessionCachingType), value.Value)
					? SessionCachingType.None
					: (SessionCachingType)value.Value;
			});
		}

		/// <summary>Prompt for offline mode at start-up.</summary>
		[Export("AskOfflineMode")]
		public bool AskOfflineMode
		{
			get => rdmsConnectionDataSource?.PromptForOfflineMode ?? false;
			set => ChangeValue("AskOfflineMode", () => rdmsConnectionDataSource.PromptForOfflineMode = value);
		}

		/// <summary>True while the data source's offline mode is on.</summary>
		[Export("OfflineModeValue")]
		public bool OfflineModeValue => rdmsConnectionDataSource != null && rdmsConnectionDataSource.OfflineMode != OfflineMode.Disabled;

		[Export("AvailableReachableMethod")]
		public NSArray AvailableReachableMethod => availableReachableMethod ??= UIHelper.GetEnumValues<PingOnlineMethod>();

		[Export("PingOnlineMethod")]
		public EnumValueModel PingOnlineMethod
		{
			get => rdmsConnectionDataSource == null ? null : AvailableReachableMethod.ToManagedArray<EnumValueModel>().FirstOrDefault(v => v.Value == (int)rdmsConnectionDataSource.PingOnlineMethod);
			set => ChangeValue("PingOnlineMethod", () =>
			{
				rdmsConnectionDataSource.PingOnlineMethod = value == null || !Enum.IsDefined(typeof(PingOnlineMethod), value.Value)
					? default
					: (PingOnlineMethod)value.Value;
			});
		}

		[Export("AutoGoOffline")]
		public bool AutoGoOffline
		{
			get => rdmsConnectionDataSource?.AutoGoOffline ?? false;
			set => ChangeValue("AutoGoOffline", () => rdmsConnectionDataSource.AutoGoOffline = value);
		}

		[Export("AutoDetectServerReachability")]
		public bool AutoDetectServerReachability
		{
			get => rdmsConnectionDataSource?.AutoDetectServerReachability ?? false;
			set => ChangeValue("AutoDetectServerReachability", () => rdmsConnectionDataSource.AutoDetectServerReachability = value);
		}

		/// <summary>Connection timeout, in seconds.</summary>
		[Export("Timeout")]
		public int Timeout
		{
			get => rdmsConnectionDataSource?.Timeout ?? 0;
			set => ChangeValue("Timeout", () => rdmsConnectionDataSource.Timeout = value);
		}

		/// <summary>Automatic refresh interval, in seconds.</summary>
		[Export("AutoRefreshInterval")]
		public int AutoRefreshInterval
		{
			get => rdmsConnectionDataSource?.AutoRefreshInterval ?? 0;
			set => ChangeValue("AutoRefreshInterval", () => rdmsConnectionDataSource.AutoRefreshInterval = value);
		}

		public string DuoApiHostname
		{
			get => rdmsConnectionDataSource?.DuoApiHostname;
			set => ChangeValue("DuoApiHostname", () => rdmsConnectionDataSource.DuoApiHostname = value);
		}

		public string DuoIntegrationKey
		{
			get => rdmsConnectionDataSource?.DuoIntegrationKey;
			set => ChangeValue("DuoIntegrationKey", () => rdmsConnectionDataSource.DuoIntegrationKey = value);
		}

		public string DuoSecretKey
		{
			get => rdmsConnectionDataSource?.DuoSecretKey;
			set => ChangeValue("DuoSecretKey", () => rdmsConnectionDataSource.DuoSecretKey = value);
		}

		public string DuoUsername
		{
			get => rdmsConnectionDataSource?.DuoUsername;
			set => ChangeValue("DuoUsername", () => rdmsConnectionDataSource.DuoUsername = value);
		}
	}
}
