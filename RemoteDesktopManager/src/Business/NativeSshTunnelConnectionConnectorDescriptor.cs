/*
 * Exports a tunnel connection as flat label and value rows: a host row, then mode, source and
 * destination rows for each terminal port forward. Connectors are always requested with split
 * enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using PortForwardMode = Daldevel.RemoteDesktopManager.PortForwardMode;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using ConnectionTypeManager = Daldevel.RemoteDesktopManager.Managers.ConnectionTypeManager;
using LocalizationManager = Daldevel.RemoteDesktopManager.Managers.LocalizationManager;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativeSshTunnelConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Either argument being null returns an empty array, so callers get no host row
            // either.
            if (connection == null || parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            // The host row always comes first; its value is resolved by
            // ConnectionTypeManager.GetHost.
            List<OverviewRow> rows =
            [
                new OverviewRow { ClassName = "Host", Label = UIResources.lblHost, Value = ConnectionTypeManager.GetHost(connection) }
            ];

            // Rows follow forward order, three per forward or two for Dynamic. For example, one
            // non-Dynamic forward and one Dynamic forward give 1 + 3 + 2 = 6 rows.
            foreach (var pf in connection.Terminal.PortForwards)
            {
                rows.Add(new OverviewRow { ClassName = "Mode", Label = UIResources.lblMode, Value = LocalizationManager.GetEnumText(pf.Mode) });
                // The source is shown as "Source:SourcePort", e.g. "localhost:8080".
                rows.Add(new OverviewRow { ClassName = "Source", Label = UIResources.lblSource, Value = $"{pf.Source}:{pf.SourcePort}" });
                // Dynamic forwards get no Destination row at all, unlike the table export, which
                // keeps an empty cell.
                if (pf.Mode != PortForwardMode.Dynamic)
                {
                    rows.Add(new OverviewRow { ClassName = "Destination", Label = UIResources.lblDestination, Value = $"{pf.Destination}:{pf.DestinationPort}" });
                }
            }

            return rows.ToArray();
        }

        /// <summary>
        /// Split is requested unconditionally, ignoring the open mode.
        /// </summary>
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true);
        }
    }
}
