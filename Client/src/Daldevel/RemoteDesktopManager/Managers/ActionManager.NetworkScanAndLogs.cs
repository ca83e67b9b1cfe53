// Members of ActionManager moved whole from ActionManager.ImportAndBrowse.cs (a GTK piece in the copies group): the only copy of them.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Importers;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Client.Windows.Select;
using Client.Windows.Import;
using GLib;
using Client.Windows;
using Gtk;
using Gdk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ImportFromNetworkScan()
        {
            using (ImportNetworkScanWindow frm = new ImportNetworkScanWindow())
            {
                frm.Run();
            }
        }

        public static void ApplicationLogs()
        {
            EmbeddedViewManager.OpenEmbeddedLogView();
        }
    }
}
