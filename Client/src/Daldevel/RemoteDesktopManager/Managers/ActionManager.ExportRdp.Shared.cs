// Members of ActionManager moved whole from ActionManager.ExportDataEntry.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Forms;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.ADAL;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ExportConnectionToRDP(IConnectionSource source)
        {
            Connection currentConnection = source.CurrentConnection;
            if (currentConnection == null)
            {
                return;
            }

            // Variables are applied to the entry before it is written, so the RDP file holds the
            // resolved values.
            currentConnection = VariableManager.ApplyVariables(false, false, currentConnection);

            UIManager.ShowSavePanel(FilterConsts.RDP_FILTER, FileManager.ReplaceInvalidChars(source.CurrentConnectionWithGroup.GetNameExpanded()) + ".rdp", (selectedFile) =>
            {
                if (string.IsNullOrWhiteSpace(selectedFile))
                {
                    return;
                }

                ImportExportManager.ExportToRDPFile(currentConnection, selectedFile, OpenConnectionMode.Default);
            });
        }
    }
}
