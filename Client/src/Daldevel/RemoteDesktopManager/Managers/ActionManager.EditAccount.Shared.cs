// Members of ActionManager moved whole from a GTK piece: they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Windows;
using Client.Windows.ConnectionSettings;
using Client.Windows.Export;
using Client.Windows.Result;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using File = System.IO.File;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void EditRDMOAccount()
        {
            TrackingManager.OpenUrl("https://portal.vendor.example/profile", TrackingManager.CampaignCloud);
        }
    }
}
