// Namespaces that the Linux program's menu and navigation managers (SessionMenuManager's pieces, EmbeddedMenuManager,
// MainMenuManager, NavigationInternalManager) import but that no file of the Linux program, the core or a referenced
// library declares; declared here so those imports resolve (beside ImportedNamespaces.Gtk.cs).

namespace Client.Actions
{
}

namespace Client.Engines
{
}

namespace Client.Modals
{
}

namespace Client.RPC
{
}

namespace Client.Remote.LauncherWrapper
{
}

namespace Client.Startup
{
}

namespace Client.Tools.SystemTrayNotifier
{
}

namespace Client.Utils.MenuStripForWindows.Helpers
{
}

namespace Client.Utils.StickyKeys
{
}

namespace Client.ViewInterfaces
{
}

namespace Client.ViewModels.Controls.ConnectionControl
{
}

namespace Daldevel.CredentialResolvers.Utils
{
}

namespace Daldevel.Generators
{
}

namespace Daldevel.HardwareAuthentication
{
}

namespace Daldevel.Protocols.HostSession.Serialization
{
}

namespace Daldevel.RemoteDesktopManager.ArbitraryCommand
{
}

namespace Daldevel.RemoteDesktopManager.Backup
{
}

namespace Daldevel.RemoteDesktopManager.Business.Internal
{
}

namespace Daldevel.RemoteDesktopManager.Business.PasswordManager
{
}

namespace Daldevel.RemoteDesktopManager.Business.Rdm
{
}

namespace Daldevel.RemoteDesktopManager.Business.VirtualFolders
{
}

namespace Daldevel.RemoteDesktopManager.CommandLine
{
}

namespace Daldevel.RemoteDesktopManager.Compress
{
}

namespace Daldevel.RemoteDesktopManager.Engines
{
}

namespace Daldevel.RemoteDesktopManager.Extension
{
}

namespace Daldevel.RemoteDesktopManager.Helper
{
}

namespace Daldevel.RemoteDesktopManager.Managers.MenuItems
{
}

namespace Daldevel.RemoteDesktopManager.Managers.MenuItems.Sessions
{
}

namespace Daldevel.RemoteDesktopManager.Managers.MenuItems.SoftSwitches
{
}

namespace Daldevel.RemoteDesktopManager.Managers.Status
{
}

namespace Daldevel.RemoteDesktopManager.Print
{
}

namespace Daldevel.RemoteDesktopManager.Public
{
}

namespace Daldevel.RemoteDesktopManager.Remote.LauncherWrapper
{
}

namespace Daldevel.RemoteDesktopManager.Requests
{
}

namespace Daldevel.Rpc.DotNet
{
}

namespace Daldevel.Rpc.Services
{
}

namespace Daldevel.Server.ApiWrapper.BusinessObjects
{
}

namespace SoftSwitch
{
}
