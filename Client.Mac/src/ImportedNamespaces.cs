// Namespaces that front-end files import but that no file here, the core or a referenced library declares;
// declared here so those imports resolve.

namespace Analytics
{
}

namespace AppKit.Extensions
{
}

namespace ApplicationKit.macOS
{
}

namespace Avalonia.Controls.MediaPlayer.Abstractions
{
}

namespace Avalonia.Embedding
{
}

namespace Avalonia.Embedding.Offscreen
{
}

namespace Avalonia.Themes.Fluent
{
}

namespace AvaloniaXamrDesktop
{
}

namespace BrightIdeasSoftware
{
}

namespace Client.AuthenticationServices
{
}

namespace Client.Availability
{
}

namespace Client.Caching
{
}

namespace Client.Classes
{
}

namespace Client.Classes.ApplicationItem
{
}

namespace Client.Classes.Controls
{
}

namespace Client.Classes.Preferences
{
}

namespace Client.ConnectionEditors.ConnectionEditorBase
{
}

namespace Client.Context
{
}

namespace Client.Controls.Base
{
}

namespace Client.Controls.Forms
{
}

namespace Client.Controls.Graphics
{
}

namespace Client.Controls.PasswordField
{
}

namespace Client.Controls.Table
{
}

namespace Client.CustomPropertyPageEditors
{
}

namespace Client.Dialogs
{
}

namespace Client.Dispatchers
{
}

namespace Client.Edition
{
}

namespace Client.Entities
{
}

namespace Client.Forms
{
}

namespace Client.Forms.Base
{
}

namespace Client.Forms.Components
{
}

namespace Client.Frames
{
}

namespace Client.Framework.Drivers.FilterDriver
{
}

namespace Client.Interactions
{
}

namespace Client.Interface
{
}

namespace Client.Internal
{
}

namespace Client.Linux.Helpers
{
}

namespace Client.Mac.Forms
{
}

namespace Client.Mac.Forms.BaseForms
{
}

namespace Client.Mac.PasswordManagement
{
}

namespace Client.MacMasterDetail
{
}

namespace Client.Macros
{
}

namespace Client.Manager
{
}

namespace Client.Messages
{
}

namespace Client.ModalWindow
{
}

namespace Client.Models
{
}

namespace Client.Models.ConnectionMenu
{
}

namespace Client.Models.ConnectionSettings
{
}

namespace Client.Models.Enums
{
}

namespace Client.Models.MenuItemModel
{
}

namespace Client.Mvc
{
}

namespace Client.Native
{
}

namespace Client.Natives
{
}

namespace Client.Observables
{
}

namespace Client.PasswordEdition
{
}

namespace Client.Presenter
{
}

namespace Client.Presenters
{
}

namespace Client.Presenters.ModuleView
{
}

namespace Client.ProxyCore.Commands
{
}

namespace Client.Rdm
{
}

namespace Client.RemoteDesktopManager.Business
{
}

namespace Client.RemoteDesktopManager.Views
{
}

namespace Client.ResourceInterface
{
}

namespace Client.Scaffolds.Controllers
{
}

namespace Client.Scaffolds.MacViewController
{
}

namespace Client.ScriptLang.Data
{
}

namespace Client.ScriptLang.Web
{
}

namespace Client.Scripts
{
}

namespace Client.Sdk.Helpers
{
}

namespace Client.Selectors
{
}

namespace Client.ServerSettings.AccessControl
{
}

namespace Client.SessionTools
{
}

namespace Client.Sessions.Tunnels
{
}

namespace Client.SshKey
{
}

namespace Client.Supervisors
{
}

namespace Client.Tools
{
}

namespace Client.Tools.Attributes
{
}

namespace Client.Tools.DataBinding
{
}

namespace Client.Tools.ScriptRunner
{
}

namespace Client.Tools.ScriptRunner.Instances
{
}

namespace Client.Tools.ScriptRunner.Instances.SQLInstanceSource
{
}

namespace Client.Touch
{
}

namespace Client.Translations
{
}

namespace Client.Trust.PAM
{
}

namespace Client.Typings
{
}

namespace Client.UserGuides
{
}

namespace Client.UserInterface
{
}

namespace Client.UserInterface.Connections
{
}

namespace Client.Utility
{
}

namespace Client.Utility.FontAwesome
{
}

namespace Client.Utils.ActionHandler
{
}

namespace Client.Utils.Builders
{
}

namespace Client.ViewController
{
}

namespace Client.ViewControllers
{
}

namespace Client.ViewControllers.VaultPassword
{
}

namespace Client.ViewModel
{
}

namespace Client.ViewModels.ConnectionSettings
{
}

namespace Client.ViewModels.Controls
{
}

namespace Client.ViewModels.Controls.Dashboard
{
}

namespace Client.ViewModels.DataSources
{
}

namespace Client.ViewModels.MainWindowTabPages
{
}

namespace Client.ViewModels.Prompts
{
}

namespace Client.ViewModels.Wizard
{
}

namespace Client.Views.Connections.Base
{
}

namespace Client.Views.Connections.Helper
{
}

namespace Client.Views.Connections.Menus
{
}

namespace Client.Views.Connections.Pam.Controls
{
}

namespace Client.Views.Connections.Settings
{
}

namespace Client.Views.Controls.HtmlEditor
{
}

namespace Client.Views.Controls.Icons
{
}

namespace Client.Views.Controls.Xtermjs
{
}

// declared by the Linux program's GTK terminal views only
namespace Client.Views.Controls.Terminals
{
}

namespace Client.Views.Dialogs
{
}

namespace Client.Views.Embedded.Objects
{
}

namespace Client.Views.Generic
{
}

namespace Client.Views.MainForm.Toaster
{
}

namespace Client.Views.MyAccountSettings.General
{
}

namespace Client.Views.Pages
{
}

namespace Client.Views.PasswordStateData
{
}

namespace Client.Views.PleasantPasswordServerData
{
}

namespace Client.Views.Preferences.ProxySettingPreferences
{
}

namespace Client.Views.RepositoryAccess
{
}

namespace Client.Views.SystemSettings.Base
{
}

namespace Client.Views.Tunnels
{
}

namespace Client.Views.Widgets
{
}

namespace Client.ViewsSetup
{
}

namespace Client.VirtualConnectionSources
{
}

namespace Client.Widgets
{
}

namespace Client.Windows.DataSourceManagement
{
}

namespace Client.Windows.Dialogs
{
}

namespace Client.Windows.Edit
{
}

namespace Client.Windows.Entities
{
}

namespace Client.Windows.Forms
{
}

namespace Client.Windows.Forms.Wizards
{
}

namespace Client.Windows.Generate.PasswordGenerator
{
}

namespace Client.Windows.ManageVaultDriver
{
}

namespace Client.Windows.Settings
{
}

namespace Client.Windows.Tools
{
}

namespace Client.Wrappers
{
}

namespace Client.Wrappers.Rdw
{
}

namespace CloudConnectors
{
}

namespace CommonCrypto
{
}

namespace CommonKit
{
}

namespace Core.Clients
{
}

namespace Core.Collection
{
}

namespace Core.Collections
{
}

namespace Core.ComponentModel
{
}

namespace Core.Components
{
}

namespace Core.Console
{
}

namespace Core.Console.MultiSession
{
}

namespace Core.Controllers
{
}

namespace Core.Data.Attachments
{
}

namespace Core.Data.Templates
{
}

namespace Core.Data.VirtualTools
{
}

namespace Core.Desktop
{
}

namespace Core.DoorCode
{
}

namespace Core.Enums
{
}

namespace Core.Environments
{
}

namespace Core.EventArg
{
}

namespace Core.Events
{
}

namespace Core.ExtensionMethods
{
}

namespace Core.Forms
{
}

namespace Core.GraphicsImplementation.NSImageExtensions
{
}

namespace Core.Helpers
{
}

namespace Core.IO
{
}

namespace Core.Images
{
}

namespace Core.Input
{
}

namespace Core.Interface
{
}

namespace Core.Interfaces
{
}

namespace Core.Interfaces.Managers
{
}

