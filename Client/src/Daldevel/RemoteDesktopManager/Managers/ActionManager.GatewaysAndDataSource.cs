/*
 * Offers two UI-facing helpers: listing the SSH gateway connections visible from the current UI
 * engine, and guiding the user through creating a new data source. GetSSHGateways reads the
 * current engine's VPN connections, adds the global engine's VPNs unless the vault rules forbid
 * it, and keeps only SSH gateways. NewDataSource runs two modal windows in turn, a type picker and
 * then a settings editor, and returns null if either is cancelled.
 */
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
        /// Get all SSH Gateways.
        /// </summary>
        /// <returns>An array of connection that are SSH Gateways.</returns>
        public static Connection[] GetSSHGateways()
        {
            var engine = EngineCurrencyManager.CurrentUIEngine;
            IEnumerable<Connection> ssh;
            // Global engines, and private vaults whose settings disallow the global vault, see
            // only their own VPN connections; every other engine also gets the global engine's
            // VPNs appended before filtering.
            if (engine.IsGlobal || (engine.IsPrivate && !engine.DataSourceSettings.AllowGlobalVaultInUserVault))
            {
                ssh = engine.FindConnections(ConnectionContent.VPNConnection)
                    .Where(connection => connection.VPN.Application == VPNApplication.SSHGateway);
            }
            else
            {
                ssh = engine.FindConnections(ConnectionContent.VPNConnection)
                    .Concat(EngineCurrencyManager.GlobalEngine.GlobalVPNs)
                    .Where(connection => connection.VPN.Application == VPNApplication.SSHGateway);
            }

            // ToArray materializes the deferred query, so no matches yields an empty array rather
            // than null.
            return ssh.ToArray();
        }


        public static BaseConnectionDataSource NewDataSource(Func<BaseConnectionDataSource, bool> filter = null)
        {
            // With no filter, the null-conditional makes the predicate true, so every registered
            // data source type is offered.
            using var addDsWindows = new AddDataSourceWindow(DataSourceTypeManager.DataSourceTypes.Where(ds => filter?.Invoke(ds) ?? true).ToArray());
            if (addDsWindows.Run() != (int)ResponseType.Ok)
            {
                return null;
            }

            // The ID and default settings are applied to the Clone result, not to the entry
            // returned by the picker.
            var dataSource = addDsWindows.SelectedDataSource.Clone();
            dataSource.ID = Guid.NewGuid();

            if (dataSource.DefaultSettingsRequired)
            {
                dataSource.SetDefaultSettings();
            }

            using var dsWindows = new DataSourceWindow(dataSource);
            // Cancelling the settings window discards the configured clone and returns null, the
            // same as cancelling the picker.
            return dsWindows.Run() == (int)ResponseType.Ok ? dataSource : null;
        }






    }
}
