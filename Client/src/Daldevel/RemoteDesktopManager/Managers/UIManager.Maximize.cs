namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The GTK main window's maximize toggle (tray menu), over the core UIManager.
    /// </summary>
    internal static class UIManagerMaximize
    {
        extension(UIManager)
        {
            public static void MaximizeApplication()
            {
                if (!(UIManager.FrmMain is global::Client.Windows.MainWindow mainWindow))
                {
                    return;
                }

                // A withdrawn main window is shown again before being presented.
                if (mainWindow.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
                {
                    mainWindow.Show();
                }

                mainWindow.Present();
                // Acts as a toggle: a maximized window is restored, anything else is maximized.
                if (mainWindow.Window.State.HasFlag(Gdk.WindowState.Maximized))
                {
                    mainWindow.Unmaximize();
                }
                else
                {
                    mainWindow.Maximize();
                }
            }
        }
    }
}
