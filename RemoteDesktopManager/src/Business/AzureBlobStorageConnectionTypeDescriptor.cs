using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes Azure blob storage entries. The front end registers both an embedded and an external connector
    /// and a settings editor for it. The tree has no display name for it, so the name is the type's.
    /// </summary>
    public class AzureBlobStorageConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public AzureBlobStorageConnectionTypeDescriptor() : base(nameof(ConnectionType.AzureBlobStorage), ConnectionType.AzureBlobStorage, SvgNames.AzureBlobStorage)
        {
            SupportEmbedded = true;
            SupportExternal = true;
        }
    }
}
