// Namespaces that the Linux program's ActionManager pieces (ActionManager.Add.cs and the GTK pieces beside it) import but
// that no file of the Linux program, the core or a referenced library declares; declared here so those imports resolve
// (the Linux program's addition to 024's src/ImportedNamespaces.cs).

namespace Autofac
{
}

namespace Client.Accessibility
{
}

namespace Client.Extensions
{
}

namespace Client.Windows.ConnectionImporter
{
}

namespace Daldevel.ApplicationPassword.Framework.Client.Models
{
}

namespace Daldevel.Cloud.ApiWrapper.Model.Tenant.Modules
{
}

namespace Daldevel.Licensing.Backend.Packaging
{
}

namespace Daldevel.Licensing.Data
{
}

namespace Daldevel.LicensingServiceAccessor
{
}

namespace Daldevel.Protocols.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.Artifacts
{
}

namespace Daldevel.RemoteDesktopManager.Business.Assistant
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.PlatformHandlers
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Results.DataVault
{
}

namespace Daldevel.RemoteDesktopManager.Business.CredentialProviderSDK
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.KeyStoreDataSource
{
}

namespace Daldevel.RemoteDesktopManager.Business.ExecutionTask
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Personal
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Personal.Rdp
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.CredentialEntryLinked
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.Department
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.General
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.Java
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.MacroScript
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.Rdp
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.VaultMove
{
}

namespace Daldevel.RemoteDesktopManager.Business.Offline
{
}

namespace Daldevel.RemoteDesktopManager.Business.QuickConnect
{
}

namespace Daldevel.RemoteDesktopManager.Business.SsoDataSources
{
}

namespace Daldevel.RemoteDesktopManager.Business.Tokens
{
}

namespace Daldevel.RemoteDesktopManager.Business.Updater
{
}

namespace Daldevel.RemoteDesktopManager.Business.Vault.Connectors
{
}

namespace Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider
{
}

namespace Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider.KeePass
{
}

namespace Daldevel.RemoteDesktopManager.Business.Vault.VaultProvider.PasswordState
{
}

namespace Daldevel.RemoteDesktopManager.CommonDataService
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeDescriptors
{
}

namespace Daldevel.RemoteDesktopManager.Details
{
}

namespace Daldevel.RemoteDesktopManager.Drawing
{
}

namespace Daldevel.RemoteDesktopManager.Excel
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Automation
{
}

namespace Daldevel.RemoteDesktopManager.Forms.AzureAD
{
}

namespace Daldevel.RemoteDesktopManager.Forms.DropboxUploadStaging
{
}

namespace Daldevel.RemoteDesktopManager.Forms.DropboxUploadStaging.ParameterSets
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Helpers
{
}

namespace Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms
{
}

namespace Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.Requests
{
}

namespace Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.SignalR
{
}

namespace Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.VaultProvider.PasswordState
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Staging
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Staging.CaseLabel
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Staging.ExecutionTask
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Staging.FileBrowser
{
}

namespace Daldevel.RemoteDesktopManager.HostAgent.ModuleProxies
{
}

namespace Daldevel.RemoteDesktopManager.IPC
{
}

namespace Daldevel.RemoteDesktopManager.IPC.Objects
{
}

namespace Daldevel.RemoteDesktopManager.Intl
{
}

namespace Daldevel.RemoteDesktopManager.KpiTracker
{
}

namespace Daldevel.RemoteDesktopManager.Manager
{
}

namespace Daldevel.RemoteDesktopManager.Managers.DropBox
{
}

namespace Daldevel.RemoteDesktopManager.Managers.MacrosTokenManager
{
}

namespace Daldevel.RemoteDesktopManager.Managers.ProgramListManager
{
}

namespace Daldevel.RemoteDesktopManager.Managers.TFS
{
}

namespace Daldevel.RemoteDesktopManager.Managers.UserPopupManagers
{
}

namespace Daldevel.RemoteDesktopManager.NetworkMapper
{
}

namespace Daldevel.RemoteDesktopManager.PAM
{
}

namespace Daldevel.RemoteDesktopManager.Pipes
{
}

namespace Daldevel.RemoteDesktopManager.PluginFramework
{
}

namespace Daldevel.RemoteDesktopManager.Plugins.RDM.Installer
{
}

namespace Daldevel.RemoteDesktopManager.Proxies
{
}

namespace Daldevel.RemoteDesktopManager.RC2
{
}

namespace Daldevel.RemoteDesktopManager.Security
{
}

namespace Daldevel.RemoteDesktopManager.Session.FirstAid
{
}

namespace Daldevel.RemoteDesktopManager.Shell
{
}

namespace Daldevel.RemoteDesktopManager.Source.Filters
{
}

namespace Daldevel.RemoteDesktopManager.Staging
{
}

namespace Daldevel.RemoteDesktopManager.Staging.ParameterSets
{
}

namespace Daldevel.RemoteDesktopManager.Standard
{
}

namespace Daldevel.RemoteDesktopManager.Startup
{
}

namespace Daldevel.RemoteDesktopManager.TabListConnectionViewNameSpace
{
}

namespace Daldevel.RemoteDesktopManager.Taggings
{
}

namespace Daldevel.RemoteDesktopManager.Template
{
}

namespace Daldevel.RemoteDesktopManager.Visitor
{
}

namespace Daldevel.RemoteDesktopManager.WebLogins
{
}

namespace Daldevel.Send.Dotnet.Data.Enums
{
}

namespace Daldevel.Send.Dotnet.Models
{
}

namespace Daldevel.Send.Dotnet.Services
{
}

namespace Daldevel.SensitiveDataGenerator
{
}

namespace Daldevel.Utils.Native
{
}

namespace Dropbox.Api.Sharing
{
}

namespace KeePassLib.Utility
{
}

namespace KeeperSecurity.Plugins
{
}

namespace RemoteDesktopManager.Rpc.Messages
{
}

namespace RemoteDesktopManager.Rpc.Models
{
}

namespace RemoteDesktopManager.Rpc.Models.Enums
{
}

namespace RemoteDesktopManager.Rpc.RemoteMachines.Models
{
}

namespace Selbemex.Images
{
}

namespace Daldevel.DaldevelAccount.Framework
{
}

namespace Daldevel.LaunchSessionService.Client
{
}

namespace Daldevel.LaunchSessionService.Framework
{
}

namespace Daldevel.LicensingServiceAccessor.Client
{
}

namespace Daldevel.RemoteDesktopManager.Business.Vault.Credentials
{
}

namespace Daldevel.RemoteDesktopManager.Forms.JetBrain.Forms.Dialogs
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Staging.Folder
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Attributes
{
}

namespace Daldevel.RemoteDesktopManager.Pipes.Messaging
{
}

namespace Daldevel.Server.ApiWrapper.Model
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Ssh
{
}

namespace Daldevel.RemoteDesktopManager.Security.Ssh
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Desktop
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Material
{
}

namespace Daldevel.RemoteDesktopManager.Forms.VerticalTabs
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.Folder
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.Connection
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.DataSource
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.MediaPlayer
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs.Session.User
{
}

namespace Daldevel.RemoteDesktopManager.Connectors.MicrosoftRemoteDesktop.Utils
{
}

namespace Daldevel.RemoteDesktopManager.Handlers
{
}

namespace Daldevel.RemoteDesktopManager.Web.Licensing
{
}