namespace Core.Interop
{
}

namespace Core.Json
{
}

namespace Core.Keepass
{
}

namespace Core.Localization
{
}

namespace Core.Logging
{
}

namespace Core.Logs
{
}

namespace Core.Mac.Console
{
}

namespace Core.Macro
{
}

namespace Core.Managers
{
}

namespace Core.Managers.Args
{
}

namespace Core.Models
{
}

namespace Core.Models.Entry
{
}

namespace Core.Objects
{
}

namespace Core.Properties
{
}

namespace Core.Shell
{
}

namespace Core.StatisticsObjects
{
}

namespace Core.Structs
{
}

namespace Core.Tasks
{
}

namespace Core.Types
{
}

namespace Core.Types.Collections
{
}

namespace Core.Types.Geometry
{
}

namespace Core.Types.Geometry.Struct
{
}

namespace Core.Utilities
{
}

namespace Core.Windows
{
}

namespace Core.Windows.Forms
{
}

namespace Core.Windows.PlatformServices
{
}

namespace Core.Windows.ViewControllers
{
}

namespace Cytenia.SDK.Mac
{
}

namespace DPExceptionWindow
{
}

namespace Daldevel.ADAL
{
}

namespace Daldevel.ARS.ServiceModel
{
}

namespace Daldevel.Assets
{
}

namespace Daldevel.AutomationServerExtended
{
}

namespace Daldevel.Business
{
}

namespace Daldevel.Business.CloudStorage
{
}

namespace Daldevel.Cadeau
{
}

namespace Daldevel.Cadeau.Models
{
}

namespace Daldevel.Centrify.Http
{
}

namespace Daldevel.Cloud.ApiWrapper.ApiModel.Response.Pass.Dto
{
}

namespace Daldevel.Cloud.ApiWrapper.ApiModels
{
}

namespace Daldevel.Cloud.ApiWrapper.Business
{
}

namespace Daldevel.Cloud.ApiWrapper.Code
{
}

namespace Daldevel.Cloud.ApiWrapper.EntityModel
{
}

namespace Daldevel.Cloud.ApiWrapper.Exceptions
{
}

namespace Daldevel.Cloud.ApiWrapper.Helpers
{
}

namespace Daldevel.Cloud.ApiWrapper.Json.Response
{
}

namespace Daldevel.Cloud.ApiWrapper.Messages
{
}

namespace Daldevel.Cloud.ApiWrapper.Model
{
}

namespace Daldevel.Cloud.ApiWrapper.TeamPassGroupService
{
}

namespace Daldevel.Cloud.ApiWrapper.V2
{
}

namespace Daldevel.Cloud.Model
{
}

namespace Daldevel.Cloud.Shared.Models.Telemetries
{
}

namespace Daldevel.Cloud.Wrapper
{
}

namespace Daldevel.ComponentInterfaces.DragNDrop
{
}

namespace Daldevel.ComponentModel
{
}

namespace Daldevel.Compression
{
}

namespace Daldevel.Controls
{
}

namespace Daldevel.CredentialDataProvider.Json
{
}

namespace Daldevel.CredentialManagement.BaseAPIModels
{
}

namespace Daldevel.Crypto
{
}

namespace Daldevel.Cryptography.AES
{
}

namespace Daldevel.Cryptography.Certificates
{
}

namespace Daldevel.CynoNor
{
}

namespace Daldevel.CynoNor.Controls
{
}

namespace Daldevel.CynoNor.Helpers
{
}

namespace Daldevel.CynoNor.Theming
{
}

namespace Daldevel.CynoNor.ViewModels
{
}

namespace Daldevel.Desktop.Wayk.GUI.iOS
{
}

namespace Daldevel.Device
{
}

namespace Daldevel.Email
{
}

namespace Daldevel.Graphics
{
}

namespace Daldevel.Hub.Clients.Clients.Http.Models.CyberArk
{
}

namespace Daldevel.Hub.Clients.Grid
{
}

namespace Daldevel.IconLibrary
{
}

namespace Daldevel.IdentityModel.Authentication
{
}

namespace Daldevel.Images
{
}

namespace Daldevel.Images.Mac
{
}

namespace Daldevel.Javascript.Business.Options
{
}

namespace Daldevel.Licensing.Entities
{
}

namespace Daldevel.Localization
{
}

namespace Daldevel.Logging
{
}

namespace Daldevel.MMTabBar.Controls
{
}

namespace Daldevel.MMTabBar.Mac
{
}

namespace Daldevel.MacKeyServices
{
}

namespace Daldevel.MacKeyServices.Enums
{
}

namespace Daldevel.MacMMTabBar
{
}

namespace Daldevel.Macro
{
}

namespace Daldevel.MvvmToolkit
{
}

namespace Daldevel.NI.Native
{
}

namespace Daldevel.Native
{
}

namespace Daldevel.Net.Wayk.Native
{
}

namespace Daldevel.NetworkManagement
{
}

namespace Daldevel.NetworkManagement.LDAP
{
}

namespace Daldevel.NetworkManagement.NetworkScan
{
}

namespace Daldevel.ObjectisticService
{
}

namespace Daldevel.ObjectisticService.Server
{
}

namespace Daldevel.ObjectisticService.Server.Methods
{
}

namespace Daldevel.PasswordBoxManagement
{
}

namespace Daldevel.ProtocolEngine
{
}

namespace Daldevel.Protocols.Business.RDP
{
}

namespace Daldevel.Proxy
{
}

namespace Daldevel.RDMMac.MacClient
{
}

namespace Daldevel.Rdp.Wrapper
{
}

namespace Daldevel.RemoteConnect
{
}

namespace Daldevel.RemoteConnections.Shared
{
}

namespace Daldevel.RemoteDesktop.Manager.Macintosh
{
}

namespace Daldevel.RemoteDesktopManager.ActionManagers
{
}

namespace Daldevel.RemoteDesktopManager.ActionServices
{
}

namespace Daldevel.RemoteDesktopManager.AddOn.Password
{
}

namespace Daldevel.RemoteDesktopManager.AddOn.PasswordManagement
{
}

namespace Daldevel.RemoteDesktopManager.Addins.SecurityTools
{
}

namespace Daldevel.RemoteDesktopManager.Applications.Apple
{
}

namespace Daldevel.RemoteDesktopManager.ArgumentHandling
{
}

namespace Daldevel.RemoteDesktopManager.Attributes
{
}

namespace Daldevel.RemoteDesktopManager.Base
{
}

namespace Daldevel.RemoteDesktopManager.Brokers
{
}

namespace Daldevel.RemoteDesktopManager.Builders
{
}

namespace Daldevel.RemoteDesktopManager.Business.Accounting
{
}

namespace Daldevel.RemoteDesktopManager.Business.ActiveDirectory
{
}

namespace Daldevel.RemoteDesktopManager.Business.AddOn
{
}

namespace Daldevel.RemoteDesktopManager.Business.Advanced
{
}

namespace Daldevel.RemoteDesktopManager.Business.Api
{
}

namespace Daldevel.RemoteDesktopManager.Business.ApiService
{
}

namespace Daldevel.RemoteDesktopManager.Business.Builder
{
}

namespace Daldevel.RemoteDesktopManager.Business.BuilderBehavior
{
}

namespace Daldevel.RemoteDesktopManager.Business.CacheService
{
}

namespace Daldevel.RemoteDesktopManager.Business.ClientSpecific
{
}

namespace Daldevel.RemoteDesktopManager.Business.ConnectionRemoteDesktop
{
}

namespace Daldevel.RemoteDesktopManager.Business.ConnectionShare
{
}

namespace Daldevel.RemoteDesktopManager.Business.Credentials
{
}

