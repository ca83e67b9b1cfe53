// Members of ActionManager moved whole from ActionManager.GatewaysAndDataSource.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using IActionConnectionSource = Daldevel.RemoteDesktopManager.IConnectionSource;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void EditEntriesSessionTypeSettings(IActionConnectionSource source)
        {
            return;
        }

        public static void EditEntriesAsset(IActionConnectionSource source)
        {
            return;
        }

        public static void EditEntriesUserSpecificSettings(IActionConnectionSource source)
        {
            BatchEditConnectionOverride(OverrideMode.All, source);
        }
    }
}
