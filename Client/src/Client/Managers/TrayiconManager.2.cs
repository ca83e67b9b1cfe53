/*
 * Shows the application's system tray indicator. The static constructor makes sure the tray icon
 * file exists in the application home directory, copying it from an embedded resource when it is
 * missing. It then creates the indicator together with its menu. RefreshIndicator later sets the
 * indicator's status from the tray visibility option and the main window state, and refreshes the
 * menu.
 */
using Client.Menus;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using System;
using System.IO;
using System.Reflection;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Client.Managers
{
    public static class TrayiconManager
    {
        private const string TrayiconFilename = "ApplicationTray.ico";

        private static readonly Indicator? trayIcon;
        private static readonly TrayiconMenu? menu;

        static TrayiconManager()
        {
            // The indicator is given a file path, so the embedded icon is written to disk once and
            // reused on later starts.
            string trayIconPath = FileUtils.Combine(FileManager.ApplicationHomeDirectory, TrayiconFilename);

            if (!File.Exists(trayIconPath))
            {
                var resourceName = ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.ApplicationTray.ico");
                Stream? iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);

                if (iconStream != null)
                {
                    try
                    {
                        // CreateNew throws IOException if the file appears in the meantime. That
                        // and any other I/O failure is only logged, and the indicator is still
                        // created with this path.
                        using (FileStream fileStream = new FileStream(trayIconPath, FileMode.CreateNew))
                        {
                            iconStream.Seek(0, SeekOrigin.Begin);
                            iconStream.CopyTo(fileStream);

                            fileStream.Close();
                        }
                    }
                    catch (IOException ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                }
            }

            try
            {
                // menu is assigned inside the initializer so that its MnuOpen item can serve as
                // the secondary activate target. If the native indicator library is missing, both
                // fields stay null and RefreshIndicator does nothing.
                trayIcon = new Indicator("com.daldevel.remotedesktopmanager", trayIconPath, IndicatorCategory.ApplicationStatus)
                {
                    Title = ApplicationManager.Descriptor.ApplicationName,
                    Status = IndicatorStatus.Passive,
                    Menu = (menu = new TrayiconMenu()),
                    SecondaryActivateTarget = menu.MnuOpen
                };
            }
            catch (DllNotFoundException ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        private static IndicatorStatus CurrentStatus
        {
            get
            {
                switch (OptionManager.Options.TrayiconVisibility)
                {
                    // Default shows the icon while the main window is not minimized; WhenMinimized
                    // shows it only while the window is minimized or withdrawn.
                    case UIElementVisibility.Default:
                        // Withdrawn is not checked here, so under Default a window that is
                        // withdrawn but not iconified still shows the icon.
                        if (!UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Iconified))
                            return IndicatorStatus.Active;
                        else
                            return IndicatorStatus.Passive;
                    case UIElementVisibility.Always:
                        return IndicatorStatus.Active;
                    case UIElementVisibility.WhenMinimized:
                        if (UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Iconified) ||
                            UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
                            return IndicatorStatus.Active;
                        else
                            return IndicatorStatus.Passive;
                    default:
                        return IndicatorStatus.Passive;
                }
            }
        }

        public static void RefreshIndicator()
        {
            if (trayIcon == null)
                return;

            // The status is recomputed on every call from the current option and window state.
            trayIcon.Status = CurrentStatus;
            // menu cannot be null here, because trayIcon is only set once the initializer that
            // assigns menu has completed.
            menu!.Refresh();
        }
    }
}
