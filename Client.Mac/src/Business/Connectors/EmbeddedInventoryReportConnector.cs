/*
 * Supplies the embedded inventory report view, registered under the same descriptor with both flag
 * values. CreateFrame looks up the parent entry when a parent ID is set. It then returns a report
 * view controller built from the result in every case.
 */
using System.Dynamic;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (InventoryReportConnectionTypeDescriptor), false)]
    [ConnectorForConnectionTypeDescriptor(typeof(InventoryReportConnectionTypeDescriptor), true)]
    public class EmbeddedInventoryReportConnector : EmbeddedConnector
    {
        public EmbeddedInventoryReportConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // A null, empty or whitespace parent ID skips the lookup. The result's connection is
            // read without a null check.
            if (!string.IsNullOrWhiteSpace(result.Connection.InventoryReport.ParentConnectionID))
            {
                // The found entry is held only in this local and is not passed to the view
                // controller.
                Connection parentConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(result.Connection.InventoryReport.ParentConnectionID);
            }

            return new EmbeddedInventoryReportViewController(result);
        }
    }
}
