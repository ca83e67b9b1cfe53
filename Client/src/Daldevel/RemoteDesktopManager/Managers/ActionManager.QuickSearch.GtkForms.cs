// Members of ActionManager moved whole from ActionManager.ViewAndBackup.cs (a GTK piece in the copies group), the GTK forms (QuickSearchWindow, ViewCustomFieldsWindow): the macOS forms built are 024's src/Managers/ActionManager.MacSearch.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Source;
using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Client.Windows;
using Client.Windows.Select;
using Client.Windows.Search;
using Client.Windows.ConnectionSettings;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {

        public static void ShowQuickSearch()
        {
            if (LockService.IsLocked)
            {
                return;
            }

            // The quick search window is created once and reused; the method does nothing while the
            // app is locked.
            if (UIManager.QuickSearchWindow == null)
            {
                UIManager.QuickSearchWindow = new QuickSearchWindow();
            }

            UIManager.QuickSearchWindow.Show();
            UIManager.QuickSearchWindow.GrabFocus();
            UIManager.QuickSearchWindow.Present();
        }


        public static void ViewCustomFields(Connection connection, ConnectionEngine engine)
        {
            if (connection == null)
            {
                return;
            }

            connection = ActionManager.DoRefreshBeforeCopyFromEntry(null, connection);

            if (!ActionManager.CanCopyCustom(connection))
            {
                return;
            }

            using var frmCustomFields = new ViewCustomFieldsWindow(connection);
            frmCustomFields.Run();
        }

    }
}
