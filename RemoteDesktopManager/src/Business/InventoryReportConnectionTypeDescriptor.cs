namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes inventory report entries. The front end registers both an embedded and an external connector and a settings
    /// editor for this descriptor; the tree has no display name or art for it, so both are the type's name.
    /// </summary>
    public class InventoryReportConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public InventoryReportConnectionTypeDescriptor() : base(nameof(ConnectionType.InventoryReport), ConnectionType.InventoryReport, nameof(ConnectionType.InventoryReport))
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }

        /// <summary>
        /// The host typed on the kind's page, kept in its InventoryReport settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.InventoryReport.Host;

        public override void SetHost(Connection connection, string host) => connection.InventoryReport.Host = host;
    }
}
