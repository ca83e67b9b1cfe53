/*
 * Exports a connection as a host row followed by a table of its terminal port forwards, and always
 * asks the factory for a split-enabled connector.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Managers;
using PortForwardMode = Daldevel.RemoteDesktopManager.PortForwardMode;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NativePortForwardConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        /// <summary>
        /// Returns two rows: the host, then the forwards table.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Either argument being null yields an empty array rather than rows built from missing
            // data.
            if (connection == null || parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            var rows = new OverviewRow[]
            {
                new OverviewRow { ClassName="Host", Label=UIResources.lblHost, Value=ConnectionTypeManager.GetHost(connection) },
                new OverviewTable { Headers = [UIResources.lblMode, UIResources.lblSource, UIResources.lblDestination], Rows = connection.Terminal.PortForwards.Select(pf => new OverviewTable.Entry[] { new OverviewTable.Entry(LocalizationManager.GetEnumText(pf.Mode), false), new OverviewTable.Entry($"{pf.Source}:{pf.SourcePort}", false), new OverviewTable.Entry(pf.Mode == PortForwardMode.Dynamic ? string.Empty : $"{pf.Destination}:{pf.DestinationPort}", false) }).ToArray(), Value = connection.Terminal.PortForwards.Length > 0 ? "Table" : string.Empty }
            };

            return rows;
        }

        /// <summary>
        /// Split is requested regardless of the open mode or the connection's settings.
        /// </summary>
        protected override BaseConnector CreateConnector(Core.IConnectorFactory connectorFactory, Connection connection, OpenConnectionMode openConnectionMode)
        {
            return connectorFactory.ConnectorForConnectionTypeDescriptor(Descriptor, true);
        }
    }
}