namespace Daldevel.RemoteDesktopManager.Business.ConnectionTypes
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connector
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ActiveSSH
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.AnyDesk
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Arca
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Awake
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.AzureBastion
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ESXiManagement
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Empty
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.FileTransfer.CloudDrives
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.FileTransfer.SFTP
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.GenericHost
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.HyperV
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.InitializationArgs
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.KeePass
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.KeePassXC
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.LogMeIn
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.LogMeInPro
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ManageEngine.AssetsExplorer
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ManageEngine.PAM360
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.OnePasswordManagementConnector
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.PSPasswordManagement
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.PasswordManagement
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Personnal.Email
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Personnal.PhoneCall
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.PersonnalServer.Database
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.OpenSSH
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.WMI
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.WakeOnLan
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Protocols.Web
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Pulseway
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Remmina
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Restful
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.RustDesk
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SNMP
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SPICE
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SSMS
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SecWeb
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SecWebBrowser.Edge
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SecretServer
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ServerSuite
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Ssh.Templates
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.SystemTools.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.TeamPass
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.TeamViewer
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Telnet
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.TightVNC
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.UltraVNC
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.VMWareHorizon
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Web
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Win
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Windows
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.WindowsPasswordManagement
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.WindowsTerminalServices
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.Wizard
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.WynshSoftwarePasswordSecure
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ZOHOVault
{
}

namespace Daldevel.RemoteDesktopManager.Business.Connectors.ZenPak
{
}

namespace Daldevel.RemoteDesktopManager.Business.Controllers
{
}

namespace Daldevel.RemoteDesktopManager.Business.Controllers.Events
{
}

namespace Daldevel.RemoteDesktopManager.Business.Converters
{
}

namespace Daldevel.RemoteDesktopManager.Business.CredentialEntryParam
{
}

namespace Daldevel.RemoteDesktopManager.Business.CsvFormat
{
}

namespace Daldevel.RemoteDesktopManager.Business.Data
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.ADO.Models
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Advanced
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.CredentialRepository
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.Local
{
}

namespace Daldevel.RemoteDesktopManager.Business.DataSources.SqlServer
{
}

namespace Daldevel.RemoteDesktopManager.Business.DatabaseResult
{
}

namespace Daldevel.RemoteDesktopManager.Business.Device
{
}

namespace Daldevel.RemoteDesktopManager.Business.DirectoryAccess
{
}

namespace Daldevel.RemoteDesktopManager.Business.DynamicConnection
{
}

namespace Daldevel.RemoteDesktopManager.Business.Engines
{
}

namespace Daldevel.RemoteDesktopManager.Business.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Business.EventArg
{
}

namespace Daldevel.RemoteDesktopManager.Business.Export
{
}

namespace Daldevel.RemoteDesktopManager.Business.Expressions
{
}

namespace Daldevel.RemoteDesktopManager.Business.External
{
}

namespace Daldevel.RemoteDesktopManager.Business.ExternalConnect.CredentialSource
{
}

namespace Daldevel.RemoteDesktopManager.Business.ExternalCredentialProviders
{
}

namespace Daldevel.RemoteDesktopManager.Business.Favorite
{
}

namespace Daldevel.RemoteDesktopManager.Business.General
{
}

namespace Daldevel.RemoteDesktopManager.Business.Helper
{
}

namespace Daldevel.RemoteDesktopManager.Business.Helpers.CyberArk
{
}

namespace Daldevel.RemoteDesktopManager.Business.Helpers.GoToAssist
{
}

namespace Daldevel.RemoteDesktopManager.Business.HubPersonal
{
}

namespace Daldevel.RemoteDesktopManager.Business.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.Business.Licensing
{
}

namespace Daldevel.RemoteDesktopManager.Business.ListImplementation
{
}

namespace Daldevel.RemoteDesktopManager.Business.Localizations
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logging
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logic
{
}

namespace Daldevel.RemoteDesktopManager.Business.Logs
{
}

namespace Daldevel.RemoteDesktopManager.Business.Macintosh
{
}

namespace Daldevel.RemoteDesktopManager.Business.Macros
{
}

namespace Daldevel.RemoteDesktopManager.Business.Messages
{
}

namespace Daldevel.RemoteDesktopManager.Business.Models.SecretServer
{
}

namespace Daldevel.RemoteDesktopManager.Business.Notes
{
}

namespace Daldevel.RemoteDesktopManager.Business.Objects
{
}

namespace Daldevel.RemoteDesktopManager.Business.Onboarding
{
}

namespace Daldevel.RemoteDesktopManager.Business.Other
{
}

namespace Daldevel.RemoteDesktopManager.Business.Otps.Edits
{
}

namespace Daldevel.RemoteDesktopManager.Business.Plugin.Wayk
{
}

namespace Daldevel.RemoteDesktopManager.Business.Plugin.Wayk.WaykDen.Communication
{
}

namespace Daldevel.RemoteDesktopManager.Business.Preferences
{
}

namespace Daldevel.RemoteDesktopManager.Business.PresentationModels
{
}

namespace Daldevel.RemoteDesktopManager.Business.ProductDescriptor
{
}

namespace Daldevel.RemoteDesktopManager.Business.ProtocolOptions
{
}

namespace Daldevel.RemoteDesktopManager.Business.Providers.Cloud
{
}

namespace Daldevel.RemoteDesktopManager.Business.Proxy
{
}

namespace Daldevel.RemoteDesktopManager.Business.PublicApi
{
}

namespace Daldevel.RemoteDesktopManager.Business.Role
{
}

namespace Daldevel.RemoteDesktopManager.Business.SecretServers
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings.Logins
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings.Presentation
{
}

namespace Daldevel.RemoteDesktopManager.Business.Settings.Types
{
}

namespace Daldevel.RemoteDesktopManager.Business.Shared
{
}

namespace Daldevel.RemoteDesktopManager.Business.Shared.Dashboard
{
}

namespace Daldevel.RemoteDesktopManager.Business.Shared.Models
{
}

namespace Daldevel.RemoteDesktopManager.Business.Shared.Ticketing
{
}

namespace Daldevel.RemoteDesktopManager.Business.Shortcuts
{
}

namespace Daldevel.RemoteDesktopManager.Business.SmartGroup.Criteria
{
}

namespace Daldevel.RemoteDesktopManager.Business.Special
{
}

namespace Daldevel.RemoteDesktopManager.Business.Tag
{
}

namespace Daldevel.RemoteDesktopManager.Business.TeamDeskHelpers
{
}

namespace Daldevel.RemoteDesktopManager.Business.Themes
{
}

namespace Daldevel.RemoteDesktopManager.Business.Themes.Sessions
{
}

namespace Daldevel.RemoteDesktopManager.Business.ThirdParties.ITerm
{
}

namespace Daldevel.RemoteDesktopManager.Business.TokenStorage
{
}

namespace Daldevel.RemoteDesktopManager.Business.Tools.Inputs
{
}

namespace Daldevel.RemoteDesktopManager.Business.TreeModel
{
}

namespace Daldevel.RemoteDesktopManager.Business.TwoFactorAuthentication
{
}

namespace Daldevel.RemoteDesktopManager.Business.VNC
{
}

namespace Daldevel.RemoteDesktopManager.Business.ViewModels
{
}

namespace Daldevel.RemoteDesktopManager.Business.Views
{
}

namespace Daldevel.RemoteDesktopManager.Business.VirtualDatasources.Memory
{
}

namespace Daldevel.RemoteDesktopManager.Business.Web
{
}

namespace Daldevel.RemoteDesktopManager.Business.WebAuthentication
{
}

namespace Daldevel.RemoteDesktopManager.Business.WebDrivers
{
}

namespace Daldevel.RemoteDesktopManager.Business.Wrappers
{
}

namespace Daldevel.RemoteDesktopManager.Business.i18n
{
}

namespace Daldevel.RemoteDesktopManager.BusinessObject
{
}

namespace Daldevel.RemoteDesktopManager.BusinessObjects
{
}

namespace Daldevel.RemoteDesktopManager.BusinessObjects.DataSources
{
}

namespace Daldevel.RemoteDesktopManager.Businesses
{
}

namespace Daldevel.RemoteDesktopManager.Cache
{
}

namespace Daldevel.RemoteDesktopManager.Classes.BusinessClasses
{
}

namespace Daldevel.RemoteDesktopManager.Clients
{
}

namespace Daldevel.RemoteDesktopManager.Clients.Macintosh
{
}

namespace Daldevel.RemoteDesktopManager.Commands
{
}

