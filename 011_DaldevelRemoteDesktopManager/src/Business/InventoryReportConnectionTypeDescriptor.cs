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
    }
}
