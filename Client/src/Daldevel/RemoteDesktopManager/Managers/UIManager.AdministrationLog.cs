using Client.Windows;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK UIManager's administration log entry window that the administration log view opens
    /// (a static extension member of the core UIManager, moved whole from the GTK UIManager.cs).
    /// </summary>
    internal static class UIManagerAdministrationLog
    {
        extension(UIManager)
        {
            public static void ShowAdministrationLogEntryView(ConnectionLogEntity log)
            {
                var window = new AdministrationLogEntryWindow(log);
                window.Run();
                window.Dispose();
            }
        }
    }
}
