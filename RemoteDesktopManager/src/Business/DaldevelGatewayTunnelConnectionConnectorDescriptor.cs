/*
 * Turns a connection's gateway tunnel settings into overview rows for HTML export: a table of
 * listeners, a spacer row, then a table of allow rules.
 */
using System;
using System.Linq;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;
using LocalizationManager = Daldevel.RemoteDesktopManager.Managers.LocalizationManager;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DaldevelGatewayTunnelConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
        /// <summary>
        /// Returns exactly three rows in this fixed order. Each table's Value is "Table" only when
        /// its array has entries, so zero allow rules gives an empty Value and no body rows.
        /// </summary>
        public override OverviewRow[] ExportToHtml(Connection connection, HtmlExportParameters parameters, bool isSubConnection = false)
        {
            // Either argument being null yields an empty array instead of partial rows.
            if (connection == null || parameters == null)
            {
                return Array.Empty<OverviewRow>();
            }

            // A listener whose Target is null or empty shows the localized dynamic label in the
            // target column instead of a blank. Mode is shown as localized enum text.
            var rows = new OverviewRow[]
            {
                new OverviewTable{ Headers = [UIResources.lblMode, UIResources.lblBindAddress, UIResources.lblTarget, UIResources.lblDescription], Rows = connection.DaldevelGatewayTunnel.Listeners.Select(l => new OverviewTable.Entry[] { new OverviewTable.Entry(LocalizationManager.GetEnumText(l.Mode), false),  new OverviewTable.Entry(l.BindAddr, false), new OverviewTable.Entry(string.IsNullOrEmpty(l.Target) ? UIResources.lblDynamic : l.Target, false), new OverviewTable.Entry(l.Description, false) }).ToArray(), Value = connection.DaldevelGatewayTunnel.Listeners.Length > 0 ? "Table" : string.Empty },
                new OverviewRowSpace(),
                new OverviewTable{ Headers = [UIResources.lblTargetFilter, UIResources.lblDescription], Rows = connection.DaldevelGatewayTunnel.AllowRules.Select(r => new OverviewTable.Entry[] { new OverviewTable.Entry(r.TargetFilter, false), new OverviewTable.Entry(r.Description, false) }).ToArray(), Value = connection.DaldevelGatewayTunnel.AllowRules.Length > 0 ? "Table" : string.Empty },
            };

            return rows;
        }
    }
}