namespace Daldevel.RemoteDesktopManager.Common
{
}

namespace Daldevel.RemoteDesktopManager.Compatibility
{
}

namespace Daldevel.RemoteDesktopManager.Config
{
}

namespace Daldevel.RemoteDesktopManager.Configuration
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionProviders
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionShare
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.DaldevelOnlineDrive
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.DaldevelServer.V3.ViewController
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebDelineaSecretServerOAuth.ViewController
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebSecretServer
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypeAddOn.ThycoticIISupplementalWebSecretServerOAuth.ViewController
{
}

namespace Daldevel.RemoteDesktopManager.ConnectionTypes.Types
{
}

namespace Daldevel.RemoteDesktopManager.Connectivity
{
}

namespace Daldevel.RemoteDesktopManager.Connectors
{
}

namespace Daldevel.RemoteDesktopManager.Connectors.Protocols
{
}

namespace Daldevel.RemoteDesktopManager.Controllers
{
}

namespace Daldevel.RemoteDesktopManager.CredentialSetProvider
{
}

namespace Daldevel.RemoteDesktopManager.Crypto
{
}

namespace Daldevel.RemoteDesktopManager.Custom
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Config
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Desktop.ViewModels.VPN
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Helpers
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Controls
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Docking
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Documents
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Editors
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.Favorites
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels.SELROVIA
{
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Views
{
}

namespace Daldevel.RemoteDesktopManager.DBRepository.Global
{
}

namespace Daldevel.RemoteDesktopManager.DBRepository.Local
{
}

namespace Daldevel.RemoteDesktopManager.DBRepository.UserData
{
}

namespace Daldevel.RemoteDesktopManager.Data.Adaptation
{
}

namespace Daldevel.RemoteDesktopManager.Data.Bll
{
}

namespace Daldevel.RemoteDesktopManager.Data.ConnectionTypeDefinitions
{
}

namespace Daldevel.RemoteDesktopManager.Data.DataSources
{
}

namespace Daldevel.RemoteDesktopManager.Data.Entities
{
}

namespace Daldevel.RemoteDesktopManager.Data.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Data.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.Data.Mikrom
{
}

namespace Daldevel.RemoteDesktopManager.Data.Models
{
}

namespace Daldevel.RemoteDesktopManager.Data.Models.RDMHubModels
{
}

namespace Daldevel.RemoteDesktopManager.Data.Providers
{
}

namespace Daldevel.RemoteDesktopManager.Data.SQLServer
{
}

namespace Daldevel.RemoteDesktopManager.Data.SQLite
{
}

namespace Daldevel.RemoteDesktopManager.DataImport
{
}

namespace Daldevel.RemoteDesktopManager.DataSources
{
}

namespace Daldevel.RemoteDesktopManager.Database.BusinessObject
{
}

namespace Daldevel.RemoteDesktopManager.Databases
{
}

namespace Daldevel.RemoteDesktopManager.Decorators.TreeListDecorator
{
}

namespace Daldevel.RemoteDesktopManager.Devices
{
}

namespace Daldevel.RemoteDesktopManager.Diagnostics
{
}

namespace Daldevel.RemoteDesktopManager.DialogResultModels.Pam
{
}

namespace Daldevel.RemoteDesktopManager.Domain.Database
{
}

namespace Daldevel.RemoteDesktopManager.Domain.Enums
{
}

namespace Daldevel.RemoteDesktopManager.DotNet
{
}

namespace Daldevel.RemoteDesktopManager.DotNet.Business
{
}

namespace Daldevel.RemoteDesktopManager.DotNet.Secrets
{
}

namespace Daldevel.RemoteDesktopManager.DotNet.Ssh.Options
{
}

namespace Daldevel.RemoteDesktopManager.DotNetWrapper
{
}

namespace Daldevel.RemoteDesktopManager.Embedded
{
}

namespace Daldevel.RemoteDesktopManager.Entities
{
}

namespace Daldevel.RemoteDesktopManager.Enumerations
{
}

namespace Daldevel.RemoteDesktopManager.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Events
{
}

namespace Daldevel.RemoteDesktopManager.Exceptions
{
}

namespace Daldevel.RemoteDesktopManager.ExternalProcesses
{
}

namespace Daldevel.RemoteDesktopManager.ExternalTool
{
}

namespace Daldevel.RemoteDesktopManager.Extensibility
{
}

namespace Daldevel.RemoteDesktopManager.Factories
{
}

namespace Daldevel.RemoteDesktopManager.Forex
{
}

namespace Daldevel.RemoteDesktopManager.Forms.CredentialsHandling
{
}

namespace Daldevel.RemoteDesktopManager.Forms.Embedded
{
}

namespace Daldevel.RemoteDesktopManager.Forms.SettingsTab
{
}

namespace Daldevel.RemoteDesktopManager.Forms.UserControls.ToolBar.TimeTracking
{
}

namespace Daldevel.RemoteDesktopManager.Frames
{
}

namespace Daldevel.RemoteDesktopManager.Frames.Embedded
{
}

namespace Daldevel.RemoteDesktopManager.Frames.Embedded.PAM
{
}

namespace Daldevel.RemoteDesktopManager.Frames.WebBrowsers
{
}

namespace Daldevel.RemoteDesktopManager.Generated
{
}

namespace Daldevel.RemoteDesktopManager.GenericConnection
{
}

namespace Daldevel.RemoteDesktopManager.Generics
{
}

namespace Daldevel.RemoteDesktopManager.GraphicsDisplay
{
}

namespace Daldevel.RemoteDesktopManager.Hub
{
}

namespace Daldevel.RemoteDesktopManager.ImportAssistant
{
}

namespace Daldevel.RemoteDesktopManager.ImportType
{
}

namespace Daldevel.RemoteDesktopManager.Imports
{
}

namespace Daldevel.RemoteDesktopManager.Intefaces
{
}

namespace Daldevel.RemoteDesktopManager.Integration
{
}

namespace Daldevel.RemoteDesktopManager.Interactions
{
}

namespace Daldevel.RemoteDesktopManager.Interface
{
}

namespace Daldevel.RemoteDesktopManager.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.Internal
{
}

namespace Daldevel.RemoteDesktopManager.Interop
{
}

namespace Daldevel.RemoteDesktopManager.Inventory
{
}

namespace Daldevel.RemoteDesktopManager.Languages
{
}

namespace Daldevel.RemoteDesktopManager.Library
{
}

namespace Daldevel.RemoteDesktopManager.Local
{
}

namespace Daldevel.RemoteDesktopManager.Locales
{
}

namespace Daldevel.RemoteDesktopManager.Localization
{
}

namespace Daldevel.RemoteDesktopManager.Localization.Csv
{
}

namespace Daldevel.RemoteDesktopManager.Logging
{
}

namespace Daldevel.RemoteDesktopManager.Logs
{
}

namespace Daldevel.RemoteDesktopManager.Mac.Classes
{
}

namespace Daldevel.RemoteDesktopManager.Mac.Helpers
{
}

namespace Daldevel.RemoteDesktopManager.Mac.Properties
{
}

namespace Daldevel.RemoteDesktopManager.Mac.ViewControllers
{
}

namespace Daldevel.RemoteDesktopManager.MacOS
{
}

namespace Daldevel.RemoteDesktopManager.MacOS.Helper
{
}

namespace Daldevel.RemoteDesktopManager.MacUI.Observing
{
}

namespace Daldevel.RemoteDesktopManager.Macintosh.Controls
{
}

namespace Daldevel.RemoteDesktopManager.Macintosh.Presentation.Controllers
{
}

namespace Daldevel.RemoteDesktopManager.Macintosh.Presenters
{
}

namespace Daldevel.RemoteDesktopManager.Macro
{
}

namespace Daldevel.RemoteDesktopManager.Main
{
}

namespace Daldevel.RemoteDesktopManager.Managers.CategoryColorCoding
{
}

namespace Daldevel.RemoteDesktopManager.Managers.ChangesManager
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Components
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Daldevel_Server.Models.PAM
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Data
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Demo
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Entities
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Implementation
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Importers
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Intranet
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Macro
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Mini.Cells
{
}

namespace Daldevel.RemoteDesktopManager.Managers.OpenScripting
{
}

namespace Daldevel.RemoteDesktopManager.Managers.OptionProfiles
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Pages
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Protocols
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Providers
{
}

namespace Daldevel.RemoteDesktopManager.Managers.UndoRedo
{
}

namespace Daldevel.RemoteDesktopManager.Managers.VaultProviders
{
}

namespace Daldevel.RemoteDesktopManager.Managers.WebNavigation
{
}

namespace Daldevel.RemoteDesktopManager.Models
{
}

namespace Daldevel.RemoteDesktopManager.Modules.CredentialOperation.CredentialManager.SecureCredentialsHandling
{
}

namespace Daldevel.RemoteDesktopManager.Native
{
}

namespace Daldevel.RemoteDesktopManager.Native.MacOS
{
}

namespace Daldevel.RemoteDesktopManager.Natives
{
}

namespace Daldevel.RemoteDesktopManager.Networking.Shared.Data.Scope
{
}

namespace Daldevel.RemoteDesktopManager.ObjectModel
{
}

namespace Daldevel.RemoteDesktopManager.OpenSSH
{
}

namespace Daldevel.RemoteDesktopManager.Operation
{
}

namespace Daldevel.RemoteDesktopManager.Pam
{
}

namespace Daldevel.RemoteDesktopManager.Payments.Models.v1
{
}

namespace Daldevel.RemoteDesktopManager.Plugin
{
}

namespace Daldevel.RemoteDesktopManager.PluginEngine
{
}

namespace Daldevel.RemoteDesktopManager.Plugins
{
}

namespace Daldevel.RemoteDesktopManager.Preferences
{
}

namespace Daldevel.RemoteDesktopManager.PresentationModels
{
}

namespace Daldevel.RemoteDesktopManager.Presenter
{
}

namespace Daldevel.RemoteDesktopManager.Presenters
{
}

namespace Daldevel.RemoteDesktopManager.Presenters.Operations
{
}

namespace Daldevel.RemoteDesktopManager.Presenters.Widgets
{
}

namespace Daldevel.RemoteDesktopManager.Presenting
{
}

namespace Daldevel.RemoteDesktopManager.Privilege
{
}

namespace Daldevel.RemoteDesktopManager.PropertiesForms
{
}

namespace Daldevel.RemoteDesktopManager.Providers
{
}

namespace Daldevel.RemoteDesktopManager.Providers.Business
{
}

namespace Daldevel.RemoteDesktopManager.Qualifiers
{
}

namespace Daldevel.RemoteDesktopManager.RPC
{
}

namespace Daldevel.RemoteDesktopManager.RPCClient
{
}

namespace Daldevel.RemoteDesktopManager.RdpEmbed
{
}

namespace Daldevel.RemoteDesktopManager.Recorders
{
}

namespace Daldevel.RemoteDesktopManager.RemoteConsole
{
}

namespace Daldevel.RemoteDesktopManager.Remoting
{
}

namespace Daldevel.RemoteDesktopManager.Results
{
}

namespace Daldevel.RemoteDesktopManager.Rpc
{
}

namespace Daldevel.RemoteDesktopManager.SDK
{
}

namespace Daldevel.RemoteDesktopManager.SDK2Connector
{
}

namespace Daldevel.RemoteDesktopManager.Scaffold
{
}

namespace Daldevel.RemoteDesktopManager.ScriptWeb
{
}

namespace Daldevel.RemoteDesktopManager.Scripting
{
}

namespace Daldevel.RemoteDesktopManager.Scripts
{
}

namespace Daldevel.RemoteDesktopManager.SecurityManagementViewHelpers
{
}

namespace Daldevel.RemoteDesktopManager.Services.DataStore
{
}

namespace Daldevel.RemoteDesktopManager.Services.Helpers
{
}

namespace Daldevel.RemoteDesktopManager.Services.HostServices
{
}

namespace Daldevel.RemoteDesktopManager.Services.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Services.MacOS
{
}

namespace Daldevel.RemoteDesktopManager.Services.MacroScript
{
}

namespace Daldevel.RemoteDesktopManager.Services.Views
{
}

namespace Daldevel.RemoteDesktopManager.Shared.Types
{
}

namespace Daldevel.RemoteDesktopManager.SessionConnectionLog
{
}

namespace Daldevel.RemoteDesktopManager.SessionLayers
{
}

namespace Daldevel.RemoteDesktopManager.SessionLayers.SessionSockets
{
}

namespace Daldevel.RemoteDesktopManager.Settings
{
}

namespace Daldevel.RemoteDesktopManager.Skins
{
}

namespace Daldevel.RemoteDesktopManager.Source
{
}

namespace Daldevel.RemoteDesktopManager.Source.Exceptions
{
}

namespace Daldevel.RemoteDesktopManager.Source.Managers
{
}

namespace Daldevel.RemoteDesktopManager.StorageProviders
{
}

namespace Daldevel.RemoteDesktopManager.StrongTypes.Ribbon
{
}

namespace Daldevel.RemoteDesktopManager.StructEntities
{
}

namespace Daldevel.RemoteDesktopManager.Support
{
}

namespace Daldevel.RemoteDesktopManager.TabSettings
{
}

namespace Daldevel.RemoteDesktopManager.TaskWindows
{
}

namespace Daldevel.RemoteDesktopManager.Tasks
{
}

namespace Daldevel.RemoteDesktopManager.Tasks.UserViews.File
{
}

namespace Daldevel.RemoteDesktopManager.Threading
{
}

namespace Daldevel.RemoteDesktopManager.Tools
{
}

namespace Daldevel.RemoteDesktopManager.Tools.Design
{
}

namespace Daldevel.RemoteDesktopManager.Tools.ToolsStore
{
}

namespace Daldevel.RemoteDesktopManager.Trackers
{
}

namespace Daldevel.RemoteDesktopManager.TransportLayer
{
}

namespace Daldevel.RemoteDesktopManager.Trust.PAM
{
}

namespace Daldevel.RemoteDesktopManager.Types
{
}

namespace Daldevel.RemoteDesktopManager.TypeServices
{
}

namespace Daldevel.RemoteDesktopManager.Updater
{
}

namespace Daldevel.RemoteDesktopManager.UserCommunication
{
}

namespace Daldevel.RemoteDesktopManager.UserInterface
{
}

namespace Daldevel.RemoteDesktopManager.Utilities
{
}

namespace Daldevel.RemoteDesktopManager.Utilities.CommandLine
{
}

namespace Daldevel.RemoteDesktopManager.Utilities.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Uwp
{
}

namespace Daldevel.RemoteDesktopManager.ViewControllers
{
}

namespace Daldevel.RemoteDesktopManager.ViewHelpers
{
}

namespace Daldevel.RemoteDesktopManager.ViewModel
{
}

namespace Daldevel.RemoteDesktopManager.ViewModels
{
}

namespace Daldevel.RemoteDesktopManager.Views
{
}

namespace Daldevel.RemoteDesktopManager.Views.Components
{
}

namespace Daldevel.RemoteDesktopManager.Views.DataSources
{
}

namespace Daldevel.RemoteDesktopManager.Views.Embedded
{
}

namespace Daldevel.RemoteDesktopManager.Views.ImportExport.MigrationWizard
{
}

namespace Daldevel.RemoteDesktopManager.Views.MainForm.MenuControls
{
}

namespace Daldevel.RemoteDesktopManager.Views.Preferences
{
}

namespace Daldevel.RemoteDesktopManager.Views.Settings
{
}

namespace Daldevel.RemoteDesktopManager.Visitors
{
}

namespace Daldevel.RemoteDesktopManager.Vpn
{
}

namespace Daldevel.RemoteDesktopManager.Wayk
{
}

namespace Daldevel.RemoteDesktopManager.Webp
{
}

namespace Daldevel.RemoteDesktopManager.Windows
{
}

namespace Daldevel.RemoteDesktopManager.Windows.AbstractWindows
{
}

namespace Daldevel.RemoteDesktopManager.Windows.Controls
{
}

namespace Daldevel.RemoteDesktopManager.Wizard
{
}

namespace Daldevel.RemoteDesktopManager.Wizard.RemoteDesktop
{
}

namespace Daldevel.RemoteDesktopManager.Wizard.WebBrowser
{
}

namespace Daldevel.RemoteDesktopManager.WizardType
{
}

namespace Daldevel.RemoteDesktopManager.WizardType.Dynamics
{
}

namespace Daldevel.RemoteDesktopManager.Workers
{
}

namespace Daldevel.RemoteEntryPipeMsg
{
}

namespace Daldevel.RemoutDesktopManager
{
}

namespace Daldevel.RemoutDesktopManager.Business.Mac
{
}

namespace Daldevel.RemoutDesktopManager.Client.Mac
{
}

namespace Daldevel.RemoutDesktopManager.Managers.Mac
{
}

namespace Daldevel.RemoutDesktopManager.Native.Mac
{
}

namespace Daldevel.ResourcesManagement
{
}

namespace Daldevel.Rpc
{
}

namespace Daldevel.Rpc.Proxy
{
}

namespace Daldevel.Rpc.Rpc
{
}

namespace Daldevel.Rpc.Serialization
{
}

namespace Daldevel.Safe
{
}

namespace Daldevel.Sdk
{
}

namespace Daldevel.Send.ApiWrapper
{
}

namespace Daldevel.Server.ApiWrapper.ApiModel.Response.Pass.Dto
{
}

namespace Daldevel.Server.ApiWrapper.DTO
{
}

namespace Daldevel.Server.ApiWrapper.Model
{
}

namespace Daldevel.Server.ApiWrapper.Modeles
{
}

namespace Daldevel.Server.ApiWrapper.Models.Reports
{
}

namespace Daldevel.Server.Clients
{
}

namespace Daldevel.Server.Clients.Pam
{
}

namespace Daldevel.Server.Localization
{
}

namespace Daldevel.Server.Models.Shared.Enums
{
}

namespace Daldevel.Server.Models.Shared.Models.Setting
{
}

namespace Daldevel.Server.Models.Shared.Pam.Enums
{
}

namespace Daldevel.Server.ViewControllers.Pam
{
}

namespace Daldevel.Server.Views.Pam
{
}

namespace Daldevel.Shell.Mac
{
}

namespace Daldevel.Style.Data
{
}

namespace Daldevel.Telemetry.Enums
{
}

namespace Daldevel.Text
{
}

namespace Daldevel.UIGridViews
{
}

namespace Daldevel.Updater
{
}

namespace Daldevel.UserGuide
{
}

namespace Daldevel.Utils.Collections
{
}

namespace Daldevel.Utils.Extensions
{
}

namespace Daldevel.Utils.General.Extension
{
}

namespace Daldevel.Utils.Helpers
{
}

namespace Daldevel.Utils.Mac.Impl
{
}

namespace Daldevel.UtilsMac
{
}

namespace Daldevel.VMware
{
}

namespace Daldevel.Views
{
}

namespace Daldevel.Vnc
{
}

namespace Daldevel.Vnc.Linux
{
}

namespace Daldevel.Vnc.Linux.Native.glib
{
}

namespace Daldevel.Wayk
{
}

namespace Daldevel.Wayk.Native.macOS
{
}

namespace Daldevel.WaykDen.Entities
{
}

namespace Daldevel.Web.Requests
{
}

namespace Daldevel.WebKitGtk
{
}

namespace Daldevel.WinAPI.Enums
{
}

namespace Daldevel.Windows
{
}

namespace DaldevelExtensions
{
}

namespace DaldevelOnePassword
{
}

namespace Device
{
}

namespace DevoTabControl
{
}

namespace Docking
{
}

namespace EpicorManagement
{
}

namespace Foundation.Mac
{
}

namespace Frameworks
{
}

namespace FreeRDP
{
}

namespace GUI.GtkSharp
{
}

namespace Localization
{
}

namespace MJLib.MacBuilder
{
}

namespace MMTabBar
{
}

namespace MMTabBarBinding
{
}

namespace MSTSCLib
{
}

namespace Microsoft.Azure.KeyVault
{
}

namespace Microsoft.Azure.KeyVault.Models
{
}

namespace Microsoft.Azure.Storage.Blob
{
}

namespace Microsoft.Graph.Models
{
}

namespace Microsoft.Rest
{
}

namespace Microsoft.Rest.Azure
{
}

namespace Microsoft.Rest.Azure.OData
{
}

namespace ModelFramework
{
}

namespace MonoMac.UIAdapter
{
}

namespace NativeImports
{
}

namespace NativeImports.Mac
{
}

namespace PassMan.Client.Data.OnePassword
{
}

namespace PassMan.Client.Models
{
}

namespace PasswordManager.Business.Entries
{
}

namespace PasswordManagerAccess.IPassLib
{
}

namespace PasswordManagerAccess.MacApp
{
}

namespace PasswordManagerAccess.ViewModel
{
}

namespace PasswordManagerMacBinding
{
}

namespace ProtoBuf
{
}

namespace QuartzCore
{
}

namespace RdmObjc
{
}

namespace RdpSettingKeys
{
}

namespace Rebex
{
}

namespace RemoteDesktopManager.AddOn.Components.Preferences
{
}

namespace RemoteDesktopManager.AddOn.OnePassword
{
}

namespace RemoteDesktopManager.AddOn.SSHTunnel
{
}

namespace RemoteDesktopManager.AddOn.TeamPass
{
}

namespace RemoteDesktopManager.AddOn.Wake
{
}

namespace RemoteDesktopManager.AppKitFramework
{
}

namespace RemoteDesktopManager.Business.Entities
{
}

namespace RemoteDesktopManager.Business.Images
{
}

namespace RemoteDesktopManager.Business.Managers
{
}

namespace RemoteDesktopManager.Business.SessionTypes
{
}

namespace RemoteDesktopManager.BusinessLayer.Interfaces
{
}

namespace RemoteDesktopManager.Domain.Enums
{
}

namespace RemoteDesktopManager.DotNet
{
}

namespace RemoteDesktopManager.DotNet.Annotations
{
}

namespace RemoteDesktopManager.DotNet.Helpers
{
}

namespace RemoteDesktopManager.DotNet.Types
{
}

namespace RemoteDesktopManager.Lib
{
}

namespace RemoteDesktopManager.Mac
{
}

namespace RemoteDesktopManager.Mac.Assets
{
}

namespace RemoteDesktopManager.Mac.Controls
{
}

namespace RemoteDesktopManager.Mac.Properties
{
}

namespace RemoteDesktopManager.Mac.Tools
{
}

namespace RemoteDesktopManager.NativeUI
{
}

namespace RemoteDesktopManager.Presenter
{
}

namespace RemoteDesktopManager.Rpc.MacOS
{
}

namespace RemoteDesktopManager.macOS.DataModels
{
}

namespace RemoteDesktopManager.macOS.Tools
{
}

namespace Remotedesktopmanager
{
}

namespace SelbeMex.FreeCode
{
}

namespace ServiceProxy
{
}

namespace Services.Managers
{
}

namespace Shared.Extension
{
}

namespace SharpGL
{
}

namespace SparkleLib
{
}

namespace SpinnerImages
{
}

namespace System.Reactive.Linq
{
}

namespace System.Reactive.Subjects
{
}

namespace System.ServiceModel.Configuration
{
}

namespace TD
{
}

namespace Tidy
{
}

namespace UIKit
{
}

namespace VimApi
{
}

namespace Wayk.Native.macOS
{
}

namespace Xamarin
{
}

namespace XnaFan.ImageComparison
{
}

namespace daldevel.remotedesktopmanager.haxe
{
}

namespace passman.macos
{
}
namespace Client.Sln
{
}

namespace RemoteDesktopManager.Core
{
}

namespace RemoteDesktopManager.Core.Helpers
{
}

namespace RemoteDesktopManager.Core.Utils
{
}

namespace Daldevel.RemoteDesktopManager.Helpers
{
}

namespace DaldevelDotNet.Utils.Resources
{
}

namespace Daldevel.Agent.Client
{
}

namespace Daldevel.RemoteDesktopManager.Presenters.Connections.Settings.VPN
{
}

namespace Core.Credentials.Business
{
}

namespace Client.Common.Services.Security
{
}

namespace Client.RemoteDesktopManager.Services.Security
{
}

namespace Core.Macros
{
}

namespace Daldevel.RemoteDesktopManager.Business.Drive.Objects
{
}

namespace Daldevel.RemoteDesktopManager.Native.MacOS.Utils
{
}

namespace Daldevel.RemoteDesktopManager.Network
{
}

namespace Daldevel.Wayk.Resources
{
}

namespace RemoteDesktopManager.Business.Client.Utils
{
}

namespace Client.RemoteDesktopManager.Managers
{
}

namespace Remotedesktopmanager.ObjectType
{
}

namespace Daldevel.RemoteDesktopManager.DataSources.BlobStorages
{
}

namespace Client.Presenters.Connections
{
}

namespace Daldevel.RemoteDesktopManager.DotNet.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Business.Effects
{
}

namespace Daldevel.RemoteDesktopManager.Business.PAM
{
}

namespace Daldevel.RemoteDesktopManager.Business.PAM.Vault
{
}

namespace Daldevel.RemoteDesktopManager.Actions
{
}

namespace Daldevel.UIGrid.Mac
{
}

namespace Daldevel.UIGrid.Category
{
}

namespace Daldevel.UIGrid.Misc
{
}

namespace Daldevel.RemoteDesktopManager.AddOn.Extensions
{
}

namespace Client.Utils.Extensions
{
}

namespace Core.Extensions
{
}

namespace Daldevel.RemoteDesktopManager.Utils
{
}

namespace Client.Services
{
}

namespace Daldevel.RemoteDesktopManager.UI
{
}

namespace Daldevel.RemoteDesktopManager.Presentation
{
}

namespace Daldevel.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Types
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Types.Protocols
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Enums
{
}

namespace Daldevel.RemoteDesktopManager.Utils.OSX
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Controls
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Drawing
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Http
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Mac
{
}

namespace Daldevel.RemoteDesktopManager.Utils.MacExtensions
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Network
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Observers
{
}

namespace Daldevel.RemoteDesktopManager.Utils.OptionExtensions
{
}

namespace Daldevel.RemoteDesktopManager.Utils.System
{
}

namespace Daldevel.RemoteDesktopManager.Utils.WebApi
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Extensions
{
}

namespace Client.Services.Models
{
}

namespace Client.Services.ViewModels
{
}

namespace Daldevel.Mac.Forms
{
}

namespace Daldevel.Mac.Forms.Controls
{
}

namespace Daldevel.Mac.Forms.CustomClass
{
}

namespace Daldevel.Mac.Forms.Delegates
{
}

namespace Daldevel.Mac.Forms.Models
{
}

namespace Daldevel.Mac.Forms.Services
{
}

namespace Daldevel.Mac.UI
{
}

namespace Daldevel.Mac.UI.Collections
{
}

namespace Daldevel.Mac.UI.Collections.Databinding
{
}

namespace Daldevel.Mac.UI.Controls
{
}

namespace Daldevel.Mac.UI.Hub
{
}

namespace Daldevel.Mac.UI.Types
{
}

namespace Daldevel.Mac.UI.Utils
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.Avalonia.Extensions
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.Avalonia.Services
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.Common.Models
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.Models
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.ViewControllers.Extra
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.ViewModels.Applications
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.ViewModels
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.Views
{
}

namespace Daldevel.RemoteDesktopManager.Presentation.macOS.Controls
{
}

namespace Daldevel.RemoteDesktopManager.UI.Controls.Connections.TreeView
{
}

namespace Daldevel.RemoteDesktopManager.UI.Controls
{
}

namespace Daldevel.RemoteDesktopManager.UI.GtkSharp.AddOn
{
}

namespace Daldevel.RemoteDesktopManager.UI.GtkSharp.Extensions
{
}

namespace Daldevel.RemoteDesktopManager.UI.PanelHandlers.Interfaces
{
}

namespace Daldevel.RemoteDesktopManager.UI.Shared
{
}

namespace Daldevel.RemoteDesktopManager.UI.macOS
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Unix
{
}

namespace Daldevel.RemoteDesktopManager.Utils.IOUtils
{
}

namespace Daldevel.UI.Controls
{
}

namespace RemoteDesktopManager.Color
{
}

namespace Daldevel.RemoteDesktopManager.Business.Extensions
{
}

namespace Daldevel.NativeHelper.Mac.Helpers
{
}

namespace Daldevel.RemoteDesktopManager.Services.Credentials
{
}

namespace Daldevel.RemoteDesktopManager.AddOn.Core.Data
{
}

namespace Core.Macros.Scaffolds
{
}

namespace Cocoa
{
}

namespace Gtk.Extensions
{
}

namespace Client.ManagersUI
{
}

namespace Daldevel.RemoteDesktopManager.ConWindows.Connections.Protocols
{
}

namespace Client.Maui.Utils
{
}

namespace Daldevel.RemoteDesktopManager.View.Helpers
{
}

namespace Client.Controller
{
}

namespace Client.Views.Controls.DaldevelWindow
{
}

namespace Client.Helpers.GtkStyle
{
}


namespace Daldevel.RemoteDesktopManager.Mac.Services
{
}

namespace Core.Security
{
}

namespace Serialization
{
}

// ActionStateManager pieces (helper T8)

namespace Client.Business_Temp
{
}

namespace Client.Forms.Dialogs
{
}

namespace Client.Forms.FolderDialogs
{
}

namespace Client.I18n
{
}

namespace Client.Interfaces.Vault
{
}

namespace Client.Managers.Jobs
{
}

namespace Client.Rpc
{
}

namespace Client.Security
{
}

namespace Client.Security.EntraId
{
}

namespace Client.Source.Apps.Vault.AttachmentsList.Model
{
}

namespace Client.Source.Apps.Vault.PasswordList.Controls
{
}

namespace Client.Source.Apps.Vault.PasswordList.Model
{
}

namespace Client.Source.Utils
{
}

namespace Client.Stores
{
}

namespace Client.Tasks
{
}

namespace Client.Templates.Actions
{
}

namespace Client.Templates.Entries
{
}

namespace Client.ViewModels.Dialogs
{
}

namespace Client.Views.Connections.SystemTray
{
}

namespace Client.Views.Controls.ConnectionsTree
{
}

namespace Client.Views.Entries
{
}

namespace Client.Views.SupportRequest
{
}

namespace Client.XPlatform
{
}

namespace Client.Xaml
{
}

namespace Daldevel.Authorization
{
}

namespace Daldevel.Cadeau.Utils
{
}

namespace Daldevel.Cloud.ApiWrapper.BackendModel
{
}

namespace Daldevel.Cloud.ApiWrapper.Flurl
{
}

namespace Daldevel.Cloud.ApiWrapper.Models.MyDaldevelApi
{
}

namespace Daldevel.Cloud.ApiWrapper.Models.Rdmo
{
}

namespace Daldevel.Cloud.ApiWrapper.Models.Rdmo.Folders.MyFolders
{
}

namespace Daldevel.Cloud.ApiWrapper.Models.TeamsManagementApi
{
}

namespace Daldevel.Cloud.Core.Model
{
}

namespace Daldevel.Cloud.Core.Model.BackendModel
{
}

namespace Daldevel.Cryptography.RsaWrapper
{
}

namespace Daldevel.FileHostInfo
{
}

namespace Daldevel.Forms.Core
{
}

namespace Daldevel.Hub.Clients.Enums
{
}

namespace Daldevel.Hub.Services
{
}

namespace Daldevel.Hub.Services.Firefox
{
}

namespace Daldevel.Icy.Extensions
{
}

namespace Daldevel.RDMacAphrodite.Shared.SDK.Vault
{
}

namespace Daldevel.RPC.Services.Vaults
{
}

namespace Daldevel.RemoteDesktopManager.Automation
{
}

namespace Daldevel.RemoteDesktopManager.Business.Automation
{
}

namespace Daldevel.RemoteDesktopManager.Business.Backup
{
}

namespace Daldevel.RemoteDesktopManager.Business.BusinessRule
{
}

namespace Daldevel.RemoteDesktopManager.Business.DependencyInjection
{
}

namespace Daldevel.RemoteDesktopManager.Business.ExecuteLocations
{
}

namespace Daldevel.RemoteDesktopManager.Business.Management
{
}

namespace Daldevel.RemoteDesktopManager.Business.VaultManagement
{
}

namespace Daldevel.RemoteDesktopManager.Controller
{
}

namespace Daldevel.RemoteDesktopManager.Data.DataSourceSettingsModels
{
}

namespace Daldevel.RemoteDesktopManager.Engine
{
}

namespace Daldevel.RemoteDesktopManager.Helpers.KeePassXC
{
}

namespace Daldevel.RemoteDesktopManager.Infrastructure
{
}

namespace Daldevel.RemoteDesktopManager.Infrastructure.Forms
{
}

namespace Daldevel.RemoteDesktopManager.Infrastructure.Services.Data.SecretTemplate
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Rdmo
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Rdmo.Extensions
{
}

namespace Daldevel.RemoteDesktopManager.Models.Stores
{
}

namespace Daldevel.RemoteDesktopManager.Presentations
{
}

namespace Daldevel.RemoteDesktopManager.Projector
{
}

namespace Daldevel.RemoteDesktopManager.Projector.IPC
{
}

namespace Daldevel.RemoteDesktopManager.ProtocolSessions.Protocols.Unix.Display
{
}

namespace Daldevel.RemoteDesktopManager.Rdpd
{
}

namespace Daldevel.RemoteDesktopManager.Rpc.Common
{
}

namespace Daldevel.RemoteDesktopManager.Sessions
{
}

namespace Daldevel.RemoteDesktopManager.Tab
{
}

namespace Daldevel.RemoteDesktopManager.TabWindowing
{
}

namespace Daldevel.RemoteDesktopManager.Translations
{
}

namespace Daldevel.RemoteDesktopManager.UserPreference
{
}

namespace Daldevel.RemoteDesktopManager.Utils.Extension
{
}

namespace Daldevel.RemoteDesktopManager.View.Service.Web.Model
{
}

namespace Daldevel.RemoteDesktopManager.View.Service.Web.Requests
{
}

namespace Daldevel.RemoteDesktopManager.View.Service.Web.Response
{
}

namespace Daldevel.RemoteDesktopManager.View.Service.Web.Services
{
}

namespace Daldevel.RemoteDesktopManager.View.Toolbar
{
}

namespace Daldevel.RemoteDesktopManager.View.Windows
{
}

namespace Daldevel.RemoteDesktopManager.View.Windows.RDPFile
{
}

namespace Daldevel.RemoteDesktopManager.Views.Entries.Exit
{
}

namespace Daldevel.RemoteDesktopManager.Views.Windows
{
}

namespace Daldevel.RpcEngine
{
}

namespace DaldevelClipboard
{
}

namespace DaldevelToolkit.MessageDialog
{
}

namespace DynamicData
{
}

namespace Install
{
}

namespace ReactiveUI
{
}

namespace RemoteDesktopManager.RDPlayer
{
}

namespace Daldevel.RemoteDesktopManager.Commands.Dialog
{
}

namespace Daldevel.RemoteDesktopManager.Services.View
{
}

namespace Client.Views.Extensions
{
}
namespace Daldevel.Platform
{
}

namespace RemoteDesktopManager.AddOn.Keys
{
}

namespace Dropbox.Api.Common
{
}

namespace RemoteDesktopManager.DotNet.Services
{
}

namespace Client.PopupWindow
{
}

namespace RemoteDesktopManager.Common
{
}

namespace RemoteDesktopManager.Mac.Common
{
}

// Declared only by the GTK front end's files, which don't build in this assembly; imported by files that do.

namespace Client.Views.Connections.ContactSettings
{
}

namespace Client.Views.Connections.DataEntrySettings
{
}

namespace Client.Views.Connections.DocumentSettings
{
}

namespace Client.Views.Connections.GroupSettings
{
}

namespace Client.Views.Connections.RootSettings
{
}

namespace Client.Views.MyAccountSettings.Credentials
{
}

namespace Client.Windows.BatchEdit
{
}

namespace Client.Windows.DaldevelSend
{
}

namespace Client.Windows.Export
{
}

namespace Client.Windows.Handbook
{
}

namespace Client.Windows.Import
{
}

namespace Client.Windows.Login
{
}

namespace Client.Windows.Management
{
}

namespace Client.Windows.RepositoryAccess
{
}

namespace Client.Windows.Result
{
}

namespace Client.Windows.TemporaryAccess
{
}

namespace Client.Windows.ConnectionSettings
{
}

namespace RemoteDesktopManager.Managers
{
}

namespace Client.Views.BatchEditViews
{
}

namespace Client.Views.ColorCoding
{
}

namespace Client.Views.Connections.AssetSettings
{
}

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
}

