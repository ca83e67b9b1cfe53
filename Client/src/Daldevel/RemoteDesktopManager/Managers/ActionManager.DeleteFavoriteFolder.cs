// Members of ActionManager moved whole from ActionManager.2.cs (a GTK piece in the copies group): the only copy of them.
using Daldevel.RemoteDesktopManager.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Extensions;
using Daldevel.RemoteDesktopManager.Business.Importers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void DeleteFavoriteCustomFolder(ITreeConnectionSource source)
        {
            // The view is refreshed only when the folder delete reports success.
            if (!Daldevel.RemoteDesktopManager.Business.FavoriteCustomFolderManager.DeleteFolder(source.CurrentSelectedCustomFolder))
                return;

            UIManager.FrmMain.RefreshView(true);
        }
    }
}
