// ActionStateManager.PasswordAndView.cs's states whose command opens the Linux program's embedded privileged-session monitoring view, moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        internal static ActionState PrivilegeSessionMonitoringState => privilegeSessionMonitoringState ??= new ActionState()
        {
            Visible = (_, states) => states.Engine.DataSource.SupportPrivilegedSessionMonitoring && states.Engine.Context.IsAdministrator && !states.Engine.IsOffline,
            Command = (engine, _) => ActionManager.ShowPrivilegedSessionMonitoring(engine)
        };
    }
}
