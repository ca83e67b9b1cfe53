// ActionStateManager.Handlers.cs's handlers that open the Linux program's GTK PreferencesWindow and its embedded
// privileged-session monitoring view, moved whole from it: the Linux program builds them
// (Client.Gtk.props); the macOS program's menus use none of these states and it holds none of those forms.
using Client.Windows;
using Daldevel.RemoteDesktopManager.Business;
using Client.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class ActionStateManager
    {
        private sealed partial class ActionHandlers
        {
            internal void PreferencesExecute(ConnectionEngine engine, IConnectionSource source)
            {
                // This version's preferences window is modeless: it stays open once shown.
                PreferencesWindow window = new PreferencesWindow();
                window.Show();
            }

            internal void PrivilegedSessionMonitoringExecute(ConnectionEngine engine, IConnectionSource source)
            {
                ActionManager.ShowPrivilegedSessionMonitoring(engine);
            }
        }
    }
}
