/*
 * Creates the embedded inventory report view for both flag values of its descriptor. When the
 * entry names a parent connection, CreateFrame first looks that connection up in the current data
 * source engine. In every case it returns a new EmbeddedInventoryReportViewController built from
 * the result.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(InventoryReportConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(InventoryReportConnectionTypeDescriptor), true)]
    public class EmbeddedInventoryReportConnector : EmbeddedConnector
    {
        public EmbeddedInventoryReportConnector()
        {
        }
        
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // Requires result.Connection and its InventoryReport block to be non-null; a null,
            // empty or whitespace ParentConnectionID skips the lookup.
            if (!String.IsNullOrWhiteSpace(result.Connection.InventoryReport.ParentConnectionID))
            {
                var entry = EngineCurrencyManager.DataSourceEngine.FindConnection(result.Connection.InventoryReport.ParentConnectionID);
            }

            return new EmbeddedInventoryReportViewController(result);
        }
    }
}
