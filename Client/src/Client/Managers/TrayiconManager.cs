/*
 * Shows the application in the system tray through an app indicator. The static constructor first
 * writes the tray image into the application home directory from an embedded resource, then builds
 * the indicator from that file with a TrayiconMenu, starting as passive. RefreshIndicator works
 * out the status from the tray visibility option and the main window state, then refreshes the
 * menu. If the indicator library is missing, the indicator stays null and refreshing does nothing.
 */
using System;
using System.IO;
using System.Reflection;
using Client.Helpers;
using Client.Menus;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;

namespace Client.Managers;

public static class TrayiconManager
{
    const string TrayiconFilename = "ApplicationTray.png";

    private static readonly Indicator? trayIcon;

    private static readonly TrayiconMenu menu;

    static TrayiconManager()
    {
        //
        // Copy the tray icon resource to the application folder
        //

        var iconPath = FileUtils.Combine(FileManager.ApplicationHomeDirectory, TrayiconFilename);
        // The icon is only written when the file is missing, so an existing file is kept.
        // FileMode.CreateNew throws if the file appears in the meantime; that is only logged.
        if (!File.Exists(iconPath))
        {
            var builtInIconFullName = ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.ApplicationTray.png");
            using var imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(builtInIconFullName);
            if (imageStream != null)
            {
                try
                {
                    using (var destinationStream = new FileStream(iconPath, FileMode.CreateNew))
                    {
                        // The resource stream is rewound so the whole image is copied from its
                        // start.
                        imageStream.Seek(0, SeekOrigin.Begin);
                        imageStream.CopyTo(destinationStream);
                        destinationStream.Close();
                    }
                }
                catch (IOException e)
                {
                    LogManager.LogDebug(e);
                }
            }
        }

        try
        {
            // The menu is assigned inside the initializer so that SecondaryActivateTarget can
            // point at its open item in the same statement.
            trayIcon = new Indicator("com.daldevel.remotedesktopmanager", iconPath, IndicatorCategory.ApplicationStatus)
            {
                Title = ApplicationManager.Descriptor.ApplicationName,
                Status = IndicatorStatus.Passive,
                Menu = menu = new TrayiconMenu(),
                SecondaryActivateTarget = menu.MnuOpen
            };
        }
        catch (DllNotFoundException e)
        {
            // A missing indicator library leaves both trayIcon and menu null. RefreshIndicator
            // checks trayIcon before touching either.
            LogManager.LogDebug(e);
        }
    }

    private static IndicatorStatus CurrentStatus
    {
        get
        {
            // Always and Show are active at all times. Minimized is active only while the main
            // window is iconified or withdrawn, and every other case is passive.
            switch (OptionManager.Options.TrayiconVisibility)
            {
                case UIElementVisibility.Always:
                    return IndicatorStatus.Active;
                case UIElementVisibility.Show:
                    return IndicatorStatus.Active;
                case UIElementVisibility.Minimized:
                    if (UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Iconified) ||
                        UIManager.FrmMain.GetMainWindow().State.HasFlag(Gdk.WindowState.Withdrawn))
                        return IndicatorStatus.Active;
                    break;
            }
            return IndicatorStatus.Passive;
        }
    }

    public static void RefreshIndicator()
    {
        // Status is recomputed only here, so this must be called after the visibility option or
        // the window state changes.
        if (trayIcon == null)
            return;

        trayIcon.Status = CurrentStatus;
        menu.Refresh();
    }
}
