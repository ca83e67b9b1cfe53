namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Azure table storage entries; the front end registers one connector for it, as external. The tree
    /// has no display name or art for it, so both are the type's name.
    /// </summary>
    public class AzureTableStorageConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AzureTableStorageConnectionTypeDescriptor() : base(nameof(ConnectionType.AzureTableStorage), ConnectionType.AzureTableStorage, nameof(ConnectionType.AzureTableStorage))
        {
            SupportExternal = true;
        }
    }
}