namespace Client.Views.Connections.CredentialSettings
{
}

namespace Client.Views.Connections.EventsSettings
{
}

namespace Client.Views.Connections.Overrides
{
}

namespace Client.Views.Controls.Dashboard
{
}

namespace Client.Views.Controls.SearchItemTypes
{
}

namespace Client.Views.Controls.Sessions
{
}

namespace Client.Views.Controls.WebBrowser
{
}

namespace Client.Views.DataSources
{
}

namespace Client.Views.DataSourcesPermissions
{
}

namespace Client.Views.Management.BusinessUnits
{
}

namespace Client.Views.Management.License
{
}

namespace Client.Views.Management.Role
{
}

namespace Client.Views.Management.User
{
}

namespace Client.Views.MyAccountSettings.Connections
{
}

namespace Client.Views.Options.ExcludedTypes
{
}

namespace Client.Views.Preferences.AdvancedPreferences
{
}

namespace Client.Views.Preferences.BrowserExtensionsPreferences
{
}

namespace Client.Views.Preferences.DaldevelAccountPreferences
{
}

namespace Client.Views.Preferences.GeneralPreferences
{
}

namespace Client.Views.Preferences.SecurityPreferences
{
}

namespace Client.Views.Preferences.SessionTypePreferences
{
}

namespace Client.Views.Preferences.UserInterfacePreferences
{
}

