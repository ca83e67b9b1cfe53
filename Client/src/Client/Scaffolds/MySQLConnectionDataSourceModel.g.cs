using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;

using Daldevel.RemoteDesktopManager.Business.DataSources;
namespace Client.Scaffolds
{
	public partial class MySQLConnectionDataSourceModel : NSObject, IConnectionDataSourceModel
	{
		#region Properties

		[Export("isPrivateVaultFavoritesSupported")]
		public bool IsPrivateVaultFavoritesSupported { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsPrivateVaultFavoritesSupported; 
		} }
		[Export("isPrivateVaultMigrationSupported")]
		public bool IsPrivateVaultMigrationSupported { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsPrivateVaultMigrationSupported; 
		} }
		[Export("isReadOnly")]
		public bool IsReadOnly { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsReadOnly; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.IsReadOnly != value) {
					WillChangeValue("isReadOnly");
					this.c6d9326312e8a5e9e7858000a041ed4e0.IsReadOnly = value;
					DidChangeValue("isReadOnly");
					OnPropertyChanged("IsReadOnly");
				}
			}
		}
		[Export("isReady")]
		public bool IsReady { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsReady; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.IsReady != value) {
					WillChangeValue("isReady");
					this.c6d9326312e8a5e9e7858000a041ed4e0.IsReady = value;
					DidChangeValue("isReady");
					OnPropertyChanged("IsReady");
				}
			}
		}
		[Export("isSecuritySupported")]
		public bool IsSecuritySupported { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsSecuritySupported; 
		} }
		[Export("isServerBackupSupported")]
		public bool IsServerBackupSupported { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsServerBackupSupported; 
		} }
		[Export("isSystemAdministrator")]
		public bool IsSystemAdministrator { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsSystemAdministrator; 
		} }
		[Export("isTwoFactorAvailable")]
		public bool IsTwoFactorAvailable { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsTwoFactorAvailable; 
		} }
		[Export("isTwoFactorLocked")]
		public bool IsTwoFactorLocked { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.IsTwoFactorLocked; 
		} }
		[Export("lastSystemMessage")]
		public string LastSystemMessage { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.LastSystemMessage == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.LastSystemMessage; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.LastSystemMessage != value) {
					WillChangeValue("lastSystemMessage");
					this.c6d9326312e8a5e9e7858000a041ed4e0.LastSystemMessage = value;
					DidChangeValue("lastSystemMessage");
					OnPropertyChanged("LastSystemMessage");
				}
			}
		}
		[Export("lockUICode")]
		public string LockUICode { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.LockUICode == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.LockUICode; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.LockUICode != value) {
					WillChangeValue("lockUICode");
					this.c6d9326312e8a5e9e7858000a041ed4e0.LockUICode = value;
					DidChangeValue("lockUICode");
					OnPropertyChanged("LockUICode");
				}
			}
		}
		[Export("masterPasswordEnabled")]
		public bool MasterPasswordEnabled { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.MasterPasswordEnabled; 
		} }
		[Export("maxUpgradeRetry")]
		public int MaxUpgradeRetry { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.MaxUpgradeRetry; 
		} }
		[Export("mustFetchBadges")]
		public bool MustFetchBadges { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.MustFetchBadges; 
		} }
		[Export("mustResolveSensitiveProperties")]
		public bool MustResolveSensitiveProperties { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.MustResolveSensitiveProperties; 
		} }
		[Export("mySqlConnectionString")]
		public string MySqlConnectionString { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.MySqlConnectionString == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.MySqlConnectionString; 
		}  }
		[Export("name")]
		public string Name { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.Name == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.Name; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.Name != value) {
					WillChangeValue("name");
					this.c6d9326312e8a5e9e7858000a041ed4e0.Name = value;
					DidChangeValue("name");
					OnPropertyChanged("Name");
				}
			}
		}
		[Export("nameID")]
		public string NameID { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.NameID == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.NameID; 
		}  }
		[Export("offlineVersion")]
		public int OfflineVersion { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.OfflineVersion; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.OfflineVersion != value) {
					WillChangeValue("offlineVersion");
					this.c6d9326312e8a5e9e7858000a041ed4e0.OfflineVersion = value;
					DidChangeValue("offlineVersion");
					OnPropertyChanged("OfflineVersion");
				}
			}
		}
		[Export("onlineBackupDataSourceName")]
		public string OnlineBackupDataSourceName { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.OnlineBackupDataSourceName == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.OnlineBackupDataSourceName; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.OnlineBackupDataSourceName != value) {
					WillChangeValue("onlineBackupDataSourceName");
					this.c6d9326312e8a5e9e7858000a041ed4e0.OnlineBackupDataSourceName = value;
					DidChangeValue("onlineBackupDataSourceName");
					OnPropertyChanged("OnlineBackupDataSourceName");
				}
			}
		}
		[Export("password")]
		public string Password { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.Password == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.Password; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.Password != value) {
					WillChangeValue("password");
					this.c6d9326312e8a5e9e7858000a041ed4e0.Password = value;
					DidChangeValue("password");
					OnPropertyChanged("Password");
				}
			}
		}
		[Export("port")]
		public int Port { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.Port; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.Port != value) {
					WillChangeValue("port");
					this.c6d9326312e8a5e9e7858000a041ed4e0.Port = value;
					DidChangeValue("port");
					OnPropertyChanged("Port");
				}
			}
		}
		[Export("privateVaultFileName")]
		public string PrivateVaultFileName { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultFileName == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultFileName; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultFileName != value) {
					WillChangeValue("privateVaultFileName");
					this.c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultFileName = value;
					DidChangeValue("privateVaultFileName");
					OnPropertyChanged("PrivateVaultFileName");
				}
			}
		}
		[Export("privateVaultMasterKeyPassword")]
		public string PrivateVaultMasterKeyPassword { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultMasterKeyPassword == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultMasterKeyPassword; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultMasterKeyPassword != value) {
					WillChangeValue("privateVaultMasterKeyPassword");
					this.c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultMasterKeyPassword = value;
					DidChangeValue("privateVaultMasterKeyPassword");
					OnPropertyChanged("PrivateVaultMasterKeyPassword");
				}
			}
		}
		[Export("privateVaultMode")]
		public bool PrivateVaultMode { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultMode; 
		} }
		[Export("privateVaultPromptForMasterKeyPassword")]
		public bool PrivateVaultPromptForMasterKeyPassword { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultPromptForMasterKeyPassword; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultPromptForMasterKeyPassword != value) {
					WillChangeValue("privateVaultPromptForMasterKeyPassword");
					this.c6d9326312e8a5e9e7858000a041ed4e0.PrivateVaultPromptForMasterKeyPassword = value;
					DidChangeValue("privateVaultPromptForMasterKeyPassword");
					OnPropertyChanged("PrivateVaultPromptForMasterKeyPassword");
				}
			}
		}
		[Export("promptForOfflineMode")]
		public bool PromptForOfflineMode { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.PromptForOfflineMode; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.PromptForOfflineMode != value) {
					WillChangeValue("promptForOfflineMode");
					this.c6d9326312e8a5e9e7858000a041ed4e0.PromptForOfflineMode = value;
					DidChangeValue("promptForOfflineMode");
					OnPropertyChanged("PromptForOfflineMode");
				}
			}
		}
		[Export("protectWithFingerprint")]
		public bool ProtectWithFingerprint { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			return c6d9326312e8a5e9e7858000a041ed4e0.ProtectWithFingerprint; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.ProtectWithFingerprint != value) {
					WillChangeValue("protectWithFingerprint");
					this.c6d9326312e8a5e9e7858000a041ed4e0.ProtectWithFingerprint = value;
					DidChangeValue("protectWithFingerprint");
					OnPropertyChanged("ProtectWithFingerprint");
				}
			}
		}
		[Export("repositoryID")]
		public string RepositoryID { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.RepositoryID == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.RepositoryID; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.RepositoryID != value) {
					WillChangeValue("repositoryID");
					this.c6d9326312e8a5e9e7858000a041ed4e0.RepositoryID = value;
					DidChangeValue("repositoryID");
					OnPropertyChanged("RepositoryID");
				}
			}
		}
		[Export("safeBackupMasterkey")]
		public string SafeBackupMasterkey { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBackupMasterkey == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.SafeBackupMasterkey; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBackupMasterkey != value) {
					WillChangeValue("safeBackupMasterkey");
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeBackupMasterkey = value;
					DidChangeValue("safeBackupMasterkey");
					OnPropertyChanged("SafeBackupMasterkey");
				}
			}
		}
		[Export("safeBeforeConnectSSHPassword")]
		public string SafeBeforeConnectSSHPassword { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectSSHPassword == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectSSHPassword; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectSSHPassword != value) {
					WillChangeValue("safeBeforeConnectSSHPassword");
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectSSHPassword = value;
					DidChangeValue("safeBeforeConnectSSHPassword");
					OnPropertyChanged("SafeBeforeConnectSSHPassword");
				}
			}
		}
		[Export("safeBeforeConnectVPNPassword")]
		public string SafeBeforeConnectVPNPassword { get { 
			if (this.c6d9326312e8a5e9e7858000a041ed4e0 == null) 
				return default;
			if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectVPNPassword == null)
				return string.Empty;
			return c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectVPNPassword; 
		} 
		set {
				if (c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectVPNPassword != value) {
					WillChangeValue("safeBeforeConnectVPNPassword");
					this.c6d9326312e8a5e9e7858000a041ed4e0.SafeBeforeConnectVPNPassword = value;
					DidChangeValue("safeBeforeConnectVPNPassword");
					OnPropertyChanged("SafeBeforeConnectVPNPassword");
				}
			}
		}
		#endregion
	}
}
