// Moved unchanged from 021 SessionMenuManager.TemplatesAndImport.cs (ImportConnections); the import list is this version's SelectImportSessionList (no menu item).
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.RPC;
using Daldevel.Send.Dotnet;
using Daldevel.Server.ApiWrapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using System.Windows.Forms;
using Daldevel.Utils;
using Size = System.Drawing.Size;
using Client.Windows.Import;
using Client.Utils;
using Avalonia;
using Avalonia.Controls;
using Client.Managers;
using Client.Views.Controls;
using Daldevel.Rpc;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager
    {
        /// <summary>
        /// An empty array shows a message instead of opening the import window.
        /// </summary>
        static void ImportConnections(Connection[] connections)
        {
            if (connections.IsEmpty())
            {
                UIManager.ShowMessage(MsgResources.NoEntriesFound);
                return;
            }

            SelectImportSessionList(null, connections, (CsvPasswordImporter)null);

            // The view is refreshed whatever the import returned.
            Kernel.UIService.RefreshView();
        }
    }
}