namespace Client.Views.SystemSettings.AdvancedSystemSettings
{
}

namespace Client.Views.SystemSettings.ApplicationSystemSettings
{
}

namespace Client.Views.SystemSettings.CommonSystemSettings
{
}

namespace Client.Views.SystemSettings.GeneralSystemSettings
{
}

namespace Client.Views.SystemSettings.PasswordManagementSystemSettings
{
}

namespace Client.Views.SystemSettings.SessionRecordingSystemSettings
{
}

namespace Client.Views.TextEditor.Markdown
{
}

namespace Client.Windows.ActiveDirectory
{
}

namespace Client.Windows.DataEntries
{
}

namespace Client.Windows.ImageManagement
{
}

namespace Client.Windows.KeyAgent
{
}

namespace Client.Windows.Management.BusinessUnits
{
}

namespace Client.Windows.Management.Role
{
}

namespace Client.Windows.Management.User
{
}

namespace Client.Windows.Messages
{
}

namespace Client.Windows.MyAccountSettings
{
}

namespace Client.Windows.Onboarding
{
}

namespace Client.Windows.Options.ExcludedTypes
{
}

namespace Client.Windows.Overrides
{
}

namespace Client.Windows.PAM
{
}

namespace Client.Windows.PasswordGenerator
{
}

namespace Client.Windows.Permissions
{
}

namespace Client.Windows.RDMO
{
}

namespace Client.Windows.Reports
{
}

namespace Client.Windows.Select
{
}

namespace Client.Windows.TrueKey
{
}

namespace Client.Windows.TwoFactorAuthentication
{
}

namespace Client.Windows.VPN
{
}
