// ActionManager.EditEntriesGeneralSettings, the GTK form (it runs the GTK BatchEditGeneralSettingsWindow), moved whole from ActionManager.GatewaysAndDataSource.cs; the macOS form built is 024's src/Managers/ActionManager.MacBatch.cs (the AppKit BatchEditGeneralViewController sheet).
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scripts;
using Client.ScriptLang.Data;
using Client.ScriptLang.Web;
using Client.Trust.PAM;
using Client.Utils;
using Client.Views.Embedded;
using Client.Views.MainForm.Toaster;
using Client.VirtualConnectionSources;
using Client.Windows;
using Client.Windows.BatchEdit;
using Daldevel;
using Daldevel.NI.Native;
using Daldevel.ProtocolEngine;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Api;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Web;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.DotNet.Secrets;
using Daldevel.RemoteDesktopManager.Exceptions;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Internal;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Scripts;
using Daldevel.RemoteDesktopManager.ScriptWeb;
using Daldevel.RemoteDesktopManager.Trust.PAM;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RemoteDesktopManager.Views.Embedded;
using Daldevel.Sdk;
using Daldevel.Utils;
using Daldevel.Web.Requests;
using Gtk;
using IActionConnectionSource = Daldevel.RemoteDesktopManager.IConnectionSource;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// The batch edit saves to the current UI engine's data source, not to each entry's own
        /// data source.
        /// </summary>
        public static void EditEntriesGeneralSettings(IActionConnectionSource source)
        {
            var connections = PrepareBatchEdit(false, source, false, false);
            var ds = EngineCurrencyManager.CurrentUIEngine.DataSource;
            if (!ValidateBatchEdit(connections))
            {
                return;
            }

            var window = new BatchEditGeneralSettingsWindow(EngineCurrencyManager.CurrentUIEngine, connections);
            // The view is refreshed whether the dialog is saved or cancelled, and whether saving
            // succeeds or fails.
            try
            {
                if (window.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                // All entries are saved inside one batch; EndBatch runs even if a save throws.
                ds.BeginBatch();

                try
                {
                    foreach (var connection in connections)
                    {
                        ConnectionManager.SaveConnection(ds, connection);
                    }
                }
                finally
                {
                    ds.EndBatch();
                }
            }
            finally
            {
                window.Dispose();
                UIManager.FrmMain.RefreshView(false);
            }
        }
    }
}
